/*
 * Ends the current fight through FightingDataProxy and closes itself; on screens at least 1280
 * pixels wide it first shifts left.
 */
using UnityEngine;

public class SkipUI : UIBase
{
	void Awake ()
	{
		if (Screen.width >= 1280) {
			Vector3 pos = transform.localPosition;
			pos.x = -240f;
			transform.localPosition = pos;
		}
	}

	void OnSkip ()
	{
		if (FightingDataProxy.Instance != null) {
			FightingDataProxy.Instance.FightingOver ();
			Close ();
		}
	}
}
