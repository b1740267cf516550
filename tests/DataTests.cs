/*
 * Checks how the game loads its data records. StartWithData serializes a ProtoDatabase with the
 * same runtime model the game reads, and hands it to SVAssetManager as a downloaded file; Shipped
 * reads the file bundled with the tests. Records builds a small database covering a setting,
 * sorted records, item costs and expressions, a nested subtype, a data override and an experiment.
 * The tests read records back by type and id, check experiment defaults and overrides chosen
 * through the experiments.json service, and check that a shipped or missing file still lets
 * startup finish.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class DataTests
{
    // A data file written as the data tool writes it, handed to the game as a downloaded one.
    internal static GameRun StartWithData(ProtoDatabase db, GameRun run = null)
    {
        // A caller may pass a run already given service files; otherwise a plain one is made.
        run = run ?? new GameRun();
        string path = Path.Combine(run.DataPath, "ProtoDB.bytes");
        using (FileStream file = File.Create(path))
            SVProtoSerializer2.CreateRuntimeModel().Serialize(file, db);
        // The path is a static read during Start. It is cleared in finally so that a later run, or
        // a start that throws, does not go on loading this file.
        SVAssetManager.DownloadedProtoDBPath = path;
        try
        {
            return run.Start();
        }
        finally
        {
            SVAssetManager.DownloadedProtoDBPath = null;
        }
    }

    // The game's own data, as the data tool wrote it.
    internal static ProtoDatabase Shipped()
    {
        // Reads the data file copied beside the test binaries and deserializes it with the same
        // runtime model used to write it.
        using (FileStream file = File.OpenRead(Path.Combine(System.AppContext.BaseDirectory, "Resources", "ProtoDB", "ProtoDB.bytes")))
            return (ProtoDatabase)SVProtoSerializer2.CreateRuntimeModel().Deserialize(file, null, typeof(ProtoDatabase));
    }

    private static ProtoDatabase Records()
    {
        var db = new ProtoDatabase();
        // Dictionary keys become record ids: totem_b's id is read back from its key. This
        // setting's value is read back as an int.
        db.datas["EntityLoadBalance"] = new ProtoSetting { value = "7" };
        // totem_b is added before totem_a but has the larger sortKey, and the by-type dictionary
        // lists totem_a first.
        db.datas["totem_b"] = new ProtoAOETotem { sortKey = 2, totemRadius = 2.5f, totemType = "spark" };
        db.datas["totem_a"] = new ProtoAOETotem { sortKey = 1, totemCoolDownMinutes = 30 };
        db.datas["potion"] = new ProtoConsumableItem
        {
            itemName = "Potion",
            purchaseCosts = new[] { new KeyValuePair<string, int>("gold", 5), new KeyValuePair<string, int>("gems", 1) },
            visibleExpression = new ProtoExpression { expression = "getFlag('x') > 2" },
        };
        db.datas["drop_two"] = new ProtoLootTableTechnique
        {
            techniqueType = LootTechniqueType.DropN,
            techniqueData = new ProtoLootDropNTechniqueData { lootTables = new[] { "t1", "t2" }, dropCount = 2 },
        };
        // Overrides field index 2 of totem_b under the totem_size experiment. Variant 2 takes the
        // second value, 8, which the override test reads back as totemRadius.
        db.datas["bigger_totems"] = new ProtoDataOverride { experimentName = "totem_size", protoObjectId = "totem_b", overrideFieldIndex = "2", overrideValues = "4,8" };
        // This default of 2 stands while experiments.json does not name castle_size.
        db.datas["castle_size"] = new ProtoExperiment { defaultValue = 2 };
        return db;
    }

    [Fact]
    public void AnExperimentTheServiceDoesNotNameIsAtItsRecordsDefault()
    {
        var run = StartWithData(Records());
        Assert.Equal(2, ExperimentManager.GetExperimentVariant("castle_size"));
        // An experiment with no record at all reads 0.
        Assert.Equal(0, ExperimentManager.GetExperimentVariant("no_such_experiment"));
        run.Quit();

        run = StartWithData(Records(), new GameRun().Service("experiments.json", "{\"castle_size\": 1}"));
        Assert.Equal(1, ExperimentManager.GetExperimentVariant("castle_size"));
        run.Quit();
    }

    [Fact]
    public void DownloadedDataFileIsReadAndRecordsAreFoundById()
    {
        var run = StartWithData(Records());
        // The log line proves the downloaded file was the one read, and the whole log is given as
        // the failure message.
        Assert.True(run.IndexOf("ProtoDB.bytes loaded, size") >= 0, string.Join("\n", run.Log));
        // The setting's value 7 replaces the shipped file's 10.
        Assert.Equal(7, SVEntityChunkManager.EntityLoadBalance);

        ProtoAOETotem totem = SVProtoDatabase.GetDataByTypeAndId<ProtoAOETotem>("totem_b");
        Assert.Equal(("totem_b", 2, 2.5f, "spark"), (totem.id, totem.sortKey, totem.totemRadius, totem.totemType));
        // Lookup is by type and id together, so the right id asked for under the wrong type gives
        // null.
        Assert.Null(SVProtoDatabase.GetDataByTypeAndId<ProtoConsumableItem>("totem_b"));
        Assert.Equal(new[] { "totem_a", "totem_b" }, SVProtoDatabase.GetSODictionaryByType<ProtoAOETotem>().Keys);

        ProtoConsumableItem potion = SVProtoDatabase.GetDataByTypeAndId<ProtoConsumableItem>("potion");
        Assert.Equal("Potion", potion.itemName);
        Assert.Equal(new[] { "gold:5", "gems:1" }, potion.purchaseCosts.Select(c => c.Key + ":" + c.Value));
        Assert.Equal("getFlag('x') > 2", potion.visibleExpression.expression);

        // A kind with no Read method of its own, holding a nested subtype.
        ProtoLootTableTechnique technique = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTableTechnique>("drop_two");
        var dropN = Assert.IsType<ProtoLootDropNTechniqueData>(technique.techniqueData);
        Assert.Equal((LootTechniqueType.DropN, 2, "t2"), (technique.techniqueType, dropN.dropCount, dropN.lootTables[1]));
        run.Quit();
    }

    [Fact]
    public void OverrideOfTheVariantInForceChangesTheFieldItNames()
    {
        var run = StartWithData(Records(), new GameRun().Service("experiments.json", "{\"totem_size\": 2}"));
        Assert.Equal(8f, SVProtoDatabase.GetDataByTypeAndId<ProtoAOETotem>("totem_b").totemRadius);
        run.Quit();

        // Without the service naming totem_size, the record keeps its own radius of 2.5.
        run = StartWithData(Records());
        Assert.Equal(2.5f, SVProtoDatabase.GetDataByTypeAndId<ProtoAOETotem>("totem_b").totemRadius);
        run.Quit();
    }

    [Fact]
    public void ShippedDataFileIsReadWhenNothingWasDownloaded()
    {
        var run = new GameRun().Start();
        Assert.True(run.IndexOf("Protocol buffer file ProtoDB/ProtoDB loaded") >= 0);
        Assert.Equal(10, SVEntityChunkManager.EntityLoadBalance);
        run.Quit();
    }

    [Fact]
    public void MissingDownloadedFileIsLoggedWithItsPathAndTheStartGoesOn()
    {
        var run = new GameRun();
        string missing = Path.Combine(run.DataPath, "gone.bytes");
        // Points at a file that was never written, so Start has to log the missing file and go on.
        SVAssetManager.DownloadedProtoDBPath = missing;
        try
        {
            run.Start();
        }
        finally
        {
            SVAssetManager.DownloadedProtoDBPath = null;
        }
        // The log names the missing path, and the startup finish line is still reached after it.
        Assert.True(run.IndexOf("database=" + missing) >= 0, string.Join("\n", run.Log));
        Assert.True(run.IndexOf("Startup: SVGameManager finished") >= 0);
        run.Quit();
    }
}
