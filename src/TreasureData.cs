/*
 * Holds treasure points, remaining count and times, and map points.
 */
using UnityEngine;

public class TreasureData
{
    public int treasurePoint;
    public int leftCount;
    public int coldTime;
    public int leftTime;
    public int[] mapPoints;
}
