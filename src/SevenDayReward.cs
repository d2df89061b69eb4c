/*
 * Manages the seven-day login reward. After the player list arrives, it unpacks two server bit
 * masks into per-day claim flags and four continuous-reward flags, and on the regional map it
 * shows an entry button. Clicks on the panel send claim requests. Each response updates the flags,
 * refreshes any open panel and recomputes whether the button is highlighted. The isRewarding and
 * isContinueRding flags allow at most one outstanding request of each kind.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SevenDayReward : ISystem
{
    public static SevenDayReward Instance { get; private set; }

    const int dayNumber = 7;

    public SevenDayBtn sDayBtn;
    public SevenDaysPanel sevenDaysPanel;

    public Dictionary<int, SevenDay> sevenDaysDic;

    public int[] rewardDetail;
    bool isRewarding;
    bool isContinueRding;
    public int[] continueDetail = new int[4];

    public SevenDayReward()
    {
        Instance = this;
    }

    public void Start()
    {
        sevenDaysDic = TableMgr.Instance.GetConfig<SevenDay>();

        SocketClient.Instance.AddListener(new SevenDayReward_Resp(), ResponseReward);
        SocketClient.Instance.AddListener(new SevenDayConReward_Resp(), ResponseContinueReward);

        ActorManager.Instance.OnCreatePlayerOver += OnPlayercreated;
    }

    void OnPlayercreated(ActorList_Resp resp)
    {
        ParseRewardDetail();
        ParseContinueDetail();
        if (Application.loadedLevelName == "RegionalMap")
        {
            ShowButton();
        }
    }

    void ParseRewardDetail()
    {
        // Bit i of sevenDayInfo, counted from the lowest bit, goes to rewardDetail[i]. For
        // example, 5 is "101", which gives 1,0,1,0,0,0,0. Bits above the seventh are dropped.
        var str = Convert.ToString(ActorManager.Instance.sevenDayInfo, 2);

        var arr = str.ToCharArray();

        rewardDetail = new int[dayNumber];

        for (int i = 0; i < rewardDetail.Length; i++)
        {
            if (i <= arr.Length - 1)
            {
                rewardDetail[i] = int.Parse(arr[arr.Length - i - 1].ToString());
            }
            else
            {
                rewardDetail[i] = 0;
            }
        }
    }

    void ParseContinueDetail()
    {
        var str = Convert.ToString(ActorManager.Instance.conDayFlag, 2);

        var arr = str.ToCharArray();

        // Uses the same unpacking for the four continuous-reward flags; missing high bits become
        // 0.
        for (int i = 0; i < continueDetail.Length; i++)
        {
            if (i <= arr.Length - 1)
            {
                continueDetail[i] = int.Parse(arr[arr.Length - i - 1].ToString());
            }
            else
            {
                continueDetail[i] = 0;
            }
        }
    }

    public void HideButton()
    {
        if (sDayBtn != null)
        {
            sDayBtn.Close();
        }
    }

    public void ShowButton()
    {
        // Players registered for more than seven days get no button.
        if (ActorManager.Instance.registedDays > dayNumber)
        {
            return;
        }

        if (sDayBtn == null)
        {
            sDayBtn = UIBase.CreateUI<SevenDayBtn>("Prefabs/UI/SevenDayButton");
            sDayBtn.OnUIClosed += ButtonClosed;
            sDayBtn.SetBtnStatus(GetBtnStatus());
        }
    }

    void ButtonClosed(UIBase ui)
    {
        if (sDayBtn != null)
        {
            sDayBtn = null;
        }
    }

    void RequestReward(int id)
    {
        if (isRewarding)
        {
            return;
        }

        var msg = new SevenDayReward_Req();
        SocketClient.Instance.Write(msg);

        isRewarding = true;
    }

    void ResponseReward(object msg)
    {
        // Cleared before the error check so that a failed claim can be retried.
        isRewarding = false;

        var resp = msg as SevenDayReward_Resp;

        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        // registedDays serves as a one-based day index here, so it must be from 1 to 7.
        rewardDetail[ActorManager.Instance.registedDays - 1] = 1;

        // The server returns the new continuous-reward mask, which is unpacked again.
        ActorManager.Instance.conDayFlag = resp.continueInfo;

        ParseContinueDetail();

        if (sevenDaysPanel != null)
        {
            sevenDaysPanel.ResetRewardItem(ActorManager.Instance.registedDays);
            sevenDaysPanel.InitBoxes();
        }

        if (sDayBtn != null)
        {
            sDayBtn.SetBtnStatus(GetBtnStatus());
        }
    }

    void RequestContinueReward(int id)
    {
        if (isContinueRding)
        {
            return;
        }

        var msg = new SevenDayConReward_Req();
        // Unlike the daily claim, this request sends which reward the panel picked.
        msg.rewardId = id;

        SocketClient.Instance.Write(msg);

        isContinueRding = true;
    }

    void ResponseContinueReward(object msg)
    {
        isContinueRding = false;

        var resp = msg as SevenDayConReward_Resp;

        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        ActorManager.Instance.conDayFlag = resp.continueInfo;
        ParseContinueDetail();

        

        if (sevenDaysPanel != null)
        {
            sevenDaysPanel.InitBoxes();
        }

        if (sDayBtn != null)
        {
            sDayBtn.SetBtnStatus(GetBtnStatus());
        }
    }

    public UIBase ShowSevenDaysPanel()
    {
        if (sevenDaysPanel == null)
        {
            sevenDaysPanel = UIBase.CreateUI<SevenDaysPanel>("Prefabs/UI/SevenDayReward");

            sevenDaysPanel.OnUIClosed += ClosePanel;
            sevenDaysPanel.rewardBtnClick += RequestReward;
            sevenDaysPanel.conRewardClick += RequestContinueReward;
            // Event hooks are attached once, when the panel is created; reopening returns the
            // existing panel unchanged.
            sevenDaysPanel.InitPanel(ActorManager.Instance.registedDays);
        }

        return sevenDaysPanel;
    }

    bool GetBtnStatus()
    {
        // The button is highlighted when today's reward is unclaimed or any continuous-reward flag
        // is 1.
        if (rewardDetail[ActorManager.Instance.registedDays - 1] == 0)
        {
            return true;
        }
        
        for (int i = 0; i < continueDetail.Length; i++)
        {
            if (continueDetail[i] == 1)
            {
                return true;
            }
        }

        return false;
    }

    void ClosePanel(UIBase ui)
    {
        if (sevenDaysPanel != null)
        {
            sevenDaysPanel = null;
        }
    }

    public void ShutDown()
    {
        Instance = null;
    }
}
