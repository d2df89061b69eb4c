using UnityEngine;

/// <summary>
/// Numbering starts at 1 and runs from the largest unit to the smallest.
/// </summary>
public enum TimeType
{
	/// 单位为时
	Hour=1,
	/// 单位为分钟
	Minute=2,
	/// 单位为秒
	Second=3,
	
} 
