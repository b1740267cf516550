// Stand-in for the social network's SDK: its debug log, writing through the engine's log. The
// game's scripts also import its namespace, in which they call nothing.
using UnityEngine;

public static class FbDebug
{
    public static void Log(string message)
    {
        Debug.Log("FB: " + message);
    }
}

namespace Facebook
{
    internal static class Namespace
    {
    }
}
