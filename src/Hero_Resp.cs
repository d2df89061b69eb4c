/// <summary>
/// 刷新英雄的请求
/// </summary>
public class HeroRefreh_Req : CmdRequest
{
	public int type;
    /// <summary>
    /// 0：免费 , 1:收费
    /// </summary>
    public HeroRefreh_Req() : base(10037) { }
}

/// <summary>
/// 英雄列表
/// </summary>
public class HeroList_Resp : CmdResponse
{
	public int[] heroes;	// 名单
	public int nextFree;	// 距下次免费刷新剩余时间
	public int resetTime;	// 距限制10次刷新重置剩余时间
	public int paid;		// 已付费刷新次数 1返回数，2返回时间

    public HeroList_Resp() : base(60038) { }
}

/// <summary>
/// 刷新英雄响应
/// </summary>
public class HeroRefreh_Resp : CmdResponse
{
	public int[] heroes;	// 名单
	public int nextFree;	// 距下次免费刷新剩余时间
	public int resetTime;	// 距限制10次刷新重置剩余时间
	public int paid;		// 已付费刷新次数 1返回数，2返回时间
	public int gold;

    public HeroRefreh_Resp() : base(60037) { }
}


/// <summary>
/// 英雄列表请求
/// </summary>
public class HeroList_Req : CmdRequest
{
    public HeroList_Req() : base(10038) { }
}

/// <summary>
/// 雇佣英雄请求
/// </summary>
public class HeroHire_Req : CmdRequest
{
	public int heroid;
    public HeroHire_Req() : base(10039) { }
}

/// <summary>
/// 雇佣英雄响应
/// </summary>
public class HeroHire_Resp : CmdResponse
{
	public ActorDataResp actor;

    public HeroHire_Resp() : base(60039) { }
}

/// <summary>
/// 辞退英雄请求
/// </summary>
public class HeroFire_Req : CmdRequest
{
	public int id;
    public HeroFire_Req() : base(10040) { }
}

/// <summary>
/// 辞退英雄响应
/// </summary>
public class HeroFire_Resp : CmdResponse
{
	public int id;
    public HeroFire_Resp() : base(60040) { }
}
