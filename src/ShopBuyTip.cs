/*
 * Purchase dialog for one Mall entry: it shows the goods' name, icon, quality color and price, and
 * lets the player pick a quantity from 1 to 99 before passing it to BuyItem. The quantity changes
 * through typed text, single plus or minus clicks, or holding a button. While a button is held, a
 * repeating timer registered in InitBase steps the count at a rising speed. Both the buy and
 * cancel paths remove the timer in ClearProc before closing. currentMall must be set before Start
 * runs.
 */
using System.Collections.Generic;

public class ShopBuyTip : UIBase
{
    public Mall currentMall;
    /// <summary>
    /// Chosen quantity, kept within 1 to 99 by every path that changes it.
    /// </summary>
    private int count = 1;

    /// <summary>
    /// Indexed by coinType - 1, so coinType 1 reads the first entry and 5 reads the last.
    /// </summary>
    private string[] strType = {"金币", "银币", "荣誉", "点券","new"};

    /*规定 
       * coinType:1--金币  2--银币 3--荣誉 4--点券 5--new
      */
    public delegate void BuyItemsHandle(int count);
    public ShopBuyTip.BuyItemsHandle BuyItem;
    #region Member


    public UILabel lblCount;
    public UILabel lblPrice;
    public UILabel lblDes;
    public UILabel lblName;
    public UITexture texture;
    public UISlicedSprite framk;

    private Dictionary<int, Goods> goodsMap;

    #endregion

    #region Action

    private bool isPress = false;
    private bool isAdd = false;
    #endregion

    #region Funcs

    void Start()
    {
        base.Start();

        InitBase();
    }

    private void InitBase()
    {
        goodsMap = TableMgr.Instance.GetConfig<Goods>();

        lblCount.text = "1";

        lblPrice.text = string.Format("{0} {1}", currentMall.price, strType[currentMall.coinType - 1]);

        lblDes.text = currentMall.des;

        // Ids above 10000 refer to heroes, so 10023 reads heroTable[23] and takes its icon from
        // rsTable through the hero's rsid; other ids are looked up in the Goods table.
        if (currentMall.goodId > 10000)
        {
            lblName.text = ShopSys.Instance.heroTable[currentMall.goodId - 10000].name;
            lblName.color = QualityColor.GetEquipColor((QualityItem)ShopSys.Instance.heroTable[currentMall.goodId - 10000].quality);
            SetUITexIcon(texture, ShopSys.Instance.rsTable[ShopSys.Instance.heroTable[currentMall.goodId - 10000].rsid].icon);
            framk.color = QualityColor.GetEquipColor((QualityItem)ShopSys.Instance.heroTable[currentMall.goodId - 10000].quality);
        }
        else
        {
            lblName.text = goodsMap[currentMall.goodId].name;
            lblName.color = QualityColor.GetEquipColor((QualityItem)goodsMap[currentMall.goodId].quality);
            SetUITexIcon(texture, goodsMap[currentMall.goodId].icon);
            framk.color = QualityColor.GetEquipColor((QualityItem)goodsMap[currentMall.goodId].quality);
        }

        // Registers a TimerProc with interval 100 that calls SetAddNum; the hold-to-repeat
        // behavior depends on it until ClearProc removes it.
        countProc = new TimerProc(100, new TimerFunc(SetAddNum), true);

        Timer.Instance.Add(countProc);
    }
    #endregion

    #region Callbacks

    private void OnBuyItems()
    {
        BuyItem(count);

        ClearProc();

        Close();
    }

    private void OnCancel()
    {
        ClearProc();

        Close();
    }

    private void ClearProc()
    {
        Timer.Instance.Remove(countProc);

        countProc = null;
    }


    /// <summary>
    /// 设置购买数量
    /// </summary>
    /// <param name="text"></param>
    private void OnSubmit(string text)
    {
        // Three or more characters cap the quantity at 99, e.g. "150" becomes 99. Blank text
        // counts as 1, and zero or negative values reset to 1 and show the unit price.
        if (text.Length >= 3)
        {
            lblCount.text = "99";

            count = 99;
        }
        else
        {
            lblCount.text = text;

            count = int.Parse(text.Trim() == string.Empty ? "1" : lblCount.text.Trim());
        }

        if (count <= 0)
        {
            count = 1;

            lblCount.text = "1";

            lblPrice.text = string.Format("{0} {1}", currentMall.price, strType[currentMall.coinType - 1]);
        }
        else
        {
            lblPrice.text = string.Format("{0} {1}", currentMall.price * count, strType[currentMall.coinType - 1]);
        }
    }

    private void OnAdd()
    {
        // Starts a hold in the increase direction; resetting both counters restarts the slow phase
        // in SetView.
        isAdd = true;

        isPress = true;

        pressCount = 0;

        currentCount = 0;
    }

    private void OnAddDone()
    {
        isPress = false;
    }

    private void OnAddOne()
    {
        if (count == 99)
        {
            return;
        }

        count++;

        lblCount.text = count.ToString();

        lblPrice.text = string.Format("{0} {1}", (currentMall.price * count), strType[currentMall.coinType - 1]);
    }

    private void OnMinusOne()
    {
        if (count == 1)
        {
            return;
        }

        count--;

        lblCount.text = count.ToString();

        lblPrice.text = string.Format("{0} {1}", currentMall.price * count, strType[currentMall.coinType - 1]);
    }

    private void OnMinus()
    {
        isAdd = false;

        isPress = true;

        pressCount = 0;

        currentCount = 0;
    }

    private void OnMinusDone()
    {
        isPress = false;
    }

    private void SetAddNum(object obj)
    {
        // Runs on every timer tick but acts only while a button is held, and stops at 99 going up
        // or at 1 going down.
        if (!isPress)
        {
            return;
        }

        if (isAdd)
        {
            if (count == 99)
            {
                return;
            }
        }
        else
        {
            if (count == 1)
            {
                return;
            }
        }

        SetView();

        pressCount++;
    }

    #endregion

    #region Proc

    private TimerProc countProc;

    private int pressCount = 0;

    private int currentCount = 0;

    private void SetView()
    {
        // Traced from a fresh press: pressCount must exceed 2, so the first step lands on the
        // fourth tick and later slow steps every third tick. Six slow steps raise currentCount to
        // 6, after which the count changes on every tick.
        if (pressCount > 2 && currentCount <= 5)
        {
            pressCount = 0;

            currentCount++;

            count = isAdd ? count + 1 : count - 1;

            lblCount.text = count.ToString();

            lblPrice.text = string.Format("{0} {1}", currentMall.price * count, strType[currentMall.coinType - 1]);
        }
        else if (currentCount > 5)
        {
            count = isAdd ? count + 1 : count - 1;

            lblCount.text = count.ToString();

            lblPrice.text = string.Format("{0} {1}", currentMall.price * count, strType[currentMall.coinType - 1]);
        }
    }

    #endregion 
}
