/*
 * Fetches and caches each nation's wen and wu official rank lists for the ranking panel. Opening
 * the panel creates it, hands it OfficalReq for later nation switches and requests nation 1; each
 * reply rebuilds that nation's lists in countryData, filling names and quality from RankSys's rank
 * tables, and then tells the open panel to show that nation.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankLevelSys : ISystem
{
    private static RankLevelSys instance = null;
    public static RankLevelSys Instance
    {
        get
        {
            return instance;
        }
        set
        {
            instance = value;
        }
    }

    public RankLevelSys()
    {
        instance = this;
    }

    /// <summary>
    /// Slot is nation − 1, so nations 1 to 3 use slots 0 to 2.
    /// </summary>
    public RankWenWu[] countryData = new RankWenWu[3];

    /// <summary>
    /// wait for get level rank data
    /// </summary>
    public bool isWait = false;

    /// <summary>
    /// Request records keyed by the request's seq; Dictionary.Add throws if a seq repeats.
    /// </summary>
    private Dictionary<int, RankLevelSysData> levelMap = new Dictionary<int, RankLevelSysData>();

    public void Start()
    {
        SocketClient.Instance.AddListener(new Offical_Resp(), OfficalResp);
    }

    #region UI

    private OfficalRank officalUI;

    [UICommandHandler("ShowOfficalUI")]
    public UIBase Show(bool flag)
    {
        // Close acts only when a panel exists; a close with none open falls through and returns
        // null.
        if (!flag && officalUI != null)
        {
            officalUI.Close();
            officalUI = null;
            return null;
        }
        // Opening while a panel already exists just returns it, without a new request.
        if (officalUI == null && flag)
        {
            officalUI = UIBase.CreateUI<OfficalRank>("Prefabs/UI/Office");
            officalUI.InitView();
            officalUI.ReqRankLevelData = OfficalReq;
            OfficalReq(1);
        }

        return officalUI;
    }
    #endregion


    public void ShutDown()
    {
        instance = null;
    }

    #region 网络处理
    private void OfficalResp(object msg)
    {
        Offical_Resp resp = msg as Offical_Resp;
        int index = resp.nation - 1;
        // On error the cached lists for this nation stay as they were.
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        if (countryData[index] == null)
            countryData[index] = new RankWenWu();

        int i;
        // A null list in the reply yields an empty array, so the panel gets a non-null array for
        // this nation.
        int wenCount = resp.wenOfficalRank == null ? 0 : resp.wenOfficalRank.Length;
        countryData[index].rankWen = new RankItemData[wenCount];

        for (i = 0; i < wenCount; i++)
        {
            // An officalid missing from wenRankMap throws KeyNotFoundException; the found row
            // supplies the shown rank name and the quality stored as intel.
            var temp = RankSys.Instance.wenRankMap[resp.wenOfficalRank[i].officalid];
            countryData[index].rankWen[i] = new RankItemData();
            countryData[index].rankWen[i].actorName = resp.wenOfficalRank[i].name;
            countryData[index].rankWen[i].count = resp.wenOfficalRank[i].donate;
            countryData[index].rankWen[i].rankName = temp.name;
            countryData[index].rankWen[i].intel = temp.quality;
        }

        int wuCount = resp.wuOfficalRank == null ? 0 : resp.wuOfficalRank.Length;
        countryData[index].rankWu = new RankItemData[wuCount];
        for (i = 0; i < wuCount; i++)
        {
            var temp = RankSys.Instance.wuRankMap[resp.wuOfficalRank[i].officalid];
            countryData[index].rankWu[i] = new RankItemData();
            countryData[index].rankWu[i].actorName = resp.wuOfficalRank[i].name;
            countryData[index].rankWu[i].count = resp.wuOfficalRank[i].donate;
            countryData[index].rankWu[i].rankName = temp.name;
            countryData[index].rankWu[i].intel = temp.quality;
        }

        if (officalUI != null)
            officalUI.InitData(resp.nation);
    }

    private void OfficalReq(int nation)
    {
        isWait = true;
        Offical_Req req = new Offical_Req();
        req.nation = nation;
        RankLevelSysData data = new RankLevelSysData();
        data.seq = req.seq;
        data.nation = req.nation;
        levelMap.Add(req.seq, data);
        Debugger.Log("get nation is {0} data", nation);
        SocketClient.Instance.Write(req);
    }
    #endregion
}
