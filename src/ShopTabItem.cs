/*
 * Serializable tab entry that pairs the pressed and unpressed objects with a tab type.
 */
using System;
using UnityEngine;

[Serializable]
public class ShopTabItem
{
    public GameObject press;
    public GameObject unpress;
    public int type;
}
