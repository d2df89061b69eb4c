/*
 * Holds the UI parts of one item cell, plus the item's id, uid and count, which Unity does not
 * serialize.
 */
using UnityEngine;

/// <summary>
/// 物品格子: 图标, 品质底框, 数量, 名字和绑定标志.
/// </summary>
public class ItemBar : MonoBehaviour
{
    public UITexture txtIcon;
    public UISprite back;
    public UILabel num;
    public UILabel itemname;
    public Transform iconLock;
    [System.NonSerialized]
    public int id;
    [System.NonSerialized]
    public int uid;
    [System.NonSerialized]
    public int itemNum;
}
