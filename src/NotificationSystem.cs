/*
 * Shows a timed system notice banner and restores it after a scene load. ShowNotifyItem creates
 * the banner, raised by 30% of the screen height, and starts a repeating one-second timer.
 * TimeIncrease counts the ticks, and StopTimer closes the banner once the count passes maxTimes.
 * While beNotified is true, loading the RegionalMap scene recreates the banner with the saved text
 * if none is open.
 */
using UnityEngine;

public class NotificationSystem : ISystem
{
    public static NotificationSystem Instance = null;
    /// <summary>
    /// The text is kept so that RecreateNotifyItem can rebuild the banner after a scene change.
    /// </summary>
    public string notifyInfo = string.Empty;
    public int notifyType = 0;
    public SystemNotifyItem notifyItem;

    public bool beNotified = false;
    public int maxTimes = 0;
    public int notifyTimes = 0;
    public TimerProc notifyTimer;

    public NotificationSystem()
    {
        Instance = this;
    }

    public void Start()
    {
        FrameWork.Instance.OnLevelLoad += LoadNewScene;
    }

    void LoadNewScene(string name)
    {
        if (name == "RegionalMap" && beNotified)
        {
            RecreateNotifyItem();
        }
    }

    void RecreateNotifyItem()
    {
        if (notifyItem == null)
        {
            notifyItem = UIBase.CreateUI<SystemNotifyItem>("Prefabs/UI/SystemNotifyItem");
            notifyItem.OnUIClosed += CloseNotifyItem;
            notifyItem.noticeText.text = notifyInfo;
            Vector3 pos = notifyItem.transform.localPosition;
            // With Screen.height 1080 the banner moves 324 units higher than its prefab position.
            pos.y = pos.y + (int)(Screen.height * 0.3f);
            notifyItem.transform.localPosition = pos;
        }
    }

    public void ShowNotifyItem(string info, int start, int end)
    {
        if (notifyItem != null)
        {
            notifyItem.Close();
        }
        notifyTimes = 0;
        // maxTimes is the span end - start in timer ticks; with start 100 and end 160 the banner
        // closes on the 61st tick, and a span of 1 or less shows nothing.
        maxTimes = end - start;

        if (maxTimes <= 1)
        {
            return;
        }
        beNotified = true;
        notifyInfo = info;

        notifyItem = UIBase.CreateUI<SystemNotifyItem>("Prefabs/UI/SystemNotifyItem");
        notifyItem.OnUIClosed += CloseNotifyItem;
        notifyItem.noticeText.text = notifyInfo;
        Vector3 pos = notifyItem.transform.localPosition;
        pos.y = pos.y + (int)(Screen.height * 0.3f);
        notifyItem.transform.localPosition = pos;
        StartTimer();
    }

    void CloseNotifyItem(UIBase ui)
    {
        if (notifyItem != null)
        {
            // This only forgets the reference; a running timer keeps going, and StopTimer checks
            // for null before closing.
            notifyItem = null;
        }
    }

    #region timer
    void StartTimer()
    {
        if (notifyTimer == null)
        {
            // The timer is created once; a second ShowNotifyItem while it runs reuses it, and
            // because notifyTimes was reset to 0 the count starts over.
            notifyTimer = new TimerProc(1000, TimeIncrease, true);
            Timer.Instance.Add(notifyTimer);
        }

    }

    void TimeIncrease(object msg)
    {
        // If beNotified has been cleared, the next tick tears the timer down.
        if (!beNotified)
        {
            StopTimer();
            return;
        }
        notifyTimes++;
        if (notifyTimes > maxTimes)
        {
            StopTimer();
        }
    }

    void StopTimer()
    {
        // Every field is reset so that a later LoadNewScene won't recreate the banner.
        Timer.Instance.Remove(notifyTimer);
        notifyTimer = null;
        notifyTimes = 0;
        beNotified = false;

        if (notifyItem != null)
        {
            notifyItem.Close();
        }
    }
    #endregion

    public void ShutDown()
    {
        Instance = null;
    }
}
