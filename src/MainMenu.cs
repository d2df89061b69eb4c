using System;

/// <summary>
/// Root of Xml/MainMenu.
/// </summary>
[Serializable]
public class MainMenu
{
    public MenuItemData[] menuItem;
}
