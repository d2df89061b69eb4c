/*
 * Builds the refinement window with one list entry per general from ActorManager. Each entry's
 * button is wired to send the player id back to OnActorClick, which hands it to ActorPromotion.
 * ActorPromotion holds the pill tags; the panel reads them on Start and whenever a tag button
 * changes them, then shows the count of the chosen pill. The auto toggles are kept here in
 * autoPoten and autoQulia, with their marks shown to match. Promotion requests go straight to
 * ActorPromotion, and ResetLables and ResetActorNameColor can be called to redraw one general.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 武将洗髓界面: 左边武将列表, 右边潜力洗髓和资质洗髓(普通/高级丹药, 单次/自动).
/// 按钮消息: OnActorClick(武将id), OnPotenClick, OnQualiClick, OnPotenTagClick(0/1),
/// OnQualiTagClick(0/1), OnAutoPotenClick, OnAutoQuliaClick, OnCloseClick.
/// </summary>
public class ActorPromotionPanel : UIBase
{
    public UITable actorTable;
    public GameObject actorItem;     // 武将项模板(PlayerItem)
    public UILabel lblName;
    public UILabel lblPoten;         // 潜力
    public UILabel lblQuali;         // 资质
    public UILabel lblPotenPill;     // 潜力丹数量
    public UILabel lblQualiPill;     // 资质丹数量
    public GameObject autoPotenMark; // 自动洗髓勾选标记
    public GameObject autoQuliaMark;

    [System.NonSerialized]
    public bool autoPoten = false;
    [System.NonSerialized]
    public bool autoQulia = false;

    // 洗髓丹: 普通/高级
    static readonly int[] potenPills = { 4020, 4021 };
    /// <summary>
    /// Index 0 is the ordinary pill and index 1 the advanced one, picked by the tag; the values are
    /// item goodIds counted by GetPillNum.
    /// </summary>
    static readonly int[] qualiPills = { 4018, 4019 };

    /// <summary>
    /// List entries by player id, so ResetActorNameColor can find the entry to recolour.
    /// </summary>
    Dictionary<int, PlayerItem> actorItems = new Dictionary<int, PlayerItem>();

    protected override void Start()
    {
        base.Start();
        // The marks start from the flags' current values, which are not serialized and so start
        // off.
        NGUITools.SetActive(autoPotenMark, autoPoten);
        NGUITools.SetActive(autoQuliaMark, autoQulia);
        // The list is built before the pill labels are drawn, and building it also selects the
        // first general.
        InitActorList();
        SetPotenPillLable(ActorPromotion.Instance.potenTag);
        SetQualiPillLable(ActorPromotion.Instance.qualiTag);
    }

    void InitActorList()
    {
        List<PlayerData> playerList = ActorManager.Instance.playerList;
        foreach (PlayerData player in playerList)
        {
            GameObject o = Instantiate(actorItem) as GameObject;
            UnGfx.Attach(actorTable.transform, o.transform);
            PlayerItem item = o.GetComponent<PlayerItem>();
            // The button sends this player id back to OnActorClick on this panel.
            item.button.data = player.id;
            item.button.target = gameObject;
            item.button.functionName = "OnActorClick";
            SetUITexIcon(item.actorIcon, player.iconPath);
            item.actorName.text = player.actorName;
            actorItems[player.id] = item;
            // The name colour follows the player's intelligence, the same value that is shown as
            // potential.
            ResetActorNameColor(player.id);
        }
        actorTable.Reposition();
        // With no generals, no selection is made.
        if (playerList.Count > 0)
        {
            // Selects the first general through ActorPromotion, the same path a click takes.
            ActorPromotion.Instance.ClickActorButton(playerList[0].id);
        }
    }

    /// <summary>
    /// 显示武将的潜力和资质.
    /// </summary>
    public void ResetLables(int id)
    {
        PlayerData player = ActorManager.Instance.GetPlayer(id);
        // An unknown id leaves every label unchanged.
        if (player == null)
        {
            return;
        }
        // The colour tag is closed by [-]. Potential comes from intelligence and quality from
        // practice, each shown with two decimals against its maximum; for example, 3.5 against 10
        // shows 3.50/10.00.
        lblName.text = QualityColor.GetNameEncodeColor(player.intelligence) + player.actorName + "[-]";
        lblPoten.text = string.Format("{0:0.00}/{1:0.00}", player.intelligence, ActorPromotion.maxPotenNum);
        lblQuali.text = string.Format("{0:0.00}/{1:0.00}", player.practice, ActorPromotion.maxQualiNum);
    }

    public void ResetActorNameColor(int id)
    {
        PlayerItem item;
        PlayerData player = ActorManager.Instance.GetPlayer(id);
        // Nothing happens if the player is unknown or has no entry in this panel.
        if (player != null && actorItems.TryGetValue(id, out item))
        {
            item.actorName.color = QualityColor.GetPlayerColor(player.intelligence);
        }
    }

    public void SetPotenPillLable(int tag)
    {
        // Any tag other than 0 picks the advanced pill, so the index stays inside the two-element
        // array.
        lblPotenPill.text = GetPillNum(potenPills[tag == 0 ? 0 : 1]).ToString();
    }

    public void SetQualiPillLable(int tag)
    {
        lblQualiPill.text = GetPillNum(qualiPills[tag == 0 ? 0 : 1]).ToString();
    }

    int GetPillNum(int goodId)
    {
        // Sums the counts from the two calls, one with true and one with false; for example, 3 and
        // 2 show 5.
        return ItemManager.Instance.GetFunItemNumBygoodId(goodId, true) + ItemManager.Instance.GetFunItemNumBygoodId(goodId, false);
    }

    void OnActorClick(object e)
    {
        // The id arrives as an object and is unboxed to int.
        ActorPromotion.Instance.ClickActorButton((int)e);
    }

    void OnPotenClick()
    {
        ActorPromotion.Instance.RequestPotenPromotion();
    }

    void OnQualiClick()
    {
        ActorPromotion.Instance.RequestQualiPromotion();
    }

    void OnPotenTagClick(object e)
    {
        // Stores the tag on ActorPromotion, where Start reads it back when the panel opens again,
        // then redraws the count.
        ActorPromotion.Instance.potenTag = (int)e;
        SetPotenPillLable(ActorPromotion.Instance.potenTag);
    }

    void OnQualiTagClick(object e)
    {
        ActorPromotion.Instance.qualiTag = (int)e;
        SetQualiPillLable(ActorPromotion.Instance.qualiTag);
    }

    void OnAutoPotenClick()
    {
        // Flips the flag and shows the mark to match.
        autoPoten = !autoPoten;
        NGUITools.SetActive(autoPotenMark, autoPoten);
    }

    void OnAutoQuliaClick()
    {
        autoQulia = !autoQulia;
        NGUITools.SetActive(autoQuliaMark, autoQulia);
    }

    void OnCloseClick()
    {
        Close();
    }
}
