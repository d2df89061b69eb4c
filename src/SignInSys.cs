/*
 * Runs the monthly sign-in feature. Once the player list arrives, it requests the sign-in state
 * and, on the regional map for players of level 40 or above, shows an entry button. The state kept
 * in signInfomation feeds the sign-in panel. Signing in opens a card panel, picking a card sends
 * the reward request, and the reply marks today as signed and records the card. Continuous and
 * total rewards are collected from the sign-in panel, and after each reply the button animation
 * shows while anything remains to do.
 */
using UnityEngine;
using System;

/// <summary>
/// signDates is indexed by day of the month minus one, where 1 means signed.
/// </summary>
public class SignInInformation
{
    public bool canTotal;
    public bool canContinue;
    public int[] signDates;
    public int continueCount;
    public int totalCount;
    public int[] rewards;
	public int cardId;
}

public class SignInSys : ISystem {

    public static SignInSys Instance { get; private set; }

    public SignInEnterBtn signInButton;
    public SignInPanel signInPanel;
    public SignRewardPanel signRewardPanel;
    public SignCollectTip collectTip;

    /// <summary>
    /// haveCollect blocks a second card pick once a reward request has gone out; haveReceiveSign
    /// means sign-in data has arrived and the panel can be filled.
    /// </summary>
    bool haveCollect;
    bool haveReceiveSign;

    public SignInInformation signInfomation = new SignInInformation();

    //select the NO. of card
    public int cardNumber = -1;

    public SignInSys()
    {
        Instance = this;   
    }

    public void Start()
    {
        SocketClient.Instance.AddListener(new SignInData_Resp(), ReceiveSignData);
        SocketClient.Instance.AddListener(new SignReward_Resp(), ReceiveReward);
        SocketClient.Instance.AddListener(new SignCollect_Resp(), ReceiveCollect);

        ActorManager.Instance.LevelUp += OnPlayerLevelUp;
		ActorManager.Instance.OnCreatePlayerOver += RequestSignData;
    }

    void OnPlayerLevelUp(int id, int lv)
    {
        // A level-up can lift the player to level 40, so the button is retried for the main player
        // on the regional map.
        if (id == ActorManager.Instance.GetMainPlayerId()
            && Application.loadedLevelName == "RegionalMap")
        {
            CreateSignButton();
        }
    }

    public void CreateSignButton()
    {
        if (ActorManager.Instance.GetMainPlayerLevel() < 40)
        {
            return;
        }

        if (signInButton == null)
        {
            signInButton = UIBase.CreateUI<SignInEnterBtn>("Prefabs/UI/SigInBtn");
            signInButton.OnUIClosed += CloseEnterBtn;
        }
    }

    void CloseEnterBtn(UIBase ui)
    {
        if (signInButton != null)
        {
            signInButton = null;
        }
    }

    void RequestSignData(ActorList_Resp msg)
    {
        // Nothing is requested if the player list came back with an error.
        if (msg.errno != 0)
        {
            return;
        }

        var req = new SignInData_Req();

        SocketClient.Instance.Write(req);
        if (Application.loadedLevelName == "RegionalMap")
        {
            CreateSignButton();
        }
    }

    void ReceiveSignData(object msg)
    {
        SignInData_Resp resp = msg as SignInData_Resp;

        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        haveReceiveSign = true;
        
        signInfomation.signDates = resp.signInfo;
        signInfomation.canTotal = resp.canColtotRew;
        signInfomation.canContinue = resp.canColConRew;
        signInfomation.totalCount = resp.totalSignCount;
        signInfomation.continueCount = resp.continueSign;
        signInfomation.rewards = resp.rewards;
		signInfomation.cardId = -1;

		// Today is taken from the server time rather than the device clock, so day 1 reads
		// signDates[0].
		DateTime dt = UnixTime.UnixTimeToDateTime(FrameWork.Instance.ServerTime);
        int day = dt.Day;
        
        if (signInfomation.signDates[day - 1] == 1)
        {
            // cardId becomes 0 when today is already signed, so CanShowSignBtnAnim can treat the
            // card step as done.
            signInfomation.cardId = 0;
        }

        if (signInPanel != null)
        {
            signInPanel.InitPanel(signInfomation);
        }

		SetSignBtnAnim();
    }

    void RequestReward()
    {

        haveCollect = true;

        var req = new SignReward_Req();

        SocketClient.Instance.Write(req);
    }

    void ReceiveReward(object msg)
    {
        SignReward_Resp resp = msg as SignReward_Resp;

        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

		Debugger.Log ("receive sign reward");
        
        signInfomation.canContinue = resp.canColConRew;
        signInfomation.canTotal = resp.canColtotRew;
        signInfomation.continueCount = resp.continueSign;
        signInfomation.totalCount = resp.totalSignCount;

		signInfomation.cardId = resp.cardId;
       
		DateTime dt = UnixTime.UnixTimeToDateTime(FrameWork.Instance.ServerTime);

        int day = dt.Day;

        // Today's entry is marked as signed locally, using the server date.
        signInfomation.signDates[day - 1] = 1;

        if (signRewardPanel != null)
        {
            signRewardPanel.RewardOver(signInfomation, cardNumber);
        }

		SetSignBtnAnim();
    }

    void RequestCollect(int type)
    {
        // Type 0 is the continuous reward and type 1 is the total reward; a request is sent only
        // if that reward is collectable.
        if (type == 0 && !signInfomation.canContinue)
        {
            return;
        }

        if (type == 1 && !signInfomation.canTotal)
        {
            return;
        }

        var msg = new SignCollect_Req();

        msg.collectType = type;

        SocketClient.Instance.Write(msg);

        if (signInPanel != null)
        {
            signInPanel.ResetCollectBtn(type);
        }

        // The flag is cleared as soon as the request is sent, without waiting for the reply, so a
        // repeat call returns early.
        if (type == 0)
        {
            signInfomation.canContinue = false;
        }

        if (type == 1)
        {
            signInfomation.canTotal = false;
        }
    }

    void ReceiveCollect(object msg)
    {
        SignCollect_Resp resp = msg as SignCollect_Resp;

        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }
        
        Debugger.Log("receive sign collect, type = " + resp.collectType);

		SetSignBtnAnim();
    }

    public UIBase ShowSignInPanel()
    {
        if (signInPanel == null)
        {
            signInPanel = UIBase.CreateUI<SignInPanel>("Prefabs/UI/SignInPanel");
            signInPanel.OnUIClosed += CloseSignInPanel;
            signInPanel.siginBtnClicked += OnSiginBtnClicked;
            signInPanel.continueRewardClicked += OnContinueClicked;
            signInPanel.totalRewardClicked += OnTotalClicked;
            signInPanel.showTipsClicked += ShowCollectTips;
        }

        // Until the first sign-in reply arrives, the panel is returned empty; ReceiveSignData
        // fills it when the data comes in.
        if (haveReceiveSign)
        {
            signInPanel.InitPanel(signInfomation);
        }

        return signInPanel;
    }

    void OnSiginBtnClicked()
    {
		MenuHandler.Instance.curPopUI=ShowSignRewardPanel();
    }

    UIBase ShowSignRewardPanel()
    {
        if (signRewardPanel == null)
        {
            signRewardPanel = UIBase.CreateUI<SignRewardPanel>("Prefabs/UI/SignRewardPanel");
            signRewardPanel.OnUIClosed += CloseRewardPanel;
            signRewardPanel.RewardCardClicked += OnCardClicked;

            // Labels are set only when the panel is created.
            signRewardPanel.SetLables(signInfomation.rewards);
        }

        // The reward panel replaces the sign-in panel, and CloseRewardPanel reopens the sign-in
        // panel when the reward panel closes.
        signInPanel.Close();
		return signRewardPanel;
    }

    void OnCardClicked(int id)
    {
        // Only the first card click sends a request.
        if (haveCollect)
        {
            return;
        }

        cardNumber = id;

        RequestReward();
    }

    void ShowCollectTips(int type)
    {
        if (collectTip == null)
        {
            collectTip = UIBase.CreateUI<SignCollectTip>("Prefabs/UI/SignCollectTip");
            collectTip.OnUIClosed += CloseCollectTip;

            // The tip is filled only when created; while one is open, later calls do nothing.
            collectTip.InitTip(type);
        }
    }

    void OnContinueClicked()
    {
        RequestCollect(0);
    }

    void OnTotalClicked()
    {
        RequestCollect(1);
    }

    void CloseSignInPanel(UIBase ui)
    {
        if (signInPanel != null)
        {
            signInPanel = null;
        }
    }

    void CloseRewardPanel(UIBase ui)
    {
        if (signRewardPanel != null)
        {
            signRewardPanel = null;
        }
		if(MenuHandler.Instance!=null)
		{
			// The reopened sign-in panel becomes MenuHandler's current popup again.
			MenuHandler.Instance.curPopUI=ShowSignInPanel();
		}
    }

	void SetSignBtnAnim()
	{
		if (signInButton != null)
		{
			signInButton.SetAnimVisble(CanShowSignBtnAnim());
		}
	}
	public bool CanShowSignBtnAnim()
	{
		// Returns false only when both collect rewards are taken and today's card is set, for
		// example canContinue false, canTotal false and cardId 0.
		if (signInfomation.canContinue == false
            && signInfomation.canTotal == false
            && signInfomation.cardId != -1)
		{
			return false;
		}

		return true;
	}

    void CloseCollectTip(UIBase ui)
    {
        if (collectTip != null)
        {
            collectTip = null;
        }
    }

    public void ShutDown()
    {
        Instance = null;
    }
}
