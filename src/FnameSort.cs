/*
 * Labels and button of one challenge row; FameUI stores the row index on the button.
 */
using UnityEngine;

public class FnameSort : MonoBehaviour {

    public UILabel rank;
    public UILabel playerName;
    public UILabel level;
    public UIButtonIntProxy button;
}
