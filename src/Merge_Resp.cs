public class Merge_Req : CmdRequest
{
	/// <summary>
	/// 可合并的宝石列表
	/// </summary>
	public MergeData[] gems;
	/// <summary>
	/// 要合成的宝石的goodid
	/// </summary>
	public int goodid;
	/// <summary>
	/// 是否使用保底符
	/// </summary>
	public int useProtect;
	
	public Merge_Req() : base(10049) { }
}

/// <summary>
/// protectNum and successNum are each 0 or 1; totalNum counts all items deducted.
/// </summary>
public class Merge_Resp : CmdResponse
{
	/// <summary>
	/// 扣除的已绑定宝石数目
	/// </summary>
	public int bindNum;
	/// <summary>
	/// 扣除的未绑定宝石数
	/// </summary>
	public int unBindNum;
	/// <summary>
	/// 扣除的保底符数目（0或者1）
	/// </summary>
	public int protectNum;
	/// <summary>
	/// 共扣除的物品数
	/// </summary>
	public int totalNum;
	/// <summary>
	/// 是否成功（0或者1）
	/// </summary>
	public int successNum;

	public Merge_Resp() : base(60049) { }
}
