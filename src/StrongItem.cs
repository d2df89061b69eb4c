/*
 * Drives an equipment-strengthening panel. It gathers every entry from the two equipment maps into
 * curEquips, sorts them and shows them nine per page as pooled GoodsTrough items, while the chosen
 * item sits apart in a detail area with its current and next property values and silver cost.
 * Choosing goes through a FrontWindowsEquipt tip whose OnShowEquipTip callback is Ready, which
 * takes the chosen item out of the list and puts any previous choice back in. Paging and request
 * status live in EquipTempData.TempData (strCurPage, waitStr, retentionStrUid, strEquipUid), so
 * they outlast the panel itself. InitBase must run before InitStrongItem because it creates the
 * lists and finds the pool; a request leaves through OnStrong and its result returns through
 * RspStongEvent.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class StrongItem : UIBase
{
    /// <summary>
    /// Raised by OnStrengthen with the current item's uid, 1 or 0 for withLuck depending on
    /// useLuckey, and the chosen stone and luckey items in data.
    /// </summary>
    public delegate void OnStrongHandler(int uid,int withLuck, StrongItemData data);
    public OnStrongHandler OnStrong;
    public UILabel stoneNum;
    public UILabel luckeyNum;
    public UITexture stoneIcon;
    public UITexture luckeyIcon;
    public UITexture equiptIcon;
    public UILabel equiptName;
    public UILabel actorName;
    private SpawnPool pool;
    public UITable tableJs;
    public UIButtonIntProxy btnMsg;
    public UILabel silver;
    public UILabel level;
    public UISprite uiSure;
    public UILabel currentSilver;
    public UIPanel listPanel;
    public UILabel nextLevel;
    public UILabel currentPy;
    public UILabel nextPy;
    public UISlicedSprite upBack;
    public UISprite upFont;
    public UISlicedSprite downBack;
    public UISprite downFont;
    public Collider btnUp;
    public Collider btnDown;
    public UILabel lblPage;
    public UISprite spriteDec;
    public UISprite spriteFont;
    public Collider btnBox;
    public FrontWindowsEquipt windowsJs;

    private EquipmentItemWrap currentItem;
    private List<GoodsTrough> goodsTroughs;
    private List<EquipmentItemWrap> curEquips;
    /// <summary>
    /// Items per page; ShowCurrentPage, the page-label methods and OnDown all divide or multiply by
    /// this.
    /// </summary>
    private int maxItemCount = 9;
    private FunctionCommonItemWrap stone;
    private FunctionCommonItemWrap bStone;
    private FunctionCommonItemWrap luckey;
    private FunctionCommonItemWrap bLuckey;
    private int stoneCount;
    private int luckeyCount;
    public Dictionary<int, int> silverLevelMap;
    /// <summary>
    /// Toggled by OnClickLuckey; when true, Verificate requires a nonzero luckeyCount and
    /// OnStrengthen passes withLuck 1.
    /// </summary>
    private bool useLuckey;

    private List<Transform> ch;
    private Transform goodItemTran;
    /// <summary>
    /// back holds uiSure's starting position; hide keeps its x and z but sets y to 65536, and
    /// uiSure is moved there while useLuckey is false.
    /// </summary>
    private Vector3 back;
    private Vector3 hide;


    private void Start()
    {
        base.Start();
        InitBase();
        InitStrongItem();
    }

    public void InitBase()
    {
        // When the StrongPool pool is missing the method returns early, so ch, curEquips and
        // goodsTroughs stay unset.
        if (!PoolManager.Pools.TryGetValue("StrongPool", out pool))
        {
            Debugger.LogError("can't find the Spawn Pool!");
            return;
        }
        goodItemTran = pool.prefabs["GoodsItem"].transform;
        back = uiSure.transform.position;
        hide = new Vector3(back.x, 65536, back.z);
        uiSure.transform.position = hide;
        uiSure.MarkAsChanged();
        // The table gets its child order from SetTableChildren on each sort, so layout follows the
        // trough order produced there.
        tableJs.CallSort += SetTableChildren;
        ch = new List<Transform>();
        curEquips = new List<EquipmentItemWrap>();
        goodsTroughs = new List<GoodsTrough>();
    }

    private List<Transform> SetTableChildren()
    {
        // ch is one list reused across calls, cleared and refilled from goodsTroughs after they
        // are sorted.
        goodsTroughs.Sort(EquipCommon.CompareEquiptByLevQty);
        ch.Clear();
        foreach (GoodsTrough gt in goodsTroughs)
        {
            ch.Add(gt.obj.transform);
        }
        return ch;
    }

    /// <summary>
    /// Order matters: the view and counts are reset first, curEquips is emptied before being
    /// refilled, the page is drawn, and only then is a pending or retained selection applied
    /// through Ready.
    /// </summary>
    public void InitStrongItem()
    {
        InitView();
        InitFuncItem();
        InitNum();
        ClearItem();
        CreateEquiptItems();
        ShowCurrentPage();
        SetWaitNet();
        SetRetention();
    }

    private void SetRetention()
    {
        // Reselects the last item clicked in OnClickGoods, but only when no request is pending;
        // with waitStr set, SetWaitNet has already selected strEquipUid.
        if (!EquipTempData.TempData.waitStr && EquipTempData.TempData.retentionStrUid > 0)
        {
            EquipmentItemWrap item = null;
            EquipmentData.Data.equipmentMap.TryGetValue(EquipTempData.TempData.retentionStrUid,out item);
            if (item == null)
            {
                EquipmentData.Data.equiptedMap.TryGetValue(EquipTempData.TempData.retentionStrUid, out item);
            }
            if (item != null)
            {
                Ready(item);
            }
        }
    }
    private void SetWaitNet()
    {
        // While a request is pending the item it was made for is reselected, and the strengthen
        // button is greyed with its collider disabled until RspStongEvent turns them back on.
        if (EquipTempData.TempData.waitStr)
        {
            EquipmentItemWrap item = null;
            EquipmentData.Data.equipmentMap.TryGetValue(EquipTempData.TempData.strEquipUid, out item);
            if (item == null)
            {
                EquipmentData.Data.equiptedMap.TryGetValue(EquipTempData.TempData.strEquipUid, out item);
            }
            if (item != null)
            {
                Ready(item);
            }
            SetGrayColor(spriteDec);
            SetGrayColor(spriteFont);
            btnBox.enabled = false;
        }
    }

    private void InitView()
    {
        currentItem = null;
        equiptIcon.material = null;
        actorName.text = string.Empty;
        equiptName.text = string.Empty;
        level.text = string.Empty;
        nextLevel.text = string.Empty;
        currentPy.text = string.Empty;
        nextPy.text = string.Empty;
        silver.text = string.Empty;
    }

    /// <summary>
    /// Each item id is fetched twice, with true and with false, and InitNum sums both variants;
    /// SetUseItem later picks which one a request consumes.
    /// </summary>
    private void InitFuncItem()
    {
        //stone item 强化石
        bStone = ItemManager.Instance.GetFunItem(4001, true);
        stone = ItemManager.Instance.GetFunItem(4001, false);

        bLuckey = ItemManager.Instance.GetFunItem(4004, true);
        luckey = ItemManager.Instance.GetFunItem(4004, false);
    }

    private void InitNum()
    {
        stoneCount = 0; luckeyCount = 0;
        // Either variant may be null, and a missing one counts as zero.
        stoneCount += stone == null ? 0 : stone.num;
        stoneCount += bStone == null ? 0 : bStone.num;
        luckeyCount += luckey == null ? 0 : luckey.num;
        luckeyCount += bLuckey == null ? 0 : bLuckey.num;

        stoneNum.text = stoneCount.ToString();
        luckeyNum.text = luckeyCount.ToString();

        //银币数量
        currentSilver.text = ActorManager.Instance.Coin.ToString();
    }


    private void CreateEquiptItems()
    {
        // Equipment from equipmentMap and equiptedMap is added together; curEquips must be empty
        // here or entries would appear twice.
        foreach (KeyValuePair<int, EquipmentItemWrap> pair in EquipmentData.Data.equipmentMap)
        {
            curEquips.Add(pair.Value);
        }

        foreach (KeyValuePair<int, EquipmentItemWrap> pair in EquipmentData.Data.equiptedMap)
        {
            curEquips.Add(pair.Value);
        }
        // InitPageData only needs the count, so it can run before the sort; it resets the page to
        // 1 and sets the paging buttons.
        InitPageData();
        curEquips.Sort(EquipCommon.SortByLevQty);
        tableJs.Reposition();
    }

    private void SetEquiptItemWrap(EquipmentItemWrap item)
    {
        // Each trough is spawned from the pool and given a copy of the prefab transform, then
        // filled from the item; the uid becomes the button's data and this object its target.
        GameObject obj = pool.Spawn(goodItemTran).gameObject;
        UnGfx.CopyTransformPRS(obj.transform, goodItemTran);
        GoodsTrough goodsTrough = obj.GetComponent<GoodsTrough>();
        goodsTrough.equiptItem = item;
        SetUITexIcon(goodsTrough.texture, item.icon);
        goodsTrough.lblName.text = item.name;
        goodsTrough.lblName.MakePixelPerfect();
        goodsTrough.uid = item.uId;
        goodsTrough.btnMsg.data = item.uId;
        goodsTrough.btnMsg.target = gameObject;
        goodsTrough.name = "EquipStr" + item.goodId;
        // Level 0 still gets the "+0" text but is hidden with alpha 0.
        if (item.strongLevel > 0)
        {
            goodsTrough.lblLevel.alpha = 1;
            goodsTrough.lblLevel.text = "+" + item.strongLevel;
        }
        else
        {
            goodsTrough.lblLevel.alpha = 0;
            goodsTrough.lblLevel.text = "+" + item.strongLevel;
        }
        goodsTrough.actorName.text = item.player == null ? string.Empty : EquipCommon.GetText(goodsTrough.actorName.font, item.player.actorName);
        goodsTrough.lockSprite.alpha = item.isBind ? 1 : 0;
        EquipCommon.SetQualityColor(goodsTrough);
        goodsTrough.isEquipt = true;
        goodsTrough.table = tableJs;
        goodsTroughs.Add(goodsTrough);
    }

    public void ClearItem()
    {
        curEquips.Clear();
    }

    private void ShowCurrentPage()
    {
        int curPage = EquipTempData.TempData.strCurPage;
        // Upper bound of the page slice: with 20 items, page 2 gives min(18, 20) = 18, so indexes
        // 9 to 17 are shown; page 3 gives min(27, 20) = 20, so indexes 18 and 19.
        int count = (maxItemCount * curPage) > curEquips.Count ? curEquips.Count : (maxItemCount * curPage);
        ResetCurrentPage();
        for (int i = (curPage - 1) * maxItemCount; i < count; i++)
        {
            SetEquiptItemWrap(curEquips[i]);
        }
        tableJs.Reposition();
    }

    /// <summary>
    /// Every spawned trough goes back to the pool before a page is rebuilt, so troughs do not pile
    /// up across page changes.
    /// </summary>
    private void ResetCurrentPage()
    {
        if (goodsTroughs.Count < 0)
        {
            return;
        }
        for (int i = 0; i < goodsTroughs.Count; i++)
        {
            pool.Despawn(goodsTroughs[i].obj.transform);
        }
        goodsTroughs.Clear();
    }

    private void InitPageData()
    {
        upBack.spriteName = "ui_main_button_05_00";
        upFont.spriteName = "ui_main_button_05_shangyiye00";
        btnUp.enabled = false;
        // Up starts disabled on page 1; down is enabled only when there are more than nine items,
        // e.g. 10 items make two pages.
        if (curEquips.Count > maxItemCount)
        {
            downBack.spriteName = "ui_main_button_05";
            downFont.spriteName = "ui_main_button_05_xiayiye";
            btnDown.enabled = true;
        }
        else 
        {
            downBack.spriteName = "ui_main_button_05_00";
            downFont.spriteName = "ui_main_button_05_xiayiye00";
            btnDown.enabled = false;
        }
        EquipTempData.TempData.strCurPage = 1;
        SetPage();
    }

    private void SetPage()
    {
        // Page count is a ceiling division: 20 items gives 20/9+1 = 3 pages, 18 gives 2, and 0
        // gives 0, raised to 1.
        bool residue = curEquips.Count % maxItemCount == 0 ? true : false;
        int page = residue ? curEquips.Count / maxItemCount : curEquips.Count / maxItemCount + 1;
        page = page == 0 ? 1 : page; 
        lblPage.text = string.Format("{0}/{1}",EquipTempData.TempData.strCurPage,page);
    }

    private void SetAddPage()
    {
        bool residue = curEquips.Count % maxItemCount == 0 ? true : false;
        int page = residue ? curEquips.Count / maxItemCount : curEquips.Count / maxItemCount + 1;
        page = page == 0 ? 1 : page;
        // Runs after the list grew by one: at 10 items (10 % 9 == 1) a second page has just
        // appeared, so down is enabled if it was off.
        if (curEquips.Count % maxItemCount == 1 && curEquips.Count > maxItemCount && downBack.spriteName=="ui_main_button_05_00")
        {
            downBack.spriteName = "ui_main_button_05";
            downFont.spriteName = "ui_main_button_05_xiayiye";
            btnDown.enabled = true;
        }
        lblPage.text = string.Format("{0}/{1}", EquipTempData.TempData.strCurPage, page);
    }

    private void SetReducePage()
    {
        bool residue = curEquips.Count % maxItemCount == 0 ? true : false;
        int page = residue ? curEquips.Count / maxItemCount : curEquips.Count / maxItemCount + 1;
        page = page == 0 ? 1 : page;
        // Runs after the list shrank by one: at 9 items the page count falls to 1, so page 2 steps
        // back to page 1, while being on the last page disables down.
        if (curEquips.Count % maxItemCount == 0 && curEquips.Count >= maxItemCount)
        {
            if (EquipTempData.TempData.strCurPage > page)
            {
                EquipTempData.TempData.strCurPage--;
            }
            else if (EquipTempData.TempData.strCurPage == page)
            {
                downBack.spriteName = "ui_main_button_05_00";
                downFont.spriteName = "ui_main_button_05_xiayiye00";
                btnDown.enabled = false;
            }
        }
        if (EquipTempData.TempData.strCurPage == 1)
        {
            upBack.spriteName = "ui_main_button_05_00";
            upFont.spriteName = "ui_main_button_05_shangyiye00";
            btnUp.enabled = false;
        }
        lblPage.text = string.Format("{0}/{1}", EquipTempData.TempData.strCurPage, page);
    }


    //选装备
    private void OnClickGoods(int n)
    {
        if (EquipTempData.TempData.waitStr)
        {
            return;
        }
        // The clicked uid belongs to a trough on the current page, so it is looked up among the
        // spawned troughs.
        GoodsTrough goodsTrough = goodsTroughs.Find(gt => gt.equiptItem.uId == n);
        EquipmentItemWrap equipItem = goodsTrough.equiptItem;
        // Remembered so SetRetention can reselect this item when the panel is set up again.
        EquipTempData.TempData.retentionStrUid = n;
        if (windowsJs == null)
        {
            windowsJs = CreateUI<FrontWindowsEquipt>("Prefabs/UI/FrontWindowsEquipt");
        }
        windowsJs.currentItem = equipItem;
        windowsJs.lblEquip.text = "强化";
        windowsJs.OnShowEquipTip = Ready;
        windowsJs.goodTrough = goodsTrough;
        windowsJs.tipType = EquipTipType.Dis;
        windowsJs.InitData();
    }


    /// <summary>
    /// Swaps the selection: the new item leaves the list, and any previous item goes back into it
    /// before the detail area is filled.
    /// </summary>
    private void Ready(EquipmentItemWrap item)
    {
        curEquips.Remove(item);
        if (currentItem != null)
        {
            // The previous item is looked up by uid in equipmentMap first and then equiptedMap;
            // the list size stays the same, so only the label and page need redrawing.
            EquipmentItemWrap ei = EquipmentData.Data.equipmentMap.ContainsKey(currentItem.uId) ? EquipmentData.Data.equipmentMap[currentItem.uId] : EquipmentData.Data.equiptedMap[currentItem.uId];
            curEquips.Add(ei);
            curEquips.Sort(EquipCommon.SortByLevQty);
            SetPage();
            ShowCurrentPage();
        }
        else
        {
            // With no previous item the list only shrank, so SetReducePage may step back a page.
            SetReducePage();
            ShowCurrentPage();
        }
        currentItem = item;
        actorName.text = currentItem.player != null ? currentItem.player.actorName : string.Empty;
        btnMsg.data = currentItem.uId;
        SetUITexIcon(equiptIcon, currentItem.icon);
        EquipCommon.SetQualityColor(equiptName, currentItem);
        ShowLevelDes();
        SetSpend();
        tableJs.Reposition();
    }

    private void ShowLevelDes()
    {
        StringBuilder currentSB = new StringBuilder();
        StringBuilder noSB = new StringBuilder();
        StrongData sd;
        int[] effects=null;
        // At level 20 both columns show the current values, since there is no next level.
        if (currentItem.strongLevel == 20)
        {
            level.text = "满级";
            nextLevel.text = "满级";
            foreach (AdProperty ap in currentItem.strongs)
            {
                currentSB.Append(string.Format("[ff99ff]{0}:{1}[-]\n", ActorProperty.propertyName[ap.type], (int)ap.value));
                noSB.Append(string.Format("[ff99ff]{0}:{1}[-]\n", ActorProperty.propertyName[ap.type], (int)ap.value));
            }
        }
        else if (currentItem.strongLevel > 0)
        {
            // The next value is the base pValue of the matching effect slot times the upgrade
            // factor for level+1, e.g. pValue 50 with upgrade 1.2 shows 60, cut to an int.
            sd = EquipmentData.Data.strongDataTable[currentItem.strongLevel + 1];
            level.text = "+" + currentItem.strongLevel;
            nextLevel.text = "+" + (currentItem.strongLevel + 1);
            foreach (AdProperty ap in currentItem.strongs)
            {
                currentSB.Append(string.Format("[ff99ff]{0}:{1}[-]\n", ActorProperty.propertyName[ap.type], (int)ap.value));
                int index = Array.FindIndex(currentItem.effect, p => p == ap.type);
                noSB.Append(string.Format("[ff99ff]{0}:{1}[-]\n", ActorProperty.propertyName[ap.type], (int)(currentItem.pValue[index] * sd.upgrade)));
            }
        }
        else
        {
            // At level 0 the current column stays empty, and the next column lists only the effect
            // types given here (8 and 11 for Arms, 9 and 12 otherwise) that the item carries,
            // scaled by the level-1 factor.
            if (currentItem.nType == EquipmentType.Arms)
            {
                effects = new int[] { 8, 11 };
            }
            else
            {
                effects = new int[] { 9, 12 };
            }
            sd = EquipmentData.Data.strongDataTable[1];
            level.text = string.Empty;
            nextLevel.text = "+" + 1;
            for (int i = 0; i < currentItem.pValue.Length; i++)
            {
                for (int j = 0; j < effects.Length; j++)
                {
                    if (currentItem.effect[i] == effects[j])
                    {
                        noSB.Append(string.Format("[ff99ff]{0}:{1}[-]\n", ActorProperty.propertyName[effects[j]], (int)(currentItem.pValue[i] * sd.upgrade)));
                    }
                }
            }
        }
        currentPy.text = currentSB.ToString();
        nextPy.text = noSB.ToString();
    }

    //卸装备
    private void OnClickEquipt(int n)
    {
        if (EquipTempData.TempData.waitStr)
        {
            return;
        }
        if (currentItem != null)
        {
            // Puts the selected item back in the list, found again by uid in either map, and
            // clears the retained uid so it is not reselected later.
            EquipmentItemWrap ei = EquipmentData.Data.equipmentMap.ContainsKey(n) ? EquipmentData.Data.equipmentMap[n] : EquipmentData.Data.equiptedMap[n];
            curEquips.Add(ei);
            curEquips.Sort(EquipCommon.SortByLevQty);
            EquipTempData.TempData.retentionStrUid = 0;
            SetAddPage();
            ShowCurrentPage();
            tableJs.Reposition();
            // InitView clears currentItem and the detail labels, leaving nothing selected.
            InitView();
        }
    }


    private void OnStrengthen()
    {
        int withLuckey = 0;
        if (currentItem != null)
        {
            StrongItemData data = new StrongItemData();
            data.strongEquiptItem = currentItem;
            // Silver, luckey and stone checks must pass before any item is chosen or the request
            // is sent.
            if (!Verificate())
            {
                return;
            }
            SetUseItem(bLuckey, luckey, out data.strongLuckey);
            SetUseItem(bStone, stone, out data.strongStone);
            withLuckey = useLuckey ? 1 : 0;
            // After the request goes out the button is greyed and its collider disabled until
            // RspStongEvent restores them.
            OnStrong(currentItem.uId, withLuckey, data);
            spriteDec.spriteName = "ui_main_button_02_0";
            SetGrayColor(spriteFont);
            btnBox.enabled = false;
        }
    }

    private void SetUseItem(FunctionCommonItemWrap bFunItem, FunctionCommonItemWrap funItem, out FunctionCommonItemWrap instance)
    {
        instance = null;
        // The variant fetched with true is preferred whenever it has a nonzero count; otherwise
        // the other is used, and null is returned when neither has any.
        if (bFunItem != null && bFunItem.num != 0)
        {
            instance = bFunItem;
        }
        else if (funItem != null && funItem.num != 0)
        {
            instance = funItem;
        }
    }


    //强化回调进行处理 只需要更新内存
    //计算出当前的强化属性和下一个属性
    public void RspStongEvent(int withluck, EquipmentItemWrap wrap)
    {
        // Counts are lowered locally, one stone per attempt and one luckey item when withluck is
        // 1, without reading the item wraps again.
        stoneNum.text = (--stoneCount).ToString();
        if (withluck == 1)
        {
            luckeyNum.text = (--luckeyCount).ToString();
        }
        // Needs currentItem to be set; the detail area is refreshed only when the response is for
        // the item on show.
        if (wrap.uId == currentItem.uId)
        {
            ShowLevelDes();
            SetSpend();
        }
        spriteDec.spriteName = "ui_main_button_02";
        SetSpriteColor(spriteFont, new Color(1, 1, 1, 1));
        btnBox.enabled = true;
    }

    public void Synchronous()
    {
        currentSilver.text = ActorManager.Instance.Coin.ToString();
    }


    private bool Verificate()
    {
        // silver.text holds the cost that SetSpend last wrote for currentItem, so it parses as an
        // int here.
        int spend = int.Parse(silver.text);
        if (ActorManager.Instance.Coin < spend)
        {
            EquipCommon.DisplayWarn("银币不够");
            return false;
        }
        if (useLuckey && luckeyCount == 0)
        {
            EquipCommon.DisplayWarn("缺少幸运符");
            return false;
        }
        if (stoneCount == 0)
        {
            EquipCommon.DisplayWarn("缺少强化石");
            return false;
        }
		return true;
    }

    /// <summary>
    /// Cost is needLevel × 10 × (strongLevel+1), with the factor capped at 20: needLevel 30 at
    /// level 5 costs 30×10×6 = 1800, and at level 20 it costs 6000.
    /// </summary>
    private int SetSpend()
    {
        int needSilver = 0;
        //10*强化等级*级数
		needSilver = currentItem.needLevel * 10 * (currentItem.strongLevel < 20 ? currentItem.strongLevel + 1 : 20);
        silver.text = needSilver.ToString();
        return needSilver;
    }


    /// <summary>
    /// uiSure is shown or hidden by moving it between back and hide, and MarkAsChanged makes the
    /// widget redraw at the new place.
    /// </summary>
    private void OnClickLuckey()
    {
        //隐藏或者打开
        if (useLuckey)
        {
            uiSure.transform.position = hide;
            uiSure.MarkAsChanged();
            useLuckey = false;
        }
        else
        {
            uiSure.transform.position = back;
            uiSure.MarkAsChanged();
            useLuckey = true;
        }
    }



    private void OnDown()
    {
        int count = curEquips.Count;
        // (curPage+1)×9 is the item count that fills up to the end of the page being moved to:
        // with 20 items on page 1 it is 18 < 20, so down stays on, but on page 2 it is 27 ≥ 20, so
        // down turns off.
        int page =(EquipTempData.TempData.strCurPage+1)*maxItemCount;
        if (count <= page)
        {
            downBack.spriteName = "ui_main_button_05_00";
            downFont.spriteName = "ui_main_button_05_xiayiye00";
            btnDown.enabled = false;
        }
        if (upBack.spriteName=="ui_main_button_05_00")
        {
            upBack.spriteName = "ui_main_button_05";
            upFont.spriteName = "ui_main_button_05_shangyiye";
            btnUp.enabled = true;
        }
        // The page is advanced only after the button checks, because they are computed from the
        // page being left.
        EquipTempData.TempData.strCurPage++;
        SetPage();
        ShowCurrentPage();
    }

    private void OnUp()
    {
        // The page is lowered before SetPage so the label shows the new page; reaching page 1
        // disables up, and down is turned back on because a later page now exists.
        EquipTempData.TempData.strCurPage--;
        SetPage();
        if (EquipTempData.TempData.strCurPage==1)
        {
            upBack.spriteName = "ui_main_button_05_00";
            upFont.spriteName = "ui_main_button_05_shangyiye00";
            btnUp.enabled = false;
        }
        if (downBack.spriteName=="ui_main_button_05_00")
        {
            downBack.spriteName = "ui_main_button_05";
            downFont.spriteName = "ui_main_button_05_xiayiye";
            btnDown.enabled = true;
        }
        ShowCurrentPage();
    }



}
