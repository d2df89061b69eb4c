/*
 * Drives a gem-socketing panel that first shows a paged list of equipment and, once a piece is
 * picked, a paged list of stones that fit its type beside its hole slots. Picking a stone places
 * it as a pending stone in the first open unbound hole; OnMosaic then raises OnPutOn or OnTackOff
 * and locks the action button until RspAddStone, RspRemoveStone or RspOpenHole applies the server
 * result. EquipTempData.TempData carries state across panel openings: the waitMos flag, the
 * pending equipment and stone uids, the last clicked equipment and both page counters.
 * curStoneOrEquip selects which list, page counter and trough set the paging methods work on, and
 * each visible row is a trough spawned from the "MosaicPool" pool and despawned on page change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Each HoleItem in holes holds one slot's state: isOpen means the slot can take a stone, isBind
/// means a stone is confirmed on the equipment, an item with isBind false is a stone picked here
/// but not yet sent, and uid is -1 when no stone uid is recorded.
/// </summary>
public class MosaicItem : UIBase
{
    /// <summary>
    /// Raised by TackOff with the equipment uid, the index of the selected hole and the request
    /// data.
    /// </summary>
    public delegate void OnTackOffHandler(int uid, int pos, MosaicItemData data);

    /// <summary>
    /// Raised by PutOn; stones has one entry per opened hole, holding the pending stone uid or 0.
    /// </summary>
    public delegate void OnPutOnHandler(int uid, int[] stones, MosaicItemData data);

    public delegate void OpenHoleHandler(int uid, MosaicItemData data);

    /// <summary>
    /// The owner must assign OnTackOff and OnPutOn before the action button is used, because
    /// TackOff and PutOn invoke them without a null check.
    /// </summary>
    public OnTackOffHandler OnTackOff;

    public OnPutOnHandler OnPutOn;

    public OpenHoleHandler OnOpenHole;

    /// <summary>
    /// Rows per page for both lists; every paging method divides by it, so with 9 rows 20 stones
    /// give pages of 9, 9 and 2.
    /// </summary>
    private int maxItemCount = 9;

    public UILabel lowNum;

    public UILabel advanceNum;

    public UILabel actorName;

    public UITexture lowTakeOff;

    public UITexture advanceTakeOff;

    public UITexture equiptIcon;

    public UILabel equiptName;

    public UISprite btnMosaic;

    public HoleItem[] holes;

    public UIButtonIntProxy btnMsg;

    /// <summary>
    /// The equipment being socketed; null means the panel is in equipment mode, which is how
    /// SetTableChildren picks its sort.
    /// </summary>
    private EquipmentItemWrap currentItem;

    public SpawnPool pool;

    public UITable tableJs;

    public UIPanel listPanel;

	public UILabel level;

	public UIButton bt;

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

    /// <summary>
    /// lowItem/bLowItem and advanceItem/bAdvanceItem are the unbound and bound forms of two
    /// function items, loaded by InitFuncItem and summed into lowCount and advanceCount.
    /// </summary>
    private FunctionCommonItemWrap lowItem;

    private FunctionCommonItemWrap advanceItem;

    private FunctionCommonItemWrap bLowItem;

    private FunctionCommonItemWrap bAdvanceItem;

    private int lowCount;

    private int advanceCount;

    /// <summary>
    /// goodsTroughs and stoneTroughs hold only the rows spawned for the current page, while
    /// curEquips and curStones hold the full sorted lists the pages are cut from.
    /// </summary>
    private List<GoodsTrough> goodsTroughs;

    private List<StoneTrough> stoneTroughs;

    private List<EquipmentItemWrap> curEquips;

    private List<StoneItemWrap> curStones;

    /// <summary>
    /// Reused buffer returned to the table by SetTableChildren; it is cleared and refilled on each
    /// sort.
    /// </summary>
    private List<Transform> ch;

    /// <summary>
    /// The hole the action button works on: a selected bound hole for removal, or the hole that
    /// just received a pending stone.
    /// </summary>
    private HoleItem currentHole;

    public UnityEngine.Transform stoneItemTran;

    public UnityEngine.Transform goodsItemTran;

    public StoneTip stoneTipJs;

    public FrontWindowsEquipt windowsJs;

    private bool isMosaic;

    /// <summary>
    /// True while the stone list is shown; Ready sets it before CreateStone and OnClickEquipt
    /// clears it, so paging reads curStones and stoneCurPage or curEquips and mosCurPage.
    /// </summary>
    private bool curStoneOrEquip;

    private void Start()
    {
        // InitBase has to run before InitMosaicItem, because it creates the lists that
        // InitMosaicItem clears and fills.
        base.Start();
        this.InitBase();
        this.InitMosaicItem();
    }

    public void InitBase()
    {
        // The pool is looked up by name; if it is not registered the method logs and returns
        // before hooking the sort or creating any list.
        if (!PoolManager.Pools.TryGetValue("MosaicPool", out this.pool))
        {
            Debugger.LogError("can't find the Spawn Pool!");
            return;
        }
        // The table calls SetTableChildren to get its child order, so rows are laid out in the
        // order of the sorted trough list.
        this.tableJs.CallSort += new UITable.CustomSort(this.SetTableChildren);
        this.ch = new List<Transform>();
        this.goodsTroughs = new List<GoodsTrough>();
        this.stoneTroughs = new List<StoneTrough>();
        this.curEquips = new List<EquipmentItemWrap>();
        this.curStones = new List<StoneItemWrap>();
    }

    /// <summary>
    /// Sorts the trough list of the current mode in place and returns their transforms: equipment
    /// rows use EquipCommon.CompareEquiptByLevQty, stone rows use CompareStoneByQty.
    /// </summary>
    private List<Transform> SetTableChildren()
    {
        if (this.currentItem == null)
        {
			this.goodsTroughs.Sort(new System.Comparison<GoodsTrough>(EquipCommon.CompareEquiptByLevQty));
            this.ch.Clear();
            foreach (GoodsTrough current in this.goodsTroughs)
            {
                this.ch.Add(current.obj.transform);
            }
        }
        else
        {
            this.stoneTroughs.Sort(new Comparison<StoneTrough>(this.CompareStoneByQty));
            this.ch.Clear();
            foreach (StoneTrough current2 in this.stoneTroughs)
            {
                this.ch.Add(current2.obj.transform);
            }
        }
        return ch;
    }

    public void InitMosaicItem()
    {
        // Order matters: InitFuncItem must precede SetLowAdvanceCount, which reads those items,
        // and ClearItem must precede CreateEquiptItems, which appends to curEquips; SetWaitNet and
        // SetRetention then restore a selection from EquipTempData.
        this.InitView();
        this.InitFuncItem();
        this.SetLowAdvanceCount();
        this.InitNum();
        this.ClearItem();
        this.CreateEquiptItems();
        this.ShowCurrentPage();
        SetWaitNet();
        SetRetention();
    }

    /// <summary>
    /// Reopens the equipment the player last clicked, searching the bag map and then the equipped
    /// map; it does nothing while waitSuc is set or when no uid above 0 is stored.
    /// </summary>
    private void SetRetention()
    {
        if (EquipTempData.TempData.waitSuc)
        {
            return;
        }
        if (EquipTempData.TempData.retentionMosUid <= 0)
        {
            return;
        }
        EquipmentItemWrap equipmentItemWrap = null;
        EquipmentData.Data.equipmentMap.TryGetValue(EquipTempData.TempData.retentionMosUid, out equipmentItemWrap);
        if (equipmentItemWrap == null)
        {
            EquipmentData.Data.equiptedMap.TryGetValue(EquipTempData.TempData.retentionMosUid, out equipmentItemWrap);
        }
        if (equipmentItemWrap != null)
        {
            this.Ready(equipmentItemWrap);
        }
    }

    /// <summary>
    /// While a request is pending, rebuilds its view: selects the equipment mosEquipUid, places
    /// stoneUid again as a pending stone in the first free hole, and keeps the action button
    /// locked.
    /// </summary>
    private void SetWaitNet()
    {
        if (EquipTempData.TempData.waitMos)
        {
            EquipmentItemWrap equipmentItemWrap = null;
            EquipmentData.Data.equipmentMap.TryGetValue(EquipTempData.TempData.mosEquipUid, out equipmentItemWrap);
            if (equipmentItemWrap == null)
            {
                EquipmentData.Data.equiptedMap.TryGetValue(EquipTempData.TempData.mosEquipUid, out equipmentItemWrap);
            }
            this.Ready(equipmentItemWrap);
            if (EquipTempData.TempData.stoneUid > 0 && this.VerificateStone(EquipTempData.TempData.stoneUid))
            {
                // Same sequence as OnClickStone: ClearHole first, then return any earlier pending
                // stone, then fill the free hole.
                this.ClearHole();
                int num = 0;
                this.ChangeUnbindStone(ref num);
                this.SetEmptyHole(num, EquipTempData.TempData.stoneUid);
                this.tableJs.Reposition();
            }
            SetUnEnableState();
        }
    }

    /// <summary>
    /// Greys the action button and disables its collider so no second request is sent while one is
    /// pending; SetEnableState reverses this when a response arrives.
    /// </summary>
    public void SetUnEnableState()
    {
        spriteDec.spriteName = "ui_main_button_02_0";
        SetGrayColor(spriteFont);
        btnBox.enabled = false;
    }

    private void SetEnableState()
    {
        spriteDec.spriteName = "ui_main_button_02";
        SetSpriteColor(spriteFont, new Color(1f, 1f, 1f, 1f));
        btnBox.enabled = true;
    }

    private void InitFuncItem()
    {
        this.lowItem = ItemManager.Instance.GetFunItem(4003, false);
        this.bLowItem = ItemManager.Instance.GetFunItem(4003, true);
        this.advanceItem = ItemManager.Instance.GetFunItem(4008, false);
        this.bAdvanceItem = ItemManager.Instance.GetFunItem(4008, true);
    }

    /// <summary>
    /// Merges bag and equipped items into one list, sorts it with EquipCommon.SortByLevQty and
    /// starts at page 1; InitPageData only sets the arrows and label, the rows are spawned later by
    /// ShowCurrentPage.
    /// </summary>
    private void CreateEquiptItems()
    {
        foreach (KeyValuePair<int, EquipmentItemWrap> current in EquipmentData.Data.equipmentMap)
        {
            this.curEquips.Add(current.Value);
        }
        foreach (KeyValuePair<int, EquipmentItemWrap> current2 in EquipmentData.Data.equiptedMap)
        {
            this.curEquips.Add(current2.Value);
        }
        this.curEquips.Sort(new System.Comparison<EquipmentItemWrap>(EquipCommon.SortByLevQty));
        EquipTempData.TempData.mosCurPage = 1;
        this.InitPageData();
        this.tableJs.Reposition();
    }

    /// <summary>
    /// Keeps only stones whose eType array contains the selected equipment's nType, sorts them and
    /// shows page 1; it reads currentItem, so Ready assigns it before calling here.
    /// </summary>
    private void CreateStone()
    {
        this.curStones.Clear();
        foreach (KeyValuePair<int, StoneItemWrap> current in EquipmentData.Data.stoneMap)
        {
            int num = Array.FindIndex<int>(current.Value.eType, (int p) => { return p == (int)this.currentItem.nType; });
            if (num != -1)
            {
                this.curStones.Add(current.Value);
            }
        }
        this.curStones.Sort(new Comparison<StoneItemWrap>(this.SortStoneByQty));
        EquipTempData.TempData.stoneCurPage = 1;
        this.InitPageData();
        this.ShowCurrentPage();
    }

    /// <summary>
    /// Orders rows ascending by quality, then effect, then isBind (unbound first), then level, then
    /// the count shown on the row, parsed from its label text, which must therefore hold an
    /// integer.
    /// </summary>
    private int CompareStoneByQty(StoneTrough x, StoneTrough y)
    {
        int byQuality = x.stoneItem.quality.CompareTo(y.stoneItem.quality);
        if (byQuality != 0)
        {
            return byQuality;
        }
        int byEffect = x.stoneItem.effect.CompareTo(y.stoneItem.effect);
        if (byEffect != 0)
        {
            return byEffect;
        }
        int byBind = x.stoneItem.isBind.CompareTo(y.stoneItem.isBind);
        if (byBind != 0)
        {
            return byBind;
        }
        int byLevel = x.stoneItem.level.CompareTo(y.stoneItem.level);
        if (byLevel != 0)
        {
            return byLevel;
        }
        return int.Parse(x.num.text).CompareTo(int.Parse(y.num.text));
    }

    /// <summary>
    /// Same keys as CompareStoneByQty but on the data, ending with the num field, so curStones and
    /// the spawned rows follow the same order.
    /// </summary>
    public int SortStoneByQty(StoneItemWrap x, StoneItemWrap y)
    {
        int byQuality = x.quality.CompareTo(y.quality);
        if (byQuality != 0)
        {
            return byQuality;
        }
        int byEffect = x.effect.CompareTo(y.effect);
        if (byEffect != 0)
        {
            return byEffect;
        }
        int byBind = x.isBind.CompareTo(y.isBind);
        if (byBind != 0)
        {
            return byBind;
        }
        int byLevel = x.level.CompareTo(y.level);
        if (byLevel != 0)
        {
            return byLevel;
        }
        return x.num.CompareTo(y.num);
    }

    private void SetStoneItemWrap(StoneItemWrap item)
    {
        // Each row comes from the pool and copies position, rotation and scale from the template
        // transform, since a reused instance may keep an old placement.
        GameObject gameObject = this.pool.Spawn(this.stoneItemTran).gameObject;
        UnGfx.CopyTransformPRS(gameObject.transform, this.stoneItemTran);
        StoneTrough component = gameObject.GetComponent<StoneTrough>();
        component.stoneItem = item;
        SetUITexIcon(component.texture, item.icon);
        component.uid = item.uId;
        // The row's button carries the stone uid and targets this object, so a click reports that
        // uid back here.
        component.btnMsg.data = item.uId;
        component.btnMsg.target = base.gameObject;
        component.lockSprite.alpha = ((!component.stoneItem.isBind) ? 0f : 1f);
		EquipCommon.SetQualityColor(component);
        // The label starts at the stone's full count; SetEmptyHole and the return paths later
        // change this text directly.
        component.num.text = item.num.ToString();
        component.table = this.tableJs;
        this.stoneTroughs.Add(component);
    }

    /// <summary>
    /// Ignored while a request is pending; otherwise stores the uid for SetRetention and opens one
    /// reused detail window whose OnShowEquipTip callback is Ready.
    /// </summary>
    private void OnClickGoods(int n)
    {
        if (EquipTempData.TempData.waitMos)
        {
            return;
        }
        EquipTempData.TempData.retentionMosUid = n;
        GoodsTrough goodsTrough = goodsTroughs.Find((GoodsTrough gt) => { return gt.equiptItem.uId == n; });
        EquipmentItemWrap equiptItem = goodsTrough.equiptItem;

        if (windowsJs == null)
        {
            windowsJs = UIBase.CreateUI<FrontWindowsEquipt>("Prefabs/UI/FrontWindowsEquipt");
        }
        windowsJs.currentItem = equiptItem;
        windowsJs.goodTrough = goodsTrough;
        windowsJs.lblEquip.text = "镶嵌";
        windowsJs.OnShowEquipTip = Ready;
        windowsJs.tipType = EquipTipType.Dis;
        windowsJs.InitData();
    }

	/// <summary>
	/// Switches the panel to stone mode for item: hole slots are reset only when a previous item
	/// was selected, because InitView already reset them otherwise.
	/// </summary>
	private void Ready (EquipmentItemWrap item)
	{
		if (currentItem != null)
		{
			InitHoles ();
        }
        // currentItem must be set before InitEquiptStones and CreateStone, which both read it.
        currentItem = item;
		InitEquiptStones ();
		if (currentItem.player != null) 
		{
			actorName.text = currentItem.player.actorName;
		}
		// A strengthening level of 0 hides the label instead of showing "+0".
		if (currentItem.strongLevel > 0) {
			level.alpha = 1f;
			level.text = "+" + currentItem.strongLevel.ToString ();
		} else {
			level.alpha = 0f;
		}
        btnMsg.data = this.currentItem.uId;
		SetUITexIcon (equiptIcon, currentItem.icon);
		EquipCommon.SetQualityColor(equiptName, currentItem);

        // Equipment rows are despawned here because CreateStone's ShowCurrentPage only clears the
        // trough list of stone mode.
        for (int i = 0; i < this.goodsTroughs.Count; i++)
        {
            this.pool.Despawn(this.goodsTroughs[i].obj.transform);
        }
        this.goodsTroughs.Clear();
        curStoneOrEquip = true;
        this.CreateStone();
        this.tableJs.Reposition();
    }

    /// <summary>
    /// Resets every slot to closed, empty, unselected, unbound and with uid -1, and restores the
    /// button sprite used for putting a stone on.
    /// </summary>
    private void InitHoles()
    {
        btnMosaic.spriteName = "ui_item_button_xiangqian";
        HoleItem[] array = this.holes;
        for (int i = 0; i < array.Length; i++)
        {
            HoleItem holeItem = array[i];
            holeItem.isBind = false;
            holeItem.isChoose = false;
            holeItem.isOpen = false;
            holeItem.item = null;
            holeItem.openHole.text = "打孔";
            SetUITexIcon(holeItem.stone, "UI/Picture/ui_skill_back_lock");
            holeItem.sprite.spriteName = "ui_iconback00";
            holeItem.sprite.color = this.GetColor(false);
            holeItem.uid = -1;
        }
    }

    /// <summary>
    /// Opens the first hole-count slots and marks each non-null entry of stones as bound at the
    /// same index; with hole 2 and stones [s, null], slot 0 shows s as bound and slot 1 is open and
    /// empty.
    /// </summary>
    private void InitEquiptStones()
    {
        if (this.currentItem.hole > 0)
        {
            for (int i = 0; i < this.currentItem.hole; i++)
            {
                this.holes[i].openHole.text = string.Empty;
                this.holes[i].isOpen = true;
                SetUITexIcon(this.holes[i].stone, "UI/Picture/ui_skill_back_insert");
            }
            for (int j = 0; j < this.currentItem.stones.Length; j++)
            {
                if (this.currentItem.stones[j] != null)
                {
					this.holes[j].item = this.currentItem.stones[j];
					this.holes[j].isBind = true;
					this.holes[j].uid = this.currentItem.stones[j].uId;
                    this.SetUITexIcon(this.holes[j].stone, this.currentItem.stones[j].icon);
                    this.holes[j].sprite.spriteName = "ui_iterm_back_inserted";
                }
            }
        }
    }

    /// <summary>
    /// Takes a pending stone back: if its row is on the current page its count label goes up by
    /// one, and if the stone had left curStones it is added back, re-sorted and the page redrawn;
    /// the slot is then emptied.
    /// </summary>
    private void ClickUnbindHole(HoleItem item)
    {
        if (item.uid > 0)
        {
            Debugger.Log("unbind");
            bool flag = false;
            StoneTrough stoneTrough = null;
            foreach (StoneTrough current in this.stoneTroughs)
            {
                if (item.uid == current.stoneItem.uId)
                {
                    stoneTrough = current;
                }
            }
            // The stone is still in curStones when its count was above 1 at placement, so only the
            // label needs changing.
            if (this.curStones.Find((StoneItemWrap p) => { return p.uId == item.uid; }) != null)
            {
                flag = true;
            }
            if (stoneTrough != null)
            {
                stoneTrough.num.text = (int.Parse(stoneTrough.num.text) + 1).ToString();
                
            }
            if (!flag)
            {
                this.curStones.Add(EquipmentData.Data.stoneMap[item.uid]);
                this.curStones.Sort(new Comparison<StoneItemWrap>(this.SortStoneByQty));
                this.SetAddPage();
                this.ShowCurrentPage();
            }
        }
        item.uid = -1;
        this.SetUITexIcon(item.stone, "UI/Picture/ui_skill_back_insert");
        item.item = null;
        this.tableJs.Reposition();
    }

    /// <summary>
    /// Toggles selection of a bound hole for removal: clicking the selected hole deselects it and
    /// clears currentHole, and clicking another hole deselects the old one first, so at most one
    /// hole is tinted.
    /// </summary>
    private void ClickBindHole(HoleItem item)
    {
        if (this.currentHole == item)
        {
            if (this.currentHole.isChoose)
            {
                this.currentHole.sprite.color = this.GetColor(false);
                this.currentHole.isChoose = false;
                this.btnMosaic.spriteName = "ui_item_button_xiangqian";
                this.currentHole = null;
            }
            else
            {
                btnMosaic.spriteName = "ui_item_button_chaixie";
                this.currentHole.isChoose = true;
                this.currentHole.sprite.color = this.GetColor(true);
            }
        }
        else
        {
            if (this.currentHole != null)
            {
                this.currentHole.sprite.color = this.GetColor(false);
                this.currentHole.isChoose = false;
            }
            this.currentHole = item;
            btnMosaic.spriteName = "ui_item_button_chaixie";
            this.currentHole.isChoose = true;
            this.currentHole.sprite.color = this.GetColor(true);
        }
    }

    /// <summary>
    /// Ignored while a request is pending; clicking a closed slot offers to open the first closed
    /// slot in array order whatever index was clicked, because holes open in order; open empty
    /// slots do nothing.
    /// </summary>
    private void OnClickHole(int n)
    {
        if (EquipTempData.TempData.waitMos)
        {
            return;
        }
        if (!this.holes[n].isOpen)
        {
            for (int i = 0; i < this.holes.Length; i++)
            {
                if (!this.holes[i].isOpen)
                {
                    this.ShowTip(i);
                    break;
                }
            }
        }
        else if (this.holes[n].item != null)
        {
            if (!this.holes[n].isBind)
            {
                this.ClickUnbindHole(this.holes[n]);
                return;
            }
            else
            {
                this.ClickBindHole(this.holes[n]);
            }
        }
    }

    /// <summary>
    /// Selected holes get red 1 with green and blue at 100/255, others plain white; the alpha is 1
    /// in both cases.
    /// </summary>
    public Color GetColor(bool choose)
    {
        Color result = default(Color);
        if (choose)
        {
            result.r = 1f;
            result.b = 100f / 255f;
            result.g = 100f / 255f;
            result.a = 1f;
        }
        else
        {
            result.r = 1f;
            result.b = 1f;
            result.g = 1f;
            result.a = 1f;
        }
        return result;
    }

    /// <summary>
    /// Counts hole-opening items across functionMap, of type AdvanceHole for slot indexes above 1
    /// and of type Hole for slots 0 and 1; with none it warns, otherwise it creates a new StoneTip
    /// for the slot.
    /// </summary>
    private void ShowTip(int n)
    {
        int num = 0;

        if (currentItem == null)
        {
            return;
        }
        foreach (KeyValuePair<int, FunctionCommonItemWrap> current in EquipmentData.Data.functionMap)
        {
            if (n > 1)
            {
                if (current.Value.nType == FunctionType.AdvanceHole)
                {
                    num += current.Value.num;
                }
            }
            else
            {
                if (current.Value.nType == FunctionType.Hole)
                {
                    num += current.Value.num;
                }
            }
        }
        if (num == 0)
        {
            if (n > 1)
            {
                EquipCommon.DisplayWarn("缺少高级打孔石");
            }
            else
            {
                EquipCommon.DisplayWarn("缺少低级打孔石");
            }
            return;
        }
		stoneTipJs = UIBase.CreateUI<StoneTip>("Prefabs/UI/StoneTip");

        stoneTipJs.parent = base.gameObject;
        stoneTipJs.equipment = currentItem;
        stoneTipJs.mosaicUI = this;
        stoneTipJs.ShowStoneTip(n, holes[n]);
    }

    /// <summary>
    /// Checks the first four slots: it rejects a stone when all four are open and bound, when no
    /// open slot is free of a bound stone, or when a bound stone already has the same effect; with
    /// three open and one bound the count checks pass.
    /// </summary>
    private bool VerificateStone(int n)
    {
        int openCount = 0;
        int boundCount = 0;
        for (int i = 0; i < 4; i++)
        {
            if (this.holes[i].isOpen)
            {
                openCount++;
            }
            if (this.holes[i].isBind)
            {
                boundCount++;
            }
        }
        if (openCount == 4 && boundCount == 4)
        {
            EquipCommon.DisplayWarn("孔满了");
            return false;
        }
        if (openCount == boundCount)
        {
            EquipCommon.DisplayWarn("没有足够的孔");
            return false;
        }
        HoleItem[] array = this.holes;
        for (int j = 0; j < array.Length; j++)
        {
            HoleItem holeItem = array[j];
            if (holeItem.item != null && holeItem.item.effect == EquipmentData.Data.stoneMap[n].effect && holeItem.isBind)
            {
                EquipCommon.DisplayWarn("已经镶嵌过该类型的宝石");
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Finds the first open unbound slot among the first four and stores its index in currentIndex;
    /// if none is found the caller's value is kept. A pending stone still recorded there by uid is
    /// given back to the list before the slot is refilled.
    /// </summary>
    private void ChangeUnbindStone(ref int currentIndex)
    {
        int j;
        for (int i = 0; i < 4; i++)
        {
            if (!this.holes[i].isBind && this.holes[i].isOpen)
            {
                currentIndex = i;
                break;
            }
        }
        if (this.holes[currentIndex].uid > 0)
        {
            bool flag = false;
            StoneTrough stoneTrough = null;
            j = 0;
            foreach (StoneTrough current in this.stoneTroughs)
            {
                if (this.holes[currentIndex].uid == current.stoneItem.uId)
                {
                    flag = true;
                    // j at 0 means no matching row has been seen yet; among several rows with that
                    // uid the one with the smallest count is chosen.
                    if (j == 0)
                    {
                        j = int.Parse(current.num.text);
                        stoneTrough = current;
                    }
                    else if (j > int.Parse(current.num.text))
                    {
                        j = int.Parse(current.num.text);
                        stoneTrough = current;
                    }
                }
            }
            if (stoneTrough != null)
            {
                stoneTrough.num.text = (int.Parse(stoneTrough.num.text) + 1).ToString();
            }
            if (!flag)
            {
                this.curStones.Add(EquipmentData.Data.stoneMap[this.holes[currentIndex].uid]);
                this.curStones.Sort(new Comparison<StoneItemWrap>(this.SortStoneByQty));
                this.SetAddPage();
                this.ShowCurrentPage();
            }
        }
    }

    /// <summary>
    /// Puts stone n into the slot: when its count is 1 it leaves the stone list and the page is
    /// recalculated, otherwise the row label shows num minus 1. Either way the slot becomes
    /// currentHole so OnMosaic takes the put-on path.
    /// </summary>
    private void SetEmptyHole(int currentIndex, int n)
    {
        StoneItemWrap stoneItemWrap = this.curStones.Find((StoneItemWrap p) => { return p.uId == n; });
        if (stoneItemWrap != null)
        {
            if (stoneItemWrap.num == 1)
            {
                this.curStones.Remove(stoneItemWrap);
                SetReducePage();
                this.ShowCurrentPage();
                this.holes[currentIndex].uid = stoneItemWrap.uId;
                SetUITexIcon(this.holes[currentIndex].stone, stoneItemWrap.icon);
                this.holes[currentIndex].item = stoneItemWrap;
                this.currentHole = this.holes[currentIndex];
            }
            else
            {
                this.holes[currentIndex].uid = stoneItemWrap.uId;
                SetUITexIcon(this.holes[currentIndex].stone, stoneItemWrap.icon);
                this.holes[currentIndex].item = stoneItemWrap;
                StoneTrough stoneTrough = this.stoneTroughs.Find((StoneTrough p) => { return p.uid == n; });
                if (stoneTrough != null)
                {
                    stoneTrough.num.text = (stoneItemWrap.num - 1).ToString();
                }
                this.currentHole = this.holes[currentIndex];
            }


        }
    }

    /// <summary>
    /// Validates stone n, then ClearHole drops the item of pending slots but keeps their uid, which
    /// lets ChangeUnbindStone still return the earlier pending stone's count before SetEmptyHole
    /// fills the slot.
    /// </summary>
    private void OnClickStone(int n)
    {
        if (EquipTempData.TempData.waitMos)
        {
            return;
        }
        if (this.VerificateStone(n))
        {
            this.ClearHole();
            int num = 0;

            this.ChangeUnbindStone(ref num);
            this.SetEmptyHole(num, n);
            this.tableJs.Reposition();
        }
    }

    /// <summary>
    /// Builds an equipment row from the pool like SetStoneItemWrap, naming it after goodId and
    /// wiring its button to report the equipment uid.
    /// </summary>
    private void SetEquiptItemWrap(EquipmentItemWrap item)
    {
        GameObject gameObject = this.pool.Spawn(this.goodsItemTran).gameObject;
        UnGfx.CopyTransformPRS(gameObject.transform, this.goodsItemTran);
        GoodsTrough component = gameObject.GetComponent<GoodsTrough>();
        component.equiptItem = item;
        SetUITexIcon(component.texture, item.icon);
        component.lblName.text = item.name;
        component.lblName.MakePixelPerfect ();
		component.uid = item.uId;
        gameObject.name = "EquipMos" + item.goodId;
        NGUITools.ResetParent(gameObject);
        // For level 0 the text is still set but the label is hidden by alpha 0.
        if (item.strongLevel > 0)
        {
            component.lblLevel.alpha = 1f; ;
            component.lblLevel.text = "+" + item.strongLevel.ToString();
        }
        else
        {
            component.lblLevel.alpha = 0f;
			component.lblLevel.text = "+" + item.strongLevel.ToString();
        }
        component.btnMsg.data = item.uId;
        component.btnMsg.target = base.gameObject;
        if (item.isBind)
        {
            component.lockSprite.alpha = 1f;
        }
        else
        {
            component.lockSprite.alpha = 0f;
        }
        EquipCommon.SetQualityColor (component);

		// Items with no owner get an empty actor name; otherwise EquipCommon.GetText formats the
		// name for the label's font.
		component.actorName.text = item.player == null ? string.Empty : EquipCommon.GetText(component.actorName.font, item.player.actorName);
        component.table = this.tableJs;
        this.goodsTroughs.Add(component);
    }

    /// <summary>
    /// Resets the top area to no equipment selected, with an empty icon, empty labels, all slots
    /// closed and no hole selected.
    /// </summary>
    public void InitView()
    {
        this.lowNum.text = string.Empty;
        this.advanceNum.text = string.Empty;
        this.currentItem = null;
        SetUITexIcon(this.equiptIcon, "UI/Picture/ui_iterm_iconback_wuqi");
        this.actorName.text = string.Empty;
        this.equiptName.text = string.Empty;
        this.currentHole = null;
        this.InitHoles();
        level.alpha = 0f;
    }

    /// <summary>
    /// Sums bound and unbound counts, with null items counting 0; for example lowItem 2 and
    /// bLowItem 3 give lowCount 5.
    /// </summary>
    private void SetLowAdvanceCount()
    {
        this.lowCount = 0;
        this.advanceCount = 0;
        if (this.lowItem != null)
        {
            this.lowCount += this.lowItem.num;
        }
        if (this.bLowItem != null)
        {
            this.lowCount += this.bLowItem.num;
        }
        if (this.advanceItem != null)
        {
            this.advanceCount += this.advanceItem.num;
        }
        if (this.bAdvanceItem != null)
        {
            this.advanceCount += this.bAdvanceItem.num;
        }
    }

    private void InitNum()
    {
        this.lowNum.text = this.lowCount.ToString();
        this.advanceNum.text = this.advanceCount.ToString();
    }

    public void ClearItem()
    {
        this.curStones.Clear();
        this.curEquips.Clear();
    }

    /// <summary>
    /// With a bound hole selected the button removes its stone, and with an open slot holding a
    /// pending stone it sends that stone; any other state, including no selection, shows a warning.
    /// </summary>
    private void OnMosaic()
    {
        if (EquipTempData.TempData.waitMos)
        {
            return;
        }
        if (this.currentHole != null)
        {
            if (this.currentHole.isBind)
            {
                this.TackOff();
            }
            else if (this.currentHole.isOpen && this.currentHole.item != null)
            {
                this.PutOn();
            }
            else
            {
                EquipCommon.DisplayWarn("选择要镶嵌的宝石");
            }
        }
        else
        {
            EquipCommon.DisplayWarn("选择要镶嵌的宝石");
        }
    }

    /// <summary>
    /// Builds one entry per opened slot: with hole 3 and a pending stone in slot 1 the array is [0,
    /// uid, 0] and mosaIndex is 1; bound and empty slots both send 0.
    /// </summary>
    private void PutOn()
    {
        List<int> list = new List<int>();
        MosaicItemData data = new MosaicItemData();
      
        for (int i = 0; i < this.currentItem.hole; i++)
        {
            if (this.holes[i].item != null && !holes[i].isBind)
            {
                list.Add(this.holes[i].uid);
                data.mosaIndex = i;
            }
            else
            {
                list.Add(0);
            }
        }

		data.mosaStoneUid = this.currentHole.uid;
		data.mosaEquiptItem = this.currentItem;

        OnPutOn(this.currentItem.uId, list.ToArray(), data);
        // The wait flag and both uids are stored so SetWaitNet can rebuild this state if the panel
        // is reopened before the response.
        SetUnEnableState();
        EquipTempData.TempData.waitMos = true;
        EquipTempData.TempData.mosEquipUid = currentItem.uId;
        EquipTempData.TempData.stoneUid = currentHole.uid;
    }

    /// <summary>
    /// Needs a free bag slot; stones above level 6 need an advanced removal item and others a low
    /// one, and SetUseItem decides which form is spent.
    /// </summary>
    private void TackOff()
    {
        ItemData itemData = ItemManager.Instance.GetItemData();
        if (itemData.GetGirdNum() >= itemData.maxGird)
        {
            EquipCommon.DisplayWarn("背包空间不足");
            return;
        }
		MosaicItemData data = new MosaicItemData();
        if (this.currentHole.item.level > 6)
        {
            if (this.advanceCount <= 0)
            {
                EquipCommon.DisplayWarn("缺少高级拆卸石");
                return;
            }
            this.SetUseItem(this.bAdvanceItem, this.advanceItem, out data.mosaTakeOffStone);
        }
        else
        {
            if (this.lowCount <= 0)
            {
                EquipCommon.DisplayWarn("缺少低级拆卸石");
                return;
            }
            this.SetUseItem(this.bLowItem, this.lowItem, out data.mosaTakeOffStone);
        }
        // The hole index is found by reference, so it is the array position of currentHole.
        int holeIndex = Array.FindIndex<HoleItem>(holes, (HoleItem h) => { return h == currentHole; });
        data.mosaIndex = holeIndex;
        data.mosaEquiptItem = this.currentItem;

        data.mosaGoodId = currentHole.item.goodId;
        OnTackOff(currentItem.uId, holeIndex, data);
        SetUnEnableState();
        EquipTempData.TempData.waitMos = true;
        EquipTempData.TempData.mosEquipUid = currentItem.uId;
        EquipTempData.TempData.stoneUid = currentHole.uid;
    }

    /// <summary>
    /// Prefers the bound form when its count is not 0, then the unbound form with a non-zero count,
    /// else null; for a bound count of 0 and an unbound count of 4 it picks the unbound item.
    /// </summary>
    private void SetUseItem(FunctionCommonItemWrap bFunItem, FunctionCommonItemWrap funItem, out FunctionCommonItemWrap useItem)
    {
        useItem = null;
        if (bFunItem != null)
        {
            if (bFunItem.num != 0)
            {
                useItem = bFunItem;
            }
            else if (funItem != null && funItem.num != 0)
            {
                useItem = funItem;
            }
        }
        else if (funItem != null && funItem.num != 0)
        {
            useItem = (funItem as FunctionCommonItemWrap);
        }
    }

    /// <summary>
    /// Applies a successful put-on only if the same equipment is still shown: the slot holding that
    /// pending uid becomes bound, its uid goes back to -1 and the selection is cleared.
    /// </summary>
    public void RspAddStone(int equipUid, int stoneUid)
    {

        if (this.currentItem.uId != equipUid)
        {
            return;
        }

        HoleItem holeData = System.Array.Find<HoleItem>(this.holes, (HoleItem h) => { return h.uid == stoneUid; });
        if (holeData == null)
        {
            return;
        }
        holeData.isBind = true;
        holeData.sprite.spriteName = "ui_iterm_back_inserted";
        // The tint reads currentHole before currentHole is set to null on the next lines.
        holeData.sprite.color = this.GetColor(this.currentHole.isChoose);
        holeData.uid = -1;
        this.currentHole = null;
        SetEnableState();
    }

    /// <summary>
    /// Removal counts are refreshed and the button re-enabled first, so they update even when the
    /// request failed or the panel now shows other equipment.
    /// </summary>
    public void RspRemoveStone(int stoneuid, int costGoodId, int equipUid, bool success, int goodid)
    {
        
        HoleItem holeData = null;
        this.lowCount = 0;
        this.advanceCount = 0;
        this.lowCount += this.lowItem == null ? 0 : this.lowItem.num;
        this.lowCount += this.bLowItem == null ? 0 : this.bLowItem.num;
        this.advanceCount += this.advanceItem == null ? 0 : this.advanceItem.num;
        this.advanceCount += this.bAdvanceItem == null ? 0 : this.bAdvanceItem.num;
        this.lowNum.text = this.lowCount.ToString();
        this.advanceNum.text = this.advanceCount.ToString();
        SetEnableState();
        if (!success)
        {
            MessageBox box = MessageBox.Create(MsgBoxBtn.Single);
            box.Text = "拆卸失败";
            return;
        }
        if (equipUid != this.currentItem.uId)
        {
            return;
        }
        // The slot is matched by goodId rather than uid; when several match, the last one in array
        // order wins.
        foreach (HoleItem current in this.holes)
        {
            if (current.item != null && current.item.goodId == goodid)
            {
                holeData = current;
            }
        }
        if (holeData == null)
        {
            return;
        }
        // A stone found in curStones only needs its row count raised; otherwise it is added back
        // and the list re-sorted and redrawn.
        StoneItemWrap stoneItemWrap = this.curStones.Find((StoneItemWrap p) => { return p.uId == stoneuid; });


        if (stoneItemWrap != null)
        {
            Debugger.Log("error");
			StoneTrough stoneTrough = this.stoneTroughs.Find((StoneTrough p) =>
            {
                return p.stoneItem.uId == stoneuid;

            });
            if (stoneTrough != null)
            {
                stoneTrough.num.text = (int.Parse(stoneTrough.num.text) + 1).ToString();
            }
        }
        else
        {
            this.curStones.Add(EquipmentData.Data.stoneMap[stoneuid]);
            this.curStones.Sort(new System.Comparison<StoneItemWrap>(this.SortStoneByQty));
            this.SetAddPage();
            this.ShowCurrentPage();
        }
        // The freed slot returns to open, empty, unselected and unbound, and the button goes back
        // to its put-on sprite.
        holeData.isBind = false;
        this.SetUITexIcon(holeData.stone, "UI/Picture/ui_skill_back_insert");
        holeData.item = null;
        holeData.uid = -1;
        this.tableJs.Reposition();
        holeData.sprite.spriteName = "ui_iconback00";
        holeData.sprite.color = this.GetColor(false);
        holeData.isChoose = false;
        this.currentHole = null;
        this.btnMosaic.spriteName = "ui_item_button_xiangqian";
        this.ClearHole();
    }

    /// <summary>
    /// Returns to equipment mode: the selection, the stored uid and the top area are cleared, stone
    /// rows despawned, and the equipment page at mosCurPage redrawn.
    /// </summary>
    private void OnClickEquipt()
    {
        if (EquipTempData.TempData.waitMos)
        {
            return;
        }
        curStoneOrEquip = false;
        if (this.currentItem != null)
        {
            this.InitHoles();
            this.currentHole = null;
            EquipTempData.TempData.retentionMosUid = 0;
            this.currentItem = null;
            this.SetUITexIcon(this.equiptIcon, "UI/Picture/ui_iterm_iconback_wuqi");
            this.equiptName.text = string.Empty;
            this.actorName.text = string.Empty;
            this.level.alpha = 0f;

            for (int i = 0; i < this.stoneTroughs.Count; i++)
            {
                this.pool.Despawn(this.stoneTroughs[i].obj.transform);

            }
            this.stoneTroughs.Clear();
            this.InitPageData();

            this.ShowCurrentPage();
        }
    }

    /// <summary>
    /// Re-enables the button in every case; on success for the shown equipment it opens the first
    /// closed slot in array order, matching the slot ShowTip offered.
    /// </summary>
    public void RspOpenHole(bool success, int uid)
    {
        SetEnableState();
        if (success)
        {
            if (uid == this.currentItem.uId)
            {
                
                HoleItem holeData = System.Array.Find<HoleItem>(this.holes, (HoleItem h) => { return !h.isOpen; });
                if (holeData != null)
                {
                    holeData.isOpen = true;
                    this.SetUITexIcon(holeData.stone, "UI/Picture/ui_skill_back_insert");
                    holeData.openHole.text = string.Empty;
                }
                this.ClearHole();
            }
        }
        else
        {
            EquipCommon.DisplayWarn("打孔失败");
        }
    }

    /// <summary>
    /// Drops the icon and item of pending stones but keeps their uid, and deselects every slot.
    /// </summary>
    private void ClearHole()
    {
        btnMosaic.spriteName = "ui_item_button_xiangqian";
        for (int i = 0; i < this.holes.Length; i++)
        {
            if (!this.holes[i].isBind && this.holes[i].item != null)
            {
                this.holes[i].item = null;
                this.SetUITexIcon(this.holes[i].stone, "UI/Picture/ui_skill_back_insert");
            }
            this.holes[i].isChoose = false;
            this.holes[i].sprite.color = this.GetColor(false);
        }
    }

    /// <summary>
    /// Spawns rows at indexes (page - 1) * 9 up to min(9 * page, count) - 1; with 20 items on page
    /// 3 that is indexes 18 and 19.
    /// </summary>
    private void ShowCurrentPage()
    {
        int count = 0;
        int page = 0;
        if (curStoneOrEquip)
        {
            page = EquipTempData.TempData.stoneCurPage;
            count = this.curStones.Count;
        }
        else 
        {
            page = EquipTempData.TempData.mosCurPage;
            count = this.curEquips.Count;
        }
        int num = (maxItemCount * page > count) ? count : (maxItemCount * page);
        this.ResetCurrentPage();
        for (int i = (page - 1) * maxItemCount; i < num; i++)
        {
            if (curStoneOrEquip)
            {
                this.SetStoneItemWrap(curStones[i]);
            }
            else
            {
                this.SetEquiptItemWrap(curEquips[i]);
            }
        }
        this.tableJs.Reposition();
    }

    /// <summary>
    /// Despawns and forgets the rows of the current mode before a new page is spawned.
    /// </summary>
    private void ResetCurrentPage()
    {
        if (curStoneOrEquip)
        {
            if (this.stoneTroughs.Count < 0)
            {
                return;
            }
            for (int i = 0; i < this.stoneTroughs.Count; i++)
            {
                this.pool.Despawn(this.stoneTroughs[i].obj.transform);
            }
            this.stoneTroughs.Clear();
        }
        else 
        {
            if (this.goodsTroughs.Count < 0)
            {
                return;
            }
            for (int i = 0; i < this.goodsTroughs.Count; i++)
            {
                this.pool.Despawn(this.goodsTroughs[i].obj.transform);
            }
            this.goodsTroughs.Clear();
        }
    }

    /// <summary>
    /// Disables the up arrow on page 1 and enables the down arrow only when items remain beyond
    /// this page; with 10 items on page 1, 10 &gt; 9 so down is enabled.
    /// </summary>
    private void InitPageData()
    {
        int num = 0;
        int mosCurPage = 0;
        if (curStoneOrEquip)
        {
            num = this.curStones.Count;
            mosCurPage = EquipTempData.TempData.stoneCurPage;
        }
        else 
        {
            num = this.curEquips.Count;
            mosCurPage = EquipTempData.TempData.mosCurPage;
        }
        if (mosCurPage == 1)
        {
            upBack.spriteName = "ui_main_button_05_00";
            upFont.spriteName = "ui_main_button_05_shangyiye00";
            this.btnUp.enabled = false;
        }
        else
        {
            upBack.spriteName = "ui_main_button_05";
            upFont.spriteName = "ui_main_button_05_shangyiye";
            this.btnUp.enabled = true;
        }
        if (num > mosCurPage * maxItemCount)
        {
            downBack.spriteName = "ui_main_button_05";
            downFont.spriteName = "ui_main_button_05_xiayiye";
            this.btnDown.enabled = true;
        }
        else
        {
            downBack.spriteName = "ui_main_button_05_00";
            downFont.spriteName = "ui_main_button_05_xiayiye00";
            this.btnDown.enabled = false;
        }
        this.SetPage();
    }

    /// <summary>
    /// The page count is count divided by 9 rounded up, and never below 1: 18 gives 2, 19 gives 3
    /// and 0 gives 1.
    /// </summary>
    private void SetPage()
    {
        int num = 0;
        int mosCurPage = 0;
        if (curStoneOrEquip)
        {
            num = this.curStones.Count;
            mosCurPage = EquipTempData.TempData.stoneCurPage;
        }
        else
        {
            num = this.curEquips.Count;
            mosCurPage = EquipTempData.TempData.mosCurPage;
        }
        bool flag = num % maxItemCount == 0 ? true : false;
        int pageCount = (flag) ? (num / maxItemCount) : (num / maxItemCount + 1);
        pageCount = ((pageCount == 0) ? 1 : pageCount);
        this.lblPage.text = string.Format("{0}/{1}", mosCurPage, pageCount);
    }

    /// <summary>
    /// Advances the shared page counter first, disables down when this page reaches the end and
    /// re-enables up if its sprite shows it disabled; 20 items moving to page 3 cover 27, so down
    /// is disabled.
    /// </summary>
    private void OnDown()
    {
        int num = 0;
        int mosCurPage = 0;
        if (curStoneOrEquip)
        {
            num = this.curStones.Count;
            mosCurPage = ++EquipTempData.TempData.stoneCurPage;
        }
        else
        {
            num = this.curEquips.Count;
            mosCurPage = ++EquipTempData.TempData.mosCurPage;
        }
        int shownCount = mosCurPage * maxItemCount;
        if (num <= shownCount)
        {
            downBack.spriteName = "ui_main_button_05_00";
            downFont.spriteName = "ui_main_button_05_xiayiye00";
            this.btnDown.enabled = false;
        }
        if (this.upBack.spriteName == "ui_main_button_05_00")
        {
            upBack.spriteName = "ui_main_button_05";
            upFont.spriteName = "ui_main_button_05_shangyiye";
            this.btnUp.enabled = true;
        }
        this.SetPage();
        this.ShowCurrentPage();
    }

    /// <summary>
    /// Mirror of OnDown: page 1 disables up and a disabled down arrow is re-enabled.
    /// </summary>
    private void OnUp()
    {
        int num;
        if (curStoneOrEquip)
        {
            num = --EquipTempData.TempData.stoneCurPage;
        }
        else
        {
            num = --EquipTempData.TempData.mosCurPage;
        }
        if (num == 1)
        {
            upBack.spriteName = "ui_main_button_05_00";
            upFont.spriteName = "ui_main_button_05_shangyiye00";
            this.btnUp.enabled = false;
        }
        if (this.downBack.spriteName == "ui_main_button_05_00")
        {
            downBack.spriteName = "ui_main_button_05";
            downFont.spriteName = "ui_main_button_05_xiayiye";
            this.btnDown.enabled = true;
        }
        this.SetPage();
        this.ShowCurrentPage();
    }

    /// <summary>
    /// Stone list only: when a stone added brings the count to 10, 19 and so on, a new page
    /// appears, so a disabled down arrow is enabled.
    /// </summary>
    private void SetAddPage()
    {
        bool flag = this.curStones.Count % maxItemCount == 0 ? true : false;
        int num = (flag) ? (this.curStones.Count / maxItemCount) : (this.curStones.Count / maxItemCount + 1);
        num = ((num == 0) ? 1 : num);
        if (this.curStones.Count % maxItemCount == 1
            && this.curStones.Count > maxItemCount
            && downBack.spriteName == "ui_main_button_05_00")
        {
            downBack.spriteName = "ui_main_button_05";
            downFont.spriteName = "ui_main_button_05_xiayiye";
            this.btnDown.enabled = true;
        }
        this.lblPage.text = string.Format("{0}/{1}", EquipTempData.TempData.stoneCurPage, num);
    }

    /// <summary>
    /// Stone list only: when a removal brings the count to a multiple of 9 a page has vanished;
    /// from 10 to 9 on page 2 the count is 1 page, so the page steps back to 1, while on the last
    /// page down is disabled instead.
    /// </summary>
    private void SetReducePage()
    {
        bool flag = this.curStones.Count % maxItemCount == 0 ? true : false;
        int num = (flag) ? (this.curStones.Count / maxItemCount) : (this.curStones.Count / maxItemCount + 1);
        num = ((num == 0) ? 1 : num);
        if (this.curStones.Count % maxItemCount == 0
            && this.curStones.Count >= maxItemCount)
            {
                if (EquipTempData.TempData.stoneCurPage > num)
                {
                    EquipTempData.TempData.stoneCurPage--;
                }
                else if (EquipTempData.TempData.stoneCurPage == num)
                {
                    downBack.spriteName = "ui_main_button_05_00";
                    downFont.spriteName = "ui_main_button_05_xiayiye00";
                    this.btnDown.enabled = false;
                }
            }
            if (EquipTempData.TempData.stoneCurPage == 1)
            {
                upBack.spriteName = "ui_main_button_05_00";
                upFont.spriteName = "ui_main_button_05_shangyiye00";
                this.btnUp.enabled = false;
            }
        
        this.lblPage.text = string.Format("{0}/{1}", EquipTempData.TempData.stoneCurPage, num);
    }
}
