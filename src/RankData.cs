/// <summary>
/// A donation waiting for its reply, kept under the request's seq.
/// </summary>
public class RankData
{
    public int seq;
    public int coin;
    public int[] equips;
}
