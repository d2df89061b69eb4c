/*
 * Drives the client side of the nation-battle event. Start registers a handler for each server
 * response. A set of flags tracks the event, and windows for nation choice, entry, the button, the
 * battle and rewards are opened or closed as those flags change. A begin message starts a
 * countdown, which is recomputed from server time on each tick, and a repeating nation-list poll.
 * Joining, replay fights, confirmation, leaving and the end message each update the shared
 * CountryBattleData and the flags. Replay pieces are collected until the last one switches to a
 * fight scene, and OnHudCreate resumes from there once the regional map HUD is rebuilt.
 */
using UnityEngine;
using System;
using System.Text;

public delegate void OnSelectNationOver(int nation);


// 国战系统
public class CountryBattleManager : ISystem
{
	#region Declare
	/// <summary>
	/// Model shared with the battle window, since Show hands the same instance to it; it is created
	/// in Start, so GetData and GetBattleData return null before Start runs.
	/// </summary>
	CountryBattleData battleData;
	CountryBattleUI battleUI;
	CountryBattleButton buttonUI;
	SelectCountryUI selectUI;
	CountryReward rewardUI;
	EnterCountryBattle enterUI;
	
	/// <summary>
	/// Both timers are null while not running; the Begin methods check for null, so repeated begin
	/// messages or Show calls never add a second timer.
	/// </summary>
	TimerProc countDownTimer;
	TimerProc fetchListTimer;
	
	/// <summary>
	/// Left time and server time are captured together whenever a countdown starts;
	/// OnCountDownTimerRefresh derives countTime from them instead of decrementing it.
	/// </summary>
	int beginleftTime;
	int beginSvrTime;
	
	public bool isNationBattleStart = false; // 是否国战活动开启 (由服务器设置)
	public bool inBattle = false; // 是否参与国战
	bool isNationBattle = false; // 是否在国战中战斗

	/// <summary>
	/// Stays true until RspPlayVideo launches a replay fight; OnHudCreate treats false as returning
	/// from such a fight.
	/// </summary>
	bool bfrist = true; // 是否开始战斗

	/// <summary>
	/// Set by RspNationBattleEnd and cleared only by ResetNationBattleState; while set, no
	/// countdown timer starts and the list poll stops itself.
	/// </summary>
	bool isNationEnd = false;
	RichTextData textData = null;
	
	static OnSelectNationOver nn;
	/// <summary>
	/// Starts with an empty handler, so RspEnterNation can raise it even when nothing has
	/// subscribed.
	/// </summary>
	public event OnSelectNationOver OnSelectNationOver = (int a) => { return; };
	#endregion
	
	#region public method
	public CountryBattleManager()
	{
		// The most recently constructed manager becomes Instance; ShutDown clears it.
		Instance = this;
	}
	
	public static CountryBattleManager Instance
    {
        get;private set;
    }

	public CountryBattleData GetData()
	{
		return this.battleData;
	}

	public void ShutDown()
	{
		Instance = null;
	}

	public void Start()
	{
		battleData = new CountryBattleData();
		textData = new RichTextData(500);
		// Each response type is routed to one Rsp handler below, and each Req method's request is
		// answered through one of these.
		SocketClient.Instance.AddListener(new SetNation_Resp(), new MsgDelegate(RspEnterNation));
		SocketClient.Instance.AddListener(new BattleBeg_Resp(), new MsgDelegate(RspBttleBegin));
		SocketClient.Instance.AddListener(new FetchList_Resp(), new MsgDelegate(RspFetchNationList));
		SocketClient.Instance.AddListener(new EnterBattle_Resp(), new MsgDelegate(RspEnterBattle));
		SocketClient.Instance.AddListener(new LevBattle_Resp(), new MsgDelegate(RspLeaveBattle));
		SocketClient.Instance.AddListener(new BattleInfo_Resp(), new MsgDelegate(RspFetchBattleInfo));
		SocketClient.Instance.AddListener(new NationEnd_Resp(), new MsgDelegate(RspNationBattleEnd));
		SocketClient.Instance.AddListener(new NationVideo_Resp(), new MsgDelegate(RspPlayVideo));
		SocketClient.Instance.AddListener(new NationConfirm_Resp(), new MsgDelegate(RspConfirmBattle));
		SocketClient.Instance.AddListener(new ClientSvrPay_Resp(), new MsgDelegate(RspAutoNationBattle));
		
		// Player creation and level-ups both decide whether the nation choice window and the
		// battle button should appear.
		ActorManager.Instance.OnCreatePlayerOver += OnCreatePlayerOver;
		ActorManager.Instance.LevelUp += OnLevelUp;

		// Touches the auto-battle cvar with a default of 0 before RspBttleBegin and
		// RspAutoNationBattle read it.
		CVar.GetSafeCvar("AutoNationBattle", 0, true);
	}
	
	public CountryBattleData GetBattleData()
	{
		return battleData;
	}

	public UIBase Show(bool flag)
	{
		// Passing false closes an open window; passing true builds it only once, so a second
		// Show(true) returns the existing window unchanged.
		if (!flag && battleUI != null)
		{
			battleUI.Close();
			battleUI = null;
			return null;
		}
		
		if (battleUI == null && flag)
		{
			battleUI = UIBase.CreateUI<CountryBattleUI>("Prefabs/UI/CountryBattleUI");
			battleUI.OnUIClosed += OnBattleUIClosed;
			battleUI.OnLeaveBattle += ReqLeaveBattle;
			battleUI.OnFetchNationList += ReqFetchNationList;
			battleUI.OnAutoBattle += ReqAutoBattle;
			
			// The new window is seeded from the current data and the shared text log; then the
			// countdown timer is ensured and page 0 of the list is requested, which is sent only
			// when inBattle is true.
			battleUI.battleData = this.battleData;
			battleUI.SetCountTimerTips(battleData.countdown);
			battleUI.RefreshTime(battleData.countTime);
			battleUI.richLabel.SetTextData(textData);
			battleUI.ShowText(true);
			BeginCountDowmTimer ();	

			ReqFetchNationList(0);
			MenuHandler.Instance.curPopUI = battleUI;
		}
		return battleUI;
	}
	
	public void ReqAutoBattle()
	{
		// An auto battle that is already active is not paid for again.
		if (battleData.isAutoBattle)
		{
			return ;
		}
		// With fewer than 5000 coins the request is refused locally: auto state and the window's
		// checkbox are switched off and nothing is sent.
		if (ActorManager.Instance.Coin < 5000)
		{
			MessageBox tipBox = MessageBox.Create(MsgBoxBtn.Single);
			tipBox.Text = "对不起,您的银币不足";
			this.battleData.isAutoBattle = false;
			Wizard.Instance.AutoClick = false;
			if (battleUI)
			{
				battleUI.SetCheckBoxState(false);
			}
			return ;
		}
		// The pay request is answered by RspAutoNationBattle, which turns auto battle on only when
		// errno is 0.
		ClientSvrPay_Req req = new ClientSvrPay_Req ();
		req.service = 0;
		SocketClient.Instance.Write(req);
	}
	
	public void RspAutoNationBattle(object msg)
	{
		ClientSvrPay_Resp resp = msg as ClientSvrPay_Resp;
		if (resp.errno != 0)
		{
			ErrorTips.Instance.ShowErrorInfo(resp.errno);
			return ;
		}
		// Stores and saves the server time of the purchase; RspBttleBegin re-enables auto battle
		// when a begin message arrives less than 60*60 after it.
		CVar c = CVar.GetSafeCvar("AutoNationBattle",(int)FrameWork.Instance.ServerTime, true);
		c.Integer = ((int)FrameWork.Instance.ServerTime);
		
		GameDataCenter.Instance.SaveCVars();
		battleData.isAutoBattle = true;
		Wizard.Instance.AutoClick = true;
	}
	
	void OnCreatePlayerOver(ActorList_Resp resp)
	{
		int level = ActorManager.Instance.GetMainPlayerLevel();
		int nation = ActorManager.Instance.nation;
		// Level 40 is the entry level throughout; a player at or above it with no nation (nation
		// <= 0) is asked to choose one.
		if (nation <= 0 && level >= 40)
		{
			ShowSelectUI();
		}
		
		ShowButtonUI();
	}
	
	void OnLevelUp(int id, int lv)
	{
		// Only level-ups of the main player on the regional map can open the nation choice window;
		// the button check runs for any level-up event on that map.
		if (UnityEngine.Application.loadedLevelName != "RegionalMap")
		{
			return;
		}
		int playerId = ActorManager.Instance.GetMainPlayerId();
		int nation = ActorManager.Instance.nation;
		if (playerId == id && nation <= 0 && lv >= 40)
		{
			ShowSelectUI();
		}
		ShowButtonUI();
	}

	public void OnHudCreate()
	{
		if (UnityEngine.Application.loadedLevelName == "RegionalMap")
		{
			// bfrist false means a replay fight just ran, so the battle window reopens and the
			// confirmation is sent; if the event ended meanwhile and the player had joined, state
			// is reset and rewards are shown. isNationEnd keeps the two branches exclusive.
			if (!bfrist && !isNationEnd)
			{
				Show(true);
				ReqConfirmBattle();
			}
			if (isNationEnd && inBattle)
			{
				ResetNationBattleState();
				ShowRewardUI();
			}
		}
	}
	#endregion
	
	#region private method
	public void OnBattleUIClosed(UIBase ui)
	{
		// Stops the window's own timers and drops the reference, so the next Show(true) builds a
		// new window.
		battleUI.EndTimer();
		battleUI.EndPointTimer();
		battleUI = null;
	}
	
	// show select country ui
	public void ShowSelectUI()
	{
		// Created once; OnSelectUIClosed clears the field so the window can be shown again.
		if(selectUI == null)
		{
			selectUI = UIBase.CreateUI<SelectCountryUI>("Prefabs/UI/SelectCountryUI");
			selectUI.OnUIClosed += OnSelectUIClosed;
		}
	}
	
	public void OnSelectUIClosed(UIBase ui)
	{
		selectUI = null;
	}
	
	/// <summary>
	/// Same toggle pattern as Show, reached through the ShowCountryBattle UI command.
	/// </summary>
	[UICommandHandler("ShowCountryBattle")]
	public UIBase ShowEnterUI(bool bflag)
	{
		if (!bflag && enterUI != null)
		{
			enterUI.Close();
			enterUI = null;
			return null;
		}
		bool flag = enterUI == null && bflag;
		if (flag)
		{
			enterUI = UIBase.CreateUI<EnterCountryBattle>("Prefabs/UI/EnterCountryBattle");
			enterUI.OnUIClosed += OnEnterUIClosed;
		}
		return enterUI;
	}
	
	void OnEnterUIClosed(UIBase ui)
	{
		enterUI = null;
	}
	
	public void ShowButtonUI()
	{
		if (UnityEngine.Application.loadedLevelName != "RegionalMap")
		{
			return ;
		}
		PlayerData playerData = ActorManager.Instance.GetMainPlayer();
		if (playerData == null)
		{
			return ;
		}
		int level = playerData.level;
		// The button appears only on the regional map, for a loaded main player of level 40 or
		// more, while the event is running.
		if (! isNationBattleStart ||  ( 40 ) > level)
		{
			return ;
		}

		if (buttonUI == null)
		{
			buttonUI = UIBase.CreateUI<CountryBattleButton>("Prefabs/UI/CountryBattleButton");
			buttonUI.OnUIClosed += OnButtonUIClosed;
		}
	}
	
	public void ShowRewardUI()
	{
		// Showing rewards also ends auto battle, but only when the window is first created.
		if (rewardUI == null)
		{
			rewardUI = UIBase.CreateUI<CountryReward>("Prefabs/UI/CountryBattleReward");
			rewardUI.OnUIClosed += OnRewardUIClosed;
			this.battleData.isAutoBattle = false;
			Wizard.Instance.AutoClick = false;
		}
	}
	
	void OnRewardUIClosed(UIBase ui)
	{
		rewardUI = null;
	}
	
	public void OnButtonUIClosed(UIBase ui)
	{
		buttonUI = null;
	}
	
	public void ReqEnterNation(int id)
	{
		SetNation_Req req = new SetNation_Req();
		req.nation = id;
		SocketClient.Instance.Write(req);
	}

	private void RspEnterNation(object msg)
	{
		SetNation_Resp resp = msg as SetNation_Resp;
		if (resp.errno != 0)
		{
			ErrorTips.Instance.ShowErrorInfo(resp.errno);
			return;
		}

		// The new nation is stored locally before subscribers are told.
		ActorManager.Instance.nation = resp.nation;

		OnSelectNationOver(resp.nation);
	}
	
	// response event
	void RspBttleBegin(object msg)
	{
		// A begin message re-initializes the countdown. countdown and inbattle arrive as 0 or 1,
		// and bStart is true only when both are 1. beginleftTime and beginSvrTime are taken
		// together so the timer can compute countTime as lefttime minus elapsed server time.
		BattleBeg_Resp resp = msg as BattleBeg_Resp;
		if (resp.errno != 0)
		{
			ErrorTips.Instance.ShowErrorInfo(resp.errno);
			return;
		}
		Debugger.Log("CountryBattle begin, lefttime is {0} BeginTime is {1},health is {2},countDown is {3}"
				,resp.lefttime,UnixTime.UnixTimeToDateTime(resp.begtime)
				,resp.health,resp.countdown);
		isNationBattleStart = true;
		battleData.countdown = resp.countdown == 0? false : true;
		inBattle = resp.inbattle == 0? false : true;
		battleData.heath = resp.health;
		battleData.bStart = (resp.countdown == 1 && resp.inbattle == 1); 
		battleData.countTime = resp.lefttime;
		beginleftTime = resp.lefttime;
		beginSvrTime = (int)FrameWork.Instance.ServerTime;

		BeginCountDowmTimer ();	
		BeginFetchTimer();
		
		// Auto battle resumes only for a joined player whose saved purchase time is under 60*60
		// before now; for example, bought at 10000 with a begin at 12000 gives 2000 and turns it
		// on. Otherwise AutoClick keeps its value, which then sets both isAutoBattle and
		// isPayAutoNation.
		CVar c = CVar.GetSafeCvar("AutoNationBattle",(int)FrameWork.Instance.ServerTime, true);
		int time = c.Integer;
		int dertaTime = ((int)FrameWork.Instance.ServerTime) - time;
		if (dertaTime < 60 * 60 && resp.inbattle == 1)
		{
			Wizard.Instance.AutoClick = true;
		}
		battleData.isAutoBattle = Wizard.Instance.AutoClick;
		battleData.isPayAutoNation = battleData.isAutoBattle;
		
		if (enterUI)
		{
			enterUI.SetButtonState(true);
		}
		// An existing button is animated; otherwise ShowButtonUI may create it now that
		// isNationBattleStart is true.
		if (buttonUI)
		{
			buttonUI.ShowAnimate(true);
		}
		else
		{
			ShowButtonUI();
		}
		
		// The battle window opens by itself for a joined player who is not in a fight and whose
		// event has not ended.
		if (!isNationEnd && !isNationBattle && inBattle)
		{
			Show(true);
		}
		if (battleUI)
		{
			battleUI.SetNationStartInfo(resp.lefttime, battleData.countdown);
			battleUI.SetTipsVisible(battleData.bStart);
			battleUI.SetCountTimerTips(battleData.countdown);
			battleUI.SetCheckBoxState(battleData.isAutoBattle);
		}
	}

	// send: page begin with 0
	private void ReqFetchNationList(int page)
	{
		// Ignored until the player has joined, so the poll timer sends nothing for players who
		// have not joined.
		if (!inBattle)
		{
			return ;
		}
		FetchList_Req req = new FetchList_Req();
		req.page = page;
		SocketClient.Instance.Write(req);
	}

	void RspFetchNationList(object msg)
	{
		FetchList_Resp resp = msg as FetchList_Resp;
		if (resp.errno != 0)
		{
			ErrorTips.Instance.ShowErrorInfo(resp.errno);
			return;
		}
		// 总页数
		battleData.endPage = resp.endpage;
		// The list response overwrites all three scores and the top-killer fields.
		battleData.weiScore = resp.wei;
		battleData.shuScore = resp.shu;
		battleData.wuScore = resp.wu;
		battleData.killer = resp.killer;
		battleData.killNum = resp.maxkill;
		battleData.killerNation = resp.nation;
		battleData.fighters = resp.fighters;
		if (battleUI)
		{
			battleUI.SetEnterRoleInfo();		
		}
	}
	
	public void ReqEnterBattle()
	{
		// No request is sent while an automatic dungeon run is active.
		if (Dungeon.Instance.IfAutoDgn())
			return ;
		EnterBattle_Req req = new EnterBattle_Req();
		SocketClient.Instance.Write(req);
	}

	void RspEnterBattle(object msg)
	{
		EnterBattle_Resp resp = msg as EnterBattle_Resp;
		if (resp.errno != 0)
		{
			ErrorTips.Instance.ShowErrorInfo(resp.errno);
			return;
		}
		Debugger.Log("enter country battle time is: {0}",FrameWork.Instance.ServerTime);
		// Joining during the countdown phase marks the battle as started, then the battle window
		// is opened.
		battleData.bStart = battleData.countdown;
		inBattle = true;
		Show(true);
	}

	public void ReqLeaveBattle()
	{
		LevBattle_Req req = new LevBattle_Req();
		SocketClient.Instance.Write(req);
	}

	void RspLeaveBattle(object msg)
	{
		LevBattle_Resp resp = msg as LevBattle_Resp;
		if (resp.errno != 0)
		{
			ErrorTips.Instance.ShowErrorInfo(resp.errno);
			return;
		}
		// After leaving, the event still counts as running only while countTime is positive;
		// EndCountDownTimer zeroes it at the event end. Auto battle is switched off and the list
		// poll is stopped.
		isNationBattleStart = battleData.countTime > 0 ? true : false;
		bfrist = true;
		isNationBattle = false;
		inBattle = false;
		EndFetchListTimer();
		battleData.isAutoBattle = false;
		Wizard.Instance.AutoClick = false;
	}
	
	void RspFetchBattleInfo(object msg)
	{
		BattleInfo_Resp resp = msg as BattleInfo_Resp;
		if (resp.errno != 0)
		{
			ErrorTips.Instance.ShowErrorInfo(resp.errno);
			return;
		}
		battleData.weiScore = resp.wei;
		battleData.shuScore = resp.shu;
		battleData.wuScore = resp.wu;
		// Kill-streak fields are replaced only when this round reports a streak, so a round
		// without one keeps the previous record.
		if (resp.maxkill > 0)
		{
			battleData.killNum = resp.maxkill;
			battleData.killer = resp.win; 
			battleData.killerNation = resp.winnation;
		}

		BattleInfo info = new BattleInfo();
		info.win = resp.win;
		info.lose = resp.lose;
		info.winnation = resp.winnation;
		info.losenation = resp.losenation;
		info.maxkill = resp.maxkill;
		info.stopkill = resp.stopkill;
		info.bye = resp.bye;
		info.point = resp.earnpoint;
		// Each round result is appended to the shared text log, and the window, if open, is told
		// to update its text.
		string value = FormatBattleInfo(info);
		textData.PushText(value);

		if (battleUI)
		{
			battleUI.ShowText(false);
		}
	}
	
	void RspNationBattleEnd(object msg)
	{
		NationEnd_Resp resp = msg as NationEnd_Resp;
		if (resp.errno != 0)
		{
			ErrorTips.Instance.ShowErrorInfo(resp.errno);
			return;
		}
		Debugger.Log("nation end");
		// Stopping the countdown also sets countTime to 0, which later makes RspLeaveBattle and
		// RspPlayVideo compute isNationBattleStart as false.
		EndCountDownTimer();
		EndFetchListTimer();
		
		battleData.weiScore = resp.wei;
		battleData.shuScore = resp.shu;
		battleData.wuScore = resp.wu;
		
		battleData.killer = resp.killer;
		battleData.killerNation = resp.nation;
		battleData.killNum = resp.maxkill;
		battleData.score = resp.score;
		battleData.canCollect = resp.rewardflag == 1; 
		isNationEnd = true;
		isNationBattleStart = false;
		// Rewards show at once only for a joined player who is not in a replay fight; otherwise
		// OnHudCreate shows them after the fight scene.
		if (! isNationBattle && inBattle)
		{
			ShowRewardUI();
		}

		if (buttonUI)
		{
			buttonUI.SetVisible(false);
		}
	}
    
	public void ResetNationBattleState()
	{
		isNationBattleStart = false; // 是否国战活动开启 (由服务器设置)
		isNationBattle = false; // 是否在国战中战斗
		bfrist = true; // 是否开始战斗
		inBattle = false; // 是否参与国战
		isNationEnd = false;
	}
	
	// 录像回放
	void RspPlayVideo(object msg)
  	{
		// Replay data may arrive over several messages. Pieces with end false are only collected,
		// while the piece with end true sets the sides, result and health and then launches the
		// fight. A player not in battle instead has the collected data discarded and the fight
		// flags reset.
		NationVideo_Resp resp = msg as NationVideo_Resp;
		if (resp.errno != 0)
		{
			ErrorTips.Instance.ShowErrorInfo(resp.errno);
			return;
		}
		if (! inBattle) // 如果服务器自动战斗, 而玩家不在国战
		{
			battleData.ClearCombatData();
			ActorManager.Instance.IsBattleType = false;
			isNationBattleStart = battleData.countTime > 0 ? true : false;
			bfrist = true;
			isNationBattle = false;
			return ;
		}
		if (resp.end)  // 是否是本轮战斗的最后一场
		{
			battleData.pkData.rid = resp.rid;
			battleData.pkData.lid = resp.lid;
			battleData.pkData.left = resp.left;
			battleData.pkData.right = resp.right;
			RecordCombat.Instance.bWin = resp.win == 1? true : false;
			battleData.heath = resp.health;
			Debugger.Log("current health:{0}",resp.health);
			foreach(NationCombatData data in resp.combat)
			{
				battleData.AddCombatData(data);
			}
			// isNationBattle stays true until RspConfirmBattle clears it, which holds back the
			// automatic battle window and rewards meanwhile.
			isNationBattle = true;
			bfrist = false;
			GoFighting(false);
		}
		else
		{
			foreach(NationCombatData data in resp.combat)
			{
				battleData.AddCombatData(data);
			}
		}
	}

	private void GoFighting(bool bNpc)
	{
		// Builds the fight from the collected replay and sets RegionalMap as the level to return
		// to. It then clears the collected data for the next round.
		DropManager.Instance.DelayDrop = true;
		RecordCombat.Instance.CreatePkData(battleData.pkData, bNpc);
		FrameWork.Instance.backLevel = "RegionalMap";
		ActorManager.Instance.IsBattleType = true;
		EventMgr.Instance.GoFighting();
		battleData.ClearCombatData();
	}
	
	// 请求动画播放完成统计
	public void ReqConfirmBattle()
	{
		NationConfirm_Req req = new NationConfirm_Req();
		SocketClient.Instance.Write(req);
	}
	
	void RspConfirmBattle(object msg)
	{
		NationConfirm_Resp resp = msg as NationConfirm_Resp;
		if (resp.errno != 0)
		{
			ErrorTips.Instance.ShowErrorInfo(resp.errno);
			return;
		}
		// Clearing the in-fight state lets later begin and end messages open windows again.
		isNationBattle = false;
	}
	#endregion
	
	#region other method
	public void EnterCountryBattle()
	{
		// Entry is refused while auto-play time remains; otherwise the request is sent only when
		// CanEnterBattle holds.
		if (ActorManager.Instance.leftAutoTime > 0)
		{
			MessageBox mB = MessageBox.Create (MsgBoxBtn.Single);
			mB.Text = "挂机中不能进行国战，请先停止挂机";
			return ;
		}
		if (CanEnterBattle())
		{
			ReqEnterBattle();
		}
	}
	
	public bool CanEnterBattle()
	{
		PlayerData playerData = ActorManager.Instance.GetMainPlayer();
		int nation = ActorManager.Instance.nation;
		int level = playerData.level;
		// Requires a chosen nation, level 40 or more, not having joined yet, and a running event.
		return (nation > 0 && level >= 40 && !inBattle && isNationBattleStart);
	}
	#endregion
	
	#region TIMER
	void BeginCountDowmTimer () {
		// Not started after the event has ended, and the null check prevents a second timer.
		if (! isNationEnd && countDownTimer == null) {
			countDownTimer = new TimerProc(1000, new TimerFunc(OnCountDownTimerRefresh), true);
			Timer.Instance.Add (countDownTimer);
		}
	}
	
	void OnCountDownTimerRefresh (System.Object obj) {
		// Example: beginleftTime 120 and beginSvrTime 1000 at server time 1030 give countTime 90.
		// Once countTime reaches 0 before the event ends, the countdown phase begins with a fresh
		// 3600 window measured from now.
		if (battleData.countTime > 0)
		{
			int derta = (int)(FrameWork.Instance.ServerTime - beginSvrTime);
			battleData.countTime = beginleftTime - derta;
		}
		if (battleData.countTime <= 0 && !isNationEnd)
		{
			Debugger.Log("country Battle start");
			battleData.countdown = true;
			beginleftTime = 3600;
			battleData.countTime = 3600;
			beginSvrTime = (int)FrameWork.Instance.ServerTime;
		}
		if (battleUI) {
			battleUI.RefreshTime(battleData.countTime);
		}
	}
	
	void EndCountDownTimer () {
		if (countDownTimer == null)
			return;
		
		Timer.Instance.Remove(countDownTimer);
		countDownTimer = null;
		// countTime is zeroed with the timer, so code testing countTime > 0 treats the event as
		// over.
		battleData.countTime = 0;	
	}
	
	void BeginFetchTimer () {
		if (fetchListTimer == null) {
			// Repeats until the event ends; the tick stops its own timer once isNationEnd is set.
			fetchListTimer = new TimerProc (30*1000, new TimerFunc (OnFetchListTimerRefresh), true);
			Timer.Instance.Add (fetchListTimer);
		}
	}
	
	void OnFetchListTimerRefresh (System.Object obj) {
		if (isNationEnd)
		{
			EndFetchListTimer();
			return ;
		}
		ReqFetchNationList(0);
	}
	
	public void EndFetchListTimer () {
		if (fetchListTimer == null)
			return;
		Timer.Instance.Remove(fetchListTimer);
		fetchListTimer = null;
	}	
	#endregion
	
	public string FormatBattleInfo(BattleInfo infos)
	{
		int winNation = infos.winnation;
		int loseNation = infos.losenation;
		string win = infos.win;
		string lose = infos.lose;
		bool stopKill = infos.stopkill;
		int maxKill = infos.maxkill;
		StringBuilder sb = new StringBuilder();

		// Text uses bracketed hex colour tags closed by [-], with nationColor indexed by nation
		// id. A bye produces a single line with the points and returns early.
		sb.Append(QualityColor.nationColor[winNation]);
		sb.Append(win);
		
		if (infos.bye)
		{
			sb.Append("[-][ff0000]轮空[-],");
			sb.Append(string.Format("获得[FF0000]{0}[-]分",infos.point));
			return sb.ToString();
		}
		// Otherwise the line names winner, loser and points. It is followed by a kill-streak line
		// when maxKill > 0, which also updates the window's top killer, and by a line when the
		// winner stopped the loser's streak.
		sb.Append("[-][FF0000]战胜了[-]");
		sb.Append(QualityColor.nationColor[loseNation]);
		sb.Append(lose);
		sb.Append("[-]");
		sb.Append(string.Format(",获得[FF0000]{0}[-]分",infos.point));

		sb.Append("\n");
		if (maxKill > 0)
		{
			sb.Append(QualityColor.nationColor[winNation]);
			sb.Append(win);
			sb.Append("[-][FF0000]已经");
			sb.Append(maxKill.ToString());
			sb.Append("连杀,拜托谁来杀掉他吧[-]\n");
			if (battleUI)
			{
				battleUI.SetMaxKiller(winNation, win, maxKill);
			}
		}
		if (stopKill)
		{
			sb.Append(QualityColor.nationColor[winNation]);
			sb.Append(win);
			sb.Append("[-][FF0000]阻止了[-]");
			sb.Append(QualityColor.nationColor[loseNation]);
			sb.Append(lose);
			sb.Append("[-][FF0000]的连杀脚步[-]");
		}
		
		return sb.ToString();
	}
}
