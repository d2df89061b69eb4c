// The start: the host's part of the Login scene on the engine stand-in. It creates the scene's root
// objects, runs frames, hands each line typed on standard input to the game's console (CmdTable) and
// prints what the console writes, clicks an object on `click <object path>` as a touch does (an active
// object with an enabled collider), types into an input on `type <object path> <text>` and presses the
// device's back key on `back`. At the end of input it quits through the engine's quit path.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

public static class LoginScene
{
    /// <summary>
    /// The Login scene's root objects: FrameWork with the console and the FPS label (kept across
    /// levels), then what every level holds. Each level the game loads later gets its own roots.
    /// </summary>
    public static void Create()
    {
        EngineHost.LevelLoaded -= CreateLevel;
        EngineHost.LevelLoaded += CreateLevel;
        PlayMakerFSM.Created -= Graphs.Build;
        PlayMakerFSM.Created += Graphs.Build;
        GameObject frameWork = new GameObject("FrameWork");
        frameWork.AddComponent<FrameWork>();
        CreateLevel("Login");
        frameWork.AddComponent<ConsoleMgr>();
        UnGfx.Attach(frameWork.transform, UnGfx.CreateGameObjectFromPrefab("Prefabs/UI/ShowFps").transform);
    }

    /// <summary>
    /// A level's root objects, as its scene would hold them: the UI root with its "Right" anchor,
    /// the cameras the code finds by tag, the loading bar of the dungeon and the fight, the fight's
    /// camera shake and UI pool, and the "World"-tagged world of the level.
    /// </summary>
    static void CreateLevel(string level)
    {
        Transform uiRoot = Tagged("UIRoot", "UIRoot").transform;
        UnGfx.Attach(uiRoot, new GameObject("Right").transform);
        GameObject gui = Tagged("GUI Camera", "GUI Camera");
        gui.AddComponent<Camera>();
        gui.AddComponent<UICamera>();
        gui.AddComponent<AudioSource>();
        GameObject mainCamera = Tagged("Main Camera", "MainCamera");
        mainCamera.AddComponent<Camera>();
        GameObject cameraRoot = Tagged("CameraRoot", "CameraRoot");
        UnGfx.Attach(cameraRoot.transform, mainCamera.transform);
        if (level == "Dungeon" || level == "FightingZone")
            UIBase.CreateUI<LoadLevelProgress>("Prefabs/UI/Loading");
        if (level == "FightingZone")
        {
            cameraRoot.AddComponent<PlayMakerFSM>();
            new GameObject("UIPool").AddComponent<PathologicalGames.SpawnPool>();
        }
        GameObject world = Tagged("World", "World");
        world.SetActive(false);
        if (level == "Login")
        {
            // The login screen (LoginWorld's Start) waits for the scene's update chain (Graphs.Login).
            world.AddComponent<LoginWorld>().enabled = false;
            world.AddComponent<PlayMakerFSM>();
        }
        else if (level == "RegionalMap")
        {
            RegionWorld region = world.AddComponent<RegionWorld>();
            region.fsm = world.AddComponent<PlayMakerFSM>();
            region.robotTemplate = (GameObject)UnGfx.Load("Prefabs/RobotTemplate");
        }
        else if (level == "Dungeon")
        {
            DungeonWorld dungeon = world.AddComponent<DungeonWorld>();
            dungeon.fsm = world.AddComponent<PlayMakerFSM>();
            dungeon.fsmCamera = world.AddComponent<PlayMakerFSM>();
        }
        else if (level == "FightingZone")
        {
            world.AddComponent<FightingWorld>().fsm = world.AddComponent<PlayMakerFSM>();
            world.AddComponent<FightingDataProxy>().fsm = world.GetComponent<PlayMakerFSM>();
        }
        world.SetActive(true);
    }

    static GameObject Tagged(string name, string tag)
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        return go;
    }

    /// <summary>
    /// Runs one typed line: `click <path>` sends NGUI's OnClick to the object when a touch reaches it
    /// (active, with an enabled collider), `type <path> <text>` gives the input the text as the
    /// keyboard does (select, text, Enter), `back` is the device's back key, anything else goes to
    /// the game's console.
    /// </summary>
    public static void Type(string line)
    {
        if (line.StartsWith("click "))
        {
            GameObject go = GameObject.Find(line.Substring(6).Trim());
            if (go == null)
                Console.WriteLine("no object " + line.Substring(6).Trim());
            else if (!go.activeInHierarchy || go.collider == null || !go.collider.enabled)
                Console.WriteLine("no touch reaches " + line.Substring(6).Trim());
            else
                go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            return;
        }
        if (line.StartsWith("type "))
        {
            string[] words = line.Substring(5).Trim().Split(new char[] { ' ' }, 2);
            GameObject go = GameObject.Find(words[0]);
            if (go == null || go.GetComponent<UIInput>() == null)
                Console.WriteLine("no input " + words[0]);
            else
            {
                go.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
                go.GetComponent<UIInput>().text = words.Length > 1 ? words[1] : "";
                go.SendMessage("OnInput", "\n", SendMessageOptions.DontRequireReceiver);
            }
            return;
        }
        if (line.Trim() == "back")
        {
            Device.Back();
            return;
        }
        Execute(line);
    }

    /// <summary>
    /// Runs a line on the game's console and prints what the console writes for it (its screen,
    /// which never opens here) but the line itself and what the log printed already.
    /// </summary>
    static void Execute(string line)
    {
        List<string> shown = ConsoleMgr.Instance.GetTextData().textlist;
        int count = shown.Count;
        TextWriter output = Console.Out, errors = Console.Error;
        StringWriter printed = new StringWriter(), warned = new StringWriter();
        Console.SetOut(printed);
        Console.SetError(warned);
        CmdTable.Execute(line);
        Console.SetOut(output);
        Console.SetError(errors);
        output.Write(printed);
        errors.Write(warned);
        string log = printed.ToString() + warned;
        for (int i = count; i < shown.Count; i++)
        {
            string text = shown[i].Substring(8, shown[i].Length - 11); // without its colour and "[-]"
            if (!text.StartsWith(">>> ") && !log.Contains(text.TrimStart('*', ' ')))
                output.WriteLine(text);
        }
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
