/*
 * Holds the client-side roster of the player's actors and the account state, and builds enemy
 * lineups for battles. Start loads the actor resource table and subscribes to server replies. The
 * actor list reply rebuilds playerList, the currency and progress fields, then raises
 * OnCreatePlayerOver; a loaded save file goes through the same handler. AddNpcEnemy or
 * AddChallengeRole fill enemyList, and FightingOver or FightNationOver clear the battle state
 * afterwards. ShutDown writes the roster back into the save data, and other systems reach the
 * manager through the static Instance set by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ActorManager : ISystem
{
    //用来名字的表,获取资源ID
    Dictionary<int, ActorResource> actorTable;
    /// <summary>
    /// Both this and actorTable are filled in Start, so any method that reads the resource table or
    /// sends through client needs Start to have run first.
    /// </summary>
    SocketClient client = null;
    /// <summary>
    /// Set by OnCreatePlayer to the roster entry whose id is 1, and null until then; the
    /// GetMainPlayer helpers read it without a check.
    /// </summary>
    private PlayerData mainPlayer;

    //固定索引的角色数组
    public ActorData[,] actorArray = new ActorData[maxX, maxY];
    /// <summary>
    /// FightingOver and FightNationOver empty this list together with enemyList and actorArray.
    /// actorArray has maxX by maxY cells, 81 in all, and both methods reset every cell to null.
    /// </summary>
    public List<PlayerData> fightList = new List<PlayerData>();

    //所有战场上角色的引用,包括主角,英雄,怪物
    public List<PlayerData> playerList;
    //怪物
    public List<ActorData> enemyList;

    /// <summary>
    /// Every event starts with an empty handler, so raising it with no subscribers never makes a
    /// null call.
    /// </summary>
    public event Action<ActorList_Resp> OnCreatePlayerOver = (a) => { };
    public event Action<int> OnCreateChallengerOver = (a) => { };
    /// <summary>
    /// true为玩家赢
    /// </summary>
    public event Action<bool, List<ActorData>> BattleOverEvent = (a, b) => { };

    /// <summary>
    /// Replaced from the actor list reply and written back to the save by ShutDown, as are
    /// curFromationid, speed and bspeed.
    /// </summary>
    public List<int> formationId = new List<int>();
    public int curFromationid;
    public float speed;
    public int bspeed;
    public int leftAutoTime;
    public int nation;
    public int chipleft;
    public int dungeonLimit;
    public int onLineStep;

    //各类自动开始的信息
    public int accAutoType;
    public int accAutoTime;
    public int accLeftCount;
    public int registedDays;
    public int sevenDayInfo;
    public int conDayFlag;
    public int firstcharge;
    public int chargereward;

    private int gold;
    private int coin;
    private int ticket;
    private int honor;

    public List<int> dugeonIDs;

    //碰撞生成点
    public Transform leftNode;
    public Transform rightNode;

    /// <summary>
    /// 是否网络模式
    /// </summary>
    public bool IsBattleType = false;
    /// <summary>
    /// Zero means not yet set; the first error-free heartbeat fills it.
    /// </summary>
    public long killTime;

    //npc还是玩家
    public bool IsNpc = true;

    /// <summary>
    /// maxX is the grid width that AddNpcEnemy uses to turn a flat position into grid coordinates.
    /// </summary>
    public const int maxX = 9;
    public const int maxY = 9;
    public const int maxPlayer = 5;

    public DungeonInfo dgnInfo = new DungeonInfo();

    public List<StatusData> status = new List<StatusData>();
    private int wenId;
    private int wuId;
    public event OnLevelUp LevelUp = (a, b) => { };
    public event Action MoneyChanage = () => { };
    public event Action<long> OnExpChanage = (a) => { };
    public event Action OnRankChanage = () => { };
    /// <summary>
    /// Each construction overwrites Instance, so the most recently created manager is the one other
    /// modules reach; ShutDown sets it back to null.
    /// </summary>
    public ActorManager()
    {
        // 对自己创建一个名为Instance的静态常量
        // 方便外部访问：其他模块要访问ActorManager里的函数只要直接
        // ActorManager.Instance.func();
        // func是ActorManger里定义的方法
        Instance = this;
        playerList = new List<PlayerData>();
        enemyList = new List<ActorData>();
    }

    public static ActorManager Instance { get; private set; }

    /// <summary>
    /// Setting any of the four currencies through its property raises MoneyChanage, even when the
    /// value is unchanged; assigning the backing field directly raises nothing.
    /// </summary>
    public int Gold
    {
        get
        {
           return gold;
        }
        set
        {
            gold = value;
            MoneyChanage();
        }
    }

    public int Coin
    {
        get
        {
            return coin;
        }
        set
        {
            coin = value;
            MoneyChanage();
        }
    }

    public int Ticket
    {
        get
        {
            return ticket;
        }
        set
        {
            ticket = value;
            MoneyChanage();
        }
    }

    public int Honor
    {
        get
        {
            return honor;
        }
        set
        {
            honor = value;
            MoneyChanage();
        }
    }

    /// <summary>
    /// Unlike the currencies, the two rank ids raise OnRankChanage only when the new value differs.
    /// </summary>
    public int WenId
    {
        get
        {
            return wenId;
        }
        set
        {
            if (wenId != value)
            {
                wenId = value;
                OnRankChanage();
            }
        }
    }

    public int WuId
    {
        get
        {
            return wuId;
        }
        set
        {
            if (wuId != value)
            {
                wuId = value;
                OnRankChanage();
            }
        }
    }

    /// <summary>
    /// Registers the reply handlers and console commands. When OnSendOffLineOver fires it requests
    /// the actor list, and the reply arrives at OnCreatePlayer. killTime is reset to zero so the
    /// next heartbeat sets it again.
    /// </summary>
    public void Start()
    {        
        actorTable = TableMgr.Instance.GetConfig<ActorResource>();
        client = SocketClient.Instance;
        client.AddListener(new AddExp_Resp(), OnAddExp);
        client.AddListener(new ActorList_Resp(), OnCreatePlayer);
        client.AddListener(new Gold_Resp(), OnGoldResp);
        client.AddListener(new HeatBeat_Resp(), OnHeatBeat);

        CmdTable.RegisterCommand("ShowExp", CmdShowExp);
        CmdTable.RegisterCommand("ShowPlayers", ShowPlayers);
        CmdTable.RegisterCommand("ReqGold", CmdReqGold);

        GameDataCenter.Instance.OnLoadSaveFile += OnLoadSaveFile;
        FrameWork.Instance.SendOffEvent += OnSendOffLineOver;
        killTime = 0;
    }    

    /// <summary>
    /// Copies live state into the save record only when one exists, then clears Instance whether or
    /// not anything was written. The actor array is rebuilt at the playerList size, so the save
    /// holds exactly the current actors, in list order.
    /// </summary>
    public void ShutDown()
    {
        var data = GameDataCenter.Instance.saveInfo.actorData;
        if (data != null)
        {
            data.coin = Coin;
            data.curFormation = curFromationid;
            data.formationId = formationId.ToArray();
            data.speed = speed;
            data.coin = Coin;
            data.ticket = Ticket;
            data.honor = honor;
            data.gold = Gold;
            data.bspeed = bspeed;
            // The remaining auto time is saved as 0 and not as leftAutoTime.
            data.autoleft = 0;
            data.nation = nation;
            data.actors = new ActorDataResp[playerList.Count];

            for (int i = 0; i < playerList.Count; i++)
            {
                PlayerData p = playerList[i];
                ActorDataResp a = new ActorDataResp();
                data.actors[i] = a;

                a.id = p.id;
                a.resId = p.resId; 
                a.name = p.actorName;
                a.level = p.level;
                a.exp = p.exp;
                a.intel = p.intelligence;
                a.prac = p.practice;
                a.activeSkills = p.activeSkills;
                a.passiveSkills = p.passiveSkills;
                a.limitSkill = p.limitSkill;
                a.skills = p.skills.ToArray();
                a.books = p.books.ToArray();
                a.equiptBooks = p.equiptBooks;
                a.exercise = p.exercise;
                a.force = p.force;
                a.cave = p.cave;
                // Each equipment slot is written to a.equipts at the same index, so that array
                // needs at least p.equipments.Length entries. An empty slot becomes 0; otherwise
                // the item's uId is stored.
                for (int j = 0; j < p.equipments.Length; j++)
                {
                    if (p.equipments[j] != null)
                    {
                        a.equipts[j] = p.equipments[j].uId; 
                    }
                    else
                    {
                        a.equipts[j] = 0;
                    }
                }
                a.career = (int)p.careerType;
                a.pos = p.pos;
                a.status = p.status;
            }
        }
        Instance = null;
    }

    /// <summary>
    /// Only the first error-free heartbeat that arrives while killTime is still 0 is used. killTime
    /// becomes the server time minus 12, for example 1000 gives 988, and the handler then
    /// unsubscribes so later heartbeats no longer reach it.
    /// </summary>
    private void OnHeatBeat(object msg)
    {
        var resp = msg as HeatBeat_Resp;        
        if (resp.errno == 0 && killTime == 0)
        {
            killTime = resp.time - 12;
            client.RemoveListner(Resp.HEATBEAT_RESP, OnHeatBeat);
            Debugger.Log("ActorMgr set killTime: {0}", killTime);            
        }
    }

    /// <summary>
    /// With at least two arguments, args[1] is parsed and sent to ReqAddExp as the position id;
    /// int.Parse throws on text that is not an integer. With fewer arguments it sends an exp query
    /// through ReqeustExp instead.
    /// </summary>
    void CmdAddExp(params string[] args)
    {
       if (args.Length > 1)
       {
           int level = int.Parse(args[1]);
           ReqAddExp(level);
       }
       else
       {
           ReqeustExp();
       }
    }
    void CmdReqGold(params string[] args)
    {
        ReqGold();
    }

    void CmdShowExp(params string[] args)
    {
       foreach (PlayerData p in playerList)
       {
           ConsoleMgr.Instance.Log("Player " + p.id + " have exp " + p.exp);
       }
    }

    void ShowPlayers(params string[] args)
    {
       foreach (PlayerData p in playerList)
       {
           string info = string.Format("player id {0}, name: {1}, level: {2}, pos: {3}, health {4}, maxHealth {5}", p.id, p.actorName, p.level, p.pos, p.health, p.maxHealth);
           Debugger.Log(info);
       }
    }

    /// <summary>
    /// Raises LevelUp with 1 as the actor id and lv as the level.
    /// </summary>
    public void SetLevelUp(int id, int lv)
    {
        LevelUp(1, lv);
    }

    /// <summary>
    /// Wraps the saved actor record in an ActorList_Resp so it follows the same path as a server
    /// reply. Nothing happens when the save has no actor record.
    /// </summary>
    private void OnLoadSaveFile()
    {
        if (GameDataCenter.Instance.saveInfo.actorData != null)
        {
            ActorList_Resp resp = new ActorList_Resp();
            resp.resp = GameDataCenter.Instance.saveInfo.actorData;
            OnCreatePlayer(resp);
        }
    }

    private void OnSendOffLineOver()
    {
        Debugger.Log("Request Actor List Info");
        client.Write(new ActorList_Req());
    }

    /// <summary>
    /// Replaces enemyList with monsters built from the NPC entries and marks the battle as against
    /// NPCs. Model and icon come from the resource table by resId, and the Dictionary indexer
    /// throws if that id is missing. Array.Copy also throws if an NPC lists more skills than the
    /// monster's arrays hold.
    /// </summary>
    public void AddNpcEnemy(NpcEnemy[] enemy, int posId)
    {
        enemyList.Clear();
        IsNpc = true;
        foreach (var i in enemy)
        {           
            MonsterData a = new MonsterData();
            a.id = i.npcId;
            a.resId = i.resId;
            a.prefabPath = actorTable[i.resId].model;
            a.iconPath = actorTable[i.resId].icon;
            a.actorName = i.name;
            a.level = i.level;
            Array.Copy(i.ActiveSkills, a.activeSkills, i.ActiveSkills.Length);
            Array.Copy(i.PassiveSkills, a.passiveSkills, i.PassiveSkills.Length);
            a.limitSkill = i.LimitSkill;
            a.InitData();
            // A flat position maps to a column of the 9-wide grid by remainder and to a row by
            // quotient: pos 20 gives gridX 2 and gridY 2.
            a.gridX = i.pos % maxX;
            a.gridY = i.pos / maxX;
            enemyList.Add(a);
        }
    }

    /// <summary>
    /// Replaces enemyList with player-like rivals and copies their full combat stats from the
    /// server rather than deriving them. Rivals with a negative npos are left out.
    /// OnCreateChallengerOver is raised with fId once the list is complete.
    /// </summary>
    public void AddChallengeRole(int fId, RivalInfo[] infos)
    {
        enemyList.Clear();
        IsNpc = false;
        foreach (var i in infos)
        {
            if (i.npos >= 0)
            {
                PlayerData a = new PlayerData();
                if (i.activeSkills != null)
                {
                    Array.Copy(i.activeSkills, a.activeSkills, i.activeSkills.Length);
                }

                if (i.passiveSkills != null)
                {
                    Array.Copy(i.passiveSkills, a.passiveSkills, i.passiveSkills.Length);
                }

                ActorResource mapValue = UnGfx.GetMapValue(this.actorTable, i.resId);
                a.resId = i.resId;
                a.id = i.id;
                a.level = i.level;
                a.actorName = i.name;
                a.prefabPath = mapValue.model;
                a.strength = i.strength;
                a.endurance = i.endurance;
                a.agile = i.agile;
                a.spirit = i.spirit;
                a.will = i.will;
                a.speed = i.speed;
                a.hits = i.hits;
                a.criDamage = i.criDamage;
                a.damage = i.damage;
                a.defense = i.defense;
                a.dodge = i.dodge;
                a.spellDamage = i.spellDam;
                a.spellDefense = i.spellDef;
                a.spellResistance = i.spellResist;
                a.health = i.health;
                // maxHealth is set from the same health value, so every rival starts at full
                // health.
                a.maxHealth = i.health;
                a.crinumber = i.crinumber;
                a.ignoreArmor = i.ignoreArmor;
                a.criPercent = i.criPer;
                a.dodgePercent = i.dodgePer;
                a.rstPercent = i.rstPer;
                a.hitsPercent = i.hitsPer;
                a.ignorePercent = i.ignorePer;
                a.counterAttack = i.counter;
                a.counterAttackRage = i.counterPer;
                a.pos = i.npos;
                a.intelligence = i.intel;
                a.rage = i.rage;
                a.limitSkill = i.limitSkill;
                enemyList.Add(a);
            }
        }
        OnCreateChallengerOver(fId);
    }

    /// <summary>
    /// Orders actors by ascending pos and puts negative positions after all others. For example,
    /// pos 3 against pos 7 returns -4, so 3 comes first.
    /// </summary>
    private int CompareActors(ActorDataResp a, ActorDataResp b)
    {
        if (a.pos < 0)
        {
            return 1;
        }

        if (b.pos < 0)
        {
            return -1;
        }
        
        return a.pos - b.pos;
    }



    /// <summary>
    /// Handles both the server actor list and a loaded save. A null message or body is logged and
    /// ignored, and a nonzero errno shows a message box and leaves all state unchanged. Otherwise
    /// it requests rank data, copies the account fields, rebuilds status and formations, and then
    /// rebuilds playerList from scratch.
    /// </summary>
    public void OnCreatePlayer(object msg)
    {
        ActorList_Resp rev = msg as ActorList_Resp;
        if (rev == null || rev.resp == null)
        {
            Debugger.LogError("OnCreatePlayer failed: msg is null");
            return;
        }

        if (rev.errno != 0)
        {
            MessageBox mBox = MessageBox.Create(MsgBoxBtn.Single);
            mBox.Text = "拉取角色数据失败, 错误码:" + rev.errno.ToString();
            Debugger.Log("OnCreatePlayer failed: " + rev.errno);
            return;
        }

        RankSys.Instance.ReqGetRankData();
        Debugger.Log("Create players");
        speed = rev.resp.speed;
        bspeed = rev.resp.bspeed;
        // Coin, Ticket and Gold go through their properties, so each raises MoneyChanage. honor,
        // wenId and wuId are set on their fields and raise no event.
        Coin = rev.resp.coin;
        honor = rev.resp.honor;
        Ticket = rev.resp.ticket;
        Gold = rev.resp.gold;
        curFromationid = rev.resp.curFormation;
        leftAutoTime = rev.resp.autoleft;
        nation = rev.resp.nation;
        chipleft = rev.resp.chipleft;
        dungeonLimit = rev.resp.dungeonLimit;
        // The List constructor throws on a null dgnIDs array, and the foreach below throws on a
        // null status array.
        dugeonIDs = new List<int>(rev.resp.dgnIDs);
        dgnInfo = rev.resp.battle;
        wenId = rev.resp.wenid;
        wuId = rev.resp.wuid;
        onLineStep = rev.resp.curOnLineStep;

        //各类自动开始的信息
        accAutoType = rev.resp.accAutoType;
        accAutoTime = rev.resp.accAutoTime;
        accLeftCount = rev.resp.accLeftCount;
        registedDays = rev.resp.registedDays;
        sevenDayInfo = rev.resp.sevenDayInfo;
        conDayFlag = rev.resp.conDayFlag;
        firstcharge = rev.resp.firstCharge;
        chargereward = rev.resp.chargereward;

        status.Clear();
        foreach (StatusData s in rev.resp.status)
        {
            status.Add(s);
        }

        formationId.Clear();
        formationId.AddRange(rev.resp.formationId);
        // The reply's own array is sorted first, so playerList is built in position order with
        // negative positions last.
        Array.Sort<ActorDataResp>(rev.resp.actors, CompareActors);

        playerList.Clear();

        var skillTable = TableMgr.Instance.GetConfig<SkillBook>();

        foreach (ActorDataResp a in rev.resp.actors)
        {
            var item = UnGfx.GetMapValue(this.actorTable, a.resId);
            PlayerData data = new PlayerData();
            data.id = a.id;
            data.resId = a.resId;
            data.pos = a.pos;
            data.prefabPath = item.model;
            data.iconPath = item.icon;
            data.actorName = a.name;
            data.level = a.level;
            data.cave = a.cave;
            data.exercise = a.exercise;
            data.force = a.force;
            data.limitSkill = a.limitSkill;
            data.careerType = (CareerType)a.career;
            data.exp = a.exp;
            data.intelligence = a.intel;
            data.practice = a.prac;
            data.status = a.status;
            data.trainingType = a.trainingType;
            data.trainigTime = a.trainingTime;
            
            if (a.activeSkills != null)
            {
                Array.Copy(a.activeSkills, data.activeSkills, a.activeSkills.Length);
            }

            if (a.passiveSkills != null)
            {
                Array.Copy(a.passiveSkills, data.passiveSkills, a.passiveSkills.Length);
            }

            /*装备秘籍id不能自动赋值*/
            if (a.equiptBooks != null)
            {
                // The first equipnum slots are set to 0, then the received ids are copied over the
                // start of the array. Each positive book id whose skill table entry has a positive
                // skillId adds that skill; a book id missing from the table throws from the
                // Dictionary indexer.
                for (int i = 0; i < a.equipnum; ++i)
                {
                    data.equiptBooks[i] = 0;
                }

                Array.Copy(a.equiptBooks, data.equiptBooks, a.equiptBooks.Length);
                foreach (var p in a.equiptBooks)
                {
                    if (p > 0 && skillTable[p].skillId > 0)
                    {
                        data.skills.Add(skillTable[p].skillId);
                    }
                }
            }

            if (a.books != null)
            {
                data.books.AddRange(a.books);
            }

            data.InitData();
            playerList.Add(data);
        }

        // The main player is the actor with id 1; if there is none, mainPlayer becomes null.
        mainPlayer = playerList.Find((PlayerData p) => { return p.id == 1; });
        OnCreatePlayerOver(rev);

        // InitData runs once on each player before the event and again after its handlers return.
        foreach (PlayerData p in playerList)
        {
            p.InitData();
        }
    }

    /// <summary>
    /// Uses the same ordering as CompareActors; SortPlayerPos applies it to the live roster.
    /// </summary>
    int SortPos(ActorData left, ActorData right)
    {
        if (left.pos < 0)
        {
            return 1;
        }

        if (right.pos < 0)
        {
            return -1;
        }

        return left.pos - right.pos;

    }
    public void SortPlayerPos()
    {
        playerList.Sort(SortPos);
    }

    public PlayerData GetPlayer(int id)
    {
        return playerList.Find((PlayerData player) => { return player.id == id; });
    }

    /// <summary>
    /// Removes only the first matching actor and ignores an unknown id.
    /// </summary>
    public void RemovePlayer(int id)
    {
        int i = playerList.FindIndex(p => p.id == id);
        if (i >= 0)
        {
            playerList.RemoveAt(i);
        }
    }

    /// <summary>
    /// Returns -1 when the id is not in the roster.
    /// </summary>
    public int GetPlayerPos(int id)
    {
        PlayerData p = GetPlayer(id);
        if (p != null)
        {
            return p.pos;
        }

        return -1;
    }

    /// <summary>
    /// Sorts a potential value into half-open ranges: below 1.0 is Good, [1.0, 1.2) is Senior,
    /// [1.2, 1.5) is Fame, [1.5, 1.9) is Hero, and 1.9 or more is Super. For example, 1.35 falls in
    /// Fame.
    /// </summary>
    public HeroQuality CalcQuality(float intelligence)
    {
        HeroQuality quality = HeroQuality.Good;

        if (intelligence < 1.0f)
        {
            quality = HeroQuality.Good;
        }
        else if (intelligence >= 1.0f && intelligence < 1.2f)
        {
            quality = HeroQuality.Senior;
        }
        else if (intelligence >= 1.2f && intelligence < 1.5f)
        {
            quality = HeroQuality.Fame;
        }
        else if (intelligence >= 1.5f && intelligence < 1.9f)
        {
            quality = HeroQuality.Hero;
        }
        else
        {
            quality = HeroQuality.Super;
        }
       
        return quality;
    }

    /// <summary>
    /// Returns a short label for each listed career and an empty string for any other value.
    /// </summary>
    public string GetCareerName(CareerType type)
    {
        if (type == CareerType.Berserker)
        {
            return "斗";
        }
        else if (type == CareerType.Tank)
        {
            return "尉";
        }
        else if (type == CareerType.Priest)
        {
            return "策";
        }
        else if (type == CareerType.Any)
        {
            return "不限";
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Appends the suffix only when GetNation recognized the nation, so an unknown value stays
    /// empty.
    /// </summary>
    public string GetNationName(Nation type)
    {
        string result = GetNation(type);
        if (result != string.Empty)
        {
            result += "国";
        }

        return result;
    }

    /// <summary>
    /// Casts the stored nation number to Nation and returns the bare name without the suffix.
    /// </summary>
    public string GetMainPlayerNation()
    {
        Nation type = (Nation)nation;

        return GetNation(type);
    }

    private string GetNation(Nation type)
    {
        if (type == Nation.N_WEI)
        {
            return "魏";
        }
        else if (type == Nation.N_SHU)
        {
            return "蜀";
        }
        else if (type == Nation.N_WU)
        {
            return "吴";
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Resets every player through InitData, hands the enemy list to BattleOverEvent, then empties
    /// enemyList, fightList and actorArray. Handlers get the same list instance that is cleared
    /// right after they return, so a handler that keeps the enemies must copy them.
    /// </summary>
    public void FightingOver(bool win)
    {
        foreach(var i in playerList)
        {
            i.InitData();
        }
        BattleOverEvent(win, this.enemyList);       
        enemyList.Clear();
        fightList.Clear();
        Array.Clear(this.actorArray, 0, this.actorArray.Length);
    }

    /// <summary>
    /// Clears the same battle state as FightingOver plus the recorded combat data, but raises no
    /// event and does not reinitialize the players.
    /// </summary>
    public void FightNationOver(bool win)
    {
        enemyList.Clear();
        fightList.Clear();
        Array.Clear(this.actorArray, 0, this.actorArray.Length);
        RecordCombat.Instance.ClearComBatData();
    }

    public void ReqAddExp(int posId)
    {
       AddExp_Req req = new AddExp_Req();
       req.posid = posId;
       client.Write(req);
    }

    public void ReqeustExp()
    {
       GetActorExp_Req req = new GetActorExp_Req();
       SocketClient.Instance.Write(req);
    }

    /// <summary>
    /// Applies exp and level from the reply to matching roster actors and skips ids that are not in
    /// the roster. A level change reruns InitData and raises LevelUp; for the main player it also
    /// opens the upgrade panel.
    /// </summary>
    void OnAddExp(object msg)
    {
       AddExp_Resp rev = msg as AddExp_Resp;
       if (rev.errno != 0)
       {
           Debugger.Log("OnAddExp error: {0}", rev.errno);
           return;
       }

       // oldMainExp takes the server value for actor 1 and newMainExp its local value before the
       // update, so the event gets the gain: 1500 from the server over 1200 locally gives 300. If
       // actor 1 is absent, the event receives 0.
       long oldMainExp = 0;
       long newMainExp = 0;

       foreach (var exp in rev.actors)
       {
           PlayerData p = playerList.Find((PlayerData t) => { return t.id == exp.id; });
           if (p == null)
           {
               continue;
           }

           if (exp.id == 1)
           {
               oldMainExp = exp.exp;
               newMainExp = p.exp;
           }
           if (p.exp != exp.exp)
           {
               p.exp = exp.exp;
           }

           if (p.level != exp.lv)
           {
               p.level = exp.lv;               
               p.InitData();
               LevelUp(p.id, exp.lv);
               this.ShowUpgradeUI(p);
           }
       }

       OnExpChanage(oldMainExp-newMainExp);
    }

    public void ReqGold()
    {
        Debugger.Log("Request my gold info");
        Gold_Req req = new Gold_Req();
        client.Write(req);
    }


    /// <summary>
    /// Writes Gold only when the server value differs, so MoneyChanage fires only on a real change.
    /// An error code is logged and the local value kept.
    /// </summary>
    void OnGoldResp(object msg)
    {
        var rev = msg as Gold_Resp;
        if (rev.errno != 0)
        {
            Debugger.LogError("OnGoldResp error: {0}", rev.errno);
            return;
        }

        Debugger.Log("you have gold: {0}", rev.gold);

        if (rev.gold != gold)
        {
            Gold = rev.gold;                      
        }
    }

    public PlayerData GetMainPlayer()
    {
        return mainPlayer;
    }

    /// <summary>
    /// Both this and GetMainPlayerLevel read mainPlayer without a null check, so they need a roster
    /// that contains id 1.
    /// </summary>
    public int GetMainPlayerId()
    {
        return mainPlayer.id;
    }

    public int GetMainPlayerLevel()
    {
        return mainPlayer.level;
    }

    private void ShowUpgradeUI(PlayerData player)
    {
       if (player == mainPlayer)
       {
            UpgradeUI ui = UIBase.CreateUI<UpgradeUI>("Prefabs/UI/UpgradeUI");
            ui.level = mainPlayer.level;
       }
    }

    /// <summary>
    /// dugeonIDs is created by OnCreatePlayer, so this must not be called before the actor list has
    /// arrived.
    /// </summary>
    public bool CanAutoDungeon(int bid)
    {
        return this.dugeonIDs.FindIndex(p => p == bid) >= 0;
    }
}
