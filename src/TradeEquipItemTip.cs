/*
 * A small sell-or-cancel tip. Selling asks TradeCenterManager to open the sell-equipment panel and
 * closes this tip; cancelling just closes it.
 */
using UnityEngine;

//交易中心page1界面
public class TradeEquipItemTip : UIBase {

    public int curItemId;
    
	// Use this for initialization
	void Start () {
        base.Start();
	}

    void SellBtnClick()
    {
        
        TradeCenterManager.Instance.ShowSellEquipTipPanel();
        this.Close();
    }

    void CancleBtnClick()
    {

        this.Close();
    }
}
