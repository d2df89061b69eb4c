using UnityEngine;


public class BaseTaskInfo
{
    public int preTaskId;//前置任务ID
    public int taskPrimaryType;//本任务所属主任务类型
    public int curTaskID;//打点任务ID
    public int uniqueId;//打点任务的唯一ID
    public int taskProgress;//目前进度
    public int acceptTime;//接收时间
    /// <summary>
    /// 0 means in progress and 1 means handed in.
    /// </summary>
    public int taskStatus;// 0 =》 正在处理 1 =》交付
    public int tempId;// -1=>is not temp
}
