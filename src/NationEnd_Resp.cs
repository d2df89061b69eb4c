using MsgPack;

public class NationEnd_Resp : CmdResponse
{
	public int wei;		// 魏势力的人数
	public int shu;		// 蜀势力的人数
	public int wu;		// 吴势力的人数
	public int score;	// 获得的积分
	public int maxkill;	// 最大连斩
	public int nation;	// 玩家势力
	public string killer; 
	public int rewardflag;	//是否需要显示翻牌界面。	  
	/// <summary>
	/// Pushed under code 110002 when a nation battle ends, routed through the Nation server
	/// address.
	/// </summary>
	public NationEnd_Resp()
		: base(110002)
	{
		svr = E2I(SvrAddr.Nation);
	}
}
