/*
 * Builds a paged shop window. Each tab selects a coin type; GetMallItem keeps the Mall config rows
 * paid in that coin and sorts them by descending id, and CreateItem spawns pooled item widgets for
 * the six rows on the current page. The page buttons rerun ClearItem and CreateItem, and each
 * button's collider doubles as its enabled state. A buy click runs OnClickBuy, then ShowBuyTip,
 * then OnBuyItems, which checks hero rules and the cached coin totals before raising OnBuyItem;
 * SetRspBuyData then refreshes the coin label.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopUI : UIBase {  
  
    //购物回调事件
    public delegate void OnBuyItemHandler(Mall item, int num);
    /// <summary>
    /// Raised by OnBuyItems only after the hero and balance checks pass, with the selected Mall row
    /// and the quantity; nothing in this class deducts coins.
    /// </summary>
    public OnBuyItemHandler OnBuyItem;

    public ShopTabItem[] tabItems;
    public ShopTabItem currentTabItem;
    public UILabel lblCoin;
    public UILabel lblCoinType;
    public UILabel lblPage;
    public UISprite upSprite;
    public UISprite downSprite;
    public UISlicedSprite upSlicedSprite;
    public UISlicedSprite downSlicedSprite;
    public UIButtonMessage upBtnMsg;
    public UIButtonMessage downBtnMsg;

    public List<ShopGoodItem> goodItemList;
    public List<Transform> ch;
    /// <summary>
    /// Rows of the active coin type, sorted by descending id; page p shows indexes 6*(p-1) to
    /// 6*p-1.
    /// </summary>
    public List<Mall> MallItemList;   
    SpawnPool mallGoodPool;
    public UITable goodTableJs;
    Transform goodItemTran;

    //所有资源map
    public Dictionary<int, Mall> mallTable;
    public Dictionary<int, Goods> goodTable;
    
    int currentPage;
    /// <summary>
    /// Always at least 1, even when the tab has no rows, so the label then reads 1/1.
    /// </summary>
    int maxPage;

    Mall currentMall;
    /// <summary>
    /// Indexed by coin type minus one, in the same order as the coins slots that GetPlayerCoinCount
    /// fills.
    /// </summary>
    private string[] strType = new string[]{"金币","银币","荣誉","点券","new"};
    /// <summary>
    /// Cached balances, refreshed only by GetPlayerCoinCount; OnBuyItems compares prices against
    /// these cached values.
    /// </summary>
    private int[] coins = new int[5];

    public ShopBuyTip shopBuyTip;

    /// <summary>
    /// InitBase must run first, because it creates the lists, loads the config tables and finds the
    /// pool that InitShopUI uses.
    /// </summary>
    void Start() {
        base.Start();

        InitBase();
        InitShopUI(CoinType.Gold);
    }

    void InitBase() {
        // If the lookup fails, it returns before any list or table is created.
        if (!PoolManager.Pools.TryGetValue("MallPool", out mallGoodPool)) {
            Debugger.LogError("can't find the Spawn Pool!");
            return;
        }

        // The prefab transform is the spawn template and is also passed to UnGfx.CopyTransformPRS
        // for each spawned item.
        goodItemTran = mallGoodPool.prefabs["MallGoodItem"].transform;
        
        goodItemList = new List<ShopGoodItem>();
        ch = new List<Transform>();
        goodTableJs.CallSort = SetEquiptChildren;
        mallTable = TableMgr.Instance.GetConfig<Mall>();
        goodTable = TableMgr.Instance.GetConfig<Goods>();
        MallItemList = new List<Mall>();
        currentPage = 1;
        InitTabItem();
    }

    /// <summary>
    /// Despawns the old page, rebuilds the row list and the page count, spawns page currentPage and
    /// updates the labels; callers set currentPage before calling.
    /// </summary>
    void InitShopUI(CoinType type) {
        ClearItem();
        GetMallItem(type);
        CreateItem();
        SetView(type);
    }
    
    void GetPlayerCoinCount() {
        coins[0] = ActorManager.Instance.Gold;
        coins[1] = ActorManager.Instance.Coin;
        coins[2] = ActorManager.Instance.Honor;
        coins[3] = ActorManager.Instance.Ticket;
    }

    /// <summary>
    /// Always leaves the up button disabled, since this runs only after currentPage was set to 1;
    /// the down button is enabled only when there is a second page.
    /// </summary>
    void SetView(CoinType type) {
        int j = (int)type;
        GetPlayerCoinCount();
        lblCoinType.text = strType[j - 1];
        lblCoin.text = coins[j - 1].ToString();
        lblPage.text = string.Format("{0}/{1}", currentPage, maxPage);

        SetUpDownEnable(upSprite, upSlicedSprite, false, upBtnMsg);
        if (maxPage == 1) {
            SetUpDownEnable(downSprite, downSlicedSprite, false, downBtnMsg);
        }
        else {
            SetUpDownEnable(downSprite, downSlicedSprite, true, downBtnMsg);
        }
    }

    //购买后金额发生变化
    public void SetRspBuyData(int type) {
        // type is a one-based coin type, so 3 reads coins[2].
        GetPlayerCoinCount();
        lblCoin.text = coins[type - 1].ToString();
    }

    //实例化单个SHOP ITEM 
    void CreateItem() {
        // Walks the six-slot window for the current page: on page 2, i runs from 6 to 11 and stops
        // early past the last row, so with 8 rows only rows 6 and 7 are built.
        for (int i = 6 * (currentPage - 1); i < 6 * currentPage; i++) {
            if (MallItemList.Count < i + 1) {
                break;
            }
            // Ids above 10000 are heroes; the hero table key is goodId minus 10000, so 10003 reads
            // hero 3, and the name, quality and icon come from the hero and resource tables
            // instead of Goods.
            if (MallItemList[i].goodId > 10000) {
                HeroTable hT = ShopSys.Instance.heroTable[MallItemList[i].goodId - 10000];
                GameObject go = mallGoodPool.Spawn(goodItemTran).gameObject;
                UnGfx.CopyTransformPRS(go.transform, goodItemTran);
                ShopGoodItem script = go.GetComponent<ShopGoodItem>();
                script.btnBuy.data = MallItemList[i].id;
                script.lblDes.text = MallItemList[i].des;
                script.lblGoodName.text = hT.name;
                script.lblGoodName.color = QualityColor.GetEquipColor((QualityItem)hT.quality);
                script.lblPrice.text = MallItemList[i].price.ToString();
                SetUITexIcon(script.icon, ShopSys.Instance.rsTable[hT.rsid].icon);
                script.btnBuy.target = gameObject;
                script.btnBuy.name = "btnBut" + i;
                script.framSprite.color = QualityColor.GetEquipColor((QualityItem)hT.quality);
                script.item = MallItemList[i];
                goodItemList.Add(script);
            }
            else {
                // Other ids are direct Goods keys, and the widget is filled the same way as in the
                // hero branch.
                Goods good = goodTable[MallItemList[i].goodId];
                GameObject go = mallGoodPool.Spawn(goodItemTran).gameObject;
                UnGfx.CopyTransformPRS(go.transform, goodItemTran);
                ShopGoodItem script = go.GetComponent<ShopGoodItem>();
                script.btnBuy.data = MallItemList[i].id;
                script.lblDes.text = MallItemList[i].des;
                script.lblGoodName.text = good.name;
                script.lblGoodName.color = QualityColor.GetEquipColor((QualityItem)good.quality);
                script.lblPrice.text = MallItemList[i].price.ToString();
                SetUITexIcon(script.icon, good.icon);
                script.btnBuy.target = gameObject;
                script.btnBuy.name = "btnBut" + i;
                script.framSprite.color = QualityColor.GetEquipColor((QualityItem)good.quality);
                script.item = MallItemList[i];
                goodItemList.Add(script);
            }
        }
        goodTableJs.Reposition();
    }

    //上一页
    void OnUpPage() {
        if (currentPage > 1) {
            ClearItem();
            currentPage--;
            CreateItem();
            lblPage.text = string.Format("{0}/{1}", currentPage, maxPage);
            if (currentPage == 1) {
                SetUpDownEnable(upSprite, upSlicedSprite, false, upBtnMsg);
            }
            // A disabled down collider means the last page was showing; moving back always makes a
            // next page available again.
            if (downBtnMsg.GetComponent<Collider>().enabled == false) {
                SetUpDownEnable(downSprite, downSlicedSprite, true, downBtnMsg);
            }
        }
    }

    /// <summary>
    /// Picks the arrow sprite from the button's functionName, so one method serves both buttons;
    /// disabled states use the sprite names ending in 00.
    /// </summary>
    void SetUpDownEnable(UISprite font, UISprite sprite, bool enable, UIButtonMessage btnmsg) {
        if (btnmsg.functionName == "OnDownPage") {
            font.spriteName = enable ? "ui_main_button_05_xiayiye" : "ui_main_button_05_xiayiye00";
        }
        else {
            font.spriteName = enable ? "ui_main_button_05_shangyiye" : "ui_main_button_05_shangyiye00";
        }
        sprite.spriteName = enable ? "ui_main_button_05" : "ui_main_button_05_00";
        // OnUpPage and OnDownPage read this collider state back to tell whether a button is
        // disabled.
        btnmsg.GetComponent<Collider>().enabled = enable;
    }

    //下一页
    void OnDownPage() {
        if (currentPage < maxPage) {
            ClearItem();
            currentPage++;
            CreateItem();
            lblPage.text = string.Format("{0}/{1}", currentPage, maxPage);
            if (currentPage == maxPage) {
                SetUpDownEnable(downSprite, downSlicedSprite, false, downBtnMsg);
            }
            if (upBtnMsg.GetComponent<Collider>().enabled == false) {
                SetUpDownEnable(upSprite, upSlicedSprite, true, upBtnMsg);
            }
        }
    }

    List<Transform> SetEquiptChildren() {
        goodItemList.Sort(this.CompareItemById);
        ch.Clear();
        foreach (ShopGoodItem item in goodItemList) {
            ch.Add(item.obj.transform);
        }
        return ch;
    }

    public int CompareItemById(ShopGoodItem x, ShopGoodItem y) {
        return y.item.id.CompareTo(x.item.id);
    }


    void InitTabItem() {
        foreach (ShopTabItem item in tabItems) {
            if (item.type == 1) {
                NGUITools.SetActive(item.unpress, false);
                currentTabItem = item;
            }
            else {
                NGUITools.SetActive(item.press, false);
            }
        }
        lblCoinType.text = "金币";
    }

    //清除Item
    void ClearItem() {
        foreach (ShopGoodItem item in goodItemList) {
            mallGoodPool.Despawn(item.obj.transform);
        }
        goodItemList.Clear();
    }


    void OnClickTabButton(int n) {
        // n is a one-based tab index and is also cast to CoinType, so the tab order must match the
        // coin type values; clicking the active tab does nothing.
        if (currentTabItem != tabItems[n - 1]) {
            NGUITools.SetActive(currentTabItem.press, false);
            NGUITools.SetActive(currentTabItem.unpress, true);
            currentTabItem = tabItems[n - 1];
            NGUITools.SetActive(currentTabItem.press, true);
            NGUITools.SetActive(currentTabItem.unpress, false);
            currentPage = 1;           
            InitShopUI((CoinType)n);           
        }
    }

    void GetMallItem(CoinType type) {
        MallItemList.Clear();
        foreach (var item in mallTable) {
            // Compares the enum value with the row's coinType, which OnBuyItems also uses as a
            // one-based index into coins.
            if ((int)type == item.Value.coinType) {
                MallItemList.Add(item.Value);
            }
        }

        MallItemList.Sort(this.CompareId);
        // The page count is count/6 rounded up: 0 to 5 rows give 1 page, 12 rows give 2 and 13
        // rows give 3.
        if (MallItemList.Count/6 == 0)
        {
            maxPage = 1;
        }
        else {
            int remain = MallItemList.Count%6;
            maxPage = remain == 0 ?  MallItemList.Count/6 : MallItemList.Count/6 + 1;
        }
        goodTableJs.Reposition();
    }

    int CompareId(Mall x, Mall y){
        return y.id.CompareTo(x.id);
    }

    void OnClickBuy(int n) {
        // n is used as a mallTable key; the chosen row stays in currentMall until the tip's
        // confirmation calls OnBuyItems.
        currentMall = mallTable[n];
        ShowBuyTip();
    }

    //购物操作
    void OnBuyItems(int count) {
        // Hero rows allow a quantity of one, and are refused when a player other than the main one
        // already has an actorName equal to that hero's name.
        if (currentMall.goodId > 10000) {
            if(count>1){
               MessageBox msgBox1 = MessageBox.Create(MsgBoxBtn.Single);
                msgBox1.Text = "英雄只能购买一个";
                return;
            }
        ActorData  playerData = ActorManager.Instance.playerList.Find ((PlayerData p) => {
                return (p.id != ActorManager.Instance.GetMainPlayerId()) 
                && p.actorName == ShopSys.Instance.heroTable[currentMall.goodId - 10000].name;
                });
            if (playerData != null) {
                MessageBox msgBox = MessageBox.Create(MsgBoxBtn.Single);
                msgBox.Text = "已经存在该英雄";
                return;
            }
        }
        // Checks price times count against the cached balance for the row's coin type; for
        // example, price 50 with count 3 needs at least 150.
        if (coins[currentMall.coinType - 1] >= currentMall.price * count) {
            OnBuyItem(currentMall, count);
            
        }
        else {
            MessageBox msgBox = MessageBox.Create(MsgBoxBtn.Single);
            msgBox.Text = strType[currentMall.coinType - 1] + "不够";
        }
    }

    //购买Ios金币
    private void OnBuyGold()
    {
        // Finds the object tagged World and asks its World component to show the Apple payment UI
        // for the selected login id.
        GameObject world = GameObject.FindGameObjectWithTag("World");
        World script = world.GetComponent<World>();
        string id = LoginSystem.Instance.selectedId.ToString();
        script.ShowApplePayUI(id);
    }

    //购物二次确认提示
    void ShowBuyTip() {
        // Each click creates a new tip subscribed to OnBuyItems, so confirming it reports the
        // chosen count back here.
        shopBuyTip = UIBase.CreateUI<ShopBuyTip>("Prefabs/UI/ShopBuyTip");
        shopBuyTip.BuyItem += OnBuyItems;
        shopBuyTip.currentMall = currentMall;
    }

}
