/// <summary>
/// One nation-war fight as the battle report shows it.
/// </summary>
public class BattleInfo
{
    public string win;
    public string lose;
    public int winnation;
    public int losenation;
    public int maxkill;
    public bool stopkill;
    public bool bye;
    public int point;
}
