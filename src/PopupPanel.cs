/*
 * Slide-in submenu that builds one button per visible child command of a HUD menu entry and opens
 * the matching UI when one is pressed. SetBackgroundWidth creates the buttons, sizes the
 * background to their count, positions the panel and slides it in with FlyIn. Pressing a button
 * opens its UI via Show and slides the panel out. FlyOut's tween ends in OnClosed, which closes
 * the panel. Dragging the HUD's draggable panel also triggers FlyOut until the subscription is
 * removed by RemovePopPanel, OnClosed or ClearEvent.
 */
using UnityEngine;



public class PopupPanel : UIBase
{

    public UISlicedSprite background;
    public Transform flower1;
    public Transform flower2;
    public Transform backBtn;
    public Transform parentNode;

    public UIDraggablePanel dPanel;
    /// <summary>
    /// UI opened by the last pressed button, cleared again in UIClosed.
    /// </summary>
    public UIBase curUI;
    /// <summary>
    /// Menu item whose UI is open; a different item pressed later closes this one first.
    /// </summary>
    private HudItem curItem;


    float camRatio = 240f;


    void RemovePopPanel()
    {
        // Unsubscribes first, so only the first drag after opening closes the popup.
        if (dPanel != null)
        {
            dPanel.onDragFinished -= RemovePopPanel;
        }        
        if (this.transform != null)
        {
            FlyOut();
        }
    }

    public void SetBackgroundWidth(MenuItemData data, Vector3 targetPos)
    {

        // With no child buttons nothing is built and the panel never flies in.
        if (data.childButton != null)
        {

            // Renames this panel's game object after the menu command.
            name = data.cmd;
            // Counts only shown items, so hidden ones leave no gaps: shown items sit at x -55,
            // -125, -195.
            int j = 0;
            for (var i = 0; i < data.childButton.Length; i++)
            {
                HudItemData hudItem = GetHudItemData(data.childButton[i]);
                if (!CanShowItem(hudItem))
                {
                    continue;
                }
                GameObject itemObj = UnGfx.CreateGameObjectFromPrefab("Prefabs/Item/PopupItem");

                BoxCollider collider = itemObj.GetComponent<BoxCollider>();

                UnGfx.Attach(parentNode, itemObj.transform);

                Vector3 itemPos = new Vector3();
                itemPos.x = -55 - 70 * j;
                if (Hud.IsHD())
                {
                    // HD scales position and collider by 1.5 and truncates, e.g. -195 becomes
                    // -292.
                    itemPos.x = (int)(itemPos.x * 1.5f);
                    Vector3 item_size = collider.size;
                    item_size.x = (int)(item_size.x * 1.5f);
                    item_size.y = (int)(item_size.y * 1.5f);
                    collider.size = item_size;
                }
                itemObj.transform.localPosition = itemPos;

                UIButtonIntProxy button = itemObj.GetComponent<UIButtonIntProxy>();
                button.data = hudItem.order;
                button.target = this.gameObject;

                Transform iconTrans = itemObj.transform.FindChild("Icon");
                UISprite itemSprite = iconTrans.GetComponent<UISprite>();
                itemSprite.spriteName = hudItem.icon;
                itemSprite.MakePixelPerfect();
                if (Hud.IsHD())
                {
                    Vector3 icon_scale = itemSprite.transform.localScale;
                    icon_scale.x = (int)(icon_scale.x * 1.5f);
                    icon_scale.y = (int)(icon_scale.y * 1.5f);
                    itemSprite.transform.localScale = icon_scale;
                }
                itemObj.name = hudItem.cmd;

                j++;
            }

            // targetPos.y is scaled by half the screen height; the panel's y is set to that scaled
            // value plus 2.
            camRatio = (float)Screen.height / 2;
            Vector3 pos = transform.position;
            pos.y = (int)(targetPos.y * camRatio) + 2;
            transform.position = pos;

            Vector3 scale = background.transform.localScale;
            // Width grows by 70 per shown item beyond the first: 3 items give 260, or 390 on HD.
            scale.x = 120 + (j - 1) * 70;
            if (Hud.IsHD())
            {
                scale.x = (int)(scale.x * 1.5f);
            }
            background.transform.localScale = scale;

            Vector3 transPos = new Vector3();
            transPos = transform.localPosition;
            // The panel starts at x equal to the background width, the same x FlyOut returns to.
            transPos.x = scale.x;
            transform.localPosition = transPos;

            Vector3 pos1 = flower1.transform.localPosition;
            Vector3 pos2 = flower2.transform.localPosition;
            Vector3 pos3 = backBtn.transform.localPosition;
            // Decorations and the back button move left by the width beyond 120, keeping their
            // place at the panel's left end.
            pos1.x = pos1.x - scale.x + 120;
            pos2.x = pos2.x - scale.x + 120;
            pos3.x = pos3.x - scale.x + 120;
            flower1.transform.localPosition = pos1;
            flower2.transform.localPosition = pos2;
            backBtn.transform.localPosition = pos3;

            dPanel = Hud.Instance.panel.gameObject.GetComponent<UIDraggablePanel>();
            // Dragging the HUD panel now dismisses this popup through RemovePopPanel.
            dPanel.onDragFinished += RemovePopPanel;
            FlyIn();
        }
    }

    bool CanShowItem(HudItemData item)
    {

        // 可加一些过滤条件. 比如等级, 剧情, 状态
        if (ActorManager.Instance.GetMainPlayer() != null)
        {
            // Items above the main player's level are hidden; without a main player only visLv 1
            // or lower is shown.
            if (ActorManager.Instance.GetMainPlayer().level < item.visLv)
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
        // In the Dungeon and FightingZone scenes an item needs its matching flag to be nonzero.
        if (Application.loadedLevelName == "Dungeon" && item.dungeon == 0)
        {
            return false;
        }
        if (Application.loadedLevelName == "FightingZone" && item.fighting == 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the first HUD item whose cmd equals the name, or null when none matches.
    /// </summary>
    HudItemData GetHudItemData(string name)
    {
        HudModel model = FrameWork.Instance.hudModel;

        foreach (var v in model.hudItemDatas.hudItems)
        {
            if (v.cmd == name)
            {
                return v;
            }
        }
        return null;
    }

    void OnPress(object sender)
    {
        // The sender is the order stored in the button's data, used as the key into itemOrder.
        int order = (int)sender;
        HudItem item = FrameWork.Instance.hudModel.itemOrder[order];
        Show(item);
        // The panel slides out even when the item opened no UI.
        FlyOut();
    }

    void Show(HudItem item)
    {
        // Passing true asks the item to open its UI; a null result leaves the current state
        // untouched.
        UIBase ui = item.handle(true);
        if (ui == null)
        {
            return;
        }
        curUI = ui;
        if (curUI)
        {
            curUI.OnUIClosed += UIClosed;
        }
        // Passing false closes the previously opened item's UI when a different item is chosen.
        if (curItem != null && curItem != item)
        {
            curItem.handle(false);
        }
        curItem = item;
        MenuHandler.Instance.curPopUI = ui; 
    }

    void UIClosed(UIBase ui)
    {
        curUI = null;
        curItem = null;

        // Fighting capacity is refreshed after any opened UI closes, if that system exists.
        if (FightingCapacity.Instance != null)
        {
            FightingCapacity.Instance.OnFCChanged();
        }

    }

    void FlyIn()
    {
        Vector3 pos = transform.localPosition;
        pos.x = -85;
        if (Hud.IsHD())
        {
            pos.x = (int)(pos.x * 1.5f);
        }
        // Slides to x -85, or -127 on HD after the 1.5 scale and truncation.
        TweenPosition.Begin(gameObject, 0.5f, pos).method = UITweener.Method.EaseInOut;

    }

    public void FlyOut()
    {
        Vector3 pos = new Vector3();
        pos = transform.localPosition;
        // Target x is the background width, where SetBackgroundWidth first placed the panel.
        pos.x = background.transform.localScale.x;
        TweenPosition.Begin(gameObject, 0.5f, pos).method = UITweener.Method.EaseInOut;

        // The tween returned here carries OnClosed, so the panel closes when the slide finishes.
        TweenPosition.Begin(this.gameObject, 0.5f, pos).onFinished += OnClosed;

    }

    void OnBackClick()
    {
        FlyOut();
    }

    /// <summary>
    /// Lets outside code remove the drag subscription without closing the panel.
    /// </summary>
    public void ClearEvent()
    {
        if (dPanel != null)
        {
            dPanel.onDragFinished -= RemovePopPanel;
        }
    }

    void OnClosed(UITweener tween)
    {
        dPanel.onDragFinished -= RemovePopPanel;
        dPanel = null;
        Close();
    }

}
