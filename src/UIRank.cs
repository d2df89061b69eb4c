/*
 * Fills two ranking sections, wen and wu, from a RankPro and opens donation dialogs whose results
 * are passed on through the OnDonateC and OnDonateE callbacks. InitView blanks every label first,
 * so a section whose id is 0 or less stays empty instead of showing old values. Each dialog field
 * also serves as an open flag: it is set when the dialog is created and reset to null by the close
 * handler, which stops a second copy from opening.
 */
using UnityEngine;


public class UIRank : UIBase
{
    public UILabel lblTopWen;
    public UILabel lblTopWu;

    public UILabel lblMyWen;
    public UILabel lblMyWu;

    public UILabel lblZhiLi;
    public UILabel lblShengMing;
    public UILabel lblYiZhi;

    public UILabel lblLiLiang;
    public UILabel lblMinJie;
    public UILabel lblShengFa;

    public UILabel lblAllSilver;
    public UILabel lblHisWen;
    public UILabel lblNeedSilver;

    public UILabel lblAllEquip;
    public UILabel lblHisWu;
    public UILabel lblNeedEquip;

    public DonateTip dtip;
    public DonateEquipUI deUI;

    public System.Action<int> OnDonateC = null;
    public System.Action<int[]> OnDonateE = null;



    /// <summary>
    /// rp.wenRvalue and rp.wuRvalue need at least three entries, and the quality values must be
    /// valid indexes into QualityColor.colors. Each name is written as its color tag, the name,
    /// then [-] to end the color.
    /// </summary>
    public void InitView(RankPro rp)
    {
        ClearView();
        if (rp.wenId > 0)
        {
            lblTopWen.text = string.Format("{0}{1}[-]",QualityColor.colors[rp.wenQua],rp.wenName);
            lblMyWen.text = string.Format("{0}{1}[-]", QualityColor.colors[rp.wenQua], rp.wenName);
            lblZhiLi.text = "+" + rp.wenRvalue[0].ToString();
            lblShengMing.text = "+" + rp.wenRvalue[1].ToString();
            lblYiZhi.text = "+" + rp.wenRvalue[2].ToString();
            lblAllSilver.text = rp.wenAll.ToString();
            lblHisWen.text = rp.bestWenName;
            lblNeedSilver.text = rp.wenNeed.ToString();
        }
        if (rp.wuId > 0)
        {
            lblTopWu.text = string.Format("{0}{1}[-]", QualityColor.colors[rp.wuQua], rp.wuName);
            lblMyWu.text = string.Format("{0}{1}[-]", QualityColor.colors[rp.wuQua], rp.wuName);
            lblLiLiang.text = "+" + rp.wuRvalue[0].ToString();
            lblMinJie.text = "+" + rp.wuRvalue[1].ToString();
            lblShengFa.text = "+" + rp.wuRvalue[2].ToString();
            // Equipment counts get a unit suffix, while silver amounts are shown as bare numbers.
            lblAllEquip.text = rp.wuAll.ToString() + "件";
            lblHisWu.text = rp.bestWuName;
            lblNeedEquip.text = rp.wuNeed.ToString() + "件";
        }
        
    }

    public void ClearView()
    {
        lblTopWen.text = string.Empty;
        lblTopWu.text = string.Empty;

        lblMyWen.text = string.Empty;
        lblMyWu.text = string.Empty;

        lblZhiLi.text = string.Empty;
        lblShengMing.text = string.Empty;
        lblYiZhi.text = string.Empty;

        lblLiLiang.text = string.Empty;
        lblMinJie.text = string.Empty;
        lblShengFa.text = string.Empty;

        lblAllSilver.text = string.Empty;
        lblHisWen.text = string.Empty;
        lblNeedSilver.text = string.Empty;

        lblAllEquip.text = string.Empty;
        lblHisWu.text = string.Empty;
        lblNeedEquip.text = string.Empty;
    }

    void OnClickSilver()
    {
        if (dtip != null)
            return;
        // The coin callback is assigned with =, which replaces any handler on the new dialog,
        // while the equipment dialog's event is subscribed with +=.
        dtip = UIBase.CreateUI<DonateTip>("Prefabs/UI/DonateTip");
        dtip.OnUIClosed += CloseDonateTip;
        dtip.OnDonateCoin = OnDonateCoin;
    }

    /// <summary>
    /// Passes the amount on unchanged. OnDonateC starts as null, so it must be set before a
    /// donation arrives or the call throws.
    /// </summary>
    public void OnDonateCoin(int coin)
    {
        OnDonateC(coin);
    }

    /// <summary>
    /// Passes the selected ids from DonateEquipUI to OnDonateE, under the same rule as
    /// OnDonateCoin.
    /// </summary>
    public void OnDonateEquip(int[] uidList)
    {
        OnDonateE(uidList);
    }

    void CloseDonateTip(UIBase ui)
    {
        dtip = null;
    }

    void OnClickEquip()
    {
        if (deUI != null)
            return;
        deUI = UIBase.CreateUI<DonateEquipUI>("Prefabs/UI/DonateEquipUI");
        deUI.OnUIClosed += CloseDonateEquipUI;
        deUI.OnDonateEquip += OnDonateEquip;
    }

    void CloseDonateEquipUI(UIBase ui)
    {
        deUI = null;
    }
}
