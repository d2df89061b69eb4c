/*
 * Manages character equipment: it links equipped items to players at login, sends equip and
 * take-off requests and applies their replies, adds equipment stats to players, and builds item
 * tooltip text. Start creates the data and subscribes to player creation, the equip reply, package
 * init and experience changes. Player equipment is mapped only after package init sets the shared
 * fbEvent gate. ReqEquipment changes the bag and equiptedMap first and stores the request under
 * its seq in propertyDataMap. RspEquipment finds the request by that seq and then either commits
 * the change or undoes it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class EquipmentSys : ISystem
{
    /// <summary>
    /// The open property window, or null when it is closed; Show creates it, OnUIClosed clears it,
    /// and reply handlers refresh it only when it is non-null.
    /// </summary>
    public PropertyItem propertyUI;
    public EquipmentData equipmentData;
    public EquipTempData tempdata;
    /// <summary>
    /// Gate that InitActorEquipt yields on; RspPackageData sets it and the coroutine resets it
    /// after use, so the next player load waits on it again.
    /// </summary>
    private FbEvent fbEvent;
    
    /// <summary>
    /// Each construction makes the newest object the shared Instance; ShutDown clears it.
    /// </summary>
    public EquipmentSys()
    {
        Instance = this;
    }

    /// <summary>
    /// Must run before any of the subscribed events fires, since the handlers use the equipmentData
    /// and fbEvent created here.
    /// </summary>
    public void Start()
    {      
        fbEvent = new FbEvent();
        fbEvent.Reset();
        equipmentData = new EquipmentData();
        equipmentData.SetDataTable();
        tempdata = new EquipTempData();
        ActorManager.Instance.OnCreatePlayerOver += InitPlayerData;
        SocketClient.Instance.AddListener(new Equipt_Resp(), RspEquipment);
        ItemManager.Instance.OnInitPackOver += RspPackageData;
        ActorManager.Instance.OnExpChanage += SetActorExp;
    }
    private static EquipmentSys instance = null;

    public static EquipmentSys Instance
    {
        get
        {
            return instance;
        }
        private set
        {
            instance = value;
        }
    }
    
    public void ShutDown()
    {
        Instance = null;
    }

    /// <summary>
    /// flag false with an open window closes it and returns null. flag true builds the window once
    /// and then keeps returning that same window. flag false with no window returns null.
    /// </summary>
    [UICommandHandler("ShowProperty")]
	public UIBase Show (bool flag) 
	{
        if(!flag && propertyUI!=null)
        {
            propertyUI.Close();
            return null;
        }
        if (flag && propertyUI == null)
        {
            // Subscribed once per window object; OnUIClosed drops the closed window, so the next
            // one gets fresh subscriptions.
            propertyUI = UIBase.CreateUI<PropertyItem>("Prefabs/UI/PropertyUI");
            propertyUI.OnUIClosed += OnUIClosed;
            propertyUI.OnEquipment += ReqEquipment;
        }
        return propertyUI;
        
	}
    void OnUIClosed(UIBase ui)  
    {
        // Closes the window's child window along with it, then drops the reference so the next
        // Show(true) builds a new window.
        if(propertyUI.windowsJs != null)
        {
            propertyUI.windowsJs.Close();
        }
        
        propertyUI = null;
    }

    /// <summary>
    /// Only refreshes the displayed actor data; the exp value itself is not used.
    /// </summary>
    private void SetActorExp(long exp)
    {
        if(propertyUI != null)
            propertyUI.SetActorData();
    }

    /// <summary>
    /// Calls SetDataMap before starting the coroutine that reads equiptedMap.
    /// </summary>
    void InitPlayerData(ActorList_Resp resp)
    {
        equipmentData.SetDataMap();
        Fiber.Instance.StartCoroutine(InitActorEquipt(resp));
    }

    IEnumerator InitActorEquipt(ActorList_Resp resp)
    {
        // Yields the shared gate, which RspPackageData sets; the gate is reset after the loop
        // below.
        yield return this.fbEvent;
       
        foreach (ActorDataResp iter in resp.resp.actors)
        {
            // Actors with a null equipts array are skipped.
            if(iter.equipts != null)
                SetActorRquipt(iter, equipmentData.equiptedMap);
        }

        this.fbEvent.Reset();
    }

    /// <summary>
    /// Slot i of iter.equipts fills slot i of player.equipments, and an id of 0 or less leaves that
    /// slot untouched. An id missing from the map leaves a null slot and logs every id of the actor
    /// joined with a leading comma, so ids 0 and 12 log ",0,12". InitData runs once for each filled
    /// slot.
    /// </summary>
    private void SetActorRquipt(ActorDataResp iter,Dictionary<int, EquipmentItemWrap> equiptedItems)
    {
        for (int i = 0; i < iter.equipts.Length; ++i)
        {
            if (iter.equipts[i] > 0)
            {
                // The player is matched by id; with no match the slot is skipped.
                PlayerData player = ActorManager.Instance.playerList.Find((PlayerData actor) => { return actor.id == iter.id; });
                if (player != null)
                {
                    player.equipments[i] = UnGfx.GetMapValue(equiptedItems, iter.equipts[i]);
                    if(player.equipments[i] == null)
                    {
                        string name = string.Empty;
                        foreach (int item in iter.equipts)
                        {
                            name = string.Format("{0},{1}", name, item);
                        }
                        Debugger.Log("Init equipment error,actor name {0} equiped is {1}",iter.name,name);
                    }
                    if(player.equipments[i] != null)
                        player.equipments[i].player = player;
                    player.InitData();
                }
            }
        }
    }

    void RspPackageData()
    {
        this.fbEvent.Set();
    }

    /// <summary>
    /// The seq entry must exist, and ReqEquipment stores it only when a request is actually sent.
    /// On success the change is committed and the temporary body slot for the item's type is
    /// cleared. On error a pending equip is undone: the item leaves equiptedMap and goes back to
    /// the bag, then the error is shown. Either way the seq entry is removed and the window leaves
    /// its waiting state.
    /// </summary>
    public void RspEquipment(object msg)
	{
        Equipt_Resp resp = msg as Equipt_Resp;
        PropertyItemData data = equipmentData.propertyDataMap[resp.seq];
        if(resp.errno == 0)
        {
            SetRepEquipment(data);
            EquipTempData.TempData.bodyEquip[(int)data.equiptItem.nType] = null;
        }
        else
        {
            if (data.isEquipt)
            {
                equipmentData.equiptedMap.Remove(data.equiptItem.uId);
                ItemManager.Instance.AddItem(data.equiptItem);
            }
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
        }
        equipmentData.propertyDataMap.Remove(resp.seq);
        if (propertyUI != null)
        {
            propertyUI.SetWaitNet();
        }
	}

    /// <summary>
    /// Equip: an item already in the slot is unlinked, removed from equiptedMap and returned to the
    /// bag, then the new item takes the slot, and the replaced item is passed to the window. Take
    /// off: the slot item is returned the same way and the slot becomes null, so that slot must be
    /// filled. Both paths call InitData to recompute the player and close the front equip window if
    /// it is open.
    /// </summary>
    private void SetRepEquipment(PropertyItemData data)
    {
        if(data.isEquipt)
        {
            EquipmentItemWrap repEquiptItem = null;
            if (data.equiptPlayer.equipments[data.equiptType] != null)
            {
                data.equiptPlayer.equipments[data.equiptType].player = null;
                data.equiptPlayer.equipments[data.equiptType].equiped = false;
                equipmentData.equiptedMap.Remove(data.equiptPlayer.equipments[data.equiptType].uId);
                ItemManager.Instance.AddItem(data.equiptPlayer.equipments[data.equiptType]);
                repEquiptItem = data.equiptPlayer.equipments[data.equiptType];
            }
            data.equiptPlayer.equipments[data.equiptType] = data.equiptItem;
            data.equiptItem.player = data.equiptPlayer;
            // Equipping binds the item; taking it off later leaves isBind set.
            data.equiptItem.isBind = true;
            data.equiptItem.equiped = true;
            data.equiptPlayer.InitData();
            if (propertyUI != null)
                propertyUI.SetRepWearEquipt(data, repEquiptItem);
        }
        else
        {
            data.equiptPlayer.equipments[data.equiptType].player = null;
            data.equiptPlayer.equipments[data.equiptType].equiped = false;
            equipmentData.equiptedMap.Remove(data.equiptPlayer.equipments[data.equiptType].uId);
            ItemManager.Instance.AddItem(data.equiptPlayer.equipments[data.equiptType]);
            data.equiptPlayer.equipments[data.equiptType] = null;
            data.equiptPlayer.InitData();
            if (propertyUI != null)
                propertyUI.SetRepTackOffEquipt(data);
        }
        if (FrontWindowsEquipt.Instance != null)
            FrontWindowsEquipt.Instance.CloseUI();
    }

    /// <summary>
    /// id is sent as pid. For an equip, equipid is the item uid, and the item leaves the bag and
    /// enters equiptedMap before the reply arrives; RspEquipment undoes this on error. For a
    /// take-off equipid is 0 and nothing changes locally until the reply.
    /// </summary>
    public void ReqEquipment(int id,PropertyItemData data)
    {
        Equipt_Req request = new Equipt_Req();
        request.type = (int)data.equiptItem.nType;
        request.pid = id;
        if(data.isEquipt)
        {
            request.equipid = data.equiptItem.uId;
            ItemManager.Instance.UseItem(data.equiptItem.uId, 1);
            // Dictionary.Add throws if the uid is already in equiptedMap, so the same item cannot
            // be pending twice.
            equipmentData.equiptedMap.Add(data.equiptItem.uId, data.equiptItem);
        }
        else
        {
            request.equipid = 0;
        }
        Debugger.Log("equip equipment: equipItemUid is {0},equipItemGoodId is {1}, playerName is {2},equiptType is {3}", data.equiptItem.uId, data.equiptItem.goodId, data.equiptPlayer.actorName, data.equiptType);
        // When offline, the request is never stored or sent, and the bag and map changes above
        // are undone.
        if (!SocketClient.Instance.IsConnected)
        {
            if (data.isEquipt)
            {
                equipmentData.equiptedMap.Remove(data.equiptItem.uId);
                ItemManager.Instance.AddItem(data.equiptItem);
            }
            return;
        }
        // Stored before writing so the reply can find its request by seq.
        equipmentData.propertyDataMap.Add(request.seq, data);
        SocketClient.Instance.Write(request);
    }

    /// <summary>
    /// Adds every filled slot's stats whose property type is a base type, then the matching suit
    /// bonuses. SetAdvanceByEquipmentSys adds the non-base types, so each property goes to exactly
    /// one of the two passes.
    /// </summary>
    public void SetBaseByEquipmentSys(EquipmentItemWrap[] equipments, PlayerData player)
    {
        // One suit id per slot, indexed like equipments; 0 means no suit or an empty slot.
        // GetSuitPy zeroes duplicates in this array.
        int[] suitIds = new int[8];
        for (int i = 0; i < equipments.Length; ++i)
        {
            if (equipments[i] != null)
            {
                SetEquipmentPy(equipments,player,i,true);
                SetEquipmentAdPy(equipments, player, i, true);
                SetEquipmentStrongPy(equipments, player, i, true);
                SetEquipmentStonePy(equipments, player, i, true);
                if (equipments[i].suitItem != null)
                {
                    suitIds[i] = equipments[i].suitItem.id;
                }
            }
        }
        SetSuitPy(suitIds, player, true);
    }

    /// <summary>
    /// isBase picks the half that is added: true adds only effects whose type IsBaseType, false
    /// adds only the rest. effect, pValue and flagments are parallel arrays indexed by j. A refined
    /// effect adds its value a second time scaled by the level's rate, so pValue 100 with rate 0.2
    /// adds 100, then 20.
    /// </summary>
    private void SetEquipmentPy(EquipmentItemWrap[] equipments, PlayerData player, int pos, bool isBase)
    {
        for (int j = 0; j < equipments[pos].effect.Length; ++j)
        {
            if (isBase)
            {
                if (player.IsBaseType((PropertyType)equipments[pos].effect[j]))
                {
                    player.SetProperty((PropertyType)equipments[pos].effect[j], equipments[pos].pValue[j], Operator.Add);
                    if (equipments[pos].flagments[j].lv > 0)
                    {
                        player.SetProperty(
                            (PropertyType)equipments[pos].effect[j],
                            equipments[pos].pValue[j] * equipmentData.refiningLevelMap[equipments[pos].flagments[j].lv].rate,
                            Operator.Add);
                    }
                }
            }
            else
            {
                if (!player.IsBaseType((PropertyType)equipments[pos].effect[j]))
                {
                    player.SetProperty((PropertyType)equipments[pos].effect[j], equipments[pos].pValue[j], Operator.Add);
                    if (equipments[pos].flagments[j].lv > 0)
                    {
                        player.SetProperty(
                            (PropertyType)equipments[pos].effect[j],
                            equipments[pos].pValue[j] * equipmentData.refiningLevelMap[equipments[pos].flagments[j].lv].rate,
                            Operator.Add);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Extra properties; a null array adds nothing, and the base and non-base split matches
    /// SetEquipmentPy.
    /// </summary>
    private void SetEquipmentAdPy(EquipmentItemWrap[] equipments, PlayerData player, int pos, bool isBase)
    {
        if (equipments[pos].extras == null)
            return;
        for (int j = 0; j < equipments[pos].extras.Length; ++j)
        {
            if (isBase)
            {
                if (player.IsBaseType((PropertyType)equipments[pos].extras[j].type))
                {
                    player.SetProperty((PropertyType)equipments[pos].extras[j].type, equipments[pos].extras[j].value, Operator.Add);
                }
            }
            else
            {
                if (!player.IsBaseType((PropertyType)equipments[pos].extras[j].type))
                {
                    player.SetProperty((PropertyType)equipments[pos].extras[j].type, equipments[pos].extras[j].value, Operator.Add);
                }
            }
        }
    }

    /// <summary>
    /// Strengthening bonuses, split the same way; a null array adds nothing.
    /// </summary>
    private void SetEquipmentStrongPy(EquipmentItemWrap[] equipments, PlayerData player, int pos, bool isBase)
    {
        if (equipments[pos].strongs == null)
            return;
        for (int j = 0; j < equipments[pos].strongs.Length; ++j)
        {
            if (isBase)
            {
                if (player.IsBaseType((PropertyType)equipments[pos].strongs[j].type))
                {
                    player.SetProperty((PropertyType)equipments[pos].strongs[j].type, equipments[pos].strongs[j].value, Operator.Add);
                }
            }
            else
            {
                if (!player.IsBaseType((PropertyType)equipments[pos].strongs[j].type))
                {
                    player.SetProperty((PropertyType)equipments[pos].strongs[j].type, equipments[pos].strongs[j].value, Operator.Add);
                }
            }
        }
    }

    /// <summary>
    /// Socketed stones; null entries are empty sockets and are skipped.
    /// </summary>
    private void SetEquipmentStonePy(EquipmentItemWrap[] equipments, PlayerData player, int pos, bool isBase)
    {
        if (equipments[pos].stones == null)
            return;
        for (int j = 0; j < equipments[pos].stones.Length; ++j)
        {
            if (equipments[pos].stones[j] != null)
            {
                if (isBase)
                {
                    if (player.IsBaseType(equipments[pos].stones[j].effect))
                    {
                        player.SetProperty(equipments[pos].stones[j].effect, equipments[pos].stones[j].pValue, Operator.Add);
                    }
                }
                else
                {
                    if (!player.IsBaseType(equipments[pos].stones[j].effect))
                    {
                        player.SetProperty(equipments[pos].stones[j].effect, equipments[pos].stones[j].pValue, Operator.Add);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds the suit bonuses from GetSuitPy with the same base and non-base split.
    /// </summary>
    private void SetSuitPy(int[] suitIds,PlayerData player,bool isBase)
    {
        List<AdProperty> proList = null;
        proList = GetSuitPy(suitIds);
        if (proList == null)
            return;
        for (int i = 0; i < proList.Count; ++i)
        {
            if (isBase)
            {
                if (player.IsBaseType((PropertyType)proList[i].type))
                {
                    player.SetProperty((PropertyType)proList[i].type, proList[i].value, Operator.Add);
                }
            }
            else
            {
                if (!player.IsBaseType((PropertyType)proList[i].type))
                {
                    player.SetProperty((PropertyType)proList[i].type, proList[i].value, Operator.Add);
                }
            }
        }
    }


    /// <summary>
    /// Non-base counterpart of SetBaseByEquipmentSys, with the same slot order and suit handling.
    /// </summary>
    public void SetAdvanceByEquipmentSys(EquipmentItemWrap[] equipments, PlayerData player)
    {
        int[] suitIds = new int[8];
        for (int i = 0; i < equipments.Length; ++i)
        {
            if (equipments[i] != null)
            {
                SetEquipmentPy(equipments, player, i, false);
                SetEquipmentAdPy(equipments, player, i, false);
                SetEquipmentStrongPy(equipments, player, i, false);
                SetEquipmentStonePy(equipments, player, i, false);
                if (equipments[i].suitItem != null)
                {
                    suitIds[i] = equipments[i].suitItem.id;
                }
            }
        }
        SetSuitPy(suitIds, player, false);
    }
    
    /// <summary>
    /// Counts the slots sharing each suit id and sets later duplicates to 0, so each suit is
    /// counted once; this changes the caller's array. A suit gives one bonus per two pieces, taken
    /// in order from its effects and pValue. Ids {5,5,5,0,...} give n 3 and one bonus, and four
    /// pieces give two. Ids of 0 or less add nothing, and an id missing from suitTable throws.
    /// </summary>
    private List<AdProperty> GetSuitPy(int[] suitIds)
    {
        List<AdProperty> proList = new List<AdProperty>();
        AdProperty pro = null;
        Suit equipSuit = null;
        for (int i = 0; i < suitIds.Length; ++i)
        {
            if (suitIds[i] == 0)
                continue;      
            int n = 1;
            for (int j = i + 1; j < suitIds.Length; ++j)
            {
                if (suitIds[i] == suitIds[j])
                {
                    n++;
                    suitIds[j] = 0;
                }
            }
            if (n / 2 >= 1 && suitIds[i] > 0)
            {
                equipSuit = equipmentData.suitTable[suitIds[i]];
                for (int j = 0; j < n / 2; ++j)
                {
                    pro = new AdProperty();
                    pro.type = equipSuit.effects[j];
                    pro.value = equipSuit.pValue[j];
                    proList.Add(pro);
                }
            }
        }
        return proList;
    }
    
    /// <summary>
    /// Wraps the name in a color tag for green, blue, purple or orange quality, closed by [-]; any
    /// other quality returns an empty string.
    /// </summary>
    public string GetEquipName(EquipmentItemWrap currentItem)
    {
        string name = string.Empty;
        if(currentItem.quality == QualityItem.Green)
        {
            name = string.Format("[00ff00]{0}[-]", currentItem.name); 
        }
        else if(currentItem.quality == QualityItem.Blue)
        {
            name = string.Format("[0000ff]{0}[-]", currentItem.name); 
        }
        else if (currentItem.quality == QualityItem.Purple)
        {
            name = string.Format("[ff99ff]{0}[-]", currentItem.name);
        }
        else if (currentItem.quality == QualityItem.Orange)
        {
            name = string.Format("[ffff00]{0}[-]", currentItem.name);
        }
        return name;
    }
    /// <summary>
    /// Builds the main tooltip: type name, a label chosen by isBind, level, career, then each main
    /// effect with its value, name and refining bonus, then the extra properties with their ranges.
    /// </summary>
    public string GetEquiptInfo(EquipmentItemWrap currentItem)
    {
        StringBuilder str = new StringBuilder();
        str.Append(ItemManager.Instance.GetEquipmentTypeName(currentItem.nType));
        if (currentItem.isBind)
        {
            str.Append(" (已绑定)");
        }
        else
        {
            str.Append(" (未绑定)");
        }
        str.Append(string.Format("\n物品等级：{0}",currentItem.needLevel));
        str.Append(string.Format("\n职业：{0}",ActorManager.Instance.GetCareerName((CareerType)currentItem.career)));
        for (int i = 0; i < currentItem.effect.Length; ++i)
        {
            str.Append(string.Format("\n   +{0} ",currentItem.pValue[i]));
            str.Append(ActorProperty.propertyName[(int)currentItem.effect[i]]);
            if(currentItem.flagments[i].lv > 0)
            {
                // The refining bonus is pValue times the level's rate, shown with two decimals, so
                // 100 and 0.2 give +20.00.
                str.Append(string.Format("     [00ff00]+{0}[-]",(currentItem.pValue[i]*(equipmentData.refiningLevelMap[currentItem.flagments[i].lv].rate)).ToString("0.00")));
            }
        }
        if (currentItem.extras.Length > 0)
        {
            str.Append("\n附加属性");
            for (int i = 0; i < currentItem.extras.Length; ++i)
            {
                // Crit is shown as a percentage, so 0.05 formats as 5%, and its range is shown the
                // same way; other types are truncated to int.
                if ((PropertyType)currentItem.extras[i].type == PropertyType.Crit)
                {
                    // The color tag from GetAddtionPyColor opens here and is closed by the [-]
                    // after the range.
                    str.Append(string.Format("\n   {0}+{1} {2}", GetAddtionPyColor(i, currentItem), string.Format("{0:0%}", currentItem.extras[i].value), ActorProperty.propertyName[(int)currentItem.extras[i].type]));
                    str.Append(string.Format("({0}~{1})[-]", string.Format("{0:0%}", currentItem.extraMins[i].value), string.Format("{0:0%}", currentItem.extraMaxs[i].value)));
                }
                else
                {
                    str.Append(string.Format("\n   {0}+{1} {2}", GetAddtionPyColor(i, currentItem), (int)currentItem.extras[i].value, ActorProperty.propertyName[(int)currentItem.extras[i].type]));
                    str.Append(string.Format("({0}~{1})[-]", currentItem.extraMins[i].value, currentItem.extraMaxs[i].value));
                }
            }
        }
        return str.ToString();
    }

    /// <summary>
    /// Places the value within its range as rate = (value - min) / (max - min), and the band picks
    /// a quality color. Min 10, max 20 and value 17 give 0.7, which is purple. A rate outside 0 to
    /// 1, or NaN when max, min and value are equal, matches no band and returns an empty string.
    /// </summary>
    private string GetAddtionPyColor(int index, EquipmentItemWrap currentItem)
    {
        float sub = currentItem.extras[index].value - currentItem.extraMins[index].value;
        float total = currentItem.extraMaxs[index].value - currentItem.extraMins[index].value;
        float rate = sub / total;
        string color = string.Empty;
        if (rate >= 0 && rate < 0.3f)
        {
            color = QualityColor.colors[(int)QualityItem.Green];
        }
        else if (rate >= 0.3f && rate < 0.6f)
        {
            color = QualityColor.colors[(int)QualityItem.Blue];
        }
        else if (rate >= 0.6f && rate < 0.85f)
        {
            color = QualityColor.colors[(int)QualityItem.Purple];
        }
        else if (rate >= 0.85f && rate <= 1.0f)
        {
            color = QualityColor.colors[(int)QualityItem.Orange];
        }
        return color;
    }

    /// <summary>
    /// Tooltip tail with the suit shown as if no piece is worn, followed by the price.
    /// </summary>
    public string GetEquiptOtherPy(EquipmentItemWrap currentItem)
    {
        StringBuilder str = new StringBuilder();
        SetStrongPy(str, currentItem);
        SetStonePy(str, currentItem);
        SetDefualtSuitPy(str, currentItem);
        str.Append(string.Format("售价：{0}银币",currentItem.price));
        return str.ToString();
    }

    /// <summary>
    /// Equip and Dis tips show the suit with no pieces counted; other tip types count the suit
    /// pieces worn by currentPlayer. No price is appended.
    /// </summary>
    public string GetEquiptOtherPy(EquipmentItemWrap currentItem,EquipTipType isEquip,PlayerData currentPlayer)
    {
        StringBuilder str = new StringBuilder();
        SetStrongPy(str, currentItem);
        SetStonePy(str, currentItem);
        if (isEquip == EquipTipType.Equip || isEquip == EquipTipType.Dis)
        {
            SetDefualtSuitPy(str, currentItem);
        }
        else
        {
            SetSuitPy(str, currentItem, currentPlayer);
        }
        return str.ToString();
    }

    private void SetStrongPy(StringBuilder sb,EquipmentItemWrap currentItem)
    {
        if (currentItem.strongs == null)
            return;
        if (currentItem.strongs.Length > 0)
        {
            sb.Append("强化等级:");
            sb.Append(currentItem.strongLevel);
            sb.Append("\n");
            for (int j = 0; j < currentItem.strongs.Length; ++j)
            {
                // Values are truncated to int for display.
                sb.Append(string.Format("   [ff99ff]+{0} {1}[-]\n", (int)currentItem.strongs[j].value, ActorProperty.propertyName[currentItem.strongs[j].type]));
            }
        }
    }
    private void SetStonePy(StringBuilder sb ,EquipmentItemWrap currentItem)
    {
        // The count header appears only when at least one socket is filled; hole is the total
        // shown after the slash.
        if (currentItem.stones.Length > 0)
        {
            int num = 0;
            foreach (StoneItemWrap stone in currentItem.stones)
            {
                if (stone != null)
                    num++;
            }
            if (num > 0)
            {
                sb.Append(string.Format("宝石镶嵌({0}/{1})\n",num,currentItem.hole));
            }
            for (int j = 0; j < currentItem.stones.Length; ++j)
            {
                if (currentItem.stones[j] != null)
                {
                    sb.Append(string.Format("   [00ff00]{0} +{1}[-]\n", currentItem.stones[j].name, currentItem.stones[j].pValue));
                }
            }
        }
    }
    /// <summary>
    /// n counts the player's equipped items with the same suit id, including currentItem if it is
    /// worn. Tiers for 2, 4, 6 and 8 pieces are listed, and tier i uses the item's quality color
    /// when n/2 &gt; i and grey otherwise, so n 5 lights the 2 and 4 piece tiers. suitItem.pValue
    /// and effects need at least four entries.
    /// </summary>
    private void SetSuitPy(StringBuilder sb,EquipmentItemWrap currentItem,PlayerData currentPlayer)
    {
        if (currentItem.suitItem == null)
            return;
        int n = 0;
        string str = string.Empty;
        foreach (EquipmentItemWrap item in currentPlayer.equipments)
        {
            if (item == null)
                continue;
            if (item.suitItem != null)
            {
                if (currentItem.suitItem.id == item.suitItem.id)
                {
                    n++;
                }
            }
        }
        sb.Append(string.Format("{0}({1}/8)\n", currentItem.suitItem.name, n));
        for (int i = 0; i < 4; ++i)
        {
            if (n/2 > i)
            {
                str = QualityColor.colors[(int)currentItem.quality];
            }
            else
            {
                str = "[999999]";
            }
            sb.Append(string.Format("   {0}{1}件：+{2}{3}[-]", str, 2 * (i + 1), currentItem.suitItem.pValue[i], ActorProperty.propertyName[currentItem.suitItem.effects[i]]));
            sb.Append("\n");
        }
        n = 0;
    }
    /// <summary>
    /// The same four tiers as SetSuitPy, all grey with a count of 0.
    /// </summary>
    private void SetDefualtSuitPy(StringBuilder sb,EquipmentItemWrap currentItem)
    {
        if (currentItem.suitItem != null)
        {
            sb.Append(string.Format("{0}(0/8)\n", currentItem.suitItem.name));
            for (int i = 0; i < 4; ++i)
            {
                sb.Append(string.Format("   [999999]{0}件：+{1}{2}[-]", 2 * (i + 1), currentItem.suitItem.pValue[i], ActorProperty.propertyName[currentItem.suitItem.effects[i]]));
                sb.Append("\n");
            }
        }
    }
}
