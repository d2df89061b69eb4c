/*
 * Popup for viewing and equipping currentSkillInfo on player. The caller sets the public fields,
 * then calls InitBase, which builds the description, copies the name, description and icon from
 * bar, and greys the equip button if a SkillDataManager request is pending. OnClickEquip calls
 * SetSkillItemBar, then either reports that the skill is already equipped or builds a 7-slot skill
 * array and sends it through skillPanelJs. Instance is set to whichever window ran Awake last.
 */
using System;
using System.Text;
using UnityEngine;

public class FrontWindows : UIBase
{
    public static FrontWindows Instance;
    public PlayerData player;
    public GameObject skillPanel;
    public SkillPanel skillPanelJs;
    public SkillInfo currentSkillInfo;
    public SkillItem skillItem;
    public SkillBar bar;
    // 装备按钮
    public UISlicedSprite btnBack;
    public Collider btnCol;
    public int index;

    /// <summary>
    /// Invoked without a null check, so it must be set before the equip button is clicked.
    /// </summary>
    public Action<int> SetSkillItemBar;

    void Awake()
    {
        Instance = this;
    }

    public void InitBase()
    {
        SetSkillDetail();
        InitSkillBar();
        if (SkillDataManager.Instance.isRequest == true)
        {
            SetGrayBtn();
        }
    }

    void SetSkillDetail()
    {
        StringBuilder skillDetail = new StringBuilder();
        // 1 means active, 2 means passive, and any other value gets the third label; IsExistSkill
        // and Equipment use the same split.
        if (1 == currentSkillInfo.initiativeOrPassive)
        {
            skillDetail.Append("[ffff00]主动技能[-]");
        }
        else if (2 == currentSkillInfo.initiativeOrPassive)
        {
            skillDetail.Append("[ffff00]被动技能[-]");
        }
        else
        {
            skillDetail.Append("[ffff00]无双技能[-]");
        }
        skillDetail.Append("\n\n冷却回合:");
        skillDetail.Append(currentSkillInfo.round);
        skillDetail.Append("回合");
        skillDetail.Append(currentSkillInfo.description);
        skillDetail.Append("\n");

        if (1 == currentSkillInfo.skillType)
        {
            skillDetail.Append("物理攻击");
        }
        else
        {
            skillDetail.Append("技能攻击");
        }
        // The attack multiplier is shown as a percentage, so 1.5 becomes "150%+" followed by
        // additionalDamage.
        skillDetail.Append(currentSkillInfo.multipleOfAttack * 100);
        skillDetail.Append("%+");
        skillDetail.Append(currentSkillInfo.additionalDamage);
        // Expects a child named "SkillDetail" that has a UILabel.
        GameObject skillDetailObj = transform.FindChild("SkillDetail").gameObject;
        skillDetailObj.GetComponent<UILabel>().text = skillDetail.ToString();

        // skillPanelJs is set only here, so InitBase must run before OnClickEquip.
        skillPanelJs = skillPanel.GetComponent<SkillPanel>();
    }

    // 初始化技能栏
    void InitSkillBar()
    {
        //技能栏
        SkillBar copySkillBar = transform.FindChild("SkillBar").GetComponent<SkillBar>();
        copySkillBar.lblDes.text = bar.lblDes.text;
        copySkillBar.lblName.text = bar.lblName.text;
        copySkillBar.txtIcon.material = bar.txtIcon.material;
    }

    void OnClickCancel()
    {
        Close();
    }
	
    void OnClickEquip()
    {
        // A previous equip request is still pending.
        if (SkillDataManager.Instance.isRequest == true)
        {
            // 此界面的请求未处理,重复点击忽略结果
            return;
        }
        SetSkillItemBar(index);
        if (IsExistSkill(currentSkillInfo.id, currentSkillInfo.initiativeOrPassive))
        {
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "技能已装备";
            Close();
        }
        else
        {
            int[] skillid = Equipment((InitiativeOrPassiveEnum)currentSkillInfo.initiativeOrPassive);
            if (skillid == null)
            {
                Close();
                return;
            }
            skillPanelJs.ReqSkillData(skillid, 3,player, currentSkillInfo.initiativeOrPassive,-1);
            // Greys the button so a second click cannot send again before the reply arrives.
            SetGrayBtn();
        }
    }

    void SetGrayBtn()
    {
        btnBack.spriteName = "ui_main_button_01_00";
        btnCol.enabled = false;
    }

    bool IsExistSkill(int skillId, int em)
    {
        int[] skillIds = null;
        // For any type other than 1 or 2, skillIds stays null and the check falls through to
        // limitSkill.
        if (em==1)
        {
            skillIds = player.activeSkills;
        }
        else if (em==2)
        {
            skillIds = player.passiveSkills;
        }
        if (skillIds != null)
        {
            foreach (int i in skillIds)
            {
                if (i == skillId)
                {
                    return true;
                }
            }
        }
        else
        {
            if(player.limitSkill==skillId){
				return true;
			}
        }
        return false;
    }

    bool IsFull(InitiativeOrPassiveEnum em)
    {
        if (em == InitiativeOrPassiveEnum.Initiative)
        {
            for (int i = 0; i < 3; i++)
            {
                // 0 marks an empty slot, and only the first three slots of each group are checked.
                if (player.activeSkills[i] == 0)
                {
                    return false;
                }
            }
        }
        else if (em == InitiativeOrPassiveEnum.Passive)
        {
            for (int i = 0; i < 3; i++)
            {
                if (player.passiveSkills[i] == 0)
                {
                    return false;
                }
            }
        }
        else
        {
            if (player.limitSkill == 0)
            {
                return false;
            }
        }
        return true;
    }

    int[] Equipment(InitiativeOrPassiveEnum em)
    {
        // Slot layout: 0–2 are active skills, 3–5 are passive skills, and 6 is limitSkill. Both
        // arrays need at least three entries.
        int[] skillIds = new int[7];
        //检测技能是否可以装备
        if (IsFull(em))
        {
            skillPanelJs.DisplayWarn("技能栏满！");
            return null;
        }
        Array.Copy(player.activeSkills, skillIds, 3);
        Array.Copy(player.passiveSkills, 0, skillIds, 3, 3);
        skillIds[6] = player.limitSkill;
        if (em == InitiativeOrPassiveEnum.Initiative)
        {
            // The new skill fills the first empty slot of its group. Active skills [5, 0, 7]
            // become [5, id, 7].
            for (int i = 0; i < 3; i++)
            {
                if (skillIds[i] == 0)
                {
                    skillIds[i] = currentSkillInfo.id;
                    break;
                }
            }
        }
        else if (em == InitiativeOrPassiveEnum.Passive)
        {
            for (int i = 3; i < 6; i++)
            {
                if (skillIds[i] == 0)
                {
                    skillIds[i] = currentSkillInfo.id;
                    break;
                }
            }
        }
        else
        {
            if (skillIds[6] == 0)
            {
                skillIds[6] = currentSkillInfo.id;
            }
        }
        return skillIds;
    }
}
