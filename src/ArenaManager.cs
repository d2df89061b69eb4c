/*
 * Runs a timed arena mode on the client. Start registers socket response handlers, and the
 * player's arena state lives in one ArenaData object. Each Req method writes one request message.
 * Its matching Rsp handler shows the error and returns on a nonzero errno; otherwise it copies
 * fields into ArenaData and refreshes any arena UI that is open. A heartbeat handler uses the
 * server time to decide when the arena opens, and the begin and end responses flip isArenaStart
 * and isArenaEnd. A finished PK response sends the player into a battle scene, and OnHudCreate on
 * the regional map then reopens the panel or shows the end rewards.
 */
using System;
using UnityEngine;

public class ArenaManager : ISystem {
    /// <summary>
    /// Stays true until a finished PK result sends the player to a fight. OnHudCreate reopens the
    /// panel only when it is false, and ResetArena and RspLeaveArena set it back to true.
    /// </summary>
    private bool bfrist = true;

    public ArenaManager() {
        // The most recently constructed manager becomes Instance, and ShutDown sets it back to
        // null.
        Instance = this;
    }

    public static ArenaManager Instance {
        get;
        private set;
    }

    /// <summary>
    /// Set by the heartbeat window check or by RspArenaBegin, and required before ShowArenaButton
    /// creates the button.
    /// </summary>
    public bool isArenaStart;
    public bool inBattle;
    /// <summary>
    /// Set by RspArenaEnd. It makes OnHudCreate show rewards instead of reopening the panel, and
    /// makes OnHeatBeat drop its listener.
    /// </summary>
    private bool isArenaEnd;
    /// <summary>
    /// True while a PK result has sent the player to a fight that is not yet confirmed. It defers
    /// end-of-arena cleanup in RspArenaEnd and gates ReqArenaConfrimBattle.
    /// </summary>
    private bool isArenaBattle;

    public void ShutDown() {
        if (arenaUI) {
            arenaUI.Close();
        }

        Instance = null;
    }

    ArenaData arenaData;
    ArenaUI arenaUI;
    RichTextData richTextData;
    ArenaButton buttonUI;
    EnterArenaUI enterUI;
    ArenaEndTips rewardUI;
    /// <summary>
    /// Non-null only while the countdown is running, so BeginCountDownTimer never adds a second
    /// timer.
    /// </summary>
    TimerProc countDownTimer;

    /// <summary>
    /// Must run before any request or response, because every handler reads arenaData and the panel
    /// reads richTextData.
    /// </summary>
    public void Start() {
        arenaData = new ArenaData();

        richTextData = new RichTextData(500);

        SocketClient.Instance.AddListener(new ArenaPK_Resp(), new MsgDelegate(RspArenaPK));
        SocketClient.Instance.AddListener(new ArenaFetch_Resp(), new MsgDelegate(RspFetchArenaInfo));
        SocketClient.Instance.AddListener(new ArenaBegin_Resp(), new MsgDelegate(RspArenaBegin));
        SocketClient.Instance.AddListener(new ArenaEnter_Resp(), new MsgDelegate(RspArenaEnter));
        SocketClient.Instance.AddListener(new ArenaFighterPush_Resp(), new MsgDelegate(RspFigherInfoPush));
        SocketClient.Instance.AddListener(new ArenaEnd_Resp(), new MsgDelegate(RspArenaEnd));
        SocketClient.Instance.AddListener(new ArenaConfrim_Resp(), new MsgDelegate(RspArenaConfrimBattle));
        SocketClient.Instance.AddListener(new ArenaBattleInfo_Resp(), new MsgDelegate(RspArenaBattleInfo));
        SocketClient.Instance.AddListener(new ArenaLeave_Resp(), new MsgDelegate(RspLeaveArena));
        SocketClient.Instance.AddListener(new ArenaUseBuf_Resp(), new MsgDelegate(RspArenaUseBuf));
        SocketClient.Instance.AddListener(new RefreshFighter_Resp(), new MsgDelegate(RspArenaRefresh));
        // The heartbeat listener stays registered until OnHeatBeat finds the open window or sees
        // the arena ended.
        SocketClient.Instance.AddListener(new HeatBeat_Resp(), new MsgDelegate(OnHeatBeat));

        // The button check needs the main player's level, so it is retried once the player actors
        // exist.
        ActorManager.Instance.OnCreatePlayerOver += OnCreatePlayerOver;

        CmdTable.RegisterCommand("showArena", showArena);
    }

    void showArena(params string[] args) {
        Show(true);
    }

    void OnCreatePlayerOver(ActorList_Resp resp) {
        ShowArenaButton();
    }

    public ArenaData GetArenaData() {
        return arenaData;
    }

    public void OnHudCreate() {
        // Only the regional map acts. After a fight (bfrist false) in an arena that has not ended,
        // the panel reopens and the pending battle is confirmed. If the arena ended meanwhile, the
        // panel closes, the flags reset and the reward tips show. ResetArena leaves arenaData.rank
        // intact, so ShowRewardUI still sees it.
        if(Application.loadedLevelName == "RegionalMap") {
            if (!bfrist && !isArenaEnd) {
                Show(true);
                ReqArenaConfrimBattle();
            }

            if (isArenaEnd) {
                Show(false);
                ResetArena();
                ShowRewardUI();
            }
        }
    }

    /// <summary>
    /// Clears only the flags. arenaData and any open panels are left as they are.
    /// </summary>
    void ResetArena() {
        isArenaStart = false;
        inBattle = false;
        isArenaEnd = false;
        bfrist = true;
        isArenaBattle = false;
    }

    public void ShowRewardUI() {
        // A rank of zero or below means there is nothing to show, so no tips are created.
        if (arenaData.rank <= 0) {
            return;
        }

        // At most one tips window exists; OnRewardUIClosed clears the field so a later call can
        // create another.
        if (rewardUI == null) {
            rewardUI = UIBase.CreateUI<ArenaEndTips>("Prefabs/UI/ArenaEndTips");
            rewardUI.OnUIClosed += OnRewardUIClosed;
        }
    }

    void OnRewardUIClosed(UIBase ui) {
        rewardUI = null;
    }

    /// <summary>
    /// Creates the button only if every check passes: regional map, main player present, level of
    /// at least 40, no button already, and arena started. For example, a level-39 player returns at
    /// the level check.
    /// </summary>
    public void ShowArenaButton() {
        if(Application.loadedLevelName != "RegionalMap") {
            return;
        }

        PlayerData pd = ActorManager.Instance.GetMainPlayer();
        if (pd == null) {
            return;
        }

        int level = pd.level;
        if(40 > level) {
            return;
        }

        if(null != buttonUI) {
            return;
        }

        if (isArenaStart) {
            buttonUI = UIBase.CreateUI<ArenaButton>("Prefabs/UI/ArenaButton");
            buttonUI.OnUIClosed += OnArenaButtonClosed;
        }
    }

    /// <summary>
    /// Passing false closes an open window and returns null. Passing true creates the window only
    /// if none exists. Either way the current window, possibly null, is returned.
    /// </summary>
    public UIBase ShowArenaEnterUI(bool bflag) {
        if (!bflag && enterUI != null) {
            //close
            enterUI.Close();
            enterUI = null;
            return null;
        }

        bflag = bflag && (enterUI == null);
        if (bflag) {
            enterUI = UIBase.CreateUI<EnterArenaUI>("Prefabs/UI/EnterArenaUI");
            enterUI.OnUIClosed += OnEnterUIClosed;
        }

        return enterUI;
    }

    void OnArenaButtonClosed(UIBase ui) {
        buttonUI = null;
    }

    void OnEnterUIClosed(UIBase ui) {
        enterUI = null;
    }

    public void EnterArena() {
        // A positive leftAutoTime blocks entry with a single-button message box, and no request is
        // sent.
        if(ActorManager.Instance.leftAutoTime > 0) {
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "挂机中不能进行擂台，请先停止挂机";
            return;
        }

        ReqArenaEnter();
    }

    /// <summary>
    /// Follows the same open/close pattern as ShowArenaEnterUI. A new panel's events are wired to
    /// this manager's Req methods, so the panel's buttons send server requests through here.
    /// </summary>
    public UIBase Show(bool flag) {
        //close arenaUI
        if (!flag && arenaUI != null) {
            arenaUI.Close();
            arenaUI = null;
            return null;
        }

        if (arenaUI == null && flag) {
            arenaUI = UIBase.CreateUI<ArenaUI>("Prefabs/UI/ArenaUI");
            arenaUI.OnUIClosed += OnUIClosed;
            arenaUI.arenaData = arenaData;
            arenaUI.OnFetchArenaInfo += ReqFetchArenaInfo;
            arenaUI.OnArenaPK += ReqArenaPK;
            arenaUI.OnArenaLeave += ReqLeaveArena;
            arenaUI.OnArenaUseBuf += ReqArenaUseBuf;
            arenaUI.OnArenaRefresh += ReqArenaRefresh;
            // richTextData belongs to the manager, so every newly created panel is handed the same
            // text data.
            arenaUI.richLabel.SetTextData(richTextData);
            arenaUI.ShowText(true);
            MenuHandler.Instance.curPopUI = arenaUI;
        }


        return arenaUI;
    }

    /// <summary>
    /// Clears the panel's players, blood timer and cost tips before dropping the reference. Calling
    /// Show(true) afterwards builds a fresh panel.
    /// </summary>
    void OnUIClosed(UIBase ui) {
        arenaUI.ClearPlayer();
        arenaUI.EndBloodTimer();
        arenaUI.CloseCostTips();
        arenaUI = null;
    }

    public void OnArenaDestory() {
        if (arenaUI) {
            arenaUI.ClearPlayer();
        }
    }

    public void ReqArenaPK(uint uin) {
        Debugger.Log("ReqArenaPK uin:{0}", uin);

        ArenaPK_Req req = new ArenaPK_Req();
        req.fuin = uin;
        SocketClient.Instance.Write(req);
    }

    /// <summary>
    /// Combat entries are appended on every response. Only a response with end set also copies the
    /// final stats and records the win (win == 1). It sets bfrist false and isArenaBattle true
    /// before GoFighting, so the return to the map knows a fight happened.
    /// </summary>
    void RspArenaPK(object msg) {
        ArenaPK_Resp resp = msg as ArenaPK_Resp;
        if (resp.errno != 0) {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        if (resp.end) {
            arenaData.point = resp.point;
            arenaData.group = resp.group;
            arenaData.rank = resp.rank;
            arenaData.energy = resp.energy;
            arenaData.angry = resp.angry;

            arenaData.pkData.rid = resp.rid;
            arenaData.pkData.lid = resp.lid;
            arenaData.pkData.left = resp.left;
            arenaData.pkData.right = resp.right;

            RecordCombat.Instance.bWin = resp.win == 1;

            bfrist = false;
            isArenaBattle = true;

            foreach (NationCombatData entity in resp.combat) {
                arenaData.AddCombatData(entity);
            }

            GoFighting(false);
        }
        else {

            foreach (NationCombatData entity in resp.combat) {
                arenaData.AddCombatData(entity);
            }
        }
    }

    void GoFighting(bool bNpc) {
        // CreatePkData reads arenaData.pkData, so ClearPKData must stay after it.
        RecordCombat.Instance.CreatePkData(arenaData.pkData, bNpc);            
        //tell main back to this camp
        FrameWork.Instance.backLevel = "RegionalMap";
        ActorManager.Instance.IsBattleType = true;

        EventMgr.Instance.GoFighting();

        arenaData.ClearPKData();
    }

    public void ReqFetchArenaInfo() {
        ArenaFetch_Req req = new ArenaFetch_Req();
        SocketClient.Instance.Write(req);
    }

    /// <summary>
    /// Besides copying the stats, this records the server time and the remaining cd as the
    /// countdown's base. For example, pkcd 20 fetched at server time 1000 becomes 15 when a tick
    /// runs at 1005.
    /// </summary>
    public void RspFetchArenaInfo(object msg) {
        ArenaFetch_Resp resp = msg as ArenaFetch_Resp;
        if (resp.errno != 0) {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        Debugger.Log("current point:{0},rank:{1},energy:{2},angry:{3},cd:{4},group:{5},health:{6},playerCount:{7}", 
                resp.point, resp.rank, resp.energy, resp.angry, resp.pkcd, resp.group, resp.health, resp.fighters.Length);            
        arenaData.point = resp.point;
        arenaData.group = resp.group;
        arenaData.rank = resp.rank;
        arenaData.energy = resp.energy;
        arenaData.angry = resp.angry;
        arenaData.bufs = resp.bufs;
        arenaData.health = resp.health;
        arenaData.pkcd = resp.pkcd;
        arenaData.fighters = resp.fighters;
        arenaData.groupPoint = resp.goruppoint;

        beginCdSvrTime = (int)FrameWork.Instance.ServerTime;
        beginCdleftTime = resp.pkcd;
        if (resp.pkcd > 0) {
            BeginCountDownTimer();
        }

        if (arenaUI) {
            arenaUI.RefreshUI();
        }

    }

    /// <summary>
    /// Computes seconds since midnight from the heartbeat time and compares them with a 15:00 start
    /// (54000). A value of nTimer from 0 to 600 means at most ten minutes before the start. A
    /// negative value gets 1800 added and counts only if the result is still positive, which means
    /// within 30 minutes after the start.
    /// </summary>
    void OnHeatBeat(object msg) {
        HeatBeat_Resp resp = msg as HeatBeat_Resp;
        if (resp.errno != 0) {
            return;
        }

        //close restart logic
        if (isArenaEnd) {
            SocketClient.Instance.RemoveListner(Resp.HEATBEAT_RESP, new MsgDelegate(OnHeatBeat));
            return;
        }

        DateTime time = UnixTime.UnixTimeToDateTime(resp.time);

        //count middle arena	15 * 3600 + 0 * 60; {15 hour} 
        int curTimeSmallArena = time.Hour * 3600 + time.Minute * 60;
        int startTimeSmallArena = (15 * 3600 + 0 * 60);
        int EnterTimeSmallArena = (600);	//		10 * 60; {10 min}
        int nTimer = startTimeSmallArena - curTimeSmallArena;
        // At 14:55, nTimer = 54000 - 53700 = 300, so the arena is marked started and the listener
        // is dropped. At 14:40, nTimer = 1200, so nothing happens and later heartbeats check
        // again.
        if(nTimer <= EnterTimeSmallArena && nTimer >= 0) {
            SocketClient.Instance.RemoveListner(Resp.HEATBEAT_RESP, new MsgDelegate(OnHeatBeat));
            isArenaStart = true;
            ShowArenaButton();
            return;
        }
        // At 15:20, -1200 + 1800 = 600 > 0 opens the arena. At exactly 15:30 the result is 0 and
        // at 15:40 it is -600, so neither opens it.
        if(nTimer < 0) {
            nTimer += (30 * 60);
            if(nTimer > 0) {
                SocketClient.Instance.RemoveListner(Resp.HEATBEAT_RESP, new MsgDelegate(OnHeatBeat));
                isArenaStart = true;
                ShowArenaButton();
            }
        }
    }

    /// <summary>
    /// A nonzero inbattle counts as in battle. The enter window's button is enabled, an existing
    /// arena button animates (otherwise one is created), and the panel opens only if the arena has
    /// not ended and the player is in battle.
    /// </summary>
    public void RspArenaBegin(object msg) {
        ArenaBegin_Resp resp = msg as ArenaBegin_Resp;
        if (resp.errno != 0) {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        inBattle = resp.inbattle == 0 ? false : true;
        isArenaStart = true;

        Debugger.Log("Arena Begin time is:{0}", UnixTime.UnixTimeToDateTime(resp.begintime));

        if (enterUI) {
            enterUI.SetButtonState(true);
        }

        if (buttonUI) {
            buttonUI.ShowAnimate(true);
        }
        else {
            ShowArenaButton();
        }

        if (!isArenaEnd) {
        
        if (inBattle) {
            Show(true);
        }
    }
    }

    public void ReqArenaEnter() {
        // Below level 40 a message box is shown. During an auto dungeon the method returns without
        // any message. Only otherwise is the enter request sent.
        int nlevel = ActorManager.Instance.GetMainPlayerLevel();

        if (nlevel < 40) {
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "等级不够,加入擂台需40级";

            return;
        }

        //在自动副本中
        if (Dungeon.Instance.IfAutoDgn())
            return;

        ArenaEnter_Req req = new ArenaEnter_Req();
        SocketClient.Instance.Write(req);
    }

    public void RspArenaEnter(object msg) {
        ArenaEnter_Resp resp = msg as ArenaEnter_Resp;
        if (resp.errno != 0) {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        // Entering counts as being in battle and opens the panel.
        inBattle = true;

        Show(true);
    }

    public void ReqLeaveArena() {
        ArenaLeave_Req req = new ArenaLeave_Req();
        SocketClient.Instance.Write(req);
    }

    public void RspLeaveArena(object msg) {
        ArenaLeave_Resp resp = msg as ArenaLeave_Resp;
        if (resp.errno != 0) {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }
        // Leaving keeps isArenaStart, so the arena button stays available for re-entry.
        inBattle = false;
        bfrist = true;
        isArenaBattle = false;
    }

    public void RspFigherInfoPush(object msg) {
        ArenaFighterPush_Resp resp = msg as ArenaFighterPush_Resp;
        if (resp.errno != 0) {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        // The pushed list replaces the whole fighter list.
        arenaData.fighters = resp.fighters;
        if (arenaUI) {
            arenaUI.RefreshPlayer();
        }
    }

    /// <summary>
    /// Stores the final score, group and rank, marks the arena ended and hides the button. If the
    /// player is mid-fight (isArenaBattle), the reset, panel close and rewards wait for OnHudCreate
    /// on the return to the map; otherwise they happen at once.
    /// </summary>
    public void RspArenaEnd(object msg) {
        ArenaEnd_Resp resp = msg as ArenaEnd_Resp;
        if (resp.errno != 0) {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }
        Debugger.Log("Arena End, current score:{0},team:{1},rank:{2}", resp.score, resp.group, resp.rank);

        arenaData.point = resp.score;
        arenaData.group = resp.group;
        arenaData.rank = resp.rank;

        isArenaStart = false;
        isArenaEnd = true;

        if (buttonUI) {
            buttonUI.SetVisible(false);
        }

        if (!isArenaBattle) {
            ResetArena();
            Show(false);
            ShowRewardUI();
        }    
    }

    /// <summary>
    /// Sends a confirmation only while a fight result is pending; the response clears
    /// isArenaBattle.
    /// </summary>
    public void ReqArenaConfrimBattle() {
        if (isArenaBattle) {
            ArenaConfrim_Req req = new ArenaConfrim_Req();
            SocketClient.Instance.Write(req);
        }
    }

    public void RspArenaConfrimBattle(object msg) {
        ArenaConfrim_Resp resp = msg as ArenaConfrim_Resp;
        if (resp.errno != 0) {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }
        isArenaBattle = false;
    }

    /// <summary>
    /// Updates the rank stats, then builds one battle-log line. When the local player is the
    /// defender, the defender is named first and the same win value picks the opposite verb string,
    /// so the sentence reads from the first-named fighter's side. Each name is wrapped in its
    /// nation's color and closed with [-]. The trailing team and rank belong to the first-named
    /// fighter.
    /// </summary>
    public void RspArenaBattleInfo(object msg) {
        ArenaBattleInfo_Resp resp = msg as ArenaBattleInfo_Resp;
        if (resp.errno != 0) {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        arenaData.bwin = resp.win == 0 ? false : true;
        arenaData.point = resp.point;
        arenaData.group = resp.group;
        arenaData.rank = resp.rank;
        arenaData.energy = resp.energy;
        arenaData.angry = resp.angry;
        arenaData.groupPoint = resp.grouppoint;

        if (arenaUI) {
            arenaUI.RefreshRankInfo();
        }

        System.Text.StringBuilder builder = new System.Text.StringBuilder();

        if(resp.stDefender.uin == LoginSystem.uin) {
            builder.Append(QualityColor.nationColor[resp.stDefender.nation]);
            builder.Append(resp.stDefender.name);
            if (resp.win == 1) {
                builder.Append("[-]不敌");
            }
            else {
                builder.Append("[-]战胜了");
            }
            
            builder.Append(QualityColor.nationColor[resp.stAttack.nation]);
            builder.Append(resp.stAttack.name);
            builder.Append("[-]");
            builder.Append(" 当前排名:");
            builder.Append(arenaData.GetTeamName((TeamType)resp.stDefender.group));
            builder.Append(" 第");
            builder.Append(resp.stDefender.rank.ToString());
        }
        else {
            builder.Append(QualityColor.nationColor[resp.stAttack.nation]);
            builder.Append(resp.stAttack.name);
            if (resp.win == 1) {
                builder.Append("[-]战胜了");
            }
            else {
                builder.Append("[-]不敌");
            }
            builder.Append(QualityColor.nationColor[resp.stDefender.nation]);
            builder.Append(resp.stDefender.name);
            builder.Append("[-]");
            builder.Append(" 当前排名:");
            builder.Append(arenaData.GetTeamName((TeamType)resp.stAttack.group));
            builder.Append(" 第");
            builder.Append(resp.stAttack.rank.ToString());
        }
        

        // The line goes into the shared text data even with no panel open. An open panel is then
        // told to show it.
        richTextData.PushText(builder.ToString());

        if (arenaUI) {
            arenaUI.ShowText(false);
        }

    }

    public void ReqArenaUseBuf(int bufId) {
        ArenaUseBuf_Req req = new ArenaUseBuf_Req();
        req.buf = bufId;
        SocketClient.Instance.Write(req);
    }

    public void RspArenaUseBuf(object msg) {
        ArenaUseBuf_Resp resp = msg as ArenaUseBuf_Resp;
        if (resp.errno != 0) {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        // Energy, angry, health and bufs are all replaced by the server values after a buff is
        // used.
        arenaData.energy = resp.energy;
        arenaData.angry = resp.angry;
        arenaData.health = resp.health;
        arenaData.bufs = resp.bufs;

        Debugger.Log("current health:{0},energy:{1},angry:{2}", resp.health, resp.energy, resp.angry);

        if (arenaUI) {
            arenaUI.RefreshHealth(resp.health);
            arenaUI.RefreshBuf();
            arenaUI.RefreshBufButton();
        }
    }

    public void ReqArenaRefresh() {
        RefreshFighter_Req req = new RefreshFighter_Req();
        SocketClient.Instance.Write(req);
    }

    public void RspArenaRefresh(object msg) {
        RefreshFighter_Resp req = msg as RefreshFighter_Resp;
        if (req.errno != 0) {
            ErrorTips.Instance.ShowErrorInfo(req.errno);
            return;
        }

        if (arenaUI) {
            // Success only re-enables the panel's refresh button; no fighter data is read from
            // this response.
            arenaUI.SetRefreshButton(true);
        }
    }

    public void BeginCountDownTimer() {
        if (countDownTimer == null) {
            // A single one-second timer; only BeginCountDownTimer starts it and only
            // EndCountDownTimer removes it.
            countDownTimer = new TimerProc(1000, OnRefreshTimer, true);
            Timer.Instance.Add(countDownTimer);
        }
    }

    /// <summary>
    /// Server time and remaining cd captured by RspFetchArenaInfo, which serve as the fixed base
    /// for every tick.
    /// </summary>
    int beginCdSvrTime;
    int beginCdleftTime;
    private void OnRefreshTimer(object obj) {
        // The cd is recomputed from the server time elapsed since the fetch rather than
        // decremented per tick, so late or skipped ticks do not make it drift.
        if(arenaData.pkcd > 0) {
            int sub = (int)(FrameWork.Instance.ServerTime - beginCdSvrTime);
            arenaData.pkcd = (beginCdleftTime - sub);
        }

        if (arenaData.pkcd <= 0) {
            EndCountDownTimer();
        }

        // Once 30 or fewer seconds remain and health is below 100, the panel's blood timer is
        // started on every tick that meets this condition.
        if (arenaData.pkcd <= 30 && arenaData.health < 100) {
            if (arenaUI) {
                arenaUI.BeginBloodTimer();
            }
        }

        // The final tick still refreshes the panel, so it shows the last value, 0 or below.
        if (arenaUI) {
            arenaUI.RefreshTime(arenaData.pkcd);       
        }
    }

    public void EndCountDownTimer() {
        // Does nothing when no timer is running, so repeated calls are harmless.
        if (countDownTimer == null) {
            return;
        }

        Timer.Instance.Remove(countDownTimer);
        countDownTimer = null;
    }

}
