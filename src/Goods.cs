/// <summary>
/// 物品表(Config/Goods)的一行.
/// </summary>
public class Goods
{
	public int id;

	public string name;

	public string icon;

	public string des;

	public int baseType;	//ItemBaseType

	public int cType;	//ConsumeType / FunctionType

	/// <summary>
	/// Which table logicid points into depends on baseType.
	/// </summary>
	public int logicid;	//对应子表(EquipmentItem, Stone, SkillBook...)的id

	public int quality;	//QualityItem

	public int price;	//售出价格

	public int tipsType;	//TipsType
}
