/// <summary>
/// One row of a nation's official ranking: holder, donation and the rank's name and quality.
/// </summary>
public class RankItemData
{
    public string actorName;
    public int count;
    public string rankName;
    public int intel;
}
