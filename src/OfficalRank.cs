/*
 * Shows civil and military official rankings for one of three countries, each list in its own
 * spawn pool and UITable. InitView must run first: it finds both pools, hooks the tables' sort
 * callbacks to lists of spawned items, and highlights the first country tab. InitData despawns the
 * previous items, then spawns one RankItem per entry of the selected country's two rank lists. A
 * tab click only asks ReqRankLevelData for the new country and restyles the tabs.
 */
using System.Collections.Generic;
using UnityEngine;

public class OfficalRank : UIBase {

    /// <summary>
    /// Invoked with the 1-based country index on a tab change, with no null check, so it must be
    /// set before tabs are clicked.
    /// </summary>
    public System.Action<int> ReqRankLevelData;

    public Transform tranItem;
    private SpawnPool wenPool;
    private SpawnPool wuPool;

    public UITable tableWen;
    public UITable tableWu;

    List<RankItem> wenList = new List<RankItem>();

    List<RankItem> wuList = new List<RankItem>();

    /// <summary>
    /// Reused buffers returned to the tables on sort, so item order follows spawn order.
    /// </summary>
    List<Transform> chWen = new List<Transform>();

    List<Transform> chWu = new List<Transform>();

    //文官武官

    public UISprite[] sprite;

    //文官武官
    public UISlicedSprite[] slices;

    /// <summary>
    /// Current country as a 1-based index, matching the first tab highlighted by InitView.
    /// </summary>
    int currentTab = 1;
    string[] unEnableName = new string[3] { "ui_guanxian_weiguo", "ui_guanxian_shuguo", "ui_guanxian_wuguo" };
    string[] enableName = new string[3] { "ui_guanxian_weiguo1", "ui_guanxian_shuguo1", "ui_guanxian_wuguo1" };

    public void InitView() {

        // If either pool is missing, setup stops before the sort callbacks are registered.
        if (!PoolManager.Pools.TryGetValue("wenPool", out wenPool))
        {
            Debugger.LogError("can't find the Spawn Pool!");
            return;
        }

        if (!PoolManager.Pools.TryGetValue("wuPool", out wuPool))
        {
            Debugger.LogError("can't find the Spawn Pool!");
            return;
        }

        tableWen.CallSort += SetWenChildren;
        tableWu.CallSort += SetWuChildren;

        sprite[0].spriteName = enableName[0];
        sprite[1].spriteName = unEnableName[1];
        sprite[2].spriteName = unEnableName[2];
        slices[0].spriteName = "ui_main_tab_press";
        
    }

    private List<Transform> SetWenChildren() {
        chWen.Clear();
        foreach (RankItem item in wenList) {
            chWen.Add(item.transform);
        }
        return chWen;
    }

    private List<Transform> SetWuChildren()
    {
        chWu.Clear();
        foreach (RankItem item in wuList)
        {
            chWu.Add(item.transform);
        }
        return chWu;
    }

    //显示国家对应 文武官榜
    public void InitData(int countryType) {

        ClearRankItem();

        SetWenData(countryType);

        SetWuData(countryType);

    }

    //显示文官榜前15
    private void SetWenData(int countryType) {

        // countryType is 1-based: country 1 reads countryData[0].
        RankWenWu rankWenWu = RankLevelSys.Instance.countryData[countryType-1];

        int type = 1;

        foreach (var data in rankWenWu.rankWen) {
            CreateWenItem(data, type);
        }

        tableWen.Reposition();

    }

    //显示武官榜前15
    private void SetWuData(int countryType)
    {

        RankWenWu rankWenWu = RankLevelSys.Instance.countryData[countryType-1];

        int type = 2;

        foreach (var data in rankWenWu.rankWu)
        {
            // Passing type 2 makes CreateWenItem spawn into the military pool.
            CreateWenItem(data, type);
        }

        tableWu.Reposition();

    }

    //生成对应的武官/文官  type:1文官 2武官
    private void CreateWenItem(RankItemData data, int type) {
        // Any type other than 1 goes to the military pool and list.
        if (type == 1)
        {
            Transform tran = wenPool.Spawn(tranItem) as Transform;
            RankItem rank = tran.GetComponent<RankItem>();
            rank.InitView(data);
            wenList.Add(rank);
        }
        else
        {
            Transform tran = wuPool.Spawn(tranItem) as Transform;
            RankItem rank = tran.GetComponent<RankItem>();
            rank.InitView(data);
            wuList.Add(rank);
        }
    }

    //清除队列
    private void ClearRankItem() {
        foreach (var item in wenList) {
            wenPool.Despawn(item.transform);
        }
        foreach (var item in wuList)
        {
            wuPool.Despawn(item.transform);
        }
        // Lists are cleared only after despawning, so every spawned item is returned to its own
        // pool.
        wenList.Clear();
        wuList.Clear();
    }

    //切换国家
    private void OnTabCountry(int type)
    {
        // Clicking the active tab sends no request.
        if (currentTab == type) {
            return;
        }

        currentTab = type;      

        ReqRankLevelData(type);

        for (int i = 0; i < 3; ++i)
        {
            // Example: type 2 highlights index 1 and resets indexes 0 and 2.
            if (type-1 == i)
            {
                sprite[i].spriteName = enableName[i];
                slices[i].spriteName = "ui_main_tab_press";
            }
            else
            {
                sprite[i].spriteName = unEnableName[i];
                slices[i].spriteName = "ui_main_tab_unpress";
            }
        }

    }
}
