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
            world.AddComponent<LoginWorld>();
        else if (level == "RegionalMap")
            world.AddComponent<RegionWorld>().fsm = world.AddComponent<PlayMakerFSM>();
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
