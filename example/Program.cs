// The start: the host's part of the Login scene on the engine stand-in. It creates the scene's root
// objects, runs frames, hands each line typed on standard input to the game's console (CmdTable), and
// clicks an object on `click <object path>`. At the end of input it quits through the engine's quit path.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class LoginScene
{
    /// <summary>
    /// The Login scene's root objects: the UI root, the cameras the code finds by tag, FrameWork with
    /// the console, and the "World"-tagged LoginWorld, which shows the login screen.
    /// </summary>
    public static void Create()
    {
        Tagged("UIRoot", "UIRoot");
        Tagged("GUI Camera", "GUI Camera").AddComponent<Camera>();
        Tagged("CameraRoot", "CameraRoot");
        GameObject frameWork = new GameObject("FrameWork");
        frameWork.AddComponent<FrameWork>();
        Tagged("World", "World").AddComponent<LoginWorld>();
        frameWork.AddComponent<ConsoleMgr>();
    }

    static GameObject Tagged(string name, string tag)
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        return go;
    }

    /// <summary>
    /// Runs one typed line: `click <path>` sends NGUI's OnClick to the object, anything else goes to
    /// the game's console.
    /// </summary>
    public static void Type(string line)
    {
        if (line.StartsWith("click "))
        {
            GameObject go = GameObject.Find(line.Substring(6).Trim());
            if (go == null)
                Console.WriteLine("no object " + line.Substring(6).Trim());
            else
                go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            return;
        }
        CmdTable.Execute(line);
    }
}

public static class Program
{
    public static void Main()
    {
        BlockingCollection<string> lines = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            lines.CompleteAdding();
        });
        reader.IsBackground = true;
        reader.Start();

        EngineHost.RealTime = true;
        LoginScene.Create();
        while (!lines.IsCompleted && !EngineHost.HasQuit)
        {
            EngineHost.Step();
            string line;
            while (lines.TryTake(out line))
                LoginScene.Type(line);
            Thread.Sleep(33);
        }
        EngineHost.Quit();
    }
}
