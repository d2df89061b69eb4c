/*
 * Holds references to one small equipment entry's button, icon, level label, background and
 * equipment data for other code to fill.
 */
using UnityEngine;

public class SmallItem :MonoBehaviour{
	public UIButtonIntProxy btnMsg;
	public UITexture icon;
	public UITable tableJs;
	public GameObject obj;
	public UISlicedSprite back;
	public int uid;
	public UILabel level;
	public EquipmentItemWrap equiptItem;


}
