/*
 * Serializable bundle of UI widgets and an int UID for one entry.
 */
using UnityEngine;
using System;

[Serializable]
public class BodyEquipt {
	public UITexture texture;
	public int UID;
	public UIButtonIntProxy btnMsg;
	public UISlicedSprite sprite;
	public UILabel level;
}
