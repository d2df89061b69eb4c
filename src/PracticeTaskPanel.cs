/*
 * Lists the practice tasks held in TaskManager's nationTaskArray as UI items, and handles
 * accepting them and paying to refresh them. CreateTaskMenu rebuilds the items from the array.
 * Each accept button sends its task's tempId back to AcceptTaskClick. That method checks the
 * cooldown, the daily limit and any held practice task, then accepts the task, nulls its array
 * slot and removes its item. Silver and gold refresh clicks check the balance, then call
 * refreshEvent at once or after a cost prompt whose checkbox choice is saved on TaskManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PracticeTaskPanel : UIBase
{
	public GameObject praItemObj;
	public RefreshButtonClick refreshEvent;
	public UISlicedSprite silverTexture;
	public UISlicedSprite goldTexture;
	public BoxCollider sivlerCollider;
	public BoxCollider goldCollider;
	public UILabel lastColdTime;
	public UILabel lastAcpNum;
	public UITable itemNode;
	public int refreshType;
	/// <summary>
	/// Items built by CreateTaskMenu, each named with its task's tempId so AcceptTaskClick can find
	/// it by name.
	/// </summary>
	List<GameObject> taskItemList = new List<GameObject> ();
	/// <summary>
	/// Refresh prices: consumeCoin is compared with Coin for the silver refresh and consumeGold
	/// with Gold for the gold one; the cost prompt shows them as "x100" and "x10".
	/// </summary>
	int consumeCoin = 100;
	int consumeGold = 10;
	
	/// <summary>
	/// Both arrays are indexed by curTaskID - 1, so curTaskID 3 shows the third name and a reward
	/// label of 5600.
	/// </summary>
	string[] pracNames = new string[]{ "初级修炼", "中级修炼", "高级修炼", "超级修炼" };
	int[] pracRewards = new int[]{ 4000, 4800, 5600, 6400 };
	
	// Use this for initialization
	void Start ()
	{
		base.Start ();
	}
	
	public void CreateTaskMenu ()
	{
		ResetRemainTimeLable ();
		// Walks back to front so RemoveAt does not shift entries still to be visited.
		for (int i = taskItemList.Count - 1; i >= 0; i--) {
			GameObject oldobj = (GameObject)taskItemList [i];
			GameObject.Destroy (oldobj);
			taskItemList.RemoveAt (i);
		}
		// Destroy takes effect only at frame end, so detaching keeps the old items out of the
		// table's layout right away.
		itemNode.transform.DetachChildren ();
		int size = TaskManager.Instance.nationTaskArray.Length;
		for (int i=0; i<size; i++) {
			BaseTaskInfo task = TaskManager.Instance.nationTaskArray [i];
			// Slots already accepted are nulled by AcceptTaskClick and get no item.
			if (task == null)
				continue;
			GameObject itembox = (GameObject)GameObject.Instantiate (praItemObj);
			itembox.name = task.tempId.ToString ();
			UnGfx.Attach (itemNode.transform, itembox.transform);
			GameObject nameObj = itembox.transform.FindChild ("TaskName").gameObject;
			UILabel name = nameObj.GetComponent<UILabel> ();
			name.text = pracNames [task.curTaskID - 1];
			
			GameObject coinValue = itembox.transform.FindChild ("PracticeValues").gameObject;
			UILabel coinValues = coinValue.GetComponent<UILabel> ();
			coinValues.text = pracRewards [task.curTaskID - 1].ToString ();
			
			GameObject btn = itembox.transform.FindChild ("AcceptButton").gameObject;
			UIButtonIntProxy acceptBtn = btn.GetComponent<UIButtonIntProxy> ();
			// The button hands tempId to AcceptTaskClick as its sender argument.
			acceptBtn.data = task.tempId;
			acceptBtn.target = this.transform.gameObject;
			acceptBtn.functionName = "AcceptTaskClick";
			btn.name = "AcceptButton" + i;
			GameObject taskBackgroup = itembox.transform.FindChild ("Background").gameObject;
			UITexture texture = taskBackgroup.GetComponentInChildren<UITexture> ();
			// Tiers 1 to 4 each get their own background; any other value keeps the prefab's
			// texture.
			if (task.curTaskID == 1) {
				string backgroundPath = "UI/Picture/ui_daily_back_03";
				SetUITexIcon (texture, backgroundPath);
			} else if (task.curTaskID == 2) {
				string backgroundPath = "UI/Picture/ui_daily_back_04";
				SetUITexIcon (texture, backgroundPath);
			} else if (task.curTaskID == 3) {
				string backgroundPath = "UI/Picture/ui_daily_back_02";
				SetUITexIcon (texture, backgroundPath);
			} else if (task.curTaskID == 4) {
				string backgroundPath = "UI/Picture/ui_daily_back_01";
				SetUITexIcon (texture, backgroundPath);
			}
			
			itemNode.Reposition ();
			taskItemList.Add (itembox);
		}
		SetRemainderAcpNum ();
	}
	
	void AcceptTaskClick (object sender)
	{
		// Checks run in order: cooldown, daily limit, then an existing practice task; the first
		// that fails shows its message and nothing is accepted.
		if (TaskManager.Instance.pracColdTime > 0) {

			MessageBox msg = MessageBox.Create (MsgBoxBtn.Single);

			msg.Text = "修炼任务接受冷却中";
			return;
		}
		if (TaskManager.Instance.dailyTaskCount >= TaskManager.Instance.maxPracNum) {
			MessageBox msg = MessageBox.Create (MsgBoxBtn.Single);
			
			msg.Text =	"已达到今日修炼上限";
			return;
		}
		if (GetPracTaskExsit()) {
			MessageBox msg = MessageBox.Create (MsgBoxBtn.Single);

			msg.Text = "完成当前修炼任务才能接取下一个修炼任务";
			return;
		}

		if (null != GuideManager.Instance.guideMaskPanel)//当 按钮按下 时 隐藏修炼面板遮罩
			GuideManager.Instance.OnGuideBtnClick (-1);

		int nextTaskID = (int)sender;
		int tasksize = TaskManager.Instance.nationTaskArray.Length;
		for (int i = tasksize - 1; i >= 0; i--) {
			BaseTaskInfo task = TaskManager.Instance.nationTaskArray [i];
			if (task != null && task.tempId == nextTaskID) {
				// Accepts by curTaskID, then nulls the slot so later rebuilds skip it, and counts
				// it toward the daily limit.
				TaskManager.Instance.AcceptTaskByID (TaskPrimaryType.Practice, task.curTaskID); 
				TaskManager.Instance.nationTaskArray [i] = null;
				TaskManager.Instance.dailyTaskCount++;
				break;
			}
		}
		for (int i=0; i<taskItemList.Count; i++) {
			GameObject itembox = taskItemList [i];
			if (itembox.name == nextTaskID.ToString ()) {
				// Removed from the list at once though destroyed only after 0.2 seconds.
				GameObject.Destroy (itembox, 0.2f);
				taskItemList.RemoveAt (i);
				break;
			}
		}
		SetRemainderAcpNum ();
	}
	
	/// <summary>
	/// True if any held task has taskPrimaryType 2, which limits the player to one such task at a
	/// time.
	/// </summary>
	bool GetPracTaskExsit ()
	{
		List<BaseTaskInfo> TaskData = TaskManager.Instance.taskDataList;
		foreach (BaseTaskInfo task in TaskData) {
			if (task.taskPrimaryType == 2)
				return true;
		}
		return false;
	}
	
	
	void SilverRefreshClick ()
	{
		
		// Clicks are ignored while a refresh is running.
		if (TaskManager.Instance.isRefreshing)
			return;
		if (ActorManager.Instance.Coin < consumeCoin) {
			MessageBox msg = MessageBox.Create (MsgBoxBtn.Single);

			msg.Text = "您的银币不足";
			return;
		}
		// Once the prompt's checkbox is saved as ticked, later refreshes skip the prompt;
		// refreshEvent gets 0 for silver and 1 for gold.
		if (TaskManager.Instance.silverIsChecked) {
			refreshEvent (0);
		} else {
			StartCoroutine (SilverCheckBox ());
		}
	}
	
	void GoldRefreshClick ()
	{
		
		if (TaskManager.Instance.isRefreshing)
			return;
		if (ActorManager.Instance.Gold < consumeGold) {
			MessageBox msg = MessageBox.Create (MsgBoxBtn.Single);

			msg.Text = "您的金币不足,请充值";
			return;
		}
		if (TaskManager.Instance.goldIsChecked) {
			refreshEvent (1);
		} else {
			StartCoroutine (GoldCheckBox ());
		}
	}
	
	IEnumerator SilverCheckBox ()
	{
		CostTips costtip = CostTips.Create ();
		costtip. Text = string.Format ("x{0}", consumeCoin);
		costtip. SetIcon (MoneyType.Coin);

		// Waits for DoModel, then polls each frame until status leaves 0.
		yield return StartCoroutine (costtip.DoModel());

		while ((int)costtip.status == 0) {
			yield return null;
		}
		// Only Ok saves the checkbox choice and refreshes; any other status does nothing.
		if (costtip.status == MsgBoxClick.Ok) {
			TaskManager.Instance.silverIsChecked = costtip.ischecked;
			refreshEvent (0);
		}
		
	}

	IEnumerator GoldCheckBox ()
	{
		CostTips costtip = CostTips.Create ();
		costtip.Text = string.Format ("x{0}", consumeGold);
		costtip.SetIcon (MoneyType.gold);

		yield return StartCoroutine (costtip.DoModel ());

		while ((int)costtip.status == 0) {
			yield return null;
		}
		// Same flow as SilverCheckBox, with the gold price and refresh type 1.
		if (costtip.status == MsgBoxClick.Ok) {
			TaskManager.Instance.goldIsChecked = costtip.ischecked;
			refreshEvent (1);
		}
		
	}

	public void ResetRemainTimeLable ()
	{
	}
	
	void SetRemainderAcpNum ()
	{
		// With maxPracNum 10 and 3 accepted today, the label shows 7.
		int remainAcp = TaskManager.Instance.maxPracNum - TaskManager.Instance.dailyTaskCount;
		lastAcpNum.text = remainAcp.ToString ();
	}

	public	void SetRefreshGray(){
		// Disabled colliders stop both refresh buttons taking clicks while they are gray.
		sivlerCollider.enabled = false;
		goldCollider.enabled = false;
		SetGrayColor (silverTexture);
		SetGrayColor (goldTexture);
	}

	public void SetRefreshColored(){
		sivlerCollider.enabled = true;
		goldCollider.enabled = true;
		// Undoes SetRefreshGray by re-enabling clicks and restoring a white, fully opaque color.
		SetSpriteColor (silverTexture, new Color (1, 1, 1, 1));
		SetSpriteColor (goldTexture, new Color (1, 1, 1, 1));
	}

	private void HidePanel ()
	{
		Close ();
	}
}
