/// <summary>
/// 铜雀台一层的信息
/// </summary>
public class FloorInfo
{
	public int 		floor;		//层数
	public uint 	fuin;		//守卫uin
	public string 	name;		//守卫名字，空为无人
	public int 		nation;		//守卫势力
	public int 		lv;			//守卫等级
	/// <summary>
	/// A percentage, not hit points, unlike FighterInfo.health.
	/// </summary>
	public int 		health;		//守卫生命百分比
	public int 		chip;		//碎片奖励
}
