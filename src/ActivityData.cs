/*
 * Holds the activity and reward config tables together with the daily activity state that the
 * manager fills from server replies. The constructor loads both tables and then caches the highest
 * reward key.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ActivityBtnLv
{
    public const int Task = 1;
    public const int CountryBattle = 40;
    public const int Secretary = 40;
    public const int Mail = 22;
    public const int Arena = 40;
    public const int SignIn = 40;
    public const int Vip = 40;
    public const int onLine = 40;
};

public class ActivityData
{
    //配置表读取的活动数据
    public Dictionary<int, Activity> ActivityConfig;
    public Dictionary<int, ActivityReward> Activityreward;
    public DayActivity[] activity;                       //活动情况数据
    public int energy;                                   //精力值
    public int chest;                                    //箱子
    public int maxBoxID;                                 //配置表中最后一个箱子ID

    /// <summary>
    /// Cleared while a collect request is outstanding and set again when its reply arrives.
    /// </summary>
    public bool bResp = true;

    public ActivityData()
    {
        ActivityConfig = TableMgr.Instance.GetConfig<Activity>();
        Activityreward= TableMgr.Instance.GetConfig<ActivityReward>();
        maxBoxID = GetMaxBoxID();
    }

    public int GetMaxBoxID()
    {
        List<int> boxId = new List<int>();
        foreach (KeyValuePair<int, ActivityReward> p in Activityreward)
        {
            boxId.Add(p.Key);
        }
        // At least one reward entry is required; after an ascending sort the last key is the
        // largest, so keys 3, 1, 2 give 3.
        boxId.Sort();
        maxBoxID = boxId[boxId.Count - 1];

        return maxBoxID;
    }
}
