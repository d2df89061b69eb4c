/// <summary>
/// 天命颜色判断
/// </summary>
public enum TaskLevel
{
	/// <summary>
	/// Values run from 1 to 4 in increasing order of rarity colour; 0 is unused.
	/// </summary>
	Green=1,
	Blue = 2,
	Purple = 3,
	Orange = 4
}
