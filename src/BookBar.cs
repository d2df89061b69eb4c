/*
 * Holds references for one book row. When spawned, it registers every child widget with the
 * nearest parent UIPanel. This lets that panel draw widgets that were created outside it.
 */
using UnityEngine;

public class BookBar : MonoBehaviour
{
    public UISlicedSprite btnUpgrade;
    public UISprite upgradeSprite;
    public UILabel lblDes;
    public UITexture icon;
    public UISlicedSprite press;

    public UISlicedSprite equipSprite;
    public UIButtonIntProxy btnBar;

    public UIButtonIntProxy equip;
    public UIButtonIntProxy upgrade;

    public Collider equipCol;
    public Collider upgradeCol;

    public int bookId;

    public GameObject obj;

    void OnSpawned()
    {
        // This expects the row to sit under a UIPanel; with none found, AddWidget is called on
        // null.
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);

        UIWidget[] widgets = GetComponentsInChildren<UIWidget>();

        for (int i = 0; i < widgets.Length; i++)
        {
            panel.AddWidget(widgets[i]);
        }
    }
}
