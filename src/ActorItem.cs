/*
 * Holds the widgets of one selectable general and passes a clicked id to GotoPractice when a
 * handler is set.
 */
using UnityEngine;

/// <summary>
/// 练兵场中可选武将的一项; 点击后把武将送去练兵.
/// </summary>
public class ActorItem : MonoBehaviour
{
    public delegate void GotoPracticeBack(int id);
    public GotoPracticeBack GotoPractice;

    public GameObject actorObj;
    public UIButtonIntProxy btnMsg;
    public UITexture icon;
    public UILabel actorName;
    public UISprite career;
    [System.NonSerialized]
    public PlayerData data;

    /// <summary>
    /// The click data is cast to int, so the sender must pass an int id; with no handler set the
    /// click does nothing.
    /// </summary>
    void OnActorClick(object e)
    {
        if (GotoPractice != null)
        {
            GotoPractice((int)e);
        }
    }
}
