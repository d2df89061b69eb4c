/*
 * Drives the trade centre: it loads the item, equipment and VIP config tables, registers socket
 * handlers for listing, own-stall, equipment-detail, sell and buy replies, and opens or closes the
 * panels and tips that show them. Each request is written to SocketClient, and the matching
 * OnReceive handler later updates tradeItemList or playerSoldedList and redraws tradeCenterPanel.
 * Selling goes Sell_Req, then an optional tax-confirmation coroutine, then RequestSell, which
 * relies on soldingItem being set by a sell tip first. Buying relies on buyingItemId being set by
 * ShowCurrentItemInfo. Tab index 15 is the coin tab throughout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Runs as a game system: the constructor publishes itself through the static Instance field, and
/// Start must run before any request so the tables and response handlers exist.
/// </summary>
public class TradeCenterManager : ISystem 
{
    /// <summary>
    /// Item config keyed by good id; several methods index it directly, which throws for an id
    /// absent from the table, and only GetEquipTypeWithID checks with ContainsKey first.
    /// </summary>
    public Dictionary<int, Goods> goodDic;
    public List<EquipmentData> equiplist = new List<EquipmentData>();
    public Dictionary<int, EquipmentItem> equipmentDic;
    public Dictionary<int, AdditionProperty> addtionalDic;
    public Dictionary<int, StrongData> strongDic;
    public Dictionary<int, Stone> stoneDic;
    public Dictionary<int, Suit> suitDic;
    public Dictionary<int, VipPrivilege> vipDic;

    public TradeCenterPanel tradeCenterPanel = null;
    public SellEquipTip sellEquipTip = null;
    public SellCoinPanel sellCoinPanel = null;
    public TradeEquipItemTip equipItemTip = null;
    public TradeItemTip tradeItemTip = null;
    public TradeOtherTip otherItemTip = null;
    public TradeBuyOtherPanel buyOtherPanel = null;

    /// <summary>
    /// The player's own sellable items, looked up by uId; a sold item is removed from here when its
    /// sell reply succeeds.
    /// </summary>
    public List<ItemBase> myItemList = new List<ItemBase>();
    /// <summary>
    /// The player's current listings, replaced as a whole by each PlayerStall_Resp; Sell_Req counts
    /// its non-coin entries against maxSold.
    /// </summary>
    public List<TradeItemInfo> playerSoldedList = new List<TradeItemInfo>();
    /// <summary>
    /// Listings on the currently shown page; cleared when a page is requested and refilled by the
    /// matching TradeList_Resp.
    /// </summary>
    public List<TradeItemInfo> tradeItemList = new List<TradeItemInfo>();

    /// <summary>
    /// Good id that marks a coin listing; such listings are bought as trade type 12 and are not
    /// counted toward maxSold.
    /// </summary>
    public int KGAME_COIN = 4080;
    public int maxSold = 20;
    /// <summary>
    /// Seq of the latest listing request; replies carrying any other seq are dropped, so a slow
    /// reply cannot overwrite a newer page.
    /// </summary>
    public int curSequenceId = 0;
    /// <summary>
    /// Item being sold, set by the sell tips; RequestSell and OnReceiveRequestSell read its goodId
    /// and uId, and a coin sale resets it to null.
    /// </summary>
    public ItemBase soldingItem = null;
    public int savedPrice = 1;
    /// <summary>
    /// Listing id chosen in ShowCurrentItemInfo and bought by RequestBuy.
    /// </summary>
    public int buyingItemId = 0;
    public int soldedCoinNumber = 0;
    /// <summary>
    /// Count sent with the last sell request, consumed from the inventory when that sale succeeds.
    /// </summary>
    int soldIngNum = 0;
    /// <summary>
    /// Chooses which tip the player's own equipment opens: the detail tip when true, the price
    /// panel when false.
    /// </summary>
    public bool showEP = true;

    /// <summary>
    /// Set once the player confirms the tax notice; after that, sales go straight to RequestSell
    /// without the dialog.
    /// </summary>
    bool sellNotice = false;
    MessageBox sellNoticeBox;
    /// <summary>
    /// Base tax per sale; the notice shows it reduced by the VIP discount, while RequestSell checks
    /// the coin balance against this full value.
    /// </summary>
    public int tradeTax = 500;

    //初始化
    public void Start()
    {
        goodDic = TableMgr.Instance.GetConfig<Goods>();
        equipmentDic = TableMgr.Instance.GetConfig<EquipmentItem>();
        addtionalDic = TableMgr.Instance.GetConfig<AdditionProperty>();
        strongDic = TableMgr.Instance.GetConfig<StrongData>();
        stoneDic = TableMgr.Instance.GetConfig<Stone>();
        suitDic = TableMgr.Instance.GetConfig<Suit>();
        vipDic = TableMgr.Instance.GetConfig<VipPrivilege>();

        // Each response type is paired with its handler, which casts the message back to that
        // type.
        SocketClient.Instance.AddListener(new TradeList_Resp(), new MsgDelegate(OnReceiveRequestTradeList));
        SocketClient.Instance.AddListener(new PlayerStall_Resp(), new MsgDelegate(OnReceiveRequestPlayStall));
        SocketClient.Instance.AddListener(new WeaponDetail_Resp(), new MsgDelegate(OnReceiveRequestWeaponDetail));
        SocketClient.Instance.AddListener(new Sell_Resp(), new MsgDelegate(OnReceiveRequestSell));
        SocketClient.Instance.AddListener(new Buy_Resp(), new MsgDelegate(OnReceiveRequestBuy));

        // Keeps the coin label on the open panel in step with the balance.
        ActorManager.Instance.MoneyChanage += OnCoinChanged;
}
    public TradeCenterManager()
    {
        Instance = this;
    }

    public static TradeCenterManager Instance = null;

	//显示当前物品信息
    public void ShowCurrentItemInfo(int id)
    {
		//寄售列表中的信息
        TradeItemInfo itemInfo = tradeItemList.Find(p => p.id == id);
        // Find returns null when no listing has this id, and nothing is shown then.
        if (itemInfo == null)
        {
            return;
        }
        // Remembered so RequestBuy can look the listing up again by this id.
        buyingItemId = itemInfo.id;
		//物品类型
        int type = GetEquipTypeWithID(itemInfo.goodid);
		//是否为装备
        bool isEquip = GetIfEquip((TradeType)type);

        // Equipment needs the seller's item details from the server, so its tip opens later from
        // OnReceiveRequestWeaponDetail; other goods are shown at once from local config.
        if (isEquip)
        {
            WeaponDetail_Req(itemInfo);
        }
        else
        {
			//自配置表中找物品信息
            Goods good = goodDic[itemInfo.goodid];

            // Base type 2 with cType 1 (trade type 10) uses the skill-book prefab; both prefabs
            // share the buyOtherPanel field, so a panel that is already open is reused whatever
            // its prefab.
            if (good.baseType == 2 && good.cType == 1)
            {
                ShowBuySkillBookPanel();
            }
            else
            {
                ShowBuyOtherPanel();
            }
            // Runs after either Show call so the panel exists; the row is also marked pressed in
            // the list.
            buyOtherPanel.InitLables(itemInfo);
            tradeCenterPanel.SetItemPressDownStatus(itemInfo.id);
        }
    }

    public void SoldedCoinItemClick(int soldedID)
    {
        // Forwards a click on one of the player's coin listings to the panel, which shows its tip.
        tradeCenterPanel.ShowSoldedCoinItemTip(soldedID);
    }

	//玩家寄售
    public void ShowPlayerStallItemTip(int itemId)
    {
        // goodDic is indexed with the found item's goodId, so itemId must belong to an item in
        // myItemList.
        ItemBase itemSel = myItemList.Find(tem => tem.uId == itemId);

        Goods good = goodDic[itemSel.goodId];
        // Base type 3 is equipment (GetEquipTypeWithID maps it to types 1 to 8); other goods open
        // the quantity tip.
        if (good.baseType == 3)
        {
            if (showEP)
            {
                ShowSellEquipItemTip(itemId);
            }
            else
            {
                // The price panel reads soldingItem when it opens, so it must be assigned first.
                soldingItem = itemSel;
                ShowSellEquipTipPanel();
            }
        }
        else
        {
            ShowSellOtherItemTip(itemId);
        }
    }

    //请求寄售列表 TradeList_Req
    public void RequestTradeList()
    {
        // Cleared up front so an old page is not mixed with the new one while the reply is
        // pending.
        tradeItemList.Clear();
        int type = tradeCenterPanel.curTabIndex;
        int page = tradeCenterPanel.curPageIndex;

        TradeList_Req req = new TradeList_Req();
        req.type = type;
        // The request id is the page index minus one, so page 1 is sent as 0.
        req.id = page - 1;
        req.svr = 1004;
        SocketClient.Instance.Write(req);
        // Stored for OnReceiveRequestTradeList to match the reply's seq against.
        curSequenceId = req.seq;
    }

    //寄售列表请求的回调
    void OnReceiveRequestTradeList(object msg)
    {
        TradeList_Resp resp = msg as TradeList_Resp;
		//如果不是这次请求,则退出
        if (resp.seq != curSequenceId)
        {
            return;
        }
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        // Null entries in the reply are skipped.
        foreach(TradeItemInfo each in resp.list)
        {
            if (each != null)
            {
                tradeItemList.Add(each);
            }
        }

        if (tradeCenterPanel != null)
        {
            // Pages hold five listings and the count rounds up with a minimum of 1: 12 listings
            // give 12 / 5 = 2 plus 1 for the remainder, so 3 pages; 0 listings give 1.
            tradeCenterPanel.totalPage = resp.total / 5;

            if (resp.total % 5 > 0)
            {
                tradeCenterPanel.totalPage += 1;
            }

            if (tradeCenterPanel.totalPage < 1)
            {
                tradeCenterPanel.totalPage = 1;
            }

            tradeCenterPanel.SetPageLable();

            //显示寄售列表
            tradeCenterPanel.ShowEachTradeItemInfo();
        }
    }

    //详情请求
    void WeaponDetail_Req(TradeItemInfo info)
    {
        // While a detail tip is open no further detail request is sent.
        if(tradeItemTip != null)
            return ;

        WeaponDetail_Req req = new WeaponDetail_Req();
        req.fuin = info.uin;
        req.uid = info.uid;
        req.id = info.id;
        SocketClient.Instance.Write(req);

        tradeCenterPanel.SetItemPressDownStatus(info.id);
    }

    //详情请求回调
    void OnReceiveRequestWeaponDetail(object msg)
    {
        WeaponDetail_Resp resp = msg as WeaponDetail_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }
        TradeEquipmentItem equip = resp.equip;
        ShowBuyTradeItemTip(equip);
    }

    //玩家寄售
    public void PlayerStall_Req()
    {
        PlayerStall_Req req = new PlayerStall_Req();
        SocketClient.Instance.Write(req);
    }

    //玩家寄售回调
    void OnReceiveRequestPlayStall(object msg)
    {
        PlayerStall_Resp resp = msg as PlayerStall_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }
        // Replaced rather than appended so the list mirrors the latest reply; a null list leaves
        // it empty.
        playerSoldedList.Clear();
        if (resp.list != null)
        {
            foreach (TradeItemInfo each in resp.list)
            {
                playerSoldedList.Add(each);
            }
        }

        if (tradeCenterPanel != null)
        {
            // Tab 15 is the coin tab, which shows coin listings instead of item listings.
            if (tradeCenterPanel.curTabIndex == 15)
            {
                tradeCenterPanel.ShowPlayerSoldedCoinItem();
            }
            else
            {
                tradeCenterPanel.ShowMySoldedItem();
            }
        }
    }

	//寄售请求
    public void Sell_Req(int num, int pri)
    {
        savedPrice = pri;
        int soldingCount = 0;
        // Only non-coin listings count, and the limit is skipped on the coin tab: with 20 item
        // listings a 21st item is refused while coin can still be listed.
        foreach (TradeItemInfo each in playerSoldedList)
        {
            if (each.goodid != KGAME_COIN)
            {
                soldingCount++;
            }
        }
        if (tradeCenterPanel.curTabIndex != 15 && soldingCount >= this.maxSold)
        {
            MessageBox box = MessageBox.Create(MsgBoxBtn.Single);
            box.Text = "你的出售个数已经达到最大个数";
            return;
        }

        // Until the player has confirmed once, the tax notice comes first; the box is built on
        // first use and its text is not rebuilt on later sales.
        if (!sellNotice)
        {
            if (sellNoticeBox == null)
            {
                int viplv = VipManager.Instance.GetViplv();
                if (viplv <= 0)
                {
                    sellNoticeBox = MessageBox.Create(MsgBoxBtn.Both);
                    sellNoticeBox.Text = string.Format("每卖出一个物品需要消耗{0}银币", tradeTax);
                }
                else
                {
                    // vipDic must have an entry for every positive VIP level, or this lookup
                    // throws.
                    VipPrivilege pri1 = vipDic[viplv];
                    // Tax after the VIP discount, rounded up: tradeTax 500 with reducetaxes 15
                    // gives 500 × 0.85 = 425.
                    float realTax = tradeTax * (1f - pri1.reducetaxes / 100f);
                    sellNoticeBox = MessageBox.Create(MsgBoxBtn.Both);
                    sellNoticeBox.Text = string.Format("每卖出一个物品需要消耗{0}银币", Mathf.CeilToInt(realTax));
                }
            }
            // Runs as a coroutine on Fiber because the modal box is awaited with yield.
            Fiber.Instance.StartCoroutine(CheckBeforeSell(num, pri));
        }
        else
        {
            RequestSell(num, pri);
        }
        }
    IEnumerator CheckBeforeSell(int num, int pri)
        {
        // Waits until the player closes the modal box.
        yield return Fiber.Instance.StartCoroutine(sellNoticeBox.DoModel());
        // On cancel nothing is sent and sellNotice stays false, so the next sale asks again.
        if(sellNoticeBox.status == MsgBoxClick.Cancel)
            {
            yield return null;
        }
        else
        {
            sellNotice = true;
            RequestSell(num, pri);
        }
        yield return null;
        }

    void RequestSell(int num, int pri)
    {
        int type = 0;
        int sellCount = num;
        int realPri = pri;
        int uid = 0;
        bool isEquip = false;

        //如果是银币
        if (tradeCenterPanel.curTabIndex == 15)
        {
            // A coin sale has no item: the typed amount and price are sent as trade type 12.
            soldingItem = null;
            sellCount = num;
            realPri = pri;
            type = 12;
            soldedCoinNumber = sellCount;
            // The balance must cover the amount plus the full tax: with 10000 coin, selling 9600
            // fails because 10000 − 9600 − 500 = −100.
            if (ActorManager.Instance.Coin - sellCount - tradeTax < 0)
            {
                MessageBox box = MessageBox.Create(MsgBoxBtn.Single);
                box.Text = "对不起,您的银币不足";
                return;
            }
        }
        else
        {
            // The price comes from whichever tip is in use: the quantity tip for goods, the
            // equipment price panel for equipment.
            int typeId = GetEquipTypeWithID(soldingItem.goodId);
            isEquip = GetIfEquip((TradeType)typeId);
            if (!isEquip)
            {
                type = GetEquipTypeWithID(soldingItem.goodId);
                realPri = otherItemTip.price;
                uid = soldingItem.uId;
            }
            else
            {
                type = GetEquipTypeWithID(soldingItem.goodId);
                realPri = sellEquipTip.itemPrice;
                uid = soldingItem.uId;
            }

            // Item sales only need the balance to cover the full tax.
            if (ActorManager.Instance.Coin - tradeTax < 0)
            {
                MessageBox box = MessageBox.Create(MsgBoxBtn.Single);
                box.Text = "对不起,您的银币不足";
                return;
            }
        }

        // Type −1 means the good id is not in goodDic; nothing is sent then.
        if (type == -1)
        {
            return ;
        }

        Sell_Req req = new Sell_Req();
        req.num = sellCount;
        req.price = realPri;
        req.type = type;
        req.uid = uid;
        req.svr = 1000;
        // Kept so the sell reply can consume this many from the inventory.
        soldIngNum = sellCount;
        SocketClient.Instance.Write(req);

        // All tips close as soon as the request is written, before any reply arrives.
        ClearPanels();
    }
        void OnReceiveRequestSell(object msg)
        {
        Sell_Resp resp = msg as Sell_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        Debugger.Log("receive trade sell");

        if (tradeCenterPanel != null)
        {
            if (tradeCenterPanel.curTabIndex == 15)
            {
                // A coin sale only refreshes the shown balance.
                tradeCenterPanel.playerCoinNumLbl.text = "X " + ActorManager.Instance.Coin.ToString();
            }
            else
            {
                // On success the sold item leaves myItemList and soldIngNum of it is consumed
                // through ItemManager.
                ItemBase findSold = myItemList.Find(p => p.uId == soldingItem.uId);
                if (findSold != null)
                {
                    Debugger.Log("sold good uid:" + soldingItem.uId + " num：" + soldIngNum);
                    myItemList.Remove(findSold);
                    ItemManager.Instance.UseItem(findSold.uId, soldIngNum);
                }
            }

            // The stall list is requested again on the coin tab and on tab 0, so the new listing
            // shows up.
            if (tradeCenterPanel.curTabIndex == 15)
            {
               Instance.PlayerStall_Req();
            }
            if (tradeCenterPanel.curTabIndex == 0)
            {
                PlayerStall_Req();
                tradeCenterPanel.RefreshStall();
            }
        }
    }

    //购买请求 Buy_Req
    public void RequestBuy()
    {
        // If the chosen listing is no longer on the page, nothing happens.
        TradeItemInfo itemInfo = tradeItemList.Find(p => p.id == buyingItemId);
        if (itemInfo == null)
        {
            return;
        }
        Buy_Req req = new Buy_Req();
        req.fuin = itemInfo.uin;
        // Buying one's own listing is refused and the buy panels close.
        if (itemInfo.uin == req.uin)
        {
            MessageBox box = MessageBox.Create(MsgBoxBtn.Single);
            box.Text = "不能购买自己卖出的物品!";
            CloseAllBuyPanel();
            return;
        }
        // The listing price is compared with gold, not coin.
        if (itemInfo.price > ActorManager.Instance.Gold)
        {
            MessageBox box = MessageBox.Create(MsgBoxBtn.Single);
            box.Text = "你的金币不足,请充值!";
            return;
        }
        
        if (itemInfo.goodid == KGAME_COIN)
        {
            req.type = 12;
        }
        else
        {
            req.type = GetEquipTypeWithID(itemInfo.goodid);
        }
        req.id = itemInfo.id;
        req.uid = itemInfo.uid;
        SocketClient.Instance.Write(req);
        CloseAllBuyPanel();
        if (tradeCenterPanel != null)
        {
            // The row is found by its index in tradeItemList and the same index in tradeItems is
            // destroyed, so the two are taken to line up; tradeItemList keeps the entry.
            for (int i = 0; i < tradeItemList.Count; i++)
            {
                TradeItemInfo itemInfo1 = tradeItemList[i];
                if (itemInfo1 != null)
                {
                    if (itemInfo1.id == buyingItemId)
                    {
                        Debugger.Log("BUY: playerUin：" + itemInfo1.uin + " goofUid：" + itemInfo1.uid + " price：" + itemInfo1.price + " num：" + itemInfo1.num);
                        if (i < tradeCenterPanel.tradeItems.Length && tradeCenterPanel.tradeItems[i] != null)
                        {
                            GameObject.Destroy(tradeCenterPanel.tradeItems[i].gameObject);
                            tradeCenterPanel.tradeItems[i] = null;
                        }
                        break;
                    }
                }
                }
            }
        }

    void CloseAllBuyPanel()
    {
        // Closes only the buy-side tips; ClearPanels closes every tip.
        if (tradeItemTip != null)
        {
            tradeItemTip.Close();
        }
        if (buyOtherPanel != null)
        {
            buyOtherPanel.Close();
        }
    }

    void ShowBuyOtherPanel()
    {
        // Created once; the close handler clears the field so the next call builds a fresh panel.
        if (buyOtherPanel == null)
        {
            buyOtherPanel = UIBase.CreateUI<TradeBuyOtherPanel>("Prefabs/UI/TradeBuyOtherPanel");
            buyOtherPanel.OnUIClosed += CloseBuyOtherPanel;
        }
    }
    void ShowBuySkillBookPanel()
    {
        if (buyOtherPanel == null)
        {
            buyOtherPanel = UIBase.CreateUI<TradeBuyOtherPanel>("Prefabs/UI/TradeBuySkillPanel");
            buyOtherPanel.OnUIClosed += CloseBuyOtherPanel;
        }
    }
    void CloseBuyOtherPanel(UIBase ui)
    {
        // Clearing the field lets the next Show call create a new panel.
        if (buyOtherPanel != null)
        {
            buyOtherPanel = null;
        }
    }

    void OnReceiveRequestBuy(object msg)
    {
        Buy_Resp resp = msg as Buy_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }
        // A successful purchase only logs; no list is refreshed here.
        Debugger.Log("receive trade buy");
    }


    /// <summary>
    /// Closes every open sell and buy tip; called after a sell request, on tab clicks and when the
    /// main panel closes.
    /// </summary>
    void ClearPanels()
    {
        if (sellCoinPanel != null)
        {
            sellCoinPanel.Close();
        }
        if (sellEquipTip != null)
        {
            sellEquipTip.Close();
        }
        if (tradeItemTip != null)
        {
            tradeItemTip.Close();
        }
        if (otherItemTip != null)
        {
            otherItemTip.Close();
        }
        if (buyOtherPanel != null)
        {
            buyOtherPanel.Close();
        }
        if (equipItemTip != null)
        {
            equipItemTip.Close();
        }
    }

    /// <summary>
    /// Opens the trade centre when flag is true and it is closed, closes it when flag is false, and
    /// otherwise returns the current panel, which is null after a close.
    /// </summary>
    [UICommandHandler("ShowTradeCenter")]
    UIBase ShowTradeCenter(bool flag)
    {
        if (tradeCenterPanel != null && !flag)
        {
            tradeCenterPanel.Close();
            tradeCenterPanel = null;
            return null;
        }
        else if (flag && tradeCenterPanel == null)
        {
            tradeCenterPanel = UIBase.CreateUI<TradeCenterPanel>("Prefabs/UI/TradeCenterPanel");
            tradeCenterPanel.OnUIClosed += CloseTradeCenterPanel;
            // A tab change closes all tips so none outlives the list it belongs to.
            tradeCenterPanel.OnTabClick += ClearPanels;
        }
        return tradeCenterPanel;
    }
    void ShowTradeCenterPanel()
    {
        if (tradeCenterPanel == null)
        {
            tradeCenterPanel = UIBase.CreateUI<TradeCenterPanel>("Prefabs/UI/TradeCenterPanel");
            tradeCenterPanel.OnUIClosed += CloseTradeCenterPanel;
        }
    }

    void CloseTradeCenterPanel(UIBase ui)
    {
        if (tradeCenterPanel != null)
        {
            tradeCenterPanel = null;
        }
        // Tips close together with the main panel.
        ClearPanels();
    }
    //寄售装备tips
    public void ShowSellEquipTipPanel()
    {
        if (sellEquipTip == null)
        {
            sellEquipTip = UIBase.CreateUI<SellEquipTip>("Prefabs/UI/SellEquipPanel");
            sellEquipTip.OnUIClosed += OnCloseSellEquipTip;
        }

        // Needs soldingItem set beforehand, as ShowPlayerStallItemTip does.
        Goods itemInfo = goodDic[soldingItem.goodId];
        sellEquipTip.SetItemIcon(itemInfo);
    }

    void OnCloseSellEquipTip(UIBase ui)
    {
        if (sellEquipTip != null)
        {
            sellEquipTip = null;
        }
    }

    void ShowSellEquipItemTip(int id)
    {
        // Only one kind of sell tip stays open at a time.
        if (otherItemTip != null)
        {
            otherItemTip.Close();
        }

        if (tradeItemTip == null)
        {
            tradeItemTip = UIBase.CreateUI<TradeItemTip>("Prefabs/UI/TradeItemTip");
            tradeItemTip.OnUIClosed += CloseTradeItemTip;
        }
        // The tip gets a TradeEquipmentItem built from the local item, not from server details.
        tradeItemTip.itemData = GetTradeEquipmentItemByUid(id);
        tradeItemTip.SetTipType(TradeItemTipType.SellEquipTip);
        tradeItemTip.SetTipsLable();

        ItemBase itemSel = myItemList.Find(temp => temp.uId == id);
        soldingItem = itemSel;
    }

    void ShowSellOtherItemTip(int id)
    {
        if (tradeItemTip != null)
        {
            tradeItemTip.Close();
        }

        if (sellEquipTip != null)
        {
            sellEquipTip.Close();
        }

        if (otherItemTip == null)
        {
            otherItemTip = UIBase.CreateUI<TradeOtherTip>("Prefabs/UI/TradeOtherItem");
            otherItemTip.OnUIClosed += CloseOtherItemTip;
        }
        ItemBase itemInfo = myItemList.Find(temp => temp.uId == id);

        Goods good = goodDic[itemInfo.goodId];
        otherItemTip.SetItemIcon(good);
        soldingItem = itemInfo;
        // The stack's count is passed to the tip as maxNumber.
        otherItemTip.maxNumber = itemInfo.num;
    }

    void CloseOtherItemTip(UIBase ui)
    {
        if (otherItemTip != null)
        {
            otherItemTip = null;
        }
    }

    TradeEquipmentItem GetTradeEquipmentItemByUid(int uid)
    {
        // Fills only uId, goodId and isBind; if no item has this uid, only uId is set.
        TradeEquipmentItem item = new TradeEquipmentItem();
        item.uId = uid;
        ItemBase equipItem = myItemList.Find(temp => temp.uId == uid);
        if (equipItem != null)
        {
            item.goodId = equipItem.goodId;
            item.isBind = equipItem.isBind;
        }
        return item;
    }

    void CloseEquipItemTip(UIBase ui)
    {
        if (equipItemTip != null)
        {
            equipItemTip = null;
        }
    }

    public void ShowBuyTradeItemTip(TradeEquipmentItem item)
    {
        if (tradeItemTip == null)
        {
            tradeItemTip = UIBase.CreateUI<TradeItemTip>("Prefabs/UI/TradeItemTip");
            tradeItemTip.OnUIClosed += CloseTradeItemTip;
        }
        tradeItemTip.itemData = item;
        tradeItemTip.SetTipType(TradeItemTipType.BuyEquipTip);
        tradeItemTip.SetTipsLable();
    }

    void CloseTradeItemTip(UIBase ui)
    {
        if (tradeItemTip != null)
        {
            tradeItemTip = null;
        }
    }

    public void ShowSellCoinPanel()
    {
        if (sellCoinPanel == null)
        {
            sellCoinPanel = UIBase.CreateUI<SellCoinPanel>("Prefabs/UI/SellCoinPanel");
            sellCoinPanel.OnUIClosed += CloseSellCoinPanel;
        }
    }

    void CloseSellCoinPanel(UIBase ui)
    {
        if (sellCoinPanel != null)
        {
            sellCoinPanel = null;
        }
    }

    bool GetIfEquip(TradeType type)
    {
        // True for the eight equipment slot types and false for every other value, including −1
        // and 0 from an unmapped good.
        bool isEquip = false;
        switch (type)
        {
            case TradeType.Clothes:
                isEquip = true;
                break;
            case TradeType.Ring:
                isEquip = true;
                break;
            case TradeType.Necklace:
                isEquip = true;
                break;
            case TradeType.Trousers:
                isEquip = true;
                break;
            case TradeType.Head:
                isEquip = true;
                break;
            case TradeType.Shoulder:
                isEquip = true;
                break;
            case TradeType.Weapon:
                isEquip = true;
                break;
            case TradeType.Waistband:
                isEquip = true;
                break;
            default:
                isEquip = false;
                break;
        }
        return isEquip;
    }

	//根据ID获取装备类型
    public int GetEquipTypeWithID(int id)
    {
        // −1 tells callers the id is unknown; RequestSell then sends nothing.
        if (!goodDic.ContainsKey(id))
        {
            return -1;
        }
		//物品的基础类型
        int goodBaseType = goodDic[id].baseType;
		//物品的类型
        int tyleType = goodDic[id].cType;
		//这个类型应该与TradeType对应
        int type = 0;
        // Base type 3 cTypes 0 to 7 map to 3, 8, 7, 1, 2, 4, 5, 6, so cType 4 gives 2; any other
        // cType stays 0.
        if (goodBaseType == 3)
        {
            switch (tyleType)
            {
                case 0:
                    type = 3;
                    break;
                case 1:
                    type = 8;
                    break;
                case 2:
                    type = 7;
                    break;
                case 3:
                    type = 1;
                    break;
                case 4:
                    type = 2;
                    break;
                case 5:
                    type = 4;
                    break;
                case 6:
                    type = 5;
                    break;
                case 7:
                    type = 6;
                    break;
            }
        }
        else if (goodBaseType == 2)
        {
            // Base type 2: cType 1 gives 10, cType 2 gives 13, anything else 0.
            switch (tyleType)
            {
                case 1:
                    type = 10;
                    break;
                case 2:
                    type = 13;
                    break;
            }
        }
        else if (goodBaseType == 1)
        {
            // Base type 1: cType 1 gives 11, cType 7 gives 9, others 14; every other base type
            // gives 14.
            if (tyleType == 1)
            {
                type = 11;
            }
            else if (tyleType == 7)
            {
                type = 9;
            }
            else
            {
                type = 14;
            }
        }
        else
        {
            type = 14;
        }

        return type;
    }

    void OnCoinChanged()
    {
        // Runs on every money change, but only updates the label while the panel is open.
        if (tradeCenterPanel != null)
        {
            tradeCenterPanel.playerCoinNumLbl.text = "X " + ActorManager.Instance.Coin.ToString();
        }
    }

    public void ShutDown()
    {
        // Clears the static instance.
        Instance = null;
    }

}
