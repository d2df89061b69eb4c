/*
 * Shows download progress: Awake empties the slider and sets the static Instance, and OnDestroy
 * clears it, so other code can push percentages and texts only while the panel exists.
 */
using UnityEngine;
public class LoadSourceUI : UIBase
{
	public GameObject load = null;
	public UISlider slider;
	public UILabel lblPercent;
	public UILabel lblDes;
	public UILabel lblPrompt;
	public static LoadSourceUI Instance { get; private set; }
	void Awake()
	{
		slider.sliderValue = 0f;
		Instance = this;
	}
	//是否是apk的更新
	public void SetStateView(bool apk)
	{
		if (apk)
		{
			lblPrompt.text ="正在下载新客户端，请耐心等待，下载完之后请替换客户端";
			return;
		}
	}
	void OnDestroy()
	{
		Instance = null;
		base.OnDestroy();
	}
	public void SetPercent(float percent)
	{
		// A percent of 1.5 gives 150, which is shown as 100%, while the slider still receives the
		// unclamped 1.5.
		int pe = Mathf.Min((int)(percent * 100), 100);
		lblPercent.text = string.Format("{0}%", pe);
		slider.sliderValue = percent;
	}
	public void SetText(string text)
	{
		lblDes.text = text;
	}
	public void SetPercentApk(float percent)
	{
		int per=Mathf.Min((int)(percent*100),100);
		lblPercent.text = string.Format("{0}%", per);
		slider.sliderValue = percent;
	}

}
