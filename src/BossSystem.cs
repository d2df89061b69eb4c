/*
 * Tracks a world boss event from server messages and turns it into requests and UI. Start
 * subscribes to battle-over and to four server replies. The begin reply fills the shared
 * MonsterInfo for either the boss step (step 1, with a health bar) or the monster step, and the
 * end reply resets it and may post a kill notice. Winning a battle against the current monster
 * sends a kill request, throttled by server time; the PK-boss reply builds PKData and switches to
 * the fighting scene.
 */
using System;
using UnityEngine;

public class BossSystem : ISystem
{
    public static BossSystem Instance = null;
    public BossInfoItem bossInfo;       

    /// <summary>
    /// Must be true, with RegionalMap loaded, for the health bar to be created; CloseBossUI clears
    /// it.
    /// </summary>
    public bool inRegional;
    public bool canStart;
    /// <summary>
    /// Set when step 1 begins so OnHudCreated can build the bar again later; the end reply clears
    /// it.
    /// </summary>
    public bool isShowBlood;

    /// <summary>
    /// Position sent in the kill request after a won battle against curAttackNpc.
    /// </summary>
    public int curAttackPos;
    public NpcInfo curAttackNpc;
    public MonsterInfo monsters = new MonsterInfo();
    private EnterBoss bossEnter;

    public PKData pkBossData = new PKData();

    /// <summary>
    /// Server time of the last kill request; together with killMonCD (16, in server-time units) it
    /// limits how often requests go out.
    /// </summary>
    private long lastKillMon = 0;
    private int killMonCD = 16;

    public BossSystem()
    {
        Instance = this;
    }

    public void Start()
    {
        ActorManager.Instance.BattleOverEvent += this.BattleOverEvent;

        SocketClient.Instance.AddListener(new BossBegin_Resp(), OnReceiveBossBegin);

        SocketClient.Instance.AddListener(new KillMon_Resp(), OnReceiveKillMon);

        SocketClient.Instance.AddListener(new PKBoss_Resp(), OnReceivePKPoss);

        SocketClient.Instance.AddListener(new BossEnd_Resp(), OnReceiveBossEnd);
    }

    public void OnHudCreated()
    {
        if (isShowBlood)
        {
            ShowBloodItem();
        }
    }

    private void BattleOverEvent(bool win, System.Collections.Generic.List<ActorData> aList)
    {
        // A kill is requested only for a won battle whose attacked npc matches the monster id from
        // the begin reply. The npc is then cleared, so the same win is not reported twice.
        if (win && monsters != null && curAttackNpc != null && curAttackNpc.npcId == monsters.monsterId)
        {
            RequestKillMonster(curAttackPos);
            curAttackNpc = null;
        }
    }

    private void OnReceiveBossBegin(object msg)
    {
        BossBegin_Resp resp = msg as BossBegin_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        // canStart is set for either step.
        canStart = true;

        monsters.beginTime = resp.begtime;
        monsters.step = resp.step;

        // Step 1 carries boss data and shows the bar; any other step closes the bar and stores the
        // monster positions and id.
        if (resp.step == 1)
        {
            monsters.bosspos = resp.bosspos;
            monsters.health = resp.health;
            monsters.bossLev = resp.bosslv;
            monsters.bossId = resp.bossid;

            isShowBlood = true;
            ShowBloodItem();
        }
        else
        {
            if (bossInfo != null)
            {
                bossInfo.Close();
            }

            monsters.position = resp.monster;
            monsters.monsterId = resp.monsterid;
        }
    }

    private void OnReceiveBossEnd(object msg)
    {
        BossEnd_Resp resp = msg as BossEnd_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        Debugger.Log("receive boss end, dead = " + resp.dead);
        canStart = false;
        isShowBlood = false;
        NotificationSystem.Instance.beNotified = false;
        if (NotificationSystem.Instance.notifyItem != null)
        {
            NotificationSystem.Instance.notifyItem.Close();
        }
        // dead == 1 posts a kill notice with the boss name in red markup, passing the current
        // second of the minute as the start and that value plus 120 as the end.
        if (resp.dead == 1)
        {
            NotificationSystem.Instance.beNotified = true;
            var bossName = NpcDialogPopupManager.Instance.npcMapPosDic[monsters.bossId].npcPos[0].name;
            string str = "[ff0000]" + bossName + "[-]已经在大家的努力下，成功被击杀！";
            NotificationSystem.Instance.ShowNotifyItem(str, DateTime.Now.Second, DateTime.Now.Second + 120);
        }

        // All boss fields are reset except bossId and monsterId, and then the bar is closed.
        monsters.beginTime = 0;
        monsters.bossLev = 0;
        monsters.bosspos = 0;
        monsters.health = 0;
        monsters.position = null;
        monsters.step = 0;

        if (bossInfo != null)
        {
            bossInfo.Close();
        }
    }

    public void RequestKillMonster(int pos)
    {
        // Example: with lastKillMon 100, a call at server time 110 returns without sending and one
        // at 116 sends; lastKillMon starts at 0.
        long curTime = FrameWork.Instance.ServerTime;
        long timeElapse = curTime - lastKillMon;
        if (timeElapse < killMonCD)
        {
            return;
        }

        KillMon_Req req = new KillMon_Req();
        req.pos = pos;
        req.svr = 1005;
        SocketClient.Instance.Write(req);
        lastKillMon = FrameWork.Instance.ServerTime;
        Debugger.Log("request kill monster pos = " + pos);
    }

    private void OnReceiveKillMon(object msg)
    {
        KillMon_Resp resp = msg as KillMon_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }
    }

    public void RequestPKBoss()
    {
        PKBoss_Req req = new PKBoss_Req();
        req.svr = 1005;
        SocketClient.Instance.Write(req);
        // Drops are held back once the request is sent; an error reply lifts the hold.
        DropManager.Instance.DelayDrop = true;
    }

    private void OnReceivePKPoss(object msg)
    {
        PKBoss_Resp resp = msg as PKBoss_Resp;
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);

            DropManager.Instance.DelayDrop = false;
            return;
        }

        Debugger.Log("receive pk boss data, win = " + resp.win);

        RecordCombat.Instance.bWin = resp.win == 1 ? true : false;

        pkBossData.left = new FighterInfo[1];
        pkBossData.left[0] = new FighterInfo();
        // The freshly built FighterInfo is replaced at once by resp.boss, so the boss object
        // itself is the one that receives intel 2.
        pkBossData.left[0] = resp.boss;
        pkBossData.left[0].intel = 2;   //写死，屏蔽为2的策略
        pkBossData.rid = resp.fid;
        //PK敌人
        pkBossData.right = resp.roles;

        // Combat entries are appended here; BeginPKBoss clears the list after handing PKData to
        // RecordCombat, so entries do not pile up across fights.
        foreach (NationCombatData combat in resp.combat)
        {
            pkBossData.comList.Add(combat);
        }

        BeginPKBoss();
    }

    private void BeginPKBoss()
    {
        RecordCombat.Instance.CreatePkData(pkBossData, true);

        // backLevel is set before the FSM event that switches to the fighting scene, and killTime
        // records server time at the start of the fight.
        FrameWork.Instance.backLevel = "RegionalMap";
        ActorManager.Instance.IsBattleType = true;
        WorldMgr.Instance.FsmSceneEvent("GoFighting");

        pkBossData.comList.Clear();

        ActorManager.Instance.killTime = FrameWork.Instance.ServerTime;
    }

    private void ShowBloodItem()
    {
        // Returns early when RegionalMap is not loaded or inRegional is false; isShowBlood keeps
        // the request so OnHudCreated can retry.
        if (Application.loadedLevelName != "RegionalMap" || !inRegional)
        {
            return;
        }

        if (bossInfo == null)
        {
            bossInfo = UIBase.CreateUI<BossInfoItem>("Prefabs/UI/BossInfoItem");
            bossInfo.OnUIClosed += this.CloseBooldItem;

            // Placed horizontally centred, a quarter of the screen height above the parent's
            // origin, at z 100.
            var v =new  Vector3();
            v.x = 0;
            v.y = Screen.height * 0.25f;
            v.z = 100;
            bossInfo.transform.localPosition = v;
        }

        var bossName = NpcDialogPopupManager.Instance.npcMapPosDic[monsters.bossId].npcPos[0].name;
        bossInfo.bossName.text = bossName;
        SetBloodItemLength();
    }

    private void SetBloodItemLength()
    {
        // Health is read as a percentage: 75 gives a slider value of 0.75, and the float cast
        // avoids integer division.
        float length = (float)monsters.health / 100.0f;

        bossInfo.bloodItem.sliderValue = length;
    }

    public void CloseBossUI()
    {
        if (bossInfo != null)
        {
            bossInfo.Close();
        }

        inRegional = false;
    }

    private void CloseBooldItem(UIBase ui)
    {
        // Close-event handler that only forgets the reference, so the next ShowBloodItem creates a
        // new bar.
        if (bossInfo != null)
        {
            bossInfo = null;
        }
    }

    [UICommandHandler("ShowBoss")]
    private UIBase ShowBossInfo(bool flag)
    {
        // Show(false) closes the entry window; its close event then clears bossEnter, so the next
        // Show(true) creates a new one.
        if (!flag)
        {
            if (bossEnter != null)
            {
                bossEnter.Close();
            }
            return null;
        }
        if (bossEnter == null)
        {
            bossEnter = UIBase.CreateUI<EnterBoss>("Prefabs/UI/EnterBoss");
            bossEnter.OnUIClosed += this.ClosedBossInfo;
        }
        return bossEnter;
    }

    private void ClosedBossInfo(UIBase ui)
    {
        if (bossEnter != null)
        {
                bossEnter = null;
        }
    }

    public void ShutDown()
    {
        Instance = null;
    }
}
