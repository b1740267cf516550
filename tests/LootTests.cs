using System.Collections.Generic;
using System.Linq;
using Xunit;

public class LootTests
{
    private static LootTableManager Loot
    {
        get { return SVSingletonBehaviour<LootTableManager>.Instance; }
    }

    [Fact]
    public void APeekGivesWhatTheNextRollGivesAndFixedDropsAlwaysCome()
    {
        var run = new GameRun().Start();
        for (int i = 0; i < 20; i++)
        {
            Dictionary<string, int> peek = Loot.PeekDoobers("lt_chest", null);
            Assert.Equal(peek, Loot.PeekDoobers("lt_chest", null));
            Assert.Equal(peek, Loot.RollDoobers("lt_chest", null));
            Assert.Equal(10, peek["coin"]);
            Assert.False(peek.ContainsKey("banner"));
        }
        run.Quit();
    }

    [Fact]
    public void DropRatesAddUpAndZeroRateDropsShowOnlyInTheUI()
    {
        var run = new GameRun().Start();
        Assert.Equal(1f, Loot.GetDropRate("lt_chest", "coin", null));
        Assert.Equal(0.25f, Loot.GetDropRate("lt_chest", "gem", null), 3);
        Assert.Equal(new[] { "coin", "gem", "potion" }, Loot.GetPotentialRewards("lt_chest", null).Keys.OrderBy(k => k));
        Assert.Contains("banner", Loot.GetPotentialRewards("lt_chest", new LootParameters(null) { IsUI = true }).Keys);
        Assert.Equal(new Dictionary<string, int> { { "wood", 5 }, { "stone", 3 } }, Loot.RollDoobers("ltt_standard", null));
        Assert.Equal(new Dictionary<string, int> { { "coin", 10 } }, Loot.GetFixedLoot("lt_chest"));
        run.Quit();
    }

    [Fact]
    public void ForbiddenItemsNeverDrop()
    {
        var run = new GameRun().Start();
        var noGems = new LootParameters(new[] { "gem", "potion" });
        for (int i = 0; i < 30; i++)
            Assert.Equal(new[] { "coin" }, Loot.RollDoobers("lt_chest", noGems).Keys);
        Assert.Equal(0f, Loot.GetDropRate("lt_chest", "gem", noGems));

        // A hatch gives the first table none of whose items is forbidden.
        Assert.Equal(new[] { "blue_dragon" }, Loot.RollDoobers("ltt_egg_hatch", new LootParameters(new[] { "red_dragon" })).Keys);
        Assert.Equal(new[] { "red_dragon" }, Loot.RollDoobers("ltt_egg_hatch", null).Keys);
        run.Quit();
    }

    [Fact]
    public void ADeckDropComesWithinItsDeck()
    {
        var run = new GameRun().Start();
        for (int deck = 0; deck < 5; deck++)
        {
            int potions = Enumerable.Range(0, 4).Count(i => Loot.RollDoobers("lt_chest", null).ContainsKey("potion"));
            Assert.InRange(potions, 1, 4);
        }
        run.Quit();
    }

    [Fact]
    public void SeededTechniquesGoOnFromWhereTheyStoppedAfterARestart()
    {
        var run = new GameRun().Start();
        var picked = new HashSet<string>();
        for (int i = 0; i < 20; i++)
        {
            Dictionary<string, int> roll = Loot.RollDoobers("ltt_random_table", null);
            Assert.Single(roll);
            picked.Add(roll.Keys.Single());
            Assert.Single(Loot.RollDoobers("ltt_drop_one", null));
        }
        Assert.Equal(2, picked.Count);
        Dictionary<string, int> nextTable = Loot.PeekDoobers("ltt_random_table", null);
        Dictionary<string, int> nextDrop = Loot.PeekDoobers("ltt_drop_one", null);
        run.Quit();

        run.Start();
        Assert.Equal(nextTable, Loot.PeekDoobers("ltt_random_table", null));
        Assert.Equal(nextDrop, Loot.RollDoobers("ltt_drop_one", null));
        run.Quit();
    }
}
