/*
 * Keeps one persistent object that starts and stops the client: Awake builds the shared managers,
 * finds and creates every ISystem in the assembly, and Start then starts them. It also owns the
 * socket connection. It swaps the connect, failure and disconnect handlers, and a failure or
 * disconnect shows a message box and returns the player to login. After login it sends a repeating
 * heartbeat whose reply resyncs ServerTime. Each frame Update drives the timer, the socket and a
 * clock check that can lock the client into a kick-off dialog. Quit tears everything down once,
 * whichever of OnDestroy or OnApplicationQuit comes first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

public class FrameWork : MonoBehaviour {
    public static FrameWork Instance { get; private set; }

    private SocketClient socket = null;

    /// <summary>
    /// Last time value taken from the server (or from the local clock at Awake); it is paired with
    /// baseTime to extrapolate ServerTime.
    /// </summary>
    private long serverTime = 0;

    /// <summary>
    /// Value of realtimeSinceStartup, in seconds, at the moment serverTime was last set.
    /// </summary>
    private float baseTime = 0;

    public long ServerTime {
        get {
            // Adds the whole seconds elapsed since baseTime. For example, serverTime 1000,
            // baseTime 5.0 and realtime 67.9 give 1000 + (long)62.9 = 1062. The cast truncates, so
            // fractions of a second are dropped.
            return serverTime + (long)(Time.realtimeSinceStartup - baseTime);
        }

        private set {
            serverTime = value;
        }
    }

    private Timer timer = null;

    /// <summary>
    /// Repeating heartbeat entry created in WaitToSend and owned by timer.
    /// </summary>
    private TimerProc heart;

    /// <summary>
    /// These delegates start as no-op bodies, so they can be invoked with no subscribers and never
    /// throw on null.
    /// </summary>
    public System.Action<string> OnLevelLoad = delegate(string a) {};

    public System.Action<string> OnLevelEnter = delegate(string a) { };

    public System.Action OnResume = delegate(){};

    public event System.Action SendOffEvent = delegate { };

    private Fiber fiber = null;

    private List<ISystem> systemList = new List<ISystem>();

    [NonSerialized]
    public string backLevel = null;

    [NonSerialized]
    public string battleMap = String.Empty;

    [NonSerialized]
    public bool beKickOffline = false;

    public GameDataCenter profile = null;

    public TableMgr table = null;

    public HudModel hudModel = null;

    /// <summary>
    /// Guards Quit so the teardown runs once, even though both OnDestroy and OnApplicationQuit call
    /// it.
    /// </summary>
    private bool isQuit = false;

    private long ticks = 0;

    /// <summary>
    /// Consecutive failed clock checks counted in Update; once it exceeds 4 the client is kicked
    /// off.
    /// </summary>
    private int quitCount = 0;

    /// <summary>
    /// While true, Update does nothing at all (no timer, socket or clock work) until KickOff clears
    /// it.
    /// </summary>
    private bool beKick = false;

    /// <summary>
    /// Time in milliseconds of the last clock check that reset or failed, used only for the log
    /// line.
    /// </summary>
    private int baseCheckTime;

    public void EventLevelLoad() {
        ResetTime();
        Debugger.Log("Level loaded: " + Application.loadedLevelName);
        // Reaching the regional map clears any remembered battle map.
        if (Application.loadedLevelName == "RegionalMap") {
            battleMap = String.Empty;
        }
        this.OnLevelLoad(Application.loadedLevelName);
    }

    public void EventLevelEnter(string name) {
        ResetTime();
        Debugger.Log("Leave level {0}, enter level {1}", Application.loadedLevelName, name);
        this.OnLevelEnter(name);
    }
    
    public void OnLogin() {
        // The returned id is ignored here; the call makes sure the "uid" preference exists before
        // profile.Start reads or saves data.
        GameDataCenter.Instance.GetUUID();
        Debugger.Log("uid is loaded");
        profile.Start();
        // Heartbeat setup is deferred to a coroutine so it runs on a later fiber update rather
        // than inside the login call.
        fiber.StartCoroutine(WaitToSend());
    }

    #region LoadSystem
    private Type[] FindSystemTypes(Type[] types) {
        Type t = typeof(ISystem);
        List<Type> sys = new List<Type>();
        foreach (Type type in types) {
            // Interfaces count as abstract, so ISystem itself and any abstract base are skipped
            // and only concrete classes remain.
            if (t.IsAssignableFrom(type) && !type.IsAbstract) {
                sys.Add(type);
            }
        }
        return sys.ToArray();
    }

    private void LoadAllSystem(Type[] ts) {
        // Codec is started and fed the same type list before the systems are created.
        Codec.Start();
        Codec.Load(ts);
        Type[] types = FindSystemTypes(ts);
        foreach (var type in types) {
            // Each system needs a public parameterless constructor for Activator.
            ISystem o = Activator.CreateInstance(type) as ISystem;
            systemList.Add(o);
        }
    }

    private void StartAllSystem() {
        foreach (ISystem s in systemList) {
            s.Start();
        }
    }

    private void ShutDownAllSystem() {
        foreach (ISystem s in systemList) {
            s.ShutDown();
        }
        // The list is emptied so a later call does not shut the same systems down twice.
        systemList.Clear();
    }

    private void Load() {
        // A single reflection pass over the assembly feeds both the table loader and system
        // discovery. The HUD then registers commands against the systems that were just created.
        Assembly asm = Assembly.GetExecutingAssembly();
        Type[] types = asm.GetTypes();
        table.LoadTables(types);
        LoadAllSystem(types);
        hudModel.RegisterCmds(systemList);
        types = null;
    }
    #endregion

    private void SetRandomSeed() {
        UnityEngine.Random.seed = (int)System.DateTime.Now.Ticks;
    }

    private long GetCurSecond() {
        // A DateTime tick is 100 ns, so dividing by 10,000,000 gives whole seconds since the
        // DateTime epoch.
        return System.DateTime.Now.Ticks / 10000000;
    }

    #region Lifecycle
    private void Awake() {
        // Instance is set first because the managers created below and the systems created in Load
        // may reach FrameWork.Instance.
        Instance = this;
        DontDestroyOnLoad(gameObject);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.runInBackground = true;
        // The local clock seeds ServerTime until the first heartbeat reply replaces it.
        serverTime = UnixTime.DateTimeToUnixTime(System.DateTime.Now);
        baseTime = UnityEngine.Time.realtimeSinceStartup;
        ticks = System.DateTime.Now.Ticks - ticks;
        OnResume += Resume;
        SetRandomSeed();
        table = new TableMgr();
        profile = new GameDataCenter();
        hudModel = new HudModel();
        timer = new Timer();
        fiber = new Fiber();
        socket = new SocketClient();
        GameObjectPool.Start();
        
        // Commands and config are loaded before Load, so the systems see configured values when
        // they are constructed.
        RegisterCmd();
        Config.Init();
        Config.Load();
        Load();
        MgLib.Start();
        Debugger.Log("FrameWork Start, Time: {0}", System.DateTime.Now);
        if (Application.genuineCheckAvailable && !Application.genuine) {
            Debugger.Log("Application is Cracked");
            // Destroying the object triggers OnDestroy, which runs Quit and clears Instance.
            Destroy(this.gameObject);
        }
    }

    private void Resume() {
        ResetTime();
        Debugger.Log("Game Resume current time is: {0}", ServerTime);
    }

    private void RegisterCmd() {
        CmdTable.RegisterCommand("ShowTimerInfo", ShowTimer);
        CmdTable.RegisterCommand("ReCon", ReConnect);
        CmdTable.RegisterCommand("ShutDown", ShutDown);
        CmdTable.RegisterCommand("ListSystem", ListSystem);
        CmdTable.RegisterCommand("Testcc", Test);
        CmdTable.RegisterCommand("StartCoding", StartCoding);
    }

    private void Test(params string[] args) {
        OnDisConnected();
    }

    private void Start() {
        // Runs after every Awake in the scene, so all systems exist before any of them is started.
        StartAllSystem();
    }

    public void StartConnect(string ip,int port) {
        if (socket.IsConnected) {
            Debugger.Log("Socket already connect");
            return;
        }
        // Handlers are detached before being attached again, so repeated connects never subscribe
        // them twice.
        RemoveConnectEvent();
        socket.dispatch.OnConnectFailedEvent += OnConnectFailed;
        socket.dispatch.OnDisConnectedEvent += OnDisConnected;
        socket.ip = ip;
        socket.port = port;
        socket.Connect();
    }

    public void ReConnectTo(string ip, int port) {
        Debugger.Log("ReConnect to server: " + ip);
        // Only the disconnect-over handler is attached during a reconnect; the failure and
        // disconnect handlers stay detached until OnDisConnectOver runs.
        RemoveConnectEvent();
        socket.ip = ip;
        socket.port = port;
        socket.dispatch.OnDisconnectOverEvent += OnDisConnectOver;
        socket.ReConnect();
    }

    private void OnDisConnectOver() {
        // Unsubscribes itself so it fires once, then restores the normal failure and disconnect
        // handling.
        socket.dispatch.OnDisconnectOverEvent -= OnDisConnectOver;
        socket.dispatch.OnConnectFailedEvent += OnConnectFailed;
        socket.dispatch.OnDisConnectedEvent += OnDisConnected;
    }

    private void RemoveConnectEvent() {
        socket.dispatch.OnDisconnectOverEvent -= OnDisConnectOver;
        socket.dispatch.OnConnectFailedEvent -= OnConnectFailed;
        socket.dispatch.OnDisConnectedEvent -= OnDisConnected;
    }

    public void CloseConnect() {
        RemoveConnectEvent();
        socket.Close();
    }

    private void OnDestroy() {
        Quit();
        fiber = null;
        timer = null;
        socket = null;
        Instance = null;
    }

    #region DebugCmd
    private void ShowTimer(params string[] args) {
        timer.PrintInfo();
    }
    private void ReConnect(params string[] args) {
        socket.ReConnect();
    }
    private void StartCoding(params string[] args) {
        Codec.StartCoding();
    }
    private void KickSelf(params string[] args) {
        // Setting the count to 5 makes the next Update exceed the threshold of 4 and start the
        // kick-off.
        quitCount = 5;
    }

    private IEnumerator ShutSys() {
        long memory = 0;
        // Shuts systems down one at a time from the front, waiting 2 seconds before each and
        // profiling the memory of each separately.
        while (systemList.Count > 0) {
            yield return new WaitForSeconds(2f);
            ISystem o = systemList[0];
            string name = o.GetType().Name;
            memory = UnGfx.ProfileMemoryBegin();
            o.ShutDown();
            systemList.RemoveAt(0);
            UnGfx.ProfileMemoryEnd(name, memory);
        }
        memory = System.GC.GetTotalMemory(false);
        // 1048576 is 2^20, converting bytes to megabytes.
        float mb = memory / 1048576f;
        Debugger.Log("Total allocated memory : {0} MBytes", mb);
    }



    private void ShutDown(params string[] args) {
        System.GC.Collect(0);
        long t = System.GC.GetTotalMemory(false);
        float mb = t / 1048576f;
        Debugger.Log("Total allocated memory : {0} MBytes", mb);
        // With exactly one argument every system is shut down gradually; otherwise args[1] is
        // matched case-insensitively against each system's full type name.
        if (args.Length == 1) {
            StartCoroutine(ShutSys());
            return;
        }
        string systemName = args[1];
        long memory = UnGfx.ProfileMemoryBegin();
        foreach (var o in systemList) {
            string name = o.GetType().FullName;
            if (name.ToLower() == args[1].ToLower()) {
                o.ShutDown();
                systemList.Remove(o);
                // Breaking right after Remove is required, because continuing to enumerate a
                // modified List throws.
                break;
            }
        }
        UnGfx.ProfileMemoryEnd(systemName, memory);
    }

    private void ListSystem(params string[] args) {
        StringBuilder sb = new StringBuilder();
        foreach (ISystem o in systemList) {
            sb.Append(o.GetType().FullName);
            sb.Append(" ");
        }
        Debugger.Log(sb.ToString());
    }

    #endregion

    private void Quit() {
        if (isQuit) return;
        isQuit = true;
        Debugger.Log("FrameWork Quit");
        // Systems are shut down before profile.Save, and the command and cvar tables are cleared
        // only after that.
        MgLib.ShutDown();
        timer.Clear();
        fiber.StopAllCoroutines();
        ShutDownAllSystem();
        profile.Save();
        table.ShutDown();
        CvarTable.ShutDown();
        CmdTable.ShutDown();
        Codec.ShutDown();
        GameObjectPool.ShutDown();
        DownLoad.Clear();
        Debugger.ShutDown();
    }

    private void OnApplicationQuit() {
        Quit();
    }
    #endregion

    #region Logic
    private void HeartBeat(object obj) {
        if (socket.IsConnected) { 
            socket.Write(new HeatBeat_Req());
        }
    }

    private void OnHeartBeat(object msg) {
        HeatBeat_Resp resp = msg as HeatBeat_Resp;
        // The cast uses as, so the response must be a HeatBeat_Resp. Only an ok reply resyncs the
        // clock, by resetting both the server value and the local base.
        if (resp.errno == (int)ErrDefine.ok) {
            serverTime = resp.time;
            baseTime = Time.realtimeSinceStartup;
            Debugger.Log("Client time is: {0}, server time is {1}", ServerTime, resp.time);
			DateTime time = UnixTime.UnixTimeToDateTime(serverTime);
            Debugger.Log("Heart beat: " + time.ToString());
        }
    }

    private void OnConnectFailed() {
        string str = "连接服务器失败，请检查你的网络后重新登录";
        fiber.StartCoroutine(ConfirmLogout(str));
    }

    private void OnDisConnected() {
        string str = "当前网络连接已经断开，请检查您的网络后重新登录";
        fiber.StartCoroutine(ConfirmLogout(str));
    }


    public IEnumerator ConfirmLogout(string str) {

        // The dialog waits for the player to press its button before deciding where to go.
        MessageBox box = MessageBox.Create(MsgBoxBtn.Single);
        box.Text = str;
        yield return Fiber.Instance.StartCoroutine(box.DoModel());

        // When beKickOffline is set the box is only shown and nothing else happens. Outside the
        // Login level the login system quits; inside it the account logs out and the world
        // reconnects.
        if (!beKickOffline) {
            if (Application.loadedLevelName != "Login") {
                LoginSystem.Instance.Quit(true);
            } else {
                LoginSystem.Instance.QQLogout();
                LoginWorld.Instance.ReConnect();
            }
        }
    }


    private IEnumerator WaitToSend() {
        // Waits one frame before registering the listener and sending the first request.
        yield return null;
        socket.AddListener(new HeatBeat_Resp(), OnHeartBeat);
        socket.Write(new HeatBeat_Req());
        // Repeating timer entry that calls HeartBeat, which only writes when the socket is
        // connected.
        heart = new TimerProc(60 * 1000, HeartBeat, true);
        timer.Add(heart);
        // Fired only after the heartbeat is running.
        SendOffEvent();
    }

    private IEnumerator KickOff(string str) {
        MessageBox box = MessageBox.Create(MsgBoxBtn.Single);
        box.Text = str;
        // Polls the box every frame until any button is clicked.
        while (box.status == MsgBoxClick.None) {
            yield return null;
        }
        // Clearing beKick and quitCount lets Update resume and restarts the failure count from
        // zero.
        beKick = false;
        quitCount = 0;
        ResetTime();
        if (ticks == 2880 * 1000L * 10000L) {
            Application.Quit();
            yield break;
        }
        if (Application.loadedLevelName != "Login") {
            LoginSystem.Instance.Quit(true);
        } else {
            LoginSystem.Instance.QQLogout();
            LoginWorld.Instance.ReConnect();
        }
    }

    private void Update() {
        if (beKick) return;
        timer.Update();
        socket.Update();
        // The clock check gets the elapsed real time in milliseconds.
        int time = (int)(Time.realtimeSinceStartup * 1000);
        int ret = MgLib.StartClock(time);
        ticks = System.DateTime.Now.Ticks;
        // A result of -1 counts one failure, a result of 1 clears the count, and the tick
        // comparison can also add a failure. For example, five -1 results in a row bring quitCount
        // to 5.
        if (ret == -1) {
            Debugger.Log("super checkTime hack is {0}", time - baseCheckTime);
            baseCheckTime = time;
            quitCount++;
        } else if(ret == 1 && ticks != 2880 * 1000L * 10000L) {
            baseCheckTime = time;
            quitCount = 0;
        } else if(ticks == 2880*1000L * 10000L) {
            quitCount++;
        }

        if (quitCount > 4) {
            Debugger.Log("KickOff now {0} tick {1}, time {2}", System.DateTime.Now.Ticks, ticks, (time - baseCheckTime));
            CloseConnect();
            StartCoroutine(KickOff("请勿使用第三方软件修改游戏,以免帐号被冻结"));
            // beKick is set last, so this frame finishes and later frames stop until the dialog is
            // dismissed.
            beKick = true;
        }	
    }
    private void ResetTime() {
    }

    private void LateUpdate() {
        // fiber is null after OnDestroy, so the check keeps LateUpdate from touching it during
        // teardown.
        if (fiber != null) {
            fiber.Update();
        }
    }
    #endregion
}
