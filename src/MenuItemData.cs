using System;

/// <summary>
/// A main-menu button read from Xml/MainMenu. order indexes HudModel.menuOrder (0–19); childButton
/// lists the Xml/Hud commands its pop menu shows.
/// </summary>
[Serializable]
public class MenuItemData
{
    public string cmd;
    public string icon;
    public int order;
    public int visLv;
    // 0 hides the button in the Dungeon scene
    public int dungeon;
    // 0 hides the button in the FightingZone scene
    public int fighting;
    public string[] childButton;
}
