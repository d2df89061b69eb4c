/*
 * Plain holders of widget references for the formation window's slots, tabs, buttons and list
 * rows. The first three types are serializable so they can be filled in the Inspector, and the
 * last two are not.
 */
using System;
using UnityEngine;

/// <summary>
/// 阵法界面的一个阵位节点.
/// </summary>
[Serializable]
public class PosItem
{
    public Transform parentNode;
    public Transform playerNode;     // 武将模型挂点
    public UISprite pos;             // 阵位图标
    public UIButtonIntProxy msgButton;
    public int attachid = -1;        // 阵位上的武将id, -1 为空
    /// <summary>
    /// role is excluded from serialization, so it starts null after loading, while attachid keeps
    /// its serialized value.
    /// </summary>
    [NonSerialized]
    public Transform role;           // 阵位上的武将模型
}

/// <summary>
/// 阵法界面的页签.
/// </summary>
[Serializable]
public class TabPage
{
    public Transform press;
    public Transform unpress;
}

/// <summary>
/// 阵法界面的按钮(学习/出战, 升级).
/// </summary>
[Serializable]
public class FormationButtonNode
{
    public GameObject parentNode;
    public GameObject press;
    public GameObject unpress;
    public Collider collider;
}

/// <summary>
/// 已学阵法列表中的一项.
/// </summary>
public class SelectItem
{
    public Transform node;
    public UILabel formationName;
    public UILabel level;
    public GameObject press;
}

/// <summary>
/// 武将排列列表中的一项.
/// </summary>
public class SortItem
{
    public Transform node;
    public UITexture playerIcon;
    public UILabel posEffect;
    public UILabel state;
    public GameObject press;
    public GameObject unpress;
}
