/*
 * Drives the equipment screen for one selected party member. It lists every player as a selectable
 * icon, shows the selected player's level, experience and stats, pages through the items that
 * player may wear, and shows each body slot. Clicking an item or a worn slot opens a
 * FrontWindowsEquipt popup; confirming marks the slot as pending in
 * EquipTempData.TempData.bodyEquip, grays its icon and raises OnEquipment. SetRepWearEquipt and
 * SetRepTackOffEquipt then clear the pending mark and refresh the list, slots and stats. Paging
 * state is shared between EquipTempData.TempData.currentPage, the item count and the enabled state
 * and sprites of btnUp and btnDown, so the paging helpers must run after each change to
 * currentActorEquips.
 */
using System.Text;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnGf = UnGfx;

public class PropertyItem : UIBase
{
    #region Public Field

    /// <summary>
    /// Receives the player id and a PropertyItemData naming the slot, the item, the player and
    /// whether the item is being put on or taken off.
    /// </summary>
    public delegate void EquipHandler(int id, PropertyItemData data);

    /// <summary>
    /// Invoked without a null check by TackOffEquipment and WearEquipts, so it must be assigned
    /// before the player can confirm a change.
    /// </summary>
    public EquipHandler OnEquipment;
    /// <summary>
    /// Filled from ActorManager.Instance.playerList in InitBase; OnClickActor searches it for the
    /// newly chosen player.
    /// </summary>
    private List<PlayerData> players;
    #endregion

    #region Private Member
    /// <summary>
    /// Player whose data the panel shows. It is set by InitPlayers and OnClickActor, and almost
    /// every other method dereferences it, so InitPlayers must run first.
    /// </summary>
    private PlayerData currentPlayer;
    /// <summary>
    /// Spawn pool named "EquiptItemPool"; item rows are spawned from it and despawned back to it.
    /// </summary>
    private SpawnPool pool;
    /// <summary>
    /// Rows spawned for the visible page only. ResetCurrentPage empties it, and SetTableChildren
    /// sorts it to order the table.
    /// </summary>
    private List<GoodsTrough> goodsTroughs; 
    #endregion

    #region Gameobject Conn
    public UITable tableJs;

    public UITable actorTableJs;
    public GameObject actorTableObj;
    /// <summary>
    /// One entry per body slot, indexed the same way as item nType. UID is 0 for an empty slot, the
    /// worn item's uId once confirmed, and -1 while a change is pending. TackOff ignores slots
    /// whose UID is not positive.
    /// </summary>
    public BodyEquipt[] bodyEquipt;
    public UIPanel listPanel;
    public UISlider slider;
    public UILabel actorLevel;
    public UILabel exp;
    public UILabel pyData;
    public UIButtonMessage btnAdvance;
    public GameObject canChooseActor;
    public Transform subPlane;
    public UISlicedSprite upBack;
    public UISprite upFont;
    public UISlicedSprite downBack;
    public UISprite downFont;
    public Collider btnUp;
    public Collider btnDown;
    public UILabel lblPage;
    #endregion
    /// <summary>
    /// Chooses which stat table ShowProperty renders; InitPropertyItem resets it to the base table.
    /// </summary>
    private bool isAdvance = false;
    /// <summary>
    /// Reused buffer that SetTableChildren hands back to tableJs; chActor plays the same role for
    /// the actor table.
    /// </summary>
    private List<Transform> chEqupt;
    /// <summary>
    /// One icon per player, filled by InitPlayers; each icon's btnMsg.data holds its player id and
    /// is used to find and highlight it.
    /// </summary>
    private List<CanChooseActor> actorList;

    private List<Transform> chActor;

    /// <summary>
    /// Every item the current player may wear, filtered and sorted; each page is a slice of
    /// maxItemCount entries.
    /// </summary>
    private List<EquipmentItemWrap> currentActorEquips;

    /// <summary>
    /// Stat values indexed by stat key, rewritten by GetAddPyArray on each call. Keys read through
    /// it must stay below 25.
    /// </summary>
    private float[] pys;

    /// <summary>
    /// Only ever reset to false here, when a different player is selected.
    /// </summary>
    public bool changeEquipt;

    /// <summary>
    /// Placeholder icons for empty slots, loaded from UI/Picture by slot index, so their order must
    /// match bodyEquipt.
    /// </summary>
    private string[] equipIconPath = new string[]
        {
            "ui_iterm_iconback_jianbang",
            "ui_iterm_iconback_xianglian",
            "ui_iterm_iconback_jiezhi",
            "ui_iterm_iconback_wuqi",
            "ui_iterm_iconback_toubu",
            "ui_iterm_iconback_shangzhuang",
            "ui_iterm_iconback_yaodai",
            "ui_iterm_iconback_xiezi"
        };

    /// <summary>
    /// Career mark sprites indexed by careerType minus one, so career types 1 to 3 map to entries 0
    /// to 2.
    /// </summary>
    private string[] careerName = new string[]
        {
            "ui_main_professionmark_wei",
            "ui_main_professionmark_ce",
            "ui_main_professionmark_dou"
        };

    /// <summary>
    /// Items per page; every page calculation divides or multiplies by it.
    /// </summary>
    public int maxItemCount = 9;

    private EquipmentItemWrap currentItem;
    public FrontWindowsEquipt windowsJs;

    /// <summary>
    /// Prefab transform of "GoodsItem" from the pool; each spawned row copies its position,
    /// rotation and scale.
    /// </summary>
    private Transform GoodsItemTran;

    /// <summary>
    /// Stat key to label for the base view. Most keys index both originalPy and the pys bonus
    /// array; keys 14 and 100 are shown from health and intelligence instead.
    /// </summary>
    private Dictionary<int, string> htBase = new Dictionary<int, string>()
        {
            {14,"生命"},
            {0,"力量"},
            {1,"耐力"},
            {2,"敏捷"},
            {3,"智力"},
            {5,"身法"},
            {4,"意志"},
            {100,"潜力"},
            {8,"物攻"},
            {11,"魔攻"},
            {9,"物防"},
            {12,"魔防"}
        };

    /// <summary>
    /// Stat key to label for the advanced view; key 7 reads criDamage directly, and the others read
    /// pys.
    /// </summary>
    private Dictionary<int, string> htAdvance = new Dictionary<int, string>()
        {
            {15,"暴击"},
            {7,"暴击伤害"},
            {16,"破击"},
            {13,"法术抵抗"},
            {6,"命中"},
            {10,"闪避"},
            {22,"反击"},
        };


    #region Initialization

    /// <summary>
    /// InitBase picks currentPlayer, which InitPropertyItem needs before it can fill the item list
    /// and slots.
    /// </summary>
    private void Start()
    {
        base.Start();
        InitBase();
        InitPropertyItem();
    }

    /// <summary>
    /// Creates one icon per player under actorTableObj, with the player's name tinted by a quality
    /// derived from intelligence. Clicks are sent to this object with the player id as data. It
    /// then restores the previously chosen player from EquipTempData.TempData.playerId.
    /// </summary>
    private void InitPlayers()
    {
        
        for (var i = 0; i < players.Count; i++)
        {
            var go = Instantiate(canChooseActor) as GameObject;

            var item = go.GetComponent<CanChooseActor>();
            UnGf.Attach(actorTableObj.transform, go.transform);
            SetUITexIcon(item.icon, players[i].iconPath);
            item.gameObject.name = "ActorIcon" + i;
            item.actorName.text = players[i].actorName;
            item.actorName.color =
                QualityColor.GetPlayerColor(ActorManager.Instance.CalcQuality(players[i].intelligence));
            
            item.btnMsg.target = gameObject;
            item.btnMsg.data = players[i].id;
            item.player = players[i];

            // careerType must be 1, 2 or 3, or the index falls outside careerName.
            item.career.spriteName = careerName[(int)players[i].careerType - 1];
            item.SetStatus(false);
            actorList.Add(item);   
        }
        actorTableJs.Reposition();
        
        currentPlayer = ActorManager.Instance.GetPlayer(EquipTempData.TempData.playerId);

        // If no player matches the stored id, the main player is selected, the icon whose data is
        // 1 is highlighted, and the main player's id is stored for next time.
        if (currentPlayer == null)
        {
            currentPlayer = ActorManager.Instance.GetMainPlayer();
            actorList.Find(actorP => actorP.btnMsg.data == 1).SetStatus(true);
            EquipTempData.TempData.playerId = currentPlayer.id;
        }
        else
        {
            currentPlayer = ActorManager.Instance.GetPlayer(EquipTempData.TempData.playerId);
            actorList.Find(actorP => actorP.player.id == EquipTempData.TempData.playerId).SetStatus(true);
        }
    }
    

    /// <summary>
    /// While equipmentData.propertyDataMap holds entries, every actor icon's collider is off, so
    /// the player cannot be switched. Each slot with a pending item then shows that item's icon
    /// grayed, and its UID is set to -1 so TackOff ignores it.
    /// </summary>
    public void SetWaitNet()
    {
        bool wait = EquipmentSys.Instance.equipmentData.propertyDataMap.Count > 0 ? true : false;
        if (wait)
        {
            foreach (var item in actorList)
            {
                item.box.enabled = false;
            }
        }
        else
        {
            foreach (var item in actorList)
            {
                item.box.enabled = true;
            }
        }
        for (int i = 0; i < EquipTempData.TempData.bodyEquip.Length; i++)
        {
            if (EquipTempData.TempData.bodyEquip[i] != null)
            {
                SetUITexIcon(bodyEquipt[i].texture, EquipTempData.TempData.bodyEquip[i].icon);
                SetGrayShader(bodyEquipt[i].texture.material);
                bodyEquipt[i].UID = -1;
            }
        }
    }

    /// <summary>
    /// Stops with an error if the pool is missing. Otherwise it hooks the sort callbacks before
    /// either table repositions and creates the lists that InitPlayers fills. It then sets page 1
    /// and draws the actor data and stats.
    /// </summary>
    public void InitBase()
    {
        if (!PoolManager.Pools.TryGetValue("EquiptItemPool", out pool))
        {
            Debugger.LogError("can't find the Spawn Pool!");
            return;
        }
        GoodsItemTran = pool.prefabs["GoodsItem"].transform;
        pys = new float[25];
        tableJs.CallSort += SetTableChildren;
        actorTableJs.CallSort += SetActorTableChildren;
        chEqupt = new List<Transform>();
        chActor = new List<Transform>();
        actorList = new List<CanChooseActor>();
        goodsTroughs = new List<GoodsTrough>();
        currentActorEquips = new List<EquipmentItemWrap>();
        players = ActorManager.Instance.playerList;
        EquipTempData.TempData.currentPage = 1;
        
        InitPlayers();
        SetActorData();
        ShowProperty();
    }

    /// <summary>
    /// Sorts the spawned rows by EquipCommon.CompareEquiptByLevQty and returns their transforms in
    /// that order for tableJs to lay out.
    /// </summary>
    List<Transform> SetTableChildren()
    {
        goodsTroughs.Sort(EquipCommon.CompareEquiptByLevQty);
        chEqupt.Clear();
        foreach (var goodsTrough in goodsTroughs)
        {
            chEqupt.Add(goodsTrough.obj.transform);
        }
        return chEqupt;
    }

    /// <summary>
    /// Returns actor icons ordered by CompareId for actorTableJs to lay out.
    /// </summary>
    List<Transform> SetActorTableChildren()
    {
        actorList.Sort(CompareId);
        chActor.Clear();
        foreach (var actor in actorList)
        {
            chActor.Add(actor.actorObj.transform);
        }
        return chActor;
    }

    /// <summary>
    /// Places players with pos -1 after all others; the remaining players are ordered by ascending
    /// id. For example, (pos 1, id 3), (pos -1, id 2) and (pos 0, id 5) sort to ids 3, 5, 2. Two
    /// players with pos -1 compare equal.
    /// </summary>
    int CompareId(CanChooseActor x, CanChooseActor y)
    {
        if (x.player.pos == -1)
        {
            if (y.player.pos == -1)
            {
                return 0;
            }
            return 1;
        }
        else
        {
            if (y.player.pos == -1)
            {
                return -1;
            }
            else
            {
                return x.btnMsg.data.CompareTo(y.btnMsg.data);
            }
        }
        
    }
    #endregion

    #region Ui Operation

    /// <summary>
    /// Re-clicking the current player does nothing. Otherwise it closes any open popup, stores the
    /// new id, moves the highlight and rebuilds the whole panel for the new player.
    /// </summary>
    public void OnClickActor(int n)
    {
        if (currentPlayer.id == n)
        {
            return;
        }

        if (windowsJs != null)
        {
            windowsJs.Close();
        }

        EquipTempData.TempData.playerId = n;
        // The old icon must be unhighlighted before currentPlayer is replaced, because the lookup
        // uses the old id.
        actorList.Find(actor => actor.btnMsg.data == currentPlayer.id).SetStatus(false);

        currentPlayer = players.Find(data => data.id == n);

        actorList.Find(actor => actor.btnMsg.data == currentPlayer.id).SetStatus(true);

        if (changeEquipt)
        {
            changeEquipt = false;
        }
        SetActorData();
        InitPropertyItem();
    }

    /// <summary>
    /// At level 99 the bar is full and the label reads 0/0. Otherwise all is the experience needed
    /// for the current level, from upgradeExpTable[level].exp. At level 1 the bar fraction is
    /// exp/all. At higher levels the previous level's cumulative expall is subtracted first. For
    /// example, level 3 with exp 350, table[2].expall 300 and table[3].exp 200 gives cur 50, a bar
    /// of 0.25 and the label "50/200".
    /// </summary>
    public void SetActorData()
    {
        actorLevel.text = currentPlayer.level.ToString();
        int all = 0;
        int cur = 0;
        if (currentPlayer.level == 99)
        {
            slider.sliderValue = 1;
        }
        else
        {
            float lval = 0;
            all = (int)EquipmentData.Data.upgradeExpTable[currentPlayer.level].exp;
            if (currentPlayer.level == 1)
            {
                lval = (float)currentPlayer.exp/all;
            }
            else
            {
                cur = (int)(currentPlayer.exp -
                                 EquipmentData.Data.upgradeExpTable[currentPlayer.level - 1].expall);
                            lval =
                                (float)(currentPlayer.exp -
                                 EquipmentData.Data.upgradeExpTable[currentPlayer.level - 1].expall) /
                                all;
            }
            slider.sliderValue = lval;
        }
        exp.text = string.Format("{0}/{1}", cur, all);
    }

    /// <summary>
    /// Order matters here. Stats go back to the base view, and slots are reset to placeholders. The
    /// list is refilled and page 1 is drawn. Worn items are painted over the slots, and SetWaitNet
    /// runs last so any pending slot shows grayed on top.
    /// </summary>
    public void InitPropertyItem()
    {
        isAdvance = false;
        ShowProperty();
        ClearIcon();
        ClearItem();
        CreateEquiptItems();
        ShowCurrentPage();
        SetBodyEquiptIcon();
        SetWaitNet();
    }


    /// <summary>
    /// Puts the placeholder icon on every slot and marks each slot empty with UID 0.
    /// </summary>
    public void ClearIcon()
    {
        for (int i = 0; i < bodyEquipt.Length; i++)
        {
            SetUITexIcon(bodyEquipt[i].texture, string.Format("UI/Picture/{0}", equipIconPath[i]));
            bodyEquipt[i].UID = 0;
        }
    }

    /// <summary>
    /// Must run before CreateEquiptItems, which only appends.
    /// </summary>
    public void ClearItem()
    {
        currentActorEquips.Clear();
    }

    /// <summary>
    /// Spawns a row bound to the item. Its button carries the item's uId and targets this object,
    /// the lock sprite is visible only for bound items, and the "+level" label is hidden when
    /// strongLevel is 0. The row is added to goodsTroughs so it can be despawned later.
    /// </summary>
    private GoodsTrough CreateGoodsTrough(EquipmentItemWrap item)
    {
        var go = pool.Spawn(GoodsItemTran).gameObject;
        go.transform.CopyTransformPRS(GoodsItemTran);
        var itemSj = go.GetComponent<GoodsTrough>();
        itemSj.equiptItem = item;
        itemSj.uid = item.uId;
        itemSj.btnMsg.data = item.uId;
        itemSj.btnMsg.target = gameObject;
        itemSj.lockSprite.alpha = item.isBind ? 1 : 0;
        itemSj.gameObject.name = "EquipPro" + item.goodId;
        itemSj.texture.material = null;
        SetUITexIcon(itemSj.texture, item.icon);
        if (item.strongLevel > 0)
        {
            itemSj.lblLevel.alpha = 1;
            itemSj.lblLevel.text = "+" + item.strongLevel;
        }
        else
        {
            itemSj.lblLevel.alpha = 0;
            itemSj.lblLevel.text = "+" + item.strongLevel;
        }
        EquipCommon.SetQualityColor(itemSj);
        itemSj.table = tableJs;
        goodsTroughs.Add(itemSj);
        return itemSj;
    }

    /// <summary>
    /// Despawns the old rows, then spawns rows for indices (page-1)*maxItemCount up to
    /// min(page*maxItemCount, count). For example, 20 items on page 3 with 9 per page spawn indices
    /// 18 and 19.
    /// </summary>
    private void ShowCurrentPage()
    {
        int page = EquipTempData.TempData.currentPage;
        int max = maxItemCount*page > currentActorEquips.Count ? currentActorEquips.Count : maxItemCount*page;
        ResetCurrentPage();
        for (int i = (page-1) * maxItemCount; i < max; i++)
        {
            CreateGoodsTrough(currentActorEquips[i]);
        }
        tableJs.Reposition();
    }

    /// <summary>
    /// Returns every spawned row to the pool and empties the list.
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

    /// <summary>
    /// Adds each item from equipmentMap whose needLevel is at most the player's level and whose
    /// career is 0 or equals the player's career. Paging is reset from the count and the list is
    /// then sorted by EquipCommon.SortByLevQty.
    /// </summary>
    private void CreateEquiptItems()
    {
        foreach (var equip in EquipmentData.Data.equipmentMap)
        {
            if (currentPlayer.level >= equip.Value.needLevel)
            {
                if (equip.Value.career == 0)
                {
                    currentActorEquips.Add(equip.Value);
                }
                else
                {
                    if (currentPlayer.careerType == (CareerType) equip.Value.career)
                    {
                        currentActorEquips.Add(equip.Value);
                    }
                }
            }
        }
        InitPageData();
        currentActorEquips.Sort(EquipCommon.SortByLevQty);
    }

    /// <summary>
    /// Resets to page 1 with the up button disabled. Down is enabled only when the items fill more
    /// than one page.
    /// </summary>
    private void InitPageData()
    {
        upBack.spriteName = "ui_main_button_05_00";
        upFont.spriteName = "ui_main_button_05_shangyiye00";
        btnUp.enabled = false;
        if (currentActorEquips.Count > maxItemCount)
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
        EquipTempData.TempData.currentPage = 1;
        SetPage();
    }

    /// <summary>
    /// For each slot with a worn item, it records the uId and shows the icon, quality tint and
    /// "+level" when strongLevel is above 0. Empty slots get a white tint and a hidden level,
    /// keeping the placeholder set by ClearIcon. currentPlayer.equipments is indexed like
    /// bodyEquipt.
    /// </summary>
    private void SetBodyEquiptIcon()
    {
        for (int i = 0; i < bodyEquipt.Length; i++)
        {
            if (currentPlayer.equipments[i] != null)
            {
                bodyEquipt[i].UID = currentPlayer.equipments[i].uId;
                SetUITexIcon(bodyEquipt[i].texture, currentPlayer.equipments[i].icon);
                bodyEquipt[i].sprite.color = QualityColor.GetEquipColor(currentPlayer.equipments[i].quality);
                if (currentPlayer.equipments[i].strongLevel > 0)
                {
                    bodyEquipt[i].level.alpha = 1;
                    bodyEquipt[i].level.text = "+" + currentPlayer.equipments[i].strongLevel;
                }
                else
                {
                    bodyEquipt[i].level.alpha = 0;
                }
            }
            else
            {
                bodyEquipt[i].sprite.color = new Color(1, 1, 1);
                bodyEquipt[i].level.alpha = 0;
            }
        }
    }

    /// <summary>
    /// n is a 1-based slot number. Empty and pending slots are ignored. The popup is created on
    /// first use, filled with the worn item from equiptedMap, and given TackOffEquipment as its
    /// confirm callback.
    /// </summary>
    public void TackOff(int n)
    {
        if (bodyEquipt[n - 1].UID <= 0)
        {
            return;
        }
        if (windowsJs == null)
        {
            windowsJs = UIBase.CreateUI<FrontWindowsEquipt>("Prefabs/UI/FrontWindowsEquipt");
        }
        
        windowsJs.currentPlayer = currentPlayer;
        windowsJs.currentItem = EquipmentData.Data.equiptedMap[currentPlayer.equipments[n - 1].uId];
        windowsJs.lblEquip.text = "卸下";
        windowsJs.InitData();
        windowsJs.TackOffEquip = TackOffEquipment;
        windowsJs.tipType = EquipTipType.TackOff;
    }

    /// <summary>
    /// type is a 0-based slot index. When the bag's used grid count has reached maxGird, a message
    /// box is shown and nothing changes. Otherwise the slot is marked pending, both through UID -1
    /// and through bodyEquip at the item's nType. OnEquipment is raised with isEquipt false, and
    /// SetWaitNet grays the slot.
    /// </summary>
    private void TackOffEquipment(int type)
    {
        var iDa = ItemManager.Instance.GetItemData();
        if (iDa.GetGirdNum()>=iDa.maxGird)
        {
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "背包空间不足";
            return;
        }
        var itemData = new PropertyItemData();

        currentItem = currentPlayer.equipments[type];
        bodyEquipt[type].UID = -1;
        EquipTempData.TempData.bodyEquip[(int) currentItem.nType] = currentItem;

        itemData.equiptType = type;
        itemData.equiptPlayer = currentPlayer;
        itemData.isEquipt = false;
        itemData.equiptItem = currentItem;
        OnEquipment(currentPlayer.id, itemData);
        SetWaitNet();
    }

    /// <summary>
    /// Clears the pending mark whatever the player, but refreshes the panel only when the change
    /// was for the shown player. In that case the item returns to the list, the page count is
    /// updated and the page is redrawn. The slot's material is reset from the gray shader
    /// SetWaitNet applied, its placeholder icon, white tint and hidden level are restored, the
    /// stats are recomputed and the popup is closed.
    /// </summary>
    public void SetRepTackOffEquipt(PropertyItemData data)
    {
        EquipTempData.TempData.bodyEquip[(int) data.equiptItem.nType] = null;
        if (data.equiptPlayer.id != currentPlayer.id)
        {
            return;
        }     
        currentActorEquips.Add(data.equiptItem);
        currentActorEquips.Sort(EquipCommon.SortByLevQty);
        SetAddPage();
        ShowCurrentPage();

        SetTransparentColored(bodyEquipt[(int) data.equiptItem.nType].texture.material);
        SetUITexIcon(bodyEquipt[data.equiptType].texture, string.Format("UI/Picture/{0}", equipIconPath[data.equiptType]));
        bodyEquipt[data.equiptType].sprite.color = new Color(1, 1, 1);
        bodyEquipt[data.equiptType].level.alpha = 0;
        ShowProperty();
        if (windowsJs != null)
        {
            windowsJs.CloseUI();
        }
    }

    /// <summary>
    /// Switches the stat text to the advanced table.
    /// </summary>
    public void ClickAdvance()
    {
        isAdvance = true;
        ShowProperty();
    }

    public void ClickBase()
    {
        isAdvance = false;
        ShowProperty();
    }


    /// <summary>
    /// n is the uId carried by a clicked row. If it is not in the current list, the popup gets a
    /// null item.
    /// </summary>
    public void OnClickGoods(int n)
    {
        if (windowsJs == null)
        {
            windowsJs = UIBase.CreateUI<FrontWindowsEquipt>("Prefabs/UI/FrontWindowsEquipt");
        }
        
        windowsJs.currentPlayer = currentPlayer;
        var equipWrap = currentActorEquips.Find(cur => cur.uId == n);
        windowsJs.currentItem = equipWrap == null ? null : EquipmentData.Data.equipmentMap[equipWrap.uId];
        windowsJs.lblEquip.text = "装备";
        windowsJs.InitData();
        windowsJs.EquiptEvent = windowsJs_EquiptEvent;
        windowsJs.tipType = EquipTipType.Equip;
    }

    /// <summary>
    /// e is the uId of the item to wear. If equipmentMap lacks it, the method only logs whether
    /// equiptedMap holds it and stops. Unbound items first need confirmation through Sure; bound
    /// items are worn at once.
    /// </summary>
    void windowsJs_EquiptEvent(int e)
    {
        var item = EquipmentData.Data.equipmentMap.GetMapValue(e);
        if (item == null)
        {
            var eItem = EquipmentData.Data.equiptedMap.GetMapValue(e);
            if (eItem == null)
            {
                Debugger.Log("equiptedMap have't equip");
            }
            else
            {
                Debugger.Log("equiptedMap have equip");
            }
            return;
        }
        if (!item.isBind)
        {
            StartCoroutine(Sure(item));
        }
        else
        {
            WearEquipts(item);
        }
    }

    /// <summary>
    /// Polls the two-button box once per frame until it has a choice. Ok wears the item; Cancel
    /// resets the popup's button sprite.
    /// </summary>
    IEnumerator Sure(EquipmentItemWrap equiptItem)
    {
        MessageBox box = MessageBox.Create(MsgBoxBtn.Both);
        box.Text = "该装备未绑定,装备后变为绑定,绑定的装备不能交易，确定要装备吗";

        while (box.status == MsgBoxClick.None)
        {
            yield return null;
        }

        if (box.status == MsgBoxClick.Ok)
        {
            WearEquipts(equiptItem);
        }
        else if (box.status == MsgBoxClick.Cancel)
        {
            windowsJs.equipSprite.spriteName = "ui_main_button_01";
        }
    }

    /// <summary>
    /// Returns without change if any pending change already exists for the same slot type.
    /// Otherwise it shows the item in its slot, marks the slot pending, removes the item from the
    /// list, fixes paging and redraws the page. It then raises OnEquipment with isEquipt true and
    /// grays the slot through SetWaitNet.
    /// </summary>
    public void WearEquipts(EquipmentItemWrap equiptItem)
    {
        foreach (var item in EquipTempData.TempData.bodyEquip)
        {
            if (item != null)
            {
                if (item.nType == equiptItem.nType)
                {
                    return;
                }
            }
        }

        var type = (int)equiptItem.nType;
        var itemData = new PropertyItemData();

        itemData.equiptType = type;
        itemData.equiptItem = equiptItem;
        itemData.equiptPlayer = currentPlayer;
        itemData.isEquipt = true;
        currentItem = equiptItem;

        SetUITexIcon(bodyEquipt[(int)currentItem.nType].texture, currentItem.icon);
        EquipTempData.TempData.bodyEquip[(int)currentItem.nType] = currentItem;
        currentActorEquips.Remove(currentItem);
        // Must run after the Remove, because it reads the reduced count to decide whether the
        // current page has vanished.
        SetReducePage();
        ShowCurrentPage();
        OnEquipment(currentPlayer.id, itemData);
        SetWaitNet();
    }

    #region ·µ»Ø½á¹û²Ù×÷
    /// <summary>
    /// A non-null oldEquipWrap, the item that was replaced, goes back into the list and the page is
    /// redrawn; this happens before the player check. For the shown player, the slot then takes the
    /// new uId, its material is reset from the gray shader, the pending mark is cleared, and the
    /// quality tint and "+level" are applied. Finally the stats are recomputed and the popup is
    /// closed.
    /// </summary>
    public void SetRepWearEquipt(PropertyItemData data, EquipmentItemWrap oldEquipWrap)
    {
        if (oldEquipWrap != null)
        {
            currentActorEquips.Add(oldEquipWrap);
            currentActorEquips.Sort(EquipCommon.SortByLevQty);
            SetAddPage();
            ShowCurrentPage();
        }
        if (currentPlayer.id != data.equiptPlayer.id)
        {
            return;
        }        
        bodyEquipt[(int) data.equiptItem.nType].UID = data.equiptItem.uId;  
        SetTransparentColored(bodyEquipt[(int) data.equiptItem.nType].texture.material);
        EquipTempData.TempData.bodyEquip[(int)data.equiptItem.nType] = null;
        bodyEquipt[(int)data.equiptItem.nType].sprite.color = QualityColor.GetEquipColor(data.equiptItem.quality);
        if (data.equiptItem.strongLevel > 0)
        {
            bodyEquipt[(int) data.equiptItem.nType].level.text = "+" + data.equiptItem.strongLevel;
            bodyEquipt[(int)data.equiptItem.nType].level.alpha = 1;
        }
        else
        {
            bodyEquipt[(int)data.equiptItem.nType].level.alpha = 0;
        }
        ShowProperty();
        if (windowsJs != null)
        {
            windowsJs.CloseUI();
        }
    }
    #endregion

    /// <summary>
    /// Disables down when the next page is the last, that is when count ≤ (page+1)*maxItemCount.
    /// With 20 items and 9 per page, down stays enabled when going from page 1 to 2 and is disabled
    /// when going from page 2 to 3. Up is re-enabled if it showed its disabled sprites.
    /// </summary>
    private void OnDown()
    {
        var count = currentActorEquips.Count;
        var num = (EquipTempData.TempData.currentPage + 1)*maxItemCount;
        if (count <= num)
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
        EquipTempData.TempData.currentPage++;
        SetPage();
        ShowCurrentPage();
    }

    /// <summary>
    /// Disables up on reaching page 1, and always re-enables down if it showed its disabled
    /// sprites, since a later page now exists.
    /// </summary>
    private void OnUp()
    {
        EquipTempData.TempData.currentPage--;
        SetPage();
        if (EquipTempData.TempData.currentPage == 1)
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

    /// <summary>
    /// Number of pages is count divided by maxItemCount, rounded up, and at least 1. For example,
    /// 18 items give 2 pages, 19 give 3, and 0 give 1.
    /// </summary>
    private void SetPage()
    {
        var success = currentActorEquips.Count%maxItemCount == 0 ? true : false;
        var maxPage = success ? currentActorEquips.Count/maxItemCount : currentActorEquips.Count/maxItemCount + 1;
        maxPage = maxPage == 0 ? 1 : maxPage;
        lblPage.text = string.Format("{0}/{1}", EquipTempData.TempData.currentPage, maxPage);
    }

    /// <summary>
    /// Called after one item is added. A remainder of 1 with more than one page means a new last
    /// page just appeared; for example, going from 9 to 10 items with 9 per page enables down. The
    /// current page does not change.
    /// </summary>
    private void SetAddPage()
    {
        var success = currentActorEquips.Count%maxItemCount == 0 ? true : false;
        var maxPage = success ? currentActorEquips.Count/maxItemCount : currentActorEquips.Count/maxItemCount + 1;
        maxPage = maxPage == 0 ? 1 : maxPage;
        if (currentActorEquips.Count%maxItemCount == 1 && currentActorEquips.Count > maxItemCount)
        {
            if (downBack.spriteName == "ui_main_button_05_00")
            {
                downBack.spriteName = "ui_main_button_05";
                downFont.spriteName = "ui_main_button_05_xiayiye";
                btnDown.enabled = true;
            }
        }
        lblPage.text = string.Format("{0}/{1}", EquipTempData.TempData.currentPage, maxPage);       
    }

    /// <summary>
    /// Called after one item is removed. When the count lands on an exact multiple of maxItemCount,
    /// the last page just emptied. For example, going from 19 to 18 items gives 2 pages: on page 3
    /// the view steps back to page 2, and on page 2 down is disabled because it is now the last
    /// page.
    /// </summary>
    private void SetReducePage()
    {
        var success = currentActorEquips.Count % maxItemCount == 0 ? true : false;
        var maxPage = success ? currentActorEquips.Count / maxItemCount : currentActorEquips.Count / maxItemCount + 1;
        maxPage = maxPage == 0 ? 1 : maxPage;
        if (currentActorEquips.Count%maxItemCount == 0 && currentActorEquips.Count >= maxItemCount)
        {
            if (EquipTempData.TempData.currentPage > maxPage)
            {
                EquipTempData.TempData.currentPage--;
            }
            else if (EquipTempData.TempData.currentPage == maxPage)
            {
                downBack.spriteName = "ui_main_button_05_00";
                downFont.spriteName = "ui_main_button_05_xiayiye00";
                btnDown.enabled = false;
            }                 
        }
        if (EquipTempData.TempData.currentPage == 1)
        {
            upBack.spriteName = "ui_main_button_05_00";
            upFont.spriteName = "ui_main_button_05_shangyiye00";
            btnUp.enabled = false;
        }
        lblPage.text = string.Format("{0}/{1}", EquipTempData.TempData.currentPage, maxPage); 
    }

    /// <summary>
    /// Builds the stat text with NGUI color tags. In the base view each stat shows its original
    /// value, followed by a green "+bonus" when the bonus is non-zero. For example, original 50
    /// with bonus 12 renders 50 and then +12 in green; health and intelligence are shown as plain
    /// values.
    /// </summary>
    private void ShowProperty()
    {
        StringBuilder sb = new StringBuilder();
        var listAddPy = GetAddPyArray();
        if (!isAdvance)
        {
            foreach (var po in htBase)
            {
                if (po.Key == 14)
                {
                    sb.Append(string.Format("{0}：{1}\n", po.Value, currentPlayer.health));
                }
                else if (po.Key == 100)
                {
                    sb.Append(string.Format("{0}：{1}\n", po.Value, currentPlayer.intelligence));
                }
                else
                {
                    sb.Append(string.Format("{0}：{1}[00ff00]{2}[-]\n", po.Value,
                        currentPlayer.originalPy[po.Key],
                        listAddPy[po.Key] == 0 ? string.Empty : "[00ff00]+[-]" + listAddPy[po.Key]));
                }
            }
        }
        else
        {
            foreach (var po in htAdvance)
            {
                if (po.Key == 7)
                {
                    sb.Append(string.Format("{0}：{1}\n", po.Value, currentPlayer.criDamage));
                }
                else
                {
                    sb.Append(string.Format("{0}：{1}\n", po.Value, listAddPy[po.Key]));
                }
            }
        }
        pyData.text = sb.ToString();
    }

    /// <summary>
    /// For base stats, the bonus is the current value minus the original value at the matching
    /// PropertyType index. Advanced stats are copied as totals. The same shared array is returned
    /// on each call, so callers must use it before the next call.
    /// </summary>
    private float[] GetAddPyArray()
    {
        pys[0] = currentPlayer.strength - currentPlayer.originalPy[(int)PropertyType.Strength];
        pys[1] = currentPlayer.endurance - currentPlayer.originalPy[(int)PropertyType.Endurance];
        pys[2] = currentPlayer.agile - currentPlayer.originalPy[(int)PropertyType.Agile];
        pys[3] = currentPlayer.spirit - currentPlayer.originalPy[(int)PropertyType.Spirit];
        pys[5] = currentPlayer.speed - currentPlayer.originalPy[(int)PropertyType.Speed];
        pys[4] = currentPlayer.will - currentPlayer.originalPy[(int)PropertyType.Will];
        pys[8] = currentPlayer.damage - currentPlayer.originalPy[(int)PropertyType.Damage];
        pys[11] = currentPlayer.spellDamage - currentPlayer.originalPy[(int)PropertyType.SpellDamage];
        pys[9] = currentPlayer.defense - currentPlayer.originalPy[(int)PropertyType.Defense];
        pys[12] = currentPlayer.spellDefense - currentPlayer.originalPy[(int)PropertyType.SpellDefense];
        pys[15] = currentPlayer.crinumber;
        pys[16] = currentPlayer.ignoreArmor;
        pys[13] = currentPlayer.spellResistance;
        pys[6] = currentPlayer.hits;
        pys[10] = currentPlayer.dodge;
        pys[22] = currentPlayer.counterAttack;
        return pys;
    }
    #endregion
}
