/*
 * Widgets of one merge slot or result preview: count, name, icon, bind marker and a button that
 * carries an int.
 */
using UnityEngine;

public class MergeStoneIcons : MonoBehaviour {

    public UILabel stoneNum;
    public UILabel stoneName;
    public UITexture stoneIcon;
    public UISprite bindIcon;
    public UIButtonIntProxy button;
	
}
