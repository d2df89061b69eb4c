/// <summary>
/// One row of the MapData table: a map point and the NPCs that stand on it.
/// </summary>
public class MapData
{
	public int id;

	/// <summary>
	/// MapTable reads 3 entries per row; an entry whose first column is empty is null.
	/// </summary>
	public MapNpcInfo[] npc;
}
