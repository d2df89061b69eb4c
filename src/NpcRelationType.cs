/// <summary>
/// NPC类型 (MapNpcInfo.type)
/// </summary>
public enum NpcRelationType
{
	Battle = 1, // 战斗
	Dialog = 2, // 对话
}
