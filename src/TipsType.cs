public enum TipsType
{
	/// <summary>
	/// Values from 1 to 8 select how much of an item a tip shows; 0 is unused.
	/// </summary>
	OnlyInfo = 1,
	UnNumInfo = 2,
	CareerInfo = 3,
	AllInfo = 4,
	UnOnlyInfo = 5, // 隐藏数量 只显示人能装备的类型
	NumInfo = 6, // 显示数量信息
	EquipMentInfo = 7, // 装备信息额外添加一些特殊信息 
	Synthesis = 8
}
