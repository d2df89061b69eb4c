/*
 * Drives NPC interaction on the regional map. ShowNpcDialog opens the list of NPCs at a position,
 * and its OnNpcPosInfo callback stores the position id and NPC array. OnDlgItemClick then picks,
 * by index, the hunt progress bar, a normal monster fight, a boss PK request or the dialog popup
 * for an ordinary NPC. The popup's text and extra button come from the first matching task found
 * by GetDialogPopUpDetail, which sets curTaskID, talkString and the dialog or battle type.
 * ClosePopupPanel acts on that type, and OnBattleOver reports the kill only for fights started
 * that way.
 */
using UnityEngine;
using System.Collections.Generic;

public class NpcDialogPopupManager:ISystem
{
    public static NpcDialogPopupManager Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// This is the index into npcInfo and also into mapDataDic[posID].npc, so the two lists must
    /// line up.
    /// </summary>
    public int curNpcIndex;

    public int posID;
    public int curNpcPosID;
    public int curTaskID;
    public MapNpcInfo curNpcData;

    public string talkString;
    public int dialogType = 0;
    public int curNpcType = 0;

    /// <summary>
    /// Filled by OnNpcPosInfo; ShowDialogPopup, OnDlgItemClick and EnterBattleScene all read
    /// npcInfo[curNpcIndex].
    /// </summary>
    public NpcInfo[] npcInfo;

    public NpcDialogPopup dialogPopup;
    NpcDialog dlg;

    public Dictionary<int, MapData> mapDataDic;
    public Dictionary<int, NpcMapPos> npcMapPosDic;
    public Dictionary<int ,NpcData> npcDataDic;

    /// <summary>
    /// Set only when ClosePopupPanel starts a task fight; fights started straight from
    /// OnDlgItemClick leave it unset, so OnBattleOver sends no task kill or exp request for them.
    /// </summary>
    public bool killNormalNpc;

    public NpcDialogPopupManager()
    {
        Instance=this;
    }

    public void Start()
    {
        mapDataDic = TableMgr.Instance.GetConfig<MapData>();
        npcMapPosDic = TableMgr.Instance.GetConfig<NpcMapPos>();
        ActorManager.Instance.BattleOverEvent += OnBattleOver;
    }

    public void ShowDialogPopup()
    {
        if (dialogPopup != null)
        {
            dialogPopup.Close();
        }
        // The popup is built only if the field is null at this point; DialogOverEvent is what
        // clears it.
        if (dialogPopup == null)
        {
            NpcInfo npcData = npcInfo[curNpcIndex];
            dialogPopup = UIBase.CreateUI<NpcDialogPopup>("Prefabs/UI/NpcDialogPopup");
            dialogPopup.OnUIClosed += DialogOverEvent;
            dialogPopup.InitPopupPanel(npcData);

            // posID and curNpcIndex must both be valid here, because the map table's npc list for
            // the position is indexed with the same index as npcInfo.
            MapNpcInfo mapNpcData = mapDataDic[posID].npc[curNpcIndex];
            curNpcData = mapNpcData;
            string tmpTalkString = mapNpcData.talk;
            dialogPopup.SetDialogContent(tmpTalkString);
            curNpcPosID = npcData.posId;
            GetDialogPopUpDetail(mapNpcData);
        }
    }

    public void CloseDialog()
    {
        if (dlg != null)
        {
            dlg.Close();
        }
        if (dialogPopup != null)
        {
            dialogPopup.Close();
        }
    }

    //怪物区类型
    public void ShowNpcDialog(int posId)
    {
        if (dialogPopup != null)
        {
            dialogPopup.Close();
        }
        if (dlg != null)
        {
            dlg.Close();
        }
        if (dlg == null)
        {
            dlg = UIBase.CreateUI<NpcDialog>("Prefabs/UI/NpcDialog");
            // The anonymous handler forgets the list window when it closes, so the next
            // ShowNpcDialog creates a new one.
            dlg.OnUIClosed += delegate { dlg = null; };
            dlg.OnDlgItemClick += OnDlgItemClick;
            dlg.OnNpcPosInfo += OnNpcPosInfo;
            dlg.SetPosId(posId);
        }
    }

    void OnNpcPosInfo(int posId,NpcInfo[] info)
    {
        posID = posId;
        npcInfo = info;
    }

    void OnDlgItemClick(int index)
    {
        if (GuideManager.Instance.guideMaskPanel != null)
        {
            GuideManager.Instance.OnGuideBtnClick(-1);
        }
        // The list closes before branching, so each choice leaves only the popup, progress bar or
        // battle on screen.
        dlg.Close(); dlg = null;
        curNpcIndex = index;
        NpcInfo info = npcInfo[curNpcIndex];
        BossSystem.Instance.curAttackNpc = info;
        // npc id 3005 goes to the treasure hunt bar only while canHunt is true; otherwise it falls
        // through to the monster, boss and plain NPC checks.
        if (TreasureHuntSys.Instance.canHunt && info.npcId == 3005)
        {
            TreasureHuntSys.Instance.ShowHuntProgressbar();
        }
        else if (info.npcId == BossSystem.Instance.monsters.monsterId)
        {
            if (CanAttackNpc() && GetAttackAvailable(info.npcId))
            {
                EnterBattleScene();
                BossSystem.Instance.curAttackPos = posID;
            }

        }
        else if (info.npcId == BossSystem.Instance.monsters.bossId)
        {
            if (CanAttackNpc() && GetAttackAvailable(info.npcId))
            {
                BossSystem.Instance.RequestPKBoss();
            }
        }
        // 除去booss和怪物，其余的都是NPC
        else
        {
            ShowDialogPopup();

        }
    }

    bool GetAttackAvailable(int id)
    {
        // The regular monster is allowed only while posID is still listed in monsters.position,
        // and the boss only while canStart is true; any other id passes, and each refusal shows a
        // single-button message box.
        if (id == BossSystem.Instance.monsters.monsterId)
        {
            for (int i = 0; i < BossSystem.Instance.monsters.position.Length; i++)
            {
                if (posID == BossSystem.Instance.monsters.position[i])
                {
                    return true;
                }
            }
            MessageBox msg = MessageBox.Create(MsgBoxBtn.Single);
            msg.Text = "此处的怪物已经被消灭";
            return false;
        }
        else if (id == BossSystem.Instance.monsters.bossId)
        {
            if (!BossSystem.Instance.canStart)
            {
                MessageBox msg = MessageBox.Create(MsgBoxBtn.Single);
                msg.Text = "此处的怪物已经被消灭";
                // canStart is false here, so this returns false.
                return BossSystem.Instance.canStart;
            }
        }
        return true;
    }

    void GetDialogPopUpDetail(MapNpcInfo mapNpcData)
    {
        // Tasks are walked in list order. Main-line tasks (taskPrimaryType 1) are skipped while
        // their previous task is present without status 2, or while the player's level is below
        // demandLevel. Practice tasks are skipped unless their status is 0.
        foreach (BaseTaskInfo taskData in TaskManager.Instance.taskDataList)
        {
            if (taskData.taskPrimaryType == 1)
            {
                TaskInfo taskinfo = TaskManager.Instance.mainLineTaskDic[taskData.curTaskID];
                int lastTaskId = taskinfo.preTaskID;
                // Find returns null when the previous task is absent from the list, so the status
                // check is skipped and such a task is not held back.
                BaseTaskInfo lastTaskStatus = TaskManager.Instance.taskDataList.Find(p => p.curTaskID == lastTaskId);
                int taskNpcId = taskinfo.taskTargetID;
                if (lastTaskStatus != null)
                {
                    //第一个主线任务
                    if (lastTaskStatus.taskStatus != 2)
                    {
                        continue;
                    }
                }
                if (taskinfo.demandLevel > ActorManager.Instance.GetMainPlayer().level)
                {
                    continue;
                }
                //如果不是未接取状态，则不是最顶层Npc，跳过
                if (taskData.taskStatus != 0)
                {
                    // break, not continue: the first eligible main-line task not in status 0 ends
                    // the whole search, so later tasks cannot set the popup.
                    break;
                }
                if (mapNpcData.npcID == taskNpcId)
                {

                    //如果是对话
                    if (taskinfo.taskType == 2)
                    {
                        curTaskID = taskinfo.currentTaskID;
                        talkString = taskinfo.submitDialog;

                        SetVariableValue(TaskSmallType.Dialog);

                    }
                    //如果是战斗
                    else if (taskinfo.taskType == 1)//怪物的ID由任务派发   任务类型为战斗
                    {
                        curTaskID = taskinfo.currentTaskID;
                        talkString = taskinfo.submitDialog;
                        SetVariableValue(TaskSmallType.Battle);

                    }

                    // A status-0 task targeting this NPC sets the popup's task data and stops the
                    // search.
                    return;
                }
                //显示弹出框  隐藏特有按钮
                NGUITools.SetActive(dialogPopup.VariableBtnObj, false);
            }

            //如果是修行任务  针对每一个修行npc(修行任务只有战斗类型)
            else
            {
                PracticeTask practicetaskinfo = TaskManager.Instance.practiceTaskDic[taskData.curTaskID];//修行任务对应Id
                int tmptaskNpcId = practicetaskinfo.taskTargetID;//修行任务对应的npcId
                if (taskData.taskStatus != 0)
                {
                    // A practice task is always treated as a battle once its status is 0 and it
                    // targets this NPC.
                    continue;
                }
                if (mapNpcData.npcID == tmptaskNpcId)
                {
                    //判断为战斗
                    curTaskID = practicetaskinfo.currentTaskID;
                    talkString = practicetaskinfo.submitDialog;
                    //设置按钮通用属性
                    SetVariableValue(TaskSmallType.Battle);

                    return;
                }
                //显示弹出框  隐藏特有按钮
                NGUITools.SetActive(dialogPopup.VariableBtnObj, false);
            }
        }
    }

    bool CanAttackNpc()
    {
        // Below level 40 a message box refuses the fight.
        if (ActorManager.Instance.GetMainPlayerLevel() < 40)
        {
            MessageBox msg = MessageBox.Create(MsgBoxBtn.Single);
            msg.Text = "您的级别低于40级，请达到指定级别再来！";
            return false;
        }
        long tmpNow = FrameWork.Instance.ServerTime;
        // If killTime is 1000 and ServerTime is 1005, the span is 5 and the box reports 7
        // remaining; from a span of 12 on, fighting is allowed.
        long tmpSpanTime = tmpNow - ActorManager.Instance.killTime;
        if (tmpSpanTime < 12)
        {
            MessageBox msg = MessageBox.Create(MsgBoxBtn.Single);
            msg.Text = string.Format("你现在处于战斗疲劳中，还差{0}秒才能进行新的战斗", 12 - tmpSpanTime);
            return false;
        }
        return true;
    }

    //NPC类型的弹出框设置公共属性
    void SetVariableValue(TaskSmallType type)
    {
        //对话类型
        if (type == TaskSmallType.Dialog)
        {
            // dialogType, curNpcType and the popup's taskType all use 2 for dialog and 1 for
            // battle, and VariableBtnClick and ClosePopupPanel branch on these values.
            dialogType = 2;
            curNpcType = 2;
            dialogPopup.taskType = 2;
            dialogPopup.SetButtonStatus(type);
        }
        //战斗类型
        else if (type == TaskSmallType.Battle)
        {
            dialogType = 1;
            curNpcType = 1;
            dialogPopup.taskType = 1;
            dialogPopup.SetButtonStatus(type);
        }
    }

    void DialogOverEvent(UIBase ui)
    {
        if (dialogPopup != null)
        {
            dialogPopup = null;
        }
    }

    void OnBattleOver(bool win, List<ActorData> aList)
    {
        if (win && killNormalNpc)
        {
            //这里做任务杀怪的请求
            TaskManager.Instance.KillNpcOver(aList);
            ActorManager.Instance.ReqAddExp(curNpcPosID);

            killNormalNpc = false;
        }
    }

    /// <summary>
    /// Two passes over npcInfo[curNpcIndex].npcPos: the first sums position counts over non-null
    /// entries to size the array, and the second fills one NpcEnemy per position. Entries with 2
    /// and 3 positions plus a null entry give 5 enemies, all at the NPC's level.
    /// </summary>
    public void EnterBattleScene()
    {
        // Recording killTime here starts the fatigue span that CanAttackNpc checks before the next
        // fight.
        ActorManager.Instance.killTime = FrameWork.Instance.ServerTime;
        int count = npcInfo[curNpcIndex].npcPos.Length;
        NpcPos[] npcPos = npcInfo[curNpcIndex].npcPos;
        //怪物总数量
        int enemyCount = 0;
        for (int index = 0; index < count; index++)
        {
            if (npcPos[index] != null)
            {
                enemyCount += npcPos[index].pos.Length;
            }
        }
        NpcEnemy[] enemys = new NpcEnemy[enemyCount];
        // The counter is reset to serve as the write position in the second pass.
        enemyCount = 0;
        for (int idIndex = 0; idIndex < count; idIndex++)
        {
            if (npcPos[idIndex] != null)
            {
                for (int posIndex = 0; posIndex < npcPos[idIndex].pos.Length; posIndex++)
                {
                    enemys[enemyCount] = new NpcEnemy();
                    enemys[enemyCount].npcId = npcPos[idIndex].npcId;
                    enemys[enemyCount].resId = WorldMgr.Instance.GetNpcResId(npcPos[idIndex].npcId);
                    enemys[enemyCount].name = npcPos[idIndex].name;
                    enemys[enemyCount].level = npcInfo[curNpcIndex].level;
                    enemys[enemyCount].pos = npcPos[idIndex].pos[posIndex];
                    enemyCount++;
                }
            }
        }
        FrameWork.Instance.backLevel = "RegionalMap";

        ActorManager.Instance.AddNpcEnemy(enemys, npcInfo[curNpcIndex].posId);

        WorldMgr.Instance.FsmSceneEvent("GoFighting");
    }

    public void VariableBtnClick()//按钮事件
    {
        if (GuideManager.Instance.guideMaskPanel != null)
        {
            GuideManager.Instance.OnGuideBtnClick(-1);
        }
        // The popup switches to the layout stored by SetVariableValue and then shows the task's
        // submitDialog text; with curNpcType 0 only the text changes.
        if (curNpcType == 2)
        {
            dialogPopup.SetAfterVariableBtnClick(NpcRelationType.Dialog);
        }
        if (curNpcType == 1)
        {
            dialogPopup.SetAfterVariableBtnClick(NpcRelationType.Battle);
        }
        dialogPopup.SetDialogContent(talkString);
    }

    public void ClosePopupPanel()
    {
        if (dialogPopup == null)
        {
            return;
        }
        if (dialogPopup.taskType == 2)
        {
            // A dialog popup moves the matching status-0 dialog-type main-line task to status 1.
            BaseTaskInfo task = TaskManager.Instance.taskDataList.Find(p => p.curTaskID == curTaskID);
            if (task != null && task.taskStatus == 0 && task.taskPrimaryType == 1 && TaskManager.Instance.mainLineTaskDic[task.curTaskID].taskType == 2)
            {
                task.taskStatus = 1;
            }
        }
        if (dialogPopup.taskType == 1)
        {
            // The flag is set before EnterBattleScene so OnBattleOver will report this fight as a
            // task kill.
            killNormalNpc = true;
            EnterBattleScene();
        }
        if (dialogPopup != null)
        {
            dialogPopup.Close();
        }
    }

    public void CloseNpcPop()
    {
        if (dialogPopup != null)
        {
            dialogPopup.Close();
        }
        if (dlg != null)
        {
            dlg.Close();
        }
    }

    public  void ShutDown()
    {
        Instance = null;
    }
}
