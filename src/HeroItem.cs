/*
 * Only references to one hero row's widgets and its fire button.
 */
using UnityEngine;

/// <summary>
/// 武将列表中的一项, 带解雇按钮.
/// </summary>
public class HeroItem : MonoBehaviour
{
    public UITexture icon;
    public UILabel lv;
    public UILabel heroname;
    public UISprite career;
    public Transform fireButton;
}
