/// <summary>
/// 阵法表(Config/BattleFormation)的一行, 五个阵位的属性加成.
/// </summary>
public class BattleFormation
{
	public int id;

	public int baseId;	//同一阵法的各级共用

	public int level;

	public string name;

	public string iconName;

	public int consume;	//升到此级消耗的残片

	public string description;

	public BattleProperty[] propertys;
}

/// <summary>
/// 一个阵位: 位置(1~9)和属性百分比加成.
/// </summary>
public class BattleProperty
{
	public int pos;

	public int[] effect;	//PropertyType

	/// <summary>
	/// precent[i] is the percentage for effect[i], so both arrays keep the same length.
	/// </summary>
	public float[] precent;
}
