// Stand-in for the game's save server: each player's save (the user blob) is kept as JSON in
// userblob-<player>.json of the service folder.
using System.Collections.Generic;
using System.IO;

namespace Wellezo.Zdk
{
    public static class UserBlobService
    {
        private static string FileOf(long playerId)
        {
            return ServiceFolder.PathOf("userblob-" + playerId + ".json");
        }

        public static void Save(long playerId, Dictionary<string, object> blob)
        {
            File.WriteAllText(FileOf(playerId), ZMiniJSON.Json.Serialize(blob));
        }

        // The player's save, or null where there is none or it is not a JSON object.
        public static Dictionary<string, object> Load(long playerId)
        {
            string path = FileOf(playerId);
            return File.Exists(path) ? ZMiniJSON.Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object> : null;
        }
    }
}
