/*
 * Checks the game's data after boot. Every table listed in Xml/Table must load rows, the message
 * codec must know every request and response type and field, and every HUD command must have a
 * handler; each Show command must also open its screen without errors. BootCatchingErrors
 * redirects standard error before booting, so that a test can search what boot wrote there.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DataTests
{
    static StringWriter BootCatchingErrors()
    {
        StringWriter err = new StringWriter();
        Console.SetError(err);
        Game.Boot();
        return err;
    }

    [Fact]
    public void EveryListedTableLoadsWithRowsAndNoErrorLine()
    {
        StringWriter err = BootCatchingErrors();
        Assert.DoesNotContain("Load Table", err.ToString());
        TableMgr.TableItems list = (TableMgr.TableItems)new System.Xml.Serialization.XmlSerializer(typeof(TableMgr.TableItems))
            .Deserialize(new StringReader(Resources.Load("Xml/Table").ToString()));
        foreach (TableMgr.TableItem item in list.tableItems)
        {
            Type row = typeof(TableMgr).Assembly.GetType(item.type);
            // GetConfig is generic over the row type, so it is bound by reflection to the type
            // named in each item. The result is read as an ICollection only for its count.
            ICollection rows = (ICollection)typeof(TableMgr).GetMethod("GetConfig").MakeGenericMethod(row).Invoke(TableMgr.Instance, null);
            Assert.True(rows != null && rows.Count > 0, item.type);
        }
    }

    [Fact]
    public void CodecHasTheCodesOfEveryMessageTypeAndField()
    {
        Game.Boot();
        // CmdRequest and CmdResponse are left out. Every other type assignable to CmdRequest
        // counts as missing if either map lacks it, or if abrMap lacks one of its instance fields.
        Type[] missing = typeof(CmdRequest).Assembly.GetTypes()
            .Where(t => typeof(CmdRequest).IsAssignableFrom(t) && t != typeof(CmdRequest) && t != typeof(CmdResponse))
            .Where(t => !Codec.abrMap.ContainsKey(t) || !Codec.unabrMap.ContainsKey(t)
                || t.GetFields().Any(f => !f.IsStatic && !Codec.abrMap[t].ContainsKey(f.Name))).ToArray();
        Assert.Empty(missing);
    }

    [Fact]
    public void EveryHudCommandResolvesToItsHandler()
    {
        StringWriter err = BootCatchingErrors();
        HudModel hud = FrameWork.Instance.hudModel;
        // Names come from the main menu items, their child buttons (a null list counts as none)
        // and the HUD items; Distinct keeps each name once.
        string[] names = hud.mainMenu.menuItem.SelectMany(m => new[] { m.cmd }.Concat(m.childButton ?? new string[0]))
            .Concat(hud.hudItemDatas.hudItems.Select(h => h.cmd)).Distinct().ToArray();
        foreach (string name in names)
            Assert.True(hud.cmds.ContainsKey(name) && hud.cmds[name].handle != null, name);
        Assert.DoesNotContain("command does not set", err.ToString());
    }

    [Fact]
    public void EveryHudScreenOpensThroughItsShowCommand()
    {
        StringWriter err = new StringWriter();
        Game.Login();
        // Standard error is redirected only after login, so only errors raised while opening
        // screens are searched.
        Console.SetError(err);
        foreach (string cmd in FrameWork.Instance.hudModel.cmds.Keys.Where(k => k.StartsWith("Show")).ToArray())
        {
            UIBase ui = FrameWork.Instance.hudModel.cmds[cmd].handle(true);
            EngineHost.RunFrames(3);
            Assert.True(ui != null, cmd);
            // A stack line "at TypeName." in the error text means an exception passed through that
            // screen's own code.
            Assert.False(err.ToString().Contains("at " + ui.GetType().Name + "."), cmd + ": " + err);
            // The screen is closed, and frames are run, before the next command opens another.
            ui.Close();
            EngineHost.RunFrames(2);
        }
    }
}
