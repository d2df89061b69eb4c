/*
 * Lets the player pick equipment to donate, following the same flow as the decomposition dialog.
 * Unselected equipment sits sorted in curEquips and is shown nine per page as pooled GoodsTrough
 * cells, and selected items become pooled SmallItem icons on the left table. The page index is
 * kept in the same EquipTempData.TempData.decCurPage field. Donate sends only the selected uIds
 * through OnDonateEquip, is skipped while RankSys.Instance.isWait is set, and locks the button
 * until RspDonate clears the selection.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 捐献装备对话框脚本类
/// </summary>
public class DonateEquipUI:UIBase{
	/// <summary>
	/// Receives the uIds of the selected equipment; must be assigned before Donate runs.
	/// </summary>
	public System.Action<int[]> OnDonateEquip;
	List<GoodsTrough>goodsTroughs;
	/// <summary>
	/// Unselected equipment in EquipItemSort order; each page is a slice of it.
	/// </summary>
	List<EquipmentItemWrap>curEquips;
	/// <summary>
	/// Selected icons, at most 50.
	/// </summary>
	List<SmallItem>smallItems;
	SpawnPool equiptPool;
	SpawnPool demonIconPool;
	public UITable tableJs;
	public UITable leftTablejs;
	List<Transform>chRight;
	List<Transform>chLeft;
	Transform smallItemTran;
	Transform goodsItemTran;
	public UISprite spriteDec;
	public UISprite spriteFont;
	public Collider btnBox;
	/// <summary>
	/// Cells per page, used in all page arithmetic.
	/// </summary>
	int maxItemCount=9;
	public UISlicedSprite upBack;
	public UISprite upFont;
	public UISlicedSprite downBack;
	public UISprite downFont;
	public Collider btnUp;
	public Collider btnDown;
	public UILabel lblPage;
	public UICheckbox cbox;
	FrontWindowsEquipt windowsJs;
	/// <summary>
	/// InitDonateEquipUI needs the pools and lists from InitBase, so the call order matters.
	/// </summary>
	void Start ()
	{
		base.Start ();
		InitBase ();
		InitDonateEquipUI ();
	}
	/// <summary>
	/// 初始化本类
	/// </summary>
	public void InitBase ()
	{
		// If either pool is missing, an error is logged and setup stops here.
		if (!PoolManager.Pools.TryGetValue ("EquiptDecomPool", out equiptPool)) 
		{
			Debugger.LogError ("can't find the Spawn Pool!");
			return;
		}
		if (!PoolManager.Pools.TryGetValue ("DemonIconPool", out demonIconPool)) 
		{
			Debugger.LogError ("can't find the Spawn Pool!");
			return;
		}
		smallItemTran = demonIconPool.prefabs ["SmallItem"].transform;
		goodsItemTran = equiptPool.prefabs ["GoodsItem"].transform;
		// Each table asks these callbacks for its children in display order.
		tableJs.CallSort = SetEquiptChildren;
		leftTablejs.CallSort = SetDemonChildren;
		chRight = new List<Transform> ();
		chLeft = new List<Transform> ();
		curEquips = new List<EquipmentItemWrap> ();
		goodsTroughs = new List<GoodsTrough> ();
		smallItems = new List<SmallItem> ();
	}
	
	/// <summary>
	/// Right-side cells are sorted with DecomSort before their transforms are returned.
	/// </summary>
	List<Transform> SetEquiptChildren ()
	{
		goodsTroughs.Sort (DecomSort);
		chRight.Clear ();
		foreach (GoodsTrough gt in goodsTroughs) 
		{
			chRight.Add (gt.obj.transform);
		}
		return chRight;
	}
	
	/// <summary>
	/// Left icons are returned in the order they were selected.
	/// </summary>
	List<Transform> SetDemonChildren ()
	{
		chLeft.Clear ();
		foreach (SmallItem si in smallItems) 
		{
			chLeft.Add (si.obj.transform);
		}
		return chLeft;
	}
	
	/// <summary>
	/// Sorts by needLevel, quality, nType, then uId, all ascending, matching EquipItemSort.
	/// </summary>
	int DecomSort (GoodsTrough x, GoodsTrough y)
	{
		int compare = x.equiptItem.needLevel.CompareTo (y.equiptItem.needLevel);
		if (compare == 0) 
		{
			int compareo = x.equiptItem.quality.CompareTo (y.equiptItem.quality);
			if (compareo == 0) 
			{
				int compareOne = x.equiptItem.nType.CompareTo (y.equiptItem.nType);
				if (compareOne == 0) 
				{
					return x.equiptItem.uId.CompareTo (y.equiptItem.uId);
				}
				return compareOne;
			}
			return compareo;
		}
		return compare;
	}
	
	/// <summary>
	/// Uses the same keys on the equipment itself; a lower needLevel comes first whatever the
	/// quality.
	/// </summary>
	int EquipItemSort (EquipmentItemWrap x, EquipmentItemWrap y)
	{
		int compare = x.needLevel.CompareTo (y.needLevel);
		if (compare == 0) 
		{
			int compareo = x.quality.CompareTo (y.quality);
			if (compareo == 0) 
			{
				int compareOne = x.nType.CompareTo (y.nType);
				if (compareOne == 0) 
				{
					return x.uId.CompareTo (y.uId);
				}
				return 	compareOne;
			}
			return compareo;
		}
		return compare;
	}
	
	/// <summary>
	///	初始化捐献对话框
	/// </summary>
	public void InitDonateEquipUI ()
	{
		// Clears the prior selection and list, reloads everything and shows page 1.
		ClearEquiptIcon ();
		ClearItem ();
		CreateEquiptItems ();
		ShowCurrentPage ();
	}
	
	#region  清理临时数据
	
	/// <summary>
	/// 清除临时装备图标
	/// </summary>
	public void ClearEquiptIcon ()
	{
		foreach (SmallItem item in smallItems) 
		{
			demonIconPool.Despawn (item.obj.transform);
		}
		smallItems.Clear ();
	}
	
	/// <summary>
	/// 清除临时装备
	/// </summary>
	public void ClearItem ()
	{
		curEquips.Clear ();
	}
	
	#endregion 
	
	#region 生成装备
	/// <summary>
	/// 生成装备
	/// </summary>
	public void CreateEquiptItems ()
	{
		// Takes every map value; InitPageData reads only the count, so sorting afterwards is
		// enough.
		foreach (KeyValuePair<int,EquipmentItemWrap> kvp in EquipmentData.Data.equipmentMap) 
		{
			curEquips.Add (kvp.Value);
		}
		InitPageData ();
		curEquips.Sort (EquipItemSort);
	}
	
	/// <summary>
	/// 显示当前页
	/// </summary>
	void ShowCurrentPage ()
	{
		// Shows indices from (page - 1) * 9 up to the smaller of page * 9 and the count; e.g. page
		// 3 of 20 items shows indices 18 and 19.
		int curPage = EquipTempData.TempData.decCurPage;
		
		int foreNum = maxItemCount * curPage > curEquips.Count ? curEquips.Count : maxItemCount * curPage;
		
		// Current cells go back to the pool before the new slice is spawned.
		ResetCurrentPage ();
		for (int i = (curPage - 1) * maxItemCount; i < foreNum; i++) 
		{
			SetEquiptItem (curEquips [i]);
		}
		tableJs.Reposition ();
	}
	
	/// <summary>
	/// 重置页面数据
	/// </summary>
	void ResetCurrentPage ()
	{
		if (goodsTroughs.Count < 0) {
			return;
		}
		for (int i = 0; i < goodsTroughs.Count; i++) 
		{
			equiptPool.Despawn (goodsTroughs [i].obj.transform);
		}
		goodsTroughs.Clear ();
	}
	
	/// <summary>
	/// 初始化页面按钮上的属性
	/// </summary>
	void InitPageData ()
	{
		// Resets to page 1 with up disabled; down is enabled only when the count exceeds 9.
		upBack.spriteName = "ui_main_button_05_00";
		upFont.spriteName = "ui_main_button_05_shangyiye00";
		btnUp.enabled = false;
		if (curEquips.Count > maxItemCount) {
			downBack.spriteName = "ui_main_button_05";
			downFont.spriteName = "ui_main_button_05_xiayiye";
			btnDown.enabled = true;
		} else {
			downBack.spriteName = "ui_main_button_05_00";
			downFont.spriteName = "ui_main_button_05_xiayiye00";
			btnDown.enabled = false;
		}
		
		EquipTempData.TempData.decCurPage = 1;
		SetPage ();
	}
	
	/// <summary>
	/// 设置页面
	/// </summary>
	void SetPage ()
	{
		// Ceiling of count / 9 with a minimum of 1: 27 gives 3, 28 gives 4, 0 gives 1.
		bool isPageMod = curEquips.Count % maxItemCount == 0 ? true : false;
		int countPage = isPageMod ? curEquips.Count / maxItemCount : curEquips.Count / maxItemCount + 1;
		countPage = countPage == 0 ? 1 : countPage;
		lblPage.text = string.Format ("{0}/{1}", EquipTempData.TempData.decCurPage, countPage);
	}
	
	/// <summary>
	/// 设置添加页面时的页面按钮状态
	/// </summary>
	void SetAddPage ()
	{
		bool isPageMod = curEquips.Count % maxItemCount == 0 ? true : false;
		int countPage = isPageMod ? curEquips.Count / maxItemCount : curEquips.Count / maxItemCount + 1;
		
		countPage = countPage == 0 ? 1 : countPage;
		
		// A count of 9k + 1 above 9, e.g. 10, means a new page has appeared, so down is re-enabled
		// if its sprite shows it disabled.
		if (curEquips.Count % maxItemCount == 1 && curEquips.Count > maxItemCount && downBack.spriteName == "ui_main_button_05_00") {
			downBack.spriteName = "ui_main_button_05";
			downFont.spriteName = "ui_main_button_05_xiayiye";
			btnDown.enabled = true;
		}
		
		lblPage.text = string.Format ("{0}/{1}", EquipTempData.TempData.decCurPage, countPage);
	}
	
	/// <summary>
	/// 设置减少页面时的页面按钮状态
	/// </summary>
	void SetReducePage ()
	{
		bool isPageMod = curEquips.Count % maxItemCount == 0 ? true : false;
		int countPage = isPageMod ? curEquips.Count / maxItemCount : curEquips.Count / maxItemCount + 1;
		countPage = countPage == 0 ? 1 : countPage;
		
		// A count that has just fallen to a multiple of 9, e.g. 27, has removed the last page; the
		// current page steps back if it lies beyond it, or down is disabled if it is that page.
		if (curEquips.Count % maxItemCount == 0 && curEquips.Count >= maxItemCount) {
			if (EquipTempData.TempData.decCurPage > countPage) {
				EquipTempData.TempData.decCurPage--;
			} else if (EquipTempData.TempData.decCurPage == countPage) {
				downBack.spriteName = "ui_main_button_05_00";
				downFont.spriteName = "ui_main_button_05_xiayiye00";
				btnDown.enabled = false;
			}
		}
		// Being on page 1 disables up here.
		if (EquipTempData.TempData.decCurPage == 1) {
			upBack.spriteName = "ui_main_button_05_00";
			upFont.spriteName = "ui_main_button_05_shangyiye00";
			btnUp.enabled = false;
		}
		lblPage.text = string.Format ("{0}/{1}", EquipTempData.TempData.decCurPage, countPage);
	}
	
	/// <summary>
	/// 设置装备
	/// </summary>
	/// <param name="item">Item.</param>
	void SetEquiptItem (EquipmentItemWrap item)
	{
		// Pooled cells are reused, so each field is set anew, including the transform from the
		// prefab.
		GameObject obj = equiptPool.Spawn (goodsItemTran).gameObject;
		UnGfx.CopyTransformPRS (obj.transform, goodsItemTran);
		GoodsTrough goods = obj.GetComponent<GoodsTrough> ();
		goods.equiptItem = item;
		SetUITexIcon (goods.texture, item.icon);
		goods.lblName.text = item.name;
		goods.lblName.MakePixelPerfect ();
		goods.uid = item.uId;
		goods.name = "EquipDec" + item.goodId;
		// The level label is hidden with alpha 0 when the strong level is 0 or less.
		if (item.strongLevel > 0)
		{
			goods.lblLevel.alpha = 1;
			goods.lblLevel.text = "+" + item.strongLevel;
		} else
		{
			goods.lblLevel.alpha = 0;
			goods.lblLevel.text = "+" + item.strongLevel;
		}
		// OnClickGoods searches for the uId carried in the message data.
		goods.btnMsg.data = item.uId;
		goods.btnMsg.target = gameObject;
		goods.lockSprite.alpha = item.isBind ? 1 : 0;
		EquipCommon.SetQualityColor (goods);
		goods.table = tableJs;
		goodsTroughs.Add (goods);
	}
	#endregion
	/// <summary>
	/// With the checkbox ticked, a single FrontWindowsEquipt is created on first use and shown for
	/// the item, and its confirm calls Ready; otherwise Ready is called directly.
	/// </summary>
	public void OnClickGoods (int n)
	{
		GoodsTrough goodTrough = goodsTroughs.Find (gt =>gt.equiptItem.uId == n); 
		if (goodTrough != null)
		{
			if (cbox.isChecked)
			{
				if(windowsJs == null){
					windowsJs = UIBase.CreateUI<FrontWindowsEquipt>("Prefabs/UI/FrontWindowsEquipt");
				}
				windowsJs.currentItem = goodTrough.equiptItem;
				windowsJs.lblEquip.text = "放入";
				windowsJs.OnShowEquipTip = Ready;
				windowsJs.goodTrough = goodTrough;
				windowsJs.tipType = EquipTipType.Dis;
				windowsJs.InitData ();
			} else
			{
				Ready (goodTrough.equiptItem);
			}
		}
	}
	void Ready (EquipmentItemWrap item)
	{
		// A 51st selection is refused with a message.
		if (smallItems.Count >= 50)
		{
			MessageBox messageBox = MessageBox.Create (MsgBoxBtn.Single);
			messageBox.Text = "一次捐献不能超过50个";
			return;
		}
		
		curEquips.Remove (item);//去除该对象
		GameObject obj = demonIconPool.Spawn (smallItemTran).gameObject;
		UnGfx.CopyTransformPRS (obj.transform, smallItemTran);
		SmallItem smallItem = obj.GetComponent<SmallItem> ();
		smallItem.tableJs = leftTablejs;
		SetUITexIcon (smallItem.icon, item.icon);
		smallItem.btnMsg.data = item.uId;
		smallItem.uid = item.uId;
		smallItem.equiptItem = item;
		smallItem.name = "SmallItem" + smallItem.uid;
		if (item.strongLevel > 0)
		{
			smallItem.level.alpha = 1;
			smallItem.level.text = "+" + item.strongLevel;
		} else
		{
			smallItem.level.alpha = 0;
		}
		// The quality, cast to int, indexes the color table.
		smallItem.back.color = QualityColor.quilityColor [(int)item.quality];
		smallItem.btnMsg.target = gameObject;
		smallItems.Add (smallItem);		
		// The page is corrected for the shorter list before the slice is rebuilt.
		SetReducePage ();
		ShowCurrentPage ();
		tableJs.Reposition ();
		leftTablejs.Reposition ();
	}
	
	/// <summary>
	/// From page p, down is disabled when the count is at most (p + 1) * 9, meaning the page being
	/// entered is the last; e.g. p = 1 with 15 items.
	/// </summary>
	void OnDown ()
	{
		int equipCount = curEquips.Count;
		int foreNum = (EquipTempData.TempData.decCurPage + 1) * maxItemCount;
		
		if (equipCount <= foreNum) {
			downBack.spriteName = "ui_main_button_05_00";
			downFont.spriteName = "ui_main_button_05_xiayiye00";
			btnDown.enabled = false;
		}
		if (upBack.spriteName == "ui_main_button_05_00") {
			upBack.spriteName = "ui_main_button_05";
			upFont.spriteName = "ui_main_button_05_shangyiye";
			btnUp.enabled = true;
		}
		
		EquipTempData.TempData.decCurPage++;
		SetPage ();
		ShowCurrentPage ();
	}
	
	/// <summary>
	/// Going back always leaves a later page, so down is re-enabled; up is disabled on reaching
	/// page 1.
	/// </summary>
	void OnUp ()
	{
		
		EquipTempData.TempData.decCurPage--;
		SetPage ();
		if (EquipTempData.TempData.decCurPage == 1) {
			upBack.spriteName = "ui_main_button_05_00";
			upFont.spriteName = "ui_main_button_05_shangyiye00";
			btnUp.enabled = false;
		}
		if (downBack.spriteName == "ui_main_button_05_00") {
			downBack.spriteName = "ui_main_button_05";
			downFont.spriteName = "ui_main_button_05_xiayiye";
			btnDown.enabled = true;
		}
		ShowCurrentPage ();
	}
	
	/// <summary>
	/// Returns a selected icon's equipment to the list, re-sorts it, and updates the page label and
	/// down button.
	/// </summary>
	public void OnClickSmallItem (int n)
	{
		SmallItem item = smallItems.Find (rm => rm.uid == n);
		if (item != null)
		{
			demonIconPool.Despawn (item.obj.transform);
			smallItems.Remove (item);
			curEquips.Add (item.equiptItem);
			curEquips.Sort (EquipItemSort);
			SetAddPage ();
			ShowCurrentPage ();
			tableJs.Reposition ();
			leftTablejs.Reposition ();
		}
	}
	private void Donate()
	{
		// No donation is sent while RankSys.Instance.isWait is set.
		if(RankSys.Instance.isWait)
			return;
		List<int> uids = new List<int> ();
		foreach (SmallItem item in smallItems)
		{
			uids.Add (item.uid);
		}
		// An empty selection shows a message instead of sending.
		if (uids.Count == 0)
		{
			MessageBox messageBox = MessageBox.Create (MsgBoxBtn.Single);
			messageBox.Text = "请先选择要捐献的装备";
			return;
		}
		// The button is greyed and its collider disabled until RspDonate runs.
		OnDonateEquip (uids.ToArray ());
		spriteDec.spriteName = "ui_main_button_02_0";
		SetGrayColor (spriteFont);
		btnBox.enabled = false;		
	}
	
	/// <summary>
	/// 捐献返回
	/// </summary>
	public void RspDonate()
	{
		// Despawns and clears every selected icon and restores the donate button; curEquips is
		// left as it is.
		foreach (SmallItem item in smallItems)
		{
			
			demonIconPool.Despawn (item.obj.transform);
		}
		smallItems.Clear ();
		
		spriteDec.spriteName = "ui_main_button_02";
		SetSpriteColor (spriteFont, new Color (1, 1, 1, 1));
		btnBox.enabled = true;
	}
}
