/// <summary>
/// Quest kind as kept in BaseTaskInfo.taskPrimaryType (MainLine, NationAmount) and in the
/// TaskInfo row's taskType (Directed).
/// </summary>
public enum TaskType
{
    MainLine = 1,       //主线
    NationAmount = 2,   //历练
    Directed = 3,       //指引
}

/// <summary>
/// BaseTaskInfo.taskStatus as the task lists read it.
/// </summary>
public enum TaskStatusState
{
    NotAccepted = 0,        //进行中
    CompleteUnSubmit = 1,   //完成未交付
    Submited = 2,           //已交付
}

/// <summary>
/// BaseTaskInfo.taskStatus as the guide reads it; same numbers as TaskStatusState.
/// </summary>
public enum TaskStatus
{
    Going = 0,          //进行中
    Convertible = 1,    //可交付
    Finish = 2,         //已交付
}
