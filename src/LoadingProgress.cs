/*
 * Sets up a loading screen, reachable through the static Instance while it exists, and fits its
 * bar and black backdrop to the screen size.
 */
using UnityEngine;

public class LoadingProgress : UIBase {

    public static LoadingProgress Instance { get; private set; }
    public UISlider bar;
    public GameObject black;
	public UILabel label;

	void Awake()
	{
		Instance = this;
		Vector3 pos = bar.transform.localPosition;  //修改位置
		// With a screen height of 720 pixels, y becomes -360 + 40 = -320.
		pos.y = (int)(-Screen.height / 2f + 40f);
		bar.transform.localPosition = pos;
		//修改大小
		black.transform.localScale = new Vector3(Screen.width, Screen.height, 1);
		bar.sliderValue = 0;
	}
	void OnDestroy()
	{
		Instance = null;
        base.OnDestroy();
	}
}
