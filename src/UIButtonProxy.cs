/*
 * Two button proxies that copy their public int or uint data into customData in SetData.
 */
using UnityEngine;


public class UIButtonIntProxy : UIButtonProxy
{
    public int data;
    protected override void SetData()
    {
        customData = data;
    }
}

public class UIButtonUIntProxy : UIButtonProxy
{
    public uint data;
    protected override void SetData()
    {
        customData = data;
    }
}
