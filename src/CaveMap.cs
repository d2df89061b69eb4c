/*
 * Serializable data for a node map. Each CaveSprite pairs a sprite, a button and an object with
 * its ids. CaveMap swaps a node's sprite between two fixed names by array position.
 */
using UnityEngine;

[System.Serializable]
public class CaveSprite
{
    public UISprite sprite;
    public UIButtonIntProxy buttom;
    public GameObject      obj;
    public int id;
    public int defaultId;
    public int superior;
}


[System.Serializable]
public class CaveMap : MonoBehaviour 
{
    public CaveSprite[] sprites;
    public UITexture map;
    public GameObject line;
    public UISlicedSprite lineSprite;
    public GameObject next;
    public GameObject dottedLineNode;

    /// <summary>
    /// n is a position in sprites, not a node id; a value outside the array throws.
    /// </summary>
    public void SetPressSprite(int n)
    {
        sprites[n].sprite.spriteName = "ui_xuewei__press";
    }

    public void SetUnpressSprite(int n)
    {
        sprites[n].sprite.spriteName = "ui_xuewei__unpress";
    }
}
