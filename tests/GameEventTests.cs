/*
 * Tests a timed game event across its life by starting the same GameRun at timestamps offset from
 * EventStart: before it, during its first and second modules, and after its end. Holds evaluates
 * the expression functions the data uses, so event and module state is read as the game sees it.
 * Runs are quit and restarted between steps to check what the save keeps, such as rewards given
 * once and leftovers sold once. Shared statics are reset at the edges of each test, and event
 * handlers are removed in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;

public class GameEventTests
{
    /// <summary>
    /// Event start timestamp. Day is in seconds, so the event ends 6 * Day after it, and its second
    /// module is active from 3 * Day in.
    /// </summary>
    private const long EventStart = 2000000000;
    private const long Day = 86400;

    private static bool Holds(string expression)
    {
        // The default is false, so an expression that fails to evaluate reads as not holding.
        return new ProtoExpression { expression = expression }.EvaluateOrDefault(false);
    }

    // Closes the screens that open, one after another, as the player would.
    private static void CloseScreens()
    {
        // Each pass waits 5 frames so the next screen can open, then closes the first open dialog.
        // The loop stops once a wait leaves nothing open.
        for (EngineLoop.RunFrames(5); SVUIManager.Instance.AnyOpenDialogs(); EngineLoop.RunFrames(5))
            SVUIManager.Instance.CloseDialog(SVUIManager.Instance.GetOpenDialogs().First().gameObject);
    }

    [Fact]
    public void ATimedEventRunsItsModulesGivesItsRewardsAndSellsItsItemsOnceOver()
    {
        SVTime.OverrideTimestampDelta = 0;
        // No At call, so the run is at its own time, outside the event.
        var run = new GameRun().Start(200);
        Assert.False(Holds("IsEventActive('winter_fest')"));
        run.Quit();

        At(run, EventStart + 60).Start(200);
        Assert.True(Holds("IsEventActive('winter_fest') && IsModuleActive('winter_fest', 'winter_fest_m1')"));
        Assert.False(Holds("IsEventActive('locked_fest')"));
        // The end is 6 days after the start: 2000000000 + 6 * 86400 = 2000518400.
        Assert.True(Holds("GetEventEndTime('winter_fest') == " + (EventStart + 6 * Day)));
        EventIntroDialog intro = Open<EventIntroDialog>();
        Assert.Equal("The winter festival has begun!", intro.TitleLabel.text);
        Assert.True(GameObject.Find("winter_fest").activeSelf);
        SVUIManager.Instance.CloseDialog(intro.gameObject);
        EngineLoop.RunFrames(2);
        SVUIManager.Instance.CloseDialog(Open<EventModuleIntroDialog>().gameObject);

        // Setting the module's flag to 3 completes it within 60 frames, which pays 5 gems and 2
        // lanterns.
        GameInventoryManager.Instance.SetFlag("winter_fest_lanterns_lit", 3);
        EngineLoop.RunFrames(60);
        Assert.True(Holds("IsModuleComplete('winter_fest', 'winter_fest_m1')"));
        Assert.Equal("5 gem, 2 winter_fest_lantern", Open<GameEventProgressCompletionDialog>().RewardLabel.text);
        Assert.Equal((5, 2), (Count("gem"), Count("winter_fest_lantern")));
        run.Quit();

        // The first module's time over, the next one starts.
        At(run, EventStart + 3 * Day + 60).Start(200);
        Assert.True(Holds("IsModuleActive('winter_fest', 'winter_fest_m2') && IsModuleComplete('winter_fest', 'winter_fest_m1')"));
        Assert.NotNull(Open<EventModuleEndingDialog>());
        run.Quit();

        // The event over, its ending sells off its items.
        At(run, EventStart + 6 * Day + 60).Start(200);
        Assert.False(Holds("IsEventActive('winter_fest')"));
        HolidayExpiration ending = Open<HolidayExpiration>();
        Assert.NotNull(ending.GetComponent<EventEndingDialog>());
        Assert.Equal(("The festival is over: sell what is left of it.", "Collect"), (ending.DescriptionText.text, ending.ButtonText.text));
        // Collect sells the 2 leftover lanterns for 4 coins.
        ending.GetRewardsButton.Activate();
        EngineLoop.RunFrames(100);
        Assert.Null(Open<HolidayExpiration>());
        Assert.Equal((0, 4), (Count("winter_fest_lantern"), Count("coin")));
        run.Quit();

        run.Start(200);
        // After the restart the event is recorded as both ended and sold, so no second ending
        // screen appears and no second payment is made.
        Assert.True(GameEvent.IsAlreadyEnded("winter_fest") && GameEvent.IsAlreadySold("winter_fest"));
        Assert.Null(Open<HolidayExpiration>());
        Assert.Equal(4, Count("coin"));
        run.Quit();
        SVTime.OverrideTimestampDelta = 0;
    }

    [Fact]
    public void AnEndedEventsQuestPaysNothing()
    {
        SVTime.OverrideTimestampDelta = 0;
        var run = At(new GameRun(), EventStart + 60).Start(200);
        run.Quit();

        // The event's leftover items not yet sold, it is ended again at each check.
        At(run, EventStart + 6 * Day + 60).Start(400);
        GameInventoryManager.Instance.SetFlag("winter_fest_lanterns_lit", 3);
        EngineLoop.RunFrames(200);
        CloseScreens();
        // The module's goal is reached only after the event's end, so it pays no gems.
        Assert.Equal(0, Count("gem"));
        run.Quit();
        SVTime.OverrideTimestampDelta = 0;
    }

    [Fact]
    public void ACollectionModuleFollowsItsItemsThenRewardsItselfAndTheEventOnce()
    {
        SVTime.OverrideTimestampDelta = 0;
        var run = At(new GameRun(), EventStart + 60).Start(200);
        CloseScreens();
        GameInventoryManager.Instance.SetFlag("winter_fest_lanterns_lit", 3);
        EngineLoop.RunFrames(60);
        CloseScreens();
        run.Quit();

        At(run, EventStart + 3 * Day + 60).Start(200);
        var received = new List<string>();
        // These handlers record item events and reward events in the order they arrive.
        Action<GameEvent, GameEventModule, string> follow = (ev, module, item) => received.Add(module.Name + ":" + item);
        GameEventManager.GameEventRewardedHandler rewarded = (ev, module) => received.Add("rewarded " + ev + ":" + module);
        GameEventCollectionModule.OnCollectionItemReceived += follow;
        GameEventManager.GameEventRewarded += rewarded;
        try
        {
            CloseScreens();
            SVInventoryManager.Instance.Credit("winter_fest_snowglobe", 1, "test");
            CloseScreens();
            // After the snowglobe alone there are no crowns yet; the 5 gems are from the first
            // module.
            Assert.Equal((0, 5), (Count("crown"), Count("gem")));
            SVInventoryManager.Instance.Credit("winter_fest_bell", 1, "test");
            CloseScreens();
        }
        finally
        {
            GameEventCollectionModule.OnCollectionItemReceived -= follow;
            GameEventManager.GameEventRewarded -= rewarded;
        }
        // The item events come first, then the module's reward, then the event's own reward, which
        // is reported with an empty module name.
        Assert.Equal(new[] { "winter_fest_m2:winter_fest_snowglobe", "winter_fest_m2:winter_fest_bell", "rewarded winter_fest:winter_fest_m2", "rewarded winter_fest:" }, received);
        // The event's reward item is also a drop of its table: they add up.
        Assert.Equal((6, 16), (Count("crown"), Count("gem")));
        run.Quit();

        run.Start(200);
        CloseScreens();
        // Another bell after the restart pays nothing more: the counts stay at 6 and 16.
        SVInventoryManager.Instance.Credit("winter_fest_bell", 1, "test");
        CloseScreens();
        Assert.True(Holds("IsModuleComplete('winter_fest', 'winter_fest_m2')"));
        Assert.Equal((6, 16), (Count("crown"), Count("gem")));
        run.Quit();
        SVTime.OverrideTimestampDelta = 0;
    }
}
