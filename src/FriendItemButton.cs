/*
 * Serializable set of a button's parent, collider, pressed and unpressed states, and message
 * proxy.
 */
using UnityEngine;

[System.Serializable]
public class FriendItemButton
{
    public GameObject parent;
    public BoxCollider collider;
    public GameObject unpress;
    public GameObject press;
    public UIButtonUIntProxy btnMsg;
}
