/*
 * Runs timed practice sessions for a group of players: sending start and cancel requests, applying
 * the server's replies to player status bits and the shared status list, and counting down the
 * remaining time. ReqPractice stores the chosen ids, period and place, which RspPractice and
 * RspStopPractice later read, so a reply is applied to the last request made. The countdown is
 * rebuilt from a status entry's server start time, either when the player list arrives or through
 * SetTimeChange, and ticks through SetLeaveTime, which also polls practice values every 300
 * seconds. Show picks between the place panel and the countdown panel by whether time remains.
 */
using UnityEngine;
using System.Collections.Generic;

public class PracticeDataManger : ISystem
{
    private static PracticeDataManger instance = null;
    public static PracticeDataManger Instance
    {
        get { return instance; }
        private set { instance = value; }
    }
    public long[] startTimes;
    public PracticeDataManger()
    {
        instance = this;
    }
    /// <summary>
    /// Seconds left in the running session; 0 or less means none, which is how Show picks the
    /// panel.
    /// </summary>
    public int pLTime;
    public int passTime;
    /// <summary>
    /// The shared status entry of the running session, removed when the countdown ends.
    /// </summary>
    public StatusData pStatusData;
    public ActorDataResp[] resp;
    /// <summary>
    /// Countdown timer; null when none is registered, which OnGetStatus checks before adding one.
    /// </summary>
    TimerProc practiceProc;
    public int currentPlaceId;
    public void Start()
    {
        SocketClient.Instance.AddListener(new Exercise_Resp(), RspPractice);
        SocketClient.Instance.AddListener(new CancelExer_Resp(), RspStopPractice);
        SocketClient.Instance.AddListener(new ActorPra_Resp(), RspActorPra);
        ActorManager.Instance.OnCreatePlayerOver += OnGetStatus;
        PracticeDataTable = TableMgr.Instance.GetConfig<PracticeData>();
    }

    public void ShutDown()
    {
        instance = null;
    }

    #region PracticeUI
    public PracticeSysPanel practiceSysUI;
    public PracticePanel practicePanelUI;
    public Dictionary<int, PracticeData> PracticeDataTable;
    [UICommandHandler("ShowPractice")]
    public UIBase Show(bool flag)
    {
        // Closing drops both references so the next open creates fresh panels.
        if (!flag)
        {
            if (practiceSysUI != null)
            {
                practiceSysUI.Close();
                practiceSysUI = null;
            }
            if (practicePanelUI != null)
            {
                practicePanelUI.Close();
                practicePanelUI = null;
            }
            return null;
        }

        // A running session opens the countdown panel, otherwise the place panel, whose
        // OnSetSysPanel later opens the countdown panel for the chosen place.
        if (pLTime > 0)
        {
            if (practiceSysUI == null)
            {
                practiceSysUI = UIBase.CreateUI<PracticeSysPanel>("Prefabs/UI/PracticeSys");

                practiceSysUI.OnUIClosed += OnSysUIClosed;
                practiceSysUI.OnCreatePanel += CreatePracticePlace;
                practiceSysUI.OnGetTime += GetTime;
            }
            return practiceSysUI;
        }
        else
        {
            if (practicePanelUI == null)
            {
                CreatePracticePlace();
            }
            return practicePanelUI;
        }
    }

    private void OnSysUIClosed(UIBase ui)
    {
        practiceSysUI = null;
    }

    private void OnPanelUIClosed(UIBase ui)
    {
        practicePanelUI = null;
    }

    /// <summary>
    /// Opened from the place panel with the place it chose, wired the same way Show wires it.
    /// </summary>
    private void SetSysPanel(int n)
    {
        practiceSysUI = UIBase.CreateUI<PracticeSysPanel>("Prefabs/UI/PracticeSys");

        practiceSysUI.OnUIClosed += OnSysUIClosed;
        practiceSysUI.placeId = n;
        practiceSysUI.OnCreatePanel += CreatePracticePlace;
        practiceSysUI.OnGetTime += GetTime;
    }

    private void CreatePracticePlace()
    {
        practicePanelUI = UIBase.CreateUI<PracticePanel>("Prefabs/UI/PracticePanel");

        practicePanelUI.OnUIClosed += OnPanelUIClosed;

        practicePanelUI.OnSetSysPanel = this.SetSysPanel;
    }

    private int GetTime()
    {
        return pLTime;
    }
    #endregion
    #region Practice
    public int[] playerIds;
    /// <summary>
    /// Period of the last request; RspPractice maps 8 to status type 1 and any other value to type
    /// 2.
    /// </summary>
    int hour;

    void RspPractice(object msg)
    {
        Exercise_Resp packet = msg as Exercise_Resp;
        if (packet.errno == 0)
        {
            int type = 0;
            if (hour == 8)
            {
                type = 1;
            }
            else
            {
                type = 2;
            }

            ActorManager.Instance.speed = packet.speed;
            StatusData pSData = new StatusData();
            // Start time is the client's ServerTime when the reply arrives; the countdown later
            // measures from it.
            pSData.startTime = (int)FrameWork.Instance.ServerTime;
            pSData.type = type;
            ActorManager.Instance.status.Add(pSData);

            foreach (var p in ActorManager.Instance.playerList)
            {
                foreach (var id in playerIds)
                {
                    if (id == p.id)
                    {
                        // The type doubles as a status bit: 1 or 2 is ORed into each listed
                        // player's status.
                        p.status |= type;
                    }
                }
            }

            if (practiceSysUI != null)
            {
                practiceSysUI.SetRepPractice(hour);
            }
            BufferSys.Instance.SetTimeChange();
        }
        else
        {
            Debugger.Log(string.Format("{0} is error {1}", packet.cmd, packet.errno));
        }
    }

    public void ReqPractice(int placeId, int period, int[] ids)
    {
        Exercise_Req packet = new Exercise_Req();
        packet.period = period;
        packet.placeid = placeId;
        packet.ids = ids;

        // Stored for the reply handlers, which read these instead of fields of the reply.
        playerIds = ids;
        hour = period;
        currentPlaceId = placeId;

        if (!SocketClient.Instance.IsConnected)
        {
            Debugger.Log("unconnected");
            return;
        }

        SocketClient.Instance.Write(packet);
    }

    void RspStopPractice(object msg)
    {       
        CancelExer_Resp packet = msg as CancelExer_Resp;
        if (packet.errno == 0)
        {
            ActorManager.Instance.speed = 0;
            int eType = 0;
            pStatusData = null;
            // Only the first type 1 or 2 entry is removed; the break right after Remove also keeps
            // the foreach from continuing over a modified list.
            foreach (var statu in ActorManager.Instance.status)
            {
                if (statu.type == 1 || statu.type == 2)
                {
                    ActorManager.Instance.status.Remove(statu);
                    eType = statu.type;
                    break;
                }
            }

            foreach (var p in ActorManager.Instance.playerList)
            {
                foreach (var id in playerIds)
                {
                    if (id == p.id)
                    {
                        // Clears that type's bit from each player of the last request; if no entry
                        // matched, eType stays 0 and nothing changes.
                        p.status &= ~eType;
                    }
                }
            }
            
            if (practiceSysUI != null)
            {
                practiceSysUI.SetRepStopPractice();
            }

            BufferSys.Instance.ClearData(eType);
            
            Timer.Instance.Remove(practiceProc);
            practiceProc = null;
            
            pLTime = 0;
        }
        else
        {
            Debugger.Log(string.Format("{0} is error", packet.cmd));
        }       
    }
    public void ReqStopPractice()
    {       
        CancelExer_Req packet = new CancelExer_Req();

        if (!SocketClient.Instance.IsConnected)
        {
            Debugger.Log("unconnected");
            return;
        }

        SocketClient.Instance.Write(packet);        
    }

    void OnGetStatus(ActorList_Resp resp)
    {       
        List<int> ids = new List<int>();
        foreach (var p in ActorManager.Instance.playerList)
        {            
            // (s | flag) == s holds when all of flag's bits are already set in s, so this picks
            // players marked Busy or Training.
            if ((p.status | (int)PlayerStatu.Busy) == p.status || (p.status | (int)PlayerStatu.Training) == p.status)
            {
                ids.Add(p.id);
            }
        }
        playerIds = ids.ToArray();
        foreach (var statu in ActorManager.Instance.status)
        {
            if (statu.type == 1 || statu.type == 2)
            {
                pStatusData = statu;
				// Example: a type 1 entry started 3000 s ago leaves 8 × 3600 − 3000 = 25800 s,
				// shown as 07:10:00.
				passTime = (int)FrameWork.Instance.ServerTime - statu.startTime;
                if (statu.type == 1)
                {
					pLTime = 8 * 3600 - passTime;
                }
                else
                {
					pLTime = 24 * 3600 - passTime;
                } 
                // Keeps a second timer from being added when the player list arrives again.
                if (practiceProc == null)
                {
                    practiceProc = new TimerProc(1000, SetLeaveTime, true);
                    Timer.Instance.Add(practiceProc);
                }
                BufferSys.Instance.OnGetStatus();
                break;
            }
        }
    }
    public void SetTimeChange()
    {
        foreach (var statu in ActorManager.Instance.status)
        {
            if (statu.type == 1 || statu.type == 2)
            {
                pStatusData = statu;
				passTime = (int)FrameWork.Instance.ServerTime - statu.startTime;
                if (statu.type == 1)
                {
					pLTime = 8 * 3600 - passTime;
                }
                else
                {
					pLTime = 24 * 3600 - passTime;
                } 
                // Adds a new timer on every call, passing currentPlaceId along.
                practiceProc = new TimerProc(1000, SetLeaveTime, true, currentPlaceId);
                Timer.Instance.Add(practiceProc);
                break;
            }
        }
    }
    /// <summary>
    /// Called per timer tick, each call taking one second off pLTime.
    /// </summary>
    void SetLeaveTime(object msg)
    {
        if (pLTime > 0)
        {
            pLTime--;
            if (practiceSysUI != null)
            {
                practiceSysUI.SetTime(SetStringTime(pLTime));
            }
            // Polls practice values whenever the remaining time reaches a multiple of 300, so
            // every five minutes of countdown.
            if (pLTime % 300 == 0)
            {
                ReqActorPra();
            }
        }
        else
        {
            // At zero the session's status entry and the timer are dropped; player status bits are
            // not touched here.
            ActorManager.Instance.status.Remove(pStatusData);
            pStatusData = null;
            Timer.Instance.Remove(practiceProc);
            practiceProc = null;
        }
    }

    /// <summary>
    /// Example: 3725 s gives 1 h, remainder 125 s, then 2 min and 5 s, so "01:02:05"; hours are not
    /// capped at 24.
    /// </summary>
    public string SetStringTime(int time)
    {
        int hour = time / 3600;
        int remain = time % 3600;
        int minute = remain / 60;
        remain = remain % 60;

        string strTime = string.Format("{0:D2}:{1:D2}:{2:D2}", hour, minute, remain);

        return strTime;
    }

    void RspActorPra(object msg)
    {
        ActorPra_Resp packet = msg as ActorPra_Resp;
        PlayerData p = null;
        // Each entry's prac value replaces the exercise field of the player with the same id.
        foreach (var prac in packet.pracs)
        {
            p = ActorManager.Instance.playerList.Find((pp) => { return pp.id == prac.id; });
            p.exercise = prac.prac;
        }

    }

    private void ReqActorPra()
    {
        ActorPra_Req packet = new ActorPra_Req();
        SocketClient.Instance.Write(packet);
    }
    #endregion
}
