/*
 * Opens the watch-to-earn dialog for MAGNUS_HOUSE and presses its buttons. The tests check that
 * watching an ad only makes a reward collectable, that collecting pays it into the currency
 * inventory, and that an uncollected reward survives a restart.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WatchToEarnTests
{
    private static WatchToEarnDialog Dialog
    {
        // Single throws unless exactly one dialog is open, so each test shows the ad dialog with
        // nothing else open.
        get { return SVUIManager.Instance.GetOpenDialogs().Single().GetComponent<WatchToEarnDialog>(); }
    }

    private static string[] Cells()
    {
        // Only visible cells count, and each one is written as sprite name, x, count, as in
        // icon_crownx5.
        return Dialog.RewardCells.Where(c => c.gameObject.activeSelf).Select(c => c.RewardIcon.spriteName + "x" + c.RewardCount.text).ToArray();
    }

    [Fact]
    public void WatchingAnAdGivesTheFirstViewsReward()
    {
        var run = new GameRun().Start();
        WatchToEarnManager.Instance.ShowAdDialog(WatchToEarnManager.Zone.MAGNUS_HOUSE);
        Assert.Equal(new[] { "icon_crownx5" }, Cells());
        Assert.False(Dialog.CollectButton.gameObject.activeSelf);

        Dialog.WatchButton.Activate();
        Assert.True(run.IndexOf("AdColony: ad watched") >= 0);
        Assert.True(Dialog.CollectButton.gameObject.activeSelf);
        // Watching alone credits nothing, and the 5 crowns arrive only on collect.
        Assert.Equal(0, GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, "crown"));

        Dialog.CollectButton.Activate();
        Assert.Equal(5, GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, "crown"));
        Assert.True(Dialog.WatchButton.gameObject.activeSelf);
        run.Quit();
    }

    [Fact]
    public void AnUncollectedRewardWaitsThroughARestartAndLaterViewsUseTheirTable()
    {
        var run = new GameRun().Service("experiments.json", "{\"mar2015_watch2earn_onoff\": 1, \"mar2015_watch2earn_loottables_onoff\": 1}").Start();
        GameInventoryManager.Instance.SetFlag("FTUEComplete", 1);
        WatchToEarnManager.Instance.ShowAdDialog(WatchToEarnManager.Zone.MAGNUS_HOUSE);
        Dialog.WatchButton.Activate();
        run.Quit();

        run.Start();
        WatchToEarnManager.Instance.ShowAdDialog(WatchToEarnManager.Zone.MAGNUS_HOUSE);
        Assert.True(Dialog.CollectButton.gameObject.activeSelf);
        Assert.Equal(new[] { "icon_crownx5" }, Cells());
        Dialog.CollectButton.Activate();
        // After collecting, the dialog shows the next view's table, which is one crown and one
        // gem.
        Assert.Equal(new[] { "icon_crownx1", "icon_gemx1" }, Cells());
        run.Quit();
    }
}
