/*
 * Plain data holders for the equipment panels. Small per-operation classes carry the selected
 * equipment and helper items. EquipTempData holds page numbers, wait flags and selected uids, and
 * EquipmentData gathers item maps and config tables. Both EquipTempData and EquipmentData register
 * their newest instance in a static property, and EquipmentData's item maps and tables stay null
 * until SetDataMap and SetDataTable are called.
 */
using System.Collections.Generic;
using MsgPack;

/// <summary>
/// Stored as the values of EquipmentData.succintDataMap; all item fields start null.
/// </summary>
public class SuccintItemData
{
    /// <summary>
    /// 装备信息
    /// </summary>
    public EquipmentItemWrap succintEquipment;
    public FunctionCommonItemWrap succintSymbol;
    public FunctionCommonItemWrap succintProtectSymbol;
    public FunctionCommonItemWrap succintbindProtectSymbol;
    public int succintProtectCount;
}

/// <summary>
/// Stored as the values of EquipmentData.strongDataMap; its fields start null.
/// </summary>
public class StrongItemData
{
    public FunctionCommonItemWrap strongStone;
    public FunctionCommonItemWrap strongLuckey;
    public EquipmentItemWrap strongEquiptItem;
}

/// <summary>
/// Stored as the values of EquipmentData.mosaicItemMap.
/// </summary>
public class MosaicItemData
{
    public int mosaStoneUid;
    public EquipmentItemWrap mosaEquiptItem;
    public int mosaGoodId;
    /// <summary>
    /// 工具镶嵌孔，0-3
    /// </summary>
    public int mosaIndex;
    /// <summary>
    /// 拆除符
    /// </summary>
    public FunctionCommonItemWrap mosaTakeOffStone;
    /// <summary>
    /// 开孔符
    /// </summary>
    public FunctionCommonItemWrap mosaOpenStone;
}

public class PropertyItemData
{
    public int equiptType;
    public PlayerData equiptPlayer;
    public EquipmentItemWrap equiptItem;
    public bool isEquipt;
    /// <summary>
    /// 等待数据的到来
    /// </summary>
    public bool wait;
}

public class RefiningData
{
    public int free;
    public EquipmentItemWrap equiptItem;
    /// <summary>
    /// uinum is not created here and stays null until assigned.
    /// </summary>
    public Dictionary<int, int> uinum;
}

public class EquipTempData 
{
    /// <summary>
    /// 背包中的当前页码
    /// </summary>
    public int currentPage;
    public int decCurPage;
    public int strCurPage;
    public int mosCurPage;
    public int stoneCurPage;
    public int sucCurPage;
    public int refCurPage;
    /// <summary>
    /// 人物分配ID
    /// </summary>
    public int playerId;
    public bool waitDec;
    public bool waitStr;
    public bool waitMos;
    public bool waitSuc;
    public bool waitRef;
    public bool waitCha;
    /// <summary>
    /// 强化装备uid
    /// </summary>
    public int strEquipUid;
    /// <summary>
    /// 镶嵌宝石uid
    /// </summary>
    public int stoneUid;
    /// <summary>
    /// 镶嵌装备uid
    /// </summary>
    public int mosEquipUid;
    public int succinctUid;
    public int refinningUid;
    /// <summary>
    /// Fixed at eight slots, each null until filled.
    /// </summary>
    public EquipmentItemWrap[] bodyEquip = new EquipmentItemWrap[8];
    public int retentionRefUid;
    public int retentionMosUid;
    public int retentionStrUid;
    public int retentionSucUid;

    public EquipTempData()
    {
        // Every new instance replaces the static TempData, so the most recently built one is the
        // shared one.
        TempData = this;
    }
    public static EquipTempData TempData { get; set; }
}

public class EquipmentData
{
    /// <summary>
    /// Set by the constructor to the newest instance.
    /// </summary>
    public static EquipmentData Data { get; set; }
    
    /// <summary>
    /// These five maps start empty, unlike the fields below, which stay null until SetDataMap or
    /// SetDataTable runs.
    /// </summary>
    public Dictionary<int, SuccintItemData> succintDataMap = new Dictionary<int, SuccintItemData>();

    public Dictionary<int, StrongItemData> strongDataMap = new Dictionary<int, StrongItemData>();

    public Dictionary<int, MosaicItemData> mosaicItemMap = new Dictionary<int, MosaicItemData>();

    public Dictionary<int, PropertyItemData> propertyDataMap = new Dictionary<int, PropertyItemData>();

    public Dictionary<int, RefiningData> refiningDataMap = new Dictionary<int, RefiningData>();

    public Dictionary<int, AdditionProperty> additionProperty;
    //物品表
    public Dictionary<int, Goods> goodsTable;
    //强化表
    public Dictionary<int, StrongData> strongDataTable;
    //强化花费
    public Dictionary<int, SpendSilverData> spendSilverData;
    //套装表
    public Dictionary<int, Suit> suitTable;
    public Dictionary<int, UpgradeExperience> upgradeExpTable;
    public Dictionary<int, FunctionCommonItemWrap> functionMap;
    public Dictionary<int, StoneItemWrap> stoneMap;
    /// <summary>
    /// 玩家的装备列表
    /// </summary>
    public Dictionary<int, EquipmentItemWrap> equipmentMap;
    /// <summary>
    /// 已经装备的列表
    /// </summary>
    public Dictionary<int, EquipmentItemWrap> equiptedMap;

    public Dictionary<int, RefiningLevel> refiningLevelMap;

    public int[] decomUids;

    public ItemData itemData;

    public bool isCheck;
    
    public EquipmentData()
    {
        Data = this;
        // ItemManager.Instance must already exist, since its item data is read during
        // construction.
        itemData = ItemManager.Instance.GetItemData();
    }
    public void SetDataMap()
    {
        // These assign the same dictionary objects held by itemData, not copies; if itemData later
        // replaces a map, the field here keeps the old one.
        equiptedMap = itemData.equiptedMap;
        equipmentMap = itemData.equipmentMap;
        stoneMap = itemData.stoneMap;
        functionMap = itemData.functionComMap;
        // refiningLevelMap comes from TableMgr rather than itemData.
        refiningLevelMap = TableMgr.Instance.GetConfig<RefiningLevel>();
        
    }
    public void SetDataTable()
    {
        // Loads six config tables; call it before code that reads goodsTable, strongDataTable or
        // the other tables.
        goodsTable = TableMgr.Instance.GetConfig<Goods>();
        additionProperty = TableMgr.Instance.GetConfig<AdditionProperty>();
        strongDataTable = TableMgr.Instance.GetConfig<StrongData>();
        spendSilverData = TableMgr.Instance.GetConfig<SpendSilverData>();
        suitTable = TableMgr.Instance.GetConfig<Suit>();
        upgradeExpTable = TableMgr.Instance.GetConfig<UpgradeExperience>();
    }
}
