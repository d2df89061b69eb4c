// Stand-in for the game server: listens on 127.0.0.1 and answers the game's requests with the game's own message classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml.Serialization;

/// <summary>
/// Accepts one TCP socket per client. Each request is answered with its paired reply (request code
/// + 50000), errno ok and the fields of the same name copied from the request; the login chain,
/// the actor list, the package and the heartbeat are filled from Accounts, and chat lines come
/// back as pushes: to every client, or to its target only for a private line.
/// </summary>
public class GameServer
{
    /// <summary>
    /// The port named by the example's Login.xml and ServerData.xml.
    /// </summary>
    public const int DefaultPort = 12001;

    static readonly object typeLock = new object();
    static Dictionary<int, Type> reqTypes;
    static Dictionary<int, Type> respTypes;
    static Dictionary<string, string> headerCodes;
    static int abrCount;
    static int unabrCount;

    readonly List<Session> sessions = new List<Session>();
    TcpListener listener;
    Thread acceptThread;
    volatile bool running;

    public Accounts Accounts { get; private set; }

    /// <summary>
    /// Requests handled so far, on every connection.
    /// </summary>
    public int Handled;

    public int Port { get; private set; }

    public GameServer() : this(null)
    {
    }

    /// <param name="dataFile">Account data file; null uses Account.xml beside the program.</param>
    public GameServer(string dataFile)
    {
        Accounts = new Accounts(dataFile ?? System.IO.Path.Combine(AppContext.BaseDirectory, "Account.xml"));
    }

    public static int Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : DefaultPort;
        GameServer server = new GameServer();
        server.Start(port);
        Console.WriteLine("[GameServer] listening on 127.0.0.1:{0}, Ctrl+C stops", server.Port);

        ManualResetEventSlim quit = new ManualResetEventSlim(false);
        Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e)
        {
            e.Cancel = true;
            quit.Set();
        };
        AppDomain.CurrentDomain.ProcessExit += delegate { quit.Set(); };
        quit.Wait();
        server.Stop();
        return 0;
    }

    /// <summary>
    /// Listens on 127.0.0.1:port (0 picks a free port, see Port) and returns at once.
    /// </summary>
    public void Start(int port)
    {
        LoadTypes();
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        running = true;
        acceptThread = new Thread(AcceptLoop);
        acceptThread.IsBackground = true;
        acceptThread.Name = "GameServer accept";
        acceptThread.Start();
        FileServer.StartAtProxy(); // the update and CDN hosts: Files/ served at the loopback port the client's http_proxy names
    }

    /// <summary>
    /// Stops listening and closes every client socket.
    /// </summary>
    public void Stop()
    {
        running = false;
        if (listener != null)
        {
            listener.Stop();
            listener = null;
        }
        foreach (Session s in Sessions())
        {
            s.Close();
        }
        if (acceptThread != null)
        {
            acceptThread.Join(1000);
            acceptThread = null;
        }
    }

    /// <summary>
    /// Closes every client socket but keeps listening, as a dropped connection does.
    /// </summary>
    public void DropClients()
    {
        foreach (Session s in Sessions())
        {
            s.Close();
        }
    }

    internal Session[] Sessions()
    {
        lock (sessions)
        {
            return sessions.ToArray();
        }
    }

    internal void Remove(Session s)
    {
        lock (sessions)
        {
            sessions.Remove(s);
        }
    }

    void AcceptLoop()
    {
        while (running)
        {
            Socket sock;
            try
            {
                sock = listener.AcceptSocket();
            }
            catch (Exception)
            {
                break;
            }
            Session s = new Session(this, sock);
            lock (sessions)
            {
                sessions.Add(s);
            }
            Log("client connected from {0}", sock.RemoteEndPoint);
            s.Start();
        }
    }

    internal static void Log(string format, params object[] args)
    {
        Console.WriteLine("[GameServer] " + string.Format(format, args));
    }

    #region message types
    internal static Type RequestType(int cmd)
    {
        Type t;
        reqTypes.TryGetValue(cmd, out t);
        return t;
    }

    internal static Type ResponseType(int cmd)
    {
        Type t;
        respTypes.TryGetValue(cmd, out t);
        return t;
    }

    /// <summary>
    /// Finds the code of every request and reply class of the game: replies by their constructor,
    /// requests by their reply of the same name (code - 50000) or by their constructor.
    /// </summary>
    static void LoadTypes()
    {
        lock (typeLock)
        {
            if (reqTypes != null)
            {
                return;
            }
            Type[] types = typeof(CmdRequest).Assembly.GetTypes();
            Dictionary<string, Type> byName = new Dictionary<string, Type>();
            Dictionary<Type, int> codes = new Dictionary<Type, int>();
            foreach (Type t in types)
            {
                if (typeof(CmdRequest).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition
                    && t != typeof(CmdRequest) && t != typeof(CmdResponse))
                {
                    byName[t.Name] = t;
                }
            }

            foreach (Type t in byName.Values)
            {
                if (typeof(CmdResponse).IsAssignableFrom(t))
                {
                    int cmd = CmdOf(t);
                    if (cmd > 0) codes[t] = cmd;
                }
            }
            foreach (Type t in byName.Values)
            {
                if (typeof(CmdResponse).IsAssignableFrom(t)) continue;
                Type pair;
                int cmd = 0;
                if (byName.TryGetValue(PairName(t.Name, "_Req", "_Resp"), out pair) && codes.ContainsKey(pair)
                    && codes[pair] > 50000 && codes[pair] < 110000)
                {
                    cmd = codes[pair] - 50000;
                }
                else
                {
                    cmd = CmdOf(t);
                }
                if (cmd > 0) codes[t] = cmd;
            }
            foreach (Type t in byName.Values)
            {
                Type pair;
                if (typeof(CmdResponse).IsAssignableFrom(t) && !codes.ContainsKey(t)
                    && byName.TryGetValue(PairName(t.Name, "_Resp", "_Req"), out pair) && codes.ContainsKey(pair))
                {
                    codes[t] = codes[pair] + 50000;
                }
            }

            Dictionary<int, Type> req = new Dictionary<int, Type>();
            Dictionary<int, Type> resp = new Dictionary<int, Type>();
            foreach (KeyValuePair<Type, int> kv in codes)
            {
                Dictionary<int, Type> map = typeof(CmdResponse).IsAssignableFrom(kv.Key) ? resp : req;
                if (!map.ContainsKey(kv.Value))
                {
                    map[kv.Value] = kv.Key;
                }
            }
            respTypes = resp;
            reqTypes = req;
        }
    }

    static string PairName(string name, string from, string to)
    {
        return name.EndsWith(from) ? name.Substring(0, name.Length - from.Length) + to : string.Empty;
    }

    /// <summary>
    /// Builds the class with default arguments to read the code its constructor sets; 0 when the
    /// constructor needs the running game.
    /// </summary>
    static int CmdOf(Type t)
    {
        ConstructorInfo[] ctors = t.GetConstructors();
        if (ctors.Length == 0) return 0;
        ConstructorInfo c = ctors.OrderBy(x => x.GetParameters().Length).First();
        object[] args = c.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
        try
        {
            return ((CmdRequest)c.Invoke(args)).cmd;
        }
        catch (Exception)
        {
            return 0;
        }
    }

    /// <summary>
    /// A new reply of type t (CmdResponse when the game has none for the code) with code cmd.
    /// </summary>
    internal static CmdResponse NewResponse(Type t, int cmd)
    {
        CmdResponse r;
        if (t == null || t == typeof(CmdResponse))
        {
            r = new CmdResponse(cmd);
        }
        else
        {
            try
            {
                r = (CmdResponse)Activator.CreateInstance(t);
            }
            catch (Exception)
            {
                r = (CmdResponse)RuntimeHelpers.GetUninitializedObject(t);
            }
        }
        r.cmd = cmd;
        r.errno = 0;
        return r;
    }

    /// <summary>
    /// The reply's starting values from the data file Replies/&lt;reply type&gt;.xml (the reply in
    /// XmlSerializer's form), or null when there is none.
    /// </summary>
    internal static CmdResponse FromData(Type t)
    {
        string file = t == null ? null : Path.Combine(AppContext.BaseDirectory, "Replies", t.Name + ".xml");
        if (file == null || !File.Exists(file)) return null;
        using (FileStream f = File.OpenRead(file))
        {
            CmdResponse r = (CmdResponse)new XmlSerializer(t).Deserialize(f);
            r.errno = 0;
            return r;
        }
    }

    /// <summary>
    /// The paired reply of req: code + 50000, errno ok, fields of the same name copied; a list
    /// field nothing fills is sent empty.
    /// </summary>
    internal static CmdResponse Reply(CmdRequest req)
    {
        int cmd = req.cmd + 50000;
        CmdResponse resp = FromData(ResponseType(cmd)) ?? NewResponse(ResponseType(cmd), cmd);
        foreach (FieldInfo f in req.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (f.Name == "cmd" || f.Name == "errno") continue;
            FieldInfo g = resp.GetType().GetField(f.Name, BindingFlags.Public | BindingFlags.Instance);
            if (g != null && !g.IsInitOnly && g.FieldType.IsAssignableFrom(f.FieldType))
            {
                g.SetValue(resp, f.GetValue(req));
            }
        }
        foreach (FieldInfo g in resp.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (g.FieldType.IsArray && !g.IsInitOnly && g.GetValue(resp) == null)
            {
                g.SetValue(resp, Array.CreateInstance(g.FieldType.GetElementType(), 0));
            }
        }
        return resp;
    }
    #endregion

    #region codec
    /// <summary>
    /// Loads the game's field-name tables (Xml/Abr) unless the game in this process already did,
    /// and fills the directions the server needs: requests are read with the codes the client
    /// writes them with, replies written with the codes the client reads them with. Runs when data
    /// arrives, so a game started in the same process has loaded its tables by then.
    /// </summary>
    internal static void PrepareCodec()
    {
        lock (typeLock)
        {
            if (Codec.abrMap.Count > 0 && Codec.abrMap.Count == abrCount && Codec.unabrMap.Count == unabrCount)
            {
                return;
            }
            if (Codec.abrMap.Count == 0)
            {
                Codec.Load(typeof(CmdRequest).Assembly.GetTypes());
            }
            foreach (KeyValuePair<Type, Dictionary<string, string>> kv in Codec.unabrMap.ToArray())
            {
                if (!Codec.abrMap.ContainsKey(kv.Key))
                {
                    Codec.abrMap[kv.Key] = Invert(kv.Value);
                }
            }
            Dictionary<string, string> header = new Dictionary<string, string>();
            foreach (KeyValuePair<Type, Dictionary<string, string>> kv in Codec.abrMap.ToArray())
            {
                if (!Codec.unabrMap.ContainsKey(kv.Key))
                {
                    Codec.unabrMap[kv.Key] = Invert(kv.Value);
                }
                if (header.Count == 0 && !typeof(CmdResponse).IsAssignableFrom(kv.Key) && typeof(CmdRequest).IsAssignableFrom(kv.Key))
                {
                    foreach (string field in new string[] { "svr", "cmd", "uin", "seq" })
                    {
                        string code;
                        if (kv.Value.TryGetValue(field, out code)) header[code] = field;
                    }
                }
            }
            headerCodes = header;
            abrCount = Codec.abrMap.Count;
            unabrCount = Codec.unabrMap.Count;
        }
    }

    /// <summary>
    /// Field name of a request's code; the header (svr, cmd, uin, seq) has the same codes in every
    /// request.
    /// </summary>
    internal static string DecodeRequestField(Type t, string code)
    {
        Dictionary<string, string> map;
        string name;
        if (t == typeof(CmdRequest))
        {
            map = headerCodes;
        }
        else
        {
            Codec.unabrMap.TryGetValue(t, out map);
        }
        return map != null && map.TryGetValue(code, out name) ? name : code;
    }

    static Dictionary<string, string> Invert(Dictionary<string, string> map)
    {
        Dictionary<string, string> inv = new Dictionary<string, string>();
        foreach (KeyValuePair<string, string> kv in map)
        {
            inv[kv.Value] = kv.Key;
        }
        return inv;
    }
    #endregion
}
