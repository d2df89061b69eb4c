/// <summary>
/// 掉落推送中的一个物品(材料或消耗品).
/// </summary>
public class ItemDrop : ItemBase_Resp
{
}
