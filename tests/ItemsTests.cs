using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ItemsTests
{
    /// <summary>
    /// Runs the HUD command as a press would, gives the screen three frames to build, and returns
    /// the first live component of type T, or null if none was made.
    /// </summary>
    static T Open<T>(string cmd) where T : Component
    {
        FrameWork.Instance.hudModel.cmds[cmd].handle(true);
        EngineHost.RunFrames(3);
        return Object.FindObjectOfType<T>();
    }

    static void Click(Component ui, string path)
    {
        // DontRequireReceiver keeps a path whose object has no OnClick handler from raising an
        // error; two frames follow so the screen can react.
        ui.transform.Find(path).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        EngineHost.RunFrames(2);
    }

    static ItemBar Cell(ItemSystemUI ui, int uid)
    {
        // Searches only the cells now in the table, so it finds items on the shown tab alone; it
        // returns null when no cell has that uid.
        return System.Array.Find(ui.tableNode.GetComponentsInChildren<ItemBar>(), b => b.uid == uid);
    }

    static void Until(System.Func<bool> done)
    {
        // Fails after 150 frames, with the whole log as the message.
        Assert.True(EngineHost.RunUntil(done, 150), Game.Log.ToString());
    }

    static string Warning()
    {
        MessageBox box = Object.FindObjectOfType<MessageBox>();
        if (box == null) return null;
        string text = box.Text;
        // The box is destroyed at once, so a later call sees only a newer box and never this one
        // again.
        Object.DestroyImmediate(box.gameObject);
        return text;
    }

    static Dictionary<int, ItemBase> Bag()
    {
        // Keyed by item uid, as every test here indexes it.
        return ItemManager.Instance.GetItemData().items;
    }

    [Fact]
    public void BackpackShowsThePackageByTabAndOpensTheTipOfACell()
    {
        Game.Login();
        ItemSystemUI ui = Open<ItemSystemUI>("ShowBackpack");
        // The first cell of the opening tab is the known account's sword, and the whole package
        // fits on one page.
        Assert.Contains("青铜剑", ui.transform.Find("Table/item1").GetComponent<ItemBar>().itemname.text);
        Assert.Equal("1/1", ui.pageLable.text);
        Click(ui, "Tabs/Tab5");
        ItemBar chip = Cell(ui, 6);
        // Tab5 lists fragments; uid 6 is a stack of 10, and clicking it opens the synthesis tip
        // rather than the plain item tip.
        Assert.Equal("10", chip.num.text);
        chip.SendMessage("OnClick");
        EngineHost.RunFrames(3);
        Assert.NotNull(Object.FindObjectOfType<SynthesisTips>());
    }

    [Fact]
    public void ATipForAllHeroesOpenedTwiceLeavesTheRosterWhole()
    {
        Game.Login();
        int heroes = ActorManager.Instance.playerList.Count;
        ItemSystemUI ui = Open<ItemSystemUI>("ShowBackpack");
        Click(ui, "Tabs/Tab4");
        Cell(ui, 2).SendMessage("OnClick");
        EngineHost.RunFrames(3);
        Assert.NotNull(Object.FindObjectOfType<ItemAllInfoTip>());
        // A second click on the same cell opens the all-heroes tip again; the hero roster must
        // keep its count afterwards.
        Cell(ui, 2).SendMessage("OnClick");
        EngineHost.RunFrames(3);
        Assert.Equal(heroes, ActorManager.Instance.playerList.Count);
    }

    [Fact]
    public void UseItemFromTheConsoleSpendsTheStackOnTheHero()
    {
        Game.Login();
        PlayerData hero = ActorManager.Instance.GetPlayer(1);
        int exercise = hero.exercise;
        LoginScene.Type("UseItem 2 2 1");
        Game.WaitFor("useItem uid:2,num:2");
        // The awaited log line carries uid 2 and count 2; the stack is left at 3 and hero 1's
        // exercise rises by 100.
        Assert.Equal(3, Bag()[2].num);
        Assert.Equal(exercise + 100, hero.exercise);
    }

    [Fact]
    public void SellOneStackFromItsTipAndBatchSellTickedCells()
    {
        Game.Login();
        ItemSystemUI ui = Open<ItemSystemUI>("ShowBackpack");
        Click(ui, "Tabs/Tab4");
        ui.tableNode.GetComponentsInChildren<ItemBar>().First(b => b.uid == 11).SendMessage("OnClick");
        EngineHost.RunFrames(3);
        ItemTips tip = Object.FindObjectOfType<ItemTips>();
        // OnAddNum raises the count to sell before OnSold sends it, and the whole uid 11 stack
        // leaves the bag.
        tip.SendMessage("OnAddNum");
        tip.SendMessage("OnSold");
        Game.WaitFor("soldItem uid:");
        EngineHost.RunFrames(3);
        Assert.False(Bag().ContainsKey(tip.item.uId));

        Click(ui, "Tabs/Tab0");
        // Tab6 is pressed twice around ticking cell 4; after the second press uid 4 leaves the
        // bag, and the coins from both sales reach 5140, with 400 frames allowed.
        Click(ui, "Tabs/Tab6");
        Cell(ui, 4).SendMessage("OnClick");
        Click(ui, "Tabs/Tab6");
        Until(() => !Bag().ContainsKey(4));
        Assert.True(EngineHost.RunUntil(() => ActorManager.Instance.Coin == 5140, 400), Game.Log.ToString());
    }

    [Fact]
    public void StrengthenRaisesTheLevelAndSpendsAStone()
    {
        Game.Login();
        StrongItem ui = Open<StrongItem>("ShowStrong");
        // Picks uid 1, the sword, and confirms it in the equipment window. One strengthen brings
        // it to level 1, takes stone uid 3 down to 2 and leaves 4990 coins.
        ui.SendMessage("OnClickGoods", 1);
        ui.windowsJs.ClickEquipt();
        ui.SendMessage("OnStrengthen");
        EquipmentItemWrap sword = EquipmentData.Data.equipmentMap[1];
        Until(() => sword.strongLevel == 1);
        Assert.Equal("+1", ui.level.text);
        Assert.Equal(2, Bag()[3].num);
        Assert.Equal(4990, ActorManager.Instance.Coin);
    }

    [Fact]
    public void StrengthenAtTheTopLevelShowsFullAndIsRefused()
    {
        Game.Login();
        StrongItem ui = Open<StrongItem>("ShowStrong");
        ui.SendMessage("OnClickGoods", 13);
        ui.windowsJs.ClickEquipt();
        // Uid 13 stands at level 20, so the label shows the top-level text; the request is then
        // refused with a warning, and no stone is spent.
        Assert.Equal("满级", ui.level.text);
        ui.SendMessage("OnStrengthen");
        Until(() => Warning() == "操作失败");
        Assert.Equal(20, EquipmentData.Data.equipmentMap[13].strongLevel);
        Assert.Equal(3, Bag()[3].num);
    }

    [Fact]
    public void RerollKeepsTheLockedStatAndRefusesWhenAllAreLocked()
    {
        Game.Login();
        SuccinctItem ui = Open<SuccinctItem>("ShowSuccinct");
        ui.SendMessage("OnClickGoods", 1);
        ui.windowsJs.ClickEquipt();
        EquipmentItemWrap sword = EquipmentData.Data.equipmentMap[1];
        ui.SendMessage("OnLock", 0);
        ui.SendMessage("OnLock", 1);
        ui.SendMessage("OnSuccinct");
        // Both stat slots locked leave nothing to reroll, so the warning is there at once, before
        // any frame runs.
        Assert.Equal("没有要洗练的属性", Warning());

        ui.SendMessage("OnLock", 1);
        ui.SendMessage("OnSuccinct");
        // With slot 1 unlocked the reroll goes through: uid 9 falls to 4 and uid 10 to 1, while
        // locked slot 0 keeps its value of 10.
        Until(() => Bag()[9].num == 4);
        Assert.Equal(10f, sword.extras[0].value);
        Assert.Equal(1, Bag()[10].num);

        // an extra whose type the equipment's addition table lacks gets no range, and the reroll is paid
        EquipmentItemWrap made = ItemManager.Instance.InitEquiptmentInfo(new EquiptItem_Resp { goodId = 1001, extras = new[] { new AdProperty { type = 3, value = 1 } } });
        // InitEquiptmentInfo builds the wrap from a reply object locally, with no request.
        Assert.Equal(0f, made.extraMaxs[0].value);
        AdditionProperty table = EquipmentData.Data.additionProperty[sword.additionId];
        AdditionPV[] rows = table.additionPVs;
        // Type 1 rows are blanked in the shared table so the next reroll finds no range for them;
        // the finally puts the rows back for later tests.
        table.additionPVs = rows.Select(a => a != null && a.type == 1 ? null : a).ToArray();
        try
        {
            ui.SendMessage("OnSuccinct");
            Until(() => Bag()[9].num == 3);
        }
        finally { table.additionPVs = rows; }
        // The rerolled second extra found no range, so its max is 0.
        Assert.Equal(0f, sword.extraMaxs[1].value);
    }

    [Fact]
    public void RefineSpendsTheChipsAndAChipChangeStartsTheCooldown()
    {
        Game.Login();
        RefiningItem ui = Open<RefiningItem>("ShowRefining");
        // opened again, as the HUD's item clicked again does: one click still sends one request
        Assert.Same(ui, Open<RefiningItem>("ShowRefining"));
        ui.SendMessage("OnClickGoods", 1);
        ui.windowsJs.ClickEquipt();
        EquipmentItemWrap sword = EquipmentData.Data.equipmentMap[1];
        ui.SendMessage("OnRefining");
        Until(() => sword.flagments[0].lv == 1);
        // One refine lifts the first fragment slot to level 1 and leaves the chip stacks uid 6 and
        // uid 7 at 8 and 1.
        Assert.Equal(new[] { 8, 1 }, new[] { Bag()[6].num, Bag()[7].num });

        ui.SendMessage("OnChange");
        // The first change starts the cooldown; a second one during it opens the cost prompt
        // instead.
        Until(() => RefiningSys.Instance.lTime > 0);
        ui.SendMessage("OnChange");
        EngineHost.RunFrames(3);
        Assert.NotNull(Object.FindObjectOfType<CostTips>());
    }

    [Fact]
    public void SocketsOpenAHoleInlayAGemAndTakeOneOff()
    {
        Game.Login();
        MosaicItem ui = Open<MosaicItem>("ShowMosaic");
        ui.SendMessage("OnClickGoods", 1);
        ui.windowsJs.ClickEquipt();
        EquipmentItemWrap sword = EquipmentData.Data.equipmentMap[1];
        ui.SendMessage("OnClickHole", 1);
        ui.stoneTipJs.SendMessage("OnClickOpen");
        // Opening hole 1 brings the hole count to 2 and takes punch stone uid 8 down to 4.
        Until(() => sword.hole == 2);
        Assert.Equal(4, Bag()[8].num);
        ui.SendMessage("OnClickHole", 2);
        // Hole 2 needs a stone the bag lacks, so the warning is there at once.
        Assert.Equal("缺少高级打孔石", Warning());

        ui.SendMessage("OnClickStone", 12);
        ui.SendMessage("OnMosaic");
        // Gem uid 12 goes into hole 1 and leaves the bag.
        Until(() => sword.stones[1] != null);
        Assert.False(Bag().ContainsKey(12));

        ui.SendMessage("OnClickHole", 0);
        ui.SendMessage("OnMosaic");
        // Picking the filled hole 0 and pressing mosaic takes its gem off, spending one uid 8
        // (down to 3). The gem comes back as goodId 5001 under a new uid above 1000.
        Until(() => sword.stones[0] == null);
        Assert.Equal(3, Bag()[8].num);
        Assert.Contains(Bag().Values, i => i.goodId == 5001 && i.uId > 1000);
    }

    [Fact]
    public void GemMergeTakesThreeGemsAndRefusesAProtectionCharmYouLack()
    {
        Game.Login();
        MergeGemPanel ui = Open<MergeGemPanel>("ShowGemStonePanel");
        ui.OnClickGemStone(5);
        ui.SendMessage("OnUpBtnClick", null);
        ui.SendMessage("OnSureBtnClick", null);
        ui.protectCheck.isChecked = true;
        ui.SendMessage("OnUseProtect");
        ui.SendMessage("MergeButtonClick", null);
        // With the protection charm ticked and none in the bag, the merge is refused at once with
        // a warning.
        Assert.Equal("您的宝石保护符不足,请前往商城购买", Warning());

        ui.protectCheck.isChecked = false;
        ui.SendMessage("OnUseProtect");
        ui.SendMessage("MergeButtonClick", null);
        // Unticked, the merge goes through: uid 5 falls to 1, one success and no failure are
        // reported, and a goodId 5002 gem appears.
        Until(() => Bag()[5].num == 1);
        Assert.Equal("本次宝石合成成功1次, 失败0次", Warning());
        Until(() => System.Linq.Enumerable.Any(Bag().Values, i => i.goodId == 5002));
    }

    [Fact]
    public void BreakDownRemovesThePickedEquipment()
    {
        Game.Login();
        DecompositionItem ui = Open<DecompositionItem>("ShowDecomposition");
        ui.cbox.isChecked = false;
        ui.Decomposite();
        // With the box unticked and nothing picked, the break-down is refused by a warning.
        Assert.Equal("请先选择要分解的装备", Warning());
        ui.OnClickGoods(4);
        ui.Decomposite();
        // Picking uid 4 removes only that item, since uid 1 stays, and yields goodId 4001 items
        // totalling 4.
        Until(() => !Bag().ContainsKey(4));
        Assert.True(Bag().ContainsKey(1));
        Assert.Equal(4, System.Linq.Enumerable.Sum(Bag().Values, i => i.goodId == 4001 ? i.num : 0));
    }

    [Fact]
    public void DropPushAddsCurrencyItemsAndGearAndOpensTheDropWindow()
    {
        Game.Login();
        Drop_Resp drop = new Drop_Resp();
        drop.coin_type = new[] { 1 };
        // coin_num carries the new total, not an increment: Gold + 50 is sent and Gold ends just
        // 50 higher.
        drop.coin_num = new[] { ActorManager.Instance.Gold + 50 };
        drop.itemRsp = new[] { new ItemDrop { uId = 50, goodId = 4001, num = 2, isBind = true } };
        drop.equipRsp = new[] { new EquiptItem_Resp { uId = 51, goodId = 1002 } };
        int gold = ActorManager.Instance.Gold;
        // The push goes straight into the client's dispatch, with no server round trip.
        SocketClient.Instance.dispatch.DispatchMsg(drop.cmd, drop);
        EngineHost.RunFrames(3);
        Assert.Equal(gold + 50, ActorManager.Instance.Gold);
        Assert.Equal(2, Bag()[50].num);
        Assert.Equal(1002, Bag()[51].goodId);
        Assert.NotNull(Object.FindObjectOfType<DropSystemUI>());
    }

    [Fact]
    public void FragmentsCombineAndSplitInFivesAndFirstLevelOnesDoNotSplit()
    {
        Game.Login();
        ItemSystemUI ui = Open<ItemSystemUI>("ShowBackpack");
        Click(ui, "Tabs/Tab5");
        Cell(ui, 6).SendMessage("OnClick");
        EngineHost.RunFrames(3);
        SynthesisTips tip = Object.FindObjectOfType<SynthesisTips>();
        tip.OnDecompose();
        // Uid 6 is first-level, so splitting it is refused; then 7 is refused as not a multiple of
        // 5.
        Assert.Equal("1级碎片不能分解！", Warning());
        tip.lbnum.text = "7";
        tip.OnSynthesis();
        Assert.Equal("输入数量须为5的倍数", Warning());
        // 10 first-level pieces make 2 of the next level; uid 6 is used up, and goodId 6002 totals
        // 4 across the bag.
        tip.lbnum.text = "10";
        tip.OnSynthesis();
        Game.WaitFor("useItem uid:6,num:10");
        Assert.False(Bag().ContainsKey(6));
        Assert.Equal(4, System.Linq.Enumerable.Sum(Bag().Values, i => i.goodId == 6002 ? i.num : 0));
        // a second-level one splits into five of the first
        Cell(ui, 7).SendMessage("OnClick");
        EngineHost.RunFrames(3);
        tip = Object.FindObjectOfType<SynthesisTips>();
        tip.lbnum.text = "1";
        // Splitting one piece of uid 7 leaves 1 in that stack and makes five first-level pieces,
        // so goodId 6001 totals 5 with uid 6 gone.
        tip.OnDecompose();
        Game.WaitFor("useItem uid:7,num:1");
        Assert.Equal(1, Bag()[7].num);
        Assert.Equal(5, System.Linq.Enumerable.Sum(Bag().Values, i => i.goodId == 6001 ? i.num : 0));
    }
}
