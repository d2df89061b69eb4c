/*
 * Tracks which map the player is on and where to spawn, loads map and NPC config, and fills the
 * world with other players. A map position travels as one integer: map number times 100 plus a
 * slot, with bit 30 marking a teleport. SetMapId decodes that value into MapId and SpawnPos from
 * the save file, from the actor list reply and before each map change request. ShutDown writes the
 * last value back to the save data. Player lists are requested per map and dropped if the map has
 * changed or been destroyed meanwhile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WorldMgr : ISystem
{
    public RegionWorld world;
	public MapData curMapData;
	public Dictionary<int, MapData> mapConfig;
    public Dictionary<int, NpcMapPos> npcPosConfig;
    public Dictionary<int, ActorResource> npcResConfig;
    public Dictionary<int, NpcData> npcDataConfig;

    public static WorldMgr Instance {get; private set;}
    public int MapId {get; private set;}
    public string SpawnPos {get; private set;}
	/// <summary>
	/// Last encoded map value, teleport bit included; -1 until a save file, actor list reply or map
	/// change sets it.
	/// </summary>
	private int mapSaveId = -1;
    private SocketClient client;
    private CVar hidePlayers;

    public WorldMgr()
    {
        Instance = this;
        MapId = 1;
        SpawnPos = string.Empty;
    }
	public void Start()
	{
		mapConfig = TableMgr.Instance.GetConfig<MapData>();
        npcPosConfig = TableMgr.Instance.GetConfig<NpcMapPos>();
        npcResConfig = TableMgr.Instance.GetConfig<ActorResource>();
        npcDataConfig = TableMgr.Instance.GetConfig<NpcData>();

        client = SocketClient.Instance;
        client.AddListener(new ActorList_Resp(), OnGetMapId);
        client.AddListener(new JumpMap_Resp(), OnJumpMap);          //修复11级 跳到Table不存在的地图
        client.AddListener(new Players_Resp(), OnMapPlayersRsp);

        GameDataCenter.Instance.OnLoadSaveFile += OnLoadSaveFile;
        CmdTable.RegisterCommand("JumpTo", JumpToMap);
        hidePlayers = CVar.GetSafeCvar("hidePlayer", false);

	}

    void OnGetActorList(object msg)
    {
        ActorList_Resp rsp = msg as ActorList_Resp;
        if (rsp == null || rsp.resp == null)
        {
            return;
        }
        if (world != null)
        {
            world.SetWaitEvent();
        }
    }

    void OnJumpMap(object msg)
    {

    }

	public void ShutDown()
	{
		AcotorMgrResp info = GameDataCenter.Instance.saveInfo.actorData;
		if (info != null)
			info.mapId = mapSaveId;

        Instance = null;
	}

    public GameObject LoadMapPrefab(int id)
    {
        Debugger.Log("load map id: " + id);
        // Loading a prefab or asking for a map name also sets MapId. A missing MapRes id throws
        // from the dictionary indexer.
        MapId = id;
        Dictionary<int, MapRes> maps = TableMgr.Instance.GetConfig<MapRes>();
        MapRes res = maps[id];

        return UnGfx.Load(res.path) as GameObject;
    }

    public string GetMapName(int id)
    {
        MapId = id;
        Dictionary<int, MapRes> maps = TableMgr.Instance.GetConfig<MapRes>();
        MapRes res = maps[id];

        return UnGfx.GetFileName(res.path);
    }

    public string GetBattleMapName(int id)
    {
        Dictionary<int, MapRes> maps = TableMgr.Instance.GetConfig<MapRes>();
        MapRes res = maps[id];

        return UnGfx.GetFileName(res.battleMap);
    }

    public NpcInfo[] GetNpcInfo(int posId)
    {

		// Returns null for an unknown id or a map without NPC entries. Otherwise it returns one
		// NpcInfo per non-null entry, with name, model and icon looked up through the NPC's
		// resource id.
		MapData data = null;
        if (!mapConfig.TryGetValue(posId, out data))
        {
            Debugger.Log("MapData Table does not exists id: " + posId);
            return null;
        }
        curMapData = data;
        if (curMapData.npc.Length == 0)
        {
            return null;
        }

        int count = 0;
        MapNpcInfo[] info = Array.FindAll(curMapData.npc, n => n != null);
        foreach (MapNpcInfo i in info)
        {
            if (i != null) count++;
        }
        NpcInfo[] list = new NpcInfo[count];
        for (int i = 0; i < list.Length; i++)
        {
            list[i] = new NpcInfo();
            list[i].npcId = info[i].npcID;
            list[i].level = info[i].level;
            list[i].type = info[i].type;
            list[i].exp = info[i].exp;

            int resId = GetNpcResId(list[i].npcId);
            ActorResource res = npcResConfig[resId];
            list[i].name = res.name;
            list[i].model = res.model;
            list[i].Icon = res.icon;
            list[i].normalNpc = true;

            NpcMapPos p = UnGfx.GetMapValue<NpcMapPos>(npcPosConfig, info[i].pos);
            list[i].npcPos = p.npcPos;
            list[i].posId = info[i].pos;
        }

        return list;
    }

    public int GetNpcResId(int npcId)
    {
        NpcData d = UnGfx.GetMapValue<NpcData>(npcDataConfig, npcId);
        return d.resId;
    }

    public void FsmSceneEvent(string scene)
    {
        if (world != null)
        {
            world.fsm.SendEvent(scene);
        }
    }

	public void SendMapChange(int id)
    {
        SetMapId(id);
		JumpMap_Req req = new JumpMap_Req(mapSaveId);
		SocketClient.Instance.Write(req);
    }

    void OnLoadSaveFile()
    {
        AcotorMgrResp info = GameDataCenter.Instance.saveInfo.actorData;
        if (info != null)
        {
            Debugger.Log("save file map id: " + info.mapId);
            // Values below 100 would decode to map 0, so they become 101: map 1, spawn 101.
            info.mapId = info.mapId < 100 ? 101 : info.mapId;
            SetMapId(info.mapId);
        }
    }

    void SetMapId(int id)
    {
        mapSaveId = id;
        // Example: 305 has no bit 30, so SpawnPos is "305" and MapId is 3. For 305 | (1<<30) the
        // bit is cleared, giving SpawnPos "teleport:5" and MapId 3.
        int tele = 1 << 30;
        if ((id & tele) != 0)
        {
            id &= ~tele;
            SpawnPos = string.Format("teleport:{0}", id % 100);
        }
        else
        {
            SpawnPos = id.ToString();
        }
        
        MapId = id / 100;
    }

    void OnGetMapId(object msg)
    {
        ActorList_Resp rsp = msg as ActorList_Resp;
        if (rsp == null || rsp.resp == null || rsp.errno != 0)
        {
            return;
        }
        if (world != null)
        {
            world.SetWaitEvent();
        }

        rsp.resp.mapId = rsp.resp.mapId < 100 ? 101 : rsp.resp.mapId;
        Debugger.Log("net map id: " + rsp.resp.mapId);
        SetMapId(rsp.resp.mapId);
    }

    void JumpToMap(params string[] args)
    {
        // args[1] is the map and args[2] the position, and args[0] is not read. A non-numeric map
        // throws from int.Parse.
        if (args.Length < 3)
        {
            Debugger.Log("GotoMap cmd error");
            return;
        }
        
        int id = int.Parse(args[1]);
        GoMapPos(id, args[2]);
    }

    public void GoMapPos(int id, string pos)
    {
        NpcDialogPopupManager.Instance.CloseDialog();
        // Asking for the current map and spawn only reopens the NPC dialog, so pos must then be
        // numeric. Otherwise the new target is stored and the world, if present, performs the
        // jump.
        if (MapId == id && SpawnPos == pos)
		{
            NpcDialogPopupManager.Instance.ShowNpcDialog(int.Parse(pos));
            return;
		}

		SpawnPos = pos;
        MapId = id;
        if (world != null)
		{
			world.JumpMap(id, pos);
		}
    }

    public void Teleport(int lastMap)
    {
        SpawnPos = string.Format("teleport:{0}", lastMap % 100);
        int mapId = MapId;

        int teleMask = 1 << 30;
        // Packs map, teleport flag and origin slot: map 3 from lastMap 207 gives 300 + (1<<30) + 7,
        // read back as map 3, spawn "teleport:7".
        int curValue = mapId * 100 + teleMask + lastMap % 100;

        // SendMapChange decodes the packed value again, which leaves the same map and spawn.
        // OnTelport subscribers then receive the map id.
        SendMapChange(curValue);
        OnTelport(mapId);
    }

    public void OnGoMap(string pos)
    {
        // pos is a full encoded value such as "305", not just a slot.
        int targetMap = int.Parse(pos);
        SendMapChange(targetMap);
    }

    List<string> battleZone = new List<string>();
    void SetBattleList()
    {
        Transform parent = world.transform;
        int basePos = MapId * 100;
        battleZone.Clear();
        // Collects the child node names basePos+1 through basePos+31 that exist under the world,
        // such as "301" to "331" on map 3. GetRandPos picks one of them at random, or returns
        // empty when none exist.
        for (int i = 1; i < 32; i++)
        {
            int stair = basePos + i;
            string s = stair.ToString();
            if (UnGfx.FindNode(parent, s))
            {
                battleZone.Add(s);
            }
        }
    }

    public string GetRandPos()
    {
        int count = battleZone.Count;
        if (count == 0)
        {
            return string.Empty;
        }

        int posIndex = UnityEngine.Random.Range(0, count);
        return battleZone[posIndex];
    }

    public void RequestMapPlayers()
    {
        Debugger.Log("Request robot player");
        
        world.SetGroundTex();
        // Clearing beLeave marks the map as live. While the hidePlayer console variable is set, no
        // request is sent.
        beLeave = false;
		
        if (hidePlayers.Boolean)
            return;

        CmdRequest req = new Players_Req(MapId);
        SocketClient.Instance.Write(req);
    }

    bool beLeave = false;
    void OnMapPlayersRsp(object msg)
    {
        Players_Resp rsp = msg as Players_Resp;
        if (rsp.errno != 0)
        {
            Debugger.Log("RequestMapPlayers error: {0}", rsp.errno);
            return;
        }
        // Replies for another map, or arriving after the world is gone or after OnMapDestroy set
        // beLeave, are dropped, so late lists never load robots into a new or destroyed map.
        if (rsp.roles == null || rsp.roles.Length == 0 || MapId != rsp.map || world == null || beLeave)
        {
            return;
        }
        Debugger.Log("MapPlayerRsp mapId {0}, Actors: {1}", rsp.map, rsp.roles.Length);
        SetBattleList();
        world.robots = rsp.roles;
        world.LoadRobots();
    }

    void PrintName(Players_Resp rsp)
    {
        foreach (MapPlayer info in rsp.roles)
        {
            Debugger.Log(info.name);
        }
    }

    public void OnMapDestroy(GameObject map)
    {
        beLeave = true;
        battleZone.Clear();
        world.OnMapDestroy(map);
    }

    public event OnMapTeleport OnTelport = delegate { };
}
