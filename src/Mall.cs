/// <summary>
/// 商城表(Config/Mall)的一行; goodId 大于 10000 的是武将(HeroTable id + 10000).
/// </summary>
public class Mall
{
	public int id;

	public int goodId;

	public int coinType;	//CoinType

	public int price;

	public string des;
}
