/// <summary>
/// Adds a friend by uin or name; the reply returns the added entry.
/// </summary>
public class FriendAdd_Req : CmdRequest
{
	/// <summary>
	/// 需要添加的好友Uin.
	/// </summary>
	public uint fuin;  
	/// <summary>
	///  需要添加好友的名称
	/// </summary>
	public string fname;
	
    public FriendAdd_Req() : base(10113){}
}


public class FriendAdd_Resp : CmdResponse
{
	/// <summary>
	///  发回的名单信息
	/// </summary>
	public FriendInfo friends;   
	
	public FriendAdd_Resp():base(60113){}
}

/// <summary>
/// The reply echoes fuin so the client can drop that entry from its list.
/// </summary>
public class FriendDelete_Req : CmdRequest
{	/// <summary>
	/// 需要删除的玩家Uin.
	/// </summary>
	public uint  fuin;
	
	public FriendDelete_Req() : base(10115){}
}

public class FriendDelete_Resp : CmdResponse
{
	/// <summary>
	///  成功操作后的好友的Uin.仅仅为发回的。
	/// </summary>
	public uint fuin; 
	
	public FriendDelete_Resp():base(60115){}
}

public class FriendAddBlack_Req : CmdRequest
{	
	/// <summary>
	///  需要加黑名单的Uin.
	/// </summary>
	public uint fuin;  
	/// <summary>
	///  需要加黑名单的好友名称。
	/// </summary>
	public string fname;
	
    public FriendAddBlack_Req() : base(10114){}
}

public class FriendAddBlack_Resp : CmdResponse
{
	/// <summary>
	///  发回的黑名单好友.
	/// </summary>
	public FriendInfo blackinfo;   
	
	public FriendAddBlack_Resp():base(60114){}
}


/// <summary>
/// Removes fuin from the blacklist; the reply echoes it back.
/// </summary>
public class FriendDeleteBlack_Req : CmdRequest
{	/// <summary>
	///  扔出灰名单中的uin，发过去。
	/// </summary>
	public uint fuin;
	
	public FriendDeleteBlack_Req() : base(10116){}
}

public class FriendDeleteBlack_Resp : CmdResponse
{	/// <summary>
	///  返回从黑名单中扔出去的Uin.
	/// </summary>
	public uint fuin; 
	
	public FriendDeleteBlack_Resp():base(60116){}
}

/// <summary>
/// 定位好友信息  返回二十条数据	限制不限制的请求
/// </summary>
public class FetchFriend_Req : CmdRequest
{
	public int page;
	
	public FetchFriend_Req() : base(10111){}
}

public class FetchFriend_Resp : CmdResponse
{
	public int page;		// 请求页码
	public int total;		// 总页数
	public FriendInfo[] friends;	// 好友信息列表
    	
	public FetchFriend_Resp():base(60111){}
}

/// <summary>
/// 定位黑名单 每页返回十条数据
/// </summary>
public class FetchBlack_Req : CmdRequest
{
	public int page;	// 请求查询的页码

	
	public FetchBlack_Req() : base(10112){}
}

public class FetchBlack_Resp : CmdResponse
{
	public int page; 		// 请求的页码
	public int total;		// 总页数	
	public FriendInfo[] black;	// 灰名单列表


	
	public FetchBlack_Resp():base(60112){}
}
/// <summary>
/// 俘虏好友
/// </summary>
public class ArrestFriend_Req : CmdRequest
{
	public uint fuin;

	
	public ArrestFriend_Req() : base(10117){}
}

/// <summary>
/// Fight result for capturing a friend; lbtime holds the remaining bucket time.
/// </summary>
public class ArrestFriend_Resp : CmdResponse
{
	public uint fuin;

	public int lbtime; //bucket time 剩余!

	public uint luin;  //左边玩家的uin;
	public int lid;		//左边玩家的id;
	public FighterInfo[] left;	//左边的战斗信息。
	
	public uint ruin;    //右边玩家Uin
	public int rid; 		//右边的Id;
	public FighterInfo[]  right; //右边的战斗信息。
	
	public int win; 		//战斗的结果。0 -失败，1- 胜利,2 - 平局
	public NationCombatData[]  combat; //战斗的过程
	public bool end;		//是否播放结果。

	
	public ArrestFriend_Resp():base(60117){}
}

/// <summary>
/// 拯救好友
/// </summary>

public class SaveFriend_Req : CmdRequest
{
	public uint fuin;
	
	public SaveFriend_Req() : base(10118){}
}

/// <summary>
/// Same fight layout as capture, but lbtime here is the remaining attempt count.
/// </summary>
public class SaveFriend_Resp : CmdResponse
{
	public uint fuin;   // 被抓的好友Uin.

	public int lbtime;		 //剩余次数

	public uint luin;  //左边玩家的uin;
	public int lid;		//左边玩家的id;
	public FighterInfo[] left;	//左边的战斗信息。
	
	public uint ruin;    //右边玩家Uin
	public int rid; 		//右边的Id;
	public FighterInfo[]  right; //右边的战斗信息。
	
	public int win; 		//战斗的结果。0 -失败，1- 胜利,2 - 平局
	public NationCombatData[]  combat; //战斗的过程
	public bool end;		//是否播放结果。

	
	public SaveFriend_Resp():base(60118){}
}

/// <summary>
/// 打工
/// </summary>
public class WorkInfo
{
	public int res; 	//资源id
	public uint fuin;	//好友uin
	public string fname; //好友名字
	public int level;	//等级
	public int battle;	//战力
	public int btime;	//被抓次数
    public int nation;
}
	
	
public class WorkFriend_Req : CmdRequest
{
	public WorkFriend_Req() : base(10119){}
}

public class WorkFriend_Resp : CmdResponse
{
	public WorkInfo[] workers;
	public WorkFriend_Resp():base(60119){}
}

/// <summary>
/// status is 0 for non-friend, 1 for friend; flag is 0 or 1 for a tagged friend.
/// </summary>
public class SuggestFriendInfo
{
	public int 		res; 		//资源id
	public uint 	fuin;		//好友uin
	public string 	fname; 		//好友名字
	public int 		level;		//等级
	public int 		battle; 	//战力
	public int 		status; 	//好友状态 0-非好友 1-好友
	public int		flag;		//是否标签好友 0-无 1-有
	public int		nation; 	//所属势力
}

/// <summary>
/// 推荐好友
/// </summary>
public class FetchSuggestFriend_Req : CmdRequest
{
    public FetchSuggestFriend_Req() : base(10120) { svr = E2I(SvrAddr.Login); }

}
public class FetchSuggestFriend_Resp : CmdResponse
{
	public SuggestFriendInfo[]  friends;
	public FetchSuggestFriend_Resp():base(60120){}
}


/// <summary>
/// Sent to the Login server; the reply echoes fuin for the collected slave.
/// </summary>
public class FriendCollectSlave_Req : CmdRequest
{
	public uint fuin;
    public FriendCollectSlave_Req() : base(10121) 
	{ svr = E2I(SvrAddr.Login); }
}
public class FriendCollectSlave_Resp : CmdResponse
{
	public uint fuin;
	public FriendCollectSlave_Resp():base(60121){}
}




/// <summary>
/// Get owner info req.
/// </summary>
public class GetOwnerInfo_Req : CmdRequest
{
	public uint fuin;
	
	public GetOwnerInfo_Req() : base (10139) { }
}

/// <summary>
/// Get owner info response.
/// </summary>
public class GetOwnerInfo_Resp:CmdResponse
{
	public FriendInfo owner;
	public uint fuin;
	public GetOwnerInfo_Resp():
	base (60139) 
	{}
}
