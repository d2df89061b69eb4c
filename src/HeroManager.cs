/*
 * Tracks the player's hero roster and the backpack items, turning server replies and config tables
 * into local state. HeroManager sends refresh, list, hire and fire requests over SocketClient.
 * When each reply arrives it updates HeroData and the actor, formation and item state, and passes
 * the result to HeroSystemUI if that window is open. It also runs two timers that count down the
 * free-refresh and reset times from a server-time snapshot. The ItemBase subclasses fill
 * themselves from a server item plus the goods table and a per-kind table. ItemData files items
 * into per-kind lists and splits them into stacks of at most 99 and then into numbered pages.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroManager : ISystem
{
    /// <summary>
    /// Set by the constructor and cleared by ShutDown, so it points at the most recently
    /// constructed manager until shutdown.
    /// </summary>
    public static HeroManager Instance
    {
        get;
        private set;
    }
    /// <summary>
    /// Registering in the constructor means Instance is available before Start runs, but heroData
    /// stays null until Start.
    /// </summary>
    public HeroManager()
    {
        HeroManager.Instance = this;
    }

    /// <summary>
    /// Created in Start. Every request and response handler writes into it, and the UI is given
    /// this same object through SetData.
    /// </summary>
    HeroData heroData;
    HeroSystemUI heroUI;

    //本地时间和服务器的时间差值计算
    private int beginfreeSvrTime;
    private int beginfreeleftTime;

    /// <summary>
    /// Snapshot pair for the reset countdown: the server time when the reply arrived and the time
    /// left at that moment. OnManualTimer derives the current remainder from these two values.
    /// </summary>
    private int beginManualSvrTime;
    private int beginManualleftTime;
    /// <summary>
    /// Non-null only while the matching timer is registered with Timer.Instance. The Begin and End
    /// methods use this to avoid registering twice or removing twice.
    /// </summary>
    TimerProc freetimeProc;
    TimerProc manualtimeProc;
    /// <summary>
    /// Pending hire and fire requests, keyed by the request's seq. The response handler looks up
    /// the response's seq here to learn which hero id the request was about.
    /// </summary>
    public Dictionary<int, CurHeroInfo> localInfo = new Dictionary<int, CurHeroInfo>();

    /// <summary>
    /// Toggles the hero window. Show(true) creates it once and returns the same instance on later
    /// calls. Show(false) closes it and returns null. Show(false) with no window open also returns
    /// null, because heroUI is null.
    /// </summary>
    [UICommandHandlerAttribute("ShowHero")]
    public UIBase Show(bool flag)
    {
        if (!flag && heroUI != null)
        {
            heroUI.Close();
            heroUI = null;
            return null;
        }
        else if (flag && heroUI == null)
        {
            // The request handlers are subscribed only at creation. Reopening after a close builds
            // a fresh window with fresh subscriptions, so handlers are not added twice to one
            // window.
            heroUI = UIBase.CreateUI<HeroSystemUI>("Prefabs/UI/HeroSystemUI");

            heroUI.OnUIClosed += OnUIClosed;
            // The window receives the shared HeroData object. The response handlers below mutate
            // it before notifying the window.
            heroUI.SetData(heroData);
            heroUI.OnReqRefresHero += ReqRefresHero;
            heroUI.OnReqHireHero += ReqHireHero;
            heroUI.OnReqFireHero += ReqFireHero;
        }
        return heroUI;
    }

    /// <summary>
    /// Called when the window closes itself. Dropping the reference makes the next Show(true)
    /// create a new window and stops the response handlers from updating a closed one.
    /// </summary>
    private void OnUIClosed(UIBase ui)
    {
        heroUI = null;
    }

    public void ShutDown()
    {
        Instance = null;
    }

    /// <summary>
    /// heroData is created before the listeners are registered, so a reply that arrives right away
    /// has somewhere to be stored. SendOffEvent triggers a full hero-list fetch, and money changes
    /// refresh the gold display.
    /// </summary>
    public void Start()
    {
        heroData = new HeroData();
        SocketClient.Instance.AddListener(new HeroRefreh_Resp(), new MsgDelegate(RspRefreshHero));
        SocketClient.Instance.AddListener(new HeroList_Resp(), new MsgDelegate(RspFetchHero));
        SocketClient.Instance.AddListener(new HeroHire_Resp(), new MsgDelegate(RspHireHero));
        SocketClient.Instance.AddListener(new HeroFire_Resp(), new MsgDelegate(RspFireHero));

        FrameWork.Instance.SendOffEvent += ReqFetchHero;
        ActorManager.Instance.MoneyChanage += OnMoneyChange;

    }

    // 月光币修改触发事件
    public void OnMoneyChange()
    {
        // Only pushes the new gold value to the window when it is open. Nothing is cached here.
        if (heroUI)
        {
            heroUI.SetGold();
        }
    }

    /// <summary>
    /// Marks a refresh as in flight by clearing bRefreshReq. RspRefreshHero sets it back whether
    /// the server succeeds or fails. The chosen type is also remembered in curType.
    /// </summary>
    public void ReqRefresHero(int ntype)
    {
        heroData.bRefreshReq = false;
        HeroRefreh_Req req = new HeroRefreh_Req();
        req.type = ntype;
        heroData.curType = ntype;
        SocketClient.Instance.Write(req);
    }

    /// <summary>
    /// Remembers the hero id under the request's seq before sending. RspHireHero can then find
    /// which offered hero to remove from the list, because the reply is matched by seq.
    /// </summary>
    public void ReqHireHero(int heroid)
    {
        heroData.bHirerReq = false;
        HeroHire_Req req = new HeroHire_Req();
        req.heroid = heroid;

        CurHeroInfo curInfo = new CurHeroInfo();
        curInfo.hireId = heroid;
        localInfo[req.seq] = curInfo;
        SocketClient.Instance.Write(req);
    }

    /// <summary>
    /// bRefreshReq is reset before the error check, so a failed refresh also ends the pending
    /// state. On success the offered heroes are replaced, the two countdowns are restarted from the
    /// reply, and the open window gets the whole response.
    /// </summary>
    public void RspRefreshHero(object msg)
    {
        heroData.bRefreshReq = true;
        HeroRefreh_Resp resp = msg as HeroRefreh_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        // The offered list is cleared and rebuilt from the reply. Ids of zero or below are
        // skipped, so they never appear as offered heroes.
        heroData.ClearHero();
        foreach (var id in resp.heroes)
        {
            if (id > 0)
                heroData.AddHero(id);
        }

        // 取得免费刷新时间
        heroData.nextFree = (int)(resp.nextFree - FrameWork.Instance.ServerTime);
        // Both deadlines arrive as absolute server times and are stored as time remaining. For
        // example, resetTime 1300 at ServerTime 1000 gives 300. A deadline already in the past
        // gives zero or a negative value.
        heroData.resetTime = (int)(resp.resetTime - FrameWork.Instance.ServerTime);
        heroData.curPaid = resp.paid;
        // The snapshot is written before the timers start. An already running timer therefore
        // picks up the new baseline on its next tick, even though Begin does not create a second
        // timer.
        beginfreeSvrTime = (int)FrameWork.Instance.ServerTime;
        beginfreeleftTime = heroData.nextFree;

        beginManualSvrTime = (int)FrameWork.Instance.ServerTime;
        beginManualleftTime = heroData.resetTime;

        // Timers start only for a positive remainder. When the time has already elapsed, no
        // countdown runs and the stored value stays at zero or below.
        if (heroData.nextFree > 0)
            BeginFreeTimer();
        if (heroData.resetTime > 0)
            BeginManualTimer();
        if (heroUI)
        {
            heroUI.OnRefreshHeroEvent(resp);
        }
    }


    /// <summary>
    /// Asks the server for the full hero list with no arguments. Start hooks it to SendOffEvent.
    /// </summary>
    public void ReqFetchHero()
    {
        HeroList_Req req = new HeroList_Req();
        SocketClient.Instance.Write(req);
    }

    /// <summary>
    /// Applies the same list and countdown update as RspRefreshHero. The difference is that the
    /// open window gets only the two timer values, not the whole response.
    /// </summary>
    public void RspFetchHero(object msg)
    {
        HeroList_Resp resp = msg as HeroList_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }
        heroData.ClearHero();
        foreach (var id in resp.heroes)
        {
            if (id > 0)
                heroData.AddHero(id);
        }

        //取得免费刷新时间
        heroData.nextFree = (int)(resp.nextFree - FrameWork.Instance.ServerTime);
        heroData.resetTime = (int)(resp.resetTime - FrameWork.Instance.ServerTime);
        heroData.curPaid = resp.paid;
        beginfreeSvrTime = (int)FrameWork.Instance.ServerTime;
        beginfreeleftTime = heroData.nextFree;

        beginManualSvrTime = (int)FrameWork.Instance.ServerTime;
        beginManualleftTime = heroData.resetTime;

        if (heroData.nextFree > 0)
            BeginFreeTimer();

        if (heroData.resetTime > 0)
            BeginManualTimer();

        if (heroUI)
        {
            heroUI.SetFreeRefreshtime(heroData.nextFree);
            heroUI.SetManualTime(heroData.curPaid, heroData.resetTime);
        }
    }



    /// <summary>
    /// bHirerReq is reset first, so a failed hire also clears the pending state. Both success and
    /// failure remove the offered hero that was recorded for this seq.
    /// </summary>
    public void RspHireHero(object msg)
    {
        HeroHire_Resp resp = msg as HeroHire_Resp;
        CurHeroInfo hireInfo = null;
        heroData.bHirerReq = true;
        // hireInfo stays null when no pending entry matches resp.seq. The error path checks for
        // that case before using it.
        localInfo.TryGetValue(resp.seq, out hireInfo);
        if (resp.actor != null)
        {
            Debugger.Log("hireHero id is:" + resp.actor.id.ToString());
        }
        // On a server error the candidate is still removed from the offered list, the error is
        // shown, and no player is added.
        if (resp.errno != 0)
        {
            if (hireInfo != null)
                heroData.RemoveHero(hireInfo.hireId);
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        // On success the hired actor becomes a player and curPaid is reset to zero. The hired id
        // is removed from the offered heroes.
        AddPlayer(resp.actor);
        heroData.curPaid = 0;
        heroData.RemoveHero(hireInfo.hireId);
        // The pending entry is removed here, only when the window is open, after the window has
        // been told which offered hero became which actor id.
        if (heroUI)
        {
            heroUI.OnHireHeroEvent(resp.actor.id, hireInfo.hireId);
            localInfo.Remove(resp.seq);
        }
    }

    public void ReqFireHero(int id)
    {
        heroData.bFireReq = false;
        HeroFire_Req req = new HeroFire_Req();
        req.id = id;
        CurHeroInfo curInfo = new CurHeroInfo();
        curInfo.fireId = id;
        localInfo[req.seq] = curInfo;
        SocketClient.Instance.Write(req);
    }

    /// <summary>
    /// bFireReq is reset before any check. The player's data is removed on success. The pending
    /// entry for this seq tells the window which id to drop.
    /// </summary>
    public void RspFireHero(object msg)
    {
        heroData.bFireReq = true;
        HeroFire_Resp resp = msg as HeroFire_Resp;
        Debugger.Log("fireHero id is:" + resp.id.ToString());
        // Every nonzero errno is shown to the player. Only errno 7090 continues into the removal
        // path below, and all other errors stop here.
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            if (resp.errno != 7090)
            {
                return;
            }
        }

        Debugger.Log(string.Format("fire hero id is:{0}", resp.id));
        // Removal uses the id from the response, not the id stored for the request. The stored
        // fireId is used only for the UI notification.
        RemovePlayerData(resp.id);
        CurHeroInfo hireinfo = null;

        // The pending entry is removed whether or not the window is open.
        if (localInfo.TryGetValue(resp.seq, out hireinfo))
        {
            int delteid = hireinfo.fireId;
            if (heroUI)
            {
                heroUI.OnFireHeroEvent(delteid);
            }
            localInfo.Remove(resp.seq);
        }
    }

    /// <summary>
    /// Builds a PlayerData from the server actor. The model and icon paths come from the rsTable
    /// row keyed by resId, so that row has to exist. The player is registered in the formation
    /// system and the actor list, both with position -1 to match pos.
    /// </summary>
    public void AddPlayer(ActorDataResp actor)
    {
        PlayerData playerData = new PlayerData();
        playerData.actorName = actor.name;
        playerData.id = actor.id;
        playerData.pos = -1;
        playerData.prefabPath = heroData.rsTable[actor.resId].model;
        playerData.iconPath = heroData.rsTable[actor.resId].icon;
        playerData.level = actor.level;
        playerData.cave = actor.cave;
        playerData.exercise = actor.exercise;
        playerData.force = actor.force;
        playerData.limitSkill = actor.limitSkill;
        playerData.careerType = (CareerType)actor.career;
        playerData.exp = actor.exp;
        playerData.intelligence = actor.intel;
        playerData.practice = actor.prac;
        playerData.resId = actor.resId;

        BattleFormationSys.Instance.AddPlayerPos(actor.id, -1);
        ActorManager.Instance.playerList.Add(playerData);
    }
    /// <summary>
    /// Before removing the player, each non-null equipped item is taken out of ItemData's equipped
    /// map. The formation slot and the actor entry are removed after that.
    /// </summary>
    void RemovePlayerData(int id)
    {
        PlayerData selPlayer = ActorManager.Instance.GetPlayer(id);
        ItemData itemData = ItemManager.Instance.GetItemData();
        foreach (var item in selPlayer.equipments)
        {
            if (item != null)
            {
                itemData.RemoveEquipedMent(item.uId);
            }
        }
        BattleFormationSys.Instance.RemovePlayerPos(id);
        ActorManager.Instance.RemovePlayer(id);
    }

    #region 计时器

    /// <summary>
    /// Each tick recomputes the remainder from the snapshot instead of decrementing it, so a late
    /// or skipped tick does not cause drift. The window is refreshed with the new value on every
    /// tick, including the final one.
    /// </summary>
    void OnFreeTimer(object obj)
    {
        if (heroData.nextFree > 0)
        {
            // For example, a snapshot of ServerTime 1000 with 300 left, ticking at ServerTime
            // 1120, gives 300 - 120 = 180.
            int curTime = (int)(FrameWork.Instance.ServerTime - beginfreeSvrTime);
            heroData.nextFree = beginfreeleftTime - curTime;
        }
        // Reaching zero or less stops the timer. Once it has stopped, the next refresh or fetch
        // reply with a positive remainder starts it again.
        if (heroData.nextFree <= 0)
        {
            EndFreeTimer();
        }

        if (heroUI)
        {
            heroUI.SetFreeRefreshtime(heroData.nextFree);
        }
    }

    /// <summary>
    /// Registers OnFreeTimer with Timer.Instance only when no timer is held, so repeated replies
    /// never stack callbacks.
    /// </summary>
    private void BeginFreeTimer()
    {
        if (freetimeProc == null)
        {
            freetimeProc = new TimerProc(1000, OnFreeTimer, true);
            Timer.Instance.Add(freetimeProc);
        }
    }
    /// <summary>
    /// Public and safe to call repeatedly. With no timer held it returns at once, and otherwise it
    /// unregisters and forgets the timer.
    /// </summary>
    public void EndFreeTimer()
    {
        if (freetimeProc == null)
            return;
        Timer.Instance.Remove(freetimeProc);
        freetimeProc = null;
    }
    /// <summary>
    /// Same snapshot arithmetic as the free timer, using the manual pair. The window is touched
    /// only once the reset time has run out, when its progress bar is set to zero.
    /// </summary>
    void OnManualTimer(object obj)
    {
        if (heroData.resetTime > 0)
        {
            int curTime = (int)(FrameWork.Instance.ServerTime - beginManualSvrTime);
            heroData.resetTime = beginManualleftTime - curTime;
        }
        if (heroData.resetTime <= 0)
        {
            EndManualTime();
        }

        if (heroUI && heroData.resetTime <= 0)
        {
            heroUI.SetProgressBar(0);
        }
    }
    /// <summary>
    /// Same single-registration guard as BeginFreeTimer, for the reset countdown.
    /// </summary>
    private void BeginManualTimer()
    {
        if (manualtimeProc == null)
        {
            manualtimeProc = new TimerProc(1000, OnManualTimer, true);
            Timer.Instance.Add(manualtimeProc);
        }
    }
    /// <summary>
    /// Safe to call repeatedly. It does nothing when no manual timer is held.
    /// </summary>
    public void EndManualTime()
    {
        if (manualtimeProc == null)
            return;
        Timer.Instance.Remove(manualtimeProc);
        manualtimeProc = null;
    }




    #endregion
}
/// <summary>
/// 背包物品基类数据
/// </summary>
public class ItemBase
{
    public ItemBaseType baseType;//物品类型 
    public int uId; //唯一标志Id
    public int goodId;//物品配表Id
    public int num;// 堆叠数
    public string name;//物品名称
    public QualityItem quality;//颜色品质
    public string description;// 描述
    public string icon; //图标
    public bool isBind; //绑定信息
    public int price; //售出价格
    public Goods goodsItem;//物品信息

    public ItemBase(ItemBaseType type)
    {
        baseType = type;
        num = 1;//default data
    }

    /// <summary>
    /// 物品使用
    /// </summary>
    public virtual void Use(int num, int playerid)
    {

    }

    /// <summary>
    ///  物品信息初始化
    /// </summary>
    public void InitBaseInfo(ItemBase_Resp bItem)
    {
        // Fields are filled only when ItemData exists and the goods table has a row for the
        // goodId. Otherwise they keep their defaults, with num at 1 from the constructor. The
        // goods row is kept in goodsItem for the subclasses' InitInfo.
        ItemData itemData = ItemManager.Instance.GetItemData();
        if (itemData != null)
        {
            // This is a Dictionary indexer, so a goodId that is not in the goods table throws
            // instead of returning null.
            goodsItem = itemData.goodsConfig[bItem.goodId];
            if (goodsItem != null)
            {
                uId = bItem.uId;
                goodId = bItem.goodId;
                num = bItem.num;
                name = goodsItem.name;
                quality = (QualityItem)goodsItem.quality;
                description = goodsItem.des;
                icon = goodsItem.icon;
                isBind = bItem.isBind;
                price = goodsItem.price;
            }
        }
    }
    // 不同类别初始化方法
    public virtual void InitInfo(ItemBase_Resp bItem)
    {

    }


}

/// <summary>
/// 装备物品数据
/// </summary>
public class EquipmentItemWrap : ItemBase
{
    public EquipmentType nType;//物品Type
    public int needLevel;//需求等级
    public int career;
    public int[] effect;// 基础属性
    public int[] pValue;
    public int[] chips = new int[3];
    public PlayerData player;//装备拥有者
    /// <summary>
    /// 强化信息
    /// </summary>
    public int strongLevel;//强化等级
    public AdProperty[] strongs;//副属性
    /// <summary>
    /// 极品信息
    /// </summary>
    public AdProperty[] extras;//极品属性
    public AdProperty[] extraMins;//极品属性最小值
    public AdProperty[] extraMaxs;//极品属性最大值

    /// <summary>
    /// //残片
    /// </summary>
    public FragmentTL[] flagments;//残片
    /// <summary>
    /// 附加属性
    /// </summary>
    public int additionId;//附加洗练属性Id
    /// <summary>
    /// 镶嵌信息
    /// </summary>
    public int hole;//孔数
    public StoneItemWrap[] stones;//镶嵌宝石

    /// <summary>
    /// 套装数据
    /// </summary>
    public Suit suitItem;//套装信息
    public bool equiped;
    public EquipmentItemWrap()
        : base(ItemBaseType.EquipmentItem)
    {

    }
}

/// <summary>
/// 技能书物品数据
/// </summary>
public class SkillBookItemWrap : ItemBase
{
    public ConsumeType nType;//消耗类型
    public int career;// 职业
    public int bookid;
    public SkillBookItemWrap()
        : base(ItemBaseType.ConsumeItem)
    {

    }
    // 物品使用  通知玩家解锁技能

    public override void Use(int num, int playerid)
    {
        // Adds this book's id to the target player's books and does nothing when the player id is
        // not found. The num argument is not used.
        PlayerData playerData = ActorManager.Instance.GetPlayer(playerid);
        if (playerData != null)
        {
            playerData.books.Add(bookid);
        }
    }
    public override void InitInfo(ItemBase_Resp bItem)
    {
        // InitBaseInfo must run first, because goodsItem.logicid is the key for the skill-book
        // table lookup.
        InitBaseInfo(bItem);
        ItemData itemData = ItemManager.Instance.GetItemData();
        if (itemData != null)
        {
            SkillBook skillbook = UnGfx.GetMapValue<SkillBook>(itemData.skillbookConfig, goodsItem.logicid);
            if (skillbook != null)
            {
                bookid = goodsItem.logicid;
                career = skillbook.career;
                nType = (ConsumeType)goodsItem.cType;
            }
        }
    }
}

// 阵法书
public class FormationBookItemWrap : ItemBase
{
    public ConsumeType nType;//消耗类型
    public int formationid;
    public FormationBookItemWrap()
        : base(ItemBaseType.ConsumeItem)
    {

    }

    /// <summary>
    /// Ignores both arguments and adds the formation id to the shared ActorManager list.
    /// </summary>
    public override void Use(int num, int playerid)
    {
        ActorManager.Instance.formationId.Add(formationid);
    }
    public override void InitInfo(ItemBase_Resp bItem)
    {
        // Sets goodsItem first. The formation id is taken directly from the goods row's logicid,
        // with no second table lookup.
        InitBaseInfo(bItem);
        ItemData itemData = ItemManager.Instance.GetItemData();
        if (itemData != null)
        {
            nType = (ConsumeType)goodsItem.cType;
            formationid = goodsItem.logicid;
        }
    }
}

/// <summary>
/// 消耗类通用物品数据
/// </summary>
public class ConsumeCommonItemWrap : ItemBase
{
    public ConsumeType nType;//消耗类型
    public int[] effect;//效果
    public int[] val;//值
    public int career;// 职业类型
    public ConsumeCommonItemWrap()
        : base(ItemBaseType.ConsumeItem)
    {

    }
    /// <summary>
    /// 物品使用
    /// </summary>
    public override void Use(int num, int playerid)
    {
        // Items of the Pakcs type have no effect here. For other types, only a positive player id
        // reaches the code that changes stats.
        if (nType == ConsumeType.Pakcs)
        {
            return;
        }
        else
        {
            if (playerid == -1)
            {
                for (int i = 0; i < effect.Length; i++)
                {
                }
            }
            else if (playerid > 0)
            {
                PlayerData playerData = ActorManager.Instance.GetPlayer(playerid);
                if (playerData == null)
                    return;
                // effect and val are parallel arrays: effect[i] names a property and val[i] is its
                // amount per item. Only the Exercis property changes anything.
                for (int i = 0; i < effect.Length; i++)
                {
                    SysProperty syspro = (SysProperty)effect[i];
                    if (syspro == SysProperty.Exercis)
                    {
                        // The amount scales with the count used. For example, val 50 with num 3
                        // adds 150 to exercise.
                        int expSumNum = val[i] * num;
                        playerData.exercise += expSumNum;
                    }
                }
            }
        }
    }
    // 初始化方法可以拆分。目前将表中数据对应写入列表相应位置
    public override void InitInfo(ItemBase_Resp bItem)
    {
        // Copies the effect, value and career arrays from the consume table row found through
        // logicid. Other fields stay at their defaults when no row is returned.
        InitBaseInfo(bItem);
        ItemData itemData = ItemManager.Instance.GetItemData();
        if (itemData != null)
        {
            ConsumeCommonItem commItem = UnGfx.GetMapValue<ConsumeCommonItem>(itemData.consumeCommonConfig, goodsItem.logicid);
            if (commItem != null)
            {
                effect = commItem.effect;
                val = commItem.value;
                career = commItem.career;
                nType = (ConsumeType)goodsItem.cType;
            }
        }
    }
}

/// <summary>
/// 功能类通用物品数据
/// </summary>
public class FunctionCommonItemWrap : ItemBase
{
    public FunctionType nType; //通用功能类型

    public FunctionCommonItemWrap()
        : base(ItemBaseType.FunctionItem)
    {

    }
    // 功能类型暂时未知 无使用
    // 初始化方法可以拆分。目前将表中数据对应写入列表相应位置
    public override void InitInfo(ItemBase_Resp bItem)
    {
        // Only the function type is taken from the goods row's cType. There is no per-kind table
        // for these items.
        InitBaseInfo(bItem);
        ItemData itemData = ItemManager.Instance.GetItemData();
        if (itemData != null)
        {
            nType = (FunctionType)goodsItem.cType;
        }
    }
}
/// <summary>
/// Fragment item. Its level and kind come from the fragment table row found through the goods row's
/// logicid.
/// </summary>
public class FragmentItemWrap : ItemBase
{
    public FunctionType nType; //通用功能类型
    public int lv;
    public int kind; // 装备类型 加一个残片类型

    public FragmentItemWrap()
        : base(ItemBaseType.FunctionItem)
    {

    }
    // 功能类型暂时未知 无使用
    // 初始化方法可以拆分。目前将表中数据对应写入列表相应位置
    public override void InitInfo(ItemBase_Resp bItem)
    {
        InitBaseInfo(bItem);
        ItemData itemData = ItemManager.Instance.GetItemData();
        if (itemData != null)
        {
            Fragment itemFragment = UnGfx.GetMapValue<Fragment>(itemData.fragmentConfig, goodsItem.logicid);
            lv = itemFragment.lv;
            kind = itemFragment.kind;
            nType = (FunctionType)goodsItem.cType;
        }
    }
}
/// <summary>
/// Gem item. The effect property, its value, its level and the equipment types it fits come from
/// the stone table.
/// </summary>
public class StoneItemWrap : ItemBase
{
    public FunctionType nType;//功能物品 宝石值
    public int[] eType;//装备类型
    public PropertyType effect;//多条属性 属性 属性加成值 限制等级类型
    public float pValue;
    public int level;
    public StoneItemWrap()
        : base(ItemBaseType.FunctionItem)
    {

    }
    /// <summary>
    /// Calls InitBaseInfo first, then uses goodsItem.logicid to find the stone row. All stone
    /// fields are left unset when no row comes back.
    /// </summary>
    public override void InitInfo(ItemBase_Resp bItem)
    {
        InitBaseInfo(bItem);
        ItemData itemData = ItemManager.Instance.GetItemData();
        if (itemData != null)
        {
            Stone itemStone = UnGfx.GetMapValue<Stone>(itemData.stoneConfig, goodsItem.logicid);
            if (itemStone != null)
            {
                effect = (PropertyType)itemStone.effect;
                nType = (FunctionType)goodsItem.cType;
                eType = itemStone.equipmentType;
                pValue = itemStone.pValue;
                level = itemStone.level;
            }
        }
    }
}
/// <summary>
/// 背包数据
/// </summary>

public class ItemData
{
    /// <summary>
    /// Largest stack one grid slot holds. Both SetPageData and GetGirdNum split a larger num into
    /// several slots of this size.
    /// </summary>
    public const int itemGirdNum = 99;// 物品子项格子数
    public const int warnGird = 500; // 报警格子数
    public int maxGird = 525;//初始格子数

    /// <summary>
    /// 物品列表（Id，物品数据）
    /// </summary>
    public Dictionary<int, ItemBase> items = new Dictionary<int, ItemBase>();

    /// <summary>
    /// Sale quantities keyed by item uid. Setting the same uid again overwrites the earlier count.
    /// </summary>
    public Dictionary<int, int> soldMap = new Dictionary<int, int>();//出售物品
    public SoldState soldState;//出售状态
    public Dictionary<int, Stone> stoneConfig;//物品表
    public Dictionary<int, Fragment> fragmentConfig;//物品表
    public Dictionary<int, ConsumeCommonItem> consumeCommonConfig;//物品表
    public Dictionary<int, SkillBook> skillbookConfig;//物品表
    public Dictionary<int, Goods> goodsConfig;//物品表
    public Dictionary<int, EquipmentItem> equipmentConfig;//物品表
    /// <summary>
    /// 待定
    /// </summary>
    public Dictionary<int, EquipmentItemWrap> equipmentMap = new Dictionary<int, EquipmentItemWrap>();//装备列表
    /// <summary>
    /// Equipped items keyed by uid. RemovePlayerData removes a fired player's equipment from here.
    /// </summary>
    public Dictionary<int, EquipmentItemWrap> equiptedMap = new Dictionary<int, EquipmentItemWrap>();//穿戴装备类型列表
    public Dictionary<int, FunctionCommonItemWrap> functionComMap = new Dictionary<int, FunctionCommonItemWrap>();
    public Dictionary<int, StoneItemWrap> stoneMap = new Dictionary<int, StoneItemWrap>();
    public Dictionary<int, FragmentItemWrap> fragmentMap = new Dictionary<int, FragmentItemWrap>(); //加的残片类
    public Dictionary<int, FormationBookItemWrap> formationMap = new Dictionary<int, FormationBookItemWrap>();
    public Dictionary<int, SkillBookItemWrap> skillBooksMap = new Dictionary<int, SkillBookItemWrap>();
    public Dictionary<int, ConsumeCommonItemWrap> consumeCommonMap = new Dictionary<int, ConsumeCommonItemWrap>();

    /// <summary>
    /// Pages keyed from 1, each holding at most one page of GirdData. InitPageData clears all six
    /// and then fills only the one for the selected type.
    /// </summary>
    public Dictionary<int, List<GirdData>> normalPageItem = new Dictionary<int, List<GirdData>>();// <pageNum,哥子物品子项></>
    public Dictionary<int, List<GirdData>> equipMentPageItem = new Dictionary<int, List<GirdData>>();
    public Dictionary<int, List<GirdData>> stonePageItem = new Dictionary<int, List<GirdData>>();
    public Dictionary<int, List<GirdData>> skillPageItem = new Dictionary<int, List<GirdData>>();
    public Dictionary<int, List<GirdData>> formatPageItem = new Dictionary<int, List<GirdData>>();
    public Dictionary<int, List<GirdData>> fragmenPageItem = new Dictionary<int, List<GirdData>>();


    /// <summary>
    /// Per-kind lists that feed the pages. The Add methods below keep each list free of duplicate
    /// uIds.
    /// </summary>
    public List<ItemBase> equipMentList = new List<ItemBase>();// 装备列表
    public List<ItemBase> stoneList = new List<ItemBase>();//宝石列表
    public List<ItemBase> formatList = new List<ItemBase>();// 阵法列表
    public List<ItemBase> skillBookList = new List<ItemBase>();//技能书列表
    public List<ItemBase> normalList = new List<ItemBase>();// 普通列表，其余待定中有
    public List<ItemBase> fragmentList = new List<ItemBase>();//残片
    /// <summary>
    /// Set by InitPageData and read by CalcPage to choose which page dictionary to fill. CalcPage
    /// depends on InitPageData having set it first.
    /// </summary>
    private ItemType curType;
    /// <summary>
    /// 物品配表初始化
    /// </summary>
    public void Start()
    {
        // Loads the config tables. The type lookups and InitInfo methods read these tables, so
        // this has to run before them.
        stoneConfig = TableMgr.Instance.GetConfig<Stone>();
        fragmentConfig = TableMgr.Instance.GetConfig<Fragment>();
        consumeCommonConfig = TableMgr.Instance.GetConfig<ConsumeCommonItem>();
        skillbookConfig = TableMgr.Instance.GetConfig<SkillBook>();
        goodsConfig = TableMgr.Instance.GetConfig<Goods>();
        equipmentConfig = TableMgr.Instance.GetConfig<EquipmentItem>();
    }

    /// <summary>
    /// Returns the goods row's cType as a ConsumeType. It returns the enum's zero value when goodId
    /// is not in the goods table.
    /// </summary>
    public ConsumeType GetConsumeType(int goodId)
    {
        ConsumeType res = (ConsumeType)0;
        Goods good;
        if (goodsConfig.TryGetValue(goodId, out good))
            res = (ConsumeType)good.cType;
        return res;
    }

    public FunctionType GetFunctionType(int goodId)
    {
        FunctionType res = (FunctionType)0;
        Goods good;
        if (goodsConfig.TryGetValue(goodId, out good))
            res = (FunctionType)good.cType;
        return res;
    }
    public void AddSoldItem(int uid, int num)
    {
        soldMap[uid] = num;
    }

    public void RemoveEquipedMent(int uId)
    {
        EquipmentItemWrap item = null;
        if (equiptedMap.TryGetValue(uId, out item))
        {
            equiptedMap.Remove(uId);
        }
    }

    /// <summary>
    /// Unknown uids are ignored. Otherwise the item is taken out of its per-kind map and list, and
    /// finally out of items. The kind is chosen from baseType and then from the goods table's
    /// cType.
    /// </summary>
    public void RemoveItem(int uid)
    {
        ItemBase item;
        if (!items.TryGetValue(uid, out item))
            return;
        ItemBaseType type = item.baseType;
        if (type == ItemBaseType.FunctionItem)
        {
            FunctionType funType = GetFunctionType(item.goodId);
            if (funType == FunctionType.Gem)
            {
                stoneMap.Remove(uid);
                // List.Find returns null when no entry matches, and List.Remove(null) then just
                // returns false, so a missing list entry does not throw.
                stoneList.Remove(stoneList.Find(delegate (ItemBase p) { return p.uId == uid; }));
            }
            else if (funType == FunctionType.Fragment)
            {
                fragmentMap.Remove(uid);
                fragmentList.Remove(fragmentList.Find(delegate (ItemBase p) { return p.uId == uid; }));
            }
            else
            {
                functionComMap.Remove(uid);
                normalList.Remove(normalList.Find(delegate (ItemBase p) { return p.uId == uid; }));
            }
        }
        else if (type == ItemBaseType.ConsumeItem)
        {
            ConsumeType concType = GetConsumeType(item.goodId);
            if (concType == ConsumeType.Skillbook)
            {
                skillBooksMap.Remove(uid);
                skillBookList.Remove(skillBookList.Find(delegate (ItemBase p) { return p.uId == uid; }));
            }
            else if (concType == ConsumeType.FormationBook)
            {
                formationMap.Remove(uid);
                formatList.Remove(formatList.Find(delegate (ItemBase p) { return p.uId == uid; }));
            }
            else
            {
                consumeCommonMap.Remove(uid);
                normalList.Remove(normalList.Find(delegate (ItemBase p) { return p.uId == uid; }));
            }
        }
        else if (type == ItemBaseType.EquipmentItem)
        {
            // Equipment is removed from its map and list only when the map has it. The items entry
            // is removed in every case.
            if (equipmentMap.ContainsKey(uid))
            {
                equipmentMap.Remove(uid);
                equipMentList.Remove(equipMentList.Find(delegate (ItemBase p) { return p.uId == uid; }));
            }
        }
        // Runs for every base type, so items loses the uid even when no per-kind branch matched.
        items.Remove(uid);
    }
    /// <summary>
    /// 添加技能书物品
    /// </summary>
    public void AddSkillItem(ItemBase item)
    {
        // Linear search by uId. An item whose uId is already in the list is skipped, so adding the
        // same item twice leaves one entry. The other Add methods follow the same rule.
        int uid = item.uId;
        ItemBase matchItem = skillBookList.Find(delegate (ItemBase p) { return p.uId == uid; });
        if (matchItem == null)
        {
            skillBookList.Add(item);
        }
    }
    /// <summary>
    /// 添加阵法书物品
    /// </summary>
    public void AddFormatItem(ItemBase item)
    {
        int uid = item.uId;
        ItemBase matchItem = formatList.Find(delegate (ItemBase p) { return p.uId == uid; });
        if (matchItem == null)
        {
            formatList.Add(item);
        }
    }
    /// <summary>
    /// 添加宝石物品
    /// </summary>
    public void AddStoneItem(ItemBase item)
    {
        int uid = item.uId;
        ItemBase matchItem = stoneList.Find(delegate (ItemBase p) { return p.uId == uid; });
        if (matchItem == null)
        {
            stoneList.Add(item);
        }
    }
    /// <summary>
    /// 添加普通物品
    /// </summary>
    public void AddNormaItem(ItemBase item)
    {
        int uid = item.uId;
        ItemBase matchItem = normalList.Find(delegate (ItemBase p) { return p.uId == uid; });
        if (matchItem == null)
        {
            normalList.Add(item);
        }
    }
    public void AddFragmentItem(ItemBase item)
    {
        int uid = item.uId;
        ItemBase matchItem = fragmentList.Find(delegate (ItemBase p) { return p.uId == uid; });
        if (matchItem == null)
        {
            fragmentList.Add(item);
        }
    }

    /// <summary>
    /// 清空分页数据
    /// </summary>
    public void ClearPageData()
    {
        normalPageItem.Clear();
        equipMentPageItem.Clear();
        stonePageItem.Clear();
        skillPageItem.Clear();
        formatPageItem.Clear();
        fragmenPageItem.Clear();
    }
    /// <summary>
    /// 列表初始化
    /// </summary>
    public void InitPageData(ItemType ntype, int pageNum)
    {
        // The type is stored before paging, because CalcPage reads curType rather than taking it
        // as an argument.
        curType = ntype;
        // Clearing first is required: CalcPage uses Dictionary.Add with page numbers starting at
        // 1, which would throw on keys left from an earlier call.
        ClearPageData();
        if (ntype == ItemType.ItemNormal)
        {
            SetPageData(normalList, pageNum);
        }
        else if (ntype == ItemType.ItemEquipmnet)
        {
            SetPageData(equipMentList, pageNum);
        }
        else if (ntype == ItemType.ItemStone)
        {
            SetPageData(stoneList, pageNum);
        }
        else if (ntype == ItemType.ItemSkill)
        {
            SetPageData(skillBookList, pageNum);
        }
        else if (ntype == ItemType.ItemFormat)
        {
            SetPageData(formatList, pageNum);
        }

        else if (ntype == ItemType.ItemFragment)
        {
            SetPageData(fragmentList, pageNum);
        }

    }

    private void SetPageData(List<ItemBase> itemList, int pageNum)
    {
        // An empty list returns here, which leaves every page dictionary empty after the clear.
        int itemNum = itemList.Count;
        if (itemNum == 0)
        {
            return;
        }
        List<GirdData> Datalist = new List<GirdData>();
        for (int i = 0; i < itemNum; i++) //有多少个物品元素
        {
            //拆分物品
            ItemBase boxItem = itemList[i];
            int sum = boxItem.num; // 物品堆叠总数

            // For example, num 200 gives 2 full stacks with remainder 2, so 3 slots of 99, 99 and
            // 2. num 198 gives exactly 2 slots of 99. num 99 skips this branch and fills one slot.
            if (sum > itemGirdNum)
            {
                //分子项，按超出进1制计算格子数
                int itemPageNum = sum / itemGirdNum; //格子数  //整数
                int itemRemainNum = sum % itemGirdNum; // 余数
                int itemTotal;
                if (itemRemainNum > 0)
                {
                    // Rounds up: a partial stack takes one more slot, and that slot is the last
                    // one.
                    itemTotal = ++itemPageNum;
                }
                else
                {
                    itemTotal = itemPageNum;
                }
                itemPageNum = itemTotal;
                for (int j = 0; j < itemPageNum; j++)
                {
                    //  每子项物品数量
                    int girdNum = 0;
                    // Only the final slot holds the remainder. All earlier slots hold a full 99,
                    // and with no remainder every slot is full.
                    if (itemRemainNum != 0)
                    {
                        if (j == itemPageNum - 1)
                        {
                            girdNum = itemRemainNum;
                        }
                        else
                        {
                            girdNum = itemGirdNum;
                        }
                    }
                    else
                    {
                        girdNum = itemGirdNum;
                    }
                    GirdData girdData = new GirdData();
                    girdData.item = boxItem;
                    girdData.num = girdNum;
                    Datalist.Add(girdData);
                }
                //拆分子项

            }
            else
            {
                // A stack of 99 or fewer takes one slot holding the whole count.
                GirdData girdData = new GirdData();
                girdData.item = boxItem;
                girdData.num = sum;
                Datalist.Add(girdData);
            }
        }
        // 排序（按品质顺序，同品质按物品Id顺序）
        Datalist.Sort(SortItemByQt);

        //物品展示页 
        //每页物品数
        int prePageNum = pageNum;
        CalcPage(Datalist, prePageNum);
    }
    /// <summary>
    /// 计算分页
    /// </summary>
    private void CalcPage(List<GirdData> Datalist, int prePageNum)
    {
        // The page size is used as a divisor, so it must be positive. An empty slot list produces
        // no pages.
        int itemTotalNum = Datalist.Count;
        if (itemTotalNum == 0)
            return;
        List<GirdData> pageItems = null;
        // Rounds up. For example, 25 slots at 10 per page give 2 full pages with remainder 5, so 3
        // pages.
        int totalPageNum = itemTotalNum / prePageNum;
        int totalPageRemainNum = itemTotalNum % prePageNum;
        int pageTotalNum;
        if (totalPageRemainNum > 0)
        {
            pageTotalNum = ++totalPageNum;
        }
        else
        {
            pageTotalNum = totalPageNum;
        }
        totalPageNum = pageTotalNum;

        // The six branches differ only in the target dictionary. Each builds pages 1 to
        // totalPageNum with GetRange over the sorted slot list.
        if (curType == ItemType.ItemNormal)
        {
            for (int i = 1; i <= totalPageNum; i++)
            {
                // Page i starts at (i - 1) * prePageNum. In the 25-slot example, pages 1 and 2
                // take ranges starting at 0 and 10, each 10 long.
                int index = (i - 1) * prePageNum;
                if (i == totalPageNum)
                {
                    // The last page takes what is left, 25 - 20 = 5 in the example, which is a
                    // full page when there is no remainder.
                    int count = itemTotalNum - (i - 1) * prePageNum;
                    pageItems = Datalist.GetRange(index, count);
                }
                else
                {
                    pageItems = Datalist.GetRange(index, prePageNum);
                }
                normalPageItem.Add(i, pageItems);
            }
        }
        else if (curType == ItemType.ItemEquipmnet)
        {
            for (int i = 1; i <= totalPageNum; i++)
            {
                int index = (i - 1) * prePageNum;
                if (i == totalPageNum)
                {
                    int count = itemTotalNum - (i - 1) * prePageNum;
                    pageItems = Datalist.GetRange(index, count);
                }
                else
                {
                    pageItems = Datalist.GetRange(index, prePageNum);
                }
                equipMentPageItem.Add(i, pageItems);
            }
        }
        else if (curType == ItemType.ItemStone)
        {
            for (int i = 1; i <= totalPageNum; i++)
            {
                int index = (i - 1) * prePageNum;
                if (i == totalPageNum)
                {
                    int count = itemTotalNum - (i - 1) * prePageNum;
                    pageItems = Datalist.GetRange(index, count);
                }
                else
                {
                    pageItems = Datalist.GetRange(index, prePageNum);
                }
                stonePageItem.Add(i, pageItems);
            }
        }
        else if (curType == ItemType.ItemSkill)
        {
            for (int i = 1; i <= totalPageNum; i++)
            {
                int index = (i - 1) * prePageNum;
                if (i == totalPageNum)
                {
                    int count = itemTotalNum - (i - 1) * prePageNum;
                    pageItems = Datalist.GetRange(index, count);
                }
                else
                {
                    pageItems = Datalist.GetRange(index, prePageNum);
                }
                skillPageItem.Add(i, pageItems);
            }
        }
        else if (curType == ItemType.ItemFormat)
        {
            for (int i = 1; i <= totalPageNum; i++)
            {
                int index = (i - 1) * prePageNum;
                if (i == totalPageNum)
                {
                    int count = itemTotalNum - (i - 1) * prePageNum;
                    pageItems = Datalist.GetRange(index, count);
                }
                else
                {
                    pageItems = Datalist.GetRange(index, prePageNum);
                }
                formatPageItem.Add(i, pageItems);
            }
        }
        else if (curType == ItemType.ItemFragment)
        {
            for (int i = 1; i <= totalPageNum; i++)
            {
                int index = (i - 1) * prePageNum;
                if (i == totalPageNum)
                {
                    int count = itemTotalNum - (i - 1) * prePageNum;
                    pageItems = Datalist.GetRange(index, count);
                }
                else
                {
                    pageItems = Datalist.GetRange(index, prePageNum);
                }
                fragmenPageItem.Add(i, pageItems);
            }
        }
    }

    // 按物品品质降序+物品Id降序排序
    private int SortItemByQt(GirdData x, GirdData y)
    {
        // Comparing y to x instead of x to y reverses the order, so higher values come first. The
        // slots of one split stack share quality and goodId, and List.Sort is not stable, so their
        // relative order is unspecified.
        int res = y.item.quality.CompareTo(x.item.quality);
        if (res == 0)
        {
            return y.item.goodId.CompareTo(x.item.goodId);
        }
        else
        {
            return res;
        }
    }

    /// <summary>
    /// Counts the slots all items would fill with stacks of 99, using the same rounding up as
    /// SetPageData. For example, items of num 200 and num 5 need 3 + 1 = 4 slots.
    /// </summary>
    public int GetGirdNum()
    {
        if (items.Count == 0)
        {
            return 0;
        }
        int totalGird = 0;
        foreach (var kp in items)
        {
            int sum = kp.Value.num;
            // The full stacks are added to the running total first. Gird then adds one more slot
            // when there is a remainder, so num 200 adds 2 + 1 = 3.
            if (sum > itemGirdNum)
            {
                //分子项，按超出进1制计算格子数
                totalGird += sum / itemGirdNum; //格子数  //整数
                int itemRemainNum = sum % itemGirdNum; // 余数
                int Gird;
                if (itemRemainNum > 0)
                {
                    Gird = totalGird + 1;
                }
                else
                {
                    Gird = totalGird;
                }
                totalGird = Gird;
            }
            else
            {
                totalGird += 1;
            }
        }
        return totalGird;
    }


}
