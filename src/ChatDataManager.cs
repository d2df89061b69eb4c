/*
 * Keeps the client-side chat history and routes chat traffic between the socket and the two chat
 * windows. Server pushes arrive in RspPushMsg, which filters by the chat setting and the
 * blacklist, formats each message with bracketed color tags and a channel label, and appends it to
 * a per-channel list capped near maxLine. Depending on the open dialog's tab, some messages are
 * also mirrored into other lists. Sends go through ReqChatMsg, which throttles world chat with a
 * timer and parks the pending message in chatdataMap under the request seq until RspChatMsg
 * confirms it. currentList keeps the latest five entries, and dialogUI is told to refresh with
 * SetMsg after each change.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChatDataManager : ISystem
{
    #region 全局
    public static ChatDataManager Instance
    {
        get
        {
            return instance;
        }
        private set
        {
            instance = value;
        }
    }
    private static ChatDataManager instance = null;

    public ChatMainUI dialogUI;
    public ChatDialogUI chatDialogUI;
    /// <summary>
    /// Holds the content of the last world message that passed the cooldown check.
    /// </summary>
    public string currentContent;

    /// <summary>
    /// Equals legTime while the world-chat cooldown is open and 0 otherwise; ClearTime resets it.
    /// </summary>
    private int intervalTime;  //发送频率控制参数
    /// <summary>
    /// Timer for the latest cooldown; each accepted world send replaces it with a new one.
    /// </summary>
    private TimerProc Interval;
    public static bool showUin = false;

    /// <summary>
    /// Current private-chat target: its uin becomes talkuin on every outgoing request, and its
    /// name, uin and fpoten render confirmed outbound private messages.
    /// </summary>
    public ChatData privateData;   //记录总的私聊；

    public ChatDataManager()
    {
        Instance = this;
    }
    #endregion

    /// <summary>
    /// World channel list; broadcasts are also added here, and so are alliance or private messages
    /// that arrive while the dialog is on tab 0.
    /// </summary>
    public List<ChatData> msgPlayerList = new List<ChatData>();
    public List<ChatData> msgSysList = new List<ChatData>();
    public List<ChatData> msgPriList = new List<ChatData>();
    public List<ChatData> msgAllianceList = new List<ChatData>();
    public List<ChatData> currentList = new List<ChatData>();

    /// <summary>
    /// Outgoing messages awaiting server confirmation, keyed by the request seq.
    /// </summary>
    private Dictionary<int, ChatData> chatdataMap = new Dictionary<int, ChatData>();
    /// <summary>
    /// Cooldown length; the timer is created with legTime * 1000, which is 15000 for the default of
    /// 15.
    /// </summary>
    private int legTime = 15;

    /// <summary>
    /// When false, incoming world messages are dropped and every send is refused with a message
    /// box.
    /// </summary>
    private CVar chatVar = CVar.GetSafeCvar("chat", true);

    /// <summary>
    /// Each list drops its oldest entry only when its count already exceeds maxLine before the add,
    /// so lists settle at 101: at 100 nothing is removed and the add makes 101; at 101 one is
    /// removed and the add restores 101.
    /// </summary>
    private int maxLine = 100;

    /// <summary>
    /// Both arrays are indexed directly by the chat type value, so every handled type needs an
    /// entry; the six entries cover types 0 to 5.
    /// </summary>
    private string[] typeStr = new string[] { "【世界】", "【系统】", "【系统】", "【系统】", "【私聊】", "【帮派】" };
    public string[] typeColor = new string[] { "[ffffff]", "[ff0000]", "[ff0000]", "[ffffff]", "[f58f98]", "[a3cf62]" };

    #region 系统
    public void Start()
    {
        SocketClient.Instance.AddListener(new ChatMsg_Resp(), new MsgDelegate(RspChatMsg));
        SocketClient.Instance.AddListener(new PushMsg_Resp(), new MsgDelegate(RspPushMsg));
    }
    #endregion

    #region UI
    /// <summary>
    /// Creates the main chat UI once; OnUIClosed clears the field so the next call rebuilds it, and
    /// its OnShowDialog event opens the dialog through CreateChatDialog.
    /// </summary>
    public void CreateUI()
    {
        if (dialogUI == null)
        {
            dialogUI = UIBase.CreateUI<ChatMainUI>("Prefabs/UI/MainChatUI");
            dialogUI.OnUIClosed += new OnUIClose(OnUIClosed);
            dialogUI.OnShowDialog += new ChatMainUI.OnShowDialogHandler(CreateChatDialog);
        }
    }

    /// <summary>
    /// Replaces the private target on each call. With no dialog open it opens one in private mode,
    /// which takes the name from privateData; with a dialog already open it only retargets the name
    /// and reloads the private list.
    /// </summary>
    public void CreatePrivateChat(FriendInfo info)
    {
        privateData = new ChatData();
        privateData.name = info.fname;
        privateData.uin = (int)info.fuin;
        privateData.fpoten = info.intel;

        if (chatDialogUI == null)
        {
            CreateChatDialog(ChatType.MSG_PRIVATE);
        }
        else
        {
            chatDialogUI.currentName.text = privateData.name;
            chatDialogUI.InitBase(msgPriList, ChatType.MSG_PRIVATE);
        }
    }

    /// <summary>
    /// Does nothing if the dialog is already open. Only the world and private types load a list
    /// through InitBase; any other type opens the dialog with no initial content.
    /// </summary>
    public void CreateChatDialog(int type)
    {
        if (chatDialogUI == null)
        {
            chatDialogUI = UIBase.CreateUI<ChatDialogUI>("Prefabs/UI/ChatDialogUI");
            // During a country battle, an arena battle, or while the escort UI is open, the dialog
            // sets beKeepZ and moves to z -284, keeping its x and y.
            if (CountryBattleManager.Instance.inBattle || ArenaManager.Instance.inBattle || EscortSys.Instance.escortUI != null)
            {
                chatDialogUI.beKeepZ = true;
                chatDialogUI.transform.localPosition = new Vector3(chatDialogUI.transform.localPosition.x, chatDialogUI.transform.localPosition.y, -284);
            }
            chatDialogUI.OnUIClosed += new OnUIClose(OnChatUIClosed);

            if (privateData != null)
            {
                chatDialogUI.currentName.text = privateData.name;
            }
            // Sends from the dialog go to ReqChatMsg, whose bool result reports whether the
            // request was written.
            chatDialogUI.OnSendMsg += ReqChatMsg;
            if (type == ChatType.MSG_WORLD)
            {
                chatDialogUI.InitBase(msgPlayerList, type);
            }
            else if (type == ChatType.MSG_PRIVATE)
            {
                chatDialogUI.InitBase(msgPriList, type);
            }
        }
    }

    private void OnChatUIClosed(UIBase ui)
    {
        chatDialogUI = null;
    }

    private void OnUIClosed(UIBase ui)
    {
        dialogUI = null;
    }

    #endregion

    #region 内部实现

    public void ShutDown()
    {
        Instance = null;
    }

    /// <summary>
    /// The text is rebuilt from the pending chatdataMap entry matched by seq, and a seq with no
    /// pending entry is ignored. A pending entry of type 1 is rendered in the outbound private form
    /// using the current privateData, then added to the private list, the dialog and currentList.
    /// Confirmed entries are removed from the map; on error only the tip is shown and the entry
    /// stays.
    /// </summary>
    private void RspChatMsg(object msg)
    {

        ChatMsg_Resp resp = msg as ChatMsg_Resp;
        ChatData data;
        chatdataMap.TryGetValue(resp.seq, out data);

        if (resp.errno == 0)
        {
            if (data == null)
            {
                return;
            }

            if (data != null && data.type == 1)
            {
                ChatData msgdata = AddPrivate(privateData.name, data.str, privateData.uin.ToString(), 1, privateData.fpoten);
                if (chatDialogUI != null)
                {
                    chatDialogUI.AddMsg(msgdata, ChatType.MSG_PRIVATE);
                }

                if (msgdata.str.ToString() != string.Empty)
                {
                    // Trimming to four before the add keeps currentList at five at most: with five
                    // entries one is removed, then the add restores five.
                    while (currentList.Count > 4)
                    {
                        currentList.RemoveAt(0);
                    }
                    currentList.Add(msgdata);
                }

                if (dialogUI != null)
                {
                    dialogUI.SetMsg();
                }
            }
            chatdataMap.Remove(resp.seq);
        }
        else
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
        }
    }

    /// <summary>
    /// Each handled type both formats a string and stores an entry through its Add method. str is
    /// only tested for emptiness, so currentList gets an entry only when one of the branches
    /// matched. A nonzero errno is ignored without a tip.
    /// </summary>
    private void RspPushMsg(object msg)
    {
        PushMsg_Resp resp = msg as PushMsg_Resp;
        string str = string.Empty;
        ChatData chatdata = null;
        if (resp.errno == 0)
        {
            if (resp.type == ChatType.MSG_WORLD)
            {
                // The chat setting suppresses only world pushes; system, broadcast, private and
                // alliance messages still arrive.
                if (!chatVar.Boolean)
                {
                    return;
                }
                // Pushes from a blacklisted sender, matched on fuin, are dropped for world and
                // private chat only.
                FriendInfo blackItem = FriendManager.Instance.GetBlackList().Find(p => p.fuin == resp.fuin);
                if (blackItem != null)
                {
                    return;
                }
                str = string.Format("{0}{1}{2}[-]:{3}", typeStr[resp.type], QualityColor.GetPlayerColorStr(resp.intelligence), resp.name, resp.content);
                chatdata = AddCommonMsg(resp.name, resp.content, resp.fuin.ToString(), resp.intelligence);
            }
            else if (resp.type == ChatType.MSG_SYSTEM)
            {
                str = string.Format("{0}{1}[-]{2}", typeColor[resp.type], typeStr[resp.type], resp.content);
                chatdata = AddSysMsg(resp.name, resp.content, resp.type);
            }
            else if (resp.type == ChatType.MSG_BROADCAST)
            {
                // Broadcasts also raise a notification with the start and end values from the
                // server, then are stored like system messages.
                NotificationSystem.Instance.ShowNotifyItem(resp.content, resp.start, resp.end);
                str = string.Format("{0}{1}[-]{2}", typeColor[resp.type], typeStr[resp.type], resp.content);
                chatdata = AddSysMsg(resp.name, resp.content, resp.type);
            }
            else if (resp.type == ChatType.MSG_PRIVATE)
            {
                FriendInfo blackItem = FriendManager.Instance.GetBlackList().Find(p => p.fuin == resp.fuin);
                if (blackItem != null)
                {
                    return;
                }
                str = string.Format("{0}{1}[-]{2}{3}[-]{4}对你说:{5}[-]", typeColor[resp.type], typeStr[resp.type], QualityColor.GetPlayerColorStr(resp.intelligence), resp.name, typeColor[resp.type], resp.content);
                chatdata = AddPrivate(resp.name, resp.content, resp.fuin.ToString(), 0, resp.intelligence);
            }
            else if (resp.type == ChatType.MSG_ALLIANCE)
            {
                str = string.Format("{0}{1}[-]{2}{3}[-]{4}:{5}[-]", typeColor[resp.type], typeStr[resp.type], QualityColor.GetPlayerColorStr(resp.intelligence), resp.name, typeColor[resp.type], resp.content);
                chatdata = AddAllianceMsg(resp.name, resp.content, resp.fuin.ToString(), resp.intelligence);
            }

            if (chatDialogUI != null && chatdata != null)
            {
                chatDialogUI.AddMsg(chatdata, resp.type);
            }

            if (str.ToString() != string.Empty)
            {
                while (currentList.Count > 4)
                {
                    currentList.RemoveAt(0);
                }
                currentList.Add(chatdata);
            }
            // dialogUI is refreshed even when no entry was added.
            if (dialogUI != null)
            {
                dialogUI.SetMsg();
            }
        }
    }

    /// <summary>
    /// Builds a world entry labeled with typeStr[0], with the sender's name colored by intelligence
    /// through QualityColor. uin is parsed back from the string passed in, so it must fit in an int
    /// or int.Parse throws.
    /// </summary>
    private ChatData AddCommonMsg(string name, string content, string uin, float intelligence)
    {
        string str = string.Format("{0}{1}{2}[-]:{3}", typeStr[0], QualityColor.GetPlayerColorStr(intelligence), name, content);
        ChatData data = new ChatData();
        data.uin = int.Parse(uin);
        data.name = name;
        data.str = str;
        data.fpoten = intelligence;
        data.colortype = 0;

        if (msgPlayerList.Count > maxLine)
        {
            msgPlayerList.RemoveAt(0);
        }
        msgPlayerList.Add(data);

        return data;
    }

    /// <summary>
    /// Stores an alliance entry and, when the dialog is open on tab 0, also mirrors it into the
    /// world list, so the same ChatData object sits in both lists.
    /// </summary>
    private ChatData AddAllianceMsg(string name, string content, string uin, float intelligence)
    {
        string str = string.Empty;
        int type = ChatType.MSG_ALLIANCE;
        str = string.Format("{0}{1}[-]{2}{3}[-]{4}:{5}[-]", typeColor[type], typeStr[type], QualityColor.GetPlayerColorStr(intelligence), name, typeColor[type], content);
        ChatData data = new ChatData();
        data.uin = int.Parse(uin);
        data.name = name;
        data.str = str;
        data.fpoten = intelligence;
        data.colortype = type;

        if (msgAllianceList.Count > maxLine)
        {
            msgAllianceList.RemoveAt(0);
        }
        msgAllianceList.Add(data);

        if (chatDialogUI != null && chatDialogUI.currentTabIndex == 0)
        {
            if (msgPlayerList.Count > maxLine)
            {
                msgPlayerList.RemoveAt(0);
            }
            msgPlayerList.Add(data);
        }
        return data;
    }

    /// <summary>
    /// Formats with the system label and color for both callers' types but keeps the given type in
    /// colortype. Broadcasts are also copied into the world list. The system list is trimmed before
    /// that branch and appended after it.
    /// </summary>
    private ChatData AddSysMsg(string name, string content, int type)
    {
        string str = string.Empty;
        str = string.Format("{0}{1}[-]{2}", typeColor[ChatType.MSG_SYSTEM], typeStr[ChatType.MSG_SYSTEM], content);
        ChatData data = new ChatData();
        data.str = str;
        data.colortype = type;

        if (msgSysList.Count > maxLine)
        {
            msgSysList.RemoveAt(0);
        }

        if (type == ChatType.MSG_BROADCAST)
        {
            if (msgPlayerList.Count > maxLine)
            {
                msgPlayerList.RemoveAt(0);
            }
            Debugger.Log("notify");
            msgPlayerList.Add(data);
        }

        msgSysList.Add(data);

        return data;
    }

    /// <summary>
    /// mode 1 builds the outbound form that names the recipient, used when a send is confirmed; any
    /// other mode builds the inbound form that names the sender, used for pushes. An open dialog on
    /// tab 0 also gets the entry in the world list, and on tab 5 in the alliance list.
    /// </summary>
    private ChatData AddPrivate(string name, string content, string uin, int mode, float intelligence)
    {
        string str = string.Empty;
        int type = ChatType.MSG_PRIVATE;
        if (mode == 1)
        {
            str = string.Format("{0}{1}你对[-]{2}{3}[-]{4}说:{5}[-]", typeColor[type], typeStr[type], QualityColor.GetPlayerColorStr(intelligence), name, typeColor[type], content);
        }
        else
        {
            str = string.Format("{0}{1}[-]{2}{3}[-]{4}对你说:{5}[-]", typeColor[type], typeStr[type], QualityColor.GetPlayerColorStr(intelligence), name, typeColor[type], content);
        }
        ChatData data = new ChatData();
        data.name = name;
        data.uin = int.Parse(uin);
        data.str = str;
        data.fpoten = intelligence;
        data.colortype = ChatType.MSG_PRIVATE;
        if (msgPriList.Count > maxLine)
        {
            msgPriList.RemoveAt(0);
        }
        msgPriList.Add(data);

        if (chatDialogUI != null)
        {
            if (chatDialogUI.currentTabIndex == 0)
            {
                if (msgPlayerList.Count > maxLine)
                {
                    msgPlayerList.RemoveAt(0);
                }
                msgPlayerList.Add(data);
            }
            else if (chatDialogUI.currentTabIndex == 5)
            {
                if (msgAllianceList.Count > maxLine)
                {
                    msgAllianceList.RemoveAt(0);
                }
                msgAllianceList.Add(data);
            }
        }
        return data;
    }
    #endregion

    #region 操作
    /// <summary>
    /// Checks run in this order: chat disabled shows a box, blank or whitespace-only content is
    /// refused, and type 2 is refused; then a world send during the cooldown triggers WarnLog. Only
    /// after these checks does a world send start a new cooldown and record currentContent.
    /// </summary>
    private bool ReqChatMsg(string content, string name, int type)
    {
        if (!chatVar.Boolean)
        {
            MessageBox box = MessageBox.Create(MsgBoxBtn.Single);
            box.Text = "您已经关闭聊天，如果要显示，请在设置里面打开聊天";
            return false;
        }
        if (content.Trim() == string.Empty)
        {
            return false;
        }

        if (type == 2)
        {
            return false;
        }

        if (intervalTime == legTime && type == ChatType.MSG_WORLD)
        {
            WarnLog(type);
            return false;
        }

        if (type == ChatType.MSG_WORLD)
        {
            // The cooldown starts before the request is written, so it applies even if the server
            // later rejects the message.
            Interval = new TimerProc(legTime * 1000, ClearTime, false);
            Timer.Instance.Add(Interval);
            intervalTime = legTime;
            currentContent = content;
        }

        ChatData data = new ChatData();
        data.type = type;
        ChatMsg_Req req = new ChatMsg_Req();
        if (type == ChatType.MSG_SYSTEM)
        {
            data.str = content;
        }
        else
        {
            // Non-system entries are stored with a player prefix and the name; RspChatMsg displays
            // only type 1 entries on confirmation.
            data.str = string.Format("[00ff00][玩家]{0}[-]:{1}", name, content);
        }
        // Dictionary.Add throws if this seq is already pending.
        chatdataMap.Add(req.seq, data);
        req.content = content;
        req.name = name;
        req.talktype = type;
        // 0 without a private target; otherwise the current target's uin, whatever the message
        // type.
        req.talkuin = privateData == null ? 0 : privateData.uin;
        SocketClient.Instance.Write(req);

        return true;
    }

    /// <summary>
    /// Does nothing without an open dialog. Otherwise the warning tip, marked with uin -1, is
    /// appended to the list of the given type's channel and shown through WarnMsg; any other type
    /// only reaches WarnMsg.
    /// </summary>
    private void WarnLog(int type)
    {
        if (chatDialogUI != null)
        {
            string str = "[ff0000]【系统】短时间内不能发多条信息！[-]";
            ChatData tip = new ChatData();
            tip.uin = -1;
            tip.str = str;
            tip.colortype = 0;

            switch (type)
            {
                case ChatType.MSG_WORLD:
                    if (msgPlayerList.Count > maxLine)
                    {
                        msgPlayerList.RemoveAt(0);
                    }
                    msgPlayerList.Add(tip);
                    break;
                case ChatType.MSG_PRIVATE:
                    if (msgPriList.Count > maxLine)
                    {
                        msgPriList.RemoveAt(0);
                    }
                    msgPriList.Add(tip);
                    break;
                case ChatType.MSG_ALLIANCE:
                    if (msgAllianceList.Count > maxLine)
                    {
                        msgAllianceList.RemoveAt(0);
                    }
                    msgAllianceList.Add(tip);
                    break;
                default: break;
            }
            chatDialogUI.WarnMsg(tip);
        }
    }
    /// <summary>
    /// On the first firing after a world send, it reopens world chat by zeroing intervalTime. On a
    /// firing where intervalTime is no longer legTime, it removes the timer and drops the
    /// reference.
    /// </summary>
    private void ClearTime(object obj)
    {
        if (intervalTime == legTime)
        {
            intervalTime = 0;
        }
        else
        {
            Timer.Instance.Remove(Interval);
            Interval = null;
        }
    }

    #endregion
}
