/// <summary>
/// Heartbeat request built with svr set to SvrAddr.All; its reply carries a uint time.
/// </summary>
public class HeatBeat_Req : CmdRequest
{
	public HeatBeat_Req():base(Req.HEATBEAT_REQ){svr = E2I(SvrAddr.All);}
}

public class HeatBeat_Resp : CmdResponse
{
	public uint time;
    public HeatBeat_Resp() : base(Resp.HEATBEAT_RESP) { }
}
