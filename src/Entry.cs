/// <summary>
/// Row of Config/Entry: a sign-in card reward, number pieces of the goods good.
/// </summary>
public class Entry
{
    public int id;
    public int good;
    public int number;
}
