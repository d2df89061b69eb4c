/*
 * Holds the name label and health slider for one boss entry, with no behavior beyond UIBase.
 */
using UnityEngine;

public class BossInfoItem : UIBase 
{
    public UILabel bossName;
    public UISlider bloodItem;
}
