/*
 * Splits ActorManager.playerList by trainigTime into two lists. Generals with no time left can be
 * picked for training, and those with time above zero are shown as training with their remaining
 * time. Picking a general stores its id in curActorId and opens or reuses a TrainingTip, whose
 * silver and gold buttons call back into this panel. The panel does not start or stop training
 * itself. It raises TrainingBtnClick, StopClick and PromotClick with the general's id, and the
 * public Init methods and RefreshTimeLable can be called to rebuild the lists and times.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 武将练兵界面: 上面是可练兵的武将(点击后在 TrainingTip 中选银币/金币训练), 下面是正在练兵的
/// 武将(剩余时间, 停止和高级训练按钮).
/// 按钮消息: OnActorClick(武将id), OnStopClick(武将id), OnPromotClick(武将id), OnSilverClick,
/// OnGoldClick, OnCloseClick.
/// </summary>
public class ActorTrainingPanel : UIBase
{
    public UITable actorTable;
    public GameObject actorItem;      // 可练兵武将项模板(PlayerItem)
    public UITable trainingTable;
    public GameObject trainingItem;   // 练兵中武将项模板(TrainingTableItem)

    [NonSerialized]
    public TrainingTip trainingTip;

    /// <summary>
    /// Each event starts with an empty delegate, so raising it with no subscriber does not throw.
    /// </summary>
    public event Action<int, TrainingType> TrainingBtnClick = delegate { };
    public event Action<int> StopClick = delegate { };
    public event Action<int> PromotClick = delegate { };

    /// <summary>
    /// Set by the last click on a general and read when the tip's silver or gold button is pressed.
    /// </summary>
    int curActorId;
    /// <summary>
    /// Entries of the idle list are kept here so that a rebuild can destroy them first.
    /// </summary>
    List<GameObject> actorNodes = new List<GameObject>();
    /// <summary>
    /// Training entries by player id, used both to destroy them on rebuild and to look up each
    /// player when refreshing times.
    /// </summary>
    Dictionary<int, TrainingTableItem> trainingItems = new Dictionary<int, TrainingTableItem>();

    protected override void Start()
    {
        base.Start();
        InitActorTable();
        InitTrainingTable();
    }

    /// <summary>
    /// 列出没有在练兵的武将.
    /// </summary>
    public void InitActorTable()
    {
        // Old entries are destroyed and the list is cleared before the rebuild, so calling this
        // again does not add duplicates.
        foreach (GameObject o in actorNodes)
        {
            Destroy(o);
        }
        actorNodes.Clear();
        foreach (PlayerData player in ActorManager.Instance.playerList)
        {
            // A general with trainigTime above zero belongs to the training list, so each general
            // appears in exactly one of the two lists.
            if (player.trainigTime > 0)
            {
                continue;
            }
            GameObject o = Instantiate(actorItem) as GameObject;
            UnGfx.Attach(actorTable.transform, o.transform);
            PlayerItem item = o.GetComponent<PlayerItem>();
            item.button.data = player.id;
            item.button.target = gameObject;
            item.button.functionName = "OnActorClick";
            SetUITexIcon(item.actorIcon, player.iconPath);
            item.actorName.text = QualityColor.GetNameEncodeColor(player.intelligence) + player.actorName + "[-]";
            actorNodes.Add(o);
        }
        actorTable.Reposition();
    }

    /// <summary>
    /// 列出正在练兵的武将.
    /// </summary>
    public void InitTrainingTable()
    {
        foreach (TrainingTableItem item in trainingItems.Values)
        {
            Destroy(item.gameObject);
        }
        trainingItems.Clear();
        foreach (PlayerData player in ActorManager.Instance.playerList)
        {
            if (player.trainigTime <= 0)
            {
                continue;
            }
            GameObject o = Instantiate(trainingItem) as GameObject;
            UnGfx.Attach(trainingTable.transform, o.transform);
            TrainingTableItem item = o.GetComponent<TrainingTableItem>();
            item.actorName.text = QualityColor.GetNameEncodeColor(player.intelligence) + player.actorName + "[-]";
            SetUITexIcon(item.actorIcon, player.iconPath);
            // Any type other than Gold is shown as silver training.
            item.expLbl.text = player.trainingType == (int)TrainingType.Gold ? "金币练兵" : "银币练兵";
            // The stop and advanced buttons both carry the player id and are routed to OnStopClick
            // and OnPromotClick.
            item.stopButton.data = player.id;
            item.stopButton.target = gameObject;
            item.stopButton.functionName = "OnStopClick";
            item.promotButton.data = player.id;
            item.promotButton.target = gameObject;
            item.promotButton.functionName = "OnPromotClick";
            trainingItems[player.id] = item;
        }
        trainingTable.Reposition();
        // Fills in the times at once, as soon as the entries exist.
        RefreshTimeLable();
    }

    /// <summary>
    /// 刷新练兵剩余时间.
    /// </summary>
    public void RefreshTimeLable()
    {
        foreach (KeyValuePair<int, TrainingTableItem> pair in trainingItems)
        {
            // Looks the player up again so the label shows the current trainigTime; an entry whose
            // player is no longer found keeps its old text.
            PlayerData player = ActorManager.Instance.GetPlayer(pair.Key);
            if (player != null)
            {
                pair.Value.timeLbl.text = UnixTime.ConvertoStringTime(player.trainigTime);
            }
        }
    }

    void OnActorClick(object e)
    {
        curActorId = (int)e;
        // An unknown id still sets curActorId but opens no tip.
        PlayerData player = ActorManager.Instance.GetPlayer(curActorId);
        if (player == null)
        {
            return;
        }
        // The tip is created once and reused. Its close handler clears the reference, so the next
        // click after closing creates a new tip.
        if (trainingTip == null)
        {
            trainingTip = UIBase.CreateUI<TrainingTip>("Prefabs/UI/TrainingTip");
            trainingTip.OnUIClosed += OnTipClosed;
            trainingTip.silverBtn.target = gameObject;
            trainingTip.silverBtn.functionName = "OnSilverClick";
            trainingTip.goldBtn.target = gameObject;
            trainingTip.goldBtn.functionName = "OnGoldClick";
        }
        // Fills the tip with the clicked general, whether the tip is new or reused.
        trainingTip.InitTip(player);
    }

    void OnTipClosed(UIBase ui)
    {
        trainingTip = null;
    }

    void OnSilverClick()
    {
        StartTraining(TrainingType.Silver);
    }

    void OnGoldClick()
    {
        StartTraining(TrainingType.Gold);
    }

    void StartTraining(TrainingType type)
    {
        // The tip is closed before the event is raised. The event still fires with curActorId if
        // the tip is already gone.
        if (trainingTip != null)
        {
            trainingTip.Close();
        }
        TrainingBtnClick(curActorId, type);
    }

    void OnStopClick(object e)
    {
        // Unboxes the id carried by the button and passes it on.
        StopClick((int)e);
    }

    void OnPromotClick(object e)
    {
        PromotClick((int)e);
    }

    void OnCloseClick()
    {
        Close();
    }
}
