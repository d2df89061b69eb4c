/*
 * Full chat window with world, system, private and alliance tabs. InitBase takes an initial list
 * and opens a tab through OnTab. OnTab syncs the popup and calls TabChange, which picks the input
 * field, swaps in the matching ChatDataManager list, restyles the tabs and refills the drag
 * content. AddMsg filters incoming messages against the current tab before appending them.
 * OnSubmit sends the typed text through OnSendMsg for the say type chosen in the popup.
 * OnSelectionChange maps each popup choice to a say type and may switch tabs.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// btnMsg.data holds the tab's type, which also indexes bName and dName.
/// </summary>
[System.Serializable]
public class TabChatMsg
{
    public UISlicedSprite box;
    public UISprite font;
    public UIButtonIntProxy btnMsg;
}

public class ChatDialogUI : UIBase
{
    PlayerData player;
    public UIInput mInput;
    public UIInput pInput;
    public UILabel currentName;
    public UIScrollBar pbar;
    public UIPanel playerPanel;
    public UIDragContent uiDrag;
    public ChatTips chatTips;
    public TabChatMsg[] tabs;
    public UIPopupList plist;

    /// <summary>
    /// -1 means no tab is current.
    /// </summary>
    public int currentTabIndex = -1;

    public delegate bool OnSendMsgHandler(string content, string name, int type);
    /// <summary>
    /// Returns true when the message was sent; only then is the input cleared.
    /// </summary>
    public OnSendMsgHandler OnSendMsg;

    List<ChatData> msgDataList;

    /// <summary>
    /// Sprite names indexed by tab type: bName for an unselected tab, dName for the selected one;
    /// indices 2 and 3 have no tab art.
    /// </summary>
    private string[] bName = new string[]{ "ui_chat_shijie", "ui_chat_xitong", "", "", "ui_chat_siliao", "ui_chat_bangpai" };

    private string[] dName = new string[] { "ui_chat_shijie1", "ui_chat_xitong1", "", "", "ui_chat_siliao1", "ui_chat_bangpai1" };

    //发言类型
    public int sayType = 0;

    public void InitBase(List<ChatData> list,int type)
    {
        msgDataList = list;

        // Resetting to -1 makes the OnTab call below run even if type equals the previous tab; in
        // this loop a tab is styled pressed only if its data is -1.
        currentTabIndex = -1;

        foreach (TabChatMsg item in tabs)
        {
            if (item.btnMsg.data == currentTabIndex)
            {
                item.box.spriteName = "ui_main_tab_press";
                item.font.spriteName = dName[item.btnMsg.data];
            }
            else
            {
                item.box.spriteName = "ui_main_tab_unpress";
                item.font.spriteName = bName[item.btnMsg.data];
            }
        }

        OnTab(type);
    }

    void SetEnableDrag(int type)
    {
        // The private tab uses its own input field, pInput; every other tab uses mInput.
        if(type == ChatType.MSG_PRIVATE)
        {
            NGUITools.SetActive(pInput.gameObject, true);
            NGUITools.SetActive(mInput.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(pInput.gameObject, false);
            NGUITools.SetActive(mInput.gameObject, true);
        }
    }


    void OnTab(int type)
    {
        if (type == currentTabIndex)
        {
            return;
        }

        currentTabIndex = type;

        // Only these four types set a popup entry; any other type leaves the popup unchanged.
        if(type == ChatType.MSG_PRIVATE)
        {
            plist.selection = "私聊";
        }
        else if(type == ChatType.MSG_ALLIANCE)
        {
            plist.selection = "帮派";
        }
        else if (type == ChatType.MSG_WORLD)
        {
            plist.selection = "世界";
        }
        else if (type == ChatType.MSG_SYSTEM)
        {
            plist.selection = "系统";
        }

        TabChange(type);
    }

    void TabChange(int type)
    {
        // Set again here because OnSelectionChange calls TabChange directly, without passing
        // through OnTab.
        currentTabIndex = type;

        SetEnableDrag(type);

        uiDrag.ClearMsg();
        uiDrag.msgType = type;

        switch (type)
        {
            case ChatType.MSG_WORLD:
                msgDataList = ChatDataManager.Instance.msgPlayerList;
                break;
            case ChatType.MSG_SYSTEM:
                msgDataList = ChatDataManager.Instance.msgSysList;
                break;
            case ChatType.MSG_PRIVATE:
                msgDataList = ChatDataManager.Instance.msgPriList;
                break;
            case ChatType.MSG_ALLIANCE:
                msgDataList = ChatDataManager.Instance.msgAllianceList;
                break;
            default:
                // An unknown type gets an empty list, so SetPlayerData shows nothing.
                msgDataList = new List<ChatData>();
                break;
        }

        foreach (TabChatMsg item in tabs)
        {
            if (item.btnMsg.data == currentTabIndex)
            {
                item.box.spriteName = "ui_main_tab_press";
                item.font.spriteName = dName[item.btnMsg.data];
            }
            else
            {
                item.box.spriteName = "ui_main_tab_unpress";
                item.font.spriteName = bName[item.btnMsg.data];
            }
        }

        SetPlayerData(type);
    }

    public void AddMsg(ChatData data,int type)
    {
        // Public, Private and Nairo messages are grouped as other kinds for the filter below.
        bool isOther = false;
        if (type == (int)MsgType.Public || type == (int)MsgType.Private || type == (int)MsgType.Nairo)
        {
            isOther = true;
        }

        #region none

        // On any tab but world, a message whose type differs from the tab is dropped if it is
        // Normal or another kind. Alliance messages pass, since the inner test cannot hold once
        // world is excluded and Alliance is not another kind.
        if(currentTabIndex != ChatType.MSG_WORLD && currentTabIndex != type)
        {
            if((type == (int)MsgType.Normal) || isOther)
            {
                return;
            }
            else if(type == (int)MsgType.Alliance)
            {
                if(currentTabIndex == ChatType.MSG_WORLD || isOther)
                {
                    return;
                }
            }
        }

        #endregion

        // On the world tab, system messages are dropped.
        if (currentTabIndex == ChatType.MSG_WORLD)
        {
            if(type == ChatType.MSG_SYSTEM)
            {
                return;
            }
        }

        ContentData cd = new ContentData();
        cd.name = data.name;
        cd.str = data.str;
        cd.uin = data.uin;
        cd.fpoten = data.fpoten;
        cd.colortype = data.colortype;

        uiDrag.AddContent(cd);

    }

    /// <summary>
    /// Appends a notice with no tab filtering and without fpoten.
    /// </summary>
    public void WarnMsg(ChatData data)
    {
        ContentData cd = new ContentData();
        cd.name = data.name;
        cd.str = data.str;
        cd.uin = data.uin;
        cd.colortype = data.colortype;
        uiDrag.AddContent(cd);
    }

    public void SetPlayerData(int type)
    {
        List<ContentData> clist = new List<ContentData>();

        foreach (ChatData item in msgDataList)
        {
            ContentData cd = new ContentData();
            cd.name = item.name;
            cd.str = item.str;
            cd.uin = item.uin;
            cd.fpoten = item.fpoten;
            cd.colortype = item.colortype;

            clist.Add(cd);
        }

        // The drag content is rebuilt from copies of the current list.
        uiDrag.InitContent(clist);
    }

	// Use this for initialization
	void Start () 
    {
        base.Start();

        player = ActorManager.Instance.GetMainPlayer();
	}

    void OnSubmit()
    {
        string str = string.Empty;
       
        // The visible tab is switched to the send type first; OnTab returns at once if it is
        // already current.
        OnTab(sayType);

        if (sayType == ChatType.PRIVATE)
        {
            // A private target must first be chosen; ChatMsgItem.OnClickName sets privateData.
            if (ChatDataManager.Instance.privateData == null)
            {
                MessageBox tips = MessageBox.Create(MsgBoxBtn.Single);
                tips.Text = "还没有选择要私聊的玩家";
                return;
            }

            // NGUI symbols are stripped before the dirty-word filter runs.
            str = NGUITools.StripSymbols(pInput.text);

            if (!string.IsNullOrEmpty(str))
            {
                str = Dirtyword.GetCleanWord(str);

                // Type code 1 marks a private message and 0 a world message.
                if (OnSendMsg(str, player.actorName, 1))
                {
                    pInput.text = string.Empty;
                }

                // The field is deselected whether or not the send succeeded.
                pInput.selected = false;
            }
        }

        if (sayType == ChatType.WORD || sayType == ChatType.ALLIANCE)
        {
            str = NGUITools.StripSymbols(mInput.text);

            // Alliance chat stops here with a notice, before anything is sent.
            if(sayType == ChatType.ALLIANCE)
            {
                MessageBox box = MessageBox.Create(MsgBoxBtn.Single);
                box.Text = "帮派还未开放";
                return;
            }

            if (!string.IsNullOrEmpty(str))
            {
                str = Dirtyword.GetCleanWord(str);

                // Text equal to ChatDataManager's currentContent is refused with a notice.
                if (WarnSameContent(str))
                {
                    return;
                }

                if (OnSendMsg(str, player.actorName, 0))
                {
                   mInput.text = string.Empty;
                }

                mInput.selected = false;
            }
        }
    }

    bool WarnSameContent(string content)
    {
        if (ChatDataManager.Instance.currentContent == content)
        {
            MessageBox box = MessageBox.Create(MsgBoxBtn.Single);
            box.Text = "不能重复说相同的话";
            return true;
        }
        return false;
    }

    void OnSelectionChange(string item)
    {
        // titles gives the popup entry for each tab index, so TabChange runs only when the chosen
        // entry differs from the current tab's. World and system entries both set sayType to WORD.
        // currentTabIndex must be a valid index when this runs.
        string[] titles = new string[] { "世界", "系统", "系统", "系统", "私聊", "帮派" };

           if (item == "私聊")
           {
               sayType = ChatType.PRIVATE;
           }
           else if (item == "帮派")
           {
               sayType = ChatType.ALLIANCE;
           }
           else if(item == "世界" || item == "系统")
           {
               sayType = ChatType.WORD;
           }

           if (titles[currentTabIndex] != item)
           {
               TabChange(sayType);
           }
    }
   
}
