/*
 * Icon, pressed and unpressed states, and info labels of one formation slot.
 */
using UnityEngine;

public class FormationSort : MonoBehaviour {

    public UITexture playerIcon;
    public GameObject press;
    public GameObject unpress;
    public UILabel posEffect;
    public UILabel state;
    public UILabel info;
    public UISprite careerType;
}
