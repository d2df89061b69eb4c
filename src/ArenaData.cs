/*
 * Holds one player's arena state as plain fields: points, group, rank, energy, cooldown, fighters,
 * and the combat records buffered in pkData. The constructor loads the actor resource table, so
 * TableMgr must be ready before an instance is made.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArenaData
{
    public const int consumeEnergy = 25;
    public const int consumeAngry = 25;
    public const int refreshCoin = 100;
    public const int cd = 30;
    public Dictionary<int, ActorResource> actorTable; //角色列表
    public PKData pkData;
    public int point;
    public int group;
    public int rank;
    public int energy;
    public int angry;

    public int[] bufs;
    public int health;

    public int pkcd;
    public List<string> battleCache = new List<string>();
    public ArenaFighteInfo[] fighters;
    public int[] groupPoint;

    public bool bwin;
    public bool isChecked;

    public ArenaData()
    {
        pkData = new PKData();
        actorTable = TableMgr.Instance.GetConfig<ActorResource>();
    }

    public void ClearPKData()
    {
       pkData.comList.Clear();
    }

    public void AddCombatData(NationCombatData data)
    {
        pkData.comList.Add(data);
    }

    /// <summary>
    /// Maps each arena tier to its display name; any other team type yields an empty string.
    /// </summary>
    public string GetTeamName(TeamType ntype)
    {
        if (ntype == TeamType.Arena_ZS)
        {
            return "钻石组";
        }
        else if (ntype == TeamType.Arena_HJ)
        {
            return "黄金组";
        }
        else if (ntype == TeamType.Arena_BY)
        {
            return "白银组";
        }
        else if (ntype == TeamType.Arena_QT)
        {
            return "青铜组";
        }
        else if (ntype == TeamType.Arena_HS)
        {
            return "黑石组";
        }
        else
        {
            return string.Empty;
        }
    }
}
