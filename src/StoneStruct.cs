/// <summary>
/// 装备上孔 宝石 信息
/// </summary>
public class StoneStruct
{
	private string name;//名字
	private string des;//描述信息
	public EquipmentType eType;//装备类型
	public PropertyType pType;//孔类型
	public float pValue;//属性值
	
}
