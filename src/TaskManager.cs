/*
 * Tracks main-line and practice (nation) tasks for the local player and keeps them in step with
 * the server. Start loads the config tables and registers socket listeners, then builds one entry
 * per main-line config row. Once the player is created, a task list request is sent; its reply
 * prunes finished main-line chains, merges server state and then asks for the nation task list,
 * whose reply starts the practice cold-down timer and shows the entry button. Accept, submit and
 * refresh replies update the shared taskDataList and nationTaskArray, and the open panels are
 * refreshed from them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TaskManager : ISystem
{
    /// <summary>
    /// Config tables keyed by task id. Lookups below use the indexer, so an id missing from its
    /// table throws KeyNotFoundException.
    /// </summary>
    public Dictionary<int, TaskInfo> mainLineTaskDic;
    public Dictionary<int, PracticeTask> practiceTaskDic;
    public Dictionary<int, Goods> goodDic;
    /// <summary>
    /// Client task entries: one per main-line config row at load, with practice entries added from
    /// server replies and entries removed once they are submitted or pruned.
    /// </summary>
    public List<BaseTaskInfo> taskDataList;
    private EnterTaskButton taskEnterButton;
    private MainLineTaskPanel mainLinePanel;
    private PracticeTaskPanel practicePanel;
    public NpcDialogPopup dialogPopup;
    /// <summary>
    /// Set by JudgeEnterButtonVisibleValue to the first main-line entry it finds available, and
    /// cleared when nothing is.
    /// </summary>
    public BaseTaskInfo curMainLineTask;
    public int curProgressTaskId;
    public int playerLevel;
    public int dailyTaskCount;
    public int dailyRefreshCount;
    /// <summary>
    /// Remaining practice cold-down, recomputed each tick from begainColdTime and the server time
    /// elapsed since begainSvrTime.
    /// </summary>
    public int pracColdTime;
    private TimerProc coldTimer;
    public bool silverIsChecked = false;
    public bool goldIsChecked = false;
    public bool isSubmitting = false;
    public bool isRefreshing = false;
    private long begainSvrTime;
    private int begainColdTime;
    private MessageBox mbox;

    public int baseUniqueId = 1000;
    public int maxPracNum = 10;
    public int maxRefreshNum = 5;

    /// <summary>
    /// Six slots for the offered nation tasks; each list or refresh reply fills slot i from
    /// nations[i], so a reply may carry at most six ids.
    /// </summary>
    public BaseTaskInfo[] nationTaskArray = new BaseTaskInfo[6];

    /// <summary>
    /// True until the first nation task list reply arrives, which lets opening the nation panel
    /// trigger the request before then.
    /// </summary>
    private bool canReuqestNationTask = true;
    public TaskManager()
    {
        // The newest instance becomes the static Instance; ShutDown clears it.
        Instance = this;
    }

    public static TaskManager Instance
    {
        get;
        private set;
    }

    public void Start()
    {

        // The tables and taskDataList must exist before InitTaskManager, since LoadAllTaskData
        // reads mainLineTaskDic and adds to taskDataList.
        mainLineTaskDic = TableMgr.Instance.GetConfig<TaskInfo>();
        practiceTaskDic = TableMgr.Instance.GetConfig<PracticeTask>();
        goodDic = TableMgr.Instance.GetConfig<Goods>();
        taskDataList = new List<BaseTaskInfo>();
        SocketClient.Instance.AddListener(new TaskList_Resp(), OnReceiveTaskList);
        SocketClient.Instance.AddListener(new SubmitTask_Resp(), OnReceiveSubmitTask);
        SocketClient.Instance.AddListener(new AcceptTask_Resp(), OnReceiveAcceptTask);
        SocketClient.Instance.AddListener(new NationTask_Resp(), OnReceiveNationTaskList);
        SocketClient.Instance.AddListener(new RefNationTask_Resp(), OnReceiveRefreshNationTask);

        InitTaskManager();
    }

    private void InitTaskManager()
    {
        LoadAllTaskData();
        ActorManager.Instance.LevelUp += OnLevelUp;
        // Login chain: player created, task list request sent, then OnReceiveTaskList, which in
        // turn requests the nation list.
        ActorManager.Instance.OnCreatePlayerOver += RequestTaskList;//登录完成的时候
    }

    //Judge and create taskEnterButton
    public void CreateTaskEnterBtn()
    {
        bool judge = JudgeEnterButtonVisibleValue();
        if (judge == false)
        {
            if (taskEnterButton != null)
            {
                taskEnterButton.SetVisible(false);
            }
            return;
        }

        if (taskEnterButton == null)
        {
            // Created once and reused; DisableEnterButton clears the reference when the UI closes,
            // so the next visible call builds a new button and records its local position again.
            taskEnterButton = UIBase.CreateUI<EnterTaskButton>("Prefabs/UI/TaskEnterButton");
            taskEnterButton.OnUIClosed += DisableEnterButton;
            taskEnterButton.savedBtnPos = taskEnterButton.transform.localPosition;
            taskEnterButton.name = "TaskEnterButton";
        }
        else
        {
            taskEnterButton.SetVisible(true);
        }
    }

    private void OnLevelUp(int id, int lv)
    {
        // Level-ups only refresh the button in the RegionalMap scene, and only for the main
        // player.
        if (Application.loadedLevelName != "RegionalMap")
        {
            return;
        }

        if (id == ActorManager.Instance.GetMainPlayerId())
        {
            playerLevel = ActorManager.Instance.GetMainPlayerLevel();
            CreateTaskEnterBtn();
        }
    }

    public void RequestRefreshNationTask(int refreshType)
    {
        // Counts offered nation tasks whose id is 4; with two or more, the refresh waits for the
        // player to confirm in a message box.
        int knightTaskCount = 0;
        for (int i = 0; i < nationTaskArray.Length; i++)
        {
            if (nationTaskArray[i] != null && nationTaskArray[i].curTaskID == 4)
            {
                knightTaskCount++;
            }
        }
        if (knightTaskCount >= 2)
        {
            // A box is only opened when none is stored, and the request is then sent from the
            // RequestResfresh coroutine instead of here.
            if (mbox == null)
            {
                string text = "您已经获得两个超级修炼任务，还要继续刷新吗?";
                mbox = MessageBox.Create(MsgBoxBtn.Both);
                mbox.SetText(text);
                Fiber.Instance.StartCoroutine(RequestResfresh(refreshType));
            }

        }
        else
        {
            RefNationTask_Req req = new RefNationTask_Req();
            req.type = refreshType;
            SocketClient.Instance.Write(req);
            // isRefreshing stays true until OnReceiveRefreshNationTask; a nation panel opened
            // meanwhile greys its refresh control.
            isRefreshing = true;

            if (practicePanel != null)
            {
                practicePanel.refreshType = refreshType;
                practicePanel.SetRefreshGray();
            }
        }
    }

    private IEnumerator RequestResfresh(int refreshType)
    {
        // Blocks until the modal box returns; on Cancel nothing is sent and isRefreshing is
        // untouched.
        yield return Fiber.Instance.StartCoroutine(mbox.DoModel());

        if (mbox.status == MsgBoxClick.Cancel)
        {
            yield return null;
        }
        else
        {
            RefNationTask_Req req = new RefNationTask_Req();
            req.type = refreshType;
            SocketClient.Instance.Write(req);
            isRefreshing = true;

            if (practicePanel != null)
            {
                practicePanel.refreshType = refreshType;
                practicePanel.SetRefreshGray();
            }
        }
    }

    private void OnReceiveRefreshNationTask(object msg)
    {
        // Cleared before the errno check, so a failed refresh also unlocks the refresh state.
        isRefreshing = false;
        RefNationTask_Resp resp = msg as RefNationTask_Resp;

        if (resp.errno != 0)
        {
            ShowTaskSystemErrorNum(resp.errno);
            return;
        }

        dailyTaskCount = resp.accept;
        dailyRefreshCount = resp.fresh;

        // All six slots are cleared first, so slots beyond the new list stay null. Entries here
        // get both uniqueId and tempId set to their slot index.
        for (int i = 0; i < nationTaskArray.Length; i++)
        {
            nationTaskArray[i] = null;
        }

        int nationTaskCount = 0;

        for (int i = 0; i < resp.nations.Length; i++)
        {
            BaseTaskInfo info = new BaseTaskInfo();
            info.curTaskID = resp.nations[i];
            info.taskPrimaryType = 2;
            info.taskStatus = 0;
            info.uniqueId = nationTaskCount;
            nationTaskArray[i] = info;
            info.tempId = nationTaskCount;
            nationTaskCount++;
        }

        // The panel resets its timer label, rebuilds its menu and re-colours the refresh control.
        if (practicePanel != null)
        {
            practicePanel.ResetRemainTimeLable();
            practicePanel.CreateTaskMenu();
            practicePanel.SetRefreshColored();
        }
    }

    //Judge the taskEnterButton visible or not
    public bool JudgeEnterButtonVisibleValue()
    {
        // Entries are scanned in list order and the first match wins. Submitted entries are
        // skipped, a main-line entry needs its predecessor absent or submitted and a demand level
        // no higher than playerLevel, and any non-submitted NationAmount entry makes the button
        // visible.
        foreach (BaseTaskInfo btask in taskDataList)
        { if (btask.taskStatus == (int)TaskStatusState.Submited)
            { }
            else if (btask.taskPrimaryType == (int)TaskType.MainLine)
            {
                int demandLv = mainLineTaskDic[btask.curTaskID].demandLevel;
                int preID = mainLineTaskDic[btask.curTaskID].preTaskID;
                BaseTaskInfo preTaskInfo = taskDataList.Find(p => p.curTaskID == preID);

                #region already get task but never get the reward

                if (preTaskInfo != null && preTaskInfo.taskStatus != (int)TaskStatusState.Submited)
                {
                    continue;
                }

                if (btask.taskStatus != (int)TaskStatusState.Submited)
                {
                    if (demandLv > playerLevel)
                    {
                        continue;
                    }
                    // Example: playerLevel 10 with the first pending main-line entry needing level
                    // 12 is skipped, and a later entry needing 8 becomes curMainLineTask.
                    curMainLineTask = btask;
                    return true;
                }

                #endregion
            }
            else if (btask.taskPrimaryType == (int)TaskType.NationAmount && btask.taskStatus != (int)TaskStatusState.Submited)
            {
                // This return leaves curMainLineTask unchanged.
                return true;
            }
        }

        curMainLineTask = null;
        return false;
    }

    private void DisableEnterButton(UIBase ui)
    {
        if (taskEnterButton != null)
        {
            taskEnterButton = null;
        }
    }

    private void LoadAllTaskData()
    {
        // Entries start with only id, type and predecessor; uniqueId 0 means not yet accepted on
        // the server.
        foreach (TaskInfo value in mainLineTaskDic.Values)
        {
            BaseTaskInfo info = new BaseTaskInfo();
            info.curTaskID = value.currentTaskID;
            info.taskPrimaryType = (int)TaskType.MainLine;
            info.preTaskId = value.preTaskID;
            taskDataList.Add(info);
        }
    }

    #region Request & Response

    private void RequestTaskList(ActorList_Resp resp)
    {
        // Only a successful actor list reply triggers the task list request.
        if (resp.errno == 0)
        {
            TaskList_Req req = new TaskList_Req();
            req.flag = 0;
            SocketClient.Instance.Write(req);
        }
    }

    public void AcceptTaskByID(TaskPrimaryType type, int id)
    {
        AcceptTask_Req req = new AcceptTask_Req();
        req.taskid = id;
        req.exertask = (int)type;
        SocketClient.Instance.Write(req);
    }

    private void OnReceiveTaskList(object msg)
    {
        TaskList_Resp respData = msg as TaskList_Resp;//received msg
        if (respData.errno != 0)
        {
            ShowTaskSystemErrorNum(respData.errno);
            return;
        }
        Debugger.Log("receive task data, Last TaskId is " + respData.lastid);

        int tempId = 0;

        #region Delete the completed Main Task

        // Walks the predecessor chain back from lastid and removes each link. Example: chain 101
        // to 102 to 103 with lastid 102 removes 102, then 101, leaving 103. The loop stops at the
        // first predecessor id not present in the list.
        BaseTaskInfo delInfo = taskDataList.Find(temp => temp.curTaskID == respData.lastid);
        while (delInfo != null)
        {
            taskDataList.Remove(delInfo);
            // The lambda reads delInfo while Find runs, so it still sees the entry just removed
            // before the assignment.
            delInfo = taskDataList.Find(temp => temp.curTaskID == delInfo.preTaskId);
        }
        #endregion

        foreach (TQuestData data in respData.quests)
        {
            #region Operation of current Data

            // Merges server state into the existing main-line entry; an entry whose uniqueId comes
            // back 0 is accepted straight away.
            if (mainLineTaskDic.ContainsKey(data.taskid))
            {
                BaseTaskInfo btask = taskDataList.Find(p => p.curTaskID == data.taskid);
                btask.uniqueId = data.id;
                btask.taskStatus = data.status;
                btask.taskProgress = data.value;
                btask.acceptTime = data.acptime;
                btask.taskPrimaryType = (int)TaskType.MainLine;

                if (btask.uniqueId == 0)
                {
                    AcceptTaskByID(TaskPrimaryType.MainLine, btask.curTaskID);
                }
            }

            // Submitted practice quests are ignored; others are matched by server id and added
            // only if no entry has that uniqueId yet, numbered with tempId in arrival order.
            if (practiceTaskDic.ContainsKey(data.taskid))
            {
                if (data.status == (int)TaskStatusState.Submited)
                {
                    continue;
                }

                BaseTaskInfo btask = taskDataList.Find(temp => temp.uniqueId == data.id);

                if (btask == null)
                {
                    //服务器端梦游任务在获得奖励后就结束了，客户端的任务集合中需要加上这个进度任务
                    BaseTaskInfo newPracTask = new BaseTaskInfo();
                    newPracTask.curTaskID = data.taskid;
                    newPracTask.uniqueId = data.id;
                    newPracTask.taskStatus = data.status;
                    newPracTask.taskPrimaryType = (int)TaskType.NationAmount;
                    newPracTask.taskProgress = data.value;
                    newPracTask.acceptTime = data.acptime;
                    newPracTask.tempId = tempId;

                    taskDataList.Add(newPracTask);
                    tempId++;
                }
            }
            #endregion
        }
        // The nation list is always requested after a successful task list, which is what later
        // shows the entry button.
        RequestNationTaskList();
    }

    private void RequestNationTaskList()
    {
        for (int i = 0; i < nationTaskArray.Length; i++)
        {
            nationTaskArray[i] = null;
        }

        NationTask_Req req = new NationTask_Req();
        SocketClient.Instance.Write(req);
    }

    private void OnReceiveNationTaskList(object msg)
    {
        // playerLevel is refreshed here even when the reply carries an error.
        playerLevel = ActorManager.Instance.GetMainPlayerLevel();
        NationTask_Resp resp = msg as NationTask_Resp;
        if (resp.errno != 0)
        {
            ShowTaskSystemErrorNum(resp.errno);
            return;
        }
        Debugger.Log("receive practice task list");
        maxPracNum = resp.pracTaskLimit;
        dailyRefreshCount = resp.fresh;
        dailyTaskCount = resp.accept;
        pracColdTime = resp.lastAccept;
        // Snapshot of the cold-down and server time; ColdTimeDecrease counts down from these.
        begainColdTime = pracColdTime;
        begainSvrTime = FrameWork.Instance.ServerTime;
        StartTimer();

        int tempId = 0;

        for (int i = 0; i < resp.nations.Length; i++)
        {
            BaseTaskInfo info = new BaseTaskInfo();
            info.curTaskID = resp.nations[i];
            info.taskPrimaryType = (int)TaskType.NationAmount;
            info.taskStatus = 0;
            info.tempId = tempId;
            nationTaskArray[i] = info;
            tempId++;
        }
        // Stops ShowNationTaskPanel from requesting again and lets it build the menu directly.
        canReuqestNationTask = false;
        CreateTaskEnterBtn();
        GuideManager.Instance.JudgeGuide();
    }

    private void OnReceiveAcceptTask(object msg)
    {
        AcceptTask_Resp resp = msg as AcceptTask_Resp;
        if (resp.errno != 0)
        {
            // This code means the task is already accepted, so it is only logged, with no error
            // tip.
            if (resp.errno == 7146)//任务正在进行中的错误码
            {
                Debugger.Log("the task have been Accepted");
                return;
            }
            ShowTaskSystemErrorNum(resp.errno);
            return;
        }
        Debugger.Log("receive accept task, taskid :" + resp.taskid);

        #region 返回接取的MainTask或者Practice的Id
        // Main-line reply: the first entry with this task id takes the server id, and a configured
        // guideId starts the guide.
        if (mainLineTaskDic.ContainsKey(resp.taskid))
        {
            foreach (BaseTaskInfo btask in taskDataList)
            {
                if (btask.curTaskID == resp.taskid)
                {
                    btask.uniqueId = resp.id;
                    if (btask.taskPrimaryType == (int)TaskType.MainLine)
                    {
                        TaskInfo info = mainLineTaskDic[btask.curTaskID];
                        if (info.guideId != 0)
                        {
                            GuideManager.Instance.StartGuide();
                        }
                    }
                    break;
                }
            }
        }
        else //Practice Task
        {
            // Any id not in the main-line table is treated as a practice task: a new entry is
            // added and the cold-down restarts from acpColdTime.
            BaseTaskInfo practask = new BaseTaskInfo();
            practask.curTaskID = resp.taskid;
            practask.uniqueId = resp.id;
            practask.taskPrimaryType = (int)TaskType.NationAmount;
            practask.taskProgress = 0;
            practask.taskStatus = 0;
            taskDataList.Add(practask);

            pracColdTime = resp.acpColdTime;
            begainColdTime = pracColdTime;
            begainSvrTime = FrameWork.Instance.ServerTime;
            StartTimer();
        }
        #endregion
        CreateTaskEnterBtn();
        GuideManager.Instance.JudgeGuide();
    }

    public void GetRewardEvent(int id)
    {
        // isSubmitting blocks repeat submits until OnReceiveSubmitTask clears it.
        if (isSubmitting)
        {
            return;
        }

        Debugger.Log("request task reward, taskid = " + id);

        int uniqueId = 0;
        // The server is sent the entry's uniqueId, not the config task id.
        BaseTaskInfo btask = Instance.taskDataList.Find(p => p.curTaskID == id);
        if (btask == null)
        {
            mainLinePanel.Close();
            return;
        }
        uniqueId = btask.uniqueId;


        SubmitTask_Req req = new SubmitTask_Req();
        req.id = uniqueId;
        SocketClient.Instance.Write(req);
        isSubmitting = true;
        if (mainLinePanel != null)
        {
            mainLinePanel.Close();
        }
    }

    private void OnReceiveSubmitTask(object msg)
    {
        // Cleared before the errno check, so a failed submit allows a retry.
        isSubmitting = false;
        SubmitTask_Resp resp = msg as SubmitTask_Resp;
        if (resp.errno != 0)
        {
            ShowTaskSystemErrorNum(resp.errno);
            return;
        }

        Debugger.Log("receive submit task");

        int taskID = resp.taskid;
        // The submitted entry leaves taskDataList, so later predecessor lookups no longer find it
        // and treat the chain as open.
        BaseTaskInfo btask = taskDataList.Find(p => p.curTaskID == taskID);
        if (btask != null)
        {
            btask.taskStatus = (int)TaskStatusState.Submited;
            taskDataList.Remove(btask);
        }


        // A follow-up task from the server is added as a not-accepted NationAmount entry.
        if (resp.nextTaskid != 0)
        {
            BaseTaskInfo newTask = new BaseTaskInfo();
            newTask.curTaskID = resp.nextTaskid;
            newTask.uniqueId = resp.nextId;
            newTask.taskPrimaryType = (int)TaskType.NationAmount;
            newTask.taskProgress = 0;
            newTask.taskStatus = (int)TaskStatusState.NotAccepted;
            taskDataList.Add(newTask);
        }

        // Rechecks every main-line entry and accepts those now available: not-accepted entries
        // above the player's level and entries with an unsubmitted predecessor are skipped, and
        // only entries with uniqueId 0 are sent.
        foreach (BaseTaskInfo btask1 in Instance.taskDataList)
        {
            if (btask1.taskPrimaryType == (int)TaskType.MainLine)
            {
                TaskInfo task = mainLineTaskDic[btask1.curTaskID];
                int taskLv = task.demandLevel;
                int playerLv = ActorManager.Instance.GetMainPlayer().level;
                if (btask1.taskStatus == 0 && taskLv > playerLv)
                {
                    continue;
                }

                int preID = Instance.mainLineTaskDic[btask1.curTaskID].preTaskID;
                BaseTaskInfo preTaskInfo = Instance.taskDataList.Find(p => p.curTaskID == preID);
                if (preID != 0 && preTaskInfo != null && preTaskInfo.taskStatus != (int)TaskStatusState.Submited)
                {
                    continue;
                }

                if (btask1.uniqueId == 0)
                {
                    AcceptTaskByID(TaskPrimaryType.MainLine, btask1.curTaskID);
                }
            }
        }
        // An open main-line panel is closed and rebuilt; ShowTaskPanel only creates one after
        // OnMainLinePanelClosed has cleared mainLinePanel.
        CreateTaskEnterBtn();
        if (mainLinePanel != null)
        {
            mainLinePanel.Close();
            ShowTaskPanel();
        }
    }
    #endregion

    #region UICommandHandler
    [UICommandHandler("ShowTaskPanel")]
    public UIBase ShowMainLineTaskPanel(bool flag)
    {
        // flag false closes an open panel and returns null; flag true creates one if none exists;
        // otherwise the current panel, possibly null, is returned.
        if (!flag && mainLinePanel != null)
        {
            mainLinePanel.Close();
            mainLinePanel = null;

            return null;
        }

        if (flag && mainLinePanel == null)
        {
            mainLinePanel = UIBase.CreateUI<MainLineTaskPanel>("Prefabs/UI/TaskPanel");
            mainLinePanel.OnUIClosed += OnMainLinePanelClosed;
            mainLinePanel.taskRewardEvent += GetRewardEvent;
            mainLinePanel.showTaskDetailEvent += ShowTaskDetailEvent;
        }
        return mainLinePanel;
    }

    [UICommandHandler("ShowNationTaskPanel")]
    private UIBase ShowNationTaskPanel(bool flag)
    {
        // Before the first nation list reply, each call re-requests the list, which clears
        // nationTaskArray.
        if (canReuqestNationTask)
        {
            RequestNationTaskList();
        }
        if (!flag && practicePanel != null)
        {
            practicePanel.Close();
            practicePanel = null;
            return null;
        }

        if (flag && practicePanel == null)
        {
            practicePanel = UIBase.CreateUI<PracticeTaskPanel>("Prefabs/UI/PracticeTaskPanel");
            practicePanel.OnUIClosed += OnDailyTaskPanelClosed;
            practicePanel.refreshEvent += RequestRefreshNationTask;
            // The menu is built here only when the list has already arrived; otherwise it is built
            // from the reply path.
            if (!canReuqestNationTask)
            {
                practicePanel.CreateTaskMenu();
            }
            if (isRefreshing)
            {
                practicePanel.SetRefreshGray();
            }
        }
        return practicePanel;
    }

    private void OnDailyTaskPanelClosed(UIBase ui)
    {
        if (practicePanel != null)
        {
            practicePanel = null;
        }

    }

    private void OnMainLinePanelClosed(UIBase ui)
    {
        if (mainLinePanel != null)
        {
            mainLinePanel = null;
        }
    }

    public void ShowTaskPanel()
    {
        if (mainLinePanel != null)
        {
            return;
        }

        mainLinePanel = UIBase.CreateUI<MainLineTaskPanel>("Prefabs/UI/TaskPanel");
        mainLinePanel.OnUIClosed += OnMainLinePanelClosed;
        mainLinePanel.taskRewardEvent += GetRewardEvent;
        mainLinePanel.showTaskDetailEvent += ShowTaskDetailEvent;
    }

    public void ShowNationPanel()
    {
        if (practicePanel != null)
        {
            return;
        }
        // Unlike ShowNationTaskPanel, this path has no close handler; a closed panel compares
        // equal to null above.
        practicePanel = UIBase.CreateUI<PracticeTaskPanel>("Prefabs/UI/PracticeTaskPanel");
        practicePanel.refreshEvent += RequestRefreshNationTask;
    }

    private void ShowTaskDetailEvent(int id)
    {
        // The entry's type picks the table: non-NationAmount ids read mainLineTaskDic,
        // NationAmount ids read practiceTaskDic, and both fill labels on mainLinePanel.
        BaseTaskInfo btask = Instance.taskDataList.Find(p => p.curTaskID == id);
        if (btask == null)
        {
            return;
        }

        if (btask.taskPrimaryType != (int)TaskType.NationAmount)
        {
            TaskInfo taskInfo = new TaskInfo();
            taskInfo = Instance.mainLineTaskDic[id];
            mainLinePanel.ResetLabelsWithMainLineDic(taskInfo, btask);
        }
        else
        {
            PracticeTask pracInfo = new PracticeTask();
            pracInfo = Instance.practiceTaskDic[id];
            mainLinePanel.ResetLabelsWithDailyDic(pracInfo, btask);
        }
    }
    #endregion
    /// <summary>
    /// True as soon as any NationAmount entry exists, whatever its status.
    /// </summary>
    public bool IfHavePracTask()
    {
        foreach (BaseTaskInfo tInfo in taskDataList)
        {
            if (tInfo.taskPrimaryType == (int)TaskType.NationAmount)
            {
                return true;
            }
        }
        return false;
    }

    //Judge the npc whether is refer to a task
    public bool IsTaskNpc(int npcId)
    {
        foreach (BaseTaskInfo taskInfo in taskDataList)
        {
            // Only not-accepted entries count; main-line ones also need an open predecessor and
            // enough level before the target NPC is compared.
            if (taskInfo.taskStatus == (int)TaskStatusState.NotAccepted)
            {
                if (taskInfo.taskPrimaryType == (int)TaskType.MainLine)
                {
                    TaskInfo mainInfo = mainLineTaskDic[taskInfo.curTaskID];
                    int preId = mainLineTaskDic[taskInfo.curTaskID].preTaskID;
                    BaseTaskInfo preTaskInfo = taskDataList.Find(tem => tem.curTaskID == preId);
                    if (preTaskInfo != null && preTaskInfo.taskStatus != (int)TaskStatusState.Submited)
                    { continue; }

                    if (mainInfo.demandLevel > playerLevel)
                    { continue; }

                    if (mainInfo.taskTargetID == npcId)
                    {
                        return true;
                    }
                }
                else if (taskInfo.taskPrimaryType == (int)TaskType.NationAmount)
                {
                    PracticeTask practiceInfo = practiceTaskDic[taskInfo.curTaskID];

                    if (practiceInfo.taskTargetID == npcId)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public void KillNpcOver(List<ActorData> aList)
    {
        List<int> targetTempIdList = new List<int>();

        foreach (ActorData ac in aList)
        {
            targetTempIdList.Add(ac.id);
        }

        // Main-line entries count kills of their target whatever their status, except when their
        // predecessor is unsubmitted, taskType is 2 or the player is below the demand level.
        foreach (BaseTaskInfo btask in taskDataList)
        {
            if (btask.taskPrimaryType == (int)TaskType.MainLine)
            {
                TaskInfo curTask = mainLineTaskDic[btask.curTaskID];

                int targetId = curTask.taskTargetID;
                int killCount = 0;

                BaseTaskInfo preTask = taskDataList.Find(temp => temp.curTaskID == curTask.preTaskID);

                if (preTask != null && preTask.taskStatus != (int)TaskStatusState.Submited)
                {
                    continue;
                }

                // Stores the main player's current level in playerLevel on each main-line entry
                // checked.
                playerLevel = ActorManager.Instance.GetMainPlayer().level;
                if (curTask.taskType == 2 || playerLevel < curTask.demandLevel)
                {
                    continue;
                }

                foreach (int temp in targetTempIdList)
                {
                    if (temp == targetId)
                    {
                        killCount++;
                    }
                }

                // Progress is clamped to targetNumber. Example: target 5, progress 3 and 4
                // matching kills gives status CompleteUnSubmit and progress 5.
                if (killCount + btask.taskProgress >= curTask.targetNumber)
                {
                    btask.taskStatus = (int)TaskStatusState.CompleteUnSubmit;
                    btask.taskProgress = curTask.targetNumber;

                    continue;
                }

                btask.taskProgress += killCount;
            }
            else if (btask.taskStatus == (int)TaskStatusState.NotAccepted)
            {
                // Other entries count only while not accepted, using the practice table and the
                // same clamp to targetNumber.
                PracticeTask curTask = practiceTaskDic[btask.curTaskID];

                int targetId = curTask.taskTargetID;
                int killCount = 0;

                foreach (int temp in targetTempIdList)
                {
                    if (temp == targetId)
                    {
                        killCount++;
                    }
                }

                if (killCount + btask.taskProgress >= curTask.targetNumber)
                {
                    btask.taskStatus = (int)TaskStatusState.CompleteUnSubmit;
                    btask.taskProgress = curTask.targetNumber;
                }
                else
                {
                    btask.taskProgress += killCount;
                }
            }
        }

    }

    //only for practice
    private void StartTimer()
    {
        // A cold-down of zero or less is stored as 0 and no timer is started.
        if (pracColdTime > 0)
        {
            if (coldTimer == null)
            {
                // Only one timer runs at a time; a restart while it runs just updates the snapshot
                // it reads.
                coldTimer = new TimerProc(1000, ColdTimeDecrease, true);
                Timer.Instance.Add(coldTimer);
            }
        }
        else
        {
            pracColdTime = 0;
        }
    }

    private void ColdTimeDecrease(object msg)
    {
        if (pracColdTime > 1)
        {
            // Example: begainColdTime 60 and 15 elapsed server time gives 45.
            int pracTimeCount = (int)(FrameWork.Instance.ServerTime - begainSvrTime);
            pracColdTime = begainColdTime - pracTimeCount;
        }
        else
        {
            // At 1 or below the timer is removed and the cold-down set to 0, so the panel label
            // shows zero on this last tick.
            Timer.Instance.Remove(coldTimer);
            coldTimer = null;
            pracColdTime = 0;
        }

        if (practicePanel != null)
        {
            practicePanel.ResetRemainTimeLable();
        }
    }

    private void ShowTaskSystemErrorNum(int errNum)
    {
        ErrorTips.Instance.ShowErrorInfo(errNum);
    }

    public void ShutDown()
    {
        // Only the static reference is cleared; socket listeners and ActorManager events stay
        // registered.
        Instance = null;
    }
}
