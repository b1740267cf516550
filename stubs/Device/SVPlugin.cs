// Stand-in for the game's native device plugin: there is no device home screen here, so going
// back to it is logged.
using UnityEngine;

public static class SVPlugin
{
    public static void ReturnToHomescreen()
    {
        Debug.Log("SVPlugin: return to the home screen");
    }
}
