using UnityEngine;


/// <summary>
/// Popup that only shows the amount of offline experience.
/// </summary>
public class OffLineExpTip : UIBase
{

    //经验
    public UILabel exp;

	// Use this for initialization
	void Start () {
        base.Start();
	}
}
