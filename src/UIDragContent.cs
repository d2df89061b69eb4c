/*
 * Shows a scrolling chat log through a fixed set of pooled row objects. SetMsgList word-wraps each
 * incoming message into one-line entries kept in msgList. InitContent and AddContent then either
 * spawn new rows or, once maxLine rows exist, rebind those same rows to a window of msgList
 * through SetMsgItem. Dragging is driven by OnPressObject and OnRelease together with Update,
 * which turns pointer movement into one-line steps of currentLine, the distance in lines from the
 * newest entry. The UITable takes its row order from the SortMsg callback hooked in Awake, and
 * ClearMsg returns rows to the pool and resets the scroll.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDragContent : MonoBehaviour
{
    /// <summary>
    /// Number of lines shown at once; it is also the number of row objects spawned before rows
    /// start being reused.
    /// </summary>
    public int maxLine = 10;
    public int lineWidth = 998;
    /// <summary>
    /// Cap on stored lines in msgList; currentLine is also clamped against maxAllLine - maxLine.
    /// </summary>
    public int maxAllLine = 1000;
    /// <summary>
    /// How many lines the view is scrolled back from the newest line; 0 means the view follows new
    /// messages as they arrive.
    /// </summary>
    public int currentLine = 0;
    public UIFont font;
    public int msgType = 0;

    [HideInInspector]
    public List<ContentData> msgList = new List<ContentData>();
    private List<ContentData> currentList = new List<ContentData>();
    [HideInInspector]
    public List<ChatMsgItem> chatMsgItemList = new List<ChatMsgItem>();
    /// <summary>
    /// Pointer offset, in pixels from the press point, at which the last one-line scroll step was
    /// taken.
    /// </summary>
    int temp = 0;
    bool isPress = false;
    float offsetY = 0;

    public UITable pMsgTb;

    public Transform chatMsgItemTran;

    SpawnPool msgPool;

    void Awake()
    {
        if (!PoolManager.Pools.TryGetValue("msgPool", out msgPool))
        {
            Debugger.LogError("can't find the Spawn Pool!");
            return;
        }

        // The table asks this callback for its child order, so rows are laid out in
        // chatMsgItemList order.
        pMsgTb.CallSort += SortMsg;
    }

    private List<Transform> chatTrans = new List<Transform>();

    List<Transform> SortMsg()
    {
        // Reused across calls to avoid allocating, so each call overwrites the list returned by
        // the previous one.
        chatTrans.Clear();

        foreach (ChatMsgItem item in chatMsgItemList)
        {
            chatTrans.Add(item.transform);
        }

        return chatTrans;
    }

    public void SetMsgList(ContentData data)
    {
        string[] msgs;
        // The wrap width is lineWidth / font.size in integer division before the cast, so 998 / 20
        // gives 49, not 49.9. WrapText inserts line breaks, which the split below turns into one
        // entry per display line.
        string msg = font.WrapText(data.str, (float)(lineWidth / font.size), 0, true, UIFont.SymbolStyle.None);

        msgs = msg.Split(new string[] { "\n" }, StringSplitOptions.None);

        currentList.Clear();
        for (int i = 0; i < msgs.Length; i++)
        {
            ContentData cdata = new ContentData();
            // The id is the list length before this line is appended, so ids can repeat once old
            // lines are dropped from the front.
            cdata.id = msgList.Count;
            cdata.uin = data.uin;
            cdata.str = msgs[i];
            cdata.fpoten = data.fpoten;
            if (i == 0)
            {
                cdata.name = data.name;
            }
            else
            {
                cdata.name = string.Empty;

                // Continuation lines drop the name, so only the first line of a message carries
                // the sender. Unless colortype is 1, they are wrapped in that type's colour tag,
                // which is closed by [-].
                if (data.colortype != 1)
                {  
                    cdata.str = string.Format("{0}{1}[-]", 
                                           ChatDataManager.Instance.typeColor[data.colortype], cdata.str);
                }
            }
            currentList.Add(cdata);

            // The check runs before the add, so the list grows to maxAllLine + 1 entries and then
            // stays there, dropping the oldest line for each new one.
            if (msgList.Count > maxAllLine)
            {
                msgList.RemoveAt(0);
            }

            msgList.Add(cdata);
        }
    }

    public void OnPressObject()
    {
        // With this offset, currentY in Update starts at 0 and measures how far the pointer has
        // moved since the press.
        offsetY = transform.localPosition.y - Input.mousePosition.y;
        temp = 0;
        isPress = true;
    }

    public void OnRelease()
    {
        isPress = false;
    }

    void Update()
    {
        if (Input.GetMouseButton(0) && isPress)
        {
            float currentY = Input.mousePosition.y + offsetY - transform.localPosition.y;

            // One scroll step happens per font.size pixels of movement, at most one step each way
            // per frame. With font.size 20, moving up 45 pixels steps at 20 and at 40; moving back
            // below 20 then steps once the other way. Scrolling only happens when there are more
            // lines than rows.
            if (msgList.Count > maxLine && currentY > temp + font.size)
            {
                temp += font.size;
                DragContent(true);
            }

            if (msgList.Count > maxLine && currentY < temp - font.size)
            {
                temp -= font.size;
                DragContent(false);
            }
        }
    }

    void DragContent(bool isUp)
    {
        // Dragging up lowers currentLine toward the newest lines and dragging down raises it,
        // never past the oldest full window of maxLine lines.
        if (isUp && currentLine > 0)
        {
            currentLine--;
        }
        else if (!isUp && currentLine < (msgList.Count - maxLine))
        {
            currentLine++;
        }

        // The window holds maxLine lines ending currentLine lines before the newest. With 30
        // lines, maxLine 10 and currentLine 5, it shows indices 15 to 24.
        int startId = msgList.Count - maxLine - currentLine;
        int endId = msgList.Count - currentLine;
        SetMsgItem(startId, endId);
    }

    public void InitContent(List<ContentData> list)
    {
        foreach (ContentData data in list)
        {
            SetMsgList(data);
        }

        // Only the newest maxLine lines get row objects; older lines are reached later by
        // rebinding these rows.
        if (msgList.Count > maxLine)
        {
            for (int i = msgList.Count - maxLine; i < msgList.Count; i++)
            {
                CreateMsgItem(msgList[i]);
            }
        }
        else
        {
            foreach (ContentData data in msgList)
            {
                CreateMsgItem(data);
            }
        }

        pMsgTb.Reposition();
    }

    public void AddContent(ContentData data)
    {
        int srcCount = msgList.Count;
        SetMsgList(data);

        // When scrolled back, the offset grows by the new line count so it still points at the
        // lines on screen; no row is rebound here.
        if (currentLine != 0)
        {
            currentLine += currentList.Count;
            if (currentLine > maxAllLine - maxLine)
            {
                currentLine = maxAllLine - maxLine;
            }
        }
        else
        {
            // When the new lines cross the row limit, rows are spawned until maxLine exist, and
            // each remaining line rebinds the newest window. With 8 stored lines, maxLine 10 and 4
            // new lines, two rows are spawned and the rest rebind indices 2 to 11.
            if (srcCount < maxLine && srcCount + currentList.Count > maxLine)
            {
                for (int i = 0; i < currentList.Count; i++)
                {
                    if (srcCount + i >= maxLine)
                    {
                        int startId = msgList.Count - maxLine;
                        int endId = msgList.Count;
                        SetMsgItem(startId, endId);
                    }
                    else
                    {
                        CreateMsgItem(currentList[i]);
                        pMsgTb.Reposition();
                    }
                }
            }
            else if (msgList.Count > maxLine)
            {
                int startId = msgList.Count - maxLine;
                int endId = msgList.Count;
                SetMsgItem(startId, endId);
            }
            else
            {
                CreateMsgItems(currentList);
            }
        }
    }

    private void SetMsgItem(int start, int end)
    {
        // Rebinds existing rows only. If fewer rows exist than the window needs, it does nothing,
        // because row i - start must exist.
        if (chatMsgItemList.Count < (end-start))
        {
            return;
        }

        for (int i = start; i < end; i++)
        {
            if (ChatDataManager.showUin)
            {
                chatMsgItemList[i - start].lblMsg.text = string.Format("({0})（{1}）{2}",
                                                                          msgList[i].uin, msgList[i].fpoten, msgList[i].str);
            }
            else
            {
                chatMsgItemList[i - start].lblMsg.text = msgList[i].str;
            }

            chatMsgItemList[i - start].actorName = msgList[i].name;
            chatMsgItemList[i - start].uin = msgList[i].uin;
            chatMsgItemList[i - start].type = msgType;
            chatMsgItemList[i - start].uiDrag = this;
            chatMsgItemList[i - start].fpoten = msgList[i].fpoten;
            chatMsgItemList[i - start].InitBase();
        }
    }

    void CreateMsgItems(List<ContentData> listData)
    {
        foreach (ContentData data in listData)
        {
            CreateMsgItem(data);
        }

        pMsgTb.Reposition();
    }

    void CreateMsgItem(ContentData data)
    {
        // Each row comes from the pool and is appended to chatMsgItemList, whose order SortMsg
        // hands to the table.
        Transform tempTransform = msgPool.Spawn(chatMsgItemTran);
            
        ChatMsgItem temp = tempTransform.GetComponent<ChatMsgItem>();

        if (ChatDataManager.showUin)
        {
            temp.lblMsg.text = string.Format("({0})({1}){2}", data.uin, data.fpoten, data.str);
        }
        else
        {
            temp.lblMsg.text = data.str;
        }

        temp.actorName = data.name;
        temp.uin = data.uin;
        temp.fpoten = data.fpoten;
        temp.uiDrag = this;
        temp.type = msgType;
        temp.InitBase();

        chatMsgItemList.Add(temp);
    }
    
    public void ClearMsg()
    {
        foreach (ChatMsgItem obj in chatMsgItemList)
        {
            msgPool.Despawn(obj.transform);
            msgList.Clear();
        }

        chatMsgItemList.Clear();

        currentList.Clear();
        currentLine = 0;
    }
}
