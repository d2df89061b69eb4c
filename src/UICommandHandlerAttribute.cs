using System;

/// <summary>
/// Marks a system method of the form UIBase M(bool) as the handler of the HUD command Name
/// (a cmd of Xml/MainMenu or Xml/Hud); HudModel binds it when the systems are loaded.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
public class UICommandHandlerAttribute : Attribute
{
    public string Name { get; private set; }

    public UICommandHandlerAttribute(string name)
    {
        Name = name;
    }
}
