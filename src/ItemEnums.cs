/// <summary>
/// 物品品质, 值即 QualityColor 颜色数组的下标.
/// </summary>
public enum QualityItem
{
    Green = 1,
    Blue = 2,
    Purple = 3,
    Orange = 4,
}

/// <summary>
/// 物品大类(Goods.baseType).
/// </summary>
public enum ItemBaseType
{
    FunctionItem = 1,  //功能道具
    ConsumeItem = 2,   //消耗品
    EquipmentItem = 3, //装备
}

/// <summary>
/// 消耗品小类(Goods.cType); 0 表示不是消耗品.
/// </summary>
public enum ConsumeType
{
    Skillbook = 1,     //技能书
    FormationBook = 2, //阵法书
    Pakcs = 3,         //礼包
    Other = 4,         //其他
}

/// <summary>
/// 功能道具小类(Goods.cType); 0 表示不是功能道具.
/// </summary>
public enum FunctionType
{
    Strength = 1,    //强化石
    Hole = 2,        //打孔石
    AdvanceHole = 3, //高级打孔石
    Fragment = 4,    //碎片
    Remnants = 5,    //残片
    Gem = 7,         //宝石
}

/// <summary>
/// 装备部位, 值即身上装备数组(bodyEquip[8])的下标.
/// </summary>
public enum EquipmentType
{
    Shoulders = 0, //肩部
    Necklace = 1,  //项链
    Ring = 2,      //戒子
    Arms = 3,      //武器
    Head = 4,      //头部
    Chest = 5,     //胸部
    Belt = 6,      //腰部
    Leg = 7,       //腿部
}

/// <summary>
/// 装备tip的用途.
/// </summary>
public enum EquipTipType
{
    Equip = 1,   //装备
    TackOff = 2, //卸下
    Dis = 3,     //只显示
}

/// <summary>
/// 背包页签, 值即页签下标.
/// </summary>
public enum ItemType
{
    ItemEquipMent = 0,
    ItemEquipmnet = ItemEquipMent,
    ItemStone = 1,
    ItemSkill = 2,
    ItemFormat = 3,
    ItemNormal = 4,
    ItemFragment = 5,
}

/// <summary>
/// 背包模式: 普通/批量出售.
/// </summary>
public enum ModeState
{
    Normal,
    Sold,
}

/// <summary>
/// 材料大类(Goods.baseType), 宝石属于功能道具.
/// </summary>
public enum BaseMaterialType
{
    Gem = ItemBaseType.FunctionItem,
}

/// <summary>
/// 材料小类(Goods.cType), 可合成的宝石.
/// </summary>
public enum ItemCType
{
    TreasureMerge = FunctionType.Gem,
}
