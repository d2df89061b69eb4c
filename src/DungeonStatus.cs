/// <summary>
/// 自动副本状态
/// </summary>
public enum DungeonStatus
{
	None = 0,
	UnComplete = 1, // 自动副本进行中
	Pause = 2, // 暂停
}
