/*
 * Tracks the player's dungeon progress and the automatic dungeon run, driven by server responses
 * registered in Start. bid holds the current dungeon and CurNpcId the next NPC to fight: 0 while a
 * newly selected dungeon is being entered, and -1 once the chain is finished. npcKilled holds the
 * NPC just fought. Kill advances CurNpcId ahead of the fight using DungeonData.next and spawns
 * enemies; BattleOver then sends DgKill on a win or rolls CurNpcId back, and OnRespDgNpcKill
 * re-enables killing. The automatic run moves between Pause, UnComplete and None in
 * ActorManager.dgnInfo; while UnComplete, a one-second timer recomputes timeLeft from server time
 * and updates AutoDungeonPanel.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Dungeon : ISystem
{
    /// <summary>
    /// Current dungeon id, or -1 when there is none. Selection, the actor list and auto-dungeon
    /// responses set it; a finished chain or a collected reward resets it.
    /// </summary>
    public int bid = -1;
    /// <summary>
    /// Entry limit taken from the actor list; one kill error code sets count to this value.
    /// </summary>
    public int maxCanFight = 5;
    public Action LeaveScene = () => { };
    /// <summary>
    /// Pool key removed from GameObjectPool when a different dungeon is selected, provided it isn't
    /// empty.
    /// </summary>
    public string mapName = string.Empty;
    /// <summary>
    /// Remembers the dungeon just finished, because BattleOver sets bid to -1 before the kill
    /// response arrives; OnRespDgNpcKill reads it then.
    /// </summary>
    private int tempBid = -1;
    private Dictionary<int, NpcMapPos> npcPosConfig;
    private Dictionary<int, DungeonData> dgConfig;
    private Dictionary<int, MapRes> mapConfig;
    private SocketClient client;

    public int MapId { get; private set; }
    public int CurNpcId { get; set; }

    private DungeonUI dgUI;
    private AutoDungeonPanel autoPanel;

    /// <summary>
    /// Set by Kill so that BattleOver only reacts to battles started from this dungeon.
    /// </summary>
    private bool bKillInDg;
    /// <summary>
    /// The NPC being fought; it is copied back into CurNpcId when the battle is lost or the server
    /// rejects certain kills.
    /// </summary>
    private int npcKilled;

    /// <summary>
    /// Dungeon entries counted so far. It comes from the actor list and is incremented when a new
    /// dungeon is selected.
    /// </summary>
    public int count;

    private TimerProc autoTimer;
    /// <summary>
    /// The server time and timeLeft captured by StartTimer. Each tick derives timeLeft from this
    /// pair instead of decrementing it, so a missed tick doesn't cause drift.
    /// </summary>
    private long bgSvrTime;
    private int bgLeftTime;
    private MessageBox checkBox;

    /// <summary>
    /// Blocks repeat reward requests until a response, success or error, comes back.
    /// </summary>
    private bool isRewarding = false;

    //表示是否可以击杀
    private bool canKill = true;

    public Dungeon()
    {
        Instance = this;
    }

    public static Dungeon Instance { get; private set; }
    /// <summary>
    /// Must run before the dungeon is used: it loads the config tables that Kill relies on and
    /// registers every response handler.
    /// </summary>
    public void Start()
    {
        CurNpcId = 0;
        canKill = true;
        npcPosConfig = TableMgr.Instance.GetConfig<NpcMapPos>();
        dgConfig = TableMgr.Instance.GetConfig<DungeonData>();

        client = SocketClient.Instance;
        client.AddListener(new DgnKill_Resp(), OnRespDgNpcKill);
        client.AddListener(new ActorList_Resp(), OnGetActorList);

        client.AddListener(new AutoDungeon_Resp(), OnReceiveAutoKillDgn);
        client.AddListener(new PauseAutoDgn_Resp(), OnReceivePauseDgn);
        client.AddListener(new AutoDgnReward_Resp(), OnReceiveAutoReward);

        // Debug console command that logs CurNpcId.
        CmdTable.RegisterCommand("ShowCurNpcId", CmdCurNpcId);

        ActorManager.Instance.BattleOverEvent += BattleOver;
        ActorManager.Instance.OnCreatePlayerOver += OnPlayerCreated;
    }

    void CmdCurNpcId(params string[] args)
    {
        Debugger.Log(CurNpcId.ToString());
    }

    /// <summary>
    /// Entry point for the auto button. It refuses with a message while idle auto time remains. A
    /// run not in Pause asks for confirmation through RequestAutoKillDgn, and a paused run is
    /// resumed by sending the request straight away.
    /// </summary>
    public void CheckAutoDgnRequest(int id)
    {
        if (ActorManager.Instance.leftAutoTime > 0)
        {
            var tips = MessageBox.Create(MsgBoxBtn.Single);
            tips.Text = "您还在自动挂机中,请先停止自动挂机";
            return;
        }

        if (ActorManager.Instance.dgnInfo.status != DungeonStatus.Pause)
        {
            // checkBox is kept in a field so the coroutine can wait on it and read the player's
            // choice.
            checkBox = MessageBox.Create(MsgBoxBtn.Both);
            checkBox.Text = "您是否需要消耗1000银币来完成自动副本";
            Fiber.Instance.StartCoroutine(RequestAutoKillDgn(id));
        }
        else
        {
            if (ActorManager.Instance.dgnInfo.status != DungeonStatus.Pause && id != bid)
            {
                count++;
            }

            bid = id;
            AutoDungeon_Req req = new AutoDungeon_Req();
            req.dungeonId = id;
            SocketClient.Instance.Write(req);
        }
    }

    /// <summary>
    /// Waits for the confirmation box to be dismissed, then stops on Cancel or when coins are under
    /// 1000. Otherwise it sets bid and sends the request.
    /// </summary>
    IEnumerator RequestAutoKillDgn(int id)
    {
        if (checkBox != null)
        {
            yield return Fiber.Instance.StartCoroutine(checkBox.DoModel());

            if (checkBox.status == MsgBoxClick.Cancel)
            {
                yield break;
            }

            if (ActorManager.Instance.Coin < 1000)
            {
                MessageBox moneyNotEnough = MessageBox.Create(MsgBoxBtn.Single);
                moneyNotEnough.Text = "您的银币低于1000, 自动副本需要消耗1000银币";
                yield break;
            }

            // Only a different dungeon counts as a new entry; restarting the current bid does not
            // raise count.
            if (ActorManager.Instance.dgnInfo.status != DungeonStatus.Pause && id != bid)
            {
                count++;
            }

            bid = id;
            AutoDungeon_Req req = new AutoDungeon_Req();
            req.dungeonId = id;
            SocketClient.Instance.Write(req);
        }
        yield break;
    }

    /// <summary>
    /// On success, the server's dungeon id becomes bid and the run becomes UnComplete. The timer
    /// and panel start only when the server reports time left.
    /// </summary>
    void OnReceiveAutoKillDgn(object msg)
    {
        AutoDungeon_Resp resp = msg as AutoDungeon_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        this.bid = resp.dungeonId;
        ActorManager.Instance.dgnInfo.status = DungeonStatus.UnComplete;
        if (resp.timeLeft > 0)
        {
            ActorManager.Instance.dgnInfo.timeLeft = resp.timeLeft;
            StartTimer();
            ShowAutoDungeonPanel();
        }
    }

    /// <summary>
    /// Restores auto-dungeon state after login. Both Pause and UnComplete recover bid from dgnInfo,
    /// but only an UnComplete run restarts the countdown and reopens the panel.
    /// </summary>
    void OnPlayerCreated(ActorList_Resp msg)
    {
        if (ActorManager.Instance.dgnInfo.status == DungeonStatus.Pause)
        {
            bid = ActorManager.Instance.dgnInfo.id;
        }

        if (ActorManager.Instance.dgnInfo.status == DungeonStatus.UnComplete)
        {
            bid = ActorManager.Instance.dgnInfo.id;

            StartTimer();

            ShowAutoDungeonPanel();
        }
    }

    /// <summary>
    /// Rebases the countdown on the current server time and remaining time. A running timer is
    /// reused, so calling this again only resets the base.
    /// </summary>
    void StartTimer()
    {
        bgSvrTime = FrameWork.Instance.ServerTime;
        bgLeftTime = ActorManager.Instance.dgnInfo.timeLeft;

        if (autoTimer == null)
        {
            // At most one timer exists; it stays in autoTimer until StopAutoTimer removes it.
            autoTimer = new TimerProc(1000, TimeIncrease, true);
            Timer.Instance.Add(autoTimer);
        }
    }

    void TimeIncrease(object obj)
    {
        // Elapsed server time since StartTimer; for example, a bgLeftTime of 600 and an offset of
        // 5 give a timeLeft of 595.
        int offet = (int)(FrameWork.Instance.ServerTime - bgSvrTime);

        ActorManager.Instance.dgnInfo.timeLeft = bgLeftTime - offet;
        if (ActorManager.Instance.dgnInfo.timeLeft >= 0)
        {
            if (autoPanel != null)
            {
                autoPanel.timeLbl.text = UnixTime.ConvertoStringTime(ActorManager.Instance.dgnInfo.timeLeft, TimeType.Minute);
            }
        }
        else
        {
            // Once timeLeft goes negative, the timer stops, timeLeft is clamped to 0 and the panel
            // is switched with SetAutoStatus(true), the same state ShowAutoDungeonPanel uses for
            // zero time.
            StopAutoTimer();

            ActorManager.Instance.dgnInfo.timeLeft = 0;
            if (autoPanel != null)
            {
                autoPanel.timeLbl.text = UnixTime.ConvertoStringTime(ActorManager.Instance.dgnInfo.timeLeft, TimeType.Minute);
                autoPanel.SetAutoStatus(true);
            }
        }
    }

    void RequestPauseAutoDgn()
    {
        // Sent from the panel's pause button, using the current bid.
        PauseAutoDgn_Req req = new PauseAutoDgn_Req();
        req.dungeonId = bid;
        SocketClient.Instance.Write(req);
    }

    void OnReceivePauseDgn(object msg)
    {
        // A confirmed pause stores the dungeon id, marks the run Pause, stops the countdown and
        // closes the panel; Show can later resume the run through CheckAutoDgnRequest.
        PauseAutoDgn_Resp resp = msg as PauseAutoDgn_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        Debugger.Log(string.Format("receive pause dugeon {0}", resp.dungeonId));

        bid = resp.dungeonId;
        ActorManager.Instance.dgnInfo.status = DungeonStatus.Pause;
        StopAutoTimer();
        if (autoPanel != null)
        {
            autoPanel.Close();
        }
    }

    void RequestAutoDgnReward()
    {
        if (isRewarding)
        {
            return;
        }

        // Sent from the panel's reward button, using the current bid.
        AutoDgnReward_Req req = new AutoDgnReward_Req();
        req.dugeonId = bid;
        SocketClient.Instance.Write(req);
        isRewarding = true;
    }

    void OnReceiveAutoReward(object msg)
    {
        // Cleared before the error check, so a failed request can be retried.
        isRewarding = false;
        AutoDgnReward_Resp resp = msg as AutoDgnReward_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        // Collecting the reward ends the run: the status becomes None and there is no current
        // dungeon.
        ActorManager.Instance.dgnInfo.status = DungeonStatus.None;
        bid = -1;
        if (autoPanel != null)
        {
            autoPanel.Close();
        }
    }

    void StopAutoTimer()
    {
        if (autoTimer != null)
        {
            Timer.Instance.Remove(autoTimer);
            autoTimer = null;
        }
    }

    public void ShutDown()
    {
        Instance = null;
    }

    /// <summary>
    /// Only battles started by Kill are handled. A win against an NPC other than CurNpcId confirms
    /// the kill to the server with DgKill; if it was the last NPC, bid is saved in tempBid and
    /// cleared. Otherwise the fought NPC goes back into CurNpcId so it can be fought again.
    /// </summary>
    void BattleOver(bool bWin, List<ActorData> list)
    {
        if (bKillInDg)
        {
            if (bWin && npcKilled != CurNpcId)
            {
                DgKill(npcKilled, bid);

                if (CurNpcId == -1)
                {
                    tempBid = bid;
                    bid = -1;
                    MapId = 0;
                }
            }
            else
            {
                CurNpcId = npcKilled;
            }
            bKillInDg = false;
        }
    }

    void OnGetActorList(object msg)
    {
        ActorList_Resp resp = msg as ActorList_Resp;
        if (resp.errno != 0)
        {
            return;
        }

        // Loads saved progress from the actor list: count, bid, the entry limit and the stored
        // NPC.
        count = resp.resp.dnum;
        bid = resp.resp.battle.id;
        CurNpcId = resp.resp.battle.npc;
        maxCanFight = resp.resp.dungeonLimit;
        Debugger.Log("limit is {0}", resp.resp.dungeonLimit);

        // A positive stored NPC is replaced by its DungeonData.next, which becomes the next
        // target; -1 means the chain was finished, so bid and MapId are cleared.
        if (CurNpcId > 0)
        {
            DungeonData config = dgConfig.GetMapValue(CurNpcId);
            CurNpcId = config.next;
        }
        else if (CurNpcId == -1)
        {
            bid = -1;
            MapId = 0;
        }
        Debugger.Log("Current Dungeon Duplicate Info bid {0} npcId {1} count {2}", bid, CurNpcId, count);
    }

    void OnRespDgNpcKill(object msg)
    {
        // Every response, success or error, re-enables Kill.
        canKill = true;
        DgnKill_Resp resp = msg as DgnKill_Resp;
        if (resp.errno != 0)
        {
            // For these two codes the rejected NPC is restored as CurNpcId, and for the next code
            // count is set to the limit. Every error shows the error tip and sets the battle's
            // return scene to RegionalMap.
            if (resp.errno == 7111 || resp.errno == 7191)
            {
                CurNpcId = npcKilled;
            }
            if (resp.errno == 7110)
            {
                count = maxCanFight;
            }
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            Debugger.Log(" Resp Dungeon {0} kill npc failed: {1} for send msg failed", MapId, resp.errno);
            FrameWork.Instance.backLevel = "RegionalMap";
            return;
        }

        // A CurNpcId of 0 means this answers the entry request sent by OnSelect, so the scene
        // moves into the dungeon.
        if (CurNpcId == 0)
        {
            Debugger.Log(" Resp select dungeon: " + MapId);
            WorldMgr.Instance.FsmSceneEvent("GoDungeon");
        }
        Debugger.Log(" Resp Dungeon {0} kill npc {1} ok, curId is {2}", MapId, npcKilled, CurNpcId);

        // After this, npcKilled equals CurNpcId until the next Kill.
        npcKilled = CurNpcId;
        // When the chain is finished, tempBid is added to dugeonIDs if ActorManager doesn't
        // already allow it for auto play.
        if (CurNpcId == -1 && !ActorManager.Instance.CanAutoDungeon(tempBid))
        {
            ActorManager.Instance.dugeonIDs.Add(tempBid);
        }
    }

    /// <summary>
    /// Parses the NPC id from args[1] and the dungeon id from args[2]; args[0] is not read.
    /// </summary>
    void DgKill(params string[] args)
    {
        int npcId = int.Parse(args[1]);
        int bId = int.Parse(args[2]);
        DgKill(npcId, bId);
    }

    /// <summary>
    /// canKill stays false until OnRespDgNpcKill handles the reply, which blocks further Kill
    /// calls.
    /// </summary>
    public void DgKill(int npcId, int bId)
    {
        Debugger.Log("Req kill dungeon npc id: {0}, bId {1}", npcId, bId);
        DgnKill_Req req = new DgnKill_Req(bId, npcId);
        client.Write(req);
        canKill = false;
    }

    /// <summary>
    /// Creates the panel only once; while it exists, further calls do nothing. Its buttons are
    /// wired to the pause and reward requests, and SetAutoStatus(false) is used while time remains.
    /// </summary>
    void ShowAutoDungeonPanel()
    {
        if (autoPanel == null)
        {
            autoPanel = UIBase.CreateUI<AutoDungeonPanel>("Prefabs/UI/AutoDungeon");
            autoPanel.OnUIClosed += CloseAutoDungeonPanel;
            autoPanel.PauseBtnClicked += RequestPauseAutoDgn;
            autoPanel.RewardBtnClicked += RequestAutoDgnReward;

            autoPanel.InitTitle(bid);
            if (ActorManager.Instance.dgnInfo.timeLeft > 0)
            {
                autoPanel.SetAutoStatus(false);
            }
            else
            {
                autoPanel.SetAutoStatus(true);
            }
        }
    }

    /// <summary>
    /// Clears the reference when the panel reports closing, so the next ShowAutoDungeonPanel call
    /// creates a new panel.
    /// </summary>
    void CloseAutoDungeonPanel(UIBase ui)
    {
        if (autoPanel != null)
        {
            autoPanel = null;
        }
    }

    public void CloseAutoPanel()
    {
        if (autoPanel != null)
        {
            autoPanel.Close();
        }
    }

    /// <summary>
    /// Handler for the ShowDungeonUI command. A paused auto run is resumed instead of opening the
    /// UI, and an UnComplete run opens nothing. A false flag closes an open window; otherwise the
    /// window is created once and returned.
    /// </summary>
    [UICommandHandler("ShowDungeonUI")]
    UIBase Show(bool flag)
    {
        if (ActorManager.Instance.dgnInfo.status == DungeonStatus.Pause)
        {
            CheckAutoDgnRequest(bid);
            return null;
        }

        if (ActorManager.Instance.dgnInfo.status == DungeonStatus.UnComplete)
        {
            return null;
        }

        if (!flag && dgUI != null)
        {
            dgUI.Close();
            dgUI = null;
            return null;
        }

        if (dgUI == null)
        {
            dgUI = UIBase.CreateUI<DungeonUI>("Prefabs/UI/Adventure");
            // Clearing dgUI when the window closes itself lets the next call recreate it.
            dgUI.OnUIClosed += (ui) => { dgUI = null; };
            dgUI.OnClick += OnSelect;
            dgUI.OnAutoBtnClick += CheckAutoDgnRequest;
        }
        return dgUI;
    }

    public void ShowAutoDgnPanel()
    {
        if (ActorManager.Instance.dgnInfo.status == DungeonStatus.UnComplete)
        {
            ShowAutoDungeonPanel();
        }
    }

    /// <summary>
    /// Returns true and shows a message while an automatic run is UnComplete, so callers can refuse
    /// the action.
    /// </summary>
    public bool IfAutoDgn()
    {
        if (ActorManager.Instance.dgnInfo.status == DungeonStatus.UnComplete)
        {
            MessageBox _msg = MessageBox.Create(MsgBoxBtn.Single);
            _msg.Text = "你还在自动副本中,请先停止或者暂停自动副本";
            return true;
        }
        return false;
    }

    /// <summary>
    /// The map id is the NPC id divided by 100 with integer division; for example, NPC 1203 gives
    /// map 12. With no positive NPC, the stored MapId is kept.
    /// </summary>
    public int GetMapId()
    {
        MapId = CurNpcId <= 0 ? MapId : CurNpcId / 100;
        return MapId;
    }

    /// <summary>
    /// Selecting a different dungeon resets progress, counts an entry and asks the server to start
    /// at NPC 0; the scene change then waits for OnRespDgNpcKill. Selecting the current dungeon
    /// again enters it directly, with a finished chain (-1) mapped back to 0.
    /// </summary>
    public void OnSelect(int mapId, int dgId)
    {
        Debugger.Log("Enter dungeon map is {0}, dgId {1}", mapId, dgId);
        if (bid != dgId)
        {
            MapId = mapId;
            CurNpcId = 0;
            bid = dgId;
            npcKilled = 0;
            count++;

            DgKill(0, bid);
            
            if (mapName != string.Empty)
            {
                GameObjectPool.RemoveKey(mapName);
            }
        }
        else
        {
            CurNpcId = CurNpcId < 0 ? 0 : CurNpcId;
            MapId = CurNpcId <= 0 ? mapId : CurNpcId / 100;

            Debugger.Log("select dungeon: " + MapId);
            WorldMgr.Instance.FsmSceneEvent("GoDungeon");
        }
    }

    /// <summary>
    /// Remaining cooldown since the last Kill, computed as 12 minus the elapsed server time; for
    /// example, 4 elapsed gives 8. Zero or below allows a new fight.
    /// </summary>
    public int GetKillCD()
    {
        int timeLeft = (int)(FrameWork.Instance.ServerTime - ActorManager.Instance.killTime);
        return 12 - timeLeft;
    }

    /// <summary>
    /// Starts a dungeon fight with the given NPC, which must be the current target, once the
    /// previous kill has been answered and the cooldown is over. On success, CurNpcId already
    /// points to the next NPC before the battle is fought, and BattleOver rolls it back on a loss.
    /// </summary>
    public bool Kill(int id)
    {
        //上次的战斗还没结束
        if (!canKill)
        {
            var box = MessageBox.Create(MsgBoxBtn.Single);
            box.Text = "等待网络数据";
            return false;
        }

        int rest = GetKillCD();
        if (rest > 0)
        {
            var box = MessageBox.Create(MsgBoxBtn.Single);
            box.Text = string.Format("你现在处于战斗疲劳中，还差{0}秒才能进行新的战斗", rest);
            return false;
        }

        if (id != CurNpcId)
        {
            Debugger.LogWarning("Dungeon does not kill CurNpcId");
            return false;
        }

        DungeonData data = null;
        if (!dgConfig.TryGetValue(id, out data))
        {
            Debugger.LogError("DungeonData Table does not exists id: " + id);
            return false;
        }

        bKillInDg = true;

        DungeonData current = null;
        dgConfig.TryGetValue(CurNpcId, out current);
        npcKilled = CurNpcId;
        CurNpcId = current != null ? current.next : -1;
        // A next value of 0, or a missing config entry, ends the chain, and the end is stored as
        // -1.
        CurNpcId = CurNpcId == 0 ? -1 : CurNpcId;
        Debugger.Log("next npc id is {0}", CurNpcId);

        int posId = data.posId;

        NpcMapPos config = npcPosConfig.GetMapValue(posId);

        int len = config.npcPos.Length;
        NpcPos[] config2 = config.npcPos;

        // Uses two passes. The first counts every position across the non-null NpcPos entries to
        // size the array; the second creates one NpcEnemy per position, each with the dungeon's
        // level. For example, entries with 2 and 3 positions give 5 enemies.
        int maxLen = 0;
        for (int i = 0; i < len; i++)
        {
            if (config2[i] != null)
                maxLen += config2[i].pos.Length;
        }

        NpcEnemy[] enemys = new NpcEnemy[maxLen];
        maxLen = 0;
        for (int i = 0; i < len; i++)
        {
            if (config2[i] != null)
            {
                for (int j = 0; j < config2[i].pos.Length; j++)
                {
                    enemys[maxLen] = new NpcEnemy();
                    enemys[maxLen].npcId = config2[i].npcId;
                    enemys[maxLen].resId = WorldMgr.Instance.GetNpcResId(config2[i].npcId);
                    enemys[maxLen].name = config2[i].name;
                    enemys[maxLen].level = data.level;
                    enemys[maxLen].pos = config2[i].pos[j];
                    maxLen++;
                }
            }
        }

        // The cooldown starts when the fight is set up, even outside the dungeon level.
        ActorManager.Instance.killTime = FrameWork.Instance.ServerTime;

        // Enemies are spawned only in the dungeon level; after the last NPC, the battle returns to
        // the regional map instead of the dungeon.
        if (Application.loadedLevel == (int)GameLevel.Dungeon)
        {
            FrameWork.Instance.backLevel = CurNpcId == -1 ? "RegionalMap" : "Dungeon";
            FrameWork.Instance.battleMap = "Dungeon";
            Debugger.Log("npc pos id is: " + posId);
            ActorManager.Instance.AddNpcEnemy(enemys, posId);
        }
        return true;
    }
}
