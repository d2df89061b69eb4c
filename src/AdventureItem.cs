/*
 * Holds one dungeon entry's widgets, its level and count, and the button proxies for the entry and
 * its auto button.
 */
using UnityEngine;

/// <summary>
/// 副本界面的一个副本
/// </summary>
public class AdventureItem : MonoBehaviour
{
	public GameObject obj;
	public UITexture back;
	public UISprite press;
	public UILabel btnLevel;
	public UIButtonIntProxy btnMsg;
	public GameObject autoBtnObj;
	public UIButtonIntProxy autoBtn;
	public int level;
	public int count;
}
