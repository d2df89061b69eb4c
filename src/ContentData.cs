/// <summary>
/// One displayed line of the chat content; a long chat line is split into several of these.
/// </summary>
public class ContentData
{
    public int id;
    public string name;
    public string str;
    public int uin;
    public float fpoten;
    public int colortype;
}
