/*
 * Holds the VIP level, points, chest flags and the per-level privilege table read from config.
 */
using UnityEngine;
using System.Collections.Generic;

public class VipData 
{
	public Dictionary<int,VipPrivilege> viplvMap;
	public const int maxLv = 15;
	public int vipLv;
	public int vipPoint;
	public bool canColvip;
	/// <summary>
	/// Always set to the same level as vipLv in both responses.
	/// </summary>
	public int curLv;
	/// <summary>
	/// True when the current VIP chest counts as collected. VipManager decides from this whether a
	/// collect is offered.
	/// </summary>
	public bool isChest;

	public void Start()
	{
		viplvMap = TableMgr.Instance.GetConfig<VipPrivilege>();
	}
}
