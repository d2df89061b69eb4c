/*
 * Builds the HUD command table from two XML resources in the constructor: MainMenu entries first,
 * then Hud entries, so on a shared cmd name the MainMenu entry wins. Each entry becomes a HudItem
 * stored in cmds by name and in a slot array by its order. RegisterCmds must run after
 * construction: it scans each system for methods marked with UICommandHandlerAttribute and binds
 * them as ShowUI delegates onto the matching HudItem. A handler whose name has no entry in either
 * file is only logged, not added.
 */
using System;
using System.IO;
using UnityEngine;
using System.Xml.Serialization; 
using System.Collections.Generic;

public class HudModel 
{
	public MainMenu mainMenu;
	public HudItemDatas hudItemDatas;
	/// <summary>
	/// Shared by both loaders and by AttachCommand; key is the cmd string, and the first loader to
	/// add a name owns it.
	/// </summary>
	public Dictionary<string, HudItem> cmds = new Dictionary<string, HudItem>();
	/// <summary>
	/// Indexed directly by each item's order field, so orders must fall in 0..19 here and 0..31 in
	/// itemOrder, or loading throws.
	/// </summary>
	public HudItem[] menuOrder = new HudItem[20];
	public HudItem[] itemOrder = new HudItem[32];

	public Vector4 hudCLip = new Vector4(0,-80,90,Screen.height);
	public Vector3 hudPos = new Vector3(-44,80,0); 

	public HudModel()
	{
        LoadMainMenu();
		LoadPopMenu();
	}

	private void BindCommands(object target)
	{
		Type self = target.GetType();
		// NonPublic is included so private handler methods are bound too.
		var bindingFlags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | 
			System.Reflection.BindingFlags.Instance;
		var methods = self.GetMethods(bindingFlags);

		foreach(var method in methods)
		{
			var attrs = method.GetCustomAttributes(typeof(UICommandHandlerAttribute), false);
			if(attrs.Length > 0)
			{
				// Only the first matching attribute on a method is used.
				UICommandHandlerAttribute attr = attrs[0] as UICommandHandlerAttribute;
				AttachCommand(attr.Name, method, target);
			}
		}
	}

	private void AttachCommand(string name, System.Reflection.MethodInfo method, object target)
	{
		HudItem item = null;
		if(cmds.TryGetValue(name, out item))
		{
			// CreateDelegate throws if the method's signature does not fit ShowUI; a second
			// handler with the same name replaces the first.
			item.handle = (ShowUI)Delegate.CreateDelegate(typeof(ShowUI), target, method);
		}
		else
		{
			Debugger.LogError(name + " command does not set in hud.xml");
		}
	}

	/// <summary>
	/// Writes a one-item sample Hud.xml under Application.dataPath/Resources, overwriting any
	/// existing file since append is false.
	/// </summary>
	private void Save()
	{
		XmlSerializer xs = new XmlSerializer(typeof(HudItemDatas)); 
		HudItemDatas data = new HudItemDatas();
		data.hudItems = new HudItemData[1];
		data.hudItems[0] = new HudItemData();
		data.hudItems[0].cmd = "ShowConsole";
		data.hudItems[0].icon = "ui_mainbutton_huodong";
		data.hudItems[0].order = 1;
		
		System.IO.StringWriter writer = new System.IO.StringWriter();
		xs.Serialize(writer, data);

		string path = Application.dataPath + "/Resources/Xml/Hud.xml";
		using (TextWriter tw = new StreamWriter(path, false, System.Text.Encoding.UTF8)) 
		{
			tw.Write(writer.ToString());
			tw.Flush();
			tw.Close();
		}
	}

    

    private void LoadMainMenu()
    {
        TextAsset textAsset = (TextAsset)Resources.Load("Xml/MainMenu", typeof(TextAsset));
        
        XmlSerializer xs = new XmlSerializer(typeof(MainMenu)); 
        System.IO.StringReader reader = new System.IO.StringReader(textAsset.ToString());
        System.Xml.XmlTextReader xmlReader = new System.Xml.XmlTextReader(reader);
        // A null resolver stops the reader from fetching external DTDs or entities referenced by
        // the XML.
        xmlReader.XmlResolver = null;
        mainMenu = (MainMenu)xs.Deserialize(xmlReader);  
        xmlReader.Close();
        reader.Close();
        
        foreach(MenuItemData item in mainMenu.menuItem)
        {
            HudItem menuItem = new HudItem();
            menuItem.menuData = item;
            // A duplicate cmd is skipped entirely, including its menuOrder slot.
            if (!cmds.ContainsKey(item.cmd))
            {
                cmds.Add(item.cmd, menuItem);
                menuOrder[item.order] = menuItem;
            }
        }

        textAsset = null;
    }
    
	private void LoadPopMenu()
	{
		TextAsset textAsset = (TextAsset)Resources.Load("Xml/Hud", typeof(TextAsset));
		
		XmlSerializer xs = new XmlSerializer(typeof(HudItemDatas)); 
		System.IO.StringReader reader = new System.IO.StringReader(textAsset.ToString());
		System.Xml.XmlTextReader xmlReader = new System.Xml.XmlTextReader(reader);
		xmlReader.XmlResolver = null;
		hudItemDatas = (HudItemDatas)xs.Deserialize(xmlReader);  
		xmlReader.Close();
		reader.Close();
		
		foreach(HudItemData item in hudItemDatas.hudItems)
		{
			HudItem menuItem = new HudItem();
			menuItem.data = item;
            // Unlike LoadMainMenu, itemOrder below is filled even when the name is already taken,
            // in which case that slot holds an item that is not the one in cmds.
            if (!cmds.ContainsKey(item.cmd))
            {
                cmds.Add(item.cmd, menuItem);
            }

			itemOrder[item.order] = menuItem;
		}
		
		textAsset = null;
	}

	/// <summary>
	/// Binds every system in the list; a later system can overwrite a handler bound by an earlier
	/// one under the same name.
	/// </summary>
	public void RegisterCmds(List<ISystem> list)
	{
		foreach(var item in list)
		{
			BindCommands(item);
		}
	}
}
