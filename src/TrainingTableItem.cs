/*
 * Holds one training row's widgets: name, time and experience labels, an icon and two buttons.
 */
using UnityEngine;

public class TrainingTableItem : MonoBehaviour {
    
	public UILabel actorName;
    public UILabel timeLbl;
    public UILabel expLbl;
    public UITexture actorIcon;

    public UIButtonIntProxy stopButton;
    public UIButtonIntProxy promotButton;

}
