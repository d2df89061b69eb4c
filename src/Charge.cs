//充值
public class Charge_Req : CmdRequest
{
    public int num;//充值数
    public Charge_Req() : base(10132)
    {

    }
}

/// <summary>
/// Neither flag gets a default in the constructor, so both read 0 on a new instance.
/// </summary>
public class Charge_Resp : CmdResponse
{
    public int flag;
    public int orangeflag;

    public Charge_Resp() : base(60132)
    {

    }
}

//领取首次充值额外奖励
public class FirstChargeCollect_Req : CmdRequest
{
    public FirstChargeCollect_Req() : base(10133)
    {
        
    }
}

public class FirstChargeCollect_Resp : CmdResponse
{
    public FirstChargeCollect_Resp() : base(60133)
    {

    }
}

//充值橙装
public class ChargeEquipment_Req:CmdRequest
{
    /// <summary>
    /// Like the FirstChargeCollect pair, this pair has no fields; the command code alone identifies
    /// each message.
    /// </summary>
    public ChargeEquipment_Req() : base(10136)
    {

    }
}

public class ChargeEquipment_Resp:CmdResponse
{
    public ChargeEquipment_Resp() : base(60136)
    {

    }
}
