/*
 * Runs an in-game debug console as one MonoBehaviour. Awake stores the component in Instance and
 * seeds a RichTextData buffer with a banner. Start registers handlers in CmdTable; each handler
 * receives the split command words and writes its results back through the Log methods. Every log
 * call turns a Message into a color-tagged line, pushes it into the shared buffer and refreshes
 * the ConsoleUI if one exists. Update passes the static IsOpen flag to ShowUI every frame, and the
 * history list with its cursor lets the UI step back through earlier inputs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ConsoleMgr : MonoBehaviour
{
    /// <summary>
    /// Read by GetFormatText and emptied by ClearLog; LogMessage writes to textdata, not to this
    /// list.
    /// </summary>
    public List<Message> messages = new List<Message>();

    public List<string> history = new List<string>();

    /// <summary>
    /// Cap on the history list; going past it drops the oldest half at once.
    /// </summary>
    public const int maxHistoryNum = 100;

    static public bool IsOpen { get; set; }

    static public ConsoleMgr Instance { get; private set; }

    /// <summary>
    /// Last acceleration sample read by CheckSensor, which compares it with the next sample to
    /// detect a shake.
    /// </summary>
    private float sensorX;
    private float sensorY;
    private float sensorZ;

    /// <summary>
    /// Cursor into history used by Fetch. AddHistory moves it to the newest entry, and OnUIClosed
    /// moves it to the entry that matches current.
    /// </summary>
    private int index;
    /// <summary>
    /// Remembered input text, put back into the UI's input field when ShowUI creates the UI.
    /// </summary>
    private string current;

    /// <summary>
    /// 指示消息是否做过更改
    /// </summary>
    public bool dirty;//每次日志有内容更新时设置为True

    ConsoleUI consoleUI;

    /// <summary>
    /// Handed to each new ConsoleUI through SetTextData, so lines logged while the UI is closed
    /// still appear when it opens.
    /// </summary>
    RichTextData textdata;

    void Awake()
    {
        Instance = this;
        // Awake needs an object tagged "World" with a World component in the scene, because the
        // banner reads its version.
        GameObject go = GameObject.FindGameObjectWithTag("World");
        World world = go.GetComponent<World>();

        textdata = new RichTextData(2000);
        textdata.PushText(FormatText(new Message(" Debug Console", MessageTypes.System)));
        textdata.PushText(FormatText(new Message(" Type '/?' for available commands.", MessageTypes.System)));
        textdata.PushText(FormatText(new Message("  Current client version is " + world.GetVersion(), MessageTypes.System)));
        // This message uses the Normal type, so it adds a white spacer line under the green
        // banner.
        textdata.PushText(FormatText(new Message(" ")));
    }

    public void Start()
    {
        // add some general commands
        CmdTable.RegisterCommand("close", new Command(Close));
        // Help lists its commands by reading CmdTable's keys, so every name registered here shows
        // up in that list.
        CmdTable.RegisterCommand("clear", new Command(Clear));
        CmdTable.RegisterCommand("sys", new Command(ShowSysInfo));
        CmdTable.RegisterCommand("set", new Command(SetVar));
        CmdTable.RegisterCommand("/?", new Command(Help));
        CmdTable.RegisterCommand("list", new Command(Help));
        CmdTable.RegisterCommand("memory", new Command(LogMem));
        CmdTable.RegisterCommand("playVideo", new Command(PlayVideo));
        CmdTable.RegisterCommand("testCon", new Command(TestCon));
    }

    public void PlayVideo(params string[] args)
    {
        RecordCombat.Instance.Load();
    }

    public void TestCon(params string[] args)
    {
        int count = 0;

        // The delegate captures the local count, so each TestCon call starts its own counter from
        // 0 and increases it on every invocation.
        TimerFunc func = delegate(object obj)
        {
            Debugger.Log(count.ToString());
            count++;
        };

         
        TimerProc proc = new TimerProc(10, func, true);

        Timer.Instance.Add(proc);

    }

    public RichTextData GetTextData()
    {
        return textdata;
    }

    /// <summary>
    /// 添加到历史记录
    /// </summary>
    public void AddHistory(string item)
    {
        // Consecutive duplicates are skipped, so entering the same command twice stores it only
        // once.
        if (history.Count > 0)
        {
            string lasted = history[history.Count - 1];

            if (string.Compare(lasted, item) == 0)
            {
                return;
            }
        }

        history.Add(item);
        // When the count reaches 101, RemoveRange(0, 50) keeps the newest 51 entries, so the list
        // never holds more than 100 after this step.
        if (history.Count > maxHistoryNum)
        {
            history.RemoveRange(0, maxHistoryNum / 2);
        }

        // Resets the cursor to the newest entry so the next Fetch steps from there.
        index = history.Count - 1;
        current = item;
    }

    /// <summary>
    /// 根据索引获取临时历史记录里面的指令
    /// </summary>
    /// <param name="next">向上查询到再新还是向旧</param>
    public string Fetch(string current, bool next)
    {
        if (index == 0)
            this.current = current;

        // With an empty history, the typed text is returned unchanged.
        if (history.Count == 0)
            return current;

        // A true next moves toward older entries and false toward newer ones, and both wrap. With
        // history a, b, c after AddHistory (index 2): true gives b, true again gives a, and a
        // third true wraps to c. From c, false wraps to a.
        index += next ? -1 : 1;

        if (index < 0)
            index = history.Count - 1;
        else if (index >= history.Count)
            index = 0;

        this.current = history[index];

        return this.current;
    }

    /// <summary>
    /// 日志记录保存 
    /// </summary>
    public void LogMessage(Message msg)
    {
        dirty = true;
        string  str = FormatText(msg);

        if (textdata != null )
            textdata.PushText(str);

        if (consoleUI)
        {
            // Only Command and Output messages pass true to ShowText; every other type passes
            // false.
            bool showTail = (msg.MessageType == MessageTypes.Command || msg.MessageType == MessageTypes.Output);
            consoleUI.ShowText(showTail);
        }
    }

    /// <summary>
    /// Wraps the display string in its color tag and the closing "[-]". For example, an Error
    /// message "x" becomes "[FF0000]** x[-]".
    /// </summary>
    public string FormatText(Message msg)
    {
        StringBuilder sb = new StringBuilder();
        String str = msg.ToGUIString();

        sb.Append(msg.DisplayColor);
        sb.Append(str);
        sb.Append("[-]");

        return sb.ToString();
    }

    public string GetFormatText()
    {
        // Uses the same format as FormatText, applied across the messages list with one line per
        // entry.
        StringBuilder sb = new StringBuilder();

        foreach (Message msg in messages)
        {
            string s = msg.ToGUIString();

            sb.Append(msg.DisplayColor);
            sb.Append(s);
            sb.Append("[-]");
            sb.Append("\n");
        }
        return sb.ToString();
    }

    public void Log(string msg)
    {
        LogMessage(new Message(msg));
    }

    public void Log(string str, params object[] param)
    {
        // The text goes through string.Format before being logged as Normal, so braces in str act
        // as format placeholders.
        Log(string.Format(str, param));
    }

    public void Log(string msg,MessageTypes type)
    {
        LogMessage(new Message(msg,type));
    }

    public void LogWarning(string msg)
    {
        Log(msg, MessageTypes.Warning);
    }

    public void LogCmd(string str)
    {
        // Uses the Output type rather than Command, so each line gets the "= " prefix and ShowText
        // receives true.
        Log(str, MessageTypes.Output);
    }

    public void LogError(string str)
    {
        Log(str, MessageTypes.Error);
    }

    public void ClearLog()
    {
        // Clears the messages list and lets any open UI react; the textdata buffer is not touched
        // here.
        messages.Clear();

        if (consoleUI)
        {
            consoleUI.OnClearLog();
        }
        
    }

    void OnDestroy()
    {
        CmdTable.UnRegisterCommand("close");
        CmdTable.UnRegisterCommand("clear");
        CmdTable.UnRegisterCommand("sys");
        CmdTable.UnRegisterCommand("set");
        CmdTable.UnRegisterCommand("/?");
        CmdTable.UnRegisterCommand("list");
        CmdTable.UnRegisterCommand("memory");
    }

    /// <summary>
    /// 记录内存
    /// </summary>
    void LogMem(params string[] args)
    {

        // FindObjectsOfTypeAll counts every loaded object of the given type, including assets and
        // inactive objects.
        Log( "All " +Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object)).Length  );
        Log( "Textures " + Resources.FindObjectsOfTypeAll(typeof(Texture)).Length);
        Log( "AudioClips " + Resources.FindObjectsOfTypeAll(typeof(AudioClip)).Length);
        Log( "Meshes " + Resources.FindObjectsOfTypeAll(typeof(Mesh)).Length);
        Log( "Materials " + Resources.FindObjectsOfTypeAll(typeof(Material)).Length);
        Log( "GameObjects " + Resources.FindObjectsOfTypeAll(typeof(GameObject)).Length);
        Log( "Components " + Resources.FindObjectsOfTypeAll(typeof(Component)).Length);

        // GetTotalMemory(false) reports managed heap bytes without forcing a garbage collection
        // first.
        Log("Total allocated memory : "+System.GC.GetTotalMemory(false)+ " bytes");
    }

    public void Clear(params string[] args)
    {
        // args[1] is lowercased, so "clear Cache" also empties Unity's cache. Any other argument,
        // or none, clears the log instead.
        if (args.Length > 1 && args[1].ToLower( ) == "cache")
        {
            Caching.CleanCache();
        }
        else
        {
            ClearLog();
        }
    }

    // 列出空格分隔的命令参数
    public void Help(params string[] args)
    {
        // With only args[0] present, the command names in CmdTable are listed. Otherwise args[1]
        // selects tex, mat or go, and any other value does nothing.
        if (args.Length == 1 )
        {
            StringBuilder sb = new StringBuilder() ;
            sb.AppendLine("Command List: ");

            foreach (string cmd in CmdTable.cmdTable.Keys)
            {
                sb.AppendLine(cmd) ;
            }

            sb.Append("End Of Command List");

            LogCmd(sb.ToString()) ;
        }
        else if (args[1] == "tex" )
        {
            Texture[] textures = Resources.FindObjectsOfTypeAll(typeof(Texture)) as Texture[];

            LogCmd("Textures: " + textures.Length);

            float calcMem = 0;

            // Without a search term, only textures that have a name and a width of at least 1024
            // are listed and added to the total.
            if (args.Length == 2)
            {
                for (int i = 0; i < textures.Length; i++)
                {
                    if (textures[i].name != string.Empty && textures[i].width >= 1024)
                    {
                        string msg = string.Format("{0}. {1}, width {2} height {3}", i, textures[i].name, textures[i].width, textures[i].height);

                        // ARGB32 has 4 * 8 bit per pixel
                        calcMem += textures[i].width * textures[i].height * 4f;

                        Debugger.Log(msg);
                    }
                }

                // The byte total is divided by 1024*1024 to give megabytes. One 1024x1024 texture
                // adds 4,194,304 bytes, which is shown as 4.
                Debugger.Log("Total texture memory is: {0}", calcMem / (1024 * 1024));
            }
            else
            {
                // Texture names are lowercased but args[2] is not, so only lowercase search text
                // can match. The first name containing the text is the one reported.
                int index = Array.FindIndex(textures, p => p.name.ToLower().Contains(args[2]));

                if (index != -1)
                {
                    Debugger.Log("{0} is exists in {1}, width {2} height {3}", new object[] { args[2], index, textures[index].width, textures[index].height });
                }
                else
                {
                    Debugger.Log("{0} is not exists", args[2]);
                }

            }
        }
        else if (args[1] == "mat")
        {
            UnityEngine.Object[] materials = Resources.FindObjectsOfTypeAll(typeof(Material));


            if (args.Length == 2)
            {
                for (int i = 0; i < materials.Length; i++)
                {
                    if (materials[i].name != string.Empty)
                    {
                        string msg = string.Format("{0}. {1}", i, materials[i].name);
                        Debugger.Log(msg);
                    }
                }

            }
            else
            {
                // Material and game object searches need the whole lowercased name to equal
                // args[2], unlike the substring search used for textures.
                int index = Array.FindIndex(materials, p => p.name.ToLower() == args[2]);

                if (index != -1)
                {
                    Debugger.Log("{0} is exists in {1}", new object[] { args[2], index});
                }
                else
                {
                    Debugger.Log("{0} is not exists", args[2]);
                }
            }
        }
        else if (args[1] == "go")
        {
            GameObject[] gameObjects = Resources.FindObjectsOfTypeAll(typeof(GameObject)) as GameObject[];

            if (args.Length == 2)
            {
                for (int i = 0; i < gameObjects.Length; i++)
                {
                    // Objects are listed by their own activeSelf flag, regardless of whether their
                    // parents are active.
                    if (gameObjects[i].name != string.Empty && gameObjects[i].activeSelf)
                    {

                        string msg = string.Format("{0}. {1}", i, gameObjects[i].name);
                        Debugger.Log(msg);
                    }
                }
            }
            else
            {
                int index = Array.FindIndex(gameObjects, p => p.name.ToLower() == args[2]);

                if (index != -1)
                {
                    Debugger.Log("{0} is exists in {1}", new object[] { args[2], index });
                }
                else
                {
                    Debugger.Log("{0} is not exists", args[2]);
                }

            }
        }

    }

    public void SetVar(params string[] args)
    {
        // Needs the command word, a variable name and a value, as in "set name value"; any extra
        // words are ignored.
        if (args.Length < 3)
        {
            LogCmd("set cmd error");
            return;
        }

        LogCmd( String.Format("SetVar: {0} = {1}",args[1],args[2]));

        if (!CvarTable.watchVarTable.ContainsKey(args[1]))
        {
            LogWarning(string.Format("invalid watch var name string: {0}", args[1]));
            return;
        }

        CVar var = CvarTable.watchVarTable[args[1]];

        // A watch var with rom set is read-only; a writable one receives the raw string through
        // StrValue.
        if (!var.rom)
        {
            var.StrValue = args[2];
        }
        else
        {
            LogWarning(string.Format("watch var {0} is readonly", args[1]));
        }
    }

    /// <summary>
    /// 显示系统信息
    /// </summary>
    public void ShowSysInfo(params string[] args)
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("Unity Ver: " + Application.unityVersion);
        sb.AppendLine("Platform: " + Application.platform);
        sb.AppendLine("Language: " + Application.systemLanguage);

        sb.AppendLine("System memory: " + SystemInfo.systemMemorySize);
        sb.AppendLine("Graphics memory: " + SystemInfo.graphicsMemorySize);

        // Like Awake, this needs the object tagged "World" with a World component.
        GameObject go = GameObject.FindGameObjectWithTag("World");
        World world = go.GetComponent<World>() ;
        sb.AppendLine("Avaliable Memory: " + world.GetAvaliableMemory());

        sb.AppendLine(string.Format("Level: {0} [{1}]", Application.loadedLevelName ,Application.loadedLevel));
         
        sb.AppendLine("Data Path: " + Application.dataPath);
        sb.AppendLine("Cache Path: " + Application.temporaryCachePath);
        sb.AppendLine("Persistent Path: " + Application.persistentDataPath);
        sb.AppendLine("net reachability: " + Application.internetReachability);
         
        LogCmd(sb.ToString());
    }

    public UIBase ShowUI(bool bShow)
    {
        // Runs every frame from Update, so each branch acts only on a change. Hiding closes and
        // drops an existing UI, and showing builds a UI only when none exists. Otherwise the
        // current UI, or null, is returned as it is.
        if (!bShow && consoleUI != null)
        {
            consoleUI.Close();
            consoleUI = null;
            return null;
        }
        else if(consoleUI == null && bShow)
        {           
            consoleUI = UIBase.CreateUI<ConsoleUI>("Prefabs/UI/ConsoleUI");
            consoleUI.SetTextData(textdata);

            // Puts the remembered input back into the field when there is any history.
            if (history.Count > 0)
            {
                consoleUI.lbinput.text = current;
            }
          
            consoleUI.ShowText(true);
            // Lets the history cursor be re-synced whenever the UI closes.
            consoleUI.OnUIClosed += OnUIClosed;
        }

        return consoleUI;
    }

    void OnUIClosed(UIBase ui)
    {
        // Finds current's position again after browsing or trimming. If it is gone, FindIndex
        // gives -1, and the next Fetch then wraps to the newest entry when next is true or moves
        // to 0 when it is false.
        index = history.FindIndex(p => p == current);
    }

    public void Close(params string[] args)
    {
        // Clearing the flag makes the next Update close the UI through ShowUI.
        IsOpen = false ;
    }

    void Update()
    {
        ShowUI(IsOpen);
    }

    //晃动开启
    void CheckSensor()
    {
        float x = Input.acceleration.x;
        float y = Input.acceleration.y;
        float z = Input.acceleration.z;

        if (!IsOpen)
        {
            // A change of 2 or more on any axis between two calls counts as a shake and opens the
            // console.
            if (Mathf.Abs((x - sensorX)) >= 2f || Mathf.Abs((y - sensorY)) >= 2f || Mathf.Abs((z - sensorZ)) >= 2f)
            {
                IsOpen = true;
                Handheld.Vibrate();
            }
        }

        // Samples are stored even while the console is open, so the next check compares against a
        // fresh reading.
        sensorX = x;
        sensorY = y;
        sensorZ = z;
    }
}
