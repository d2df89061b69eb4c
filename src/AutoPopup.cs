/*
 * Accelerator picker popup: holds the two count labels and proxy buttons that AutoOnLinePanel
 * wires up, and moves its mask when created.
 */
using UnityEngine;

public class AutoPopup : UIBase {
    public UILabel higherNum;
    public UILabel lowerNum;
    public UIButtonIntProxy higherButton;
    public UIButtonIntProxy lowerButton;
    
    void Start()
    {
        base.Start();
        SetColliderPos();
    }

    void SetColliderPos()
    {
        if (beMaskWin)
        {
            // The mask is placed at local (0, 20, 0) when this window uses one.
            Transform col = UnGfx.FindNode(transform, "UIMask(Clone)");
            Vector3 pos;
            pos = new Vector3();
            pos.x = 0;
            pos.y = 20;
            pos.z = 0;
            col.localPosition = pos;
        }
    }
    
    public void InitLables(int h , int l)
    {
        higherNum.text = h.ToString();  
        lowerNum.text = l.ToString();  
    }
}
