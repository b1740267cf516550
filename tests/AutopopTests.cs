using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class AutopopTests
{
    private const string Connected = "{\"me\": {\"id\": \"fb_me\", \"name\": \"Me\"}}";

    // The game's data with two screens of the test's own that pop up by themselves: the hall's
    // introduction first, from a level the player has not reached, then the gift inbox, every
    // 2 seconds at most, twice.
    private static GameRun StartWithAutopops(GameRun run)
    {
        ProtoDatabase db = DataTests.Shipped();
        foreach (string id in db.datas.Where(d => d.Value is ProtoAutopop).Select(d => d.Key).ToList())
            db.datas.Remove(id);
        db.datas["pop_hall"] = new ProtoAutopop { priority = 5, minLevel = 9, prefabName = "HallOfHeroesIntroDialog" };
        db.datas["pop_inbox"] = new ProtoAutopop { priority = 1, cooldownSeconds = 2, maxViews = 2, prefabName = "GiftInboxDialog", showParams = new[] { "Inbox" } };
        DataTests.StartWithData(db, run);
        EngineLoop.RunFrames(2);
        return run;
    }

    private static GiftInboxDialog Popped()
    {
        return SVUIManager.Instance.GetOpenDialogs().Select(d => d.GetComponent<GiftInboxDialog>()).SingleOrDefault(d => d != null);
    }

    [Fact]
    public void TheFirstScreenWhoseConditionsHoldPopsUpOnceItsCooldownHasPassedUntilItsMostViews()
    {
        // Not connected, the inbox says no: nothing shows, and no view is counted.
        var run = StartWithAutopops(new GameRun());
        Assert.False(SVUIManager.Instance.AnyOpenDialogs());
        run.Quit();

        StartWithAutopops(run.Service("social.json", Connected));
        Assert.True(Popped().inboxGroup.activeSelf);
        Assert.Single(SVUIManager.Instance.GetOpenDialogs());
        run.Quit();

        StartWithAutopops(run);
        Assert.Null(Popped());
        run.Quit();

        Thread.Sleep(2100);
        StartWithAutopops(run);
        Assert.NotNull(Popped());
        run.Quit();

        Thread.Sleep(2100);
        StartWithAutopops(run);
        Assert.Null(Popped());
        run.Quit();
    }
}
