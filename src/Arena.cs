/// <summary>
/// Defines arena request and response pairs, plus four responses that stand without a request
/// class: ArenaBegin_Resp, ArenaFighterPush_Resp, ArenaEnd_Resp and ArenaBattleInfo_Resp. Enter,
/// leave, confirm, fetch, PK and use-buf classes, and ArenaBattleInfo_Resp, set svr from
/// E2I(SvrAddr.Nation) in their constructors. ArenaBegin_Resp, ArenaFighterPush_Resp, ArenaEnd_Resp
/// and the RefreshFighter pair keep the base svr. ArenaFighteInfo is the fighter record shared by
/// the fetch, push and battle-info messages, and ArenaPK_Resp uses FighterInfo and NationCombatData
/// for its fight sides.
/// </summary>
public class ArenaBegin_Resp : CmdResponse
{
	public int begintime;
	public int inbattle;

	public ArenaBegin_Resp () : base(110011)
	{
	}
}

public class ArenaEnter_Req : CmdRequest
{
	public ArenaEnter_Req () : base(10090)
	{
        svr = E2I(SvrAddr.Nation);
    }
}
public class ArenaEnter_Resp : CmdResponse
{
	public ArenaEnter_Resp () : base(60090)
	{
        svr = E2I(SvrAddr.Nation);
    }
}

public class ArenaLeave_Req : CmdRequest
{
	public ArenaLeave_Req () : base(10091)
	{
        svr = E2I(SvrAddr.Nation);
    }
}
public class ArenaLeave_Resp : CmdResponse
{
	public ArenaLeave_Resp () : base(60091)
	{
        svr = E2I(SvrAddr.Nation);
    }
}

public class ArenaFighterPush_Resp : CmdResponse
{
	public ArenaFighteInfo[] fighters;
	public ArenaFighterPush_Resp () : base(110012)
	{
	}
}

public class ArenaEnd_Resp : CmdResponse
{
	public int score;
	public int group;
	public int rank;

	public ArenaEnd_Resp () : base(110013)
	{
	}
}

public class ArenaConfrim_Req : CmdRequest
{
	public ArenaConfrim_Req () : base(10094)
	{
        svr = E2I(SvrAddr.Nation);
    }
}
public class ArenaConfrim_Resp : CmdResponse
{
	public ArenaConfrim_Resp () : base(60094)
	{
        svr = E2I(SvrAddr.Nation);
    }
}

public class ArenaFighteInfo
{
	public uint uin;
	public string name;
	public int level;
	public int resid;
	public int nation;
	public int fc;
	public int rank;
	public int status;
	public int group;
}

public class ArenaFetch_Req : CmdRequest
{
	public ArenaFetch_Req () : base(10092)
	{
        svr = E2I(SvrAddr.Nation);
    }
}
public class ArenaFetch_Resp : CmdResponse
{
	public int point;
	public int group;
	public int rank;
	public int energy;
	public int angry;
	public int[] bufs;
	public int health;
	public int pkcd;
	public ArenaFighteInfo[] fighters;
	public int[] goruppoint;
	public ArenaFetch_Resp () : base(60092)
	{
        svr = E2I(SvrAddr.Nation);
    }
}

/// <summary>
/// fuin is a uint, the same type as ArenaFighteInfo.uin, so a uin taken from a fetched or pushed
/// fighter fits without conversion.
/// </summary>
public class ArenaPK_Req : CmdRequest
{
	public uint fuin;
	public ArenaPK_Req () : base(10093)
	{
        svr = E2I(SvrAddr.Nation);
    }
}
/// <summary>
/// The fields come in parallel groups of matching types, luin, lid and left against ruin, rid and
/// right. combat holds NationCombatData entries and end is a bool.
/// </summary>
public class ArenaPK_Resp : CmdResponse
{
	public int win;
	public int point;
	public int group;
	public int rank;
	public int energy;
	public int angry;
	public uint luin;
	public int lid;
	public FighterInfo[] left;
	public uint ruin;
	public int rid;
	public FighterInfo[] right;
	public NationCombatData[] combat;
	public bool end;
	public ArenaPK_Resp () : base(60093)
	{
        svr = E2I(SvrAddr.Nation);
    }
}

public class ArenaBattleInfo_Resp : CmdResponse
{
	public ArenaFighteInfo stAttack;
	public ArenaFighteInfo stDefender;
	public int win;
	public int point;
	public int group;
	public int rank;
	public int energy;
	public int angry;
	public int[] grouppoint;

    public ArenaBattleInfo_Resp() : base(110014)
    {
        svr = E2I(SvrAddr.Nation);
    }
}

public class ArenaUseBuf_Req : CmdRequest
{
	public int buf;
	public ArenaUseBuf_Req () : base(10095)
	{
        svr = E2I(SvrAddr.Nation);
    }
}
/// <summary>
/// Returns energy, angry, bufs and health, the same fields ArenaFetch_Resp carries, without the
/// point, group and rank data.
/// </summary>
public class ArenaUseBuf_Resp : CmdResponse
{
	public int energy;
	public int angry;
	public int[] bufs;
	public int health;
	public ArenaUseBuf_Resp () : base(60095)
	{
        svr = E2I(SvrAddr.Nation);
    }
}

public class RefreshFighter_Req : CmdRequest
{
	public RefreshFighter_Req () : base(10096)
	{
	}
}
public class RefreshFighter_Resp : CmdResponse
{
	public RefreshFighter_Resp () : base(60096)
	{
	}
}
