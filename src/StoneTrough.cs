/*
 * A pooled stone slot that adds all of its child widgets to the nearest parent UIPanel when
 * spawned and removes them when despawned, so the panel's widget list follows the slot's spawn
 * state.
 */
using UnityEngine;


public class StoneTrough : MonoBehaviour
{
	public UILabel lblName;
	public UITexture texture;
	public GameObject obj;
	public int uid;
    public UIButtonIntProxy btnMsg;
	public StoneItemWrap stoneItem;
	public UITable table;
	public bool isEquipt;
	public UILabel num;
	public UISlicedSprite back;
	public UISprite lockSprite;

    void OnSpawned()
    {
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
        UIWidget[] ws = GetComponentsInChildren<UIWidget>();
        foreach (UIWidget widget in ws)
        {
            panel.AddWidget(widget);
        }
    }

    void OnDespawned()
    {
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
        UIWidget[] ws = GetComponentsInChildren<UIWidget>();
        foreach (UIWidget widget in ws)
        {
            panel.RemoveWidget(widget);
        }
    }
}
