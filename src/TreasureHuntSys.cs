/*
 * Tracks the player's treasure hunt and drives its UI from server messages. Start subscribes to
 * player creation, level-up, scene loads and three socket responses. Info and begin responses copy
 * the server's hunt state into treasure and record a server-time baseline, and a repeating timer
 * then counts the cooldown and remaining time down from that baseline. The panel's start button
 * sends a begin request. When the progress bar closes, a dig request is sent, and the dig response
 * clears the local state.
 */
using UnityEngine;
using System.Collections.Generic;

public class TreasureHuntSys : ISystem
{
	/// <summary>
	/// Public constant, not referenced elsewhere in this class.
	/// </summary>
	public const int treasureId = 3005;
	/// <summary>
	/// Set true by an info response with leftTime of at least 1 or by a successful begin response.
	/// Cleared by CleanTreasureInfo or by the panel's HuntingFailed callback.
	/// </summary>
	public bool isHunting =false ;  //判断是否正在寻宝
	/// <summary>
	/// Gates ShowHuntInfoTip. It is cleared when the progress bar opens and by CleanTreasureInfo.
	/// </summary>
	public bool canHunt =false ; //判断寻宝界面的所有按钮是不是可以有效操作
    public TreasureHuntPanel treasurePanel;
	public HuntProgress huntProgressBar ;
	public HuntInfoTip huntTip;
	public TimerProc huntTimer;
	/// <summary>
	/// Server time when the last info or begin response arrived. TimeIncrease measures elapsed time
	/// from here.
	/// </summary>
	private long begainSvrTime;
	/// <summary>
	/// Cooldown and remaining time as received with that response. The live values in treasure are
	/// recomputed from these on each tick, not decremented.
	/// </summary>
	private int begainColdTime;
    private int begainLeftTime;
	public TreasureData treasure = new TreasureData();
	
	/// <summary>
	/// Blocks a second begin request while one is outstanding. It is reset as soon as any begin
	/// response arrives, even a failed one.
	/// </summary>
	private bool isReqHunting = false;

	/// <summary>
	/// Handlers are registered once here. A second call would register them again, so each event
	/// would then run its handler twice.
	/// </summary>
	public void Start()
	{
		ActorManager.Instance.OnCreatePlayerOver+= new System.Action<ActorList_Resp>(RequestTreasureInfo);
		SocketClient.Instance.AddListener(new TreasureInfo_Resp(),new MsgDelegate(ReceiveTreasureInfo));
		SocketClient.Instance.AddListener(new BeginTreasure_Resp(),new MsgDelegate(ReceiveBeginTreasure));
		SocketClient.Instance.AddListener(new DigTreasure_Resp(),new MsgDelegate(OnReceiveDigTreasure));
		ActorManager.Instance.LevelUp += new OnLevelUp(OnLevelUp);
        FrameWork.Instance.OnLevelLoad += new System.Action<string>(OnSceneReplace);
	}

    void OnSceneReplace(string name)
    {
        // The info tip is recreated on entering the regional map. It still only shows if canHunt
        // is set.
        if (Application.loadedLevelName == "RegionalMap")
        {
            ShowHuntInfoTip();
        }
    }
    
	void OnLevelUp(int id, int lv)
	{
		if(treasurePanel != null)
		{
			if(id == ActorManager.Instance.GetMainPlayerId())
			{
				treasurePanel.RereshCoinLables();
			}
		}
	}

	/// <summary>
    /// 请求寻宝信息
    /// </summary>
    void RequestTreasureInfo(ActorList_Resp resp)
    {
        // Hunt info is requested only after the player list arrives without error.
        if (resp.errno == 0)
        {
			TreasureInfo_Req req = new TreasureInfo_Req ();
			SocketClient.Instance.Write (req);
        }
    }

	void ReceiveTreasureInfo(object msg)
	{
		TreasureInfo_Resp resp = msg as TreasureInfo_Resp;
		if( resp.errno != 0)
		{
			ErrorTips.Instance.ShowErrorInfo(resp.errno);
			return;
		}
		Debugger.Log("receive treasure info");
		// A positive remaining time means a hunt was already running, so the flags are restored on
		// login.
		if(resp.leftTime >= 1)
        {
			isHunting = true;
			canHunt = true;
        }
		treasure.coldTime = resp.coldTime;
		treasure.leftCount = resp.leftCount;
		treasure.leftTime = resp.leftTime;
		treasure.mapPoints = resp.mapPoints;
		treasure.treasurePoint = resp.treasurePoint;
		begainColdTime = treasure.coldTime;
		begainLeftTime = treasure.leftTime;
		// Both countdowns are timed from this single baseline, so it must be taken together with
		// the two begain values above.
		begainSvrTime = FrameWork.Instance.ServerTime;
		StartHuntTimer();
        ShowHuntInfoTip();
	}

	void ReceiveBeginTreasure(object msg)
	{
		// Cleared before the errno check, so the start button works again after a failure.
		isReqHunting = false;
		BeginTreasure_Resp resp = msg as BeginTreasure_Resp;
		if(resp.errno != 0)
		{
			ErrorTips.Instance.ShowErrorInfo(resp.errno);
			return;
		}
		Debugger.Log("receive begin treasure");
		isHunting = true;
		canHunt = true;
		treasure.coldTime = resp.coldTime;
		treasure.leftCount = resp.leftCount;
		treasure.leftTime = resp.leftTime;
		treasure.mapPoints = resp.mapPoints;
		treasure.treasurePoint = resp.treasurePoint;
		begainColdTime = treasure.coldTime;
		begainLeftTime = treasure.leftTime;
		begainSvrTime = FrameWork.Instance.ServerTime;
		StartHuntTimer();
        ShowHuntInfoTip();

		if(treasurePanel != null)
		{
			treasurePanel.InitHunt(treasure,isHunting);
		}
	}

	void OnReceiveDigTreasure(object msg)
	{
		DigTreasure_Resp resp = msg as DigTreasure_Resp;
		if(resp.errno != 0)
		{
			// For errno 7233, the local hunt state is cleared before the error is shown.
			if(resp.errno == 7233)
			{
				CleanTreasureInfo();
			}
			ErrorTips.Instance.ShowErrorInfo(resp.errno);
			return;
		}
		Debugger.Log("receive end dig treasure");

		///领取奖品后清空数据
		CleanTreasureInfo();
	}

	void CleanTreasureInfo()
	{
		treasure.treasurePoint = 0;
		// mapPoints becomes null here. ShowHuntInfoTip reads it, but only while canHunt is true,
		// and canHunt is cleared below.
		treasure.mapPoints = null;
		treasure.leftTime = 0;
		treasure.coldTime = 0;
		canHunt = false;
		isHunting = false;
		if(huntTip != null)
		{
			huntTip.Close();
		}
	}

	//开始寻宝
    void StartHunt_Req(int type)
    {
		// Checks run in order: a request already pending, then cooldown, then coin cost from
		// GetCoinNum. Only when all pass is the request sent and the pending flag set.
		if(isReqHunting)
			return;
		if(treasure.coldTime > 0)
        {
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "对不起,您还在寻宝时间冷却中";
            return;
        }

        if (ActorManager.Instance.Coin < GetCoinNum(type))
        {
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "对不起,您的银币不足！";
            return;
        }
        BeginTreasure_Req req = new BeginTreasure_Req();
		req.type = type;
        SocketClient.Instance.Write(req);
		isReqHunting = true;
    }

	public void StartDigTreasure_Req()
	{
		DigTreasure_Req req = new DigTreasure_Req();
		// Digs at the point the server last sent. After CleanTreasureInfo this is 0.
		req.pos = treasure.treasurePoint;
		SocketClient.Instance.Write (req);
	}

	void StartHuntTimer()
	{
		// The timer starts only if either countdown is above 1, otherwise any running timer is
		// stopped. The null check keeps a second response from adding a second timer.
		if(treasure.leftTime > 1 || treasure.coldTime > 1)
		{
			if(huntTimer == null)
			{
				// Repeating timer with a period of 1000 that calls TimeIncrease.
				huntTimer = new TimerProc(1000,new TimerFunc(TimeIncrease),true);
				Timer.Instance.Add(huntTimer);
			}
		}
		else
		{	
			StopHuntTimer();
		}

	}

	void TimeIncrease(object msg)
	{
		if(treasure == null)
		{
			StopHuntTimer();
			return ;
		}
		if (treasure.coldTime >= 1)
		{
			// Time is recomputed from server-time elapsed since the baseline. Example:
			// begainLeftTime 600 and 30 elapsed gives leftTime 570. Negative results are clamped
			// to 0.
			int interval = (int)(FrameWork.Instance.ServerTime - begainSvrTime);
			treasure.coldTime = (begainColdTime - interval);
			if(treasure.coldTime <= 0)
				treasure.coldTime = 0;
			if(treasurePanel != null)
			{
				treasurePanel.RefreshTimeLabel(treasure);
			}
		}
		if(treasure.leftTime >= 1)
		{
			int interval = (int)(FrameWork.Instance.ServerTime - begainSvrTime);
			treasure.leftTime = begainLeftTime - interval;
			if(treasure.leftTime <= 0)
				treasure.leftTime = 0;
			if(treasurePanel != null)
			{
				treasurePanel.RefreshTimeLabel(treasure);
			}

			if(huntTip != null)
			{
				huntTip.remainTime.text = UnixTime.ConvertoStringTime(treasure.leftTime, TimeType.Minute);
			}
		}
		// Once both countdowns reach 0, the tip closes and the timer removes itself.
		if(treasure.coldTime < 1 && treasure.leftTime <1)
		{
			if(huntTip != null)
			{
				huntTip.Close();
			}
			StopHuntTimer();
		}
	}

	void StopHuntTimer()
	{
		if(huntTimer != null)
		{
			Timer.Instance.Remove(huntTimer);
			huntTimer =null;
		}
	}

	public void ShowHuntProgressbar()
	{
		if(huntProgressBar == null)
		{
			huntProgressBar = UIBase.CreateUI<HuntProgress>("Prefabs/UI/HuntProgress");
			huntProgressBar.OnUIClosed += new OnUIClose(OnHuntBarOver);
		}
	    // Blocks the info tip while digging. Repeat calls reuse the existing bar.
	    Instance.canHunt = false;
	}

	void OnHuntBarOver(UIBase ui)
	{
		// The null check and reset mean that each bar sends exactly one dig request when it
		// closes.
		if(huntProgressBar != null)
		{
			huntProgressBar = null;
			StartDigTreasure_Req();
		}
		
	}

	[UICommandHandler("ShowTreasure")]
	UIBase ShowTreasurePanel(bool flag)
	{
        // The level check runs before the flag is looked at, so under level 50 even a close
        // request only shows the message.
        if (ActorManager.Instance.GetMainPlayerLevel() < 50)
        {
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "对不起,寻宝需要您的等级高于50级，请先去升级吧!";
            return null;
        }
        if (!flag && treasurePanel != null)
        {
            treasurePanel.Close();
            treasurePanel = null;
            return null;
        }
        if (flag && treasurePanel == null)
        {
            treasurePanel = UIBase.CreateUI<TreasureHuntPanel>("Prefabs/UI/TreasureHuntPanel");
            treasurePanel.OnUIClosed += new OnUIClose(OnCloseTreasurePanel);
            treasurePanel.startHunt += new StartHunt(StartHunt_Req);
            treasurePanel.InitHunt(treasure, isHunting);
			// The panel can clear isHunting directly through this callback.
			treasurePanel.HuntingFailed +=()=>{isHunting = false;};
        }
		
		return treasurePanel;
	}

	void ShowHuntInfoTip()
	{
		if(!canHunt)return;

		if(huntTip == null)
        {
			// The tip is created once and placed at (90, -160, 100). In HD it moves to (105, -240,
			// 100).
			huntTip = UIBase.CreateUI<HuntInfoTip>("Prefabs/UI/HuntInfoTip");
            huntTip.OnUIClosed += new OnUIClose(OnCloseHuntTip);
            Vector3 pos = new Vector3();
			pos.x = 90;
            pos.y = -160;
            pos.z = 100;
            if (Hud.IsHD())
            {
                pos.x = 105;
                pos.y *= 1.5f;
            }
			huntTip.transform.localPosition = pos;
		}
		string info = string.Empty;
		// Builds a comma-separated list of map names for mapPoints. Each id must be a key in
		// mapResDic.
		for(int i = 0;i < treasure.mapPoints.Length;++i)
		{
			int mapId = treasure.mapPoints[i];
			string name = PathSearch.Instance.mapResDic[mapId].name;
			info += name;
			if(i < (treasure.mapPoints.Length -1))
			{
				info +=",";
			}
		}
		huntTip.mapPoint.text = info;
	}

	/// <summary>
	/// Cost scales with the player's level. Example: at level 60, types 1, 2 and 3 cost 600, 900
	/// and 1200. Any other type costs 0.
	/// </summary>
	int GetCoinNum(int type)
	{
		int lv = ActorManager.Instance.GetMainPlayerLevel();	
		int num = 0;
		switch(type)
		{
		case 1:
			num = 10 * lv;
			break;
		case 2:
			num = 15 * lv;
			break;
		case 3:
			num = 20 * lv;
			break;
		default:
			break;
		}
		return num;
	}
	void OnCloseTreasurePanel(UIBase ui)
	{
		if (treasurePanel != null)
		{
			treasurePanel = null;
		}
	}

	void OnCloseHuntTip(UIBase ui)
	{
		if(huntTip != null)
		{
			huntTip = null;
		}
	}

	public void CloseHuntInfo()
	{
		if(huntTip != null)
		{
			huntTip.Close();
		}
	}
	

	/// <summary>
	/// Clears the static instance that the constructor set.
	/// </summary>
	public void ShutDown()
	{
		Instance = null;
	}

	public static TreasureHuntSys Instance = null;
	public TreasureHuntSys()
	{
		Instance = this;
	}
}
