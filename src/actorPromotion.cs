/*
 * Runs two kinds of actor refinement as request and reply pairs with the server: one raises
 * intelligence, the other raises practice. Each request records its sequence number, item id, auto
 * flag and target actor in sequneceDic. The matching reply looks that entry up, updates the actor,
 * reports the result, deducts the consumed items and drops the entry. curActorId and the tag
 * fields follow the current panel selection, and a UI command handler opens and closes the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ActorPromotion : ISystem
{
    /// <summary>
    /// Upper limits checked before sending: intelligence is compared with maxPotenNum and practice
    /// with maxQualiNum.
    /// </summary>
    public const float maxPotenNum = 2.0f;
    public const float maxQualiNum = 5.0f;

    public int potenTag = 0; //洗髓类型
    public int qualiTag = 0;
    public ActorPromotionPanel actorProPanel = null;
    public int curActorId;
    /// <summary>
    /// Number of attempts requested at once when the panel's auto option is on; otherwise a request
    /// asks for 1.
    /// </summary>
    public int autoNeedNum = 50;

    public class PromotinSequence
    {
        public int seqId;
        public int pillId;
        public bool isAuto;
        public int actorId;
    }
    /// <summary>
    /// 暂存不同的洗髓物品ID和请求序列号
    /// </summary>
    public Dictionary<int, PromotinSequence> sequneceDic = new Dictionary<int, PromotinSequence>();

    public ActorPromotion()
    {
        Instance = this;
    }

    public static ActorPromotion Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// 初始化潜力洗髓，资质洗髓回复协议
    /// </summary>
    public void Start()
    {
        SocketClient.Instance.AddListener(new PotentialsPro_Resp(), OnReceivePotenPromotion);
        SocketClient.Instance.AddListener(new QualificationPro_Resp(), OnReceiveQualiPromotion);
    }

    /// <summary>
    /// 更新label显示
    /// </summary>
    public void ClickActorButton(int id)
    {
        curActorId = id;
        actorProPanel.ResetLables(id);
    }

    /// <summary>
    /// Refuses with a message box when the selected actor's intelligence has already reached 2.0.
    /// The lookup expects curActorId to be in the roster, because Find returns null otherwise and
    /// the check dereferences the result.
    /// </summary>
    public void RequestPotenPromotion()
    {
        //判断角色潜力是否已洗到最大值——2
        PlayerData player = ActorManager.Instance.playerList.Find(
          (PlayerData temp) => { return temp.id == curActorId; });

        if (player.intelligence >= ActorPromotion.maxPotenNum)
        {
            MessageBox mBox = MessageBox.Create(MsgBoxBtn.Single);
            mBox.Text = "当前角色潜力已达最大值";
            return;
        }

        PotentialsPro_Req potenReq = new PotentialsPro_Req();
        potenReq.id = curActorId;
        potenReq.advance = potenTag;
        if (actorProPanel.autoPoten)
        {
            potenReq.num = autoNeedNum;
        }
        else
        {
            potenReq.num = 1;
        }

        // The consumed item id follows the tag: 0 picks 4020 and any other value picks 4021.
        int goodId = potenTag == 0 ? 4020 : 4021;

        SocketClient.Instance.Write(potenReq);
        // The entry is keyed by the request's seq so the reply with the same seq can be matched;
        // AddToDic throws if that seq is already pending.
        AddToDic(potenReq.seq, goodId, actorProPanel.autoPoten);
        sequneceDic[potenReq.seq].actorId = potenReq.id;
    }

    /// <summary>
    /// On an error, the code goes to the error tips and the pending entry stays in place. Otherwise
    /// the actor named in the pending entry gets its new intelligence and recomputed stats. A reply
    /// whose seq is not pending throws from the dictionary indexer.
    /// </summary>
    private void OnReceivePotenPromotion(object msg)
    {
        PotentialsPro_Resp rsp = msg as PotentialsPro_Resp;
        if (rsp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(rsp.errno);
            return;
        }

        //1改变角色信息
        PlayerData player = ActorManager.Instance.playerList.Find(
            (PlayerData temp) => { return temp.id == this.sequneceDic[rsp.seq].actorId; });

        player.intelligence = rsp.intel;
        player.InitData();

        //2 根据服务器返回的物品id去减少相应数量的物品
        //2.1获取本地存储服务器发送信息的序列号
        PromotinSequence promSeq = this.sequneceDic[rsp.seq];
        if (promSeq.isAuto)   // 如果是自动洗髓，弹出提示信息
        {
            string tempStr = string.Format("总共洗髓{0}次，成功{1}次", rsp.num, rsp.success);
            MessageBox mBox = MessageBox.Create(MsgBoxBtn.Single);
            mBox.Text = tempStr;
        }
        else
        {
            // For a single attempt, the success sound plays when at least one try succeeded.
            bool sccess = rsp.success > 0 ? true : false;
            PlaySound(sccess);
        }

        int goodId = promSeq.pillId;
        // Deducts rsp.num items, the count the server reports, not the count that was requested.
        ModifyBackPackNum(goodId, rsp.num);
        //移除这条信息的本地存储
        sequneceDic.Remove(rsp.seq);
        //3界面更新
        if (actorProPanel != null)
        {
            // The panel refreshes for the current selection, which can differ from the updated
            // actor if the selection changed while the reply was pending.
            this.actorProPanel.ResetLables(curActorId);
            this.actorProPanel.SetPotenPillLable(potenTag);
            this.actorProPanel.ResetActorNameColor(curActorId);
        }
    }

    /// <summary>
    /// Mirrors RequestPotenPromotion for practice: it is capped at 5.0 and uses item 4018 for tag 0
    /// and 4019 otherwise.
    /// </summary>
    public void RequestQualiPromotion()
    {
        PlayerData player = ActorManager.Instance.playerList.Find(
           (PlayerData temp) => { return temp.id == curActorId; });

        if (player.practice >= ActorPromotion.maxQualiNum)
        {
            MessageBox mBox = MessageBox.Create(MsgBoxBtn.Single);
            mBox.Text = "当前角色资质已达最大值";
            return;
        }

        QualificationPro_Req qualReq = new QualificationPro_Req();
        qualReq.id = curActorId;
        qualReq.advance = qualiTag;
        if (actorProPanel.autoQulia)
        {
            qualReq.num = autoNeedNum;
        }
        else
        {
            qualReq.num = 1;
        }

        int goodId = qualiTag == 0 ? 4018 : 4019;

        SocketClient.Instance.Write(qualReq);
        AddToDic(qualReq.seq, goodId, actorProPanel.autoQulia);
        sequneceDic[qualReq.seq].actorId = qualReq.id;
        Debugger.Log("zizhi xilian actor id is {0}, advance: {1}", curActorId, qualReq.advance);
    }

    /// <summary>
    /// Follows the same flow as the intelligence reply, but writes practice and refreshes only the
    /// pill and value labels.
    /// </summary>
    private void OnReceiveQualiPromotion(object msg)
    {
        QualificationPro_Resp rsp = msg as QualificationPro_Resp;
        if (rsp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(rsp.errno);
            return;
        }

        //根据服务器通知改变角色信息
        PlayerData player = ActorManager.Instance.playerList.Find(
            (PlayerData temp) => { return temp.id == this.sequneceDic[rsp.seq].actorId; });

        player.practice = rsp.prac;
        player.InitData();

        PromotinSequence promSeq = this.sequneceDic[rsp.seq];
        if (promSeq.isAuto)
        {
            string tempStr = string.Format("总共洗髓{0}次，成功{1}次", rsp.num, rsp.success);
            MessageBox mBox = MessageBox.Create(MsgBoxBtn.Single);
            mBox.Text = tempStr;
        }
        else
        {
            bool sccess = rsp.success > 0 ? true : false;
            PlaySound(sccess);
        }

        int goodId = promSeq.pillId;
        ModifyBackPackNum(goodId, rsp.num);
        sequneceDic.Remove(rsp.seq);
        if (actorProPanel != null)
        {
            this.actorProPanel.SetQualiPillLable(qualiTag);
            this.actorProPanel.ResetLables(curActorId);
        }
    }

    /// <summary>
    /// Plays only when the effect setting is on, and does nothing if the clip fails to load.
    /// </summary>
    private void PlaySound(bool success)
    {
        CVar effect = CVar.GetSafeCvar("effect", true);
        if (effect.Boolean)
        {
            string path = success ? "success" : "failed";
            UnityEngine.AudioClip clip = UnGfx.Load("Movies/" + path) as AudioClip;
            if (clip != null)
            {
                SoundMgr.Instance.PlayClip(clip);
            }
        }
    }

    /// <summary>
    /// 扣除背包中的洗髓物品,优先使用免费物品
    /// </summary>
    private void ModifyBackPackNum(int goodId, int useNum)
    {
        FunctionCommonItemWrap freeItem = ItemManager.Instance.GetFunItem(goodId, true);
        FunctionCommonItemWrap moneyItem = ItemManager.Instance.GetFunItem(goodId, false);
        if (freeItem != null)
        {
            // For example, using 50 items with 30 free ones spends all 30 free items and 20 paid
            // ones. With no free stack the whole count comes from the paid stack, and with neither
            // stack nothing is deducted.
            if (freeItem.num >= useNum)
            {
                ItemManager.Instance.UseItem(freeItem.uId, useNum);
            }
            else  //应扣银票数量大于了免费道具
            {
                int moneyNum = useNum - freeItem.num;
                ItemManager.Instance.UseItem(freeItem.uId, freeItem.num);
                ItemManager.Instance.UseItem(moneyItem.uId, moneyNum);
            }
        }
        else if (moneyItem != null)
        {
            ItemManager.Instance.UseItem(moneyItem.uId, useNum);
        }
    }

    /// <summary>
    /// 每次发送洗髓信息时，往字典中添加一对数据
    /// </summary>
    private void AddToDic(int seqId, int pillId, bool isAuto)
    {
        PromotinSequence promSeq = new PromotinSequence();
        promSeq.seqId = seqId;
        promSeq.pillId = pillId;
        promSeq.isAuto = isAuto;
        sequneceDic.Add(promSeq.seqId, promSeq);
    }

    /// <summary>
    /// On true it opens the panel, creating it once and reusing it afterwards; on false it closes
    /// the panel and forgets it. The close callback also clears the reference, so a panel closed
    /// from its own UI is recreated on the next open.
    /// </summary>
    [UICommandHandlerAttribute("ShowActorPromotionPanel")]
    UIBase ShowMainLineTaskPanel(bool flag)
    {
        if (!flag)
        {
            if (actorProPanel != null)
            {
                actorProPanel.Close();
                actorProPanel = null;
            }
            return null;
        }

        if (actorProPanel == null)
        {
            actorProPanel = UIBase.CreateUI<ActorPromotionPanel>("Prefabs/UI/ActorPromotionPanel");
            actorProPanel.OnUIClosed += OnPromotionPanelClosed;
        }
        return actorProPanel;
    }

    /// <summary>
    /// Total count of the item across its paid and free stacks.
    /// </summary>
    private int GetItemNum(int goodId)
    {
        //在背包中寻找物品
        int num = 0;
        num += ItemManager.Instance.GetFunItemNumBygoodId(goodId, false);
        num += ItemManager.Instance.GetFunItemNumBygoodId(goodId, true);

        return num;
    }

    private void OnPromotionPanelClosed(UIBase ui)
    {
        if (actorProPanel != null)
        {
            actorProPanel = null;
        }
    }

    public void ShutDown()
    {
        Instance = null;
    }
}
