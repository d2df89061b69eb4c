using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the game as the start does: a fresh engine, a persistent data folder of its own holding the
/// example's settings (data, or data-old: a device with an older client; device lines added), the
/// Login scene's root objects, its update chain, and a few frames. Log lines are kept in Log.
/// The server stand-in runs in this process; Login logs the known account in.
/// </summary>
public static class Game
{
    public static StringWriter Log = new StringWriter();
    public static GameServer Server;

    public static void Boot(string folder = "data", params string[] device)
    {
        // One server a process: the game keeps the first data folder's Login.xml (Config), so
        // every folder names the same port.
        if (Server == null)
        {
            Server = new GameServer();
            Server.Start(0);
        }
        EngineHost.Reset();
        ActivityButton.CloseButtons(); // the HUD's buttons of the last session are gone with it
        string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        foreach (string f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, folder)))
            File.WriteAllText(Path.Combine(data, Path.GetFileName(f)),
                File.ReadAllText(f).Replace(GameServer.DefaultPort.ToString(), Server.Port.ToString()));
        File.AppendAllLines(Path.Combine(data, "device.txt"), device);
        EngineHost.PersistentDataPath = data;
        Log = new StringWriter();
        Console.SetOut(Log);
        LoginScene.Create();
        // The scene's update chain runs first: until the login screen, a question or the loading screen.
        EngineHost.RunUntil(() => LoginWorld.Instance == null || LoginWorld.Instance.enabled
            || UnityEngine.Object.FindObjectOfType<MessageBox>() != null || LoadSourceUI.Instance != null, 150);
        EngineHost.RunFrames(3);
    }

    /// <summary>
    /// Logs account 12345678 in through the login screen and the server list, and waits until the
    /// regional map has its roster and package.
    /// </summary>
    public static void Login()
    {
        Boot();
        LoginScene.Type("Login 12345678 123456");
        Assert.True(EngineHost.RunUntil(() => GameObject.Find("Advice/Advice1") != null, 150), Log.ToString());
        EngineHost.RunFrames(3);
        LoginScene.Type("click Advice/Advice1");
        EngineHost.RunFrames(3);
        LoginScene.Type("click Ok");
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "RegionalMap"
            && ActorManager.Instance.GetMainPlayer() != null && Log.ToString().Contains("Get Backpack data ok"), 300), Log.ToString());
        EngineHost.RunFrames(10);
        // Replies to what the map's start asked for lead to more requests (the tower's first floor):
        // run until the server has had none for a few frames, so that none of them comes in later.
        int handled = -1, quiet = 0;
        EngineHost.RunUntil(() => { int n = Server.Handled; quiet = n == handled ? quiet + 1 : 0; handled = n; return quiet == 3; }, 300);
    }

    /// <summary>
    /// Runs frames until the log holds text (replies arrive on the socket between frames).
    /// </summary>
    public static void WaitFor(string text)
    {
        Assert.True(EngineHost.RunUntil(() => Log.ToString().Contains(text), 150), "no \"" + text + "\" in:\n" + Log);
    }
}
