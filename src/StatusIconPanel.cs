/*
 * Shows one icon per active status in a table ordered by start time, and points instance at the
 * panel that started most recently. AddIcon and RemoveIcon change single entries, while
 * InitStatusIcon replaces the whole set. Clicking an icon of status type 1 or 2 raises
 * OnCreateTimeUI.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class StatusIconPanel : UIBase
{
	public delegate void OnCreateTimeUIHandler ();

	public OnCreateTimeUIHandler OnCreateTimeUI;

	public GameObject buffer;
	public UITable tableJs;
	public GameObject tableObj;
	public List<BufferIcon> list = new List<BufferIcon> ();
	public List<StatusTypeIcon> icons = new List<StatusTypeIcon> ();
	public List<Transform>  ch;
	public static StatusIconPanel instance = null;

	void Start ()
	{
		base.Start ();
		InitBase ();

		instance = this;
	}

	public void InitBase ()
	{
		// Assigning rather than adding makes this the table's only sort callback.
		tableJs.CallSort = SetIconChildren;
	}

	/// <summary>
	/// Orders list by each icon's data.startTime and returns ch refilled with the icons' transforms
	/// in that order.
	/// </summary>
	private List<Transform> SetIconChildren ()
	{
		list.Sort (CompareStartTime);
		ch.Clear ();

		foreach (BufferIcon icon in list) {
			ch.Add (icon.obj.transform);
		}
		return ch;
	}

	/// <summary>
	/// 添加一个新的icon
	/// </summary>
	/// <param name="data">Data.</param>
	public void AddIcon (StatusTypeIcon data)
	{
		// Nothing happens when no table object is set.
		if (tableObj != null) {
			GameObject temp = Instantiate (buffer) as GameObject;
			BufferIcon icon = temp.GetComponent<BufferIcon> ();
			// The status type is stored as button data, both for click handling and so RemoveIcon
			// can find the entry.
			icon.btnMsg.data = (int)data.type;
			icon.btnMsg.target = gameObject;
			SetUITexIcon (icon.icon, data.icon);
			UnGfx.Attach (tableObj.transform, temp.transform);
			list.Add (icon);
			icons.Add (data);
			tableJs.Reposition ();
		}
	}

	/// <summary>
	/// 删除这个状态的icon
	/// </summary>
	/// <param name="data">Data.</param>
	public void RemoveIcon (StatusTypeIcon data)
	{
		if (tableObj != null) {
			for (int i = 0; i < list.Count; i++) {
				if (list [i].btnMsg.data == (int)data.type) {
					Destroy (list [i].obj);
					list.Remove (list [i]);
					icons.Remove (data);
				}
			}
			tableJs.Reposition ();
		}
	}
	

	public int CompareStartTime (BufferIcon x, BufferIcon y)
	{

		return x.data.startTime.CompareTo (y.data.startTime);
	}

	public void InitStatusIcon (List<StatusTypeIcon> iconList)
	{
		ClearIcon ();
		// The given list itself becomes icons, so later AddIcon and RemoveIcon calls change the
		// caller's list.
		icons = iconList;
		for (int i = 0; i < icons.Count; i++) {
			GameObject temp = Instantiate (buffer) as GameObject;
			BufferIcon icon = temp.GetComponent<BufferIcon> ();
			icon.btnMsg.data = (int)icons [i].type;
			icon.btnMsg.target = gameObject;
			SetUITexIcon (icon.icon, icons [i].icon);
			UnGfx.Attach (tableObj.transform, temp.transform);
			list.Add (icon);
		}
		tableJs.Reposition ();
	}

	/// <summary>
	/// Destroys the icon objects and empties list, but leaves icons for the caller to replace.
	/// </summary>
	private void ClearIcon ()
	{
		for (int i = 0; i < list.Count; i++) {
			Destroy (list [i].obj);
		}

		list.Clear ();

	}

	void OnClickIcon (int n)
	{
		if(n==1 || n ==2){
			OnCreateTimeUI();
		}
	}
}
