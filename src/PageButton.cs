using UnityEngine;

/// <summary>
/// A page button drawn as two objects; only the enabled one takes clicks.
/// </summary>
[System.Serializable]
public class PageButton
{
    public GameObject press;
    public GameObject unpress;
    public Collider collider;
}
