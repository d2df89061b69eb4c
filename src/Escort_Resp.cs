/// <summary>
/// 剩余护送次数查询
/// 
/// </summary>
public class EscortCur_Req : CmdRequest
{
	/// <summary>
	/// This request has no fields, so only its id 10080 identifies it, and it leaves svr
	/// unassigned.
	/// </summary>
	public EscortCur_Req():base(10080){}
}
public class EscortCur_Resp : CmdResponse
{
	public int  	guardleft;		//剩余护送次数（包含了元宝护送的次数），只有success==true;
	public int		guardcd;		//cd时间單位秒、如果当前没有在护送中的话，cd为0。
	public bool		inguard;		//是否有正在护送的商队。
	public int		guardtype;		//如果正在护送中，返回商队类型、否则为0
	public int		leftcoin;		//如果正在护送中，返回目前携带金额,否则为0
	public int		curplot;		//当前所到达的场景
	public bool 	havehunter;		//是否有猎人。
	public HunterInfo  hunter;		//猎人信息。
	public int      huntleft;		//成为猎人的剩余次数
	public int      huntcd;			//成为猎人的cd时间。
	public EscortCur_Resp():base(60080){}

}
public class EscortStart_Req : CmdRequest
{
	public int 		type;
	public EscortStart_Req():base(10081){}

}
public class EscortStart_Resp : CmdResponse
{
	public EscortStart_Resp():base(60081){}
}

public class FindEnemy_Req : CmdRequest
{
	public int 		plot;
	/// <summary>
	/// Among the escort and robbery messages, only FindEnemy and RobberyCur set svr, to 1002; the
	/// other constructors leave it unassigned.
	/// </summary>
	public FindEnemy_Req():base(10082){svr = 1002;}
}

public class FindEnemy_Resp : CmdResponse
{
	public int  curplot;
	public bool havehunter;
	public HunterInfo hunter;
	public FindEnemy_Resp():base(60082){svr = 1002;}
}


public class EscortFight_Req :CmdRequest
{
	/// <summary>
	/// fight is an int flag; EscortFight_Resp echoes a field with the same name and type.
	/// </summary>
	public int fight;
	public EscortFight_Req():base(10083){}
}

/// <summary>
/// Holds the same left/right fighter, win, combat and end fields as RobberyFight_Resp, plus fight,
/// leftcoin and curplot.
/// </summary>
public class EscortFight_Resp:CmdResponse
{
	public int 		fight;		//是否接受战斗
	public int		leftcoin;   //玩家携带的金额。
	public int  	curplot;

	public int 		luin; 		//左边玩家的uin;
	public int 		lid;  		//左边玩家的id;
	public FighterInfo[] left;  //左边的战斗信息。

	public int		ruin; 		//右边玩家Uin
	public int 		rid; 		//右边的Id;
	public FighterInfo[]  right; //右边的战斗信息。

	public int 		win; 		//战斗的结果。0 -失败，1- 胜利,2 - 平局
	public NationCombatData[]  combat; //战斗的过程
	public bool end;//是否播放结果。

	public EscortFight_Resp():base(60083){}
}

/// <summary>
/// 进入场景后，查询可以抢夺的玩家名称。
/// </summary>
public class RobberyCur_Req :CmdRequest
{
	public RobberyCur_Req():base(10084)
	{
		svr = 1002;
	}

}

public class RobberyCur_Resp : CmdResponse
{
	public  HunterInfo[] preys;	//可劫取的玩家列表
	public RobberyCur_Resp():base(60084){svr = 1002;}
}

/// <summary>
///  主动出击，挑战意思。
/// </summary>
public class RobberyFight_Req :CmdRequest
{
	/// <summary>
	/// attack_uin is an int, while the fame and friend messages carry uins as uint.
	/// </summary>
	public int attack_uin;
	public RobberyFight_Req ():base(10085){}
}


/// <summary>
/// Same fight fields as EscortFight_Resp without fight, leftcoin and curplot; both use the 0/1/2
/// win codes commented on their fields.
/// </summary>
public class RobberyFight_Resp : CmdResponse
{
	public int 		luin; 		//左边玩家的uin;
	public int 		lid;  		//左边玩家的id;
	public FighterInfo[] left;  //左边的战斗信息。

	public int		ruin; 		//右边玩家Uin
	public int 		rid; 		//右边的Id;
	public FighterInfo[]  right; //右边的战斗信息。

	public int 		win; 		//战斗的结果。0 -失败，1- 胜利,2 - 平局
	public NationCombatData[]  combat; //战斗的过程
	public bool end;//是否播放结果。

	public RobberyFight_Resp ():base(60085){}
}
