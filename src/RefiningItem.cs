/*
 * Drives the equipment refining window: it lists the player's unequipped and equipped gear in
 * pages of nine pooled entries, lets one piece be put on the refining slot, shows its effect
 * levels and the fragments it needs, and raises OnRefreshChips or OnRefiningEquip for an outside
 * handler. Selecting an item moves it out of curEquips into currentItem, and clearing or swapping
 * moves it back, so the page labels are recomputed after each move. Each request disables its
 * button until the matching RspFreshChips or RspRefiningEquip call re-enables it, and while
 * EquipTempData reports a pending refine or change the click handlers return at once. The current
 * page, the pending flags and the remembered selection live in EquipTempData, so rebuilding the
 * window restores them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 装备炼化窗口
/// </summary>
public class RefiningItem : UIBase
{
    /// <summary>
    /// 碎片更换时响应
    /// </summary>
    /// <param name="data"></param>
    public delegate void RefreshChipsHandler(RefiningData data);

    /// <summary>
    /// 装备炼化后的响应
    /// </summary>
    /// <param name="data"></param>
    public delegate void RefiningHandler(RefiningData data);

    /// <summary>
    /// 替换碎片事件
    /// </summary>
    public RefreshChipsHandler OnRefreshChips;

    /// <summary>
    /// 炼化事件
    /// </summary>
    public RefiningHandler OnRefiningEquip;

    /// <summary>
    /// 装备图片
    /// </summary>
    public UITexture equipIcon;

    /// <summary>
    /// 装备名称
    /// </summary>
    public UILabel equipName;

    /// <summary>
    /// 装备等级
    /// </summary>
    public UILabel level;

    /// <summary>
    /// 装备拥有者
    /// </summary>
    public UILabel actorName;

    /// <summary>
    /// 查找修饰
    /// </summary>
    public UIButtonIntProxy btnMsg;

    /// <summary>
    /// 装备属性
    /// </summary>
    public PropertyBar[] pBar;

    /// <summary>
    /// 碎片图片
    /// </summary>
    public UITexture[] fragments;

    /// <summary>
    /// 碎片名称
    /// </summary>
    public UILabel[] fragmentNames;

    /// <summary>
    /// 碎片背景
    /// </summary>
    public UISlicedSprite[] fragmentSprites;

    /// <summary>
    /// Countdown label for fragment changes; InitBase reads its text to pick the change button's
    /// backdrop.
    /// </summary>
    public UILabel lblTime;

    #region 按钮

    /// <summary>
    /// Backdrop of the fragment change button; it is greyed while a change request is pending and
    /// restored in RspFreshChips.
    /// </summary>
    public UISlicedSprite changeSpirte;

    /// <summary>
    /// Collider of the change button; it is disabled together with the grey backdrop so clicks stop
    /// until the response arrives.
    /// </summary>
    public Collider changeBox;

    public UISprite spriteDec;

    public UISprite spriteFont;

    /// <summary>
    /// Collider of the refine button, toggled by SetUnEnableState and SetEnableState.
    /// </summary>
    public Collider btnBox;

    #endregion

    #region 翻页
    /// <summary>
    /// Page-up backdrop; its sprite name also serves as the enabled flag that OnDown checks before
    /// re-enabling page-up.
    /// </summary>
    public UISlicedSprite upBack;

    public UISprite upFont;

    public UISlicedSprite downBack;

    public UISprite downFont;

    public Collider btnUp;

    public Collider btnDown;

    /// <summary>
    /// Shows the current page over the total page count, e.g. 2/3.
    /// </summary>
    public UILabel lblPage;

    #endregion

    /// <summary>
    /// 当前装备信息
    /// </summary>
    private EquipmentItemWrap currentItem;

    /// <summary>
    /// 物品对象池子
    /// </summary>
    private SpawnPool pool;

    /// <summary>
    /// 子物体列表
    /// </summary>
    public UITable tableJs;

    /// <summary>
    /// 可卷曲面板
    /// </summary>
    public UIPanel listPanel;

    /// <summary>
    /// 玩家拥有的装备信息
    /// </summary>
    public FrontWindowsEquipt windowsJs;

    /// <summary>
    /// goods 
    /// </summary>
    List<GoodsTrough> goodsTroughs;

    /// <summary>
    /// 当前拥有的装备信息
    /// </summary>
    List<EquipmentItemWrap> curEquips;

    /// <summary>
    /// 物品对象
    /// </summary>
    public Transform goodsItemTran;

    /// <summary>
    /// 碎片id，碎片总数(用于记录拥有碎片数量，便于更换碎片时更新)
    /// </summary>
    Dictionary<int, int> chipMap = new Dictionary<int, int>();

    /// <summary>
    /// 每页最大物品数量
    /// </summary>
    int maxItemCount = 9;

    /// <summary>
    /// 按钮子物体
    /// </summary>
    List<Transform> ch;

    /// <summary>
    /// 炼化条件
    /// </summary>
    bool enough;

    /// <summary>
    /// InitBase must run first because it creates the lists that ClearItem and CreateEquiptItems
    /// use.
    /// </summary>
    void Start()
    {
        base.Start();

        InitBase();

        InitRefiningItem();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void InitBase()
    {
        // Entries are spawned from the shared RefiningPool; without it the window logs an error
        // and stops initializing.
        if (!PoolManager.Pools.TryGetValue("RefiningPool", out pool))
        {
            Debugger.LogError("can't find the Spawn Pool!");
            return;
        }
        // The table asks this callback for its child order, so rows are laid out in
        // CompareEquiptByLevQty order rather than spawn order.
        tableJs.CallSort += SetTableChildren;
        ch = new List<Transform>();

        goodsTroughs = new List<GoodsTrough>();

        curEquips = new List<EquipmentItemWrap>();

        // Any text other than 00:00 gives the dim backdrop; exactly 00:00 gives the lit one.
        if (lblTime.text != "00:00")
        {
            changeSpirte.spriteName = "ui_skill_bottomback";
        }
        else
        {
            changeSpirte.spriteName = "ui_skill_bottomback_light";
        }
    }

    List<Transform> SetTableChildren()
    {
        // Sorts the entries and rebuilds the reused ch list; clearing it first keeps transforms
        // from earlier calls out of the result.
        goodsTroughs.Sort(EquipCommon.CompareEquiptByLevQty);
        ch.Clear();
        foreach (GoodsTrough g in goodsTroughs)
        {
            ch.Add(g.obj.transform);
        }
        return ch;
    }

    #region Normal

    /// <summary>
    /// 初始化界面
    /// </summary>
    public void InitRefiningItem()
    {
        // The view is reset and old entries despawned before the list and paging are rebuilt; then
        // any pending network state is restored, and only after that a remembered selection, which
        // SetRetention applies only when nothing is pending.
        InitView();

        ClearItem();
        CreateEquiptItems();
        SetWaitNet();
        SetRetention();

    }

    /// <summary>
    /// 重置界面信息
    /// </summary>
    public void InitView()
    {
        // Clears all three fragment slots, so the fragments, fragmentNames and fragmentSprites
        // arrays need at least three entries.
        for (int i = 0; i < 3; i++)
        {
            fragments[i].material = null;
            fragmentNames[i].text = string.Empty;
            fragmentSprites[i].color = Color.white;
        }
        foreach (PropertyBar p in pBar)
        {
            p.pValues.alpha = 0;
            p.pName.alpha = 0;
        }
        // With currentItem null, OnChange and OnRefining do nothing until another item is
        // selected.
        currentItem = null;
        SetUITexIcon(equipIcon, "UI/Picture/ui_iterm_iconback_wuqi");
        actorName.text = string.Empty;
        equipName.text = string.Empty;
        level.alpha = 0;
    }

    /// <summary>
    /// 设置记忆
    /// </summary>
    void SetRetention()
    {
        // Reselects the item last picked from the tip window, looking in the unequipped map first
        // and the equipped map second; a uid of 0, or one no longer in either map, leaves the slot
        // empty.
        if (!EquipTempData.TempData.waitRef && !EquipTempData.TempData.waitCha && EquipTempData.TempData.retentionRefUid > 0)
        {
            EquipmentItemWrap item = null;
            EquipmentData.Data.equipmentMap.TryGetValue(EquipTempData.TempData.retentionRefUid, out item);
            if (item == null)
            {
                EquipmentData.Data.equiptedMap.TryGetValue(EquipTempData.TempData.retentionRefUid, out item);
            }
            if (item != null)
            {
                Ready(item);
            }
        }
    }

    /// <summary>
    /// 设置等待
    /// </summary>
    void SetWaitNet()
    {
        // While a refine or change is still waiting on the server, the item under refinement is
        // reselected and the matching button kept disabled so the request is not sent twice.
        if (EquipTempData.TempData.waitRef || EquipTempData.TempData.waitCha)
        {
            EquipmentItemWrap item = null;
            EquipmentData.Data.equipmentMap.TryGetValue(EquipTempData.TempData.refinningUid, out item);
            if (item == null)
            {
                EquipmentData.Data.equiptedMap.TryGetValue(EquipTempData.TempData.refinningUid, out item);
            }

            // Ready is called only if one of the maps holds the uid.
            if (item != null)
            {
                Ready(item);
            }

            if (EquipTempData.TempData.waitRef)
            {
                SetUnEnableState();
            }

            if (EquipTempData.TempData.waitCha)
            {
                SetGrayColor(changeSpirte);
                changeBox.enabled = false;
            }
        }
    }

    /// <summary>
    /// 设置按钮不可用
    /// </summary>
    public void SetUnEnableState()
    {
        // Greys the refine button and disables its collider; OnRefining calls this after sending,
        // and RspRefiningEquip undoes it through SetEnableState.
        spriteDec.spriteName = "ui_main_button_02_0";
        SetGrayColor(spriteFont);
        btnBox.enabled = false;
    }

    /// <summary>
    /// 设置按钮可用
    /// </summary>
    void SetEnableState()
    {
        spriteDec.spriteName = "ui_main_button_02";
        SetSpriteColor(spriteFont, Color.white);
        btnBox.enabled = true;
    }

    #region Goods Icon Part

    /// <summary>
    /// Returns every spawned entry to the pool and empties the list, the same steps
    /// ResetCurrentPage takes.
    /// </summary>
    public void ClearItem()
    {
        for (int i = 0; i < goodsTroughs.Count; i++)
        {
            pool.Despawn(goodsTroughs[i].obj.transform);
        }

        goodsTroughs.Clear();
    }

    /// <summary>
    /// 装备信息表
    /// </summary>
    private void CreateEquiptItems()
    {
        // Gathers unequipped and equipped items into curEquips, sorts them with SortByLevQty,
        // resets paging to page 1 and spawns that page.
        foreach (KeyValuePair<int, EquipmentItemWrap> pairs in EquipmentData.Data.equipmentMap)
        {
            curEquips.Add(pairs.Value);
        }

        foreach (KeyValuePair<int, EquipmentItemWrap> pairs in EquipmentData.Data.equiptedMap)
        {
            curEquips.Add(pairs.Value);
        }
        //生成排序优先级
        curEquips.Sort(EquipCommon.SortByLevQty);

        InitPageData();

        ShowCurrentPage();
        tableJs.Reposition();
    }

    /// <summary>
    /// 生成装备条目
    /// </summary>
    /// <param name="item"></param>
    private void SetEquiptItemWrap(EquipmentItemWrap item)
    {
        // Each entry is spawned from the pool with goodsItemTran as the prefab, then has its
        // transform copied from goodsItemTran.
        GameObject go = pool.Spawn(goodsItemTran).gameObject;
        UnGfx.CopyTransformPRS(go.transform, goodsItemTran);

        GoodsTrough goodsTrough = go.GetComponent<GoodsTrough>();
        goodsTrough.equiptItem = item;

        //物品信息
        SetUITexIcon(goodsTrough.texture, item.icon);

        goodsTrough.lblName.text = item.name;
        goodsTrough.lblName.MakePixelPerfect();

        goodsTrough.uid = item.uId;

        go.name = "Refining" + item.goodId;

        // The +level text is written in both branches but is visible only when the strengthen
        // level is above zero.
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

        // The proxy stores the item's uid and targets this window, so a click handler here can
        // look the entry up by uid.
        goodsTrough.btnMsg.data = item.uId;
        goodsTrough.btnMsg.target = this.gameObject;
        //装备锁定
        goodsTrough.lockSprite.alpha = item.isBind ? 1 : 0;
        EquipCommon.SetQualityColor(goodsTrough);

        // Equipped items show their wearer's name; unowned items show nothing.
        goodsTrough.actorName.text = item.player == null ? string.Empty : EquipCommon.GetText(goodsTrough.actorName.font, item.player.actorName);

        goodsTrough.table = tableJs;

        goodsTroughs.Add(goodsTrough);
    }

    /// <summary>
    /// 生成装备点击时
    /// </summary>
    /// <param name="n"></param>
    private void OnClickGoods(int n)
    {
        // Clicks are ignored while a refine or change is pending.
        if (EquipTempData.TempData.waitRef || EquipTempData.TempData.waitCha)
            return;

        // Finds the entry by uid; the uid is also remembered so SetRetention can restore the
        // choice when the window is rebuilt.
        GoodsTrough goodsTrough = goodsTroughs.Find(gt => gt.equiptItem.uId == n);

        EquipmentItemWrap item = goodsTrough.equiptItem;
        //记录点击的当前
        EquipTempData.TempData.retentionRefUid = n;

        // The tip window is created once and reused; its OnShowEquipTip callback is Ready, so
        // confirming the tip puts this item on the refining slot.
        if (windowsJs == null)
        {
            windowsJs = CreateUI<FrontWindowsEquipt>("Prefabs/UI/FrontWindowsEquipt");
        }

        windowsJs.currentItem = item;
        windowsJs.lblEquip.text = "炼化";
        windowsJs.OnShowEquipTip = Ready;
        windowsJs.goodTrough = goodsTrough;
        windowsJs.tipType = EquipTipType.Dis;
        windowsJs.InitData();

    }

    #endregion



    /// <summary>
    /// 选中装备进行炼化
    /// </summary>
    /// <param name="item"></param>
    private void Ready(EquipmentItemWrap item)
    {
        // Selected items leave curEquips, so the list shows only items not on the refining slot.
        curEquips.Remove(item);

        // Swapping one item for another leaves the count unchanged, so the previous item is
        // fetched again, put back, resorted and only the page label refreshed; with no previous
        // item the list shrank by one and SetReducePage may have to step back a page.
        if (currentItem != null)
        {

            // Looks in the unequipped map first and falls back to the equipped map; the indexer
            // throws if neither holds the uid.
            EquipmentItemWrap it = EquipmentData.Data.equipmentMap.ContainsKey(currentItem.uId) ?
                               EquipmentData.Data.equipmentMap[currentItem.uId] :
                               EquipmentData.Data.equiptedMap[currentItem.uId];

            curEquips.Add(it);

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
        InitEquiptPro();
        SetUITexIcon(equipIcon, currentItem.icon);

        // Unowned items leave actorName as it was; InitView empties it when the slot is cleared.
        if (currentItem.player != null)
        {
            actorName.text = currentItem.player.actorName;
        }

        if (currentItem.strongLevel > 0)
        {
            level.alpha = 1;
            level.text = "+" + currentItem.strongLevel;
        }
        else
        {
            level.alpha = 0;
        }
        // Lets the detail button find the selected item by uid.
        btnMsg.data = currentItem.uId;

        EquipCommon.SetQualityColor(equipName, currentItem);

        tableJs.Reposition();
    }

    #region Pro part

    private void InitEquiptPro()
    {
        foreach (PropertyBar pb in pBar)
        {
            pb.pValues.alpha = 0;

            pb.pName.alpha = 0;
        }

        // After every bar is hidden, one bar per effect is shown in order and tagged with that
        // effect's type, so effect must have no more entries than pBar.
        for (int i = 0; i < currentItem.effect.Length; i++)
        {
            pBar[i].pName.text = ActorProperty.GetPropertyName(currentItem.effect[i]);
            pBar[i].pName.alpha = 1;
            pBar[i].pValues.alpha = 1;
            pBar[i].type = currentItem.effect[i];
        }

        //当前没有碎片的装备

        if (currentItem.flagments == null)
        {
            foreach (PropertyBar p in pBar)
            {
                p.pValues.text = "0";
            }
        }
        else
        {
            // Each bar shows the level of the fragment whose type matches the bar, or 0 when none
            // matches: effects {A, B} with one fragment of type B at lv 3 show A 0 and B 3.
            for (int i = 0; i < pBar.Length; i++)
            {
                FragmentTL f = System.Array.Find(currentItem.flagments, p => p.type == pBar[i].type);
                pBar[i].pValues.text = f == null ? "0" : f.lv.ToString();
            }
        }

        // Fragments are refreshed last; this also recomputes the enough flag that OnRefining
        // checks.
        InitFragments();
    }

    private void HideBar(Transform tran)
    {
        tran.localPosition = new Vector3(tran.localPosition.x, 65535f, tran.localPosition.z);
    }
    #endregion

    /// <summary>
    /// 替换核心时
    /// </summary>
    private void OnChange()
    {
        // Ignored while a request is pending or no item is selected.
        if (EquipTempData.TempData.waitRef || EquipTempData.TempData.waitCha)
            return;

        if (currentItem == null)
        {
            return;
        }

        RefiningData data = new RefiningData();
        data.equiptItem = currentItem;

        // Once the change cooldown lTime has run out the change is free; otherwise it is paid and
        // goes through the CheckedBox prompt unless the skip option saved in isCheck is set.
        if (RefiningSys.Instance.lTime <= 0)
        {
            data.free = 1;
            OnRefreshChips(data);
            // The change button stays grey and unclickable until RspFreshChips.
            SetGrayColor(changeSpirte);
            changeBox.enabled = false;
        }
        else
        {
            data.free = 0;
            if (!EquipmentData.Data.isCheck)
            {
                StartCoroutine(CheckedBox(data));
            }
            else
            {
                OnRefreshChips(data);
                SetGrayColor(changeSpirte);
                changeBox.enabled = false;
            }

        }
    }

    IEnumerator CheckedBox(RefiningData data)
    {
        // Shows a cost prompt of one gold, waits for the dialog to open, then polls each frame
        // until the player answers.
        CostTips mb = CostTips.Create();

        mb.Text = string.Format("x{0}", 1);
        mb.SetIcon(MoneyType.gold);

        yield return StartCoroutine(mb.DoModel());

        while (mb.status == MsgBoxClick.None)
            yield return null;

        // Only Ok sends the request; the checkbox state is saved so later paid changes can skip
        // the prompt. Any other answer leaves the change button enabled.
        if (mb.status == MsgBoxClick.Ok)
        {
            EquipmentData.Data.isCheck = mb.ischecked;
            OnRefreshChips(data);
            SetGrayColor(changeSpirte);
            changeBox.enabled = false;
        }
    }

    /// <summary>
    /// 更换碎片后回打
    /// </summary>
    /// <param name="data"></param>
    public void RspFreshChips(RefiningData data)
    {

        // Fragments are redrawn only when the response is for the item still selected; the change
        // button is re-enabled either way.
        if (currentItem.uId == data.equiptItem.uId)
        {
            InitFragments();
        }

        SetSpriteColor(changeSpirte, Color.white);
        changeBox.enabled = true;
    }

    /// <summary>
    /// 碎片相关
    /// </summary>
    private void InitFragments()
    {
        // enough starts true and turns false as soon as one slot lacks a fragment.
        enough = true;
        Goods chips;

        // chipMap keeps the owned count per distinct chip id for the refine request, while tempMap
        // is a working copy used up slot by slot below.
        Dictionary<int, int> tempMap = new Dictionary<int, int>();
        chipMap.Clear();
        for (int i = 0; i < currentItem.chips.Length; i++)
        {
            if (!tempMap.ContainsKey(currentItem.chips[i]))
            {
                tempMap.Add(currentItem.chips[i], ItemManager.Instance.GetFragmentCountByGid(currentItem.chips[i]));
                chipMap.Add(currentItem.chips[i], ItemManager.Instance.GetFragmentCountByGid(currentItem.chips[i]));
            }
        }


        for (int i = 0; i < currentItem.chips.Length; i++)
        {
            chips = EquipmentData.Data.goodsTable[currentItem.chips[i]];
            SetUITexIcon(fragments[i], chips.icon);
            // Shows the goods name without its last two characters.
            fragmentNames[i].text = chips.name.Substring(0, chips.name.Length - 2);
            // A chip id repeated across slots needs that many fragments: with chips {5, 5, 7} and
            // one fragment of id 5 owned, slot 0 turns green and uses it, slot 1 turns red and
            // clears enough, and slot 2 depends on the count for id 7.
            if (tempMap[currentItem.chips[i]] > 0)
            {
                fragmentSprites[i].color = QualityColor.GetEquipColor(QualityItem.Green);
                tempMap[currentItem.chips[i]]--;
            }
            else
            {
                enough = false;
                fragmentSprites[i].color = new Color(1, 0, 0, 1);
            }
        }
    }

    /// <summary>
    /// 炼化时
    /// </summary>
    private void OnRefining()
    {
        if (EquipTempData.TempData.waitRef || EquipTempData.TempData.waitCha)
            return;

        if (currentItem == null)
        {
            return;
        }

        // Refining is refused with a message while any slot is short of fragments.
        if (!enough)
        {
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "没有足够的碎片";
            return;
        }


        RefiningData data = new RefiningData();
        data.equiptItem = currentItem;
        // Passes the chipMap instance itself, so a later InitFragments that clears it also changes
        // what the receiver holds.
        data.uinum = chipMap;
        OnRefiningEquip(data);
        // The refine button stays disabled until RspRefiningEquip.
        SetUnEnableState();
    }

    /// <summary>
    /// 炼化回打
    /// </summary>
    /// <param name="data"></param>
    public void RspRefiningEquip(RefiningData data)
    {
        // Responses for other items are ignored, including the re-enable step.
        if (currentItem.uId != data.equiptItem.uId)
            return;

        InitEquiptPro();
        SetEnableState();
    }

    /// <summary>
    /// 装备条目点击
    /// </summary>
    /// <param name="n"></param>
    private void OnClickEquipt(int n)
    {

        // Takes the selected item back off the refining slot: it is fetched by uid, returned to
        // curEquips in sorted order, and InitView clears the slot; the remembered uid is reset so
        // the slot stays empty when the window is rebuilt. Nothing happens when no item is
        // selected.
        if (EquipTempData.TempData.waitRef || EquipTempData.TempData.waitCha)
            return;
        if (currentItem != null)
        {
            EquipmentItemWrap it = EquipmentData.Data.equipmentMap.ContainsKey(n) ?
                               EquipmentData.Data.equipmentMap[n] : EquipmentData.Data.equiptedMap[n];
            EquipTempData.TempData.retentionRefUid = 0;

            curEquips.Add(it);

            curEquips.Sort(EquipCommon.SortByLevQty);

            // Adding may start a new last page, which SetAddPage handles.
            SetAddPage();
            ShowCurrentPage();
            tableJs.Reposition();

            InitView();
        }
    }
    #endregion

    #region 翻页系统

    /// <summary>
    /// 显示当前页
    /// </summary>
    private void ShowCurrentPage()
    {
        // Shows items from (page - 1) * 9 up to page * 9 or the end of the list: with 20 items on
        // page 3, max is 20 and items 18 and 19 are spawned.
        int curPage = EquipTempData.TempData.refCurPage;
        //当前显示最大数量
        int max = maxItemCount * curPage > curEquips.Count ? curEquips.Count : maxItemCount * curPage;
        ResetCurrentPage();
        for (int i = (curPage - 1) * maxItemCount; i < max; ++i)
        {
            SetEquiptItemWrap(curEquips[i]);
        }
        tableJs.Reposition();
    }

    /// <summary>
    /// 隐藏当前面板
    /// </summary>
    private void ResetCurrentPage()
    {
        if (goodsTroughs.Count < 0)
        {
            return;
        }

        for(int i = 0;i < goodsTroughs.Count;i ++)
        {
            pool.Despawn(goodsTroughs[i].obj.transform);
        }
        goodsTroughs.Clear();
    }

    /// <summary>
    /// 设置翻页系统
    /// </summary>
    private void InitPageData()
    {
        // Paging restarts at page 1 with page-up disabled; page-down is enabled only when there
        // are more than nine items.
        EquipTempData.TempData.refCurPage = 1;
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

    private void SetPage()
    {
        // Total pages is the count divided by nine, rounded up, and at least 1: 19 items give 3,
        // 18 give 2, 0 give 1.
        bool Isempty = curEquips.Count % maxItemCount == 0 ? true : false;
        int totalPage = Isempty ? curEquips.Count / maxItemCount :
                        curEquips.Count / maxItemCount + 1;
        totalPage = totalPage == 0 ? 1 : totalPage;
        lblPage.text = string.Format("{0}/{1}", EquipTempData.TempData.refCurPage, totalPage);
    }

    private void SetAddPage()
    {
        bool Isempty = curEquips.Count % maxItemCount == 0 ? true : false;
        int totalPage = Isempty ? curEquips.Count / maxItemCount :
                        curEquips.Count / maxItemCount + 1;
        totalPage = totalPage == 0 ? 1 : totalPage;

        // A count of 10, 19, 28 and so on means the added item started a new page, so page-down is
        // enabled if its sprite shows it disabled.
        if (curEquips.Count % maxItemCount == 1 && curEquips.Count > maxItemCount &&
            downBack.spriteName == "ui_main_button_05_00")
        {
            downBack.spriteName = "ui_main_button_05";
            downFont.spriteName = "ui_main_button_05_xiayiye";
            btnDown.enabled = true;
        }


        lblPage.text = string.Format("{0}/{1}", EquipTempData.TempData.refCurPage, totalPage);
    }

    private void SetReducePage()
    {
        bool Isempty = curEquips.Count % maxItemCount == 0 ? true : false;
        int totalPage = Isempty ? curEquips.Count / maxItemCount :
                        curEquips.Count / maxItemCount + 1;
        totalPage = totalPage == 0 ? 1 : totalPage;

        // A count that is a positive multiple of nine means the removal just emptied the last
        // page: with 18 items left on page 3 the page steps back to 2, and on the last page
        // page-down is disabled.
        if (curEquips.Count % maxItemCount == 0 && curEquips.Count >= maxItemCount)
        {
            if (EquipTempData.TempData.refCurPage > totalPage)
            {
                EquipTempData.TempData.refCurPage--;
            }
            else if (EquipTempData.TempData.refCurPage == totalPage)
            {
                downBack.spriteName = "ui_main_button_05_00";
                downFont.spriteName = "ui_main_button_05_xiayiye00";
                btnDown.enabled = false;
            }
        }

        // Page-up is disabled whenever the result is page 1.
        if (EquipTempData.TempData.refCurPage == 1)
        {
            upBack.spriteName = "ui_main_button_05_00";
            upFont.spriteName = "ui_main_button_05_shangyiye00";
            btnUp.enabled = false;
        }

        lblPage.text = string.Format("{0}/{1}", EquipTempData.TempData.refCurPage, totalPage);
    }

    /// <summary>
    /// 下翻页
    /// </summary>
    private void OnDown()
    {
        int totalCount = curEquips.Count;
        // End index of the page after the one being opened; if the list does not reach past it,
        // the opened page is the last: on page 1 with 18 items, 18 <= 18 disables page-down.
        int curEndCount = (EquipTempData.TempData.refCurPage + 1) * maxItemCount;
        //当前放下一页最大数
        if (totalCount <= curEndCount)
        {
            downBack.spriteName = "ui_main_button_05_00";
            downFont.spriteName = "ui_main_button_05_xiayiye00";
            btnDown.enabled = false;
        }

        // Leaving page 1 enables page-up if its sprite shows it disabled.
        if (upBack.spriteName == "ui_main_button_05_00")
        {
            upBack.spriteName = "ui_main_button_05";
            upFont.spriteName = "ui_main_button_05_shangyiye";
            btnUp.enabled = true;
        }

        EquipTempData.TempData.refCurPage++;
        SetPage();
        ShowCurrentPage();
    }

    /// <summary>
    /// 上翻页
    /// </summary>
    private void OnUp()
    {
        // Steps back a page; page-up is disabled on reaching page 1, and page-down ends up enabled
        // because a later page now exists.
        EquipTempData.TempData.refCurPage--;
        SetPage();

        if (EquipTempData.TempData.refCurPage == 1)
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
    #endregion
}
