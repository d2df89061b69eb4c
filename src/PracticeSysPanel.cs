/*
 * Lets the player pick actors for a practice session and start or stop it. Actors not practicing
 * are spawned from the ActorPool as list items sorted by id. Picking one moves it to the first
 * free ActorPractice slot, and clicking a slot moves it back. Start and stop go through
 * PracticeDataManger, answered in SetRepPractice and SetRepStopPractice. While isPractice is set
 * the slots are frozen, and the before/after views and back button show it. OnCreatePanel and
 * OnGetTime must be set by the owner.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class PracticeSysPanel : UIBase 
{
	
	public delegate void OnCreatePanelHandler();
	public OnCreatePanelHandler OnCreatePanel;

	/// <summary>
	/// Returns a time in seconds for SetStringTime.
	/// </summary>
	public delegate int OnGetTimeHandler();
	public OnGetTimeHandler OnGetTime;


	public ActorPractice[] practiceArray;
	public GameObject actorItem;
	public GameObject tableObj;
	public UITable tableJs;
	public UILabel lblTime;
	public GameObject before;
	public GameObject after;
	public GameObject btnBack;
	public UILabel lblBack;
	public UIButtonIntProxy btnPra;
	public UIButtonMessage btnStop;
	
	
	private SpawnPool pool;
	
	private List<Transform> ch;
	private List<ActorItem> actorItemList;
	private bool isPractice;

	private Transform ActorItemTran;
	
	
	public int placeId;
	
	/// <summary>
	/// Indexed by careerType - 1, so careerType must be 1 to 3.
	/// </summary>
	private string[] careerName={"ui_main_professionmark_wei","ui_main_professionmark_ce","ui_main_professionmark_dou"};
	
	void Start()
	{
		
		base.Start ();
		
		InitBase();
	}

	/// <summary>
	/// Without the ActorPool it logs and returns, leaving no sort callback and an unfilled panel.
	/// </summary>
	private void InitBase()
	{
		actorItemList=new List<ActorItem>();
		
		ch=new List<Transform>();
		
		
		if(!PoolManager.Pools.TryGetValue("ActorPool",out pool))
		{
			Debugger.LogError("can't find the Spawn Pool!");
			return;
		}
		
		
		ActorItemTran=pool.prefabs["ActorItem"].transform;
		
		
		tableJs.CallSort=new UITable.CustomSort(SetTableChildren);
		
		
		
		
		InitPracticeSysPanel();


	}

	

	private void InitPracticeSysPanel()
	{

		ClearRightActor();

		CreateActorItems();

		SetPanelStatus();
	}


	private void SetPanelStatus()
	{
		NGUITools.SetActive(before,!isPractice);
		NGUITools.SetActive(after,isPractice);
		lblBack.color=SetColor(isPractice);
		btnBack.collider.enabled=!isPractice;
		SetTime(SetStringTime(OnGetTime()));
	}

	/// <summary>
	/// Practicing means status is exactly 1 or has bit 2 set. Status 3: 3&amp;1=1≠3 but 3&amp;2=2,
	/// so practicing; status 4 matches neither. Practicing actors fill the first free slot and set
	/// isPractice; the rest become list items.
	/// </summary>
	private void CreateActorItems()
	{
		
		foreach(var v in ActorManager.Instance.playerList)
		{
			if(v.status!=0){
				if(((v.status&1)==v.status ||(v.status&2)==2))
				{
					isPractice=true;

					foreach(ActorPractice ap in practiceArray)
					{
						if(ap.btnMsg.data==0)
						{
							SetUITexIcon(ap.Icon,v.iconPath);
							ap.btnMsg.target=gameObject;
							ap.btnMsg.data=v.id;
							ap.actorName.text=v.actorName;
							ap.actorName.color=QualityColor.GetPlayerColor(ActorManager.Instance.CalcQuality(v.intelligence));
							ap.data=v;
							break;
						}
					}
					continue;
					
				}
				
				
			}
			
			SetActorItem(v);

			
		}
		
		
	}

	/// <summary>
	/// The button data is the actor id, which sorting, GotoPractice and slot clicks rely on.
	/// </summary>
	private void SetActorItem(PlayerData data)
	{
		GameObject actorObj=pool.Spawn(ActorItemTran).gameObject;

		UnGfx.CopyTransformPRS(actorObj.transform,ActorItemTran);

		ActorItem ab=actorObj.GetComponent<ActorItem>();

		ab.GotoPractice=new ActorItem.GotoPracticeBack(GotoPractice);

		ab.btnMsg.data=data.id;
		ab.actorName.text=data.actorName;
		
		SetUITexIcon(ab.icon,data.iconPath);
		
		
		ab.actorName.color=QualityColor.GetPlayerColor(ActorManager.Instance.CalcQuality(data .intelligence));
		
		ab.data=data;
		
		ab.career.spriteName=careerName[(int)(data.careerType)-1];
		actorItemList.Add(ab);
	}
	
	
	
	/// <summary>
	/// Refused while practicing or when no slot has data 0; otherwise moves actor n into the first
	/// free slot and despawns its list item.
	/// </summary>
	private void GotoPractice(int n)
	{
		bool isAbort=true;

		if(isPractice)
		{
			EquipCommon.DisplayWarn("请先停止修炼");
			return;
		}
		foreach(ActorPractice ap in practiceArray)
		{
			if(ap.btnMsg.data==0)
			{
				isAbort=false;
			}
		}
		if(isAbort)
		{
			EquipCommon.DisplayWarn("修炼人数已达到上限");
			return;
		}


		foreach(ActorItem ab in actorItemList)
		{
			if(ab.btnMsg.data==n)
			{
				foreach(ActorPractice ap in practiceArray)
				{
					if(ap.btnMsg.data==0)
					{
						SetUITexIcon(ap.Icon,ab.data.iconPath);
						ap.btnMsg.target=gameObject;
						ap.btnMsg.data=ab.btnMsg.data;
						ap.actorName.text=ab.actorName.text;
						ap.actorName.color=QualityColor.GetPlayerColor(ActorManager.Instance.CalcQuality(ab.data.intelligence));
						ap.data=ab.data;
						break;
					}
				}
				
				// Removing from actorItemList inside its foreach holds only because the loop
				// breaks right after.
				actorItemList.Remove(ab);
				pool.Despawn(ab.actorObj.transform);
				break;
			}
		}
		
		tableJs.Reposition();
		
		
		
		
	}

	private void ClearActorItem()
	{

		foreach(ActorItem ai in actorItemList)
		{
			pool.Despawn(ai.actorObj.transform);
		}
		actorItemList.Clear();

	}

	/// <summary>
	/// A slot is empty when its button data is 0 and data is null.
	/// </summary>
	private void ClearRightActor()
	{
		foreach(ActorPractice ap in practiceArray)
		{
			SetUITexIcon(ap.Icon,"UI/Picture/ui_zhuangbei_back1");
			ap.btnMsg.data=0;
			ap.actorName.text=string.Empty;
			ap.data=null;

		}
	}

	private List<Transform> SetTableChildren()
	{
		actorItemList.Sort(new Comparison<ActorItem>(CompareId));
		
		ch.Clear();
		
		foreach(ActorItem ab in actorItemList)
		{
			
			ch.Add(ab.actorObj.transform);
		}
		
		return ch;
	}
	
	private int CompareId(ActorItem x,ActorItem y)
	{
		return x.btnMsg.data.CompareTo(y.btnMsg.data);
	}


	/// <summary>
	/// n is the slot's actor id; 0 means an empty slot.
	/// </summary>
	void OnClickActor(int n)
	{
		if(n==0)
		{
			return;
		}

		if(isPractice)
		{
			EquipCommon.DisplayWarn("请先停止修炼！");
			return;
		}

		foreach(ActorPractice ap in practiceArray)
		{
			if(ap.btnMsg.data!=0 && ap.btnMsg.data ==n)
			{
				SetActorItem(ap.data);

				SetUITexIcon(ap.Icon,"UI/Picture/ui_zhuangbei_back1");
				ap.btnMsg.data=0;
				ap.actorName.text=string.Empty;
				ap.data=null;
				tableJs.Reposition();
				break;
			}
		}

	}



	void OnClickBack()
	{
		OnCreatePanel();
		Close();
	}


	
	/// <summary>
	/// n 1 requests 8 hours, anything else 24. The button stays disabled until SetRepPractice, or
	/// is re-enabled at once when no actor is chosen.
	/// </summary>
	void OnClickPractice(int n)
	{
		List<int > ary=new List<int>();

		btnPra.enabled=false;

		foreach(ActorPractice ap in practiceArray)
		{
			if(ap.btnMsg.data!=0)
			{
				ary.Add(ap.btnMsg.data);
			}

		}

		int[] aa=ary.ToArray();


		if(ary.Count>0)
		{
			if(n==1){
				PracticeDataManger.Instance.ReqPractice(placeId,8,aa);
			}
			else{
				PracticeDataManger.Instance.ReqPractice(placeId,24,aa);
			}
		}
		else
		{
			EquipCommon.DisplayWarn("请先选择修炼的角色");
			btnPra.enabled=true;
		}
	}
	
	
	
	/// <summary>
	/// n of 24 selects the 24-hour status icon and time; any other value the 8-hour ones.
	/// </summary>
	public void SetRepPractice(int n)
	{
		btnPra.enabled=true;
		NGUITools.SetActive(before,false);
		NGUITools.SetActive(after,true);
		lblBack.color=SetColor(true);
		btnBack.collider.enabled=false;

		isPractice=true;
		StatusTypeIcon sti=new StatusTypeIcon(StatusType.PracEight,"UI/Picture/ui_main_status_xiulian");

		if(n==24)
		{
			sti=new StatusTypeIcon(StatusType.PracTwentyFour,"UI/Picture/ui_main_status_xiulian");
			SetTime("24:00:00");
		}else{
			SetTime("08:00:00");
		}
		
		StatusIconPanel.instance.AddIcon(sti);
		
		PracticeDataManger.Instance.SetTimeChange();
	}

	/// <summary>
	/// White when false; 0.5 gray with full alpha when true, dimming the back label.
	/// </summary>
	private Color SetColor(bool enbled)
	{
		Color c=new Color();

		if(!enbled)
		{
			c.a=1;
			c.b=1;
			c.g=1;
			c.r=1;
		}
		else
		{
			c.a=1;
			c.b=0.5f;
			c.g=0.5f;
			c.r=0.5f;
		}
		return c;
	}

	public void SetTime(string time)
	{
		lblTime.text=time;
	}

	void OnStop()
	{
		PracticeDataManger.Instance.ReqStopPractice();
	}

	/// <summary>
	/// Removes only the first practice status icon, then restores the idle view and hands back to
	/// the owner.
	/// </summary>
	public void SetRepStopPractice()
	{
		foreach(StatusTypeIcon sti in StatusIconPanel.instance.icons)
		{
			if(sti.type==StatusType.PracEight ||sti.type==StatusType.PracTwentyFour)
			{
				StatusIconPanel.instance.RemoveIcon(sti);
				break;
			}
		}

		
		NGUITools.SetActive(before,true);
		NGUITools.SetActive(after,false);
		lblBack.color=SetColor(false);
		btnBack.collider.enabled=true;
		isPractice=false;


		OnCreatePanel();
		Close();

	}

	/// <summary>
	/// sec holds minutes and minute holds seconds. Example: 3725 gives hour 1, remainder 125, sec
	/// 2, minute 5, so "01:02:05".
	/// </summary>
	public string SetStringTime(int time)
	{

		int hour=time/3600;
		int minute=time%3600;
		int sec=minute/60;

		minute=minute%60;

		string strTime=string.Format("{0:D2}:{1:D2}:{2:D2}",hour,sec,minute);

		return strTime;
	}




}
/// <summary>
/// Empty when btnMsg.data is 0 and data is null.
/// </summary>
[Serializable]
public class ActorPractice
{
	public UIButtonIntProxy  btnMsg;
	public UITexture Icon;
	public UILabel actorName;
	public PlayerData data;
	
}
