using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Daily activity window: every activity's count, the energy bar and the energy chests.
/// </summary>
public class ActivityUI : FuncUI
{
    public delegate void FetchActivity();
    public delegate void CollectActivity();

    public event FetchActivity OnFetchActivity;
    public event CollectActivity OnCollectActivity;

    public UILabel lbActivity;
    public UILabel lbEnergy;
    public UISlider progressBar;
    public UILabel[] lbBox;
    public GameObject[] boxOpen;
    public GameObject[] boxClose;
    public BoxCollider collectCollider;

    private ActivityData activityData;

    void Start()
    {
        base.Start();

        SetCurActivity();
        SetProgressBar();
        OnFetchActivity();
    }

    public void SetActivityData(ActivityData data)
    {
        activityData = data;
    }

    List<int> SortedKeys<T>(Dictionary<int, T> config)
    {
        List<int> keys = new List<int>(config.Keys);
        keys.Sort();
        return keys;
    }

    /// <summary>
    /// One line per activity: name, times done of the daily times, and its energy.
    /// </summary>
    public void SetCurActivity()
    {
        StringBuilder sb = new StringBuilder();
        foreach (int id in SortedKeys(activityData.ActivityConfig))
        {
            Activity act = activityData.ActivityConfig[id];
            int num = 0;
            if (activityData.activity != null)
            {
                DayActivity day = Array.Find(activityData.activity, p => p.mId == id);
                if (day != null)
                {
                    num = day.mNum;
                }
            }
            string color = num >= act.time ? "[00ff00]" : "[ffffff]";
            sb.AppendFormat("{0}{1}  {2}/{3}  +{4}活力[-]\n", color, act.name, num, act.time, act.huoli);
        }
        lbActivity.text = sb.ToString();
    }

    /// <summary>
    /// Redraws the activity lines, then the bar, which runs up to the last chest's energy; a chest
    /// can be opened once the energy reaches it and its bit in chest is not yet set.
    /// </summary>
    public void SetProgressBar()
    {
        SetCurActivity();
        int maxHuoli = 0;
        ActivityReward last;
        if (activityData.Activityreward.TryGetValue(activityData.maxBoxID, out last))
        {
            maxHuoli = last.huoli;
        }
        lbEnergy.text = string.Format("{0}/{1}", activityData.energy, maxHuoli);
        progressBar.sliderValue = maxHuoli > 0 ? Mathf.Clamp01((float)activityData.energy / maxHuoli) : 0f;

        bool canCollect = false;
        List<int> keys = SortedKeys(activityData.Activityreward);
        for (int i = 0; i < keys.Count; i++)
        {
            ActivityReward reward = activityData.Activityreward[keys[i]];
            bool opened = IsBoxOpened(i);
            if (!opened && activityData.energy >= reward.huoli)
            {
                canCollect = true;
            }
            if (lbBox != null && i < lbBox.Length)
            {
                lbBox[i].text = reward.huoli.ToString();
            }
        }
        collectCollider.enabled = canCollect;
        OpenBox();
    }

    bool IsBoxOpened(int index)
    {
        return (activityData.chest & (1 << index)) != 0;
    }

    /// <summary>
    /// Shows each chest opened or closed after its bit in chest.
    /// </summary>
    public void OpenBox()
    {
        int count = Math.Min(boxOpen.Length, boxClose.Length);
        for (int i = 0; i < count; i++)
        {
            bool opened = IsBoxOpened(i);
            NGUITools.SetActive(boxOpen[i], opened);
            NGUITools.SetActive(boxClose[i], !opened);
        }
    }

    void OnCollect()
    {
        OnCollectActivity();
    }

    void OnClose()
    {
        Close();
    }
}
