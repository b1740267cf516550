/*
 * Tests the Hall of Heroes and the castle keep knight card through their UI. The hall test taps
 * the scene by screen position, so TapAt maps a world object to the pixel where the hall camera
 * shows it, and frame counts give animations time to finish. That test places a story's two
 * shards, collects the rewards and restarts to check that the story stays complete. The card test
 * sets up a hero directly and checks which of the card's groups is shown as the hero's state
 * changes.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;

public class HallOfHeroesTests
{
    private static string Status(HallOfHeroesDialog hall, string story)
    {
        // Each story's index entry has a child named Status, whose label holds the status text.
        return hall.IndexEntries.transform.Find(story).Find("Status").GetComponent<UILabel>().text;
    }

    // The player taps the screen where the camera shows the object.
    private static void TapAt(Transform target, Camera camera)
    {
        // The world offset from the camera is scaled to pixels by 1 / Camera.PixelSize and added
        // to the screen centre. Only x and y are used, so depth does not matter.
        Vector3 offset = (target.position - camera.transform.position) * (1 / Camera.PixelSize);
        EngineLoop.Tap(Screen.width / 2f + offset.x, Screen.height / 2f + offset.y);
        // Waiting 60 frames lets the tap's handling and any animation finish.
        EngineLoop.RunFrames(60);
    }

    [Fact]
    public void TheHallShowsItsStoriesAndAStorysPlacedFragmentsGiveItsRewardOnce()
    {
        var run = GiftTests.GiftingPlayer().Start();
        SVInventoryManager.Instance.Credit("shard_rafael_1", 1, "test");
        SVInventoryManager.Instance.Credit("shard_rafael_2", 1, "test");
        HallOfHeroes.Open();
        EngineLoop.RunFrames(60);
        Assert.True(HallOfHeroes.IsActive);
        HallOfHeroesDialog hall = Open<HallOfHeroesDialog>();
        Assert.Equal(HallOfHeroes.ViewState.Index, hall.Hall.State);
        Assert.Equal(("In progress", "Locked"), (Status(hall, "story_rafael"), Status(hall, "story_yvette")));
        // Tapping the book at the index sets the HOH_TapToOpen flag to 1.
        TapAt(GameObject.Find("BookCollider").transform, hall.Hall.Camera);
        Assert.Equal(1, GameInventoryManager.Instance.GetFlag("HOH_TapToOpen"));

        // At the story's window, each shard the player holds waits to be placed, one after the
        // other: a tap on it places it, a tap on the empty wall does not.
        HallOfHeroesCard card = hall.Hall.GetSegment(hall.IndexEntries.transform.Find("story_rafael").gameObject).GetComponent<HallOfHeroesCard>();
        hall.GotoWindow("story_rafael");
        EngineLoop.RunFrames(60);
        for (int fragment = 0; fragment < 2; fragment++)
        {
            // A tap near the corner hits the empty wall and must not place the waiting shard.
            EngineLoop.Tap(10, 10);
            EngineLoop.RunFrames(60);
            Assert.False(HallOfHeroes.GetFlag("story_rafael", "f" + (fragment + 1), "PLACED"));
            // The tap on the staged fragment places it, and the next shard then waits in its turn.
            TapAt(card.FragmentStagingNode.GetComponentInChildren<HallOfHeroesFragment>().transform, hall.Hall.Camera);
        }
        Assert.True(HallOfHeroes.GetFlag("story_rafael", "f1", "PLACED"));

        HallOfHeroesCollectDialog collect = Open<HallOfHeroesCollectDialog>();
        // The rewards drop, and once they have landed the hint asks for a tap.
        EngineLoop.RunFrames(45);
        Assert.True(collect.HintLabel.gameObject.activeSelf);
        HallOfHeroesCollectReward[] rewards = collect.RewardGroup.GetComponentsInChildren<HallOfHeroesCollectReward>(true);
        Assert.Equal(new[] { "crown", "gem" }, rewards.Select(r => r.Item.id).OrderBy(id => id));
        // Every reward is tapped; 60 frames later the dialog has closed.
        foreach (HallOfHeroesCollectReward reward in rewards)
            reward.Button.Activate();
        EngineLoop.RunFrames(60);
        Assert.Null(Open<HallOfHeroesCollectDialog>());
        // After the story's rewards, the counts are 10 gems and 2 crowns.
        Assert.Equal((10, 2), (GameInventoryManager.Instance.GetCount("currency", "gem"), GameInventoryManager.Instance.GetCount("currency", "crown")));
        Assert.True(HallOfHeroes.IsStoryComplete("story_rafael"));
        Assert.Null(card.FragmentStagingNode.GetComponentInChildren<HallOfHeroesFragment>());
        run.Quit();

        // After a restart the saved status is still complete, and the gem count shows no second
        // payment.
        run.Start();
        Assert.Equal(HallOfHeroesManager.StoryStatus.COMPLETE, HallOfHeroesManager.Instance.GetStoryStatus(SVProtoDatabase.GetDataByTypeAndId<ProtoStoryBook>("story_rafael")));
        Assert.Equal(10, GameInventoryManager.Instance.GetCount("currency", "gem"));
        run.Quit();
    }

    [Fact]
    public void TheKnightCardShowsItsKnightsNameAndState()
    {
        var run = new GameRun().Start();
        var hero = new GameObject("Knight").AddComponent<HeroBehavior>();
        hero.PlayerName = "Ann";
        // Expiry is 600 seconds ahead, so the timer reads 10m 0s, or 9m 59s if a second passes
        // first.
        hero.ExpirationTime = SVTime.CurrentUnix() + 600;
        var card = ((GameObject)Object.Instantiate(Resources.Load<GameObject>("UI/CastleKeepKnightCard"))).GetComponent<CastleKeepKnightCard>();
        card.Setup(hero, null, null);
        EngineLoop.RunFrames(1);
        Assert.Equal("Ann's knight", card.titleLabel.text);
        Assert.True(card.dormantGroup.activeSelf && !card.busyGroup.activeSelf);
        Assert.Matches("^(9m 59s|10m 0s)$", card.dormantTimerLabel.text);

        // Switching to EXPIRED and running a frame swaps the dormant group for the expired one.
        hero.CurrentState = HeroState.EXPIRED;
        EngineLoop.RunFrames(1);
        Assert.True(card.expiredGroup.activeSelf && !card.dormantGroup.activeSelf);
        run.Quit();
    }
}
