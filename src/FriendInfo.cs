/// <summary>
/// 好友信息 (element of the friend list, blacklist and owner replies)
/// </summary>
public class FriendInfo
{
	public int 		res; 		//资源id
	public uint 	fuin;		//好友uin
	public string 	fname; 		//好友名字
	public int 		level;		//等级
	public int 		battle; 	//战力
	public int 		status; 	//在线状态 1-在线
	public int		flag;		//FriendFlag
	public int		nation; 	//所属势力
	public float	intel;		//资质
}
