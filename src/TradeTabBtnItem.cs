/*
 * Tab button view. Its click casts the sender to int and passes it to the panel's
 * OnTabButtonClick; CreateTabList sets btnEvent.data to the tab id.
 */
using UnityEngine;

//交易中心page1界面
public class TradeTabBtnItem : MonoBehaviour {

    public UILabel tabName;
    public UIButtonIntProxy btnEvent;
    public GameObject pressObject;
    public GameObject unpressObject;

    void ButtonClick(object sender)
    {
       TradeCenterManager.Instance.tradeCenterPanel.OnTabButtonClick((int)sender);
    }

}
