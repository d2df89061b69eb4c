/*
 * Holds static connection settings and debug console commands. Load registers the commands with
 * CmdTable, and Init reads the stored resource type from PlayerPrefs. GetServerAddress re-reads
 * Login.xml and, based on the provider string that World.GetSimProvider returns, picks a random
 * login server from that provider's list. It leaves the result in the server and port fields for
 * GetPort and other readers. GetOldVersion reads a numbered entry from the local version.xml.
 */
using System;
using UnityEngine;
using System.Xml;
using System.IO;
using System.Net;
using System.Text;

public static class Config
{
    public static string innet = "http://192.168.6.36";

	public static string testSer = "http://203.0.113.10";
    public static string cdn = "http://exp.game.example/exp";
    public static string ver = "http://play.game.example";
    public static string apk = "http://dl.download.example/pkg";
	
	public static string versionPath = Application.persistentDataPath + "/version.xml";
    private static string loginPath = Application.persistentDataPath + "/Login.xml";
	private static string provider;
    private static string server = "192.168.6.14";
    private static int port = 12001;

	/// <summary>
	/// Resource type, which GetResAddress uses to choose ver for 1 and testSer for anything else.
	/// </summary>
	private static int restype = 1;
	private static WWW mainData;
	
	/// <summary>
	/// Removes and then re-adds the six console command names, pairing each with its handler.
	/// </summary>
	public static void Load()
	{
		CmdTable.UnRegisterCommand("showappcrc");
		CmdTable.UnRegisterCommand("SelectApk");
		CmdTable.UnRegisterCommand("showserver");
		CmdTable.UnRegisterCommand("showprovider");
		CmdTable.UnRegisterCommand("showlogin");
		CmdTable.UnRegisterCommand("showversion");

		CmdTable.RegisterCommand("showlogin", ShowLoginAddress);
		CmdTable.RegisterCommand("SelectApk", SelectApk);
		CmdTable.RegisterCommand("showserver", ShowServer);
		CmdTable.RegisterCommand("showprovider", Showprovider);
		CmdTable.RegisterCommand("showversion", ShowVersion);
		CmdTable.RegisterCommand("showappcrc", Showappcrc);
	}

	private static void Showappcrc(params string[] args) 
	{
		// Prints the CRC32 of test.txt as eight hex digits.
		uint crc = (uint)MgLib.CRC32_FileCheckSum(Application.persistentDataPath + "/test.txt");
		Debugger.Log("crc is {0}", crc.ToString("X8"));
	}

	private static void ShowVersion(params string[] args) 
	{
		GameObject co = GameObject.FindGameObjectWithTag("World");
		World wd = co.GetComponent<World>();
		Debugger.Log("test version is {0}", wd.GetVersionCode());
	}

    private static void Showprovider(params string[] args)
    {
        Debugger.Log("provider is {0}", provider);
        Debugger.Log("server is {0}", server);
        Debugger.Log("port is {0}", port);
    }
    
    /// <summary>
    /// Reads the stored type, defaulting to 1. Type 2 also replaces apk. SelectApk writes only
    /// PlayerPrefs, so a switch takes effect the next time Init runs.
    /// </summary>
    public static void Init() {
        restype = PlayerPrefs.GetInt("restype", 1);
		if(restype == 2)
		{
			apk = "http://203.0.113.10";
		}
	}
    
	#region login methods
    private static string SetLoginAddress()
    {
        XmlDocument document = new XmlDocument();
        // A null resolver keeps Load from fetching external DTDs or entities.
        document.XmlResolver = null;
        document.Load(loginPath);

        XmlNode loginInfo = document.SelectSingleNode("root");
        XmlNode servers;

        GameObject co = GameObject.FindGameObjectWithTag("World");
		World world = co.GetComponent<World>();
		provider = world.GetSimProvider();

        // The server and port are reset before the provider check, so an unrecognised provider
        // gets these defaults.
        server = "203.0.113.20";
        port = 12001;
        if (provider == "中国联通")
        {
            servers = loginInfo.SelectSingleNode("ServerListLT");
            SetRandomAddress(servers);
            
            Debugger.Log("login address is unicome");
        }
        else if(provider == "中国移动")
        {
            servers = loginInfo.SelectSingleNode("ServerListYD");
            SetRandomAddress(servers);

            Debugger.Log("login address is mobile");
        }
        else if(provider == "中国电信")
        {
            servers = loginInfo.SelectSingleNode("ServerListDX");
            SetRandomAddress(servers);
            
            Debugger.Log("login address is telecome");
        }

		return server;
    }

	private static void ShowLoginAddress(string[] ss)
	{
        
        Debugger.Log("login server is {0},port is {1}", server, port);
	}

    private static void SetRandomAddress(XmlNode node)
    {
        XmlNodeList list = node.SelectNodes("Server");

        // The int overload of Random.Range excludes its maximum, so every Server child is equally
        // likely.
        int index = UnityEngine.Random.Range(0, list.Count);
        XmlElement element = list[index] as XmlElement;
		server = element.SelectSingleNode("Address").InnerText.Split(new string[] { "//" }, StringSplitOptions.None)[1];

        // Without a Port node, the port set before the call is kept.
        if (element.SelectSingleNode("Port") != null)
        {
			port = int.Parse(element.SelectSingleNode("Port").InnerText);
            Debugger.Log("set port is {0}", port);
        }
    }

    private static void Modify(string element, string value)
    {
        // For "ser", the method picks a list through GetServerType, which returns true, and adopts
        // the address of the Server whose Index text equals value. The last match wins, and no
        // match leaves server unchanged. Any other element stores value as the resource type and
        // needs value to be numeric.
        if (element == "ser")
        {
            string str = "ServerListDX";

            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(loginPath);

            XmlNode loginInfo = document.SelectSingleNode("root");

			bool tmp = GetServerType();
			if(tmp)
			{
                str = "ServerListDX";
            }
            else
			{
                str = "ServerListLT";
			}
            
            XmlNode servers = loginInfo.SelectSingleNode(str);
            XmlNodeList list = servers.SelectNodes("Server");

            foreach (XmlNode xn in list)
            {
                XmlElement element1 = xn as XmlElement;
                if (element1.SelectSingleNode("Index").InnerText == value)
                {
					server = element1.SelectSingleNode("Address").InnerText.Split(new string[]{"//"}, StringSplitOptions.None)[1];
                }
            }
        }
        else
        {
            PlayerPrefs.SetInt("restype", int.Parse(value));
        }
    }
    #endregion

    //TEST
    private static void SelectApk(params string[] args)
    {			
		// Writes the opposite of the in-memory restype. Until Init runs again, repeated calls
		// write the same value.
		if(restype == 1)
		{
			PlayerPrefs.SetInt("restype", 2);
		}
		else
		{
			PlayerPrefs.SetInt("restype", 1);
		}
    }
	
	//TEST
    private static void ShowServer(params string[] args)
    {
        Debugger.Log("server is {0}", GetServerAddress());
		Debugger.Log("resserver is {0}", GetResAddress());
    }

    public static string GetServerAddress()
    {
        // Every call reloads the file and picks again at random, so two calls can return different
        // servers.
        SetLoginAddress();
        Debugger.Log("login address is {0}", server);
        return server;
    }

    public static int GetPort()
    {
        Debugger.Log("get port is {0}", port);
        return port;
    }

    public static string GetResAddress()
    {
        if (restype == 1)
        {
            return ver;
        }

        return testSer;
    }


    private static bool GetServerType()
    {
        return true;
    }

    public static string GetProvider()
    {
        return provider;
    }

    public static void CheckProvider()
    {
    }
    
    private static string GBK2Uincode(string str)
    {
        // Encodes the string with code page 936, converts those bytes to UTF-8, and decodes them
        // back into a string.
        Encoding enc = Encoding.GetEncoding(936);
        byte[] bGBK = enc.GetBytes(str);
        byte[] bUTF8 = Encoding.Convert(enc, Encoding.UTF8, bGBK);
        return Encoding.UTF8.GetString(bUTF8);
    }
    
    private static void CompletedEvent(object sender, UploadStringCompletedEventArgs e)
    {
        // The provider defaults to one fixed name and changes only when the converted reply
        // contains one of two keywords.
        string str = GBK2Uincode(e.Result);
        provider = "中国联通";
        if (str.IndexOf("电信") > 0)
        {
            provider = "中国电信";
        }
        else if(str.IndexOf("移动") > 0)
        {
            provider = "中国移动";
        }
    }

    private static void SetProvider(string msg)
    {
        string str = msg;
        // Takes the two characters that start two past the first occurrence of a fixed marker
        // character, and prefixes them. If the marker is missing, IndexOf gives -1, so the slice
        // starts at index 1.
        int start = str.IndexOf("市") + 2;
        provider = "中国" + str.Substring(start, 2);
    }

    public static int GetOldVersion(string nodeStr)
    {
		// Returns 0 when version.xml does not exist and -1 when loading or parsing fails,
		// including a missing node. Otherwise it returns the node's integer.
		if (System.IO.File.Exists (versionPath)) {
			try
			{
				XmlDocument doucument = new XmlDocument();
				doucument.XmlResolver = null;
				doucument.Load(versionPath);
				
				XmlNode root = doucument.SelectSingleNode("file");
				XmlNode element = root.SelectSingleNode(nodeStr);
				int number = int.Parse(element.InnerText);
				return number;
			}
			catch(System.Exception ex)
			{
				Debugger.LogError(" sys error "+ ex.Message);
				return -1;
			}
		} else {
			return 0;
		}

    }
}
