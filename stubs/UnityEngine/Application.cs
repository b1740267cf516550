// Stand-in for the engine's UnityEngine.Application: where the application keeps its files.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string _persistentDataPath;

        // The folder of this machine that stands for the device's storage: GAME_DATA_PATH, or
        // game-data under the current folder.
        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                    Begin(null);
                return _persistentDataPath;
            }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        // Nothing is drawn, so the shot is a blank placeholder file.
        public static void CaptureScreenshot(string filename)
        {
            File.WriteAllBytes(filename, new byte[0]);
        }

        internal static void Begin(string dataPath)
        {
            _persistentDataPath = Path.GetFullPath(dataPath
                ?? Environment.GetEnvironmentVariable("GAME_DATA_PATH")
                ?? Path.Combine(Directory.GetCurrentDirectory(), "game-data"));
            Directory.CreateDirectory(_persistentDataPath);
        }
    }
}
