/*
 * Shows health and rage as two sliders by clamping each value to between 0 and its maximum and
 * setting the slider to that ratio.
 */
using UnityEngine;

public class StatusBar : UIBase3D
{
	#region 成员变量

	//血量滑动部件
	public UISlider healthSlider;
	//怒气滑动部件
	public UISlider manaSlider;
	//最大血量
	public float maxHealthValue = 100;
	//怒气状态
	public float RageStatus = 0;
	//最大怒气值
	public float maxRageValue = 100;
	//血量状态
	public float healthStatus = 100;

	//血量属性
	public float MaxHealthValue
	{
		get
		{
			return maxHealthValue;
		}
		set
		{
			maxHealthValue = value;
			// Lowering the maximum clamps current health down, but the slider is not refreshed
			// until SetHealth is called again.
			healthStatus = Mathf.Clamp(healthStatus,0,maxHealthValue);
		}
	} 
	#endregion
	
	#region Unity回调

	//开始回调
    void Start()
    {
        name = "BloodBar";
        base.Start();

        //初始怒气
        SetRage(0);
    }
	
	#endregion

	#region 操作接口
	//血量调整
	public void SetHealth(int health)
	{		
		healthStatus = health;
		healthStatus = Mathf.Clamp(healthStatus, 0, maxHealthValue);
		// Example: health 150 with a maximum of 100 clamps to 100 and gives a slider value of 1;
		// health 40 gives 0.4.
		healthSlider.sliderValue = healthStatus / maxHealthValue;
	}
	
	//怒气调整
	public void SetRage(int rage)
	{
		RageStatus = rage;
		RageStatus = Mathf.Clamp (RageStatus, 0, maxRageValue);
		manaSlider.sliderValue = RageStatus / maxRageValue;
	}

	#endregion





}
