/*
 * Boots or logs in a session and drives it through typed console commands and direct calls: config
 * and help output, the login button, typed chat and sale prices, device callbacks, and loading the
 * world map's bundle. LoginScene.Type both runs console commands and simulates clicks and typing
 * by object path, and the tests read results from Game.Log or from the objects these actions
 * create.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// What the start gives its user: the console's commands and answers, typed text, the device's
/// calls back, and the world map's texture shown on its first opening and its bundle loaded anew
/// after it was unloaded.
/// </summary>
public class StartTests
{
    static T Find<T>() where T : Component
    {
        // Waits up to 30 for the component to appear and fails with the log if it does not, so
        // callers get a non-null result.
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<T>() != null, 30), Game.Log.ToString());
        return Object.FindObjectOfType<T>();
    }

    [Fact]
    public void ConfigCommandsAnswerAtTheStart()
    {
        Game.Boot();
        LoginScene.Type("showversion");
        LoginScene.Type("showserver");
        Assert.Contains("test version is 100", Game.Log.ToString());
        Assert.Contains("server is 127.0.0.1", Game.Log.ToString());
    }

    [Fact]
    public void TheStartPrintsWhatTheConsoleWrites()
    {
        Game.Boot();
        LoginScene.Type("set");
        LoginScene.Type("set nosuchvar 1");
        LoginScene.Type("/?");
        string log = Game.Log.ToString();
        // A bare "set" is an error, an unknown variable name is reported, and "/?" prints the
        // system list.
        Assert.Contains("= set cmd error", log);
        Assert.Contains("* invalid watch var name string: nosuchvar", log);
        Assert.Contains("= ListSystem", log);
    }

    [Fact]
    public void AClickReachesTheLoginButtonOnlyWhileItsColliderIsEnabled()
    {
        Game.Boot();
        LoginScene.Type("Login 12345678 654321");
        MessageBox refused = Find<MessageBox>();
        Assert.Equal("帐号或密码错误，请重新输入", refused.Text);
        // Clicking "Single/Ok" dismisses the refusal box, so any box found later was raised by the
        // new login attempt.
        LoginScene.Type("click Single/Ok");
        LoginScene.Type("click UILogin(Clone)/Login");
        // the request is out and the button's collider off: a second touch sends nothing
        LoginScene.Type("click UILogin(Clone)/Login");
        // The wait looks for a box other than the refused one, which arrives after the first Login
        // click.
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectsOfType<MessageBox>().Any(b => b != refused), 150), Game.Log.ToString());
        EngineHost.RunFrames(10);
        // Ten more frames pass. Still only one box exists, showing the second click raised
        // nothing.
        Assert.Single(Object.FindObjectsOfType<MessageBox>());
    }

    [Fact]
    public void TypedTextIsSentAsAChatLineAndSetsTheSalePrice()
    {
        Game.Login();
        LoginScene.Type("click MainChatUI(Clone)/Dialog");
        EngineHost.RunFrames(2);
        LoginScene.Type("type ChatDialogUI(Clone)/MInput 大家好");
        Assert.True(EngineHost.RunUntil(() => ChatDataManager.Instance.msgPlayerList.Any(d => d.str.Contains("大家好")), 300), Game.Log.ToString());
        // A line that is sent empties the input field.
        Assert.Equal("", ChatDataManager.Instance.chatDialogUI.mInput.text);

        FrameWork.Instance.hudModel.cmds["ShowTradeCenter"].handle(true);
        EngineHost.RunFrames(3);
        // Stall item 4 opens a TradeItemTip whose "Sell" leads to SellEquipTip, where the typed
        // price 30 is saved.
        TradeCenterManager.Instance.ShowPlayerStallItemTip(4);
        Find<TradeItemTip>();
        LoginScene.Type("click TradeItemTip(Clone)/Sell");
        Find<SellEquipTip>();
        LoginScene.Type("type SellEquipPanel(Clone)/Price 30");
        LoginScene.Type("click SellEquipPanel(Clone)/Sell");
        Assert.Equal(30, TradeCenterManager.Instance.savedPrice);
        // an item's sale tip counts up from one piece
        TradeCenterManager.Instance.ShowPlayerStallItemTip(11);
        Find<TradeOtherTip>();
        LoginScene.Type("click TradeOtherItem(Clone)/Number");
        LoginScene.Type("type TradeOtherItem(Clone)/Price 20");
        LoginScene.Type("click TradeOtherItem(Clone)/Sell");
        Assert.Equal(20, TradeCenterManager.Instance.savedPrice);
        // One click on "Number" raises the count to 2, and the typed price 20 is saved.
        Assert.Equal("2", Object.FindObjectOfType<TradeOtherTip>().numberLbl.text);
    }

    [Fact]
    public void TheDeviceCallsBackAfterTheKeyExchangeThePayScreenAndTheBackKey()
    {
        Game.Login();
        World world = World.GetWorld();
        world.ExchangeSig();
        // The device's answer to the key exchange shows up in the log as this line.
        Game.WaitFor("Update skey: 0");

        world.ShowApplePayUI("1");
        Assert.Equal("支付未完成", Find<MessageBox>().Text);
        // The pay box is destroyed at once so the next Find returns the back-key box and not this
        // one.
        Object.DestroyImmediate(Object.FindObjectOfType<MessageBox>().gameObject);

        LoginScene.Type("back");
        Assert.Equal("您确定要退出游戏吗, 再按一次\n返回键退出当前游戏", Find<MessageBox>().Text);
        LoginScene.Type("back");
        // A second "back" while the prompt is open quits within ten frames.
        Assert.True(EngineHost.RunUntil(() => EngineHost.HasQuit, 10));
    }

    [Fact]
    public void WorldMapShowsItsTextureOnTheFirstOpening()
    {
        Game.Login();
        BigMapUI map = (BigMapUI)FrameWork.Instance.hudModel.cmds["ShowMap"].handle(true);
        // The map's bundle "map_all" must finish downloading before its texture can be set. Five
        // more frames let the window apply it.
        Assert.True(EngineHost.RunUntil(() => DownLoad.IsDown("map_all"), 150), Game.Log.ToString());
        EngineHost.RunFrames(5);
        Assert.NotNull(map.texture.material.mainTexture);
    }

    [Fact]
    public void WorldMapReopenedAfterItsTextureWasUnloadedLoadsTheBundleAgain()
    {
        Game.Login();
        FrameWork.Instance.hudModel.cmds["ShowMap"].handle(true);
        Assert.True(EngineHost.RunUntil(() => DownLoad.IsDown("map_all"), 150), Game.Log.ToString());
        FrameWork.Instance.hudModel.cmds["ShowMap"].handle(false);
        // 20000 / 33 is 606 in integer division, so 608 frames run after closing. By then the
        // bundle has been unloaded and GetWWW returns null.
        EngineHost.RunFrames(20000 / 33 + 2);
        Assert.Null(DownLoad.GetWWW("map_all"));
        FrameWork.Instance.hudModel.cmds["ShowMap"].handle(true);
        // Reopening asks for the bundle again at once, before any frame runs.
        Assert.NotNull(DownLoad.GetWWW("map_all"));
    }
}
