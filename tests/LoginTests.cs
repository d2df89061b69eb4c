/*
 * Plays the login flow through the login scene's typed commands and clicks against the in-process
 * server. It covers the known account reaching the regional map, new QQ numbers creating players,
 * refusals of bad accounts and names, a failed connect, logout, per-account profiles, a dropped
 * connection and a second login elsewhere. Each new-account test uses its own QQ number, since the
 * one server and its accounts last for the whole process. The helpers wait up to 300 frames, click
 * with frames around the typed command, and read any open message box.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using MsgPack;
using UnityEngine;
using Xunit;

public class LoginTests
{
    [Fact]
    public void KnownAccountLogsInThroughTheServerListToTheRegionalMap()
    {
        Game.Login();
        // The player's name, together with a logged heartbeat, shows that the session is live on
        // the map.
        Assert.Equal("桃园客", ActorManager.Instance.GetMainPlayer().actorName);
        Assert.Contains("Heart beat", Game.Log.ToString());
    }

    static bool Until(Func<bool> done)
    {
        return EngineHost.RunUntil(done, 300);
    }

    /// <summary>
    /// Back on the login screen with the old connection closed (a login sent before that is lost).
    /// </summary>
    static bool AtLogin()
    {
        return Application.loadedLevelName == "Login" && Find<UILogin>() != null && Game.Log.ToString().Contains("CloseConnect over");
    }

    static void Click(string path)
    {
        // Three frames before the typed click let the screen build, and three after let it act on
        // the click.
        EngineHost.RunFrames(3);
        LoginScene.Type("click " + path);
        EngineHost.RunFrames(3);
    }

    /// <summary>
    /// Logs the known account out, then a new QQ number in up to the create-player screen.
    /// </summary>
    static void NewAccountToRegister(string qq)
    {
        Game.Login();
        LoginSystem.Instance.Logout();
        Assert.True(Until(AtLogin), Game.Log.ToString());
        LoginScene.Type("Login " + qq + " abcdef");
        Assert.True(Until(() => GameObject.Find("Advice/Advice1") != null), Game.Log.ToString());
        Click("Advice/Advice1");
        // The server list's Ok logs in a number that has no player, which opens the create-player
        // screen.
        Click("UIServer/Ok");
        Assert.True(Until(() => Find<UIRegister>() != null), Game.Log.ToString());
    }

    static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    static string BoxText()
    {
        // Returns null when no box is open.
        return Find<MessageBox>() == null ? null : Find<MessageBox>().Text;
    }

    [Fact]
    public void NewQQNumberCreatesAPlayerWithTheCareerSexAndNameChosen()
    {
        NewAccountToRegister("20240001");
        // Wei and female come out as career 1 (Tank) and sex 0 in the server's log line, and the
        // account's uin is the QQ number itself.
        Click("WeiBtn");
        Click("FemaleBtn");
        LoginScene.Type("CreatePlayer 新来的");
        Assert.True(Until(() => Application.loadedLevelName == "RegionalMap" && ActorManager.Instance.GetMainPlayer().actorName == "新来的"), Game.Log.ToString());
        Assert.Equal(CareerType.Tank, ActorManager.Instance.GetMainPlayer().careerType);
        Assert.Equal(20240001u, LoginSystem.uin);
        Assert.Contains("created player 20240001 '新来的' career 1 sex 0", Game.Log.ToString());
    }

    [Fact]
    public void DirtyHeroAndTakenNamesAreRefused()
    {
        NewAccountToRegister("20240002");
        // The first name is refused for its characters and the other two as taken. After each
        // refusal the box is dismissed, the register screen stays, and the server keeps no name
        // for the account.
        foreach (string name in new[] { "王八蛋大侠", "刘备", "桃园客" })
        {
            LoginScene.Type("CreatePlayer " + name);
            Assert.True(Until(() => BoxText() != null), name);
            Assert.Contains(name == "王八蛋大侠" ? "敏感字符" : "已存在", BoxText());
            Click("Single/Ok");
            Assert.NotNull(Find<UIRegister>());
        }
        Assert.Null(Game.Server.Accounts.NameOf(20240002));
        Assert.DoesNotContain("created player", Game.Log.ToString());
    }

    [Fact]
    public void WrongAccountIsRefusedBeforeAnyConnection()
    {
        Game.Boot();
        // Neither a number with letters nor a four-digit one passes the check, so no connection is
        // ever made.
        foreach (string account in new[] { "abc123", "9999" })
        {
            LoginScene.Type("Login " + account + " 123456");
            Assert.True(Until(() => BoxText() != null), account);
            Assert.Contains("不是正确的QQ号", BoxText());
            // Closed without its button, as a click on the mask beside it does.
            Find<MessageBox>().Close();
            EngineHost.RunFrames(5);
            Assert.Null(BoxText());
        }
        Assert.False(SocketClient.Instance.IsConnected);
        // The login button's collider is enabled again after the refusals, so the screen still
        // takes input.
        Assert.True(Find<UILogin>().objLogin.collider.enabled);
    }

    [Fact]
    public void AServerNamedByNoLiteralAddressFailsToConnectAndTheLoginConnectsAfter()
    {
        Game.Boot();
        // Connecting by host name fails and a box says so; after Ok, a login typed as usual
        // connects to the configured address.
        FrameWork.Instance.StartConnect("localhost", Game.Server.Port);
        Assert.True(Until(() => BoxText() != null), Game.Log.ToString());
        Assert.Contains("连接服务器失败", BoxText());
        Click("Single/Ok");
        LoginScene.Type("Login 12345678 123456");
        Assert.True(Until(() => GameObject.Find("Advice/Advice1") != null), Game.Log.ToString());
        Assert.True(SocketClient.Instance.IsConnected);
    }

    [Fact]
    public void LogoutFromTheSettingsGoesBackToTheLoginScreenAndKeepsTheSettings()
    {
        Game.Login();
        LoginScene.Type("set music 0");
        FrameWork.Instance.hudModel.cmds["ShowSetUpPanel"].handle(true);
        EngineHost.RunFrames(3);
        Click("LogOut");
        Assert.True(Until(AtLogin), Game.Log.ToString());
        // Logout clears uin to 0 and closes the socket, while the account field keeps the last
        // number.
        Assert.Equal(0u, LoginSystem.uin);
        Assert.False(SocketClient.Instance.IsConnected);
        Assert.Equal("12345678", Find<UILogin>().account.text);
        LoginScene.Type("Login 12345678 123456");
        Assert.True(Until(() => GameObject.Find("Advice/Advice1") != null), Game.Log.ToString());
        Click("Advice/Advice1");
        Click("UIServer/Ok");
        Assert.True(Until(() => Application.loadedLevelName == "RegionalMap"), Game.Log.ToString());
        // Music off was saved to the known account's profile and reads back after logging in
        // again.
        Assert.False(CvarTable.GetWatchVar("music").Boolean);
    }

    [Fact]
    public void EachAccountLoadsAndSavesItsOwnProfile()
    {
        NewAccountToRegister("20240026");
        LoginScene.Type("CreatePlayer 后来人");
        // The profile file is named after the QQ number and sits in the persistent data folder.
        string profile = Path.Combine(Application.persistentDataPath, "20240026.xml");
        Assert.True(Until(() => Application.loadedLevelName == "RegionalMap" && File.Exists(profile)), Game.Log.ToString());
        LoginScene.Type("set music 0");
        LoginSystem.Instance.Logout();
        Assert.True(Until(AtLogin), Game.Log.ToString());
        // the known account comes back to its own profile, untouched by the new one's settings
        LoginScene.Type("Login 12345678 123456");
        Assert.True(Until(() => GameObject.Find("Advice/Advice1") != null), Game.Log.ToString());
        Click("Advice/Advice1");
        Click("UIServer/Ok");
        Assert.True(Until(() => Application.loadedLevelName == "RegionalMap"), Game.Log.ToString());
        Assert.True(CvarTable.GetWatchVar("music").Boolean);
    }

    [Fact]
    public void DroppedConnectionGoesBackToLoginAndLogsInAgain()
    {
        Game.Login();
        Game.Server.DropClients();
        Assert.True(Until(() => BoxText() != null && BoxText().Contains("连接已经断开")), Game.Log.ToString());
        Click("Single/Ok");
        Assert.True(Until(AtLogin), Game.Log.ToString());
        // The log length is marked so that only a backpack line written after the new login
        // counts.
        int mark = Game.Log.ToString().Length;
        LoginScene.Type("Login 12345678 123456");
        Assert.True(Until(() => GameObject.Find("Advice/Advice1") != null), Game.Log.ToString());
        Click("Advice/Advice1");
        Click("UIServer/Ok");
        Assert.True(Until(() => Application.loadedLevelName == "RegionalMap" && Game.Log.ToString().Substring(mark).Contains("Get Backpack data ok")), Game.Log.ToString());
        Assert.Equal("桃园客", ActorManager.Instance.GetMainPlayer().actorName);
    }

    [Fact]
    public void SignInElsewhereKicksThisClientOfflineToLogin()
    {
        Game.Login();
        RingBuffer ring = new RingBuffer(4096);
        // The password is sent as the UTF-8 bytes of the uppercase hex MD5 of its text, packed
        // like any request into a length-framed Login_Req.
        byte[] pwd = Encoding.UTF8.GetBytes(Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("123456"))));
        int length = new MsgPackProtocol(ring).Pack(new Login_Req(12345678, pwd));
        byte[] bytes = null;
        int at = 0;
        ring.GetSizeDatas(length, ref bytes, ref at);
        // A second connection logs the same account in; the client on the map must show the
        // sign-in-elsewhere box. Disposing the client then closes that connection.
        using (TcpClient other = new TcpClient("127.0.0.1", Game.Server.Port))
        {
            other.GetStream().Write(bytes, at, length);
            Assert.True(Until(() => BoxText() != null && BoxText().Contains("其他地方登录")), Game.Log.ToString());
        }
        Assert.False(SocketClient.Instance.IsConnected);
        Click("Single/Ok");
        Assert.True(Until(AtLogin), Game.Log.ToString());
        // Back at login, the kicked flag is cleared.
        Assert.False(FrameWork.Instance.beKickOffline);
    }
}
