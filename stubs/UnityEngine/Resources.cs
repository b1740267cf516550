// Stand-in for the engine's UnityEngine.Resources and TextAsset: assets loaded by name from the
// Resources folder that the build copies beside the program: prefabs (see Prefab.cs), and any
// other file as a TextAsset of its bytes.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
    }

    public static class Resources
    {
        internal static string Folder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        // The asset at path (no extension) under the Resources folder, or null where there is none.
        public static T Load<T>(string path) where T : Object
        {
            string folder = Path.GetDirectoryName(Path.Combine(Folder, path));
            string file = Directory.Exists(folder)
                ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault()
                : null;
            if (file != null && file.EndsWith(".prefab") && typeof(T).IsAssignableFrom(typeof(GameObject)))
                return (T)(Object)Prefab.Load(path, file);
            // A component type gives that component of the prefab's root object.
            if (file != null && file.EndsWith(".prefab") && typeof(Component).IsAssignableFrom(typeof(T)))
                return (T)(Object)Prefab.Load(path, file).GetComponent(typeof(T));
            if (file == null || !typeof(T).IsAssignableFrom(typeof(TextAsset)))
                return null;
            return (T)(Object)new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file) };
        }

        public static void UnloadUnusedAssets()
        {
        }
    }
}
