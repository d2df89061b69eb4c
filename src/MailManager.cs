/*
 * Creates one MailData in Start and shares it with the list window and the reader. Each reply
 * updates that cache first and then redraws whichever window is open. Opening the list clears the
 * cache and asks for three pages from id 0. Later fetches pass a tail id, and RspMailList uses it
 * to choose between a full refresh and a reload. Opening a mail shows a cached detail at once or
 * requests it, then closes the list and shows the reader. Delete and collect replies adjust counts
 * and flags in the cache.
 */
using UnityEngine;

/// <summary>
/// Mail system: the list window, the reader, deletes and attachment claims (MailList 10045,
/// MailDetail 10046, MailDelete 10047, MailCollect 10048).
/// </summary>
public class MailManager : ISystem
{
    /// <summary>
    /// Null while the list window is closed; its close handler clears it.
    /// </summary>
    private MailUI mailUI;
    /// <summary>
    /// Null while no reader is open; its close handler clears it.
    /// </summary>
    private ReceiveMail revMail;
    private MailData mailData;

    /// <summary>
    /// The id the pending list request starts after; 0 is a fresh list from the first mail.
    /// </summary>
    private int fetchFromId;
    /// <summary>
    /// Ids of the last collect request, checked against the reply's failures and cleared after each
    /// reply.
    /// </summary>
    private int[] collectIds;

    public static MailManager Instance { get; private set; }

    public MailManager()
    {
        Instance = this;
    }

    public void Start()
    {
        mailData = new MailData();
        SocketClient.Instance.AddListener(new MailList_Resp(), new MsgDelegate(RspMailList));
        SocketClient.Instance.AddListener(new MailDetail_Resp(), new MsgDelegate(RspMailDetail));
        SocketClient.Instance.AddListener(new MailDelete_Resp(), new MsgDelegate(RspMailDelete));
        SocketClient.Instance.AddListener(new MailCollect_Resp(), new MsgDelegate(RspMailCollect));
    }

    public void ShutDown()
    {
        Instance = null;
    }

    /// <summary>
    /// Show(true) opens the list or returns the one already open. Show(false) closes it and returns
    /// null.
    /// </summary>
    [UICommandHandler("ShowMail")]
    public UIBase Show(bool flag)
    {
        if (!flag)
        {
            if (mailUI != null)
            {
                mailUI.Close();
                mailUI = null;
            }
            return null;
        }

        if (mailUI == null)
        {
            // The cache is cleared only when a new window is made, so each opening starts again
            // from the first mail.
            mailData.Clear();
            mailUI = UIBase.CreateUI<MailUI>("Prefabs/UI/MailUI");
            mailUI.OnUIClosed += OnMailUIClosed;
            mailUI.OnMailDetailClick += ReqMailDetail;
            mailUI.OnFetchMailListEvent += ReqMailList;
            mailUI.SetMailData(mailData);

            // With maxMailInPage 4, this asks for 12 mails starting from id 0.
            ReqMailList(0, mailData.maxMailInPage * 3);
        }
        return mailUI;
    }

    void OnMailUIClosed(UIBase ui)
    {
        mailUI = null;
    }

    void OnRevMailClosed(UIBase ui)
    {
        revMail = null;
    }

    public void SetDeleteNodeEnable(int id, bool enable)
    {
        if (mailUI != null)
        {
            mailUI.SetDeleteEnable(id, enable);
        }
    }

    public void ReqMailList(int id, int num)
    {
        // Only the latest request's id is kept; RspMailList reads it to pick the redraw.
        fetchFromId = id;
        MailList_Req req = new MailList_Req();
        req.id = id;
        req.num = num;
        SocketClient.Instance.Write(req);
    }

    void RspMailList(object msg)
    {
        MailList_Resp resp = msg as MailList_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        // AddMails appends ids it has not seen, replaces the heads of known ones, and recomputes
        // the page count from total.
        mailData.AddMails(resp.mails, resp.total);

        if (mailUI != null)
        {
            // A first list redraws from page 1; a page-down fetch shows the page after the tail.
            if (fetchFromId == 0)
            {
                mailData.curPage = 1;
                mailUI.RefreshMail();
            }
            else
            {
                mailUI.ReloadMail();
            }
        }
    }

    public void ReqMailDetail(int id)
    {
        // A detail already read opens without another request.
        if (mailData.mailDetailCache.ContainsKey(id))
        {
            ShowReceiveMail(id);
            return;
        }

        MailDetail_Req req = new MailDetail_Req();
        req.id = id;
        SocketClient.Instance.Write(req);
    }

    void RspMailDetail(object msg)
    {
        MailDetail_Resp resp = msg as MailDetail_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        // The head in the detail reply replaces the cached head.
        mailData.mailCache[resp.head.id] = resp.head;
        mailData.mailDetailCache[resp.head.id] = resp.detail;
        ShowReceiveMail(resp.head.id);
    }

    void ShowReceiveMail(int id)
    {
        // The list window closes before the reader opens, so the two are never shown together.
        Show(false);

        if (revMail != null)
        {
            // An open reader is closed and a new one is built for this mail.
            revMail.Close();
        }
        revMail = UIBase.CreateUI<ReceiveMail>("Prefabs/UI/UIRevMail");
        revMail.OnUIClosed += OnRevMailClosed;
        revMail.SetData(mailData, id);
    }

    public void ReqMailDelete(int id)
    {
        MailDelete_Req req = new MailDelete_Req();
        req.id = id;
        SocketClient.Instance.Write(req);
    }

    void RspMailDelete(object msg)
    {
        MailDelete_Resp resp = msg as MailDelete_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            // On failure, that mail's delete control is enabled again.
            SetDeleteNodeEnable(resp.id, true);
            return;
        }

        // The total is decremented locally: 9 mails become 8, and pages become (8 + 3) / 4 = 2.
        mailData.SetMailNum(mailData.mailNum - 1);
        // The view rebuilds its page from the list while the deleted id is still in it.
        if (mailUI != null)
        {
            mailUI.DeleteMail(resp.id);
        }
        // Removes the id from the list and from both caches after the view has used it.
        mailData.RemoveMail(resp.id);
    }

    public void ReqMailCollect(int[] ids)
    {
        // Kept until the reply arrives, to learn which of these mails succeeded.
        collectIds = ids;
        MailCollect_Req req = new MailCollect_Req();
        req.id = ids;
        SocketClient.Instance.Write(req);
    }

    void RspMailCollect(object msg)
    {
        MailCollect_Resp resp = msg as MailCollect_Resp;
        // On an error nothing is marked, but collectIds is still cleared below.
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
        }
        else if (collectIds != null)
        {
            // resp.id lists the mails that failed; the others have given up their attachments.
            foreach (int id in collectIds)
            {
                if (resp.id != null && System.Array.IndexOf(resp.id, id) >= 0)
                {
                    continue;
                }
                MailHead head;
                if (mailData.mailCache.TryGetValue(id, out head))
                {
                    // Marks the head as having no attachments, and the cached detail loses its
                    // items, so the reader shows none.
                    head.empty = true;
                }
                MailDetail detail;
                if (mailData.mailDetailCache.TryGetValue(id, out detail))
                {
                    detail.items = new MailItem[0];
                }
            }
        }
        collectIds = null;

        // Only a claim-all sends the list back to page 1. This reply does not reset isOneKeyRev.
        if (mailData.isOneKeyRev && mailUI != null)
        {
            mailData.curPage = 1;
            mailUI.RefreshMail();
        }
    }
}
