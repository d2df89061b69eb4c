/*
 * Activity button that opens the main-line task panel on click and records it as MenuHandler's
 * current popup.
 */
using UnityEngine;

public class EnterTaskButton : ActivityButton {

	// Use this for initialization
	void Start () {
		base.Start ();
		this.name = "TaskEnterButton";
	}
	
	void EnterTaskClick()
	{
		if (TaskManager.Instance != null) {
			UIBase ui = TaskManager.Instance.ShowMainLineTaskPanel(true);
			MenuHandler.Instance.curPopUI = ui;
		}
	}
}
