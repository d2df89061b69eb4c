/// <summary>
/// 劫匪或可劫取的商队主人
/// </summary>
public class HunterInfo
{
	/// <summary>
	/// A signed int, unlike the uint uins in Fighter and FloorInfo.
	/// </summary>
	public int 		uin;
	public string 	name;		//名字
	public int 		level;		//等级
	public int 		fc;			//战力
	public float 	poten;		//资质
	public int 		resId;		//人物资源Id
}
