/*
 * A sell tip for goods other than equipment, showing the goods icon and description with quantity
 * and price labels that start from the manager's saved price. NumberBtnClick raises the quantity
 * one step at a time. SellBtnClick parses both labels and sends Sell_Req through
 * TradeCenterManager.
 */
using UnityEngine;
using System;


public class TradeOtherTip : UIBase {

    public UILabel numberLbl;
    public UILabel priceLbl;
    public UILabel descripLbl;
    public UITexture icon;
    
    private int soldMax = 99;
    public int maxNumber;

    public int curNumber = 1;
    public int price = 1;
    
    void Start()
    {
        base.Start();
        this.priceLbl.text = TradeCenterManager.Instance.savedPrice.ToString();
    }

    public void SetItemIcon(Goods good)
    {
        this.SetUITexIcon(icon,good.icon);
        string name =  good.name;
        string des = good.des;
        this.descripLbl.text = name + " :\n " + des;
    }

    void initData()
    {
        string number = numberLbl.text;
        this.curNumber = Int32.Parse(number);
        string priceText = this.priceLbl.text;
        this.price = Int32.Parse(priceText);
        if(curNumber >= maxNumber)
        {
            curNumber = maxNumber;
        }
    }

    /// <summary>
    /// Int32.Parse throws FormatException on non-numeric label text. The quantity is clamped to
    /// maxNumber, and a price of zero or below shows a message and closes the tip without sending
    /// anything.
    /// </summary>
    void SellBtnClick(object sender)
    {
        this.initData();
        if (this.price <= 0)
        {
            MessageBox docObj = MessageBox.Create(MsgBoxBtn.Single);
            docObj.Text = "请输入1-99的整数";
            this.Close();
            return;
        }

        TradeCenterManager.Instance.Sell_Req(curNumber,price);
    }

    void CancleBtnClick(object sender)
    {
        this.Close();
    }

    void NumberBtnClick()
    {

        string numText = this.numberLbl.text;
        this.curNumber = Int32.Parse(numText);
        // Stops at whichever is lower of 99 and maxNumber; with maxNumber 5, repeated clicks stop
        // at 5.
        if(curNumber >= soldMax || curNumber >= maxNumber)
        {
            return;
        }
        else
        {
            curNumber++;
            numberLbl.text = curNumber.ToString();
        }
    }

}
