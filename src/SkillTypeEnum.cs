/// <summary>
/// 技能类型
/// </summary>
public enum SkillTypeEnum
{
	/// <summary>
	/// Numbering starts at 1; 0 matches no skill type.
	/// </summary>
	Perform = 1,//战法
	Cast = 2,//战技
	Hit = 3,//物理
	Cure = 4//医术
}
