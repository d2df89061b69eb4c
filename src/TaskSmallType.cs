public enum TaskSmallType
{
    ///<summary>
    /// 战斗任务（1）  
    /// </summary>
    Battle = 1,

    ///<summary>
    /// 对话任务（2）    
    /// </summary>
    Dialog = 2,

    ///<summary>
    /// 指引任务（3）    
    /// </summary>
    Guide = 3,
}
