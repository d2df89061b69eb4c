/*
 * Serializable field groups that other components hold, so each appears as a nested block in the
 * Unity inspector. There is a tab with its pressed and unpressed nodes, a hero row with its
 * labels, icon, collider and hero id, and a refresh button with its two states and collider.
 */
using UnityEngine;

[System.Serializable]
public class TabItem
{
    public Transform parnetNode;
    public Transform press;
    public Transform unpress;
}

[System.Serializable]
public class Herolist
{
    public UITexture heroIcon;
    public UILabel name;
    public UILabel career;
    public UILabel quality;
    public UILabel practice;
    public UILabel intelligence;
    public GameObject parent;
    public GameObject press;
    public GameObject unpress;
    public BoxCollider boxCollider;
    public UISprite careerIcon;
    public int heroid;
}

[System.Serializable]
public class RefreshButton
{
    public GameObject unpress;
    public GameObject press;
    public BoxCollider collider;
}
