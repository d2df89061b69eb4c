/// <summary>
/// One guide step taken from the GuideTable row, with its progress in this session.
/// </summary>
public class GuideInfo : GuideTable
{
    public GuideStatus status;
}
