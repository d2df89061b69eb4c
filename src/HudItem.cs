using UnityEngine;

/// <summary>
/// One HUD command: its entry from Xml/MainMenu (menuData) or Xml/Hud (data), the handler bound to
/// it by UICommandHandler, and, once shown, its button node and blink icon.
/// </summary>
public class HudItem
{
    public MenuItemData menuData;
    public HudItemData data;
    public ShowUI handle;
    public Transform node;
    public Transform blinkIcon;
}
