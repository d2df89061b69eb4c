/*
 * Popup for one blacklisted player. OnDeleteBlack greys out its own button, requests removal of
 * fuin from the blacklist and closes.
 */
using UnityEngine;

public class BlacklistTips : UIBase
{
    public UILabel roleName;
    public uint fuin = 0;
    public GameObject press;
    public GameObject unpress;
    public BoxCollider boxCollider;

	void Start () 
    {
        base.Start();
	}

    public void OnDeleteBlack()
    {
        SetDeleteButton(false);
        FriendManager.Instance.ReqDeleteBlacklist(fuin);
        Close();
    }

    /// <summary>
    /// true shows the press art and enables clicks; false shows the unpress art and blocks them.
    /// </summary>
    public void SetDeleteButton(bool enable)
    {
        NGUITools.SetActive(press, enable);
        NGUITools.SetActive(unpress, !enable);
        boxCollider.enabled = enable;
    }
}
