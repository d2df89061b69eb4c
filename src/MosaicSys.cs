/*
 * Opens holes in equipment, inserts stones and takes stones out by sending requests over
 * SocketClient and applying the server's answers to local item data. Each Req method stores its
 * MosaicItemData in EquipmentData.Data.mosaicItemMap under the request's seq. The matching Rsp
 * handler looks that entry up by resp.seq, applies the change on success or shows an error, then
 * removes the entry. Start must run before any request so the three response listeners are
 * registered. The window created by Show forwards its button events to the Req methods and, while
 * still open, is told the results.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///物品开孔、镶嵌宝石系统类
/// </summary>
public class MosaicSys : ISystem
{
    private static MosaicSys instance = null;

    /// <summary>
    /// The setter is private to this class, and ShutDown clears the backing field.
    /// </summary>
    public static MosaicSys Instance
    {
        private set { instance = value; }
        get { return instance; }
    }

    /// <summary>
    /// The open mosaic window, or null; Show(false) and OnUIClosed reset it so the next Show(true)
    /// builds a fresh window and subscribes its events again.
    /// </summary>
    public MosaicItem MosaicUI;

    /// <summary>
    /// 初始化数据
    /// </summary>
    public void Start()
    {
        SocketClient.Instance.AddListener(new OpenHole_Resp(), RspOpenHole);
        SocketClient.Instance.AddListener(new AddStone_Resp(), RspAddStone);
        SocketClient.Instance.AddListener(new RemoveStone_Resp(), RspRemoveStone);
    }

    [UICommandHandler("ShowMosaic")]
    UIBase Show(bool flag)
    {
        // A false flag closes and forgets the window and returns null; true returns the existing
        // window or creates it.
        if (!flag)
        {
            if (MosaicUI != null)
            {
                MosaicUI.Close();
                MosaicUI = null;
            }
            return null;
        }
        if (MosaicUI == null)
        {
            MosaicUI = UIBase.CreateUI<MosaicItem>("Prefabs/UI/MosaicItemUI");
            // Handlers are attached only when the window is created, so repeated Show(true) calls
            // add no duplicate subscriptions.
            MosaicUI.OnUIClosed += OnUIClosed;
            MosaicUI.OnTackOff += ReqRemoveStone;
            MosaicUI.OnPutOn += ReqAddStone;
            MosaicUI.OnOpenHole += ReqOpenHole;
        }
        return MosaicUI;
    }


    /// <summary>
    /// 系统结束
    /// </summary>
    public void ShutDown()
    {
        instance = null;
    }

    void OnUIClosed(UIBase ui)
    {
        // Also closes the window's stone tip and popup child windows, which would otherwise stay
        // open after the main window goes away.
        if (MosaicUI.stoneTipJs != null)
            MosaicUI.stoneTipJs.Close();
        if (MosaicUI.windowsJs != null)
            MosaicUI.windowsJs.Close();
        MosaicUI = null;
    }

    /// <summary>
    /// 响应开孔
    /// </summary>
    /// <param name="msg"></param>
    public void RspOpenHole(object msg)
    {
        // The waiting flag and pending equipment uid are cleared before anything else, so they
        // reset whether the request succeeded or failed.
        EquipTempData.TempData.waitMos = false;
        EquipTempData.TempData.mosEquipUid = 0;
        OpenHole_Resp resp = msg as OpenHole_Resp;
        MosaicItemData mosaData = EquipmentData.Data.mosaicItemMap[resp.seq];
        if (resp.errno == 0)
        {
            mosaData.mosaEquiptItem.hole = resp.hole;//更新孔数
            mosaData.mosaEquiptItem.isBind = true;//更新绑定状态
            // 消耗开孔物品
            ItemManager.Instance.UseItem(mosaData.mosaOpenStone.uId, 1);
            if (MosaicUI != null)
            {
                MosaicUI.RspOpenHole(resp.success, mosaData.mosaEquiptItem.uId);

            }
        }
        else
        {

            if (MosaicUI != null)
            {
                // On failure the window rebuilds its item view instead of applying a result.
                MosaicUI.InitMosaicItem();
            }
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
        }
        // Removing the entry after handling leaves the map holding only requests still waiting for
        // an answer.
        EquipmentData.Data.mosaicItemMap.Remove(resp.seq);
    }

    /// <summary>
    /// 请求开孔
    /// </summary>
    /// <param name="uId">装备ID</param>
    public void ReqOpenHole(int uid,MosaicItemData data)
    {
        // waitMos and mosEquipUid mark the equipment being worked on until RspOpenHole clears
        // them.
        EquipTempData.TempData.waitMos = true;
        EquipTempData.TempData.mosEquipUid = data.mosaEquiptItem.uId;
        OpenHole_Req req = new OpenHole_Req();
        req.uid = uid;
        EquipmentData.Data.mosaicItemMap.Add(req.seq, data);
        SocketClient.Instance.Write(req);
        Debugger.Log("open hole: equipUid is {0},equipGoodId is {1},openStone have {2}",uid, data.mosaEquiptItem.goodId, data.mosaOpenStone == null?0:data.mosaOpenStone.num);
    }

    /// <summary>
    /// 响应镶嵌
    /// </summary>
    /// <param name="msg"></param>
    public void RspAddStone(object msg)
    {
        EquipTempData.TempData.waitMos = false;
        EquipTempData.TempData.mosEquipUid = 0;
        // Unlike RspOpenHole, this also clears the pending stone uid.
        EquipTempData.TempData.stoneUid = 0;
        AddStone_Resp resp = msg as AddStone_Resp;
        MosaicItemData data = EquipmentData.Data.mosaicItemMap[resp.seq];
        if (resp.errno == 0)
        {
            SetAddStone(data);
            if (MosaicUI != null)
            {
                MosaicUI.RspAddStone(resp.uid, data.mosaStoneUid);
            }
        }
        else
        {
            if (MosaicUI != null)
            {
                MosaicUI.InitMosaicItem();
            }
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
        }
        EquipmentData.Data.mosaicItemMap.Remove(resp.seq);
    }

    /// <summary>
    /// 设置镶嵌宝石
    /// </summary>
    /// <param name="data">装备镶嵌数据</param>
    void SetAddStone(MosaicItemData data)
    {
        // A stone uid of 0 or less means no stone was chosen, so neither the equipment nor the bag
        // changes.
        if (data.mosaStoneUid > 0)//宝石
        {
            // The stone record from stoneMap goes into the hole at mosaIndex, and one of that
            // stone leaves the bag; InitData then refreshes the item's player when it has one.
            data.mosaEquiptItem.stones[data.mosaIndex] =  EquipmentData.Data.stoneMap[data.mosaStoneUid];//使用数据中用来镶嵌宝石的uid
            ItemManager.Instance.UseItem(data.mosaStoneUid, 1);//镶嵌上宝石后  将背包中的镶嵌物品删掉
            if (data.mosaEquiptItem.player != null)
                data.mosaEquiptItem.player.InitData();
        }
    }

    /// <summary>
    /// 请求镶嵌
    /// </summary>
    /// <param name="uId">装备Uid</param>
    /// <param name="stones">宝石数组</param>
    public void ReqAddStone(int uid, int[] stones, MosaicItemData data)
    {
        // Only the equipment uid and stone array go to the server; the hole index and stone uid
        // that the response needs stay in the stored MosaicItemData.
        AddStone_Req req = new AddStone_Req();
        req.uid = uid;
        req.stones = stones;
        EquipmentData.Data.mosaicItemMap.Add(req.seq, data);
        SocketClient.Instance.Write(req);
        Debugger.Log("add stone: equipUid is {0}, equipGoodId is {1}, holeIndex is {2},gemUid is {3}", uid, data.mosaEquiptItem.goodId, data.mosaIndex, data.mosaStoneUid);
    }

    /// <summary>
    /// 响应取消宝石
    /// </summary>
    /// <param name="msg"></param>
    public void RspRemoveStone(object msg)
    {
        EquipTempData.TempData.waitMos = false;
        EquipTempData.TempData.mosEquipUid = 0;
        EquipTempData.TempData.stoneUid = 0;
        RemoveStone_Resp resp = msg as RemoveStone_Resp;
        MosaicItemData data = EquipmentData.Data.mosaicItemMap[resp.seq];
        if (resp.errno == 0)
        {
            // The take-off item is used up whenever errno is 0, even if resp.success is false;
            // only success clears the hole and puts the stone back in the bag under the uid the
            // server returned.
            ItemManager.Instance.UseItem(data.mosaTakeOffStone.uId, 1);
            if (resp.success)
            {
                data.mosaEquiptItem.stones[data.mosaIndex] = null;
                ItemManager.Instance.CreateItem(data.mosaGoodId, resp.stoneuid, 1, true);
                if (data.mosaEquiptItem.player != null)
                    data.mosaEquiptItem.player.InitData();
            }
            if (MosaicUI != null)
            {
                MosaicUI.RspRemoveStone(resp.stoneuid, data.mosaTakeOffStone.goodId, resp.uid, resp.success, data.mosaGoodId);
            }

        }
        else
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            
        }
        // This refresh runs after both the success and the error path.
        if (data.mosaEquiptItem.player != null)
            data.mosaEquiptItem.player.InitData();
        EquipmentData.Data.mosaicItemMap.Remove(resp.seq);
        
    }

    /// <summary>
    /// 请求取消宝石
    /// </summary>
    /// <param name="uId">装备Uid</param>
    /// <param name="pos">取下宝石的位置</param>
    public void ReqRemoveStone(int uid, int pos,MosaicItemData data)
    {
        RemoveStone_Req req = new RemoveStone_Req();
        req.uid = uid;
        req.pos = pos;
        EquipmentData.Data.mosaicItemMap.Add(req.seq, data);
        SocketClient.Instance.Write(req);
        Debugger.Log("remove stone: equipUid is {0},equipGoodId is {1},stoneGoodId is {2}, holeIndex is {3}", uid, data.mosaEquiptItem.goodId, data.mosaGoodId, data.mosaIndex);
    }

}
