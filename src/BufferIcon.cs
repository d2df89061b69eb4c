/*
 * Holds a status icon's widgets and the StatusData it shows, which starts as a new instance.
 */
using UnityEngine;

/// <summary>
/// 状态图标
/// </summary>
public class BufferIcon : MonoBehaviour
{
	public GameObject obj;
	public UITexture icon;
	public UIButtonIntProxy btnMsg;
	public StatusData data = new StatusData();
}
