/// <summary>
/// 战斗中一个角色的信息
/// </summary>
public class FighterInfo
{
	public int 		id;			//角色Id
	public int 		resId;		//人物资源Id
	public int 		npos;		//在阵型中的位置
	public string 	name;		//名字
	public int 		maxHealth;	//最大生命值
	public int 		health;		//生命值
	/// <summary>
	/// A float, like HeroTable.intelligence, so fractional aptitude is kept.
	/// </summary>
	public float 	intel;		//资质
}
