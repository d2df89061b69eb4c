/// <summary>
/// One chat line as kept in the history lists. type is the channel it was sent on, colortype the
/// ChatType that colours it.
/// </summary>
public class ChatData
{
    public string name;
    public int uin;
    public float fpoten;
    public string str;
    public int type;
    public int colortype;
}
