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
/// 技能攻击范围 (SkillBase.attactType)
/// </summary>
public enum AttactTypeEnum
{
	Point = 0, // 单体
	Row = 1, // 一行
	Column = 2, // 一列
	All = 3, // 全体
}

/// <summary>
/// 附加效果 (SkillBase.attactEffect); a larger value replaces a smaller one.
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
