/*
 * Tracks the player's two rank ladders, wen and wu, and feeds them to the rank window and to
 * property calculation. Start registers the socket handlers and actor events and loads both rank
 * tables. One shared RankPro, rp, is filled first from the actor list via CreatPlayerOver, then
 * updated from rank-data and donation responses, and each window refresh passes that same object
 * to InitView. Donations store a RankData under the request seq in rankDataMap so the response can
 * find what was sent. Rank ids are also pushed into ActorManager, where RankEffect reads them to
 * add rank rewards to a player.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class RankSys : ISystem
{
    /// <summary>
    /// Pending donation requests keyed by request seq; an entry is added just before the request is
    /// written and removed by the response handler after a successful reply.
    /// </summary>
    private Dictionary<int, RankData> rankDataMap = new Dictionary<int, RankData>();
    public UIRank rankUI;
    public Dictionary<int, WenRank> wenRankMap;
    public Dictionary<int, WuRank> wuRankMap;
    public bool isWait;
    /// <summary>
    /// Built lazily by either InitRankPro overload and then changed in place by the donation
    /// responses; GetRankName() reads it, so it has to exist before that call.
    /// </summary>
    RankPro rp;
    public RankSys()
    {
        // The constructor publishes this object as the singleton; ShutDown sets it back to null.
        instance = this;
    }
    static RankSys instance = null;
    public static RankSys Instance
    {
        get { return instance; }
        private set { instance = value; }
    }

    public void Start()
    {
        // Server replies for rank data, coin donations and equipment donations are routed to the
        // handlers below.
        SocketClient.Instance.AddListener(new RankData_Resp(), OnGetRankData);
        SocketClient.Instance.AddListener(new DonateMoney_Resp(), DonateCoinResp);
        SocketClient.Instance.AddListener(new DonateEquip_Resp(), DonateEquipResp);
        ActorManager.Instance.OnCreatePlayerOver += CreatPlayerOver;
        ActorManager.Instance.OnRankChanage += RankChange;

        // Both tables are keyed by rank id and are later read with the indexer, so every nonzero
        // id the server sends has to be present here.
        wenRankMap = TableMgr.Instance.GetConfig<WenRank>();
        wuRankMap = TableMgr.Instance.GetConfig<WuRank>();
    }

    /// <summary>
    /// Fills rp from a full rank-data reply. An id of 0 means no rank on that ladder, and the
    /// fields of that ladder keep whatever values they had before.
    /// </summary>
    void InitRankPro(RankData_Resp r)
    {
        if (rp == null)
            rp = new RankPro();
        if (r.wuid != 0)
        {
            WuRank wuData = wuRankMap[r.wuid];
            rp.wuId = r.wuid;
            rp.wuName = wuData.name;
            rp.wuNeed = r.nextwu;

            WuRank bestWuData = wuRankMap[r.bestwu];
            // The best rank name is wrapped in its quality colour code and closed with "[-]": for
            // quality 2 the text is colors[2] followed by the name and "[-]".
            rp.bestWuName = String.Format("{0}{1}[-]", QualityColor.colors[bestWuData.quality], bestWuData.name);

            rp.wuReward = wuData.reward;
            rp.wuRvalue = wuData.rvalue;
            rp.wuAll = r.wudonate;
            rp.wuQua = wuData.quality;
            ActorManager.Instance.WuId = (wuData.id);
        }
        if (r.wenid != 0)
        {
            WenRank wenData = wenRankMap[r.wenid];
            rp.wenId = r.wenid;
            rp.wenName = wenData.name;
            rp.wenNeed = r.nextwen;

            WenRank bestWenData = wenRankMap[r.bestwen];
            rp.bestWenName = String.Format("{0}{1}[-]", QualityColor.colors[bestWenData.quality], bestWenData.name);

            rp.wenReward = wenData.reward;
            rp.wenRvalue = wenData.rvalue;
            rp.wenAll = r.wendonate;
            rp.wenQua = wenData.quality;

            ActorManager.Instance.WenId = (wenData.id);
        }
    }

    /// <summary>
    /// Lighter fill used once the actor list arrives: only id, name, rewards and quality are set,
    /// so the need, donated-total and best-name fields stay unset until a rank-data reply fills
    /// them.
    /// </summary>
    void InitRankPro(int wenId,int wuId)
    {
        if (rp == null)
            rp = new RankPro();
        if (wuId != 0)
        {
            WuRank wuData = wuRankMap[wuId];
            rp.wuId = (wuId);
            rp.wuName = (wuData.name);
            rp.wuReward = (wuData.reward);
            rp.wuRvalue = (wuData.rvalue);
            rp.wuQua = (wuData.quality);
        }
        if (wenId != 0)
        {
            WenRank wenData = wenRankMap[wenId];
            rp.wenId = (wenId);
            rp.wenName = (wenData.name);
            rp.wenReward = (wenData.reward);
            rp.wenRvalue = (wenData.rvalue);
            rp.wenQua = (wenData.quality);
        }
    }

    public void ShutDown()
    {
        instance = null;
    }

    /// <summary>
    /// Handles the "ShowRank" command. false closes and forgets the window; true creates it only
    /// once, wires the donation callbacks and asks the server for rank data. Further true calls
    /// return the open window without sending a new request.
    /// </summary>
    [UICommandHandler("ShowRank")]
    UIBase Show(bool flag)
    {
        if (!flag)
        {
            if (rankUI != null)
            {
                rankUI.Close();
                rankUI = null;
            }
            return null;
        }
        if (rankUI == null)
        {
            rankUI = UIBase.CreateUI<UIRank>("Prefabs/UI/UIRank");
            rankUI.OnUIClosed += OnUIClosed;

            rankUI.OnDonateC = OnDonateCoin;
            rankUI.OnDonateE = OnDonateEquip;
            ReqGetRankData();
        }
        return rankUI;
    }

    public void ReqGetRankData()
    {
        RankData_Req send = new RankData_Req();
        Debugger.Log("get rankdata");
        SocketClient.Instance.Write(send);
    }

    /// <summary>
    /// The donate window and the tip belong to the rank window, so they are closed here before the
    /// reference is dropped.
    /// </summary>
    void OnUIClosed(UIBase ui)
    {
        if (rankUI.deUI != null)
        {
            rankUI.deUI.Close();
        }
        if (rankUI.dtip != null)
        {
            rankUI.dtip.Close();
        }
        rankUI = null;
    }
    /// <summary>
    /// Each player in the actor list re-runs InitData when ActorManager reports a rank change.
    /// </summary>
    void RankChange()
    {
        foreach (PlayerData p in ActorManager.Instance.playerList)
        {
            p.InitData();
        }
    }

    /// <summary>
    /// An error reply only shows the error. On success the ActorManager ids always follow the
    /// server, but rp is rebuilt only while the window is open, so with the window closed rp keeps
    /// its older values.
    /// </summary>
    void OnGetRankData(object msg)
    {
        RankData_Resp resp = msg as RankData_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }
        if (ActorManager.Instance.WenId != resp.wenid || ActorManager.Instance.WuId != resp.wuid)
        {
            ActorManager.Instance.WenId = resp.wenid;
            ActorManager.Instance.WuId = resp.wuid;
        }
        if (rankUI != null)
        {
            InitRankPro(resp);
            rankUI.InitView(rp);
        }
    }

    /// <summary>
    /// The event passes an object that is cast to ActorList_Resp; its inner resp carries the wen
    /// and wu ids used for the first fill of rp.
    /// </summary>
    void CreatPlayerOver(object obj)
    {
        ActorList_Resp resp = obj as ActorList_Resp;
        InitRankPro(resp.resp.wenid, resp.resp.wuid);
    }

    /// <summary>
    /// isWait drops a second coin donation while one is still pending.
    /// </summary>
    void OnDonateCoin(int coin)
    {
        if (isWait)
            return;
        isWait = true;
        DonateMoney_Req req = new DonateMoney_Req();
        req.coin = coin;

        RankData rd = new RankData();
        rd.seq = req.seq;
        rd.coin = req.coin;
        // The seq key lets DonateCoinResp find this entry and remove it once the reply comes.
        rankDataMap.Add(req.seq, rd);
        Debugger.Log("donate moeney is {0}", coin);
        SocketClient.Instance.Write(req);
    }

    /// <summary>
    /// isWait is cleared before the error check, so an error reply also allows the next donation.
    /// </summary>
    void DonateCoinResp(object obj)
    {
        isWait = false;
        DonateMoney_Resp resp = obj as DonateMoney_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }
        RankData rd;
        rankDataMap.TryGetValue(resp.seq, out rd);
        Debugger.Log("current wenid is {0}", resp.wenid);
        // Coin donations only touch the wen ladder. A wenid of 0 or less leaves rp as it is, but
        // the window is still refreshed below.
        if (resp.wenid > 0)
        {
            WenRank wenData = wenRankMap[resp.wenid];
            rp.wenName = (wenData.name);
            rp.wenNeed = resp.nextwen;
            rp.wenQua = (wenData.quality);

            WenRank bestWenData = wenRankMap[resp.bestwen];
            rp.bestWenName = String.Format("{0}{1}[-]", QualityColor.colors[bestWenData.quality], bestWenData.name);

            rp.wenReward = (wenData.reward);
            rp.wenRvalue = (wenData.rvalue);
            rp.wenAll = (resp.wendonate);

            rp.wenId = resp.wenid;

            ActorManager.Instance.WenId = resp.wenid;
        }
        if (rankUI != null)
        {
            rankUI.InitView(rp);
            if (rankUI.dtip != null)
            {
                rankUI.dtip.RspToSetView();
            }
        }
        // rd is null when the seq was not in the map, and then there is no entry to remove.
        if (rd != null)
        {
            rankDataMap.Remove(rd.seq);
        }
    }

    /// <summary>
    /// The uid list is kept in the pending entry so that the reply can remove exactly those items
    /// from the inventory.
    /// </summary>
    void OnDonateEquip(int[] uidList)
    {
        isWait = true;
        DonateEquip_Req req = new DonateEquip_Req();
        req.uidlist = uidList;
        RankData rd = new RankData();
        rd.seq = req.seq;
        rd.equips = req.uidlist;
        rankDataMap.Add(req.seq, rd);
        SocketClient.Instance.Write(req);
    }

    /// <summary>
    /// On success the donated items are first removed from the inventory using the uids stored by
    /// OnDonateEquip. If wuid &gt; 0 the wu fields of rp are updated, then the open window and its
    /// donate window are refreshed.
    /// </summary>
    void DonateEquipResp(object obj)
    {
        isWait = false;
        DonateEquip_Resp resp = obj as DonateEquip_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }
        RankData rd;
        rankDataMap.TryGetValue(resp.seq, out rd);
        Debugger.Log("current wuid is {0}", resp.wuid);
        ItemData item = ItemManager.Instance.GetItemData();
        foreach (var vv in rd.equips)
        {
            item.RemoveItem(vv);
        }
        if (resp.wuid > 0)
        {
            WuRank wuData = wuRankMap[resp.wuid];
            rp.wuId = (resp.wuid);
            rp.wuName = wuData.name;
            rp.wuNeed = (resp.nextwu);
            rp.wuQua = wuData.quality;

            WuRank bestWuData = wuRankMap[resp.bestwu];
            rp.bestWuName = String.Format("{0}{1}[-]", QualityColor.colors[bestWuData.quality], bestWuData.name);

            rp.wuReward = (wuData.reward);
            rp.wuRvalue = (wuData.rvalue);
            rp.wuAll = (resp.wudonate);

            ActorManager.Instance.WuId = (resp.wuid);
        }
        if (rankUI != null)
        {
            rankUI.InitView(rp);
            if (rankUI.deUI != null)
            {
                rankUI.deUI.RspDonate();
            }
        }
        rankDataMap.Remove(rd.seq);

    }


    /// <summary>
    /// Builds a coloured rank label from ids for any player. The wu name is taken first, and the
    /// wen name replaces it when no wu rank is found or the wen id is lower. With wen 5 and wu 8
    /// the wen name wins; with wen 9 and wu 8 the wu name stays. Ids that are in neither table give
    /// an empty string.
    /// </summary>
    public string GetRankName(int wenId, int wuId)
    {
        if (wenId == 0 && wuId == 0)
            return string.Empty;
        WenRank wen = null;
        WuRank wu = null;
        var rankName = string.Empty;
        if (wuRankMap.TryGetValue(wuId, out wu))
        {
            rankName = GetQualityName(wu.quality, wu.name);
        }
        if (wenRankMap.TryGetValue(wenId, out wen))
        {
            if (wu == null)
                rankName = GetQualityName(wen.quality, wen.name);
            else
                if (wen.id < wu.id)
                    rankName = GetQualityName(wen.quality, wen.name);
        }
        return rankName;
    }

    /// <summary>
    /// Applies the same choice to the local player using rp. Equal ids pick the wu name, and both
    /// ids 0 give an empty string.
    /// </summary>
    public string GetRankName()
    {
        if (rp.wenId == 0 && rp.wuId == 0)
            return string.Empty;
        else if (rp.wenId == 0)
        {
            return GetQualityName(rp.wuQua, rp.wuName);
        }
        else if (rp.wuId == 0)
        {
            return GetQualityName(rp.wenQua, rp.wenName);
        }
        else
        {
            if (rp.wenId < rp.wuId)
                return GetQualityName(rp.wenQua, rp.wenName);
            else
                return GetQualityName(rp.wuQua, rp.wuName);
        }

    }

    /// <summary>
    /// The name is set in 【】 brackets between the quality colour code and the closing "[-]" tag.
    /// </summary>
    string GetQualityName(int qua, string name)
    {
        return string.Format("{0}【{1}】[-]", QualityColor.colors[qua], name);
    }

    /// <summary>
    /// Adds each rank's rewards to the player in two passes: with isBase true only the properties
    /// that IsBaseType accepts are added, with false only the others. Calling once with each flag
    /// therefore adds every reward exactly once. reward[i] pairs with rvalue[i]. The ids come from
    /// ActorManager, not from rp.
    /// </summary>
    public void RankEffect(PlayerData player, bool isBase)
    {
        WenRank wenRankData;
        if (wenRankMap.TryGetValue(ActorManager.Instance.WenId, out wenRankData))
        {
            for (int i = 0; i < wenRankData.reward.Length; ++i)
            {
                if (isBase && player.IsBaseType((PropertyType)wenRankData.reward[i]))
                {
                    player.SetProperty((PropertyType)wenRankData.reward[i], wenRankData.rvalue[i], Operator.Add);
                }
                else if (!isBase && !player.IsBaseType((PropertyType)wenRankData.reward[i]))
                {
                    player.SetProperty((PropertyType)wenRankData.reward[i], wenRankData.rvalue[i], Operator.Add);
                }
            }
        }

        WuRank wuRankData;
        if (wuRankMap.TryGetValue(ActorManager.Instance.WuId, out wuRankData))
        {
            for (int i = 0; i < wuRankData.reward.Length; ++i)
            {
                if (isBase && player.IsBaseType((PropertyType)wuRankData.reward[i]))
                {
                    player.SetProperty((PropertyType)wuRankData.reward[i], wuRankData.rvalue[i], Operator.Add);
                }
                else if (!isBase && !player.IsBaseType((PropertyType)wuRankData.reward[i]))
                {
                    player.SetProperty((PropertyType)wuRankData.reward[i], wuRankData.rvalue[i], Operator.Add);
                }
            }
        }
    }
}
