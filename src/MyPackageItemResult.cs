/// <summary>
/// 装备物品UOD
/// </summary>
public class EquiptItem_Resp : ItemBase_Resp
{
    /// <summary>
    /// extras 附加属性说明：
    /// 1.生成铸造随机第一属性。若打造ID = 重生ID，生成另一个随机属性加入extras,铸造属性有铸造星级。
    /// </summary>
	public AdProperty[] extras;
	public int[] stones;
	public int hole;
	public int strongLevel;
	
	public int actorid;
	public bool equip;		// 是否已装备
	
	/// <summary>
	/// attrlv holds forged fragment attributes; chips holds refined fragment values.
	/// </summary>
	public FragmentTL[] attrlv;	// 锻造出来的碎片属性
	
	public int[] chips;		// 洗练出来的碎片值
	
	public EquiptItem_Resp()
	{
	}
}

/// <summary>
/// 功能性物品UOD
/// </summary>
public class FunctionItem_Resp : ItemBase_Resp
{
}

/// <summary>
/// 消耗UOD
/// </summary>
public class ConsumeItem_Resp : ItemBase_Resp
{
}

/// <summary>
/// 碎片的属性
/// </summary>
public class FragmentTL {
    /// <summary>
    /// 加成类型几星点几钻
    /// </summary>
	public int type;
    /// <summary>
    /// 当前加成等级
    /// </summary>
	public int lv;
}

/// <summary>
/// 附加属性
/// </summary>
public class AdProperty {
    /// <summary>
    /// 属性类型
    /// </summary>
    public int type;
    /// <summary>
    /// 属性值
    /// </summary>
    public float value;
}
