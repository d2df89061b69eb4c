/*
 * Holds the input, labels, icon and buttons of a stone selection tip, plus the selected uid and
 * count; Start only runs UIBase's setup.
 */
using UnityEngine;

public class StoneSelectTip : UIBase
{
    public UIInput textInput;
    public UILabel inputNumber;
    public UITexture stoneIcon;
    public UILabel stoneName;
    public UIButtonIntProxy sureButton;
    public UIButtonIntProxy upButton;
    public int selectUid;
    public int selectNum;

    // Use this for initialization
    void Start()
    {
        base.Start(); 
    }


}
