/*
 * Tip dialog with name, count and icon widgets; ClickSure closes it.
 */
using UnityEngine;

public class DecompositionTip : UIBase {
	public UILabel lblName;
	public UILabel num;
	public UIButtonMessage btnMsg;
	public UITexture icon;
	public void GenerateItem (ItemBase item, int count)
	{

	}
	void ClickSure ()
	{
			Close ();
	}
}
