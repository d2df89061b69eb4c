/*
 * Only holds references to one drop slot's widgets; no logic is here.
 */
using UnityEngine;

/// <summary>
/// 掉落窗口中的一个物品格子.
/// </summary>
public class DropItem : MonoBehaviour
{
    public UITexture icon;
    public UISprite back;
    public UILabel num;
    public UILabel itemname;
    public Transform iconLock;
}
