// Stand-in for the game's save server: each player's save (the user blob) is kept as JSON in
// userblob-<player>.json of the service folder; what other players send a player (its append blobs)
// in append-<blob>-<player>.txt.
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

        // Adds data to the end of a player's append blob of that name (what others send the player).
        public static void Append(string blobName, string playerId, string data)
        {
            File.AppendAllText(AppendFileOf(blobName, playerId), data);
        }

        // The player's append blob of that name, emptied when clear is set.
        public static string ReadAppended(string blobName, string playerId, bool clear)
        {
            string path = AppendFileOf(blobName, playerId);
            string data = File.Exists(path) ? File.ReadAllText(path) : string.Empty;
            if (clear)
                File.Delete(path);
            return data;
        }

        private static string AppendFileOf(string blobName, string playerId)
        {
            return ServiceFolder.PathOf("append-" + blobName + "-" + playerId + ".txt");
        }

        // The player's save, or null where there is none or it is not a JSON object.
        public static Dictionary<string, object> Load(long playerId)
        {
            string path = FileOf(playerId);
            return File.Exists(path) ? ZMiniJSON.Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object> : null;
        }
    }
}
