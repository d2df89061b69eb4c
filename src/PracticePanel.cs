/*
 * Shows each practice place's speed rate from config. Clicking place 0 or 1 hands it to
 * OnSetSysPanel and closes; higher places only warn.
 */
using UnityEngine;
using System.Collections.Generic;
public class PracticePanel : UIBase
{
	public delegate void SetSysPanelHandler(int n);
	public SetSysPanelHandler OnSetSysPanel;
	public PracticePlace[] places;

	public Dictionary<int,PracticeData> practiceDataTable;




	void Start()
	{
		base.Start ();
		
		InitPracticePanel();
	}

	private void InitPracticePanel()
	{
		float f=0f;

		practiceDataTable=TableMgr.Instance.GetConfig<PracticeData>();

		for(int i=0;i<7;i++)
		{
			// Config keys start at 1, so place i reads key i+1; rate 0.25 shows "25%".
			f=practiceDataTable[i+1].rate;

			places[i].speed.text=(f*100).ToString()+"%";
		}

	}

	void OnClickPlace(int n)
	{
		if(n>1)
		{
			EquipCommon.DisplayWarn("暂未开放");
		}
		else
		{
			ShowPracticeTip(n);
		}

	}

	void ShowPracticeTip(int n)
	{

		OnSetSysPanel(n);
		Close();


	}



}
