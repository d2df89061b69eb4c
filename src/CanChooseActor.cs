/*
 * A selectable character slot that holds its icon, name, career sprite and player data. SetStatus
 * shows or hides the press highlight through its color.
 */
using UnityEngine;

public class CanChooseActor : MonoBehaviour {
    public UITexture icon;
    public UISprite   unpress;
    public UISlicedSprite press;
    public UILabel    actorName;
    public UIButtonIntProxy btnMsg;
    public GameObject actorObj;
    public PlayerData player;
    public UISprite career;
    public Collider box;
    public void SetStatus(bool isPress)
    {
        press.color = SetColor(isPress);
    }

    /// <summary>
    /// Only alpha differs, 1 when pressed and 0 otherwise. RGB stays white so the sprite keeps its
    /// own colors and just appears or vanishes.
    /// </summary>
    Color SetColor(bool isPress)
    {
        Color a = new Color();
        if(isPress)
        {
            a.a = 1.0f;
            a.b = 1.0f;
            a.g = 1.0f;
            a.r = 1.0f;
        }
        else
        {
            a.a = 0f;
            a.b = 1.0f;
            a.g = 1.0f;
            a.r = 1.0f;
        }

        return a;
    }
}
