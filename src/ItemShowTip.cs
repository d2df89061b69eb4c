/*
 * A UIBase panel exposing three label references for an item display.
 */
using UnityEngine;
public class ItemShowTip : UIBase
{

    public UILabel lblDes;
    public UILabel lblName;
    public UILabel lblPy;


    public void InitBase()
    {


    }

    public void OnMosaic()
    {


    }
}
