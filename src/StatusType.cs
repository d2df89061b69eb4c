using UnityEngine;

/// <summary>
/// 挂机状态类型
/// </summary>
public enum StatusType
{
	/// <summary>
	/// Values are distinct powers of two, so they can be combined bitwise: 1|4 gives 5.
	/// </summary>
	PracEight = 1,
	PracTwentyFour = 2,
	Apractice = 4,
	Aexp = 8,
}
