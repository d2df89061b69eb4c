/*
 * Holds the widgets of one market row. ItemClick casts the click sender to int and passes it to
 * TradeCenterManager.ShowCurrentItemInfo.
 */
using UnityEngine;

//交易中心page1界面
public class TradeItem : MonoBehaviour {


    public UISlicedSprite itemBg;
    public UISlicedSprite itemBgPress;
    public UITexture itemIcon;
    public UILabel itemName;
    public UILabel itemNumber;
    public UILabel itemLevel;
    public UILabel itemPrice;
    public UILabel solderName;
    public UIButtonIntProxy itemButton;

    void ItemClick(object sender)
    {
        TradeCenterManager.Instance.ShowCurrentItemInfo((int)sender);
    }
}
