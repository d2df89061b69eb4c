/*
 * Shows a single received mail. SetData must supply the MailData and mail id before Start calls
 * InitUI. InitUI reads the header from mailCache and stops before filling any text when
 * mailDetailCache has no entry for the id. It writes the colored type, sender, date, title and
 * body, then instantiates each attachment from itemobj under the itemNode at the same index.
 * OnRevItem disables the receive button and asks MailManager to collect this one mail; OnRevClose
 * closes the view and shows the mail list again.
 */
using System.Text;
using UnityEngine;

public class ReceiveMail : UIBase
{
    #region Public Field
    public UILabel type;
    public UILabel from;
    public UILabel time;
    public UILabel title;
    public UILabel content;
    public Transform[] itemNode;
    public GameObject itemobj;
    public GameObject revButton;
    private MailData mailData;
    #endregion

    private int id;


    void Start()
    {
        base.Start();
        InitUI();
    }

    /// <summary>
    /// Must be called before Start, because InitUI reads both values.
    /// </summary>
    public void SetData(MailData data, int mailId)
    {
        mailData = data;
        id = mailId;
    }

    private void InitUI()
    {
        revButton.SetActive(true);
        MailHead mHead = mailData.mailCache[id]; MailDetail mDetail;
        if (!mailData.mailDetailCache.TryGetValue(id, out mDetail))
        {
            return;
        }

        StringBuilder sb = new StringBuilder();
        int t = mHead.type;
        // stime is Unix time, and only the date part is displayed.
        var t2 = UnixTime.UnixTimeToDateTime(mHead.stime);

        sb.Append(mailData.typeColor[t]);
        sb.Append(mailData.mailType[t]);
        sb.Append("[-]");
        type.text = sb.ToString();
        title.text = mHead.title;
        from.text = mHead.fname;
        time.text = t2.ToString("yyyy-MM-dd ");
        content.text = mDetail.content;
        

        // Attachment i always goes under itemNode[i]. Attachments with no goods config entry are
        // skipped but keep their index, which leaves that node empty.
        for (int i = 0, count = mDetail.items.Length; i < count; i++)
        {
            var item = mDetail.items[i];
            var goodId = item.goodId;
            var num = item.num;
            var good = mailData.goodsConfig.GetMapValue(goodId);
            if (good == null)
            {
                continue;
            }
            var mSb = new StringBuilder();
            var go = Instantiate(itemobj) as GameObject;
            var goTran = go.transform;
            var sj = goTran.GetComponent<ItemBar>();
            int quality = good.quality;
            var name = good.name;
            var icon = good.icon;
            SetUITexIcon(sj.txtIcon, icon);
            sj.num.text = num.ToString();
            sj.back.color = QualityColor.GetEquipColor((QualityItem)quality);
            mSb.Append(QualityColor.colors[quality]);
            mSb.Append(name);
            mSb.Append("[-]");
            sj.itemname.text = mSb.ToString();
            NGUITools.SetActive(sj.iconLock.gameObject, item.bind);
            UnGfx.Attach(itemNode[i], goTran);
        }
    }

    void OnRevClose()
    {
        Close();
        MailManager.Instance.Show(true);
    }

    void OnRevItem()
    {
        // The collider is turned off before the checks, so the button stays disabled even when
        // there is nothing to collect.
        var collider = revButton.GetComponent<BoxCollider>();
        collider.enabled = false;

        MailDetail mDetail;
        if (!mailData.mailDetailCache.TryGetValue(id, out mDetail)
            || mDetail.items == null || mDetail.items.Length == 0)
        {
            return;
        }
        // Cleared before requesting collection for the single id in the list.
        mailData.isOneKeyRev = false;
        int[] list = new int[] { id };
        MailManager.Instance.ReqMailCollect(list);
    }
}
