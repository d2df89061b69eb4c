/*
 * Holds one actor entry's widgets and forwards a click's int sender to
 * ActorPromotion.ClickActorButton.
 */
using UnityEngine;

public class PromotActorChoose : MonoBehaviour {
	public UIButtonIntProxy button;
	public UITexture actorIcon;
	public UISprite carrer;
	public UILabel actorName;
	public GameObject selectStatus;

	void OnClickActor(object sender)
	{
		ActorPromotion.Instance.ClickActorButton((int)sender);
	}
}
