/// <summary>
/// Defines boss-fight messages. BossBegin_Resp and BossEnd_Resp stand without a request class.
/// KillMon_Req sends a position, and PKBoss_Req carries nothing. PKBoss_Resp returns the roles, the
/// boss and NationCombatData entries with win and end flags, and overrides Create to return a new
/// empty instance.
/// </summary>
public class BossBegin_Resp : CmdResponse
{
	public int begtime;
	public int step;
	public int health; // 血量PK之前就说
	public int[] monster; // 每个副本对应的怪物NPC编号
	public int bosspos; // BOSS位置
	public int bosslv; // BOSS等级
	public int bossid; // BOSS资源ID
    public int monsterid; // BOSS怪物NPCID
	
	public BossBegin_Resp () : base(110007)
	{
	}
}

public class KillMon_Req : CmdRequest
{
	public int pos;
	
	public KillMon_Req () : base(10010)
	{
	}
}
public class KillMon_Resp : CmdResponse
{
	public KillMon_Resp () : base(60010)
	{
	}
}

public class PKBoss_Req : CmdRequest
{
	public PKBoss_Req () : base(10011)
	{
	}
}
public class PKBoss_Resp : CmdResponse
{
	public int fid;
	public FighterInfo[] roles;
	public FighterInfo boss;
	public NationCombatData[] combat;
	public int win;
	public bool end;
	
	public PKBoss_Resp () : base(60011)
	{
	}
	
	public override MsgPack.Cmd Create ()
	{
		return new PKBoss_Resp ();
	}
}

public class BossEnd_Resp : CmdResponse
{
	public int dead;
	public BossEnd_Resp () : base(110008)
	{
	}
}
