/*
 * Holds one skill book's data as plain public fields, with no behaviour of its own.
 */
using UnityEngine;

public class SkillBookInfo
{
    public int id;
    public int baseId;
    public int skillId;
    public int level;
    public int nextLevel;
    public int needForce;
    public int[] fEffect;
    public int[] fValue;
    public int[] sEffect;
    public float[] sValue;
    public string skillBookName;
    public int requirements;
    public int quality;
    public int practice;
    public string icon;
}
