using System;

/// <summary>
/// 动作
/// </summary>
public enum ActionType
{
	None = 0,
	Hurt = 1, // 受击
	Dodge = 2, // 闪避
}

/// <summary>
/// 技能攻击范围 (SkillDetail.attactType)
/// </summary>
public enum AttactTypeEnum
{
	Point = 1, // 单体
	Row = 2, // 一行
	Column = 3, // 一列
	All = 4, // 全体
}

/// <summary>
/// 附加效果 (SkillDetail.attactEffect); a larger value replaces a smaller one.
/// </summary>
public enum HurtEffect
{
	Normal = 0,
	Faint = 1, // 眩晕
	Mess = 2, // 混乱
	Sealed = 3, // 封技
	Dead = 4, // 死亡
}

/// <summary>
/// Bits of CombatData.powerUp.
/// </summary>
[Flags]
public enum DamageEffect
{
	None = 0,
	Crit = 1, // 暴击
	Ignore = 2, // 必中
}
