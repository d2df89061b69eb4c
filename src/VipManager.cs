/*
 * Keeps VipData in step with the server and applies VIP privileges to game limits. Fetch responses
 * overwrite the data wholesale, and recharge responses update level and points. Both paths set the
 * round count from the privilege table. Fetch responses always set the dungeon limit, while
 * recharge responses set it only when the level changes. Collect responses mark the chest as
 * taken. The UI windows are opened on demand and forget their reference when closed. Blink and
 * level-change listeners are notified through events.
 */
using UnityEngine;
using System;

public delegate void OnBlinkVip(bool blink);
public delegate void OnVipChangeed(int lv);

public class VipManager : ISystem
{
    public const int maxRoundCount = 10;
    public const int dungonCount = 5;
    VipUI vipUI;
	VipRechargeUI vipcharegeUI;
	VipData vipData;
    /// <summary>
    /// Initialised with empty delegates, so raising them without subscribers does not throw.
    /// </summary>
    public event OnBlinkVip OnBlinkVip = delegate { };
    public event OnVipChangeed OnVipChangeed = delegate { };
	public static VipManager Instance = null;
	public VipManager()
	{
		Instance = this;
	}

    public VipData GetVipData()
    {
        return vipData;
    }

    public void ShutDown()
	{
		Instance = null;
	}
	
	public void Start()
	{
		vipData = new VipData();
		vipData.Start();
		SocketClient.Instance.AddListener(new VipData_Resp(), new MsgDelegate(RspFetchVipData));
		SocketClient.Instance.AddListener(new VipRecharge_Resp(), new MsgDelegate(RspVipRecharge));
		SocketClient.Instance.AddListener(new VipCollect_Resp(), new MsgDelegate(RspVipCollect));
		// VIP data is fetched each time the framework raises SendOffEvent.
		FrameWork.Instance.SendOffEvent += new System.Action(ReqFetchVipData);
		CmdTable.RegisterCommand("showVip",new Command(ShowVip));
	}
	
	public int GetViplv()
    {
        return vipData.vipLv;
	}
	
	public void ShowVip(params string[] args)
	{
		Show(true);
	}
	
	public UIBase Show(bool flag)
	{
		if (!flag && vipUI != null)
		{
			vipUI.Close();
			vipUI = null;
			return null;
		}
		if (vipUI == null && flag)
		{
			vipUI = UIBase.CreateUI<VipUI>("Prefabs/UI/UIVip");
			vipUI.vipdata = vipData;
			vipUI.OnUIClosed += new OnUIClose(OnUIClosed);
			vipUI.OnCreatlvUp += new VipUI.OnlvUp(CreateRechargeUI);
			vipUI.OnReqCollectVipChest += new VipUI.OnCollectVipChest(ReqVipCollect);
			vipUI.OnCalcPointPrecent +=new VipUI.OnCalcPrecent(CalcPrecent);
			MenuHandler.Instance.curPopUI = vipUI;
			
		}
		
		return vipUI;
	}
	
	public void CreateRechargeUI()
	{
		if (vipcharegeUI)
		{
			return;
		}
		vipcharegeUI = UIBase.CreateUI<VipRechargeUI>("Prefabs/UI/VipRecharge");
		vipcharegeUI.OnUIClosed += new OnUIClose(RecharegeUIClosed);
		vipcharegeUI.OnReqRecharege += new VipRechargeUI.OnRecharege(ReqVipRecharge);
		// Shows the points still needed for the next level, capped at maxLv. Example: at level 3,
		// if level 4 costs 500 and vipPoint is 320, the tip shows 180. At level 15 it uses level
		// 15's cost.
		int viplv = vipData.vipLv == VipData.maxLv ? vipData.vipLv : (vipData.vipLv + 1);
		int needPoint = vipData.viplvMap[viplv].money;
		vipcharegeUI.SetTips(vipData.vipLv, (needPoint - vipData.vipPoint));
	}
	
	private void OnUIClosed(UIBase ui)
	{
		vipUI = null;
	}
	
	private void RecharegeUIClosed(UIBase ui)
	{
		vipcharegeUI = null;
	}
	
	public void ReqFetchVipData()
	{
		VipData_Req req = new VipData_Req();
		SocketClient.Instance.Write(req);
	}
	
	void RspFetchVipData(object msg)
	{
		VipData_Resp resq = msg as VipData_Resp;
		if (resq.errno != 0)
		{
			ErrorTips.Instance.ShowErrorInfo(resq.errno);
			return;
		}
		Debugger.Log("current VIP lv,{0},VIP point,{1}", resq.viplevel, resq.vippoint);
		vipData.canColvip = resq.cancolvip;
		vipData.vipPoint = resq.vippoint;
		vipData.vipLv = resq.viplevel;
		vipData.curLv = resq.viplevel;
        // At level 0 no chest exists. Above 0, the chest counts as taken when the server says it
        // cannot be collected.
        if (resq.viplevel > 0)
        {
            vipData.isChest = !resq.cancolvip;
        }
        else
        {
            vipData.isChest = false;
        }
		if (vipUI)
		{
			vipUI.RefreshUI();
		}
		SetRoundCountCd(resq.viplevel);
		SetDungeonCount(resq.viplevel);
		OnVipChangeed(resq.viplevel);
	}

    void SetRoundCountCd(int lv)
    {
        // Level 0 or below leaves the current round count unchanged.
        if (lv <= 0)
            return;
        VipPrivilege vipviplv = UnGfx.GetMapValue<VipPrivilege>(vipData.viplvMap, lv);
        // Each level's waitBattleCD is subtracted from the base of 10.
        Wizard.Instance.RoundCount = maxRoundCount - vipviplv.waitBattleCD;
    }

    void SetDungeonCount(int lv)
    {
        if (lv <= 0)
            return;
        VipPrivilege vipviplv = UnGfx.GetMapValue<VipPrivilege>(vipData.viplvMap, lv);
        // The base of 5 plus the level's addfb is written both to ActorManager and to Dungeon.
        ActorManager.Instance.dungeonLimit = dungonCount + vipviplv.addfb;
		Dungeon.Instance.maxCanFight = ActorManager.Instance.dungeonLimit ;
    }
	
	public int GetRoundCD()
	{
        if (vipData.vipLv <= 0)
            return maxRoundCount;
        VipPrivilege vipviplv = UnGfx.GetMapValue<VipPrivilege>(vipData.viplvMap, vipData.vipLv);
		return maxRoundCount - vipviplv.waitBattleCD;
	}
	
	/// <summary>
	/// Returns the bar fill across up to three levels shown from startlv. Each level adds a 0.33
	/// segment, and a fractional 0.33 for progress within the current level is added on top.
	/// Example: startlv 1, curlv 2, level costs 100 and 300, curpoint 200: 0.33 + 0.5 × 0.33 =
	/// 0.495.
	/// </summary>
	public float CalcPrecent(int startlv, int curlv, int curmaxlv, int curpoint)
	{
		if (curpoint == 0)
		{
			return 0;	
		}
		if (curlv == VipData.maxLv)
		{
			return 1;
		}
		// Level 0 starts from 0 points. Otherwise progress is measured from the current level's
		// cost.
		int curlvdata = curlv == 0 ? 0 : vipData.viplvMap[curlv].money;
		int nextlvdata = vipData.viplvMap[curlv + 1].money;
		float seg = 0;
		if (curlv - startlv == 0)
        {
			seg = 0;
		}
        else if (curlv - startlv == 1)
        {
			seg = 0.33f;
		}
        else if (curlv - startlv == 2)
        {
			seg = 0.67f;
		}
		seg += (float)Math.Round((decimal)(curpoint - curlvdata)/(decimal)(nextlvdata - curlvdata), 3) * 0.33f;
		return seg;
	}
	
	public void ReqVipRecharge(int num)
	{
		VipRecharge_Req req = new VipRecharge_Req();
		req.num = num;
		SocketClient.Instance.Write(req);
	}
	
	private void RspVipRecharge(object msg)
	{
		VipRecharge_Resp resq = msg as VipRecharge_Resp;
		if (resq.errno != 0)
		{
			ErrorTips.Instance.ShowErrorInfo(resq.errno);
			return;
		}
        Debugger.Log("current VIP lv,{0},VIP point,{1}", resq.viplevel, resq.vippoint);
		// The level is compared before vipData is overwritten, so the dungeon limit and event fire
		// only when the level changes.
		if (vipData.vipLv != resq.viplevel)
		{
			SetDungeonCount(resq.viplevel);
			OnVipChangeed(resq.viplevel);
		}
        SetRoundCountCd(resq.viplevel);
		vipData.vipLv = resq.viplevel;
		vipData.vipPoint = resq.vippoint;
		vipData.curLv = resq.viplevel;
        SetRoundCountCd(resq.viplevel);
		// After a recharge at level above 0 with the chest not yet taken, the chest is offered and
		// the VIP icon blinks.
		if (!vipData.isChest && vipData.vipLv > 0)
        {
			vipData.canColvip = true;
			OnBlinkVip(true);
		}
		if (vipUI)
		{
			vipUI.RefreshUI();
		}
	}
	
	public void ReqVipCollect()
	{
		VipCollect_Req req = new VipCollect_Req();
		SocketClient.Instance.Write(req);
	}
	
	private void RspVipCollect(object msg)
	{
		VipCollect_Resp resq = msg as VipCollect_Resp;
		if (resq.errno != 0)
		{
			ErrorTips.Instance.ShowErrorInfo(resq.errno);
			return;
		}
		// Marks the chest taken and stops the blink.
		vipData.canColvip = false;
		vipData.isChest = true;
		OnBlinkVip(false);
	}
}
