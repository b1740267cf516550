// Writes the game's data file: the records below, serialised with protobuf-net's runtime model
// of the data format (SVProtoSerializer2.CreateRuntimeModel).
using System;
using System.IO;

public static class Program
{
    public static int Main()
    {
        var db = new ProtoDatabase();
        // Settings that the game reads at its start.
        Setting(db, "EntityLoadBalance", "10");

        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "Game.slnx")))
            root = Path.GetDirectoryName(root);
        string path = Path.Combine(root, "src", "Resources", "ProtoDB", "ProtoDB.bytes");
        using (FileStream file = File.Create(path))
            SVProtoSerializer2.CreateRuntimeModel().Serialize(file, db);
        Console.WriteLine("Wrote " + db.datas.Count + " records to " + path);
        return 0;
    }

    private static void Setting(ProtoDatabase db, string name, string value)
    {
        db.datas[name] = new ProtoSetting { value = value };
    }
}
