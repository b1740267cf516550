/*
 * Checks the loot table manager against the shipped tables and against one hand-built database. A
 * peek must match the next roll without using it up, and fixed drops must always come. Forbidden
 * items must never drop. Deck drops must come exactly once per deck. The random state of
 * techniques must survive a restart, so rolls carry on from where they stopped.
 */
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
            // Peeking twice gives the same result, and the roll that follows gives it too, so a
            // peek reads the next outcome without moving the random state on. Twenty rounds cover
            // many different outcomes.
            Dictionary<string, int> peek = Loot.PeekDoobers("lt_chest", null);
            Assert.Equal(peek, Loot.PeekDoobers("lt_chest", null));
            Assert.Equal(peek, Loot.RollDoobers("lt_chest", null));
            // Ten coins is the table's fixed drop. Banner has a zero rate, so it never appears in
            // a real roll.
            Assert.Equal(10, peek["coin"]);
            Assert.False(peek.ContainsKey("banner"));
        }
        run.Quit();
    }

    [Fact]
    public void DropRatesAddUpAndZeroRateDropsShowOnlyInTheUI()
    {
        var run = new GameRun().Start();
        // A fixed drop has rate 1. In the float overload of Assert.Equal, the third argument is
        // the number of decimal places compared.
        Assert.Equal(1f, Loot.GetDropRate("lt_chest", "coin", null));
        Assert.Equal(0.25f, Loot.GetDropRate("lt_chest", "gem", null), 3);
        Assert.Equal(new[] { "coin", "gem", "potion" }, Loot.GetPotentialRewards("lt_chest", null).Keys.OrderBy(k => k));
        // With IsUI set, zero-rate entries such as banner are listed too, so the interface can
        // show them.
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
    public void ADeckDropComesOnceInEachDeckWithEveryTechniqueAtTheRateReported()
    {
        var db = new ProtoDatabase();
        db.datas["EntityLoadBalance"] = new ProtoSetting { value = "1" };
        // A deck of 5 holds one potion, so every 5 rolls give it exactly once and its rate is 1/5
        // = 0.2.
        db.datas["lt_deck"] = new ProtoLootTable { randomDrops = new[] { new ProtoRandomLootInfo { item = "potion", amount = 1, deckSize = 5 } } };
        db.datas["ltt_deck_one"] = new ProtoLootTableTechnique { techniqueType = LootTechniqueType.DropN, techniqueData = new ProtoLootDropNTechniqueData { lootTables = new[] { "lt_deck" }, dropCount = 1 } };
        db.datas["ltt_deck_all"] = new ProtoLootTableTechnique { techniqueType = LootTechniqueType.Standard, techniqueData = new ProtoLootStandardTechniqueData { lootTables = new[] { "lt_deck" } } };
        var run = DataTests.StartWithData(db);
        // The same deck is reached directly, through a DropN technique dropping one table, and
        // through a Standard technique. All three must behave alike.
        foreach (string table in new[] { "lt_deck", "ltt_deck_one", "ltt_deck_all" })
        {
            Assert.Equal(0.2f, Loot.GetDropRate(table, "potion", null), 3);
            // Four decks of five rolls each; in every deck exactly one roll may hold the potion.
            for (int deck = 0; deck < 4; deck++)
                Assert.Equal(1, Enumerable.Range(0, 5).Count(i => Loot.RollDoobers(table, null).ContainsKey("potion")));
        }
        // A deck whose drop has come, with cards left, gives no more of it after a restart.
        while (!Loot.RollDoobers("lt_deck", null).ContainsKey("potion") || Loot.GetAlgorithm("lt_deck", "potion").Probability() != 0f)
        {
        }
        run.Quit();
        // After restarting with the same database and run, the deck keeps its place, so the potion
        // stays unavailable.
        run = DataTests.StartWithData(db, run);
        Assert.Equal(0f, Loot.GetAlgorithm("lt_deck", "potion").Probability());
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
        // Over 20 rolls the random-table technique must have picked each of its two tables at
        // least once.
        Assert.Equal(2, picked.Count);
        Dictionary<string, int> nextTable = Loot.PeekDoobers("ltt_random_table", null);
        Dictionary<string, int> nextDrop = Loot.PeekDoobers("ltt_drop_one", null);
        run.Quit();

        run.Start();
        // After the restart, the peek and the next roll equal what was seen before quitting, so
        // the technique's position was saved and not started over.
        Assert.Equal(nextTable, Loot.PeekDoobers("ltt_random_table", null));
        Assert.Equal(nextDrop, Loot.RollDoobers("ltt_drop_one", null));
        run.Quit();
    }
}
