using System;
using UnityEngine;
using System.Xml.Serialization; 


/// <summary>
/// Read from Hud.xml. order indexes HudModel.itemOrder, so it must be 0–31.
/// </summary>
[Serializable] 
public class HudItemData
{
   public string cmd;
	public string icon;
	public int order;
	public int visLv;
	// 1 only in regional dungeon
	public int regional;
	// 1 only in fighting ui1101
	public int fighting;
	// 1 need hdie at dungeon
	public int dungeon;
}

[Serializable]
public class HudItemDatas
{
	public HudItemData[] hudItems;
}
