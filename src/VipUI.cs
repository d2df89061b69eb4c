/*
 * Fills a VIP panel from vipdata and sends its button clicks out as events. RefreshUI runs once
 * after the base Start and can be called again after vipdata changes. While vipdata is null it
 * leaves the panel untouched. The progress bar's value comes from the handler attached to
 * OnCalcPointPrecent and stays as it was when there is none.
 */
using UnityEngine;

/// <summary>
/// VIP界面: 当前等级和积分, 升级进度, 当前/下一级特权, 充值和领取VIP礼包.
/// 按钮消息: OnLvUpClick, OnCollectClick, OnCloseClick.
/// </summary>
public class VipUI : UIBase
{
    public delegate void OnlvUp();
    public delegate void OnCollectVipChest();
    public delegate float OnCalcPrecent(int startlv, int curlv, int curmaxlv, int curpoint);

    /// <summary>
    /// Empty default handlers let the click methods raise these events without a null check.
    /// </summary>
    public event OnlvUp OnCreatlvUp = delegate { };
    public event OnCollectVipChest OnReqCollectVipChest = delegate { };
    public event OnCalcPrecent OnCalcPointPrecent;

    public UILabel lblVipLv;
    public UILabel lblPoint;
    public UILabel lblCurPrivilege;
    public UILabel lblNextPrivilege;
    public UISlider progress;
    public Transform btnCollect;

    [System.NonSerialized]
    public VipData vipdata;

    protected override void Start()
    {
        base.Start();
        RefreshUI();
    }

    /// <summary>
    /// 按 vipdata 刷新界面.
    /// </summary>
    public void RefreshUI()
    {
        if (vipdata == null)
        {
            return;
        }
        int lv = vipdata.vipLv;
        lblVipLv.text = "VIP" + lv;
        // At the top level nextlv equals lv, so the point label's target is the current level's
        // money and the next-privilege text stays empty.
        int nextlv = lv < VipData.maxLv ? lv + 1 : lv;
        VipPrivilege next = null;
        VipPrivilege cur = null;
        vipdata.viplvMap.TryGetValue(nextlv, out next);
        vipdata.viplvMap.TryGetValue(lv, out cur);
        lblPoint.text = next != null ? string.Format("{0}/{1}", vipdata.vipPoint, next.money) : vipdata.vipPoint.ToString();
        lblCurPrivilege.text = cur != null ? cur.content : string.Empty;
        lblNextPrivilege.text = next != null && nextlv != lv ? next.content : string.Empty;
        if (OnCalcPointPrecent != null)
        {
            progress.sliderValue = OnCalcPointPrecent(lv, lv, nextlv, vipdata.vipPoint);
        }
        NGUITools.SetActive(btnCollect.gameObject, vipdata.canColvip);
    }

    void OnLvUpClick()
    {
        OnCreatlvUp();
    }

    void OnCollectClick()
    {
        OnReqCollectVipChest();
    }

    void OnCloseClick()
    {
        Close();
    }
}
