using System;
using UnityEngine;

/// <summary>
/// 镶嵌界面的一个孔.
/// </summary>
[Serializable]
public class HoleItem
{
    public UITexture stone;          // 宝石图标
    public UISprite sprite;          // 孔背景
    public UILabel openHole;         // "打孔"
    public UIButtonIntProxy btnHole; // data 为孔的序号
    [NonSerialized]
    public StoneItemWrap item;       // 孔里的宝石
    [NonSerialized]
    public int uid = -1;             // 宝石uid
    [NonSerialized]
    public bool isOpen;
    [NonSerialized]
    public bool isBind;              // 已镶嵌(确认过)
    [NonSerialized]
    public bool isChoose;
}
