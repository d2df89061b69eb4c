/*
 * Drives the recharge and first-charge reward flow. Start creates the shared ChargeData, registers
 * handlers for three socket responses, and hooks the world recharge event and the player-creation
 * event. Outgoing requests are plain writes to SocketClient, and each response handler updates
 * chargeData and refreshes the panel's buttons when the panel is open. The panel built by Show is
 * handed the same ChargeData instance, so Start must run before Show or the panel receives null.
 * The collect and equipment requests are only reached through the panel's Collect and EquipMent
 * events.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChargeCollectSystem : ISystem {
    /// <summary>
    /// Set by the constructor and cleared in ShutDown, so the most recently constructed instance is
    /// the one exposed.
    /// </summary>
    public static ChargeCollectSystem Instance { get; private set; }
    public ChargeCollectSystem()
    {
        Instance = this;
    }

    private ChargeData chargeData;
    private BeginActivityButton buttonUI;

    public ChargePanel chargeUI;

    public Dictionary<int, FirstCharge> firstCollectCfg;

    public void ShutDown()
    {
        World.OnRecharge -= OnRecharge;
        Instance = null;
    }

    /// <summary>
    /// Show(false) closes an open panel and forgets it; with no panel open it falls through and
    /// returns the null field. Show(true) builds the panel once, gives it chargeData and subscribes
    /// its two events; later Show(true) calls return the same panel without subscribing again.
    /// </summary>
    public UIBase Show(bool flag)
    {
        if (!flag)
        {
            if (chargeUI != null)
            {
                chargeUI.Close();
                chargeUI = null;
                return null;
            }
        }
        if (chargeUI == null && flag)
        {
            chargeUI = UIBase.CreateUI<ChargePanel>("Prefabs/UI/UIBgeinActivity");
            chargeUI.chargeData = chargeData;
            chargeUI.Collect += FirstChargeCollectReq;
            chargeUI.EquipMent += ChargeEquipmentReq;  
        }

        return chargeUI;
    }

    public void Start()
    {
        chargeData = new ChargeData();

        SocketClient.Instance.AddListener(new FirstChargeCollect_Resp(), new MsgDelegate(FirstChargeCollectRsp));
        SocketClient.Instance.AddListener(new ChargeEquipment_Resp(), new MsgDelegate(ChargeEquipmentRsp));
        SocketClient.Instance.AddListener(new Charge_Resp(), new MsgDelegate(ChargeRsp));

        World.OnRecharge += OnRecharge;
        ActorManager.Instance.OnCreatePlayerOver += OnCreatePlayerOver;
    }

    /// <summary>
    /// Copies both charge flags and the career from ActorManager once the player list arrives,
    /// replacing whatever a response handler stored earlier; the career is cast from the main
    /// player's careerType.
    /// </summary>
    void OnCreatePlayerOver(ActorList_Resp resp)
    {
        chargeData.firstcharge = ActorManager.Instance.firstcharge;
        chargeData.chargereward = ActorManager.Instance.chargereward;
        chargeData.careerId = (int)ActorManager.Instance.GetMainPlayer().careerType;
    }

    public void ChargeReq(int gold)
    {
        Charge_Req req = new Charge_Req();
        req.num = gold;
        SocketClient.Instance.Write(req);
    }

    private void ChargeRsp(object msg)
    {
        Charge_Resp resp = msg as Charge_Resp;

        // A nonzero errno only shows the error tip and leaves chargeData untouched; on success
        // both flags come straight from the server and both panel buttons refresh.
        if (resp.errno != 0)
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        } 

        chargeData.firstcharge = resp.flag;
        chargeData.chargereward = resp.orangeflag;

        if (chargeUI)
        {
            chargeUI.SetFirstChargeButtonEnable();
            chargeUI.SetEquipMentChargeButtonEnable();
        }
    }

    private void FirstChargeCollectReq()
    {
        FirstChargeCollect_Req req = new FirstChargeCollect_Req();
        SocketClient.Instance.Write(req);
    }

    private void FirstChargeCollectRsp(object msg)
    {
        FirstChargeCollect_Resp resp = msg as FirstChargeCollect_Resp;

        if (resp.errno != 0)
        {
            // On failure the first-charge button (index 0) is re-enabled for every errno except
            // 7701; with 7701 it is left as the panel set it.
            if (resp.errno != 7701 && chargeUI != null)
            {
                chargeUI.SetButtonEnable(0, true);
            }
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        // Success sets firstcharge to 2 locally instead of waiting for a new Charge_Resp; the
        // panel calls come after this, so anything they take from the shared chargeData already
        // sees 2.
        chargeData.firstcharge = 2;

        if (chargeUI)
        {
            chargeUI.SetTabButton();
            chargeUI.SetFirstChargeButtonEnable();
        }
    }

    private void ChargeEquipmentReq()
    {
        ChargeEquipment_Req req = new ChargeEquipment_Req();
        SocketClient.Instance.Write(req);
    }

    private void ChargeEquipmentRsp(object msg)
    {
        ChargeEquipment_Resp resp = msg as ChargeEquipment_Resp;

        if (resp.errno != 0)
        {
            // Same rule as the first-charge collect, applied to button index 2.
            if (resp.errno != 7701 && chargeUI != null)
            {
                chargeUI.SetButtonEnable(2, true);
            }
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
        }

        // Like the first-charge path, chargereward becomes 2 locally before the panel refreshes.
        chargeData.chargereward = 2; 

        if (chargeUI)
        {
            chargeUI.SetTabButton();
            chargeUI.SetEquipMentChargeButtonEnable();
        }
    }

    /// <summary>
    /// Subscribed to World.OnRecharge in Start; each recharge amount is forwarded unchanged as a
    /// Charge_Req.
    /// </summary>
    public void OnRecharge(int gold)
    {
        ChargeReq(gold);        
    }

    /// <summary>
    /// Acts only when the loaded scene is RegionalMap. The button is created once, and
    /// OnButtonClosed clears the field, so a call after the button closes creates a new one.
    /// </summary>
    public void ShowEnterButton()
    {
        if (Application.loadedLevelName != "RegionalMap")
        {
            return;
        }


        if (buttonUI == null)
        {
            buttonUI = UIBase.CreateUI<BeginActivityButton>("Prefabs/UI/BeginActivityButton");
            buttonUI.OnUIClosed += OnButtonClosed;
        }
    }

    void OnButtonClosed(UIBase ui)
    {
        buttonUI = null;
    }
}
