/*
 * Checks scene components driven by the engine loop. Each test builds game objects by hand in a
 * started run, adds the component, runs frames, and checks what changed on objects, materials or
 * files. The seafarer test edits the saved JSON between two starts to plant a sold offer.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class SceneEffectTests
{
    [Fact]
    public void TheSeafarersMarkerShowsWhileASoldOfferWaitsAndHidesOnceItsPriceIsCollected()
    {
        var run = new GameRun().Start();
        run.Quit();
        // The save holds an offer of the player's that another player bought.
        string blob = Directory.GetFiles(Path.Combine(run.DataPath, "server"), "userblob-*.json").Single();
        JsonNode save = JsonNode.Parse(File.ReadAllText(blob));
        // 5 units at 3 each, so collecting the sale pays 15 coins.
        save["SeafarerManager"] = JsonNode.Parse("{\"offers\": {\"o1\": {\"item\": \"wood\", \"quantity\": 5, \"cost_per_each\": 3, \"status\": \"sold\"}}}");
        File.WriteAllText(blob, save.ToJsonString());

        run.Start();
        var dock = new GameObject("SeafarerDock");
        var marker = new GameObject("SoldMarker");
        marker.transform.parent = dock.transform;
        marker.SetActive(false);
        dock.AddComponent<SeafarerVisualIndicator>().SoldVisual = marker;
        // One frame lets the indicator see the waiting sold offer and show its SoldVisual.
        EngineLoop.RunFrames(1);
        Assert.True(marker.activeSelf);

        SeafarerManager.Instance.CollectSale("o1");
        Assert.False(marker.activeSelf);
        Assert.Equal(15, GameInventoryManager.Instance.GetCount("currency", "coin"));
        run.Quit();

        run.Start();
        // The collected offer stays collected after a restart.
        Assert.False(SeafarerManager.Instance.HasSoldOffersToCollect());
        run.Quit();
    }

    [Fact]
    public void AScrollingTextureScrollsWhileInViewAndAScreenFaderDrawsOnlyWhileNotClear()
    {
        var run = new GameRun().Start();
        var water = new GameObject("Water");
        MeshRenderer renderer = water.AddComponent<MeshRenderer>();
        ScrollingTexture scrolling = water.AddComponent<ScrollingTexture>();
        // With frames of 1/30 s, the x offset reaches 0.033 and then 0.067 in the two frames after
        // coming into view. The next frame would make it 0.1, past the 0.08 threshold, so it wraps
        // to 0.
        scrolling.UVAnimationThreshold = new Vector2(0.08f, 0f);
        // The component stays disabled until its renderer comes into view.
        Assert.False(scrolling.enabled);
        // Comes into view at the end of the first frame, then scrolls a frame's worth a frame.
        EngineLoop.RunFrames(3);
        Assert.Equal(2 * EngineLoop.FrameSeconds, renderer.material.GetTextureOffset("_MainTex").x, 4);
        EngineLoop.RunFrames(1);
        Assert.Equal(0f, renderer.material.GetTextureOffset("_MainTex").x);
        renderer.enabled = false;
        EngineLoop.RunFrames(2);
        // Out of view, the component disables itself again.
        Assert.False(scrolling.enabled);
        // Destroyed, it puts its material back where it was.
        scrolling.UVAnimationThreshold = Vector2.zero;
        renderer.enabled = true;
        EngineLoop.RunFrames(2);
        Material material = renderer.material;
        Assert.NotEqual(0f, material.GetTextureOffset("_MainTex").x);
        UnityEngine.Object.Destroy(water);
        // Destroy takes effect at the end of a frame, so one frame runs before the material taken
        // earlier is checked.
        EngineLoop.RunFrames(1);
        Assert.Equal(0f, material.GetTextureOffset("_MainTex").x);

        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        ScreenFader fader = ScreenFader.Apply(camera);
        // Apply on the camera or on its game object returns the same fader, not a second one.
        Assert.Same(fader, ScreenFader.Apply(camera.gameObject));
        fader.Opacity = 0.5f;
        Assert.True(fader.enabled);
        // Opacity and Transparency are complements: an opacity of 0.5 reads as a transparency of
        // 0.5. At full transparency the fader disables itself.
        Assert.Equal(0.5f, fader.Transparency);
        EngineLoop.RunFrames(1);
        fader.Transparency = 1f;
        Assert.False(fader.enabled);
        run.Quit();
    }

    [Fact]
    public void AnAlphaFadeFadesItsWidgetsToItsTargetButNotTheExcludedOnes()
    {
        var run = new GameRun().Start();
        var panel = new GameObject("Panel");
        UISprite sprite = new GameObject("Sprite").AddComponent<UISprite>();
        sprite.transform.parent = panel.transform;
        var excluded = new GameObject("Excluded");
        excluded.transform.parent = panel.transform;
        UISprite kept = excluded.AddComponent<UISprite>();
        AlphaFade fade = panel.AddComponent<AlphaFade>();
        // With Scaling on, the fade also shrinks the panel, ending at a scale of 0.01 on x.
        fade.Scaling = true;
        fade.Exclude(excluded);
        fade.SetAlpha(0f, true);
        EngineLoop.RunFrames(1);
        // After one frame the alpha is still between 0.5 and 0.99, so the fade moves gradually.
        // 120 frames later it has reached the target.
        Assert.InRange(fade.Alpha, 0.5f, 0.99f);
        EngineLoop.RunFrames(120);
        Assert.InRange(sprite.color.a, 0f, 0.001f);
        // The excluded child keeps full alpha.
        Assert.Equal(1f, kept.color.a);
        Assert.Equal(0.01f, panel.transform.localScale.x, 4);
        run.Quit();
    }

    [Fact]
    public void TheDayNightCycleFollowsItsCycleAndLightsItsWindowsOnlyInTheirWindow()
    {
        var run = new GameRun().Start();
        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        var sky = new GameObject("DayNight");
        Animation animation = new GameObject("Cycle").AddComponent<Animation>();
        animation.clip = new AnimationClip { name = "Cycle_01", wrapMode = WrapMode.Loop };
        animation.transform.parent = sky.transform;
        DayNightCycle cycle = sky.AddComponent<DayNightCycle>();
        cycle.NightTimeWindowGlow = new Material();
        // A cycle of 10 seconds, 300 frames.
        cycle.cycleLengthMultiplier = 0.1f;
        // The glow comes on between normalized cycle times 0.5 and 0.8.
        cycle.startLights = 0.5f;
        cycle.endLights = 0.8f;
        cycle.timeToLightUp = 0.1f;
        Func<float> glow = () => cycle.NightTimeWindowGlow.GetColor("_TintColor").a;
        Func<float> time = () => animation["Cycle_01"].normalizedTime;

        EngineLoop.RunFrames(1);
        // The cycle moves itself under the main camera.
        Assert.Same(camera.transform, sky.transform.parent);
        Assert.Equal((0f, 0.1f), (glow(), animation["Cycle_01"].speed));
        EngineLoop.RunFrames(170);
        // 171 of 300 frames puts the cycle at 0.57, inside the 0.5 to 0.8 window.
        Assert.InRange(time(), 0.55f, 0.6f);
        // The fade steps a frame at a time and stops at its last step within timeToLightUp.
        Assert.InRange(glow(), 0.6f, 1f);
        EngineLoop.RunFrames(90);
        // 261 frames is 0.87, past endLights, so the glow has faded down.
        Assert.InRange(glow(), 0f, 0.34f);
        // The cycle wraps round, and the next one starts dark.
        EngineLoop.RunFrames(50);
        // 311 frames wrap to 311/300 − 1 ≈ 0.037.
        Assert.InRange(time(), 0f, 0.05f);
        Assert.Equal(0f, glow());
        run.Quit();
    }

    // An entity of the board with night effects, shown or not as its art has them, loaded.
    private static GameObject NightEffects(bool shown)
    {
        var entity = new GameObject("house");
        // The data script names the entity's prototype. The one frame lets the entity load and
        // apply the day-night setting to its NightVFX child.
        entity.AddComponent<SVDataScript>().ProtoInstanceName = "house";
        var night = new GameObject("NightVFX");
        night.transform.parent = entity.transform;
        night.SetActive(shown);
        EngineLoop.RunFrames(1);
        return night;
    }

    [Fact]
    public void AnEntitysNightEffectsFollowTheDayNightSettingAsItLoads()
    {
        var run = new GameRun().Service("experiments.json", "{\"castlem_daynight_onoff\": 1}").Start();
        // With the setting off, effects shown in the art are hidden.
        Assert.False(NightEffects(true).activeSelf);
        SVParticleEffectManager.Instance.SetDayNightParticleEnabled(true);
        run.Quit();

        run.Start();
        // Once the setting has been saved as on, effects hidden in the art are shown.
        Assert.True(NightEffects(false).activeSelf);
        run.Quit();
    }

    [Fact]
    public void AScreenShotWritesANumberedShotAFrameIntoAFolderOfItsOwn()
    {
        var run = new GameRun().Start();
        string folder = Path.Combine(run.DataPath, "shots");
        Directory.CreateDirectory(folder);
        ScreenShot shot = new GameObject("ScreenShot").AddComponent<ScreenShot>();
        shot.folder = folder;
        EngineLoop.RunFrames(3);
        Assert.Equal(25, Time.captureFramerate);
        Assert.Empty(Directory.GetFiles(folder));
        // The given folder stays empty. Shots go to the numbered folder beside it, folder + "1",
        // one shot per frame, and the capture frame rate is fixed at 25.
        Assert.Equal(3, Directory.GetFiles(folder + "1", "* shot.png").Length);
        run.Quit();
    }
}
