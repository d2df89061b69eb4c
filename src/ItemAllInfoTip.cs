/*
 * Item tip for items used on a chosen hero: it builds the colored info text and picks the heroes
 * the item may target by career. The player can switch the target through a PlayerSelectPanel,
 * whose choice comes back through ItemManager.OnPlayerSelectOver. OK uses up to itemNum of the
 * item on curPlayerId, and selling caps the count the same way. The subscription is removed in
 * OnDestroy.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ItemAllInfoTip : ItemTips
{
    public UILabel lableNum;
    
    public UILabel playerName;

    /// <summary>
    /// 0 allows any career; other values are compared with each player's careerType as an int.
    /// </summary>
    public int careerId;

    private int curPlayerId;


    private PlayerSelectPanel selectUI;

    /// <summary>
    /// Upper limit for the count used or sold.
    /// </summary>
    public int itemNum = 1;
    private List<PlayerData> curPlayerList = new List<PlayerData>();

    public override void InitUI(bool use)
    {
        if (null == item)
            return;

        // Drop any earlier subscription so InitUI never adds the handler twice.
        ItemManager.Instance.OnPlayerSelectOver -= SetSelectPlayerName;
        ItemManager.Instance.OnPlayerSelectOver += SetSelectPlayerName;
        string career = ActorManager.Instance.GetCareerName((CareerType)careerId);

        string bindmessge = item.isBind == true ? "已绑定" : "未绑定";
        StringBuilder infobuilder = new StringBuilder();

        // Each line is wrapped in NGUI color markup and closed with [-].
        infobuilder.Append("[ff0000]");
        infobuilder.Append(item.name);
        infobuilder.Append("[-]\n");

        infobuilder.Append("[00fa00]");
        infobuilder.Append(bindmessge);
        infobuilder.Append("[-]\n");

        infobuilder.Append("[ff0000]");
        infobuilder.Append(item.description);
        infobuilder.Append("[-]\n");
        infobuilder.Append("[0000ff]职业:");
        infobuilder.Append(career);
        infobuilder.Append("[-]");

        lableTips.text = infobuilder.ToString();

        SetUITexIcon(icon, item.icon);
        NGUITools.SetActive(bindObj, item.isBind);
        // SetCurRole overwrites this from whether any target exists.
        bUse = use;

        SetCurRole(careerId);
    }
    private void SetCurRole(int cId)
    {
        curPlayerList.Clear();

        int goodId = item.goodId;
        //cId == 0 行会 称号。
        if (cId == 0)
        {
            // Example: goodId 4011 with career 0 offers every hero except the main player.
            if (goodId >= 4010 && goodId <= 4013)//仅全体经验书,不能主角使用。
            {
                int mainId = ActorManager.Instance.GetMainPlayerId();
                curPlayerList = ActorManager.Instance.playerList.FindAll(p => p.id != mainId);
            }
            else
            {
                // A copy of the live player list, so clearing it leaves the roster intact.
                curPlayerList = new List<PlayerData>(ActorManager.Instance.playerList);
            }
        }
        else
        {
            foreach (PlayerData pdata in ActorManager.Instance.playerList)
            {
                int pId = (int)pdata.careerType;
                if (pId == cId)
                {
                    curPlayerList.Add(pdata); 
                }
            }
        }

        // With no eligible hero, use is disabled and the node is shown as unavailable; otherwise
        // the first candidate is the default target.
        bUse = (curPlayerList.Count == 0) ? false : true;

        if (bUse)
        {
            playerName.text = curPlayerList[0].actorName;
            curPlayerId = curPlayerList[0].id;
            SetEnableNode(true);
        }
        else
        {
            SetEnableNode(false);
        }
    }

    private void OnAddNum()
    {
        lableNum.text = itemNum.ToString();
    }

    private void OnPlayerSelect()
    {
        // With zero or one candidate there is nothing to choose, so no panel opens.
        if (curPlayerList.Count == 0 || curPlayerList.Count == 1)
            return;

        PlayerSelectPanel ui = UIBase.CreateUI<PlayerSelectPanel>("Prefabs/UI/PlayerSelectPanel");
        ui.SetPlayer(curPlayerList);
        selectUI = ui;
    }

    private void OnOk()
    {
        if (bUse)
        {
            int use = int.Parse(lableNum.text);
            if (use > 0)
            {
                // Example: 5 in the label with itemNum 3 uses 3; the tip closes in every case.
                use = (use < itemNum) ? use : itemNum;
                ItemManager.Instance.UseItem(item.uId, use, curPlayerId);
            }
        }

        Close();
    }

    private void OnSold()
    {
        int sold = int.Parse(lableNum.text);
        // Capped at itemNum like in OnOk.
        sold = (sold < itemNum) ? sold : itemNum;
        Sold(sold);
    }

    private void OnCancel()
    {
        Close();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (ItemManager.Instance != null)
            ItemManager.Instance.OnPlayerSelectOver -= SetSelectPlayerName;
    }

    private void SetSelectPlayerName(int pId)
    {
        // The id is stored even when it is not in curPlayerList; the name label only changes for a
        // listed hero.
        curPlayerId = pId;
        PlayerData hero = curPlayerList.Find(p => p.id == pId);
        if (hero != null)
        {
            playerName.text = hero.actorName;
        }
    }

    public void CloseSelectUI()
    {
        if(selectUI)
            selectUI.Close();
    }
}
