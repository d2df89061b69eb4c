/*
 * Holds one reward drop's animation, icon, collider, amount, type and clicked flag.
 */
using UnityEngine;

public class DropAniItem : MonoBehaviour {
	//伤害结果获得的奖励所需指向的动画组件
	public Animation ani;
	public UISprite icon;
	public BoxCollider boxCollider;
	public int rewardnum;//奖励数量
	public int ntype;//奖励类型1：银币、钻石	2：精元
	public bool bclicked;
}
