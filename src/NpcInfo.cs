/// <summary>
/// An NPC as shown in the map-point dialog, built from the MapData, NpcMapPos and ActorResource
/// tables.
/// </summary>
public class NpcInfo
{
	public int npcId;

	public int posId;

	public int level;

	public int type;

	public int exp;

	public string name;

	public string model;

	public string Icon;

	/// <summary>
	/// False for the treasure and boss monsters added to a point.
	/// </summary>
	public bool normalNpc;

	public NpcPos[] npcPos;
}
