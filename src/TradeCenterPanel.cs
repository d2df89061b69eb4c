/*
 * Runs the trade-center window: a column of category tabs, a paged grid of the player's unbound
 * backpack items, the player's own listings, a list of market listings and a list of the player's
 * coin listings. Start loads the backpack into TradeCenterManager.Instance.myItemList, builds the
 * tabs, a pool of empty listing slots and the first stall page, then selects tab 0. A tab click
 * shows one of three panels. It then asks the manager for data or redraws from the manager's
 * cached lists. The public Show methods, SetPageLable and RefreshStall redraw from those lists,
 * and the paging methods change curPageIndex before requesting a new market list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;
using Object = UnityEngine.Object;

//交易中心page1界面
public class TradeCenterPanel : UIBase
{
    /// <summary>
    /// Number of tab ids; it sizes tabBtnItems and must match the number of names in tabBtnName.
    /// </summary>
    const int tabMaxNumber = 16;
    /// <summary>
    /// Size of tradeItems; the row-clearing and row-highlighting loops scan exactly this many
    /// slots.
    /// </summary>
    const int tradeMaxItemNumber = 5;
    /// <summary>
    /// Stall items per page; CreatePlayerStall places them three to a row, so a full page is a 3x3
    /// grid.
    /// </summary>
    const int maxPageNum = 9;
    //tradecenter ui child
    public GameObject tabButtonObj;
    public GameObject soldedItemObj;
    public GameObject backItemObj;
    public GameObject tradeItemObj;
    public GameObject soldedCoinObj;

    /// <summary>
    /// Indexed by tab id, so the order here must match the ids the click handlers route on (0 is
    /// the stall, 15 the coin listings).
    /// </summary>
    string[] tabBtnName = new string[] 
    {"我的摊位", "武器", "护头", "护肩", "护胸", "护腰", "护腿",
	"戒指", "项链", "宝石", "技能书","强化石","游戏币","阵法","其他","我的游戏币"};

    /// <summary>
    /// Objects on the current stall page; CreatePlayerStall destroys and rebuilds them on each
    /// call.
    /// </summary>
    List<GameObject> stallItemList = new List<GameObject>();
    /// <summary>
    /// Coin listing rows; ShowPlayerSoldedCoinItem destroys and rebuilds them on each call.
    /// </summary>
    List<GameObject> soldedCoinList = new List<GameObject>();
    /// <summary>
    /// Pool of maxSold listing slots created once by CreateEmptySoldedItem; ShowMySoldedItem only
    /// shows, fills or hides them.
    /// </summary>
    private List<GameObject> soldedEquipList = new List<GameObject>();

    /// <summary>
    /// OnTabButtonClick moves the old value into lastTabIndex before storing the new id, so
    /// SetPressDownStatus can switch off just the previous highlight.
    /// </summary>
    public int curTabIndex = 0;
    public int lastTabIndex = 0;
    /// <summary>
    /// 1-based stall page; the stall paging methods wrap it between 1 and totalStallPage.
    /// </summary>
    private int curStallPage = 1;
    private int totalStallPage = 1;
    /// <summary>
    /// 1-based market page shown as "cur/total"; totalPage is only read in this class.
    /// </summary>
    public int curPageIndex = 1;
    public int totalPage = 1;

    /// <summary>
    /// Indexed by tab id. Slots 12 and 15 stay null: their buttons are in the view.
    /// </summary>
    TradeTabBtnItem[] tabBtnItems = new TradeTabBtnItem[tabMaxNumber];
    /// <summary>
    /// One slot per market row; ShowEachTradeItemInfo fills them and SetAllTradeItemInvisible
    /// empties them back to null.
    /// </summary>
    public TradeItem[] tradeItems = new TradeItem[tradeMaxItemNumber];

    public GameObject tradeTableObject;
    public GameObject tradeRightObject;
    public GameObject playerStall;
    public GameObject stallLeftTable;
    public GameObject stallRightTable;
    public GameObject gameCoinObject;
    public GameObject coinItemTable;

    public UICheckbox epCheck;

    public UISlicedSprite background;
    public UISlicedSprite nextTrade;
    public UISlicedSprite preTrade;
    public UISlicedSprite nextTradePress;
    public UISlicedSprite preTradePress;
    public BoxCollider nextTradeCol;
    public BoxCollider preTradeCol;


    public UILabel haveSolded;
    public UILabel totalPageLable;
    public UILabel playerCoinNumLbl;
    public UILabel curStallPagelbl;

    static Action ty;
    public UITable tradeTable;

    /// <summary>
    /// Starts with an empty delegate, so OnTabButtonClick can invoke it without a null check.
    /// </summary>
    public event Action OnTabClick = delegate { };

    void Awake()
    {
        // Restores the saved showEP flag into the checkbox before Start; OnEPActivate writes
        // changes back.
        epCheck.isChecked = TradeCenterManager.Instance.showEP;

    }

    void Start()
    {
        base.Start();
        InitTradeCenter();
    }

    void InitTradeCenter()
    {
        // The backpack list must be loaded first, because CreatePlayerStall computes the page
        // count from myItemList.
        GetALlBackPackData();
        CreateTabList();
        CreateEmptySoldedItem();
        CreatePlayerStall();
        // Selecting tab 0 works even though curTabIndex and lastTabIndex are both 0, because the
        // early return in OnTabButtonClick never applies to tab 0.
        OnTabButtonClick(0);
    }

    void GetALlBackPackData()
    {
        TradeCenterManager.Instance.myItemList.Clear();
        // Replaces the manager's list with the unbound items from ItemManager, then sorts them
        // with Compare.
        TradeCenterManager.Instance.myItemList = ItemManager.Instance.GetItemByBind(false);
        TradeCenterManager.Instance.myItemList.Sort(Compare);
    }
    void OnEPActivate()
    {

        TradeCenterManager.Instance.showEP = this.epCheck.isChecked;
    }

    /// <summary>
    /// Orders two equipment items by higher needLevel first, then higher quality, then ascending
    /// goodId. Any other pair is ordered only by goodId. Example: needLevel 30 against 20 gives 20
    /// - 30 = -10, so the level-30 item comes first.
    /// </summary>
    static int Compare(ItemBase l, ItemBase r)
    {
        if (l.baseType == ItemBaseType.EquipmentItem && r.baseType == ItemBaseType.EquipmentItem)
        {
            EquipmentItemWrap a = l as EquipmentItemWrap;
            EquipmentItemWrap b = r as EquipmentItemWrap;
            if (a.needLevel == b.needLevel)
            {
                if (b.quality == a.quality)
                {
                    return l.goodId - r.goodId;
                } else
                {
                    return (int)b.quality - (int)a.quality;
                }
            }
            else
            {
                return b.needLevel - a.needLevel;
            }
        } else
        {
            return l.goodId - r.goodId;
        }       
    }

    void CreateTabList()
    {
        // Sets btnEvent.data to the tab id so the button's click hands that id back to
        // OnTabButtonClick.
        for (int i = 0; i < tabMaxNumber; i++ )
        {
            // Tabs 12 and 15 get no button here: the view holds theirs.
            if (i == 15 || i == 12)
            {
                continue;
            }
            
                GameObject obj = (GameObject)Instantiate(tabButtonObj);
                UnGfx.Attach(tradeTableObject.transform, obj.transform);
                obj.name = "TabButton" + i;
                this.tabBtnItems[i] = obj.GetComponent<TradeTabBtnItem>();
                this.tabBtnItems[i].btnEvent.data = i;
                this.tabBtnItems[i].tabName.text = this.tabBtnName[i];
                NGUITools.SetActive(this.tabBtnItems[i].pressObject, false);
                
        }
        UITable table = tradeTableObject.GetComponent<UITable>();
        // Asks the UITable to lay out the new buttons.
        table.repositionNow = true;
        
    }

    void CreateEmptySoldedItem()
    {
        int num = 0;
        // Stacks the slots 100 units apart downward from y = 260 (slot 0 at 260, slot 2 at 60).
        // They stay hidden until ShowMySoldedItem fills them.
        for (int i = 0; i < TradeCenterManager.Instance.maxSold; i++)
        {
            GameObject objSoldBg = (GameObject)Instantiate(soldedItemObj);
            UnGfx.Attach(this.stallRightTable.transform,objSoldBg.transform);
            // Appends the slot index to the instantiated object's name.
            objSoldBg.name += i;
            Vector3 soldItemPos = new Vector3();
            soldItemPos.x = 495f;
            soldItemPos.y = 260f - 100 * num;
            soldItemPos.z = -3f;
            objSoldBg.transform.localPosition = soldItemPos;
            NGUITools.SetActive(objSoldBg, false);
            soldedEquipList.Add(objSoldBg);

            num++;
        }
    }

    void CreatTradeItems()
    {
        // Fills all five rows with fixed sample text and stacks them 65 units apart from y = 110.
        for (int i = 0; i < tradeMaxItemNumber; i++ )
        {
            GameObject item = (GameObject)Instantiate(tradeItemObj);
            UnGfx.Attach(tradeRightObject.transform, item.transform);
            tradeItems[i] = item.GetComponent<TradeItem>();

            tradeItems[i].itemPrice.text = "100" + i;
            tradeItems[i].itemName.text = "绝世好剑" + i;
            tradeItems[i].itemNumber.text = (1 + i)+"";
            tradeItems[i].itemLevel.text = "lev" + i;
            tradeItems[i].itemButton.data = i;

            Vector3 itempos = new Vector3();
            itempos.x = 0f;
            itempos.y = 110f - i * 65;
            itempos.z = -2f;
            item.transform.localPosition = itempos;
            Debugger.LogWarning("goname = "+item.name);
        }       
    }

    void CreatePlayerStall()
    {
        //清空前面的物品
        for (int i = stallItemList.Count - 1; i >= 0; i--)
        {
            GameObject objTemp = stallItemList[i];
            stallItemList.Remove(objTemp);
            Object.Destroy(objTemp);
        }
        // Object.Destroy takes effect at the end of the frame, so the old items are detached now
        // to keep them out of the table's children.
        stallLeftTable.transform.DetachChildren();
        // Ceiling division with a minimum of 1. 20 items give 2 + 1 = 3 pages, 18 give 2, and an
        // empty list gives 1.
        totalStallPage = TradeCenterManager.Instance.myItemList.Count / maxPageNum;
        if (TradeCenterManager.Instance.myItemList.Count % maxPageNum != 0)
        {
            totalStallPage++;
        } else if (totalStallPage == 0)
        {
            totalStallPage = 1;
        }
        string text = curStallPage + " / " + totalStallPage;
        curStallPagelbl.text = text;
        for (int i = 0; i < maxPageNum; i++)
        {
            // The list index of slot i on the current page; on page 2, slot 0 is item 9. The loop
            // stops early once the list runs out.
            int index = maxPageNum * (curStallPage - 1) + i;
            if (index >= TradeCenterManager.Instance.myItemList.Count)
            {
                return;
            }
            ItemBase itemTemp = TradeCenterManager.Instance.myItemList[index];
            GameObject item = (GameObject)Instantiate(backItemObj);
            UnGfx.Attach(this.stallLeftTable.transform, item.transform);
            // The object name and the button data both carry the item's uId, so a click identifies
            // the exact backpack item.
            item.name = itemTemp.uId + "";
            PlayerStallItem stallItem = item.GetComponent<PlayerStallItem>();
            stallItem.itemNumber.text = itemTemp.num.ToString();
            stallItem.itemBtn.data = itemTemp.uId;
            this.SetUITexIcon(stallItem.itemIcon, itemTemp.icon);
            QualityItem quality = itemTemp.quality;
            stallItem.itemFrame.color = QualityColor.GetEquipColor(quality);
            stallItem.itemName.color = QualityColor.GetEquipColor(quality);
            stallItem.itemName.text = itemTemp.name;
            //存放摊位中的物品
            Vector3 itemPos = new Vector3();
            // rowIndex is actually the column (i % 3) and colIndex the row (i / 3). Slot 4 lands
            // in the middle column of the middle row.
            int rowIndex = i % 3;
            int colIndex = (int)(i / 3);
            // Spacing scales with the background sprite's scale, and the results are truncated to
            // whole units.
            itemPos.x = (int)(-82f + rowIndex * this.background.transform.localScale.x * 0.1176f);
            itemPos.y = (int)(105f - colIndex * this.background.transform.localScale.y * 0.2417f);
            itemPos.z = -15f;
            item.transform.localPosition = itemPos;
            stallItemList.Add(item);
        }
    }

    public void ShowMySoldedItem()
    {
        int num = 0;
        // Fills pool slots in list order and skips coin listings, which ShowPlayerSoldedCoinItem
        // shows. There must be no more non-coin listings than the maxSold slots in the pool.
        foreach (TradeItemInfo itemData in TradeCenterManager.Instance.playerSoldedList)
        {
            if(itemData.goodid == TradeCenterManager.Instance.KGAME_COIN)
            {
                continue;
            } 
            GameObject soldItem = soldedEquipList[num];
            SoldedItem itemScript = soldItem.GetComponent<SoldedItem>();
            NGUITools.SetActive(soldItem,true);
            // The goods lookup uses the Dictionary indexer, so an unknown goodid throws
            // KeyNotFoundException.
            Goods good = TradeCenterManager.Instance.goodDic[itemData.goodid];
            string iconPath = good.icon;
            itemScript.itemBtn.data = itemData.uid;
            itemScript.itemNumber.text = itemData.num.ToString();
            itemScript.itemPrice.text = itemData.price.ToString();
            SetUITexIcon(itemScript.itemIcon, iconPath);
            QualityItem quality = (QualityItem)good.quality;
            itemScript.itemFrame.color = QualityColor.GetEquipColor(quality);
            itemScript.itemName.color = QualityColor.GetEquipColor(quality);
            itemScript.itemName.text = good.name;
            num++;
        }
        // Hides the slots left over from an earlier, longer listing.
        for (int j = num; j < soldedEquipList.Count; j++)
        {
            GameObject soldItem = soldedEquipList[j];
            if(soldItem.activeSelf)
            NGUITools.SetActive(soldItem,false);
        }
            
        
        UITable stallTable = stallRightTable.GetComponent<UITable>();
        stallTable.Reposition();
        string soldMax = TradeCenterManager.Instance.maxSold.ToString();
        string haved = num.ToString();
        // Shows how many non-coin listings there are against the maxSold limit, e.g. "3/8".
        haveSolded.text = haved + "/" + soldMax;
    }

    public void ShowEachTradeItemInfo()
    {
        int index = 0;
        // Builds one row per listing in tradeItemList, up to the five tradeItems slots. The
        // previous rows must already be cleared, which the callers shown here do before they
        // request a list.
        for (int i = 0; i < TradeCenterManager.Instance.tradeItemList.Count; i++)
        {
            TradeItemInfo info = TradeCenterManager.Instance.tradeItemList[i];
            // Coin listings get a fixed coin icon and level "1". Other goods use their own icon,
            // and use needLevel when they are type 3 with an entry in equipmentDic.
            if (info.goodid == TradeCenterManager.Instance.KGAME_COIN)
            {
                Goods good = TradeCenterManager.Instance.goodDic[info.goodid];
                GameObject item = (GameObject)Instantiate(tradeItemObj);
                UnGfx.Attach(tradeRightObject.transform, item.transform);
                tradeItems[i] = item.GetComponent<TradeItem>();
                // The row name holds the listing id; SetItemPressDownStatus finds the selected row
                // by this name.
                item.name = info.id+"";
                NGUITools.SetActive(tradeItems[i].itemBg.gameObject, true);
                NGUITools.SetActive(tradeItems[i].itemBgPress.gameObject, false);
                Vector3 itempos = new Vector3();
                itempos.x = -5f;
                // Rows step down by 9% of the background width: with a scale of 1000, rows 0, 1
                // and 2 sit at 150, 60 and -30. On HD, x moves from -5 to 20.
                itempos.y = (int)(this.background.transform.localScale.x * (0.15f - i * 0.09f));
                itempos.z = -5f;
                if (Hud.IsHD())
                {
                    itempos.x = 20f;
                }
                item.transform.localPosition = itempos;
                string iconPath = "UI/Icon/icon_th_yuanbaoyin";
                SetUITexIcon(tradeItems[i].itemIcon,iconPath);
                tradeItems[index].itemButton.data = info.id;

                tradeItems[index].itemName.text = good.name;
                tradeItems[index].itemLevel.text = "1";
                // The seller name is prefixed with the colour code for the seller's nation.
                string nationColor = QualityColor.nationColor[info.nation];
                tradeItems[index].solderName.text = nationColor + info.sName;
                tradeItems[index].itemNumber.text = info.num.ToString();
                tradeItems[index].itemPrice.text = info.price.ToString();
                index++;
            
            }
            else
            {
                Goods good = TradeCenterManager.Instance.goodDic[info.goodid];
                EquipmentItem equipItem = null;
                if (good.baseType == 3 && TradeCenterManager.Instance.equipmentDic.ContainsKey(good.logicid))
                {
                    equipItem = TradeCenterManager.Instance.equipmentDic[good.logicid];
                }
                GameObject item = (GameObject)Instantiate(tradeItemObj);
                UnGfx.Attach(tradeRightObject.transform, item.transform);
                tradeItems[i] = item.GetComponent<TradeItem>();
                item.name = info.id+"";
                NGUITools.SetActive(tradeItems[i].itemBg.gameObject, true);
                NGUITools.SetActive(tradeItems[i].itemBgPress.gameObject, false);
                Vector3 itempos = new Vector3();
                itempos.x = -5f;
                itempos.y = (int)(this.background.transform.localScale.x * (0.15f - i * 0.09f));
                itempos.z = -5f;
                if (Hud.IsHD())
                {
                    itempos.x = 20f;
                }
                item.transform.localPosition = itempos;
                this.SetUITexIcon(tradeItems[i].itemIcon, good.icon);
                tradeItems[index].itemButton.data = info.id;

                tradeItems[index].itemName.text = good.name;
                if (equipItem != null)
                {
                    tradeItems[index].itemLevel.text = equipItem.needLevel.ToString();
                }
                else
                {
                    tradeItems[index].itemLevel.text = "1";
                }
                string nationColor = QualityColor.nationColor[info.nation];
                tradeItems[index].solderName.text = nationColor + info.sName;
                tradeItems[index].itemNumber.text = info.num.ToString();
                tradeItems[index].itemPrice.text = info.price.ToString();
                index++;
            
            }
            
        }
        
    }

    public void ShowPlayerSoldedCoinItem()
    {
        for(int i = soldedCoinList.Count - 1; i >= 0; i--)
        {
            GameObject objTemp = soldedCoinList[i];
            Object.Destroy(objTemp);
            soldedCoinList.Remove(objTemp);
        }
        coinItemTable.transform.DetachChildren();
        // Shows the player's current coin balance as "X n" before listing the coin sales.
        playerCoinNumLbl.text = "X "+ActorManager.Instance.Coin.ToString();
        int num = 0;
        for (int i = 0; i < TradeCenterManager.Instance.playerSoldedList.Count; i++)
        {
            TradeItemInfo info = TradeCenterManager.Instance.playerSoldedList[i];
            // Only coin listings appear here; other goods are handled by ShowMySoldedItem.
            if (info.goodid != TradeCenterManager.Instance.KGAME_COIN)
            {
                continue;
            }
            GameObject item = (GameObject)Instantiate(soldedCoinObj);
            UnGfx.Attach(coinItemTable.transform,item.transform);
            SoldedCoinItem coinItem = item.GetComponent<SoldedCoinItem>();
            coinItem.coinNumber.text = info.num.ToString();
            coinItem.price.text = info.price.ToString();
            coinItem.itemBtn.data = info.uid;
            num++;
            soldedCoinList.Add(item);
        }
        UITable table = coinItemTable.GetComponent<UITable>();
        table.Reposition();
    }

    /// <summary>
    /// Moving past the last page wraps to page 1, then the page is rebuilt.
    /// </summary>
    void NextStallPage()
    {
        curStallPage++;
        if(curStallPage > totalStallPage)
        {
            curStallPage = 1;
        }
        string text = curStallPage + " / " + totalStallPage;
        curStallPagelbl.text = text;
        CreatePlayerStall();
    }

    /// <summary>
    /// Moving before page 1 wraps to the last page.
    /// </summary>
    void PreStallPage()
    {
        curStallPage--;
        if (curStallPage < 1)
        {
            curStallPage = totalStallPage;
        }
        string text = curStallPage + " / " + totalStallPage;
        curStallPagelbl.text = text;
        CreatePlayerStall();
    }

    public void OnTabButtonClick(int sender)
    {
        // Raised on every click, including repeated clicks that return early below.
        OnTabClick();
        this.lastTabIndex = this.curTabIndex;
        this.curTabIndex = sender;
        // Clicking the current tab again does nothing unless it is tab 0, which re-requests the
        // stall each time.
        if (lastTabIndex == curTabIndex && curTabIndex != 0)
        {
            return;
        }
        // A tab change always restarts the market list at page 1.
        this.curPageIndex = 1;
        //添加底图按下效果
        SetPressDownStatus();
        ShowEachTabInfo();
        // Tab 0 asks the manager for stall data, and tab 15 redraws coin listings from the cached
        // list. Every other tab clears the old market rows and requests a fresh list.
        if (this.curTabIndex == 0)
        {
            TradeCenterManager.Instance.PlayerStall_Req();

        } else if(this.curTabIndex == 15){
            this.ShowPlayerSoldedCoinItem();
        }
       
        else
        {
            SetAllTradeItemInvisible();
            TradeCenterManager.Instance.RequestTradeList();
        }
    }

    void SetPressDownStatus()
    {
        // Slots 12 and 15 are null and skipped, so selecting tab 15 only switches off the previous
        // highlight.
        for (int i = 0; i < tabMaxNumber; i++)
        {
            if (this.tabBtnItems[i] == null)
            {
                continue;
            }
            // Only reached on the first selection or when tab 0 is clicked again. The loop breaks
            // at the first existing button and lights it only if it is the current tab.
            if (curTabIndex == lastTabIndex)
            {
                if (curTabIndex == i)
                {
                    NGUITools.SetActive(this.tabBtnItems[i].pressObject, true);
                }
                break;
            }
            if (i == this.curTabIndex)
            {
                NGUITools.SetActive(this.tabBtnItems[i].pressObject, true);
            }
            else if (i == this.lastTabIndex)
            {
                NGUITools.SetActive(this.tabBtnItems[i].pressObject, false);
            }
            else
            {
                continue;
            }
            
        }
    }

    public void SetItemPressDownStatus(int id)
    {
        // First resets every row to its normal background, then shows the pressed background on
        // the row whose name matches id.
        for (int i = 0; i < tradeMaxItemNumber; i++)
        {
            if(tradeItems[i] != null){
                NGUITools.SetActive(tradeItems[i].itemBg.gameObject, true);
                NGUITools.SetActive(tradeItems[i].itemBgPress.gameObject, false);
            }
        }
        for (int i = 0; i < tradeMaxItemNumber; i++)
        {
            if (tradeItems[i] != null && tradeItems[i].gameObject.name == id.ToString())
            {
                NGUITools.SetActive(tradeItems[i].itemBg.gameObject, false);
                NGUITools.SetActive(tradeItems[i].itemBgPress.gameObject, true);
            }
        }
    }

   void SetAllTradeItemInvisible()
    {
        // Destroys the row objects rather than hiding them, and nulls each slot so the null checks
        // elsewhere skip it.
        for(int i = 0;i < tradeMaxItemNumber;i++){
         if(tradeItems[i] != null){
                Object.Destroy(tradeItems[i].gameObject);
                tradeItems[i] = null;
           }
        }
    }

    void ShowEachTabInfo()
    {
        // Exactly one of the three panels is active: stall for tab 0, coins for tab 15, market
        // rows for the rest.
        if(curTabIndex == 0)
        {
            NGUITools.SetActive(this.playerStall,true);
            NGUITools.SetActive(this.tradeRightObject, false);
            NGUITools.SetActive(this.gameCoinObject,false);
        }
        else if(curTabIndex == 15)
        {
            NGUITools.SetActive(gameCoinObject,true);
            NGUITools.SetActive(this.playerStall,false);
            NGUITools.SetActive(this.tradeRightObject, false);
        }
        else
        {
            NGUITools.SetActive(this.playerStall,false);
            NGUITools.SetActive(this.tradeRightObject, true);
            NGUITools.SetActive(gameCoinObject,false);
        }
    }


    void SoldGameCoinBtnClick(object sender)
    {
        TradeCenterManager.Instance.ShowSellCoinPanel();
    }

    public void ShowItemTip(int itemId)
    {
        Debugger.Log("Sell item");
    }

    public void ShowSoldedCoinItemTip(int soldedID)
    {
        Debugger.Log("soldedId = "+soldedID);
    }

    void PrePage()
    {
        // Does nothing on page 1. Otherwise it steps back, updates the label, clears the rows and
        // requests that page.
        if(curPageIndex == 1)
        {
            return;
        }
        if(curPageIndex > 1)
        {
            curPageIndex--;
        }
        StringBuilder textBuilder = new StringBuilder();
        string splitText = "/";
        string curPTemp = this.curPageIndex.ToString();
        string totalPTemp = totalPage.ToString();
        textBuilder.Append(curPTemp);
        textBuilder.Append(splitText);
        textBuilder.Append(totalPTemp);
        this.totalPageLable.text = textBuilder.ToString();
        this.SetAllTradeItemInvisible();
        TradeCenterManager.Instance.RequestTradeList();
    }

    void NextPage()
    {
        // Does nothing on the last page. Otherwise it steps forward and requests the new page.
        if(curPageIndex == totalPage)
        {
            return;
        }
        if(curPageIndex < totalPage)
        {
            curPageIndex++;
        }
        StringBuilder textBuilder = new StringBuilder();
        string splitText = "/";
        string curPTemp = this.curPageIndex.ToString();
        string totalPTemp = totalPage.ToString();
        textBuilder.Append(curPTemp);
        textBuilder.Append(splitText);
        textBuilder.Append(totalPTemp);
        this.totalPageLable.text = textBuilder.ToString();
        this.SetAllTradeItemInvisible();
        TradeCenterManager.Instance.RequestTradeList();

    }

    public void SetPageLable()
    {
        StringBuilder textBuilder = new StringBuilder();
        string splitText = "/";
        string curPTemp = this.curPageIndex.ToString();
        string totalPTemp = totalPage.ToString();
        textBuilder.Append(curPTemp);
        textBuilder.Append(splitText);
        textBuilder.Append(totalPTemp);
        // At page 1 the previous button shows its pressed sprite and its collider is off, so it
        // cannot be clicked. The next button is treated the same at the last page. With a single
        // page, both are off.
        if(curPageIndex == 1)
        {
            NGUITools.SetActive(preTradePress.gameObject, true);
            NGUITools.SetActive(preTrade.gameObject,false);
            preTradeCol.enabled = false;
        }else
        {
            NGUITools.SetActive(preTradePress.gameObject, false);
            NGUITools.SetActive(preTrade.gameObject, true);
            preTradeCol.enabled = true;
        }
        if(curPageIndex == totalPage)
        {
            NGUITools.SetActive(nextTradePress.gameObject, true);
            NGUITools.SetActive(nextTrade.gameObject, false);
            nextTradeCol.enabled = false;
        }else
        {
            NGUITools.SetActive(nextTradePress.gameObject, false);
            NGUITools.SetActive(nextTrade.gameObject, true);
            nextTradeCol.enabled = true;
        }
        totalPageLable.text = textBuilder.ToString();
    }

    public void RefreshStall()
    {
        // Reloads the backpack before the stall rebuild so the page count and items match the
        // current inventory.
        GetALlBackPackData();
        ShowMySoldedItem();
        CreatePlayerStall();
    }

    void CloseTradePanel()
    {
        Close();
    }

    void ShowHeadGood()
    {

    }



}
