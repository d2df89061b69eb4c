/*
 * Scene controller for the regional map. Awake caches the actor table and the FSM bool "waitNet".
 * Start registers this world with WorldMgr, sets up the scene and HUD, and lets the other systems
 * add their buttons. LoadRobots starts one coroutine for each robot whose redid is in the table;
 * it takes a pooled actor or loads the asset bundle and builds one from the template. The players
 * list tracks them so ClearPlayers and OnMapDestroy can return them to the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RegionWorld : World
{
    public PlayMakerFSM fsm;
    public GameObject robotTemplate;
    public MapPlayer[] robots;
    private HutongGames.PlayMaker.FsmBool waitEvent;
    private TimerProc netTimeOut;
    private Dictionary<int, ActorResource> actorTable;
    private List<RobotPlayer> players = new List<RobotPlayer>();

    public RegionWorld()
    {
    }

    /// <summary>
    /// The id and position go through PlayMaker's shared EventData before "GoMap" is sent, so the
    /// FSM can read them when the event arrives.
    /// </summary>
    public void JumpMap(int id, string pos)
    {
        HutongGames.PlayMaker.Fsm.EventData.IntData = id;
        HutongGames.PlayMaker.Fsm.EventData.StringData = pos;
        fsm.SendEvent("GoMap");
    }

    /// <summary>
    /// Hides World.Awake; the FSM has to be assigned by now, as its variables are read here.
    /// </summary>
    new void Awake()
    {
        actorTable = TableMgr.Instance.GetConfig<ActorResource>();
        waitEvent = fsm.FsmVariables.GetFsmBool("waitNet");
    }

    void Start()
    {
        SoundMgr.Instance.PlayMusic("RegionMp3");
        WorldMgr.Instance.world = this;
        SetScale();
        EventLoadScene();
        SetGroundTex();
        MenuHandler.Instance.CreateHud();
        ChatDataManager.Instance.CreateUI();
        ArenaManager.Instance.OnHudCreate();
        CountryBattleManager.Instance.OnHudCreate();
        MonsterTowerManager.Instance.OnHudCreate();
        FriendManager.Instance.OnHudCreate();
        BossSystem.Instance.OnHudCreated();
        ChargeCollectSystem.Instance.ShowEnterButton();
        // On the first entry the actor list comes after this: the systems then show their buttons.
        if (ActorManager.Instance.GetMainPlayer() != null)
        {
            SignInSys.Instance.CreateSignButton();
            SevenDayReward.Instance.ShowButton();
            OnLineRewardSys.Instance.ShowOnLineButton();
        }
        DropManager.Instance.OnRegionLoad();
    }

    /// <summary>
    /// WorldMgr may already be gone during teardown, so the world reference is cleared only while
    /// it still exists.
    /// </summary>
    void OnDestroy()
    {
        ActivityButton.CloseButtons();
        if (WorldMgr.Instance != null)
        {
            WorldMgr.Instance.world = null;
        }
    }

    public void SetWaitEvent()
    {
        waitEvent.Value = true;
    }

    public void LoadRobots()
    {
        for (int i = 0; i < robots.Length; ++i)
        {
            System.String path = null;
            ActorResource table;
            // Robots whose redid is not in the table are skipped and never loaded.
            if (actorTable.TryGetValue(robots[i].redid, out table))
            {
                path = UnGfx.GetFileName(table.model);
                if (!DownLoad.FileExists(path))
                {
                    Debugger.Log("DownLoad From www " + path);
                }
                StartCoroutine(DownLoadActor(path, robots[i]));
            }
        }
    }

    /// <summary>
    /// A pooled actor is added as it is and the coroutine ends. Only a newly built actor gets its
    /// intelligence, name, rank label and path set below.
    /// </summary>
    IEnumerator DownLoadActor(System.String path, MapPlayer data)
    {
        GameObject obj = null;
        RobotPlayer player = GameObjectPool.AllocateRobotActor(path, data);
        if (player != null)
        {
            players.Add(player);
            yield break;
        }
        WWW www = DownLoad.Load(path);
        yield return www;
        AssetBundle bundle = www.assetBundle;
        obj = bundle.mainAsset as GameObject;
        GameObject go = UnGfx.CreateGemini(robotTemplate, obj);
        player = go.GetComponent<RobotPlayer>();
        // The new object is cached under its path so a later load can take it from the pool.
        GameObjectPool.CacheObject(go, path, GOPoolType.RobotActor);
        players.Add(player);
        player.intelligence = data.poten;
        player.actorName = data.name;
        player.rank = RankSys.Instance.GetRankName(data.wenId, data.wuId);
        player.path = path;
    }

    public void ClearPlayers()
    {
        foreach (RobotPlayer p in players)
        {
            p.CloseUI();
            GameObjectPool.GcActor(p.gameObject, p.path, GOPoolType.RobotActor);
        }
        players.Clear();
    }

    /// <summary>
    /// Coroutines are stopped first so an unfinished load cannot add a player after the list has
    /// been cleared.
    /// </summary>
    public void OnMapDestroy(GameObject map)
    {
        StopAllCoroutines();
        ClearPlayers();
        if (map)
        {
            GameObjectPool.GcMap(map, map.name, true);
            map = null;
        }
    }

    public void ResetPlayerTitle()
    {
        foreach (RobotPlayer player in players)
        {
            player.SetUI();
        }
    }
}
