// Stand-in for the vendor SDK's localisation: the strings of a file (Dialogs, Items, ...) are a
// JSON object of keys and texts in the game's Resources at ZLoc/<file>. A text names its
// parameters in braces, {amount}; T2 takes them as name and value pairs. A key with no text
// shows as the key.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Wellezo.Zdk.ZLocalization
{
    // A text that is localised when it is shown (its ToString).
    public interface ILocalizerToken
    {
    }

    public static class ZLoc
    {
        private static readonly Dictionary<string, Dictionary<string, object>> _files = new Dictionary<string, Dictionary<string, object>>();

        public static string T(string file, string key)
        {
            Dictionary<string, object> strings;
            if (!_files.TryGetValue(file, out strings))
            {
                TextAsset asset = Resources.Load<TextAsset>("ZLoc/" + file);
                strings = asset == null ? null : ZMiniJSON.Json.Deserialize(Encoding.UTF8.GetString(asset.bytes)) as Dictionary<string, object>;
                strings = strings ?? new Dictionary<string, object>();
                _files[file] = strings;
            }
            object text;
            return strings.TryGetValue(key, out text) && text is string ? (string)text : key;
        }

        // The text with its {name} parameters filled from placeholders.
        public static string T(string file, string key, Dictionary<string, object> placeholders)
        {
            string text = T(file, key);
            foreach (KeyValuePair<string, object> placeholder in placeholders)
                text = text.Replace("{" + placeholder.Key + "}", System.Convert.ToString(placeholder.Value, System.Globalization.CultureInfo.InvariantCulture));
            return text;
        }

        // Whether the file has a text for the key.
        public static bool Exists(string file, string key)
        {
            return T(file, key) != key;
        }

        // A player's name, put in a text as it is.
        public static string TN(string name)
        {
            return name;
        }

        // The text of "File.key" with its {name} parameters filled from placeholders.
        public static string T(string fileAndKey, Dictionary<string, object> placeholders)
        {
            int dot = fileAndKey.IndexOf('.');
            return T(fileAndKey.Substring(0, dot), fileAndKey.Substring(dot + 1), placeholders);
        }

        // A text to be localised where it is shown, for count of a thing ({count} in its text).
        public static ILocalizerToken TK(string file, string key, string defaultText, int count)
        {
            return new LocalizerToken(file, key, count);
        }

        private sealed class LocalizerToken : ILocalizerToken
        {
            private readonly string _file;
            private readonly string _key;
            private readonly int _count;

            public LocalizerToken(string file, string key, int count)
            {
                _file = file;
                _key = key;
                _count = count;
            }

            public override string ToString()
            {
                return T2(_file, _key, "count", _count);
            }
        }

        public static string T2(string file, string key, params object[] args)
        {
            string text = T(file, key);
            for (int i = 0; i + 1 < args.Length; i += 2)
                text = text.Replace("{" + args[i] + "}", System.Convert.ToString(args[i + 1], System.Globalization.CultureInfo.InvariantCulture));
            return text;
        }
    }
}
