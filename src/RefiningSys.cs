/*
 * Handles equipment refining: refreshing an item's chips, refining with them, and a countdown in
 * seconds (lTime) shown in the refining window. Each request stores its RefiningData in
 * EquipmentData's refiningDataMap under the request seq and sets an EquipTempData wait flag. The
 * reply clears the flag, finds the data by seq, applies the result and refreshes the window. A
 * repeating 1000 ms TimerProc counts lTime down and removes itself at zero.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Text;
using UnityEngine;

public class RefiningSys : ISystem
{
    public RefiningItem RefiningUI;
    public int lTime;
    TimerProc proc;
    public RefiningSys()
    {
        instance = this;
    }
    static RefiningSys instance = null;
    public static RefiningSys Instance
    {
        get { return instance; }
        private set { instance = value; }
    }
    public void Start()
    {
        SocketClient.Instance.AddListener(new FreshChip_Resp(), RspFreshChip);
        SocketClient.Instance.AddListener(new Refining_Resp(), RspRefiningEquip);
        ActorManager.Instance.OnCreatePlayerOver += SetLeaveTime;
    }
    /// <summary>
    /// Takes the remaining seconds from ActorManager once the actor list arrives and starts the
    /// countdown only when some time is left and no timer is running yet.
    /// </summary>
    void SetLeaveTime(ActorList_Resp resp)
    {
        lTime = ActorManager.Instance.chipleft;
        if (lTime > 0)
        {
            if (RefiningUI != null)
            {
                RefiningUI.changeSpirte.spriteName = "ui_markname_anniu_unpress";
            }
            if (proc == null)
            {
                proc = new TimerProc(1000, TickChange, true);
                Timer.Instance.Add(proc);
            }
        }
    }
    public void ShutDown()
    {
        instance = null;
    }
    /// <summary>
    /// Handles the "ShowRefining" command: false closes the window, true creates it once, shows the
    /// current countdown and wires the request callbacks.
    /// </summary>
    [UICommandHandler("ShowRefining")]
    UIBase Show(bool flag)
    {
        if (!flag)
        {
            if (RefiningUI != null)
            {
                RefiningUI.Close();
                RefiningUI = null;
            }
            return null;
        }
        if (RefiningUI == null)
        {
            RefiningUI = UIBase.CreateUI<RefiningItem>("Prefabs/UI/RefiningItemUI");
            RefiningUI.OnUIClosed += OnUIClosed;
            RefiningUI.lblTime.text = UnixTime.ConvertoStringTime(lTime, TimeType.Minute);
            RefiningUI.OnRefreshChips += ReqFreshChip;
            RefiningUI.OnRefiningEquip += ReqRefiningEquip;
        }
        return RefiningUI;
    }

    void OnUIClosed(UIBase ui)
    {
        if (RefiningUI.windowsJs != null)
        {
            RefiningUI.windowsJs.Close();
        }
        RefiningUI = null;
    }

    /// <summary>
    /// The wait flags are cleared before the error check, so an error reply also lets the next
    /// request through. The indexer needs the seq to be in the map.
    /// </summary>
    void RspFreshChip(object msg)
    {
        EquipTempData.TempData.waitCha = false;
        EquipTempData.TempData.refinningUid = 0;
        FreshChip_Resp resp = msg as FreshChip_Resp;
        RefiningData rd = EquipmentData.Data.refiningDataMap[resp.seq];
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }
        rd.equiptItem.chips = resp.chips;
        if (proc == null)
        {
            if (RefiningUI != null)
            {
                RefiningUI.changeSpirte.spriteName = "ui_skill_bottomback";
            }
            // A refresh while no countdown runs starts a new one of 15 * 60 = 900 seconds.
            lTime = 15 * 60;
            proc = new TimerProc(1000, TickChange, true);
            Timer.Instance.Add(proc);
        }
        if (RefiningUI != null)
        {
            RefiningUI.RspFreshChips(rd);
        }
        EquipmentData.Data.refiningDataMap.Remove(resp.seq);
    }

    void ReqFreshChip(RefiningData data)
    {
        EquipTempData.TempData.waitCha = true;
        EquipTempData.TempData.refinningUid = data.equiptItem.uId;
        FreshChip_Req req = new FreshChip_Req();
        req.uid = data.equiptItem.uId;
        req.free = data.free;
        EquipmentData.Data.refiningDataMap.Add(req.seq, data);
        SocketClient.Instance.Write(req);
        Debugger.Log("fresh chip: equipUid is {0},free is {1}", data.equiptItem.uId, data.free);
    }

    /// <summary>
    /// Refining uses up one of each chip on the item: a bound fragment item is looked up first,
    /// then an unbound one. If one is missing the handler logs and stops. After that the chips are
    /// replaced, the item is bound, the fragment whose type matches resp.attr takes the new level,
    /// and the owning player re-runs InitData.
    /// </summary>
    void RspRefiningEquip(object msg)
    {
        EquipTempData.TempData.waitRef = false;
        EquipTempData.TempData.refinningUid = 0;
        Refining_Resp resp = msg as Refining_Resp;
        RefiningData rd = EquipmentData.Data.refiningDataMap[resp.seq];
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }
        foreach (var tt in rd.equiptItem.chips)
        {
            FragmentItemWrap f = ItemManager.Instance.GetFragmentItem(tt, true);
            if (f == null)
                f = ItemManager.Instance.GetFragmentItem(tt, false);
            if (f == null)
            {
                Debugger.LogError("data of client is error,can't find goodid " + tt);
                return;
            }
            ItemManager.Instance.UseItem(f.uId, 1);
        }
        rd.equiptItem.chips = (resp.chips);
        rd.equiptItem.isBind = true;
        foreach (FragmentTL fl in rd.equiptItem.flagments)
        {
            if (resp.attr == fl.type)
            {
                fl.lv = resp.lv;
            }
        }
        if (RefiningUI != null)
        {
            RefiningUI.RspRefiningEquip(rd);
        }
        if (rd.equiptItem.player != null)
        {
            rd.equiptItem.player.InitData();
        }
        EquipmentData.Data.refiningDataMap.Remove(resp.seq);

    }

    void ReqRefiningEquip(RefiningData data)
    {
        EquipTempData.TempData.waitRef = true;
        EquipTempData.TempData.refinningUid = data.equiptItem.uId;
        Refining_Req req = new Refining_Req();
        req.uid = data.equiptItem.uId;
        EquipmentData.Data.refiningDataMap.Add(req.seq, data);
        SocketClient.Instance.Write(req);
        StringBuilder sb = new StringBuilder();
        // Each uid and count pair is logged as " [uid:num] ", for example " [101:2] " for two of
        // uid 101.
        foreach (KeyValuePair<int,int> de in data.uinum)
        {
            sb.Append(String.Format(" [{0}:{1}] ", de.Key, de.Value));
        }
        Debugger.Log("refining: equipUid is {0} , clips[uid:num] is {1}", data.equiptItem.uId, sb.ToString());
    }
    /// <summary>
    /// Called every second: while lTime is above 0 it counts down and updates the label. At 0 it
    /// switches the sprite and removes the timer, and setting proc to null lets a later refresh
    /// start a new countdown.
    /// </summary>
    void TickChange(object obj)
    {
        if (lTime > 0)
        {
            lTime--;
            if (RefiningUI != null)
            {
                RefiningUI.lblTime.text = UnixTime.ConvertoStringTime(lTime, TimeType.Minute);
            }
        }
        else
        {
            if (RefiningUI != null)
            {
                RefiningUI.changeSpirte.spriteName = "ui_skill_bottomback_light";
            }
            Timer.Instance.Remove(proc);
            proc = null;
        }
    }
}
