/*
 * Keeps the team's total fighting capacity, the sum of fcNum over players whose pos is not
 * negative, and pops up a FightingCapacityItem when the total rises above a stored baseline. The
 * first calculation waits for player creation, which starts a coroutine, and for package data,
 * which sets the FbEvent the coroutine yields on. After that, level-ups and calls to OnFCChanged
 * recompute the total, and ValueChanged subscribers receive each new value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FightingCapacity : ISystem
{
    public FightingCapacityItem fcItem;
    /// <summary>
    /// The baseline is updated only when the total does not exceed it, so drops lower it and rises
    /// leave it in place.
    /// </summary>
    public int lastFCNub;
    public int curFCNum;

    private FbEvent fbEvent;

    /// <summary>
    /// Empty default delegates let both be invoked without null checks.
    /// </summary>
    public Action OnFCChanged = () => { };
    public OnFCValueChanged ValueChanged = (l) => { };

    public static FightingCapacity Instance = null;

    public FightingCapacity()
    {
        Instance = this;
    }

    public void Start()
    {
        fbEvent = new FbEvent();
        fbEvent.Reset();
        OnFCChanged += OnChanged;
        ActorManager.Instance.OnCreatePlayerOver += OnPlayerInit;
        ItemManager.Instance.OnInitPackOver += RspPackageData;
        ActorManager.Instance.LevelUp += OnChanged;
    }

    void OnPlayerInit(ActorList_Resp resp)
    {
        Fiber.Instance.StartCoroutine(CalculateFC());
    }

    private IEnumerator CalculateFC()
    {
        // Seeding the baseline with the current total means the first calculation shows no popup;
        // Reset rearms the event for later use.
        yield return fbEvent;
        curFCNum = GetTotalFC();
        lastFCNub = curFCNum;
        OnChanged();
        fbEvent.Reset();
    }

    void RspPackageData()
    {
        fbEvent.Set();
    }

    void OnChanged()
    {
        curFCNum = GetTotalFC();
        ValueChanged(curFCNum);
        // Example: with a baseline of 1000, a total of 1200 recreates the popup, while a total of
        // 900 moves the baseline to 900.
        if (lastFCNub < curFCNum)
        {
            if (fcItem != null)
            {
                fcItem.Close();
                fcItem = null;
            }
            if (fcItem == null)
            {
                fcItem = UIBase.CreateUI<FightingCapacityItem>("Prefabs/UI/FightingCapacityItem");
                Vector3 position = fcItem.transform.localPosition;
                position.x = -43f;
                // The popup is placed one fifth of the screen height below its parent's origin.
                position.y = -Screen.height * 0.2f;
                if (Hud.IsHD())
                {
                    position.x = -65f;
                }
                fcItem.transform.localPosition = position;
            }
        }
        else
        {
            lastFCNub = curFCNum;
        }
    }

    void OnChanged(int id, int lv)
    {
        OnFCChanged();
    }

    public int GetTotalFC()
    {
        if (ActorManager.Instance == null)
        {
            // Returns 0 when no ActorManager exists.
            return 0;
        }
        int fc = 0;
        foreach (PlayerData data in ActorManager.Instance.playerList)
        {
            if (data.pos < 0) continue;
            fc += data.fcNum;
        }
        return fc;
    }

    public void ShutDown()
    {
        Instance = null;
    }
}
