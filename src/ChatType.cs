/// <summary>
/// Chat channel numbers, used as plain ints on the wire (PushMsg type) and as tab ids in the
/// dialog. 2 is the broadcast that the client can never send.
/// </summary>
public static class ChatType
{
    public const int MSG_WORLD = 0;     //世界
    public const int MSG_SYSTEM = 1;    //系统
    public const int MSG_BROADCAST = 2; //广播
    public const int MSG_PRIVATE = 4;   //私聊
    public const int MSG_ALLIANCE = 5;  //帮派

    //发言类型
    public const int WORD = MSG_WORLD;
    public const int PRIVATE = MSG_PRIVATE;
    public const int ALLIANCE = MSG_ALLIANCE;
}
