/*
 * Base message types: every request carries a command id, player id, target server and sequence
 * number, and a response adds errno.
 */
using System;
using MsgPack;

//发送到服务器的协议都应该继承该协议
[Serializable]
public class CmdRequest : MsgPack.Cmd
{
	//协议APP服务器ID
	public int cmd;
	//玩家ID
	public uint uin;
	//发送到哪类服务器
	public int svr = 1000;
	//协议序列化
	public int seq = 1;

	public static int sequence = 1;

	public CmdRequest(int key)
	{
		cmd = key;
		uin = LoginSystem.uin;
		// Each constructed request or response takes the next value of the shared static counter.
		seq = sequence ++;
	}

	protected CmdRequest(Req key): this((int)key)
	{
	}

	public override Cmd Create() {
		return this;
	}

	public int E2I(SvrAddr addr)
	{
		return (int)addr;
	}
}

public class CmdResponse:CmdRequest
{
	//服务器返回的错误
	public int errno;

	public CmdResponse(int key) : base(key)
	{
	}

	private CmdResponse(Req key) : base((int)key)
	{
		Debugger.LogError("you write wrong protol: {0}", key);
	}

	protected CmdResponse(Resp resp):this((int)resp)
	{

	}
}
