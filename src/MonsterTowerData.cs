/*
 * Holds the client's state for the monster tower: the tower config table, the current floor page
 * and the selected floor's detail. It also keeps the held and top floors, the client-side
 * countdown values and the PK combat data collected for a fight. MonsterTowerManager owns a single
 * instance and also passes it to the tower UI. Responses write into these fields, and the UI and
 * the timers read them.
 */
using System.Collections.Generic;
/// <summary>
/// Copied field by field from a floor-detail response, then passed to the tower UI for display.
/// </summary>
public class FloorDetail
{
    public uint fuin;
    public int floor;
    public string name;
    public int nation;
    public int lv;
    public int health;
    public int chip;
    public int left;
}
public class TowerData 
{
    /// <summary>
    /// pkInteval is the starting tick count of the manager's PK timer. That timer ticks once per
    /// 1000 ms.
    /// </summary>
    public const int consumeGold = 10;
    public const int pkInteval = 800;
    public Dictionary<int, Tower> towersConfig = new Dictionary<int, Tower>();
    public PKData pkData;
    public FloorInfo[] floors;
    public int page;
    public int topfloor; 
    public int myfloor;
    public int curPage;
    public int totalPage;
    public FloorDetail detailInfo;
    public int curFloor;    //当前点击的floorInfo的Floor
    /// <summary>
    /// Upper bound for floor-detail requests. It is also the cap when choosing which floor to show
    /// after the first list response.
    /// </summary>
    public int maxFloor = 153;
    public bool defeat;         //是否攻下
    public int left;            //客户端计时器
    public int pktime = 0;      //客户端挑战计时器
    public bool bdefeatRsp = true;  //防止客户端发送两次攻下响应请求
    public bool ischecked = false;  //自动镇守
    public bool isAutoDef = false;  //是否镇守
    public int hppoint;              //血值
    public int doubleleft;           //双倍时间

    /// <summary>
    /// curFloor and topfloor both start at 1, so the first detail request stays inside the valid
    /// floor range.
    /// </summary>
    public TowerData()
    {
        pkData = new PKData();
        detailInfo = new FloorDetail();
        curFloor = 1;
        topfloor = 1;
    }

    /// <summary>
    /// Replaces the empty dictionary created by the field initializer with the loaded Tower table.
    /// </summary>
    public  void InitConfig()
    {
        towersConfig = TableMgr.Instance.GetConfig<Tower>();
    }

    /// <summary>
    /// Combat records build up across several partial responses. The manager clears them once a
    /// fight has been handed off.
    /// </summary>
    public void  AddCombatData(NationCombatData data)
    {
        pkData.comList.Add(data);
    }

    //清空战斗数据
    public void ClearCombatData()
    {
        pkData.comList.Clear();
    }
}
