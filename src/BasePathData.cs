/*
 * Plain data holder pairing a map id with a teleport value.
 */
using UnityEngine;

public class BasePathData
{
    public int mapId;
    public int teleport;
    
    public BasePathData()
    {
    }

}
