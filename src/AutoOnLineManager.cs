/*
 * Drives the client's auto-online (idle) session. Start, stop, acceleration-charm and
 * one-hour-skip requests go out through SocketClient. Each response handler stores the server's
 * remaining idle seconds and acceleration seconds in ActorManager, and records the server time
 * they arrived as a baseline. A 1000 timer counts these values down and refreshes the idle panel,
 * and a 60000 timer asks the server for experience; StopAutoTimer removes both together.
 * Confirmation dialogs run as coroutines on Fiber, and askBox and anHourAskBox are cleared once
 * answered. Start must run before any response can be handled, because it registers every
 * listener.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// 自动挂机管理
/// </summary>

public class AutoOnLineManager : ISystem
{
    /// <summary>
    /// Countdown TimerProc built by StartTimer with a 1000 interval. It is null whenever no
    /// countdown is registered, and StartTimer checks that before adding one, so only one exists at
    /// a time.
    /// </summary>
    private TimerProc autoOnLineTimer = null;

    //挂机定时获取经验
    private TimerProc autoGetExpTimer = null;

    /// <summary>
    /// The idle panel currently open, or null. OnUIClosed clears it through CloseAutoOnLinePanel,
    /// and IfAutoOnLine treats a non-null value as "idling".
    /// </summary>
    private AutoOnLinePanel autoOnLinePanel = null;

    //挂机设置界面
    private SetUpPanel setUpPanel = null;

    /// <summary>
    /// Remaining idle seconds as last reported by the server, paired with beginTime. OnGameResume
    /// subtracts the server time elapsed since then; for example, 3600 received with 600 seconds
    /// gone leaves 3000.
    /// </summary>
    private int receiveTotalTime = 0;

    private long beginTime = 0;

    /// <summary>
    /// Acceleration seconds from the server and the server time they were received. OnGameResume
    /// uses this pair the same way as receiveTotalTime and beginTime.
    /// </summary>
    private int receiveAcctime = 0;

    private long begainAccSvrTime = 0;

    /// <summary>
    /// Set by the constructor and cleared in ShutDown. Other systems, such as the robot system,
    /// reach this manager through it.
    /// </summary>
    public static AutoOnLineManager Instance = null;
    public AutoOnLineManager()
    {
        Instance = this;
    }
    
    /// <summary>
    /// Goods ids of the low and high acceleration charms. RequestUse maps type 1 to KACCLOWER and
    /// any other type to KACCHIGHER.
    /// </summary>
    public int KACCLOWER = 4030;
    public int KACCHIGHER = 4031;

    public OffLineExpTip offLineTips;

    public RunOffPanel runOffPanel;

    /// <summary>
    /// Dialog that offers the shop when no charm of the requested kind is found. It is only created
    /// while null.
    /// </summary>
    private MessageBox noticeBox;

    private MessageBox askBox;

    private MessageBox anHourAskBox;

    /// <summary>
    /// Becomes true after the first Ok on the one-hour skip dialog. Later skip requests are then
    /// sent without asking again.
    /// </summary>
    private bool anHourCheck = false;

    public void Start()
    {
        // Each listener is keyed by a response prototype instance. The handler receives the
        // message as object and casts it back to that type.
        SocketClient.Instance.AddListener(new AutoOnLine_Resp(), OnReceiveAutoOnLine);
        SocketClient.Instance.AddListener(new StopAuto_Resp(), OnReceiveStopAuto);      
        SocketClient.Instance.AddListener(new OffLineExp_Resp(), OnReceiveOffLineExp);
        SocketClient.Instance.AddListener(new RunOffReward_Resp(), OnReceiveRunOff);
        SocketClient.Instance.AddListener(new GetRFReward_Resp(), OnReceiveGetReward);
        SocketClient.Instance.AddListener(new AccelerateAuto_Resp(), OnReceiveUseAccelerate);

        SocketClient.Instance.AddListener(new AccAnHour_Resp(), RespnoseReduceAnHour);
        // Once the player actor exists, GetRemainAutoTime resumes a session that still has idle
        // time. When the game resumes, OnGameResume recomputes the remaining times from the server
        // clock.
        ActorManager.Instance.OnCreatePlayerOver += this.GetRemainAutoTime;
        FrameWork.Instance.OnResume += this.OnGameResume;

        Fiber.Instance.StartCoroutine(RegistVars());
    }

    private IEnumerator RegistVars()
    {
        // Polls once per frame until the cvar table is loaded. It then requests each settings cvar
        // with its default value: four flags set to true and rotate set to 1.
        while (CvarTable.IsCvarLoaded == false)
        { 
            yield return null;
        }
        CVar.GetSafeCvar("effect", true);
        CVar.GetSafeCvar("music", true);
        CVar.GetSafeCvar("shake", true);
        CVar.GetSafeCvar("chat", true);
        CVar.GetSafeCvar("rotate", 1);
    }

    public void CloseAutoPanel()
    {
        if (autoOnLinePanel != null)
        {
            autoOnLinePanel.Close();
        }
    }

    /// <summary>
    /// Only drops the panel reference. The timers keep running, so the countdown continues while
    /// the panel is closed.
    /// </summary>
    private void CloseAutoOnLinePanel(UIBase ui)
    {
        autoOnLinePanel = null;
    }

    /// <summary>
    /// Before the first confirmation, this opens a Yes/No dialog. A second call while that dialog
    /// is open does nothing, because anHourAskBox is still non-null.
    /// </summary>
    public void RequestReduceAnHour()
    {
        if (!anHourCheck)
        {
            if (anHourAskBox == null)
            {
                anHourAskBox = MessageBox.Create(MsgBoxBtn.Both);
                anHourAskBox.Text = "您确定花费5金币直接完成一小时挂机吗?";
                Fiber.Instance.StartCoroutine(BeforeRequest());
            }
        }
        else
        {
            this.RequestAnHour();
        }
    }

    private void RequestAnHour()
    {
        // Client-side check of today's remaining acceleration uses. With none left, only a notice
        // is shown and nothing is sent.
        if (ActorManager.Instance.accLeftCount <= 0)
        {
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "对不起，您今天的挂机加速次数已经用完！";
            return;
        }
        AccAnHour_Req req = new AccAnHour_Req();
        SocketClient.Instance.Write(req);
    }

    private IEnumerator BeforeRequest()
    {
        if (anHourAskBox != null)
        {
            // Waits until the modal dialog is answered. Ok sends the request and sets anHourCheck,
            // Cancel only yields a frame, and either way the field is cleared so the next call can
            // build a fresh dialog.
            yield return Fiber.Instance.StartCoroutine(anHourAskBox.DoModel());
            if (anHourAskBox.status == MsgBoxClick.Cancel)
            {
                yield return null;
            }
            if (anHourAskBox.status == MsgBoxClick.Ok)
            {
                this.RequestAnHour();
                anHourCheck = true;
            }
            anHourAskBox = null;
        }
        yield return null;
    }

    private void RespnoseReduceAnHour(object msg)
    {
        AccAnHour_Resp resp = msg as AccAnHour_Resp;
        // A non-zero errno only shows the error and leaves all timing state as it was.
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }
        ActorManager.Instance.leftAutoTime = resp.autoLeft;
        ActorManager.Instance.accAutoTime = resp.accLeftTime;
        ActorManager.Instance.accAutoType = resp.type;
        receiveTotalTime = resp.autoLeft;
        // Both baselines restart at the current server time because the response carries fresh
        // totals. The local use count then drops by one to mirror the use just spent.
        beginTime = FrameWork.Instance.ServerTime;
        receiveAcctime = resp.accLeftTime;
        begainAccSvrTime = FrameWork.Instance.ServerTime;
        ActorManager.Instance.accLeftCount--;

        if (autoOnLinePanel != null)
        {
            autoOnLinePanel.accLeftCount.text = ActorManager.Instance.accLeftCount.ToString();
        }
    }

    /// <summary>
    /// An accAutoType of 0 means no acceleration is active. The overwrite prompt appears only when
    /// a different type is active; for example, active type 2 with a type 1 request asks first,
    /// while the same type or no active type sends at once.
    /// </summary>
    public void RequestUseAccelerate(int type, int num)
    {
        //判断如果当前有加速或者已经用过的加速符和其他的类型不一样，提示是否会被覆盖
        if (type != ActorManager.Instance.accAutoType && ActorManager.Instance.accAutoType != 0)
        {
            if (askBox == null)
            {
                askBox = MessageBox.Create(MsgBoxBtn.Both);
                askBox.Text = "您已经使用了不同类型的挂机加速符，继续使用会覆盖之前的属性！";
                Fiber.Instance.StartCoroutine(AfterCheckRequest(type, num));
            }
        }
        else
        {
            RequestUse(type, num);
        }
    }

    private IEnumerator AfterCheckRequest(int type, int num)
    {
        if (askBox != null)
        {
            // Same modal pattern as BeforeRequest. Only Ok sends the request, and askBox is
            // cleared afterwards so a later mismatch can prompt again.
            yield return Fiber.Instance.StartCoroutine(askBox.DoModel());

            if (askBox.status == MsgBoxClick.Ok)
            {
                RequestUse(type, num);
            }

            if (askBox.status == MsgBoxClick.Cancel)
            {
                yield return null;
            }
            askBox = null;
        }
        yield return null;
    }

    private void RequestUse(int type, int num)
    {
        AccelerateAuto_Req req = new AccelerateAuto_Req();
        int goodID = (type == 1 ? KACCLOWER : KACCHIGHER);
        //查找当前是否有有加速符
        int uid = this.GetAccAutoUid(goodID);
        if (uid == 0)
        {
            string str = string.Empty;
       
            if (goodID == KACCHIGHER)
            {
                str = "对不起，您的高级挂机加速符不足,是否去商场购买？";
                
            }
            if (goodID == KACCLOWER)
            {
                str = "对不起，您的初级挂机加速符不足,是否去商场购买？";
            }
            // The text is set only when the box is first created, so a box that already exists
            // keeps its earlier text.
            if (noticeBox == null)
            {
                noticeBox = MessageBox.Create(MsgBoxBtn.Both);
                noticeBox.Text = str;
            }

            Fiber.Instance.StartCoroutine(this.ShowShopUI());
        }
        else
        {
            req.num = num;
            req.uid = uid;
            SocketClient.Instance.Write(req);
        }
    }

    private IEnumerator ShowShopUI()
    {
        if (noticeBox != null)
        {
            yield return Fiber.Instance.StartCoroutine(noticeBox.DoModel());
            if (noticeBox.status == MsgBoxClick.Cancel)
            {
                yield return null;
            }
            else if (noticeBox.status == MsgBoxClick.Ok)
            {
                // On Ok the shop opens and is recorded as MenuHandler's current pop-up. Cancel
                // only yields a frame.
                MenuHandler.Instance.curPopUI = ShopSys.Instance.Show(true);
            }
        }
        yield return null;
    }

    private void OnReceiveUseAccelerate(object msg)
    {
        AccelerateAuto_Resp resp = msg as AccelerateAuto_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }
     
        // The acceleration baseline restarts from the server's leftTime at the current server
        // time.
        this.receiveAcctime = resp.leftTime;
        this.begainAccSvrTime = FrameWork.Instance.ServerTime;
        ActorManager.Instance.accAutoTime = resp.leftTime;
        if (autoOnLinePanel != null)
        {
            // The used charm is looked up by uid before UseItem consumes it, because its goods id
            // decides the label and type. The high charm gives +100% and type 2, the low one +50%
            // and type 1.
            ItemBase item = ItemManager.Instance.GetItem(resp.uid);
            if (item != null)
            {
                if (item.goodId == KACCHIGHER)
                {
                    autoOnLinePanel.autoSpeed.text = "+100%";
                    ActorManager.Instance.accAutoType = 2;
                    autoOnLinePanel.SetAccIcon(AccAutoType.Higher);
                }
                if (item.goodId == KACCLOWER)
                {
                    autoOnLinePanel.autoSpeed.text = "+50%";
                    ActorManager.Instance.accAutoType = 1;
                    autoOnLinePanel.SetAccIcon(AccAutoType.Lower);
                }
            }
        }
        //删掉仓库的item
        ItemManager.Instance.UseItem(resp.uid, 1);
    }

    /// <summary>
    /// Guard for other actions. With no panel it returns false silently; otherwise it shows a
    /// stop-idling notice and returns true. It checks the panel, not leftAutoTime.
    /// </summary>
    public bool IfAutoOnLine()
    {
        if (autoOnLinePanel == null)
        {
            return false;
        }
        MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
        mb.Text = "当前正在挂机中,请先停止挂机!";
        return true;
    }

    /// <summary>
    /// Shows the session's experience total in a single-button dialog, as a label followed by
    /// resp.exp.
    /// </summary>
    private void OnReceiveOffLineExp(object msg)
    {
        OffLineExp_Resp resp = msg as OffLineExp_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        string sing = "本次挂机共获得经验值";
        string str = sing + resp.exp.ToString();

        MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
        mb.SetText(str,true);
        
    }

    /// <summary>
    /// Handles the server's run-off reward push by opening RunOffPanel. The panel's reward button
    /// sends GetRFReward_Req, and a successful reply to that closes the panel.
    /// </summary>
    private void OnReceiveRunOff(object msg)
    {
        RunOffReward_Resp resp = msg as RunOffReward_Resp;

        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }
        Debugger.Log("Receive run off reward Push ");
        ShowRunOffPanel(resp.exp,resp.prac);
    }

    private void RequestRunOffReward()
    {
        GetRFReward_Req req = new GetRFReward_Req();
       
        SocketClient.Instance.Write(req);
    }
    private void OnReceiveGetReward(object msg)
    {
        GetRFReward_Resp resp = msg as GetRFReward_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }
        Debugger.Log("receive run off reward");

        if (runOffPanel != null)
        {
            runOffPanel.Close();
        }
    }

    private void ShowRunOffPanel(int exp,int prac)
    {
        // The panel is built only once while it is open, so further pushes do not replace the exp
        // and prac values already shown.
        if (runOffPanel == null)
        {
            runOffPanel = UIBase.CreateUI<RunOffPanel>("Prefabs/UI/RunOffPanel");
            runOffPanel.OnUIClosed += this.CloseRunOffPanel;
            runOffPanel.RewardBtnClick += this.RequestRunOffReward;
            runOffPanel.InitLables(exp, prac);
        }
    }
    private void CloseRunOffPanel(UIBase ui)
    {
        if (runOffPanel != null)
        {
            runOffPanel = null;
        }
    }
    private void CloseOffLine(UIBase ui)
    {
        if (offLineTips != null)
        {
            offLineTips = null;
        }
    }

    private void OnGameResume()
    {
        // On the login scene there is no session to restore.
        if (Application.loadedLevelName == "Login")
        {
            return;
        }
        // Remaining time is recomputed from the server-time baseline rather than from the
        // ticked-down value. For example, receiveTotalTime 3600, beginTime 1000 and ServerTime
        // 1900 give 2700 left; if nothing is left, both timers stop.
        int timeGone = (int)(FrameWork.Instance.ServerTime - beginTime);

        if (receiveTotalTime - timeGone > 0)
        {
            ActorManager.Instance.leftAutoTime = receiveTotalTime - timeGone;

            int accTimeGone = (int)(FrameWork.Instance.ServerTime - begainAccSvrTime);
            // A positive elapsed time subtracts from the received acceleration seconds. The result
            // can fall to zero or below, and TimeDecrease then resets it to 0 and the type to 0.
            if (accTimeGone > 0)
            {
                ActorManager.Instance.accAutoTime = receiveAcctime - accTimeGone;
            }
            else
            {
                ActorManager.Instance.accAutoTime = 0;
                ActorManager.Instance.accAutoType = 0;
            }

        }
        else
        {
            StopAutoTimer();
        }
    }

    /// <summary>
    /// Hooked to OnCreatePlayerOver. If ActorManager already holds idle time, that value becomes
    /// the new baseline, and the panel and timers are restarted.
    /// </summary>
    private void GetRemainAutoTime(object msg)
    {
        if (ActorManager.Instance.leftAutoTime > 0)
        {
            receiveTotalTime = ActorManager.Instance.leftAutoTime;

            beginTime = FrameWork.Instance.ServerTime;
			
			receiveAcctime = ActorManager.Instance.accAutoTime;
			
            begainAccSvrTime = FrameWork.Instance.ServerTime;
            
            RegionalShowAutoPanel();
        }
    }

    /// <summary>
    /// Entry point for level loads. It reopens the panel when idle time remains, without resetting
    /// the baselines.
    /// </summary>
    public void OnRegionalLevelLoad()
    {
        if (ActorManager.Instance.leftAutoTime > 0)
        {
            RegionalShowAutoPanel();
        }
    }

    private void RegionalShowAutoPanel()
    {
        // Creates the panel and starts the timers only when no panel is open, so repeat calls
        // duplicate neither.
        if (autoOnLinePanel == null)
        {
            autoOnLinePanel = UIBase.CreateUI<AutoOnLinePanel>("Prefabs/UI/AutoOnLine");
            autoOnLinePanel.OnUIClosed += this.CloseAutoOnLinePanel;
            autoOnLinePanel.accLeftCount.text = ActorManager.Instance.accLeftCount.ToString();
            if (ActorManager.Instance.accAutoType == 1)
            {
                autoOnLinePanel.autoSpeed.text = "+50%";
                autoOnLinePanel.SetAccIcon(AccAutoType.Lower);
            }
            if (ActorManager.Instance.accAutoType == 2)
            {
                autoOnLinePanel.autoSpeed.text = "+100%";
                autoOnLinePanel.SetAccIcon(AccAutoType.Higher);
            }

            StartTimer();
        }
    }

    public void RequestAutoOnLine(int pos)
    {
        // No idle request is sent while an auto dungeon is running.
        if (Dungeon.Instance.IfAutoDgn() == true)
        {
            return;
        }
        
        AutoOnLine_Req req = new AutoOnLine_Req();
        req.posid = pos;

        req.num = 0;
        // num is 0, and uid is a low charm's uid, or 0 when the player has none.
        req.uid = GetAccAutoUid(KACCLOWER);//先默认低级的试试吧

        SocketClient.Instance.Write(req);
    }

    private void OnReceiveAutoOnLine(object msg)
    {
        AutoOnLine_Resp resp = msg as AutoOnLine_Resp;

        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        // On success the response fills ActorManager and both baselines, including the daily
        // acceleration count, before the timers start and the panel opens.
        ActorManager.Instance.leftAutoTime = resp.autoLeft;

        ActorManager.Instance.accAutoTime = resp.accLeftTime;

        receiveTotalTime = resp.autoLeft;

        beginTime = FrameWork.Instance.ServerTime;

        receiveAcctime = resp.accLeftTime;
        begainAccSvrTime = FrameWork.Instance.ServerTime;

        ActorManager.Instance.accLeftCount = resp.accCount;

        StartTimer();
        ShowAutoOnLinePanel();
    }

    public void StopAutoOnLine()
    {
        //Receive stop Request from ui
        StopAuto_Req req = new StopAuto_Req();
        SocketClient.Instance.Write(req);
    }

    public void OnReceiveStopAuto(object msg)
    {
        // Zeroed before the error check, so even a failed stop makes a later OnGameResume compute
        // no time left and stop the timers.
        receiveTotalTime = 0;
        StopAuto_Resp resp = msg as StopAuto_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }
        Debugger.Log("receive stop autoOnLine");
        StopAutoTimer();
    }

    /// <summary>
    /// Callback of the 60000 timer. The argument is ignored and each tick sends one experience
    /// request.
    /// </summary>
    private void RequestGetExp(object msg)
    {
        GetActorExp_Req req = new GetActorExp_Req();
        SocketClient.Instance.Write(req);
    }

    public void ShowAutoOnLinePanel()
    {
        if (autoOnLinePanel == null)
        {
            autoOnLinePanel = UIBase.CreateUI<AutoOnLinePanel>("Prefabs/UI/AutoOnLine");
            autoOnLinePanel.OnUIClosed += this.CloseAutoOnLinePanel;
            autoOnLinePanel.accLeftCount.text = ActorManager.Instance.accLeftCount.ToString();

            // Unlike RegionalShowAutoPanel, this path also fills the acceleration time label at
            // once.
            autoOnLinePanel.accAutoTime.text = MonsterTowerManager.Instance.ConverTime(ActorManager.Instance.accAutoTime);
            
            if (ActorManager.Instance.accAutoType == 1)
            {
                autoOnLinePanel.autoSpeed.text = "+50%";
                autoOnLinePanel.SetAccIcon(AccAutoType.Lower);
            }
            if (ActorManager.Instance.accAutoType == 2)
            {
                autoOnLinePanel.autoSpeed.text = "+100%";
                autoOnLinePanel.SetAccIcon(AccAutoType.Higher);
            }
        }
    }

    /// <summary>
    /// Each timer is created only if absent, so repeated calls keep exactly one of each.
    /// </summary>
    private void StartTimer()
    {
        if (autoOnLineTimer == null)
        {
            autoOnLineTimer = new TimerProc(1000, TimeDecrease, true);
            Timer.Instance.Add(autoOnLineTimer);
        }
        if (autoGetExpTimer == null)
        {
            autoGetExpTimer = new TimerProc((1000*60), RequestGetExp, true);
            Timer.Instance.Add(autoGetExpTimer);
        }
    }

    /// <summary>
    /// Runs on each countdown tick. Idle time drops by one while positive, and acceleration drops
    /// while positive but otherwise is set to 0 with its type reset to 0. When idle time reaches 0,
    /// for example ticking from 1 to 0, everything stops and the label refresh is skipped.
    /// </summary>
    private void TimeDecrease(object msg)
    {
        if (ActorManager.Instance.leftAutoTime > 0)
        {
            --ActorManager.Instance.leftAutoTime;
        }
        if (ActorManager.Instance.accAutoTime > 0)
        {
            --ActorManager.Instance.accAutoTime;
        }
        else
        {
            ActorManager.Instance.accAutoTime = 0;
            ActorManager.Instance.accAutoType = 0;
        }

        if (ActorManager.Instance.leftAutoTime <= 0)
        {
            StopAutoTimer();
            return;
        }

        RefreshAutoOnLineTimeLable();
    }

    /// <summary>
    /// Removes and nulls both timers so StartTimer can create new ones. It also zeros leftAutoTime
    /// and closes the panel, whose OnUIClosed callback clears autoOnLinePanel.
    /// </summary>
    private void StopAutoTimer()
    {
        if (autoOnLineTimer != null)
        {
            Timer.Instance.Remove(autoOnLineTimer);
            autoOnLineTimer = null;
        }

        if (autoGetExpTimer != null)
        {
            Timer.Instance.Remove(autoGetExpTimer);
            autoGetExpTimer = null;
        }

        ActorManager.Instance.leftAutoTime = 0;
        if (autoOnLinePanel != null)
        {
            autoOnLinePanel.Close();
        }

    }
    private void RefreshAutoOnLineTimeLable()
    {
        // The idle and acceleration times use two different formatters.
        string leftTimeText = UnixTime.ConvertoStringTime(ActorManager.Instance.leftAutoTime);

        string accTimeText = MonsterTowerManager.Instance.ConverTime(ActorManager.Instance.accAutoTime);

        if (autoOnLinePanel != null)
        {
            autoOnLinePanel.remainTimeLbl.text = leftTimeText;

            autoOnLinePanel.accAutoTime.text = accTimeText;
            // The speed label is only reset here when no acceleration is active. Non-zero types
            // keep the text set when the charm was used.
            if (ActorManager.Instance.accAutoType == 0)
            {
                autoOnLinePanel.autoSpeed.text = "0%";
            }
        }
    }

    private int GetAccAutoUid(int goodId)
    {
        int uid = 0;
        // Queries with true first and falls back to false. A result of 0 means neither query found
        // the item.
        uid = ItemManager.Instance.GetConsoumeCommonItemUid(goodId, true);
        if (uid == 0)
        {
            uid = ItemManager.Instance.GetConsoumeCommonItemUid(goodId, false);
        }
        return uid;
    }

    public int GetHigherAccNum()
    {
        int count = 0;
        // The total is the sum of both flag variants of the item count.
        count += ItemManager.Instance.GetConItemNumBygoodId(KACCHIGHER, false);
        count += ItemManager.Instance.GetConItemNumBygoodId(KACCHIGHER, true);
        return count;
    }

    public int GetLowerAccNum()
    {
        int count = 0;
        count += ItemManager.Instance.GetConItemNumBygoodId(KACCLOWER, false);
        count += ItemManager.Instance.GetConItemNumBygoodId(KACCLOWER, true);
        return count;
    }

    /// <summary>
    /// UI command handler. With true it opens the settings panel or returns the one already open;
    /// with false it closes an open panel and returns null.
    /// </summary>
    [UICommandHandlerAttribute("ShowSetUpPanel")]
    private UIBase ShowSetUpPanel(bool flag)
    {
        if (!flag && (setUpPanel != null))
        {
            setUpPanel.Close();
            setUpPanel = null;
            return null;
        }
        if (setUpPanel == null && flag)
        {
            setUpPanel = UIBase.CreateUI<SetUpPanel>("Prefabs/UI/SetUpPanel");
			
            setUpPanel.OnUIClosed += this.OnCloseSetUpPanel;
        }
        return setUpPanel;
    }

    private void OnCloseSetUpPanel(UIBase ui)
    {
        setUpPanel = null;
    }

    public void ShutDown()
    {
        // Only clears the static reference. The socket listeners and event hooks registered in
        // Start stay in place.
        Instance = null;
    }
}
