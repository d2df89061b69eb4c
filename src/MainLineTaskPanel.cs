/*
 * Builds a task panel that lists the player's tasks as generated buttons, highlights one selected
 * task, shows its rewards, and offers reward, move, abandon and guide actions. On Start,
 * InitMainLineUI finds child objects, builds the list through CreateTaskList and selects a first
 * task through ShowTaskInformation; clicking a list button also leads to ShowTaskInformation. All
 * task state comes from TaskManager's taskDataList and its main-line and practice dictionaries,
 * with taskPrimaryType 1 treated as main-line and 2 as daily. The public ResetLabels methods fill
 * the detail labels, and showTaskDetailEvent reports the selected task id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class RewardItem
{
    public UISlicedSprite   rewardIcon;
    public UILabel          rewardName;
}

public class MainLineTaskPanel : UIBase {

    /// <summary>
    /// Raised with the current task id when the reward button is clicked in the RegionalMap scene.
    /// </summary>
    public TaskRewardClickEvent taskRewardEvent;
    /// <summary>
    /// Raised with the selected task's curTaskID, not its uniqueId.
    /// </summary>
    public ShowTaskDetailClickEvent showTaskDetailEvent;
    public GameObject rewardInitObj;
    public GameObject btnInitObj;
    public GameObject pressDownInitObj;
    public GameObject noneTaskObj;
    public GameObject allDecripObj;
    public GameObject rewardObj;
    public GameObject pracDescripObj;
    public UITable rewardTable;

    /// <summary>
    /// Found by child path in FindObjects, so the prefab must keep its FrontGround and Scroller
    /// hierarchy.
    /// </summary>
    private GameObject taskListTableObject;
    private GameObject rewardBtnObject;
    /// <summary>
    /// The single highlight sprite attached to the selected button, replaced on each selection.
    /// </summary>
    private GameObject pressDownObject;
    private GameObject rewarParentObj;
    public GameObject moveBtnObject;

    /// <summary>
    /// curTaskID of the selected task, the key into the task dictionaries.
    /// </summary>
    public int currentTaskId;
    /// <summary>
    /// uniqueId of the selected task, which is also the name of its list button.
    /// </summary>
    public int currentTaskUniqueId;

    public UISlicedSprite rewardBg;
    public UILabel taskNameLabel;
    public UILabel taskNpcLabel;
    public UILabel taskTargetName;
    public UILabel taskExpReward;
    public UILabel taskCoinReward;
    public UILabel taskIntroduceLabel;
    public UILabel taskProgressLabel;

    public UITable taskListTable;
    /// <summary>
    /// Generated list buttons, each named after its task's uniqueId so it can be found by name.
    /// </summary>
    public List<GameObject> btnItemList;
    /// <summary>
    /// Reward objects for the selected task, destroyed and rebuilt on each selection.
    /// </summary>
    public List<GameObject> rewardItemList;

    void Start () {
        base.Start();
        InitMainLineUI();
    }

    void FindObjects()
    {
        GameObject frontObj = base.transform.FindChild("FrontGround").gameObject;
        rewardBtnObject = frontObj.transform.FindChild("GetRewardBtn").gameObject;
        GameObject scrollerObj = base.transform.FindChild("Scroller").gameObject;
        taskListTableObject = scrollerObj.transform.FindChild("TaskListTable").gameObject;
    }

    void InitMainLineUI()
    {
        FindObjects();

        // With no tasks, the detail area is cleared and no list is built.
        if (EmptyTaskListOrNot()) {
            ClearDescripInfo();
            return;
        }

        NGUITools.SetActive(noneTaskObj, false);

        //can't click the reward button while transmiting to the destination NPC.
        if (TaskManager.Instance.isSubmitting)
        {
            SetGrayColor(rewardBg);

            // The collider is looked up on rewardObj and left alone when absent.
            BoxCollider  rewardColider = rewardObj.GetComponent<BoxCollider>();
            if(rewardColider != null)
                rewardColider.enabled = false;
        }

        //check player level to filter the played main line task
        int i = 0;
        // Only the first main-line entry is examined. If the player is below its demandLevel, the
        // panel opens on the first daily task not in status 2, or clears the detail area when no
        // such daily task exists. Otherwise the loop stops.
        foreach (BaseTaskInfo taskInfo in TaskManager.Instance.taskDataList) {
            if (taskInfo.taskPrimaryType == 1) {
                //get target level
                int levelNeed = TaskManager.Instance.mainLineTaskDic[taskInfo.curTaskID].demandLevel;
                int playLevel = ActorManager.Instance.GetMainPlayer().level;

                if (levelNeed > playLevel) {
                    // search daily tasks
                    foreach (BaseTaskInfo task in TaskManager.Instance.taskDataList) {
                        if (task.taskPrimaryType == 2) {
                            if (task.taskStatus != 2)
                            {
                                InitWithTheFirstId(task.uniqueId);
                                return;
                            }
                            else {
                                i++;
                            }
                        }
                    }
                    ClearDescripInfo();
                    return;
                }
                break;
            }
        }

        // In the normal case the first entry with a non-zero uniqueId is selected, and firstId
        // stays 0 if none has one.
        int firstId = 0;
        foreach (BaseTaskInfo baseInfo in TaskManager.Instance.taskDataList)
        {
            if (baseInfo.uniqueId != 0)
            {
                firstId = baseInfo.uniqueId;
                break;
            }
        }
        InitWithTheFirstId(firstId);
    }

    void InitWithTheFirstId(int firstId)
    {
        // The list is built before selection so SetPressDownPosition can find the selected button
        // by name.
        CreateTaskList();
        ShowTaskInformation(firstId);
    }

    /// <summary>
    /// Hides the action buttons and descriptions, shows the empty-task object, blanks every label
    /// and destroys the reward objects.
    /// </summary>
    void ClearDescripInfo()
    {
        NGUITools.SetActive(rewardBtnObject, false);
        NGUITools.SetActive(moveBtnObject, false);
        NGUITools.SetActive(pracDescripObj, false);
        NGUITools.SetActive(noneTaskObj, true);
        NGUITools.SetActive(allDecripObj, false);

        taskNameLabel.text = string.Empty;
        taskNpcLabel.text = string.Empty;
        taskTargetName.text = string.Empty;
        taskProgressLabel.text = string.Empty;
        taskIntroduceLabel.text = string.Empty;

        taskCoinReward.text = string.Empty;
        taskExpReward.text = string.Empty;

        // Walking backwards keeps the remaining indices valid while entries are removed.
        for (int i = rewardItemList.Count - 1; i >= 0; i--)
        {
            GameObject delObj = rewardItemList[i];
            Destroy(delObj);
            rewardItemList.Remove(delObj);
        }
    }

    bool EmptyTaskListOrNot()
    {
        int taskNum = TaskManager.Instance.taskDataList.Count;
        return taskNum == 0 ? true : false;
    }

    void CreateTaskList() {
        // counter counts only buttons actually created, so skipped tasks leave no gap in the
        // column.
        int counter = 0;
        foreach (BaseTaskInfo info in TaskManager.Instance.taskDataList) {
            if (info.taskPrimaryType == 1)
            {
                int levelNeed = TaskManager.Instance.mainLineTaskDic[info.curTaskID].demandLevel;
                int playerLevel = ActorManager.Instance.GetMainPlayer().level;

                // A main-line task is skipped while it is in status 0 and above the player's
                // level, or when its predecessor is in the list and not yet in status 2. A
                // predecessor that is absent from the list does not block it.
                if (info.taskStatus == 0 && levelNeed > playerLevel)
                {
                    continue;
                }

                int preID = TaskManager.Instance.mainLineTaskDic[info.curTaskID].preTaskID;
                BaseTaskInfo preTaskInfo = TaskManager.Instance.taskDataList.Find(p => p.curTaskID == preID);
                if (preID != 0 && preTaskInfo != null)
                {
                    if (preTaskInfo.taskStatus != 2)
                    {
                        continue;
                    }
                }               
            }

            // Entries that are not daily tasks and still have uniqueId 0 are accepted through
            // TaskManager before their button is made.
            if (info.uniqueId == 0 && info.taskPrimaryType != 2)
            {
                TaskManager.Instance.AcceptTaskByID(TaskPrimaryType.MainLine, info.curTaskID);
            }

            GameObject btnObj = Instantiate(btnInitObj) as GameObject;
            UnGfx.Attach(taskListTableObject.transform, btnObj.transform);
            // This name is the uniqueId string that SetPressDownPosition and
            // AbandonTaskButtonClick search for.
            btnObj.name = info.uniqueId.ToString();

            GameObject taskName = btnObj.transform.FindChild("TaskName").gameObject;
            UILabel labelName = taskName.GetComponent<UILabel>();
            // Daily task names come from practiceTaskDic and all others from mainLineTaskDic.
            if (info.taskPrimaryType != 2)
            {
                labelName.text = TaskManager.Instance.mainLineTaskDic[info.curTaskID].taskName;
            }
            else
            {
                labelName.text = TaskManager.Instance.practiceTaskDic[info.curTaskID].taskName;
            }


            GameObject indict = btnObj.transform.Find("FinishIndict").gameObject;
            // Status 0 hides the finish indicator and status 1 shows it; any other status keeps
            // the prefab's state.
            if (info.taskStatus == 0)
            {
                NGUITools.SetActive(indict, false);
            }
            else if (info.taskStatus == 1)
            {
                NGUITools.SetActive(indict, true);
            }


            // The proxy gets the uniqueId, this panel and the ShowTaskInformation name, matching
            // that method's object parameter.
            UIButtonIntProxy btnScript = btnObj.GetComponent<UIButtonIntProxy>();
            btnScript.data = info.uniqueId;
            btnScript.target = base.transform.gameObject;
            btnScript.functionName = "ShowTaskInformation";

            Vector3 vec3;
            vec3 = new Vector3();
            vec3.x = 81.0f;

            // Buttons stack downward 85 units apart starting at y -45, so the third button
            // (counter 2) sits at y -215.
            vec3.y = -45.0f + counter * -85.0f;
            vec3.z = -10.0f;

            btnObj.transform.localPosition = vec3;
            btnItemList.Add(btnObj);
            counter++;
        }
    }

    void ShowTaskInformation(object sender) {
        // sender arrives as a boxed int uniqueId, and the matching entry supplies curTaskID for
        // currentTaskId.
        currentTaskUniqueId = (int)sender;
        BaseTaskInfo info = TaskManager.Instance.taskDataList.Find(temp => temp.uniqueId == currentTaskUniqueId);
        currentTaskId = info.curTaskID;

        if (showTaskDetailEvent != null)
        {
            showTaskDetailEvent((int)currentTaskId);
        }

        SetPressDownPosition();
        AddRewardItems();
    }

    void SetPressDownPosition()
    {
        string idString = currentTaskUniqueId.ToString();

        // Only one highlight exists at a time: the old one is destroyed before a new copy is
        // attached to the matching button, and if no button matches, none is shown.
        if (pressDownObject != null)
        {
            Destroy(pressDownObject);
        }

        //find the goal button and add the press down sprite to it.
        GameObject btnFind = btnItemList.Find((GameObject g) => { return g.name == idString; });
        if (btnFind != null)
        {
            pressDownObject = Instantiate(pressDownInitObj) as GameObject;
            UnGfx.Attach(btnFind.transform, pressDownObject.transform);
        }
    }

	void AddRewardItems()
	{
        for (int i = rewardItemList.Count - 1; i >= 0; i--)
        {
            GameObject delObj = rewardItemList[i];
            Destroy(delObj);
            rewardItemList.Remove(delObj);
        }

        // Reward items are built only for main-line tasks. For others, the old items are still
        // removed and the coin and exp labels keep their previous text.
        if (!TaskManager.Instance.mainLineTaskDic.ContainsKey(currentTaskId))
        {
            return;
        }

        TaskInfo info = TaskManager.Instance.mainLineTaskDic[currentTaskId];

        taskCoinReward.text = info.moneyReward.ToString();
        taskExpReward.text = info.expReward.ToString();

        if (info.otherReward == null)
        {
            return;
        }

        for (int i = 0; i < info.otherReward.Length; i++)
        {
            int tempId = info.otherReward[i];
            // Reward ids missing from the Goods table are skipped.
            if (TableMgr.Instance.GetConfig<Goods>().ContainsKey(tempId))
            {
                GameObject rewardObj = Instantiate(rewardInitObj) as GameObject;
                UnGfx.Attach(rewardTable.transform, rewardObj.transform);
                rewardObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

                GameObject rewardNameObj = rewardObj.transform.FindChild("RewardItemName").gameObject;
                GameObject rewardSpriteObj = rewardObj.transform.FindChild("RewardItemSprite").gameObject;
                GameObject rewardFrameObj = rewardObj.transform.FindChild("RewardItemFrame").gameObject;
                UISlicedSprite scriptFrame = rewardFrameObj.GetComponent<UISlicedSprite>();

                UITexture itemTexture = rewardSpriteObj.GetComponent<UITexture>();
                UILabel itemLabel = rewardNameObj.GetComponent<UILabel>();

                // Quality indexes this prefix table: quality 0 adds no prefix, and quality 2 puts
                // "[1D72ff]" before the name. The frame colour comes from QualityColor instead.
                string[] colorArray = { string.Empty, "[00ff00]", "[1D72ff]", "[E91AFB]", "[EDAE2A]" };
                Goods item = TableMgr.Instance.GetConfig<Goods>()[tempId];
                int quality = item.quality;
                string name = colorArray[quality] + item.name;
                string icon = item.icon;

                SetUITexIcon(itemTexture, icon);
                itemLabel.text = name;
                scriptFrame.color = QualityColor.GetEquipColor((QualityItem)item.quality);

                rewardItemList.Add(rewardObj);
            }
        }
        // Reposition lays the newly added items out in the table.
        rewardTable.Reposition();
    }

    public void ResetLabelsWithMainLineDic(TaskInfo tInfo, BaseTaskInfo bInfo)
    {
        StringBuilder builder = new StringBuilder();
        int currentNum = bInfo.taskProgress;
        // Main-line details show the reward object and hide the practice description, the reverse
        // of the daily version.
        NGUITools.SetActive(pracDescripObj, false);
		NGUITools.SetActive (rewardObj, true);

        // Status 1 shows the reward button in place of the move button, and any other status does
        // the opposite. For taskType 3 the move button always ends up hidden.
        if (bInfo.taskStatus == 1)
        {
            SetRewardButtonStatus(true);
            if (tInfo.taskType == 3)
                NGUITools.SetActive(moveBtnObject, false);
        }
        else
        {
            SetRewardButtonStatus(false);
            if (tInfo.taskType == 3)
                NGUITools.SetActive(moveBtnObject, false);
        }

        // Progress reads current / target, for example "3 / 10", and is shown only for taskType 1.
        builder.Append(currentNum + " / ");
        builder.Append(tInfo.targetNumber.ToString());
        if (tInfo.taskType == 1)
        {
            taskProgressLabel.text = builder.ToString();
        }
        else {
            taskProgressLabel.text = string.Empty;
        }


        taskNameLabel.text = tInfo.taskName;
        taskNpcLabel.text = tInfo.npcName;
        taskTargetName.text = tInfo.taskTarget;
        taskIntroduceLabel.text = tInfo.taskIntroduce;

        taskCoinReward.text = tInfo.moneyReward.ToString();
        taskExpReward.text = tInfo.expReward.ToString();
    }

    public void ResetLabelsWithDailyDic(PracticeTask tInfo, BaseTaskInfo bInfo)
    {
        int playerlevel = ActorManager.Instance.GetMainPlayer().level;
        StringBuilder builder = new StringBuilder();
        int currentNum = bInfo.taskProgress;
        // Daily details show the practice description and hide the reward object, and the progress
        // text is always shown.
        NGUITools.SetActive(pracDescripObj, true);
        NGUITools.SetActive(rewardObj, false);

        if (bInfo.taskStatus == 1)
        {
            SetRewardButtonStatus(true);
        }
        else {
            SetRewardButtonStatus(false);
        }

        builder.AppendFormat(currentNum + " / " + tInfo.targetNumber.ToString());

        taskNameLabel.text = tInfo.taskName;
        taskNpcLabel.text = tInfo.npcName;
        taskTargetName.text = tInfo.taskTarget;
        taskProgressLabel.text = builder.ToString();
        taskIntroduceLabel.text = string.Empty;

        taskCoinReward.text = tInfo.moneyReward.ToString();

        // Daily exp scales with the player's level: 50 at level 20 shows 1000. The product is
        // stored as a long.
        long expReward= tInfo.expReward * playerlevel;
        taskExpReward.text = expReward.ToString();
    }

    void SetRewardButtonStatus(bool status)
    {
        // The reward and move buttons are always left in opposite states.
        NGUITools.SetActive(rewardBtnObject, status);
        NGUITools.SetActive(moveBtnObject, !status);
    }

    void GetRewardButtonClick() {
        // Claiming a reward works only in the RegionalMap scene.
        if (Application.loadedLevelName != "RegionalMap") {
            return;
        }

        if(taskRewardEvent != null)
            taskRewardEvent (currentTaskId);
    }

    void AbandonTaskButtonClick()
    {
        if (EmptyTaskListOrNot()) {
            return;
        }

        string idString = currentTaskUniqueId.ToString();
        // The task is found by uniqueId in the data list, and its button by the matching name.
        BaseTaskInfo baseInfo = TaskManager.Instance.taskDataList.Find(p => p.uniqueId == currentTaskUniqueId);

        GameObject delObj = btnItemList.Find((GameObject g) => { return g.name == idString; });
        if (delObj != null)
        {
            // Main-line tasks cannot be abandoned; the method returns at once, without removing
            // anything or relaying the table.
            if(baseInfo.taskPrimaryType == 1) return;

            // Removing the entry from TaskManager's list also drops it from later list builds and
            // selections.
            TaskManager.Instance.taskDataList.Remove(baseInfo);
            btnItemList.Remove(delObj);
            Destroy(delObj);
        }
        // Forcing a reposition lays the remaining buttons out again.
        taskListTable.repositionNow = true;
        taskListTable.Reposition();

        if (EmptyTaskListOrNot())
        {
            ClearDescripInfo();
            return;
        }

        // The next task shown is the first one not in status 2, where num counts the status 2
        // entries. If every task is in status 2, the detail area is cleared.
        int num = 0;
        foreach (BaseTaskInfo task in TaskManager.Instance.taskDataList)
        {
            if (task.taskStatus == 2) {
                num++;
            }
        }

        if (num >= TaskManager.Instance.taskDataList.Count)
        {
            ClearDescripInfo();
            return;
        }

        int showid = TaskManager.Instance.taskDataList.Find(t => t.taskStatus != 2).uniqueId;
        ShowTaskInformation(showid);
    }

    void MoveButtonClick()
    {
        if (Application.loadedLevelName != "RegionalMap")
        {
            return;
        }

        // While auto-online or auto-dungeon play is running, the panel only closes and no path is
        // searched.
        if (AutoOnLineManager.Instance.IfAutoOnLine())
        {
            HideTaskPanel();
            return;
        }

        if (Dungeon.Instance.IfAutoDgn())
        {
            HideTaskPanel();
            return;
        }

        int receiveNpcPos = -1;
        int mapId = WorldMgr.Instance.MapId;
        // The path starts at mapId * 100 + 1 (301 on map 3) and ends at the task's submit NPC
        // position, taken from mainLineTaskDic or else from practiceTaskDic.
        int startPos = mapId * 100 + 1;

        if (TaskManager.Instance.mainLineTaskDic.ContainsKey(currentTaskId))
        {
            receiveNpcPos = TaskManager.Instance.mainLineTaskDic[currentTaskId].npcPosSubmit;
        }
        else
        {
            receiveNpcPos = TaskManager.Instance.practiceTaskDic[currentTaskId].npcPosSubmit;
        }

        PathSearch.Instance.SearchBestPath(startPos, receiveNpcPos);
        PathSearch.Instance.SetContrail();

        HideTaskPanel();
    }

    /// <summary>
    /// Shows the move button for every task type except 3. It reads mainLineTaskDic, so info must
    /// be a main-line task.
    /// </summary>
    void SetEachBtnVisibleValue(BaseTaskInfo info)
    {
        TaskInfo taskInfo = TaskManager.Instance.mainLineTaskDic[info.curTaskID];
        if (taskInfo.taskType != 3)
            NGUITools.SetActive(moveBtnObject, true);
        else
            NGUITools.SetActive(moveBtnObject, false);
    }

    void StartGuideBtnClick() {
        // Starts the guide and then closes this panel.
        GuideManager.Instance.StartGuide();
        this.Close();
    }

    void HideTaskPanel() {
        Close();
    }
}
