/*
 * References for one shop row: name, price and description labels, icon, frame sprite, buy button,
 * and the Mall entry it shows.
 */
using UnityEngine;

public class ShopGoodItem : MonoBehaviour
{
    #region Member

    public UILabel lblGoodName;

    public UILabel lblPrice;

    public UILabel lblDes;

    public UITexture icon;

    public UISlicedSprite framSprite;

    public UIButtonIntProxy btnBuy;

    public GameObject obj;

    public Mall item;

    #endregion
}
