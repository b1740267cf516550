// The engine's part of a run: loads the start scene (one object carrying the game's start
// component, found by name as the engine finds a scene's scripts), runs frames, then pauses and
// quits the application as the engine does.
//   dotnet run --project host -- [frames]
using System;
using UnityEngine;

public static class Program
{
    public const int DefaultFrames = 300;

    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : DefaultFrames;
        EngineLoop.Begin(null);
        Type startup = typeof(SVGameManager).Assembly.GetType("CastleMobileStartup", true);
        new GameObject("CastleMobileStartup").AddComponent(startup);
        EngineLoop.RunFrames(frames);
        EngineLoop.Pause(true);
        EngineLoop.Quit();
        Console.WriteLine("Ran " + frames + " frames; data in " + Application.persistentDataPath);
        return 0;
    }
}
