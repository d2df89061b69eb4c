/*
 * Defines the actor data exchanged with the server, and request and response pairs for actor
 * lists, experience, dungeon kills, map jumps, map player lists, automatic dungeons and intel and
 * prac upgrades. ActorDataResp describes one actor. AcotorMgrResp bundles actors, formations,
 * coin, gold and ticket counts, status entries and dungeon state into the payload that
 * ActorList_Resp carries. Each message class sets its command code through its base constructor.
 * AcotorMgrResp derives from Cmd directly and supplies Create to produce new instances.
 */
using System;
using MsgPack;

[Serializable]
public class ActorDataResp
{
	public int id;
	public int resId;
	public string name;
	public int level;
	/// <summary>
	/// A new instance starts with intel at 1 and prac at 6; PotentialsPro_Resp and
	/// QualificationPro_Resp return intel and prac as floats of the same type.
	/// </summary>
	public float intel = 1f;
	public float prac = 6f;
	public long exp;
	// 主角为1级技能10级 其他为3级技能10级
	public int limitSkill; // 技能等级上限
	// 技能分为战斗时所使用的主动技能或被动技能
	public int[] activeSkills = new int[3]; // 出战主动技能
	/// <summary>
	/// Both battle slot arrays start with three entries. skills, books and the unsized arrays stay
	/// null until assigned.
	/// </summary>
	public int[] passiveSkills = new int[3]; // 出战被动技能
	public int[] skills; // 可用的技能
	// 书籍类似技能 可加成潜力和资质 可升级
	public int[] books;
	// 装备可加攻防血 可升级品质
	public int exercise;
	public int force;
	public int cave;
	/// <summary>
	/// equiptBooks starts with six slots and equipts with eight, every entry 0 until set.
	/// </summary>
	public int[] equiptBooks = new int[6]; // 起始UID从 0 开始
	public int[] equipts = new int[8];
	// 其他属性
	public int career; // 是否为武侠
	public int pos; // 列阵位置
	public int status; // 角色状态阵营类型(英雄、普通、小怪、BOSS和门派掌门?)
	public int equipnum; // 可装备数量
	// 训练状态
	public int trainingType;
	public int trainingTime;
	public ActorDataResp ()
	{
	}
}

[Serializable]
public class AcotorMgrResp : Cmd
{
	/// <summary>
	/// A new instance starts with mapId 2 and dungeonLimit 5; the constructor below assigns
	/// dungeonLimit 5 once more.
	/// </summary>
	public int mapId = 2;
	public ActorDataResp[] actors;
	public int[] formationId;
	public int curFormation;
	public int coin;
	public int dungeonLimit = 5;
	public StatusData[] status;
	public DungeonInfo battle;
	public int dnum;
	public float speed;
	public int bspeed;
	public int autoleft; // 自动战斗时间Time32
	public int gold;
	public int ticket;
	public int honor;
	public int nation;
	public int chipleft; // 碎片出现次数
	public int wenid; // 文臣编号
	public int wuid; // 武将编号
	public int[] dgnIDs;
	public int curOnLineStep;
	public int accAutoType;
	public int accAutoTime;
	public int accLeftCount;
	public int firstCharge;
	public int registedDays;
	public int sevenDayInfo;
	public int conDayFlag;
	public int chargereward;
	/// <summary>
	/// dgnIDs starts as a one-element array holding -1, and registedDays, sevenDayInfo and
	/// conDayFlag start at 1 instead of the int default 0.
	/// </summary>
	public AcotorMgrResp ()
	{
		dungeonLimit = 5;
		dgnIDs = new int[]{-1};
		registedDays = 1;
		sevenDayInfo = 1;
		conDayFlag = 1;
	}
	/// <summary>
	/// Returns a fresh instance carrying only the constructor defaults above, not a copy of this
	/// object's fields.
	/// </summary>
	public override Cmd Create ()
	{
		return new AcotorMgrResp ();
	}
}

[Serializable]
public class StatusData
{
	public int type; // 1：酒 2：药
	public int startTime;
	public StatusData ()
	{
	}
}

public class ActorList_Req : CmdRequest
{
	public ActorList_Req () : base(Req.ACTORLIST_REQ)
	{
	}
}

public class ActorList_Resp : CmdResponse
{
	public AcotorMgrResp resp;
	public ActorList_Resp () : base(Resp.ACTORLIST_RESP)
	{
	}
}

[Serializable]
public class AddExp_Req : CmdRequest
{
	public int posid;
	public AddExp_Req () : base(Req.ADDEXP_REQ)
	{
	}
}
public class AddExp_Resp : CmdResponse
{
	public Exp[] actors;
	public AddExp_Resp () : base(Resp.ADDEXP_RESP)
	{
	}
}

public class DgnKill_Req : CmdRequest
{
	public int bid;
	public int npc;
	public int exp;
	
	/// <summary>
	/// exp is always set to 1; callers supply only bid and npc.
	/// </summary>
	public DgnKill_Req (int bid, int npc) : base(Req.DGNKILL_REQ)
	{
		this.bid = bid;
		this.npc = npc;
		this.exp = 1;
	}
}
public class DgnKill_Resp : CmdResponse
{
	public DgnKill_Resp () : base(Resp.DGNKILL_RESP)
	{
	}
}

public class JumpMap_Req : CmdRequest
{
	public int id;
	public JumpMap_Req (int mapId) : base(Req.JUMPMAP_REQ)
	{
		this.id = mapId;
	}
}
public class JumpMap_Resp : CmdResponse
{
	public JumpMap_Resp () : base(Resp.JUMPMAP_RESP)
	{
	}
}

public class Players_Req : CmdRequest
{
	public int mapid;
	
	/// <summary>
	/// Only this request in the group sets svr, using the value E2I gives for SvrAddr.Chat; the
	/// rest keep the base default.
	/// </summary>
	public Players_Req (int mId) : base(Req.FETCH_MAP_PLAYERS_REQ)
	{
		mapid = mId;
		svr = E2I(SvrAddr.Chat);
	}
}
public class Players_Resp : CmdResponse
{
	public int map;
	public MapPlayer[] roles;
	public Players_Resp () : base(Resp.FETCH_MAP_PLAYERS_RSP)
	{
	}
}

public class AutoDungeon_Req : CmdRequest
{
	public int dungeonId;
	
	public AutoDungeon_Req () : base(Req.AUTODUNGEON_REQ)
	{
	}
}
public class AutoDungeon_Resp : CmdResponse
{
	public int dungeonId;
	public int timeLeft;
	
	public AutoDungeon_Resp () : base(Resp.AUTODUNGEON_RSP)
	{
	}
}

public class PauseAutoDgn_Req : CmdRequest
{
	public int dungeonId;
	
	public PauseAutoDgn_Req () : base(10107)
	{
	}
}
public class PauseAutoDgn_Resp : CmdResponse
{
	public int dungeonId;
	public int timeLeft;
	
	public PauseAutoDgn_Resp () : base(60107)
	{
	}
}

public class AutoDgnReward_Req : CmdRequest
{
	public int dugeonId;
	
	public AutoDgnReward_Req () : base(10108)
	{
	}
}
public class AutoDgnReward_Resp : CmdResponse
{
	public AutoDgnReward_Resp () : base(60108)
	{
	}
}

public class PotentialsPro_Req : CmdRequest
{
	public int id;
	public int advance;
	public int num;
	
	public PotentialsPro_Req () : base(10005)
	{
	}
}
public class PotentialsPro_Resp : CmdResponse
{
	/// <summary>
	/// The field layouts of PotentialsPro_Resp and QualificationPro_Resp match, except that one
	/// returns intel and the other prac.
	/// </summary>
	public int id;
	public float intel;
	public int success;
	public int num;
	
	public PotentialsPro_Resp () : base(60005)
	{
	}
}

public class QualificationPro_Req : CmdRequest
{
	public int id;
	public int advance;
	public int num;
	
	public QualificationPro_Req () : base(10006)
	{
	}
}
public class QualificationPro_Resp : CmdResponse
{
	public int id;
	public float prac;
	public int success;
	public int num;
	
	public QualificationPro_Resp () : base(60006)
	{
	}
}
