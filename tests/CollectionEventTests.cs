/*
 * Drives the winter collection event through its UI. Each test starts a GameRun at a timestamp
 * offset from EventStart, then reaches the collection dialog from the message of the day or from a
 * freshly made event building, and checks its crafting cards and the inventory counts. Runs are
 * quit and started again on the same GameRun to check what the save keeps.
 * SVTime.OverrideTimestampDelta is set to 0 before and after each test because that static
 * outlives a single run.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;

public class CollectionEventTests
{
    /// <summary>
    /// Timestamp the tests offset by 60, to land just inside the event or just before it.
    /// </summary>
    private const long EventStart = 2100000000;



    // The event's building on the land, tapped.
    private static void TapBuilding()
    {
        var building = new GameObject("winter_collection_building").AddComponent<CollectionEventBuildingBehavior>();
        // eventName is set before the click, so the tap is handled as this event's building.
        building.eventName = "winter_collection";
        EngineLoop.Click(building.gameObject);
    }

    [Fact]
    public void ATapOnTheBuildingOpensTheCollectionWhoseRecipeHatchesADragonOfTheCollection()
    {
        SVTime.OverrideTimestampDelta = 0;
        var run = At(new GameRun(), EventStart + 60).Start();
        // The message of the day leads into the event.
        CollectionEventMOTD motd = Open<CollectionEventMOTD>();
        Assert.NotNull(motd);
        motd.CTAButton.Activate();
        EngineLoop.RunFrames(2);
        CollectionEventDialog fromMotd = Open<CollectionEventDialog>();
        Assert.NotNull(fromMotd);
        SVUIManager.Instance.CloseDialog(fromMotd.gameObject);

        TapBuilding();
        CollectionEventDialog dialog = Open<CollectionEventDialog>();
        EngineLoop.RunFrames(1);
        // One frame after opening, the cards are filled in, so the hatch button's state can be
        // read.
        Assert.True(dialog.HatchButton.enabled);
        Assert.Equal(2, dialog.RewardGrid.transform.childCount);
        // Each card's first count label reads held/needed, and both ingredients are complete here,
        // which is why hatching is allowed.
        Assert.Equal(new[] { "2/2", "1/1" }, dialog.CraftingGrid.gameObject.GetComponentsInChildren<CollectionEventCraftingCard>().Select(c => c.countLabels[0].text));

        dialog.ShowHatch();
        Assert.Equal("1 red_dragon", Open<CollectionEventHatchDialog>().RewardLabel.text);
        // After the hatch there is one dragon, the snowflakes are used up, and there are 5 crowns.
        Assert.Equal((1, 0, 5), (Count("red_dragon"), Count("snowflake"), Count("crown")));
        run.Quit();

        // A restart at the same time checks that the hatched dragon was saved.
        At(run, EventStart + 60).Start();
        Assert.Equal(1, Count("red_dragon"));
        run.Quit();
        SVTime.OverrideTimestampDelta = 0;
    }

    [Fact]
    public void AMissingIngredientIsBoughtWithPremiumCurrencyOrRefusedWhenTheBalanceIsShort()
    {
        SVTime.OverrideTimestampDelta = 0;
        var run = At(new GameRun(), EventStart + 60).Start();
        SVUIManager.Instance.CloseDialog(Open<CollectionEventMOTD>().gameObject);
        // With this flag set, the first card starts short of snowflakes, and buying them out costs
        // 4 gems.
        GameInventoryManager.Instance.SetFlag("winter_collection_first_hatch_ingredients", 1);
        TapBuilding();
        CollectionEventCraftingCard snowflakes = Open<CollectionEventDialog>().CraftingGrid.gameObject.GetComponentsInChildren<CollectionEventCraftingCard>()[0];
        Assert.Equal(4, snowflakes.GetBuyoutCost());

        SVInventoryManager.Instance.Credit("gem", 3, "test");
        // 3 gems is less than the cost of 4, so the buy is refused: nothing is spent, no
        // snowflakes are given and the out-of-currency dialog opens.
        snowflakes.OnBuyButtonClick();
        Assert.Equal((3, 0), (Count("gem"), Count("snowflake")));
        Assert.NotNull(Open<OutOfCurrencyDialog>());

        SVInventoryManager.Instance.Credit("gem", 7, "test");
        // 3 + 7 = 10 gems; the buy takes 4, leaving 6, and gives the 2 snowflakes the card needed,
        // so it reads 2/2.
        snowflakes.OnBuyButtonClick();
        Assert.Equal((6, 2), (Count("gem"), Count("snowflake")));
        Assert.Equal("2/2", snowflakes.countLabels[0].text);
        run.Quit();

        // Before the event, the tap opens nothing.
        At(run, EventStart - 60).Start();
        TapBuilding();
        Assert.Null(Open<CollectionEventDialog>());
        run.Quit();
        SVTime.OverrideTimestampDelta = 0;
    }
}
