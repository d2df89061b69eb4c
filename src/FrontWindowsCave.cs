/*
 * Upgrade dialog for the next level of an acupoint. InitBase gets nextAcupuncture for index,
 * Validate sets the flags that block the upgrade, SetUpgradeButton enables or greys the button,
 * and SetDes builds the coloured description. Validate only sets flags to true and never clears
 * them, so each flag keeps the value from the first call that set it. Confirming asks
 * acupunctureItem to upgrade and adds any force bonus to currentPlayer locally.
 */
using System.Text;
using UnityEngine;

public class FrontWindowsCave : UIBase {
    public UILabel lblCaveDes;
    public UIButtonMessage upgradeButton;
    public UIButtonOffset upgradeOffset;
    public UILabel upgradeLabel;
    public int index;
    public AcupunctureItem acupunctureItem;
    public PlayerData currentPlayer;

    private Acupuncture nextAcupuncture;
    private bool lackLevel;
    private bool lackPractice;
    private bool isMost;
    private bool lackBase;

    public void InitBase()
    {
        //获得下一阶
        nextAcupuncture = acupunctureItem.GetNextAcupuncture(index);
        Validate();
        SetUpgradeButton();
        SetDes();
    }

    public void Validate()
    {
        if (currentPlayer.level < nextAcupuncture.acLevel)
        {
            lackLevel = true;
        }
        if (currentPlayer.exercise < nextAcupuncture.practice)
        {
            lackPractice = true;
        }
        if (acupunctureItem.IsMostLevel(index))
        {
            isMost = true;
        }
        // The next level may be at most one above the player's opened cave. With cave 3, id 4 is
        // allowed and id 5 sets lackBase.
        if ((nextAcupuncture.id - currentPlayer.cave)>1)
        {
            lackBase = true;
        }
    }

    private void SetUpgradeButton()
    {
        Color color;
        bool enable;
        // Any one blocking flag greys the button and disables it.
        if (isMost || lackLevel || lackPractice || lackBase)
        {
            color = new Color(0.5f, 0.5f, 0.5f);
            enable = false;
        }
        else
        {
            color = new Color(1f, 1f, 1f);
            enable = true;
        }

        // Turning off the message and offset components stops both the click and the press
        // animation.
        upgradeButton.enabled = enable;
        upgradeOffset.enabled = enable;
        upgradeLabel.color = color;
    }

    private void SetDes()
    {
        StringBuilder caveDes = new StringBuilder();
        string lackLevelStr = string.Empty;
        string lackPracticeStr = string.Empty;

        // Unmet requirements are shown in red and met ones in green.
        if (lackLevel == true)
        {
            lackLevelStr = "[ff0000]";
        }
        else
        {
            lackLevelStr = "[00ff00]";
        }
        if (lackPractice == true)
        {
            lackPracticeStr = "[ff0000]";
        }
        else
        {
            lackPracticeStr = "[00ff00]";
        }

        caveDes.Append("[ffff00]");
        caveDes.Append(nextAcupuncture.acName);
        caveDes.Append("\n[-]");
        caveDes.Append(lackLevelStr);
        caveDes.Append("需求等级：" + nextAcupuncture.acLevel + "级\n[-][ffff00]");

        int num = acupunctureItem.GetSchedule(index);//获得冲穴进度

        // Progress is shown out of 3.
        caveDes.Append(string.Format("[-]冲穴进度：{0}/3", num));

        // At the top level the cost and bonus lines are replaced by a top-level notice.
        if (isMost)
        {
            caveDes.Append("\n已经最高层");
        }
        else
        {
            caveDes.Append(lackPracticeStr);
            caveDes.Append("\n消耗技能修炼值：" + nextAcupuncture.practice);
            caveDes.Append("[-]");

            if (nextAcupuncture.bookUp)
            {
                caveDes.Append("\n技能书装备位+" + nextAcupuncture.book);
                caveDes.Append("[-]");
            }

            if (nextAcupuncture.forceUp)
            {
                caveDes.Append("\n武力上限+" + nextAcupuncture.force);
                caveDes.Append("[-]");
            }

            if (lackBase)
            {
                caveDes.Append("\n[ff0000]需要先开通低级穴位[-]");
            }
        }
        lblCaveDes.text = caveDes.ToString();
    }

    void ClickCaveUpgrade()
    {
        // While a request is pending, the dialog closes without upgrading.
        if (SkillDataManager.Instance.isRequest == true)
        {
            Close();
            return;
        }
        acupunctureItem.UpgradeCave(index);

        // The force bonus is added to the local player straight after UpgradeCave is called.
        if (nextAcupuncture.forceUp)
        {
            currentPlayer.force += nextAcupuncture.force;
        }
        Close();
    }

    public void ClickCancel()
    {
        Close();
    }
}
