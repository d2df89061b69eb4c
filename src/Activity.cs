/// <summary>
/// Declares three request and response pairs for activity chests, each passing a fixed command code
/// to its base constructor. Activity_Resp returns energy, DayActivity entries and the chest
/// bitmask. UpdateActivity_Req sends mId and mNum, which its response returns with energy.
/// CollectActivity_Resp returns chest again.
/// </summary>
public class DayActivity
{
	public int mId; // 活跃宝箱编号
	public int mNum; // 宝箱序列
}

public class Activity_Req : CmdRequest
{
	public Activity_Req () : base(10076)
	{
	}
}
public class Activity_Resp : CmdResponse
{
	public int energy; // 精力值
	public DayActivity[] activity; // 活跃宝箱
	public int chest; // 领取宝箱情况 位运算
	public Activity_Resp () : base(60076)
	{
	}
}

public class UpdateActivity_Req : CmdRequest
{
	public int mId; // 活跃宝箱编号
	public int mNum; // 宝箱序列
	public UpdateActivity_Req () : base(10077)
	{
	}
}
public class UpdateActivity_Resp : CmdResponse
{
	public int energy; // 精力值
	public int id; // 活跃宝箱编号
	public int num; // 宝箱序列
	public UpdateActivity_Resp () : base(60077)
	{
	}
}

public class CollectActivity_Req : CmdRequest
{
	public CollectActivity_Req () : base(10078)
	{
	}
}
public class CollectActivity_Resp : CmdResponse
{
	public int chest; // 活跃宝箱领取情况
	public CollectActivity_Resp () : base(60078)
	{
	}
}
