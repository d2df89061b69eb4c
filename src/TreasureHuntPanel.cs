using UnityEngine;
using System;

/// <summary>
/// Treasure hunt window: three hunts of rising cost, the cooldown, the time left of a running
/// hunt and the hunts left today. Each hunt button carries its type (1 to 3) as data.
/// </summary>
public class TreasureHuntPanel : UIBase
{
    public event StartHunt startHunt;
    public event Action HuntingFailed;

    public UILabel[] lbCoin;
    public BoxCollider[] huntColliders;
    public UILabel lbColdTime;
    public UILabel lbLeftTime;
    public UILabel lbLeftCount;

    private bool isHunting;

    void Start()
    {
        base.Start();
        RereshCoinLables();
    }

    /// <summary>
    /// Costs are 10, 15 and 20 times the player's level, as TreasureHuntSys charges them.
    /// </summary>
    public void RereshCoinLables()
    {
        int lv = ActorManager.Instance.GetMainPlayerLevel();
        int[] rates = new int[] { 10, 15, 20 };
        for (int i = 0; i < lbCoin.Length && i < rates.Length; i++)
        {
            lbCoin[i].text = (rates[i] * lv).ToString();
        }
    }

    public void InitHunt(TreasureData data, bool hunting)
    {
        isHunting = hunting;
        lbLeftCount.text = data.leftCount.ToString();
        RefreshTimeLabel(data);
    }

    /// <summary>
    /// A hunt whose time runs out before the treasure is dug has failed.
    /// </summary>
    public void RefreshTimeLabel(TreasureData data)
    {
        lbColdTime.text = UnixTime.ConvertoStringTime(Math.Max(data.coldTime, 0));
        lbLeftTime.text = UnixTime.ConvertoStringTime(Math.Max(data.leftTime, 0));

        if (isHunting && data.leftTime <= 0)
        {
            isHunting = false;
            if (HuntingFailed != null)
            {
                HuntingFailed();
            }
        }

        bool canStart = !isHunting && data.coldTime <= 0 && data.leftCount > 0;
        foreach (BoxCollider c in huntColliders)
        {
            c.enabled = canStart;
        }
    }

    void OnHunt(int type)
    {
        if (startHunt != null)
        {
            startHunt(type);
        }
    }

    void OnClose()
    {
        Close();
    }
}
