/*
 * Tests of the level-up boost grant and of speed spells, which an experiments.json entry switches
 * on and which then decide whether spell gifts are kept, open two first-time dialogs in turn and
 * track a lapsed-use flag; restarts check what is kept.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;

public class BoostAndSpeedSpellTests
{
    /// <summary>
    /// The one friend plays the game with playerId 1001, the sender named in the AddGift calls
    /// below.
    /// </summary>
    private const string Friends = @"{ ""me"": { ""id"": ""fb_me"", ""name"": ""Me"" },
        ""friends"": [ { ""id"": ""fb_ann"", ""name"": ""Ann"", ""playerId"": ""1001"", ""appUser"": true, ""level"": 3 } ] }";

    [Fact]
    public void ABoostIsGrantedOnceTheLevelUpUnlocksIt()
    {
        var run = new GameRun().Start();
        Assert.Equal(0, Count("Boost_POI_Speedup"));
        // 100 experience and two frames take the player to level 2, which grants 3 boosts that
        // outlast a restart and show in the inventory label.
        SVInventoryManager.Instance.Credit(SVLevelManager.ExperienceCurrency, 100, "test");
        EngineLoop.RunFrames(2);
        Assert.Equal(2, SVSingletonBehaviour<SVLevelManager>.Instance.Level);
        Assert.Equal(3, Count("Boost_POI_Speedup"));
        run.Quit();

        run.Start();
        Assert.Equal(3, Count("Boost_POI_Speedup"));
        Assert.Equal("3 Boost_POI_Speedup", BoostManager.OpenInventory().ItemsLabel.text);
        run.Quit();
    }

    [Fact]
    public void WithSpeedSpellsOnFriendsSendSpellsAndTheFirstTimeDialogsOpenInTurn()
    {
        var run = GiftTests.GiftingPlayer().Service("social.json", Friends)
            .Service("experiments.json", "{\"castlem_speedspell_onoff\": 2}").Start();
        Assert.Equal(1, SVSingletonBehaviour<GiftInboxManager>.Instance.CountGifts("SpeedSpell_01"));
        // The inbox pops up by itself with the friend's gift.
        Assert.Equal("GiftInboxDialog(Clone)", SVUIManager.Instance.GetOpenDialogs().Single().name);
        SVUIManager.Instance.CloseDialog(SVUIManager.Instance.GetOpenDialogs().Single().gameObject);

        bool done = false;
        // The callback waits until both first-time dialogs have been closed in this order, with a
        // frame after each.
        SpeedSpellManager.Instance.StartFTUEIfNeededThenDoAction(() => done = true);
        foreach (string dialog in new[] { "FTUE-QuickSpellDialog-a", "FTUE-QuickSpellDialog-b" })
        {
            Assert.Equal(dialog + "(Clone)", SVUIManager.Instance.GetOpenDialogs().Single().name);
            SVUIManager.Instance.CloseDialog(SVUIManager.Instance.GetOpenDialogs().Single().gameObject);
            EngineLoop.RunFrames(1);
        }
        Assert.True(done && SpeedSpellManager.Instance.FTUESeen);

        Assert.True(SpeedSpellManager.Instance.HasLapsedInUseOfSpeedSpell);
        // A cast clears the lapsed flag, and both it and FTUESeen are kept over the restart.
        SVEngineNotifications.RaiseSpeedSpell("SpeedSpell_01", 600, 0);
        Assert.False(SpeedSpellManager.Instance.HasLapsedInUseOfSpeedSpell);
        run.Quit();

        run.Start();
        Assert.True(SpeedSpellManager.Instance.FTUESeen);
        Assert.False(SpeedSpellManager.Instance.HasLapsedInUseOfSpeedSpell);
        run.Quit();
    }

    [Fact]
    public void WithSpeedSpellsOffAReceivedSpellIsVetoed()
    {
        var run = GiftTests.GiftingPlayer().Service("social.json", Friends).Start();
        GiftInboxManager inbox = SVSingletonBehaviour<GiftInboxManager>.Instance;
        Assert.Equal(0, inbox.CountGifts("SpeedSpell_01"));
        // With the feature off, a spell gift is refused with null while other items still come in.
        Assert.Null(inbox.AddGift("1001", "SpeedSpell_01", 1));
        Assert.NotNull(inbox.AddGift("1001", "potion", 1));
        // False although the default passed is true.
        Assert.False(new ProtoExpression { expression = "shouldSpawnQuickSpellFTUE()" }.EvaluateOrDefault(true));
        run.Quit();
    }
}
