/// <summary>
/// One guide step taken from the GuideTable row, with its progress in this session.
/// </summary>
public class GuideInfo
{
    public int guideId;
    public int nextId;
    public int belongTo;
    public int keyStep;
    public string panelName;
    public string targetName;
    public int direction;
    public string talk;
    public GuideStatus status;
}
