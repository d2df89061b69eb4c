/*
 * Loads and runs a dungeon map scene. Awake publishes Instance, hooks Dungeon's LeaveScene, reads
 * the map and dungeon tables and creates the quit button. Start turns the map id into a file name
 * and runs CreateScene, which takes the map from the object pool or a download and then calls
 * SetScene to place it and set up the NPCs and the talk bubble. Update fills the loading bar, and
 * OnUnLoadMap hands the map back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 副本场景，继承World。
/// </summary>
public class DungeonWorld : World {

    public static DungeonWorld Instance { get; private set; }

    public PlayMakerFSM fsm;
    public PlayMakerFSM fsmCamera;

    Dictionary<int, MapRes> mapConfig;

    Dungeon dungeon;
    Transform curNpc;      // 当前挑战的NPC
    UIBubble ui;           // 显示怪物对话的UI
    Transform actorRoot;   // 存放NPC、Boss的根结点

    Dictionary<int, DungeonData> dgConfig;

    WWW www;
    LoadLevelProgress lp;
    GameObject map;

    private UIBase uiQuit;

    void Awake() {
        Instance = this;

        dungeon = Dungeon.Instance;
        dungeon.LeaveScene += OnLeaveScene;

        mapConfig  = TableMgr.Instance.GetConfig<MapRes>();
        dgConfig = TableMgr.Instance.GetConfig<DungeonData>();

        lp = LoadLevelProgress.Instance;
        lp.bar.sliderValue = 0;
        lp.label.text = "加载地图";

        uiQuit = UIBase.CreateUI<UIBase>("Prefabs/UI/QuitBtn");

        // Clearing the field when the button closes lets OnLeaveScene and OnUnLoadMap test whether
        // it still exists.
        uiQuit.OnUIClosed += delegate(UIBase u) {
            uiQuit = null;
        };
    }

    // Use this for initialization
    void Start() {
        EventLoadScene();

        int mapId = dungeon.GetMapId();
        MapRes mr = UnGfx.GetMapValue(mapConfig, mapId);
        string name = UnGfx.GetFileName(mr.path);
        StartCoroutine(CreateScene(name));
    }

    private void OnLeaveScene()
    {
        // With the quit button present, leaving goes through its FSM click event; otherwise a
        // loading screen is created and loads RegionalMap directly.
        if (uiQuit)
        {
            Debugger.LogWarning("leave dungeon scene");
            PlayMakerFSM fsm = uiQuit.GetComponent<PlayMakerFSM>();
            fsm.SendEvent("OnClick");
        }
        else
        {
            Debugger.LogWarning("error leave dungeon scene");
            LoadLevelProgress lp = UIBase.CreateUI<LoadLevelProgress>("Prefabs/UI/Loading");
            lp.Load("RegionalMap");
        }
    }

    // 创建地图
    IEnumerator CreateScene(string name) {
        Debugger.Log("Create Dungeon Scene: {0}", name);
        GameObject obj = GameObjectPool.AllocateMap(name);
        if (obj) {
            map = obj;
            map.name = name;
            SetScene(name);
            yield break;
        }

        www = null;
        // Maps not yet downloaded are fetched and awaited; otherwise the existing WWW is reused.
        if (!DownLoad.IsDown(name)) {    
            Debugger.Log("Download {0} from www", name);
            www = DownLoad.Load(name);
            yield return www;
        }else {
            www = DownLoad.GetWWW(name);
        }

        // Without a WWW the coroutine ends with no map, and SetScene never runs.
        if (www == null) {
            Debugger.LogWarning("Dungeon WWW File does not exists " + name);
            yield break;
        }

        map = Instantiate(www.assetBundle.mainAsset) as GameObject;
        map.name = name;
        Dungeon.Instance.mapName = name;
        // Caching under the map's name lets a later AllocateMap(name) return this instance.
        GameObjectPool.CacheObject(map, map.name, GOPoolType.Map);

        SetScene(name);
    }

    void SetScene(string name) {
        Transform t     = map.transform;
        t.parent        = transform;
        actorRoot       = t.FindChild("Actor");

        // InitNpc runs before SetCurNpc because, with CurNpcId 0, it replaces the id with the
        // lowest child id. The bubble is created before SetCurNpc writes to it.
        InitNpc(actorRoot, dungeon.CurNpcId);
        ui = UIBase.CreateUI<UIBubble>("Prefabs/UI/Popup");
        ui.OnUIClosed += delegate(UIBase u)
        {
            ui = null;
        };
        SetCurNpc(dungeon.CurNpcId);
        SetScale();
        SetGroundTex();
    }

    void SetProgress() {
        float fps  = 60;
        if (ShowFps.Instance != null) {
            fps = Mathf.Max(20, ShowFps.Instance.fps);
        }

        // Each frame adds 3.6/fps, which is 0.06 at 60 fps, with fps floored at 20. While www is
        // set, the value is capped by its progress, so at a progress of 0.5 the bar waits at 0.5.
        float p = lp.bar.sliderValue + 3.6f / fps;
        if (www != null) {
            p = Mathf.Min(www.progress, p);
        }
        
        lp.bar.sliderValue = p;
    }

    void DoFadeIn() {
        fsmCamera.SendEvent("FadeIn");
    }

    void Update() {
        if (this.lp == null) {
            return;
        }

        // Once the bar is full, the loading UI is closed and lp cleared, so later frames return at
        // the first check.
        if (lp.bar.sliderValue >=  1f) {
            lp.Close();
            lp = null;
            GameObjectPool.Update();
            return;
        }

        SetProgress();
    }

    void SetCurNpc(int id) {
        curNpc   = UnGfx.FindNode(actorRoot, id.ToString());
        if (curNpc == null) {
            Debugger.LogError("Dungeon not find npc node: " + id);
            return;
        }

        BoxCollider bc = curNpc.GetComponent<BoxCollider>();

        ui.followNode  = curNpc;
        Vector3 dir    = curNpc.TransformDirection(Vector3.up);
        // The bubble sits along the NPC's local up at 1.4 times its box collider height; a height
        // of 2 gives an offset of 2.8.
        ui.deltaPos    = dir * bc.size.y * 1.4f;

        DungeonData cn = UnGfx.GetMapValue(dgConfig, id);
        ui.SetPopup(cn.talking);
    }

    void InitNpc(Transform node, int npcId) {
        if (node.childCount <= 0) {
            return;
        }

        // With npcId -1 the whole node is hidden, but the loop below still runs.
        if (npcId == -1) {
            Debugger.Log("npcId == -1");
            UnGfx.FastHide(node);
        }

        // Child names are parsed as integer ids. Children below npcId are hidden, and minId,
        // seeded with the first child's id, keeps the smallest id not below npcId. For example,
        // children 3, 1, 2 with npcId 0 give minId 1, which then becomes CurNpcId.
        int minId = int.Parse(node.GetChild(0).name);
        foreach(Transform t in node) {
            int id = int.Parse(t.name);
            if (id < npcId) {
                UnGfx.FastHide(t);
            }else if (id < minId) {
                minId = id;
            }
        }

        if (npcId == 0) {
            dungeon.CurNpcId = minId;
        }
    }

    void KillNpc(int id) {
        // The fight event is sent only when Dungeon.Kill reports success.
        if (dungeon.Kill(id)) {
            fsm.SendEvent("GoFighting");
        }
    }

    public void OnUnLoadMap() {
        if (map) {
            GameObjectPool.GcMap(map, map.name, true);
            map = null;
        }
        
        // ui is set to null when the bubble closes, so it is closed here only while still open.
        if (ui) {
            ui.Close();
        }

        if (uiQuit) {
            Destroy(uiQuit.gameObject, 0.1f);
        }

        Debugger.Log("DungeonWorld OnUnLoadMap");
        Instance = null;
    }
}
