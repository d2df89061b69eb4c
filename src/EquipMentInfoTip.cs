/*
 * Tooltip for an equipment item: InitUI fills the name and two info labels from EquipmentSys, and
 * the buttons use it when bUse is set, sell one, or cancel.
 */
using UnityEngine;

public class EquipMentInfoTip : ItemTips
{
	public UILabel lbname;
	public UILabel lbleft;
	public UILabel lbright;
	
	public void OnOk()
	{
		if(bUse)
			ItemManager.Instance.UseItem(item.uId, 1, -1);
		Cancel();
	}
	
	public override void InitUI(bool use)
	{		
		// The cast throws if item is not an EquipmentItemWrap.
		EquipmentItemWrap equip = (EquipmentItemWrap)item;
		lbname.text = EquipmentSys.Instance.GetEquipName(equip);
		lbleft.text = EquipmentSys.Instance.GetEquiptInfo(equip);		
		lbright.text = EquipmentSys.Instance.GetEquiptOtherPy(equip);
		SetEnableNode(bUse);
	}
	
	public void OnSold()
	{
		Sold(1);
	}
	
	public void OnCancel()
	{
		Cancel();
	}
}
