/*
 * Runs the monster-tower screen by sending requests over SocketClient and applying the server's
 * responses to one shared TowerData. Start registers a handler for each response type and
 * subscribes StartFetchList to FrameWork's SendOffEvent. Show builds the MonsterTower UI and
 * connects its events to the request methods. Responses update towerData, then the UI whenever it
 * is open. Three one-second timers rebuild the remaining time from server time elapsed since a
 * response arrived. When a defeat or PK response marks the end of combat, GoFighting hands the
 * gathered combat data to RecordCombat and switches scene. OnHudCreate later reopens the tower UI
 * back in RegionalMap.
 */
using UnityEngine;
using System.Collections.Generic;
public class MonsterTowerManager : ISystem {
    public  delegate void OnFighth();
   
    /// <summary>
    /// Set to true when a tower fight begins. OnHudCreate checks it, together with bfrist, to
    /// reopen the tower UI after the fight, then clears it.
    /// </summary>
    public bool bTower = false;                     
    private MonsterTower towerUI;
    private TowerData towerData;
    private TimerProc countDownTimer;     //客户端计时器
    private TimerProc pktimer;             //挑战计时器
    private TimerProc pointTimer;          //客户端双倍计时器
    private int beginSvrTime;               //服务器倒计时开始时间
    private int beginleftTime;              //客户端倒计时自定义开始时间
    private int beginSvrPt;                 //服务器双倍计时开始时间
    private int beginletfPt;                //客户端双倍计时自定义开始时间
    /// <summary>
    /// Stays true until the first list response arrives. That response then asks for the detail of
    /// the next unbeaten floor itself.
    /// </summary>
    private bool bfirst = true;            //界面打开后必须请求列表

    private int curDoubleUid;      //当前使用的双倍卡uid
    private int curPointUid;       //当前使用的点数卡uid
    /// <summary>
    /// Separate from bfirst. Set to false when a tower fight begins and set back to true by
    /// OnHudCreate once the UI has been reopened.
    /// </summary>
    private bool bfrist  = true;
 

    public static MonsterTowerManager Instance
    {
        get;
        private set;
    }
    public MonsterTowerManager()
    {

        towerData = new TowerData();
        Instance = this;
    }

    public void Start()
    {
        towerData.InitConfig();
        // Each listener pairs a response message type with its handler. This must happen before
        // any request is sent, or the reply will have no handler.
        SocketClient.Instance.AddListener(new Tower_Resp(),new MsgDelegate(RspFetchList));
        SocketClient.Instance.AddListener(new TowerDl_Resp(),new MsgDelegate(RspFetchDetail));
        SocketClient.Instance.AddListener(new TowerDf_Resp(), new MsgDelegate(RspDefeatResponse));
        SocketClient.Instance.AddListener(new TowerPK_Resp(),new MsgDelegate(RspPK));
        SocketClient.Instance.AddListener(new TowerBlood_Resp(),new MsgDelegate(RspFull));
        SocketClient.Instance.AddListener(new TowerLose_Resp(),new MsgDelegate(Rsplose));
        SocketClient.Instance.AddListener(new TowerAutoDef_Resp(),new MsgDelegate(RspAutoDefTower));
        SocketClient.Instance.AddListener(new TowerDoublePoll_Resp(),new MsgDelegate(RspTowerDoublePoll));
        SocketClient.Instance.AddListener(new TowerHealthPoll_Resp(),new MsgDelegate(RspHealthPoll));
        // Whenever FrameWork raises SendOffEvent, the current page is requested again.
        FrameWork.Instance.SendOffEvent += StartFetchList;
    }


    public void ShutDown()
    {
        
    }

    public void OnHudCreate()
    {
        // All three conditions must hold: the scene is RegionalMap, and a tower fight has just
        // started, as recorded by bfrist and bTower. Assigning to curPopUI makes MenuHandler close
        // its previous pop-up.
        if(Application.loadedLevelName == "RegionalMap" && !bfrist && bTower)
        {
            MenuHandler.Instance.curPopUI = Show(true);
            bfrist = true;
            bTower = false;
        }
    }

    

    private  void StartFetchList()
    {
        ReqFetchList(towerData.curPage);
        // Before the first list response has been handled, RspFetchList requests the detail
        // itself, so it is skipped here to avoid asking twice.
        if (!bfirst)
        {
            ReqFetchDetail(towerData.curFloor);
        }
        
    }

    [UICommandHandler("ShowTower")]
    public UIBase Show(bool flag)
    {
        // Show(false) closes an open UI and returns null. With no UI open, it falls through and
        // returns the null towerUI.
        if (!flag && towerUI != null)
        {
            towerUI.Close();
            towerUI = null;
            return null;	
        }

        if (towerUI == null && flag)
        {
            // Inside FightingZone, a message box is returned in place of the tower UI.
            if (Application.loadedLevelName == "FightingZone")
            {
                MessageBox tipBox = MessageBox.Create(MsgBoxBtn.Single)as MessageBox;
                tipBox.Text = "您还处于战斗中...";
                return tipBox;
            }
            towerUI = UIBase.CreateUI<MonsterTower>("Prefabs/UI/MonsterTower");
            // The UI receives the same TowerData instance that the responses update.
            towerUI.SetData(towerData);
            towerUI.OnUIClosed += OnUIClosed;
            towerUI.OnStartFetch += StartFetchList;
            towerUI.OnReqDefeat += ReqDefea;
            towerUI.OnTowerPK += ReqPK;
            towerUI.OnFetchList += ReqFetchList;
            towerUI.OnFetchDetail += ReqFetchDetail;
            towerUI.OnReqFull += ReqFull;
            towerUI.OnTowerAutoDef += ReqAutoTowerDef;
            towerUI.OnTowerDoublePoll += ReqTowerDoublePoll;
            towerUI.OnTowerHealthPoll += ReqTowerHealthPoll;
        }
        return towerUI;
    }

    /// <summary>
    /// Only the floor countdown stops here. The PK timer and the double-time timer keep running.
    /// </summary>
    private void OnUIClosed(UIBase ui)
    {        
        towerUI = null;
        EndCountDownTimer();
        }

    public void ReqFetchList(int page)
    {
        // Negative pages are dropped without sending anything. No upper bound is checked.
        if (page < 0)
        {
            return;
        }	
        Tower_Req data = new Tower_Req ();
        data.page = page;     
        SocketClient.Instance.Write(data);
    }

    private void RspFetchList(object msg)
    {
        Tower_Resp data = msg as Tower_Resp;
        if (data.errno != 0)
        {
            Debugger.LogError("RspFetchList:" + data.errno);
            return;
        }
        towerData.floors = data.floors;
        towerData.myfloor = data.myfloor;
        towerData.topfloor = data.topfloor;
        towerData.totalPage = data.total;
        towerData.curPage = data.page;
        // An autodefeat value of 0 maps to isAutoDef true. That value then decides whether button
        // 6 is enabled.
        towerData.isAutoDef = (data.autodefeat==0 ? true : false);
        towerData.hppoint = data.hppoint;
        towerData.doubleleft = data.doubleleft;
        // The server time and the remaining seconds are recorded together so the point timer can
        // subtract elapsed server seconds. For example, doubleleft 120 received at server time
        // 1000 shows as 90 at time 1030.
        beginSvrPt =(int)FrameWork.Instance.ServerTime;
        beginletfPt = data.doubleleft;
        BeginPointTimer();
        if (towerUI)
        {
            towerUI.LoadRoles();
            towerUI.SetButtonEnable(4,true);
            towerUI.SetButtonEnable(5,true);
            towerUI.SetButtonEnable(6, towerData.isAutoDef);
            towerUI.SetDoubleTime(ConverTime(data.doubleleft));
            towerUI.SetHealthPointProgress(data.hppoint);
            
        }
        if (bfirst)
        {
            bfirst = false;
            // The detail requested is the floor after the top floor, capped at maxFloor. A
            // topfloor of 10 requests 11, while a topfloor of 153 requests 153.
            int curFloor = (data.topfloor == towerData.maxFloor ? data.topfloor : data.topfloor + 1);
            ReqFetchDetail(curFloor);
        }
    }

    private void ReqFetchDetail(int floor)
    {
        // Floors outside the range 1 to maxFloor are dropped without sending anything.
        if(floor < 1 | floor > towerData.maxFloor)
        {
            return;
        }	
        TowerDl_Req req = new TowerDl_Req();
        req.floor = floor;
        SocketClient.Instance.Write(req);
    }

    private void RspFetchDetail(object msg)
    {
        TowerDl_Resp data = msg as TowerDl_Resp;
        if (data.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(data.errno);
            return;
        }
        // A floor more than one past topfloor that is not yet defeated only shows a message, and
        // towerData stays as it was. With topfloor 10, floor 12 is refused but floor 11 is
        // accepted.
        if (data.floor > towerData.topfloor+1 && data.defeat == 0)
        {
            MessageBox tipBox = MessageBox.Create(MsgBoxBtn.Single);
            tipBox.Text = "还没有成功镇守";
            return;
        }
        towerData.detailInfo.fuin = data.fuin;
        towerData.detailInfo.chip = data.chip;
        towerData.detailInfo.floor = data.floor;
        towerData.detailInfo.health = data.health;
        towerData.detailInfo.lv = data.lv;
        towerData.detailInfo.name = data.name;
        towerData.detailInfo.nation = data.nation;
        towerData.detailInfo.left = data.left;
        towerData.curFloor = data.floor;
        towerData.defeat = (data.defeat == 0 ? false : true);
        towerData.left = data.left;
        // Uses the same server-time offset scheme as the double timer, here for the floor
        // countdown.
        beginSvrTime = (int)FrameWork.Instance.ServerTime;
        beginleftTime = data.left;
        BeginCountDowmTimer();
        if (towerUI)
        {
            towerUI.LoadDetail(towerData.detailInfo);
            towerUI.SetFloorBnEnable(data.floor);
            towerUI.SetDefeatEnable(!towerData.defeat);
            towerUI.SetPKEnable(towerData.defeat);
            // The resume control is shown only when the displayed floor is the floor the player
            // holds.
            bool bCanResume = (data.floor == towerData.myfloor ? true : false);
            towerUI.SetResmueVisible(bCanResume);
        }
    }

    private void ReqDefea(int floor)
    {
        // Blocked while an earlier defeat request is still waiting for its reply, or when the
        // floor is already defeated.
        if(!towerData.bdefeatRsp || towerData.defeat)
        {
            return;
        }
        towerData.bdefeatRsp = false;
        TowerDf_Req req = new TowerDf_Req();
        req.floor = floor;
        SocketClient.Instance.Write(req);
    }

    private void RspDefeatResponse(object msg)
    {
        // Reset before the error check, so another defeat request can be sent even after a failed
        // reply.
        towerData.bdefeatRsp = true;
        TowerDf_Resp data = msg as TowerDf_Resp;
        if (data.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(data.errno);
            return;
        }
        bool bNpc = false;
        // When end is false, this is a partial batch of combat records. They are appended, and the
        // fight starts only when the final response arrives.
        if (data.end)
        {
            bNpc = (data.win == 1 ? true : false);
            RecordCombat.Instance.bWin = bNpc;
            towerData.pkData.rid = data.fid;
            towerData.pkData.right = data.roles;
            // Each boss gets intel set to 1 before the list is stored as the left side of pkData.
            foreach (FighterInfo person in data.boss)
            {
                person.intel = 1;
            }
            towerData.pkData.left = data.boss;
            
            foreach (NationCombatData com in data.combat)
            {
                towerData.AddCombatData(com);
            }
            towerData.curFloor = data.floor;
            // topfloor can only go up here, never down.
            if (data.floor > towerData.topfloor)
            {
                towerData.topfloor = data.floor;
            }
            // These two flags let OnHudCreate reopen the tower UI once the fight is over.
            bTower = true;
            bfrist = false;
            GoFighting(true); 
        }
        else
        {
            foreach (NationCombatData com in data.combat)
            {
                towerData.AddCombatData(com);
            }
        }
        
    }

    private void ReqPK(int floor)
    {
        TowerPK_Req req = new TowerPK_Req();
        req.floor = floor;
       
        SocketClient.Instance.Write(req);
    }

    private void RspPK(object msg)
    {
        TowerPK_Resp data = msg  as TowerPK_Resp;
        if (data.errno != 0)
        {
            // For these two error codes the PK button is re-enabled before the error is shown.
            // Other errors only show the error.
            if (data.errno == 7205 || data.errno == 7202)
            {
                if (towerUI)
                {
                    towerUI.SetPKEnable(true);
                }
            }
            ErrorTips.Instance.ShowErrorInfo(data.errno);
            return;
            
        }
        // The PK timer starts on every successful reply, including one where no battle takes
        // place.
        BeginPktimer();
        // A battle value of 0 means the floor is taken without a fight. The UI receives the old
        // and new floors before myfloor changes, and then the detail is fetched again.
        if (data.battle == 0)
        {          
            if (towerUI)
            {
                towerUI.SetWinnerGuardInfo(towerData.myfloor,towerData.curFloor);
            }
            towerData.myfloor = towerData.curFloor;
            ReqFetchDetail(towerData.curFloor);
            return;
        
        }  
        if (data.end)
        {
            towerData.pkData.rid = data.rid;
            towerData.pkData.lid = data.lid;
            towerData.pkData.left = data.left;
            towerData.pkData.right = data.right;
            RecordCombat.Instance.bWin = (data.win == 1 ? true : false);
            foreach (NationCombatData com in data.combat)
            {
                towerData.AddCombatData(com);
            }
            
            // A win makes the current floor the player's held floor. A loss sets myfloor to 0 and
            // re-enables PK.
            if (data.win == 1)
            {
                 towerData.myfloor = towerData.curFloor;             
                 if (towerUI)
                 {
                     towerUI.SetPKEnable(false);
                 }
            }
            else
            {
                towerData.myfloor = 0;
                if (towerUI)
                {
                    towerUI.SetPKEnable(true);
                }
            }
            
            bTower = true;
            bfrist = false;   
            GoFighting(false); 
        }
        else
        {
            foreach (NationCombatData com in data.combat)
            {
                towerData.AddCombatData(com);

            }
        }
    }
    

    //恢复血量
    private void ReqFull()
    {
        TowerBlood_Req req = new TowerBlood_Req();
        SocketClient.Instance.Write(req);
    }

    private void RspFull(object msg)
    {
        TowerBlood_Resp data = msg as TowerBlood_Resp;
        if (data.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(data.errno);
            return;
        }
        // Health is set to 100 locally; the response carries no health value.
        towerData.detailInfo.health = 100;
        if (towerUI)
        {
            towerUI.SetHealth(100);
            towerUI.SetOwnnerHeath(towerData.curFloor);
        }
    }

    private void Rsplose(object msg)
    {
        TowerLose_Resp data = msg as TowerLose_Resp;
        if (data.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(data.errno);
            return;
        }
        // A lose response means the player no longer holds any floor.
        towerData.myfloor = 0;
    }

    //自动镇守
    private void ReqAutoTowerDef()
    {
        TowerAutoDef_Req req = new TowerAutoDef_Req();
        SocketClient.Instance.Write(req); 
    }

    private void RspAutoDefTower(object msg)
    {
        TowerAutoDef_Resp data = msg as TowerAutoDef_Resp;
        if (data.errno != 0)
        {
            // Error 7001 re-enables button 6 before the error is shown.
            if (data.errno == 7001)
            {
                if (towerUI)
                {
                    towerUI.SetButtonEnable(6, true);
                }
            }
            ErrorTips.Instance.ShowErrorInfo(data.errno);
            return;
        }
        // Set only after the server accepts the request.
        towerData.isAutoDef = true;
    }
    private void GoFighting(bool bNpc)
    {
        // When Wizard's AutoTower is on, the gathered combat records are thrown away and no scene
        // change happens.
        if(Wizard.Instance.AutoTower)
        {
            towerData.ClearCombatData();
            return;
        }
        DropManager.Instance.DelayDrop = true;
        RecordCombat.Instance.CreatePkData(towerData.pkData, bNpc);
        // Cleared after RecordCombat has received pkData, so the next fight starts collecting from
        // an empty list.
        towerData.ClearCombatData();
        // Returning to RegionalMap is what lets OnHudCreate's scene check reopen the tower UI.
        FrameWork.Instance.backLevel = "RegionalMap";
        ActorManager.Instance.IsBattleType = true;
        WorldMgr.Instance.FsmSceneEvent("GoFighting");
    }


    private void BeginCountDowmTimer()
    {
        // Only one countdown timer ever exists. A new response overwrites the start values, and
        // the running timer picks them up on its next tick.
        if(countDownTimer == null)
        {
            countDownTimer = new TimerProc(1000,OnCountDownTimerRefresh,true);
            Timer.Instance.Add(countDownTimer);
        }
    }

    private void OnCountDownTimerRefresh(object obj)
    {
        // The remaining time is recalculated from server time on each tick, not decremented, so
        // skipped ticks cause no drift. With beginleftTime 300, five seconds later it reads 295.
        if(towerData.left > 0)
        {
            int temp = (int)(FrameWork.Instance.ServerTime - beginSvrTime);
            towerData.left = beginleftTime - temp;
        }

        if(towerData.left <= 0)
        {
            EndCountDownTimer();
        }
        if(towerUI)
        {
            towerUI.RefreshTime(towerData.left);
        }
    }


    private void EndCountDownTimer()
    {
        if(countDownTimer == null)
        {
            return;
        }
        Timer.Instance.Remove(countDownTimer);
        countDownTimer = null;
        // Zeroed so the UI and the next tick see that the countdown has ended.
        towerData.left = 0;
    }

    //挑战计时器
    private void BeginPktimer()
    {
        if(pktimer == null)
        {
            // pktime is only reset when a new timer is created. A call while the timer is running
            // leaves its count alone.
            towerData.pktime = TowerData.pkInteval;
            pktimer = new TimerProc(1000,OnPkTimerRefresh,true);
            Timer.Instance.Add(pktimer);
        }

    }

    private void  OnPkTimerRefresh(object msg)
    {
        // The post-decrement compares before subtracting. Starting from 800, the check passes on
        // tick 801, when pktime was 0, and EndPkTimer then sets it back to 0.
        if (towerData.pktime-- <= 0)
        {
            EndPkTimer();
        }
        
        
    }

    private void EndPkTimer()
    {
        if(pktimer == null)
        {
            return;
        }
        Timer.Instance.Remove(pktimer);
        pktimer = null;
        towerData.pktime = 0;
        
    }

    //双倍客户端计时
    private void BeginPointTimer()
    {
        if(pointTimer == null)
        {
            pointTimer = new TimerProc(1000,OnPointTimerRefresh,true);
            Timer.Instance.Add(pointTimer);
        }
    }

    private void OnPointTimerRefresh(object msg)
    {
        // Works like the floor countdown, using beginSvrPt and beginletfPt.
        if(towerData.doubleleft > 0)
        {
            int temp = (int)(FrameWork.Instance.ServerTime - beginSvrPt);
            towerData.doubleleft = beginletfPt - temp;
        }

        if(towerData.doubleleft <= 0)
        {
            EndPointTimer();
        }

        if(towerUI)
        {
            towerUI.SetDoubleTime(ConverTime(towerData.doubleleft));
        }
    }

    private void EndPointTimer()
    {
        if(pointTimer == null)
        {
            return;
        }
        Timer.Instance.Remove(pointTimer);
        pointTimer = null;
        towerData.doubleleft = 0;
    }
    //双倍点数请求
    public void  ReqTowerDoublePoll()
    {
        TowerDoublePoll_Req req = new TowerDoublePoll_Req();
        // Looks up an item uid for 520 with true as the second argument first, then with false. A
        // uid of 0 or less means no item was found.
        int uid = ItemManager.Instance.GetConsoumeCommonItemUid( 520,true);
        if(uid <= 0)
        {
            uid = ItemManager.Instance.GetConsoumeCommonItemUid(520,false);
        }
        if(uid <= 0)
        {
            if(towerUI)
            {
                // Button 7 is re-enabled on every failure path, so it can be pressed again.
                towerUI.SetButtonEnable(7,true);
            }
            MessageBox msg = MessageBox.Create(MsgBoxBtn.Single);
            msg.Text = "道具数量不够,请去商城购买";
            return;
        }
        // Stored so the matching response uses up this same item.
        curDoubleUid = uid;
        req.uid = uid;
        SocketClient.Instance.Write(req);
    }

    public void RspTowerDoublePoll(object msg)
    {
        TowerDoublePoll_Resp data = msg as TowerDoublePoll_Resp;
        if (data.errno != 0)
        {
            if (towerUI)
            {
                towerUI.SetButtonEnable(7, true);
            }
            ErrorTips.Instance.ShowErrorInfo(data.errno);
            return;
        }
        // One unit of the item is consumed only after the server has accepted the request.
        ItemManager.Instance.UseItem(curDoubleUid,1);
        beginSvrPt = (int)FrameWork.Instance.ServerTime;
        beginletfPt = data.doubleleft;
        towerData.doubleleft = data.doubleleft;
        BeginPointTimer();
        if (towerUI)
        {
            towerUI.SetButtonEnable(7, true);
            towerUI.SetDoubleTime(ConverTime(data.doubleleft));
        }
        
    }
    //点数卡请求
    public void ReqTowerHealthPoll()
    {
        TowerHealthPoll_Req req = new TowerHealthPoll_Req();
        // Same lookup order as the double request, here for item 521. Button 8 plays the role that
        // button 7 plays there.
        int uid = ItemManager.Instance.GetConsoumeCommonItemUid(521,true);
        if(uid <= 0)
        {
            uid = ItemManager.Instance.GetConsoumeCommonItemUid(521,false);
        }
        if(uid <= 0)
        {
            if(towerUI)
            {
                towerUI.SetButtonEnable(8,true);
            }
            MessageBox msg = MessageBox.Create(MsgBoxBtn.Single);
            msg.Text = "道具数量不够,请去商城购买";
            return;
        }
        curPointUid = uid;
        req.uid = uid;
        SocketClient.Instance.Write(req);
    }

    public void RspHealthPoll(object msg)
    {
        TowerHealthPoll_Resp data = msg as TowerHealthPoll_Resp;
        if (data.errno != 0)
        {
            if (towerUI)
            {
                towerUI.SetButtonEnable(8, true);
            }
            ErrorTips.Instance.ShowErrorInfo(data.errno);
            return;
        }
        // Both the stored health point value and the consumed item are updated only on success.
        towerData.hppoint = data.hppoint;
        ItemManager.Instance.UseItem(curPointUid, 1);
        if (towerUI)
        {
            towerUI.SetHealthPoint(data.hppoint,data.health);
            towerUI.SetButtonEnable(8,true);
        }
       
        
    }

    public string ConverTime(int seconds)
    {
        // Values of 3600 or less, including negative ones, are formatted by
        // UnixTime.ConvertoStringTime.
        if(seconds <= 3600)
        {
            return UnixTime.ConvertoStringTime(seconds);
        }
        // Builds hours:minutes:seconds, adding a leading zero to any part below 10. For example,
        // 3725 gives 1 hour with 125 left over, that is 2 minutes and 5 seconds, so "01:02:05".
        int hours =  seconds / 3600;
        int rtHours = seconds % 3600;
        int minus = rtHours/ 60;
        int secs = rtHours % 60;
        string strhours = (hours / 10  > 0 ? hours.ToString() : string.Format("0{0}",hours));
        string strminus = (minus / 10  > 0 ? minus.ToString() : string.Format("0{0}",minus));
        string strsecs = (secs / 10  > 0 ? secs.ToString() : string.Format("0{0}",secs));
        return string.Format("{0}:{1}:{2}",strhours,strminus,strsecs);
    }
}
