/*
 * Tip panel about one player. SetUI fills in combat power, level, a nation-coloured name and an
 * icon looked up in data.resTable by info.res. OnSaveFriend asks FriendManager to save fuin only
 * when data.canSave is true. The caller sets data and fuin first.
 */
using UnityEngine;
using System.Text;

public class FriendOwnerTip : UIBase
{
    public UITexture playerIcon;
    public UILabel lbcf;
    public UILabel lblv;
    public UILabel lbname;
    public GameObject press;
    public GameObject unpress;
    public BoxCollider boxcollider;

    public FriendData data;
    public uint fuin;

 

    // Use this for initialization
    void Start()
    {
        base.Start();
    }

    public void SetUI(FriendInfo info)
    {
        // A null info leaves the panel unchanged.
        if (info == null) return;

        StringBuilder pname = new StringBuilder();

        lbcf.text = info.battle.ToString();
        lblv.text = info.level.ToString();

        pname.Append(QualityColor.nationColor[info.nation]);
        pname.Append(info.fname);
        pname.Append("[-]");

        lbname.text = pname.ToString();

        string name = data.resTable[info.res].icon;
        SetUITexIcon(playerIcon, name);
    }

    /// <summary>
    /// Enabled shows the pressed state and turns the collider on; disabled does the opposite.
    /// </summary>
    public void SetButtonEnable(bool bshow)
    {
        NGUITools.SetActive(press, bshow);
        NGUITools.SetActive(unpress, !bshow);
        boxcollider.enabled = bshow;
    }

    public void OnSaveFriend()
    {
        if (data.canSave == true)
        {
            Close();
            SetButtonEnable(false);
            FriendManager.Instance.ReqSaveFriend(fuin);
        }
    }
}
