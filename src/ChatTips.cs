/*
 * Action popup for a name clicked in chat. GoDoSomething takes a ThingType value. Private puts the
 * name into an open chat dialog and selects private chat there. Friend and blacklist send the
 * matching request for uin. Every case then closes the popup.
 */
using UnityEngine;

public class ChatTips : UIBase
{
    public UILabel lblName;
    public uint uin = 0;

    private enum ThingType
    {
        Private = 0,
        Friend = 1,
        Enemey = 2,
    }

    private void GoDoSomething(int type)
    {

        if (type == (int)ThingType.Private)
        {
            // With no chat dialog open, the private action just closes the popup.
            if (ChatDataManager.Instance.chatDialogUI != null)
            {
                ChatDataManager.Instance.chatDialogUI.currentName.text = lblName.text;
                ChatDataManager.Instance.chatDialogUI.plist.selection = "私聊";
            }
        }
        else if (type == (int)ThingType.Friend)
        {
            FriendManager.Instance.ReqAddFriend(uin, null);
        }
        else if (type == (int)ThingType.Enemey)
        {
            FriendManager.Instance.ReqAddBlackList(uin);
          
        }

        Close();

    }
}
