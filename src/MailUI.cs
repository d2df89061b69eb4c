/*
 * Shows one page of mail bars built from a MailData given through SetMailData, which must be
 * called before Start because InitData reads it there. Bars are spawned from "mailPool", attached
 * to mailNode slots and tracked in mailBarMap and curMailList, and ClearCurMail despawns them
 * before any page is redrawn. Paging, deleting and collecting walk MailData's id list and page
 * counters, then refresh the three btnNode buttons and the page labels. Detail clicks and list
 * fetches go out through the two events.
 */
using UnityEngine;
using System.Text;
using System;
using System.Collections.Generic;

/// <summary>
/// A toggle button: when enabled its collider takes clicks and press is shown, and when disabled
/// unpress is shown.
/// </summary>
[Serializable]
public class ButtonNode
{
	public BoxCollider	collider;
	public GameObject	press;
	public GameObject	unpress;
}

public class MailUI : UIBase
{
	private SpawnPool			mailPool			= null;
	public Transform[]			mailNode;
	public UILabel				lbPage;
	public UILabel				lbAllPage;
	private Dictionary<int, MailBar>	mailBarMap		= new Dictionary<int, MailBar>();
	/// <summary>
	/// Ids of the current page in slot order; the last id anchors the next page and the first id
	/// anchors the previous one.
	/// </summary>
	private List<int>			curMailList			= new List<int>();
	private MailData			mailData;
	/// <summary>
	/// After InitData this is the same dictionary object as mailData.mailCache, and LoadMail skips
	/// ids missing from it.
	/// </summary>
	private Dictionary<int, MailHead>	mailCache		= new Dictionary<int, MailHead>();
	public Transform			mailTran;
	public ButtonNode[]			btnNode;
	private int					maxMailInPage;

	//inter action delegate define
	public delegate void MailDetailCkick(int id);
	public event MailDetailCkick			OnMailDetailClick;

	public delegate void FetchMailList(int id, int num);
	public event FetchMailList				OnFetchMailListEvent;
	
	private void Start()
	{
		base.Start();

		InitData();
		InitMail();
	}

	public void SetMailData(MailData data)
	{
		this.mailData = data;
	}

	private void InitData()
	{
		PoolManager.Pools.TryGetValue("mailPool", out mailPool);
		this.maxMailInPage = mailData.maxMailInPage;
		this.mailCache = mailData.mailCache;
	}

	public void InitMail()
	{
		int		mailSize = mailData.mailIdList.Count;
		// At most one page is loaded: 12 ids with maxMailInPage 5 fill slots 0 to 4.
		int		maxSize = (maxMailInPage > mailSize) ? mailSize : maxMailInPage;

		for (int i = 0; i < maxSize; ++i)
		{
			int id = mailData.mailIdList[i];

			LoadMail(i, id);
   		}

		SetButtonState ();
	}

	private void SetButtonState()
	{
		int deleteIdx = 0;
		int pageDnIdx = 1;
		int receiveIdx = 2;

		if (mailData.mailNum == 0)
		{
			SetButtonEnable(pageDnIdx, false);
			SetButtonEnable(deleteIdx, false);
			SetButtonEnable(receiveIdx, false);
			lbPage.text = mailData.curPage.ToString();
			lbAllPage.text = mailData.mailPages.ToString();
			return;
		}

		// Index 0 is enabled only past page one and index 1 only while a later page exists, so
		// page 2 of 3 enables both. Index 2 is enabled when any shown mail is not empty.
		if (mailData.curPage == 1)
		{
			SetButtonEnable (deleteIdx, false);

			bool pageDnBtnState = (mailData.mailPages > 1) ? true : false;
			SetButtonEnable (pageDnIdx, pageDnBtnState);
		}
		else if (mailData.curPage > 1)
		{
			SetButtonEnable (deleteIdx, true);
			bool pageDnBtnState = (mailData.curPage < mailData.mailPages) ? true : false;
			SetButtonEnable (pageDnIdx, pageDnBtnState);
		}

		bool receiveBtnState = false;
		foreach (int id in curMailList)
		{
			if (!mailCache[id].empty)
			{
				receiveBtnState = true;
				break;
			}
		}
		SetButtonEnable (receiveIdx, receiveBtnState);

		lbPage.text = mailData.curPage.ToString ();
		lbAllPage.text = mailData.mailPages.ToString ();
	}

	private void LoadMail(int nodeid, int id)
	{
		MailHead mailhead = null;

		if (mailCache.TryGetValue(id, out mailhead))
		{
			StringBuilder typecolor = new StringBuilder();
			Transform t = mailPool.Spawn(mailTran);
			MailBar mailbar = t.GetComponent<MailBar>();
			int type = mailCache[id].type;
			DateTime ctime = UnixTime.UnixTimeToDateTime(mailCache[id].stime);
			
			// The type label is the type's colour prefix plus its name, closed with NGUI's [-]
			// tag.
			typecolor.Append(mailData.typeColor[type]);
			typecolor.Append(mailData.mailType[type]);
			typecolor.Append("[-]");
			mailbar.type.text = typecolor.ToString();
			mailbar.title.text = mailhead.title;
			mailbar.sender.text = mailhead.fname;
			mailbar.time.text = ctime.ToString("yyyy-MM-dd ");
			// Both click nodes carry the mail id and target this object. Both colliders are
			// switched back on because pooled bars may return with them turned off.
			mailbar.deleteNode.data = id;
			mailbar.deleteNode.target = this.gameObject;
			mailbar.mailNode.data = id;
			mailbar.mailNode.target = this.gameObject;
			mailbar.deleteCollider.enabled = true;
			mailbar.mailCollider.enabled = true;
			mailbar.myTransform = mailbar.transform;
			mailBarMap[id] = mailbar;
			curMailList.Add(id);
			NGUITools.MaskAsChanaged(t);
			UnGfx.Attach(mailNode[nodeid], t);
		}
	}

	//
	//view setter
	//
	public void SetDeleteEnable(int id, bool enable)
	{
		MailBar mailbar = null;

		if (mailBarMap.TryGetValue(id, out mailbar))
		{
			mailbar.deleteCollider.enabled = enable;
		}
	}

	public void SetDetailEnable(int id, bool enable)
	{
		MailBar mailbar = null;

		if (mailBarMap.TryGetValue(id, out mailbar))
		{
			mailbar.mailCollider.enabled = enable;
		}
	}
	
	//
	//event handler
	//
	private void OnMailClick(int id)
	{
		// The bar's detail collider stays off until a later LoadMail turns it back on.
		OnMailDetailClick(id);

		SetDetailEnable (id, false);
    }

	private void OnDelete(int id)
	{
		MailDelTip	deletip = CreateUI<MailDelTip>("Prefabs/UI/MailDelTip");

		if (deletip)
		{
			deletip.id = id;
		}
	}

	private void ClearCurMail()
	{
		foreach (KeyValuePair<int, MailBar> pair in mailBarMap)
		{
			mailPool.Despawn(pair.Value.myTransform);
		}

		mailBarMap.Clear();
		curMailList.Clear();
	}

	public void DeleteMail(int id)
	{
		// When all mail fit on one page, the page is rebuilt from mailIdList without the deleted
		// id and returns to page 1 with the paging buttons off.
		if (mailData.mailNum <= mailData.maxMailInPage)
		{
			curMailList = mailData.mailIdList.FindAll(p => p != id);
			// The ids are copied to an array because ClearCurMail empties curMailList before
			// LoadMail adds them back.
			int[] tmpList = new int[curMailList.Count];
			curMailList.CopyTo(tmpList);
			
			ClearCurMail();
			for (int i = 0; i < tmpList.Length; i++)
			{
				LoadMail(i, tmpList[i]);
			}

			SetButtonEnable(1, false);
			SetButtonEnable(0, false);

			mailData.curPage = 1;
			lbPage.text = "1";
			lbAllPage.text = mailData.mailPages.ToString();
		}
		else
		{
			// The tail is read before removal so the following mail can still be found when the
			// tail itself is the deleted one.
			int tailId = curMailList[curMailList.Count - 1];

			curMailList.Remove(id);

			int[] curPageIdList = null;

			// An emptied page steps back one page and loads the page above the old tail. Otherwise
			// the gap is filled with the mail after the tail: [7, 8, 9] minus 8, with next id 10,
			// becomes [7, 9, 10]. A non-positive next id adds nothing.
			if (curMailList.Count == 0)
			{
				mailData.curPage--;
				lbPage.text = mailData.curPage.ToString();

				curPageIdList = mailData.GetUpPage(tailId);
			}
			else
			{
				int nextEmailId = mailData.GetNextMailId(tailId);

				if (nextEmailId > 0)
				{
					curMailList.Add(nextEmailId);
				}

				curPageIdList = curMailList.ToArray();
			}

			if (mailData.curPage == mailData.mailPages)
			{
				SetButtonEnable(1, false);
			}

			ClearCurMail();

			lbAllPage.text = mailData.mailPages.ToString();

			if (curPageIdList != null)
			{
				for (int i = 0; i < curPageIdList.Length; i++)
				{
					LoadMail(i, curPageIdList[i]);
				}
			}
		}

		bool receiveBtnState = false;
		foreach (int curId in curMailList)
		{
			MailHead head = null;

			if (mailCache.TryGetValue(curId, out head))
			{
				if (!head.empty)
				{
					receiveBtnState = true;
					break;
				}
			}
		}
		SetButtonEnable (2, receiveBtnState);
	}

	private void OnPgUp()
	{
		if (mailData.curPage > 1)
		{
			mailData.curPage--;
		}

		lbPage.text = mailData.curPage.ToString();
		int headId = curMailList.Count == 0 ? -1 : curMailList[0];
		int[] tmpArray = mailData.GetUpPage(headId);
		
		if (tmpArray != null)
		{
			ClearCurMail();
			for (int i = 0; i < maxMailInPage; i++)
			{
				LoadMail(i, tmpArray[i]);
			}
		}

		SetButtonState ();
	}

	private void OnPgDn()
	{
		if (curMailList.Count == 0)
		{
			return;
		}

		if (mailData.curPage < mailData.mailPages)
		{
			mailData.curPage++;
		}

		int tailId = curMailList[curMailList.Count - 1];
		int[] curIdList = mailData.GetDnPage(tailId);

		int	idSize = curIdList.Length;
		//pre page empty & the last id in next page
		if (idSize < maxMailInPage)
		{
			SetButtonEnable(1, false);
			OnFetchMailListEvent(tailId, 12);
		}
		else
		{
			ClearCurMail();
			for (int i = 0; i < idSize; i++)
			{
				LoadMail(i, curIdList[i]);
			}
		}

		SetButtonState ();
	}

	public void ReloadMail()
	{
		if (curMailList.Count == 0)
		{
			return;
		}

		int tailId = curMailList[curMailList.Count - 1];
		int[] curIdList = mailData.GetDnPage(tailId);

		int idSize = curIdList.Length;
		// An empty result keeps the current bars on screen.
		if (idSize != 0)
		{
			ClearCurMail();
			for (int i = 0; i < idSize; i++)
			{
				LoadMail(i, curIdList[i]);
			}
		}

		SetButtonState ();
	}

	private void OnSendMail()
	{
		this.Close ();
		SendMail sendMail = CreateUI<SendMail> ("Prefabs/UI/UISendMail");
		sendMail.parentType = UIMailType.UIMain;
	}

	private void OnRevAllMail()
	{
		// Every button and bar collider is turned off and isOneKeyRev is set. Only non-empty mail
		// on this page is requested; if there is none, no request is sent and the buttons stay
		// off.
		SetButtonEnable(0, false);
		SetButtonEnable(1, false);
		SetButtonEnable(2, false);

		mailData.isOneKeyRev = true;

		List<int>	receiveMails = new List<int>();
		foreach (int tid in curMailList)
		{
			MailHead head = null;
			
			if (mailCache.TryGetValue(tid, out head))
			{
				if (!head.empty)
				{
					receiveMails.Add(tid);
				}
			}
		}

		foreach (KeyValuePair<int, MailBar> pair in mailBarMap)
		{
			pair.Value.deleteCollider.enabled = false;
			pair.Value.mailCollider.enabled = false;
		}

		if (receiveMails.Count > 0)
		{
			MailManager.Instance.ReqMailCollect(receiveMails.ToArray());
		}
	}
	
	//
	//MailMediator function
	//
	public void RefreshMail()
	{
		// Clearing first lets InitMail refill an empty curMailList, and InitData re-reads the page
		// size and cache from mailData.
		ClearCurMail();
		InitData();
		InitMail();
	}

	private void SetButtonEnable(int id, bool enable)
	{
		btnNode[id].collider.enabled = enable;
		NGUITools.SetActive(btnNode[id].press, enable);
		NGUITools.SetActive(btnNode[id].unpress, !enable);
	}
}
