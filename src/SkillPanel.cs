/*
 * Drives a tabbed character panel with skill, practice and acupuncture tabs for one player chosen
 * from ActorManager's player list. Awake creates the three tab helpers against this object. Start
 * then builds a selectable actor entry per player, selects the player with id 1 and opens the
 * skill tab. Switching player or tab copies currentPlayer into the active helper and rebuilds it.
 * Clicks on bars, books and slot icons open or reuse a detail window held by the helper, and skill
 * unequip requests go out through the ReqSkillData delegate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class SkillPanel : UIBase
{
	
	/// <summary>
	/// As OnClickIcon uses it, the arguments are the proposed seven-slot skill layout, an operation
	/// code, the player, a type and the slot index.
	/// </summary>
	public delegate void ReqSkillBack (int[] skills, int op, PlayerData data, int type, int index);

	public ReqSkillBack ReqSkillData;

	public delegate void ReqForgetBack (PlayerData data, int op, SkillBookInfo info);

	public ReqForgetBack ReqForgetData;


    public SkillItem skillItem;
    public PracticeItem practiceItem;
	public AcupunctureItem acupunctureItem;

	/// <summary>
	/// Holds the same list object as ActorManager.Instance.playerList, taken in Awake.
	/// </summary>
	private List<PlayerData> playersList;

	public PlayerData currentPlayer;
	public GameObject canChooseActor;
	/// <summary>
	/// actorList holds one entry per player in creation order until SetActorTableChildren sorts it;
	/// chActor is the reused list handed to the table for ordering.
	/// </summary>
	private List<CanChooseActor> actorList;
	private List<Transform> chActor;
	public UITable actorTableJs;
	public GameObject actorTableObj;





	/// <summary>
	/// Indexed by careerType minus one, so career values are expected in the range 1 to 3.
	/// </summary>
	private string[] careerName = {"ui_main_professionmark_wei",
			"ui_main_professionmark_ce",
			"ui_main_professionmark_dou"};

	public TabItemEnum status = TabItemEnum.Skill;
	public UIScrollBar sbar;
	public TabButton [] tabItems;
    public Material unEnableIcon;
	public float caveSize = 22f;
	public float caveBSize = 40f;

	
	public static SkillPanel Instance {
		get;
		private set;
	}

	/// <summary>
	/// The helpers are created in Awake so they exist before Start calls SetCurrentTabItem.
	/// </summary>
	private void Awake ()
	{
		playersList = ActorManager.Instance.playerList;
		skillItem = new SkillItem (gameObject);
		acupunctureItem=new AcupunctureItem(gameObject);
	    practiceItem = new PracticeItem(gameObject);
	}


	private void Start ()
	{
		base.Start ();
		
		InitBase ();

	}

	private void InitBase ()
	{		
		// The table asks this callback for its child order when it sorts, so the actor order
		// follows CompareId.
		actorTableJs.CallSort += SetActorTableChildren;
		
		actorList = new List<CanChooseActor> ();
		chActor = new List<Transform> ();

		InitPlayers ();

		// Opens the skill tab directly, because status already starts as Skill and
		// OnClickTabButton would skip it.
		SetCurrentTabItem (TabItemEnum.Skill);
	}

	public void InitPlayers ()
	{
		for (int i = 0; i < playersList.Count; i++) {
			GameObject temp = Instantiate (canChooseActor) as GameObject;
			CanChooseActor actor = temp.GetComponent<CanChooseActor> ();
			UnGfx.Attach (actorTableObj.transform, temp.transform);


			SetUITexIcon (actor.icon, playersList [i].iconPath);
			actor.name = "CanChooseActor" + i;
			actor.actorName.text = playersList [i].actorName;
			actor.actorName.color = QualityColor.GetPlayerColor(ActorManager.Instance.CalcQuality(playersList[i].intelligence)) ;
			actor.btnMsg.target = gameObject;
			actor.player = playersList [i];
			actor.btnMsg.data = playersList [i].id;
			actor.career.spriteName = careerName [(int)playersList[i].careerType - 1];
			// Every entry starts unselected; only the initial player is marked below.
			actor.SetStatus (false);
			actorList.Add (actor);
		}
		actorTableJs.Reposition ();


		// Selects the first player whose id is 1; if there is none, currentPlayer keeps its
		// previous value.
		for (int i = 0; i < playersList.Count; i++) {
			if (playersList [i].id == 1) {
				currentPlayer = playersList [i];
				actorList [i].SetStatus (true);
				break;
			}
		}
	}

	//选择装配主角
	public void OnClickActor (int n)
	{
		// Clicking the player who is already selected does nothing.
		if (currentPlayer.id == n) {
			return;
		}

		// Entries are matched by btnMsg.data, which holds the player id set in InitPlayers.
		actorList.Find ((CanChooseActor actor)=>actor.btnMsg.data == currentPlayer.id).SetStatus (false);

		currentPlayer = playersList.Find ((PlayerData data)=>data.id == n);

		actorList.Find ((CanChooseActor actor)=>actor.btnMsg.data == currentPlayer.id).SetStatus (true);



		// The detail windows of all three tabs are closed so none keeps showing the previous
		// player's data.
		if (skillItem.fw != null) {
			skillItem.fw.Close ();
		}

        if (practiceItem.fwc != null)
        {
            practiceItem.fwc.Close();
        }

        if (acupunctureItem.fw != null)
        {
            acupunctureItem.fw.Close();
        }

		// Only the visible tab is rebuilt for the new player.
		switch (status) {
		case TabItemEnum.Skill:
			DisplaySkillItem ();
			break;
		case TabItemEnum.Pratice:
			DisplayPracticeItem ();
			break;
		case TabItemEnum.Acupuncture:
			DisplayAcupunctureItem ();
			break;
		}
	}

	/// <summary>
	/// Sorts actorList in place and returns chActor refilled with the actors' transforms in that
	/// order.
	/// </summary>
	private List<Transform> SetActorTableChildren ()
	{
		actorList.Sort (CompareId);
		chActor.Clear ();
		foreach (CanChooseActor actor in actorList) {
			chActor.Add (actor.actorObj.transform);
		}
		return chActor;
	}

	/// <summary>
	/// Players with pos -1 sort after all others, and each group is ordered by player id. Example:
	/// ids 3 (pos 0), 1 (pos -1) and 2 (pos 1) sort as 2, 3, 1.
	/// </summary>
	private int CompareId (CanChooseActor x, CanChooseActor y)
	{
		if (x.player.pos == -1) {
			if (y.player.pos == -1) {
				return 0;
			} else {
				return 1;
			}
			} else {
			if (y.player.pos == -1) {
				return -1;
			}
		}//end if
		return x.btnMsg.data.CompareTo (y.btnMsg.data);
	}
	


	
	private void OnClickTabButton (object n)
	{
		// The button data arrives boxed as an int and is unboxed before the cast to the tab enum;
		// choosing the current tab again does nothing.
		TabItemEnum em = (TabItemEnum)(int)n;
		if (status != em) {
			SetCurrentTabItem (em);
			status = em;
		}
	}

	public void SetCurrentTabItem (TabItemEnum em)
	{
		SetTabItemVisible (em);
		foreach (TabButton go in tabItems) {
			// The button whose type equals the enum's integer value shows its pressed visual, and
			// all others show unpressed.
			if ((int)(em) == go.type) {
				NGUITools.SetActive (go.press, true);
				NGUITools.SetActive (go.unpress, false);
			} else {
				NGUITools.SetActive (go.press, false);
				NGUITools.SetActive (go.unpress, true);
			}
		}
		// Any value other than Skill or Pratice falls through to the acupuncture tab, as it does
		// in SetTabItemVisible.
		if(em==TabItemEnum.Skill){			
			DisplaySkillItem ();
		}else if(em==TabItemEnum.Pratice){
			DisplayPracticeItem ();
		}else{
			DisplayAcupunctureItem();
		}
	}

	private void SetTabItemVisible (TabItemEnum em)
	{
		bool vis1 = false;
		bool vis2 = false;
		bool vis3 = false;
		if (em == TabItemEnum.Skill) {			
			vis1 = true;
			vis2 = false;
			vis3 = false;
		} else if (em == TabItemEnum.Pratice) {
			vis1 = false;
			vis2 = true;
			vis3 = false;
			
		} else {
			vis1 = false;
			vis2 = false;
			vis3 = true;
		
		}
		// Exactly one of the three tab roots is active after these calls.
		NGUITools.SetActive (skillItem.tabSkillItem, vis1);
		NGUITools.SetActive (practiceItem.tabPracticeItem, vis2);
		NGUITools.SetActive (acupunctureItem.tabAcupunctureItem, vis3);
	}



	/// <summary>
	/// 技能
	/// </summary>
	private void ClickSkillBar (int n)
	{
		// The detail window is created once and reused; each click rewires it to the clicked bar's
		// index, skill and bar.
		if (skillItem.fw == null) {
			skillItem.fw = CreateUI<FrontWindows> ("Prefabs/UI/FrontWindows");
		}
		skillItem.fw.player = currentPlayer;
		skillItem.fw.currentSkillInfo = skillItem.skillList [n];
		skillItem.fw.skillPanel = gameObject;
		skillItem.fw.skillItem = skillItem;
		skillItem.fw.bar = skillItem.bars [n];
		skillItem.fw.InitBase ();
		skillItem.fw.index = n;
		// The window calls back with a bar index to make that bar skillItem.currentBar, which
		// SetRspSkillIcon later reads.
		skillItem.fw.SetSkillItemBar=SetSkillItemBar;
		skillItem.SetCurrentBar (n);
	}

		

	private void SetSkillItemBar(int n){
		skillItem.currentBar=skillItem.bars[n];	
	}

	
	private void OnClickIcon (int index)
	{
		// Only slots holding a positive skill id can be emptied.
		if (skillItem.troughs [index].id > 0) {
			// Builds the full seven-slot layout (active 0–2, passive 3–5, limit at 6) and then
			// zeroes the clicked slot. Example: index 4 copies everything and sets temp[4] to 0,
			// which asks for the second passive slot to be emptied.
			int[] temp = new int[7];
			Array.Copy (currentPlayer.activeSkills, temp, 3);
			Array.Copy (currentPlayer.passiveSkills, 0, temp, 3, 3);
			temp [6] = currentPlayer.limitSkill;
			if (index < 3) {
				temp [index] = 0;
			} else if (index < 6 && index >= 3) {
				temp [index] = 0;
			} else {
				temp [6] = 0;
			}
			ReqSkillData (temp, 3, currentPlayer, 0, index);
		}
	}



	/// <summary>
	/// visit技能界面
	/// </summary>
    public void DisplaySkillItem()
    {
        skillItem.currentPlayer = currentPlayer;
        skillItem.InitSkillItem();
    }

    public void DisplayPracticeItem()
    {
        practiceItem.currentPlayer = currentPlayer;
        practiceItem.InitPracticeItem();
        // Sets the scroll bar value back to 0 after each rebuild.
        sbar.scrollValue = 0f;
    }

    public void SetForgetSkill(PlayerData data)
    {
        // Only refreshes when the response is for the player currently shown.
        if (data.id != currentPlayer.id)
        {
            return;
        }
        DisplayPracticeItem();
    }

    /// <summary>
    /// 秘籍系统
    /// </summary>

    public void ClickBookBar(int n)
    {

        // Uses the same create-once pattern as the skill window; isEquip true puts the window in
        // equip mode, with OnEquipBook as its action.
        if (practiceItem.fwc == null)
        {
            practiceItem.fwc = CreateUI<FrontWindowsCom>("Prefabs/UI/FrontWindows_Com");
        }
        practiceItem.fwc.currentPlayer = currentPlayer;
        practiceItem.fwc.currentBook = practiceItem.skillBooks[n];
        practiceItem.fwc.skillPanel = transform.GetComponent<SkillPanel>();
        practiceItem.fwc.OnEquipBook = OnEquipBook;
        practiceItem.fwc.isEquip = true;
        practiceItem.fwc.InitBase();
        practiceItem.fwc.index=n;
        practiceItem.SetCurrentBar(n);
        
                
    }

    private void OnEquipBook(int n)
    {
        practiceItem.EquiptBook(n);
    }

    public void ClickEquiptBook(int n)
    {
        practiceItem.ForgetBook(n);
    }

    public void ClickUpgrade(int n)
    {
        practiceItem.UpgradeBook(n);
    }

    public void ClickIcon(int n){
        // Only occupied slots (positive bookId) open the window, here in take-off mode with the
        // book looked up by its id.
        if (practiceItem.troughs[n].bookId>0)
        {
            if (practiceItem.fwc == null)
            {
                practiceItem.fwc = CreateUI<FrontWindowsCom>("Prefabs/UI/FrontWindows_Com");
            }
            practiceItem.fwc.currentPlayer = currentPlayer;
            practiceItem.fwc.currentBook = SkillBookManager.GetSkillBook(practiceItem.troughs[n].bookId);
            practiceItem.fwc.skillPanel = transform.GetComponent<SkillPanel>();
            practiceItem.fwc.OnTackOffBook = OnTackOffBook;
            practiceItem.fwc.isEquip = false;
            practiceItem.fwc.InitBase();
            practiceItem.fwc.index=n;
        }
    }

    private void OnTackOffBook(int n)
    {
        practiceItem.RemoveEquiptBook(n);
    }

	/// <summary>
	/// 洞穴系统
	/// </summary>
	/// <param name="n">N.</param>
	private void ClickAcupunture(int n){
		// The cave window is also created once; index tells it which point was clicked.
		if (acupunctureItem.fw == null) {
			acupunctureItem.fw = CreateUI<FrontWindowsCave> ("Prefabs/UI/FrontWindowsCave");
		}
		acupunctureItem.fw.index=n;
		acupunctureItem.fw.acupunctureItem=acupunctureItem;
		acupunctureItem.fw.currentPlayer=currentPlayer;
		acupunctureItem.fw.InitBase();
	}
	

	public void DisplayAcupunctureItem(){
		acupunctureItem.currentPlayer=currentPlayer;
		acupunctureItem.InitAcupunctureItem ();
	}

	/// <summary>
	/// 显示警告窗口
	/// </summary>
	/// <param name="msg">Message.</param>
	public void DisplayWarn(string msg){
		// Shows msg in a message box with a single button.
		MessageBox msgBox=MessageBox.Create(MsgBoxBtn.Single);
		msgBox.Text=msg;
	}

}
