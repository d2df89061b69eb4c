/// <summary>
/// Rank and challenge messages: RivalInfo holds one opponent's full attribute, skill and formation
/// data, and FameRival_Resp returns an array of them. The FameMine, FameWord, FamePage, FameRival,
/// FamePk, FameSpeed and FameCol pairs use ids 10028 to 10034 for requests and 60028 to 60034 for
/// responses. FameWord_Req, FamePage_Req and FamePk_Req set svr from SvrAddr.Login; every other
/// constructor leaves svr unassigned.
/// </summary>
public class RivalInfo
{
	public int 			id;	  		//角色Id
	public int 			resId; 		//人物资源Id
	public string 		name; 		//名字
	public int 			level; 		//等级
	
	
	public int 			strength; 	//力量
	public int 			endurance; 	//体力
	public int 			agile; 		//敏捷
	public int  		spirit; 	//精神
	public int 			will; 		//意志
	public int 			speed; 		//速度
	public float 		hits; 		//命中
	public float 		intel;		//智力
	public float 		prac; 		//修炼
	public float 		criDamage;	//暴击伤害
	/// <summary>
	/// rage is an int, but the rate-like stats around it are floats, so one record mixes integer
	/// and fractional values.
	/// </summary>
	public int 			rage; //状态
	
	public float 		crinumber; 
	public int 			damage; 	//物理攻击
	public int 			health; 	//生命值
	public int 			defense; 	//防御程度
	public float 		dodge; 		//返回闪避值
	public int 			spellDam; 	// 法术攻击
	public float 		ignoreArmor; // 无视防御的百分比 
	public int 			spellDef; 	//封闭程度
	public float 		spellResist; //法术抵抗
	public float 		counter; 	//反击
	public float 		criPer; 	//暴击
	public float 		ignorePer;  //无视防御的百分比
	public float 		hitsPer; 	// 命中
	public float 		dodgePer; 	//躲避得概率
	public float 		counterPer; //反击概率
	public float 		rstPer; 	//  返回魔法抗性概率 
	
	public int 			hurteffect; //对方生效特效
	
	
	public int [] 		activeSkills; //角色身上带的技能	
	public int [] 		passiveSkills;//角色身上的被动技能
	public int 			limitSkill;//大招
	
	public int 			npos;//这个人物在阵型中的位置，原来正确位置发给代码得服务器。
}


public class FameMine_Req : CmdRequest
{
	public FameMine_Req():base(10028){}
}

public class FameMine_Resp : CmdResponse
{
	public int rank; //获取onMessage中传回rank
	public int nftime;
	public int collect;
    /// <summary>
    /// The @ prefix makes record a verbatim identifier; the field's name is record.
    /// </summary>
    public FightRecord[] @record;

    public FameMine_Resp() : base(60028) { }
}

public class FameWord_Req : CmdRequest
{
	public int rank;
	/// <summary>
	/// rank and num go out together; FameWord_Resp answers with total and a RankInfo list.
	/// </summary>
	public int num;
    public FameWord_Req() : base(10029) { svr = E2I(SvrAddr.Login); }
}

public class FameWord_Resp : CmdResponse
{
	public int total;
	public RankInfo[] list;
	public FameWord_Resp():base(60029){}
}

public class FamePage_Req : CmdRequest
{
	public int turnp;
    public FamePage_Req() : base(10030) { svr = E2I(SvrAddr.Login); }
}

public class FamePage_Resp : CmdResponse
{
	public int total;
	public RankInfo[] list;
	public FamePage_Resp():base(60030){}
}

public class FameRival_Req : CmdRequest
{
	/// <summary>
	///  玩家角色uin.
	/// </summary>
	public uint fuin;   	   
	/// <summary>
	///  所在排名
	/// </summary>
	public int frank;
    public FameRival_Req() : base(10031) { }
}

/// <summary>
///  发送1开头   收到是6开头 并没有严格的区分
/// </summary>
public class FameRival_Resp : CmdResponse
{
	/// <summary>
	/// 玩家角色Uin.
	/// </summary>
	public uint fuin;   	
	/// <summary>
	///  对手角色Id
	/// </summary>
	public int fId;		 
	/// <summary>
	///  对手信息
	/// </summary>
	public RivalInfo[] rivals;   
	public FameRival_Resp():base(60031){}
}

public class FamePk_Req:CmdRequest
{
	public uint fuin;
	public int frank;
    public FamePk_Req()
        : base(10032)
    {
        svr = E2I(SvrAddr.Login);
    }
}
public class FamePk_Resp : CmdResponse
{
	public int rank;   

	public uint fuin; //进攻玩家的Uin
	/// <summary>
	/// luin and ruin are uint here, but int in EscortFight_Resp and RobberyFight_Resp.
	/// </summary>
	public uint luin;
	public int lid;  // 进攻玩家的角色资源  
	public FighterInfo[] left; //进攻玩家的英雄数据

	public uint ruin;
	public int rid;
	public FighterInfo[] right;

	

	/// <summary>
	/// These codes differ from the 0/1/2 scheme in the escort and robbery responses: 1 is victory
	/// in both, but 2 is defeat here and a draw there.
	/// </summary>
	public int win;		// 1 - 胜利, 2 - 失败, 3 - 平局
	public NationCombatData[] combat;
	public bool end;
	public FamePk_Resp():base(60032){}
}

public class FameSpeed_Req : CmdRequest
{
    public FameSpeed_Req() : base(10033) { }
}

public class FameSpeed_Resp : CmdResponse
{
	public int gold;
	public FameSpeed_Resp():base(60033){}
}

public class FameCol_Req : CmdRequest
{
    public FameCol_Req() : base(10034) { }
}

public class FameCol_Resp : CmdResponse
{
	public int honor;
	public int rank;
	public FameCol_Resp():base(60034){}
}
