/*
 * Lists the dungeons configured in ids as table entries and turns clicks into events. OnInit
 * builds one greyed, disabled entry per DgMap, enables those whose level is at most the player's,
 * and shows the daily count. A normal click first asks, when auto time remains, whether to stop
 * AutoOnLineManager, then checks the daily limit, raises OnClick and highlights the entry; the
 * auto button raises OnAutoBtnClick and closes. Both events start with empty handlers, so raising
 * them needs no null check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public delegate void OnDungeonClick( int mapid, int dgId );

public class DungeonUI : UIBase 
{
	[Serializable]
	public class DgMap
	{
	    public int mapId;
	    public int dgId;
	    public string icon;
	    public int level;
	    [NonSerialized]
	    public AdventureItem obj;
	}

	public event OnDungeonClick OnClick = ( a, b) => { return; };

	public event Action<int> OnAutoBtnClick = a => { return; };

	public GameObject adventureItemObj;
	public UITable table;
	public DgMap[] ids;
	public UILabel lblCount;

	private List<AdventureItem> adItems;

	private List<Transform> ch;

	private AdventureItem currentItem;

	void Start()
	{
		base.Start();
		
		OnInit();
	}
	//副本界面初始化
	public void OnInit()
	{
		adItems = new List<AdventureItem>();
		
		table.CallSort += SetTableChildren;
		
		ch = new List<Transform>();
		
        lblCount.text = string.Format("{0}/{1}", Dungeon.Instance.count, Dungeon.Instance.maxCanFight);
		
		CreateItem();
	}

	private void CreateItem()
	{
		int index = 0;
        GameObject obj;
        AdventureItem item;

		foreach( DungeonUI.DgMap dgMap in ids )
		{
			obj = (GameObject)GameObject.Instantiate( adventureItemObj );
            UnGfx.Attach(table.transform, obj.transform);
			item = UnGfx.GetSafeComponent<AdventureItem>(obj);
			
			item.back.color = new Color( 0.3f, 0.3f, 0.3f );
			item.btnLevel.text = string.Format( "{0}级副本", dgMap.level );
			item.level = dgMap.level;
			item.name = "fubenItem"+ (index+1);
			// Button data is the position in ids; OnClickAutoButton, EnterDungeon and the table
			// sort all rely on it.
			item.btnMsg.data = index;
			item.btnMsg.target = gameObject;
			item.btnMsg.enabled = false;
			
			NGUITools.SetActive( item.press.gameObject, false );
			
			item.count = 0;
			
			adItems.Add( item );
			
			// The auto button is hidden unless ActorManager allows auto runs here; otherwise it
			// calls OnClickAutoButton by name, so renaming that method breaks it.
			if( !ActorManager.Instance.CanAutoDungeon(dgMap.dgId) )
			{
				NGUITools.SetActive( item.autoBtnObj, false );
			}
			else
			{
				item.autoBtn.data = item.btnMsg.data;
				item.autoBtn.target = gameObject;
				item.autoBtn.functionName = "OnClickAutoButton";
			}

			dgMap.obj     = item;
			
			++ index;
		}

		SetBack();
		
		int playerLv = ActorManager.Instance.GetMainPlayer().level;

        // Entries whose level is at most the player's are enabled and drawn at full colour; the
        // rest stay grey and unclickable.
        for (int i = 0; i < adItems.Count; i++)
        {
            AdventureItem item1 = adItems[i];
            if(item1.level <= playerLv)
            {
                item1.btnMsg.enabled = true;
                item1.back.color = new Color(1f, 1f, 1f);
            }
        }

		table.Reposition();
	}

	private void SetBack()
	{
		for( int i=0; i<adItems.Count; i++ )
		{
            // Texture path is "UI/Picture/" plus the DgMap icon; adItems[i] matches ids[i] because
            // both follow ids order.
            SetUITexIcon(adItems[i].back, "UI/Picture/" + ids[i].icon);
		}
	}

	private void OnClickAdventure( int index )
	{
		if( ActorManager.Instance.leftAutoTime > 0 )
		{
			Fiber.Instance.StartCoroutine( IsEnterDungeon( index ) );
		}
		else
		{
			EnterDungeon( index );
		}
	}
	//点击自动挑战
	private void OnClickAutoButton( object sender )
	{
        int index = (int)sender;
        DungeonUI.DgMap map = ids[index];
        int dgId = map.dgId;
        // The daily limit blocks a dungeon once count equals the maximum, except the one whose id
        // equals Dungeon.Instance.bid.
        if (Dungeon.Instance.count == Dungeon.Instance.maxCanFight && dgId != Dungeon.Instance.bid)
        {
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = string.Format("您今日已打完副本，请明天再来吧");
        }
        else
        {
            OnAutoBtnClick(dgId);
			Close();
        }
	}

	//打副本入口
    private void EnterDungeon(int index)
    {
		Debugger.Log( "Fight dungeon count is {0}", Dungeon.Instance.count );


        DungeonUI.DgMap map = ids[index];

        if (Dungeon.Instance.count == Dungeon.Instance.maxCanFight && map.dgId != Dungeon.Instance.bid)
        {
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = string.Format("您今日已打完副本，请明天再来吧");
            return;
        }

        // OnClick is raised first, then the yellow press highlight moves from the previous entry
        // to this one.
        OnClick(map.mapId, map.dgId);

        if (currentItem != null)
        {
            NGUITools.SetActive(currentItem.press.gameObject, false);
        }
        AdventureItem item = map.obj;
        currentItem = item;
        NGUITools.SetActive(item.press.gameObject, true);
        item.press.color = new Color(.9f, .9f, 0.0f);
    }

	//判断是不是在挂机，如果是提出是否取消挂机，挂机就不进入副本
	private IEnumerator IsEnterDungeon( int index )
	{
		MessageBox mb = MessageBox.Create(MsgBoxBtn.Both);
		mb.Text = "您现在正在挂机中，不能进入副本，是否取消挂机";
		// The coroutine waits for the dialog; only OK stops auto play and enters, any other answer
		// does nothing.
		yield return Fiber.Instance.StartCoroutine( mb.DoModel() );
		if( mb.status == MsgBoxClick.Ok )
		{
			AutoOnLineManager.Instance.StopAutoOnLine();
			EnterDungeon( index );
		}
	}

	/// <summary>
	/// Given to the table through CallSort: returns entries ordered by button data, which is their
	/// ids index, so the table keeps ids order.
	/// </summary>
	private List<Transform> SetTableChildren()
	{
		adItems.Sort( CompareLevel );
		
		ch.Clear();
		foreach( AdventureItem item in adItems )
		{
			ch.Add( item.obj.transform );
		}
		
		return ch;
	}
	
	private int CompareLevel( AdventureItem x, AdventureItem y )
	{
		int ret = x.btnMsg.data.CompareTo( y.btnMsg.data );
		
		return ret;
	}
}
