/*
 * Keeps the player's backpack in step with the server and with the local save. Package data
 * arrives from the socket or from a loaded save; it is turned into item wrappers and filed by
 * category in one shared ItemData, and ShutDown writes that state back into the save. Use and sell
 * requests go out through SocketClient, and their responses adjust counts, drop used-up stacks and
 * update the backpack UI when it is open. Start must run first, because it loads the lookup tables
 * and registers every handler. The bSell flag keeps a second sell request from being sent before
 * the first response arrives.
 */
using System.Collections.Generic;
using UnityEngine;
public class ItemManager : ISystem
{
    /// <summary>
    /// Set by the constructor and cleared at the end of ShutDown. OnLoadSaveFile, ReqSellItem and
    /// SoldItem reach the manager through it.
    /// </summary>
    public static ItemManager Instance { get; private set; }
    /// <summary>
    /// Keyed by strengthening level. SetStrongPYD reads the upgrade multiplier for an equipment's
    /// current strongLevel from it. Null until Start runs.
    /// </summary>
    private Dictionary<int, StrongData> strongDataConfig;
    /// <summary>
    /// Keyed by suit id. It is consulted only for equipment whose suitId is above zero.
    /// </summary>
    private Dictionary<int, Suit> suitConfig;
    /// <summary>
    /// Keyed by the equipment's additionId. SetAddtionalPy reads the min/max bounds of each extra
    /// property from it.
    /// </summary>
    private Dictionary<int, AdditionProperty> additonalPyConfig;

    /// <summary>
    /// Maps a use request's seq to the player id it targets. UseItem writes the entry and
    /// RspUseItem reads and removes it, so each entry lives for one round trip.
    /// </summary>
    private Dictionary<int, int> localInfo = new Dictionary<int, int>();
    /// <summary>
    /// Cleared when a sell request is sent and set again in RspSellItem. While it is false, both
    /// SoldItem and SoldItems return without sending anything.
    /// </summary>
    private bool bSell = true;
    /// <summary>
    /// Null whenever the backpack is closed. Every UI notification is guarded by a truth test on
    /// it, so inventory changes still apply with no UI open.
    /// </summary>
    private ItemSystemUI packUI;
    /// <summary>
    /// The single inventory store. Show hands this same instance to the UI through SetItemData, so
    /// the UI and the manager see the same maps.
    /// </summary>
    private ItemData itemData;

    /// <summary>
    /// Created on first need and then reused, so repeated pack-size warnings rewrite one box
    /// instead of opening new ones.
    /// </summary>
    private MessageBox warningBox;

    /// <summary>
    /// Both events start with an empty delegate, so invoking them with no subscribers does not
    /// throw.
    /// </summary>
    public event OnInitPackOver OnInitPackOver = delegate { };
    public event OnPlayerSelectOver OnPlayerSelectOver = delegate { };

    public ItemManager()
    {
        // A later construction replaces the static Instance.
        Instance = this;
        itemData = new ItemData();
    }

    /// <summary>
    /// Maps each of the eight equipment slots to a fixed display label. Any other EquipmentType
    /// value falls through the switch and returns an empty string.
    /// </summary>
    public string GetEquipmentTypeName(EquipmentType type)
    {
        string strRet = string.Empty;
        switch (type)
        {
            case EquipmentType.Shoulders:
                strRet = "肩部";
                break;
            case EquipmentType.Necklace:
                strRet = "项链";
                break;
            case EquipmentType.Ring:
                strRet = "戒子";
                break;
            case EquipmentType.Arms:
                strRet = "武器";
                break;
            case EquipmentType.Head:
                strRet = "头部";
                break;
            case EquipmentType.Chest:
                strRet = "胸部";
                break;
            case EquipmentType.Belt:
                strRet = "腰部";
                break;
            case EquipmentType.Leg:
                strRet = "腿部";
                break;
        }
        return strRet;
    }

    public ItemData GetItemData()
    {
        return itemData;
    }

    public void Start()
    {
        // itemData.Start runs before the tables are read and before any listener can deliver
        // package data.
        itemData.Start();
        strongDataConfig = TableMgr.Instance.GetConfig<StrongData>();
        suitConfig = TableMgr.Instance.GetConfig<Suit>();
        additonalPyConfig = TableMgr.Instance.GetConfig<AdditionProperty>();

        // Each response type is bound to its handler here. PackageData_Resp goes to InitItemData,
        // which rebuilds the whole backpack.
        SocketClient.Instance.AddListener(new ItemUse_Resp(), RspUseItem);
        SocketClient.Instance.AddListener(new SellItem_Resp(), RspSellItem);
        SocketClient.Instance.AddListener(new PackageData_Resp(), InitItemData);
        // A loaded save and the offline-send event both lead to InitItemData: the first directly
        // with saved data, the second through a fresh server request.
        GameDataCenter.Instance.OnLoadSaveFile += OnLoadSaveFile;
        FrameWork.Instance.SendOffEvent += OnSendOffLineOver;
        // Registers a console command that ends up in the three-argument UseItem.
        CmdTable.RegisterCommand("UseItem", CmdUseItem);
    }

    /// <summary>
    /// Reads args[1], args[2] and args[3] as uid, count and player id; args[0] is not read.
    /// int.Parse throws on non-numeric text, and fewer than four args throws an index error.
    /// </summary>
    private void CmdUseItem(params string[] args)
    {
        int uid = int.Parse(args[1]);
        int num = int.Parse(args[2]);
        int playerId = int.Parse(args[3]);
        UseItem(uid, num, playerId);
    }
    /// <summary>
    /// Wraps the saved package in a PackageData_Resp so saved data goes through the same
    /// InitItemData path as a server response.
    /// </summary>
    private void OnLoadSaveFile()
    {
        var packageData = GameDataCenter.Instance.saveInfo.packageData;
        if (packageData != null)
        {
            PackageData_Resp package = new PackageData_Resp();
            package.resp = packageData;
            Instance.InitItemData(package);
        }
    }

    /// <summary>
    /// Asks the server for the full package. The reply reaches InitItemData through the listener
    /// registered in Start.
    /// </summary>
    private void OnSendOffLineOver()
    {
        Debugger.Log("Request PackageData");
        SocketClient.Instance.Write(new PackageData_Req());
    }

    /// <summary>
    /// Handles the server's answer to an ItemUse_Req. On success it applies the item's effect
    /// through Use, with the player recorded for this seq, and then reduces the stack by the used
    /// count.
    /// </summary>
    public void RspUseItem(object msg)
    {
        ItemUse_Resp data = msg as ItemUse_Resp;
        string str = string.Format("useItem uid:{0},num:{1}", data.uid, data.num);
        Debugger.Log(str);
        if (data.errno != 0)
        {
            // For errno 7062 the item is dropped locally before the error is shown.
            if (data.errno == 7062)
            {
                itemData.RemoveItem(data.uid);
                if (packUI)
                {
                    packUI.RefreshUI();
                }
            }
			// On any error, synthesis buttons 5 and 6 are made visible again.
			if (packUI)
			{
			    packUI.SetSynButtonVisible(5, true);
				packUI.SetSynButtonVisible(6, true);
			}
            ErrorTips.Instance.ShowErrorInfo(data.errno);
            return;
        }
        // Indexing items directly throws KeyNotFoundException if the uid is no longer in the
        // backpack.
        ItemBase itemBase = itemData.items[data.uid];
        int pid = -1;
        // When no entry exists for this seq, TryGetValue sets pid to 0, overwriting the -1.
        localInfo.TryGetValue(data.seq, out pid);
        localInfo.Remove(data.seq);
        itemBase.Use(data.num, pid);
        int hasCount = itemData.items[data.uid].num;
        // Example: with 5 held and 2 used, 3 is written back; with 2 held and 2 used, leftCount is
        // 0 and the entry is removed.
        int leftCount = hasCount - data.num;
        if (leftCount == 0)
        {
            itemData.RemoveItem(data.uid);
        }
        else
        {
            itemData.items[data.uid].num = leftCount;
        }
        if(packUI)
        {
            // itemBase is the same object that was updated, so the UI receives the remaining
            // count.
            packUI.OnUseItemEvent(data.uid, data.num, itemBase.num);
        }
        // Only for ops 5 and 6 is the button matching the op shown again after a success.
        if (data.op == 5 || data.op == 6)
        {
            if (packUI)
            {
                packUI.SetSynButtonVisible(data.op, true);
            }
        }
    }

    /// <summary>
    /// Sells a batch chosen in the backpack UI, where soldMap maps uid to count. Example: {101: 1
    /// for a sword, 202: 5 for a potion} produces equiplist [101 x 1] and itemlist [202 x 5].
    /// </summary>
    public void SoldItems(Dictionary<int, int> soldMap)
    {
        if (!bSell)
        {
            return;
        }
        bSell = false;
        SellItem_Req req = new SellItem_Req();
        List<ItemBase> equiptmentList = new List<ItemBase>();
		List<ItemBase> itemList = new List<ItemBase>();
        // Uids not found in items are skipped, so they appear in neither list.
        foreach (KeyValuePair<int, int> soldItem in soldMap)
        {
			int uid = soldItem.Key;
			ItemBase item = null;
			if (itemData.items.TryGetValue (uid, out item)) {
				if (item.baseType == ItemBaseType.EquipmentItem) {
					equiptmentList.Add (item);
				} else {
					itemList.Add (item);
				}
			}
        }
		if (equiptmentList.Count != 0) {
			req.equiplist = new SellItem[equiptmentList.Count];
			for (int i = 0; i < equiptmentList.Count; i++) {
				req.equiplist [i] = new SellItem ();
				int uid = equiptmentList [i].uId;
				req.equiplist [i].uid = uid;
				// Each equipment uid is a single piece, so its count is fixed at 1 whatever
				// soldMap says.
				req.equiplist [i].num = 1;
			}
		}

		if ( itemList.Count != 0) {
			req.itemlist = new SellItem[itemList.Count];
			for (int i = 0; i < itemList.Count; i++) {
				req.itemlist [i] = new SellItem ();
				int uid = itemList[i].uId;
				// Non-equipment stacks use the count the caller asked for.
				int num = soldMap [uid];
				req.itemlist [i].uid = uid;
				req.itemlist [i].num = num;
			}
		}
		SocketClient.Instance.Write(req);
    }

    /// <summary>
    /// Sends a one-entry sell request, putting it in the equipment list or the item list by
    /// baseType. Only SoldItem calls it, and SoldItem has already checked that the uid exists.
    /// </summary>
    private void ReqSellItem(int uid, int num)
    {
        ItemBase item = Instance.itemData.items[uid];
        SellItem_Req data = new SellItem_Req();
        if (item.baseType == ItemBaseType.EquipmentItem)
        {
            data.equiplist = new SellItem[1];
            data.equiplist[0] = new SellItem();
            data.equiplist[0].uid = uid;
            data.equiplist[0].num = num;
        }
        else
        {
            data.itemlist = new SellItem[1];
            data.itemlist[0] = new SellItem();
            data.itemlist[0].uid = uid;
            data.itemlist[0].num = num;
        }
        SocketClient.Instance.Write(data);
    }

    /// <summary>
    /// Handles any sell response and re-enables selling first, even on error. The logging and the
    /// updates below walk itemData.soldMap, the uid-to-count record of what was put up for sale.
    /// </summary>
    public void RspSellItem(object msg)
    {
        bSell = true;
        SellItem_Resp data = msg as SellItem_Resp;
        foreach (KeyValuePair<int, int> soldPair in itemData.soldMap)
        {
            int uid = soldPair.Key;
            int num = soldPair.Value;
            string str = string.Format("soldItem uid:{0},nun:{1}", uid, num);
            Debugger.Log(str); 
        }

        if (data.errno != 0)
        {
            // For errno 7062, every uid that was up for sale is removed locally.
            if (data.errno == 7062)
            {
                foreach (KeyValuePair<int, int> soldPair in itemData.soldMap)
                {
                    itemData.RemoveItem(soldPair.Key);
                }
            }
            if (packUI)
            {
                packUI.RefreshUI();
            }
            ErrorTips.Instance.ShowErrorInfo(data.errno); 
            return;
        }

        // With the UI open, the UI is responsible for applying the sale.
        if (packUI)
        {
            packUI.OnSellItemEvent();
        }
        else
        {
            // With no UI, each sold count is subtracted here. Example: 10 held and 4 sold leaves
            // 6; 10 held and 10 sold removes the entry.
            foreach (KeyValuePair<int, int> soldPair in itemData.soldMap)
            {
                int uid = soldPair.Key;
                int num = soldPair.Value;
                int hasCount = itemData.items[uid].num;
                int leftCount = hasCount - num;
                if (leftCount == 0)
                {
                    itemData.RemoveItem(uid);
                }
                else
                {
                    itemData.items[uid].num = leftCount;
                }
            }
            // Cleared only on this path, after the counts have been applied.
            itemData.soldMap.Clear();
        }
    }

    /// <summary>
    /// Handles the ShowBackpack UI command. A false flag closes and forgets the UI and returns
    /// null. A true flag creates the UI once, wires its close and sell events and shares itemData
    /// with it; further true calls return the same instance.
    /// </summary>
    [UICommandHandlerAttribute("ShowBackpack")]
    public UIBase Show(bool flag)
    {
        if (!flag)
        {
            if (packUI != null)
            {
                packUI.Close();
                packUI = null;
            }
            return null;
        }
        if (packUI == null)
        {
            packUI = UIBase.CreateUI<ItemSystemUI>("Prefabs/UI/PackUI");
            packUI.OnUIClosed += OnUIClosed;
            packUI.OnSoldClick += SoldItems;
            packUI.SetItemData(itemData);
        }
        return packUI;
    }

    /// <summary>
    /// Called when the UI closes itself. Its tips are closed before the reference is dropped, so
    /// later truth tests on packUI fail.
    /// </summary>
    private void OnUIClosed(UIBase ui)
    {
        packUI.CloseTips();
        packUI = null;
    }

    /// <summary>
    /// Copies the current backpack into the save's package data, then clears Instance in every
    /// case. Example sizes: 3 unequipped and 2 equipped pieces give an equipment array of 5.
    /// </summary>
    public void ShutDown()
    {
        var packageData = GameDataCenter.Instance.saveInfo.packageData;
        if (packageData != null)
        {
            int equipNum = itemData.equipmentMap.Count + itemData.equiptedMap.Count;
            // Function and consume arrays are sized from the category maps but filled from items.
            // The create paths add to both, so the counts are expected to agree.
            int functionNum = itemData.functionComMap.Count + itemData.stoneMap.Count + itemData.fragmentMap.Count;
            int consumeNum = itemData.formationMap.Count + itemData.skillBooksMap.Count + itemData.consumeCommonMap.Count;
            packageData.functionItemResp = new FunctionItem_Resp[functionNum];
            packageData.consumeItemResp = new ConsumeItem_Resp[consumeNum];
            packageData.equiptItemResp = new EquiptItem_Resp[equipNum];
            int iIndex = 0;
            foreach (KeyValuePair<int, EquipmentItemWrap> equipPair in itemData.equipmentMap)
            {
                EquipmentItemWrap item = equipPair.Value;
                packageData.equiptItemResp[iIndex] = GetEquipMentResp(item);
                iIndex++;
            }

            foreach (KeyValuePair<int, EquipmentItemWrap> equipPair in itemData.equiptedMap)
            {
                EquipmentItemWrap item = equipPair.Value;
                packageData.equiptItemResp[iIndex] = GetEquipMentResp(item);
                iIndex++;
            }

            int funItemndex = 0;
            int consumeItemIndex = 0;
            // Equipment also sits in items, but it matches neither branch and is skipped here,
            // because it was already written from the two equipment maps.
            foreach(KeyValuePair<int, ItemBase> itemPair in itemData.items)
            {
                ItemBase item = itemPair.Value;
                var nType = item.baseType;
                if(nType == ItemBaseType.FunctionItem)
                {
                    packageData.functionItemResp[funItemndex] = (FunctionItem_Resp)GetItemResp(item, nType);
                    funItemndex++;
                }else if(nType == ItemBaseType.ConsumeItem)
                {
                    packageData.consumeItemResp[consumeItemIndex] = (ConsumeItem_Resp)GetItemResp(item, nType);
                    consumeItemIndex++;
                }
            }
        }
        Instance = null;
    }

    /// <summary>
    /// Builds the save form of an equipment wrapper. When the piece is equipped and has a player,
    /// actorid records that player. Stone slots are written as good ids, and an empty slot stays 0;
    /// for example [3001, null, null, null] becomes [3001, 0, 0, 0].
    /// </summary>
    private EquiptItem_Resp GetEquipMentResp(EquipmentItemWrap bItem)
    {
        EquiptItem_Resp retData = new EquiptItem_Resp();
        retData.extras = bItem.extras;
        retData.equip = bItem.equiped;
        retData.hole = bItem.hole;
        retData.strongLevel = bItem.strongLevel;
        retData.uId = bItem.uId;
        retData.goodId = bItem.goodId;
        retData.num = bItem.num;
        retData.isBind = bItem.isBind;
        if (bItem.equiped)
        {
            if (bItem.player != null)
            {
                retData.actorid = bItem.player.id;
                retData.equip = true;
            }
        }
        else
        {
            retData.actorid = 0;
            retData.equip = false;
        }
        int iLen = bItem.stones.Length;
        retData.stones = new int[iLen];
        for (int i = 0; i < iLen; i++)
        {
            if (bItem.stones[i] != null)
                retData.stones[i] = bItem.stones[i].goodId;
        }
        return retData;
    }

    /// <summary>
    /// Creates the response subtype that matches nType and copies the shared fields into it.
    /// ShutDown calls it only with FunctionItem or ConsumeItem.
    /// </summary>
    private ItemBase_Resp GetItemResp(ItemBase item, ItemBaseType nType)
    {
        ItemBase_Resp retData = null;
        if (nType == ItemBaseType.FunctionItem)
        {
            retData = new FunctionItem_Resp();
        }else if(nType == ItemBaseType.ConsumeItem)
        {
            retData = new ConsumeItem_Resp();
        }
        retData.num = item.num;
        retData.goodId = item.goodId;
        retData.uId = item.uId;
        retData.isBind = item.isBind;
        return retData;
    }

    /// <summary>
    /// Empties every category map and display list in itemData. soldMap and localInfo are not
    /// touched.
    /// </summary>
    public void ClearItem()
    {
        itemData.items.Clear();
        itemData.skillBooksMap.Clear();
        itemData.consumeCommonMap.Clear();
        itemData.functionComMap.Clear();
        itemData.stoneMap.Clear();
        itemData.formationMap.Clear();
        itemData.equipmentMap.Clear();
        itemData.equiptedMap.Clear();
        itemData.fragmentMap.Clear();

        itemData.equipMentList.Clear();
        itemData.stoneList.Clear();
        itemData.skillBookList.Clear();
        itemData.formatList.Clear();
        itemData.normalList.Clear();
        itemData.fragmentList.Clear();
    }

    /// <summary>
    /// Replaces the whole backpack with the package in msg. A null message or null body is logged,
    /// and the current contents are kept.
    /// </summary>
    public void InitItemData(object msg)
    {
        PackageData_Resp data = msg as PackageData_Resp;
        if (data == null || data.resp == null)
        {
            Debugger.LogError("ItemManager PackageData Respone data is null");
            return;
        }
        Debugger.Log("Get Backpack data ok");
        ClearItem();
        // Equipment is filled first, then function items, then consume items. Subscribers to
        // OnInitPackOver are notified only after all three.
        SetEquiptmentItem(data.resp.equiptItemResp);
        SetFunctionItem(data.resp.functionItemResp);
        SetConsumeItem(data.resp.consumeItemResp);

        this.OnInitPackOver();
    }

    /// <summary>
    /// Builds a full equipment wrapper from the server record plus the goods and equipment tables.
    /// Null input returns null. An unknown goodId returns a wrapper with only default fields.
    /// </summary>
    public EquipmentItemWrap InitEquiptmentInfo(EquiptItem_Resp bItem)
    {
        if (bItem == null)
        {
            return null;
        }
        EquipmentItemWrap item = new EquipmentItemWrap();
        Goods goods = UnGfx.GetMapValue<Goods>(itemData.goodsConfig, bItem.goodId);
        if (goods != null)
        {
            EquipmentItem equip = itemData.equipmentConfig[goods.logicid];
            item.uId = bItem.uId;
            item.goodId = bItem.goodId;
            item.career = equip.career;
            item.price = goods.price;
            item.description = itemData.goodsConfig[item.goodId].des;
            item.effect = equip.effect;
            item.extras = bItem.extras;
            item.hole = bItem.hole;
            item.icon = goods.icon;
            item.isBind = bItem.isBind;
            item.name = goods.name;
            item.needLevel = equip.needLevel;
            item.nType = (EquipmentType)equip.type;
            item.pValue = equip.pValue;
            item.quality = (QualityItem)goods.quality;
            item.strongLevel = bItem.strongLevel;
            item.additionId = equip.additonId;
            // Four stone slots are always allocated; SetStone fills them by index.
            item.stones = new StoneItemWrap[4];
            item.equiped = bItem.equip;
            if (equip.suitId > 0)
            {
                item.suitItem = UnGfx.GetMapValue<Suit>(suitConfig, equip.suitId);
            }
            // These four calls depend on the fields set above: nType and strongLevel, additionId,
            // the stones array, and effect. They must run after the copying.
            SetStrongPy(item);
            SetAddtionalPy(item, bItem);
            SetStone(item, bItem);
            SetFlagMent(item, bItem);
        }
        return item;
    }

    /// <summary>
    /// Files each equipment record. Equipped pieces go only into equiptedMap, so they are absent
    /// from items and from the displayed list. Unequipped pieces go into equipmentMap, items and
    /// equipMentList.
    /// </summary>
    public void SetEquiptmentItem(EquiptItem_Resp[] equipItem)
    {
        if (equipItem == null)
        {
            return;
        }
        for (int i = 0; i < equipItem.Length; i++)
        {
            EquiptItem_Resp bItem = equipItem[i];
            EquipmentItemWrap item = InitEquiptmentInfo(bItem);
            if (bItem.equip)
            {
                itemData.equiptedMap[bItem.uId] = item;
            }
            else
            {
                itemData.equipmentMap[bItem.uId] = item;
                itemData.items[bItem.uId] = item;
                itemData.equipMentList.Add(item);
            }
        }
    }

    /// <summary>
    /// Adds strengthening bonuses only when the level is above 0. Weapons get Damage/SpellDamage,
    /// and every other slot gets Defense/SpellDefense.
    /// </summary>
    public void SetStrongPy(EquipmentItemWrap equipt)
    {
        if (equipt.strongLevel > 0)
        {
            if (equipt.nType == EquipmentType.Arms)
            {
                SetStrongPYD(equipt, PropertyType.Damage, PropertyType.SpellDamage);
            }
            else
            {
                SetStrongPYD(equipt, PropertyType.Defense, PropertyType.SpellDefense);
            }
        }
    }

    /// <summary>
    /// For each effect entry whose type matches, the bonus is the base pValue times the level's
    /// upgrade multiplier. Example: effect [Damage, SpellDamage], pValue [100, 40] and upgrade 2
    /// give strongs [200, 80]. A type missing from effect leaves that bonus at its default value.
    /// </summary>
    public void SetStrongPYD(EquipmentItemWrap equipt, PropertyType type1, PropertyType type2)
    {
        AdProperty pro1 = new AdProperty();
        AdProperty pro2 = new AdProperty();
        pro1.type = (int)type1;
        pro2.type = (int)type2;
        for (int i = 0; i < equipt.effect.Length; i++)
        {
            if (equipt.effect[i] == (int)type1)
            {
                pro1.value = equipt.pValue[i] * strongDataConfig[equipt.strongLevel].upgrade;
            }
            else if (equipt.effect[i] == (int)type2)
            {
                pro2.value = equipt.pValue[i] * strongDataConfig[equipt.strongLevel].upgrade;
            }
        }
        equipt.strongs = new AdProperty[2];
        equipt.strongs[0] = pro1;
        equipt.strongs[1] = pro2;
    }

    /// <summary>
    /// Copies the extra properties and pairs each with the min and max bounds from the addition
    /// table. A null extras array becomes empty on both objects. With no extras, extraMins and
    /// extraMaxs are not allocated.
    /// </summary>
    public void SetAddtionalPy(EquipmentItemWrap equipt, EquiptItem_Resp resp)
    {
        if (resp.extras == null)
        {
            resp.extras = equipt.extras = new AdProperty[0];
        }
        if (resp.extras.Length > 0)
        {
            equipt.extras = new AdProperty[resp.extras.Length];
            equipt.extraMins = new AdProperty[resp.extras.Length];
            equipt.extraMaxs = new AdProperty[resp.extras.Length];
        }
        for (int i = 0; i < resp.extras.Length; i++)
        {
            equipt.extras[i] = resp.extras[i];
            equipt.extraMins[i] = new AdProperty();
            equipt.extraMaxs[i] = new AdProperty();
            equipt.extraMins[i].type = resp.extras[i].type;
            equipt.extraMaxs[i].type = resp.extras[i].type;
            AdditionProperty additioal = additonalPyConfig[equipt.additionId];
            for (int j = 0; j < additioal.additionPVs.Length; j++)
            {
                // The first table entry with the same type supplies the bounds. If none matches,
                // both bounds keep their default values.
                if (additioal.additionPVs[j] != null && additioal.additionPVs[j].type == resp.extras[i].type)
                {
                    equipt.extraMins[i].value = additioal.additionPVs[j].min;
                    equipt.extraMaxs[i].value = additioal.additionPVs[j].max;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// resp.stones[i] is the good id in slot i, and values of 0 or less leave the slot null.
    /// Embedded stones are built from the tables with uId -1, count 1 and isBind true.
    /// </summary>
    public void SetStone(EquipmentItemWrap equipt, EquiptItem_Resp resp)
    {
        if (resp.stones != null)
        {
            for (int i = 0; i < resp.stones.Length; i++)
            {
                if (resp.stones[i] > 0)
                {
                    Goods goods = itemData.goodsConfig[resp.stones[i]];
                    Stone stone = itemData.stoneConfig[goods.logicid];
                    equipt.stones[i] = new StoneItemWrap();
                    equipt.stones[i].uId = -1;
                    equipt.stones[i].goodId = resp.stones[i];
                    equipt.stones[i].description = goods.des;
                    equipt.stones[i].eType = stone.equipmentType;
                    equipt.stones[i].effect = (PropertyType)stone.effect;
                    equipt.stones[i].icon = goods.icon;
                    equipt.stones[i].isBind = true;
                    equipt.stones[i].name = goods.name;
                    equipt.stones[i].nType = (FunctionType)goods.cType;
                    equipt.stones[i].num = 1;
                    equipt.stones[i].price = goods.price;
                    equipt.stones[i].pValue = stone.pValue;
                    equipt.stones[i].quality = (QualityItem)goods.quality;
                    equipt.stones[i].level = stone.level;
                }
            }
        }
    }


    /// <summary>
    /// Creates one fragment-level entry per effect, starting at level 0, then takes the level for
    /// each matching type from resp.attrlv when present. Types missing from attrlv stay at 0.
    /// </summary>
    private void SetFlagMent(EquipmentItemWrap equipt, EquiptItem_Resp resp)
    {
        equipt.flagments = new FragmentTL[equipt.effect.Length];
        for (int i = 0; i < equipt.effect.Length; i++)
        {
            equipt.flagments[i] = new FragmentTL();
            equipt.flagments[i].lv = 0;
            equipt.flagments[i].type = equipt.effect[i];
        }
        if (resp.attrlv != null)
        {
            foreach (FragmentTL flag in equipt.flagments)
            {
                FragmentTL tlVal = System.Array.Find(resp.attrlv, (p) =>
                {
                    return p.type == flag.type;
                });
                if (tlVal != null)
                {
                    flag.lv = tlVal.lv;
                }
            }
           
        }
        if (resp.chips != null)
        {
            // chips is kept from the wrapper's prior value when the response carries none.
            equipt.chips = resp.chips;
        }
    }

    public void SetFunctionItem(FunctionItem_Resp[] funItem)
    {
        if (funItem == null)
        {
            return;
        }
        for (int i = 0; i < funItem.Length; i++)
        {
            FunctionItem_Resp bItem = funItem[i];
            CreateFunctionItem(bItem);
        }
    }

    public void SetConsumeItem(ConsumeItem_Resp[] conItem)
    {
        if (conItem == null)
        {
            return;
        }
        for (int i = 0; i < conItem.Length; i++)
        {
            ConsumeItem_Resp bItem = conItem[i];
            CreateConsumeItem(bItem);
        }
    }

    /// <summary>
    /// Picks the wrapper class from the goods cType. Skill books and formation books get their own
    /// maps and lists; every other consume type goes to the common map and the shared normal list.
    /// An unknown goodId returns null and stores nothing.
    /// </summary>
    private ItemBase CreateConsumeItem(ConsumeItem_Resp bItem)
    {
        Goods goods = UnGfx.GetMapValue<Goods>(itemData.goodsConfig, bItem.goodId);
        if (goods == null)
        {
            return null;
        }
        int uId = bItem.uId;
        ConsumeType type = (ConsumeType)goods.cType;
        ItemBase item = null;
        if (type == ConsumeType.Skillbook)
        {
            item = new SkillBookItemWrap();
            item.InitInfo(bItem);
            itemData.skillBooksMap[uId] = (SkillBookItemWrap)item;
            itemData.skillBookList.Add(item);
        }
        else if (type == ConsumeType.FormationBook)
        {
            item = new FormationBookItemWrap();
            item.InitInfo(bItem);
            itemData.formationMap[uId] = (FormationBookItemWrap)item;
            itemData.formatList.Add(item);
        }
        else
        {
            item = new ConsumeCommonItemWrap();
            item.InitInfo(bItem);
            itemData.consumeCommonMap[uId] = (ConsumeCommonItemWrap)item;
            itemData.normalList.Add(item);
        }
        if (item != null)
        {
            // Every created consume item is also registered in items under its uid.
            itemData.items[uId] = item;
        }
        return item;
    }

    /// <summary>
    /// Same pattern for function items. Gems and fragments get their own maps and lists, and the
    /// rest share normalList with common consume items. An unknown goodId returns null.
    /// </summary>
    private ItemBase CreateFunctionItem(FunctionItem_Resp bItem)
    {
        Goods goods = UnGfx.GetMapValue<Goods>(itemData.goodsConfig, bItem.goodId);
        ItemBase item = null;
        if (goods != null)
        {
            FunctionType type = (FunctionType)goods.cType;
            int uId = bItem.uId;
            if (type == FunctionType.Gem)
            {
                item = new StoneItemWrap();
                item.InitInfo(bItem);
                itemData.stoneMap[uId] = (StoneItemWrap)item;
                itemData.stoneList.Add(item);
            }
            else if (type == FunctionType.Fragment)
            {
                item = new FragmentItemWrap();
                item.InitInfo(bItem);
                itemData.fragmentMap[uId] = (FragmentItemWrap)item;
                itemData.fragmentList.Add(item);
            }
            else
            {
                item = new FunctionCommonItemWrap();
                item.InitInfo(bItem);
                itemData.functionComMap[uId] = (FunctionCommonItemWrap)item;
                itemData.normalList.Add(item);
            }
            if (item != null)
            {
                itemData.items[uId] = item;
            }
        }
        return item;
    }

    /// <summary>
    /// An existing uid only gains num; goodId and isBind are not compared. Otherwise a response of
    /// the matching subtype is built and passed to the create path. Equipment baseType leaves item
    /// null.
    /// </summary>
    public ItemBase CreateItem(int goodId, int uId, int num, bool isBind)
    {
        ItemBase item = null;
        if (itemData.items.TryGetValue(uId, out item))
        {
            item.num += num;
            return item;
        }
        Goods goods = UnGfx.GetMapValue<Goods>(itemData.goodsConfig, goodId);
        ItemBaseType nType = (ItemBaseType)goods.baseType;
        ItemBase_Resp bName = null;
        if (nType == ItemBaseType.ConsumeItem)
        {
            bName = new ConsumeItem_Resp();
            bName.goodId = goodId;
            bName.uId = uId;
            bName.num = num;
            bName.isBind = isBind; ;
            item = CreateConsumeItem(((ConsumeItem_Resp)bName));
        }
        else if (nType == ItemBaseType.FunctionItem)
        {
            bName = new FunctionItem_Resp();
            bName.goodId = goodId;
            bName.uId = uId;
            bName.num = num;
            bName.isBind = isBind;
            item = CreateFunctionItem(((FunctionItem_Resp)bName));
        }
        return item;
    }

    public ItemBase GetItem(int uId)
    {
        ItemBase item;
        if (itemData.items.TryGetValue(uId, out item))
        {
            return item;
        }
        return null;
    }

    /// <summary>
    /// Returns the uid of a common consume stack with this good id and bind state, or 0 if none
    /// exists. Dictionary order is unspecified, so which stack is returned among several matches is
    /// not fixed.
    /// </summary>
    public int GetConsoumeCommonItemUid(int goodId, bool isBind)
    {
        foreach(KeyValuePair<int,ConsumeCommonItemWrap> consumePair in itemData.consumeCommonMap)
        {
            ConsumeCommonItemWrap item = consumePair.Value;
            if(item.goodId == goodId && item.isBind == isBind)
            {
                return item.uId;
            }
        }
        return 0;
    }

    public int GetStoneItemUid(int goodId, bool isBind)
    {
        foreach (KeyValuePair<int, StoneItemWrap> stonePair in itemData.stoneMap)
        {
            StoneItemWrap item = stonePair.Value;
            if (item.goodId == goodId && item.isBind == isBind)
            {
                return item.uId;
            }
        }
        return 0;
    }

    public FunctionCommonItemWrap GetFunItem(int goodId, bool isBind)
    {
        foreach (KeyValuePair<int, FunctionCommonItemWrap> itemPair in itemData.functionComMap)
        {
            FunctionCommonItemWrap item = itemPair.Value;
            if (item.goodId == goodId && item.isBind == isBind)
            {
                return item;
            }
        }
        return null;
    }

    public FragmentItemWrap GetFragmentItem(int goodId, bool isBind)
    {
        foreach (KeyValuePair<int, FragmentItemWrap> itemPair in itemData.fragmentMap)
        {
            FragmentItemWrap item = itemPair.Value;
            if (item.goodId == goodId && item.isBind == isBind)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Adds up the counts of all fragment stacks with this good id, bound and unbound together.
    /// </summary>
    public int GetFragmentCountByGid(int goodId)
    {
        int count = 0;
        foreach (KeyValuePair<int, FragmentItemWrap> itemPair in itemData.fragmentMap)
        {
             FragmentItemWrap item = itemPair.Value;
             if (item.goodId == goodId)
             {
                 count += item.num;
             }
        }
        return count;
    }

    /// <summary>
    /// Scans items only, so equipped pieces, which live in equiptedMap, are never returned.
    /// </summary>
    public List<ItemBase> GetItemByBind(bool isBind)
    {
        List<ItemBase> valueList = new List<ItemBase>();
        foreach (KeyValuePair<int, ItemBase> itemPair in itemData.items)
        {
            ItemBase item = itemPair.Value;
            if (item.isBind == isBind)
            {
                valueList.Add(item);
            }
        }
        return valueList;
    }

    public ConsumeCommonItemWrap GetConsumeCommonItem(int uId)
    {
        ConsumeCommonItemWrap item = null;
        itemData.consumeCommonMap.TryGetValue(uId, out item);
        return item;
    }

    public SkillBookItemWrap GetSkillBookItem(int uId)
    {
        SkillBookItemWrap item;
        itemData.skillBooksMap.TryGetValue(uId, out item);
        return item;
    }

    public StoneItemWrap GetStoneItem(int uId)
    {
        StoneItemWrap item;
        itemData.stoneMap.TryGetValue(uId, out item);
        return item;
    }

    public FormationBookItemWrap GetFormationtem(int uId)
    {
        FormationBookItemWrap item;
        itemData.formationMap.TryGetValue(uId, out item);
        return item;
    }

    public FunctionCommonItemWrap GetFunctionCommonItem(int uId)
    {
        FunctionCommonItemWrap item;
        itemData.functionComMap.TryGetValue(uId, out item);
        return item;
    }

    public int GetItemNumByuId(int uId)
    {
        ItemBase item = GetItem(uId);
        return item == null ? 0 : item.num;
    }

    /// <summary>
    /// Returns the count of the first matching stack only, not a total across stacks.
    /// </summary>
    public int GetConItemNumBygoodId(int gId, bool isbind)
    {
        foreach (var comPair in itemData.consumeCommonMap)
        {
            ConsumeCommonItemWrap item = comPair.Value;
            if (item.goodId == gId && item.isBind == isbind)
            {
                return item.num;
            }
        }
        return 0;
    }

    public int GetFunItemNumBygoodId(int gId, bool isbind)
    {
        foreach (var comPair in itemData.functionComMap)
        {
            FunctionCommonItemWrap item = comPair.Value;
            if (item.goodId == gId && item.isBind == isbind)
            {
                return item.num;
            }
        }
        return 0;
    }

    /// <summary>
    /// Merges an incoming item into the backpack and files it by category. Example: 3 stored and 2
    /// incoming sets both the incoming object and the stored one to 5. The Add helpers then copy
    /// that 5 onto any existing category entry.
    /// </summary>
    public void OnAddItem(ItemBase item)
    {
        if (item == null)
        {
            return;
        }
        ItemBase insertItem;
        int num = item.num;
        if (itemData.items.TryGetValue(item.uId, out insertItem))
        {
            item.num += insertItem.num;
            insertItem.num += num;
        }
        else
        {
            itemData.items[item.uId] = item;
        }

        if (item.baseType == ItemBaseType.EquipmentItem)
        {
            EquipmentItemWrap equipItem = (EquipmentItemWrap)item;
            itemData.equipmentMap[item.uId] = equipItem;
            itemData.equipMentList.Add(equipItem);
        }
        else if (item.baseType == ItemBaseType.FunctionItem)
        {
            // Function and consume subtypes are taken from the goods table by goodId, not from the
            // wrapper's class, so the casts below rely on the two agreeing.
            FunctionType fType = itemData.GetFunctionType(item.goodId);
            if (fType == FunctionType.Gem)
            {
                AddStoneItem((StoneItemWrap)item);
            }
            else if (fType == FunctionType.Fragment)
            {
                AddFragmentItem((FragmentItemWrap)item);
            }
            else
            {
                AddFunctionComItem((FunctionCommonItemWrap)item);
            }
        }
        else if (item.baseType == ItemBaseType.ConsumeItem)
        {
            ConsumeType conType = itemData.GetConsumeType(item.goodId);
            if (conType == ConsumeType.Skillbook)
            {
                AddSkillBookItem((SkillBookItemWrap)item);
            }
            else if (conType == ConsumeType.FormationBook)
            {
                AddFormationItem((FormationBookItemWrap)item);
            }
            else
            {
                AddConsumeComItem((ConsumeCommonItemWrap)item);
            }
        }

        if (packUI)
        {
            packUI.RefreshCurItem();
        }
    }

    /// <summary>
    /// Temporarily applies the add to measure grid usage, undoes it, and lets OnAddItem do the real
    /// merge. Example: 3 stored and 2 incoming go to 5, back to 3, and then to 5 in OnAddItem. For
    /// a new uid the entry is removed again, and item.num is restored to 2 before OnAddItem.
    /// </summary>
    public void AddItem(ItemBase item)
    {
        ItemBase insertItem;
        int num = item.num;
        if (itemData.items.TryGetValue(item.uId, out insertItem))
        {
            insertItem.num += num;
        }
        else
        {
            itemData.items[item.uId] = item;
        }

        int preGirdNum = itemData.GetGirdNum();
        itemData.items[item.uId].num -= item.num;
        if (itemData.items[item.uId].num == 0)
        {
            itemData.items.Remove(item.uId);
        }
        item.num = num;
        // From 500 up to just below maxGird the near-full text is shown. At maxGird or above the
        // full text replaces it in the same box.
        if (preGirdNum >= 500 && preGirdNum < itemData.maxGird)
        {
            if (warningBox == null)
            {
                warningBox = MessageBox.Create(MsgBoxBtn.Single);
            }
            warningBox.Text = "您的背包即将装满,如果不及时整理,可能不能获得新的物品";
        }
        else if (preGirdNum >= itemData.maxGird)
        {
            if (warningBox == null)
            {
                warningBox = MessageBox.Create(MsgBoxBtn.Single); ;
            }
            warningBox.Text = "背包已满,请清理背包!";
        }
        OnAddItem(item);
    }

    /// <summary>
    /// Full only when usage is strictly above maxGird, while AddItem's full warning starts at
    /// maxGird itself.
    /// </summary>
    public bool isPackFull()
    {
        int num = itemData.GetGirdNum();
        return num > itemData.maxGird;
    }

    /// <summary>
    /// A count of 0 removes the uid. Any other value overwrites the count, and unknown uids are
    /// ignored.
    /// </summary>
    public void ModifyItemNum(int uid, int num)
    {
        if (num == 0)
        {
            itemData.RemoveItem(uid);
        }
        else
        {
            ItemBase item;
            if (itemData.items.TryGetValue(uid, out item))
            {
                item.num = num;
            }
        }
    }

    /// <summary>
    /// Decrements locally without contacting the server. Reaching 0 or less removes the item, and
    /// the UI's current item is refreshed either way.
    /// </summary>
    public void UseItem(int uid, int useNum)
    {
        ItemBase item;
        if (itemData.items.TryGetValue(uid, out item))
        {
            item.num -= useNum;
            if (item.num <= 0)
            {
                itemData.RemoveItem(uid);
            }
        }
        if (packUI)
        {
            packUI.RefreshCurItem();
        }
    }

    /// <summary>
    /// Stores the formation book and adds it to the formation list, with no existing-entry check.
    /// </summary>
    private void AddFormationItem(FormationBookItemWrap item)
    {
        if (item == null)
        {
            return;
        }
        int uid = item.uId;
        itemData.formationMap[uid] = item;
        itemData.AddFormatItem(item);
    }

    /// <summary>
    /// An existing stone entry takes the incoming count; a new uid is stored. The item is then
    /// passed to ItemData's stone list.
    /// </summary>
    private void AddStoneItem(StoneItemWrap item)
    {
        if (item == null)
        {
            return;
        }
        StoneItemWrap oldItem;
        int uid = item.uId;
        if (itemData.stoneMap.TryGetValue(uid, out oldItem))
        {
            oldItem.num = item.num;
        }
        else 
        {
            itemData.stoneMap[uid] = item;
        }
        itemData.AddStoneItem(item);
    }

    /// <summary>
    /// Same pattern for common function items, which share the normal list.
    /// </summary>
    private void AddFunctionComItem(FunctionCommonItemWrap item)
    {
        if (item == null)
        {
            return;
        }
        FunctionCommonItemWrap oldItem = null;
        int uid = item.uId;
        if (itemData.functionComMap.TryGetValue(uid, out oldItem))
        {
            oldItem.num = item.num;
        }
        else 
        {
            itemData.functionComMap[uid] = item;
        }
        itemData.AddNormaItem(item);
    }

    private void AddFragmentItem(FragmentItemWrap item)
    {
        if (item == null)
        {
            return;
        }
        FragmentItemWrap oldItem = null;
        int uid = item.uId;
        if (itemData.fragmentMap.TryGetValue(uid, out oldItem))
        {
            oldItem.num = item.num;
        }
        else 
        {
            itemData.fragmentMap[uid] = item;
        }
        itemData.AddFragmentItem(item);
    }

    private void AddSkillBookItem(SkillBookItemWrap item)
    {
        if (item == null)
        {
            return;
        }
        int uid = item.uId;
        SkillBookItemWrap oldItem;
        if (itemData.skillBooksMap.TryGetValue(uid, out oldItem))
        {
            oldItem.num = item.num;
        }
        else
        {
            itemData.skillBooksMap[uid] = item;
        }
        itemData.AddSkillItem(item);
    }

    private void AddConsumeComItem(ConsumeCommonItemWrap item)
    {
        if (item == null)
        {
            return;
        }
        int uid = item.uId;
        ConsumeCommonItemWrap oldItem;
        if (itemData.consumeCommonMap.TryGetValue(uid, out oldItem))
        {
            oldItem.num = item.num;
        }
        else
        {
            itemData.consumeCommonMap[uid] = item;
        }
        itemData.AddNormaItem(item);
    }

    /// <summary>
    /// Sends a use request for consume items only; other base types and unknown uids return
    /// silently. Skill books need a player id of 0 or more and no known book with the same base.
    /// Formation books need no known formation with the same base.
    /// </summary>
    public void UseItem(int uid, int num, int playerid)
    {
        Debugger.Log("Requet UseItem, uid is {0}, num is {1}, playerId: {2}", new object[] { uid, num, playerid });
        ItemBase item = null;
        if (!itemData.items.TryGetValue(uid, out item))
        {
            return;
        }
        ItemUse_Req req = new ItemUse_Req();
        if (item.baseType == ItemBaseType.ConsumeItem)
        {
            ConsumeType cType = itemData.GetConsumeType(item.goodId);
            if (cType == ConsumeType.Skillbook)
            {
                if (playerid < 0)
                {
                    return;
                }
                SkillBookItemWrap skillBook = (SkillBookItemWrap)item;
                if (!CanUseSkillBook(skillBook.bookid, playerid))
                {
                    return;
                }
                req.op = 2;
                req.pid = playerid;
            }
            else if(cType == ConsumeType.FormationBook)
            {
                req.op = 1;
                FormationBookItemWrap formatBook =  (FormationBookItemWrap)item;
                if (!CanUseFormationBook(formatBook.formationid))
                {
                    return;
                }
            }
            else if (cType == ConsumeType.Other || cType == ConsumeType.Pakcs)
            {
                req.op = 4;
                req.pid = playerid;
            }
            req.uid = uid;
            req.num = num;
            req.goodid = item.goodId;
            // Recorded under the request's seq so RspUseItem can recover the player.
            localInfo[req.seq] = playerid;
            SocketClient.Instance.Write(req);
        }
    }

    /// <summary>
    /// Sends a use request with a caller-chosen op and no localInfo entry, so the response handler
    /// sees player id 0.
    /// </summary>
    public void UseFragment(int uid, int op, int num)
    {
        ItemBase item;
        if (!itemData.items.TryGetValue(uid, out item))
        {
            return;
        }
        ItemUse_Req req = new ItemUse_Req();
        req.uid = uid;
        req.num = num;
        req.op = op;
        req.goodid = item.goodId;
        SocketClient.Instance.Write(req);
    }

    /// <summary>
    /// A formation book is refused if any formation already held shares its baseId in the
    /// BattleFormation table.
    /// </summary>
    public bool CanUseFormationBook(int fid)
    {
        var FormationTable = TableMgr.Instance.GetConfig<BattleFormation>();
        int baseId = FormationTable[fid].baseId;
        foreach (int id in ActorManager.Instance.formationId)
        {
            int bId = FormationTable[id].baseId;
            if (bId == baseId)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// A skill book is refused if the player already has a book with the same baseId in the
    /// SkillBook table.
    /// </summary>
    public bool CanUseSkillBook(int bId, int pId)
    {
        var SkillBookTable = TableMgr.Instance.GetConfig<SkillBook>();
        PlayerData player = ActorManager.Instance.GetPlayer(pId);
        int baseBookId = SkillBookTable[bId].baseId;
        foreach (int id in player.books)
        {
            int oldBookBaseId = SkillBookTable[id].baseId;
            if (oldBookBaseId == baseBookId)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Single-item sell. It records the uid and count in soldMap under SingleSold, which is the
    /// record RspSellItem applies or removes, and then sends the request.
    /// </summary>
    public void SoldItem(int uid, int num)
    {
        if (!itemData.items.ContainsKey(uid) || !bSell)
        {
            return;
        }
        bSell = false;
        itemData.soldState = SoldState.SingleSold;
        itemData.AddSoldItem(uid, num);
        Instance.ReqSellItem(uid, num);
    }

    /// <summary>
    /// Adds up the counts of common function items whose function type is Remnants.
    /// </summary>
    public int GetRemnants()
    {
        int num = 0;
        foreach (var funItemPair in itemData.functionComMap)
        {
            FunctionCommonItemWrap funItem = funItemPair.Value;
            FunctionType type = itemData.GetFunctionType(funItem.goodId);
            if(type == FunctionType.Remnants)
            {
                num += funItem.num;
            }
        }
        return num;
    }
    /// <summary>
    /// Forwards a finished player selection to OnPlayerSelectOver subscribers.
    /// </summary>
    public void NotifySelectPlayerOver(int pId)
    {
        this.OnPlayerSelectOver(pId);
    }
}
