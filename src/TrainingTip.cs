/*
 * A tip showing a player's icon and name. InitTip loads the icon from iconPath and prefixes the
 * name with QualityColor.GetNameEncodeColor(intelligence).
 */
using UnityEngine;

public class TrainingTip : UIBase {
    public UITexture actorIcon;
    public UILabel actorName;

    public UIButtonMessage silverBtn;
    public UIButtonMessage goldBtn;

	// Use this for initialization
	void Start () {
        base.Start();
	}

    public void InitTip(PlayerData player)
    {
        this.SetUITexIcon(actorIcon, player.iconPath);
        this.actorName.text = QualityColor.GetNameEncodeColor(player.intelligence) + player.actorName;
    }
}
