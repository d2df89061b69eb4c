/*
 * Runs the fame ranking feature as a singleton system that sends request messages and handles the
 * matching server responses. The Req methods write messages on SocketClient, and the Rsp handlers
 * registered in Start receive the replies. Each handler stores results in one FameData that is
 * shared with FameUI, then refreshes the panel if it is open. A challenge runs in steps:
 * ReqFetchRival sets isFamePK, its reply loads the rivals and starts the fight scene,
 * ChallengeOver reports the result through ReqFamePk, and the final RspFamePk reply replays the
 * recorded rounds. A one-second countdown timer keeps the remaining time in fameData.nftime.
 */
using UnityEngine;
using System.Collections.Generic;

public class FameManager : ISystem
{
    /// <summary>
    /// Null whenever the panel is closed, so every response handler checks it before refreshing
    /// anything.
    /// </summary>
    private FameUI fameUI;
    private FameData fameData;
    private FbEvent fbEvent;
    private TimerProc ChallengeTimer;
    /// <summary>
    /// Server time and seconds remaining, captured together in RspFetchMine. The timer derives the
    /// countdown from elapsed server time instead of subtracting per tick: with nftime 300 captured
    /// at server time 1000, a tick at 1010 gives 290.
    /// </summary>
    private int beginSvrTime;
    private int beginleftTime;

    public static FameManager Instance { get; private set; }
    public FameManager()
    {
        Instance = this;
    }

    public void Start()
    {
        // FameData is created only here, and Show and every handler use it, so Start must run
        // before any of them.
        fameData = new FameData();

        // Each listener pairs a response prototype with its handler; replies of that type are
        // routed to the handler.
        SocketClient.Instance.AddListener(new FameWord_Resp(), RspFetchWorlFame);
        SocketClient.Instance.AddListener(new FamePage_Resp(), RspFetchChallengeFame);
        SocketClient.Instance.AddListener(new FameMine_Resp(), RspFetchMine);
        SocketClient.Instance.AddListener(new FamePk_Resp(), RspFamePk);
        SocketClient.Instance.AddListener(new FameSpeed_Resp(), RspFameSpeedUp);
        SocketClient.Instance.AddListener(new FameCol_Resp(), RspFameCollect);
        SocketClient.Instance.AddListener(new FameRival_Resp(), RspFetchRival);

        CmdTable.RegisterCommand("showRegister", ShowRegister);
        CmdTable.RegisterCommand("showfameui", ShowFameUI);
    }

    public void ShowRegister(params string[] args)
    {
        Debugger.Log(fameData.totalWorldNum.ToString());
    }

    public void ShowFameUI(params string[] args)
    {
        Show(true);
    }

    public void ShutDown()
    {
        Instance = null;
    }

    #region UI

    [UICommandHandler("ShowFameUI")]
    public UIBase Show(bool flag)
    {
        // Show(false) closes an open panel and returns null. Show(true) on an open panel returns
        // it unchanged.
        if (!flag && fameUI != null)
        {
            fameUI.Close();
            fameUI = null;
            return null;
        }
        if (fameUI == null && flag)
        {
            // While the FightingZone scene is loaded, a message box is returned in place of the
            // panel and fameUI stays null.
            if (Application.loadedLevelName == "FightingZone")
            {
                var box = MessageBox.Create(MsgBoxBtn.Single);
                box.Text = "您还处于战斗中...";
                return box;
            }
            fameUI = UIBase.CreateUI<FameUI>("Prefabs/UI/UIFame");
            // UI events are routed to the request methods here. OnUIClosed clears the reference so
            // the next Show builds a fresh panel.
            fameUI.OnUIClosed += OnUIClosed;
            fameUI.SetFameData(fameData);
            fameUI.OnFetchWordFameList += ReqFetchWorlFame;
            fameUI.OnFetchChallengeFameList += ReqFetchChallengeFame;
            fameUI.OnFamePK += ReqFamePk;
            fameUI.OnFetchSpeedUp += ReqFameSpeedUp;
            fameUI.OnFetchReward += ReqFameCollect;
            fameUI.OnStartFetch += StartFetchFame;
            fameUI.OnEndTiemer += EndTimer;
        }

        return fameUI;
    }

    void OnUIClosed(UIBase ui)
    {
        fameUI = null;
        // Clearing the paging flag means a page reply that arrives after closing does not advance
        // turnPage.
        fameData.isUpPageStatus = false;
    }

    #endregion

    #region 数据请求

    public void StartFetchFame()
    {
        // A full refresh: it clears the paging flag, then requests the player's own rank, the
        // world list from rank 0 with wordNum entries, and the current challenge page.
        fameData.isUpPageStatus = false;
        ReqFetchMine();
        ReqFetchWorlFame(0, fameData.wordNum);
        ReqFetchChallengeFame(fameData.turnPage, false);
    }

    //请求自己积分
    public void ReqFetchMine()
    {
        FameMine_Req msg = new FameMine_Req();
        SocketClient.Instance.Write(msg);
    }

    void RspFetchMine(object msg)
    {
        FameMine_Resp resp = msg as FameMine_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        fameData.mineRank = resp.rank;
        fameData.collect = resp.collect;
        fameData.record = resp.record;
        // The absolute timestamp from the server becomes seconds remaining; zero or less means no
        // countdown is started.
        fameData.nftime = (int)(resp.nftime - FrameWork.Instance.ServerTime);
        beginSvrTime = (int)FrameWork.Instance.ServerTime;
        beginleftTime = fameData.nftime;
        if (fameData.nftime > 0)
        {
            BeginTimer();
        }

        // A rank above rewardRank gets the default reward, otherwise the reward is looked up in
        // battleWards by rank. For example, with rewardRank 100 and mineRank 150, curReward is
        // fameData.reward.
        if (fameData.mineRank > fameData.rewardRank)
        {
            fameData.curReward = fameData.reward;
        }
        else
        {
            var tmpData = UnGfx.GetMapValue<BattleReward>(fameData.battleWards, fameData.mineRank);
            fameData.curReward = tmpData.reward;
        }
        if (fameUI != null)
        {
            fameUI.SetChallengeData();
            fameUI.RefreshMineRankUI();
        }
    }
    //全服排行数据
    void RspFetchWorlFame(object msg)
    {
        FameWord_Resp resp = msg as FameWord_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);

            // On error the world view is still refreshed, so it redraws from the list already
            // held.
            if (fameUI)
            {
                fameUI.RefreshWorldRankUI();
            }
            return;
        }

        fameData.totalWorldNum = resp.total;
        // Each reply replaces the whole list; a null list leaves it empty.
        fameData.worldRanklist.Clear();
        if (resp.list != null)
        {
            foreach (var data in resp.list)
            {
                fameData.AddWorldRank(data);
            }
        }
        if (fameUI)
        {
            fameUI.RefreshWorldRankUI();
        }
    }
    //请求全服排行
    public void ReqFetchWorlFame(int rank, int num)
    {
        FameWord_Req msg = new FameWord_Req();
        msg.rank = rank;
        msg.num = num;
        SocketClient.Instance.Write(msg);
    }

    void RspFetchChallengeFame(object msg)
    {
        FamePage_Resp resp = msg as FamePage_Resp;
        // Set before the error check, so a failed page request still lets the next one through.
        fameData.bfetchResp = true;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        fameData.challengeRank = resp.list;
        fameData.totalRank = resp.total;
        // turnPage advances only after a successful reply to a request made with isUpPage true.
        if (fameData.isUpPageStatus)
        {
            fameData.turnPage++;
        }
        if (fameUI != null)
        {
            fameUI.SetChallengeData();
            fameUI.RefreshChallengeUI();
        }
    }

    void ReqFetchChallengeFame(int turnp, bool isUpPage)
    {
        // Only one page request is outstanding at a time; calls made before the previous reply
        // arrives are dropped.
        if (!fameData.bfetchResp)
        {
            return;
        }
        fameData.bfetchResp = false;
        FamePage_Req msg = new FamePage_Req();
        msg.turnp = turnp;
        fameData.isUpPageStatus = isUpPage;
        SocketClient.Instance.Write(msg);
    }

    void ReqFetchRival(uint fuin, int rank)
    {
        FameRival_Req msg = new FameRival_Req();
        msg.fuin = fuin;
        msg.frank = rank;
        // isFamePK marks a challenge in progress, so ChallengeOver knows to report the outcome.
        fameData.eRank = rank;
        fameData.isFamePK = true;
        SocketClient.Instance.Write(msg);
    }

    void RspFetchRival(object msg)
    {
        FameRival_Resp resp = msg as FameRival_Resp;
        if (resp.errno != 0)
        {
            // Clearing the flag on error means ChallengeOver sends no report for this attempt.
            fameData.isFamePK = false;
            if (resp.errno == 7052)
            {
                //玩家排名已经发生变化，刷新
                StartFetchFame();
            }
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }
        
        Debugger.Log("Fame Fighting, id {0}, uin {1}", resp.fId, resp.fuin);
        int fId = resp.fId;
        RivalInfo[] rivals = resp.rivals;
        fameData.curFuin = resp.fuin;

        // The fight returns to RegionalMap. The rivals are added before the scene event that
        // starts the fight.
        FrameWork.Instance.backLevel = "RegionalMap";
        ActorManager.Instance.AddChallengeRole(fId, rivals);
        WorldMgr.Instance.FsmSceneEvent("GoFighting");
    }

    public void ReqFamePk(uint fuin, int rank)
    {
        FamePk_Req msg = new FamePk_Req();
        msg.fuin = fuin;
        msg.frank = rank;
        SocketClient.Instance.Write(msg);
    }

    void RspFamePk(object msg)
    {
        FamePk_Resp resp = msg as FamePk_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        // Combat rounds accumulate across replies. Only the reply with end set stores both sides,
        // the win flag and the ids, and then starts the replay.
        if (resp.end)
        {
            fameData.pkData.rid = resp.rid;
            fameData.pkData.lid = resp.lid;
            fameData.pkData.left = resp.left;
            fameData.pkData.right = resp.right;
            RecordCombat.Instance.bWin = resp.win == 1 ? true : false;
            foreach (var data in resp.combat)
            {
                fameData.AddCombatData(data);
            }
            GoFighting(false);
        }
        else
        {
            foreach (var data in resp.combat)
            {
                fameData.AddCombatData(data);
            }
        }
        // Any successful PK reply resets paging and the win counter.
        fameData.turnPage = 0;
        fameData.win = 0;
    }

    void GoFighting(bool bNpc)
    {
        // The flags and the pk record are set before EventMgr starts the fight, and pkData is
        // cleared only after CreatePkData has used it.
        DropManager.Instance.DelayDrop = true;
        RecordCombat.Instance.CreatePkData(fameData.pkData, bNpc);

        FrameWork.Instance.backLevel = "RegionalMap";
        ActorManager.Instance.IsBattleType = true;
        EventMgr.Instance.GoFighting();
        fameData.ClearPKData();
    }

    public void ChallengeOver(bool bwin, List<ActorData> actorlist)
    {
        int win = bwin ? 1 : 0;
        if (fameData.isFamePK)
        {
            // The outcome goes to curFuin as 1 or 0 in the frank field; clearing isFamePK limits
            // this to one report per challenge.
            ReqFamePk(fameData.curFuin, win);
            fameData.isFamePK = false;
        }
    }

    void RspFameSpeedUp(object msg)
    {
        FameSpeed_Resp resp = msg as FameSpeed_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        if (fameUI)
        {
            fameUI.SetRspAccelerate();
        }
    }

    public void ReqFameSpeedUp()
    {
        FameSpeed_Req msg = new FameSpeed_Req();
        SocketClient.Instance.Write(msg);
    }

    void RspFameCollect(object msg)
    {
        FameCol_Resp resp = msg as FameCol_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        // Marks the reward as collected locally, the same field RspFetchMine fills from the
        // server.
        fameData.collect = 1;
        ShowRewardTips(resp.rank);
        if (fameUI)
        {
            fameUI.SetGetButtonDisable();
        }
    }

    public void ReqFameCollect()
    {
        FameCol_Req msg = new FameCol_Req();
        SocketClient.Instance.Write(msg);
    }

    #endregion

    #region 倒计时

    void BeginTimer()
    {
        // Only one timer exists at a time. A later mine reply reuses it, and the fresh
        // beginSvrTime and beginleftTime keep the count correct.
        if (ChallengeTimer == null)
        {
            ChallengeTimer = new TimerProc(1000, OnChallengeTimer, true);
            Timer.Instance.Add(ChallengeTimer);
        }
    }

    public void EndTimer()
    {
        if (ChallengeTimer == null)
        {
            return;
        }
        Timer.Instance.Remove(ChallengeTimer);
        ChallengeTimer = null;
    }

    void OnChallengeTimer(object obj)
    {
        // The value is recomputed only while positive. Once it reaches zero, the UI gets that
        // value once and the timer removes itself.
        if (fameData.nftime > 0)
        {
            var sendtime = FrameWork.Instance.ServerTime - beginSvrTime;
            fameData.nftime = beginleftTime - (int)sendtime;
        }
        if (fameUI)
        {
            fameUI.RefreshTime(fameData.nftime);
        }
        if (fameData.nftime <= 0)
        {
            EndTimer();
        }
    }

    public void ShowRewardTips(int rank)
    {
        // A rank of 0 shows no message.
        if (rank == 0)
        {
            return;
        }
        MessageBox a = MessageBox.Create(MsgBoxBtn.Single);
        a.Text = string.Format("荣誉榜每日19：00结算，您当时的排名为第{0}名", rank);
    }

    #endregion
}
