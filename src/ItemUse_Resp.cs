/// <summary>
/// 物品使用请求
/// </summary>
public class ItemUse_Req : CmdRequest
{
	public int op;			// 操作 0为使用，1为出售
	public int uid;			// 需要处理的物品
	public int num;			// 如果是可叠加物品指定使用个数
	public int goodid;		// 使用在道具上的物品id
	public int pid;			// 使用在人物上的人物id
    public ItemUse_Req() : base(10041) { }
}

/// <summary>
/// 物品使用响应
/// </summary>
public class ItemUse_Resp : CmdResponse
{
	/// <summary>
	/// left is the count remaining after the operation.
	/// </summary>
	public int op;			// 操作
	public int uid;			// 处理的物品id	
	public int num;			// 处理个数
	public int left;		// 剩余个数
    public ItemUse_Resp() : base(60041) { }
}
