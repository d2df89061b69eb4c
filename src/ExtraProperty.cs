/*
 * Row widgets are set in the Inspector, while isLock is runtime state kept out of serialization.
 */
using System;
using UnityEngine;

/// <summary>
/// 洗练界面的一条附加属性及其锁定按钮.
/// </summary>
[Serializable]
public class ExtraProperty
{
    public UILabel extraPy;
    public Transform btnObj;
    public UISprite btnback;
    public UILabel lblLock;
    [NonSerialized]
    public bool isLock;
}
