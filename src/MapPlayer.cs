using System;

/// <summary>
/// Another player shown on the map, as sent in Players_Resp.
/// </summary>
[Serializable]
public class MapPlayer
{
	public int redid; // 资源ID
	public string name;
	public float poten; // 潜力
	public int wenId; // 文臣编号
	public int wuId; // 武将编号
	public MapPlayer ()
	{
	}
}
