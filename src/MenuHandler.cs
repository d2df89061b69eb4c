/*
 * Shows the HUD's drop-down menu panel and tracks one current pop-up UI. CreateHud builds or
 * refreshes the HUD and puts it back in position. One of the MenuCmd-keyed command handlers then
 * opens a PopupPanel: it closes any panel still open, builds a fresh one, and sizes it from the
 * HUD model's matching menu item and the on-screen spot of that menu entry. OnPopoupClosed drops
 * the panel reference, so the next command creates a new one. ClosePopPanel saves the HUD
 * position, and ResetHudPos restores it the next time CreateHud runs.
 */
using UnityEngine;
public class MenuHandler : ISystem
{
    /// <summary>
    /// Holds at most one menu panel. OnPopoupClosed sets it back to null when that panel closes.
    /// </summary>
    public PopupPanel popupPanel;
    /// <summary>
    /// Each string has three uses: it is the name in a UICommandHandler attribute below, the cmd
    /// value searched for in hudModel's menu items, and the child name looked up under
    /// Hud.Instance.table. All three must stay identical.
    /// </summary>
    public class MenuCmd
    {
        public static string Coin = "MenuCoin";
        public static string Exp = "MenuExp";
        public static string Equip = "MenuEquip";
        public static string Fame = "MenuFame";
        public static string Hornor = "MenuHornor";
        public static string DailyAct = "MenuActivity";
        public static string Rank = "MenuRank";
    };

    /// <summary>
    /// Set by the constructor and cleared by ShutDown, so it refers to the most recently
    /// constructed handler.
    /// </summary>
    public static MenuHandler Instance = null;
    public HudModel hudModel;
    public UIBase popUI;
    /// <summary>
    /// Assigning a new value closes whatever UI was held before, so the caller never has to close
    /// the old pop-up first. Assigning null closes the current UI and clears it.
    /// </summary>
    public UIBase curPopUI
    {
        get { return popUI; }
        set
        {
            if (popUI != null)
            {
                popUI.Close();
            }

            popUI = value;
        }
    }
    public GameObject HudObj = null;
    public void Start()
    {

    }
    public MenuHandler()
    {
        Instance = this;
    }
    /// <summary>
    /// When a HUD object already exists, it is rebuilt in place rather than instantiated again.
    /// Both paths end by restoring the saved HUD position.
    /// </summary>
    public void CreateHud()
    {
        if(HudObj != null)
        {
            Hud hudSc = HudObj.GetComponent<Hud>();
            hudSc.CreateHUD();
        }
        else
        {
            string path = string.Empty;
            // The prefab path depends on Hud.IsHD: the HD variant loads from the HD subfolder.
            if(Hud.IsHD())
            {
                path = "Prefabs/UI/HD/HUD";
            }
            else
            {
                path = "Prefabs/UI/HUD";
            }

            // The scene needs a GameObject named "Right". GameObject.Find returns null when no
            // object has that name, and right.transform would then throw.
            GameObject right =  GameObject.Find("Right");
            HudObj = UnGfx.CreateGameObjectFromPrefab( path);
            UnGfx.Attach( right.transform, HudObj.transform);
        }

        ResetHudPos();
    }

    [UICommandHandler("MenuCoin")]
    private UIBase ShowMenuCoin(bool flag)
    {
        if (popupPanel != null)
        {
            popupPanel.Close();
            popupPanel = null;
        }

        if (popupPanel == null)
        {
            popupPanel = UIBase.CreateUI<PopupPanel>("Prefabs/UI/PopMenuPanel");
            popupPanel.OnUIClosed += OnPopoupClosed;
            // hudModel has to be assigned before GetMenuItem runs, because GetMenuItem scans
            // hudModel's menu items.
            hudModel = FrameWork.Instance.hudModel;
            // GetMenuItem can return null when no menu item has this cmd. GetMenuPos needs a HUD
            // table child with the same name.
            popupPanel.SetBackgroundWidth(GetMenuItem(MenuCmd.Coin),GetMenuPos(MenuCmd.Coin));
        }

        return popupPanel;
    }

    [UICommandHandler("MenuExp")]
    private UIBase ShowMenuExp(bool flag)
    {
        if (popupPanel != null)
        {
            popupPanel.Close();
            popupPanel = null;
        }

        if (popupPanel == null)
        {
            popupPanel = UIBase.CreateUI<PopupPanel>("Prefabs/UI/PopMenuPanel");
            popupPanel.OnUIClosed += OnPopoupClosed;
            hudModel = FrameWork.Instance.hudModel;
            popupPanel.SetBackgroundWidth(GetMenuItem(MenuCmd.Exp), GetMenuPos(MenuCmd.Exp));
        }

        return popupPanel;
    }

    [UICommandHandler("MenuEquip")]
    private UIBase ShowMenuEquip(bool flag)
    {
        if (popupPanel != null)
        {
            popupPanel.Close();
            popupPanel = null;
        }

        if (popupPanel == null)
        {
            popupPanel = UIBase.CreateUI<PopupPanel>("Prefabs/UI/PopMenuPanel");
            popupPanel.OnUIClosed += OnPopoupClosed;
            hudModel = FrameWork.Instance.hudModel;
            popupPanel.SetBackgroundWidth(GetMenuItem(MenuCmd.Equip), GetMenuPos(MenuCmd.Equip));
            
        }

        return popupPanel;
    }

    [UICommandHandler("MenuFame")]
    private UIBase ShowMenuFame(bool flag)
    {
        if (popupPanel != null)
        {
            popupPanel.Close();
            popupPanel = null;
        }

        if (popupPanel == null)
        {
            popupPanel = UIBase.CreateUI<PopupPanel>("Prefabs/UI/PopMenuPanel");
            popupPanel.OnUIClosed += OnPopoupClosed;
            hudModel = FrameWork.Instance.hudModel;
            popupPanel.SetBackgroundWidth(GetMenuItem(MenuCmd.Fame), GetMenuPos(MenuCmd.Fame));

        }

        return popupPanel;
    }

    [UICommandHandler("MenuHornor")]
    private UIBase ShowMenuHornor(bool flag)
    {
        if (popupPanel != null)
        {
            popupPanel.Close();
            popupPanel = null;
        }

        if (popupPanel == null)
        {
            popupPanel = UIBase.CreateUI<PopupPanel>("Prefabs/UI/PopMenuPanel");
            popupPanel.OnUIClosed += OnPopoupClosed;
            hudModel = FrameWork.Instance.hudModel;
            popupPanel.SetBackgroundWidth(GetMenuItem(MenuCmd.Hornor), GetMenuPos(MenuCmd.Hornor));

        }

        return popupPanel;
    }

    [UICommandHandler("MenuActivity")]
    private UIBase ShowMenuActivity(bool flag)
    {
        if (popupPanel != null)
        {
            popupPanel.Close();
            popupPanel = null;
        }

        if (popupPanel == null)
        {
            popupPanel = UIBase.CreateUI<PopupPanel>("Prefabs/UI/PopMenuPanel");
            popupPanel.OnUIClosed += OnPopoupClosed;
            hudModel = FrameWork.Instance.hudModel;
            popupPanel.SetBackgroundWidth(GetMenuItem(MenuCmd.DailyAct), GetMenuPos(MenuCmd.DailyAct));
        }

        return popupPanel;
    }

    [UICommandHandler("MenuRank")]
    private UIBase ShowMenuRank(bool flag)
    {
        if (popupPanel != null)
        {
            popupPanel.Close();
            popupPanel = null;
        }

        if (popupPanel == null)
        {
            popupPanel = UIBase.CreateUI<PopupPanel>("Prefabs/UI/PopMenuPanel");
            popupPanel.OnUIClosed += OnPopoupClosed;
            hudModel = FrameWork.Instance.hudModel;
            popupPanel.SetBackgroundWidth(GetMenuItem(MenuCmd.Rank), GetMenuPos(MenuCmd.Rank));

        }

        return popupPanel;
    }

    /// <summary>
    /// The menu panel is told to FlyOut here rather than Close, while the current pop-up UI is
    /// closed outright.
    /// </summary>
    public void OnMenuClick()
    {
        if (popupPanel != null)
        {
            popupPanel.FlyOut();
        }
        
        if(curPopUI != null)
        {
            curPopUI.Close();
        }
    }

    public void SwitchUI( UIBase ui)
    {
        if (curPopUI != null)
        {
            curPopUI.Close();
        }
        curPopUI = ui;
    }

    /// <summary>
    /// Subscribed to each new panel's OnUIClosed. It clears the panel's event subscriptions and
    /// drops the reference, so the next menu command creates a fresh panel.
    /// </summary>
    private void OnPopoupClosed(UIBase ui)
    {
        if (popupPanel != null)
        {
            popupPanel.ClearEvent();
            popupPanel = null;
        }
    }

    /// <summary>
    /// The HUD position is saved even when no panel is open. ResetHudPos, called from CreateHud,
    /// later restores it.
    /// </summary>
    public void ClosePopPanel()
    {
        if (popupPanel != null)
        {
            popupPanel.Close();
        }
        RemerberHudPos();
    }
    /// <summary>
    /// Linear scan of hudModel.mainMenu.menuItem that returns the first item whose cmd matches.
    /// Returns null when nothing matches; hudModel must already be set.
    /// </summary>
    private MenuItemData GetMenuItem(string cmd)
    {
        for (int i = 0; i < hudModel.mainMenu.menuItem.Length; i++)
        {
            MenuItemData item = hudModel.mainMenu.menuItem[i];
            if (item.cmd == cmd)
            {
                return item;
            }
        }
        return null;
    }

    private Vector3 GetMenuPos(string cmd)
    {
        // Transform.FindChild returns null when no child has this name, so the following line
        // would then throw.
        Transform child = Hud.Instance.table.transform.FindChild(cmd);
        return child.position;
    }
    public void ShutDown()
    {
        Instance = null;
    }

    public void CloseCurUI()
    {
        if (curPopUI != null)
        {
            curPopUI.Close();
        }
    }
    public void ResetHudPos()
    {
        if (Hud.Instance != null)
        {
            Hud.Instance.SetHudPos();
        }
    }

    /// <summary>
    /// Does nothing while no Hud instance exists.
    /// </summary>
    private void RemerberHudPos()
    {
        if(Hud.Instance != null)
        {
            Hud.Instance.SaveHudPosition();
        }
        
    }
}
