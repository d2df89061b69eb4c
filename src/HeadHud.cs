/*
 * Keeps the main player's header on screen: name, level, portrait, nation, career icon, coin and
 * gold amounts, fighting capacity, and VIP level and blink. Awake caches the main player and
 * subscribes to level, money, nation, capacity and VIP events from their managers. Start fills
 * every field once through Refresh, and after that each event updates only its own display.
 * OnDestroy removes the handlers from whichever managers still exist.
 */
using UnityEngine;

public class HeadHud : UIBase
{
    public UILabel uiName;           // 名字
    public UILabel uiLevel;          // 等级
    public UITexture uiIcon;          // 头像
    public UILabel uiNation;         // 国家
    public UISprite uiCareer;        // 职业图标
    public UILabel uiSilver;         // 金币数量
    public UILabel uiGold;           // 银币数量
    public UILabel uiFC;             // 战力
    public UILabel viplv;            //vip等级
    public BoxCollider vipBtn;      //vip按钮
    public UITexture blinkIcon;         // vip闪烁按钮
    /// <summary>
    /// Cached once in Awake. OnLevelUp reads the level from this cached object and ignores the
    /// event's arguments.
    /// </summary>
    PlayerData mainPlayer;
    void Awake()
    {
        mainPlayer = ActorManager.Instance.GetMainPlayer();
        ActorManager.Instance.LevelUp += OnLevelUp;
        ActorManager.Instance.MoneyChanage += OnMoneyChanage;
        CountryBattleManager.Instance.OnSelectNationOver += OnNationChanaged;
        FightingCapacity.Instance.ValueChanged += OnFCChanged;
        VipManager.Instance.OnVipChangeed +=this.OnVipChangeed;
        VipManager.Instance.OnBlinkVip += this.OnBlinkVip;
    }
    void Start()
    {
        base.Start();
        SetVipButtonVisible();
        Refresh();
    }

    /// <summary>
    /// Each manager is checked for null first, because it may already be gone when this object is
    /// destroyed. The removals mirror the subscriptions made in Awake.
    /// </summary>
    void OnDestroy()
    {
        if (ActorManager.Instance != null)
        {
            ActorManager.Instance.LevelUp -= OnLevelUp;
            ActorManager.Instance.MoneyChanage -= OnMoneyChanage;            
        }
        if (CountryBattleManager.Instance != null)
        {
            CountryBattleManager.Instance.OnSelectNationOver -= OnNationChanaged;            
        }
        if (VipManager.Instance != null)
        {
            VipManager.Instance.OnVipChangeed -= this.OnVipChangeed;
            VipManager.Instance.OnBlinkVip -= this.OnBlinkVip;   
        }
        if (FightingCapacity.Instance != null)
        {
            FightingCapacity.Instance.ValueChanged -= OnFCChanged;
        }
        base.OnDestroy();
    }

    void OnLevelUp(int id, int lv)
    {
        uiLevel.text = mainPlayer.level.ToString();
        SetVipButtonVisible();
    }

    void OnNationChanaged(int nation)
    {
        uiNation.text = ActorManager.Instance.GetMainPlayerNation();
    }

    void OnVipChangeed(int lv) {
        viplv.text = lv.ToString();
    }

    void ShowVip() {
        VipManager.Instance.Show(true);
    }

    void SetVipButtonVisible() {
        int level = mainPlayer.level;
        // The VIP button's collider is enabled from level 40 up: level 39 disables it, level 40
        // enables it. Only the collider changes, not how the button looks.
        bool visible = !(level < 40);
        vipBtn.enabled = visible;
    }

    void Refresh()
    {
        uiName.text = mainPlayer.actorName;
        // The name color comes from the quality that CalcQuality derives from intelligence.
        uiName.color = QualityColor.GetPlayerColor(ActorManager.Instance.CalcQuality(mainPlayer.intelligence));
        uiLevel.text = mainPlayer.level.ToString();
        //加载头像
        SetIcon(uiIcon.material, mainPlayer.iconPath);
        //更换国家完成事件--uiNation
        uiNation.text = ActorManager.Instance.GetMainPlayerNation();
        //uiFC
        uiFC.text = FightingCapacity.Instance.curFCNum.ToString();
        //vip等级
        viplv.text = VipManager.Instance.GetViplv().ToString();

        CareerType temp = mainPlayer.careerType;
        // Starts with the same sprite as Priest, so any career outside the three cases shows that
        // icon.
        string path = "ui_main_professionmark_ce";
        switch (temp)
        {
            case CareerType.Berserker:
                path = "ui_main_professionmark_dou";
                break;
            case CareerType.Tank:
                path = "ui_main_professionmark_wei";
                break;
            case CareerType.Priest:
                path = "ui_main_professionmark_ce";
                break;
        }
        uiCareer.spriteName = path;
        // Reuses the money handler to fill the coin and gold labels, and the blink handler with
        // the current canColvip flag.
        OnMoneyChanage();
        bool bstatus = VipManager.Instance.GetVipData().canColvip;
        OnBlinkVip(bstatus);
    }

 
    void OnMoneyChanage()
    {
        //uiSilver
        uiSilver.text = ActorManager.Instance.Coin.ToString();
        //uiGold
        uiGold.text = ActorManager.Instance.Gold.ToString();
    }

    void OnFCChanged(int number)
    {
        uiFC.text = number.ToString(); 
    }

    void OnShowPanelClick()
    {
        // The console flag decides the result: either the equipment panel opens and is stored as
        // the current popup, or ConsoleMgr.IsOpen is set instead.
        if (!Wizard.Instance.OpenConsole)
        {
            MenuHandler.Instance.curPopUI = EquipmentSys.Instance.Show(true);
        }
        else
        {
            ConsoleMgr.IsOpen = true;
        }
    }

    public void OnBlinkVip(bool bshow)
    {
        // Blinking works by swapping the icon material's shader; both shader names are looked up
        // with Shader.Find on each call.
        blinkIcon.material.shader = bshow ? Shader.Find("Unlit/Blink Colored") : Shader.Find("Unlit/Transparent Colored");
    }
}
