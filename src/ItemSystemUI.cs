/*
 * Runs the inventory window: one tab per ItemType, each split into pages of prePageNum slots shown
 * as pooled ItemBar nodes. SetItemData must be called before Start, which reads itemData and keeps
 * its items and soldMap dictionaries as shared references. In normal mode a bar click opens the
 * tip named by the item's goods config; the sell button toggles a batch mode where clicks mark
 * bars, and a second press raises OnSoldClick with per-uid counts. When a sale or use completes,
 * the event methods lower counts, drop emptied items from itemData and rebuild the page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
/// <summary>
/// Inspector-editable pressed and unpressed visuals for one tab; index 6 of tabButton serves as the
/// sell toggle.
/// </summary>
[Serializable]
public class tabButton
{
    public Transform parnetNode;
    public Transform press;
    public Transform unpress;
}
/// <summary>
/// A page arrow whose collider and enable/disable visuals SetPageButtonEnable switches together;
/// index 0 is up and 1 is down.
/// </summary>
[Serializable]
public class pageButton
{
    public BoxCollider boxCollider;
    public GameObject enable;
    public GameObject disable;
}
public class ItemSystemUI : UIBase
{
    public tabButton[] tabButton;
    public pageButton[] pageButton;
    public UILabel pageLable;
    public UILabel lbgirdNum;
    public UITable tableNode;
    public Transform itemBar;
    /// <summary>
    /// Receives the uid-to-count map for a batch sale; OnSold raises it through SoldCurItem.
    /// </summary>
    public delegate void OnReqSoldItem(Dictionary<int, int> soldMap);
    public event OnReqSoldItem OnSoldClick;
    SpawnPool itemPool;
    /// <summary>
    /// Slots per page passed to itemData.InitPageData.
    /// </summary>
    public int prePageNum = 21;
    private int curTabindex = 0;
    /// <summary>
    /// Last id handed to an ItemBar on the current page; -1 after ClearCurItem, so the first bar
    /// spawned gets 0.
    /// </summary>
    private int id = -1;
    /// <summary>
    /// Presses of the sell button since the last reset; an odd count enters sell mode, an even
    /// count sends the sale.
    /// </summary>
    private int clickSoldNum = 0;
    /// <summary>
    /// Page numbers start at 1 and are shown as curPage/allPageNum.
    /// </summary>
    private int curPage = 1;
    private int allPageNum;
    //玩家道具信息
    private ItemData itemData;
    private SynthesisTips synhesisTips;
    private ItemBaseInfoTips itembaseTips;
    private ItemCareerInfoTip itemCareerTips;
    private ItemAllInfoTip itemAllTips;
    private ItemNumInfoTip itemNumTips;
    private EquipMentInfoTip equipmentTip;
    /// <summary>
    /// Last tip shown, closed on tab change or by CloseTips.
    /// </summary>
    private ItemTips curTips;
    /// <summary>
    /// Replaced in initData by itemData.items, so count changes made here change itemData too.
    /// </summary>
    Dictionary<int, ItemBase> items = new Dictionary<int, ItemBase>();
    /// <summary>
    /// Replaced in initData by itemData.soldMap; emptied after every completed sale or cancel.
    /// </summary>
    Dictionary<int, int> soldmap = new Dictionary<int, int>();
    /// <summary>
    /// Bars of the current page grouped by item uid, since one item can fill several slots.
    /// </summary>
    Dictionary<int, List<ItemBar>> itemBars = new Dictionary<int, List<ItemBar>>();
    /// <summary>
    /// Spawned nodes of the current page, returned to itemPool by ClearCurItem.
    /// </summary>
    List<Transform> curItemNode = new List<Transform>();
    /// <summary>
    /// Bars marked in sell mode, in click order.
    /// </summary>
    List<ItemBar> removelist = new List<ItemBar>();
    private ModeState curMode = ModeState.Normal;
	/// <summary>
	/// Bars of the current page, reordered by SortTableNode for the table.
	/// </summary>
	List<ItemBar> curbar = new List<ItemBar> ();
    void Start()
    {
        base.Start();
        initData();
       InitUI();
    }

    public void SetItemData(ItemData data)
    {
        itemData = data;
    }

    public void SetSynButtonVisible(int op, bool bshow)
    {
        if (synhesisTips)
        {
            synhesisTips.SetButtonVisible(op, bshow);
        }
    }

    //出售完成调用
    public void OnSellItemEvent()
    {
        // SingleSold reconciles the counts listed in soldmap; BatchSold reconciles the whole bars
        // in removelist.
        if (itemData.soldState == SoldState.SingleSold)
        {
            foreach (var item in soldmap)
            {
                int uid = item.Key;
                int soldNum = item.Value;
                List<ItemBar> curbar = null;
                itemBars.TryGetValue(uid, out curbar);
                if (items.ContainsKey(uid) && curbar != null)
                {
                    int num = items[uid].num;
                    items[uid].num -= soldNum;
                    // A stack above 99 is treated as spread over several bars, so the sold count
                    // is carried from bar to bar: with bars of 99 and 50 and 120 sold, the first
                    // gives sa = -21, the carry becomes 21, and the second bar shows 29.
                    if (num > 99)
                    {
                        for (int i = 0; i < curbar.Count; i++)
                        {
                            var itembar = curbar[i];
                            var sum = itembar.itemNum;
                            var sa = sum - soldNum;
                            if (sa > 0)
                            {
                                itembar.num.text = sa.ToString();
                                break;
                            }
                            else if (sa == 0)
                            {
                                break;
                            }
                            else
                            {
                                soldNum = Math.Abs(sa);
                            }
                        }
                        // The item leaves itemData only when its count reaches exactly zero.
                        if (items[uid].num == 0)
                        {
                            itemData.RemoveItem(uid);
                        }
                    }
                    else
                    {
                        if (items[uid].num == 0)
                        {
                            itemData.RemoveItem(uid);
                        }
                        else
                        {
                            curbar[0].num.text = items[uid].num.ToString();
                        }
                    }
                }
            }
        }
        else if (itemData.soldState == SoldState.BatchSold)
        {
            // Each marked bar is sold whole: its itemNum is subtracted and it leaves the itemBars
            // list for its uid.
            foreach (var removeitem in removelist)
            {
                removeitem.back.spriteName = "ui_back_biankuang";
                int uid = removeitem.uid;
                if (itemBars.ContainsKey(uid))
                {
                    itemBars[uid].Remove(removeitem);
                }
                if (items.ContainsKey(uid))
                {
                    items[uid].num -= removeitem.itemNum;
                }
                if (items.ContainsKey(uid) && items[uid].num == 0)
                {
                    itemData.RemoveItem(uid);
                }
            }
        }
        // Both collections are emptied before the page is rebuilt, so the next sale starts with no
        // selection.
        removelist.Clear();
        soldmap.Clear();
        RefreshPackage(curTabindex);
        SetGirdlabel(itemData.GetGirdNum());
    }
    //使用道具回掉方法
    public void OnUseItemEvent(int uid, int usenum, int allNum)
    {

        // A zero use, or a uid with no bar on the current page, returns before any redraw.
        if (usenum == 0)
        {
            return;
        }
        List<ItemBar> curbar = null;
        itemBars.TryGetValue(uid, out curbar);
        if (curbar == null)
        {
            return;
        }
        int soldNum = usenum;
        // Stacks above 99 use the same carry walk as OnSellItemEvent; otherwise the remainder goes
        // on the first bar, e.g. 10 used out of 30 shows 20, and nothing is written when it
        // reaches zero.
        if (allNum > 99)
        {
            for (int i = 0; i < curbar.Count; i++)
            {
                var itembar = curbar[i];
                var sum = itembar.itemNum;
                var sa = sum - soldNum;
                if (sa > 0)
                {
                    itembar.num.text = sa.ToString();
                    break;
                }
                else if (sa == 0)
                {
                    break;
                }
                else
                {
                    soldNum = Math.Abs(sa);
                }
            }
        }
        else
        {
            allNum -= soldNum;
            if (allNum > 0)
            {
                curbar[0].num.text = allNum.ToString();
            }
        }
        // The page is then rebuilt from itemData, replacing these bars.
        RefreshPackage(curTabindex);
        SetGirdlabel(itemData.GetGirdNum());
    }

    /// <summary>
    /// Cancels a batch selection: marked bars get their quality colour and the ui_back_biankuang
    /// sprite back, then the page is rebuilt.
    /// </summary>
    public void RefreshUI()
    {
        foreach (var item in removelist)
        {
            ItemBase ib = null;
            if (items.TryGetValue(item.uid, out ib))
            {
                item.back.color = QualityColor.GetEquipColor(ib.quality);
                item.back.spriteName = "ui_back_biankuang";
            }
        }
        removelist.Clear();
        soldmap.Clear();
        RefreshPackage(curTabindex);
    }

    /// <summary>
    /// itemPool stays null when no pool named itemPool exists.
    /// </summary>
    void initData()
    {
        soldmap = itemData.soldMap;
        PoolManager.Pools.TryGetValue("itemPool", out itemPool);
        items = itemData.items;
    }

    /// <summary>
    /// Opens on tab 0 and page 1 with every other tab and the sell button (6) unpressed, and hooks
    /// SortTableNode into the table's custom sort.
    /// </summary>
    void InitUI()
    {
        RefreshPackage(0);
        SetGirdlabel(itemData.GetGirdNum());
        SetBtnHlightState(0);
        SetBtnNormalState(1);
        SetBtnNormalState(2);
        SetBtnNormalState(3);
        SetBtnNormalState(4);
        SetBtnNormalState(5);
        SetBtnNormalState(6);
        tableNode.CallSort+=new UITable.CustomSort(SortTableNode);
    }

	/// <summary>
	/// Sorts the current page's bars with SortItemBar and returns their transforms in that order
	/// for tableNode.
	/// </summary>
	List<Transform> SortTableNode()
	{
		List<Transform> sortlist=new List<Transform>();
        curbar.Sort(SortItemBar);
		foreach(var b in curbar)
		{
			sortlist.Add(b.transform);
		}

		return sortlist;
	}

    //背包排序
	int SortItemBar(ItemBar left,ItemBar right)
    {
       // Order: higher quality first, then higher goodId, then smaller bar count, then unbound
       // before bound; bars of equal quality and goodId holding 5 and 20 put the 5 first. Returns
       // 0 when either uid is missing from itemData.items.
       ItemBase leftitem=null;
       ItemBase rightitem=null;
	   if(!itemData.items.TryGetValue(left.uid,out leftitem))
       {
          return 0;
       }
       if(!itemData.items.TryGetValue(right.uid,out rightitem))
       {
          return 0;
       }
       int qualityCompare=rightitem.quality.CompareTo(leftitem.quality);
       if(qualityCompare!=0)
       {
          return qualityCompare;
       }
       else
       {
          int goodIdCompare=rightitem.goodId.CompareTo(leftitem.goodId);
          if(goodIdCompare!=0)
          {
            return goodIdCompare;
          }
          else
          {
            var leftnum=left.itemNum;
            var rightnum=right.itemNum;
            int numcompare=leftnum.CompareTo(rightnum);
            if(numcompare==0)
            {
              // Unbound maps to -1 and bound to 1, so the ascending comparison puts unbound first.
              int bindLeft=leftitem.isBind?1:-1;
              int bindRight=rightitem.isBind?1:-1;
              return bindLeft.CompareTo(bindRight);
            }
            else
            {
              return numcompare;
            }
           
          }
       }
    }

    /// <summary>
    /// Shows page `page` of tab `id` cast to ItemType: clears the old bars, picks that type's page
    /// dictionary, sets the arrows and label, and spawns one bar per GirdData entry.
    /// </summary>
    void SetCurItem(int id, int page)
    {
        ItemType type = (ItemType)id;
        List<GirdData> curPageItem = null;
        ClearCurItem();
        if (type == ItemType.ItemEquipMent)
        {
            itemData.equipMentPageItem.TryGetValue(page, out curPageItem);
            allPageNum = itemData.equipMentPageItem.Count;
            // When the requested page is past the end and pages exist, curPage is clamped: with 3
            // pages and page 5 asked, curPage becomes 2; with 1 page it becomes 1.
            if (page > allPageNum && allPageNum > 0)
            {
                curPage = allPageNum == 1 ? 1 : allPageNum - 1;
                curPageItem = itemData.equipMentPageItem[curPage];
            }
        }
        else if (type == ItemType.ItemStone)
        {
            itemData.stonePageItem.TryGetValue(page, out curPageItem);
            allPageNum = itemData.stonePageItem.Count;
            if (page > allPageNum && allPageNum > 0)
            {
                curPage = allPageNum == 1 ? 1 : allPageNum - 1;
                curPageItem = itemData.stonePageItem[curPage];
            }
        }
        else if (type == ItemType.ItemSkill)
        {

            itemData.skillPageItem.TryGetValue(page, out curPageItem);
            allPageNum = itemData.skillPageItem.Count;
            if (page > allPageNum && allPageNum > 0)
            {
                curPage = allPageNum == 1 ? 1 : allPageNum - 1;
                curPageItem = itemData.skillPageItem[curPage];
            }
        }
        else if (type == ItemType.ItemFormat)
        {
            itemData.formatPageItem.TryGetValue(page, out curPageItem);
            allPageNum = itemData.formatPageItem.Count;
            if (page > allPageNum && allPageNum > 0)
            {
                curPage = allPageNum == 1 ? 1 : allPageNum - 1;
                curPageItem = itemData.formatPageItem[curPage];
            }
        }
        else if (type == ItemType.ItemNormal)
        {
            itemData.normalPageItem.TryGetValue(page, out curPageItem);
            allPageNum = itemData.normalPageItem.Count;
            if (page > allPageNum && allPageNum > 0)
            {
                curPage = allPageNum == 1 ? 1 : allPageNum - 1;
                curPageItem = itemData.normalPageItem[curPage];
            }
        }
        else if(type == ItemType.ItemFragment)
        {
            itemData.fragmenPageItem.TryGetValue(page, out curPageItem);
            allPageNum = itemData.fragmenPageItem.Count;
            if (page > allPageNum && allPageNum > 0)
            {
                curPage = allPageNum == 1 ? 1 : allPageNum - 1;
                curPageItem = itemData.fragmenPageItem[curPage];
            }
        }
        // Indices into pageButton.
        int upPageButtonIndex = 0;
        int downPageButtonIndex = 1;
        // An empty tab shows 0/0 with both arrows off and spawns nothing.
        if (curPageItem == null || curPageItem.Count == 0 || allPageNum == 0)
        {
            SetPageLable(0, 0);
            SetPageButtonEnable(upPageButtonIndex, false);
            SetPageButtonEnable(downPageButtonIndex, false);
            return;
        }
        // On the last page only up is enabled when there are several pages; a single page disables
        // both.
        if (curPage == allPageNum)
        {
            if (allPageNum > 1)
            {
                SetPageButtonEnable(downPageButtonIndex, false);
                SetPageButtonEnable(upPageButtonIndex, true);
            }
            else
            {
                SetPageButtonEnable(upPageButtonIndex, false);
                SetPageButtonEnable(downPageButtonIndex, false);
            }
        }
        else if (curPage < allPageNum)
        {
            // Earlier pages always allow down; up is allowed from page 2 on.
            if (curPage == 1)
            {
                SetPageButtonEnable(upPageButtonIndex, false);
                SetPageButtonEnable(downPageButtonIndex, true);
            }
            else
            {
                SetPageButtonEnable(upPageButtonIndex, true);
                SetPageButtonEnable(downPageButtonIndex, true);
            }

        }
        SetPageLable(curPage, allPageNum);
		// Refilled only after the empty-page check, in page order, for SortTableNode.
		curbar.Clear();
        for (int i = 0; i < curPageItem.Count; i++)
        {
            ItemBase item = curPageItem[i].item;
            int num = curPageItem[i].num;
            int uid = item.uId;

            Transform node = null;
            ItemBar itembar = null;
            SetItemNode(ref node, ref itembar, item, num);
            curItemNode.Add(node);
            NGUITools.MaskAsChanaged(node);
            List<ItemBar> curItemBarlist = null;
			curbar.Add(itembar);
            // Slots of one uid share a list, so counts can be carried across them later.
            if (itemBars.TryGetValue(uid, out curItemBarlist))
            {
                curItemBarlist.Add(itembar);
            }
            else
            {
                curItemBarlist = new List<ItemBar>();
                curItemBarlist.Add(itembar);
                itemBars.Add(uid, curItemBarlist);
            }
        }
       // Lays out the spawned bars; SortTableNode was registered on the table's CallSort in
       // InitUI.
       tableNode.Reposition();
    }

    /// <summary>
    /// Tab click: switches tab and leaves sell mode with the selection dropped.
    /// </summary>
    void OnButtonClick(object e)
    {
        int id = (int)e;
        SetItem(id);
        ResetSoldBatch();
        curMode = ModeState.Normal;
        clickSoldNum = 0;
    }

    /// <summary>
    /// Empties the selection and returns the sell button and mode to normal; bar visuals are not
    /// touched here.
    /// </summary>
    void ResetSoldBatch()
    {
        removelist.Clear();
        SetBtnNormalState(6);
        curMode = ModeState.Normal;
        clickSoldNum = 0;
    }

    /// <summary>
    /// Spawns one bar from itemPool under tableNode and fills it; its id, taken from the running
    /// counter, is also the value its button proxy passes to OnClickItem.
    /// </summary>
    void SetItemNode(ref Transform node, ref ItemBar itembar, ItemBase item, int num)
    {
        id++;
        int uid = item.uId;
        StringBuilder s = new StringBuilder();
        node = itemPool.Spawn(itemBar);
        UnGfx.Attach(tableNode.transform, node);
        itembar = node.GetComponent<ItemBar>();
        string iconPath = item.icon;
        UIButtonIntProxy button = node.GetComponent<UIButtonIntProxy>();
        button.target = this.gameObject;
        button.functionName = "OnClickItem";
        button.data = id;
        itembar.id = id;
        itembar.uid = uid;
        itembar.back.color = QualityColor.GetEquipColor(item.quality);
        SetUITexIcon(itembar.txtIcon, iconPath);
        itembar.num.text = num.ToString();
        itembar.itemNum = num;
        itembar.back.spriteName = "ui_back";
        // The quality colour code opens the name and "[-]" closes it after the line break.
        s.Append(QualityColor.colors[(int)item.quality]);
        s.Append(item.name);
        s.Append("\n[-]");
        itembar.itemname.text = s.ToString();
        node.gameObject.name = "item" + id.ToString();
        // Equipment hides the count label; the lock icon shows for bound items.
        bool isActive = item.baseType == ItemBaseType.EquipmentItem ? false : true;
        NGUITools.SetActive(itembar.num.gameObject, isActive);
        NGUITools.SetActive(itembar.iconLock.gameObject, item.isBind);
    }
	//设置当前界面
    private void SetItem(int id)
    {
        // Clicking the current tab or an index past tabButton does nothing.
        if (!SetTabButtonState(id))
        {
            return;
        }
        // A new tab always starts on page 1.
        curPage = 1;
        RefreshPackage(curTabindex);
    }

    private void RefreshPackage(int id)
    {
        ItemType type = (ItemType)id;
        // Page data is recomputed on every call, so counts changed in itemData show up after it.
        itemData.InitPageData(type, prePageNum);
        SetCurItem(id, curPage);
    }

    /// <summary>
    /// Redraws the slot counter and current tab after itemData changes.
    /// </summary>
    public void RefreshCurItem()
    {
        SetGirdlabel(itemData.GetGirdNum());
        RefreshPackage(curTabindex);
    }

    /// <summary>
    /// Returns every spawned node to the pool and forgets the uid grouping; ids restart at 0 on the
    /// next spawn.
    /// </summary>
    void ClearCurItem()
    {
        foreach (Transform go in curItemNode)
        {
            itemPool.Despawn(go);
        }
        itemBars.Clear();
        curItemNode.Clear();
        id = -1;
    }

    bool SetTabButtonState(int id)
    {
        //点击相同的情况
        if (id == curTabindex || id >= tabButton.Length)
        {
            return false;
        }
        // Switching tabs closes whichever tip is open.
        if (curTips)
        {
            curTips.Close();
        }
        SetBtnNormalState(curTabindex);
        SetBtnHlightState(id);
        curTabindex = id;
        return true;
    }

    void SetBtnNormalState(int id)
    {
        tabButton[id].press.gameObject.SetActive(false);
        tabButton[id].unpress.gameObject.SetActive(true);
    }

    void SetBtnHlightState(int id)
    {
        tabButton[id].press.gameObject.SetActive(true);
        tabButton[id].unpress.gameObject.SetActive(false);
    }
    //出售当前道具，发送出售请求
    void SoldCurItem()
    {
        // Nothing is sent when no bar is marked.
        if (removelist.Count == 0)
        {
            return;
        }
        foreach (var s in removelist)
        {
            // The amount is read back from each bar's label, and bars of one uid add up: labels 99
            // and 20 give 119.
            int num = int.Parse(s.num.text);
            int uid = s.uid;
            if (soldmap.ContainsKey(uid))
            {
                soldmap[uid] += num;
            }
            else
            {
                soldmap.Add(uid, num);
            }
        }
        // Invoked without a null check, so a subscriber must be attached before batch selling.
        OnSoldClick(soldmap);
    }

    void OnSold()
    {
        // First press enters sell mode; the second sends the marked bars and returns to normal,
        // setting soldState to BatchSold for OnSellItemEvent.
        clickSoldNum += 1;
        if ((clickSoldNum % 2) == 0)
        {
            SetBtnNormalState(6);
            SoldCurItem();
            clickSoldNum = 0;
            curMode = ModeState.Normal;
            itemData.soldState = SoldState.BatchSold;
        }
        else
        {
            SetBtnHlightState(6);
            curMode = ModeState.Sold;
        }
    }

    /// <summary>
    /// The id comes from the bar's button proxy; the current mode decides whether the click opens a
    /// tip or toggles a mark.
    /// </summary>
    void OnClickItem(int id)
    {
        if (curMode == ModeState.Normal)
        {
            HandleNormalState(id);
        }
        else if (curMode == ModeState.Sold)
        {
            HandleSoldState(id);
        }
    }
    //出售状态
    void HandleSoldState(int id)
    {
        ItemBar itembar = GetItemBar(id);
        if (itembar == null)
        {
            return;
        }
        // The sprite name records selection: "ui_back" is unmarked, "ui_back_press" is marked with
        // a white tint.
        bool flag = itembar.back.spriteName == "ui_back";
        if (flag)
        {
            itembar.back.spriteName = "ui_back_press";
            itembar.back.color = Color.white;
            removelist.Add(itembar);
        }
        else
        {
            itembar.back.spriteName = "ui_back";
            itembar.back.color = QualityColor.GetEquipColor(items[itembar.uid].quality);
            removelist.Remove(itembar);
        }

    }
    //操作状态
    void HandleNormalState(int id)
    {
        ItemBar itembar = GetItemBar(id);
        if (itembar == null)
        {
            return;
        }
        //防止，没有该Item
        if (!items.ContainsKey(itembar.uid))
        {
            return;
        }
        // The count is this bar's own slot count, not the item's total.
        int num = itembar.itemNum;
        ItemBase item = items[itembar.uid];
        // The goods config entry for the item's goodId decides which tip opens.
        Goods goods = UnGfx.GetMapValue(itemData.goodsConfig, item.goodId);
        TipsType tipType = (TipsType)goods.tipsType;
        if (tipType == TipsType.CareerInfo)
        {
            // CareerInfo goods must be skill book wrappers and AllInfo goods consumable wrappers,
            // or the casts throw.
            SkillBookItemWrap book = (SkillBookItemWrap)item;
            ShowCareerInfoTips(item, book.career, true);
        }
        else if (tipType == TipsType.NumInfo)
        {
            ShowNumInfoTips(item, num, true);
        }
        else if (tipType == TipsType.AllInfo)
        {
            ConsumeCommonItemWrap cosItem = (ConsumeCommonItemWrap)item;
            ShowAllInfoTips(item, num, cosItem.career, true);
        }
        else if (tipType == TipsType.OnlyInfo)
        {
            ShowBaseInfoTips(item, true);
        }
        else if (tipType == TipsType.UnOnlyInfo)
        {
            ShowBaseInfoTips(item, false);
        }
        else if (tipType == TipsType.UnNumInfo)
        {
            ShowNumInfoTips(item, num, false);
        }
        else if (tipType == TipsType.EquipMentInfo)
        {
            ShowEquipMentInfoTips(item);
        }
        else if (tipType == TipsType.Synthesis)
        {
            ShowSynthesisInfoTips(item, num);
        }
    }

    /// <summary>
    /// Each tip panel is created on first use and reused afterwards; curTips tracks the one shown
    /// last.
    /// </summary>
    void ShowSynthesisInfoTips(ItemBase item, int num)
    {
        if (synhesisTips == null)
        {
            synhesisTips = UIBase.CreateUI<SynthesisTips>("Prefabs/UI/SynthesisTips");
        }
        synhesisTips.item = item;
        synhesisTips.itemNum = num;
        synhesisTips.InitUI(true);
        curTips = synhesisTips;
    }
    
    //只显示基本信息
    void ShowBaseInfoTips(ItemBase item, bool use)
    {
        if (itembaseTips == null)
        {
            itembaseTips = UIBase.CreateUI<ItemBaseInfoTips>("Prefabs/UI/ItemBaseInfoTips");
        }
        itembaseTips.item = item;
        itembaseTips.InitUI(use);
        curTips = itembaseTips;
    }
    
    void ShowCareerInfoTips(ItemBase item, int careerId, bool use)
    {
        if (itemCareerTips == null)
        {
            itemCareerTips = UIBase.CreateUI<ItemCareerInfoTip>("Prefabs/UI/ItemCareerInfoTips");
        }
        itemCareerTips.item = item;
        itemCareerTips.careerId = careerId;
        itemCareerTips.InitUI(use);
        // The closed handler closes any player selection panel the tip opened.
        itemCareerTips.OnUIClosed+=new OnUIClose(OnCareerTipsClosed);
        curTips = itemCareerTips;

    }

    void OnCareerTipsClosed(UIBase ui)
    {
      if(itemCareerTips)
      {
        itemCareerTips.CloseSelectUI();
      }
    }

    void ShowNumInfoTips(ItemBase item, int num, bool use)
    {
        if (itemNumTips == null)
        {
            itemNumTips = UIBase.CreateUI<ItemNumInfoTip>("Prefabs/UI/ItemNumInfoTips");
        }
        itemNumTips.item = item;
        itemNumTips.itemNum = num;
        itemNumTips.InitUI(use);
        curTips = itemNumTips;

    }

    void ShowAllInfoTips(ItemBase item, int num, int careerId, bool use)
    {
        if (itemAllTips == null)
        {
            itemAllTips = UIBase.CreateUI<ItemAllInfoTip>("Prefabs/UI/ItemAllInfoTips");
        }
        itemAllTips.item = item;
        itemAllTips.itemNum = num;
        itemAllTips.careerId = careerId;
        itemAllTips.InitUI(use);
        itemAllTips.OnUIClosed+=new OnUIClose(OnCloseAllTips);
        curTips = itemAllTips;
    }
    
    void OnCloseAllTips(UIBase ui)
    {
      if(itemAllTips)
      {
        itemAllTips.CloseSelectUI();
      }
    }

    void ShowEquipMentInfoTips(ItemBase item)
    {
        if (equipmentTip == null)
        {
            equipmentTip = UIBase.CreateUI<EquipMentInfoTip>("Prefabs/UI/EquipMentInfoTips");
        }
        equipmentTip.item = item;
        // Equipment tips always open with the action disabled.
        equipmentTip.InitUI(false);
        curTips = equipmentTip;
    }

    public void CloseTips()
    {
        if (curTips)
        {
            curTips.Close();
        }
    }

    /// <summary>
    /// Searches every uid list for the bar with this id; returns null when none matches.
    /// </summary>
    ItemBar GetItemBar(int id)
    {
        foreach (var curbarlist in itemBars)
        {
            List<ItemBar> list = curbarlist.Value;
            ItemBar itembar = list.Find(p => p.id == id);
            if (itembar != null)
            {
                return itembar;
            }
        }
        return null;
    }

    void OnDownPage()
    {
        // Stops at the last page; otherwise drops any batch selection before the bars are
        // respawned.
        if (curPage == allPageNum)
        {
            return;
        }
        ResetSoldBatch();
        curPage += 1;
        SetCurItem(curTabindex, curPage);
    }

    void OnUpPage()
    {
        // Stops at page 1, with the same reset as OnDownPage.
        if (curPage == 1)
        {
            return;
        }
        ResetSoldBatch();
        curPage -= 1;
        SetCurItem(curTabindex, curPage);
    }

    /// <summary>
    /// Disabling the collider blocks clicks while the disable visual replaces the enable one.
    /// </summary>
    void SetPageButtonEnable(int id, bool enable)
    {
        pageButton[id].boxCollider.enabled = enable;
        NGUITools.SetActive(pageButton[id].disable, !enable);
        NGUITools.SetActive(pageButton[id].enable, enable);
    }

    void SetPageLable(int curPage, int allPageNum)
    {
        StringBuilder s = new StringBuilder();
        s.Append(curPage.ToString());
        s.Append("/");
        s.Append(allPageNum.ToString());
        pageLable.text = s.ToString();
    }
    /// <summary>
    /// Shows used slots over itemData.maxGird, e.g. 35/100.
    /// </summary>
    public void SetGirdlabel(int girdNum)
    {
        StringBuilder s = new StringBuilder();
        s.Append(girdNum.ToString());
        s.Append("/");
        s.Append(itemData.maxGird.ToString());
        lbgirdNum.text = s.ToString();
    }
}
