/*
 * Builds a server picker from ServerData.xml in the persistent data folder and connects to the
 * chosen server. Start loads the list, clones the lastLoad entry once per server into the table,
 * and fills the two recommended slots and the last-used slot. It then takes the carrier from the
 * World object unless connectPoint is already set. OnOk reads the selected entry, picks its host
 * and port for the chosen carrier and stores its id. It then reconnects and waits for
 * OnConnectedServer, or, if already on that address, calls LoginSystem.Instance.ChooseServer at
 * once.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml.Serialization;


/// <summary>
/// Holds one server entry from the XML: a host and a port for each carrier, a status and an advice
/// flag. Status 1, 2 or 3 shows the hot, new or full marker, and any other value shows none; advice
/// 1 marks a recommended server.
/// </summary>
[Serializable]
public class ServerItem
{
    public int id;
    public string name;
    public string mobile;
    public string unicome;
    public string telecome;
    public int status;
    public int advice;
    public int mobileport;
    public int unicomeport;
    public int telecomeport;
}

[Serializable]
public class ServerInfo
{
    public ServerItem[] servers;
}

public class UIServer : UIBase
{
    public UITable table;
    public Transform adviceRoot;
    public Transform listRoot;
    public GameObject advice1;
    public GameObject advice2;
    public GameObject lastLoad;
    public GameObject okEnable;
    public GameObject okDisable;

    public UICheckbox mobileBox;
    public UICheckbox unicomBox;
    public UICheckbox telecomBox;
    
    private SocketClient client;
    private ServerItemScript savedItem;
    private ServerInfo serverInfo = new ServerInfo();
    private string tempServer;
    private int tempPort;
    public bool canClick = true;
    public string connectPoint = string.Empty;
    /// <summary>
    /// Used when an entry's carrier port is 0, which is also the value when the XML leaves it out.
    /// </summary>
    private int defualtPort = 12001;
    
    void Awake()
    {
        this.name = "UIServer";
        // Unregistering first means the command is bound to this instance even if an earlier one
        // registered it.
        CmdTable.UnRegisterCommand("showconnect");
        CmdTable.RegisterCommand("showconnect", ShowConnect);
    }

    void Start()
    {
        base.Start();
        LoadServerInfo();
        // CreateList runs before SetCheck, so it clones lastLoad while that object is still
        // active; SetCheck may hide it when no last server matches, and Instantiate copies the
        // active state.
        CreateList();
        SetCheck();
        SetConnectPoint();

        client = SocketClient.Instance;
        NGUITools.SetActive(okDisable, false);
    }

    void ShowConnect(string[] ss)
    {
        Debugger.Log("server is :{0},port is :{1}", tempServer, tempPort);
    }

    void SetConnectPoint()
    {
        if (connectPoint == string.Empty)
        {
            GameObject obj = GameObject.FindGameObjectWithTag("World");
            World ld = obj.GetComponent<World>();
            connectPoint = ld.GetSimProvider();
            Debugger.Log("current provider is {0}",connectPoint);

            // The provider name is compared with three fixed carrier strings. Any other value
            // leaves every box unchecked, and OnOk then uses the telecome host with the default
            // port.
            if (connectPoint == "中国移动")
            {
                mobileBox.isChecked = true;
            }
            else if (connectPoint == "中国联通")
            {
                unicomBox.isChecked = true;
            }
            else if (connectPoint == "中国电信")
            {
                telecomBox.isChecked = true;
            }

        }
    }

    /// <summary>
    /// Called by the carrier checkboxes. Only a box turning on changes connectPoint, so unchecking
    /// one keeps the previous carrier.
    /// </summary>
    void OnConnectPointChecked()
    {
        if (UICheckbox.current.isChecked)
        {
            if (UICheckbox.current == mobileBox)
            {
                connectPoint = "中国移动";
            }
            if (UICheckbox.current == unicomBox)
            {
                connectPoint = "中国联通";
            }
            if (UICheckbox.current == telecomBox)
            {
                connectPoint = "中国电信";
            }
        }
    }

    void SetCheck()
    {
        // Fills advice1 and advice2 with the first two servers whose advice is 1, stops scanning
        // after the second, and hides any slot left unused.
        int count = 0;
        for (int i = 0; i < serverInfo.servers.Length; i++)
        {
            ServerItem item = serverInfo.servers[i];
            if (item.advice == 1)
            {
                count++;
                if (count == 1)
                {
                    ServerItemScript script = advice1.GetComponent<ServerItemScript>();
                    script.item = item;
                    script.itemName.text = item.name;
                    SetStatus(script);
                }

                if (count == 2)
                {
                    ServerItemScript script = advice2.GetComponent<ServerItemScript>();
                    script.item = item;
                    script.itemName.text = item.name;
                    SetStatus(script);
                    break;
                }
            }
        }

        if (count == 0)
        {
            NGUITools.SetActive(advice1, false);
            NGUITools.SetActive(advice2, false);
        }
        if (count == 1)
        {
            NGUITools.SetActive(advice2, false);
        }
        for (int i = 0; i < serverInfo.servers.Length; i++)
        {
            ServerItem item = serverInfo.servers[i];
            // The first server whose id equals LoginSystem.Instance.lastServerId becomes the
            // last-used entry and the default selection. With no match, that slot is hidden and
            // nothing is preselected.
            if (item.id == LoginSystem.Instance.lastServerId)
            {
                ServerItemScript script = lastLoad.GetComponent<ServerItemScript>();
                savedItem = script;
                savedItem.item = item;
                script.itemName.text = item.name;
                SetStatus(script);

                UICheckbox check = lastLoad.GetComponent<UICheckbox>();
                check.isChecked = true;
                return;
            }
        }
        NGUITools.SetActive(lastLoad, false);
    }

    void LoadServerInfo()
    {
        string serverInfoPath = string.Format("{0}/{1}.xml", Application.persistentDataPath, "ServerData");
        // Without the file, serverInfo.servers is set to an empty array so SetCheck and CreateList
        // show no servers.
        if (File.Exists(serverInfoPath))
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ServerInfo));
            using (FileStream fs = new FileStream(serverInfoPath, FileMode.Open))
            {
                serverInfo = (ServerInfo)serializer.Deserialize(fs);
            }
        }
        if (serverInfo.servers == null)
            serverInfo.servers = new ServerItem[0];
    }

    void SetStatus(ServerItemScript script)
    {
        if (script.item.status == 3)
        {
            script.fullObj.SetActive(true);
            script.hotObj.SetActive(false);
            script.newObj.SetActive(false);
        }
        else if (script.item.status == 1)
        {
            script.fullObj.SetActive(false);
            script.hotObj.SetActive(true);
            script.newObj.SetActive(false);
        }
        else if (script.item.status == 2)
        {
            script.fullObj.SetActive(false);
            script.hotObj.SetActive(false);
            script.newObj.SetActive(true);
        }
        else
        {
            script.fullObj.SetActive(false);
            script.hotObj.SetActive(false);
            script.newObj.SetActive(false);
        }
    }

    void CreateList()
    {
        for (int i = 0; i < serverInfo.servers.Length; i++)
        {
            // Each entry is a copy of lastLoad. Its checkbox reports to this object and uses
            // adviceRoot as its radio button root.
            GameObject go = GameObject.Instantiate(lastLoad) as GameObject;

            UnGfx.Attach(table.transform, go.transform);

            UICheckbox check = go.GetComponent<UICheckbox>();
            check.eventReceiver = gameObject;
            check.radioButtonRoot = adviceRoot;

            ServerItemScript script = go.GetComponent<ServerItemScript>();

            go.name = serverInfo.servers[i].id.ToString();

            script.itemName.text = serverInfo.servers[i].name;
            script.itemName.MakePixelPerfect();

            script.item = new ServerItem();
            script.item = serverInfo.servers[i];
            SetStatus(script);
        }
        table.Reposition();
    }

    /// <summary>
    /// Records the entry whose checkbox just turned on; unchecking keeps the earlier choice in
    /// savedItem.
    /// </summary>
    void OnActivate()
    {
        if (UICheckbox.current.isChecked)
        {
            ServerItemScript script = UICheckbox.current.GetComponent<ServerItemScript>();
            savedItem = script;
        }
    }

    public void OnOk()
    {
        if (!canClick)
            return;
        if (savedItem == null)
        {
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "请选择你要登陆的服务器";
            return;
        }

        // The button stays disabled until SetBtnResume is called, and canClick blocks repeated
        // presses until then.
        SetBtnDisable();
        client = SocketClient.Instance;

        string host = savedItem.item.telecome;
        int port = defualtPort;

        LoginSystem.Instance.selectedId = savedItem.item.id;
        // The chosen id is saved under LoginSystem.Instance.keySvr before connecting, so it is
        // stored even if the connection fails.
        PlayerPrefs.SetInt(LoginSystem.Instance.keySvr, savedItem.item.id);

        if (connectPoint == "中国移动")
        {
            host = savedItem.item.mobile;
            port = (savedItem.item.mobileport == 0) ? defualtPort : savedItem.item.mobileport;
        }
        else if (connectPoint == "中国联通")
        {
            host = savedItem.item.unicome;
            port = (savedItem.item.unicomeport == 0) ? defualtPort : savedItem.item.unicomeport;
        }
        else if (connectPoint == "中国电信")
        {
            host = savedItem.item.telecome;
            port = (savedItem.item.telecomeport == 0) ? defualtPort : savedItem.item.telecomeport;
        }


        tempServer = host;
        tempPort = port;

        // Reconnects only when the host or port differs from the current socket. The close handler
        // removes OnConnectedServer if the window closes first, and OnConnectedServer also removes
        // itself, so ChooseServer runs once per connect.
        if (SocketClient.Instance.ip != host || SocketClient.Instance.port != port)
        {
            FrameWork.Instance.ReConnectTo(host,port);
            client.dispatch.OnConnectedEvent += OnConnectedServer;
            OnUIClosed += delegate(UIBase ui)
            {
                client.dispatch.OnConnectedEvent -= OnConnectedServer;
            };
        }
        else
        {
            LoginSystem.Instance.ChooseServer();
        }
    }

    private void SetBtnDisable()
    {
        canClick = false;
        NGUITools.SetActive(okEnable, false);
        NGUITools.SetActive(okDisable, true);
    }

    public void SetBtnResume()
    {
        canClick = true;
        NGUITools.SetActive(okEnable, true);
        NGUITools.SetActive(okDisable, false);
    }

    void OnConnectedServer()
    {
        client.dispatch.OnConnectedEvent -= OnConnectedServer;
        LoginSystem.Instance.ChooseServer();
    }
}
