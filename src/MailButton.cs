/*
 * Spins rotateFrame 10 degrees every 50 ms of real time, and when clicked opens the mail window
 * and stores it as the current popup.
 */
using UnityEngine;

public class MailButton : ActivityButton {
	public GameObject rotateFrame;

	private float curTime = 0.0f;

	// Use this for initialization
	void Start () {
		base.Start ();

		curTime = Time.realtimeSinceStartup;
	}

	void Update () {
		if (Time.realtimeSinceStartup - curTime > 0.05) {
			Vector3 vector = new Vector3(0, 0, -10);

			rotateFrame.transform.Rotate(vector);

			curTime = Time.realtimeSinceStartup;
		}
	}

	void OnBtnClick() {
		MenuHandler.Instance.curPopUI = MailManager.Instance.Show (true);
	}
}
