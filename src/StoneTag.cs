/// <summary>
/// Two tags numbered from 1, so a default zero value matches neither.
/// </summary>
public enum StoneTag
{
	Merge = 1,
	BackPack = 2
}
