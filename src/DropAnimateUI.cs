/*
 * Shows dropped rewards as animated icons the player collects by clicking, or that collect
 * themselves after a delay. At Start each aniMap entry (reward type to total) is split into one to
 * four nodes held in three parallel lists; PlayAnimate scatters them at random positions, keys
 * each by a 1-based id in nodeMap and plays a random drop clip. Collecting a node shows a floating
 * "+amount" label, credits coins at once and tweens the node to the top-left corner, where it
 * leaves nodeMap; the UI closes once the map is empty. Instances share a static list for CloseAll,
 * and aniMap and OnGetRandomNumber must be set before Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class  DropAnimateUI : UIBase
{
	/// <summary>
	/// Every instance alive at once, newest at index 0; it is static so the static CloseAll can
	/// reach all of them.
	/// </summary>
	static List<Transform> dropList = new List<Transform>();
	/// <summary>
	/// Asked for num integers within min and max; PlayAnimate indexes the result by node, so it
	/// must return at least num values.
	/// </summary>
	public delegate int[] GetRandomNumber(int num, int min, int max);
	public GameObject aniObj;
    public GameObject newObj;
	public UILabel tips;
	public GetRandomNumber OnGetRandomNumber;

    /// <summary>
    /// Drop type (as its int value) to total amount; it is read once at Start, so it must be filled
    /// before then.
    /// </summary>
    public Dictionary<int, int> aniMap = new Dictionary<int, int>();
	/// <summary>
	/// These three lists are parallel: index i holds the animation, the clickable item and its
	/// holder for one node.
	/// </summary>
	List<Animation> anilist = new List<Animation>();
	List<Transform> itemNodelist = new List<Transform>();
	List<Transform> parentlist = new List<Transform>();
	/// <summary>
	/// 1-based node id to item transform for nodes not yet finished; an empty map means every node
	/// is gone and the UI may close.
	/// </summary>
	Dictionary<int,Transform> nodeMap = new Dictionary<int,Transform>();

	void Start()
	{
		base.Start ();

		StartAnimate ();

		AddToDropList ();
	}

	/// <summary>
	/// An instance already in the list is skipped; otherwise it goes to the front, so the list runs
	/// newest to oldest.
	/// </summary>
	private void AddToDropList()
	{
		if( dropList.Count > 0 )
		{
			Transform p = dropList.Find( t => t == transform );

			if( p != null )
				return;

			dropList.Insert( 0, transform );
		}
		else
		{
			dropList.Add( transform );
		}
	}

	/// <summary>
	/// 通过战斗逻辑调用当前方法
	/// </summary>
	public static void CloseAll()
	{
		// Coin is set to DropManager's value rather than added to, replacing any per-click credits
		// OnClickItem made.
		ActorManager.Instance.Coin = DropManager.Instance.curCoin;

		// Unity defers Destroy to the end of the frame, so each instance's OnDestroy runs after
		// the Clear below and finds an empty list.
		foreach( Transform trans in dropList )
		{
			GameObject.Destroy( trans.gameObject );
		}

		dropList.Clear();
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();

		RemoveFromDropList();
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
			dropList.Remove( transform );
		}
	}

	#region DropAnimate

	/// <summary>
	/// Sums the node counts of all reward types so PlayAnimate knows how many entries the lists
	/// hold; with an empty aniMap no node plays and the UI closes itself when the 6-second auto
	/// pass runs.
	/// </summary>
	void StartAnimate()
	{
        int num = 0;

        foreach( var item in this.aniMap )
        {
            DropType dropType   = (DropType)item.Key;
            int rewardNum       = item.Value;

            int wrapNum = CreateAnimate( dropType, rewardNum );

            num += wrapNum;
        }

        PlayAnimate(num);
	}

	void PlayAnimate( int num )
	{
		int[] Xpos = OnGetRandomNumber( num, -200, 10 );
		int[] Ypos = OnGetRandomNumber( num, -10, 5 );

		// Three clip numbers drawn with bounds 1 and 4; index cycles through them, so five nodes
		// use entries 0, 1, 2, 0, 1.
		int[] aniIndex = OnGetRandomNumber( 3, 1, 4 );

		int index = 0;
		for( int i=0; i<num; i++ )
		{
			Vector3 lp = parentlist[ i ].localPosition;

            
			lp.x = Xpos[ i ];
			lp.y = Ypos[ i ];

            

			parentlist[ i ].localPosition = lp;


			UIButtonIntProxy btn = itemNodelist[ i ].GetComponent<UIButtonIntProxy>();

			btn.target = gameObject;
			// Ids start at 1 and match the nodeMap keys, which DestroyAniNode later reads back
			// from this proxy's data.
			btn.data   = i + 1;

            UnGfx.Attach(transform, parentlist[i]);
            UnGfx.Attach(parentlist[i], itemNodelist[i]);

			nodeMap[ i + 1 ] = itemNodelist[ i ];
			
			string aniName = string.Format( "diaoluo_r{0}", aniIndex[ index ] );
			index++;
			if( index >= aniIndex.Length )
				index = 0;
            
			anilist[ i ].Play( aniName );
		}

        // Invoke finds the method by name, so renaming AutoAnimateUI stops the automatic
        // collection 6 seconds later.
        Invoke("AutoAnimateUI", 6f);

		anilist.Clear();
		itemNodelist.Clear();
		parentlist.Clear();

        
	}
    //根据数量决定动画表现
    int CreateAnimate(DropType nType, int num)
    {
        int animateNum = 0;

        if (nType == DropType.Coin)
        {
            animateNum = CreateCoinAnimate(num);
        }

        if (nType == DropType.Honor)
        {
            animateNum = CreateHonorAnimate(num);
        }

        if (nType == DropType.Exp)
        {
            animateNum = CreateExpAnimate(num);
        }

        if (nType == DropType.Excrise)
        {
            animateNum = CreateExericeAnimate(num);
        }

        if (nType == DropType.Ticket)
        {
            animateNum = CreateTicketAnimate(num);
        }

        return animateNum;
    }

    void LoadAnimate(DropType nType,int num,int rewardNum)
    {
        for (int i = 0; i < num; i++)
        {
            LoadAnimateImpl(nType, num, rewardNum);
        }
    }

    /// <summary>
    /// Builds one node: a copy of aniObj carrying the amount, type, an unclicked flag and its
    /// type's icon, plus a copy of newObj as its holder, then appends all three parts to the
    /// parallel lists at the same index.
    /// </summary>
    void LoadAnimateImpl(DropType nType, int num, int rewardNum)
    {
        GameObject objAni = (GameObject)GameObject.Instantiate(aniObj);
        Transform trans = objAni.transform;
        DropAniItem dai = trans.GetComponent<DropAniItem>();
        Animation ani = dai.ani;
        dai.rewardnum = rewardNum;
        dai.ntype = (int)nType;
        dai.bclicked = false;

        if (nType == DropType.Coin)
        {
            dai.icon.spriteName = "ui_icon_diaoluo_yinbi";
        }
        if (nType == DropType.Honor)
        {
            dai.icon.spriteName = "ui_icon_diaoluo_rongyu";
        }
        if (nType == DropType.Exp)
        {
            dai.icon.spriteName = "ui_icon_diaoluo_jingyan";
        }
        if (nType == DropType.Excrise)
        {
            dai.icon.spriteName = "ui_icon_diaoluo_xiuwei";
        }
        if (nType == DropType.Ticket)
        {
            dai.icon.spriteName = "ui_icon_diaoluo_dianquan1";
        }

        GameObject objnew = (GameObject)GameObject.Instantiate(newObj);
        Transform transnew = objnew.transform;

        foreach (AnimationState state in ani.animation)
        {
            ani.AddClip(state.clip, state.name);
        }

        anilist.Add(ani);
        itemNodelist.Add(trans);
        parentlist.Add(transnew);
    }

    //根据产出钱的总数量算出需要播放的动画个数
    int CreateCoinAnimate(int num)
    {
        // Coin totals map to node counts: up to 150 gives 1, up to 250 gives 2, up to 350 gives 3,
        // above gives 4; zero or negative totals still get one node.
        int animateNum = 0;
        
        if (num <= 150)
        {
            animateNum = 1;
        }
        else if (150 < num && num <= 250)
        {
            animateNum = 2;
        }
        else if (250 < num && num <= 350)
        {
            animateNum = 3;
        }
		else if( num > 350 )
        {
            animateNum = 4;
        }

        if( animateNum == 0 )
            return 0;


        // Every node but the last gets the rounded-up share and the last gets the rest: 301 coins
        // give 3 nodes, extraNum 101 and val 301 - 2*101 = 99.
        int extraNum = (int)(Math.Ceiling((double)num / (double)animateNum));
        int val = num - ((animateNum-1) * extraNum);

        for (int i = 0; i < animateNum; i++)
        {
            int coin = i == animateNum - 1 ? val : extraNum;
            LoadAnimateImpl(DropType.Coin, animateNum, coin);
        }

        return animateNum;

    }

    //根据产出的荣誉总数量算出需要播放的动画数量
    int CreateHonorAnimate(int num)
    {
        int animateNum = 0;
        if (num <= 20)
        {
            animateNum = 1;
        }
        else if (20 < num && num <= 50)
        {
            animateNum = 2;
        }
        else if (50 < num && num <= 199)
        {
            animateNum = 3;
        }
        else if (num >= 200)
        {
            animateNum = 4;
        }

        if( animateNum == 0 )
            return 0;

        int extraNum = (int)(Math.Ceiling((double)num / (double)animateNum));
        int val = num - ((animateNum - 1) * extraNum);

        for (int i = 0; i < animateNum; i++)
        {
            int honor = i == animateNum - 1 ? val : extraNum;
            LoadAnimateImpl(DropType.Honor, animateNum, honor);
        }

        return animateNum;
    }

    //根据经验总数量得出需要播放的动画个数
    int CreateExpAnimate(int num)
    {
        int animateNum = 0;

		if( num <= 19999 )
        {
            animateNum = 1;
        }
		else if( num <= 49999 && num > 19999 )
        {
            animateNum = 2;
        }
		else if( num <= 99999 && num > 49999 )
        {
            animateNum = 3;
        }
		else if( num > 99999 )
        {
            animateNum = 4;
        }

        if( animateNum == 0 )
            return 0;

        int extraNum = (int)(Math.Ceiling((double)num / (double)animateNum));
        int val = num - ((animateNum - 1) * extraNum);

        for (int i = 0; i < animateNum; i++)
        {
            int exp = i == animateNum - 1 ? val : extraNum;
            LoadAnimateImpl(DropType.Exp, animateNum, exp);
        }

        return animateNum;
    }

	int CreateExericeAnimate( int num )
	{
		int animateNum = 0;
        if (num <= 500)
        {
            animateNum = 1;
        }
        else if (500 < num && num <= 1000)
        {
            animateNum = 2;
        }
        else if (1000 < num && num <= 1500)
        {
            animateNum = 3;
        }
        else if (num > 1500)
        {
            animateNum = 4;
        }

        if (animateNum == 0)
            return 0;

		int extraNum = (int)(Math.Ceiling((double)num / (double)animateNum));
        int val = num - ((animateNum - 1) * extraNum);

        for (int i = 0; i < animateNum; i++)
        {
			int xls = i == animateNum - 1 ? val : extraNum;
            LoadAnimateImpl(DropType.Excrise, animateNum, xls);
        }

        return animateNum;
	}

	int CreateTicketAnimate( int num )
	{
		int animateNum = 0;
        if (num <= 500)
        {
            animateNum = 1;
        }
        else if (500 < num && num <= 1000)
        {
            animateNum = 2;
        }
        else if (1000 < num && num <= 1500)
        {
            animateNum = 3;
        }
        else if (num > 1500)
        {
            animateNum = 4;
        }

        if (animateNum == 0)
            return 0;

		// Example: 1501 gives 4 nodes, extraNum ceil(375.25) = 376, and the last gets 1501 - 3*376
		// = 373.
		int extraNum = (int)(Math.Ceiling((double)num / (double)animateNum));
        int val = num - ((animateNum - 1) * extraNum);

        for (int i = 0; i < animateNum; i++)
        {
			int xls = i == animateNum - 1 ? val : extraNum;
            LoadAnimateImpl(DropType.Ticket, animateNum, xls);
        }

        return animateNum;
	}

	/// <summary>
	/// Collects one node: stops its clip, marks it clicked and disables its collider so it cannot
	/// be taken twice, shows "+amount" on a cloned label, credits coins to ActorManager and tweens
	/// the node away. It does not change nodeMap, which AutoAnimateUI relies on while enumerating
	/// it.
	/// </summary>
	public void OnClickItem( int id )
	{
		if( nodeMap.Count == 0 )
		{
			CloseAaimateUI();
			return;
		}

		int[] randomNum = OnGetRandomNumber( 1, 120, 150 );

		Transform dropNode = nodeMap[ id ];
		if( dropNode == null )
        {
            return;
        }
		
		DropAniItem dai = dropNode.GetComponent<DropAniItem>();
		// Stops both a repeat click and the auto pass reaching a node the player already took.
		if( dai.bclicked )
			return;
		dropNode.animation.Stop();
		
		Vector3 lp = dropNode.localPosition;
		lp.y = randomNum[ 0 ];

        dai.bclicked = true;
		dai.boxCollider.enabled = false;

		int num = dai.rewardnum;
		DropType type = (DropType)dai.ntype;

		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append( "+" );
		sb.Append( num.ToString() );
		if( type == DropType.Coin )
		{
			ActorManager.Instance.Coin += num;
			
			sb.Append("银币");
			
		}
		else if(type == DropType.Exp)
		{
			
			sb.Append("经验");
			
		}
		else if (type == DropType.Honor)
		{
			sb.Append("荣誉");
		}
		else if (type == DropType.Excrise)
		{
			sb.Append("修炼");
		}
		else if(type == DropType.Ticket)
		{
			
			sb.Append("礼券");
			
		}

		tips.text = sb.ToString();


		GameObject goLabel = (GameObject)GameObject.Instantiate( tips.gameObject );
		Transform labeltrans = goLabel.transform;
		Vector3 lp1 = labeltrans.localPosition;
		lp1.x = lp.x;
		lp1.y += 60;
		labeltrans.localPosition = lp1;
		TweenPosition twp = labeltrans.GetComponent<TweenPosition>();
		twp.from = labeltrans.localPosition;
		twp.to   = lp;
		twp.eventReceiver = gameObject;
        UnGfx.Attach(dropNode.parent, labeltrans);
        // The target depends on screen size: on a 960 by 640 screen it is (-420, 285, 0); the node
        // leaves nodeMap when this 0.5-second tween finishes.
        TweenPosition tp = TweenPosition.Begin(dropNode.gameObject, 0.5f, new Vector3(-(UnityEngine.Screen.width / 2 - 60), UnityEngine.Screen.height / 2 - 35, 0));

		tp.onFinished += DestroyAniNode;

	}

	private void DestroyLabel( UITweener tween )
	{
		NGUITools.SetActive( tween.gameObject, false );


	}

	/// <summary>
	/// Runs when a node's tween ends; the tweened object is the item, whose proxy data is its
	/// nodeMap key, so the item is removed and hidden, and the UI closes when none remain.
	/// </summary>
	private void DestroyAniNode( UITweener tween )
	{
		if( nodeMap.Count == 0 )
		{
			CloseAaimateUI();
		}
		else
		{
			Transform trans = tween.transform;
			UIButtonIntProxy btnProxy = trans.GetComponent<UIButtonIntProxy>();

			nodeMap.Remove( btnProxy.data );
			NGUITools.SetActive( tween.gameObject, false );

			if( nodeMap.Count == 0 )
				CloseAaimateUI();
		}


	}

	void CloseAaimateUI()
	{
        Close();
		
	}

	/// <summary>
	/// Collects every node still in nodeMap as if clicked; nodes already taken are skipped by
	/// OnClickItem's clicked flag.
	/// </summary>
	void AutoAnimateUI()
	{
		if( nodeMap.Count == 0 )
		{
			CloseAaimateUI();
			return;
		}

		foreach( var item in nodeMap )
		{
			int id = item.Key;
			OnClickItem( id );
		}
	}

	#endregion
}
