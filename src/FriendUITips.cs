/*
 * ButtonsObj groups one button's states and collider. FriendUITips acts on friend: it can
 * blacklist, open a private chat or delete. Each action calls FriendManager with friend's data and
 * closes the tip, and blacklist and delete first disable their own button.
 */
using UnityEngine;

[System.Serializable]
public class ButtonsObj
{
    public GameObject press;
    public GameObject unpress;
    public BoxCollider boxCollider;
}

public class FriendUITips : UIBase
{
    public UILabel lbrole;
    public FriendInfo friend;
    public ButtonsObj[] buttons;

    // Use this for initialization
    void Start()
    {
        base.Start();
    }

    public void SetButtonEnable(FButtonType ntype , bool benable)
    {
        // The FButtonType value is used directly as the index, so the buttons array must follow
        // the enum's order.
        int index = (int)ntype;
        NGUITools.SetActive(buttons[index].press, benable);
        NGUITools.SetActive(buttons[index].unpress, !benable);
        buttons[index].boxCollider.enabled = benable;
     }

    public void OnAddBlack()
    {
        SetButtonEnable(FButtonType.F_ADDBLACK , false);
        FriendManager.Instance.ReqAddBlackList(friend.fuin);
        Close();
    }

    public void OnChart()
    {
        ChatDataManager.Instance.CreatePrivateChat(friend);
        FriendManager.Instance.Show(false);
        Close();
    }

    public void OnDeleteFriend()
    {
        SetButtonEnable(FButtonType.F_DELETE, false);
        FriendManager.Instance.ReqDeleteFriend(friend.fuin);
        Close();
    }

}
