/*
 * Message types for training, treasure digging and VIP data, each passing its numeric code to
 * CmdRequest or CmdResponse. Every request code shown pairs with a response code 50000 higher. The
 * types hold only public fields and constructors.
 */
using MsgPack;

//开始历练(修行)
public class Training_Req : CmdRequest
{
	public int traningType;
	public int actorId;
	public Training_Req() : base(10122)
	{
	}
}
//返回开始历练(修行)
public class Training_Resp : CmdResponse
{
	public int beginTime;
	public int actorId;
	public Training_Resp() : base(60122)
	{
	}
}
//一键历练(修行)
public class QuicklyTraining_Req : CmdRequest
{
	public int actorId;
	/// <summary>
	/// The quick run uses 10124 and stopping uses 10123, so code order does not follow declaration
	/// order.
	/// </summary>
	public QuicklyTraining_Req() : base(10124)
	{
	}
}
//返回一键历练(修行)
public class QuicklyTraining_Resp : CmdResponse
{
	/// <summary>
	/// Same actorId-and-exp shape as StopTraining_Resp.
	/// </summary>
	public int actorId;
	public int exp;
	public QuicklyTraining_Resp() : base(60124)
	{
	}
}
//停止历练(修行)
public class StopTraining_Req : CmdRequest
{
	public int actorId;
	public StopTraining_Req() : base(10123)
	{
	}
}
//返回历练(修行) 经验
public class StopTraining_Resp : CmdResponse
{
	public int actorId;
	public int exp;
	public StopTraining_Resp() : base(60123)
	{
	}
}
// request treasure info
public class TreasureInfo_Req : CmdRequest
{
	public TreasureInfo_Req() : base(10087)
	{
	}
}
// return treasure info
public class TreasureInfo_Resp : CmdResponse
{
	public int coldTime;
	public int leftCount;
	public int leftTime;
	public int treasurePoint;
	public int[] mapPoints;
	public TreasureInfo_Resp() : base(60087)
	{
	}
}
// using begin treasure
public class BeginTreasure_Req : CmdRequest
{
	public int type;
	public BeginTreasure_Req() : base(10088)
	{
	}
}
public class BeginTreasure_Resp : CmdResponse
{
	/// <summary>
	/// Same five fields, in the same order, as TreasureInfo_Resp.
	/// </summary>
	public int coldTime;
	public int leftCount;
	public int leftTime;
	public int treasurePoint;
	public int[] mapPoints;
	public BeginTreasure_Resp() : base(60088)
	{
	}
}
//dig any pos
public class DigTreasure_Req : CmdRequest
{
	public int pos;
	public DigTreasure_Req() : base(10089)
	{
	}
}
//dig back
public class DigTreasure_Resp : CmdResponse
{
	/// <summary>
	/// Declares no fields of its own.
	/// </summary>
	public DigTreasure_Resp() : base(60089)
	{
	}
}
//请求VIP数据
public class VipData_Req : CmdRequest
{
	public VipData_Req() : base(10100)
	{
	}
}
//返回VIP数据
public class VipData_Resp : CmdResponse
{
	public int viplevel;
	public int vippoint;
	public bool cancolvip;
	public VipData_Resp() : base(60100)
	{
	}
}
//请求添加VIP信息
public class VipRecharge_Req : CmdRequest
{
	/// <summary>
	/// num is the only field this request sends; the response returns viplevel and vippoint.
	/// </summary>
	public int num;
	public VipRecharge_Req() : base(10101)
	{
	}
}
//返回添加VIP信息
public class VipRecharge_Resp : CmdResponse
{
	public int viplevel;
	public int vippoint;
	public VipRecharge_Resp() : base(60101)
	{
	}
}
//请求领取vip礼包
public class VipCollect_Req : CmdRequest
{
	public VipCollect_Req() : base(10102)
	{
	}
}
//返回vip礼包返回
public class VipCollect_Resp : CmdResponse
{
	/// <summary>
	/// Like DigTreasure_Resp, this type declares no fields of its own.
	/// </summary>
	public VipCollect_Resp() : base(60102)
	{
	}
}
