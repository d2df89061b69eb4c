/// <summary>
/// 任务状态
/// </summary>
public enum TaskState
{
	/// <summary>
	/// States progress from 0 to 2 in order: unfinished, finished but unclaimed, then claimed.
	/// </summary>
	UnFinish = 0,  //未完成                      
	Finish = 1,   // 完成 未领取                    
	Prize = 2 //已领取
}
