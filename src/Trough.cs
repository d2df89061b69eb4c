/*
 * Plain data holder pairing an icon texture with an integer id.
 */
using UnityEngine;

//眼睛
public class Trough
{
    public UITexture icon;
    public int id;
}
