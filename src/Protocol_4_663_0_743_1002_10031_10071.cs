/*
 * Request and response message types, each passing a numeric code to the CmdRequest or CmdResponse
 * base constructor. Every named pair shown uses a response code 50000 above its request's, such as
 * 10131 with 60131 and 10059 with 60059. Public fields hold the message values, and only the
 * Offical pair also sets svr. PushFinishTask_Resp has no matching request type.
 */
using MsgPack;

//请求神官职位
public class Offical_Req : CmdRequest
{
	public int nation;

	/// <summary>
	/// Only this pair sets svr, both to 1002; every other message leaves it to the base class.
	/// </summary>
	public Offical_Req() : base(10131)
	{
		svr = 1002;
	}
}
//请求神官职位返回
public class Offical_Resp : CmdResponse
{
	public int nation;
	/// <summary>
	/// Two separate rank arrays come back alongside the nation.
	/// </summary>
	public OfficalInfo[] wenOfficalRank;
	public OfficalInfo[] wuOfficalRank;

	public Offical_Resp() : base(60131)
	{
		svr = 1002;
	}
}
//神官信息内容
public class OfficalInfo
{
	public int uin;
	public string name;
	public int officalid;
	public int donate;
}
//物品一览
public class SellItem
{
	public int uid;
	public int num;
}
//售物品
public class SellItem_Req : CmdRequest
{
	/// <summary>
	/// Equipment and ordinary items travel in separate arrays of the same uid-and-num shape.
	/// </summary>
	public SellItem[] equiplist;
	public SellItem[] itemlist;

	public SellItem_Req() : base(10059)
	{
	}
}
//返回售物品
public class SellItem_Resp : CmdResponse
{
	public int coin;

	public SellItem_Resp() : base(60059)
	{
	}
}
//连续登陆领取奖励请求
public class SevenDayReward_Req : CmdRequest
{

	public SevenDayReward_Req() : base(10134)
	{
	}
}
//连续登陆领取奖励返回
public class SevenDayReward_Resp : CmdResponse
{
	public int continueInfo;

	public SevenDayReward_Resp() : base(60134)
	{
	}
}
//累计登陆领取奖励请求
public class SevenDayConReward_Req : CmdRequest
{
	public int rewardId;

	public SevenDayConReward_Req() : base(10135)
	{
	}
}
//累计登陆领取奖励返回
public class SevenDayConReward_Resp : CmdResponse
{
	/// <summary>
	/// The rewardId from SevenDayConReward_Req is echoed here next to continueInfo, the same field
	/// that SevenDayReward_Resp returns.
	/// </summary>
	public int rewardId;
	public int continueInfo;

	public SevenDayConReward_Resp() : base(60135)
	{
	}
}
//请求积分信息
public class ShopMsg_Req : CmdRequest
{
	public int id;
	public int num;

	public ShopMsg_Req() : base(10060)
	{
	}
}
//返回积分信息
public class ShopMsg_Resp : CmdResponse
{
	public int full;

	public ShopMsg_Resp() : base(60060)
	{
	}
}
//返回购买英雄
public class ShopHero_Resp : CmdResponse
{
	public ActorDataResp actor;

	public ShopHero_Resp() : base(60075)
	{
	}
}
//购买英雄
public class ShopHero_Req : CmdRequest
{
	public int id;

	public ShopHero_Req() : base(10075)
	{
	}
}
//请求每月签到信息
public class SignInData_Req : CmdRequest
{

	public SignInData_Req() : base(10097)
	{
	}
}
//返回每月签到信息
public class SignInData_Resp : CmdResponse
{
	public int[] signInfo;
	public int continueSign;
	public bool canColConRew;
	public int totalSignCount;
	public bool canColtotRew;
	public int[] rewards;

	public SignInData_Resp() : base(60097)
	{
	}
}
//请求签到领取奖励
public class SignReward_Req : CmdRequest
{

	public SignReward_Req() : base(10098)
	{
	}
}
//返回签到领取奖励
public class SignReward_Resp : CmdResponse
{
	public int continueSign;
	public bool canColConRew;
	public int totalSignCount;
	public bool canColtotRew;
	public int cardId;

	public SignReward_Resp() : base(60098)
	{
	}
}
//请求领取签到奖励
public class SignCollect_Req : CmdRequest
{
	public int collectType;

	public SignCollect_Req() : base(10099)
	{
	}
}
//返回领取签到奖励
public class SignCollect_Resp : CmdResponse
{
	public int collectType;

	public SignCollect_Resp() : base(60099)
	{
	}
}
//请求保存技能
public class SkillList_Req : CmdRequest
{
	public int id;
	public int op;
	public int cave;
	public int[] skills;
	public int[] books;
	/// <summary>
	/// Both arrays start with seven zeroed slots, so a caller fills entries by index instead of
	/// allocating.
	/// </summary>
	public SkillList_Req() : base(10061)
	{
		skills = new int[7];
		books = new int[7];
	}
}
//返回保存技能
public class SkillList_Resp : CmdResponse
{
	public int exercise;
	public int op;
	public int id;
	public SkillList_Resp() : base(60061)
	{
	}
}
//任务数据
public class TQuestData
{
	public int id;
	public int taskid;
	public int status;
	public int value;
	public int acptime;
}
//请求任务列表
public class TaskList_Req : CmdRequest
{
	public int flag;
	public TaskList_Req() : base(10062)
	{
	}
}
//返回任务列表
public class TaskList_Resp : CmdResponse
{
	/// <summary>
	/// lastid travels beside the quest array. Each TQuestData has both an id and a taskid, as do
	/// the accept and submit responses.
	/// </summary>
	public TQuestData[] quests;
	public int lastid;
	public TaskList_Resp() : base(60062)
	{
	}
}
//接任务OP
public class AcceptTask_Req : CmdRequest
{
	public int taskid;
	public int exertask;
	public AcceptTask_Req() : base(10063)
	{
	}
}
//返回接任务结果
public class AcceptTask_Resp : CmdResponse
{
	public int id;
	public int taskid;

	/// <summary>
	/// Starts at 600 whenever an instance is constructed, including through Create.
	/// </summary>
	public int acpColdTime;
	public AcceptTask_Resp() : base(60063)
	{
		acpColdTime = 600;
	}
	/// <summary>
	/// Returns a fresh instance, so the constructor and its default of 600 apply to it.
	/// </summary>
	public override Cmd Create()
	{
		return new AcceptTask_Resp();
	}
}
//提交任务完成OP
public class SubmitTask_Req : CmdRequest
{
	public int id;
	public SubmitTask_Req() : base(10064)
	{
	}
}
//提交任务完成返回
public class SubmitTask_Resp : CmdResponse
{
	public int id;
	public int taskid;
	public int nextId;
	public int nextTaskid;		
	public bool pracEnd;
	public SubmitTask_Resp() : base(60064)
	{
	}
}
//推送完成任务
public class PushFinishTask_Resp : CmdResponse
{
	/// <summary>
	/// Response-only message; SendFinishTask_Req sends a field with the same name, uniqueId.
	/// </summary>
	public int uniqueId;		
	public PushFinishTask_Resp() : base(60137)
	{
	}
}
//请求完成指定的任务
public class SendFinishTask_Req : CmdRequest
{
	public int uniqueId;
	public SendFinishTask_Req() : base(10138)
	{
	}
}
//完成指定的任务返回
public class SendFinishTask_Resp : CmdResponse
{
	public SendFinishTask_Resp() : base(60138)
	{
	}

}
//请求国家任务
public class NationTask_Req : CmdRequest
{
	public NationTask_Req() : base(10065)
	{
	}
}
//返回国家任务请求
public class NationTask_Resp : CmdResponse
{
	public int accept;
	public int fresh;
	public int[] nations;
	public int lastAccept;
	/// <summary>
	/// Starts at 10 in every constructed instance, including those made by Create.
	/// </summary>
	public int pracTaskLimit;
	public NationTask_Resp():base(60065)
	{
		pracTaskLimit = 10;
	}
	public override Cmd Create()
	{
		return new NationTask_Resp();
	}
}
//请求刷新国家任务
public class RefNationTask_Req : CmdRequest
{
	public int type;
	public RefNationTask_Req() : base(10066)
	{
	}
}
//返回刷新国家任务
public class RefNationTask_Resp : CmdResponse
{
	/// <summary>
	/// Carries the first three fields of NationTask_Resp, without lastAccept or pracTaskLimit.
	/// </summary>
	public int accept;
	public int fresh;
	public int[] nations;
	public RefNationTask_Resp() : base(60066)
	{
	}
}
/// <summary>
/// Full equipment record, returned as WeaponDetail_Resp.equip.
/// </summary>
public class TradeEquipmentItem
{
	public int uId;
	public int goodId;
	public AdProperty[] extras;
	public int[] stones;
	public int hole;
	public int strongLevel;
	public bool isBind;
}
//Request
public class TradeList_Req : CmdRequest
{
	public int id;
	public int type;

	public TradeList_Req() : base(10067)
	{
	}
}
//Response
public class TradeList_Resp : CmdResponse
{
	public TradeItemInfo[] list;
	public int total;
	public TradeList_Resp() : base(60067)
	{
	}
}
//Request
public class WeaponDetail_Req : CmdRequest
{
	public int id;
	public int uid;
	/// <summary>
	/// fuin also appears on Buy_Req, alongside id and uid.
	/// </summary>
	public int fuin;
	public WeaponDetail_Req() : base(10068)
	{
	}
}
//Response
public class WeaponDetail_Resp : CmdResponse
{
	public TradeEquipmentItem equip;

	public WeaponDetail_Resp() : base(60068)
	{
	}
}
//Request
public class PlayerStall_Req : CmdRequest
{
	public PlayerStall_Req() : base(10069)
	{
	}
}
//Response
public class PlayerStall_Resp : CmdResponse
{
	/// <summary>
	/// Same total-and-list shape as TradeList_Resp, with the field order reversed.
	/// </summary>
	public int total;
	public TradeItemInfo[] list;
	public PlayerStall_Resp() : base(60069)
	{
	}
}
//Request
public class Sell_Req : CmdRequest
{
	/// <summary>
	/// Its response type, Sell_Resp, declares no fields of its own.
	/// </summary>
	public int type;
	public int uid;
	public int num;
	public int price;
	public Sell_Req() : base(10070)
	{
	}
}
//Response
public class Sell_Resp : CmdResponse
{
	public Sell_Resp() : base(60070)
	{
	}
}
//购买
public class Buy_Req : CmdRequest
{
	public int type;
	public int id;
	public int fuin;
	public int uid;
	public Buy_Req() : base(10071)
	{
	}
}
//购买返回
public class Buy_Resp : CmdResponse
{
	public Buy_Resp() : base(60071)
	{
	}
}
