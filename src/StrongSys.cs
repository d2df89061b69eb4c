using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Sends equipment strengthening requests and applies results, keeping each request's data until
/// its reply.
/// </summary>
public class StrongSys : ISystem
{
    #region Instance
    public StrongSys() { instance = this; }

    private static StrongSys instance = null;
    /// <summary>
    /// other system get StrongSys use Instance.
    /// </summary>
    public static StrongSys Instance
    {
        get { return instance; }
        private set { instance = value; }
    }

    [UICommandHandler("ShowStrong")]
    UIBase Show(bool flag)
    {
        if (!flag && StrongUI != null)
        {
            StrongUI.Close();
            StrongUI = null;
            return null;
        }

        if (flag && StrongUI == null)
        {
            StrongUI = UIBase.CreateUI<StrongItem>("Prefabs/UI/StrongItemUI");
            StrongUI.OnUIClosed += OnUIClosed;
            StrongUI.OnStrong += ReqStrong;
        }

        return StrongUI;
    }

    private void OnUIClosed(UIBase ui)
    {
        if (StrongUI.windowsJs != null)
        {
            StrongUI.windowsJs.Close();
        }

        StrongUI = null;
    }
    #endregion

    #region Data

    public StrongItem StrongUI = null;                               // the strong UI 
    #endregion

    #region ISystem

    /// <summary>
    /// register your message for solve responding. 
    /// </summary>
    public void Start()
    {
        SocketClient.Instance.AddListener(new Strong_Resp(), RspStrong);
        // The open panel is refreshed whenever money changes, since strengthening costs appear in
        // it.
        ActorManager.Instance.MoneyChanage += Spend;
    }

    /// <summary>
    /// give the system a explicit destruction time.
    /// </summary>
    public void ShutDown()
    {
        instance = null;
    }
    #endregion

    #region JingLian

    private void Spend()
    {
        if (StrongUI != null)
        {
            StrongUI.Synchronous();
        }
    }

    #endregion

    #region StrongEquip

    #region Response
    /// <summary>
    /// response from Server by Strong_Resp
    /// get the result: strongLevel from the server, and response the UI ,if the system did not run will prompt wrong message
    /// what was ioc :: from SocketClient
    /// </summary>
    /// <param name="msg"></param>
    public void RspStrong(object msg)
    {
        // The waiting flag is cleared before anything else so a failed reply still unblocks the
        // UI.
        EquipTempData.TempData.waitStr = false;
        EquipTempData.TempData.strEquipUid = 0;

        Strong_Resp r = msg as Strong_Resp;

        // The entry is removed at the end whether the reply succeeds or not.
        StrongItemData data = EquipmentData.Data.strongDataMap[r.seq];

        if (r.errno == 0)
        {
            SetStongData(r, data);

            if (StrongUI != null)
            {
                StrongUI.RspStongEvent(r.withluck, data.strongEquiptItem);
            }
        }
        else
        {
            if (StrongUI != null)
                StrongUI.InitStrongItem();

            ErrorTips.Instance.ShowErrorInfo(r.errno);
        }

        // Stats are rebuilt on failure as well, so the player view matches the equipment.
        if (data.strongEquiptItem.player != null)
        {
            data.strongEquiptItem.player.InitData();
        }

        EquipmentData.Data.strongDataMap.Remove(r.seq);
    }
    #endregion

    #region Request
    /// <summary>
    /// request to Server by Strong_Req
    /// 1.sign the request data select from ui
    /// 2.ask server respond, and add the data into the map
    /// </summary>
    /// <param name="uid">equipUid</param>
    /// <param name="withluck">play or not use the luck</param>
    /// <param name="data">use to respon the request if error</param>
    public void ReqStrong(int uid, int withluck, StrongItemData data)
    {
        //pack the request condition
        EquipTempData.TempData.waitStr = true;
        EquipTempData.TempData.strEquipUid = uid;

        Strong_Req r = new Strong_Req();
        r.uid = uid;
        r.withluck = withluck;

        //sign the request data select from ui 
        EquipmentData.Data.strongDataMap.Add(r.seq, data);

        SocketClient.Instance.Write(r);

        Debugger.Log("strong equip: equipUid is {0}, equipGoodId is {1}, withluck is {2}, strongLuckey have {3}, stone have {4}, current strongLevel is {5}",
                                                                                                    data.strongEquiptItem.uId,
                                                                                                    data.strongEquiptItem.goodId,
                                                                                                    withluck,
                                                                                                    data.strongLuckey == null ? 0 : data.strongLuckey.num,
                                                                                                    data.strongStone.num,
                                                                                                    data.strongEquiptItem.strongLevel);
    }
    #endregion

    #region SetPropertyData
    /// <summary>
    /// change the strengthenProperty of equip by strongevelList, and spend the stone or luckey.
    /// </summary>
    /// <param name="r">the respond structure</param>
    /// <param name="data">the data structure</param>
    private void SetStongData(Strong_Resp r, StrongItemData data)
    {
        int[] type = null;

        EquipmentItemWrap currentItem = data.strongEquiptItem;

        // A successful strengthen binds the item.
        data.strongEquiptItem.isBind = true;

        //spend
        ItemManager.Instance.UseItem(data.strongStone.uId, 1);

        // The luck item is consumed only when the server reports it was used; strongLuckey must
        // then be set.
        if (r.withluck == 1)
        {
            ItemManager.Instance.UseItem(data.strongLuckey.uId, 1);
        }

        // Weapons scale their two attack properties and all other equipment its two defense
        // properties.
        if (currentItem.nType == EquipmentType.Arms)
        {
            type = new int[] { (int)PropertyType.SingleAttack, (int)PropertyType.SingleAttackRandom };
        }
        else
        {
            type = new int[] { (int)PropertyType.PhysicalDef, (int)PropertyType.MagicDef };
        }

        // A level of 0 leaves the strengthening values unchanged, though the items are still
        // spent.
        if (r.strongLevel != 0)
        {
            currentItem.strongLevel = r.strongLevel;
            SetStrengthen(currentItem, r.strongLevel, type);
        }
    }
    #endregion

    #region private function - Set Strengthen Value
    /// <summary>
    /// set stengthen aboutProperty value by using strongLevel.
    /// </summary>
    /// <param name="currentItem">which equipitem will be change</param>
    /// <param name="strongLevel">want change of strongLevel</param>
    /// <param name="type">which property will be change</param>
    private void SetStrengthen(EquipmentItemWrap currentItem, int strongLevel, int[] type)
    {
        //use to save currentStrongData base strongLevel
        StrongData strongdata = EquipmentData.Data.strongDataTable[strongLevel];

        if (currentItem.strongs == null)
        {
            // The two slots line up with the two entries of type.
            currentItem.strongs = new AdProperty[2];
            currentItem.strongs[0] = new AdProperty();
            currentItem.strongs[1] = new AdProperty();
        }

        //set equip records stengthen property by type 
        for (int i = 0; i < currentItem.pValue.Length; i++)
        {
            for (int j = 0; j < type.Length; j++)
            {
                if (currentItem.effect[i] == type[j])
                {
                    currentItem.strongs[j].type = type[j];
                    // The bonus is the base value times the level's factor; a base of 40 with an
                    // upgrade of 2 gives 80.
                    currentItem.strongs[j].value = currentItem.pValue[i] * strongdata.upgrade;
                }
            }
        }

        if (currentItem.player != null)
        {
            currentItem.player.InitData();
        }
    }
    #endregion
    #endregion
}
