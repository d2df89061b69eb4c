/// <summary>
/// Categories are numbered 0 to 15. PlayerStall takes 0, and PlayerGameCoin at 15 is a separate
/// category from GameCoin at 12, so the two coin listings never share a value.
/// </summary>
public enum TradeType
{
	/// <summary>
	/// 玩家摊位
	/// </summary>
	PlayerStall = 0,
	/// <summary>
	/// 武器
	/// </summary>
	Weapon = 1,
	/// <summary>
	/// 头盔
	/// </summary>
	Head = 2,
	/// <summary>
	/// 护符
	/// </summary>
	Shoulder = 3,
	/// <summary>
	/// 衣服
	/// </summary>
	Clothes = 4,
	/// <summary>
	/// 腰带
	/// </summary>
	Waistband = 5,
	/// <summary>
	/// 裤子
	/// </summary>
	Trousers = 6,
	/// <summary>
	/// 戒指
	/// </summary>
	Ring = 7,
	/// <summary>
	/// 项链
	/// </summary>
	Necklace = 8,
	/// <summary>
	/// 宝石
	/// </summary>
	Gemstone = 9,
	/// <summary>
	/// 技能书
	/// </summary>
	SkillBook = 10,
	/// <summary>
	/// 强化石
	/// </summary>
	StrongStone = 11,
	/// <summary>
	/// 游戏币
	/// </summary>
	GameCoin = 12,
	/// <summary>
	/// 战法书
	/// </summary>
	TroopBook =13,
	/// <summary>
	/// 其他
	/// </summary>
	Other = 14,
	/// <summary>
	/// 玩家区游戏币
	/// </summary>
	PlayerGameCoin = 15
}
