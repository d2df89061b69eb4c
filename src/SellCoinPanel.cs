/*
 * Silver coin sell window: the amount moves in steps of 10000 within what the player owns, and
 * confirming sends it with the price shown in priceLable to TradeCenterManager.
 */
using UnityEngine;

public class SellCoinPanel : UIBase
{
    public UILabel coinLable;
    public UILabel priceLable;
    public int priceNumber;
    public int coinNumber;
    private int playerCoinNumber;
    private int baseNumber = 10000;

    // Use this for initialization
    void Start()
    {
        base.Start();
        coinNumber = baseNumber;
        priceNumber = TradeCenterManager.Instance.savedPrice;
        priceLable.text = priceNumber.ToString();
        playerCoinNumber = ActorManager.Instance.Coin;
        // Players with under 10000 start at their full balance.
        if (playerCoinNumber < baseNumber)
        {
            coinNumber = playerCoinNumber;
        }
        SetCoinNumberLable();
    }
    private void AddCoin()
    {
        coinNumber += baseNumber;
        if (coinNumber > playerCoinNumber)
        {
            coinNumber -= baseNumber;
        }

        SetCoinNumberLable();

    }

    private void SubCoin()
    {
        // Reaching zero or below resets to one step, or to 0 when the player owns less than that:
        // 10000 minus 10000 gives 10000 again.
        coinNumber -= baseNumber;
        if (coinNumber <= 0)
        {
            coinNumber = baseNumber;
            if (coinNumber > playerCoinNumber)
            {
                coinNumber = 0;
            }
        }

        SetCoinNumberLable();

    }
    private void SetCoinNumberLable()
    {
        coinLable.text = coinNumber.ToString();
    }

    private void SureButtonClick()
    {
        string str = priceLable.text;
        priceNumber = int.Parse(str);//转换

        if (priceNumber <= 0)
        {
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "请输入1-99的整数";
            return;
        }
        // Amounts under one step are refused.
        if (coinNumber < baseNumber)
        {
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "你的银币低于10000，不允许出售";
            return;
        }
        TradeCenterManager.Instance.Sell_Req(coinNumber, priceNumber);
        Close();
    }
    private void CancleButtonClick()
    {
        Close();
    }

}
