[System.Serializable]
public class Package_Resp
{
	public EquiptItem_Resp[] equiptItemResp;
	public FunctionItem_Resp[] functionItemResp;
	public ConsumeItem_Resp[] consumeItemResp;
	
}

/// <summary>
/// 请求大类物品列表
/// </summary>
public class PackageData_Req : CmdRequest
{
	
	public PackageData_Req() : base(10055) { }
}

/// <summary>
/// 返回大类物品列表
/// </summary>
public class PackageData_Resp : CmdResponse
{
	/// <summary>
	/// Holds equipped items, the mount and every inventory item.
	/// </summary>
	public Package_Resp resp;	// 7件装备、1件坐骑和所有物品
	
	public PackageData_Resp() : base(60055) { }
	
	/// <summary>
	/// 创建装备请求
	/// </summary>
	/// <returns>
	/// The item equipt.
	/// </returns>
	/// <param name='uId'>
	/// 用户自己唯一的标志
	/// </param>
	/// <param name='goodId'>
	/// 类型标志
	/// </param>
	/// <param name='hole'>
	/// 开孔数
	/// </param>
	/// <param name='strongLevel'>
	/// 强化等级
	/// </param>
	/// <param name='stone'>
	/// 宝石信息
	/// </param>
	/// <param name='isBind'>
	/// 是否绑定
	/// </param>
	/// <param name='pv'>
	/// 额外的属性
	/// </param>
	public EquiptItem_Resp GetItemEquipt(
	int uId,int goodId,int hole, int strongLevel, int[] stone,bool isBind,
	params AdProperty[] pv)
	{
		EquiptItem_Resp equiptRsp = new EquiptItem_Resp();
		equiptRsp.uId = uId;
		equiptRsp.goodId = goodId;
		equiptRsp.strongLevel = strongLevel;
		equiptRsp.hole = hole;
		equiptRsp.isBind = isBind;
		// extras stays null when pv is empty, so readers must check for null.
		if(pv.Length > 0)
		{
			equiptRsp.extras = new AdProperty[pv.Length];
		}
		for(int i = 0;i < pv.Length;i ++)
		{
			// Each property is copied into a new AdProperty, not shared with the caller.
			equiptRsp.extras[i] = GetProperty(pv[i].type, pv[i].value);
		}
		// A null stone leaves stones null rather than an empty array.
		if(stone != null)
			equiptRsp.stones = stone;
		
		return equiptRsp;
	}
	
	
	/// <summary>
	/// 创建功能性物品操作请求的函数
	/// </summary>
	/// <returns>
	/// The item function.
	/// </returns>
	/// <param name='uId'>
	/// U I.
	/// </param>
	/// <param name='goodId'>
	/// Good I.
	/// </param>
	/// <param name='num'>
	/// Number.
	/// </param>
	/// <param name='isBind'>
	/// 是否是绑定的
	/// </param>
	public FunctionItem_Resp GetItemFunction(int uId,int goodId, int num, bool isBind)
	{
		// num is set from the argument, replacing the base default of 1.
		return new FunctionItem_Resp()
			{
				uId = uId,
				goodId = goodId,
				num = num,
				isBind = isBind
			};
	}
	
	/// <summary>
	/// 创建消耗物品操作请求的函数
	/// </summary>
	/// <returns>
	/// The item consume.
	/// </returns>
	/// <param name='uId'>
	/// U I.
	/// </param>
	/// <param name='goodId'>
	/// Good I.
	/// </param>
	/// <param name='num'>
	/// Number.
	/// </param>
	/// <param name='isBind'>
	/// Is bind.
	/// </param>
	public ConsumeItem_Resp GetItemConsume(int uId,int goodId, int num, bool isBind)
	{
		return new ConsumeItem_Resp()
			{
				uId = uId,
				goodId = goodId,
				num = num,
				isBind = isBind
			};
	}

	public AdProperty GetProperty(int type, float pValue)
	{
		return new AdProperty(){
			type = type,
			value = pValue,
			};
	}
}
