/*
 * One message row in the chat drag list. InitBase enables and centers the row collider, then calls
 * SetCommonView. SetCommonView enables a separate name collider, sized to the printed prefix text,
 * only for named messages from another player with a positive uin. Clicking the name opens
 * ChatTips and stores that player as the private-chat target. Press and release events go to
 * uiDrag so the list still scrolls when a drag starts on a row.
 */
using UnityEngine;

public class ChatMsgItem : MonoBehaviour 
{
    public BoxCollider namecol;
    public UIButtonIntProxy btnMsg;
    public UILabel  lblMsg;
    public string   actorName;
    public UIDragContent uiDrag;
    public int type;
    public float fpoten;
    public int uin = 1;

    public void InitBase()
    {
        BoxCollider sele = (BoxCollider)transform.collider;
        sele.enabled = true;

        // The collider is centered half a line width right and half a font size down, at z -2.
        sele.center = new Vector3(lblMsg.lineWidth / 2, -lblMsg.font.size / 2, -2);

        SetCommonView((MsgType)type);
    }

    void SetCommonView(MsgType chatType )
    {
        if (uin > 0)
        {
            // The player's own messages and rows with an empty name get no clickable name.
            if (actorName != string.Empty && uin != LoginSystem.uin)
            {
                string tipmsg = string.Empty;

                if (chatType == MsgType.Normal || chatType == MsgType.Alliance)
                {
                    tipmsg = string.Format("【世界】{0}", actorName);
                }
                else if (chatType == MsgType.Private)
                {
                    tipmsg = string.Format("【私聊】你对{0}说", actorName);
                }

                namecol.enabled = true;
                Vector2 nameSize = lblMsg.font.CalculatePrintedSize(tipmsg, true, UIFont.SymbolStyle.None);
                // Printed size times font size, rounded up: 6.25 * 20 = 125 gives width 125 and
                // center x 62. The name collider sits at z -4, in front of the row collider's -2.
                int width = (int)System.Math.Ceiling(System.Convert.ToDecimal(nameSize.x * lblMsg.font.size));
                namecol.center = new Vector3(width / 2, -lblMsg.font.size / 2, -4);
                namecol.size = new Vector3(width, (float)lblMsg.font.size, 1);
               
            }
            else
            {
                namecol.enabled = false;
            }
        }
        else
        {
            namecol.enabled = false;
        }
    }

    void SetPrivate()
    {

    }

    void SetSys()
    {
        namecol.enabled = false;
    }

    void OnClickName()
    {
        ChatTips tips = UIBase.CreateUI<ChatTips>("Prefabs/UI/ChatTips");
        tips.lblName.text = actorName;
        tips.uin = (uint)uin;

        ChatData priData = new ChatData();
        priData.uin = uin;
        priData.name = actorName;
        priData.fpoten = fpoten;

        // With privateData set, ChatDialogUI.OnSubmit no longer refuses private messages.
        ChatDataManager.Instance.privateData = priData;
    }

    void OnClickContent()
    {
    }

    void OnPressContent()
    {
        uiDrag.OnPressObject();
    }

    void OnRelease()
    {
        uiDrag.OnRelease();
    }

    void OnPressName()
    {
        uiDrag.OnPressObject();
    }

    void OnReleaseName()
    {
        uiDrag.OnRelease();
    }
}
