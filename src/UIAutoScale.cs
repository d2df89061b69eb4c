/*
 * Scales x and y by the screen height over 480, so both double at 960 pixels.
 */
using UnityEngine;

public class UIAutoScale : MonoBehaviour {

	// Use this for initialization
	void Start () {

        Vector3 scale = transform.localScale;

        float scaleY = Screen.height / 480.0f;
        
        scale.y *= scaleY;
        scale.x *= scaleY;
        transform.localScale = scale;

	}

}
