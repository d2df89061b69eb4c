/*
 * Tests the framework's jobs on a booted game: console commands and cvars, the profile kept across
 * a restart, timers, modal boxes, table defaults, the settings screen and the HUD menus. Click
 * sends OnClick to a named child, and ConsoleText joins the console's cached and current lines so
 * asserts can search both. Most tests act on the UI and then run frames, so that the engine's
 * updates carry out what the click started.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class FrameworkJobTests
{
    static void Click(Component ui, string path)
    {
        // DontRequireReceiver keeps a child with no OnClick handler from raising an error.
        ui.transform.Find(path).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }

    static string ConsoleText()
    {
        RichTextData text = ConsoleMgr.Instance.GetTextData();
        // The two parts are joined with no separator between them, which is enough for the
        // Contains checks.
        return string.Join("\n", text.textCache) + string.Join("\n", text.textlist);
    }

    [Fact]
    public void ConsoleShowsTimersSetsACvarAndListsCommands()
    {
        Game.Boot();
        ConsoleMgr.IsOpen = true;
        EngineHost.Step();
        ConsoleUI ui = (ConsoleUI)ConsoleMgr.Instance.ShowUI(true);
        CVar music = CVar.GetSafeCvar("music", true);
        // ShowTimerInfo writes the timer count, "set music 0" clears the music cvar and "/?" lists
        // the commands; each line is typed into the input and sent with the Send button.
        foreach (string line in new[] { "ShowTimerInfo", "set music 0", "/?" })
        {
            ui.input.text = line;
            Click(ui, "Send");
        }
        ConsoleMgr.IsOpen = false;

        Assert.Contains("Timer count:", ConsoleText());
        Assert.False(music.Boolean);
        Assert.Contains("Command List: ", ConsoleText());
        Assert.Contains("ListSystem", ConsoleText());
    }

    [Fact]
    public void ProfileKeepsCvarsAndRepliesAcrossARestart()
    {
        Game.Boot();
        FrameWork.Instance.OnLogin();
        LoginScene.Type("set music 0");
        Accounts server = new GameServer().Accounts;
        ActorList_Resp actors = new ActorList_Resp { resp = server.ActorList(12345678) };
        PackageData_Resp package = new PackageData_Resp { resp = server.Package(12345678) };
        // Dispatching the two replies as if they came from the socket makes the game write the
        // profile uin.xml checked below.
        SocketClient.Instance.dispatch.DispatchMsg(actors.cmd, actors);
        SocketClient.Instance.dispatch.DispatchMsg(package.cmd, package);
        string data = Application.persistentDataPath;
        Assert.True(File.Exists(Path.Combine(data, LoginSystem.uin + ".xml")));
        // The next Boot gets a fresh data folder, so the saved profile is copied into it before
        // OnLogin reads it back.
        EngineHost.Quit();

        Game.Boot();
        File.Copy(Path.Combine(data, LoginSystem.uin + ".xml"), Path.Combine(Application.persistentDataPath, LoginSystem.uin + ".xml"));
        FrameWork.Instance.OnLogin();
        Assert.True(CvarTable.IsCvarLoaded);
        Assert.False(CVar.GetCvar("music").Boolean);
        Assert.Equal(actors.resp.actors[0].name, GameDataCenter.Instance.saveInfo.actorData.actors[0].name);
    }

    [Fact]
    public void TimersFireAfterTheirDelayAndRepeatUntilRemoved()
    {
        Game.Boot();
        List<object> fired = new List<object>();
        // The loop fires every 100 and the one-shot once after 50. After 2 frames only "once" is
        // there, after 8 more the loop has fired three times, and after removal nothing more
        // comes; these counts follow from the time the engine's frames advance.
        TimerProc loop = new TimerProc(100, o => fired.Add("loop"), true);
        Timer.Instance.Add(loop);
        // The callback is fired.Add itself, so the list records the "once" argument the timer
        // passes to it.
        Timer.Instance.Add(new TimerProc(50, fired.Add, false, "once"));
        EngineHost.RunFrames(2);
        Assert.Equal(new object[] { "once" }, fired);
        EngineHost.RunFrames(8);
        Assert.Equal(new object[] { "once", "loop", "loop", "loop" }, fired);
        Timer.Instance.Remove(loop);
        EngineHost.RunFrames(10);
        Assert.Equal(4, fired.Count);
    }

    /// <summary>
    /// answered is added only when the box's modal coroutine ends, so an empty list means the box
    /// still waits for a click.
    /// </summary>
    static IEnumerator Await(IEnumerator model, List<string> done)
    {
        yield return Fiber.Instance.StartCoroutine(model);
        done.Add("answered");
    }

    [Fact]
    public void MessageBoxAndCostTipSetTheStatusOfTheButtonPressed()
    {
        Game.Boot();
        List<string> done = new List<string>();
        MessageBox box = MessageBox.Create(MsgBoxBtn.Both);
        box.Text = "sure?";
        Fiber.Instance.StartCoroutine(Await(box.DoModel(), done));
        EngineHost.RunFrames(2);
        Assert.Empty(done);
        Click(box, "Both/Cancel");
        EngineHost.RunFrames(2);
        Assert.Equal(MsgBoxClick.Cancel, box.status);
        Assert.Single(done);

        CostTips tip = CostTips.Create();
        tip.Text = "100";
        tip.SetIcon(MoneyType.gold);
        Fiber.Instance.StartCoroutine(Await(tip.DoModel(), done));
        EngineHost.Step();
        // Check toggles the tip's box before Ok closes it, which is why ischecked must be true
        // afterwards.
        Click(tip, "Check");
        Click(tip, "Ok");
        EngineHost.RunFrames(2);
        Assert.Equal(MsgBoxClick.Ok, tip.status);
        Assert.True(tip.ischecked);
        Assert.Equal(2, done.Count);

        MessageBox single = MessageBox.Create(MsgBoxBtn.Single);
        single.Close();
        Assert.Equal(MsgBoxClick.SingleClose, single.status);
    }

    [Fact]
    public void CorruptProfileIsDroppedAndDefaultCvarsStillLoad()
    {
        Game.Boot();
        string save = Path.Combine(Application.persistentDataPath, LoginSystem.uin + ".xml");
        // Text that is not a profile must make OnLogin delete the file and still load the default
        // cvars, where effect is on.
        File.WriteAllText(save, "not a profile");
        FrameWork.Instance.OnLogin();
        Assert.False(File.Exists(save));
        Assert.True(CvarTable.IsCvarLoaded);
        Assert.True(CVar.GetCvar("effect").Boolean);
    }

    [Fact]
    public void UnknownEmptyOrReadOnlyConsoleLinesChangeNothing()
    {
        Game.Boot();
        CVar fps = CVar.GetSafeCvar("fps", "30");
        // Unknown commands and blank lines return false. "SET fps" in capitals is still recognised
        // and returns true, but with no value it only logs "set cmd error" and leaves fps at 30.
        Assert.False(CmdTable.Execute("NoSuchCommand 1"));
        Assert.False(CmdTable.Execute("   "));
        Assert.True(CmdTable.Execute("SET fps"));
        Assert.Contains("set cmd error", ConsoleText());
        // romVar, made with the extra true argument, must keep "1" after the set below.
        CVar rom = CVar.GetSafeCvar("romVar", "1", true);
        CmdTable.Execute("set romVar 2");
        Assert.Equal("30", fps.StrValue);
        Assert.Equal("1", rom.StrValue);
    }

    [Fact]
    public void TableRowsWithEmptyCellsReadAsDefaults()
    {
        Game.Boot();
        // Row 10's teleport reads as null and row 2's as {1,3}; row 3 of ConsumeCommonItem reads
        // effect as null and career as 0.
        MapRes dungeon = TableMgr.Instance.GetConfig<MapRes>()[10];
        Assert.Null(dungeon.teleport);
        Assert.Equal(new[] { 1, 3 }, TableMgr.Instance.GetConfig<MapRes>()[2].teleport);
        ConsumeCommonItem empty = TableMgr.Instance.GetConfig<ConsumeCommonItem>()[3];
        Assert.Null(empty.effect);
        Assert.Equal(0, empty.career);
    }

    [Fact]
    public void SettingsScreenTogglesCvarsAndStepsTheFrameRate()
    {
        Game.Boot();
        ShowFps fps = UIBase.CreateUI<ShowFps>("Prefabs/UI/ShowFps");
        SetUpPanel panel = (SetUpPanel)FrameWork.Instance.hudModel.cmds["ShowSetUpPanel"].handle(true);
        // Frames run until ShowFps has measured a rate, at most 60 of them, so its label can be
        // compared at the end.
        EngineHost.RunUntil(() => fps.fps > 0, 60);
        Click(panel, "Effect");
        Click(panel, "Chat");
        // FPS is clicked twice, and after the second click the expected 45 must have reached both
        // the cvar and Application.targetFrameRate.
        Click(panel, "FPS");
        Click(panel, "FPS");

        Assert.False(CVar.GetCvar("effect").Boolean);
        Assert.False(CVar.GetCvar("chat").Boolean);
        Assert.Equal(45, CVar.GetCvar("fps").Integer);
        Assert.Equal(45, Application.targetFrameRate);
        Assert.True(panel.selectAngleObj2.activeSelf && !panel.selectAngleObj3.activeSelf);
        // The label shows the measured rate truncated to an integer.
        Assert.Equal(((int)fps.fps).ToString(), fps.label.text);
    }

    [Fact]
    public void HudMenuButtonOpensAPopMenuWhoseItemOpensAScreen()
    {
        Game.Boot();
        UIBase.CreateUI<ShowFps>("Prefabs/UI/ShowFps");
        new GameObject("Right");
        MenuHandler.Instance.CreateHud();
        EngineHost.Step();
        Click(Hud.Instance.table, "MenuRank");
        PopupPanel pop = MenuHandler.Instance.popupPanel;
        // The popup is named after the menu item that opened it.
        Assert.Equal("MenuRank", pop.name);
        EngineHost.Step();
        Click(pop, "Items/ShowSetUpPanel");
        // Thirty frames let the popup close and the set-up panel open. After that, MenuHandler
        // holds the panel as curPopUI and no popup.
        EngineHost.RunFrames(30);

        Assert.IsType<SetUpPanel>(MenuHandler.Instance.curPopUI);
        Assert.Null(MenuHandler.Instance.popupPanel);
    }

    [Fact]
    public void HeadHudShowsTheMainPlayerOfTheActorListReply()
    {
        Game.Boot();
        ActorList_Resp list = new ActorList_Resp { resp = new GameServer().Accounts.ActorList(12345678) };
        // coin is set to 321 so that the silver label has a distinct value to match.
        list.resp.coin = 321;
        SocketClient.Instance.dispatch.DispatchMsg(list.cmd, list);
        HeadHud head = UIBase.CreateUI<HeadHud>("Prefabs/UI/HeadHud");
        EngineHost.Step();

        Assert.Equal(list.resp.actors[0].name, head.uiName.text);
        Assert.Equal(list.resp.actors[0].level.ToString(), head.uiLevel.text);
        Assert.Equal("321", head.uiSilver.text);
    }
}
