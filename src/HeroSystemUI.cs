/*
 * Runs a two-tab hero screen: one tab fills tavern slots from the hero table IDs in heroData, and
 * the other lists the player's heroes as items spawned from the "heroPool" spawn pool. Refresh,
 * hire and fire actions do not change data here. They check heroData's request flags, often ask
 * for confirmation, and then raise OnReqRefresHero, OnReqHireHero or OnReqFireHero. Results come
 * back through OnRefreshHeroEvent, OnHireHeroEvent and OnFireHeroEvent, which redraw slots,
 * progress bars and button states. SetData has to run before Start, because InitUI reads heroData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class HeroSystemUI : UIBase
{
    /// <summary>
    /// Raised with 0 for a free refresh and 1 for a manual refresh; the same number picks the
    /// refresh button to re-enable.
    /// </summary>
    public delegate void ReqRefresHero(int ntype); //刷新表现 
    public event ReqRefresHero OnReqRefresHero;
    /// <summary>
    /// Carries the hero table ID stored in the chosen tavern slot, not an actor id.
    /// </summary>
    public delegate void ReqHireHero(int heroid); // 招募表现
    public event ReqHireHero OnReqHireHero;
    /// <summary>
    /// Carries the actor id that SetFireHero stores on the fire button.
    /// </summary>
    public delegate void ReqFireHero(int id); //解雇表现
    public event ReqFireHero OnReqFireHero;

    /// <summary>
    /// Divisor that turns the paid amount into the fame bar's fill (set to 400 in InitData).
    /// </summary>
    private int xCoin;
    /// <summary>
    /// Divisor for the hero bar's fill (set to 1000 in InitData).
    /// </summary>
    private int yCoin;
    /// <summary>
    /// Compared with ActorManager.Instance.Gold before a manual refresh, and shown in the cost
    /// prompt as "x10".
    /// </summary>
    private int consumeGold; //消耗的金币
    /// <summary>
    /// Index into parentNode and tabButton of the tab that is shown pressed.
    /// </summary>
    private int curTabindex;
    private List<PlayerData> playerlist;
    /// <summary>
    /// SetFireHero and ClearHeroItem keep this in step with hireItemNode; OnHireHeroEvent adds an
    /// id here without a node.
    /// </summary>
    private List<int> hirehero = new List<int>(); // 招募已有的英雄actorid
    private List<int> hero = new List<int>(); // 可以招募的英雄表中ID
    /// <summary>
    /// ClearHeroItem empties this before every rebuild, so the Add in SetFireHero never meets a key
    /// left from an earlier pass.
    /// </summary>
    private Dictionary<int, Transform> hireItemNode = new Dictionary<int, Transform>(); //actorid
    /// <summary>
    /// Tavern slots; a heroid of 0 or less marks a slot as empty.
    /// </summary>
    public Herolist[] herolist;
    public TabItem[] tabButton;
    public UISlider fameProgressbar;
    public UISlider heroProgressbar;
    public UILabel lbtime; //刷新倒计时
    public UILabel gold;
    public UISlicedSprite freeButton;
    /// <summary>
    /// Content root per tab, active only for the pressed tab.
    /// </summary>
    public Transform[] parentNode;
    /// <summary>
    /// Row anchor in the hired list, indexed by position in the sorted player list, so it needs at
    /// least one entry per player.
    /// </summary>
    public Transform[] heroNode;
    /// <summary>
    /// Index 0 is the free refresh button and index 1 the manual one, matching the ntype values.
    /// </summary>
    public RefreshButton[] refreshButton;//免费和手动刷新
    private SpawnPool heroPool;
    private HeroData heroData;


    private void Start()
    {
        // InitData runs before InitUI; InitUI then reads heroData, which SetData must already have
        // set.
        base.Start();
        InitData();
        InitUI();
    }

    public void SetData(HeroData data)
    {
        heroData = data;
    }

    private void InitData()
    {
        playerlist = ActorManager.Instance.playerList;
        xCoin = 400;
        yCoin = 1000;
        consumeGold = 10;

    }

    public void SetGold()
    {
        gold.text = ActorManager.Instance.Gold.ToString();
    }

    /// <summary>
    /// If the pool is missing, the method stops before any tab state is set or any slot is filled.
    /// </summary>
    private void InitUI()
    {

        if (!PoolManager.Pools.TryGetValue("heropool", out heroPool))
        {
            Debugger.LogError("can't find the heropool!");
            return;
        }

        curTabindex = 0;
        SetBtnState(0, true);
        SetBtnState(1, false);

        SetCurHero();

    }

    private void OnButtonClick(System.Object e)  //tabButton的sender 
    {
        // e is the tab index; a click on the tab that is already active is ignored.
        int index = (int)e;
        if (!SetTabButtonState(index))
            return;

        SetCurTabItem((TabType)index);
    }

    private void SetCurTabItem(TabType ntype)
    {
        // The tavern case only hides slots without a hero and leaves filled slots as they are,
        // while the hired case rebuilds the whole list.
        switch (ntype)
        {
            case TabType.tavern:

                foreach (Herolist hero in herolist)
                {
                    if (hero.heroid <= 0)
                    {
                        SetEnableNode(hero, false);
                        NGUITools.SetActive(hero.heroIcon.gameObject, false);
                    }
                }

                break;

            case TabType.herohired:
                SetFireHero();
                break;
        }
    }
    private int SortPlayerByID(PlayerData left, PlayerData right)
    {
        // Orders players by ascending id.
        return left.id - right.id;
    }

    /// <summary>
    /// 已有英雄信息显示
    /// </summary>
    private void SetFireHero()
    {
        // Despawns the old items, sorts players by id and spawns one heroItem per player under
        // heroNode[i], so the rows follow id order.
        int count = playerlist.Count;
        ClearHeroItem();


        playerlist.Sort(SortPlayerByID);
        for (int i = 0; i < count; i++)
        {
            StringBuilder nameBuilder = new StringBuilder();
            PlayerData data = playerlist[i];
            Transform pPrefab = heroPool.prefabs["heroItem"];
            Transform heroClone = heroPool.Spawn(pPrefab);
            HeroItem item = heroClone.GetComponent<HeroItem>();

            int actorid = data.id;
            string iconname = data.iconPath;

            SetUITexIcon(item.icon, iconname);

            // The quality computed from intelligence picks a color prefix, and the name is wrapped
            // as NGUI color markup "[color]name[-]".
            int heroquality = (int)ActorManager.Instance.CalcQuality(data.intelligence);
            string qualitycolor = QualityColor.colors[heroquality];
            item.lv.text = data.level.ToString();
            nameBuilder.Append(qualitycolor);
            nameBuilder.Append(data.actorName);
            nameBuilder.Append("[-]");
            item.heroname.text = nameBuilder.ToString();

            // Stores the actor id on the fire button's proxy, with this object as its target.
            UIButtonIntProxy proxy = item.fireButton.GetComponent<UIButtonIntProxy>();
            proxy.data = actorid;
            proxy.target = gameObject;

            if (data.id == 1) // 主角不可解雇
            {
                item.fireButton.gameObject.SetActive(false);
            }
            else
            {
                item.fireButton.gameObject.SetActive(true);
            }

            // Career types not listed here leave the item's sprite unchanged, which on a reused
            // pooled item may be an older one.
            switch (data.careerType)
            {
                case CareerType.Tank:
                    {
                        item.career.spriteName = "ui_main_professionmark_wei";
                        break;
                    }
                case CareerType.Berserker:
                    {
                        item.career.spriteName = "ui_main_professionmark_dou";
                        break;
                    }
                case CareerType.Priest:
                    {
                        item.career.spriteName = "ui_main_professionmark_ce";
                        break;
                    }

            }

            Transform heroiteast = heroNode[i];
            // Both collections are filled together, so ClearHeroItem and OnFireHeroEvent can find
            // the node by actor id.
            hireItemNode.Add(actorid, heroClone);
            hirehero.Add(actorid);
            UnGfx.Attach(heroiteast, heroClone);

        }
    }

    private void ClearHeroItem()
    {
        // Returns every tracked item to the pool, then clears both collections, including hirehero
        // ids that had no node.
        foreach (KeyValuePair<int, Transform> iteast in hireItemNode)
        {
            heroPool.Despawn(iteast.Value);
        }

        hirehero.Clear();
        hireItemNode.Clear();

    }

    private bool SetTabButtonState(int id)
    {
        // Example: current tab 0 and click 1 releases 0, presses 1, stores 1 and returns true;
        // clicking 0 again returns false with no change.
        if (id == curTabindex)
            return false;

        SetBtnState(curTabindex, false);
        SetBtnState(id, true);

        curTabindex = id;
        return true;

    }

    private void SetBtnState(int id, bool bPress)
    {
        // The pressed tab shows its content and its press sprite; a released tab hides its content
        // and shows the unpress sprite.
        NGUITools.SetActive(parentNode[id].gameObject, bPress);
        NGUITools.SetActive(tabButton[id].press.gameObject, bPress);
        NGUITools.SetActive(tabButton[id].unpress.gameObject, !bPress);
    }

    //hero 招募界面
    public void SetCurHero()
    {

        // Hides every tavern slot and clears the hired items, then shows the refresh timers and
        // redraws the slots from heroData.
        foreach (Herolist l in herolist)
        {
            NGUITools.SetActive(l.heroIcon.gameObject, false);
            SetEnableNode(l, false);
            ClearHeroItem();
        }

        SetFreeRefreshtime(heroData.nextFree);
        SetManualTime(heroData.curPaid, heroData.resetTime);
        RefreshHero();
    }
    /// <summary>
    ///招募成功 
    /// </summary>
    /// <param name="heroid"></param>
    public void OnHireHeroEvent(int actorid, int heroid)
    {
        // Empties both progress bars, records the new actor id and blanks the tavern slot that
        // held heroid.
        SetProgressBar(0);
        hirehero.Add(actorid);
        ResetHeroInfo(heroid);
    }

    /// <summary>
    /// 解雇已有的英雄
    /// </summary>
    /// <param name="fireid"></param>
    public void OnFireHeroEvent(int fireid)
    {
        // Ids not in hirehero are ignored; otherwise the row returns to the pool and leaves both
        // collections.
        int findValue = hirehero.FindIndex(p => p == fireid);
        if (findValue >= 0)
        {
            hirehero.Remove(fireid);
            heroPool.Despawn(hireItemNode[fireid]);
            hireItemNode.Remove(fireid);
        }
    }


    private void OnFreeRefresh()
    {
       
        // bRefreshReq gates every refresh request; after that the free button is disabled until a
        // reply or a cancel.
        if (!heroData.bRefreshReq)
            return;

        SetRefreshButtonEnable(0, false);
        RefreshHero(0);
    }


    private void RefreshHero(int ntype)
    {
        // A tavern holding a Hero or Fame quality hero needs confirmation before its slots are
        // replaced.
        if (IsHaveHero())
        {
            StartCoroutine(IsRefreshHero(ntype));
        }
        else
        {
            OnReqRefresHero(ntype);
        }
    }

    private IEnumerator IsRefreshHero(int ntype)
    {
        MessageBox mb = MessageBox.Create(MsgBoxBtn.Both);
        mb.Text = "酒馆已有高级英雄,继续刷新？";

        yield return StartCoroutine(mb.DoModel());
        while (mb.status == MsgBoxClick.None) yield return null;

        // OK sends the request and leaves the button disabled until OnRefreshHeroEvent; cancel
        // re-enables button ntype so the player can try again.
        if (mb.status == MsgBoxClick.Ok)
        {
            OnReqRefresHero(ntype);
        }
        else
        {
            SetRefreshButtonEnable(ntype, true);
        }
    }


    private void OnManulaRefresh()
    {
       
        if (!heroData.bRefreshReq)
            return;

        // isChecked is set from the cost prompt's checkbox; when it is true, the prompt is
        // skipped.
        if (heroData.isChecked)
        {
            OnManulaRefreshImpl();
        }
        else
        {
            StartCoroutine(CheckedBox());
        }

    }

    private void OnManulaRefreshImpl()
    {
        // Example: 9 gold against a cost of 10 shows the warning, sends nothing and leaves the
        // button enabled.
        if (ActorManager.Instance.Gold < consumeGold)
        {
            ShowWarnTip("对不起,您的金币不足,请充值后再尝试");
            return;
        }

        SetRefreshButtonEnable(1, false);
        RefreshHero(1);
    }

    private IEnumerator CheckedBox()
    {
        CostTips costtip = CostTips.Create();
        costtip.Text = string.Format("x{0}", consumeGold);
        costtip.SetIcon(MoneyType.gold);

        yield return StartCoroutine(costtip.DoModel());

        while (costtip.status == MsgBoxClick.None) yield return null;

        // Only OK stores the checkbox and goes on; cancel drops the refresh.
        if (costtip.status == MsgBoxClick.Ok)
        {
            heroData.isChecked = costtip.ischecked;
            OnManulaRefreshImpl();
        }
    }


    private void OnApply(System.Object e)
    {
        if (!heroData.bHirerReq)
            return;

        // The hire limit is 8 heroes in playerlist.
        if (playerlist.Count >= 8)
        {
            ShowWarnTip("招募人数已满！");
            return;
        }

        // e is the slot index; an empty slot (heroid 0 or less) raises nothing.
        int index = (int)e;
        int heroid = herolist[index].heroid;

        if (heroid > 0)
            OnReqHireHero(heroid);

    }
    private void OnFire(System.Object e)
    {
        if (!heroData.bFireReq)
            return;

        // e carries the int from the fire button's proxy, which SetFireHero sets to the actor id.
        int index = (int)e;
        StartCoroutine(IsFireHero(index));
    }

    private IEnumerator IsFireHero(int id)
    {
        MessageBox mb = MessageBox.Create(MsgBoxBtn.Both);
        mb.Text = "英雄被解雇后连同身上的所有装备\n和技能都将消失,是否确认解雇";

        yield return StartCoroutine(mb.DoModel());
        while (mb.status == MsgBoxClick.None) yield return null;

        // Only OK raises the fire request; cancel does nothing.
        if (mb.status == MsgBoxClick.Ok)
        {
            OnReqFireHero(id);
        }
    }

    public void OnRefreshHeroEvent(HeroRefreh_Resp r)
    {
        // The refresh kind comes from heroData.curType, not from the reply.
        Refreshtype ntype = (Refreshtype)heroData.curType;
        switch (ntype)
        {
            case Refreshtype.free:
                RefreshHero();
                // Example: nextFree 3600 keeps the free button disabled; 0 or less enables it.
                bool bwait = (heroData.nextFree > 0) ? true : false;
                SetRefreshButtonEnable(0, !bwait);
                break;

            case Refreshtype.manual:
                RefreshHero();
                SetRefreshButtonEnable(1, true);
                SetManualTime(r.paid, heroData.resetTime);
                break;

        }

    }

    public void SetManualTime(int paid, int lefttime)
    {
        // With heroData.resetTime at 0 or less the bars are drawn empty whatever paid is, and the
        // gold label is refreshed as well.
        paid = (heroData.resetTime > 0) ? paid : 0;
        SetProgressBar(paid);
        SetGold();

    }
    /// <summary>
    /// 设置免费刷新的时间显示
    /// </summary>
    /// <param name="val">val秒数或者为0</param>
    public void SetFreeRefreshtime(int val)
    {
        // 0 or less means a free refresh is ready now.
        if (val <= 0)
        {
            SetRefreshButtonEnable(0, true);
            lbtime.text = "00:00:00";
            return;
        }

        SetRefreshButtonEnable(0, false);
        lbtime.text = UnixTime.ConvertoStringTime(val);

    }

    public void RefreshHero()
    {
        if (hero == null)
            return;

        // Slot i gets hero[i]; slots from hero.Count on keep their earlier content.
        RefeshData();

        for (int i = 0; i < hero.Count; i++)
        {
            int herorsid = hero[i];
            SetHero(herorsid, i);
        }

    }

    private bool IsHaveHero()
    {
        // True as soon as any listed hero's table row has Hero or Fame quality.
        for (int i = 0; i < hero.Count; i++)
        {
            int herorsid = hero[i];
            HeroTable herotable = heroData.heroTable.GetMapValue(herorsid);
            HeroQuality quality = (HeroQuality)herotable.quality;
            if (quality == HeroQuality.Hero || quality == HeroQuality.Fame)
            {
                return true;
            }
        }

        return false;
    }

    private void RefeshData()
    {
        hero = heroData.hero;
    }


    private void SetHero(int heroid, int id)
    {
        // IDs past the last slot or missing from heroTable leave the slot unchanged.
        if (id >= herolist.Length)
            return;

        if (!heroData.heroTable.ContainsKey(heroid))
            return;

        Herolist list = herolist[id];

        HeroTable herotable = heroData.heroTable[heroid];
        StringBuilder builder = new StringBuilder();
        string qualitycolor = QualityColor.colors[herotable.quality];
        builder.Append(qualitycolor);
        builder.Append(herotable.name);
        builder.Append("[-]");

        switch (herotable.career)
        {
            case (int)CareerType.Tank:
                {
                    list.careerIcon.spriteName = "ui_main_professionmark_wei";
                    break;
                }
            case (int)CareerType.Berserker:
                {
                    list.careerIcon.spriteName = "ui_main_professionmark_dou";
                    break;
                }
            case (int)CareerType.Priest:
                {
                    list.careerIcon.spriteName = "ui_main_professionmark_ce";
                    break;
                }
        }


        list.name.text = builder.ToString();
        list.career.text = ActorManager.Instance.GetCareerName((CareerType)herotable.career);
        string strname = heroData.GetHeroQualityName((HeroQuality)herotable.quality);
        // Swaps the name for the quality name inside the same markup, so "[color]name[-]" becomes
        // "[color]qualityname[-]".
        builder.Replace(herotable.name, strname);

        list.quality.text = builder.ToString();
        list.practice.text = herotable.practice.ToString();
        list.intelligence.text = herotable.intelligence.ToString();
        // The icon path is read from rsTable through the hero's rsid.
        string urlpath = heroData.rsTable[herotable.rsid].icon;
        NGUITools.SetActive(list.heroIcon.gameObject, true);

        SetUITexIcon(list.heroIcon, urlpath);

        // Storing heroid lets OnApply request this hero and lets ResetHeroInfo find the slot
        // later.
        list.heroid = heroid;

        SetEnableNode(list, true);

    }

    private void ResetHeroInfo(int heroid)
    {
        Herolist list = null;
        // Takes the first slot holding heroid; if none matches, nothing is reset.
        list = Array.Find(herolist, p => p.heroid == heroid);
        if (list == null)
        {
            return;
        }

        list.name.text = string.Empty;
        list.career.text = string.Empty;
        list.quality.text = string.Empty;
        list.practice.text = string.Empty;
        list.intelligence.text = string.Empty;
        NGUITools.SetActive(list.heroIcon.gameObject, false);
        list.heroid = 0;

        SetEnableNode(list, false);
    }

    public void SetProgressBar(int coin)
    {
        // Example: coin 200 gives 200/400 = 0.5 for the fame bar and 200/1000 = 0.2 for the hero
        // bar, each rounded to three decimals.
        decimal fcoin = Math.Round((decimal)coin / xCoin, 3);
        decimal hcoin = Math.Round((decimal)coin / yCoin, 3);

        fameProgressbar.sliderValue = (float)fcoin;
        heroProgressbar.sliderValue = (float)hcoin;
    }
    private void SetEnableNode(Herolist hero, bool benable)
    {
        // A null slot is ignored; enabling turns on the collider and the press visual, and
        // disabling shows the unpress visual.
        if (hero == null)
            return;

        hero.boxCollider.enabled = benable;
        NGUITools.SetActive(hero.press, benable);
        NGUITools.SetActive(hero.unpress, !benable);
    }

    private void ShowWarnTip(string msg)
    {
        // The single-button box is not awaited; the caller returns right away.
        MessageBox msgBox = MessageBox.Create(MsgBoxBtn.Single);
        msgBox.Text = msg;
    }

    public void SetRefreshButtonEnable(int id, bool enable)
    {
        // Enabling turns on the collider and press visual; disabling shows the unpress visual, as
        // in SetEnableNode.
        refreshButton[id].collider.enabled = enable;
        NGUITools.SetActive(refreshButton[id].press, enable);
        NGUITools.SetActive(refreshButton[id].unpress, !enable);
    }


}
