/*
 * Component holding label references for a player's name and points display.
 */
using UnityEngine;


public class NationInfo : MonoBehaviour
{

    public UILabel roleName; //玩家 ***
    public UILabel point; //本人积分/满级积分
}
