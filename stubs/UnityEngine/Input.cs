// Stand-in for the engine's UnityEngine.Input: the device's keys and the player's taps. The device's
// back button is the Escape key, as on the engine's Android player; EngineLoop.PressKey raises a
// press. A tap on the screen (EngineLoop.Tap) is the mouse's button 0 going up at a point, in
// pixels from the screen's bottom left.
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
        internal static bool tapped;

        public static Vector3 mousePosition { get; internal set; }

        // True during the frame in which the player's tap ended.
        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && tapped;
        }

        // True during the frame in which the key was pressed.
        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key);
        }
    }
}
