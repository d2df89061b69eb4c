/*
 * Lists the monsters at a map position in a fixed set of MaxNpc slots, and drives a popup for
 * talking to or fighting one NPC. SetPosId pulls the ordinary NPCs for the position from WorldMgr
 * and lets GetAddtionalNpc append treasure-hunt and boss monsters through AddFinalNpc. It then
 * reports the final array via OnNpcPosInfo and fills or hides the item slots. NpcDialogPopup is
 * prepared by InitPopupPanel, then switched between attack, variable and finish buttons by
 * SetButtonStatus and SetAfterVariableBtnClick. Its click handlers hand off to
 * NpcDialogPopupManager, AutoOnLineManager or message boxes.
 */
using System.Collections.Generic;
using UnityEngine;

public class NpcDialog : UIBase
{
    public const int MaxNpc = 4; // 最多几个怪物
    /// <summary>
    /// Type value given to the treasure-hunt monster; battle monsters use NpcRelationType.Battle
    /// instead.
    /// </summary>
    private const int TreasureNpcType = 3; // 宝藏老怪类型
    public NpcDialogItem[] item = new NpcDialogItem[MaxNpc];
    /// <summary>
    /// Both events start with empty handlers, so they can be raised without a null check even when
    /// nobody subscribed.
    /// </summary>
    public event OnNpcDlgPosInfo OnNpcPosInfo = (a, b) => { };
    public event OnNpcDlgItemClick OnDlgItemClick = (a) => { };


    public int[] npcID;//npcID
    /// <summary>
    /// Shared array that AddFinalNpc replaces with a longer copy; SetPosId reads it only after all
    /// additions are done.
    /// </summary>
    public NpcInfo[] npcInfo;
    int posId;

    public void SetPosId(int Id)
    {
        // Resets the list from WorldMgr on every call, so special monsters added for an earlier
        // position do not carry over.
        posId = Id;
        npcInfo = WorldMgr.Instance.GetNpcInfo(posId); // 普通怪
        // Must run before the null check below: if WorldMgr returns null but a special monster is
        // added, npcInfo becomes a one-entry array and the dialog stays open.
        GetAddtionalNpc(posId);            // 当前特殊老怪                       
        // Listeners are told about the position even when the result is null and the dialog is
        // about to close.
        OnNpcPosInfo(posId, npcInfo);
        if (npcInfo == null)
        {
            Close();
            return;
        }

        // Hides the slots beyond the monster count, e.g. 2 monsters hide slots 2 and 3.
        for (int i = npcInfo.Length; i < MaxNpc; i++)
        {
            item[i].node.SetActive(false); // 隐藏
        }

        for (int i = 0; i < npcInfo.Length; i++)
        {
            SetUITexIcon(item[i].icon, npcInfo[i].Icon);
            item[i].node.SetActive(true);
            item[i].level.text = npcInfo[i].level.ToString();
            item[i].name.text = npcInfo[i].name;
            // The question mark is shown only on slots whose NPC belongs to a current task.
            var between = TaskManager.Instance.IsTaskNpc(npcInfo[i].npcId);
            NGUITools.SetActive(item[i].queryMark ,between);
        }

    }

 

    /// <summary>
    /// Appends at most one treasure monster and then at most one boss-system monster for this
    /// position, each through AddFinalNpc and its slot cap.
    /// </summary>
    void GetAddtionalNpc(int posId)
    {
        if (TreasureHuntSys.Instance.canHunt)
        {
            // The treasure monster always gets level 99 and the fixed monster id, and only on the
            // treasure point.
            int lv = 99;
            int monId = -1;
            if (posId == TreasureHuntSys.Instance.treasure.treasurePoint)
            {
                monId = 3005;// 宝藏老怪
            }
            if (monId != -1)
                AddFinalNpc(monId, lv, TreasureNpcType);
        }
        if (BossSystem.Instance.canStart)
        {
            int step = BossSystem.Instance.monsters.step;
            int monId = -1;
            int lv = 0;
            // Step 1 places a single boss at bosspos with its own level; any other step spreads
            // the ordinary event monster over several positions.
            if (step == 1)
            {
                if (posId == BossSystem.Instance.monsters.bosspos)
                {
                    monId = BossSystem.Instance.monsters.bossId;
                    lv = BossSystem.Instance.monsters.bossLev;
                }
            }
            else
            {
                // Stops at the first matching position, so one position yields at most one event
                // monster.
                for (int i = 0; i < BossSystem.Instance.monsters.position.Length; ++i)
                {
                    if (posId == BossSystem.Instance.monsters.position[i])
                    {
                        monId = BossSystem.Instance.monsters.monsterId;
                        // Event monsters are shown at the main player's current level rather than
                        // a configured one.
                        lv = ActorManager.Instance.GetMainPlayer().level;
                        break;
                    }
                }
            }
            if (monId != -1)
                AddFinalNpc(monId, lv, (int)NpcRelationType.Battle);
        }
    }
    /// <summary>
    /// Builds one NpcInfo from the resource and position configs and appends it by copying npcInfo
    /// into an array one element longer, treating null as empty.
    /// </summary>
    void AddFinalNpc(int monId, int level, int npcType)
    {
        int number = 0;
        if (npcInfo != null)
        {
            number = npcInfo.Length;
        }
        // Once MaxNpc entries exist the extra monster is dropped without notice, e.g. 4 ordinary
        // NPCs leave no room for the boss.
        if (number >= MaxNpc)
        {
            return;
        }
        NpcInfo[] info = new NpcInfo[number + 1];
        if (npcInfo != null)
        {
            for (int i = 0; i < npcInfo.Length; i++)
            {
                info[i] = npcInfo[i];
            }
        }
        // Resource lookup goes from monster id to an index into npcResConfig; icon, name and model
        // come from that entry.
        int idx = WorldMgr.Instance.GetNpcResId(monId);
        ActorResource res = WorldMgr.Instance.npcResConfig[idx];
        NpcMapPos data = UnGfx.GetMapValue<NpcMapPos>(WorldMgr.Instance.npcPosConfig, monId);
        info[number] = new NpcInfo();
        // No map position id is assigned to added monsters.
        info[number].posId = -1; // 不知道也不需要知道
        info[number].npcId = monId;
        info[number].level = level;
        info[number].type = npcType;
        info[number].exp = 0;
        info[number].Icon = res.icon;
        info[number].name = res.name;
        // Marks the entry as a special monster so it can be told apart from WorldMgr's ordinary
        // NPCs.
        info[number].normalNpc = false;
        info[number].model = res.model;
        info[number].npcPos = data.npcPos;
        npcInfo = info;
    }

    void OnItemClick(object msg)
    {
        // The click payload is boxed as an int id and forwarded unchanged to OnDlgItemClick.
        int id = (int)msg;
        OnDlgItemClick(id);
    }
}

[System.Serializable]
public class NpcDialogItem
{
    public GameObject node;
    public UITexture icon;
    public UILabel level;
    public UILabel name;
    public GameObject queryMark;
}


/// <summary>
/// 对话框
/// </summary>
public class NpcDialogPopup : UIBase
{
    /// <summary>
    /// Raised at the start of InitPopupPanel with the NPC being shown, before any fields are
    /// updated.
    /// </summary>
    public OnDialogOverEvent DilogOverEvent;
    //  按钮对象
    public GameObject autoAttackObj;                     //自动挚战按钮
    public GameObject manualAttackObj;                   //手动挚战按钮
    public GameObject VariableBtnObj;                    //变化按钮
    public GameObject finishBtnObj;                      //变化之后的按钮
    public UILabel dialogContent;                        //对话内容
    public UILabel variableBtnName;                      //变化按钮文本
    public UILabel finishBtnName;                        //变化之后的按钮文本
    public BoxCollider attackCollider;                    //战斗按钮碰撞盒子    
    public UITexture npcHeadIcon;
    public UILabel npcLevel;
    public UILabel npcName;
    public NpcInfo dialogNpc;
    public Dictionary<int, MapData> mapDataDic;


    /// <summary>
    /// Position and level are cached by InitPopupPanel for the attack handlers.
    /// </summary>
    int curPosId;                //当前该地点的编号
    int curNpcLevel;             //当前NPC的等级
    public int taskType = -1;                 //任务点类型  

    //初始化界面
    void Start()
    {
        base.Start();
        mapDataDic = TableMgr.Instance.GetConfig<MapData>();

        // The finish button stays hidden until SetAfterVariableBtnClick reveals it.
        NGUITools.SetActive(finishBtnObj, false);
    }

    public void InitPopupPanel(NpcInfo info)
    {
        // Handlers run before curPosId, curNpcLevel and the labels change, so they still see the
        // previous NPC's state.
        if (DilogOverEvent != null)
        {
            DilogOverEvent(info);
        }
        curPosId = info.posId;
        curNpcLevel = info.level;
        dialogNpc = info;

        npcLevel.text = dialogNpc.level.ToString();
        npcName.text = dialogNpc.name;
        SetUITexIcon(npcHeadIcon, dialogNpc.Icon);
        dialogContent.text = string.Empty;

        // Battle NPCs show both attack buttons and dialog NPCs show none; any other type leaves
        // the buttons as a previous call set them.
        if (info.type == (int)NpcRelationType.Battle)
        {
             NGUITools.SetActive(autoAttackObj, true);
             NGUITools.SetActive(manualAttackObj, true);
             NGUITools.SetActive(VariableBtnObj, false);
        }
        if (info.type == (int)NpcRelationType.Dialog)
        {
             NGUITools.SetActive(autoAttackObj, false);
             NGUITools.SetActive(manualAttackObj, false);
             NGUITools.SetActive(VariableBtnObj, false);
        }
    }

    /// <summary>
    /// 设置变化后按钮名字
    /// </summary>
    /// <param name="name">名字</param>
    public void SetFinishBtnName(int name)
    {
        // The int is compared against NpcRelationType values; any other value leaves the label
        // text unchanged.
        if (name == (int)NpcRelationType.Dialog)
        {
            finishBtnName.text = "完成任务";
        }
        if (name == (int)NpcRelationType.Battle)
        {
            finishBtnName.text = "发起战斗";
        }
    }

    //设置对话内容
    public void SetDialogContent(string dialogString)
    {
        dialogContent.text = dialogString;
    }

    //设置按钮状态  根据点类型设置按钮状态
    public void SetButtonStatus(TaskSmallType type)
    {
        // Both task kinds show the variable button; a battle task also keeps auto attack visible,
        // while manual attack is hidden in both cases.
        if (type == TaskSmallType.Dialog)
        {
            NGUITools.SetActive(VariableBtnObj, true);
            NGUITools.SetActive(autoAttackObj, false);
            NGUITools.SetActive(manualAttackObj, false); 
        }
        else if (type == TaskSmallType.Battle)
        {
            NGUITools.SetActive(VariableBtnObj, true);
            NGUITools.SetActive(autoAttackObj, true);
            NGUITools.SetActive(manualAttackObj, false);
        }
    }

    //点击变化按钮之后的逻辑
    public void SetAfterVariableBtnClick(NpcRelationType type)
    {
        // Swaps the variable button for the finish button; for battle, auto attack is hidden too,
        // leaving the finish button as the way to proceed.
        if (type == NpcRelationType.Dialog)
        {
            NGUITools.SetActive(VariableBtnObj, false);
            NGUITools.SetActive(finishBtnObj, true);
            SetFinishBtnName((int)NpcRelationType.Dialog);
        }
        if (type == NpcRelationType.Battle)
        {
            NGUITools.SetActive(VariableBtnObj, false);
            NGUITools.SetActive(finishBtnObj, true);
            NGUITools.SetActive(autoAttackObj, false);
            SetFinishBtnName((int)NpcRelationType.Battle);
        }
    }

    //点击自动挚战按钮
    void AutoAttackClick()
    {
        #region 判断等级                         
        int mainLv = ActorManager.Instance.GetMainPlayer().level;
        // Below level 40 the popup closes after the message, whereas the level check below keeps
        // it open.
        if (mainLv < 40)
        {
           MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "等级低于40级不允许挂机!";
            Close();
            return;
        }
        // Example: a level 45 player at a level 50 NPC gets this message and no request is sent.
        if (mainLv < curNpcLevel)
        {
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "不能在比自己等级高的地点挂机!";
            return;
        }
        #endregion
        // Auto-play is requested for the cached position id, not for the NPC.
        AutoOnLineManager.Instance.RequestAutoOnLine(curPosId);
        Close();
    }

    //点击手动挚战按钮
    void ManualAttackClick()
    {
        // Cooldown is measured from the main actor's last kill time against server time.
        long deltaTime = (FrameWork.Instance.ServerTime - ActorManager.Instance.killTime);
        // With a 12-unit cooldown, a delta of 5 shows a remaining 7 in the message, which states
        // the value as seconds.
        if (deltaTime < 12)
        {
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = string.Format("你现在处于战斗疲劳中，还差{0}秒才能进行新的战斗", 12 - deltaTime);
            return;
        }
        // The flag is set before entering battle so the manager handles the fight as one against a
        // normal NPC.
        NpcDialogPopupManager.Instance.killNormalNpc = true;
        NpcDialogPopupManager.Instance.EnterBattleScene();
        // The attack collider is disabled before closing, so the button no longer receives clicks.
        attackCollider.enabled = false;
        Close();
    }

    //点击变化按钮
    void VariableBtnClick()
    {
        NpcDialogPopupManager.Instance.VariableBtnClick();
    }

    //点击完成任务按钮
    void FinishTaskBtnClick()
    {
        // Closing goes through the manager rather than this popup's own Close.
        NpcDialogPopupManager.Instance.ClosePopupPanel();
    }



}
