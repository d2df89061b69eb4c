/// <summary>
/// Request and response for donating equipment by a uid list, using ids 10105 and 60105, both
/// setting svr to the literal 1002.
/// </summary>
public class DonateEquip_Req : CmdRequest
{
	public int[] uidlist;
    public DonateEquip_Req() : base(10105) { svr = 1002; }
}

public class DonateEquip_Resp : CmdResponse
{
	public int wuid; 					// 武榜第一名玩家的id
	public int wudonate;				// 当前掉落装备个数，捐献后：消失
	public int nextwu; 				// 下一名文武官的状态，可返回多个
	public int bestwu; 				// 文武二榜第一名捐献总数据
    public DonateEquip_Resp() : base(60105) { svr = 1002; }
}
