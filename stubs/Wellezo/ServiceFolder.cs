// Not the vendor's: the folder of this machine where the stand-ins of the game's servers keep
// their state (server/ in the application's data folder).
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Wellezo.Zdk
{
    public static class ServiceFolder
    {
        public static string PathOf(string fileName)
        {
            string folder = Path.Combine(Application.persistentDataPath, "server");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, fileName);
        }

        // The JSON object kept in the file, or an empty one where there is none.
        public static Dictionary<string, object> ReadObject(string fileName)
        {
            string path = PathOf(fileName);
            if (!File.Exists(path))
                return new Dictionary<string, object>();
            return ZMiniJSON.Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object> ?? new Dictionary<string, object>();
        }

        public static void WriteObject(string fileName, Dictionary<string, object> value)
        {
            File.WriteAllText(PathOf(fileName), ZMiniJSON.Json.Serialize(value));
        }
    }
}
