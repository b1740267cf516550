/*
 * Tests of board entities that start a GameRun, place prefabs through Place, drive clicks and
 * frames through EngineLoop and check items through the statically imported Count. Most of them
 * Quit and Start the same run, then place each prefab again at its old position and inspect the
 * new object to see what state came back.
 */
using System.Threading;
using UnityEngine;
using Xunit;
using static GameRun;

public class BoardTests
{
    /// <summary>
    /// The position is set before the single frame, so the entity has been through the loop once,
    /// in place, when the caller gets it.
    /// </summary>
    private static GameObject Place(string prefab, Vector3 position)
    {
        var entity = (GameObject)Object.Instantiate(Resources.Load<GameObject>(prefab));
        entity.transform.position = position;
        EngineLoop.RunFrames(1);
        return entity;
    }

    // The tree was planted an hour ago, as a save from then would have it.
    private static GameObject TreeGrownAfterRestart(GameRun run, GameObject tree)
    {
        // The flag, keyed by the tree's EntityKey plus _stage_start, is set to Unix now minus 3600
        // seconds, so the 1h 0m 0s stage the first test reads is already over.
        GameInventoryManager.Instance.SetFlag(tree.GetComponent<SVDataScript>().EntityKey + "_stage_start", (int)(SVTime.CurrentUnix() - 3600));
        run.Quit();
        run.Start();
        // The new tree always goes at the origin, so callers pass only a tree that stood at
        // Vector3.zero.
        tree = Place("Entities/CrownTree", Vector3.zero);
        EngineLoop.RunFrames(1);
        return tree;
    }

    [Fact]
    public void TheCrownTreeGivesItsCrownsOnlyOnceGrownKeepsItsStateAndTurnsToAStumpAfterItsHarvests()
    {
        var run = new GameRun().Start();
        GameObject tree = Place("Entities/CrownTree", Vector3.zero);
        // A click on the young tree gives nothing, and its label shows 3 harvests and the full
        // hour.
        EngineLoop.Click(tree);
        Assert.Equal(0, Count("crown"));
        Assert.Equal("3 harvests left, for 1h 0m 0s", tree.GetComponentInChildren<UILabel>().text);

        tree = TreeGrownAfterRestart(run, tree);
        EngineLoop.Click(tree);
        Assert.Equal(2, Count("crown"));
        // The harvest starts the next growth.
        EngineLoop.Click(tree);
        Assert.Equal(2, Count("crown"));

        tree = TreeGrownAfterRestart(run, tree);
        EngineLoop.Click(tree);
        tree = TreeGrownAfterRestart(run, tree);
        EngineLoop.Click(tree);
        EngineLoop.RunFrames(1);
        // Three harvests of 2 crowns give 6; by the frame after the last one the tree is gone and
        // one crown_tree_stump stands.
        Assert.Equal(6, Count("crown"));
        Assert.True(tree == null);
        Assert.Single(SVEntitiesManager.GetWorldEntitiesByProtoId("crown_tree_stump"));
        run.Quit();
    }

    [Fact]
    public void TwoCrownTreesAreEachRestoredToTheirOwnStage()
    {
        var run = new GameRun().Start();
        GameObject grown = Place("Entities/CrownTree", Vector3.zero);
        Place("Entities/CrownTree", new Vector3(5, 0, 0));
        grown = TreeGrownAfterRestart(run, grown);
        // Only the origin tree's stage start was moved back, so the tree at (5, 0, 0) is still
        // growing.
        GameObject young = Place("Entities/CrownTree", new Vector3(5, 0, 0));
        EngineLoop.Click(young);
        Assert.Equal(0, Count("crown"));
        EngineLoop.Click(grown);
        Assert.Equal(2, Count("crown"));
        run.Quit();

        run.Start();
        grown = Place("Entities/CrownTree", Vector3.zero);
        young = Place("Entities/CrownTree", new Vector3(5, 0, 0));
        // Each tree keeps its own count: the harvested one is down to 2, the untouched one still
        // has 3.
        Assert.StartsWith("2 harvests left", grown.GetComponentInChildren<UILabel>().text);
        Assert.StartsWith("3 harvests left", young.GetComponentInChildren<UILabel>().text);
        run.Quit();
    }

    [Fact]
    public void TheTotemBuffsTheMillsInItsRangeWhoseNextCollectionPaysMoreAndGivesAChestAndItsCooldownIsKept()
    {
        var run = new GameRun().Start();
        // Point to point, the near mill is about 9.8 units from the totem at (0, 5, 0), √(36 + 25
        // + 36), and the far one about 30.4, √(900 + 25); the totem must reach the first and not
        // the second.
        GameObject near = Place("Entities/SpringMill", new Vector3(6, 0, 6));
        GameObject far = Place("Entities/SpringMill", new Vector3(30, 0, 0));
        GameObject totem = Place("Entities/AOETotem", new Vector3(0, 5, 0));
        Assert.True(totem.GetComponent<HoldToEdit>().SellEnabled);
        // Selecting the totem lights the mills it would buff; placing it takes the light off.
        EntityPlacementController.Instance.SelectedEntity = totem;
        EngineLoop.RunFrames(1);
        Assert.True(TextureHelper.IsHighlighted(near));
        Assert.False(TextureHelper.IsHighlighted(far));
        EntityPlacementController.Instance.PlacementDone(true);
        Assert.False(TextureHelper.IsHighlighted(near));
        EngineLoop.Click(totem);
        Assert.NotNull(near.GetComponent<AOETotemBuffed>());
        Assert.Null(far.GetComponent<AOETotemBuffed>());
        run.Quit();

        // The buff not yet collected comes back with its mill; the collection pays the totem's 2
        // more, once, and ends the buff with a chest.
        run.Start();
        near = Place("Entities/SpringMill", new Vector3(6, 0, 6));
        far = Place("Entities/SpringMill", new Vector3(30, 0, 0));
        totem = Place("Entities/AOETotem", new Vector3(0, 5, 0));
        Assert.NotNull(near.GetComponent<AOETotemBuffed>());
        Assert.Null(far.GetComponent<AOETotemBuffed>());
        EngineLoop.Click(near);
        EngineLoop.RunFrames(1);
        Assert.Null(near.GetComponent<AOETotemBuffed>());
        EngineLoop.Click(near);
        // Two clicks on the buffed mill give 8 wood, which holds the totem's 2 extra only once.
        Assert.Equal(8, Count("wood"));
        TreasureChestController chest = (TreasureChestController)Object.FindObjectOfType(typeof(TreasureChestController));
        // The chest appears on the collected mill, and opening it gives 25 coins.
        Assert.Equal(near.transform.position, chest.transform.position);
        EngineLoop.Click(chest.gameObject);
        Assert.Equal(25, Count("coin"));

        // Within the cooldown a tap asks to bypass it, for a gem each whole 10 minutes left, plus one.
        EngineLoop.Click(totem);
        Assert.True(PickWindowManager.Instance.IsPickWindowOpen());
        // A second tap reuses the open prompt, whose buttons still answer once.
        EngineLoop.Click(totem);
        GameObject.Find("btn-info").GetComponent<SVButtonCallDelegate>().Activate();
        // The two taps and the info button leave one dialog open, not one per tap.
        Assert.Single(SVUIManager.Instance.GetOpenDialogs());
        Assert.Null(far.GetComponent<AOETotemBuffed>());
        run.Quit();

        run.Start();
        // The collected buff stays gone while the totem's cooldown comes back, so it is not ready.
        Assert.Null(Place("Entities/SpringMill", new Vector3(6, 0, 6)).GetComponent<AOETotemBuffed>());
        totem = Place("Entities/AOETotem", new Vector3(0, 5, 0));
        Assert.False(totem.GetComponent<AOETotem>().IsReady);
        EngineLoop.Click(totem);
        var buyout = GameObject.Find("btn-action").GetComponent<SVButtonCallDelegate>();
        buyout.Activate();
        Assert.False(totem.GetComponent<AOETotem>().IsReady);
        SVInventoryManager.Instance.Credit("gem", 7, "test");
        buyout.Activate();
        Assert.True(totem.GetComponent<AOETotem>().IsReady);
        // With 7 gems credited, 0 or 1 left means a price of 7 or 6, which under the rule above is
        // 60 to 69 or 50 to 59 minutes left.
        Assert.InRange(Count("gem"), 0, 1);
        run.Quit();
    }

    [Fact]
    public void AWreckedBuildingGoesOnceItsSitesTimedStageEndsAndSpraysItsCoins()
    {
        var run = new GameRun().Start();
        GameObject barn = Place("Entities/OldBarn", new Vector3(8, 0, 8));
        // Wrecking hides the barn's mesh and gives it a WreckingSite child, which a click and a
        // frame leave standing.
        barn.GetComponent<WreckableBuilding>().StartWrecking();
        WreckingSite site = barn.GetComponentInChildren<WreckingSite>();
        Assert.False(barn.GetComponent<MeshRenderer>().enabled);
        EngineLoop.Click(site.gameObject);
        EngineLoop.RunFrames(1);
        Assert.False(site == null);

        // After 1.1 s of real time the site's timed stage is expected to be over, and the two
        // frames let site and barn go and pay 200 coins.
        Thread.Sleep(1100);
        EngineLoop.RunFrames(2);
        Assert.True(site == null && barn == null);
        Assert.Equal(200, Count("coin"));
        run.Quit();
    }

    [Fact]
    public void EachSpawnedTreasureChestGivesItsOwnLootOnce()
    {
        var run = new GameRun().Start();
        GameObject spawner = Place("Entities/TreasureChestSpawner", new Vector3(2, 0, 2));
        for (int spawned = 1; spawned <= 2; spawned++)
        {
            EngineLoop.Click(spawner);
            EngineLoop.RunFrames(1);
            TreasureChestController chest = (TreasureChestController)Object.FindObjectOfType(typeof(TreasureChestController));
            Assert.Equal(spawner.transform.position, chest.transform.position);
            EngineLoop.Click(chest.gameObject);
            // The second click adds nothing: the totals are (50, 1) after the first round and
            // (100, 2) after the second.
            EngineLoop.Click(chest.gameObject);
            EngineLoop.RunFrames(1);
            Assert.Equal((50 * spawned, spawned), (Count("coin"), Count("gem")));
        }
        run.Quit();
    }
}
