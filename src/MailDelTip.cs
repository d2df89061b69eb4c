/*
 * Confirms a mail deletion: OK switches off that mail's delete node, requests deletion, closes.
 */
using UnityEngine;

public class MailDelTip : UIBase
{
	public int id;

	void Start() {
		base.Start ();
	}

	void OnCancel() {
		Close ();
	}

	void OnOk() {
		MailManager.Instance.SetDeleteNodeEnable (id, false);
		MailManager.Instance.ReqMailDelete (id);
		Close ();
	}
}
