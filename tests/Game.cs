using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the game as the start does: a fresh engine, a persistent data folder of its own holding the
/// example's settings, the Login scene's root objects, and a few frames. Log lines are kept in Log.
/// </summary>
public static class Game
{
    public static StringWriter Log = new StringWriter();

    public static void Boot()
    {
        EngineHost.Reset();
        string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        foreach (string f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data")))
            File.Copy(f, Path.Combine(data, Path.GetFileName(f)));
        EngineHost.PersistentDataPath = data;
        Log = new StringWriter();
        Console.SetOut(Log);
        LoginScene.Create();
        EngineHost.RunFrames(3);
    }
}
