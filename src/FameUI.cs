/*
 * Runs a ranking screen with three parts: a paged world ranking, a challenge list of nearby ranks,
 * and the player's own rank, reward, cooldown timer and latest fight record. The class sends no
 * requests itself. Fetches, speed-ups, reward claims and challenges all go out through its events
 * and delegate fields. Outside code replies by updating the FameData passed to SetFameData and
 * then calling the Refresh methods or SetRspAccelerate. SetFameData must run before Start, because
 * Start reads fameData and then calls OnStartFetch. Row nodes come from two pools and are tracked
 * in lists, so each refresh can despawn the old rows first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class FameUI : UIBase
{
    public Transform fameBar;
    public Transform fameSortBar;
    public Transform recordNode;
    public UILabel lbrank;
    public UILabel lbreward;
    public UILabel lbtime;
    public UISlicedSprite bnget;
    public UILabel lbget;
    public BoxCollider getCollider;
    public UISlicedSprite bnaccelerate;
    public UILabel lbaccelerate;
    public BoxCollider aclCollider;
    public Transform[] FameNode;
    public Transform[] FameSortNode;
    public ButtonNode[] pageBtn;

    private SpawnPool worldfamePool;
    private SpawnPool chfamePool;

    /// <summary>
    /// Rows spawned for the world list, returned to worldfamePool by ClearWorldFame.
    /// </summary>
    private List<Transform> curWordlFameNode = new List<Transform>();
    /// <summary>
    /// Rows spawned for the challenge list, returned to chfamePool by ClearChallengeFame.
    /// </summary>
    private List<Transform> curChallengeFameNode = new List<Transform>();

    private List<int> curWorldRanklist = new List<int>();

    /// <summary>
    /// One-based page of the world list. RefreshWorldRankUI sets it to 0 when the list comes back
    /// empty.
    /// </summary>
    private int curPage = 1;

    private FameData fameData;

    private List<RankInfo> worldRanklist = new List<RankInfo>();
    private RankInfo[] challengeRank;
    private  FightRecord[] records;

    /// <summary>
    /// Becomes true once the cooldown is over, and Challenge checks it before raising OnFamePK.
    /// </summary>
    private bool canChallenge = false;

    /// <summary>
    /// The rank argument is an anchor, not a page: OnPgDn passes the last shown rank and OnPgUp
    /// passes the rank just before the page it wants.
    /// </summary>
    public delegate void FetchWordFameList(int rank, int num);
    public event FetchWordFameList OnFetchWordFameList;

    public delegate void FetchChallengeFameList(int turnp, bool isUpPage);
    public event FetchChallengeFameList OnFetchChallengeFameList;

    public delegate void FetchSpeedUp();
    /// <summary>
    /// These plain delegate fields are invoked without a null check, so each must be assigned
    /// before its action can run.
    /// </summary>
    public FetchSpeedUp OnFetchSpeedUp;

    public delegate void FetchReward();
    public FetchReward OnFetchReward;

    public delegate void StartFetch();
    public StartFetch OnStartFetch;

    public delegate void EndTimer();
    public EndTimer OnEndTiemer;

    public delegate void FamePK(uint uin,int rank);
    public event FamePK OnFamePK;

    // Use this for initialization
    void Start()
    {
        base.Start();

        const int LEFT_BTN = 0;
        const int RIGHT_BTN = 1;

        // Both world paging buttons stay off until RefreshWorldRankUI works out which pages exist.
        SetButtonEnable(LEFT_BTN, false);
        SetButtonEnable(RIGHT_BTN, false);
        SetAcclerateEnable(false);
        lbtime.text = "00:00:00";

        worldRanklist = fameData.worldRanklist;
        PoolManager.Pools.TryGetValue("famePool", out worldfamePool);
        PoolManager.Pools.TryGetValue("sPool", out chfamePool);
        OnStartFetch();
    }

    public void SetFameData(FameData data)
    {
        fameData = data;
    }

    public void SetChallengeData()
    {
        // Must run before RefreshChallengeUI and RefreshMineRankUI, since they read challengeRank
        // and records, not fameData.
        challengeRank = fameData.challengeRank;
        records = fameData.record;
    }

    public void RefreshMineRankUI()
    {
        // nftime is the remaining cooldown. For example, 120 blocks challenges and enables the
        // speed-up button, while 0 allows challenges and locks the button.
        canChallenge = (fameData.nftime > 0) ? false : true;
        SetAcclerateEnable( canChallenge == false);

        // collect == 1 means today's reward is claimed. Nothing in this class unlocks the button
        // again.
        if (fameData.collect == 1)
        {
            SetGetButtonDisable();
        }

        SetMineRank();
        LoadRecord();
    }

    void LoadRecord()
    {
        // Only the newest record, records[0], is shown. Null or empty input leaves the report text
        // as it was.
        if (records == null) return;

        FameReport report = recordNode.GetComponent<FameReport>();

        FightRecord rec = null;

        if (records.Length == 0) return;
        
        rec = records[0];

        // win == 1 puts the player, shown as "您" ("you"), on the winner side and the opponent on
        // the loser side.
        if (rec.win == 1)
        {
            report.winner.text = "您";
            report.falied.text = rec.fname;
            report.result.spriteName = "ui_hero_info_win";
        }
        else
        {
            report.winner.text = rec.fname;
            report.falied.text = "您";
            report.result.spriteName = "ui_hero_info_lose";
        }
        
    }

    void SetMineRank()
    {
        lbrank.text = fameData.mineRank.ToString();
        lbreward.text =string.Format("{0}荣誉",fameData.curReward.ToString());
    }

    public void RefreshTime(int val)
    {
        // Zero or less ends the cooldown: speed-up is locked, challenges are allowed and the timer
        // shows zeros.
        if (val <= 0)
        {
            SetAcclerateEnable(false);
            canChallenge = true;
            lbtime.text = "00:00:00";

            return;
        }
        
        lbtime.text = UnixTime.ConvertoStringTime(val);
    }

    void LoadWorldFame( int nodeid, RankInfo info)
    {
        StringBuilder name = new StringBuilder();

        // Each row goes into slot FameNode[nodeid], so worldRanklist cannot hold more entries than
        // there are FameNode slots.
        Transform node = worldfamePool.Spawn(fameBar);
        Fname item = node.GetComponent<Fname>();

        item.rank.text = ((int)info.rank).ToString();
        item.level.text = info.lv.ToString();
        curWordlFameNode.Add(node);

        // The name is wrapped in the nation's NGUI colour tag and closed with "[-]". info.nation
        // must be a valid index into nationColor.
        name.Append( QualityColor.nationColor[info.nation]);
        name.Append( info.name);
        name.Append("[-]");

        item.playerName.text = name.ToString();


        NGUITools.MaskAsChanaged(node);
        UnGfx.Attach(FameNode[nodeid], node);
    }

    void LoadChallengeFame( int id)
    {
        StringBuilder name = new StringBuilder();
        Transform node = chfamePool.Spawn( fameSortBar);
        FnameSort item = node.GetComponent<FnameSort>();

        item.rank.text = challengeRank[id].rank.ToString();
        item.level.text = challengeRank[id].lv.ToString();


        name.Append(QualityColor.nationColor[challengeRank[id].nation]);
        name.Append(challengeRank[id].name);
        name.Append("[-]");

        item.playerName.text = name.ToString();
        // The button is given this object and the row index; Challenge uses that same index into
        // challengeRank.
        item.button.target = gameObject;
        item.button.data = id;
        item.button.name = "challenge" + id.ToString();
        curChallengeFameNode.Add(node);
        
        NGUITools.MaskAsChanaged(node);
        UnGfx.Attach(FameSortNode[id], node);
    }

    public void RefreshWorldRankUI()
    {
        // On an empty list no rows are respawned, and the paging handlers return early because the
        // list is empty.
        if (worldRanklist.Count == 0)
        {
            const int LEFT_BTN = 0;
            const int RIGHT_BTN = 1;

            SetButtonEnable(LEFT_BTN, false);
            SetButtonEnable(RIGHT_BTN, false);
            curPage = 0;
            return;
        }

        ClearWorldFame();
        for (int i = 0; i < worldRanklist.Count; i++)
        {
             LoadWorldFame(i, worldRanklist[i]);
        }

        SetButtonEnable();
    }

    public void SetButtonEnable()
    {
        // This is the number of entries seen up to the end of this page, not a page count. With
        // wordNum 8, curPage 3 and 5 rows it is 21, and if totalWorldNum is 21 only the left
        // button stays on.
        int totalPage = curPage > 1 ? (curPage - 1) * fameData.wordNum + worldRanklist.Count :
                                       worldRanklist.Count;

        const int LEFT_BTN = 0;
        const int RIGHT_BTN = 1;

        // Everything fits on one page, so neither direction is possible.
        if (fameData.totalWorldNum <= fameData.wordNum)
        {
            SetButtonEnable(LEFT_BTN, false);
            SetButtonEnable(RIGHT_BTN, false);
            return;
        }

        if (totalPage == fameData.totalWorldNum)
        {
            SetButtonEnable(LEFT_BTN, true);
            SetButtonEnable(RIGHT_BTN, false);
        }
        else if (totalPage < fameData.totalWorldNum)
        {
            // A middle page enables both buttons; the first page enables only the right one.
            if (curPage > 1)
            {
                SetButtonEnable(LEFT_BTN, true);
                SetButtonEnable(RIGHT_BTN, true);
            }
            else if (curPage == 1)
            {
                SetButtonEnable(LEFT_BTN, false);
                SetButtonEnable(RIGHT_BTN, true);
            }
        }
    }

    void OnAccelerate()
    {
        // Speed-up only applies during a cooldown, and the 10-gold check runs before the
        // confirmation dialog appears.
        if (fameData.nftime <= 0) return;

        if (ActorManager.Instance.Gold < 10)
        {
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "对不起,您的金币不足,请充值后再尝试";
            return;
        }

        StartCoroutine(IsAccelerate());
    }

    IEnumerator IsAccelerate()
    {
        MessageBox mb = MessageBox.Create(MsgBoxBtn.Both);
        mb.Text = "加速需要消耗10金币";
        yield return StartCoroutine(mb.DoModel());

        // Polls each frame until the dialog leaves Wait; only Ok sends the request.
        while (mb.status == MsgBoxClick.Wait)
            yield return 0;
        if (mb.status == MsgBoxClick.Ok)
        {
            // sned data
            OnFetchSpeedUp();
        }
    }

    public void SetRspAccelerate()
    {
        // Handles the speed-up reply: it locks the button, stops the timer, and through
        // RefreshTime(0) allows challenges.
        SetAcclerateEnable(false);
        OnEndTiemer();
        RefreshTime(0);
        canChallenge = true;
    }

    void OnReward()
    {
        // Claims straight away, without the confirmation that IsReward shows.
        if (fameData.collect == 0)
        {
            OnFetchReward();
        }
    }

    IEnumerator IsReward()
    {
        MessageBox mb = MessageBox.Create(MsgBoxBtn.Both);
        mb.Text = "每天只能领取一次,排名越高获得的荣誉越高";
        yield return StartCoroutine(mb.DoModel());

        while (mb.status == MsgBoxClick.Wait)
            yield return 0;
        if (mb.status == MsgBoxClick.Ok)
        {
            // sned data
            OnFetchReward();
        }
    }

    void Challenge(int id)
    {
        if (canChallenge)
        {
            // id is the row index that LoadChallengeFame stored on the button.
            uint u = challengeRank[id].uin;
            int rank = challengeRank[id].rank;

            OnFamePK(u,rank);
        }
        else
        {
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "斗剑还处于冷却时间,使用加速功能可以开始斗剑";
        }
    }

    void OnPrevPage()
    {
        // The 200-coin cost tip appears until the player ticks its checkbox; ischecked then skips
        // it on later clicks.
        if (fameData.ischecked == false)
        {
            StartCoroutine(CheckedBox());
        }
        else
        {
            OnPrevPageImpl();
        }

    }


    IEnumerator CheckedBox()
    {
        CostTips costtip = CostTips.Create();
        costtip.Text = string.Format("x{0}",200);
        costtip.SetIcon(MoneyType.Coin);
        yield return StartCoroutine(costtip.DoModel());
        while (costtip.status == MsgBoxClick.Wait)
            yield return 0;
        if (costtip.status == MsgBoxClick.Ok)
        {
            // The checkbox is stored only when the player confirms with Ok.
            fameData.ischecked = costtip.ischecked;
            OnPrevPageImpl();
        }
    }

     void OnPrevPageImpl()
    {
        // Coins are checked after the confirmation, so the tip can be accepted and still be
        // refused here.
        if ( ActorManager.Instance.Coin < 200)
        {
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "您的银币不足";
            return;
        }

        // Slot 2 is the challenge-list button that RefreshChallengeUI toggles. It stays off while
        // the request is pending.
        const int LEFT_BTN = 2;
        SetButtonEnable(LEFT_BTN, false);
        int page = fameData.turnPage + 1;
        OnFetchChallengeFameList(page,true);
    }

    void OnPgDn()
    {
        int totalPage = curPage > 1 ? (curPage - 1) * fameData.wordNum + worldRanklist.Count :
                                       worldRanklist.Count;

        // Stops on an empty list or when the last entry shown is the last one that exists.
        if ( worldRanklist.Count == 0 ||  totalPage == fameData.totalWorldNum) return;
            
        const int RIGHT_BTN = 1;
        SetButtonEnable(RIGHT_BTN, false);
        curPage++;

        // The anchor is the last rank shown. A page ranked 9–16 sends 16 to get the entries after
        // it.
        int rank = worldRanklist[(worldRanklist.Count - 1)].rank;
        OnFetchWordFameList(rank,8);
    }

    void OnPgUp()
    {
 
        if ( worldRanklist.Count == 0 || curPage == 1 ) return;


        const int LEFT_BTN = 0;
        SetButtonEnable(LEFT_BTN, false);

        int curNode = 0;
        int startidx = 0;

        curPage--;
        curNode = worldRanklist[0].rank;
        // With a first row of rank 17, startidx is 17 − 9 = 8. That is the anchor OnPgDn sent to
        // load the page ranked 9–16.
        startidx = curNode - (8 + 1);

            OnFetchWordFameList(startidx,8);
    }

    public void RefreshChallengeUI()
    {
        // Old rows are cleared before the null check, so empty data still empties the list.
        ClearChallengeFame();

        if ( challengeRank == null ||  challengeRank.Length == 0) return;

        // The button for higher ranks is enabled only when rank 1 is not listed, and not when the
        // player holds rank 1 and the list starts at rank 2.
        int id = System.Array.FindIndex<RankInfo>(challengeRank, (RankInfo P) => { return P.rank == 1; });

        bool flag = (fameData.mineRank == 1 && challengeRank[0].rank == 2) ? false : true;

        bool enable = id < 0 ? true : false;
        enable = enable && flag;
        
        const int PAGE_BTN = 2;
        SetButtonEnable(PAGE_BTN, enable);

        // Row i is attached to FameSortNode[i], so the array must have at least as many slots as
        // challengeRank has entries.
        for (int i = 0; i < challengeRank.Length; i++)
        {
            LoadChallengeFame( i);
        }
    }

    void ClearChallengeFame()
    {
        foreach (Transform item in curChallengeFameNode )
        {
            chfamePool.Despawn(item);
        }

        curChallengeFameNode.Clear();

    }

    void ClearWorldFame()
    {
        foreach (Transform item in curWordlFameNode )
        {
            worldfamePool.Despawn(item);
        }

        curWorldRanklist.Clear();
        curWordlFameNode.Clear();
       
    }

    /// <summary>
    /// Slots 0 and 1 are the world list's left and right buttons, and slot 2 is the challenge page
    /// button. Turning the collider off makes a disabled button ignore clicks.
    /// </summary>
    void SetButtonEnable( int id,bool enable)
    {
        NGUITools.SetActive(pageBtn[id].press, enable);
        NGUITools.SetActive(pageBtn[id].unpress, !enable);
        pageBtn[id].collider.enabled = enable;
    }

    public void SetGetButtonDisable()
    {
        bnget.spriteName = "ui_skill_bottomback_lock";
        lbget.color = Color.gray;

        getCollider.enabled = false;
    }

    public void SetAcclerateEnable( bool enable)
    {
        string picName = enable ? "ui_skill_bottomback" : "ui_skill_bottomback_lock";
        Color color = enable ? Color.green : Color.gray;

        lbaccelerate.color = color;
        bnaccelerate.spriteName = picName;

        aclCollider.enabled = enable;
    }
}
