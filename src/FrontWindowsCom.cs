/*
 * Shows a popup for one skill book, with the detail text, the book name and an action button whose
 * label depends on isEquip. The caller sets currentBook, index and isEquip and assigns OnEquipBook
 * or OnTackOffBook before InitBase runs. A click on the button raises the matching delegate with
 * index and then grays the button out. While SkillDataManager reports a pending request, the
 * button is grayed at setup and clicks are ignored.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class FrontWindowsCom : UIBase {
    public delegate void EquipBookHandle(int n);
    public EquipBookHandle OnEquipBook;

    public delegate void TackOffBookHandle(int n);
    public TackOffBookHandle OnTackOffBook;

    public static FrontWindowsCom Instance;
    public UILabel bookInfo;
    public UILabel detail;
    public UILabel equip;

    public SkillBookInfo currentBook;
    public PlayerData currentPlayer;
    public SkillPanel skillPanel;
    public int index;
    public bool isEquip;

    public UISlicedSprite btnBack;
    public Collider btnCol;

    public void InitBase() {
        detail.text = SkillBookManager.GetSkillDetail(currentBook, false, false);
        SetbookInfo();
        if (isEquip) {
            equip.text = "装备";
        } else {
            equip.text = "拆卸";
        }
        // Graying here disables the collider, so clicks from a freshly opened popup cannot reach
        // OnClickForget while a request is pending.
        if (SkillDataManager.Instance.isRequest) {
            SetGrayBtn();
        }
    }

    void SetbookInfo() {
        bookInfo.text = currentBook.skillBookName;
    }

    /// <summary>
    /// Builds the detail text locally rather than through SkillBookManager. It adds a career line
    /// chosen by requirements (values 1 to 4; any other value adds no line), then the force cost,
    /// then the name and level. After that it adds either the linked skill's data when skillId is
    /// positive, or one line per stat bonus.
    /// </summary>
    void SetSkillDetail()
    {
        StringBuilder sb = new StringBuilder();
        switch (currentBook.requirements)
        {
            case 1:
                sb.Append("职业：[AEEEEE]斗[-]\n");
                break;
            case 2:
                sb.Append("职业：[AEEEEE]尉[-]\n");
                break;
            case 3:
                sb.Append("职业：[AEEEEE]策[-]\n");
                break;
            case 4:
                sb.Append("职业：[AEEEEE]全部[-]\n");
                break;
            default:
                break;
        }
        sb.Append("消耗武力：[00ff00]" + currentBook.needForce.ToString() + "[-]\n");
        sb.Append(currentBook.skillBookName + " [00ff00]" + currentBook.level.ToString() + "级[-]\n");
        if (currentBook.skillId > 0)
        {
            SkillInfo temp = SkillManager.GetSkillInfo(currentBook.skillId);
            if (temp.initiativeOrPassive == 1)
                sb.Append("[eeaa55]主动技能[-]");
            else if (temp.initiativeOrPassive == 2)
                sb.Append("[eeaa55]被动技能[-]");
            else
                sb.Append("[eeaa55]无双技能[-]");
            sb.Append("\n冷却回合:");
            sb.Append(temp.round);
            sb.Append("回合");
            sb.Append("\n");
            sb.Append(temp.description);
            sb.Append("\n");
            sb.Append("技能攻击");
            // multipleOfAttack is a fraction shown as a percentage: 1.5 becomes 150, followed by
            // "%+" and the flat additionalDamage.
            sb.Append(temp.multipleOfAttack * 100f);
            sb.Append("%+");
            sb.Append(temp.additionalDamage);
        }
        else
        {
            for (int i = 0; i < currentBook.fEffect.Length; i++) {
                // fValue and fEffect are read in parallel by index, and each fEffect value is
                // itself an index into ActorProperty.propertyName.
                sb.Append(string.Format("+{0} {1}\n", currentBook.fValue[i], ActorProperty.propertyName[currentBook.fEffect[i]]));
            }
            // Drops the newline appended after the last bonus line.
            sb.Remove(sb.Length - 1, 1);
        }
        detail.text = sb.ToString();
    }

    void SetGrayBtn() {
        btnBack.spriteName = "ui_main_button_01_00";
        btnCol.enabled = false;
    }

    void OnClickForget() {
        if (SkillDataManager.Instance.isRequest) {
            return;
        }
        if (isEquip) {
            // The popup does not change the book itself. It only reports index to the subscriber,
            // so the delegate has to be assigned before a click.
            OnEquipBook(index);
        } else {
            OnTackOffBook(index);
        }
        // Graying after the call disables the collider, so the same popup cannot raise the event a
        // second time.
        SetGrayBtn();
    }

    void OnClickCancel() {
        Close();
    }

}
