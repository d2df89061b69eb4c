/*
 * Handles shop purchases. Opening the shop UI wires its buy event to ReqBuyItem, which sends
 * either a hero request or an item request and records the coin type and price under that
 * request's sequence number. The matching response looks up that record, ignores unknown sequence
 * numbers, reports errors and tells the open shop UI which currency was spent. Hero purchases also
 * add the returned actor to HeroManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopSeqData
{
    public int coinType;
    public int money;
}

public class ShopSys : ISystem {

	static ShopSys instance;
	public static ShopSys Instance { get { return instance;} set { instance = value;}}

	ShopUI shopUI = null;

    int coinType;

    /// <summary>
    /// Holds outstanding purchases, keyed by the seq of their request message.
    /// </summary>
    Dictionary<int, ShopSeqData> seqData = new Dictionary<int, ShopSeqData>();

    public Dictionary<int, HeroTable> heroTable = new Dictionary<int, HeroTable>();

    public Dictionary<int, ActorResource> rsTable = new Dictionary<int, ActorResource>();

	public ShopSys()
	{
		instance = this;
	}

	[UICommandHandler("ShowShopUI")]
	public UIBase Show(bool flag)
	{
		// Show(false) closes an open shop and returns null. Show(true) opens a shop if none exists
		// and returns the current one.
		if (!flag && shopUI != null)
		{
			shopUI.Close();
			shopUI = null;
			return null;
		}

		if (flag && shopUI == null)
		{
			shopUI = UIBase.CreateUI<ShopUI>("Prefabs/UI/ShopUI");
			shopUI.OnUIClosed += OnUIClosed;
			shopUI.OnBuyItem += ReqBuyItem;
		}

		return shopUI;
	}

	void OnUIClosed(UIBase ui)
	{
        // Closes the purchase tip along with the shop so that the tip does not outlive it.
        if (shopUI.shopBuyTip != null)
        {
            shopUI.shopBuyTip.Close();
        }

        shopUI = null;
	}

	public void ShutDown()
	{
		instance = null;
	}

	public void Start()
	{
        heroTable = TableMgr.Instance.GetConfig<HeroTable>();
        rsTable = TableMgr.Instance.GetConfig<ActorResource>();

		SocketClient.Instance.AddListener(new ShopMsg_Resp(), RspBuyItem);
        SocketClient.Instance.AddListener(new ShopHero_Resp(), RspBuyHero);
	}

    void RspBuyItem(object msg)
    {
        var resp = msg as ShopMsg_Resp;

        ShopSeqData seq;
        seqData.TryGetValue(resp.seq, out seq);

        // Responses whose seq was not recorded here are ignored.
        if (seq == null)
        {
            return;
        }

		if (resp.errno == 0)
		{
            // A "full" reply is only logged, and the UI is not told about a purchase.
            if (resp.full == 1)
            {
                Debugger.LogWarning("full");
            }
            else if (shopUI != null)
            {
                shopUI.SetRspBuyData(seq.coinType);
            }

            seqData.Remove(resp.seq);
		}
		else
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
            return;
		}
    }

    void RspBuyHero(object msg)
    {
        var resp = msg as ShopHero_Resp;

        ShopSeqData seq;
        seqData.TryGetValue(resp.seq, out seq);

        if (seq == null)
        {
            return;
        }

        if (resp.errno == 0)
        {
            if (resp.actor != null)
            {
                Debugger.Log("BuyHero id is:" + resp.actor.id);
                HeroManager.Instance.AddPlayer(resp.actor);

                if (shopUI != null)
                {
                    shopUI.SetRspBuyData(seq.coinType);
                }
            }
            else
            {
                Debugger.Log("actor is null");
            }
        }
        else
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
        }

        // The record is dropped for any known hero reply, whatever its outcome.
        seqData.Remove(resp.seq);
        
    }

    void ReqBuyItem(Mall item, int num)
    {
        var shopSeq = new ShopSeqData();
        shopSeq.coinType = item.coinType;
        shopSeq.money = item.price;

        // Good ids above 10000 are bought as heroes, with no count sent; lower ids are bought as
        // items with the requested number.
        if (item.goodId > 10000)
        {
            var msg2 = new ShopHero_Req();
            // The record is stored before Write, so it is already in place when the reply arrives.
            seqData[msg2.seq] = shopSeq;
            msg2.id = item.id;  
            Debugger.Log("Buy hero id is {0}", msg2.id);
            SocketClient.Instance.Write(msg2);
        }
        else
        {
            var msg = new ShopMsg_Req();
            seqData[msg.seq] = shopSeq;
            msg.id = item.id;
            msg.num = num;

            Debugger.Log("Buy item id is {0}, num is {1}", msg.id, msg.num);
            SocketClient.Instance.Write(msg);
        }
    }
}
