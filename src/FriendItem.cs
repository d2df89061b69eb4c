using UnityEngine;

/// <summary>
/// One row of the friend window.
/// </summary>
public class FriendItem : MonoBehaviour
{
    public GameObject lbtips;
    public UILabel lbinfo;
    public UITexture playerIcon;
    public UIButtonUIntProxy btnMsg;
    public FriendItemButton[] buttons;
    public GameObject nologin;
    public GameObject rest;
    public UILabel lbtime;
}
