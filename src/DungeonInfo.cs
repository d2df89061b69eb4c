using System;

/// <summary>
/// Dungeon progress sent with the actor list.
/// </summary>
[Serializable]
public class DungeonInfo
{
	public int id; // 副本ID
	public int npc; // 最后击杀的NPC
	public DungeonStatus status; // 自动副本状态
	public int timeLeft; // 自动副本剩余时间
	public DungeonInfo ()
	{
	}
}
