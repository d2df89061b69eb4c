/// <summary>
/// Kind of a chat line, with the same numbers as ChatType.
/// </summary>
public enum MsgType
{
    Normal = 0,     //世界
    Public = 1,     //系统
    Nairo = 2,      //广播
    Private = 4,    //私聊
    Alliance = 5,   //帮派
}
