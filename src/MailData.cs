using System.Collections.Generic;

/// <summary>
/// Mail heads fetched so far, in server order in mailIdList, and the details read. Pages are
/// counted from 1 and hold maxMailInPage mails.
/// </summary>
public class MailData
{
    public int maxMailInPage = 4;
    /// <summary>
    /// Total on the server, from the last list reply.
    /// </summary>
    public int mailNum;
    public int curPage = 1;
    public int mailPages;

    public Dictionary<int, MailHead> mailCache = new Dictionary<int, MailHead>();
    public Dictionary<int, MailDetail> mailDetailCache = new Dictionary<int, MailDetail>();
    public List<int> mailIdList = new List<int>();

    /// <summary>
    /// Both indexed by MailHead.type: 普通，系统，财富，好友申请.
    /// </summary>
    public string[] typeColor = new string[] { "[ffffff]", "[ff0000]", "[ffd700]", "[00ff00]" };
    public string[] mailType = new string[] { "【普通】", "【系统】", "【财富】", "【好友】" };

    public Dictionary<int, Goods> goodsConfig;

    /// <summary>
    /// True while a claim-all is pending, false for a single mail's claim.
    /// </summary>
    public bool isOneKeyRev;

    public MailData()
    {
        goodsConfig = TableMgr.Instance.GetConfig<Goods>();
    }

    public void Clear()
    {
        mailNum = 0;
        curPage = 1;
        mailPages = 0;
        mailCache.Clear();
        mailIdList.Clear();
    }

    public void AddMails(MailHead[] mails, int total)
    {
        if (mails != null)
        {
            foreach (MailHead head in mails)
            {
                if (!mailCache.ContainsKey(head.id))
                {
                    mailIdList.Add(head.id);
                }
                mailCache[head.id] = head;
            }
        }
        SetMailNum(total);
    }

    public void RemoveMail(int id)
    {
        mailIdList.Remove(id);
        mailCache.Remove(id);
        mailDetailCache.Remove(id);
    }

    public void SetMailNum(int total)
    {
        mailNum = total;
        mailPages = (mailNum + maxMailInPage - 1) / maxMailInPage;
    }

    /// <summary>
    /// The full page before headId; with headId -1 (an empty page) the page curPage. Null when
    /// there is no full page there.
    /// </summary>
    public int[] GetUpPage(int headId)
    {
        int index = mailIdList.IndexOf(headId);
        int start = index < 0 ? (curPage - 1) * maxMailInPage : index - maxMailInPage;

        if (start < 0 || start + maxMailInPage > mailIdList.Count)
        {
            return null;
        }
        return mailIdList.GetRange(start, maxMailInPage).ToArray();
    }

    /// <summary>
    /// Up to maxMailInPage ids after tailId; fewer when the rest has not been fetched yet.
    /// </summary>
    public int[] GetDnPage(int tailId)
    {
        int start = mailIdList.IndexOf(tailId) + 1;
        int count = System.Math.Min(maxMailInPage, mailIdList.Count - start);

        if (start <= 0 || count <= 0)
        {
            return new int[0];
        }
        return mailIdList.GetRange(start, count).ToArray();
    }

    /// <summary>
    /// The id after tailId, or 0 when there is none.
    /// </summary>
    public int GetNextMailId(int tailId)
    {
        int index = mailIdList.IndexOf(tailId);

        if (index < 0 || index + 1 >= mailIdList.Count)
        {
            return 0;
        }
        return mailIdList[index + 1];
    }
}
