/*
 * Activity button for the online reward: its icon can be greyed by swapping shaders, and clicks
 * are forwarded through the ClickButton event.
 */
using UnityEngine;
using System;


public class OnLineButton : ActivityButton
{
    /// <summary>
    /// 在线奖励剩余时间Label
    /// </summary>
    public UILabel timeLbl;
    public UITexture icon;

    /// <summary>
    /// Starts with an empty handler so the click can be raised without a null check.
    /// </summary>
    public event Action ClickButton = () => { };
    

	// Use this for initialization
	void Start () {
        base.Start();
    }


    /// <summary>
    /// 设置按钮是否置灰
    /// </summary>
    /// <param name="ifGray">是否置灰</param>
    public void SetButtonGray(bool ifGray)
    {
        // Greying and restoring both change the icon's material via base-class helpers.
        if (ifGray == true)
        {
            SetGrayShader(icon.material);
        }
        else
        {
            SetTransparentColored(icon.material);
        }
    }

    void OnBtnClicked()
    {
        ClickButton();
    }
}
