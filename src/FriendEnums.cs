/// <summary>
/// Tabs of the friend window; the value indexes tabButton and tabViewFrame.
/// </summary>
public enum FTabType
{
    F_OWNFRIEND = 0,    //好友
    F_RECOMDFRIEND = 1, //推荐
    F_WORK = 2,         //苦工
    F_BLACKLIST = 3,    //黑名单
}

/// <summary>
/// Page buttons of the friend window; the value indexes pageButtons.
/// </summary>
public enum FPageType
{
    F_UP = 0,
    F_DN = 1,
    W_UP = 2,
    W_DN = 3,
}

/// <summary>
/// Buttons of one friend row; the value indexes FriendItem.buttons.
/// </summary>
public enum FriendButtonType
{
    F_ADD = 0,      //加好友
    F_ARREST = 1,   //抓捕
    F_SAVE = 2,     //解救
    F_COLLECT = 3,  //收取
}

/// <summary>
/// Buttons of the friend tip; the value indexes FriendUITips.buttons.
/// </summary>
public enum FButtonType
{
    F_ADDBLACK = 0, //拉黑
    F_DELETE = 1,   //删除
}

/// <summary>
/// FriendInfo.flag: state of a friend for capturing.
/// </summary>
public enum FriendFlag
{
    F_FRIEND = 0,   //可抓捕
    F_MASTER = 1,   //被别人抓走
    F_NOLOGIN = 2,  //未登录
    F_REST = 3,     //休息中
}
