/*
 * Builds the main menu bar: Start loads menu data and the command-to-HudItem map from
 * FrameWork.Instance.hudModel, creates a button for each item the player's level and the scene
 * allow, and stretches the table, panel, collider and background to the screen height. A button
 * press passes its menu order to OnPress, and Show opens the UI through the item's handle, tracks
 * it, and calls the previous item's handle with false. Closing that UI clears the tracking.
 * Level-ups add newly unlocked items, and on RegionalMap the panel position is saved to and
 * restored from the shared hud model.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Hud : MonoBehaviour
{
    public UIPanel panel;
    public UITable table;
    public GameObject itemPrefab;

    private UIBase curUI;			//当前的界面
    private HudItem curItem;		//当前的菜单项
    /// <summary>
    /// Replaced by hudModel.cmds in Load; keys are the menu command strings.
    /// </summary>
    private Dictionary<string, HudItem> cmds = new Dictionary<string, HudItem>();


    /// <summary>
    /// Order of the last pressed button; pressing it again closes the open popup instead of
    /// reopening.
    /// </summary>
    private int lastOrder;
    /// <summary>
    /// Set by SaveHudPosition to the model whose hudPos it wrote; as a static it outlives scene
    /// loads.
    /// </summary>
    private static HudModel scaledPosModel;
    /// <summary>
    /// Indexed by the menu order each button carries, so every order value must be a valid index
    /// here.
    /// </summary>
    private HudItem[] orders;
    private MainMenu mainMenu;
    public static Hud Instance { get; private set; }

	/// <summary>
	/// 显示UI
	/// </summary>
	/// <param name="cmd">ID字符</param>
	public void ShowUI(string cmd)
	{
		// The key has to exist in cmds; BlinkUI is the lookup that logs unknown keys.
		HudItem hudItem = cmds[cmd];

		Show(hudItem);
	}

	/// <summary>
	/// 切换UI
	/// </summary>
	/// <param name="ui1">正在显示的UI</param>
	/// <param name="ui2">将要显示的UI</param>
	public void SwitchUI(UIBase ui1, UIBase ui2)
	{
		// Moves the close handler to ui2 only when ui1 is the tracked UI; otherwise nothing
		// changes.
		if (ui1 == curUI)
		{
			curUI.OnUIClosed -= OnUIClosed;
			curUI = ui2;
			curUI.OnUIClosed += OnUIClosed;
		}
	}


	public void BlinkUI(string cmd, bool bshow)
	{
		HudItem hudItem = null;
		if (cmds.TryGetValue(cmd, out hudItem))
		{
			if (hudItem.blinkIcon != null)
				NGUITools.SetActive(hudItem.blinkIcon.gameObject, bshow);
		}
		else
		{
			Debugger.LogError("hudItem cmd:{0} is not exist", cmd);
		}
	}


	private static int Compare(HudItem l, HudItem r)
	{
		// Ascending by menuData.order.
		return l.menuData.order - r.menuData.order;
	}

    /// <summary>
    /// Used as the table's sort; items with no node (never created) are left out.
    /// </summary>
    private List<Transform> SortItem()
    {
        List<HudItem> items = new List<HudItem>();

        foreach (var p in cmds)
        {
            if (p.Value.node == null)
                continue;

            items.Add(p.Value);
        }

        items.Sort(Compare);
        List<Transform> list = new List<Transform>();
        foreach (HudItem n in items)
        {
            list.Add(n.node);
        }

        return list;
    }

	private void Load()
	{
		HudModel hudModel = FrameWork.Instance.hudModel;

		//按菜单顺序排列
		orders = hudModel.menuOrder;

		// From here on, cmds is the model's own dictionary, so menuData and node set on its items
		// stay in the model.
		cmds = hudModel.cmds;

		//把MainMenu加进来，用于初始化菜单人物等级
		mainMenu = hudModel.mainMenu;

		foreach (MenuItemData iter in mainMenu.menuItem)
		{
            if (!CanShowItem(iter))
            {
                continue;
            }

            CreateHudByItem(iter);
		}

        table.Reposition();
        // On RegionalMap the stored position and clip are applied, with the clip's y placed at
        // -hudPos.y.
        if (Application.loadedLevelName == "RegionalMap")
        {
            Vector3 hudPos = FrameWork.Instance.hudModel.hudPos;
            Vector4 hudClip = FrameWork.Instance.hudModel.hudCLip;
            if (IsHD())
            {
                // On screens 1280 or wider, the position is scaled by 1.25 unless it was saved
                // already scaled, and the clip width by 1.5. An x of 100 becomes 125.
                if (scaledPosModel != FrameWork.Instance.hudModel)
                    hudPos.x = (int)(hudPos.x * 1.25f);
                hudClip.x = (int)(hudClip.x * 1.5f);
                hudClip.z = (int)(hudClip.z * 1.5f);
            }
            panel.transform.localPosition = hudPos;
            panel.clipRange = new Vector4(hudClip.x, -(hudPos.y), hudClip.z, hudClip.w);
        }
	}

    private bool CanShowItem(MenuItemData item)
    {
        // Example: visLv 5 with the main player at level 4 hides the item; without a main player
        // only items with visLv 1 or less show.
        if (ActorManager.Instance.GetMainPlayer() != null)
        {
            if (item.visLv > ActorManager.Instance.GetMainPlayer().level)
            {
                return false;
            }
        }
        else
        {
            if (item.visLv > 1)
            {
                return false;
            }
        }

        // In Dungeon and FightingZone an item also needs a nonzero dungeon or fighting flag.
        if (Application.loadedLevelName == "Dungeon")
        {
            if (item.dungeon == 0)
            {
                return false;
            }
        }

        if (Application.loadedLevelName == "FightingZone")
        {
            if (item.fighting == 0)
            {
                return false;
            }
        }
        return true;
    }


    private void OnPlayerLevelUp(int id, int lv)
    {
        foreach (MenuItemData iter in mainMenu.menuItem)
        {
            // Only items whose unlock level equals lv are created, then the table is laid out
            // again and offsets are reset.
            if (iter.visLv == lv && CanShowItem(iter))
            {
                if (table == null)
                {
                    return;
                }
                CreateHudByItem(iter);
                table.Reposition();
                ResetOffSet();
            }
        }

    }

    private void CreateHudByItem(MenuItemData iter)
    {
        HudItem hudItem = cmds[iter.cmd];
        hudItem.menuData = iter;

        // The button is named after its command, parented to the table, and given its menu order
        // as proxy data, which OnPress uses as an index into orders.
        GameObject prefab = UnityEngine.Object.Instantiate(itemPrefab) as GameObject;
        prefab.name = hudItem.menuData.cmd;
        hudItem.node = prefab.transform;
        UnGfx.Attach(table.transform, prefab.transform);

        UIButtonIntProxy buttonProxy = prefab.GetComponent<UIButtonIntProxy>();
        buttonProxy.data = iter.order;
        buttonProxy.target = gameObject;

        Transform icon = prefab.transform.Find("Icon");
        UISprite uiSprite = icon.GetComponent<UISprite>();
        uiSprite.spriteName = iter.icon;
        uiSprite.MakePixelPerfect();
        // Example: at 1280 or wider a 40 by 40 icon becomes 60 by 60.
        if (Screen.width >= 1280)
        {
            Vector3 iconScale = uiSprite.transform.localScale;
            iconScale.x = (int)(iconScale.x * 1.5f);
            iconScale.y = (int)(iconScale.y * 1.5f);
            uiSprite.transform.localScale = iconScale;
        }

        hudItem.blinkIcon = prefab.transform.Find("blink");
        NGUITools.SetActive(hudItem.blinkIcon.gameObject, false);
    }

    private void ResetOffSet()
    {
        UIButtonOffsetPro[] uiBot = table.transform.GetComponentsInChildren<UIButtonOffsetPro>();
        // Records each button's position after Reposition as its new mPos.
        Array.ForEach(uiBot, p => p.mPos = p.transform.localPosition);
    }

	private void Awake()
	{
        // Set in Awake so Instance exists before any Start runs.
        Instance = this;
	}

    private void Start()
    {
        // CallSort is set before RegisterCmds so the Reposition in Load already sorts by order.
        table.CallSort = SortItem;
        RegisterCmds();
        ActorManager.Instance.LevelUp += OnPlayerLevelUp;
        CreateHUD();
    }



    public void CreateHUD()
    {
        if (table != null) //这里是修改等级出现卡帧的现象，调用CretaeHUD()时重置下HUD。 
        {
            // Destroy takes effect at the end of the frame, so DetachChildren is what removes the
            // old buttons from the table before the new ones are laid out.
            for (int i = table.transform.GetChildCount() - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(table.transform.GetChild(i).gameObject); 
            }
            table.transform.DetachChildren();

            foreach (MenuItemData iter in mainMenu.menuItem)
            {
                 if(CanShowItem(iter))
                    CreateHudByItem(iter);
            }
            table.Reposition();
            ResetOffSet();
        }
    }

	private void RegisterCmds()
	{
        Load();
        panel.clipRange = new Vector4(panel.clipRange.x, panel.clipRange.y, panel.clipRange.z, Screen.height);

        Vector3 tableVec3 = table.transform.localPosition;
        // Example: a screen height of 720 puts the table's top at y = 340, 20 units below the top
        // edge.
        tableVec3.y = (int)((Screen.height / 2f) - 20f);
        table.transform.localPosition = tableVec3;

        BoxCollider collider = table.GetComponent<BoxCollider>();
        collider.center = new Vector3(collider.center.x, -Screen.height / 2, collider.center.z);
        collider.size = new Vector3(collider.size.x, Screen.height, collider.size.z);

        Transform background = transform.Find("BackGround");
        Vector3 backgroundScale = background.localScale;
        backgroundScale.y = Screen.height;
        background.localScale = backgroundScale;
	}

	/// <summary>
	/// UI关闭逻辑处理
	/// </summary>
	/// <param name="ui"></param>
	private void OnUIClosed(UIBase ui)
	{
		// The fighting capacity display is told to update whenever a tracked UI closes.
		curUI = null;
		curItem = null;

        if (FightingCapacity.Instance != null)
        {
            FightingCapacity.Instance.OnFCChanged(); 
        }
	}

	private void OnPress(System.Object e)
	{

		int index = (int)e;
		HudItem hudItem = orders[index];

		// When neither a popup panel nor a popup UI is open, the same item is shown again.
		if (lastOrder == index)
		{
            if(MenuHandler.Instance.popupPanel!=null)
            {
             MenuHandler.Instance.popupPanel.FlyOut();
             return;
            }
            else if( MenuHandler.Instance.curPopUI!=null)
            {
               MenuHandler.Instance.curPopUI.Close();
               return;
            } 
		}

		lastOrder = index;
		MenuHandler.Instance.OnMenuClick();
		Show(hudItem);
	}

    private void Show(HudItem item)
    {
        // A null result means the item cancelled itself, so nothing is tracked.
        UIBase ui = item.handle(true);

        if (ui == null)
        {
            //提前取消HUD处理,也会没开UI
            return;
        }

        curUI = ui;
        if (curUI)
        {
            curUI.OnUIClosed += OnUIClosed;
        }

        // The previous item is told to close only when a different item opens.
        if (curItem != null && curItem != item)
        {
            curItem.handle(false);
        }

        curItem = item;
        MenuHandler.Instance.SwitchUI(ui);
    }

	public HudItem ShowItem(int Id)
	{
        // Id is a menu order, the same index OnPress uses.
        HudItem hudItem = orders[Id];
		Show(hudItem);

        return hudItem;
	}

    /// <summary>
    /// 是否是高清屏
    /// </summary>
    /// <returns></returns>
    public static bool IsHD()
    {
        if (Screen.width >= 1280)
        {
            return true;
        }
        return false;
    }

    public void SaveHudPosition()
    {
        if (Application.loadedLevelName == "RegionalMap")
        {
            if (panel != null)
            {
                // Marks the model as holding an already scaled position, so Load does not scale it
                // again.
                FrameWork.Instance.hudModel.hudPos = panel.transform.localPosition;
                scaledPosModel = FrameWork.Instance.hudModel;
            }
        }
    }

    public void SetHudPos()
    {
        if (Application.loadedLevelName == "RegionalMap")
        {
            Vector3 hudPos = FrameWork.Instance.hudModel.hudPos;
            Vector4 hudClip = FrameWork.Instance.hudModel.hudCLip;
            // On HD screens the values are only truncated to whole numbers, not scaled as in Load.
            if (IsHD())
            {
                hudPos.x = (int)(hudPos.x);
                hudClip.x = (int)(hudClip.x);
                hudClip.z = (int)(hudClip.z);
            }
            panel.transform.localPosition = hudPos;
            panel.clipRange = new Vector4(hudClip.x, -(hudPos.y), hudClip.z, hudClip.w);
        }
    }
}
