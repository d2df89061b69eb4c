/*
 * Holds the labels, icon, frame and button of one sold item entry; its click handler only logs the
 * sender.
 */
using UnityEngine;

public class SoldedItem : MonoBehaviour
{
	public UILabel itemName;
	public UILabel itemPrice;
	public UILabel itemNumber;
	public UITexture itemIcon;
	public UISlicedSprite itemFrame;
	public UIButtonIntProxy itemBtn;
	// Use this for initialization
	void Start ()
	{
	
	}
	void SoldedItemClick(object sender){
		Debugger.Log ("sender = " + sender);
	}
}
