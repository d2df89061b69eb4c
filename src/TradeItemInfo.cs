/// <summary>
/// 交易中心的一条挂单.
/// </summary>
public class TradeItemInfo
{
	public int id;		// 挂单id
	public int goodid;
	public int uid;		// 物品uid
	public int num;
	public int price;
	public int uin;		// 卖家
	public string sName;	// 卖家名字
	public int nation;	// 卖家国家
}
