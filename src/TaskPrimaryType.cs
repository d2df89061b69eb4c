/// <summary>
/// 天命一级类型
/// </summary>
public enum TaskPrimaryType
{
	/// <summary>
	/// Numbering starts at 1, so 0 is not a valid primary type.
	/// </summary>
	MainLine = 1,//主线
	Practice = 2,  //历练
}
