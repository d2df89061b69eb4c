/// <summary>
/// Donation ranking query: the request, sent with svr 1002, returns both the wen and wu fields that
/// the money and equipment donation replies carry separately.
/// </summary>
public class RankData_Req : CmdRequest
{
    public RankData_Req() : base(10103) { svr = 1002; }
}

public class RankData_Resp : CmdResponse
{
	public int wenid; 					// 文榜第一名玩家的id
	public int wendonate;				// 当前金币捐献数
	public int nextwen; 				// 仅返回下一名文武官的头相，可多返回几个
	public int bestwen; 				// 文武一榜第一名捐献的总数据

	public int wuid; 					// 武榜第一名玩家的id
	public int wudonate; 				// 当前掉落装备个数，捐献后：消失
	public int nextwu; 					// 下一名文武官的状态，可返回多个
	public int bestwu; 				// 文武二榜第一名捐献总数据
    public RankData_Resp() : base(60103) { }
}
