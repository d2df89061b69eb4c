/*
 * Holds first-charge and charge-reward counters and a career id, and on construction loads the
 * FirstCharge, OrangeCharge and Goods tables from TableMgr.
 */
using System.Collections.Generic;

public class ChargeData
{
    public int firstcharge;
    public int chargereward;
    public int careerId;
    public Dictionary<int, FirstCharge> firstCollectCfg;
    public Dictionary<int, OrangeCharge> equipmentChargeCfg;
    public Dictionary<int, Goods> goodsCfg;

    public ChargeData()
    {
        firstCollectCfg = TableMgr.Instance.GetConfig<FirstCharge>();
        equipmentChargeCfg = TableMgr.Instance.GetConfig<OrangeCharge>();
        goodsCfg = TableMgr.Instance.GetConfig<Goods>();
    }
}
