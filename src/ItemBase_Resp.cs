/// <summary>
/// 掉落物品公用属性基类
/// </summary>
public class ItemBase_Resp
{
	/// <summary>
	/// 物品的UID
	/// </summary>
	public int uId;
	/// <summary>
	/// 物品的goodId
	/// </summary>
	public int goodId;
	/// <summary>
	/// 物品是否绑定
	/// </summary>
	public bool isBind;
	/// <summary>
	/// 物品数量(仅在材料与消耗物品中使用)
	/// </summary>
	public int num;
	
	/// <summary>
	/// num defaults to 1 so non-stacking items count as one.
	/// </summary>
	public ItemBase_Resp()
	{
		num = 1;
	}
}
