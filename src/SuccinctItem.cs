/*
 * Drives an equipment refining screen. It lists equipment from EquipmentData's two maps in pages
 * of nine pooled GoodsTrough rows, and lets one item be picked into a detail area that shows its
 * extra properties, each with a lock toggle. A request is handed to OnSuccinctData. The picked
 * item leaves curEquips and is put back when it is deselected or swapped, and the page label and
 * page buttons are adjusted to match. The current page, the waiting flag and the uids to restore
 * live in EquipTempData.TempData, so a rebuilt screen resumes where it was. OnSuccinct disables
 * the button, and RspSuccinct refreshes the counts and re-enables it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SuccinctItem : UIBase
{
    /// <summary>
    /// Receives the item uid, the type ids of the locked extra properties (not their row indexes)
    /// and the chosen function items bundled in data.
    /// </summary>
    public delegate void OnSuccinctHandler(int uid,int[] pt,SuccintItemData data);
    /// <summary>
    /// OnSuccinct invokes this directly, so a handler has to be assigned before a valid request is
    /// made.
    /// </summary>
    public OnSuccinctHandler OnSuccinctData;

    public UILabel succintNum;    
    public UILabel protectNum;    
    public UITexture symbolIcon;
    public UITexture protectIcon;
    public UITexture uiEquipt;
    public SpawnPool pool;
    public UITable tableJs;

    public UILabel equiptName;
    public UILabel actorName;
    public UILabel level;
    
    public UIPanel listPanel;

    public UIButtonIntProxy btnMsg;
    public UISprite spriteDec;
    public UISprite spriteFont;
    
    public Collider btnBox;

    //page button
    public UISlicedSprite upBack;
    public UISprite upFont;
    public UISlicedSprite downBack;
    public UISprite downFont;
    public Collider btnUp;
    public Collider btnDown;
    public UILabel lblPage;
    public FrontWindowsEquipt windowsJs;
    
    /// <summary>
    /// Detail rows: row i shows currentItem.extras[i], so there must be at least as many rows as
    /// any item has extras.
    /// </summary>
    public ExtraProperty[] extraPy;
  
    
    /// <summary>
    /// The item in the detail area; while it is set, it is absent from curEquips.
    /// </summary>
    EquipmentItemWrap currentItem;
    /// <summary>
    /// Rows per page; every page formula below divides by it.
    /// </summary>
    int maxItemCount = 9;
    /// <summary>
    /// Holds the rows spawned for the current page only; ResetCurrentPage despawns them all before
    /// each redraw.
    /// </summary>
    List<GoodsTrough> goodsTroughs;
    /// <summary>
    /// Every selectable item across all pages, sorted with EquipCommon.SortByLevQty; each page is a
    /// slice of this list.
    /// </summary>
    List<EquipmentItemWrap> curEquips;

    private FunctionCommonItemWrap symbol;
    private FunctionCommonItemWrap bSymbol;

    private FunctionCommonItemWrap protectSymbol;
    private FunctionCommonItemWrap bProtectSymbol;

    /// <summary>
    /// Reused buffer returned by SetTableChildren and cleared on each call.
    /// </summary>
    private List<Transform> ch;
    /// <summary>
    /// Reused list of locked property types, cleared at each OnSuccinct.
    /// </summary>
    private List<int> protect;

    /// <summary>
    /// Totals of both variants of each function item, set by InitNum and checked by Verificate.
    /// </summary>
    int symbolCount;
    int protectSymbolCount;

    Transform goodsItemTran;
   
    /// <summary>
    /// InitBase must run before InitSuccinctItem because it sets the pool and creates the lists
    /// that the listing code fills.
    /// </summary>
    void Start()
    {
        base.Start();
        InitBase();
        InitSuccinctItem();
    }

    public void InitBase()
    {
        // Without the pool nothing can be spawned, so the rest of this setup is skipped.
        if (!PoolManager.Pools.TryGetValue("SuccinctPool", out pool))
        {
            Debugger.LogError("can't find the Spawn Pool!");
            return;
        }
        goodsItemTran = pool.prefabs["GoodsItem"].transform;

        // The table asks SetTableChildren for its child order, so rows appear in the comparer's
        // order rather than in spawn order.
        tableJs.CallSort += SetTableChildren;
        ch = new List<Transform>();
        curEquips = new List<EquipmentItemWrap>();
        goodsTroughs = new List<GoodsTrough>();
        protect = new List<int>();
    }

    /// <summary>
    /// Sorts the live troughs with EquipCommon.CompareEquiptByLevQty and returns their transforms
    /// in that order; the returned list is the shared ch buffer, which the next call overwrites.
    /// </summary>
    List<Transform> SetTableChildren()
    {
        goodsTroughs.Sort(EquipCommon.CompareEquiptByLevQty);
        ch.Clear();
        foreach (GoodsTrough tr in goodsTroughs)
        {
            ch.Add(tr.obj.transform);
        }
        return ch;
    }
    
    /// <summary>
    /// Order matters: the counts need the function items fetched first, curEquips is emptied before
    /// it is refilled, and the list must exist before SetWaitNet or SetRetention calls Ready, which
    /// removes the item from it.
    /// </summary>
    public void InitSuccinctItem()
    {
        InitView();
        InitFuncItem();
        InitNum();
        ClearItem();
        CreateEquiptItems();
		
        SetWaitNet();

        //判断是否需要保留洗练装备
        SetRetention();        
    }

    void SetRetention()
    {
        // Acts only when no reply is pending; SetWaitNet already handled the waiting case, so at
        // most one of the two calls Ready.
        if (!EquipTempData.TempData.waitSuc)
        {
            // A uid of 0 means nothing to restore: OnClickEquipt writes 0 on deselect, and
            // OnClickGoods writes the clicked uid.
            if (EquipTempData.TempData.retentionSucUid > 0)
            {
                EquipmentItemWrap item = null;
                // Unequipped items are looked up first, then equipped ones; a uid found in neither
                // map restores nothing.
                EquipmentData.Data.equipmentMap.TryGetValue(EquipTempData.TempData.retentionSucUid, out item);
                if (item == null)
                {
                    EquipmentData.Data.equiptedMap.TryGetValue(EquipTempData.TempData.retentionSucUid, out item);
                }
                if (item != null)
                {
                    Ready(item);
                }                
            }
        }
    }

    void InitFuncItem()
    {       
        // The false and true variants are kept apart because SetUseItem chooses between them and
        // InitNum adds both.
        symbol = ItemManager.Instance.GetFunItem(4005, false);
        bSymbol = ItemManager.Instance.GetFunItem(4005, true);
        protectSymbol = ItemManager.Instance.GetFunItem(4006, false);
        bProtectSymbol = ItemManager.Instance.GetFunItem(4006, true);
    }

    public void InitView()
    {
        succintNum.text = string.Empty;
        protectNum.text = string.Empty;
        currentItem = null;
        actorName.text = string.Empty;
        equiptName.text = string.Empty;
        SetExtraPyActive();
        // The level label is hidden rather than cleared, so the old text stays until Ready writes
        // a new one.
        level.alpha = 0;
    }

    void SetWaitNet()
    {
        // A request was sent and its reply has not arrived, so the item it was for is put back
        // into the detail area.
        if (EquipTempData.TempData.waitSuc)
        {
			EquipmentItemWrap item = null;
			EquipmentData.Data.equipmentMap.TryGetValue(EquipTempData.TempData.succinctUid, out item);
			if (item == null)
			{
				EquipmentData.Data.equiptedMap.TryGetValue(EquipTempData.TempData.succinctUid, out item);
			}
			// Ready is called only if one of the maps holds the uid.
			if (item != null)
			{
				Ready(item);
			}
            // The button stays disabled whether or not the item was found, until RspSuccinct
            // re-enables it.
            SetUnEnableState();
        }
    }

    public void SetUnEnableState()
    {
        // Disabled look with a greyed label; the collider is turned off so the refine button
        // receives no clicks.
        spriteDec.spriteName = "ui_main_button_02_0";
        SetGrayColor(spriteFont);
        btnBox.enabled = false;
    }

    void SetEnableState()
    {
        spriteDec.spriteName = "ui_main_button_02";
        SetSpriteColor(spriteFont, new Color(1f, 1f, 1f, 1f));
        btnBox.enabled = true;
    }

    /// <summary>
    /// Resets every detail row to unlocked and hidden; InitAddtional shows again only the rows the
    /// current item has.
    /// </summary>
    void SetExtraPyActive()
    {
        foreach (ExtraProperty ex in extraPy)
        {
            ex.isLock = false;
            ex.lblLock.text = "锁定";
            ex.extraPy.text = string.Empty;
            ex.btnback.spriteName = "ui_main_button_01";
            NGUITools.SetActive(ex.btnObj.gameObject, false);
            NGUITools.SetActive(ex.extraPy.gameObject, false);
        }
    }

    void InitNum()
    {
        symbolCount = 0;
        protectSymbolCount = 0;

        // A null wrap counts as zero; e.g. 3 of one variant and 2 of the other give 5.
        symbolCount += symbol == null ? 0 : symbol.num;
        symbolCount += bSymbol == null ? 0 : bSymbol.num;

        protectSymbolCount += protectSymbol == null ? 0 : protectSymbol.num;
        protectSymbolCount += bProtectSymbol == null ? 0 : bProtectSymbol.num;

        succintNum.text = symbolCount.ToString();
        protectNum.text = protectSymbolCount.ToString();
    }

    /// <summary>
    /// InitPageData only reads the count, so running it before the sort gives the same result; it
    /// also resets the view to page 1.
    /// </summary>
    void CreateEquiptItems()
    {
        foreach (KeyValuePair<int, EquipmentItemWrap> kvp in EquipmentData.Data.equipmentMap)
        {
            curEquips.Add(kvp.Value);
        }

        foreach (KeyValuePair<int, EquipmentItemWrap> kvp in EquipmentData.Data.equiptedMap)
        {
            curEquips.Add(kvp.Value);
        }

        InitPageData();
        curEquips.Sort(EquipCommon.SortByLevQty);
        ShowCurrentPage();
        tableJs.Reposition();
    }

    void SetEquiptItemWrap(EquipmentItemWrap item)
    {
        // Rows come from the pool and go back to it in ResetCurrentPage; the prefab's transform is
        // copied so each spawned row starts with the prefab's position, rotation and scale.
        GameObject obj = pool.Spawn(goodsItemTran).gameObject;
        UnGfx.CopyTransformPRS(obj.transform, goodsItemTran);
        GoodsTrough trough = obj.GetComponent<GoodsTrough>();
        trough.equiptItem = item;
		SetUITexIcon(trough.texture, item.icon);
        trough.lblName.text = item.name;
        trough.lblName.MakePixelPerfect();
        trough.uid = item.uId;
        trough.name = "EquipSuc" + item.goodId;
        NGUITools.ResetParent(obj);

        if (item.strongLevel > 0)
        {
            trough.lblLevel.alpha = 1;
            trough.lblLevel.text = "+" + item.strongLevel.ToString();
        }
        else
        {
            trough.lblLevel.alpha = 0;
        }
        // The uid is the click payload; OnClickGoods finds the trough again by comparing it with
        // equiptItem.uId.
        trough.btnMsg.data = item.uId;
        trough.btnMsg.target = gameObject;
        trough.lockSprite.alpha = item.isBind ? 1 : 0;
        EquipCommon.SetQualityColor(trough);
        trough.actorName.text = item.player == null ? string.Empty : 
            EquipCommon.GetText(trough.actorName.font, item.player.actorName);
        // Adding the row to goodsTroughs puts it in SetTableChildren's ordering and in the next
        // ResetCurrentPage.
        trough.table = tableJs;
        goodsTroughs.Add(trough);
    }

    public void ClearItem()
    {
        curEquips.Clear();
    }

    /// <summary>
    /// n is the uid carried by the row's button. Clicks are ignored while a reply is pending.
    /// </summary>
    void OnClickGoods(int n)
    {
        if (EquipTempData.TempData.waitSuc)
        {
            return;
        }
        // Saved at once, so SetRetention reselects this uid on the next InitSuccinctItem even if
        // Ready has not run yet.
        EquipTempData.TempData.retentionSucUid = n;
        // Only rows on the current page are searched, which is where the clicked row is.
        GoodsTrough trough = goodsTroughs.Find((GoodsTrough gt) => { return gt.equiptItem.uId == n; });
        EquipmentItemWrap tempItem = trough.equiptItem;
        // The window is created on first use and then reused, with its fields rewritten on every
        // click.
        if (windowsJs == null)
        {
            windowsJs = UIBase.CreateUI<FrontWindowsEquipt>("Prefabs/UI/FrontWindowsEquipt");
        }
        windowsJs.currentItem = tempItem;
        windowsJs.lblEquip.text = "洗练";
        // Ready is handed over as the window's callback, and that is how a clicked item reaches
        // the detail area.
        windowsJs.OnShowEquipTip = Ready;
        windowsJs.goodTrough = trough;
        windowsJs.tipType = EquipTipType.Dis;
        windowsJs.InitData();
    }

    /// <summary>
    /// Moves item into the detail area. If another item was shown, that one goes back into
    /// curEquips, so the count is unchanged and only the label needs refreshing. Otherwise the list
    /// shrank by one, and SetReducePage may step back a page.
    /// </summary>
    void Ready(EquipmentItemWrap item)
    {        
        SetExtraPyActive();
        curEquips.Remove(item);
        if (currentItem != null)
        {            
            // The uid is looked up again so the list gets the wrap currently held by the maps,
            // checking the unequipped map first.
            EquipmentItemWrap currentItemTemp = EquipmentData.Data.equipmentMap.ContainsKey(currentItem.uId) ?
                            EquipmentData.Data.equipmentMap[currentItem.uId] :
                            EquipmentData.Data.equiptedMap[currentItem.uId];
            curEquips.Add(currentItemTemp);
            curEquips.Sort(EquipCommon.SortByLevQty);
            SetPage();
            ShowCurrentPage();
        }
        else
        {
            SetReducePage();
            ShowCurrentPage();
        }
        currentItem = item;
        actorName.text = item.player != null ? item.player.actorName : string.Empty;
        btnMsg.data = item.uId;
        if (item.strongLevel > 0)
        {
            level.alpha = 1;
            level.text = "+" + item.strongLevel.ToString();
        }
        else
        {
            level.alpha = 0;
        }
		SetUITexIcon(uiEquipt, item.icon);
        EquipCommon.SetQualityColor(equiptName, item);
        // Must come after currentItem is set, since the rows are read from it.
        InitAddtional();
        tableJs.Reposition();        
    }

    /// <summary>
    /// Row i pairs extras[i] with extraMins[i] and extraMaxs[i]; all three arrays are read by the
    /// same index.
    /// </summary>
    void InitAddtional()
    {
        for (int i = 0; i < currentItem.extras.Length; i++)
        {
            // Type 7 values use {0:0%}, e.g. value 0.12 with min 0.05 and max 0.2 shows 12%
            // (5%~20%); other types show the raw numbers.
            if (currentItem.extras[i].type == 7)
            {
                extraPy[i].extraPy.text = string.Format("{0}+{1} {2} ({3}~{4})[-]", GetAddtionPyColor(i),
                    string.Format("{0:0%}", currentItem.extras[i].value), ActorProperty.GetPropertyName(currentItem.extras[i].type),
                    string.Format("{0:0%}", currentItem.extraMins[i].value), string.Format("{0:0%}", currentItem.extraMaxs[i].value));
            }
            else
            {
                extraPy[i].extraPy.text = string.Format("{0}+{1} {2} ({3}~{4})[-]", GetAddtionPyColor(i),
                    currentItem.extras[i].value, ActorProperty.GetPropertyName(currentItem.extras[i].type),
                    currentItem.extraMins[i].value, currentItem.extraMaxs[i].value);
            }
            NGUITools.SetActive(extraPy[i].btnObj.gameObject, true);
            NGUITools.SetActive(extraPy[i].extraPy.gameObject, true);            
        }
    }

    /// <summary>
    /// Colours a row by where its value sits in its range, using rate = (value − min) / (max −
    /// min). E.g. min 10, max 30 and value 25 give 15 / 20 = 0.75, which falls in [0.6, 0.85) and
    /// picks colors[3].
    /// </summary>
    string GetAddtionPyColor(int index)
    {        
        float value = (currentItem.extras[index].value - currentItem.extraMins[index].value);
        float totalValue = (currentItem.extraMaxs[index].value - currentItem.extraMins[index].value);
        float rate = value / totalValue;
        string color = string.Empty;

        if (rate >= 0f && rate < 0.3)
        {
            color = QualityColor.colors[1];
        }
        else if (rate >= 0.3 && rate < 0.6)
        {
            color = QualityColor.colors[2];
        }
        else if (rate >= 0.6 && rate < 0.85)
        {
            color = QualityColor.colors[3];
        }
        else if (rate >= 0.85 && rate <= 1f)
        {
            color = QualityColor.colors[4];
        }

        // A rate outside 0..1 matches no band and returns an empty string, so the row gets no
        // colour tag.
        return color;
    }

    /// <summary>
    /// Deselects the detail item; n is the uid that Ready stored in btnMsg.data. Does nothing when
    /// no item is shown.
    /// </summary>
    void OnClickEquipt(int n)
    {
        if (EquipTempData.TempData.waitSuc)
        {
            return;
        }
        if (currentItem != null)
        {
            EquipmentItemWrap item = EquipmentData.Data.equipmentMap.ContainsKey(n) ? EquipmentData.Data.equipmentMap[n] :
                                                                    EquipmentData.Data.equiptedMap[n];
            // Cleared so the next rebuild does not reselect this item.
            EquipTempData.TempData.retentionSucUid = 0;
			uiEquipt.material = null;
            equiptName.text = string.Empty;
            actorName.text = string.Empty;
            curEquips.Add(item);            
            curEquips.Sort(EquipCommon.SortByLevQty);
            // The list grew by one, so SetAddPage may enable the next-page button; the current
            // page number stays as it is.
            SetAddPage();
            ShowCurrentPage();
            tableJs.Reposition();
            currentItem = null;
            SetExtraPyActive();
            level.alpha = 0;
        }
    }

    /// <summary>
    /// Toggles the lock on row n. OnSuccinct sends locked rows as protected types, and Verificate
    /// requires one protection item per locked row.
    /// </summary>
    void OnLock(int n)
    {
        if (EquipTempData.TempData.waitSuc)
        {
            return;
        }
        if (extraPy[n].isLock)
        {
            extraPy[n].lblLock.text = "锁定";
            extraPy[n].isLock = false;
            extraPy[n].btnback.spriteName = "ui_main_button_01";
        }
        else
        {
            extraPy[n].lblLock.text = "解锁";
            extraPy[n].isLock = true;
            extraPy[n].btnback.spriteName = "ui_main_button_03";
        }
    }

    /// <summary>
    /// Runs only after Verificate passes. Collects the types of the locked rows, fills data, passes
    /// everything to OnSuccinctData and then disables the button until RspSuccinct.
    /// </summary>
    void OnSuccinct()
    {
        if (EquipTempData.TempData.waitSuc)
        {
            return;
        }
        if (Verificate())
        {            
            protect.Clear();
            SuccintItemData data = new SuccintItemData();
            for (int i = 0; i < currentItem.extras.Length; i++)
            {
                if (extraPy[i].isLock)
                {
                    protect.Add(currentItem.extras[i].type);
                }
            }
            // Both protection variants go in unchosen, together with how many are needed;
            // SetUseItem picks only the refine item.
            data.succintbindProtectSymbol = bProtectSymbol;            
            data.succintProtectSymbol = protectSymbol;            
            data.succintProtectCount = protect.Count;
            SetUseItem(bSymbol, symbol,out data.succintSymbol);
            data.succintEquipment = currentItem;
            OnSuccinctData(currentItem.uId, protect.ToArray(),data);
            SetUnEnableState();            
        }
    }

    /// <summary>
    /// Prefers bFunItem when its num is non-zero, else funItem when its num is non-zero, else null.
    /// E.g. bFunItem.num 0 and funItem.num 4 pick funItem.
    /// </summary>
    void  SetUseItem(FunctionCommonItemWrap bFunItem,FunctionCommonItemWrap funItem,out FunctionCommonItemWrap userItem)
    {
        userItem = null;
        if (bFunItem != null)
        {
            if (bFunItem.num != 0)
            {
                userItem = bFunItem;
            }
            else if (funItem != null && funItem.num != 0)
            {
                userItem = funItem;
            }
        }
        else
        {
            if (funItem != null && funItem.num != 0)
            {
                userItem = funItem;
            }
        }
    }

    /// <summary>
    /// Called when the reply arrives: recounts items, redraws the rows from currentItem and
    /// re-enables the button.
    /// </summary>
    public void RspSuccinct()
    {
        InitNum();
        InitAddtional();
        SetEnableState();
    }

    /// <summary>
    /// Checks in order: an item is selected, at least one refine item is held, at least one row is
    /// unlocked, and there is one protection item per locked row. E.g. 3 extras with 2 locked and
    /// protectSymbolCount 1 fail at the last check.
    /// </summary>
    bool Verificate()
    {
        if (currentItem == null)
        {
            EquipCommon.DisplayWarn("请选择装备");            
            return false;
        }
        if (symbolCount == 0)
        {
            EquipCommon.DisplayWarn("缺少洗练符");            
            return false;
        }
        else
        {
            int la = 0;
			// Counts over every row; rows beyond the item's extras are unlocked because
			// SetExtraPyActive clears all of them and keeps their buttons hidden.
			for (int i = 0; i < extraPy.Length; i++)
            {
                if (extraPy[i].isLock)
                {                    
                    la++;                    
                }
            }
            if (la == currentItem.extras.Length)
            {
                EquipCommon.DisplayWarn("没有要洗练的属性");
                return false;
            }
            else if (protectSymbolCount < la)
            {
                EquipCommon.DisplayWarn("缺少洗练保护符");                
                return false;
            }            
			return true;
        }        
    }

    /// <summary>
    /// Page p shows indices (p−1)·9 up to min(9p, Count)−1; e.g. 20 items on page 3 show indices 18
    /// and 19.
    /// </summary>
    void ShowCurrentPage()
    {
        int curPage = EquipTempData.TempData.sucCurPage;
        int count = maxItemCount * curPage > curEquips.Count ? curEquips.Count : maxItemCount * curPage;
        ResetCurrentPage();
        for(int i = (curPage-1) * maxItemCount; i < count; i++)
        {
            SetEquiptItemWrap(curEquips[i]);
        }
        tableJs.Reposition();  
    }

    /// <summary>
    /// Returns every spawned row to the pool and forgets it, so the next page starts empty.
    /// </summary>
    void ResetCurrentPage()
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

    /// <summary>
    /// Resets to page 1 with the previous-page button off; next-page is on only when there are more
    /// than nine items.
    /// </summary>
    void InitPageData()
    {
        EquipTempData.TempData.sucCurPage = 1;
        upBack.spriteName = "ui_main_button_05_00";
        upFont.spriteName = "ui_main_button_05_shangyiye00";
        btnUp.enabled = false;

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
        SetPage();
    }
    
    /// <summary>
    /// The page count is Count/9 rounded up, with a minimum of 1: 18 items give 2, 19 give 3, and 0
    /// give 1.
    /// </summary>
    void SetPage()
    {
        bool isAddToMaxPage = curEquips.Count % maxItemCount == 0 ? true : false;
        int count = isAddToMaxPage ? curEquips.Count / maxItemCount : curEquips.Count / maxItemCount + 1;
        count = count == 0 ? 1 : count;
        lblPage.text = string.Format("{0}/{1}", EquipTempData.TempData.sucCurPage, count);
    }

    /// <summary>
    /// Called after one item was added. A remainder of 1 above nine items means a new last page
    /// just appeared (e.g. 18 to 19 items), so next-page is enabled if its sprite name shows it as
    /// off; the sprite name serves as the button's state here and in OnUp and OnDown.
    /// </summary>
    void SetAddPage()
    {
        bool isAddToMaxPage = curEquips.Count % maxItemCount == 0 ? true : false;
        int count = isAddToMaxPage ? curEquips.Count / maxItemCount : curEquips.Count / maxItemCount + 1;
        count = count == 0 ? 1 : count;
        if (curEquips.Count % maxItemCount == 1)
        {
            if (curEquips.Count > maxItemCount)
            {
                if (downBack.spriteName == "ui_main_button_05_00")
                {
                    downBack.spriteName = "ui_main_button_05";
                    downFont.spriteName = "ui_main_button_05_xiayiye";
                    btnDown.enabled = true;
                }
            }
        }
        lblPage.text = string.Format("{0}/{1}", EquipTempData.TempData.sucCurPage, count);
    }

    /// <summary>
    /// Called after one item was removed. When the new count is a positive multiple of nine, a page
    /// may have vanished: e.g. going from 19 to 18 items while on page 3 steps back to page 2, and
    /// being on the new last page turns next-page off.
    /// </summary>
    void SetReducePage()
    {
        bool isAddToMaxPage = curEquips.Count % maxItemCount == 0 ? true : false;
        int count = isAddToMaxPage ? curEquips.Count / maxItemCount : curEquips.Count / maxItemCount + 1;
        count = count == 0 ? 1 : count;

        if (curEquips.Count % maxItemCount == 0 && curEquips.Count >= maxItemCount)
        {
            if (EquipTempData.TempData.sucCurPage > count)
            {
                EquipTempData.TempData.sucCurPage--;
            }
            else if (EquipTempData.TempData.sucCurPage == count)
            {
                downBack.spriteName = "ui_main_button_05_00";
                downFont.spriteName = "ui_main_button_05_xiayiye00";
                btnDown.enabled = false;
            }
        }

        // Applied again here because stepping back can land on page 1.
        if (EquipTempData.TempData.sucCurPage == 1)
        {
            upBack.spriteName = "ui_main_button_05_00";
            upFont.spriteName = "ui_main_button_05_shangyiye00";
            btnUp.enabled = false;
        }
        lblPage.text = string.Format("{0}/{1}", EquipTempData.TempData.sucCurPage, count);
    }

    /// <summary>
    /// The next page is the last when Count ≤ (page+1)·9; e.g. on page 1 with 15 items, 15 ≤ 18, so
    /// next-page is turned off before moving to page 2.
    /// </summary>
    void OnDown()
    {
        int curSum = curEquips.Count;
        int count = (EquipTempData.TempData.sucCurPage + 1) * maxItemCount;
        if (curSum <= count)
        {
            downBack.spriteName = "ui_main_button_05_00";
            downFont.spriteName = "ui_main_button_05_xiayiye00";
            btnDown.enabled = false;
        }
        if (upBack.spriteName == "ui_main_button_05_00")
        {
            upBack.spriteName = "ui_main_button_05";
            upFont.spriteName = "ui_main_button_05_shangyiye";
            btnUp.enabled = true;
        }
        // Incremented after the checks above, which use the old page number.
        EquipTempData.TempData.sucCurPage++;

        SetPage();

        ShowCurrentPage();
    }

    /// <summary>
    /// Moving to a lower page means a later page exists, so next-page is turned back on if it was
    /// off.
    /// </summary>
    void OnUp()
    {        
        EquipTempData.TempData.sucCurPage--;
        SetPage();
        if (EquipTempData.TempData.sucCurPage == 1)
        {
            upBack.spriteName = "ui_main_button_05_00";
            upFont.spriteName = "ui_main_button_05_shangyiye00";
            btnUp.enabled = false;
        }
        if (downBack.spriteName == "ui_main_button_05_00")
        {
            downBack.spriteName = "ui_main_button_05";
            downFont.spriteName = "ui_main_button_05_xiayiye";
            btnDown.enabled = true;
        }
        ShowCurrentPage();
    }
}
