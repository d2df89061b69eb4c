/*
 * Two-tab recharge reward window. One tab lists first-charge rewards and the other lists equipment
 * rewards for the player's career, both built from chargeData. Start builds both lists, shows tab
 * 0 and sets the tab badges, and OnButtonClick switches tabs afterwards. The status fields
 * firstcharge and chargereward, each 0, 1 or 2, decide which of a pair of buttons is visible and
 * whether it is clickable. The collect handlers grey out their button and then call delegates the
 * owner must supply. OnCharge opens the payment screen through the World object.
 */
using UnityEngine;
using System.Text;

/// <summary>
/// One button: pressed and unpressed art, the collider that takes clicks, and a parent object that
/// shows or hides the whole button.
/// </summary>
[System.Serializable]
public class ChargeButton
{
    public GameObject press;
    public GameObject unpress;
    public BoxCollider collider;
    public GameObject parenet;
}

public class ChargePanel : UIBase
{
    /// <summary>
    /// One slot per first-charge config entry, filled in the config's enumeration order; more
    /// entries than slots throws.
    /// </summary>
    public Transform[] firstChargeNodes;
    /// <summary>
    /// One slot per equipment good id, matched by position in the career's goodId array.
    /// </summary>
    public Transform[] equipmemtNodes;

    public UITable firstChargeTable;
    public GameObject itemObj;

    public GameObject firstChargeFrmae;
    public GameObject equipmentFrame;

    public GameObject hligth0;
    public GameObject hlight1;
    public GameObject bflag0;
    public GameObject bflag1;
    /// <summary>
    /// Indices 0 and 2 are the buttons that OnCollect and OnEquipMentCollect grey out; 1 and 3 are
    /// the alternates shown when the matching status is 0.
    /// </summary>
    public ChargeButton[] buttons;

    public ChargeData chargeData;

    /// <summary>
    /// Current tab id; it starts at 0 to match the SetCurUI(0) call in Start.
    /// </summary>
    public int curId = 0;


    #region 父类函数
    /// <summary>
    /// chargeData must be filled before Start, because InitUI and SetTabButton read it right away.
    /// </summary>
    void Start()
    {
        base.Start();

        InitUI();
       
        SetCurUI(0);

        SetTabButton();
    }

    public delegate void OnChargeEvent();
    public delegate void OnCollectEvent();
    public delegate void OnEquipMentCollectEvent();

    /// <summary>
    /// These are invoked with no null check, so the owner must assign them before the buttons can
    /// be clicked.
    /// </summary>
    public OnChargeEvent Charge;
    public OnCollectEvent Collect;
    public OnEquipMentCollectEvent EquipMent;
    #endregion

    #region 首次充值奖励ui
    void SetFirstChargeUI()
    {
        int index = 0;

        // Each config entry takes the next node: the first entry goes to firstChargeNodes[0], the
        // second to [1], and so on.
        foreach (var item in chargeData.firstCollectCfg)
        {
            FirstCharge firstCharge = item.Value;

            Goods goodsCfg = chargeData.goodsCfg[firstCharge.goodId];

            StringBuilder nameStr = new StringBuilder();
            GameObject itemObj1 = GameObject.Instantiate(itemObj) as GameObject;
            Transform itemTf = itemObj1.transform;

            ItemBar itemBar = itemTf.GetComponent<ItemBar>();

            int quality = goodsCfg.quality;
            string name = goodsCfg.name;
            string icon = goodsCfg.icon;

            SetUITexIcon(itemBar.txtIcon, icon);

            itemBar.num.text = firstCharge.num.ToString();


            itemBar.back.color = QualityColor.GetEquipColor((QualityItem)quality);
            // The name is prefixed with the quality's color code and ended with NGUI's [-] tag,
            // which restores the previous color after the name.
            nameStr.Append(QualityColor.colors[quality]);
            nameStr.Append(name);
            nameStr.Append("[-]");

            itemBar.itemname.text = nameStr.ToString();

            // First-charge items hide the lock icon and show a count; equipment items show the
            // lock and hide the count.
            NGUITools.SetActive(itemBar.iconLock.gameObject, false);

            UnGfx.Attach(firstChargeNodes[index].transform, itemTf);

            index++;
        }

        SetFirstChargeButtonEnable();
    }

    void SetEquipmentUI()
    {

        OrangeCharge goodIds = null;

        // Only rewards for chargeData.careerId are listed; with no entry for that career no items
        // are built, but the buttons are still updated.
        if(chargeData.equipmentChargeCfg.TryGetValue(chargeData.careerId, out goodIds))
        {
            int[] goodArray = goodIds.goodId;
            for (int i = 0; i < goodArray.Length; i++)
            {
                Goods goodsCfg = chargeData.goodsCfg[goodArray[i]];

                StringBuilder nameStr = new StringBuilder();
                GameObject itemObj1 = GameObject.Instantiate(itemObj) as GameObject;
                Transform itemTf = itemObj1.transform;

                ItemBar itemBar = itemTf.GetComponent<ItemBar>();

                int quality = goodsCfg.quality;
                string name = goodsCfg.name;
                string icon = goodsCfg.icon;

                SetUITexIcon(itemBar.txtIcon, icon);


                itemBar.back.color = QualityColor.GetEquipColor((QualityItem)quality);
                nameStr.Append(QualityColor.colors[quality]);
                nameStr.Append(name);
                nameStr.Append("[-]");

                itemBar.itemname.text = nameStr.ToString();

                NGUITools.SetActive(itemBar.iconLock.gameObject, true);
                NGUITools.SetActive(itemBar.num.gameObject, false);

               

                UnGfx.Attach(equipmemtNodes[i].transform, itemTf);
            }
        }

        SetEquipMentChargeButtonEnable();
    }
    void InitUI()
    {
        SetFirstChargeUI();

        SetEquipmentUI();
    }
    #endregion

    #region tabButton
    public void SetTabButton()
    {
        // Each tab's badge shows only when that tab's status is 2.
        NGUITools.SetActive(bflag0, chargeData.firstcharge == 2);
        NGUITools.SetActive(bflag1, chargeData.chargereward == 2);
    }
    #endregion

    #region 界面切换
    void SetCurUI(int id)
    {
        // The id is used as an ActiveType value; an id matching neither case leaves the frames as
        // they are.
        ActiveType type = (ActiveType)(id);

        switch ((ActiveType)type)
        {
            case ActiveType.A_FIRSTCHARGE:
                {
                    NGUITools.SetActive(firstChargeFrmae, true);
                    NGUITools.SetActive(equipmentFrame, false);
                    NGUITools.SetActive(hligth0, true);
                    NGUITools.SetActive(hlight1, false);
                }
                break;
            case ActiveType.A_EQUIPMENTCHARGE:
                {
                    NGUITools.SetActive(firstChargeFrmae, false);
                    NGUITools.SetActive(equipmentFrame, true);
                    NGUITools.SetActive(hligth0, false);
                    NGUITools.SetActive(hlight1, true);
                }
                break;
        }
    }

    void OnButtonClick(int id)
    {
        // Clicking the tab already shown does nothing.
        if(id == curId)
        {
            return;
        }

        SetCurUI(id);
        curId = id;
      
    }
    #endregion

    #region 奖励领取
    void OnCollect()
    {
        // The button is greyed out before the request so a second click cannot fire it again.
        SetButtonEnable(0, false);

        Collect();
    }

    void OnCharge()
    {
        // This needs an object tagged World with a World component; the selected role id is passed
        // as text.
        GameObject worldObj = GameObject.FindGameObjectWithTag("World");
        World rankRW = worldObj.GetComponent<World>();

        string roleid = LoginSystem.Instance.selectedId.ToString();
      
        rankRW.ShowApplePayUI(roleid);
    }

    void OnEquipMentCollect()
    {
        SetButtonEnable(2, false);

        EquipMent();
    }
    #endregion

    #region 按钮状态
    /// <summary>
    /// bshow true shows the press art and accepts clicks; false shows the unpress art and blocks
    /// them.
    /// </summary>
    public void SetButtonEnable(int id, bool bshow)
    {
        NGUITools.SetActive(buttons[id].press, bshow);
        NGUITools.SetActive(buttons[id].unpress,!bshow);

        buttons[id].collider.enabled = bshow;

    }

    public void SetEquipMentChargeButtonEnable()
    {
        // Status 0 hides button 2 and shows button 3 active; 1 hides 3 and shows 2 active; 2 shows
        // 2 greyed and unclickable; any other value changes nothing.
        if(chargeData.chargereward == 0)
        {
            NGUITools.SetActive(buttons[2].parenet, false);
            NGUITools.SetActive(buttons[3].parenet, true);

            NGUITools.SetActive(buttons[3].press, true);
            NGUITools.SetActive(buttons[3].unpress, false);
            buttons[3].collider.enabled = true;

        }
        else if(chargeData.chargereward == 1)
        {
            NGUITools.SetActive(buttons[3].parenet, false);
            NGUITools.SetActive(buttons[2].parenet, true);

            NGUITools.SetActive(buttons[2].press, true);
            NGUITools.SetActive(buttons[2].unpress, false);
            buttons[2].collider.enabled = true;
        }
        else if (chargeData.chargereward == 2)
        {
            NGUITools.SetActive(buttons[3].parenet, false);
            NGUITools.SetActive(buttons[2].parenet, true);

            NGUITools.SetActive(buttons[2].press, false);
            NGUITools.SetActive(buttons[2].unpress, true);
            buttons[2].collider.enabled = false;
        }
    }

    public void SetFirstChargeButtonEnable()
    {
        // Same mapping for the first-charge pair: 0 shows button 1 active, 1 shows button 0
        // active, 2 shows button 0 greyed.
        if(chargeData.firstcharge == 0)
        {
            NGUITools.SetActive(buttons[0].parenet, false);
            NGUITools.SetActive(buttons[1].parenet, true);

            NGUITools.SetActive(buttons[1].press, true);
            NGUITools.SetActive(buttons[1].unpress, false);
            buttons[1].collider.enabled = true;
        }
        else if(chargeData.firstcharge == 1)
        {
            NGUITools.SetActive(buttons[1].parenet, false);
            NGUITools.SetActive(buttons[0].parenet, true);
            
            NGUITools.SetActive(buttons[0].press, true);
            NGUITools.SetActive(buttons[0].unpress, false);
            buttons[0].collider.enabled = true;
        }
        else if(chargeData.firstcharge == 2)
        {
            NGUITools.SetActive(buttons[1].parenet, false);
            NGUITools.SetActive(buttons[0].parenet, true);

            NGUITools.SetActive(buttons[0].press, false);
            NGUITools.SetActive(buttons[0].unpress, true);
            buttons[0].collider.enabled = false;
        }
    }

    #endregion

}
