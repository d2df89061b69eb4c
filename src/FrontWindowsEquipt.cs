/*
 * Shows a tip popup for one equipment item, with its name, info and extra text all fetched from
 * EquipmentSys, and one action button whose effect depends on tipType. Start stores the instance
 * in the static Instance and registers OnClose, which clears it when the UI closes. The caller
 * sets currentItem, tipType and currentPlayer before InitData, and wires EquiptEvent, TackOffEquip
 * or OnShowEquipTip for the chosen type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class FrontWindowsEquipt : UIBase {
    public delegate void ShowEquipHandle(EquipmentItemWrap item);
    public ShowEquipHandle OnShowEquipTip;

    public delegate void TackOffEquipHandle(int type);
    public TackOffEquipHandle TackOffEquip;

    public UILabel lblName;
    public UILabel equiptInfo;
    public UILabel stoneSuit;
    public UILabel lblEquip;
    public EquipmentItemWrap currentItem;
    public GoodsTrough goodTrough;
    public PlayerData currentPlayer;
    private Dictionary<int, SkillDetail> goodsItem;
    public Action<int> EquiptEvent;
    public static FrontWindowsEquipt Instance { get; set; }

    public EquipTipType tipType;
    public UISlicedSprite equipSprite;
    void Start() {
        base.Start();
        Instance = this;
        OnUIClosed += OnClose;
    }

    public void InitData() {
        lblName.text = string.Empty;
        equiptInfo.text = string.Empty;
        stoneSuit.text = string.Empty;
        lblName.text = EquipmentSys.Instance.GetEquipName(currentItem);
        equiptInfo.text = EquipmentSys.Instance.GetEquiptInfo(currentItem);
        stoneSuit.text = EquipmentSys.Instance.GetEquiptOtherPy(currentItem, tipType, currentPlayer);
    }

    public void ClickEquipt() {
        // The sprite switches before dispatch for every tipType, including a value that matches
        // none of the branches below.
        equipSprite.spriteName = "ui_skill_bottomback_lock";
        if (tipType == EquipTipType.Equip) {
            EquiptEvent(currentItem.uId);
        } else if (tipType == EquipTipType.TackOff) {
            // Removal passes the item's nType cast to int, not its uId as equipping does.
            TackOffEquip((int)currentItem.nType);
        } else if (tipType == EquipTipType.Dis) {
            // Only the Dis type closes the popup here. For Equip and TackOff, closing is left to
            // whatever handles the event.
            OnShowEquipTip(currentItem);
            Close();
        }
    }

    public void ClickCancel() {
        Close();
    }

    void OnClose(UIBase ui) {
        // Clearing the static Instance on close means code that reads it gets null instead of a
        // closed popup.
        Instance = null;
    }
    public void CloseUI() {
        Close();
    }

}
