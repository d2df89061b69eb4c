/*
 * Keeps a pooled label over a 3D position: while spawned, each frame with a position change
 * re-places the label and snaps it to whole pixels.
 */
using UnityEngine;

public class UILabel3D : UIBase3D
{
    public UILabel label;
    bool flag = false;
    public bool beSpawned = true;

    protected void OnSpawned()
    {
        beUpdate = true;
        beSpawned = true;
    }

    protected void OnDespawned()
    {
        NGUITools.SetActive(gameObject,false);
        beSpawned = false;
    }
    protected void Update()
    {
        if (CheckPosChanage() && beSpawned)
        {
            UpdatePos();
            label.MakePositionPerfect();
            flag=(flag==true)?false:true;
        }
    }
}
