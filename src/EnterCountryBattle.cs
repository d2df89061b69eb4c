/*
 * Country-battle entry button: press or unpress look, collider and label colour follow
 * CountryBattleManager's start flag at Start; a click enters the battle and closes the UI.
 */
using UnityEngine;

public class EnterCountryBattle : UIBase {
	public GameObject press;
	public GameObject unpress;
	public BoxCollider buttoncollider;
	public UILabel lbname;
	
	void Start () {
		base.Start ();
		
		SetButtonState (CountryBattleManager.Instance.isNationBattleStart);
	}
	
	void EnterClick()
	{
		CountryBattleManager.Instance.EnterCountryBattle ();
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
