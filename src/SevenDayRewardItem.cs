/*
 * Holds the icon, name and count widgets for one reward entry.
 */
using UnityEngine;

public class SevenDayRewardItem : MonoBehaviour
{
    public UITexture itemIcon;
    public UILabel itemName;
    public UILabel itemNum;
}
