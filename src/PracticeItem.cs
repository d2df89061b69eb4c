/*
 * Drives a skill panel's practice tab. It spawns one pooled bar per skill book the current player
 * owns, shows equipped books in six trough icons, and totals their needed force against the
 * player's force. Bar buttons carry the book's index in skillBooks, and the panel routes clicks to
 * EquiptBook, UpgradeBook, ForgetBook and RemoveEquiptBook. These check local rules, then raise a
 * delegate or a forget request. SetRspEquipBook, SetUpgradeBook and SetRspRemoveBook apply the
 * answers only when the player id matches. currentPlayer must be set before InitPracticeItem.
 */
using System.Collections.Generic;
using System;
using System.Text;

public class PracticeItem
{
	public delegate void UpgrateHandler(PlayerData data,int op,int currentBookId,int bookId,int skillId);
	public UpgrateHandler OnUpgrate;
	public delegate void OnEquipBookHandler(List<int> skillList,int[] booksId,PlayerData data,int bookId,int index);
	public OnEquipBookHandler OnEquipBook;
	public delegate void OnRemoveBookHandler(int bookIndex,int skillId,PlayerData data,int bookId);
	public OnRemoveBookHandler OnRemoveBook;
	
	private UnityEngine.GameObject skillPanel;
	public SkillPanel skillPanelJs;
	public UnityEngine.GameObject tabPracticeItem;
	private UILabel lblPractice;
	private UILabel lblForce;
	public PlayerData currentPlayer;
	private UITable practiceTable;
	/// <summary>
	/// Six equip slots; SetSkillIcons indexes them by equiptBooks position, so that array must not
	/// be longer than six.
	/// </summary>
	public BookTrough[] troughs = new BookTrough[6];
	private List<UnityEngine.Transform> chBar;
	/// <summary>
	/// SetTableChildren sorts this list by bookId, so a bar's position here need not match its
	/// book's index in skillBooks.
	/// </summary>
	private List<BookBar> bars = new List<BookBar>();
	public List<SkillBookInfo> skillBooks = new List<SkillBookInfo>();
	private UIPanel listPanel;
	public SpawnPool pool;
	/// <summary>
	/// Sum of needForce over equipped books, refreshed by InitPlayerStatus and read by EquiptBook.
	/// </summary>
	public int useforce;
	private UnityEngine.Transform bookBarTran;
	public FrontWindowsCom fwc;
	
	
	/// <summary>
	/// Indexes into bars of the highlighted bar and the one just picked; -1 means none is
	/// highlighted.
	/// </summary>
	int pre=-1;
	int current=-1;

	public PracticeItem(UnityEngine.GameObject skillPanel)
	{
		this.skillPanel=skillPanel;
		
		InitBase();
	}

	/// <summary>
	/// Finds the widgets under fixed child paths of skillPanel and hooks SetTableChildren as the
	/// table's sort, so Reposition orders bars by book id.
	/// </summary>
	private void InitBase()
	{
		lblForce=skillPanel.transform.FindChild("TabPracticeItem/Top/Force/value").GetComponent<UILabel>();
		lblPractice=skillPanel.transform.FindChild("TabPracticeItem/Top/Practice/value").GetComponent<UILabel>();

		string name="TabPracticeItem/Bottom/book";

		for(int n=0;n<6;n++)
		{
			troughs[n]=new BookTrough();
			troughs[n].icon=skillPanel.transform.FindChild(name+(n+1).ToString()+"/Texture").GetComponent<UITexture>();
		}

		listPanel = skillPanel.transform.FindChild("TabPracticeItem/Center/Panel").GetComponent<UIPanel>();

		tabPracticeItem=skillPanel.transform.FindChild("TabPracticeItem").gameObject;

		practiceTable=listPanel.transform.FindChild("table").GetComponent<UITable>();

		chBar=new List<UnityEngine.Transform>();

		practiceTable.CallSort=new UITable.CustomSort(SetTableChildren);

		skillPanelJs=skillPanel.GetComponent<SkillPanel>();
	}
	
	/// <summary>
	/// Table sort callback: sorts bars by ascending bookId and returns their transforms in that
	/// order, reusing chBar.
	/// </summary>
	private List<UnityEngine.Transform> SetTableChildren()
	{
		bars.Sort(new Comparison<BookBar>(CompareBookId));
		chBar.Clear();
		
		foreach(BookBar b in bars)
		{
			
			chBar.Add(b.obj.transform);
		}
		
		return chBar;
	}
	
	private int CompareBookId(BookBar x,BookBar y)
	{
		return x.bookId.CompareTo(y.bookId);
		
	}

	/// <summary>
	/// Order matters: old bars and troughs are reset first, then bars and skillBooks are rebuilt,
	/// and only then can SetSkillIcons and InitPlayerStatus look books up in them.
	/// </summary>
	public void InitPracticeItem()
	{
		ClearBookBar();
		ClearIcon();
		CreatePracticeBar();
		SetSkillIcons();
		InitPlayerStatus();

	}

	private void TestLog()
	{
		Debugger.Log("playerName is {0}",currentPlayer.actorName );
		foreach(var v in currentPlayer.books){
			Debugger.Log("bookId is {0}",v);
		}

		foreach(var v in currentPlayer.equiptBooks){
			Debugger.Log("equipbookId is {0}", v);
		}
	}
	
	/// <summary>
	/// Returns without spawning when the player has no books or the pool is missing; pool is kept
	/// so ClearBookBar can despawn later.
	/// </summary>
	public void CreatePracticeBar()
	{
		if(currentPlayer.books.Count<1){
			return;
		}
		if(!PoolManager.Pools.TryGetValue("BookBarPool",out pool))
		{
			Debugger.LogError("can't find the Spawn Pool!");
			return;
		}
		
		bookBarTran=pool.prefabs["BookBar"].transform;
		
		// Each bar's buttons get i as data, so handlers receive an index into this list.
		skillBooks=SkillBookManager.SetSkillBookList(currentPlayer.books);
		
		for(int i=0;i<skillBooks.Count;i++)
		{	
			UnityEngine.GameObject barObj=pool.Spawn(bookBarTran).gameObject;
			
			UnGfx.CopyTransformPRS(barObj.transform,bookBarTran);
			
			BookBar bar =barObj.GetComponent<BookBar>();


			bar.lblDes.text=SetBookDes(skillBooks[i]);

			bar.btnBar.data=i;
			bar.btnBar.target=skillPanel;
			skillPanelJs.SetUITexIcon(bar.icon,skillBooks[i].icon);

			bar.bookId=skillBooks[i].id;
			bar.equip.target=skillPanel;
			bar.equip.data=i;


			bar.upgrade.target=skillPanel;
			bar.upgrade.data=i;

			bar.press.alpha=0;

			barObj.name="UpgradeButton"+i;
			
			int index=Array.FindIndex(currentPlayer.equiptBooks,p=>p==skillBooks[i].id);
			if(index!=-1){
				bar.equipSprite.alpha=1;
				bar.equipSprite.spriteName="ui_main_puton";
			}else{
				bar.equipSprite.alpha=0;
			}

			// Level 9 is the top level here, so its upgrade button starts locked.
			if(skillBooks[i].level==9)
			{
				SetUpgradeEnable(bar,false);
			}
			else
				SetUpgradeEnable(bar,true);



			bars.Add(bar);
		}

		practiceTable.Reposition();
	}

	public void SetTroughIcon(int n,int bookId)
	{
		troughs[n].bookId=bookId;
		
		SkillBookInfo info=skillBooks.Find(p=>p.id==bookId);
		
		skillPanelJs.SetIcon(troughs[n].icon.material,info.icon);
	}

	public void ClearTroughIcon(int n)
	{
		troughs[n].bookId=0;
		skillPanelJs.SetIcon(troughs[n].icon.material,"UI/Picture/ui_skill_back_skillbook");
	}

	/// <summary>
	/// Uses NGUI color tags ([rrggbb] ... [-]): name and level in green, needed force in red, then
	/// the next level's practice value, or a max-level line when nextLevel is 0.
	/// </summary>
	private string SetBookDes( SkillBookInfo info)
	{
		System.Text.StringBuilder sb=new StringBuilder();

		sb.Append("[00ff00]");
		sb.Append(info.skillBookName);
		sb.Append("  ");
		sb.Append("第"+info.level+"层[-]  ");
		sb.Append("[ff0000]");
		sb.Append("需要："+info.needForce+"武力[-]\n");

		if(info.nextLevel!=0)
		{
			SkillBookInfo nextInfo=SkillBookManager.GetSkillBook(info.nextLevel);
			sb.Append("需要的技能修炼值："+nextInfo.practice);
		}
		else
		{
			sb.Append("技能已满级");
		}
		return sb.ToString();

	}
	
	/// <summary>
	/// Looks the bar up by bookId because bars is sorted differently from skillBooks. Example: pre
	/// 2, pick bar 4 gives bar 4 shown, bar 2 hidden, pre 4; picking bar 4 again does nothing.
	/// </summary>
	public void SetCurrentBar(int n)
	{
		current=bars.FindIndex(p=>p.bookId==skillBooks[n].id);
		
		if(pre!=-1 && pre !=current)
		{
			bars[current].press.alpha=1;
			bars[pre].press.alpha=0;
			pre=current;

		}
		else if(pre==-1)
		{
			Debugger.Log("current is "+current);
			bars[current].press.alpha=1;
			pre=current;
		}
		else
			return;
	}

	public void ClearIcon()
	{
		foreach (BookTrough bcon in troughs)
		{
			skillPanelJs.SetIcon(bcon.icon.material,"UI/Picture/ui_skill_back_lock");
			bcon.bookId=0;
		}
	}

	/// <summary>
	/// Does nothing before CreatePracticeBar has set pool. It despawns bars[i] for each skillBooks
	/// entry, relying on one bar per book. The highlight is cleared first because pre indexes bars.
	/// </summary>
	public void ClearBookBar()
	{
		if(pool==null)
		{
			return;
		}

		if(pre!=-1)
		{
			bars[pre].press.alpha=0;
			pre=-1;
		}

		for(int i=0;i<skillBooks.Count;i++)
		{		
			pool.Despawn(bars[i].obj.transform);
		}
		skillBooks.Clear();
		practiceTable.children.Clear();

		bars.Clear();

	}
	
	/// <summary>
	/// First fills still-empty troughs (bookId 0) from equiptBooks by position. Then a trough whose
	/// book has a bar gets its icon, and an empty one gets the blank skill-book art. Any other id
	/// keeps its current texture.
	/// </summary>
	public void SetSkillIcons()
	{
		

		for(int i=0;i<currentPlayer.equiptBooks.Length;i++)
		{				
			if(troughs[i].bookId==0)
			{
				troughs[i].bookId=currentPlayer.equiptBooks[i];
			}

		}


		BookBar destBar=null;

		foreach(var tcon in troughs)
		{
			destBar=bars.Find(b=>tcon.bookId==b.bookId);
			if(destBar!=null )
			{
				skillPanelJs.SetIcon(tcon.icon.material,SkillBookManager.GetSkillBook(tcon.bookId).icon);
			}
			else if(tcon.bookId==0)
			{
				skillPanelJs.SetIcon(tcon.icon.material,"UI/Picture/ui_skill_back_skillbook");
			}
		}
	}

	/// <summary>
	/// Shows used/total force, e.g. books needing 30 and 50 with force 100 give "80/100", and
	/// caches the sum in useforce.
	/// </summary>
	public void InitPlayerStatus()
	{
		int needforce=0;
		SkillBookInfo info=null;

		foreach(var tcon in troughs)
		{
			info=skillBooks.Find(s=>s.id==tcon.bookId);
			if(info !=null)
			{
				needforce+=info.needForce;
			}
		}

		lblPractice.text=currentPlayer.exercise.ToString();
		lblForce.text=needforce+"/"+currentPlayer.force;

		useforce=needforce;



	}

	public void ForgetBook(int n)
	{
		Fiber.Instance.StartCoroutine(IsForget(n));
	}

	/// <summary>
	/// Only an Ok click on the modal box sends the forget request, with 5 and the book's info.
	/// </summary>
	private  System.Collections.IEnumerator IsForget(int n)
	{
		MessageBox mBox=MessageBox.Create(MsgBoxBtn.Both);
		mBox.Text="是否确认散功"+skillBooks[n].skillBookName;
		
		yield return Fiber.Instance.StartCoroutine(mBox.DoModel());
		
		if(mBox.status==MsgBoxClick.Ok)
		{
			skillPanelJs.ReqForgetData(currentPlayer,5,skillBooks[n]);
		}
	}


	/// <summary>
	/// Returns silently while isRequest is set. It refuses with a message box if the book is
	/// already equipped, no slot holds 0, or free force is short: force 100, useforce 70, needForce
	/// 40 gives 30 &lt; 40. Otherwise it puts the book in the first 0 slot, adds its skill when
	/// nonzero, and raises OnEquipBook. Troughs change only in SetRspEquipBook.
	/// </summary>
	public void EquiptBook( int n)
	{
		if(SkillDataManager.Instance.isRequest)
		{
			return;
		}


		int index=Array.FindIndex(currentPlayer.equiptBooks,p=>skillBooks[n].id==p);
		if(index!=-1)
		{
			MessageBox mb=MessageBox.Create(MsgBoxBtn.Single);
			mb.Text="技能书已经装备!";
			fwc.Close();
			return;
		}

		int index1=Array.FindIndex(currentPlayer.equiptBooks,p=>p==0);
		if(index1==-1)
		{
			MessageBox mb=MessageBox.Create(MsgBoxBtn.Single);
			mb.Text="技能书装备栏已经满了!";
			fwc.Close();
			return;
		}

		if(currentPlayer.force-useforce<skillBooks[n].needForce)
		{
			MessageBox mb=MessageBox.Create(MsgBoxBtn.Single);
			mb.Text="武力值不够!";
			fwc.Close();
			return;
		}

		List<int> skillList=new List<int>();
		// Six entries to match troughs; equiptBooks must not be longer than six.
		int[] booksId=new int[6];

		foreach(int v in currentPlayer.skills)
		{
			skillList.Add(v);
		}


		for(int i=0;i<currentPlayer.equiptBooks.Length;i++)
		{
			booksId[i]=currentPlayer.equiptBooks[i];
		}


		booksId[index1]=skillBooks[n].id;

		if(skillBooks[n].skillId!=0)
		{
			skillList.Add(skillBooks[n].skillId);
		}

		OnEquipBook(skillList,booksId,currentPlayer,skillBooks[n].id,index1);
	}

	public void SetRspEquipBook(PlayerData player,int bookId,int index)
	{
		if(currentPlayer.id !=player.id)
		{
			
			return;
		}
		SetTroughIcon(index,bookId);

		BookBar bar=bars.Find(b=>b.bookId==bookId);
		if(bar==null)
		{
			Debugger.LogError("bar is null,bookid is {0}",bookId);
		}
		bar.equipSprite.alpha=1;
		
		bar.equipSprite.spriteName="ui_main_puton";
		InitPlayerStatus();
		if(fwc !=null)
			fwc.Close();
	}


	/// <summary>
	/// Nothing happens when the next level resolves to null, and too little exercise shows a
	/// warning. The upgrade button is locked before OnUpgrate is raised, so no second upgrade can
	/// start until SetUpgradeBook unlocks it.
	/// </summary>
	public void UpgradeBook( int n)
	{
		Debugger.Log("upgrade book!");
		if(SkillDataManager.Instance.isRequest)
		{
			return;
		}

		int n1=skillBooks[n].nextLevel;

		SkillBookInfo info=SkillBookManager.GetSkillBook(n1);
		if(info !=null)
		{
			if(currentPlayer.exercise<info.practice)
			{
				skillPanelJs.DisplayWarn("修炼值不够");
				return;
			}



			BookBar sb=bars.Find(b=>b.bookId==skillBooks[n].id);
			
			SetUpgradeEnable(sb,false);
			
			OnUpgrate(currentPlayer,4,info.id,skillBooks[n].id,skillBooks[n].skillId);
		}
	}

	/// <summary>
	/// The bar, and a trough holding upgradeId, take the new id. The skillBooks entry is replaced
	/// in place by the next-level info, so the indexes in bar buttons stay valid.
	/// </summary>
	public void SetUpgradeBook(PlayerData data,int bookId,int upgradeId)
	{
		if(data.id !=currentPlayer.id)
		{
			return;
		}

		


		SkillBookInfo info=skillBooks.Find(p=>p.id==bookId);

		BookBar sb=bars.Find(b=>b.bookId==info.id);

		SetUpgradeEnable(sb,true);

		bool hasBook=false;

		for(int i=0;i<currentPlayer.equiptBooks.Length;i++)
		{
			if(currentPlayer.equiptBooks[i]==upgradeId)
			{
				hasBook=true;

				troughs[i].bookId=upgradeId;

				sb.bookId=upgradeId;
				Debugger.Log("change equip bookId is {0}",sb.bookId);
				break;
			}
		}

		if(!hasBook)
		{
			sb.bookId=upgradeId;
			Debugger.Log("change bookId is {0}",sb.bookId);
		}

		// info is the old level, so reaching 9 (8 + 1) locks the upgrade button again.
		if(info.level+1==9)
		{
			SetUpgradeEnable(sb,false);
		}
		
		

		int n=info.nextLevel;
		SkillBookInfo nextInfo=SkillBookManager.GetSkillBook(n);
		
		for(int i=0;i<skillBooks.Count;i++)
		{
			if(skillBooks[i].id==bookId)
			{
				skillBooks[i]=nextInfo;
			}
		}


		sb.lblDes.text=SetBookDes(nextInfo);
		InitPlayerStatus();

	}

	/// <summary>
	/// Disabling the collider is what blocks clicks; the sprites only show the state.
	/// </summary>
	private void SetUpgradeEnable(BookBar bar,bool isEnable)
	{
		if(isEnable)
		{
			bar.btnUpgrade.spriteName="ui_skill_bottomback";
			bar.upgradeSprite.spriteName="ui_skill_bottom_shengji";
			bar.upgradeCol.enabled=true;
		}
		else
		{
			bar.btnUpgrade.spriteName="ui_skill_bottomback_lock";
			bar.upgradeSprite.spriteName="ui_skill_bottom_shengji_lock";
			bar.upgradeCol.enabled=false;
		}
	}
	

	/// <summary>
	/// Here n is a trough index, not a skillBooks index. Slots holding 0 or -1 count as empty and
	/// are ignored.
	/// </summary>
	public void RemoveEquiptBook(int n)
	{
		if(SkillDataManager.Instance.isRequest)
		{
			return;
		}

		int skillId=0;


		if(currentPlayer.equiptBooks[n]==-1 ||currentPlayer.equiptBooks[n]==0)
		{
			return;
		}


		SkillBookInfo info=skillBooks.Find(s=>s.id==currentPlayer.equiptBooks[n]);

		skillId=info!=null?info.skillId:0;
		
		OnRemoveBook(n,skillId,currentPlayer,info.id);
	}

	/// <summary>
	/// The trough is cleared before InitPlayerStatus, so the removed book no longer counts toward
	/// used force.
	/// </summary>
	public void SetRspRemoveBook(PlayerData data,int index,int bookId)
	{
		if(data.id != currentPlayer.id)
		{
			
			return;
		}

		if(fwc !=null)
		    fwc.Close();

		ClearTroughIcon(index);

		InitPlayerStatus();

		BookBar bar=bars.Find(b=>b.bookId==bookId);

		bar.equipSprite.alpha=0;
	}
	





}
