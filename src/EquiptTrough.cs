/*
 * Holds the widgets of one equipment slot; OnSpawned registers every child widget with the first
 * UIPanel found among its parents.
 */
using UnityEngine;

public class EquiptTrough : MonoBehaviour {

	public UILabel lblName;
	public UISlicedSprite back;
	public UITexture texture;
	public UILabel actorName;
	public UIButtonIntProxy btnMsg;
	public EquipmentItemWrap equitItem;
	public GameObject obj;
	public int serviceId;

	public int gridId;

	void OnSpawned()
	{		
		UIPanel p = NGUITools.FindInParents<UIPanel>(gameObject);
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>();

		foreach (UIWidget widget in widgets)
		{			
			p.AddWidget(widget);
		}
	}
}
