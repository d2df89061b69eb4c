using UnityEngine;

/// <summary>
/// Entry screen with no logic beyond the UIBase setup.
/// </summary>
public class EnterBoss : UIBase {
	
	// Use this for initialization
	void Start () {
		base.Start ();
	}
	
}
