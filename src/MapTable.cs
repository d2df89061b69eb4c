/// <summary>
/// Reads MapData rows; the first struct array gets three elements.
/// </summary>
public class MapTable : Table<MapData>
{
    public MapTable()
    {
        structLens = new int[]{ 3 };
    }
}

public class NpcMapPosTable : Table<NpcMapPos>
{
	public NpcMapPosTable()
	{
		// Ten slots, with empty ones dropped by isCompact.
		structLens = new int[]{10};
		isCompact = true;
	}
}
