/*
 * Runs the online-time reward countdown and its button for players at level 40 or above. A step's
 * wait is its minute value from the OnLineReward table times 60. A one-second timer counts
 * curStepTime down, and at zero canGetReward allows the request. ResponseReward stores the next
 * step from the server and restarts the countdown; a step of 0 means no further countdown, and the
 * button is hidden once the time is also 0. Start must run first so the table, response listener
 * and player, resume and level-up hooks are in place.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class OnLineRewardSys : ISystem
{
    public Dictionary<int, OnLineReward> rewardDic;
    public OnLineButton onlineBtn;

    private TimerProc onLineTimer;
    public int curStepTime = 0;
    private bool canGetReward;
    /// <summary>
    /// This is the ServerTime when the current countdown started; together with totalCurTime,
    /// OnGameResume uses it to recompute the time left.
    /// </summary>
    private long begainSvrTime;
    private int totalCurTime;
    private bool isRewarding;
    private int oneMinSec = 60;

    public static OnLineRewardSys Instance
    {
        get;
        private set;
    }
    public OnLineRewardSys()
    {
        Instance = this;
    }

    public void Start()
    {
        rewardDic = TableMgr.Instance.GetConfig<OnLineReward>();
        SocketClient.Instance.AddListener(new GetOnLineReward_Resp(), ResponseReward);
        ActorManager.Instance.OnCreatePlayerOver += OnPlayerCreated;
        FrameWork.Instance.OnResume += OnGameResume;
        ActorManager.Instance.LevelUp += OnPlayerLevelUp;
    }

    void OnGameResume()
    {
        if (Application.loadedLevelName == "Login")
        {
            return;
        }
        // A 600-second step started at ServerTime 5000 and resumed at 5240 leaves 360; resuming
        // after 5600 clamps it to 0, and the next tick then unlocks the reward.
        int passTime = (int)(FrameWork.Instance.ServerTime - begainSvrTime);
        if (totalCurTime - passTime >= 0)
        {
            curStepTime = totalCurTime - passTime;
        }
        else
        {
            curStepTime = 0;            
        }
    }

    void OnPlayerLevelUp(int id,int lv)
    {
        if (id == ActorManager.Instance.GetMainPlayerId())
        {
            ShowOnLineButton();
        }
    }

    void OnPlayerCreated(ActorList_Resp resp)
    {
        if (resp.errno != 0)
        {
            return;
        }
        // Step 0, or a step missing from the table, starts no countdown.
        if (ActorManager.Instance.onLineStep != 0 && rewardDic.ContainsKey(ActorManager.Instance.onLineStep))
        {
            int tmpSecTime = rewardDic[ActorManager.Instance.onLineStep].minute;
            // A table value of 5 minutes gives 300 seconds.
            curStepTime = tmpSecTime * oneMinSec;
            canGetReward = false;
            totalCurTime = curStepTime;
            begainSvrTime = FrameWork.Instance.ServerTime;
            StartTimer();
        }
        if (Application.loadedLevelName == "RegionalMap")
        {
            ShowOnLineButton();
        }
    }

    public void ShowOnLineButton()
    {
        if (ActorManager.Instance.GetMainPlayerLevel() < 40)
        {
            return;
        }
        if (ActorManager.Instance.onLineStep == 0)
        {
            return;
        }
        if (onlineBtn == null)
        {
            onlineBtn = UIBase.CreateUI<OnLineButton>("Prefabs/UI/OnLineBtn");
            onlineBtn.OnUIClosed += CloseOnLineButton;
            onlineBtn.ClickButton += RequestReward;

            // When the countdown is already over, the button is enabled and shows the zero time;
            // otherwise it is grayed and TimeDecrease fills in the label.
            if (curStepTime == 0)
            {
                onlineBtn.SetButtonGray(false);
                onlineBtn.timeLbl.text = UnixTime.ConvertoStringTime(curStepTime, TimeType.Minute);
            }
            else
            {
                onlineBtn.SetButtonGray(true);
            }
        }
    }

    public void RequestReward()
    {
        // isRewarding blocks repeat clicks until ResponseReward arrives.
        if (isRewarding)
        {
            return;
        }
        if (!canGetReward)
        {
            MessageBox msg = MessageBox.Create(MsgBoxBtn.Single);
            msg.Text = "您还未满足领取在线奖励的条件！";
            return;
        }
        GetOnLineReward_Req req = new GetOnLineReward_Req();
        req.step = ActorManager.Instance.onLineStep;
        SocketClient.Instance.Write(req);
        isRewarding = true;
    }
    void ResponseReward(object msg)
    {
        GetOnLineReward_Resp resp = msg as GetOnLineReward_Resp;
        isRewarding = false;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            // On error 7601 the local step is set back to 1; other errors leave it unchanged.
            if (resp.errno == 7601)
            {
                ActorManager.Instance.onLineStep = 1;
            }
            return;
        }
        canGetReward = false;        
        ActorManager.Instance.onLineStep = resp.step;
        Debugger.Log("current Online step = " + ActorManager.Instance.onLineStep);
        if (resp.step !=0 )
        {
            int tmpSecTime = rewardDic[ActorManager.Instance.onLineStep].minute;
            curStepTime = tmpSecTime * oneMinSec;
            totalCurTime = curStepTime;
            begainSvrTime = FrameWork.Instance.ServerTime;
            StartTimer();
        }
        SetButtonStatus();
    }

    void StartTimer()
    {
        if (onLineTimer == null)
        {
            onLineTimer = new TimerProc(1000, TimeDecrease, true);
            Timer.Instance.Add(onLineTimer);
        }
    }

    void TimeDecrease(object msg)
    {
        // The count drops by one per tick, and the tick after reaching 0 unlocks the reward and
        // removes the timer, so a 300-second step takes 301 ticks.
        if (curStepTime > 0)
        {
            curStepTime--;
            if (onlineBtn != null)
            {
                onlineBtn.timeLbl.text = UnixTime.ConvertoStringTime(curStepTime, TimeType.Minute);
            }
        }
        else
        {
            curStepTime = 0;
            canGetReward = true;
            SetButtonStatus();
            StopTimer();
        }
    }

    void SetButtonStatus()
    {
        // The button is enabled while a step is active and time is up, grayed while time remains,
        // and hidden once both the step and the time are 0; nothing happens if the button isn't
        // open.
        if (ActorManager.Instance.onLineStep != 0 && curStepTime == 0 && onlineBtn != null)
        {
            onlineBtn.SetButtonGray(false);
        }
        if (ActorManager.Instance.onLineStep != 0 && curStepTime > 0 && onlineBtn != null)
        {
            onlineBtn.SetButtonGray(true);
        }
        if (ActorManager.Instance.onLineStep == 0 && curStepTime == 0 && onlineBtn != null)
        {
            onlineBtn.SetVisible(false);
        }
    }

    void StopTimer()
    {
        if (onLineTimer != null)
        {
            Timer.Instance.Remove(onLineTimer);
            onLineTimer = null;
        }
    }

    void CloseOnLineButton(UIBase ui)
    {
        if (onlineBtn != null)
        {
            onlineBtn = null;
        }
    }

    public void HideOnLineButton()
    {
        if (onlineBtn != null)
        {
            onlineBtn.Close();
        }
    }

    public  void ShutDown()
    {
        Instance = null;
    }

}
