/// <summary>
/// Two tab kinds; tavern is zero and so the default value.
/// </summary>
public enum TabType
{
	tavern = 0,
	herohired = 1,
}
