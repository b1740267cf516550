/*
 * Drives the spring event through its HUD and manager at fixed clock times, checking which reward
 * each egg hatch gives, what a hatch costs in wood, and how saved hatch history picks the loot
 * bucket. Each test pins the clock with At(...) and sets SVTime.OverrideTimestampDelta to 0 before
 * and after, so an override can't carry into the next test. Every run ends with run.Quit(), and
 * the first test restarts the same run to check that progress survives.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;

public class Spring2014Tests
{
    /// <summary>
    /// Week boundaries below are offsets of 604800 seconds (seven days) from this time, and adding
    /// 60 puts the clock a minute into a week.
    /// </summary>
    private const long EventStart = 2200000000;


    // A tap on the event's HUD bar opens its screen; its egg hatches with three taps.
    private static Spring2014ProgressCompletionDialog HatchFromTheHud(Spring2014Hud hud)
    {
        hud.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
        EngineLoop.RunFrames(1);
        Open<Spring2014CollectionDialog>().transform.Find("Hatch").gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
        EngineLoop.RunFrames(1);
        Spring2014EggHatch egg = Open<Spring2014EggHatch>();
        // A refused hatch, such as one the player can't afford, never opens the egg screen, so
        // callers get null instead of a completion dialog.
        if (egg == null)
            return null;
        for (int tap = 0; tap < 3; tap++)
            egg.EggModel.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
        // The 100 frames give the hatch time to finish before the completion dialog is looked up.
        EngineLoop.RunFrames(100);
        return Open<Spring2014ProgressCompletionDialog>();
    }

    [Fact]
    public void InWeekTwoTheFirstHatchGivesAMillAndTheNextOnesRollTheBucketTable()
    {
        SVTime.OverrideTimestampDelta = 0;
        // This is 60 seconds past one week after EventStart, so the manager reports week 2.
        var run = At(new GameRun(), EventStart + 604800 + 60).Start(200);
        Assert.Equal(2, Spring2014Manager.Instance.GetCurrentWeek());
        Assert.Equal("SPRING2014_Recipe_Week2", Spring2014Manager.Instance.GetCurrentWeekRecipe().id);
        Spring2014Hud hud = GameObject.Find("Spring2014").GetComponent<Spring2014Hud>();
        Assert.False(hud.progressIcons[0].FillObj.activeSelf);
        new GameObject("BunnyNest").AddComponent<SVDataScript>().ProtoInstanceName = "BunnyNest_01";
        // With 1 of the 2 wood the week's recipe asks and no gem to buy the other, the hatch is refused.
        SVInventoryManager.Instance.Credit("wood", 1, "test");
        EngineLoop.RunFrames(1);
        Assert.Null(HatchFromTheHud(hud));
        Assert.NotNull(Open<OutOfCurrencyDialog>());
        Assert.Equal((1, 0), (Count("wood"), GameInventoryManager.Instance.GetFlag("spring_mills")));
        // The loop closes every open dialog over a ToList snapshot, so closing dialogs during the
        // loop can't disturb the sequence being enumerated.
        foreach (SVDialog dialog in SVUIManager.Instance.GetOpenDialogs().ToList())
            SVUIManager.Instance.CloseDialog(dialog.gameObject);
        SVInventoryManager.Instance.Credit("wood", 9, "test");
        EngineLoop.RunFrames(1);

        // Wood is now 10, and the week's first hatch gives the mill and spends 2 wood, leaving 8.
        Spring2014ProgressCompletionDialog done = HatchFromTheHud(hud);
        Assert.Equal("A new mill: Bunny Mill!", done.CompletionLabel.text);
        Assert.Equal((1, 8), (GameInventoryManager.Instance.GetFlag("spring_mills"), Count("wood")));
        Assert.True(hud.progressIcons[0].FillObj.activeSelf);
        done.gameObject.SendMessage("OnContinueButtonClick", null, SendMessageOptions.RequireReceiver);
        Assert.Null(Open<Spring2014CollectionDialog>());
        // A new mill leads to the market's mills.
        Assert.Equal("Mills", Open<Market>().CategoryId);
        SVUIManager.Instance.CloseDialog(Open<Market>().gameObject);

        // Later hatches roll the bucket table. Starting from 8 wood and paying 2, a +5 wood roll
        // gives 11, while a +3 stone roll leaves 6 wood and 3 stone.
        done = HatchFromTheHud(hud);
        Assert.Equal("x", done.RewardIcon.AmountLabel.text.Substring(0, 1));
        Assert.True(Count("wood") == 11 || (Count("wood") == 6 && Count("stone") == 3));
        run.Quit();

        // After the restart the mill flag is still 1, so a direct PerformHatch rolls the table
        // again. A 5-wood roll nets +3 wood; any other roll raises stone by 3 and lowers wood by
        // 2.
        run.Start(200);
        int wood = Count("wood"), stone = Count("stone");
        SODictionary<int> loot = Spring2014Manager.Instance.PerformHatch();
        Assert.Equal(1, GameInventoryManager.Instance.GetFlag("spring_mills"));
        Assert.True(loot.SequenceEqual(new[] { new System.Collections.Generic.KeyValuePair<string, int>("wood", 5) })
            ? Count("wood") == wood + 3 : Count("stone") == stone + 3 && Count("wood") == wood - 2);
        run.Quit();
        SVTime.OverrideTimestampDelta = 0;
    }

    [Fact]
    public void UnderAdaptiveTuningTheBucketFollowsTheHatchesSinceItsLastChange()
    {
        SVTime.OverrideTimestampDelta = 0;
        // These are ten hatch times, from EventStart+100 to EventStart+109, all in week one. That
        // puts them before the last bucket change saved below at the start of week three.
        string weekOneHatches = string.Join(", ", Enumerable.Range(0, 10).Select(i => EventStart + 100 + i));
        var run = At(new GameRun(), EventStart + 3 * 604800 + 60)
            .Service("experiments.json", "{\"castlem_override_holiday_timestamps\": 2, \"castlem_adaptive_tuning\": 2}")
            .Service("account.json", "{\"playerId\": 42}")
            .Service("userblob-42.json", "{\"Spring2014Manager\": {\"lastBucketChangeTimestamp\": " + (EventStart + 2 * 604800) + ", \"hatchTimestamps\": [" + weekOneHatches + "]}}")
            .Start(200);
        // This gives enough wood that the hatch can't be refused for its cost.
        SVInventoryManager.Instance.Credit("wood", 10, "test");
        // No hatch since the last change keeps the first bucket, whose table gives 5 wood or 3 stone.
        Assert.Contains(Spring2014Manager.Instance.PerformHatch().Values.Single(), new[] { 5, 3 });
        run.Quit();
        SVTime.OverrideTimestampDelta = 0;
    }

    [Fact]
    public void AStartWithoutTheBucketSettingsLogsNoException()
    {
        ProtoDatabase db = DataTests.Shipped();
        // The four bucket settings are removed from the shipped data, so the start runs with none
        // of them.
        foreach (string setting in new[] { "BucketHatchCounts", "BucketBaseline", "RebucketTimespan", "RebucketTotalTime" })
            db.datas.Remove(setting);
        var run = DataTests.StartWithData(db);
        Assert.DoesNotContain(run.Log, line => line.Contains("Exception"));
        run.Quit();
    }
}
