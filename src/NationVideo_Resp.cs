/*
 * Battle replay data: NationVideo_Resp carries both sides' fighters, the result and an array of
 * NationCombatData actions, each holding NationHurtData entries for its targets. All three
 * override Cmd.Create to return a new instance of their own type, so code holding only a Cmd can
 * produce an empty object of the right kind. The confirm, full-blood and client pay pairs use
 * 100xx/600xx ids, and only NationVideo and the NationConfirm pair set svr to SvrAddr.Nation.
 */
using MsgPack;

public class NationCombatData : Cmd
{
	public int	id;			// NationHurtData的索引
	public int 	stype;		// 技能类型：state = 1
	public int 	sid;		// 技能id
	public NationHurtData[] hurtDatas;			// 技能攻击目标id
	public int	powerup;	// 是否使用怒气 0 - 不使用，1 - 使用
	public int  effect;		// 状态效果 暂时没使用
	public int 	action;		// 动作id
	
	/// <summary>
	/// Defaults are stype 3 and effect 1, with sid, action and powerup 0; hurtDatas stays null
	/// until it is filled.
	/// </summary>
	public NationCombatData(){stype = 3;powerup = 0;sid = 0;effect = 1;action = 0;powerup = 0;}
	
	public override Cmd Create () 
	{
		return new NationCombatData();
	}
}


public class NationHurtData : Cmd{
	public int	id;			// 被攻击位置id
	public int	damage;		// 伤害
	public int 	act;		// 攻击动作id
	public int	effect;		// 动效id
	public int	hitback;	// 反弹伤害
	public int rebound;		//是否被反弹
	public int mpnum;
	public int[] damage2;
	
	  
	/// <summary>
	/// An unfilled entry reports no damage, hitback, rebound or mpnum, with effect 1 and damage2
	/// null.
	/// </summary>
	public NationHurtData() { damage = 0;effect = 1;hitback = 0;act = 0;damage2 = null; mpnum = 0; rebound = 0; }
	public override Cmd Create () 
	{
		return new NationHurtData();
	}
}


public class NationVideo_Resp : CmdResponse
{

	public int lid ; //伤场玩家Id
	public FighterInfo[] left;
	public int rid ;//侵犯势力。
	public FighterInfo[] right;
	public int win;		// 1 - 胜利, 2 - 失败, 3 - 平局
	public int health; //连斩
	public NationCombatData[] combat;
	public bool end;
	public NationVideo_Resp()
		: base(110001)
	{
		svr = E2I(SvrAddr.Nation);

	}

 	
	public override Cmd Create(){
		return new NationVideo_Resp();
	}

}


public class NationConfirm_Req:CmdRequest
{
	public NationConfirm_Req()
		:base(10017)
	{
		svr = E2I(SvrAddr.Nation);
	}
}

public class NationConfirm_Resp:CmdResponse
{
	public NationConfirm_Resp()
		:base(60017)
	{
		svr = E2I(SvrAddr.Nation);
	}
}

public class FullBlood_Req : CmdRequest
{
	public FullBlood_Req ()
		: base(10018)
	{

	}
}

public class FullBlood_Resp : CmdResponse
{
	public FullBlood_Resp ()
		: base(60018)
	{

	}
}

public class ClientSvrPay_Req : CmdRequest
{
	public int service;

	public ClientSvrPay_Req ()
		: base(10126)
	{

	}
}

public class ClientSvrPay_Resp : CmdResponse
{
	public ClientSvrPay_Resp ()
		: base(60126)
	{
	}
}
