/*
 * Keeps the client's friend, blacklist, worker and suggested-friend state and drives it from
 * server messages. FriendData is a plain store: FriendManager's response handlers fill or edit its
 * lists, and they recompute its page counters after each change to totalfriend or totalblack.
 * FriendManager registers one listener per response type in Start and sends the matching requests
 * from UI events or the SendOffEvent. On each reply it updates FriendData first, then refreshes
 * whichever popups are open. Arrest and save replies can come in parts: combat entries pile up in
 * pkData until a reply marks the end, which launches the battle, and OnHudCreate reopens the
 * friend window when the regional map comes back.
 */
using System.Collections.Generic;
using UnityEngine;
public class FriendData
{
    /// <summary>
    /// Caps checked on the client before a request is sent: maxFriend against totalfriend in
    /// ReqAddFriend, maxWorker against worklist.Count in ReqArrestFriend, and maxBlack against
    /// blacklist.Count in ReqAddBlackList.
    /// </summary>
    public  const  int maxFriend = 40;
    public  const  int maxWorker = 6;
    public  const  int maxBlack = 20;
    /// <summary>
    /// Entries per page, used by CalcFriendPage and CaclBlackPage; CalcBlackPageData splits the
    /// blacklist with a literal 8 of its own.
    /// </summary>
    public const int friendPageNum = 8;
    public const int blackPageNum = 8;
  
    public int friendtotal;
    public Dictionary<int, ActorResource> resTable;
    public PKData pkData;

    /// <summary>
    /// Number of friend pages, a rounded-up division of totalfriend by friendPageNum; it is zero
    /// only when there are no friends, which SetFriend relies on.
    /// </summary>
    public int firendPages;
    /// <summary>
    /// Zero-based index of the friend page loaded into friendlist; SetFriend multiplies it by
    /// friendPageNum to count the entries up to this page and may step it back by one.
    /// </summary>
    public int curFriendPage;

    /// <summary>
    /// Number of blacklist pages, rewritten by CalcBlackPageData; RspDeleteBlacklist compares it
    /// before and after a removal.
    /// </summary>
    public int blackPages; 

    /// <summary>
    /// Server-reported counts, copied from fetch replies and then moved by one on each successful
    /// add or delete, so the page math follows without a refetch.
    /// </summary>
    public int totalfriend;
    public int totalblack;

    /// <summary>
    /// Holds only the currently loaded page of friends, newest insert first; each paged fetch
    /// clears and refills it.
    /// </summary>
    public List<FriendInfo> friendlist = new List<FriendInfo>();

    public List<FriendInfo> blacklist = new List<FriendInfo>();

    /// <summary>
    /// Friends currently working; the worker timer counts each entry's btime down once per tick.
    /// </summary>
    public List<WorkInfo> worklist = new List<WorkInfo>();

    public List<SuggestFriendInfo> sgfirendlist = new List<SuggestFriendInfo>();

    /// <summary>
    /// Every friend, filled by the page -1 fetch and kept in step by AddFriend and RemoveFriend, so
    /// lookups are not limited to the loaded page.
    /// </summary>
    public List<FriendInfo> allfiendList = new List<FriendInfo>();

    /// <summary>
    /// Blacklist slices keyed by page number starting at 1, rebuilt from blacklist by
    /// CalcBlackPageData.
    /// </summary>
    public Dictionary<int,List<FriendInfo>> blackPageData = new Dictionary<int, List<FriendInfo>>();
    /// <summary>
    /// One-based, unlike curFriendPage, because blackPageData keys start at 1.
    /// </summary>
    public int curblackPage = 1;

    /// <summary>
    /// Lowered while an arrest or save is in flight and set back when its reply fails or reaches
    /// its final part.
    /// </summary>
    public bool canArrest = true;
    public bool canSave = true;

    public FriendData()
    {
        // pkData collects combat entries between an arrest or save request and the battle start.
        pkData = new PKData();
        resTable = TableMgr.Instance.GetConfig<ActorResource>();    
    }
    

    public FriendInfo GetFriendInfo(uint fuin)
    {
        // Searches only the loaded page, so a friend on another page gives null.
        return friendlist.Find(p => p.fuin == fuin);
    }

    /// <summary>
    /// Adds the entry to allfiendList if missing and to the front of friendlist if missing. Because
    /// of Insert(0), a fetched page ends up in reverse order of the reply, and a newly added friend
    /// shows at the top.
    /// </summary>
    public void AddFriend(FriendInfo info)
    {

        FriendInfo finfo = friendlist.Find(p => p.fuin == info.fuin);

        //所有好友列表  用于查找使用
        FriendInfo allFinfo = allfiendList.Find(p => p.fuin == info.fuin);
        if (allFinfo == null)
        {
            allfiendList.Add(info);
        }

        if (finfo == null)
        {
            friendlist.Insert(0, info);
        }
        else
        {
            Debugger.LogWarning("fuin:{0} is already exist in friendlist",  info.fuin);
        }
    }

    /// <summary>
    /// Returns true only when the friend was on the loaded page; only then is the entry also
    /// dropped from allfiendList. Callers use the result to decide whether to decrement
    /// totalfriend.
    /// </summary>
    public bool RemoveFriend(uint fuin)
    {

        if (friendlist.Count == 0)
        {
            return false;
        }

        FriendInfo info = friendlist.Find(p => p.fuin == fuin);
        if (info != null)
        {
            friendlist.Remove(info);
            allfiendList.RemoveAll(p => p.fuin == fuin);
            return true;
        }
        return false;
    }

    public void ClearFriend()
    {
        friendlist.Clear();
    }
    /// <summary>
    /// Appends, so the blacklist keeps the order it was filled in; a duplicate fuin is logged and
    /// skipped.
    /// </summary>
    public void AddBlackList(FriendInfo info)
    {
        FriendInfo binfo = blacklist.Find(p => p.fuin == info.fuin);
        if (binfo == null)
        {
            blacklist.Add(info);
        }
        else
        {
            Debugger.LogWarning("fuin:{0} is already exist in blacklist", info.fuin);
        }
    }
    public bool RemoveBlack(uint fuin)
    {
        if (blacklist.Count == 0)
        {
            return false;
        }

        FriendInfo info = blacklist.Find(p => p.fuin == fuin);
        if (info != null)
        {
            blacklist.Remove(info);
            return true;
        }
        return true;
    }
    public void ClearBlacklist()
    {
        blacklist.Clear();
    }
    /// <summary>
    /// A duplicate fuin is skipped with a warning, so each worker appears once.
    /// </summary>
    public void AddWorker(WorkInfo info)
    {
        WorkInfo wInfo = worklist.Find(p => p.fuin == info.fuin);
        if (wInfo == null)
        {
            worklist.Add(info);
        }
        else
        {
            Debugger.LogWarning("fuin:{0} is already exist in worklist", info.fuin);
        }

    }
    public void RemoveWorker(uint fuin)
    {
        if (worklist.Count == 0)
        {
            return;
        }

        WorkInfo info = worklist.Find(p => p.fuin == fuin);
        if (info != null)
        {
            worklist.Remove(info);
        }
    }   

    public void ClearWorker()
    {
        worklist.Clear();
    }

    /// <summary>
    /// Changes flag on the loaded-page entry only; an unknown fuin is ignored.
    /// </summary>
    public void ChangeFriendInfo(uint fuin,int flag)
    {
        FriendInfo info = friendlist.Find(p => p.fuin == fuin);
        if (info == null)
        {
            return;
        }

        info.flag = flag;
    }

    /// <summary>
    /// GoFighting calls this after the battle data is built, so the next arrest or save starts with
    /// an empty combat list.
    /// </summary>
    public void ClearPKData()
    {
        pkData.comList.Clear();
    }

    public void AddCombatData(NationCombatData data)
    {
        pkData.comList.Add(data);
    }

    /// <summary>
    /// Rounds up nCount / friendPageNum: for 17, 17 / 8 = 2 with remainder 1, giving 3 pages; for
    /// 16 it stays 2; for 0 it is 0.
    /// </summary>
    public void CalcFriendPage(int nCount)
    {
        firendPages = nCount / friendPageNum;

        int fRemainder = nCount % friendPageNum;
        firendPages = fRemainder > 0 ? ++firendPages : firendPages;
         

    }
    /// <summary>
    /// Same rounded-up division as CalcFriendPage, applied to blackPages.
    /// </summary>
    public void CaclBlackPage(int nCount)
    {
        blackPages = nCount / blackPageNum;

        int bRemainder = nCount % blackPageNum;
        blackPages = bRemainder > 0 ? ++blackPages : blackPages;
    }
    /// <summary>
    /// Recomputes blackPages and rebuilds blackPageData from the start of blacklist; a negative
    /// count leaves both untouched. For nCount 19: 19 / 8 = 2, remainder 3, so 3 pages. Pages 1 and
    /// 2 take 8 entries at offsets 0 and 8, and page 3 takes 19 - 16 = 3 at offset 16. For 0, no
    /// pages are built and the dictionary stays empty.
    /// </summary>
    public void CalcBlackPageData(int nCount)
    {
        if (nCount < 0)
        {
            return;
        }
        blackPageData.Clear();
        blackPages = nCount / 8;

        int bRemainder = nCount % 8;
        blackPages = bRemainder > 0 ? ++blackPages : blackPages;

        List<FriendInfo> tempbinfoList = null;
        for (int i = 1; i <= blackPages;++i )
        {
            int startPage = (i - 1) * 8;
            int count = 0; 
            // The last page takes whatever is left, between 1 and 8 entries.
            if (i == blackPages)
            {
                count = nCount - (i - 1) * 8;
                tempbinfoList = blacklist.GetRange(startPage,count);
            }
            else
            {
                tempbinfoList = blacklist.GetRange(startPage, 8);
            }
            blackPageData.Add(i, tempbinfoList);  
        }
    }
}

public class FriendManager : ISystem
{
    /// <summary>
    /// Set by the constructor and cleared by ShutDown, so it is null after shutdown.
    /// </summary>
    public static FriendManager Instance
    {
        get;
        private set;
    }

    public FriendManager()
    {

        Instance = this;
    }

    /// <summary>
    /// Each popup reference is null while that popup is closed; its closed handler nulls it so the
    /// next show creates a fresh one.
    /// </summary>
    private UIFriend friendUI = null;

    private AddFriendUI addfriendUI = null;

    private FriendUITips friendUITip = null;

    private FriendOwnerTip ownerTips = null;


    private BlacklistTips blacklistTip = null;

    /// <summary>
    /// Created in Start, and every request and response method except GetBlackList uses it without
    /// a null check, so Start must run first.
    /// </summary>
    private FriendData friendData = null;

    /// <summary>
    /// Non-null only while the worker countdown is registered with Timer.
    /// </summary>
    private TimerProc workTimer = null;

    

    /// <summary>
    /// These remember which friend a pending request was for. Error replies for arrest, save and
    /// collect use them to pick the buttons to reset, and ReqGetOwnerInfo also writes curArrestUin.
    /// </summary>
    public uint curArrestUin;
    public uint curSaveUin;
    public uint curCollectUin;

    /// <summary>
    /// Set by GoFighting and consumed by OnHudCreate, which reopens the friend window once after
    /// the battle.
    /// </summary>
    private bool bBattle = false;
    public void ShutDown()
    {
        Instance = null;
    }

    /// <summary>
    /// Creates FriendData and registers one listener per response type. The three SendOffEvent
    /// handlers fetch the suggested friends, the blacklist and the full friend list (page -1).
    /// </summary>
    public void Start()
    {
        CmdTable.RegisterCommand("ShowFriendUI", ShowFriendUI);

        friendData = new FriendData();

        SocketClient.Instance.AddListener(new FriendAdd_Resp(), RspAddFriend);
        SocketClient.Instance.AddListener(new FetchFriend_Resp(), RspFetchFriend);
        SocketClient.Instance.AddListener(new FriendDelete_Resp(),RspDeleteFriend);
        SocketClient.Instance.AddListener(new FriendAddBlack_Resp(), RspAddBlackList);
        SocketClient.Instance.AddListener(new FetchBlack_Resp(), RspFetchBlackList);
        SocketClient.Instance.AddListener(new FriendDeleteBlack_Resp(), RspDeleteBlacklist);

        SocketClient.Instance.AddListener(new ArrestFriend_Resp(), RspArrestFriend);
        SocketClient.Instance.AddListener(new SaveFriend_Resp(), RspSaveFriend);
        SocketClient.Instance.AddListener(new WorkFriend_Resp(), RspFtechWorker);

        SocketClient.Instance.AddListener(new FetchSuggestFriend_Resp(), RespSuggestFriend);
        SocketClient.Instance.AddListener(new FriendCollectSlave_Resp(), RspCollectSlave);

        SocketClient.Instance.AddListener(new GetOwnerInfo_Resp(), RspGetOwnerInfo);                       // 获取房主信息

        FrameWork.Instance.SendOffEvent += ReqFetchSgFriend;
        FrameWork.Instance.SendOffEvent += ReqFetchBlackList;
        FrameWork.Instance.SendOffEvent += ReqFetAllFriend;
      
    }

    /// <summary>
    /// Acts only on the RegionalMap level, which GoFighting sets as the level to return to.
    /// Reopening the window there makes it the current popup and clears bBattle, so this happens
    /// once per battle.
    /// </summary>
    public void OnHudCreate()
    {
        if (Application.loadedLevelName != "RegionalMap")
        {
            return;
        }
        if (bBattle)
        {
            MenuHandler.Instance.curPopUI = Show(true);
            bBattle = false;
        }
    }
    /// <summary>
    /// Command-table entry point; its arguments are ignored.
    /// </summary>
    public void ShowFriendUI(params string[] args)
    {
        Show(true);
    }

    /// <summary>
    /// Passing false closes and forgets the friend window and returns null. Passing true creates
    /// the window on the first call, wires its events to this manager and hands it the shared
    /// FriendData; later calls return the existing window unchanged.
    /// </summary>
    [UICommandHandler("ShowFriendUI")]
    public UIBase Show(bool flag)
    {
        if (!flag)
        {
            if (friendUI != null)
            {
                friendUI.Close();
                friendUI = null;
            }
            return null;
        }

        if (friendUI == null)
        {
            friendUI = UIBase.CreateUI<UIFriend>("Prefabs/UI/UIFriend");
            friendUI.OnUIClosed += OnUIClosed;
            friendUI.friendData = friendData;
            friendUI.OnStartFetch += StartFetch;
            friendUI.OnAddFriendUI += ShowAddFriendUI;

            friendUI.OnArrestFriendPk += ReqArrestFriend;                       // 抓捕好友
            friendUI.OnGetOwnerInfo += ReqGetOwnerInfo;
            friendUI.OnFetchSgFriend += ReqFetchSgFriend;

            friendUI.OnAddFriend += ReqAddFriend;                               // 添加好友

            friendUI.OnFetchFriend += ReqFetchFriend;                           // 分页加载好友

            friendUI.OnCollectSlave += ReqCollectSlave;                         // 召回雇佣

            friendUI.OnCloseFriendUITip += CloseFriendUITip;                    //好友UITip

            friendUI.OnCloseBlackListUITip += CloseBlackUITip;
        }
        return friendUI;
    }

    /// <summary>
    /// Reuses the open owner tip if there is one and overwrites its data, fuin and contents.
    /// </summary>
    public void ShowOwnerTips(FriendInfo info,uint fuin)
    {
        if (ownerTips == null)
        {
            ownerTips = UIBase.CreateUI<FriendOwnerTip>("Prefabs/UI/FrinedOwnerTip");
            ownerTips.OnUIClosed += OwnerTipsClosed;
        }
        ownerTips.data = friendData;
        ownerTips.fuin = fuin;
        ownerTips.SetUI(info);
    }
    private void OwnerTipsClosed(UIBase ui)
    {
        ownerTips = null;
    }

    /// <summary>
    /// Page -1 asks for every friend; RspFetchFriend treats that reply as an allfiendList refresh
    /// only.
    /// </summary>
    private void ReqFetAllFriend()
    {
        this.ReqFetchFriend(-1);
    }
    /// <summary>
    /// Creates the window only when none is open; otherwise it does nothing.
    /// </summary>
    public void ShowAddFriendUI()
    {
        if (addfriendUI == null)
        {
            addfriendUI = UIBase.CreateUI<AddFriendUI>("Prefabs/UI/AddFriendUI");
            addfriendUI.OnUIClosed += OnAddFrienduiClosed;
        }
    }

    /// <summary>
    /// Does nothing when fuin is not on the loaded page; otherwise it reuses or creates the tip and
    /// labels it from the stored entry.
    /// </summary>
    public void ShowFriendUITip(uint fuin,string fname)
    {
        FriendInfo info = friendData.GetFriendInfo(fuin);
        if (info == null)
        {
            return;
        }
        if (friendUITip == null)
        {
            friendUITip = UIBase.CreateUI<FriendUITips>("Prefabs/UI/FriendUITips");
            friendUITip.OnUIClosed += OnFriendUIClosed;
        }

        friendUITip.friend = info;
        friendUITip.lbrole.text = info.fname;
    }

    /// <summary>
    /// Unlike ShowFriendUITip, this does not look the entry up; fuin and name are used as given.
    /// </summary>
    public void ShowBlackUITip(uint fuin, string fname)
    {
        if (blacklistTip == null)
        {
            blacklistTip = UIBase.CreateUI<BlacklistTips>("Prefabs/UI/BlacklistTips");
            blacklistTip.OnUIClosed += OnBlacklistUIClosed;
        }
        blacklistTip.fuin = fuin;
        blacklistTip.roleName.text = fname;
    }
    public void CloseBlackUITip()
    {
        if (blacklistTip != null)
        {
            blacklistTip.Close();
            blacklistTip = null;
        }
    }
    public void CloseFriendUITip()
    {
        if (friendUITip != null)
        {
            friendUITip.Close();
            friendUITip = null;
        }
    }

    public void OnBlacklistUIClosed(UIBase ui)
    {
        blacklistTip = null;
    }
    

    public void OnFriendUIClosed(UIBase ui)
    {
        friendUITip = null;
    }
    public void OnAddFrienduiClosed(UIBase ui)
    {
        addfriendUI = null;
    }

    /// <summary>
    /// Closing the friend window also closes both tips.
    /// </summary>
    public void OnUIClosed(UIBase ui)
    {
        friendUI = null;
        CloseBlackUITip();
        CloseFriendUITip();
    }

    /// <summary>
    /// The friend window calls this when it starts. It fetches the page last viewed plus the worker
    /// list, whose reply may start the countdown.
    /// </summary>
    public void StartFetch()
    {
       
        // 请求分页
        ReqFetchFriend(friendData.curFriendPage);

        ReqFtechWorker();
    }

    /// <summary>
    /// Null until Start has created FriendData.
    /// </summary>
    public List<FriendInfo> GetBlackList()
    {
        if (friendData == null)
        {
            return null;
        }
        return friendData.blacklist;
    }

    #region 
    /// <summary>
    ///  添加好友
    /// </summary>
    public void ReqAddFriend(uint fuin,string fname)
    {
      
        // The add button is turned back on so the player can try again.
        if (friendData.totalfriend >= FriendData.maxFriend)
        {
            MessageBox msg = MessageBox.Create(MsgBoxBtn.Single);
            msg.Text = "好友人数达到上限";
            if (addfriendUI)
            {
                addfriendUI.SetButtonEnabel(true);
            }

            if (friendUI)
            {
                friendUI.SetFIButton(fuin, FriendButtonType.F_ADD, true, true);
            }
           
            return;
        }
        
        // Past the limit check the request is only sent; the lists change when RspAddFriend
        // arrives.
        FriendAdd_Req req = new FriendAdd_Req();
        req.fuin = fuin;
        req.fname =fname;
        SocketClient.Instance.Write(req);


    }
    /// <summary>
    /// On success the new friend goes to the top of the loaded page, and totalfriend is raised
    /// before repaginating: 16 friends becoming 17 gives 3 pages. On any error only the add
    /// window's button is re-enabled.
    /// </summary>
    public void RspAddFriend(object msg)
    {
        FriendAdd_Resp res = msg as FriendAdd_Resp;

        if (res.errno != 0)
        {
            if (addfriendUI)
            {
                addfriendUI.SetButtonEnabel(true);
            }
            ErrorTips.Instance.ShowErrorInfo(res.errno);
            return;
        }

        
        friendData.AddFriend(res.friends);
        friendData.CalcFriendPage(++friendData.totalfriend);
        MessageBox ok = MessageBox.Create(MsgBoxBtn.Single);
        ok.Text = "添加好友成功";

        if (friendUI)
        {
            friendUI.RefreshUI(FTabType.F_OWNFRIEND);
        }

        if (addfriendUI)
        {
            addfriendUI.SetButtonEnabel(true);
        }
    }
    #endregion 

    #region 删除好友

    public void ReqDeleteFriend(uint fuin)
    {
        FriendDelete_Req req = new FriendDelete_Req();
        req.fuin = fuin;
        SocketClient.Instance.Write(req);
    }

    /// <summary>
    /// Error 7305 still removes the friend locally and recounts the pages before the error is
    /// shown, so both paths leave the lists alike. The tip's delete button is re-enabled either
    /// way.
    /// </summary>
    public void RspDeleteFriend(object msg)
    {
        FriendDelete_Resp res = msg as FriendDelete_Resp;

        if (res.errno != 0)
        {
            if (res.errno == 7305)
            {                                  
                friendData.RemoveFriend(res.fuin);
                friendData.CalcFriendPage(--friendData.totalfriend);
                SetFriend(FTabType.F_OWNFRIEND);
           }
            if (friendUITip != null)
            {   
                friendUITip.SetButtonEnable(FButtonType.F_DELETE,true);
            }
            ErrorTips.Instance.ShowErrorInfo(res.errno);
            return;
        }
        
        friendData.RemoveFriend(res.fuin);

         friendData.CalcFriendPage(--friendData.totalfriend);
         SetFriend(FTabType.F_OWNFRIEND);

        if (friendUITip != null)
        {
           friendUITip.SetButtonEnable(FButtonType.F_DELETE, true);
        }
    }
    #endregion

    /// <summary>
    /// 设置好友刷新
    /// </summary>
    public void SetFriend(FTabType ntype)
    {

        // A full loaded page needs only a redraw. A short page means entries left it, and curPage
        // counts friends up to the end of this page. On page 1 with 2 left and totalfriend 10, 8 +
        // 2 = 10 matches, so the same page is refetched. With 0 left and totalfriend 8, the page
        // is empty and page 0 is fetched instead. If curPage is below the total, the page is
        // refetched so later friends fill the gap; if it is above, nothing happens.
        if (friendData.friendlist.Count < FriendData.friendPageNum)
        {
            int curPage = friendData.curFriendPage * FriendData.friendPageNum + friendData.friendlist.Count;

            if (curPage == friendData.totalfriend)
            {
                // firendPages 0 means no friends at all, so there is no earlier page to go to and
                // the empty view is only redrawn.
                if (friendData.friendlist.Count == 0)     
                {   
                    if (friendData.firendPages == 0)      //第零页
                    {
                        if (friendUI)
                        {
                            friendUI.RefreshUI(ntype);
                        }
                    }
                    else
                    {
                        ReqFetchFriend(--friendData.curFriendPage);//前一页
                    }
                }
                else
                {
                    ReqFetchFriend(friendData.curFriendPage);//当前页面
                }
            }
            else if (curPage < friendData.totalfriend)
            {
                ReqFetchFriend(friendData.curFriendPage);
            }
        }
        else
        {
            if (friendUI)
            {
              friendUI.RefreshUI(ntype);
            }
        }
    }
    #region 请求获取好友

    /// <summary>
    /// 获取好友列表
    /// </summary>
    public void ReqFetchFriend(int page)
    {
        // The reply handler treats page -1 as the full list; any other page replaces friendlist.
        FetchFriend_Req req = new FetchFriend_Req();
        req.page = page;
        SocketClient.Instance.Write(req);
    }

    /// <summary>
    /// An error re-enables the page buttons. A page -1 reply only refills allfiendList and returns
    /// before totals or friendlist are touched. Any other page resets totalfriend and firendPages
    /// from res.total and replaces the loaded page.
    /// </summary>
    public void RspFetchFriend(object msg)
    {
        FetchFriend_Resp res = msg as FetchFriend_Resp;
        if (res.errno != 0)
        {
            if (friendUI)
            {
                friendUI.SetFriendPageButton();
            }
            ErrorTips.Instance.ShowErrorInfo(res.errno);
            return;
        }

        //所有好友
        if (res.page == -1)
        {
            friendData.allfiendList.Clear();
            foreach (FriendInfo info in res.friends)
            {
                friendData.allfiendList.Add(info);
            }
            return;
        }
        friendData.totalfriend = res.total;
        friendData.CalcFriendPage(res.total);
        friendData.ClearFriend();
        foreach (FriendInfo info in res.friends)
        {
            friendData.AddFriend(info);
        }
       
        if (friendUI)
        {
           friendUI.RefreshUI(FTabType.F_OWNFRIEND);
        }
       
    }
    #endregion 


    #region  请求添加黑名单
    /// <summary>
    /// 添加黑名单
    /// </summary>
    public void ReqAddBlackList(uint fuin)
    {
        // Compares the locally held blacklist, which RspFetchBlackList fills in full, against
        // maxBlack.
        if (friendData.blacklist.Count >= FriendData.maxBlack)
        {
            MessageBox msg = MessageBox.Create(MsgBoxBtn.Single);
            msg.Text = "黑名单人数达到上限";
            if (friendUI&&friendUITip!=null)
            {
                friendUITip.SetButtonEnable(FButtonType.F_ADDBLACK,true);
            }
            return;
        }

        FriendAddBlack_Req req = new FriendAddBlack_Req();
        req.fuin = fuin;
        SocketClient.Instance.Write(req);
    }

    /// <summary>
    /// After adding, totalblack is raised and the pages are rebuilt. If the person was on the
    /// loaded friend page, they are removed there too, totalfriend is lowered, and SetFriend
    /// decides whether to refetch.
    /// </summary>
    public void RspAddBlackList(object msg)
    {
        FriendAddBlack_Resp res = msg as FriendAddBlack_Resp;
        if (res.errno != 0)
        {
            if (friendUITip != null)
            {
                friendUITip.SetButtonEnable(FButtonType.F_ADDBLACK, true);
            }
            ErrorTips.Instance.ShowErrorInfo(res.errno);
            return;
        }
        friendData.AddBlackList(res.blackinfo);
        friendData.CalcBlackPageData(++friendData.totalblack);

        if (friendData.RemoveFriend(res.blackinfo.fuin))
        {
            friendData.CalcFriendPage(--friendData.totalfriend);
            SetFriend(FTabType.F_OWNFRIEND);
        }
        if (friendUITip != null)
        {
            friendUITip.SetButtonEnable(FButtonType.F_ADDBLACK, true);
        }
        MessageBox box = MessageBox.Create(MsgBoxBtn.Single);
        box.Text = "添加黑名单成功";
    }
    #endregion

    #region  请求获取黑名单
    /// <summary>
    /// 获取黑名单
    /// </summary>
    public void ReqFetchBlackList()
    {
        FetchBlack_Req req = new FetchBlack_Req();
        SocketClient.Instance.Write(req);
    }

    /// <summary>
    /// Replaces the blacklist with the reply, then splits it into pages using res.total rather than
    /// the length of res.black.
    /// </summary>
    public void RspFetchBlackList(object msg)
    {
        FetchBlack_Resp res = msg as FetchBlack_Resp;
        if (res.errno != 0)
        {
            if (friendUI)
            {
                friendUI.SetBlackPageButton();
            }
            ErrorTips.Instance.ShowErrorInfo(res.errno);
            return;
        }

        friendData.totalblack = res.total;

        friendData.ClearBlacklist();

        foreach (FriendInfo info in res.black)
        {
            friendData.AddBlackList(info);
        }

        friendData.CalcBlackPageData(res.total);      
        if (friendUI)
        {
            friendUI.RefreshUI(FTabType.F_BLACKLIST);
        }  
    }
    #endregion


    #region 移除黑名单

    public void ReqDeleteBlacklist(uint fuin)
    {
        FriendDeleteBlack_Req req = new FriendDeleteBlack_Req();
        req.fuin = fuin;
        SocketClient.Instance.Write(req);
    }

    public void RspDeleteBlacklist(object msg)
    {
        FriendDeleteBlack_Resp res = msg as FriendDeleteBlack_Resp;

        // Page count before the removal, needed to tell whether the last page disappeared.
        int prepages = friendData.blackPages;
        if (res.errno != 0)
        {
            // Error 7306 is applied to the local data like a success, and the error is still
            // shown.
            if (res.errno == 7306)
            {
                friendData.RemoveBlack(res.fuin);
                friendData.CalcBlackPageData(--friendData.totalblack);
                // Steps back only when the removal emptied the page being viewed. With 9 entries
                // on 2 pages while viewing page 2, deleting one leaves 8 entries on 1 page, so
                // curblackPage drops from 2 to 1.
                if (prepages - friendData.blackPages == 1 && friendData.curblackPage > friendData.blackPages)
                {
                    --friendData.curblackPage;
                }
                if (friendUI)
                {
                    friendUI.LoadBlack();
                }
            } 
            if (blacklistTip)
            {
                blacklistTip.SetDeleteButton(true);
            }
            ErrorTips.Instance.ShowErrorInfo(res.errno);
            return;
        }

        friendData.RemoveBlack(res.fuin);
        friendData.CalcBlackPageData(--friendData.totalblack);
        if (prepages - friendData.blackPages == 1 && friendData.curblackPage > friendData.blackPages)
        {
            --friendData.curblackPage;
        }
        if (friendUI)
        {
            friendUI.LoadBlack();
        }

        if (blacklistTip)
        {
            blacklistTip.SetDeleteButton(true);
        }                     
    }
    #endregion

    #region 抓捕好友

    /// <summary>
    /// The worker cap is checked against the local worklist. canArrest is lowered and the target
    /// kept in curArrestUin so the reply can update that friend's buttons.
    /// </summary>
    public void ReqArrestFriend(uint fuin)
    {
        if (friendData.worklist.Count >= FriendData.maxWorker)
        {
            MessageBox msg = MessageBox.Create(MsgBoxBtn.Single);
            msg.Text = "打工人数达到上限";
            if (friendUI)
            {
                friendUI.SetFIButton(fuin, FriendButtonType.F_ARREST,true,true);
            }
            return;
        }
        friendData.canArrest = false;
        ArrestFriend_Req req = new ArrestFriend_Req();
        req.fuin = fuin;
        curArrestUin = fuin;
        SocketClient.Instance.Write(req);
    }

    /// <summary>
    /// A reply with end false carries only combat entries, which are appended to pkData. The reply
    /// with end true adds its entries with the side ids and the win flag, lifts canArrest and
    /// starts the battle. Error 7310 swaps the friend's buttons from arrest to save; other errors
    /// re-enable arrest.
    /// </summary>
    public void RspArrestFriend(object msg)
    {
         ArrestFriend_Resp res = msg as ArrestFriend_Resp;
         if (res.errno != 0)
         {
             if (res.errno == 7310)
             {
                 if (friendUI)
                 {
                     //抓捕成功，雇佣过当前角色
                     friendUI.SetFIButton(curArrestUin, FriendButtonType.F_ARREST, false, false);
                     friendUI.SetFIButton(curArrestUin, FriendButtonType.F_SAVE, true, true);
                 }
             
             }
             else
             {
                 if (friendUI)
                 {
                     friendUI.SetFIButton(curArrestUin, FriendButtonType.F_ARREST, true, true);
                 }
             
             }
             friendData.canArrest = true;
             ErrorTips.Instance.ShowErrorInfo(res.errno);
             return;
         }

         if (res.end)
         {
             friendData.pkData.rid = res.rid;
             friendData.pkData.lid = res.lid;
             friendData.pkData.left = res.left;
             friendData.pkData.right = res.right;
             RecordCombat.Instance.bWin = res.win == 1 ? true : false;
             foreach (NationCombatData combat in res.combat)
             {
                 friendData.AddCombatData(combat);
             }

             friendData.canArrest = true;

             GoFighting(false);
         }
         else
         {
             foreach (NationCombatData combat in res.combat)
             {
                 friendData.AddCombatData(combat);
             }
         }
    }
    #endregion


    #region 营救好友

    /// <summary>
    /// Mirrors ReqArrestFriend with canSave and curSaveUin, but sends without a worker-cap check.
    /// </summary>
    public void ReqSaveFriend(uint fuin)
    {
        friendData.canSave = false;
        SaveFriend_Req req = new SaveFriend_Req();
        req.fuin = fuin;
        curSaveUin = fuin;
        SocketClient.Instance.Write(req);
    }

    /// <summary>
    /// Same part-by-part handling as RspArrestFriend. Error 7311 swaps the buttons from save to
    /// arrest; other errors re-enable save.
    /// </summary>
    public void RspSaveFriend(object msg)
    {
        SaveFriend_Resp res = msg as SaveFriend_Resp;
        if (res.errno != 0)
        {
            if (res.errno == 7311)
            {
                if (friendUI)
                {
                    friendUI.SetFIButton(curSaveUin, FriendButtonType.F_SAVE, false, false);
                    friendUI.SetFIButton(curSaveUin, FriendButtonType.F_ARREST, true, true);
                }
               
            }
            else
            {
                if (friendUI)
                {
                    friendUI.SetFIButton(curSaveUin, FriendButtonType.F_SAVE, true, true);
                }
            }
            friendData.canSave = true;
            ErrorTips.Instance.ShowErrorInfo(res.errno);
            return;
        }
        
        if (res.end)
        {
            friendData.pkData.rid = res.rid;
            friendData.pkData.lid = res.lid;
            friendData.pkData.left = res.left;
            friendData.pkData.right = res.right;
            RecordCombat.Instance.bWin = res.win == 1 ? true : false;
            foreach (NationCombatData combat in res.combat)
            {
                friendData.AddCombatData(combat);
            }
            friendData.canSave = true;
            GoFighting(false);
        }
        else
        {
            foreach (NationCombatData combat in res.combat)
            {
                friendData.AddCombatData(combat);
            }
        }
    }
    #endregion


    /// <summary>
    /// Order matters here: CreatePkData reads pkData before ClearPKData empties its combat list.
    /// bBattle is set so that OnHudCreate reopens the friend window after returning to RegionalMap.
    /// Both callers pass false for bNpc.
    /// </summary>
    private void GoFighting(bool bNpc)
    {
        //延迟执行掉落
        DropManager.Instance.DelayDrop = true;
        RecordCombat.Instance.CreatePkData(friendData.pkData, bNpc);
        FrameWork.Instance.backLevel = "RegionalMap";
        ActorManager.Instance.IsBattleType = true;
        EventMgr.Instance.GoFighting();
        friendData.ClearPKData();
        bBattle = true;
    }


    #region 打工

    public void ReqFtechWorker()
    {
        WorkFriend_Req req = new WorkFriend_Req();
        SocketClient.Instance.Write(req);
    }


    /// <summary>
    /// Replaces worklist with the reply and redraws the work tab. It then starts the countdown when
    /// there are workers and stops it when there are none.
    /// </summary>
    public void RspFtechWorker(object msg)
    {
        WorkFriend_Resp res = msg as WorkFriend_Resp;

        if (res.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(res.errno);
            return;
        }

        friendData.ClearWorker();
        foreach (WorkInfo info in res.workers)
        {
            friendData.AddWorker(info);
        }

        if (friendUI)
        {
            friendUI.RefreshUI(FTabType.F_WORK);
        }
        if (res.workers.Length > 0)
        {
            BeginWorkerTimer();
        }
        else
        {
            EndWorkerTimer();
        }
    }

    #endregion


    public void ReqFetchSgFriend()
    {
        FetchSuggestFriend_Req req = new FetchSuggestFriend_Req();
        SocketClient.Instance.Write(req);
    }

    /// <summary>
    /// Replaces the suggested list wholesale; the change button is re-enabled on success and on
    /// error.
    /// </summary>
    public void RespSuggestFriend(object msg)
    {
        FetchSuggestFriend_Resp res = msg as FetchSuggestFriend_Resp;

        if (res.errno != 0)
        {
            if (friendUI)
            {
                friendUI.SetSgChangeButtonEnable(true);
            }
            ErrorTips.Instance.ShowErrorInfo(res.errno);
            return;
        }
        friendData.sgfirendlist.Clear();

        foreach (SuggestFriendInfo info in res.friends)
        {
            friendData.sgfirendlist.Add(info);
        }

        if (friendUI)
        {
            friendUI.RefreshUI(FTabType.F_RECOMDFRIEND);
            friendUI.SetSgChangeButtonEnable(true);
        }
    }

    #region 召回好友

    public void ReqCollectSlave(uint fuin)
    {
        FriendCollectSlave_Req req = new FriendCollectSlave_Req();
        req.fuin = fuin;
        curCollectUin = fuin;
        SocketClient.Instance.Write(req);
    }

    /// <summary>
    /// An error uses curCollectUin to re-enable the collect button. Success uses res.fuin to drop
    /// the worker, stop the countdown when no workers remain, and set that friend's flag to 1 on
    /// the loaded page.
    /// </summary>
    public void RspCollectSlave(object msg)
    {
        FriendCollectSlave_Resp res = msg as FriendCollectSlave_Resp;

        if (res.errno != 0)
        {
            if (friendUI)
            {
                friendUI.SetFIButton(curCollectUin, FriendButtonType.F_COLLECT, true, true);
            }
            ErrorTips.Instance.ShowErrorInfo(res.errno);
            return;
        }

        //成功移除Worker列表
        friendData.RemoveWorker(res.fuin);
        if (friendData.worklist.Count == 0)
        {
            EndWorkerTimer();
        }
        if (friendUI)
        {
            friendUI.RefreshUI(FTabType.F_WORK);
        }


        friendData.ChangeFriendInfo(res.fuin, 1);
    }
    #endregion 

    /// <summary>
    /// Stores the target in curArrestUin; RspGetOwnerInfo reads it to re-enable that friend's save
    /// button.
    /// </summary>
    public void ReqGetOwnerInfo(uint fuin)
    {
        GetOwnerInfo_Req req = new GetOwnerInfo_Req();
        req.fuin = fuin;
        curArrestUin = fuin;
        SocketClient.Instance.Write(req);
    }

    /// <summary>
    /// The save button is re-enabled whether or not the lookup worked; on success the returned
    /// owner is shown in the owner tip along with res.fuin.
    /// </summary>
    public void RspGetOwnerInfo(object msg)
    {
        GetOwnerInfo_Resp res = msg as GetOwnerInfo_Resp;

        if (res.errno != 0)
        {
            if (friendUI)
            {
                friendUI.SetFIButton(curArrestUin, FriendButtonType.F_SAVE, true, true);
            }
            
            ErrorTips.Instance.ShowErrorInfo(res.errno);
            return;
        }
        if (friendUI)
        {
            friendUI.SetFIButton(curArrestUin, FriendButtonType.F_SAVE, true, true);
        }

        FriendInfo info = res.owner;

        ShowOwnerTips(info, res.fuin);

    }

    /// <summary>
    /// The null check keeps repeated worker fetches from registering a second timer.
    /// </summary>
    private void BeginWorkerTimer()
    {
        if (workTimer == null)
        {
            workTimer = new TimerProc(1000, OnWorkerTimeRefresh, true);
            Timer.Instance.Add(workTimer);
        }
    }

    /// <summary>
    /// Each tick lowers every worker's btime by one in place and pushes the new value to the friend
    /// window if it is open; the countdown keeps running while the window is closed.
    /// </summary>
    private void OnWorkerTimeRefresh(object obj)
    {
        foreach (WorkInfo info in friendData.worklist)
        {
            int timer = --info.btime;
            if (friendUI)
            {
                friendUI.SetWorkerTime(info.fuin, timer);
            }
        }
    }

    /// <summary>
    /// Returns at once when no timer is registered; otherwise removes it and clears the field so
    /// BeginWorkerTimer can create a new one.
    /// </summary>
    public void EndWorkerTimer()
    {
        if (workTimer == null)
        {
            return;
        }
        Timer.Instance.Remove(workTimer);
        workTimer = null;
    }
}
