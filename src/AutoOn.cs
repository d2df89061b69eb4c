///////////////////////////////////////
////	后台挂机
public class AutoOnLine_Req : CmdRequest
{
    public int posid;
    public int uid; // 当uid为0时是首次进入后台挂机
    public int num; // -1为全部消耗 0为消耗时间计算 而不是消耗体力 1为消耗1小时
    public AutoOnLine_Req () : base(10007)
    {
        
    }
}

/// <summary>
/// Each of these four ints has an int counterpart in AcotorMgrResp: autoleft, accAutoType,
/// accAutoTime and accLeftCount.
/// </summary>
public class AutoOnLine_Resp : CmdResponse
{
    public int autoLeft;
    public int accType;
    public int accLeftTime;
    public int accCount;
    public AutoOnLine_Resp() : base(60007)
    {
        
    }
}

public class StopAuto_Req : CmdRequest
{
    public StopAuto_Req () : base(10008)
    {
        
    }
}

public class StopAuto_Resp : CmdResponse
{
    public StopAuto_Resp() : base(60008)
    {
        
    }
}

/// <summary>
/// Takes num and uid, the same field names AutoOnLine_Req uses.
/// </summary>
public class AccelerateAuto_Req : CmdRequest
{
    public int num;
    public int uid;
    public AccelerateAuto_Req() : base(10129)
    {

    }
}

/// <summary>
/// uid comes back together with leftTime.
/// </summary>
public class AccelerateAuto_Resp : CmdResponse
{
    public int uid;
    public int leftTime;
    public AccelerateAuto_Resp() : base(60129)
    {

    }
}

public class AccAnHour_Req : CmdRequest
{
    public AccAnHour_Req() : base(10130)
    {

    }
}

/// <summary>
/// Carries type where AutoOnLine_Resp names the field accType.
/// </summary>
public class AccAnHour_Resp : CmdResponse
{
    public int autoLeft;
    public int type;
    public int accLeftTime;
    public AccAnHour_Resp() : base(60130)
    {

    }
}

/////////////////////////////////
////	领取离线经验
////	打开领取界面时获取（奇遇的经验）
public class GetActorExp_Req : CmdRequest
{
    /// <summary>
    /// Carries no fields; the command code alone forms the request. OffLineExp_Resp and
    /// RunOffReward_Resp below stand without a request class of their own.
    /// </summary>
    public GetActorExp_Req () : base(10009)
    {
        
    }
}

public class OffLineExp_Resp : CmdResponse
{
    public int exp;
    public OffLineExp_Resp() : base(110015)
    {
        
    }
}

/// <summary>
/// offlineDays, exp and prac all arrive as ints, even though actor prac elsewhere is a float.
/// </summary>
public class RunOffReward_Resp : CmdResponse
{
    public int offlineDays;
    public int exp;
    public int prac;
    public RunOffReward_Resp() : base(110016)
    {
        
    }
}
////////////////////////////////////////	领取找回奖励
public class GetRFReward_Req : CmdRequest
{
    public GetRFReward_Req() : base(10109)
    {

    }
}

public class GetRFReward_Resp : CmdResponse
{
    public GetRFReward_Resp() : base(60109)
    {

    }
}

/// <summary>
/// step is sent here and returned in GetOnLineReward_Resp. AcotorMgrResp holds a related
/// curOnLineStep.
/// </summary>
public class GetOnLineReward_Req : CmdRequest
{
    public int step;
    public GetOnLineReward_Req() : base(10125)
    {

    }
}

public class GetOnLineReward_Resp : CmdResponse
{
    public int step;
    public GetOnLineReward_Resp() : base(60125)
    {

    }
}
