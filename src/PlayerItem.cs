using UnityEngine;

/// <summary>
/// 选择武将列表中的一项; button.data 为武将id.
/// </summary>
public class PlayerItem : MonoBehaviour
{
    public UIButtonIntProxy button;
    public UITexture actorIcon;
    public UILabel actorName;
}
