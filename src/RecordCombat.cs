/*
 * Builds and stores combat replays. Save writes the given combat steps and the current enemy and
 * fight actors to Record.xml in the persistent data path. Load reads that file back, relinks
 * attackers and targets by their stored ids and switches to the fighting scene. CreatePkData
 * builds the same lists from a server PK message instead. actorList holds every participant and is
 * the lookup source for linking combat steps to actors, so actors must be added before any combat
 * entry is built.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

public class RecordCombat : ISystem
{
    /// <summary>
    /// Replay steps in the order they were added.
    /// </summary>
    public List<CombatData> combatList = new List<CombatData>();
    /// <summary>
    /// Every participant from both sides; combat steps find their attacker and targets here by id.
    /// </summary>
    public List<ActorData> actorList = new List<ActorData>();
    public List<ActorData> leftRecordActor = new List<ActorData>();
    public List<PlayerData> rightRecordActor = new List<PlayerData>();
    /// <summary>
    /// 资源表
    /// </summary>
    Dictionary<int, ActorResource> actorTable;
    /// <summary>
    /// Xml文件路径
    /// </summary>
    string xmlFile;
    /// <summary>
    /// 是否胜利
    /// </summary>
    public bool bWin;
    public RecordCombat()
    {
        Instance = this;
    }
    public static RecordCombat Instance
    {
        get;
        private set;
    }
    public void Start()
    {
        actorTable = TableMgr.Instance.GetConfig<ActorResource>();
    }
    public void ShutDown()
    {
    }

    /// <summary>
    /// A null array writes nothing. The uin fields copy actor ids because the file stores only ids,
    /// and Load uses them to find the actors again.
    /// </summary>
    public void Save(CombatData[] datas)
    {
        if (datas == null)
        {
            return;
        }
        XmlSerializer xmlSer = new XmlSerializer(typeof(RecordData));
        RecordData recordData = new RecordData();
        recordData.datas = new CombatData[datas.Length];

        // These hold copies of the manager's lists, so a later Clear through
        // ClearComBatData leaves the manager's enemy list untouched.
        leftRecordActor = new List<ActorData>(ActorManager.Instance.enemyList);
        // The right side keeps only players whose pos is 0 or more.
        rightRecordActor = ActorManager.Instance.playerList.FindAll(P => P.pos >= 0);

        // The file stores the full enemy list as left and the fight list as rigth, not the
        // filtered player list above.
        recordData.left = ActorManager.Instance.enemyList.ToArray();
        recordData.rigth = ActorManager.Instance.fightList.ToArray();
        for (int i = 0; i < datas.Length; i++)
        {
            CombatData data = new CombatData();
            data = datas[i];
            data.uin = datas[i].attack.id;
            for (int j = 0; j < datas[i].hurtDatas.Length; j++)
            {
                data.hurtDatas[j].uin = data.hurtDatas[j].target.id;
            }
            recordData.datas[i] = (data);
        }

        StringWriter stringWriter = new StringWriter();
        xmlSer.Serialize(stringWriter, recordData);

        // The file name is fixed and the writer does not append, so each save replaces the
        // previous record.
        xmlFile = string.Format("{0}/{1}.xml", Application.persistentDataPath, "Record");
        TextWriter writer = new StreamWriter(xmlFile, false, System.Text.Encoding.UTF8);
        writer.Write(stringWriter.ToString());
        writer.Flush();
        writer.Close();
    }

    /// <summary>
    /// A missing file is only logged. XmlResolver is null so the reader does not resolve external
    /// resources. The current replay lists are cleared before the loaded actors and steps are
    /// added.
    /// </summary>
    public void Load()
    {
        string path = string.Format("{0}/{1}.xml", Application.persistentDataPath, "Record");

        if (!File.Exists(path) || path == string.Empty)
        {
            Debugger.Log("Record.xml not exists");
            return;
        }

        TextReader reader = new StreamReader(path, System.Text.Encoding.UTF8);
        XmlSerializer xmlSer = new XmlSerializer(typeof(RecordData));

        XmlReaderSettings settings = new XmlReaderSettings();
        settings.XmlResolver = null;
        RecordData records = (RecordData)xmlSer.Deserialize(XmlReader.Create(reader, settings));
        reader.Close();
        ClearComBatData();

        foreach (ActorData a in records.left)
        {
            leftRecordActor.Add(a);
            actorList.Add(a);
        }
        foreach (ActorData a in records.rigth)
        {
            // Each rigth entry is cast to PlayerData, so the file has to hold player data on that
            // side.
            rightRecordActor.Add((PlayerData)a);
            actorList.Add(a);
        }
        foreach (CombatData c in records.datas)
        {
            CombatData combat = c;
            // Attacker and targets are found by their stored ids; an id with no matching actor
            // leaves the reference null.
            combat.attack = actorList.Find(p => combat.uin == p.id);
            foreach (HurtData hurtData in combat.hurtDatas)
            {
                hurtData.target = actorList.Find(p => hurtData.uin == p.id);
            }
            combatList.Add(combat);
        }
        // The return level and battle flag are set before the GoFighting event is sent.
        FrameWork.Instance.backLevel = "RegionalMap";
        ActorManager.Instance.IsBattleType = true;
        WorldMgr.Instance.FsmSceneEvent("GoFighting");
    }

    /// <summary>
    /// 创建战斗数据
    /// </summary>
    public void CreatePkData(PKData pkData, bool bNpc)
    {
        // The lists are cleared and both sides are created before the steps, because CreateCombat
        // finds each attacker in actorList.
        ClearComBatData();
        CreateLeftPlayer(pkData.left, pkData.lid, bNpc);
        CreateRightPlayer(pkData.right, pkData.rid);
        foreach (NationCombatData n in pkData.comList)
        {
            CreateCombat(n);
        }
    }

    /// <summary>
    /// 清除回放记录数据
    /// </summary>
    public void ClearComBatData()
    {
        rightRecordActor.Clear();
        leftRecordActor.Clear();
        combatList.Clear();
        actorList.Clear();
    }

    /// <summary>
    /// Turns server fighter info into left-side players. For NPC fights the grid comes from npos on
    /// a 9-column grid: npos 20 gives gridX 2 and gridY 2. Otherwise the formation system sets the
    /// grids from fid.
    /// </summary>
    void CreateLeftPlayer(FighterInfo[] fighters, int fid, bool bNpc)
    {
        if (fighters == null)
        {
            return;
        }
        foreach (FighterInfo f in fighters)
        {
            PlayerData playerData = new PlayerData();
            playerData.prefabPath = actorTable[f.resId].model;
            playerData.iconPath = actorTable[f.resId].icon;
            playerData.id = f.id;
            playerData.resId = f.resId;
            playerData.pos = f.npos;
            playerData.actorName = f.name;
            playerData.maxHealth = f.maxHealth;
            playerData.health = f.health;
            playerData.intelligence = f.intel;
            if (bNpc)
            {
                playerData.gridX = f.npos % 9;
                playerData.gridY = f.npos / 9;
            }
            this.actorList.Add(playerData);
            leftRecordActor.Add(playerData);
        }
        if (!bNpc)
        {
            BattleFormationSys.Instance.SetPlayerGrids(this.leftRecordActor.ToArray(), fid, false);
        }
    }

    void CreateRightPlayer(FighterInfo[] fighters, int fid)
    {
        if (fighters == null)
        {
            return;
        }
        foreach (FighterInfo f in fighters)
        {
            PlayerData playerData = new PlayerData();
            playerData.prefabPath = actorTable[f.resId].model;
            playerData.iconPath = actorTable[f.resId].icon;
            playerData.id = f.id;
            playerData.resId = f.resId;
            playerData.pos = f.npos;
            playerData.actorName = f.name;
            playerData.maxHealth = f.maxHealth;
            playerData.health = f.health;
            playerData.intelligence = f.intel;
            this.actorList.Add(playerData);
            rightRecordActor.Add(playerData);
        }
        // The right side always gets its grids from the formation system, with the flag set to
        // true.
        BattleFormationSys.Instance.SetPlayerGrids(this.rightRecordActor.ToArray(), fid, true);
    }
    /// <summary>
    /// Creates a single player and adds it to actorList and to the right side when brigt is true,
    /// else to the left side.
    /// </summary>
    void CreatePlayer(FighterInfo actor, bool brigt)
    {
        if (actor == null)
        {
            return;
        }
        PlayerData playerData = new PlayerData();
        playerData.prefabPath = actorTable[actor.resId].model;
        playerData.iconPath = actorTable[actor.resId].icon;
        playerData.id = actor.id;
        playerData.resId = actor.resId;
        playerData.pos = actor.npos;
        playerData.actorName = actor.name;
        playerData.maxHealth = actor.maxHealth;
        playerData.health = actor.health;
        playerData.intelligence = actor.intel;
        actorList.Add(playerData);
        if (brigt)
        {
            rightRecordActor.Add(playerData);
        }
        else
        {
            leftRecordActor.Add(playerData);
        }
    }

    /// <summary>
    /// Converts one server combat step. If the attacker id is not in actorList the step is logged
    /// with all known ids and skipped. A target id that is not found leaves that hurt entry's
    /// target null.
    /// </summary>
    void CreateCombat(NationCombatData bData)
    {
        CombatData combatData = new CombatData();
        combatData.skillID = bData.sid;
        combatData.skillType = (SkillTypeEnum)bData.stype;
        combatData.attack = actorList.Find(p => p.id == bData.id);
        if (combatData.attack == null)
        {
            Debugger.LogError("player id:{0} does not exist", bData.id);
            foreach (PlayerData p in actorList)
            {
                Debugger.Log("current player id is:{0}", p.id);
            }
            return;
        }
        combatData.uin = bData.id;
        combatData.effect = (HurtEffect)bData.effect;
        combatData.action = (ActionType)bData.action;
        int hurtLength = bData.hurtDatas.Length;
        combatData.hurtDatas = new HurtData[hurtLength];

        for (int i = 0; i < hurtLength; i++)
        {
            HurtData hurtData = new HurtData();
            int targetId = bData.hurtDatas[i].id;
            hurtData.target = (actorList.Find(p => p.id == targetId));
            hurtData.damage = bData.hurtDatas[i].damage;
            hurtData.act = (ActionType)bData.hurtDatas[i].act;
            hurtData.hurtEffect = (HurtEffect)bData.hurtDatas[i].effect;
            hurtData.hitBack = bData.hurtDatas[i].hitback;
            hurtData.rebound = bData.hurtDatas[i].rebound;
            hurtData.mpNum = bData.hurtDatas[i].mpnum;
            combatData.hurtDatas[i] = hurtData;
            hurtData.uin = targetId;
            if (bData.hurtDatas[i].damage2 != null)
            {
                int d2Length = bData.hurtDatas[i].damage2.Length;
                hurtData.damage2 = new int[d2Length];
                // damage2 is copied into a new array, so later changes to the message array do not
                // reach the replay.
                Array.Copy(bData.hurtDatas[i].damage2, hurtData.damage2, d2Length);
            }
        }
        combatData.powerUp = bData.powerup;
        combatData.effect = (HurtEffect)bData.effect;
        combatData.action = (ActionType)bData.action;
        combatList.Add(combatData);
    }
}
