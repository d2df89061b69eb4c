/// <summary>
/// Request and response for donating a coin amount, using ids 10104 and 60104, both setting svr to
/// the literal 1002.
/// </summary>
public class DonateMoney_Req : CmdRequest
{
	public int coin;
    public DonateMoney_Req() : base(10104) { svr = 1002; }
}

public class DonateMoney_Resp : CmdResponse
{
	public int wenid; 					// 文榜第一名玩家的id
	public int wendonate;				// 当前金币捐献数
	public int nextwen; 				// 仅返回下一名文武官的头相，可多返回几个
	public int bestwen; 				// 文武一榜第一名捐献的总数据
    public DonateMoney_Resp() : base(60104) { svr = 1002; }
}
