/// <summary>
/// Numbering starts at 1; 0 matches no tip type.
/// </summary>
public enum TradeItemTipType
{
	/// <summary>
	/// 购买物品tip 点击购买 进行购买
	/// </summary>
	BuyEquipTip = 1,
	/// <summary>
	/// 卖出物品tip 卖出消耗品 直接卖出
	/// </summary>
	SellEquipTip = 2
}
