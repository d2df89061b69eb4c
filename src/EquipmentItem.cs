/// <summary>
/// 装备表(Config/EquipmentItem)的一行.
/// </summary>
public class EquipmentItem
{
	public int id;

	public int type;	//EquipmentType

	public int career;	//CareerType, 0 不限

	public int needLevel;

	public int[] effect;	//基础属性 PropertyType

	/// <summary>
	/// pValue[i] is the value of effect[i], so the two arrays run in step.
	/// </summary>
	public int[] pValue;	//基础属性值

	public int additonId;	//洗练属性 AdditionProperty

	public int suitId;	//套装 Suit, 0 无
}
