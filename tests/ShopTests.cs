/*
 * Exercises the shop, trade market, VIP and recharge screens after Game.Login. Screens are opened
 * by HUD command or by typed console commands and driven with SendMessage to their handlers.
 * Results are checked by polling currency labels, item counts and MessageBox texts. Warning reads
 * the current MessageBox and destroys it, so a later Warning call sees only a new box. Expected
 * amounts assume the balances the account has at login, such as 100 gold and 5000 Coin.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// Ignores what the command returns and finds the first live T in the scene after three frames;
    /// the result is null if none was created.
    /// </summary>
    static T Open<T>(string cmd) where T : Component
    {
        FrameWork.Instance.hudModel.cmds[cmd].handle(true);
        EngineHost.RunFrames(3);
        return Object.FindObjectOfType<T>();
    }

    /// <summary>
    /// Polls for 150 frames unless told otherwise; the game log becomes the failure message.
    /// </summary>
    static void Until(System.Func<bool> done, int frames = 150)
    {
        Assert.True(EngineHost.RunUntil(done, frames), Game.Log.ToString());
    }

    /// <summary>
    /// Destroying the box at once keeps a later FindObjectOfType from returning this stale box.
    /// </summary>
    static string Warning()
    {
        MessageBox box = Object.FindObjectOfType<MessageBox>();
        if (box == null) return null;
        string text = box.Text;
        Object.DestroyImmediate(box.gameObject);
        return text;
    }

    /// <summary>
    /// Returns the tip that the ShopUI holds two frames after OnClickBuy; it can be a tip left from
    /// an earlier buy.
    /// </summary>
    static ShopBuyTip Buy(ShopUI ui, int mallId)
    {
        ui.SendMessage("OnClickBuy", mallId);
        EngineHost.RunFrames(2);
        return ui.shopBuyTip;
    }

    /// <summary>
    /// Sums num over every stack of goodId, so split stacks count together; the result is 0 when
    /// none is held.
    /// </summary>
    static int Count(int goodId)
    {
        return ItemManager.Instance.GetItemData().items.Values.Where(i => i.goodId == goodId).Sum(i => i.num);
    }

    [Fact]
    public void ShopSellsItemsByCountPerCurrencyTabAndAHeroForGold()
    {
        Game.Login();
        ShopUI ui = Open<ShopUI>("ShowShopUI");
        // The default tab shows the 100 gold balance, and tab 2 shows the 5000 Coin balance.
        Assert.Equal("100", ui.lblCoin.text);
        ui.SendMessage("OnClickTabButton", 2);
        Assert.Equal("5000", ui.lblCoin.text);
        ShopBuyTip tip = Buy(ui, 4);
        LoginScene.Type("type ShopBuyTip(Clone)/Count 2");
        tip.SendMessage("OnBuyItems");
        // Two of mall 4 at 1000 each take the label from 5000 to 3000.
        Until(() => ui.lblCoin.text == "3000" && Count(3001) == 2);
        tip = Buy(ui, 5);
        tip.SendMessage("OnSubmit", "2");
        tip.SendMessage("OnBuyItems");
        // Two of mall 5 take it from 3000 to 2000. This counts entries rather than num, so good
        // 1001 must be held as four separate entries.
        Until(() => ui.lblCoin.text == "2000" && ItemManager.Instance.GetItemData().items.Values.Count(i => i.goodId == 1001) == 4);

        ui.SendMessage("OnClickTabButton", 1);
        Buy(ui, 8).SendMessage("OnBuyItems");
        // The hero costs the whole 100 gold on tab 1; a second buy of the same hero is refused.
        Until(() => ui.lblCoin.text == "0" && ActorManager.Instance.playerList.Any(p => p.actorName == "典韦"));
        Buy(ui, 8).SendMessage("OnBuyItems");
        Assert.Equal("已经存在该英雄", Warning());
    }

    [Fact]
    public void ShopBuysOneWhenTheTypedCountIsNegative()
    {
        Game.Login();
        ShopUI ui = Open<ShopUI>("ShowShopUI");
        ui.SendMessage("OnClickTabButton", 2);
        ShopBuyTip tip = Buy(ui, 4);
        LoginScene.Type("type ShopBuyTip(Clone)/Count -5");
        // A typed count of -5 is shown as 1 at 1000, and buying takes 5000 to 4000.
        Assert.Equal(new[] { "1", "1000 银币" }, new[] { tip.lblCount.text, tip.lblPrice.text });
        tip.SendMessage("OnBuyItems");
        Until(() => ui.lblCoin.text == "4000" && Count(3001) == 1);
    }

    [Fact]
    public void ShopRefusesTwoOfAHeroAndMoreThanYouCanPay()
    {
        Game.Login();
        ShopUI ui = Open<ShopUI>("ShowShopUI");
        ShopBuyTip tip = Buy(ui, 8);
        // A count of 2 for a hero is refused, and 99 of mall 1 is refused for lack of gold; gold
        // stays at 100.
        tip.SendMessage("OnSubmit", "2");
        tip.SendMessage("OnBuyItems");
        Assert.Equal("英雄只能购买一个", Warning());
        tip = Buy(ui, 1);
        tip.SendMessage("OnSubmit", "99");
        tip.SendMessage("OnBuyItems");
        Assert.Equal("金币不够", Warning());
        Assert.Equal(100, ActorManager.Instance.Gold);
    }

    [Fact]
    public void MarketListsATabInspectsGearAndBuysIt()
    {
        Game.Login();
        TradeCenterPanel ui = Open<TradeCenterPanel>("ShowTradeCenter");
        ui.OnTabButtonClick(1);
        Until(() => ui.tradeItems[0] != null && ui.tradeItems[0].itemName.text == "精钢剑");
        // The listing shows price 50 and level 5, and buying it takes gold from 100 to 50.
        Assert.Equal(new[] { "50", "5" }, new[] { ui.tradeItems[0].itemPrice.text, ui.tradeItems[0].itemLevel.text });
        TradeCenterManager.Instance.ShowCurrentItemInfo(1);
        Until(() => Object.FindObjectOfType<TradeItemTip>() != null);
        Object.FindObjectOfType<TradeItemTip>().SendMessage("BuyTradeItem", null);
        Until(() => Count(1009) == 1);
        Assert.Equal(50, ActorManager.Instance.Gold);

        ui.OnTabButtonClick(11);
        Until(() => ui.tradeItems[0] != null && ui.tradeItems[0].itemName.text == "强化石");
        // With 50 gold left, the item in slot 2 of tab 11 is refused.
        TradeCenterManager.Instance.ShowCurrentItemInfo(2);
        TradeCenterManager.Instance.RequestBuy();
        Assert.Equal("你的金币不足,请充值!", Warning());
    }

    [Fact]
    public void MarketListsGearAfterTheTaxNoticeAndSellsSilver()
    {
        Game.Login();
        TradeCenterPanel ui = Open<TradeCenterPanel>("ShowTradeCenter");
        TradeCenterManager.Instance.showEP = false;
        TradeCenterManager.Instance.ShowPlayerStallItemTip(4);
        EngineHost.RunFrames(2);
        SellEquipTip tip = Object.FindObjectOfType<SellEquipTip>();
        // Listing at 30 first shows the 500-fee notice. After OK, key 4 leaves the bag and Coin
        // goes from 5000 to 4500.
        tip.priceLable.text = "30";
        tip.SendMessage("SellButtonClick");
        EngineHost.RunFrames(2);
        MessageBox notice = Object.FindObjectOfType<MessageBox>();
        Assert.Equal("每卖出一个物品需要消耗500银币", notice.Text);
        notice.SendMessage("OnOk");
        Until(() => TradeCenterManager.Instance.playerSoldedList.Count == 1);
        Assert.False(ItemManager.Instance.GetItemData().items.ContainsKey(4));
        Assert.Equal(4500, ActorManager.Instance.Coin);

        SocialTests.Click(ui, "CoinTab");
        // The Coin tab lists 10000 at 10.00 each. Buying takes Coin from 4500 to 14500 and is
        // given 300 frames.
        Until(() => ui.tradeItems[0] != null && ui.tradeItems[0].itemNumber.text == "10000");
        TradeCenterManager.Instance.ShowCurrentItemInfo(3);
        TradeBuyOtherPanel buy = Object.FindObjectOfType<TradeBuyOtherPanel>();
        Assert.Equal("10.00", buy.singlePrice.text);
        buy.SendMessage("BuyBtnClick", null);
        Until(() => ActorManager.Instance.Coin == 14500, 300);

        SocialTests.Click(ui, "MyCoinTab");
        SocialTests.Click(ui, "GameCoin/Sell");
        SellCoinPanel coins = Object.FindObjectOfType<SellCoinPanel>();
        coins.priceLable.text = "20";
        // Selling 10000 at 20 also pays the 500 fee: 14500 - 10500 = 4000.
        coins.SendMessage("SureButtonClick");
        Until(() => TradeCenterManager.Instance.playerSoldedList.Count == 2);
        Assert.Equal(4000, ActorManager.Instance.Coin);
        SocialTests.Click(ui, "GameCoin/Sell");
        Object.FindObjectOfType<SellCoinPanel>().SendMessage("SureButtonClick");
        // With 4000 left, a second sale is refused.
        Assert.Equal("你的银币低于10000，不允许出售", Warning());
    }

    [Fact]
    public void VipRisesWithGoldAppliesItsPrivilegesAndGivesItsChestOnce()
    {
        Game.Login();
        LoginScene.Type("showVip");
        EngineHost.RunFrames(3);
        VipUI ui = Object.FindObjectOfType<VipUI>();
        Assert.Equal("VIP0", ui.lblVipLv.text);
        ui.SendMessage("OnLvUpClick");
        EngineHost.RunFrames(2);
        VipRechargeUI recharge = Object.FindObjectOfType<VipRechargeUI>();
        // The input defaults to 100. OK spends all 100 gold and reaches VIP1, which brings
        // dungeonLimit 6, a round CD of 9 and the collect button.
        Assert.Equal("100", recharge.lbinput.text);
        recharge.SendMessage("OnOK");
        Until(() => ui.lblVipLv.text == "VIP1");
        Assert.Equal(0, ActorManager.Instance.Gold);
        Assert.Equal(6, ActorManager.Instance.dungeonLimit);
        Assert.Equal(9, VipManager.Instance.GetRoundCD());
        Assert.True(ui.btnCollect.gameObject.activeSelf);

        ui.SendMessage("OnCollectClick");
        // The chest leaves 8 of good 4001 and 6 of good 3004. A second collect is refused, and
        // every poll of Until destroys whatever box exists.
        Until(() => VipManager.Instance.GetVipData().isChest);
        Assert.Equal(new[] { 8, 6 }, new[] { Count(4001), Count(3004) });
        ui.SendMessage("OnCollectClick");
        Until(() => Warning() == "操作失败");
    }

    [Fact]
    public void VipRechargeBeyondYourGoldOpensThePayScreenWhichPaysNothing()
    {
        Game.Login();
        LoginScene.Type("showVip");
        EngineHost.RunFrames(3);
        Object.FindObjectOfType<VipUI>().SendMessage("OnLvUpClick");
        EngineHost.RunFrames(2);
        VipRechargeUI recharge = Object.FindObjectOfType<VipRechargeUI>();
        // OnAdd raises the amount past the gold held, so OK opens the pay tips. Confirming there
        // only logs, and gold and VIP level stay unchanged.
        recharge.SendMessage("OnAdd");
        recharge.SendMessage("OnOK");
        EngineHost.RunFrames(2);
        Object.FindObjectOfType<VipPayTips>().SendMessage("OnOk");
        EngineHost.RunFrames(30);
        Assert.Contains("ShowApplyPayUI opened; no payment is made here.", Game.Log.ToString());
        Assert.Equal(100, ActorManager.Instance.Gold);
        Assert.Equal(0, VipManager.Instance.GetViplv());
    }

    [Fact]
    public void RechargeRewardsAreClaimedOnlyAfterThePayCallbackReportsAPayment()
    {
        Game.Login();
        ChargeCollectSystem.Instance.ShowEnterButton();
        EngineHost.RunFrames(2);
        Object.FindObjectOfType<BeginActivityButton>().SendMessage("OnBtnClick");
        EngineHost.RunFrames(3);
        ChargePanel ui = Object.FindObjectOfType<ChargePanel>();
        // The first-charge button only opens the pay UI, so firstcharge stays 0 and collecting is
        // refused.
        ui.transform.Find("FirstCharge/Btn").SendMessage("OnClick");
        EngineHost.RunFrames(30);
        Assert.Contains("ShowApplyPayUI opened; no payment is made here.", Game.Log.ToString());
        Assert.Equal(new[] { 100, 0 }, new[] { ActorManager.Instance.Gold, ui.chargeData.firstcharge });
        ui.SendMessage("OnCollect");
        Until(() => Warning() == "操作失败");

        // The pay callback is sent to the object tagged World with "60". Gold goes from 100 to 160
        // and both flags reach 1.
        GameObject.FindWithTag("World").SendMessage("OnPayGameServiceSuccess", "60");
        Until(() => ui.chargeData.firstcharge == 1 && ui.chargeData.chargereward == 1);
        Assert.Equal(160, ActorManager.Instance.Gold);
        // Collecting both rewards takes both flags to 2 and shows bflag0.
        ui.SendMessage("OnCollect");
        ui.SendMessage("OnEquipMentCollect");
        Until(() => ui.chargeData.firstcharge == 2 && ui.chargeData.chargereward == 2);
        Assert.True(ui.bflag0.activeSelf);
    }
}
