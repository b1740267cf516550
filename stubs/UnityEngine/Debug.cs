// Stand-in for the engine's UnityEngine.Debug: writes to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        // Every line written, so that the host and tests can read what the game reported.
        public static event Action<string, string> LogWritten;

        private static void Write(string level, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(level == "Log" ? text : level + ": " + text);
            LogWritten?.Invoke(level, text);
        }

        public static void Log(object message)
        {
            Write("Log", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning", message);
        }

        public static void LogError(object message)
        {
            Write("Error", message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception", exception);
        }
    }
}
