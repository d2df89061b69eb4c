/*
 * A friend-request dialog that sends the name shown in its label to FriendManager and greys out
 * the button so the request is not sent twice.
 */
using UnityEngine;

public class AddFriendUI : UIBase{

          
    public UILabel lbname;
    public GameObject press;
    public GameObject unpress;
    public BoxCollider boxCollider;


    void Start () {
        base.Start();
    }
    void OnAdd()
    {
        // The button stays disabled after the request until some other code calls
        // SetButtonEnabel(true).
        SetButtonEnabel(false);
        string name = lbname.text;
        FriendManager.Instance.ReqAddFriend(0, name);
    }


    void OnQuit()
    {
        Close();
    }

    public void SetButtonEnabel(bool benable)
    {
        // The pressed and unpressed visuals are kept opposite, and the collider follows the
        // enabled state.
        NGUITools.SetActive(press, benable);
        NGUITools.SetActive(unpress, !benable);
        boxCollider.enabled = benable;
    }

}
