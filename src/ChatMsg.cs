/// <summary>
/// Defines chat messages. ChatMsg_Req sets svr to the literal 1001 rather than through E2I.
/// PushMsg_Resp starts start at the current server time, sets end 3600 later, and overrides Create.
/// </summary>
public class ChatMsg_Req : CmdRequest
{
	public string name;
	public string content;
	public int talktype;
	public int talkuin;
	public ChatMsg_Req () : base(10012)
	{
		svr = 1001;
	}
}
public class ChatMsg_Resp : CmdResponse
{
	public ChatMsg_Resp () : base(60012)
	{
	}
}

public class PushMsg_Resp : CmdResponse
{
    public int type;
    public string name;
    public string content;
	public int start;
	public int end;
	public int fuin;
    public float intelligence;
   
    public PushMsg_Resp () : base(110009)
    {
		start = (int)FrameWork.Instance.ServerTime;
		end = start + 3600;
    }

    public override MsgPack.Cmd Create ()
    {
        return new PushMsg_Resp();
    }
}
