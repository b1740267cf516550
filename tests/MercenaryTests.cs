/*
 * Checks hiring a mercenary: the confirmation dialog, payment from the inventory, the hire showing
 * up in game expressions, and the hire ending on time, across restarts of a run. Open<T>, from the
 * static import of GameRun, fetches the open dialog of a given type.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;

public class MercenaryTests
{
    private static MercenaryManager Mercenaries
    {
        get { return SVSingletonBehaviour<MercenaryManager>.Instance; }
    }

    private static bool Hired()
    {
        return new ProtoExpression { expression = "IsMercenaryHired('tri_jack')" }.EvaluateOrDefault(false);
    }

    [Fact]
    public void AMercenaryIsHiredForItsPriceUntilItsTimeRunsOutAndKeptInTheSave()
    {
        // The time offset is static, so it is set here and put back to 0 at the end to keep other
        // tests from seeing the 3601 s moved on below.
        SVTime.OverrideTimestampDelta = 0;
        var run = new GameRun().Start();
        // 12 gems against the 10-gem price leaves 2 after paying.
        SVInventoryManager.Instance.Credit("gem", 12, "test");
        Mercenaries.ConfirmHeroHire("tri_jack");
        SVGenericMultifunctionDialog confirm = Open<SVGenericMultifunctionDialog>();
        Assert.Equal("Hire Tri-Jack for 10 gems?", confirm.BodyLabel.text);
        // Only pressing the first button takes the price and makes the hire.
        confirm.Buttons[0].Activate();
        Assert.True(Hired());
        Assert.Equal(2, SVInventoryManager.Instance.GetCount("currency", "gem"));
        Assert.Equal(1L, new ProtoExpression { expression = "GetMercenaryHireCount('merc_tri_jack')" }.EvaluateOrDefault(0L));
        Assert.True(GameObject.Find("tri_jack").activeSelf);
        run.Quit();

        run.Start();
        Assert.True(Hired() && Mercenaries.IsHired("merc_tri_jack"));
        Assert.Equal(1, Mercenaries.GetHireCount("merc_tri_jack"));
        // Moving the clock 3601 s ahead ends the hire. The 100 frames give the manager updates in
        // which to notice.
        SVTime.OverrideTimestampDelta = 3601;
        EngineLoop.RunFrames(100);
        Assert.False(Hired());
        Assert.Equal("Tri-Jack's hire is over.", Open<SVGenericMultifunctionDialog>().BodyLabel.text);
        // The hire count stays 1 after the hire ends, so it counts hires made, not hires running.
        Assert.Equal(1, Mercenaries.GetHireCount("merc_tri_jack"));
        run.Quit();
        SVTime.OverrideTimestampDelta = 0;
    }

    [Fact]
    public void TooLittlePremiumCurrencyOpensTheOutOfCurrencyDialogAndDebitsNothing()
    {
        var run = new GameRun().Start();
        // 9 gems is one short of the 10-gem price. The count checked below shows nothing was
        // debited.
        SVInventoryManager.Instance.Credit("gem", 9, "test");
        Mercenaries.HireHero(Mercenaries.GetData("merc_tri_jack"));
        Assert.NotNull(Open<OutOfCurrencyDialog>());
        Assert.False(Hired());
        Assert.Equal(9, SVInventoryManager.Instance.GetCount("currency", "gem"));
        run.Quit();
    }

    [Fact]
    public void AHireInACurrencyThePlayerLacksOffersToBuyItInWords()
    {
        ProtoDatabase db = DataTests.Shipped();
        ((ProtoConsumableItem)db.datas["merc_tri_jack"]).purchaseCosts = new[] { new System.Collections.Generic.KeyValuePair<string, int>("coin", 400) };
        var run = DataTests.StartWithData(db);
        Mercenaries.ConfirmHeroHire("tri_jack");
        SVGenericMultifunctionDialog confirm = Open<SVGenericMultifunctionDialog>();
        Assert.Equal("Hire Tri-Jack for 400 coins?", confirm.BodyLabel.text);
        confirm.Buttons[0].Activate();
        BuyThroughDialog buy = Open<BuyThroughDialog>();
        Assert.Equal(("Not enough coins", "Buy the coins that Tri-Jack still needs?"), (buy.TitleLabel.text, buy.BodyLabel.text));
        Assert.False(Hired());
        run.Quit();
    }
}
