/*
 * Runs the tutorial guide that is tied to main-line tasks. At Start, guide table rows become
 * GuideInfo steps. JudgeGuide and GetCurrentGuideInfo pick the step for the current unfinished
 * main-line task, and StartGuide shows a mask, an NPC talk tip and an arrow over the named UI
 * object. Clicking that object, or closing the step's panel, reaches OnGuideBtnClick, which marks
 * the step finished, undoes any HUD scrolling, follows nextId and runs StartGuide again one frame
 * later. curGuideInfo, the saved HUD position and clip range, and the detached drag panel are
 * shared across these calls, so the HUD changes made in GetSpecialItemName depend on the restore
 * in OnGuideBtnClick.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class GuideManager : ISystem
{
    public static GuideManager Instance { get; private set; }

    /// <summary>
    /// Vertical spacing per visible HUD menu entry, used to scroll the HUD so the target entry
    /// comes into view.
    /// </summary>
    private const float hudItemDiffY = 90f;

    public GuideMaskPanel guideMaskPanel = null;

    public GuideNpcTip guideNpcTip = null;

    public GameObject guideMaskObject = null;

    /// <summary>
    /// Step being shown; null means no guide is active, and StartGuide then does nothing.
    /// </summary>
    public GuideInfo curGuideInfo;

    /// <summary>
    /// Target object of the current step; cleared when the target cannot be found.
    /// </summary>
    public GameObject savedObject;

    public GameObject guideArrow;

    public Transform savedTran;

    /// <summary>
    /// Id of the task whose guide chain was last picked; OnFinishFinal converts the main-line task
    /// only while this still matches it.
    /// </summary>
    int tempTaskID;

    /// <summary>
    /// Drag panel taken from a HUD entry while that entry is targeted; ResetHudItemSubPanel hands
    /// it back.
    /// </summary>
    UIDraggablePanel hudSubPanel;

    public Dictionary<int, GuideTable> guideDic = new Dictionary<int, GuideTable>();
    //保存guide信息
    public List<GuideInfo> guideInfoList = new List<GuideInfo>();

    //hud 界面位置
    Vector3 savedHudPanelPos = Vector3.zero;

    //cliprange
    private Vector4 savedCLipRange = Vector4.zero;

    /// <summary>
    /// nextId value that marks the last step of a chain.
    /// </summary>
    const int noneNextId = 0;

    public string KBackPackSkillItem = "BackPackSkillItem";

    /// <summary>
    /// panelName value meaning the step has no panel whose closing completes it.
    /// </summary>
    public string KNullPanelName = "pass";

    /// <summary>
    /// This and KDropSureBtn are target names whose step is marked finished when the target is not
    /// on screen.
    /// </summary>
    public string KUpgradeCLose = "UpgradeClose";

    public string KDropSureBtn = "DropButton";

    public string KAutoOnLine = "StopOnLineBtn";

    /// <summary>
    /// guideId value meaning a task has no guide.
    /// </summary>
    private const int noGuideId = 0;
    public GuideManager()
    {
        Instance = this;
    }

    public void Start()
    {
        guideDic = TableMgr.Instance.GetConfig<GuideTable>();

        InitGuideInfoList();
        // Every scene load is checked, but only RegionalMap with a main player present resumes the
        // guide.
        FrameWork.Instance.OnLevelLoad += OnEnterNewScene;
    }

    void OnEnterNewScene(string s)
    {
        if (s == "RegionalMap" && ActorManager.Instance.GetMainPlayer() != null)
        {
            StartGuide();
        }
    }

    /// <summary>
    /// 引导是否可用
    /// </summary>
    public void JudgeGuide()
    {
        // The HUD position and clip range are saved before any step can scroll the HUD, because
        // SetHudPanelBack restores exactly these values.
        if (Hud.Instance != null)
        {
            savedHudPanelPos = Hud.Instance.panel.transform.localPosition;
            savedCLipRange = Hud.Instance.panel.clipRange;
        }
        

        // The first main-line task that is directed or has a guide, is not finished, and whose
        // demandLevel the player meets starts the guide; tasks above the player's level are
        // skipped. A curTaskID absent from mainLineTaskDic throws.
        foreach (var info in TaskManager.Instance.taskDataList)
        {
            if (info.taskPrimaryType == (int)TaskPrimaryType.MainLine)
            {
                TaskInfo taskInfo = TaskManager.Instance.mainLineTaskDic[info.curTaskID];

                if (taskInfo.taskType == (int)TaskType.Directed || taskInfo.guideId != noGuideId)
                {
                    if (info.taskStatus != (int)TaskStatus.Finish )
                    {
                        int lv = ActorManager.Instance.GetMainPlayer().level;
                        if (taskInfo.demandLevel > lv)
                        {
                            continue;
                        }

                        GetCurrentGuideInfo();

                        StartGuide();

                        break;
                    }
                }
            }
        }
        
    }

    /// <summary>
    /// 初始化GuideInfoList
    /// </summary>
    private void InitGuideInfoList()
    {
        // Every step starts as UnFinish; progress is kept only in these objects.
        foreach (var info in guideDic.Values)
        {
            GuideInfo guideInfo = new GuideInfo();

            guideInfo.direction = info.direction;
            guideInfo.guideId = info.guideId;
            guideInfo.nextId = info.nextId;
            guideInfo.talk = info.talk;
            guideInfo.belongTo = info.belongTo;
            guideInfo.targetName = info.targetName;
            guideInfo.panelName = info.panelName;
            guideInfo.keyStep = info.keyStep;
            guideInfo.status = GuideStatus.UnFinish;

            guideInfoList.Add(guideInfo);
        }
    }

    /// <summary>
    /// 获取当前的指引信息
    /// </summary>
    private void GetCurrentGuideInfo()
    {
        // A task is skipped while the task matching its preTaskID is still Going. The first
        // unfinished main-line task without a guide stops the whole scan. A new step is chosen
        // only when none is current or the current one is finished.
        foreach (var info in TaskManager.Instance.taskDataList)
        {
            if (info.taskPrimaryType == (int)TaskPrimaryType.MainLine)
            {
                TaskInfo tInfo = TaskManager.Instance.mainLineTaskDic[info.curTaskID];

                BaseTaskInfo bInfo = TaskManager.Instance.taskDataList.Find(temp => temp.curTaskID == tInfo.preTaskID);

                if (bInfo != null)
                {
                    if (bInfo.taskStatus == (int)TaskStatus.Going)
                    {
                        continue;
                    }
                }


                if (info.taskStatus != (int)TaskStatus.Finish)
                {
                    if (tInfo.guideId == noGuideId)
                    {
                        return;
                    }

                    if (curGuideInfo != null)
                    {
                        if (curGuideInfo.status == GuideStatus.Finish)
                        {
                            tempTaskID = tInfo.currentTaskID;
                            GetGuideInfoWithTaskInfo(tInfo.guideId);
                        }
                    }
                    else
                    {
                        tempTaskID = tInfo.currentTaskID;
                        GetGuideInfoWithTaskInfo(tInfo.guideId);
                    }

                    
                }
            }
        }
    }

    

    /// <summary>
    /// Expects gId to be in guideInfoList. An unfinished step becomes current; otherwise nextId
    /// links are followed to the first unfinished step. Example: in chain 1→2→3 with 1 and 2
    /// finished, step 3 is chosen. A fully finished chain clears curGuideInfo and closes the mask,
    /// arrow and tip.
    /// </summary>
    private void GetGuideInfoWithTaskInfo(int gId)
    {
        GuideInfo guideInfo = guideInfoList.Find(temp => temp.guideId == gId);
        if (guideInfo.status != GuideStatus.UnFinish)
        {
            curGuideInfo = guideInfo;

            while (curGuideInfo.status != GuideStatus.UnFinish)
            {
                if (curGuideInfo.nextId != noneNextId)
                {
                    curGuideInfo = guideInfoList.Find(temp => temp.guideId == curGuideInfo.nextId);
                }else
                {
                    curGuideInfo = null;
                    CloseGuideMaskPanel();
                    break;
                }

            }
            
        }else
        {
            curGuideInfo = guideInfo;
        }
    }


    /// <summary>
    /// 生成引导箭头
    /// </summary>
    /// <param name="tran"></param>
    public void CreateGuideArrow(Transform tran)
    {
        // A null transform only clears savedTran and leaves any existing arrow in place; otherwise
        // the old arrow is destroyed before a new one is parented under UIRoot's Center child.
        if (tran == null)
        {
            savedTran = null;
            return;
        }

        savedTran = tran;

        if (guideArrow != null)
        {
            GameObject.Destroy(guideArrow);
            guideArrow = null;
        }

        guideArrow = UnGfx.CreateGameObjectFromPrefab("Prefabs/Item/GuideArrow");
        GameObject uiRoot = GameObject.FindGameObjectWithTag("UIRoot");
        Transform root = uiRoot.transform;
        Transform center = root.FindChild("Center");
        guideArrow.transform.parent = center;
    }

    /// <summary>
    /// 引导
    /// </summary>
    public void StartGuide()
    {
        if (curGuideInfo == null)
        {
            return;
        }

        string targetName = curGuideInfo.targetName;
        // Resolving the name may also scroll the HUD and detach a drag panel, which
        // OnGuideBtnClick later undoes.
        targetName = GetSpecialItemName(targetName);

        GameObject uiRoot = GameObject.FindGameObjectWithTag("UIRoot");

        //不存在目标物体
        if (UnGfx.FindNode(uiRoot.transform, targetName) == null)
        {
            if (guideArrow != null)
            {
                GameObject.Destroy(guideArrow);
            }
            savedObject = null;
            savedTran = null;
            ShowGuideMaskPanel();

            if (guideNpcTip != null)
            {
                guideNpcTip.Close();
            }

            // For DropButton and UpgradeClose targets, a missing target counts as done, so the
            // next chain walk passes over the step.
            if(JumpOutSpecialName(targetName))
            {
                curGuideInfo.status = GuideStatus.Finish;
            }
            return;
        }

        ShowGuideMaskPanel();

        ShowGuideNpcTalkTip();

        // Listener, arrow and target binding are set up only while the mask's message is null;
        // otherwise they are left as they are.
        if(guideMaskPanel.message == null)
        {
            //挂监听器
            if (curGuideInfo.panelName != KNullPanelName)
            {
                // Closing this panel completes the step through OnSpecilaUIClosed; if the panel is
                // not on screen, the tip closes and nothing is bound.
                Transform tempTran = UnGfx.FindNode(uiRoot.transform, curGuideInfo.panelName);

                if( tempTran == null)
                {
                    guideNpcTip.Close();
                    return;
                }

                UIBase ui = tempTran.GetComponent<UIBase>();
                ui.OnUIClosed += OnSpecilaUIClosed;
            }


            GameObject tempObj = UnGfx.FindNode(uiRoot.transform, targetName).gameObject;

            savedObject = tempObj;

            CreateGuideArrow(tempObj.transform);

            guideMaskPanel.AddMessageToObject(tempObj);

        }
    }


    //跳出特殊字符
    private bool JumpOutSpecialName(string name)
    {
        bool flag = false;
        if(name == KDropSureBtn || name == KUpgradeCLose)
        {
            flag = true;
        }

        return flag;
    }
    /// <summary>
    /// 获取物体名字
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public string GetSpecialItemName(string name)
    {
        string targetName = string.Empty;
        // The backpack skill step maps to item2, item0 or item1 by career, and any other career
        // gets an empty name. Every other name is returned unchanged, but if it matches a HUD menu
        // cmd the HUD is first scrolled to it.
        if (name == KBackPackSkillItem)
        {
            PlayerData playerData = ActorManager.Instance.GetMainPlayer();
            if (playerData.careerType == CareerType.Berserker)
            {
                targetName = "item2";
            }
            else if (playerData.careerType == CareerType.Priest)
            {
                targetName = "item0";
            }
            else if (playerData.careerType == CareerType.Tank)
            {
                targetName = "item1";
            }
        }
        else
        {

            int length = FrameWork.Instance.hudModel.menuOrder.Length;
            int visMenuIndex = 0;
            for (int i = 0; i < length; i++)
            {
                if(FrameWork.Instance.hudModel.menuOrder[i] == null)
                {
                    continue;
                }
                MenuItemData tempItem = FrameWork.Instance.hudModel.menuOrder[i].menuData;
                if(tempItem.visLv > ActorManager.Instance.GetMainPlayer().level)
                {
                    continue;
                }

                // Only non-null entries unlocked at the player's level are counted, so the index
                // is the entry's position among visible entries.
                visMenuIndex++;
                if (name == tempItem.cmd)
                {
                    //调整到指定位置
                    float cliprangeY = -160 + visMenuIndex * hudItemDiffY;
                    
                    // Worked: the third visible entry gives -160 + 3 * 90 = 110, so the panel
                    // moves to y 110 and the clip centre to -110, which offset each other.
                    Hud.Instance.panel.transform.localPosition = new Vector3(savedHudPanelPos.x, cliprangeY, savedHudPanelPos.z);

                    Hud.Instance.panel.clipRange = new Vector4(savedCLipRange.x, -1f * cliprangeY, savedCLipRange.z, savedCLipRange.w);

                    GameObject uiRoot = GameObject.FindGameObjectWithTag("UIRoot");

                    Transform tran = UnGfx.FindNode(uiRoot.transform, name);
                    if (tran != null)
                    {
                        var tmp = tran.GetComponent<UIDragPanelContents>();
                        // Clearing draggablePanel stops drags on the entry from moving the HUD
                        // while it is targeted; the panel is kept in hudSubPanel so it can be
                        // returned.
                        if (tmp.draggablePanel != null)
                        {
                            hudSubPanel = tmp.draggablePanel;
                            tmp.draggablePanel = null;
                        }
                    }

                    break;
                }

            }

            targetName = name;
        }
        return targetName;
    }

    /// <summary>
    /// 指定位置的ui关闭
    /// </summary>
    /// <param name="ui"></param>
    private void OnSpecilaUIClosed(UIBase ui)
    {
        // Only closing the panel named by the current step counts as completing it.
        if(curGuideInfo != null)
        {
            if(ui.name == curGuideInfo.panelName)
                OnGuideBtnClick(curGuideInfo.guideId);
        }
    }

    /// <summary>
    /// 引导中的按钮单击事件
    /// </summary>
    /// <param name="id"></param>
    public void OnGuideBtnClick(int id)
    {
        // -1 stands for the current step.
        if(id == -1)
        {
            id = curGuideInfo.guideId;
        }

        GuideInfo info = guideInfoList.Find(tem => tem.guideId == id);
        info.status = GuideStatus.Finish;

        // Both restores act only when the target is a HUD menu cmd, undoing what
        // GetSpecialItemName did.
        ResetHudItemSubPanel(info.targetName);

        SetHudPanelBack(info.targetName);
        

        // keyStep 1 makes the current main-line task Convertible and requests its reward before
        // the guide chain ends.
        if (info.keyStep == 1)
        {
            OnFinishTheKeyStep(info);
        }

        // Advances curGuideInfo; at the end of the chain it becomes null and the mask closes.
        GetGuideInfoWithTaskInfo(info.guideId);

        if (info.nextId == noneNextId)
        {
            OnFinishFinal(info);
            //重新判断可触发的任务
            GetCurrentGuideInfo();
        }
        guideMaskPanel.ResetColliderPos();
        // StartGuide is run again after a one frame wait.
        Fiber.Instance.StartCoroutine(RestartGuide());
    }

    /// <summary>
    /// 完成关键步骤
    /// </summary>
    /// <param name="info"></param>
    private void OnFinishTheKeyStep(GuideInfo info)
    {
        // Null-checked, so a click with no current main-line task only finishes the guide step.
        if(TaskManager.Instance.curMainLineTask != null)
        {
            TaskManager.Instance.curMainLineTask.taskStatus = (int)TaskStatus.Convertible;
            TaskManager.Instance.GetRewardEvent(TaskManager.Instance.curMainLineTask.curTaskID);
        }
    }

    /// <summary>
    /// 完成引导
    /// </summary>
    /// <param name="info"></param>
    private void OnFinishFinal(GuideInfo info)
    {
        if(TaskManager.Instance.curMainLineTask != null)
        {
            // Converts the task only if it is the one whose guide has just ended.
            if(tempTaskID == TaskManager.Instance.curMainLineTask.curTaskID)
                TaskManager.Instance.curMainLineTask.taskStatus = (int)TaskStatus.Convertible;
        }
        
        info.status = GuideStatus.Finish;
        GameObject.Destroy(guideArrow);
        
        if(guideNpcTip != null)
        {
            guideNpcTip.Close();
        }

        if(guideMaskPanel != null)
        {
            guideMaskPanel.ResetColliderPos();
        }
    }

    //重置hud物体
    private void ResetHudItemSubPanel(string name)
    {
        // Gives hudSubPanel back to the target's drag contents; if nothing matches, the target was
        // not a HUD entry and nothing changes.
        for (int index = 0; index < FrameWork.Instance.hudModel.menuOrder.Length; ++index)
        {
            if(FrameWork.Instance.hudModel.menuOrder[index] == null)
            {
                continue;
            }

            string tempName = FrameWork.Instance.hudModel.menuOrder[index].menuData.cmd;
            if (name == tempName)
            {
                GameObject uiRoot = GameObject.FindGameObjectWithTag("UIRoot");

                Transform tran = UnGfx.FindNode(uiRoot.transform, name);

                var tmp = tran.GetComponent<UIDragPanelContents>();
                tmp.draggablePanel = hudSubPanel;
                break;
            }

        }
    }

    //Hud面板复位
    private void SetHudPanelBack(string name)
    {
        // Restores the position and clip range saved by JudgeGuide, but only when the target is a
        // HUD menu entry.
        for (int index = 0; index < FrameWork.Instance.hudModel.menuOrder.Length; ++index)
        {
            if (FrameWork.Instance.hudModel.menuOrder[index] == null)
            {
                continue;
            }

            string tempName = FrameWork.Instance.hudModel.menuOrder[index].menuData.cmd;
            if (name == tempName)
            {
                Hud.Instance.panel.transform.localPosition = savedHudPanelPos;

                Hud.Instance.panel.clipRange = savedCLipRange;

                break;
            }

        }
    }
    /// <summary>
    /// 取消当前引导
    /// </summary>
    public void JumpOutCurrentGuide()
    {
        // Skipping converts the current main-line task and requests its reward as if the guide
        // were done; curMainLineTask and guideNpcTip are used without checks, so both must exist.
        TaskManager.Instance.curMainLineTask.taskStatus = (int)TaskStatus.Convertible;
        TaskManager.Instance.GetRewardEvent(TaskManager.Instance.curMainLineTask.curTaskID);

        curGuideInfo = null;
        guideNpcTip.Close();
        GameObject.Destroy(guideMaskObject);
    }

    /// <summary>
    /// 开启指引
    /// </summary>
    IEnumerator RestartGuide()
    {
        // The wait is one frame.
        yield return null;

        // Waiting a frame lets Unity's deferred Destroy calls from this click take effect before
        // StartGuide searches the UI tree.
        StartGuide();
    }

    private void ShowGuideNpcTalkTip()
    {
        // Created once and reused; only the text is replaced for each step.
        if(guideNpcTip == null)
        {
            guideNpcTip = UIBase.CreateUI<GuideNpcTip>("Prefabs/UI/GuideNpcTip");
            guideNpcTip.OnUIClosed += CloseGuideNpcTalkTip;
        }

        guideNpcTip.ResetLabel(curGuideInfo.talk);
    }

    /// <summary>
    /// Nulls the field whenever the tip closes, by any route, so the next step creates a fresh tip.
    /// </summary>
    private void CloseGuideNpcTalkTip(UIBase ui)
    {
        if (guideNpcTip != null)
        {
            guideNpcTip = null;
        }
    }
    #region GuideMaskPanel
    /// <summary>
    /// 显示guidemaskpanel
    /// </summary>
    public void ShowGuideMaskPanel()
    {
        // The mask is built once, attached under UIRoot's Center and pushed to local z -160.
        if(guideMaskPanel == null)
        {
            guideMaskObject = UnGfx.CreateGameObjectFromPrefab("Prefabs/UI/GuideMask");

            guideMaskPanel = guideMaskObject.GetComponent<GuideMaskPanel>();

            GameObject uiRoot = GameObject.FindGameObjectWithTag("UIRoot");
            Transform root = uiRoot.transform;
            Transform center = root.FindChild("Center");
            UnGfx.Attach(center, guideMaskObject.transform);
            guideMaskObject.transform.localPosition = new Vector3(0,0,-160f);
        }
    }

    /// <summary>
    /// 关闭guidemaskpanel
    /// </summary>
    public void CloseGuideMaskPanel()
    {
        // Destroys the mask object and arrow and closes the tip; the guide shows again only after
        // StartGuide is called with a current step.
        if(guideMaskObject != null)
        {
            GameObject.Destroy(guideMaskObject);
        }

        if (guideArrow != null)
        {
            GameObject.Destroy(guideArrow);
        }

        if (guideNpcTip != null)
        {
            guideNpcTip.Close();
        }
    }
    #endregion

    public void ShutDown()
    {
        Instance = null;
    }
}
