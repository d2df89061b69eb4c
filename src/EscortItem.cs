/*
 * Serializable group of the widgets, button and object for one escort entry.
 */
using UnityEngine;

[System.Serializable]
public class EscortItem {
	
	public UISlicedSprite sprite;
	
	public UILabel lblReward;
	
	public UIButtonIntProxy btnmsg;
	
	public GameObject obj;
}
