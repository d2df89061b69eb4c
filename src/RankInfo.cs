/// <summary>
/// 荣誉排行榜中的一名玩家
/// </summary>
public class RankInfo
{
	public int 		rank;	//排名
	public uint 	uin;	//玩家uin
	public int 		lv;		//等级
	public string 	name;	//名字
	public int 		nation;	//势力
}
