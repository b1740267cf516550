using System.Linq;
using UnityEngine;
using Xunit;

public class CollectionEventTests
{
    private const long EventStart = 2100000000;

    private static GameRun At(GameRun run, long timestamp)
    {
        return run.Service("experiments.json", "{\"castlem_override_holiday_timestamps\": 2}")
            .Service("zrt.json", "{\"TimestampOverride\": \"" + timestamp + "\"}");
    }

    private static T Open<T>() where T : Component
    {
        return SVUIManager.Instance.GetOpenDialogs().Select(d => d.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    private static int Count(string item)
    {
        return GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, item);
    }

    // The event's building on the land, tapped.
    private static void TapBuilding()
    {
        var building = new GameObject("winter_collection_building").AddComponent<CollectionEventBuildingBehavior>();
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
        Assert.Equal(2, dialog.RewardGrid.transform.childCount);
        Assert.Equal(new[] { "2/2", "1/1" }, dialog.CraftingGrid.gameObject.GetComponentsInChildren<CollectionEventCraftingCard>().Select(c => c.countLabels[0].text));

        dialog.ShowHatch();
        Assert.Equal("1 red_dragon", Open<CollectionEventHatchDialog>().RewardLabel.text);
        Assert.Equal((1, 0, 5), (Count("red_dragon"), Count("snowflake"), Count("crown")));
        run.Quit();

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
        GameInventoryManager.Instance.SetFlag("winter_collection_first_hatch_ingredients", 1);
        TapBuilding();
        CollectionEventCraftingCard snowflakes = Open<CollectionEventDialog>().CraftingGrid.gameObject.GetComponentsInChildren<CollectionEventCraftingCard>()[0];
        Assert.Equal(4, snowflakes.GetBuyoutCost());

        SVInventoryManager.Instance.Credit("gem", 3, "test");
        snowflakes.OnBuyButtonClick();
        Assert.Equal((3, 0), (Count("gem"), Count("snowflake")));
        Assert.NotNull(Open<OutOfCurrencyDialog>());

        SVInventoryManager.Instance.Credit("gem", 7, "test");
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
