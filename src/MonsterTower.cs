/*
 * Drives a tower-floor screen that shows one page of floor guard entries spawned from a pool, the
 * detail of the current floor, and a row of buttons held in pageBn. User actions do not change the
 * data themselves: they disable the pressed button and raise one of the public delegates, and
 * outside code answers by calling SetData, LoadRoles, LoadDetail, SetButtonState or the smaller
 * setters. The pageBn indices used here are 0 defeat, 1 PK, 2 floor up, 3 floor down, 4 page up, 5
 * page down, 6 auto, 7 double and 8 health. Start invokes OnStartFetch without a null check, so
 * the delegates must be assigned before it runs.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System;

public class MonsterTower : UIBase {

	public Transform guardNode;
	public Transform[] roleNode;
	public FloorBn [] pageBn;
	public UILabel lbguard;
	public UILabel lblevel;		
	public UILabel lbhealth;
	public UILabel lbfragment;
	public UILabel lbtime;
	public UILabel lbfloor;
	public UILabel lbpage;
	public UILabel lballPage;
	public UILabel lbpoint;	
	public UILabel lbdouble;
	public UISlider progressBar;

	public GameObject resume;	
	public UISlicedSprite goodback;
	public UITexture goodIcon;
	public UILabel goodName;

	/// <summary>
	/// Looked up once in Start. Every guard entry is spawned from this pool and despawned back into
	/// it.
	/// </summary>
	private SpawnPool gPool;
	private TowerData towerData;	
	private FloorInfo [] floorInfos;
	/// <summary>
	/// Guard entries spawned for the page on screen. ClearCurRole empties it before a new page
	/// loads, and the per-floor updates below walk it.
	/// </summary>
	private List<Transform> curNodeList = new List<Transform>();
	public delegate void StartFetch();	
	public StartFetch OnStartFetch;
	public delegate void DefeatTower(int floor);	
	public DefeatTower OnReqDefeat;
	public delegate void TowerPK(int floor);
	public TowerPK OnTowerPK;
	public delegate void FetchList(int floor);
	public FetchList OnFetchList;
	public delegate void FetchDetail(int floor);
	public FetchDetail OnFetchDetail;
	public delegate void ResumeFull();
	public ResumeFull OnReqFull;
	
	public delegate void AutoTowerDef();
	public AutoTowerDef OnTowerAutoDef;
	public delegate void TowerDoublePoll();
	public TowerDoublePoll OnTowerDoublePoll;
	public delegate void TowerHealthPoll();
	public TowerHealthPoll OnTowerHealthPoll;

	void Start() {		
		base.Start();
		PoolManager.Pools.TryGetValue("towerPool", out gPool);	
		SetDefeatEnable(false);
		SetPKEnable(false);
		SetButtonEnable (6, false);
		// InitUI reads towerData right after this call, so SetData must have been called by this
		// point, either before Start or inside the handler.
		OnStartFetch ();
		InitUI();	
	}

	public void SetData(TowerData data) {
		towerData = data;
	}

	private void InitUI() {
		// A current floor below 1 leaves the screen with only the buttons disabled above.
		if(towerData.curFloor<1) {
			return;
		}
		LoadRoles();
		LoadDetail(towerData.detailInfo);		
		SetButtonState();
	}
	
	private void OnPgDn() {
		if(towerData.totalPage<=1) {
			return;
		}
		SetButtonEnable(5, false);
		// Pages are zero-based and wrap around: with curPage 2 and totalPage 3, page 3 is not
		// below 3, so page 0 is requested.
		int page = towerData.curPage+1;
		if(page<towerData.totalPage) {
			OnFetchList(page);
		}else {
			OnFetchList(0);
		}		
	}

	private void OnPgUp() {
		if(towerData.totalPage<=1) {
			return;
		}
		SetButtonEnable(4, false);
		// Going back from page 0 wraps to the last page, totalPage-1.
		int page = towerData.curPage-1;
		if(page>= 0) {			
			OnFetchList(page);
		}else {
			OnFetchList(towerData.totalPage-1);
		}		
	}

	/// <summary>
	/// Enabling turns on the collider and the press visual and hides the unpress visual. Disabling
	/// does the reverse.
	/// </summary>
	public void SetButtonEnable(int id, bool enabel) {		
		pageBn[id].collider.enabled = enabel;
		NGUITools.SetActive(pageBn[id].press, enabel);
		NGUITools.SetActive(pageBn[id].unpress, !enabel);	
	}

	private void OnFloorUp() {
		// Allows moving at most one floor above topfloor: with topfloor 5, floor 5 requests 6, but
		// floor 6 requests nothing.
		if(towerData.curFloor<=towerData.topfloor) {
			OnFetchDetail(towerData.curFloor+1);
		}
	}
	
	private void OnFloorDn() {
		int floor = towerData.curFloor-1;
		// Floor 1 is the bottom, so nothing is requested from there.
		if(floor>0) {
			OnFetchDetail(floor);
		}
	}

	private void OnSkipOwn() {
		if(towerData.curFloor==towerData.myfloor) {
			return;
		}
		// A positive myfloor means the player currently guards that floor.
		if(towerData.myfloor>0) {
			OnFetchDetail(towerData.myfloor);
		}else {
			MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
			mb.Text = "还没有成功挑战镇守玩家";
		}
	}

	private void OnDes() {
		MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
		mb.Text = "1.千层塔每日19:30重置,届时正镇守者将获得碎片奖励,用于装备炼化\n2.如果本层已经有玩家镇守,需要打败本层玩家才能获取镇守奖励\n3.镇守期间玩家体力会持续下降,镇守玩家体力较少时容易打\n4.玩家可以主动恢复体力,消耗10点金币";	
		mb.SetHeight();
	}
	
	private void OnClickFloor(int id) {
		// Uses the same limit as OnFloorUp, which is topfloor+1.
		if(id<=towerData.topfloor+1) {
			OnFetchDetail(id);
		}else {
			MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
			mb.Text = "未镇守此层,不能跳转到这一次";
		}
	}

	private void Fighting() {
		if(!towerData.defeat) {
			return;
		}
		// The cooldown message appears only when both values are positive. Otherwise the challenge
		// goes ahead.
		if(towerData.detailInfo.fuin>0 && towerData.pktime>0) {
			MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
			mb.Text = string.Format("离下次挑战还有{0}秒", towerData.pktime);
			return;
		}
		StartCoroutine(IsTowerPK());
	}

	/// <summary>
	/// If the player guards a floor, this waits on the modal and then polls each frame until it is
	/// answered. Only Ok disables button 1 and sends the request. A cancel leaves everything
	/// unchanged.
	/// </summary>
	IEnumerator IsTowerPK () {
		int id = 1;
		if(towerData.myfloor>0) {
			MessageBox mb = MessageBox.Create(MsgBoxBtn.Both);
			mb.Text = "您先需要放弃镇守层,是否放弃?";
			yield return Fiber.Instance.StartCoroutine(mb.DoModel());
			while(mb.status == MsgBoxClick.NotSet) { 
				yield return null; 
			}
			
			if(mb.status == MsgBoxClick.Ok) {
				SetButtonEnable(id, false);
				OnTowerPK(towerData.curFloor);
			}
		}else {
			SetButtonEnable(id, false);
			OnTowerPK(towerData.curFloor);
		}	
	}

	private void DefeatMonster() {
		SetDefeatEnable(false);
		OnReqDefeat(towerData.curFloor);
	}

	/// <summary>
	/// Replaces the whole page and spawns one entry per FloorInfo into the roleNode slot with the
	/// same index, so roleNode needs at least floors.Length slots.
	/// </summary>
	public void LoadRoles() {
		floorInfos = towerData.floors;
		if(floorInfos==null) {
			return;
		}
		ClearCurRole();
		SetPage();
		for(int i=0;i<floorInfos.Length;i++) {						
			LoadRole(i);
		}
	}

	private void SetPage() {
		// Shows the zero-based page as one-based, so page 0 of 3 reads 1 and 3.
		int curPage = towerData.curPage+1;
		lbpage.text = curPage.ToString();
		lballPage.text = towerData.totalPage.ToString();
	}

	private void LoadRole(int id) {
		FloorInfo info = floorInfos[id];
		StringBuilder sb = new StringBuilder();		
		Transform role = gPool.Spawn (guardNode);
		GuardItem gd = role.GetComponent<GuardItem>();
		gd.floor.text = info.floor.ToString();
		gd.msg.data = info.floor;		
		gd.msg.target = this.gameObject;
		string str = string.Format("{0}{1}", info.health, "%");
		gd.health.text = str;
		string fr = string.Format("{0}{1}", "x", info.chip);
		gd.fragment.text = fr;
		if(string.IsNullOrEmpty(info.name)) {
			gd.roleName.text = "无";	
			gd.lv.text = "0级";
		}else {
			// The name is wrapped in the nation's color tag and then swapped for the level text,
			// so the level keeps the same color. For example, name A at level 5 becomes the color
			// tag, 5级, and [-].
			sb.Append(QualityColor.nationColor[info.nation]);
			sb.Append(info.name);
			sb.Append("[-]");
			gd.roleName.text = sb.ToString();	
			string lv = string.Format("{0}{1}", info.lv, "级");
			sb.Replace(info.name, lv);
			gd.lv.text = sb.ToString();
		}
		// The per-floor config supplies the entry's kind text. The award used by LoadDetail comes
		// from the same table.
		Tower config = UnGfx.GetMapValue<Tower>(towerData.towersConfig, info.floor);
		gd.kind.text = config.item;		
		NGUITools.MaskAsChanaged(role);
		UnGfx.Attach(roleNode[id], role);	
		curNodeList.Add(role);
	}
	
	public void LoadDetail(FloorDetail detail) {
		// Floors outside 1..maxFloor are ignored, and the labels keep their old values.
		if(detail.floor<1 || detail.floor>towerData.maxFloor) {
			return;
		}
		string health = string.Format("{0}{1}", detail.health, "%");
		lbhealth.text = health ;					
		string str = string.Format("{0}{1}{2}", "第", detail.floor,"层");		
		lbfloor.text = str;	
		lbfragment.text = detail.chip.ToString();							
		// A negative remaining time is shown as all zeros, the same as in RefreshTime.
		if(detail.left<0) {
			lbtime.text = "00:00:00";	
		}else {
			lbtime.text = UnixTime.ConvertoStringTime(detail.left);	
		}		
		Tower config = UnGfx.GetMapValue<Tower>(towerData.towersConfig, detail.floor);		
		Goods goods = UnGfx.GetMapValue<Goods>(TableMgr.Instance.GetConfig<Goods>(), config.award);
		goodName.text = goods.name;
		Material mat = goodIcon.material;
		// The icon is set only when the texture already has a material.
		if(mat != null) {
			SetIcon(mat, goods.icon);
		}
		QualityItem quality = (QualityItem)goods.quality;
		goodback.color = QualityColor.GetEquipColor(quality);	
		if(string.IsNullOrEmpty(detail.name)) {
			lbguard.text = "无";	
			lblevel.text = "0级";				
		}else {
			StringBuilder sb = new StringBuilder();		
			sb.Append(QualityColor.nationColor[detail.nation]);
			sb.Append(detail.name);
			sb.Append("[-]");			
			lbguard.text = sb.ToString();			
			string lev = string.Format("{0}{1}", detail.lv, "级");
			sb.Replace(detail.name, lev);
			lblevel.text = sb.ToString();
		}		
	}

	/// <summary>
	/// Runs after a win. The entry for floor gets the main player's colored name, level and 100%
	/// health, and the entry for myfloor is reset to empty white text. Entries are matched by
	/// parsing the floor label that LoadRole wrote. Nothing changes if floor is not in the current
	/// floors array.
	/// </summary>
	public void SetWinnerGuardInfo(int myfloor, int floor) {
		FloorInfo info = Array.Find(towerData.floors, delegate(FloorInfo p){        
            return p.floor==floor;
        });    
        if(info==null) {
            return;
        }    
		foreach (Transform item in curNodeList) {
			GuardItem guard = item.GetComponent<GuardItem>();
			int current = int.Parse(guard.floor.text);
			if(current == floor) {
				StringBuilder sb = new StringBuilder();	
				int nation = ActorManager.Instance.nation;
				string name = ActorManager.Instance.GetMainPlayer().actorName;
				int lv = ActorManager.Instance.GetMainPlayerLevel();
				sb.Append(QualityColor.nationColor[nation]);
				sb.Append(name);
				sb.Append("[-]");			
				guard.roleName.text = sb.ToString();			
				string lev = string.Format("{0}{1}", lv, "级");
				sb.Replace(name, lev);
				guard.lv.text = sb.ToString();
				guard.health.text = "100%";
			}
			if(current == myfloor && myfloor>0) {
				guard.lv.text = "0级";
				guard.lv.color = Color.white;
				guard.roleName.text = "无";
				guard.roleName.color = Color.white;
			}
		}
	}

	/// <summary>
	/// Finds the entry the same way as SetWinnerGuardInfo and only resets its health label.
	/// </summary>
	public void SetOwnnerHeath(int floor) {
		FloorInfo info = Array.Find(towerData.floors, delegate(FloorInfo p){        
            return p.floor==floor;
        });    
        if(info==null) {
            return;
        }    
		foreach (Transform item in curNodeList) {
			GuardItem guard = item.GetComponent<GuardItem>();
			int current = int.Parse(guard.floor.text);
			if(current == floor) {
				guard.health.text = "100%";
			}
		}
	}

	public void SetHealth(int val) {
		string health = string.Format("{0}{1}", val, "%");
		lbhealth.text = health ;	
	}

	private void ClearCurRole() {
		foreach (Transform item in curNodeList) {
			gPool.Despawn(item);
		}
		curNodeList.Clear();
	}

	/// <summary>
	/// Sets the floor bn enable.
	/// </summary>
	public void SetFloorBnEnable(int floor) {
		// Indices of the floor-up and floor-down buttons in pageBn.
		int addId = 2;
		int subId = 3;
		// With maxFloor 100 and topfloor 5, floor 6 disables up and floor 5 enables it. Down stays
		// enabled above floor 1. Floors below 1 change neither button.
		if(floor>1) {			
			bool b = false;
			if(floor>=towerData.maxFloor) {
				b = false;
			}else {
				b = floor>=towerData.topfloor+1? false: true;	
			}			
			SetButtonEnable(addId, b);
			SetButtonEnable(subId, true);			
		}else if(floor==1) {
			// On floor 1, up is enabled only after some floor has been reached, meaning topfloor
			// is above 0.
			bool b = towerData.topfloor<=0? false: true;
			SetButtonEnable(addId, b);
			SetButtonEnable(subId, false);	
		}		
	}

	public void SetPKEnable(bool enable) {
		int Id = 1;
		SetButtonEnable(Id, enable);			
	}
	
	public void SetDefeatEnable(bool enable) {
		int Id = 0;
		SetButtonEnable(Id, enable);			
	}

	/// <summary>
	/// The resume panel and the PK button group are never shown together. While resume is shown,
	/// defeat is disabled. Otherwise, PK follows towerData.defeat.
	/// </summary>
	public void SetResmueVisible(bool bshow) {
		NGUITools.SetActive(resume, bshow);		
		SetPKVisible(!bshow);
		if(bshow) {
			SetDefeatEnable(false);	
		}else {
			SetPKEnable(towerData.defeat);	
		}
	}

	public void SetPKVisible(bool bshow) {
		int Id = 1;
		NGUITools.SetActive(pageBn[Id].parent, bshow);
	}

	public void RefreshTime(int val) {
		if(val<0) {
			lbtime.text = "00:00:00";	
		}else {
			lbtime.text = UnixTime.ConvertoStringTime(val);	
		}
	}

	/// <summary>
	/// Sets the button state.
	/// </summary>
	public void SetButtonState() {		
		// SetResmueVisible runs last, so on the player's own floor it overrides the defeat state
		// set just before.
		SetFloorBnEnable(towerData.curFloor);
		SetDefeatEnable(!towerData.defeat);
		bool b = towerData.myfloor == towerData.curFloor;			
		SetResmueVisible(b);			
	}

	private void OnResume() {
		OnReqFull ();
	}

	private void OnAutoBattle() {
		SetButtonEnable(6, false);
		OnTowerAutoDef ();
	}

	public void OnHealthPoint() {
		// Above 981, this returns without disabling button 8 or raising the delegate.
		if(towerData.hppoint>981) {
			return;
		}
		SetButtonEnable(8, false);
		OnTowerHealthPoll ();
	}

	public void OnDoubleTime() {		
		SetButtonEnable(7, false);
		OnTowerDoublePoll ();
	}

	public void SetHealthPoint(int point, int health) {
		SetHealthPointProgress(point);
		SetHealth(health);
	}

	public void SetHealthPointProgress(int point) {	
		// The bar is point over 1000, rounded to three decimals: 457 gives the label 457/1000 and
		// the slider value 0.457.
		lbpoint.text = string.Format("{0}/{1}", point, 1000);
		decimal val = Math.Round((decimal)point/new decimal(1000),3);		
		progressBar.sliderValue = (float)val;
	}

	public void SetDoubleTime(string time) {
		lbdouble.text = time;	
	}
}
