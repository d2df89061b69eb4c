/*
 * Holds the labels and the button proxy for one row of a guard list; filling them is left to other
 * code.
 */
using UnityEngine;


public class GuardItem : MonoBehaviour {

    public UILabel floor;
    public UILabel roleName;
    public UILabel lv;
    public UILabel health;
    public UILabel fragment;
    public UILabel kind;
    public UIButtonIntProxy msg;

}
