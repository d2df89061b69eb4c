using MsgPack;

/// <summary>
/// 铜雀台界面请求
/// </summary>
public class Tower_Req : CmdRequest
{
	/// <summary>
	///  查看页码
	/// </summary>
	public int page;
    public Tower_Req() : base(10050) { svr = E2I(SvrAddr.Nation); }
}

/// <summary>
/// 铜雀台界面响应
/// </summary>
public class Tower_Resp : CmdResponse
{
	/// <summary>
	///  目前第X页
	/// </summary>
	public int page;			
	/// <summary>
	/// 一页10层层数信息数组
	/// </summary>
	public FloorInfo[] floors;
	/// <summary>
	/// 挑战成功最高的层数
	/// </summary>
	public int topfloor;
	/// <summary>
	/// 玩家目前的层数
	/// </summary>
	public int myfloor;
	/// <summary>
	/// 总页数
	/// </summary>
	public int total;
	/// <summary>
	/// 是否解锁自动迎敌功能
	/// </summary>
	public int autodefeat;
	/// <summary>
	/// 翻倍领奖的剩余次数!
	/// </summary>
	public int doubleleft;
	/// <summary>
	/// 恢复生命值的次数。
	/// </summary>
	public int hppoint;
    public Tower_Resp() : base(60050) { }
}

public class TowerDl_Req : CmdRequest
{
	public int floor;
	
    public TowerDl_Req() : base(10051) { svr = E2I(SvrAddr.Nation); }
}
/// <summary>
/// left is the remaining challenge count for this floor.
/// </summary>
public class TowerDl_Resp : CmdResponse
{
	public int floor;		// 楼层
	
	public uint fuin;		// 玩家ID
	public string name;		// 玩家姓名
	public int nation;		// 所属阵营
	public int lv;			// 玩家等级
	public int health;		// 玩家战力
	
	public int chip;
	public int left;		// scene剩余挑战数
	public int defeat;
    public TowerDl_Resp() : base(60051) { }
}
public class TowerDf_Req : CmdRequest
{
	public int floor;
	public TowerDf_Req():base(10052){svr = E2I(SvrAddr.Nation);}
}

/// <summary>
/// win is 1 or 2 only; this fight has no draw result.
/// </summary>
public class TowerDf_Resp : CmdResponse
{
	public int floor;		// 楼层

	public int fid;			// boss的id
	public FighterInfo[] roles;//我们的!!6个英雄
	public FighterInfo[] boss; //boss的英雄

	public int win;		    // 1 - 胜利, 2 - 失败
	public NationCombatData[] combat;
	public bool end;

    public TowerDf_Resp() : base(60052) { }
	/// <summary>
	/// Create returns a fresh instance so the decoder can build this response type.
	/// </summary>
	public override Cmd Create(){return new TowerDf_Resp();}
}


public class TowerPK_Req : CmdRequest
{
	public int floor;
	public TowerPK_Req():base(10053){svr = E2I(SvrAddr.Nation);}
}

/// <summary>
/// battle holds the floor number, not a fight id.
/// </summary>
public class TowerPK_Resp : CmdResponse
{
	/// <summary>
	/// 层数
	/// </summary>
	public int battle;	
	public int lid;	    // 左边的玩家的id
	/// <summary>
	/// 左边玩家的战斗信息
	/// </summary>
	public FighterInfo[] left;

	public int rid;
	/// <summary>
	/// 右边玩家的战斗信息
	/// </summary>
	public FighterInfo[] right;

	public int win;		// 1 - 胜利, 2 - 失败, 3 - 平局
	public NationCombatData[] combat;//战斗过程
	public bool end;//是否显示战报界面

    public TowerPK_Resp() : base(60053) { }
	public override Cmd Create(){return new TowerPK_Resp();}
}

public class TowerBlood_Req : CmdRequest
{
    public TowerBlood_Req() : base(10054) { }
}

public class TowerBlood_Resp : CmdResponse
{
    public TowerBlood_Resp() : base(60054) { }
}

/// <summary>
/// Pushed under code 110006 from the Nation server when a tower fight is lost.
/// </summary>
public class TowerLose_Resp : CmdResponse
{
	public TowerLose_Resp():base(110006){svr = E2I(SvrAddr.Nation);}
}

public class TowerAutoDef_Req : CmdRequest
{
	public TowerAutoDef_Req():base(10110){}
}

public class TowerAutoDef_Resp : CmdResponse
{
	public TowerAutoDef_Resp():base(60110){}
}
#region other

/// <summary>
/// 铜雀台翻倍领奖请求
/// </summary>
public class TowerDoublePoll_Req : CmdRequest
{
	/// <summary>
	///  请求的
	/// </summary>
	public int uid;	
    public TowerDoublePoll_Req() : base(10127) { }
}

/// <summary>
/// 铜雀台翻倍领奖响应
/// </summary>
public class TowerDoublePoll_Resp : CmdResponse
{
	/// <summary>
	/// The reply returns how many double-reward claims remain.
	/// </summary>
	public int doubleleft; // 翻倍领奖剩余次数

	public TowerDoublePoll_Resp() : base(60127) { }
}

/// <summary>
/// 铜雀台恢复生命值请求
/// </summary>
public class TowerHealthPoll_Req : CmdRequest
{
	public int uid;	
    public TowerHealthPoll_Req() : base(10128) { }
}

/// <summary>
/// 铜雀台恢复生命值响应
/// </summary>
public class TowerHealthPoll_Resp : CmdResponse
{
	/// <summary>
	/// health reports battle power after the restore.
	/// </summary>
	public int hppoint;		// 恢复生命值剩余次数
	public int health;		// 现在的战力

	public TowerHealthPoll_Resp() : base(60128) { }
}
#endregion // other
