/// <summary>
/// One row of the DungeonData table, keyed by the dungeon NPC id.
/// </summary>
public class DungeonData
{
	public int id;

	/// <summary>
	/// NpcMapPos id of the enemies fought at this NPC.
	/// </summary>
	public int posId;

	public int level;

	/// <summary>
	/// The NPC to fight after this one; 0 ends the dungeon.
	/// </summary>
	public int next;

	public string talking;
}
