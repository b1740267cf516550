using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine is one per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the host does, in a data folder of the test's own.</summary>
internal sealed class GameRun
{
    public readonly string DataPath;
    public readonly List<string> Log = new List<string>();

    public GameRun(string dataPath = null)
    {
        DataPath = dataPath ?? Path.Combine(AppContext.BaseDirectory, "test-data", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(DataPath, "server"));
    }

    public GameRun Service(string fileName, string json)
    {
        File.WriteAllText(Path.Combine(DataPath, "server", fileName), json);
        return this;
    }

    public GameRun Start(int frames = 10)
    {
        Log.Clear();
        EngineLoop.Begin(DataPath);
        Debug.LogWritten += Record;
        new GameObject("CastleMobileStartup").AddComponent<CastleMobileStartup>();
        EngineLoop.RunFrames(frames);
        return this;
    }

    public void Quit()
    {
        EngineLoop.Pause(true);
        EngineLoop.Quit();
        Debug.LogWritten -= Record;
    }

    private void Record(string level, string text)
    {
        Log.Add(level + ": " + text);
    }

    public int IndexOf(string text)
    {
        return Log.FindIndex(line => line.Contains(text));
    }

    // The holiday clock set through the runtime setting, as the game's operators move it.
    public static GameRun At(GameRun run, long timestamp)
    {
        return run.Service("experiments.json", "{\"castlem_override_holiday_timestamps\": 2}")
            .Service("zrt.json", "{\"TimestampOverride\": \"" + timestamp + "\"}");
    }

    // The open screen that carries a T.
    public static T Open<T>() where T : Component
    {
        return SVUIManager.Instance.GetOpenDialogs().Select(d => d.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    // What the player holds of a currency or item.
    public static int Count(string item)
    {
        return GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, item);
    }
}
