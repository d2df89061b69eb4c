/*
 * Forwards a click on a sold-coin entry, whose button sends an integer, to TradeCenterManager.
 */
using UnityEngine;

public class SoldedCoinItem : MonoBehaviour
{
    public UILabel coinNumber;
	public UILabel price;
	public UIButtonIntProxy itemBtn;
	void OnSoldedItemClick(object sender){
		TradeCenterManager.Instance.SoldedCoinItemClick((int)sender);
	}
}
