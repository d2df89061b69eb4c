/// <summary>
/// 国战积分榜中的一名玩家
/// </summary>
public class Fighter
{
	public uint 	uin;
	public string 	name;		//名字
	/// <summary>
	/// Used as an index into QualityColor.nationColor when the score list is drawn.
	/// </summary>
	public int 		nation;		//势力
	public int 		level;		//等级
	public int 		point;		//积分
	public int 		kill;		//连杀
}
