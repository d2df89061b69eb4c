/*
 * Holds client-side state for a ranked challenge list, including a world ranking kept in order,
 * fight records, and the PK data handed to a battle. The paging methods turn a rank into the uin
 * values of the neighbouring page.
 */
using System.Collections.Generic;
using UnityEngine;

public class FameData
{
    /// <summary>
    /// Page size used by GetUpPage and GetDnPage.
    /// </summary>
    public int wordNum = 8;
    public int reward = 50;
    public int rewardRank = 200;
    public int timeInteval = 900;
    public const int consumeCoin = 200;
    public const int consumeGold = 10;
    public List<RankInfo> worldRanklist = new List<RankInfo>();
    public RankInfo[] challengeRank;
    public int curChallengePage;
    public bool bfetchResp = true;
    public int mineRank;
    public int nftime;
    public int eRank;
    public int collect;
    public int curReward;
    public int totalRank;
    public FightRecord[] record;
    public int totalWorldNum;
    public uint curFuin;
    public int win;
    public bool ischecked;
    public int turnPage = 0;
    public bool isUpPageStatus;
    public bool isFamePK;
    public PKData pkData;
    public Dictionary<int, BattleReward> battleWards;
    public FameData()
    {
        pkData = new PKData();
        battleWards = TableMgr.Instance.GetConfig<BattleReward>();
    }

    public void AddWorldRank(RankInfo infos)
    {
        worldRanklist.Add(infos);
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
    /// Returns the full page of wordNum entries before the entry with this rank. With the entry at
    /// index 10 and a page size of 8 it returns indices 2 to 9.
    /// </summary>
    public uint[] GetUpPage(int start)
    {
        int index = worldRanklist.FindIndex(p => p.rank == start);
        int upIndex = index - wordNum;

        // Also covers a rank that is not found (index -1). A partial page at the top gives null
        // rather than fewer entries.
        if (upIndex < 0)
        {
            return null;
        }
        RankInfo[] array = worldRanklist.GetRange(upIndex, wordNum).ToArray();
        uint[] destArray = new uint[array.Length];
        for (int i = 0; i < array.Length; i++)
        {
            destArray[i] = (uint)array[i].uin;
        }
        return destArray;
    }

    public uint[] GetDnPage(int start)
    {
        int index = worldRanklist.FindIndex(p =>p.rank== start);
        if (index < 0)
        {
            return null;
        }
        // Counts the entries after the match and caps them at wordNum; with 10 entries and a match
        // at index 7 it returns 2.
        int count = worldRanklist.Count - index - 1;
        int dnCount = count > wordNum ? wordNum : count;
        RankInfo[] array = worldRanklist.GetRange(index + 1, dnCount).ToArray();
        uint[] destArray = new uint[array.Length];
        for (int i = 0; i < array.Length; i++)
        {
            destArray[i] = (uint)array[i].uin;
        }
        return destArray;   
    }
}
