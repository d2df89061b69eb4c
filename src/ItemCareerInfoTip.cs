/*
 * Shows the tip for a skill book item and lets the player pick which character uses it. InitUI
 * builds the description and price text, then SetCurRole gathers the characters allowed to use the
 * book into curPlayerList and picks the first as the default target. OnPlayerSelect opens a
 * PlayerSelectPanel when there is more than one candidate. The choice comes back through the
 * ItemManager OnPlayerSelectOver event to SetSelectPlayerName. OnOk uses the book on curPlayerId,
 * and OnDestroy removes the event subscription.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class ItemCareerInfoTip : ItemTips
{
    /// <summary>
    /// Career filter set by the caller before InitUI; 0 accepts characters of every career.
    /// </summary>
    public int careerId;
    public UILabel playerName;
    /// <summary>
    /// Target of OnOk; holds the first candidate until the selection callback replaces it.
    /// </summary>
    private int curPlayerId;
    //角色列表
    private List<PlayerData> curPlayerList = new List<PlayerData>();
    private PlayerSelectPanel selectUI;
    
    public override void InitUI(bool use)
    {
        if (item == null)
        {
            return;
        }
		// Any earlier subscription is removed first, so when the pop-up is reused
		// SetSelectPlayerName runs only once.
		ItemManager.Instance.OnPlayerSelectOver-=new OnPlayerSelectOver(SetSelectPlayerName);
		ItemManager.Instance.OnPlayerSelectOver+=new OnPlayerSelectOver(SetSelectPlayerName);
        // item must be a SkillBookItemWrap here; the cast throws for any other item type.
        var skillbook=(SkillBookItemWrap)item;
        var book=SkillBookManager.GetSkillBook(skillbook.bookid);
        string desc=SkillBookManager.GetSkillDetail(book,item.isBind,true);
        StringBuilder s = new StringBuilder();
        s.Append(desc); 
        s.Append("\n售价:");
        s.Append(item.price.ToString());
        s.Append("银币");
        lableTips.text = s.ToString();
        SetUITexIcon(icon, item.icon);
        NGUITools.SetActive(bindObj, item.isBind);
        // The use argument is not applied here; bUse is decided instead by whether SetCurRole
        // finds any candidate.
        SetCurRole(careerId);
    }

    //设置技能书可使用的角色
    private void SetCurRole(int careerid)
    {
        // Cleared first because the same pop-up is reused for different books.
        curPlayerList.Clear();
        SkillBookItemWrap sk = (SkillBookItemWrap)item;
        //全部职业
        if (careerid == 0)
        {
            foreach (var p in ActorManager.Instance.playerList)
            {
                if (ItemManager.Instance.CanUseSkillBook(sk.bookid, p.id))
                {
                    curPlayerList.Add(p);
                }
            } 
        }
        else
        {
            foreach (var p in ActorManager.Instance.playerList)
            {
                int career = (int)p.careerType;
                if (career == careerid)
                {
                    if (ItemManager.Instance.CanUseSkillBook(sk.bookid, p.id))
                    {
                        curPlayerList.Add(p);
                    }
                }
            }
        }
        // With an empty list the OK label is greyed and bUse stays false, so OnOk does nothing;
        // otherwise the first listed character becomes the default.
        bool use =curPlayerList.Count==0?false:true;
        bUse = use;
        if (use)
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
    public void CloseSelectUI()
    {
        if (selectUI)
        {
            selectUI.Close();
        }
    }

    private void OnOk()
    {
        if (bUse)
        {
			//设置技能书使用对象为玩家Id
            ItemManager.Instance.UseItem(item.uId, 1,curPlayerId);
            Cancel();
        }
    }

    private void OnSold()
    {
        Sold(1);
    }

    private void OnCancel()
    {
        Close();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (ItemManager.Instance != null)
            ItemManager.Instance.OnPlayerSelectOver-=new OnPlayerSelectOver(SetSelectPlayerName);
    }

	private void OnPlayerSelect()
    {
        // No panel is opened for zero or one candidate, since the default already covers the
        // single case.
        if (curPlayerList.Count==0||curPlayerList.Count==1)
        {
            return;
        }
       selectUI=UIBase.CreateUI<PlayerSelectPanel>("Prefabs/UI/PlayerSelectPanel");
       selectUI.SetPlayer(curPlayerList);
    }
    
    //选中人物回调
    private void SetSelectPlayerName(int pId){
      // curPlayerId follows the reported id; the name label changes only when that id is found in
      // curPlayerList.
      curPlayerId=pId;
      var player=curPlayerList.Find(p=>p.id==pId);
      if(player!=null){
      playerName.text =player.actorName;
      }
    }
}
