using System.Collections;
using UnityEngine;

/// <summary>
/// Asks to confirm a payment: the price text next to the currency icon, OK/Cancel, and a "do not
/// ask again" checkbox read back through ischecked. Used like MessageBox: yield DoModel, then read
/// status.
/// </summary>
public class CostTips : UIBase
{
    private const string coinIcon = "ui_common_icon_tongqian";
    private const string goldIcon = "ui_common_icon_jinbi";

    public UILabel text;
    public UISprite icon;
    public UICheckbox checkbox;

    public MsgBoxClick status = MsgBoxClick.None;

    private FbEvent fbEvent = new FbEvent();
    // the checkbox state when the tip was answered, kept for callers that read it after closing
    private bool checkedOnClose;

    public string Text
    {
        get { return text.text; }
        set { text.text = value; }
    }

    public bool ischecked
    {
        get { return beClose ? checkedOnClose : checkbox != null && checkbox.isChecked; }
    }

    public static CostTips Create()
    {
        CostTips t = UIBase.CreateUI<CostTips>("Prefabs/UI/CostTips");
        t.beMaskWin = true;
        return t;
    }

    public void SetIcon(MoneyType type)
    {
        icon.spriteName = type == MoneyType.gold ? goldIcon : coinIcon;
    }

    /// <summary>
    /// Lasts until a button is pressed or the tip is closed.
    /// </summary>
    public IEnumerator DoModel()
    {
        yield return fbEvent;
    }

    void OnOk()
    {
        status = MsgBoxClick.Ok;
        Close();
    }

    void OnCancel()
    {
        status = MsgBoxClick.Cancel;
        Close();
    }

    public override void Close()
    {
        if (!beClose)
        {
            if (status == MsgBoxClick.None)
            {
                status = MsgBoxClick.BothClose;
            }
            checkedOnClose = checkbox != null && checkbox.isChecked;
            fbEvent.Set();
            base.Close();
        }
    }
}
