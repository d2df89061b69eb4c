/// <summary>
/// Defines nation and battlefield messages. SetNation sends and returns a nation value.
/// BattleBeg_Resp stands without a request class. FetchList returns one page of Fighter entries
/// with an endpage flag. EnterBattle_Req and LevBattle_Req route to the nation server through
/// E2I(SvrAddr.Nation).
/// </summary>
public class SetNation_Req : CmdRequest
{
	public int nation;
	public SetNation_Req () : base(10013)
	{
	}
}
public class SetNation_Resp : CmdResponse
{
	public int nation;
	public SetNation_Resp () : base(60013)
	{
	}
}

//国战阶段同步(战场时间)
public class BattleBeg_Resp : CmdResponse
{
	public int begtime;
	public int lefttime;
	public int inbattle;
	public int health; // 血量PK之前就说
	public int countdown; // 倒计时

	public BattleBeg_Resp () : base(110004)
	{
	}
}

//获取排行榜
public class FetchList_Req : CmdRequest
{
	public int page;
	
	public FetchList_Req () : base(10014)
	{
        svr = E2I(SvrAddr.Nation);
    }
}
/// <summary>
/// FetchList_Req routes to the nation server, but FetchList_Resp and EnterBattle_Resp leave svr at
/// the base default.
/// </summary>
public class FetchList_Resp : CmdResponse
{
	public int wei;
	public int shu;
	public int wu;
	public string killer;
	public int maxkill;
	public int nation;
	public Fighter[] fighters;
	public bool endpage;
	
	public FetchList_Resp () : base(60014)
	{
	}
}

public class EnterBattle_Req : CmdRequest
{
	public EnterBattle_Req () : base(10015)
	{
        svr = E2I(SvrAddr.Nation);
    }
}
public class EnterBattle_Resp : CmdResponse
{
	public EnterBattle_Resp () : base(60015)
	{
	}
}

public class LevBattle_Req : CmdRequest
{
	public LevBattle_Req () : base(10016)
	{
        svr = E2I(SvrAddr.Nation);
    }
}
