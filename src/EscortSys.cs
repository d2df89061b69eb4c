/*
 * Drives the escort and robbery feature by sending requests to the server and applying the
 * responses to a shared EscortTempData and to the EscortUI window. Start registers one socket
 * listener per response type, and Show wires the UI's events to the request methods. A single
 * sendState flag allows only one request in flight. Every response handler clears that flag before
 * it checks errno. Repeating timers run the guard and hunt cooldowns and the periodic enemy
 * search. Fight results collect in battleData until the final chunk starts the battle scene; when
 * the map reloads, the window reopens on the right tab.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class EscortSys : ISystem
{
    /// <summary>
    /// Assigned by the constructor and cleared by ShutDown, so it refers to the most recently
    /// constructed instance.
    /// </summary>
    private static EscortSys instance = null;
    public static EscortSys Instance
    {
        get
        {
            return instance;
        }
        private set
        {
            instance = value;
        }
    }
    public EscortSys()
    {
        instance = this;
    }

    /// <summary>
    /// Field initialisers run before the constructor body, so TableMgr must already be available
    /// when this system is constructed.
    /// </summary>
    public Dictionary<int, ActorResource> resMap = TableMgr.Instance.GetConfig<ActorResource>();
    public EscortUI escortUI;
    public bool isEscort;
    public bool isRobbery;
    /// <summary>
    /// Created in Start, so Show and the response handlers must not run before Start has been
    /// called.
    /// </summary>
    private EscortTempData tempData = null;
    /// <summary>
    /// Derived from inguard and havehunter: not guarding gives Begin, guarding with a hunter gives
    /// Stand, and guarding without one gives FindGo.
    /// </summary>
    private EscortState state = EscortState.Begin;
    /// <summary>
    /// Collects the combat chunks of a multi-part fight response until the final chunk hands them
    /// to RecordCombat.
    /// </summary>
    private CountryBattleData battleData { get; set; }
    /// <summary>
    /// Search interval for CreateFindTick; the timer period is this value multiplied by 1000.
    /// </summary>
    public int findEnemyTime = 20;

    /// <summary>
    /// Each timer field is null while its timer is not registered, which is how the code avoids
    /// adding a second copy.
    /// </summary>
    private TimerProc prcCd = null;
    private TimerProc prcFindTime = null;
    private TimerProc prcRobCd = null;
    /// <summary>
    /// Listeners are keyed by a response instance of each message type. battleData and tempData are
    /// created here, so everything else depends on this call.
    /// </summary>
    public void Start()
    {
        FrameWork.Instance.OnLevelLoad += OnLevelLoad;
        SocketClient.Instance.AddListener(new EscortCur_Resp(), RspGetEsocrtCur);
        SocketClient.Instance.AddListener(new EscortStart_Resp(), RspEscortStart);
        SocketClient.Instance.AddListener(new FindEnemy_Resp(), RspFindEnemy);
        SocketClient.Instance.AddListener(new EscortFight_Resp(), RspEscortFight);
        SocketClient.Instance.AddListener(new RobberyCur_Resp(), RspRobberyCur);
        SocketClient.Instance.AddListener(new RobberyFight_Resp(), RspRobberyFight);
        battleData = new CountryBattleData();
        tempData = new EscortTempData();
    }


    /// <summary>
    /// Passing false closes and forgets the window. Passing true creates it only if none exists; a
    /// repeated true just returns the open window.
    /// </summary>
    [UICommandHandlerAttribute("ShowEscort")]
    public UIBase Show(bool flag)
    {
        if (!flag && escortUI != null)
        {
            escortUI.Close();
            escortUI = null;
        }
        else if (escortUI == null && flag == true)
        {
            escortUI = UIBase.CreateUI<EscortUI>("Prefabs/UI/EscortUI");
            escortUI.OnUIClosed += OnUIClosed;
            escortUI.esUI.InitSelUI += InitSelUI;
            escortUI.esUI.EscortStart += ReqEscortStart;
            escortUI.esUI.EscortFightOrGo += ReqEscortFight;
            escortUI.esUI.EndEscort += EndEscort;
            escortUI.esUI.OnComplete += CompleteEscort;
            escortUI.robUI.RobberyFight += RobberyFight;
            escortUI.esUI.InitEscortData();
            // Escort is the default tab. InitEscortUI may switch it to robbery when returning from
            // a robbery fight.
            escortUI.isEscort = true;

            InitEscortUI();

            // start stays false until the first Cur response. The window is hidden until
            // RspGetEsocrtCur shows it with server data.
            if (!tempData.start)
            {
                ReqGetEscortCur();
                NGUITools.SetActive(escortUI.gameObject, false);
            }
            else
            {
                // Restarts the cooldown timers only if time remains, measured from the moment the
                // last Cur response arrived.
                if (prcCd == null && FrameWork.Instance.ServerTime - tempData.firstTime < tempData.guardcd)
                {
                    prcCd = new TimerProc(1000, new TimerFunc(ShowCdTime), true);
                    Timer.Instance.Add(prcCd);
                }

                if (prcRobCd == null && FrameWork.Instance.ServerTime - tempData.robFirstTime < tempData.huntcd)
                {
                    prcRobCd = new TimerProc(1000, new TimerFunc(ShowRobCdTime), true);
                    Timer.Instance.Add(prcRobCd);
                }
                ShowCurrentStateUI();
                escortUI.esUI.curplot = tempData.curplot;
                escortUI.esUI.lblLeftCoin.text = string.Format("押运银币：+{0}", tempData.leftcoin);
            }
        }
        return escortUI;
    }

    /// <summary>
    /// Only clears the singleton. Listeners, the level-load handler and timers are left as they
    /// are.
    /// </summary>
    public void ShutDown()
    {
        instance = null;
    }

    /// <summary>
    /// Stops the search timer so no FindEnemy requests are sent while the window is closed. The
    /// cooldown timers keep running.
    /// </summary>
    private void OnUIClosed(UIBase ui)
    {
        if (escortUI.esUI.tipJs != null)
        {
            escortUI.esUI.tipJs.Close();
        }
        escortUI.esUI.OnClose();
        escortUI = null;

        RemoveFindTick();
    }
    public void OnDestoryActor()
    {
        if (escortUI != null)
        {
            escortUI.esUI.OnClose();
        }
    }

    /// <summary>
    /// Consumes the flags set by GoFighting so the reopened window lands on the tab of the fight
    /// just finished. If both flags are set, robbery wins because it is applied last.
    /// </summary>
    void InitEscortUI()
    {
        if (isEscort)
        {
            isEscort = false;
            escortUI.isEscort = true;
        }
        
        if (isRobbery)
        {
            isRobbery = false;
            escortUI.isEscort = false;
        }

        escortUI.SetTab();
    }
    //检测当前tempdata中的state,来判断UI状态
    void ShowCurrentStateUI()
    {
        if (state == EscortState.FindGo)
        {
            CreateFindTick();
            escortUI.esUI.curplot = tempData.curplot;
            escortUI.esUI.lblLeftCoin.text = string.Format("押运银币：+{0}", tempData.leftcoin);
            escortUI.esUI.SetFindRunState();
        }
        else if (state == EscortState.Stand)
        {
            escortUI.esUI.curplot = tempData.curplot;
            escortUI.esUI.lblLeftCoin.text = string.Format("押运银币：+{0}", tempData.leftcoin);
            escortUI.esUI.SetStandState(tempData.enemy);
        }
        else if (state == EscortState.Begin)
        {
            escortUI.esUI.SetInitSelectItemUI();
        }
    }

    /// <summary>
    /// GoFighting sets RegionalMap as the back level, so this fires when a battle returns to the
    /// map.
    /// </summary>
    void OnLevelLoad(string level)
    {
        if (level == "RegionalMap")
        {
            Fiber.Instance.StartCoroutine(WaitLoadingUI());
        }
    }
    /// <summary>
    /// Waits one frame at a time until the loading screen has gone before reopening the window.
    /// </summary>
    IEnumerator WaitLoadingUI()
    {
        while (LoadingProgress.Instance != null)
        {
            yield return null;
        }

        ShowDelayUI();
    }
    /// <summary>
    /// Each branch opens the window only if the matching flag is still set. For robbery, the hunt
    /// cooldown left is clamped to zero before it is formatted.
    /// </summary>
    void ShowDelayUI()
    {
        if (isEscort)
        {
            MenuHandler.Instance.curPopUI = Show(true);
        }
        if (isRobbery)
        {
            MenuHandler.Instance.curPopUI = Show(true);
            escortUI.robUI.InitBase();
            long time = EscortTempData.Instance.huntcd - (FrameWork.Instance.ServerTime - EscortTempData.Instance.robFirstTime);
            escortUI.robUI.SetInitView(tempData.huntleft.ToString(),
                time > 0 ? UnixTime.ConvertoStringTime((int)time) : UnixTime.ConvertoStringTime(0));
        }
    }
    /// <summary>
    /// Starts a fight whose combat data arrived while the map was not loaded. tempData.inguard
    /// chooses between an escort fight and a robbery fight.
    /// </summary>
    public void DelayGoFight()
    {
        if (battleData.pkData.comList.Count > 0)
        {
            Debugger.Log("list count is {0}", battleData.pkData.comList.Count);
            GoFighting(false, tempData.inguard);
        }
    }

    /// <summary>
    /// Plays the end animation only at plot 6 and only if the window is open.
    /// </summary>
    void CompleteEscort()
    {
        if (tempData.curplot == 6 && escortUI != null)
        {
            escortUI.esUI.PlayEndAmin();
        }
    }

    /// <summary>
    /// Remaining time is guardcd minus the time elapsed since firstTime: with guardcd 300 and 120
    /// elapsed it is 180. The timer removes itself once the value goes negative.
    /// </summary>
    void ShowCdTime(object obj)
    {
        long time = tempData.guardcd - (FrameWork.Instance.ServerTime - tempData.firstTime);
        if (time < 0)
        {
            Timer.Instance.Remove(prcCd);
            prcCd = null;
            Debugger.Log("remove cdtime");
        }
    }

    /// <summary>
    /// Same countdown for huntcd, also shown on the robbery tab with negatives shown as 0. Removal
    /// waits for a strictly negative value, so one tick displays 0 first.
    /// </summary>
    void ShowRobCdTime(object obj)
    {
        long time = tempData.huntcd - (FrameWork.Instance.ServerTime - tempData.robFirstTime);
        if (escortUI != null)
        {
            escortUI.robUI.lblTime.text = UnixTime.ConvertoStringTime((int)(time > 0 ? time : 0));
        }

        if (time < 0)
        {
            Timer.Instance.Remove(prcRobCd);
            prcRobCd = null;
            Debugger.Log("remove rob cdtime");
        }
    }

    /// <summary>
    /// Clears the busy flag and shows the window before checking errno, so a failed refresh still
    /// leaves the window visible and requests unblocked.
    /// </summary>
    void RspGetEsocrtCur(object msg)
    {
        tempData.sendState = false;
        if (escortUI != null)
        {
            NGUITools.SetActive(escortUI.gameObject, true);
        }

        EscortCur_Resp rsp = msg as EscortCur_Resp;
        if (rsp.errno != (int)ErrorCode.Success)
        {
            ErrorTips.Instance.ShowErrorInfo(rsp.errno);
            return;
        }

        state = rsp.inguard ? (rsp.havehunter ? EscortState.Stand : EscortState.FindGo) : EscortState.Begin;
        tempData.start = true;
        tempData.curplot = rsp.curplot;
        tempData.enemy = rsp.hunter;
        tempData.guardcd = rsp.guardcd;
        tempData.guardleft = rsp.guardleft;
        tempData.guardtype = rsp.guardtype;
        tempData.havehunter = rsp.havehunter;
        tempData.huntcd = rsp.huntcd;
        tempData.huntleft = rsp.huntleft;
        tempData.inguard = rsp.inguard;
        tempData.leftcoin = rsp.leftcoin;
        tempData.percent = 0;
        // Both countdowns are measured from this response's arrival, not from when the server
        // started them.
        tempData.robFirstTime = FrameWork.Instance.ServerTime;
        tempData.firstTime = FrameWork.Instance.ServerTime;
        Debugger.Log("inguard is {0}", tempData.inguard);
        // Starts a cooldown timer only when the server reports a positive cooldown and no timer is
        // already running.
        if (prcCd == null && tempData.guardcd > 0)
        {
            prcCd = new TimerProc(1000, new TimerFunc(ShowCdTime), true);
            Timer.Instance.Add(prcCd);
        }
        if (prcRobCd == null && tempData.huntcd > 0)
        {
            prcRobCd = new TimerProc(1000, new TimerFunc(ShowRobCdTime), true);
            Timer.Instance.Add(prcRobCd);
        }
        if (escortUI != null)
        {
            escortUI.esUI.curplot = rsp.curplot;
            if (rsp.inguard)
            {
                if (rsp.havehunter)
                {
                    state = EscortState.Stand;
                    escortUI.esUI.curplot = tempData.curplot;
                    escortUI.esUI.lblLeftCoin.text = string.Format("押运银币：+{0}", tempData.leftcoin);
                    escortUI.esUI.SetStandState(rsp.hunter);
                }
                else
                {
                    CreateFindTick();
                    escortUI.esUI.curplot = tempData.curplot;
                    escortUI.esUI.lblLeftCoin.text = string.Format("押运银币：+{0}", tempData.leftcoin);
                    state = EscortState.FindGo;
                    escortUI.esUI.SetFindRunState();
                }
            }
            else
            {
                escortUI.isEscort = true;
                escortUI.esUI.SetInitSelectItemUI();
            }
                
            
        }

        // sendState was cleared at the top, so this follow-up request is not blocked. Every Cur
        // refresh therefore also refreshes the robbery list.
        ReqRobberyCur();
    }

    void RemoveFindTick()
    {
        if (prcFindTime != null)
        {
            Timer.Instance.Remove(prcFindTime);
            prcFindTime = null;
        }
    }

    //设置第一次寻找NPC的时间
    void CreateFindTick()
    {
        // No search is scheduled from plot 6 onward. Reaching plot 7 then depends on EndEscort.
        if (prcFindTime == null && tempData.curplot < 6)
        {
            prcFindTime = new TimerProc(findEnemyTime * 1000, new TimerFunc(ReqFindEnemy), true);
            Timer.Instance.Add(prcFindTime);                    
        }
    }

    //发送Cur请求
    void ReqGetEscortCur()
    {
        // The flag is shared by all request types: while any reply is pending, every other request
        // is silently dropped.
        if (tempData.sendState)
        {
            return;
        }
        tempData.sendState = true;
        Debugger.Log("get EscortData");
        EscortCur_Req req = new EscortCur_Req();
        SocketClient.Instance.Write(req);
    }
    void InitSelUI()
    {
        escortUI.esUI.lblCount.text = tempData.guardleft.ToString();
    }
    //开始押运
    void ReqEscortStart(int type)
    {
        if (tempData.sendState)
        {
            return;
        }
        tempData.sendState = true;
        Debugger.Log("start escort type is {0}", type);
        EscortStart_Req req = new EscortStart_Req();
        req.type = type;
        // guardtype is stored before the reply arrives, and RspEscortStart uses it to work out the
        // starting coin.
        tempData.guardtype = type;
        
        SocketClient.Instance.Write(req);
    }
    
    void RspEscortStart(object obj)
    {
        tempData.sendState = false;
        EscortStart_Resp rsp = obj as EscortStart_Resp;
        if (rsp.errno != (int)ErrorCode.Success)
        {
            ErrorTips.Instance.ShowErrorInfo(rsp.errno);
            return;
        }
        if (tempData != null)
        {
            var actor = ActorManager.Instance.GetMainPlayer();
            tempData.inguard = true;
            // Starting coin is the player level times 100 for type 1, 150 for type 2 and 200
            // otherwise; level 30 with type 2 gives 4500.
            if (tempData.guardtype == 1)
            {
                tempData.leftcoin = actor.level * 100;
            }
            else if (tempData.guardtype == 2)
            {
                tempData.leftcoin = actor.level * 150;
            }
            else
            {
                tempData.leftcoin = actor.level * 200;
            }
        }
        if (escortUI != null)
        {
            escortUI.esUI.curplot = 0;
            escortUI.esUI.lblLeftCoin.text = string.Format("押运银币：+{0}", tempData.leftcoin);
            escortUI.esUI.SetStartGoState();
        }
        // Search ticks begin only after a successful start, and the state moves to FindGo.
        CreateFindTick();
        state = EscortState.FindGo;
    }

    //定时查找Npc
    public void ReqFindEnemy(object obj)
    {
        if (tempData.sendState)
        {
            return;
        }
        // Requests the next plot after the current one, so at plot 6 it asks for plot 7. From plot
        // 7 onward it only stops the search timer.
        if (tempData.curplot < 7)
        {          
            tempData.sendState = true;
            FindEnemy_Req req = new FindEnemy_Req();
            req.plot = tempData.curplot + 1;
            SocketClient.Instance.Write(req);
        }
        else
        {
            RemoveFindTick();
        }

    }

    void RspFindEnemy(object obj)
    {
        tempData.sendState = false;
        FindEnemy_Resp rsp = obj as FindEnemy_Resp;
        if (rsp.errno != (int)ErrorCode.Success)
        {
            ErrorTips.Instance.ShowErrorInfo(rsp.errno);
            return;
        }
        // The local plot advances on every successful reply, before the server's own plot value is
        // checked.
        tempData.curplot++;
        state = EscortState.FindGo;
        if (escortUI != null)
        {
            escortUI.esUI.curplot = tempData.curplot;
        }
        // Plot 7 ends the escort: guarding stops, the state returns to Begin, and a Cur refresh
        // fetches the new counts.
        if (rsp.curplot == 7)
        {
            tempData.inguard = false;
            state = EscortState.Begin;
            RemoveFindTick();
            ReqGetEscortCur();    
            return;
        }
        // A hunter stops the search and moves to Stand until the player answers through
        // ReqEscortFight.
        if (rsp.havehunter)
        {
            tempData.havehunter = rsp.havehunter;
            tempData.enemy = rsp.hunter;
            state = EscortState.Stand;
            RemoveFindTick();
            if (escortUI != null)
            {
                escortUI.esUI.EnemyGoIn(rsp.hunter);
            }
        }
        else
        {
            tempData.havehunter = rsp.havehunter;
            Debugger.Log("can't find enemy");
            // No hunter: the search stops at plot 6, and a server plot of 6 also plays the end
            // animation.
            if (tempData.curplot == 6)
            {
                RemoveFindTick();
            }
            if (rsp.curplot == 6)
            {
                if (escortUI != null)
                {
                    escortUI.esUI.PlayEndAmin();
                }
            }
        }   
    }

    void RspEscortFight(object obj)
    {
        tempData.sendState = false;
        EscortFight_Resp rsp = obj as EscortFight_Resp;
        if (rsp.errno != (int)ErrorCode.Success)
        {
            ErrorTips.Instance.ShowErrorInfo(rsp.errno);
            return;
        }
        tempData.leftcoin = rsp.leftcoin;
        tempData.havehunter = false;
        // fight 1 means a battle. Chunks with end false are buffered, and the final chunk starts
        // the scene. Any other value resumes the search and updates the coin label.
        if (rsp.fight == 1)
        {
            if (!rsp.end)
            {
                foreach (var combat in rsp.combat)
                {
                    battleData.AddCombatData(combat);
                }
            }
            else
            {
                state = EscortState.FindGo;
                GoToFight(rsp);
            }
        }
        else
        {
            CreateFindTick();
            state = EscortState.FindGo;
            if (escortUI != null)
            {
                escortUI.esUI.NoFightRunLop(rsp.curplot);
                escortUI.esUI.lblLeftCoin.text = string.Format("押运银币：+{0}", tempData.leftcoin);
            }
        }
    }

   
    /// <summary>
    /// Fills pkData and the win flag, then appends the final chunk to the buffered ones. The scene
    /// starts only on the regional map; otherwise the data waits for DelayGoFight.
    /// </summary>
    void GoToFight(EscortFight_Resp r)
    {
        battleData.pkData.rid = r.rid;
        battleData.pkData.lid = r.lid;
        battleData.pkData.left = r.left;
        battleData.pkData.right = r.right;
        RecordCombat.Instance.bWin = (r.win == 1 ? true : false);
        foreach (NationCombatData combatData in r.combat) 
        {
            battleData.AddCombatData(combatData);
        }

        if (Application.loadedLevelName == "RegionalMap")
        {
            GoFighting(false, true);
        }
    }
    void GoToFight(RobberyFight_Resp r)
    {
        battleData.pkData.rid = r.rid;
        battleData.pkData.lid = r.lid;
        battleData.pkData.left = r.left;
        battleData.pkData.right = r.right;
        RecordCombat.Instance.bWin = (r.win == 1 ? true : false);
        foreach (NationCombatData combatData in r.combat)
        {
            battleData.AddCombatData(combatData);
        }
        ActorManager.Instance.IsBattleType = true;

        if (Application.loadedLevelName == "RegionalMap")
        {
            GoFighting(false, false);
        }

    }
    /// <summary>
    /// Order matters: the return flag and back level are set before the scene event, and combat
    /// data is cleared only after CreatePkData has received pkData.
    /// </summary>
    void GoFighting(bool bNpc, bool escort)
    {
        if (escort)
        {
           isEscort = true;
        }
        else
        {
            isRobbery = true;
        }
        DropManager.Instance.DelayDrop = true;
        RecordCombat.Instance.CreatePkData(battleData.pkData, bNpc);
        FrameWork.Instance.backLevel = "RegionalMap";
        ActorManager.Instance.IsBattleType = true;
        WorldMgr.Instance.FsmSceneEvent("GoFighting");

        battleData.ClearCombatData();
    }

    // 发送战斗请求
    void ReqEscortFight(int fight)
    {
        if (tempData.sendState)
        {
            return;
        }

        Debugger.Log("fihgt");
        tempData.sendState = true;
        EscortFight_Req req = new EscortFight_Req();
        req.fight = fight;
        SocketClient.Instance.Write(req);
    }
    void EndEscort()
    {
        // The argument is ignored; this asks for the next plot at once instead of waiting for the
        // search timer.
        ReqFindEnemy(string.Empty);
    }

    void RspRobberyCur(object msg)
    {
        tempData.sendState = false;
        RobberyCur_Resp rsp = msg as RobberyCur_Resp;
        // Only a positive errno counts as an error here, unlike the escort handlers, which compare
        // against ErrorCode.Success.
        if (rsp.errno > 0)
        {
            ErrorTips.Instance.ShowErrorInfo(rsp.errno);
            return;
        }
        tempData.preys = rsp.preys;
        if (escortUI != null && escortUI.robUI.gameObject.activeSelf)
        {
            escortUI.robUI.InitBase();
            long time = EscortTempData.Instance.huntcd - (FrameWork.Instance.ServerTime - EscortTempData.Instance.robFirstTime);
            escortUI.robUI.SetInitView(tempData.huntleft.ToString(),
                time > 0 ? UnixTime.ConvertoStringTime((int)time) : UnixTime.ConvertoStringTime(0));
        }
    }

    void ReqRobberyCur()
    {
        if (tempData.sendState)
        {
            return;
        }
        tempData.sendState = true;
        RobberyCur_Req req = new RobberyCur_Req();
        SocketClient.Instance.Write(req);
    }

    void RspRobberyFight(object msg)
    {
        tempData.sendState = false;
        RobberyFight_Resp rsp = msg as RobberyFight_Resp;
        Debugger.Log("resp robbery,luin is {0},ruin is {1}",rsp.luin, rsp.ruin);
        if (rsp.errno > 0)
        {
            ErrorTips.Instance.ShowErrorInfo(rsp.errno);
            return;
        }
        // Chunks with end false are buffered. The final one restarts the hunt cooldown from now,
        // starts the fight, then refreshes through Cur.
        if (!rsp.end)
        {
            foreach (var combat in rsp.combat)
            {
                battleData.AddCombatData(combat);
            }

        }
        else
        {
            tempData.robFirstTime = FrameWork.Instance.ServerTime;
            GoToFight(rsp);
            ReqGetEscortCur();
        }
        
    }
    void ReqRobberyFight(int uin)
    {
        if (tempData.sendState)
        {
            return;
        }
        tempData.sendState = true;
        Debugger.Log("robeery uin is {0}", uin);
        RobberyFight_Req req = new RobberyFight_Req();
        req.attack_uin = uin;
        SocketClient.Instance.Write(req);
    }

    void RobberyFight(int uin)
    {
        ReqRobberyFight(uin);
    }
    public EscortTempData GetTempData()
    {
        return tempData;
    }
    /// <summary>
    /// The public Cmd methods expose the private requests to outside callers under the same
    /// single-request gate.
    /// </summary>
    public void ReqGetEscortCurCmd()
    {
        ReqGetEscortCur();
    }

    public void ReqEscortStartCmd(int type)
    {
        ReqEscortStart(type);
    }

    public void ReqEscortFightCmd(int fight)
    {
        ReqEscortFight(fight);
    }
    public void ReqFindEnemyCmd(object msg)
    {
        ReqFindEnemy(msg);
    }

    public void ReqRobberyFightCmd(int uin)
    {
        ReqRobberyFight(uin);
    }
}
