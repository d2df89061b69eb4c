/// <summary>
/// A map in the teleport graph searched by PathSearch.
/// </summary>
public class PathNode
{
	public int mapId;

	/// <summary>
	/// Maps reached through each teleport of this map.
	/// </summary>
	public int[] nextNode;

	public bool[] visitedInfo;

	public PathNode()
	{
	}
}
