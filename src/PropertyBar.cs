/*
 * Serializable group of two labels, a transform and an integer type.
 */
using UnityEngine;

[System.Serializable]
public class PropertyBar
{
    public UILabel pValues;
    public UILabel pName;
    public Transform tran;
    public int type;
}
