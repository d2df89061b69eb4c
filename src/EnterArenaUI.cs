/*
 * Arena entry button: press or unpress look, collider and label colour follow ArenaManager's start
 * flag, and a click enters the arena and closes.
 */
using UnityEngine;

public class EnterArenaUI : UIBase {
	public GameObject press;
	public GameObject unpress;
	public BoxCollider buttoncollider;
	public UILabel lbname;
	
	void Start () {
		base.Start ();
		
		SetButtonState (ArenaManager.Instance.isArenaStart);
	}
	
	void EnterClick()
	{
		ArenaManager.Instance.EnterArena ();
		Close();
	}
	
	public void SetButtonState(bool state)
	{
		NGUITools.SetActive (press, state);
		NGUITools.SetActive (unpress, !state);
		buttoncollider.enabled = state;
		lbname.color = state ? Color.white : Color.gray;
	}
}
