/*
 * Turns server drop responses into inventory updates, currency deltas and popup UIs. RspDrop
 * receives each Drop_Resp from the listener registered in Start. Outside the RegionalMap and
 * Dungeon scenes, or while DelayDrop is set, it parks the response in cache, and OnRegionLoad
 * later replays the cache together with any experience gained meanwhile. Currency and practice
 * arrive as new totals, so DropMoney turns them into deltas against ActorManager before
 * overwriting it, and AddAnimate aggregates the positive deltas for DropAnimateUI. Items go to
 * ItemManager and are shown in DropSystemUI pages of up to six entries drawn from itemList and
 * equipmentList.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Signature of OnDropItemNotify; it receives the same ItemDrop array that AddItem has just put
/// into the inventory.
/// </summary>
public delegate void OnDropItem(ItemDrop[] items);

public class DropManager : ISystem
{
    /// <summary>
    /// Starts with an empty lambda so the Invoke in AddItem works even when nothing has subscribed.
    /// </summary>
    public event OnDropItem OnDropItemNotify = (items => { });

    /// <summary>
    /// Pending drop entries not yet shown. DropItem refills both lists, and each ShowDropUI call
    /// removes up to six entries from the front, items first.
    /// </summary>
    public List<ItemDrop> itemList = new List<ItemDrop>();
    public List<EquiptItem_Resp> equipmentList = new List<EquiptItem_Resp>();
    /// <summary>
    /// Responses that arrived in a scene where drops aren't shown, or while DelayDrop was true;
    /// OnRegionLoad replays them in arrival order.
    /// </summary>
    public List<Drop_Resp> cache = new List<Drop_Resp>();

    public Dictionary<int, Goods> goodsTable;
    /// <summary>
    /// While true, RspDrop caches responses and AddExpAnimate banks experience instead of
    /// animating; OnRegionLoad clears it.
    /// </summary>
    public bool DelayDrop { get; set; }

    public DropManager()
    {
        // The singleton is registered as soon as the system is constructed, and ShutDown clears
        // it.
        Instance = this;
    }

    public static DropManager Instance { get; private set; }
    /// <summary>
    /// Last coin total seen by DropMoney. Zero means not yet known, and the Coin branch then seeds
    /// it from ActorManager before computing the delta.
    /// </summary>
    public int curCoin;
    public void ShutDown()
    {
        Instance = null;
    }

    public void Start()
    {
        // Start must run before any drop arrives: AddItem looks up goodsTable, and RspDrop is only
        // registered here.
        goodsTable = TableMgr.Instance.GetConfig<Goods>();

        SocketClient.Instance.AddListener(new Drop_Resp(), RspDrop);
        ActorManager.Instance.OnExpChanage += AddExpAnimate;
        ActorManager.Instance.OnCreatePlayerOver += OnCreatePlayerOver;
    }

    private void OnCreatePlayerOver(object msg)
    {
        // Seeds the coin baseline once the player exists, so the first coin drop yields a delta
        // rather than the full total.
        curCoin = ActorManager.Instance.Coin;

    }

    private void RspDrop(object msg)
    {
        Drop_Resp drop = msg as Drop_Resp;
        string levelName = Application.loadedLevelName;
        // Drops are shown only in the two listed scenes. Anywhere else, or while DelayDrop is set,
        // the raw response is kept, including one carrying an error, so the error check also waits
        // for the replay.
        if ((levelName != "RegionalMap" && levelName != "Dungeon") || DelayDrop)
        {
            cache.Add(drop);
            return;
        }

        if (drop.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(drop.errno);
            return;
        }
        // Money is handled before items, so the currency animation is created before the item
        // popups.
        DropMoney(drop.coin_type, drop.coin_num, drop.pracs);
        DropItem(drop.equipRsp, drop.itemRsp);
    }

    public void OnRegionLoad()
    {
        // DelayDrop is cleared first; otherwise RspDrop would add each replayed response back into
        // cache while the foreach enumerates it, which the List enumerator rejects with an
        // exception.
        DelayDrop = false;
        foreach (var cach in cache)
        {
            RspDrop(cach);
        }
        // Experience banked by AddExpAnimate while drops were deferred is shown as one combined
        // animation; for example, 30 and 50 become a single 80.
        if (addExp != 0)
        {
            AddExpAnimate(addExp);
            addExp = 0;
        }
        // The cache is cleared only after the loop, because the loop enumerates it during the
        // replay.
        cache.Clear();
    }

    /// <summary>
    /// Experience held back while fighting or while DelayDrop is set; each long argument is
    /// narrowed to int before it is added.
    /// </summary>
    int addExp;
    public void AddExpAnimate(long num)
    {
        // In the fighting level the gain is banked rather than animated, and OnRegionLoad shows
        // the total later.
        if (Application.loadedLevel == (int)GameDefine.GameLevel.Fighting || DelayDrop)
        {
            addExp = addExp + (int)num;
            return;
        }

        int ntype = (int)DropType.Exp;
        int[] nums = new int[] { (int)num };
        int[] ntypes = new int[] { ntype };
        AddAnimate(ntypes, nums);
    }

    /// <summary>
    /// Builds parallel type and amount arrays for AddAnimate: one slot per coinType entry, plus a
    /// trailing practice slot when prac is present. Each incoming value is a new total, so a slot
    /// gets new minus old. For example, with Gold at 500 and a coinnum of 650, the slot becomes 150
    /// and Gold becomes 650.
    /// </summary>
    private void DropMoney(int[] coinType, int[] coinnum, DropActorPrac[] prac)
    {
        int len = 0;
        if (coinType != null)
        {
            len = coinType.Length;
        }
        if (prac != null)
        {
            len++;
        }

        // With neither currency nor practice data there is nothing to animate.
        if (len == 0)
        {
            return;
        }

        int[] num = new int[len];
        int[] ntype = new int[len];

        if (coinType != null)
        {
            for (int i = 0; i < coinType.Length; i++)
            {
                int type = coinType[i];
                // A non-positive type leaves its slot at zero, and AddAnimate skips zero slots.
                if (type <= 0)
                {
                    continue;
                }
                ntype[i] = type;
                DropType etype = (DropType)type;
                // coinnum is indexed in step with coinType, so it must be at least as long.
                int tmp = coinnum[i];

                if (etype == DropType.Gold)
                {
                    num[i] = tmp - ActorManager.Instance.Gold;
                    ActorManager.Instance.Gold = tmp;
                }
                else if (etype == DropType.Coin)
                {
                    if (curCoin == 0)
                    {
                        curCoin = ActorManager.Instance.Coin;
                    }
                    // An unchanged total gives a zero delta and leaves curCoin as it is.
                    if (curCoin == tmp)
                    {
                        num[i] = 0;
                    }
                    else
                    {
                        // The coin delta is measured against curCoin rather than
                        // ActorManager.Coin. Only a zero or negative change is written back to
                        // ActorManager, while curCoin always moves to the new total. For example,
                        // curCoin 1000 and tmp 1200 give 200; tmp 900 gives -300, which AddAnimate
                        // drops, and Coin becomes 900.
                        num[i] = tmp - curCoin;
                        if (num[i] <= 0)
                        {
                            ActorManager.Instance.Coin = tmp;
                        }
                        curCoin = tmp;
                    }
                }
                else if (etype == DropType.Honor)
                {
                    num[i] = tmp - ActorManager.Instance.Honor;
                    ActorManager.Instance.Honor = coinnum[i];
                }
                else if (etype == DropType.Ticket)
                {
                    num[i] = tmp - ActorManager.Instance.Ticket;
                    ActorManager.Instance.Ticket = coinnum[i];
                }
            }
        }

        if (prac != null)
        {
            // Only increases are summed across the listed actors; a decrease still updates
            // exercise but adds nothing. For example, gains of 20 and 5 with a loss of 10 give 25.
            int p = 0;
            foreach (var curprac in prac)
            {
                PlayerData find = ActorManager.Instance.playerList.Find(p1 => p1.id == curprac.id);
                // Actors missing from playerList are skipped entirely.
                if (find == null)
                {
                    continue;
                }
                int incPrac = curprac.prac - find.exercise;

                if (incPrac > 0)
                {
                    p += incPrac;
                }
                find.exercise = curprac.prac;
            }
            // The reserved last slot holds the combined practice gain. If no actor matched it
            // stays zero, and AddAnimate ignores it.
            ntype[len - 1] = (int)DropType.Excrise;
            num[len - 1] = p;
        }
        AddAnimate(ntype, num);
    }

    private void DropItem(EquiptItem_Resp[] dropequipment, ItemDrop[] dropitem)
    {
        // The incoming arrays are copied here so ShowDropUI can consume them page by page.
        itemList.Clear();
        equipmentList.Clear();

        if (dropequipment != null && dropequipment.Length > 0)
        {
            foreach (var equip in dropequipment)
            {
                equipmentList.Add(equip);
            }
        }
        if (dropitem != null && dropitem.Length > 0)
        {
            foreach (var item in dropitem)
            {
                itemList.Add(item);
            }
        }

        int totalCount = itemList.Count + equipmentList.Count;
        if (totalCount == 0)
        {
            return;
        }

        // The inventory is updated once for the whole drop, before any popup is created.
        AddItem(dropitem, dropequipment);

        // One popup is shown per six entries, rounded up; for example, 13 entries give 2 full
        // pages plus 1 for the remainder, so 3 popups.
        int num = totalCount / 6;
        int remainder = totalCount % 6;
        if (remainder > 0)
        {
            num++;
        }
        for (int i = 0; i < num; i++)
        {
            ShowDropUI();
        }
    }

    /// <summary>
    /// Wraps each ItemDrop in the ItemBase subtype chosen by the goods table's baseType and cType,
    /// then hands it to ItemManager. Each equipment entry is copied into a fresh EquiptItem_Resp
    /// and converted by ItemManager.
    /// </summary>
    private void AddItem(ItemDrop[] items, EquiptItem_Resp[] equipment)
    {
        if (items != null)
        {
            foreach (ItemDrop drop in items)
            {
                // The goods entry must exist: its baseType selects the response type and its cType
                // selects the wrapper class.
                Goods itemConfig = Instance.goodsTable.GetMapValue(drop.goodId);
                ItemBaseType itemBaseType = (ItemBaseType)itemConfig.baseType;

                ItemBase newItem = null;
                if (itemBaseType == ItemBaseType.ConsumeItem)
                {
                    ConsumeType conType = (ConsumeType)itemConfig.cType;
                    ConsumeItem_Resp consumeItem = new ConsumeItem_Resp();
                    consumeItem.isBind = drop.isBind;
                    consumeItem.num = drop.num;
                    consumeItem.uId = drop.uId;
                    consumeItem.goodId = drop.goodId;
                    if (conType == ConsumeType.Skillbook)
                    {
                        newItem = new SkillBookItemWrap();
                    }
                    else if (conType == ConsumeType.FormationBook)
                    {
                        newItem = new FormationBookItemWrap();
                    }
                    else
                    {
                        newItem = new ConsumeCommonItemWrap();
                    }
                    newItem.InitInfo(consumeItem);
                }
                else if (itemBaseType == ItemBaseType.FunctionItem)
                {
                    FunctionType funcType = (FunctionType)itemConfig.cType;

                    FunctionItem_Resp funcItem = new FunctionItem_Resp();
                    funcItem.isBind = drop.isBind;
                    funcItem.num = drop.num;
                    funcItem.uId = drop.uId;
                    funcItem.goodId = drop.goodId;

                    if (funcType == FunctionType.Gem)
                    {
                        newItem = new StoneItemWrap();
                    }
                    else if (funcType == FunctionType.Fragment)
                    {
                        newItem = new FragmentItemWrap();
                    }
                    else
                    {
                        newItem = new FunctionCommonItemWrap();
                    }
                    newItem.InitInfo(funcItem);
                }
                ItemManager.Instance.AddItem(newItem);
            }
            // Listeners are notified once per drop with the whole item array, after all items are
            // added; equipment does not raise this event.
            OnDropItemNotify.Invoke(items);
        }

        if (equipment != null)
        {
            foreach (EquiptItem_Resp equip in equipment)
            {
                EquiptItem_Resp addInfo = new EquiptItem_Resp();
                addInfo.goodId = equip.goodId;
                addInfo.uId = equip.uId;
                addInfo.isBind = equip.isBind;
                // Each equipment entry is added as a single piece, whatever its incoming num.
                addInfo.num = 1;
                addInfo.extras = equip.extras;
                addInfo.hole = equip.hole;
                addInfo.stones = equip.stones;
                addInfo.strongLevel = equip.strongLevel;
                addInfo.chips = equip.chips;
                addInfo.attrlv = equip.attrlv;
                addInfo.equip = equip.isBind;
                EquipmentItemWrap weapon = ItemManager.Instance.InitEquiptmentInfo(addInfo);
                ItemManager.Instance.AddItem(weapon);
            }
        }
    }

    /// <summary>
    /// Creates one DropSystemUI page and moves up to six entries into it from the front of the
    /// pending lists, with items filling the page first and equipment taking any room left. For
    /// example, 8 items and 3 equipment give a page of 6 items, then a page of 2 items plus 3
    /// equipment.
    /// </summary>
    private void ShowDropUI()
    {
        DropSystemUI dropUI = UIBase.CreateUI<DropSystemUI>("Prefabs/UI/DropSystemUI");
        // The page closes itself in response to its own OnUIClosed event.
        dropUI.OnUIClosed += (ui) =>
        {
            dropUI.Close();
        };

        ItemDrop[] item = null;
        EquiptItem_Resp[] equipment = null;
        if (itemList.Count > 0)
        {
            if (itemList.Count >= 6)
            {
                item = itemList.GetRange(0, 6).ToArray();
                itemList.RemoveRange(0, 6);
            }
            else
            {
                item = itemList.ToArray();
                itemList.Clear();
            }
        }
        if (equipmentList.Count > 0)
        {
            // With no items on this page, equipment alone fills up to six slots.
            if (item == null)
            {
                if (equipmentList.Count >= 6)
                {
                    equipment = equipmentList.GetRange(0, 6).ToArray();
                }
                else
                {
                    equipment = equipmentList.ToArray();
                }
            }
            else
            {
                // A full page of six items leaves equipment null, so the equipment waits for the
                // next page.
                if (item.Length < 6)
                {
                    int remainder = 6 - item.Length;
                    int rangeNum = Mathf.Min(remainder, equipmentList.Count);
                    equipment = equipmentList.GetRange(0, rangeNum).ToArray();
                }
            }
            if (equipment != null)
            {
                // Whatever was placed on the page is removed from the front, which keeps later
                // pages in order.
                equipmentList.RemoveRange(0, equipment.Length);
            }
        }
        dropUI.SetDropData(item, equipment);
    }
    /// <summary>
    /// Totals per type for the next animation. Each AddAnimate call rebuilds it, and ShowAnimateUI
    /// hands it off and sets it to null.
    /// </summary>
    public Dictionary<int, int> aniMap;
    private DropAnimateUI animateUI;
    /// <summary>
    /// Merges the parallel arrays into aniMap, summing amounts that share a type and dropping
    /// non-positive types or amounts. For example, types [Gold, Gold, 0] with amounts [10, 5, 7]
    /// become one Gold entry of 15. num must be at least as long as ntype.
    /// </summary>
    public void AddAnimate(int[] ntype, int[] num)
    {
        aniMap = new Dictionary<int, int>();
        for (int i = 0; i < ntype.Length; i++)
        {
            int key = (int)ntype[i];
            int incNum = num[i];
            if (key <= 0 || incNum <= 0)
            {
                continue;
            }
            if (aniMap.ContainsKey(ntype[i]))
            {
                aniMap[key] += incNum;
            }
            else
            {
                aniMap[key] = incNum;
            }
        }
        ShowAnimateUI();
    }

    public void ShowAnimateUI()
    {
        // No popup is created when every delta was zero or negative.
        if (aniMap.Count == 0)
        {
            return;
        }

        DropAnimateUI animate = UIBase.CreateUI<DropAnimateUI>("Prefabs/UI/DropAnimateUI");
        // The map object is handed to the popup and the field is cleared, so a later AddAnimate
        // builds a new map instead of altering the one on screen.
        animate.aniMap = aniMap;
        animate.OnGetRandomNumber += GetRandomNum;
        aniMap = null;
    }

    /// <summary>
    /// Answers the popup's random-number request with num values from System.Random.Next(minValue,
    /// maxValue), where maxValue is exclusive. The seed is the current tick count truncated to int.
    /// Each draw passes through GetNum, which redraws on a match; unfilled slots hold 0, so a draw
    /// of 0 also triggers a redraw.
    /// </summary>
    public int[] GetRandomNum(int num, int minValue, int maxValue)
    {
        System.Random r = new System.Random((int)DateTime.Now.Ticks);
        int[] numArr = new int[num];
        int tmp = 0;
        for (int i = 0; i <= num - 1; i++)
        {
            tmp = r.Next(minValue, maxValue);
            numArr[i] = GetNum(numArr, tmp, minValue, maxValue, r);

        }
        return numArr;
    }

    /// <summary>
    /// Scans the array for tmp. On a match, tmp is redrawn from the same generator and the scan
    /// continues with the new value, which is what this method returns.
    /// </summary>
    int GetNum(int[] arrNum, int tmp, int minValue, int maxValue, System.Random ra)
    {
        for (int j = 0; j <= arrNum.Length - 1; j++)
        {
            if (arrNum[j] == tmp)
            {
                tmp = ra.Next(minValue, maxValue);
                GetNum(arrNum, tmp, minValue, maxValue, ra);
            }
        }
        return tmp;
    }
}
