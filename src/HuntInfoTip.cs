/*
 * Tip panel with map-point and remaining-time labels; Start only runs base setup.
 */
using UnityEngine;

public class HuntInfoTip : UIBase
{
    public UILabel mapPoint;
    public UILabel remainTime;

    void Start()
    {
        base.Start();

    }


}
