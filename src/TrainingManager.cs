/*
 * Runs hero training: it checks the player's currency, sends start, stop and quick-training
 * requests, and applies the replies to actors in ActorManager's player list. A single one-second
 * timer counts down every actor's remaining training time. The timer is started once the player
 * list arrives and after each training start, and is removed after a stop only if no actor still
 * has time left. ShowTrainingPanel wires the panel's buttons to the request methods, and replies
 * refresh that panel while it is open.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

//武将训练系统
public class TrainingManager :ISystem
{
    /// <summary>
    /// Replies change actor data and show messages only while this is set; the timer is started or
    /// stopped either way.
    /// </summary>
    public ActorTrainingPanel trainingPanel = null;
    /// <summary>
    /// One-second repeating timer; at most one exists, added by StartTimer and removed by
    /// StopTimer.
    /// </summary>
    TimerProc trainingTimer;
    public bool silverMark = false;
    public bool goldMark = false;
    /// <summary>
    /// Type of the last training request, which RespTraining uses to set the actor's trainingType.
    /// </summary>
    TrainingType lastType;
    //银币训练消耗
    public int consumeCoin = 50000;
    //金币训练消耗
    public int consumeGold = 20;
    //高级训练消耗
    public int promotGold = 20;
    //训练状态持续时间 单位秒
    int totalTime = 8 * 60 * 60;

	//单例类
    public TrainingManager()
    {
        // Publishes the instance through the static Instance property.
        Instance = this;
    }
    public static TrainingManager Instance
    {
        get;
        private set;
    }

	//初始化
    public void Start()
    {
        // Each response type is paired with its handler, which casts the message back to that
        // type.
        SocketClient.Instance.AddListener(new Training_Resp(), new MsgDelegate(RespTraining));
        SocketClient.Instance.AddListener(new QuicklyTraining_Resp(), new MsgDelegate(RespPromotTraining));
        SocketClient.Instance.AddListener(new StopTraining_Resp(), new MsgDelegate(RespStopTraining));

        //创建了角色之后
        ActorManager.Instance.OnCreatePlayerOver += OnPlayerCreated;
    }

    void OnPlayerCreated(ActorList_Resp resp)
    {
        // Once the player list has arrived, the countdown starts if any actor is still training.
        if (resp.errno == 0)
        {
            StartTimer();
        }
    }

	//训练时间减少
    void TimeDecrease(object msg)
    {
        // Each tick takes one second from every actor with time left and sets any other value to
        // 0.
        foreach (PlayerData data in ActorManager.Instance.playerList)
        {
            if (data.trainigTime > 0)
            {
                data.trainigTime--;
            }
            else
            {
                data.trainigTime = 0;
            }
        }

        if (trainingPanel != null)
        {
            trainingPanel.RefreshTimeLable();
        }
    }

	//外部调用开始定时减少 例如 Training_Resp
    //初始化计时器
    void StartTimer()
    {
		//剩余时间大于0时
        if (CanInitTimer())
        {
			//trainingTimer为空时，创建定时器
            if (trainingTimer == null)
            {
                // Repeats every 1000 ms; the null check keeps a second timer from being added.
                trainingTimer = new TimerProc(1000, TimeDecrease, true);
                Timer.Instance.Add(trainingTimer);
            }
        }
    }

    void StopTimer()
    {
        // The timer is removed only when no actor has time left, so stopping one actor leaves the
        // others counting.
        if (!CanInitTimer())
        {
            if (trainingTimer != null)
            {
                Timer.Instance.Remove(trainingTimer);
                trainingTimer = null;
            }
        }
    }

    //开始训练
    public void RequestTraining(int id, TrainingType tp)
    {
        // Only the chosen currency is checked locally; a server-side failure comes back as errno
        // in RespTraining.
        if (tp == TrainingType.Gold && ActorManager.Instance.Gold < consumeGold)
        {
            MessageBox box = MessageBox.Create(MsgBoxBtn.Single);
            box.Text = "对不起，您的金币不足！";
            return;
        }
        if (tp == TrainingType.Silver && ActorManager.Instance.Coin < consumeCoin)
        {
            MessageBox box = MessageBox.Create(MsgBoxBtn.Single);
            box.Text = "对不起，您的银币不足！";
            return;
        }
        Training_Req req = new Training_Req();
        req.actorId = id;
        req.traningType = (int)tp;
        SocketClient.Instance.Write(req);
        lastType = tp;
    }

    //收到开始训练信号
    void RespTraining(object msg)
    {
        Training_Resp resp = msg as Training_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }
        if (trainingPanel != null)
        {
            PlayerData actor = ActorManager.Instance.playerList.Find(temp => temp.id == resp.actorId);
            if (actor != null)
            {
                actor.trainingType = (int)lastType;
                // beginTime is stored as the remaining seconds, which TimeDecrease counts down.
                actor.trainigTime = resp.beginTime;
                trainingPanel.InitActorTable();
                trainingPanel.InitTrainingTable();
            }

            // A start shorter than the full 28800 seconds gets a pro-rata cost message: beginTime
            // 14400 gives 0.5, so gold is ceil(20 × 0.5) = 10 and silver is floor(50000 × 0.5) =
            // 25000.
            if (resp.beginTime < totalTime)
            {
                float per = (float)resp.beginTime / (float)totalTime;
                int costNum = 0;
                string costName = string.Empty;
                if (lastType == TrainingType.Gold)
                {
                    costNum = Mathf.CeilToInt(consumeGold * per);
                    costName = "金币";
                }
                else if (lastType == TrainingType.Silver)
                {
                    costNum = Mathf.FloorToInt(consumeCoin * per);
                    costName = "银币";
                }
                MessageBox box = MessageBox.Create(MsgBoxBtn.Single);
                box.Text = "由于该武将和主角等级相差不多,本次练兵实际仅消耗" + costNum + costName;
            }
        }
        // Runs even while the panel is closed.
        StartTimer();
    }

    //停止训练
    void RequestStopTraining(int id)
    {
        StopTraining_Req req = new StopTraining_Req();
        req.actorId = id;
        SocketClient.Instance.Write(req);
    }

    void RespStopTraining(object msg)
    {
        StopTraining_Resp resp = msg as StopTraining_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }
        if (trainingPanel != null)
        {
            PlayerData actor = ActorManager.Instance.playerList.Find(temp => temp.id == resp.actorId);
            if (actor != null)
            {
                actor.trainigTime = 0;
                actor.trainingType = 0;
                trainingPanel.InitActorTable();
                trainingPanel.InitTrainingTable();

                MessageBox box = MessageBox.Create(MsgBoxBtn.Single);
                // The quality prefix colours the name, and [-] ends that colour.
                string nameColor = QualityColor.GetPlayerColorStr(actor.intelligence) + actor.actorName + "[-]";
                string msgText = nameColor + "共获得经验：" + resp.exp;
                box.SetText(msgText, true);
            }
        }
        // Removes the timer only if no actor is still training.
        StopTimer();
    }

    //高级训练
    void RequestPromotTraining(int id)
    {
        QuicklyTraining_Req req = new QuicklyTraining_Req();
        req.actorId = id;
        SocketClient.Instance.Write(req);
    }

    void RespPromotTraining(object msg)
    {
        QuicklyTraining_Resp resp = msg as QuicklyTraining_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }
        if (trainingPanel != null)
        {
            PlayerData actor = ActorManager.Instance.playerList.Find(temp => temp.id == resp.actorId);
            if (actor != null)
            {
                actor.trainigTime = 0;
                actor.trainingType = 0;
                trainingPanel.InitActorTable();
                trainingPanel.InitTrainingTable();

                MessageBox box = MessageBox.Create(MsgBoxBtn.Single);
                string nameColor = QualityColor.GetPlayerColorStr(actor.intelligence) + actor.actorName + "[-]";
                string msgText = nameColor + " 共获得经验：" + resp.exp;
                box.SetText(msgText, true);
            }
        }
        // Removes the timer only if no actor is still training.
        StopTimer();
    }

    /// <summary>
    /// With flag true it opens the panel and wires its buttons to the request methods; with flag
    /// false it closes an open panel and returns null.
    /// </summary>
    [UICommandHandler("ShowTrainingPanel")]
    public UIBase ShowTrainingPanel(bool flag)
    {
        if (!flag && trainingPanel != null)
        {
            trainingPanel.Close();
            return null;
        }
        else if (flag && trainingPanel == null)
        {
            trainingPanel = UIBase.CreateUI<ActorTrainingPanel>("Prefabs/UI/TrainingPanel");
            //传进来自动闭合的句柄
            trainingPanel.OnUIClosed += OnPanelClosed;
            trainingPanel.TrainingBtnClick += RequestTraining;
            trainingPanel.StopClick += RequestStopTraining;
            trainingPanel.PromotClick += RequestPromotTraining;
        }
        return trainingPanel;
    }

	//是否正在训练
    bool CanInitTimer()
    {
        // True while any actor has time left; an empty list gives false.
        foreach (PlayerData data in ActorManager.Instance.playerList)
        {
            if (data.trainigTime > 0)
            {
                return true;
            }
        }
        return false;
    }

    void OnPanelClosed(UIBase ui)
    {
        if (trainingPanel != null)
        {
            // The training tip closes with the panel, and clearing the field lets the next
            // ShowTrainingPanel build a new one.
            if (trainingPanel.trainingTip != null)
            {
                trainingPanel.trainingTip.Close();
            }
            trainingPanel = null;
        }
    }

    public void ShutDown()
    {
        // Clears the static instance.
        Instance = null;
    }

}
