/*
 * Handles the equipment refine operation: it opens the refine panel, sends a request for one item
 * and, when the reply arrives, applies the new extra properties and spends the items used.
 * ReqSuccinct marks EquipTempData as waiting, stores the caller's SuccintItemData in
 * succintDataMap under the request seq and writes the request. RspSuccinct looks that entry up by
 * the reply's seq. On success it applies the result through SetSuccinct; on failure it resets the
 * panel and shows the error. In both cases it then removes the entry. Show and OnUIClosed keep
 * SuccinctUI pointing at the single open panel or at null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SuccinctSys : ISystem
{
    #region Instance
    /// <summary>
    /// The constructor publishes the instance and ShutDown clears it, so Instance is null before
    /// construction and after shutdown.
    /// </summary>
    public SuccinctSys() { instance = this; }

    private static SuccinctSys instance = null;

    /// <summary>
    /// other system get SuccinctSys use Instance.
    /// </summary>
    public static SuccinctSys Instance
    {
        get { return instance; }
        private set { instance = value; }
    }

    [UICommandHandler("ShowSuccinct")]
    UIBase Show(bool flag)
    {
        // flag false closes an open panel, and flag true creates and wires one only if none is
        // open. In every other case the current panel, possibly null, is returned unchanged.
        if (!flag && SuccinctUI != null)
        {
            SuccinctUI.Close();
            SuccinctUI = null;
            return null;
        }

        if (flag && SuccinctUI == null)
        {
            SuccinctUI = UIBase.CreateUI<SuccinctItem>("Prefabs/UI/SuccinctItemUI");
            SuccinctUI.OnUIClosed += OnUIClosed;
            SuccinctUI.OnSuccinctData += ReqSuccinct;
        }

        return SuccinctUI;
    }

    private void OnUIClosed(UIBase ui)
    {
        // A child window left open is closed along with the panel. The reference is then cleared
        // so the next Show builds a new panel.
        if (SuccinctUI.windowsJs != null)
        {
            SuccinctUI.windowsJs.Close();
        }

        SuccinctUI = null;
    }
    #endregion

    #region Data

    public SuccinctItem SuccinctUI = null;                               // the succinct UI 
    #endregion

    #region ISystem

    /// <summary>
    /// register your message for solve responding. 
    /// </summary>
    public void Start()
    {
        SocketClient.Instance.AddListener(new Succinct_Resp(), RspSuccinct);
    }

    /// <summary>
    /// give the system a explicit destruction time.
    /// </summary>
    public void ShutDown()
    {
        instance = null;
    }
    #endregion

    #region SichengQiHuan

    #region Response

    /// <summary>
    /// response from Server by Succinct_Resp
    /// get the result: extras from the server, and response the UI ,if the system did not run will prompt wrong message
    /// </summary>
    /// <param name="msg"></param>
    public void RspSuccinct(object msg)
    {
        // The waiting state is cleared first, whether the reply succeeded or failed.
        EquipTempData.TempData.waitSuc = false;
        EquipTempData.TempData.succinctUid = 0;

        Succinct_Resp r = msg as Succinct_Resp;

        // ReqSuccinct stored this entry under the same seq; a reply whose seq is not in the map
        // throws here.
        SuccintItemData successItemData = EquipmentData.Data.succintDataMap[r.seq];
        
        if (r.errno == 0)
        {
            successItemData.succintEquipment.isBind = true;

            SetSuccinct(r, successItemData);

            if (SuccinctUI != null)
            {
                SuccinctUI.RspSuccinct();
            }
        }
        else
        {
            if (SuccinctUI != null)
                SuccinctUI.InitSuccinctItem();

            ErrorTips.Instance.ShowErrorInfo(r.errno);
        }
        
        // When the item is equipped, its owner's InitData runs after either outcome.
        if (successItemData.succintEquipment.player != null)
        {
            successItemData.succintEquipment.player.InitData();
        }

        EquipmentData.Data.succintDataMap.Remove(r.seq);
    }
    #endregion
    
    #region Request

    public void ReqSuccinct(int uid, int[] protect, SuccintItemData data)
    {
        //pack the request condition
        EquipTempData.TempData.waitSuc = true;
        EquipTempData.TempData.succinctUid = uid;

        //pack the request condition
        Succinct_Req r = new Succinct_Req();
        r.uid = uid;
        EquipmentData.Data.succintDataMap.Add(r.seq, data);

        Debugger.Log("succinct equip: equipUid is {0},equipGoodId is {1},succintSymbol have {2},protectSymbol have {3},bindProtectSymbol have {4},use the number of pretectSymbol is {5}",
                                                                                                    data.succintEquipment.uId,
                                                                                                    data.succintEquipment.goodId,
                                                                                                    data.succintSymbol.num,
                                                                                                    data.succintProtectSymbol == null ? 0 : data.succintProtectSymbol.num,
                                                                                                    data.succintbindProtectSymbol == null ? 0 : data.succintbindProtectSymbol.num,
                                                                                                    data.succintProtectCount);

        // An empty protect array leaves r.protect unset; otherwise its values are copied into a
        // new array.
        if (protect.Length > 0)
        {
            r.protect = new int[protect.Length];

            for (int i = 0; i < protect.Length; i++)
            {
                r.protect[i] = protect[i];
            }
        }

        SocketClient.Instance.Write(r);
    }
    #endregion

    #region set data
    
    /// <summary>
    /// set the new property by using target type of extras.
    /// </summary>
    /// <param name="r">the respond structure</param>
    /// <param name="data">the data structure</param>
    private void SetSuccinct(Succinct_Resp r, SuccintItemData data)
    {
        // This map entry is the same object passed in as data, so the new extras land on
        // data.succintEquipment.
        EquipmentData.Data.succintDataMap[r.seq].succintEquipment.extras = r.extras;

        AdditionProperty property = EquipmentData.Data.additionProperty[data.succintEquipment.additionId];

        for (int i = 0; i < r.extras.Length; i++)
        {
            // Each new extra takes its min and max from the addition table entry of the same type;
            // a type missing from that table (whose unused columns are null) gets 0 for both, as
            // ItemManager.SetAddtionalPy does.
            AdditionPV apv = Array.Find(property.additionPVs, a => a != null && a.type == r.extras[i].type) ?? new AdditionPV { type = r.extras[i].type };

            // extraMaxs and extraMins are written at the same index as each extra, so both must be
            // at least as long as r.extras.
            data.succintEquipment.extraMaxs[i].type = apv.type;
            data.succintEquipment.extraMaxs[i].value = apv.max;
            data.succintEquipment.extraMins[i].type = apv.type;
            data.succintEquipment.extraMins[i].value = apv.min;
        }

        ItemManager.Instance.UseItem(data.succintSymbol.uId, 1);

        // Bound protect symbols are spent first. With 3 needed and 5 bound, 3 bound are used. With
        // 2 bound, both are used and 1 unbound is taken. With exactly 3 bound, the else branch
        // spends all 3 and then 0 unbound.
        if (data.succintProtectCount > 0)
        {
            if (data.succintbindProtectSymbol != null)
            {
                if (data.succintbindProtectSymbol.num - data.succintProtectCount > 0)
                {
                    ItemManager.Instance.UseItem(data.succintbindProtectSymbol.uId, data.succintProtectCount);
                }
                else
                {
                    int currentCount = data.succintbindProtectSymbol.num;
                    ItemManager.Instance.UseItem(data.succintbindProtectSymbol.uId, data.succintbindProtectSymbol.num);

                    if (data.succintProtectSymbol != null)
                    {
                        int currentSpendCount = data.succintProtectCount - currentCount;
                        ItemManager.Instance.UseItem(data.succintProtectSymbol.uId, currentSpendCount);
                    }
                }
            }
            else if (data.succintProtectSymbol != null)
            {
                ItemManager.Instance.UseItem(data.succintProtectSymbol.uId, data.succintProtectCount);
            }
        }

        if(data.succintEquipment.player != null)
        {
            data.succintEquipment.player.InitData();
        }
    }
    #endregion
    #endregion

}
