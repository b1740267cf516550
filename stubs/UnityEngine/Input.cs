// Stand-in for the engine's UnityEngine.Input: the device's keys. The device's back button is
// the Escape key, as on the engine's Android player; EngineLoop.PressKey raises a press.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        // True during the frame in which the key was pressed.
        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key);
        }
    }
}
