/*
 * Keeps the list of status icons for the main screen and the countdown for practice status.
 * OnGetStatus rebuilds the list from ActorManager's status entries and, for practice types 1 and
 * 2, restarts a one-second repeating timer. Each tick pushes PracticeDataManger's remaining time
 * to the time panel or, once the time reaches zero, clears the status and its icon. The icon panel
 * is created whenever RegionalMap loads and reads the list when it is created.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;

/// <summary>
/// Pairs a status type with the icon path shown for it.
/// </summary>
public class StatusTypeIcon
{
    public StatusType type;
    public string icon;

    public StatusTypeIcon(StatusType type, string icon)
    {
        this.type = type;
        this.icon = icon;
    }
}

public class BufferSys : ISystem
{
    public static BufferSys Instance
    {
        get;
        private set;
    }

    public StatusIconPanel statusIconUI;
    public BufferLeftTime timePanel;

    TimerProc practiceProc;

    public List<StatusTypeIcon> icons = new List<StatusTypeIcon>();

    /// <summary>
    /// All three paths are the same; index 0 serves types 1 and 2, index 1 serves type 8, and index
    /// 2 serves type 4.
    /// </summary>
    private string[] strIcon = new string[] { "UI/Picture/ui_main_status_xiulian", "UI/Picture/ui_main_status_xiulian", "UI/Picture/ui_main_status_xiulian" };
    /// <summary>
    /// Status type whose countdown is running, or 0 when none is running.
    /// </summary>
    private int pStatuType = 0;



    public BufferSys()
    {
        Instance = this;
    }

    public void CreateUI()
    {
        if (statusIconUI == null)
        {
            statusIconUI = UIBase.CreateUI<StatusIconPanel>("Prefabs/UI/StatusIcon");
            statusIconUI.OnUIClosed += this.OnUIClosed;
            statusIconUI.OnCreateTimeUI += this.CreateTimePanel;
            statusIconUI.InitStatusIcon(icons);
        }
    }

    public void ShutDown()
    {
        Instance = null;
    }

    public void CreateTimePanel()
    {
        if (timePanel == null)
        {
            timePanel = UIBase.CreateUI<BufferLeftTime>("Prefabs/UI/BufferLeftTime");
            // Plain assignment rather than +=, so any previous handler on the panel is replaced.
            timePanel.OnUIClosed = this.OnCloseTimeUI;
            timePanel.OnGetTime = this.GetTime;
        }
    }

    int GetTime()
    {
        return PracticeDataManger.Instance.pLTime;
    }

    public void Start()
    {
        FrameWork.Instance.OnLevelLoad += name => { if (name == "RegionalMap") CreateUI(); };
    }

    /// <summary>
    /// Without a panel, the icon is removed from this system's list; with a panel, it is removed
    /// from the panel's own list, and an empty panel list is skipped.
    /// </summary>
    void RemoveIconTexture(StatusType practiceType)
    {
        if (StatusIconPanel.instance==null)
        {
            StatusTypeIcon data = icons.Find(delegate(StatusTypeIcon con)
            {
                return con.type == practiceType;
            });
            RemoveIcon(data);
            return;
        }
        if (StatusIconPanel.instance.icons.Count > 0)
        {
            StatusTypeIcon data = StatusIconPanel.instance.icons.Find(delegate(StatusTypeIcon con)
            {
                return con.type == practiceType;
            });
            StatusIconPanel.instance.RemoveIcon(data);
        }
    }

    private void OnCloseTimeUI(UIBase uibase)
    {
        timePanel = null;
    }

    private void OnUIClosed(UIBase uibase)
    {
        statusIconUI = null;
    }

    public void AddIcon(StatusTypeIcon data)
    {
        icons.Add(data);
    }

    public void RemoveIcon(StatusTypeIcon data)
    {
        icons.Remove(data);
    }

    public void OnGetStatus()
    {
        // The list is cleared first, so every call rebuilds it from the current status entries. A
        // second entry of an already listed practice type is skipped by FindIconType, but types 8
        // and 4 are added for every entry.
        icons.Clear();

        foreach (StatusData data in  ActorManager.Instance.status)
        {
            if (data.type == 1 || data.type == 2)
            {
                if(FindIconType((StatusType)data.type))
                { 
                pStatuType = data.type;
                AddIcon(new StatusTypeIcon((StatusType)data.type, strIcon[0]));
                // An existing timer is removed before a new one is added, so this path keeps a
                // single tick running.
                if (practiceProc == null)
                {
                    practiceProc = new TimerProc(1000, SetLeaveTime, true);
                    Timer.Instance.Add(practiceProc);
                }
                else
                {
                    Timer.Instance.Remove(practiceProc);
                    practiceProc = new TimerProc(1000, SetLeaveTime, true);
                    Timer.Instance.Add(practiceProc);
                }
                }
            }
            else if (data.type == 8)
            {
                AddIcon(new StatusTypeIcon((StatusType)data.type, strIcon[1]));
            }
            else if (data.type == 4)
            {
                AddIcon(new StatusTypeIcon((StatusType)data.type, strIcon[2]));
            }
        }
    }


    bool FindIconType(StatusType iconType)
    {
        // Returns true when the list holds no icon of that type yet.
        StatusTypeIcon find = Instance.icons.Find(p => p.type == iconType);

        if (find == null)
        return true;

        return false;
    }


    void SetLeaveTime(object msg)
    {
        // While time remains, each tick shows the converted string if the panel exists. At zero
        // with a type running, the status is cleared once, and pStatuType 0 stops further clears.
        if (PracticeDataManger.Instance.pLTime > 0)
        {
            if (timePanel != null)
            {
                timePanel.SetTime(UnixTime.ConvertoStringTime(PracticeDataManger.Instance.pLTime));  
            }
        }
        else if (pStatuType > 0)
        {
            ClearData(pStatuType);
            pStatuType = 0;
        }
    }

    /// <summary>
    /// 设置时间开始
    /// </summary>
    public void SetTimeChange()
    {
        // Starts the same one-second repeating tick that OnGetStatus uses.
        practiceProc = new TimerProc(1000, SetLeaveTime, true);
        Timer.Instance.Add(practiceProc);
    }

    /// <summary>
    /// Stops the tick and removes the icon for the given type; pStatuType is reset before the
    /// removal.
    /// </summary>
    public void ClearData(int type)
    {
        pStatuType = 0;
        Timer.Instance.Remove(practiceProc);
        practiceProc = null;
        RemoveIconTexture((StatusType)type);
    }
}
