/*
 * Inspector references for one reward card's textures, label and content object.
 */
using UnityEngine;

public class SignRewardItem : MonoBehaviour
{
    public UITexture background;
    public UITexture foreground;
    public UITexture icon;
    public UILabel rewardInfo;
    public GameObject rewardObj;
}
