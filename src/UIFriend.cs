/*
 * Drives a four-tab friends panel covering own friends, suggested friends, workers and a
 * blacklist. Each tab's rows are FriendItem objects spawned from the friendpool pool, filled from
 * friendData and attached to fixed slot transforms. curNodelist and buttonsMap track the rows of
 * the visible tab, so ClearCurNode can return them and later calls can update a row by fuin. Most
 * action handlers disable the pressed control and then raise one of the public delegates, which
 * are invoked without null checks and so must be assigned before their handler runs. RefreshUI
 * only rebuilds the current tab, so data for a hidden tab is ignored until that tab is opened.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// A pair of objects for one tab button; SetTableButtonVisible shows press for the selected tab and
/// unpress for the others.
/// </summary>
[Serializable]
public class FTabButton
{
    public GameObject unpress;
    public GameObject press;
}

/// <summary>
/// Paging button state: press is shown and the collider enabled when paging is allowed, and unpress
/// is shown otherwise.
/// </summary>
[Serializable]
public class FPageButton
{
    public GameObject press;
    public GameObject unpress;
    public BoxCollider boxCollider;
}

public class UIFriend : UIBase
{
    /// <summary>
    /// Callbacks raised by the panel; the panel itself only reads friendData and leaves the work
    /// behind each action to whoever assigns these.
    /// </summary>
    public delegate void StartFetch();
    public delegate void AddFriendUI();
    public delegate void ArrestFriend(uint fuin);
    public delegate void GetOwnerInfo(uint fuin);
    public delegate void SuggestFriend();
    public delegate void AddFriend(uint fuin,string fname);
    public delegate void FetchFriend(int page);
    public delegate void FetchBlack(int page);
    public delegate void CollectSlave(uint fuin);
    public delegate void CloseFriendUITip();
    public delegate void CloseBlackListUITip();

    /// <summary>
    /// Slot transforms that rows attach to, indexed by row position. friendNode is shared by the
    /// own-friend, suggestion and blacklist tabs.
    /// </summary>
    public Transform[] friendNode;
    public Transform[] workNode;
    /// <summary>
    /// Indexed by (int)FTabType, as is tabViewFrame; pageButtons is indexed by (int)FPageType.
    /// </summary>
    public FTabButton[] tabButton;
    public FPageButton[] pageButtons;
    public GameObject[] tabViewFrame;
    //好友刷新
    public GameObject sgpress;
    public GameObject sgunpress;
    public BoxCollider sgCollider;

    public UILabel lbfriendPage;
    public UILabel lbblackPage;

    public Transform friendItem;
    public FriendData friendData;
    private SpawnPool friendPool;

    /// <summary>
    /// Index of the visible tab; it starts on own friends to match InitUI.
    /// </summary>
    private int curTabindex = (int)FTabType.F_OWNFRIEND;

    private List<Transform> curNodelist = new List<Transform>();
    /// <summary>
    /// Rows of the visible tab keyed by fuin. Dictionary.Add throws on a duplicate key, so each
    /// list shown must hold distinct fuins.
    /// </summary>
    private Dictionary<uint, FriendItem> buttonsMap = new Dictionary<uint, FriendItem>();

    public StartFetch OnStartFetch = null;
    public AddFriendUI OnAddFriendUI = null;
    public ArrestFriend OnArrestFriendPk = null;
    public GetOwnerInfo OnGetOwnerInfo = null;
    public SuggestFriend OnFetchSgFriend = null;
    public AddFriend OnAddFriend = null;
    public FetchFriend OnFetchFriend = null;
    public FetchBlack OnFetchBlack = null;
    public CollectSlave OnCollectSlave = null;
    public CloseFriendUITip OnCloseFriendUITip = null;
    public CloseBlackListUITip OnCloseBlackListUITip = null;
    
    void Start()
    {
         base.Start();

        // Without the pool no rows can be spawned, so setup stops here and OnStartFetch is never
        // raised.
        if(!PoolManager.Pools.TryGetValue("friendpool", out friendPool))
        {
            Debugger.LogError("can't find the mailPool!");
            return;
        }

        InitUI();

        // Invoked without a null check, so it must be assigned before Start runs.
        OnStartFetch();
    }

    private void InitUI()
    {
        SetUI(FTabType.F_OWNFRIEND, true);
        SetUI(FTabType.F_RECOMDFRIEND, false);
        SetUI(FTabType.F_WORK, false);
        SetUI(FTabType.F_BLACKLIST, false);
    }

    void OnTableClick(int id)
    {
        // Clicking the tab that is already open does nothing, so its rows are not rebuilt.
        if (curTabindex == id)
        {
            return;
        }

        FTabType oldTab = (FTabType)curTabindex;
        FTabType newTab = (FTabType)id;

        // Leaving the own-friend or blacklist tab closes that tab's popup tip.
        if (oldTab == FTabType.F_OWNFRIEND)
        {
            OnCloseFriendUITip();
        }
        else if (oldTab == FTabType.F_BLACKLIST)
        {
            OnCloseBlackListUITip();
        }

        SetUI(oldTab, false);
        SetUI(newTab, true);

        // curTabindex must be updated before RefreshUI, which ignores any tab that is not current.
        curTabindex = id;
        RefreshUI((FTabType)curTabindex);
    }

    void SetTableButtonVisible(FTabType ntype, bool bshow)
    {
        int id = (int)ntype;
        NGUITools.SetActive(tabButton[id].press, bshow);
        NGUITools.SetActive(tabButton[id].unpress, !bshow);
    }

    void SetTabViewVisible(FTabType ntype, bool bshow)
    {
        int id = (int)ntype;
        NGUITools.SetActive(tabViewFrame[id], bshow);
    }

    private void SetUI(FTabType curTab, bool bshow)
    {
        SetTableButtonVisible(curTab, bshow);
        SetTabViewVisible(curTab, bshow);
    }

    public void RefreshCurUI()
    {
        FTabType curTab = (FTabType)curTabindex;
        RefreshUI(curTab);
    }

    public void RefreshUI(FTabType ntype)
    {
        FTabType curTab = (FTabType)curTabindex;
        // Requests for a hidden tab are dropped; switching to that tab later calls RefreshUI
        // again.
        if (curTab != ntype)
        {
            return;
        }

        // Earlier rows go back to the pool before the loader runs. The suggestion loader depends
        // on this because it does not clear rows itself.
        ClearCurNode();

        switch (ntype)
        {
            case FTabType.F_WORK:
                LoadWorker();
                break;
            case FTabType.F_OWNFRIEND:
                LoadFriend();
                break;
            case FTabType.F_BLACKLIST:
                LoadBlack();
                break;
            case FTabType.F_RECOMDFRIEND:
                LoadSuggestFirned();
                break;
        }
    }

    /// <summary>
    /// A hidden button keeps its press and unpress state untouched. A shown button displays press
    /// and takes clicks when enable is true, and shows unpress with its collider off when enable is
    /// false.
    /// </summary>
    public void SetFIButtonEnable(FriendItemButton button,bool bshow,bool enable)
    {
        if (!bshow)
        {
            NGUITools.SetActive(button.parent, false);
        }
        else
        {
            NGUITools.SetActive(button.parent, true);
            NGUITools.SetActive(button.press,enable);
            NGUITools.SetActive(button.unpress, !enable);
            button.collider.enabled=enable;
        }
    }

    private void LoadFriend()
    {
        ClearCurNode();

        StringBuilder sb = new StringBuilder();
        int ncount = friendData.friendlist.Count;
        // At most eight rows are shown, so friendNode needs at least that many slots.
        ncount = Math.Min(ncount, 8);
        for (int i = 0; i < ncount; ++i)
        {
            Transform f = friendPool.Spawn(friendItem);
            FriendItem fItem = f.GetComponent<FriendItem>();
            NGUITools.SetActive(fItem.lbtips,false);
            FriendInfo finfo = friendData.friendlist[i];
            // The label is a nation colour tag, the name, [-] to end the colour, then level and
            // battle power on their own lines. The builder is reused across rows and emptied with
            // Length = 0 at the end of each pass.
            sb.Append(QualityColor.nationColor[finfo.nation]);
            sb.Append(finfo.fname);
            sb.Append("[-]\nlv");
            sb.Append(finfo.level.ToString());
            sb.Append("\n战力");
            sb.Append(finfo.battle.ToString());
            fItem.lbinfo.text = sb.ToString();
            string icon = friendData.resTable[finfo.res].icon;
            SetUITexIcon(fItem.playerIcon, icon);
            int flag = (int)finfo.flag;

            // Status 1 shows the portrait in colour; any other status greys it.
            fItem.playerIcon.shader = finfo.status == 1 ? Shader.Find("Unlit/Transparent Colored") : Shader.Find("Unlit/Transparent Gray");

            // Clicking the row calls OnClickFriend with this fuin through the proxy's target and
            // function name.
            UIButtonUIntProxy btnmsg = fItem.btnMsg;
            btnmsg.data = finfo.fuin;
            btnmsg.target = this.gameObject;
            btnmsg.functionName = "OnClickFriend";
            FriendItemButton[] buttons = fItem.buttons;
            SetFIButtonEnable(buttons[(int)FriendButtonType.F_ADD], false, false);
            SetFIButtonEnable(buttons[(int)FriendButtonType.F_COLLECT], false, false);
            // The flag picks the single action: F_FRIEND offers arrest, F_MASTER offers save, and
            // F_NOLOGIN and F_REST show a status marker instead.
            if (flag == (int)FriendFlag.F_FRIEND)
            {
                SetFIButtonEnable(buttons[(int)FriendButtonType.F_ARREST], true, true);
                SetFIButtonEnable(buttons[(int)FriendButtonType.F_SAVE], false, false);
                NGUITools.SetActive(fItem.nologin,false);
                NGUITools.SetActive(fItem.rest,false);
                buttons[(int)FriendButtonType.F_ARREST].btnMsg.target = this.gameObject;
                buttons[(int)FriendButtonType.F_ARREST].btnMsg.data = finfo.fuin;
            }
            else if (flag == (int)FriendFlag.F_MASTER)
            {
                SetFIButtonEnable(buttons[(int)FriendButtonType.F_ARREST], false, false);
                SetFIButtonEnable(buttons[(int)FriendButtonType.F_SAVE], true, true);
                NGUITools.SetActive(fItem.nologin, false);
                NGUITools.SetActive(fItem.rest, false);
                buttons[(int)FriendButtonType.F_SAVE].btnMsg.target = this.gameObject;
                buttons[(int)FriendButtonType.F_SAVE].btnMsg.data = finfo.fuin;
            }
            else if (flag == (int)FriendFlag.F_NOLOGIN)
            {
                SetFIButtonEnable(buttons[(int)FriendButtonType.F_ARREST], false, false);
                SetFIButtonEnable(buttons[(int)FriendButtonType.F_SAVE], false, false);
                NGUITools.SetActive(fItem.nologin, true);
                NGUITools.SetActive(fItem.rest, false);
            }
            else if (flag == (int)FriendFlag.F_REST)
            {
                SetFIButtonEnable(buttons[(int)FriendButtonType.F_ARREST], false, false);
                SetFIButtonEnable(buttons[(int)FriendButtonType.F_SAVE], false, false);
                NGUITools.SetActive(fItem.nologin, false);
                NGUITools.SetActive(fItem.rest, true);
            }

            sb.Length = 0;
            curNodelist.Add(f);
            buttonsMap.Add(finfo.fuin,fItem);
            NGUITools.MaskAsChanaged(f.gameObject);
            friendNode[i].Attach(f);
        }

        // curFriendPage is zero-based while the label shows it one-based, so page 0 of 3 reads
        // 1/3. With no pages, the page is reset to 0 and the label reads 0/0.
        if (friendData.firendPages == 0)
        {
            friendData.curFriendPage = 0;
            lbfriendPage.text = "0/0";
        }
        else
        {
            string strcount = string.Format("{0}/{1}", friendData.curFriendPage+1, friendData.firendPages);
            lbfriendPage.text = strcount;
        }

        SetFriendPageButton();
    }

    private void LoadWorker()
    {
        ClearCurNode();

        StringBuilder sb = new StringBuilder();
        // The row count is limited by both the slot count and the data.
        int ncount = Math.Min(workNode.Length, friendData.worklist.Count);

        for (int i = 0; i < ncount; ++i)
        {
            Transform f = friendPool.Spawn(friendItem);
            FriendItem fItem = f.GetComponent<FriendItem>();
            NGUITools.SetActive(fItem.lbtips,false);
            WorkInfo finfo = friendData.worklist[i];
            sb.Append(QualityColor.nationColor[finfo.nation]);
            sb.Append(finfo.fname);
            sb.Append("[-]\nlv");
            sb.Append(finfo.level.ToString());
            sb.Append("\n战力");
            sb.Append(finfo.battle.ToString());
            fItem.lbinfo.text = sb.ToString();
            string icon = friendData.resTable[finfo.res].icon;
            SetUITexIcon(fItem.playerIcon, icon);
            fItem.playerIcon.shader = Shader.Find("Unlit/Transparent Colored");
            UIButtonUIntProxy btnmsg = fItem.btnMsg;
            // The row does nothing when clicked: the proxy's target and function are cleared
            // because a pooled row may still hold wiring from the friend tab.
            btnmsg.data = 0;
            btnmsg.target = null;
            btnmsg.functionName = string.Empty;
            FriendItemButton[] buttons = fItem.buttons;
            SetFIButtonEnable(buttons[(int)FriendButtonType.F_ADD], false, false);
            SetFIButtonEnable(buttons[(int)FriendButtonType.F_ARREST], false, false);
            SetFIButtonEnable(buttons[(int)FriendButtonType.F_SAVE], false, false);
            SetFIButtonEnable(buttons[(int)FriendButtonType.F_COLLECT], true, true);
            buttons[(int)FriendButtonType.F_COLLECT].btnMsg.target = this.gameObject;
            buttons[(int)FriendButtonType.F_COLLECT].btnMsg.data = finfo.fuin;
            NGUITools.SetActive(fItem.nologin, false);
            NGUITools.SetActive(fItem.rest, false);
            NGUITools.SetActive(fItem.lbtips,true);
            // A negative remaining time shows as 00:00:00; OnCollect allows collecting once btime
            // is at most 0.
            if (finfo.btime < 0)
            {
                fItem.lbtime.text = "00:00:00";
            }
            else
            {
                fItem.lbtime.text = UnixTime.ConvertoStringTime(finfo.btime);
            }
            
            buttons[(int)FriendButtonType.F_SAVE].btnMsg.target = this.gameObject;
            sb.Length = 0;
            curNodelist.Add(f);
            buttonsMap.Add(finfo.fuin, fItem);
            NGUITools.MaskAsChanaged(f.gameObject);
            workNode[i].Attach(f);
        }
    }

    private void LoadSuggestFirned()
    {
        StringBuilder sb = new StringBuilder();
        // This loop has no slot limit, so sgfirendlist must not outnumber friendNode.
        for (int i = 0; i < friendData.sgfirendlist.Count;++i )
        {
            Transform f = friendPool.Spawn(friendItem);
            FriendItem fItem = f.GetComponent<FriendItem>();
            NGUITools.SetActive(fItem.lbtips, false);
            SuggestFriendInfo info = friendData.sgfirendlist[i];
            sb.Append(QualityColor.nationColor[info.nation]);
            sb.Append(info.fname);
            sb.Append("[-]\nlv");
            sb.Append(info.level.ToString());
            sb.Append("\n战力");
            sb.Append(info.battle.ToString());
            fItem.lbinfo.text = sb.ToString();
            string icon = friendData.resTable[info.res].icon;
            SetUITexIcon(fItem.playerIcon, icon);
            fItem.playerIcon.shader = Shader.Find("Unlit/Transparent Colored");
            UIButtonUIntProxy btnmsg = fItem.btnMsg;
            btnmsg.data = 0;
            btnmsg.target = null;
            btnmsg.functionName = string.Empty;
            FriendItemButton[] buttons = fItem.buttons;
            SetFIButtonEnable(buttons[(int)FriendButtonType.F_ARREST], false, false);
            SetFIButtonEnable(buttons[(int)FriendButtonType.F_SAVE], false, false);
            SetFIButtonEnable(buttons[(int)FriendButtonType.F_ADD], true, true);
            SetFIButtonEnable(buttons[(int)FriendButtonType.F_COLLECT], false, false);
            NGUITools.SetActive(fItem.nologin, false);
            NGUITools.SetActive(fItem.rest, false);
            NGUITools.SetActive(fItem.lbtips, false);
            // A suggested player already found in allfiendList keeps the add button visible but
            // disabled.
            FriendInfo finfo = friendData.allfiendList.Find(delegate(FriendInfo p) { return p.fuin == info.fuin; });
            if (finfo!=null)
            {
                SetFIButtonEnable(buttons[(int)FriendButtonType.F_ADD], true, false);
            }
            else
            {
                SetFIButtonEnable(buttons[(int)FriendButtonType.F_ADD], true, true);
            }
            buttons[(int)FriendButtonType.F_ADD].btnMsg.target = this.gameObject;
            buttons[(int)FriendButtonType.F_ADD].btnMsg.data = info.fuin;
            sb.Length = 0;
            buttonsMap.Add(info.fuin,fItem);
            curNodelist.Add(f);
            NGUITools.MaskAsChanaged(f.gameObject);
            friendNode[i].Attach(f);
        }
    }

    /// <summary>
    /// Searches friendlist by fuin and opens the friend tip with that name; an unknown fuin does
    /// nothing.
    /// </summary>
    public void OnClickFriend(uint fuin)
    {
        FriendInfo finfo = friendData.friendlist.Find(delegate(FriendInfo p) { return p.fuin == fuin; });
        if (finfo != null)
        {
            FriendManager.Instance.ShowFriendUITip(fuin,finfo.fname);
        }
    }

    public void OnClickBlack(uint fuin)
    {
        FriendInfo finfo = friendData.blacklist.Find(delegate(FriendInfo p) { return p.fuin == fuin; });
        if (finfo != null)
        {
            FriendManager.Instance.ShowBlackUITip(fuin, finfo.fname);
        }
    }

    public void LoadBlack()
    {
        ClearCurNode();
        // curblackPage is one-based. An empty list, or a page at or below 0, disables both page
        // buttons, resets the page to 1 and shows 0/0, leaving the tab empty.
        if (friendData.curblackPage <= 0 || friendData.totalblack == 0)
        {
            SetButtonEnable(FPageType.W_DN, false);
            SetButtonEnable(FPageType.W_UP, false);
            friendData.curblackPage = 1;
            lbblackPage.text = "0/0";
            return;
        }

        // blackPageData must hold an entry for the current page. Rows are not capped here, so a
        // page must fit in friendNode.
        List<FriendInfo> list = friendData.blackPageData[friendData.curblackPage];
        int ncount = list.Count;

        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < ncount; ++i)
        {
            Transform f = friendPool.Spawn(friendItem);
            FriendItem fItem = f.GetComponent<FriendItem>();
            NGUITools.SetActive(fItem.lbtips, false);
            FriendInfo finfo = list[i];
            sb.Append(QualityColor.nationColor[finfo.nation]);
            sb.Append(finfo.fname);
            sb.Append("[-]\nlv");
            sb.Append(finfo.level.ToString());
            sb.Append("\n战力");
            sb.Append(finfo.battle.ToString());
            fItem.lbinfo.text = sb.ToString();
            ActorResource res = friendData.resTable.GetMapValue(finfo.res);
            string icon = res.icon;
            SetUITexIcon(fItem.playerIcon, icon);
            fItem.playerIcon.shader = finfo.status == 1 ? Shader.Find("Unlit/Transparent Colored") : Shader.Find("Unlit/Transparent Gray");
            sb.Length = 0;
            UIButtonUIntProxy btnMsg = fItem.btnMsg;
            btnMsg.data = finfo.fuin;
            btnMsg.target = this.gameObject;
            // Clicking a blacklist row calls OnClickBlack, which opens the blacklist tip for that
            // fuin.
            btnMsg.functionName = "OnClickBlack";
            FriendItemButton[] buttons = fItem.buttons;
            SetFIButtonEnable(buttons[(int)FriendButtonType.F_ADD], false, false);
            SetFIButtonEnable(buttons[(int)FriendButtonType.F_COLLECT],false,false);
            SetFIButtonEnable(buttons[(int)FriendButtonType.F_ARREST], false, false);
            SetFIButtonEnable(buttons[(int)FriendButtonType.F_SAVE], false, false);
            NGUITools.SetActive(fItem.nologin, false);
            NGUITools.SetActive(fItem.rest, false);
            NGUITools.SetActive(fItem.lbtips, false);
            buttonsMap.Add(finfo.fuin, fItem);
            curNodelist.Add(f);
            NGUITools.MaskAsChanaged(f.gameObject);
            friendNode[i].Attach(f);
        }

        string pagestr = string.Format("{0}/{1}", friendData.curblackPage, friendData.blackPages);
        lbblackPage.text = pagestr;
        SetBlackPageButton();
    }

    private void ClearCurNode()
    {
        // Every loader fills curNodelist and buttonsMap together, so an empty node list means
        // there is nothing to clear.
        if (curNodelist.Count == 0)
        {
            return;
        }

        foreach(Transform f in curNodelist)
        {
            friendPool.Despawn(f);
        }
        buttonsMap.Clear();
        curNodelist.Clear();
    }

    public void ShowAddFriendUI()
    {
        OnAddFriendUI();
    }

    public void OnChanged()
    {
        SetSgChangeButtonEnable(false);
        OnFetchSgFriend();
    }

    /// <summary>
    /// Disabling the add button before raising OnAddFriend keeps it from being pressed again; the
    /// name is passed as empty.
    /// </summary>
    private void AddSuggestFriend(uint fuin)
    {
        SetFIButton(fuin, FriendButtonType.F_ADD, true, false);
        OnAddFriend(fuin, string.Empty);
    }

    public void OnArrestFriend(uint fuin)
    {
        // Without canArrest nothing happens and the button stays enabled.
        if (friendData.canArrest)
        {
            SetFIButton(fuin, FriendButtonType.F_ARREST, true, false);
            OnArrestFriendPk(fuin);
        }
    }

    public void OnSaveFriend(uint fuin)
    {
        SetFIButton(fuin, FriendButtonType.F_SAVE, true, false);
        OnGetOwnerInfo(fuin);
    }

    public void OnCollect(uint fuin)
    {
        WorkInfo flist = friendData.worklist.Find(delegate(WorkInfo p) { return p.fuin == fuin; });
        if (flist == null)
        {
            return;
        }
        // While work is still running (btime above 0), only a message box is shown; no callback is
        // raised and the button stays enabled.
        if (flist.btime > 0)
        {
            MessageBox box = MessageBox.Create(MsgBoxBtn.Single);
            box.Text = "打工时间未结束,不能收获";
            return;
        }
        SetFIButton(fuin, FriendButtonType.F_COLLECT, true, false);
        OnCollectSlave(fuin);
    }

    /// <summary>
    /// Affects only rows of the visible tab, since buttonsMap is cleared along with them; an
    /// unknown fuin does nothing.
    /// </summary>
    public void SetFIButton(uint fuin,FriendButtonType ntype,bool bshow,bool enable)
    {
        FriendItem item;
        if (buttonsMap.TryGetValue(fuin, out item))
        {
            int id = (int)ntype;
            SetFIButtonEnable(item.buttons[id], bshow, enable);
        }
    }

    /// <summary>
    /// Updates the countdown label of a visible worker row; a zero or negative time shows 00:00:00,
    /// and fuins not on screen are ignored.
    /// </summary>
    public void SetWorkerTime(uint fuin,int time)
    {
        if (buttonsMap.Count == 0)
        {
            return;
        }
        FriendItem item;
        if (buttonsMap.TryGetValue(fuin, out item))
        {
            if (time <= 0)
            {
                item.lbtime.text = "00:00:00";
            }
            else
            {
                item.lbtime.text = UnixTime.ConvertoStringTime(time);
            }
        }
    }

    public void OnFriendPgUp()
    {
        SetButtonEnable(FPageType.F_UP, false);
        // Wraps from the first page to the last, so with 3 pages, page 0 goes to 2. The button
        // stays disabled until SetFriendPageButton runs, which LoadFriend does.
        friendData.curFriendPage = friendData.curFriendPage <= 0 ? friendData.firendPages - 1 : friendData.curFriendPage -= 1;
        OnFetchFriend(friendData.curFriendPage);
    }

    public void OnFriendPgDn()
    {
        SetButtonEnable(FPageType.F_DN, false);
        // Wraps from the last page to the first, so with 3 pages, page 2 goes to 0.
        friendData.curFriendPage = (friendData.curFriendPage +1) >= friendData.firendPages ? 0 : friendData.curFriendPage +=1;
        OnFetchFriend(friendData.curFriendPage);
    }

    public void OnBlacklistUp()
    {
        SetButtonEnable(FPageType.W_UP, false);
        // Blacklist pages are one-based, so with 4 pages, page 1 wraps to 4. LoadBlack redraws
        // directly and re-enables the buttons through SetBlackPageButton.
        friendData.curblackPage = friendData.curblackPage <= 1 ? friendData.blackPages : friendData.curblackPage -= 1;
        LoadBlack();
    }

    public void OnBlacklistDn()
    {
        SetButtonEnable(FPageType.W_DN, false);
        // With 4 pages, page 4 wraps to 1.
        friendData.curblackPage = friendData.curblackPage >= friendData.blackPages ? 1 : friendData.curblackPage += 1;
        LoadBlack();
    }
    
    private void SetButtonEnable(FPageType ntype, bool benable)
    {
        int id = (int)ntype;
        NGUITools.SetActive(pageButtons[id].press, benable);
        NGUITools.SetActive(pageButtons[id].unpress, !benable);
        pageButtons[id].boxCollider.enabled = benable;
    }

    // 换一批
    public void SetSgChangeButtonEnable(bool benable)
    {
        // OnChanged disables this before requesting a new batch; nothing in this class enables it
        // again.
        sgCollider.enabled = benable;
        NGUITools.SetActive(sgpress, benable);
        NGUITools.SetActive(sgunpress, !benable);
    }

    public void SetFriendPageButton()
    {
        // With zero or one page, both paging buttons are disabled; otherwise both are enabled,
        // since paging wraps around.
        if (friendData.firendPages == 1 || friendData.firendPages == 0)
        {
            SetButtonEnable(FPageType.F_DN, false);
            SetButtonEnable(FPageType.F_UP, false);
        }
        else
        {
            SetButtonEnable(FPageType.F_DN, true);
            SetButtonEnable(FPageType.F_UP, true);
        }
    }

    public void SetBlackPageButton()
    {
        if (friendData.blackPages == 1 || friendData.blackPages == 0)
        {
            SetButtonEnable(FPageType.W_DN, false);
            SetButtonEnable(FPageType.W_UP, false);
        }
        else
        {
            SetButtonEnable(FPageType.W_DN, true);
            SetButtonEnable(FPageType.W_UP, true);
        }
    }
}
