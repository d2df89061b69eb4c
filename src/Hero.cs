/*
 * Holds the client's hero roster and hero timers: the hero id list from the server, the hero and
 * actor resource tables loaded at construction, and server-time deadlines turned into clamped
 * countdowns. SortHero orders the roster by the table's quality, highest first, so every listed id
 * must exist in heroTable. CurHeroInfo carries one hire id and one fire id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CurHeroInfo
{
    public int hireId;
    public int fireId;
}

public class HeroData
{
    public const int xCoin = 400; //元宝X

    public const int yCoin = 1000;//元宝Y

    public List<int> hero = new List<int>();//服务器将当前英雄列表

    public const int freeInterval = 15*60;//免费间隔

    public const int manualInterval = 10*60 ;//手动间隔

    /// <summary>
    /// Countdowns start at the full interval of 900 and 600 seconds respectively.
    /// </summary>
    public int curFreeTime = freeInterval;

    public int curManulaTime = manualInterval;

    public bool bHirerReq = true;
    public bool bFireReq = true;
    public bool bRefreshReq = true;

    public const int consumeGold = 10;//消耗金币数量

    public Dictionary<int, HeroTable> heroTable;
    public Dictionary<int, ActorResource> rsTable;

    public int nextFree;
    public int resetTime;
    public int curPaid;
    public int curType;
    public bool isChecked;

    public HeroData()
    {
        InitData();
    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    private void InitData()
    {
        // TableMgr must already be loaded when a HeroData is constructed.
        heroTable = TableMgr.Instance.GetConfig<HeroTable>();

        rsTable = TableMgr.Instance.GetConfig<ActorResource>();
    }



    public void ClearHero()
    {
        hero.Clear();
    }

    public void AddHero(int id)
    {
        hero.Add(id);
    }

    public void RemoveHero(int id)
    {
        // Removes nothing when the id is absent; with duplicates, only the first occurrence is
        // removed.
        int index = hero.FindIndex((int p) => p == id);
        if (index >= 0)
            hero.Remove(id);
    }


    /// <summary>
    /// 按品质降序排序
    /// </summary>
    public void SortHero()
    {
        if (hero.Count == 0)
            return;
        hero.Sort(SortHeroByQuality);
    }

    /// <summary>
    /// Gives qr - ql, so List.Sort orders by quality descending; a hero id
    /// missing from heroTable throws.
    /// </summary>
    private int SortHeroByQuality(int left, int rigth)
    {
        int ql = heroTable[left].quality;
        int qr = heroTable[rigth].quality;
        // 递减顺序
        return qr - ql;
    }

    /// <summary>
    /// 获取下次免费剩余时间，因为有本地时间计数器，
    /// 因此可以不用更新
    /// </summary>
    public int GetFreeTime()
    {
        // Worked: nextFree 300 seconds ahead gives 300, a past deadline gives 0, and anything
        // beyond freeInterval is capped at 900.
        int sec = (int)(nextFree - FrameWork.Instance.ServerTime);
        sec = Mathf.Clamp(sec, 0, freeInterval);
        return sec;
    }

    /// <summary>
    /// 获取武将刷新时间
    /// </summary>
    public int GetResetTime()
    {
        // Same clamp against manualInterval, capping at 600 seconds.
        int sec = (int)(resetTime - FrameWork.Instance.ServerTime);
        sec = Mathf.Clamp(sec,0,manualInterval);
        return sec;
    }

    //获取武将品质名称
    public string GetHeroQualityName(HeroQuality type)
    {
        // Qualities other than the four listed give an empty string.
        if (type == HeroQuality.Good)
        {
            return "良将";
        }
        else if (type == HeroQuality.Senior)
        {
            return "大将";
        }
        else if (type == HeroQuality.Fame)
        {
            return "名将";
        }
        else if (type == HeroQuality.Hero)
        {
            return "英雄";
        }
        return string.Empty;
    }


}
