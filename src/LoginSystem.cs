/*
 * Drives the account chain through six server replies and two debug commands, all registered in
 * Start. A login click hashes the password or reuses the stored hash, connects first when needed,
 * and sends Login_Req. A good reply keeps the per-server account list, saves the account when
 * remember is on, and shows the server screen. The ChooseServer reply then looks up a uin for
 * selectedId and enters the game, or opens the create screen. Only one of the three screens is
 * open at a time, because each Show method calls CloseAll first and each screen's close handler
 * nulls its field.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Account chain of the Login scene: login on the login server, choose a game server, create a
/// player when the account has none there, then hand over to FrameWork.OnLogin and the regional
/// map. Logout, quit and the forced-offline push go back to the Login scene.
/// </summary>
public class LoginSystem : ISystem
{
    /// <summary>
    /// Set in the constructor and cleared in ShutDown.
    /// </summary>
    public static LoginSystem Instance { get; private set; }

    /// <summary>
    /// Player id carried by every request; the QQ number until a server gives the player's own id.
    /// </summary>
    public static uint uin = 0;

    /// <summary>
    /// Matched against Svr2Uin.id when the ChooseServer reply succeeds; QQLogout resets it to 0.
    /// </summary>
    public int selectedId = 0;
    /// <summary>
    /// Read from PlayerPrefs under keySvr on each successful login, then set to selectedId once a
    /// server accepts.
    /// </summary>
    public int lastServerId = 0;
    /// <summary>
    /// A successful login makes it "LastServer" followed by the QQ number, e.g. "LastServer12345"
    /// for qq 12345.
    /// </summary>
    public string keySvr = "LastServer";

    private SocketClient client;
    private UILogin uiLogin;
    private UIServer uiServer;
    private UIRegister uiRegister;

    /// <summary>
    /// Parsed from the account box on each login click.
    /// </summary>
    private uint qq = 0;
    /// <summary>
    /// Hash kept from a remembered login. Editing the name or password, or unticking remember,
    /// empties it, so the typed password is hashed instead.
    /// </summary>
    private string savedPwd = string.Empty;
    /// <summary>
    /// Sent in Login_Req as UTF-8 bytes and saved to PlayerPrefs when remember is on.
    /// </summary>
    private string pwdHash = string.Empty;
    /// <summary>
    /// When true, a successful login writes the account and hash to PlayerPrefs.
    /// </summary>
    private bool rember = true;
    /// <summary>
    /// Never null: OnLogin replaces a null list with an empty array, so the loop in OnChooseServer
    /// needs no null test.
    /// </summary>
    private Svr2Uin[] account = new Svr2Uin[0];

    public LoginSystem()
    {
        Instance = this;
    }

    public void Start()
    {
        client = SocketClient.Instance;
        client.AddListener(new Login_Resp(), OnLogin);
        client.AddListener(new ChooseServer_Resp(), OnChooseServer);
        client.AddListener(new CreateUser_Resp(), OnCreateUser);
        client.AddListener(new LogOut_Resp(), OnLogOut);
        client.AddListener(new PushOffLine_Resp(), OnPushOffLine);
        client.AddListener(new UpdateSKey_Resp(), OnUpdateSKey);

        CmdTable.RegisterCommand("Login", CmdLogin);
        CmdTable.RegisterCommand("CreatePlayer", CmdCreatePlayer);
    }

    public void ShutDown()
    {
        CmdTable.UnRegisterCommand("Login");
        CmdTable.UnRegisterCommand("CreatePlayer");
        Instance = null;
    }

    #region screens
    /// <summary>
    /// Opens the login screen, filled from the remembered account when there is one.
    /// </summary>
    public void ShowLogin()
    {
        CloseAll();
        uiLogin = UIBase.CreateUI<UILogin>("Prefabs/UI/UILogin");
        uiLogin.LoginClick += OnLoginClick;
        uiLogin.NameOrPwdChg += OnNamePwdChg;
        uiLogin.Rember += OnRember;
        // Nulls the field when the screen closes by itself, so CloseAll and the reply handlers do
        // not touch a closed screen.
        uiLogin.OnUIClosed += delegate(UIBase ui) { uiLogin = null; };

        // PlayerPrefs stores ints, so the QQ number is cast to int when saved and cast back here.
        // A saved 0 means no remembered account.
        uint saved = (uint)PlayerPrefs.GetInt("Account", 0);
        savedPwd = PlayerPrefs.GetString("Password", string.Empty);
        if (saved != 0)
        {
            uiLogin.rember.isChecked = true;
            uiLogin.account.text = saved.ToString();
            uiLogin.accInput.text = saved.ToString();
        }
        // With no saved account the checkbox keeps its prefab state, and rember follows it.
        rember = uiLogin.rember.isChecked;
    }

    private void ShowServer()
    {
        CloseAll();
        uiServer = UIBase.CreateUI<UIServer>("Prefabs/UI/UIServer");
        uiServer.OnUIClosed += delegate(UIBase ui) { uiServer = null; };
    }

    private void ShowRegister()
    {
        CloseAll();
        uiRegister = UIBase.CreateUI<UIRegister>("Prefabs/UI/UIRegister");
        uiRegister.qq = qq;
        uiRegister.CreatePlayer += OnCreatePlayer;
        uiRegister.OnUIClosed += delegate(UIBase ui) { uiRegister = null; };
    }

    private void CloseAll()
    {
        if (uiLogin != null) uiLogin.Close();
        if (uiServer != null) uiServer.Close();
        if (uiRegister != null) uiRegister.Close();
        uiLogin = null;
        uiServer = null;
        uiRegister = null;
    }
    #endregion

    #region login
    private void OnLoginClick(string acc, string pwd, bool pwdBoxEmpty)
    {
        // uint.Parse throws FormatException or OverflowException on empty, non-digit or too-large
        // text.
        qq = uint.Parse(acc);
        // An empty password box with a remembered password logs in with the stored hash.
        if (pwdBoxEmpty && savedPwd != string.Empty)
        {
            pwdHash = savedPwd;
        }
        else
        {
            // The typed password is turned into a 32-character MD5 string by the login screen.
            pwdHash = uiLogin.Get32BitMd5(pwd);
        }

        if (client.IsConnected)
        {
            SendLogin();
        }
        else
        {
            // Removing before adding leaves a single handler even after repeated clicks. The
            // handler also removes itself, so it fires once per connect.
            client.dispatch.OnConnectedEvent -= OnLoginConnected;
            client.dispatch.OnConnectedEvent += OnLoginConnected;
            // The login is sent from OnLoginConnected once this connection is up.
            FrameWork.Instance.StartConnect(Config.GetServerAddress(), Config.GetPort());
        }
    }

    private void OnLoginConnected()
    {
        client.dispatch.OnConnectedEvent -= OnLoginConnected;
        SendLogin();
    }

    private void SendLogin()
    {
        // Until a game server supplies the player's own id, the QQ number serves as uin.
        uin = qq;
        client.Write(new Login_Req(qq, System.Text.Encoding.UTF8.GetBytes(pwdHash)));
    }

    private void OnNamePwdChg()
    {
        savedPwd = string.Empty;
    }

    private void OnRember(bool flag)
    {
        rember = flag;
        if (!flag)
        {
            savedPwd = string.Empty;
        }
    }

    private void OnLogin(object msg)
    {
        Login_Resp resp = msg as Login_Resp;
        // On failure the login button is made active again and qq and pwdHash are kept, so the
        // player can simply retry.
        if (resp.errno != (int)ErrDefine.ok)
        {
            if (uiLogin != null)
            {
                uiLogin.SetLoginBtnActive(true);
            }
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "帐号或密码错误，请重新输入";
            return;
        }

        account = resp.account ?? new Svr2Uin[0];
        keySvr = "LastServer" + qq;
        lastServerId = PlayerPrefs.GetInt(keySvr, 0);
        // Account and Uin both get the QQ number. AutoLogin is set to 1, and Save flushes all four
        // keys at once.
        if (rember)
        {
            PlayerPrefs.SetInt("Account", (int)qq);
            PlayerPrefs.SetInt("Uin", (int)qq);
            PlayerPrefs.SetString("Password", pwdHash);
            PlayerPrefs.SetInt("AutoLogin", 1);
            PlayerPrefs.Save();
        }
        Debugger.Log("Login ok: {0}, roles on {1} servers", qq, account.Length);
        ShowServer();
    }
    #endregion

    #region server
    /// <summary>
    /// Sends the session of the chosen server; UIServer calls it once connected to that server.
    /// </summary>
    public void ChooseServer()
    {
        // The session key and channel come from the current World.
        World world = World.GetWorld();
        ChooseServer_Req req = new ChooseServer_Req();
        req.qq = qq;
        req.skey = world.GetSKey();
        // The request goes out with an empty signature.
        req.sig = new byte[0];
        req.channel = world.GetChannelID();
        client.Write(req);
    }

    private void OnChooseServer(object msg)
    {
        ChooseServer_Resp resp = msg as ChooseServer_Resp;
        if (resp.errno != (int)ErrDefine.ok)
        {
            if (uiServer != null)
            {
                uiServer.SetBtnResume();
            }
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "服务器维护中，请选择其他服务器";
            return;
        }

        // Updated only after the server accepts the choice.
        lastServerId = selectedId;
        // The first entry with a matching id and a non-zero uin wins. E.g. with entries {3, uin 0}
        // and {5, uin 777}: selectedId 5 sets uin 777 and enters the game; selectedId 3 falls
        // through to the create screen.
        foreach (Svr2Uin item in account)
        {
            if (item.id == selectedId && item.uin != 0)
            {
                uin = item.uin;
                EnterGame();
                return;
            }
        }
        // No player on this server yet.
        ShowRegister();
    }
    #endregion

    #region create player
    private void OnCreatePlayer(string name, int career, int sex, uint qq)
    {
        // Here qq is the parameter passed by UIRegister, not the field.
        client.Write(new CreateUser_Req(name, career, sex, qq));
    }

    private void OnCreateUser(object msg)
    {
        CreateUser_Resp resp = msg as CreateUser_Resp;
        if (resp.errno != (int)ErrDefine.ok)
        {
            if (uiRegister != null)
            {
                // Takes the grey off the ok button so another name can be sent.
                uiRegister.SetOkBtnGray(false);
            }
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "您输入的名称已存在，请重新输入";
            return;
        }

        // A zero uin in the reply keeps the current uin.
        if (resp.uin != 0)
        {
            uin = resp.uin;
        }
        EnterGame();
    }
    #endregion

    private void EnterGame()
    {
        // All login screens are closed before FrameWork.OnLogin runs and the loading screen starts
        // loading RegionalMap.
        CloseAll();
        Debugger.Log("Enter game: server {0}, uin {1}", selectedId, uin);
        FrameWork.Instance.OnLogin();
        LoadLevelProgress lp = UIBase.CreateUI<LoadLevelProgress>("Prefabs/UI/Loading");
        lp.Load("RegionalMap");
    }

    #region logout
    public void SendLogOut()
    {
        // When the socket is down nothing is sent.
        if (client.IsConnected)
        {
            client.Write(new LogOut_Req());
        }
    }

    public void Logout()
    {
        SendLogOut();
        // The logout request is written before Quit(true) closes the socket.
        Quit(true);
    }

    /// <summary>
    /// Leaves the game for the Login scene; with closeConnect the socket is closed first.
    /// </summary>
    public void Quit(bool closeConnect)
    {
        // Game data is saved before the connection is closed or the session reset.
        GameDataCenter.Instance.Save();
        if (closeConnect)
        {
            FrameWork.Instance.CloseConnect();
        }
        // The session is reset whether or not the socket was closed.
        QQLogout();
        LoadLevelProgress lp = UIBase.CreateUI<LoadLevelProgress>("Prefabs/UI/Loading");
        lp.Load("Login");
    }

    /// <summary>
    /// Forgets the session of the signed-in account; the next login starts over.
    /// </summary>
    public void QQLogout()
    {
        CloseAll();
        uin = 0;
        selectedId = 0;
        account = new Svr2Uin[0];
        // Only AutoLogin is cleared. Account and Password stay, so the next login screen is still
        // filled in.
        PlayerPrefs.SetInt("AutoLogin", 0);
        // Clears the flag that OnPushOffLine sets.
        FrameWork.Instance.beKickOffline = false;
    }

    private void OnLogOut(object msg)
    {
        Debugger.Log("Logout ok");
    }

    private void OnPushOffLine(object msg)
    {
        // The flag is set before the connection is closed, and QQLogout clears it again later.
        FrameWork.Instance.beKickOffline = true;
        FrameWork.Instance.CloseConnect();
        // LoginSystem is not a MonoBehaviour, so the coroutine runs on Fiber.
        Fiber.Instance.StartCoroutine(KickOffline());
    }

    private IEnumerator KickOffline()
    {
        MessageBox box = MessageBox.Create(MsgBoxBtn.Single);
        box.Text = "您的帐号已在其他地方登录";
        // Waits until the message box has been answered.
        yield return Fiber.Instance.StartCoroutine(box.DoModel());
        // Outside the Login scene, Quit(false) leaves for it without closing the already closed
        // socket. Inside it, the session is reset and the login server is connected again.
        if (Application.loadedLevelName != "Login")
        {
            Quit(false);
        }
        else
        {
            QQLogout();
            LoginWorld.Instance.ReConnect();
        }
    }
    #endregion

    private void OnUpdateSKey(object msg)
    {
        UpdateSKey_Resp resp = msg as UpdateSKey_Resp;
        Debugger.Log("Update skey: {0}", resp.errno);
    }

    #region DebugCmd
    /// <summary>
    /// Login qq pwd: types the account into the login screen and presses login.
    /// </summary>
    private void CmdLogin(params string[] args)
    {
        // args[0] is the command name, so a call looks like "Login 12345 abc", with three entries.
        if (uiLogin == null || args.Length < 3)
        {
            Debugger.Log("Login qq pwd");
            return;
        }
        uiLogin.account.text = args[1];
        uiLogin.accInput.text = args[1];
        uiLogin.pwd.text = args[2];
        uiLogin.pwdInput.text = args[2];
        // SendMessage calls the screen's OnLogin method by name on its GameObject.
        uiLogin.SendMessage("OnLogin");
    }

    /// <summary>
    /// CreatePlayer name: types the name into the create screen and presses ok.
    /// </summary>
    private void CmdCreatePlayer(params string[] args)
    {
        if (uiRegister == null || args.Length < 2)
        {
            Debugger.Log("CreatePlayer name");
            return;
        }
        // Needs two entries, e.g. "CreatePlayer Hero"; args[1] is the name.
        uiRegister.lbName.text = args[1];
        uiRegister.SendMessage("OnOK");
    }
    #endregion
}
