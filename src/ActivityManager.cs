/*
 * Tracks daily activity progress by watching game protocol replies and reporting counts to the
 * server. Start loads the config into an ActivityData and registers the fetch, update and collect
 * reply handlers. One frame later it registers ProtocolListener for every command each activity
 * lists. ProtocolListener maps a reply back to its activity and, within that activity's daily cap,
 * sends the next count. The update reply then writes the server's count and energy into the shared
 * ActivityData that the open ActivityUI reads. Counting is skipped until a fetch reply has filled
 * the activity array.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ActivityManager : ISystem
{
    public int count = 0;
    private ActivityUI activityUI = null;
    private ActivityData activityData;
    private SecretaryButton sUI;

    public static ActivityManager Instance { get; private set; }

    public ActivityManager()
    {
        Instance = this;
    }

    public void ShutDown()
    {
        Instance = null;
    }

    public void Start()
    {
        // ActivityData must exist before StartListen runs, because the deferred registration walks
        // its config table.
        activityData = new ActivityData();
        SocketClient.Instance.AddListener(new Activity_Resp(), RspFetchActivity);
        SocketClient.Instance.AddListener(new UpdateActivity_Resp(), RspUpdateActivity);
        SocketClient.Instance.AddListener(new CollectActivity_Resp(), RspCollectActivity);

        Fiber.Instance.StartCoroutine(StartListen());

        FrameWork.Instance.SendOffEvent += ReqFetchActivity;

        ActorManager.Instance.LevelUp += (int id, int lv) => {
            ShowSecretaryButton();
        };
    }

    [UICommandHandler("ShowActivity")]
    public UIBase Show(bool flag)
    {
        // Passing false closes an open panel and returns null. Passing true creates the panel only
        // once and otherwise returns the existing one.
        if (!flag && activityUI != null)
        {
            activityUI.Close();
            activityUI = null;
            return null;
        }

        if (activityUI == null && flag)
        {
            activityUI = UIBase.CreateUI<ActivityUI>("Prefabs/UI/ActivityUI");
            activityUI.OnUIClosed += OnUIClosed;
            activityUI.OnFetchActivity += ReqFetchActivity;
            activityUI.OnCollectActivity += ReqCollectActivity;

            activityUI.SetActivityData(activityData);
        }

        return activityUI;
    }

    IEnumerator StartListen()
    {
        // Registration waits one frame through the Fiber coroutine runner instead of running
        // inside Start.
        yield return null;

        AddListner();
    }

    public void ShowSecretaryButton()
    {
        // The button appears only in the RegionalMap scene and only once the main player reaches
        // ActivityBtnLv.Secretary (40). It is created at most once; CloseUI clears the reference
        // so a later call can create it again.
        if (Application.loadedLevelName != "RegionalMap") return;

        PlayerData data = ActorManager.Instance.GetMainPlayer();
        if (data == null)
        {
            return;
        }
        int mainLv = data.level;
        if (ActivityBtnLv.Secretary > mainLv)
        {
            return;
        }

        if (sUI == null)
        {
            sUI = UIBase.CreateUI<SecretaryButton>("Prefabs/UI/SecretaryBtn");
            sUI.OnUIClosed += CloseUI;
        }
    }

    void CloseUI(UIBase ui)
    {
        sUI = null;
    }

    void OnUIClosed(UIBase ui)
    {
        activityUI = null;
    }

    void AddListner()
    {
        // For every activity's cmd list, builds a response object of the type SocketClient maps to
        // each command and attaches ProtocolListener to it.
        foreach (KeyValuePair<int, Activity> pair in activityData.ActivityConfig)
        {
            Activity act = pair.Value;
            int[] cmds = act.cmd;
            foreach (int cmd in cmds)
            {
                Type type = SocketClient.Instance.GetProtocolType(cmd);
                CmdResponse resp = Activator.CreateInstance(type) as CmdResponse;
                SocketClient.Instance.AddListener(resp, ProtocolListener);
            }
        }
    }

    void ProtocolListener(object msg)
    {
        CmdResponse resp = msg as CmdResponse;
        int cmd = resp.cmd;

        Activity act = GetActivityByCmd(cmd);
        if (act == null) return;

        // act.time is the daily cap; the current count comes from the fetched array and stays 0
        // when the activity has no entry yet.
        int maxNum = act.time;
        int actId = act.id;
        int activityNum = 0;

        // Nothing is counted until activity has been fetched.
        if (activityData.activity == null) return;
        DayActivity day = Array.Find(activityData.activity, p => p.mId == actId);
        if (day != null)
        {
            activityNum = day.mNum;
        }

        // For these commands every reply counts once: with time 3 and a stored count of 2, an
        // update with 3 is sent, and later replies are ignored because 3 >= 3. The stored count
        // changes only when the update reply arrives.
        if (cmd == 60052 || cmd == 60053 || cmd == 60022 || cmd == 60024 ||
            cmd == 60060 || cmd == 60049 || cmd == 60005 || cmd == 60006 ||
            cmd == 60021 || cmd == 60020 || cmd == 60027 || cmd == 60032 ||
            cmd == 60010 || cmd == 60011 || cmd == 60015 || cmd == 60007 ||
            cmd == 60088 || cmd == 60085)
        {
            if (activityNum >= maxNum) return;
            ReqUpdateActivity(actId, ++activityNum);
            return;
        }

        //前往个人副本
        if (cmd == 60003)
        {
            if (activityNum >= maxNum)  return;
            DgnKill_Resp rsp = msg as DgnKill_Resp;
            // Error 7110 sets the count straight to the cap. Otherwise a reply counts only while
            // Dungeon.CurNpcId is -1.
            if (rsp.errno == 7110)
            {
                ReqUpdateActivity(actId, maxNum);   //扫荡副本，达到次数
                return;
            }

            Dungeon dgn = Dungeon.Instance;
            if (dgn.CurNpcId == -1)
            {
                ReqUpdateActivity(actId, ++activityNum);
            }
        }
        else if (cmd == 60108)
        {
            if (activityNum >= maxNum) return;
            ReqUpdateActivity(actId, ++activityNum);
        }
        else if (cmd == 60082)
        {
            //资源掠夺
            if (activityNum >= maxNum) return;
            FindEnemy_Resp rsp = msg as FindEnemy_Resp;
            if (rsp.curplot == 7)
                ReqUpdateActivity(actId, ++activityNum);

        }
        else if (cmd == 60064)
        {
            //训练
            SubmitTask_Resp rsp = msg as SubmitTask_Resp;
            int taskId = rsp.taskid;
            Dictionary<int, PracticeTask> pTask = TableMgr.Instance.GetConfig<PracticeTask>();
            // Task ids missing from the PracticeTask table are ignored.
            if (!pTask.ContainsKey(taskId) || activityNum >= maxNum) return;
            if (rsp.pracEnd)    //如果训练循环结束
                ReqUpdateActivity(actId, ++activityNum);
        }
    }

    /// <summary>
    /// Returns the first activity, in dictionary enumeration order, whose cmd list contains the
    /// command, or null when none does.
    /// </summary>
    Activity GetActivityByCmd(int cmd)
    {
        foreach (KeyValuePair<int, Activity> pair in activityData.ActivityConfig)
        {
            Activity act = pair.Value;
            int[] cmds = act.cmd;
            
            int index = Array.FindIndex(cmds, p => p == cmd);
            if (index >= 0) return act;
        }

        return null;
    }

    public void ReqFetchActivity()
    {
        Activity_Req req = new Activity_Req();
        SocketClient.Instance.Write(req);
    }

    public void RspFetchActivity(object msg)
    {
        Activity_Resp rsp = msg as Activity_Resp;
        if (rsp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(rsp.errno);
            return;
        }
        activityData.energy = rsp.energy;
        activityData.chest = rsp.chest;
        activityData.activity = rsp.activity;

        // Reconciles activity 2 with local dungeon state. If CurNpcId is -1, Dungeon.count has
        // reached the cap and the server count is lower, the count is raised to the cap, huoli is
        // added to energy locally and the cap is reported. Example: time 5, dungeon count 5 and
        // server count 3 give mNum 5 and an update (2, 5).
        DayActivity activity = Array.Find(rsp.activity, p => p.mId == 2);
        if (activity != null)
        {
            int actNum = activity.mNum;     //很可能目前活动状态是做过了的(正常的经验活动)
            int maxNum = activityData.ActivityConfig[2].time;
            Dungeon dgn = Dungeon.Instance;
            if (dgn.CurNpcId == -1
                && dgn.count >= maxNum
                && actNum < maxNum)
            {
                activity.mNum = maxNum;
                activityData.energy += activityData.ActivityConfig[2].huoli;
                ReqUpdateActivity(2, maxNum);
            }
        }

        //历练
        DayActivity pubDayAct = Array.Find(rsp.activity, p => p.mId == 1);
        if (pubDayAct != null)
        {
            int actNum = pubDayAct.mNum;     //很可能目前活动状态是做过了的(正常的经验活动)
            int maxNum = activityData.ActivityConfig[1].time;
            if (!TaskManager.Instance.IfHavePracTask()
                && TaskManager.Instance.dailyTaskCount >= maxNum
                && actNum < maxNum)
            {
                pubDayAct.mNum = maxNum;
                activityData.energy += activityData.ActivityConfig[1].huoli;
                ReqUpdateActivity(1, maxNum);
            }
        }

        if (activityUI)
        {
            activityUI.SetCurActivity();
            activityUI.SetProgressBar();
        }
    }

    public void ReqUpdateActivity(int id, int num)
    {
        UpdateActivity_Req req = new UpdateActivity_Req();
        req.mId = id;
        req.mNum = num;
        SocketClient.Instance.Write(req);
    }

    public void RspUpdateActivity(object msg)
    {
        UpdateActivity_Resp r = msg as UpdateActivity_Resp;
        {
            if (r.errno != 0)
            {
                ErrorTips.Instance.ShowErrorInfo(r.errno);
                return;
            }
            Debugger.Log("Current energy {0} id {1} num {2}", r.energy, r.id, r.num);
            // Updates the matching entry, or grows the array by one and appends the entry when the
            // server reports an activity that was not fetched, so 4 entries become 5. A fetch must
            // have filled the array first.
            DayActivity day = Array.Find(activityData.activity, p => p.mId == r.id);
            if (day != null)
            {
                day.mNum = r.num;
            }
            else
            {
                int actLen = activityData.activity.Length + 1;
                DayActivity[] newAct = new DayActivity[actLen];
                DayActivity act = new DayActivity();
                act.mId = r.id;
                act.mNum = r.num;

                for (int i = 0; i < activityData.activity.Length; i++)
                {
                    newAct[i] = activityData.activity[i];
                }
                newAct[actLen - 1] = act;
                activityData.activity = newAct;
            }

            // Energy is taken from the server reply, replacing any local increase made during the
            // fetch.
            activityData.energy = r.energy;
            if (activityUI)
            {
                activityUI.SetProgressBar();
            }
        }
    }

    public void ReqCollectActivity()
    {
        // A second collect is blocked until a reply arrives; the reply handler resets the flag
        // before checking errno, so an error reply also reopens collecting.
        if (!activityData.bResp)
            return;
        activityData.bResp = false;
        CollectActivity_Req req = new CollectActivity_Req();
        SocketClient.Instance.Write(req);
    }

    public void RspCollectActivity(object msg)
    {
        activityData.bResp = true;
        CollectActivity_Resp r = msg as CollectActivity_Resp;
        if (r.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(r.errno);
            return;
        }
        activityData.chest = r.chest;
        if (activityUI)
        {
            activityUI.SetProgressBar();
            activityUI.OpenBox();
        }
    }
}
