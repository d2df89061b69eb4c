/*
 * Serializable Inspector bundle of the widgets for one practice place.
 */
using UnityEngine;
[System.Serializable]
public class PracticePlace 
{
	public UISlicedSprite press;

	public UIButtonIntProxy btnMsg;

	public UILabel speed;

	public UITexture Icon;
}
