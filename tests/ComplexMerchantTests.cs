/*
 * Tests the complex merchant's ZRT orders, which are configured through the zrt.json service and
 * filled from the inventory. It also tests the bonus meter that filled orders advance, with its
 * tier reward and tooltip. Orders appear only once the merchant's land expansion is degloomed, not
 * when it is merely expanded. The first test quits and restarts the same run to check that the
 * orders and the meter come back from the save.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;

public class ComplexMerchantTests
{
    private static ComplexMerchantBehavior PlaceMerchant()
    {
        // The merchant prefab is instantiated at a fixed spot, and one frame is run so its startup
        // code has run before the caller reads its orders.
        var merchant = ((GameObject)Object.Instantiate(Resources.Load<GameObject>("Entities/ComplexMerchant"))).GetComponent<ComplexMerchantBehavior>();
        merchant.transform.position = new Vector3(20, 0, 4);
        EngineLoop.RunFrames(1);
        return merchant;
    }

    [Fact]
    public void OnDegloomedLandTheMerchantsOrdersAreFilledForTheirWorthAndKeptInTheSave()
    {
        // The service file lists two ZRT orders as item:count pairs. After deglooming the merchant
        // has three, with the two listed ones among them.
        var run = new GameRun().Service("zrt.json", "{\"ComplexMerchantZRTOrders\": \"wood:5,stone:3\"}").Start();
        ComplexMerchantBehavior merchant = PlaceMerchant();
        LandExpansionManager.Instance.Expand("le_1_0");
        Assert.Empty(merchant.ZRTOrders);
        LandExpansionManager.Instance.Degloom(new HashSet<string> { "le_1_0" });
        Assert.Equal(3, merchant.ZRTOrders.Count);
        Assert.Contains(merchant.ZRTOrders, o => o.ItemId == "wood" && o.Count == 5);
        Assert.Contains(merchant.ZRTOrders, o => o.ItemId == "stone" && o.Count == 3);
        Assert.Equal(2, merchant.MatchupOrders.Count);
        // Its introduction shows once, a while after.
        EngineLoop.RunFrames(310);
        ComplexMerchantIntro intro = SVUIManager.Instance.GetOpenDialogs().Select(d => d.GetComponent<ComplexMerchantIntro>()).Single(d => d != null);
        SVUIManager.Instance.CloseDialog(intro.gameObject);

        EngineLoop.Click(merchant.gameObject);
        ComplexMerchantDialog dialog = SVUIManager.Instance.GetOpenDialogs().Select(d => d.GetComponent<ComplexMerchantDialog>()).Single(d => d != null);
        // The order's position is looked up rather than assumed, and the same index picks its
        // button in the dialog.
        int wood = merchant.ZRTOrders.FindIndex(o => o.ItemId == "wood");
        // 4 wood is short of the order's 5, so activating does nothing: wood stays at 4 and no
        // coin is paid.
        SVInventoryManager.Instance.Credit("wood", 4, "test");
        dialog.ZRTOrderButtons[wood].Activate();
        Assert.Equal((4, 0), (Count("wood"), Count("coin")));

        SVInventoryManager.Instance.Credit("wood", 1, "test");
        // With 5 wood the order takes all of it and pays 5 coins, then drops out of the order
        // list.
        dialog.ZRTOrderButtons[wood].Activate();
        Assert.Equal((0, 5), (Count("wood"), Count("coin")));
        dialog.BonusButton.Activate();
        Assert.NotNull(dialog.BonusTooltipAnchor.GetComponentInChildren<MerchantBonusMeterRewardTooltip>());
        Assert.DoesNotContain(merchant.ZRTOrders, o => o.ItemId == "wood");
        string[] orders = merchant.ZRTOrders.Select(o => o.ItemId).ToArray();
        run.Quit();

        run.Start();
        merchant = PlaceMerchant();
        Assert.Equal(orders, merchant.ZRTOrders.Select(o => o.ItemId));
        // The one filled order left the meter at 1, and the restart keeps it there.
        Assert.Equal(1, SVSingletonBehaviour<MerchantBonusManager>.Instance.Meter);
        run.Quit();
    }

    [Fact]
    public void AFullBonusMeterGivesItsTiersRewardAndTheTooltipShowsTheRewardsAndRates()
    {
        var run = new GameRun().Start();
        MerchantBonusManager bonus = SVSingletonBehaviour<MerchantBonusManager>.Instance;
        // Two progress steps fill the meter. The second returns the tier's reward of 1 gem, moves
        // to tier 1 and empties the meter.
        bonus.AddProgress();
        Dictionary<string, int> reward = bonus.AddProgress();
        Assert.Equal(1, reward["gem"]);
        Assert.Equal((1, 0, 1), (bonus.CurrentTier, bonus.Meter, Count("gem")));

        var anchor = new GameObject("anchor");
        // The tooltip is added to a bare anchor with empty text. Setup, after one more progress
        // step, fills its final-rewards grid.
        var tooltip = SVTooltip.AddTooltip(anchor, Resources.Load<GameObject>("UI/MerchantBonusTooltip"), string.Empty).GetComponent<MerchantBonusMeterRewardTooltip>();
        bonus.AddProgress();
        tooltip.Setup();
        Assert.True(tooltip.FinalMode.activeSelf);
        MerchantBonusMeterRewardCell cell = tooltip.FinalRewardsGrid.gameObject.GetComponentsInChildren<MerchantBonusMeterRewardCell>().Single();
        // The single reward cell shows an amount of +3 and a full luck meter.
        Assert.Equal(("+3", 1f), (cell.AmountLabel.text, cell.LuckMeter.sliderValue));
        run.Quit();
    }
}
