/*
 * Shows the goods and equipment given to SetDropData, which must be called before Start, as one
 * row of cells in a table sized to their count. UpDateUI widens the background and panel clip with
 * the count, then fills one cell per goods entry followed by one per equipment entry, each with
 * icon, quality colour and name. Open panels share a static list, newest first, that sets their z
 * depth, and CloseAll destroys them all.
 */
using System.Collections.Generic;
using UnityEngine;

public class DropSystemUI : UIBase 
{
	/// <summary>
	/// Depth of the oldest panel and the gap between neighbours; AddToDropList uses the same -290
	/// and 5.
	/// </summary>
	private const int zPos = -290;
	private const int zDistance = 5;

	static List<Transform> dropList = new List<Transform>();
	//物品组装
	private ItemDrop[] items;
	private EquiptItem_Resp[] equipments;
	public GameObject itemObj;
	public Transform back;
	public UIPanel panel;
	public UITable tableNode;
	public int tableHeight;
	public int backHeight = 260;

	public int iconWidth = 114;
	public int step = 30;

	void Start()
	{
		base.Start();

		AddToDropList();
		UpDateUI();
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();

		RemoveFromDropList();
	}

	/// <summary>
	/// 通过战斗逻辑调用当前方法
	/// </summary>
	public static void CloseAll()
	{
		foreach( Transform trans in dropList )
		{
			GameObject.Destroy( trans.gameObject );
		}

		dropList.Clear();
	}

	private void UpDateUI()
	{
		int itemCount = items == null ? 0 : items.Length;
		int equipCount = equipments == null ? 0 : equipments.Length;

		int count = itemCount + equipCount;

		// Nothing is laid out when both arrays are null or empty.
		if( count == 0 )
			return;

		Transform goTrans = null;
		GameObject obj = null;
		string icon = string.Empty;
		
		Vector3 backLocalScale = back.transform.localScale;
		Vector3 panelLocalPos  = panel.transform.localPosition;
		Vector4 range = panel.clipRange;

		backLocalScale.y = backHeight;

		if( count == 1 )
		{
			backLocalScale.x = iconWidth + 100;
		}
		else
		{
			// Background width is the icons, a 2-unit gap between neighbours and 100 of margin: 3
			// entries give 2*2 + 3*114 + 100 = 446, while one entry gives 214.
			float Value = (count-1) * 2 + count * iconWidth + 100;
			backLocalScale.x = Value;
		}

		// The panel shifts left 30 per entry and the clip centre moves back by the same amount, so
		// 3 entries put the panel at x -90 with clip x 90 and width 446.
		panelLocalPos.x = - count * step;

		range.x = -panelLocalPos.x;
		range.z = backLocalScale.x;

		back.transform.localScale = backLocalScale;
		panel.transform.localPosition = panelLocalPos;
		panel.clipRange = range;


		Vector3 tableLocalPos = tableNode.transform.position;

		tableLocalPos.x = panelLocalPos.x;
		tableLocalPos.y = tableHeight;
		tableLocalPos.z = 0;

		// One column per entry lays all cells in a single row.
		tableNode.columns = count;

		tableNode.transform.localPosition = tableLocalPos;

        //物品
        for ( int i = 0; i < itemCount; i++)
        {
            System.Text.StringBuilder name = new System.Text.StringBuilder();
            obj = (GameObject)GameObject.Instantiate( itemObj );
            goTrans = obj.transform;
            UnGfx.Attach(tableNode.transform, goTrans);

            Goods goods = UnGfx.GetMapValue<Goods>(DropManager.Instance.goodsTable, items[i].goodId);
            icon = goods.icon;
            DropItem item = goTrans.GetComponent<DropItem>();

            SetUITexIcon(item.icon, icon);

            item.num.text = items[i].num.ToString();

            NGUITools.SetActive( item.iconLock.gameObject, items[i].isBind );
            
            QualityItem quality = (QualityItem)goods.quality;
            item.back.color = QualityColor.GetEquipColor( quality );
            
            // The name is the quality's colour code, the goods name and NGUI's "[-]", which ends
            // that colour.
            name.Append( QualityColor.colors[(int)quality] );
            name.Append( goods.name );
            name.Append( "\n[-]" );

            item.itemname.text = name.ToString();
         }

        // Equipment cells follow the goods cells in the same table, so i is offset by itemCount;
        // their count label is hidden.
        for ( int i = itemCount; i < itemCount + equipCount; i++)
        {
            System.Text.StringBuilder name = new System.Text.StringBuilder();
			obj = (GameObject)GameObject.Instantiate( itemObj );
			goTrans = obj.transform;
            UnGfx.Attach(tableNode.transform, goTrans);

            Goods goods = UnGfx.GetMapValue<Goods>(DropManager.Instance.goodsTable, equipments[i - itemCount].goodId);
            icon = goods.icon;
            DropItem item = goTrans.GetComponent<DropItem>();

            SetUITexIcon(item.icon, icon);

            NGUITools.SetActive( item.iconLock.gameObject, equipments[ i - itemCount ].isBind );
            NGUITools.SetActive( item.num.gameObject, false );

            QualityItem quality = (QualityItem)goods.quality;
            item.back.color = QualityColor.GetEquipColor( quality );

            name.Append( QualityColor.colors[(int)quality] );
            name.Append( goods.name );
            name.Append( "\n[-]" );

            item.itemname.text = name.ToString();
		}

		tableNode.Reposition();
	}

	private void AddToDropList()
	{
		// A new panel goes to the front with a z 5 below the current front one; the first panel
		// gets -290, and one already listed is left as it is.
		if( dropList.Count > 0 )
		{
			Transform p = dropList.Find( t => t == transform );
			
			if( p != null )
				return;
			float z = dropList[ 0 ].localPosition.z - 5.0f;
			Vector3 lp = transform.localPosition;
			lp.z = z;
			transform.localPosition = lp;
			dropList.Insert( 0, transform );
		}
		else
		{
			Vector3 lp = transform.localPosition;
			lp.z = -290.0f;
			transform.localPosition = lp;

			dropList.Add( transform );
		}
	}

	private void RemoveFromDropList()
	{
		if( dropList.Count == 0 )
			return;
		
		if( transform == dropList[ 0 ] )
		{
			dropList.Remove( transform );
		}
		else
		{
			// When a non-front panel leaves, depths are rebuilt from the end: the last entry gets
			// -290 and each one nearer the front 5 less, so two left get -295 and -290.
			if(	dropList.Remove( transform ) && dropList.Count > 0 )
			{
				Vector3 lp = Vector3.zero;
				int index = dropList.Count-1;
				foreach( Transform tran in dropList )
				{
					lp = tran.localPosition;
					lp.z = zPos - index * zDistance;
					tran.localPosition = lp;
					index --;
				}
			}
		}
	}

	/// <summary>
	/// Only stores the arrays; UpDateUI reads them once in Start.
	/// </summary>
	public void SetDropData( ItemDrop[] item, EquiptItem_Resp[] equipment )
	{
		items = item;
		equipments = equipment;

	}
}
