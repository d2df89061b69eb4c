/*
 * Drives the hero screens end to end: each test logs in with Game.Login, opens a panel through a
 * HUD command, presses its buttons by sending OnClick, and runs engine frames until the replies
 * have changed the roster, gold, gear, skills or formation. The helpers keep a fixed rhythm: every
 * show or click is followed by three frames, so the Start calls and the replies it triggers get to
 * run. Until waits on a condition with a frame limit. Results are read straight from ActorManager,
 * ItemManager and the other singletons, not only from labels.
 */
using System;
using UnityEngine;
using Xunit;

public class HeroTests
{
    static T Show<T>(string cmd) where T : UIBase
    {
        // The command's handle, called with true, is expected to return the panel it opened; if it
        // returns another type the cast throws.
        T ui = (T)FrameWork.Instance.hudModel.cmds[cmd].handle(true);
        EngineHost.RunFrames(3);
        return ui;
    }

    static void Click(GameObject go)
    {
        // DontRequireReceiver lets a click on an object with no OnClick handler pass without an
        // error message, so a wrong path shows up only in a later assertion.
        go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        EngineHost.RunFrames(3);
    }

    static void Click(Component ui, string path)
    {
        Click(ui.transform.Find(path).gameObject);
    }

    static void Until(Func<bool> done)
    {
        // RunUntil makes each frame last at least 1/30 s, so 300 frames allow about ten seconds of
        // real time; on timeout the game log becomes the failure message. The three extra frames
        // let panels catch up with the change that ended the wait.
        Assert.True(EngineHost.RunUntil(done, 300), Game.Log.ToString());
        EngineHost.RunFrames(3);
    }

    static PlayerData Hero(int id)
    {
        return ActorManager.Instance.GetPlayer(id);
    }

    [Fact]
    public void GoldAndExpComeFromTheServerAndTheMainPlayerLevelsUp()
    {
        Game.Login();
        ActorManager actors = ActorManager.Instance;
        // The fixed account starts with two heroes, and playerList keeps them in this order.
        Assert.Equal(new[] { "桃园客", "校尉" }, actors.playerList.ConvertAll(p => p.actorName).ToArray());
        LoginScene.Type("ReqGold");
        Game.WaitFor("you have gold: 100");
        Assert.Equal(100, actors.Gold);
        int fc = FightingCapacity.Instance.curFCNum;

        // Shows experience as current/needed, here 120 of 500, before any is added.
        Assert.Equal("120/500", Show<PropertyItem>("ShowProperty").exp.text);
        actors.ReqAddExp(1);
        // Adding one point is expected to carry the main player up to level 51 with 12770
        // experience left over, which means the reply brings a new total rather than a plus-one.
        Until(() => actors.GetMainPlayer().level == 51);
        Assert.Equal(12770, actors.GetMainPlayer().exp);
        UpgradeUI upgrade = GameObject.Find("UpgradeUI(Clone)").GetComponent<UpgradeUI>();
        Assert.Contains("51", upgrade.lblLevel.text);
        Assert.Equal("开放新功能\n", upgrade.lblLeft.text);
        Assert.True(FightingCapacity.Instance.curFCNum > fc);
        Assert.NotNull(FightingCapacity.Instance.fcItem);
        LoginScene.Type("ShowPlayers");
        Assert.Contains("name: 桃园客, level: 51", Game.Log.ToString());
    }

    [Fact]
    public void TavernListsCandidatesHiresAndDismissesAHero()
    {
        Game.Login();
        HeroSystemUI ui = Show<HeroSystemUI>("ShowHero");
        Assert.Contains("赵云", ui.herolist[0].name.text);
        // With no refresh waiting, the countdown label reads all zeros.
        Assert.Equal("00:00:00", ui.lbtime.text);
        Click(ui, "Tavern/Free");
        LoginScene.Type("click Both/Ok");
        // A free refresh swaps the first candidate and starts a timer, so the label must show just
        // under one hour.
        Until(() => ui.herolist[0].name.text.Contains("黄忠"));
        Until(() => ui.lbtime.text.StartsWith("00:59:"));
        Click(ui, "Tavern/Manual");
        LoginScene.Type("click CostTips(Clone)/Ok");
        Until(() => ui.herolist[0].name.text.Contains("赵云"));
        // A paid refresh costs 10 gold, taking the 100 of a fresh login to 90. The timer from the
        // free refresh must keep running.
        Until(() => ActorManager.Instance.Gold == 90);
        Assert.StartsWith("00:59:", ui.lbtime.text);

        Click(ui, "Tavern/Hero1/Apply");
        Until(() => ActorManager.Instance.playerList.Count == 3);
        Assert.Equal("典韦", Hero(3).actorName);
        // A hired candidate's slot is cleared to hero id 0; the refused-hire test below expects id
        // 2 in the same slot.
        Assert.Equal(0, ui.herolist[1].heroid);

        Click(ui, "Tab1");
        // heroNode[2] holds the row of the newly hired third hero, whose Fire button dismisses it
        // after confirmation.
        Click(ui.heroNode[2].GetChild(0).Find("Fire").gameObject);
        LoginScene.Type("click Both/Ok");
        Until(() => ActorManager.Instance.playerList.Count == 2);
    }

    [Fact]
    public void EquipAndTakeOffGearOnTheMainPlayer()
    {
        Game.Login();
        PropertyItem ui = Show<PropertyItem>("ShowProperty");
        PlayerData main = ActorManager.Instance.GetMainPlayer();
        ui.OnClickGoods(1);
        EngineHost.RunFrames(3);
        Click(FrontWindowsEquipt.Instance, "Equip");
        // Equipments is indexed by slot, so the test searches for the piece with uId 1 instead of
        // assuming its slot.
        Until(() => Array.Exists(main.equipments, e => e != null && e.uId == 1));
        int slot = Array.FindIndex(main.equipments, e => e != null && e.uId == 1);

        // TackOff takes a one-based slot number, hence slot + 1 for the zero-based array index.
        ui.TackOff(slot + 1);
        EngineHost.RunFrames(3);
        Click(FrontWindowsEquipt.Instance, "Equip");
        Until(() => main.equipments[slot] == null);
    }

    [Fact]
    public void AnEquipTheServerRefusesLeavesTheGearInTheBag()
    {
        Game.Login();
        PropertyItem ui = Show<PropertyItem>("ShowProperty");
        ui.OnClickGoods(1);
        EngineHost.RunFrames(3);
        // The click is sent without running frames, so the equip request is still pending when the
        // refusal below is dispatched.
        FrontWindowsEquipt.Instance.transform.Find("Equip").gameObject.SendMessage("OnClick");
        // the server says no before its usual answer comes in
        Equipt_Resp no = new Equipt_Resp { seq = Assert.Single(EquipmentData.Data.propertyDataMap.Keys), errno = 1 };
        SocketClient.Instance.dispatch.DispatchMsg(no.cmd, no);
        EngineHost.RunFrames(3);
        // After the refusal the item stays in the bag under uId 1 and is not marked as equipped.
        Assert.True(ItemManager.Instance.GetItemData().items.ContainsKey(1));
        Assert.False(EquipmentData.Data.equiptedMap.ContainsKey(1));
    }

    [Fact]
    public void EquipASkillThenTakeOffItsBook()
    {
        Game.Login();
        SkillPanel ui = Show<SkillPanel>("ShowSkillPanel");
        ui.SendMessage("ClickSkillBar", 0);
        EngineHost.RunFrames(3);
        Click(ui.skillItem.fw, "Equip");
        PlayerData main = ActorManager.Instance.GetMainPlayer();
        // Skill 101 is the one behind the first skill bar; equipping it puts it in activeSkills.
        Until(() => Array.IndexOf(main.activeSkills, 101) >= 0);

        Click(ui, "Tabs/Tab2");
        ui.SendMessage("ClickIcon", 0);
        EngineHost.RunFrames(3);
        Click(ui.practiceItem.fwc, "Forget");
        Until(() => !main.skills.Contains(101));
        // Forgetting the book also empties the first book slot and the first active-skill slot,
        // not just the skills list.
        Assert.Equal(0, main.equiptBooks[0]);
        Assert.Equal(0, main.activeSkills[0]);
    }

    [Fact]
    public void PlaceHeroesStudyAndUpgradeTheFormation()
    {
        Game.Login();
        UIBattleFormation ui = Show<UIBattleFormation>("ShowFormation");
        // The formation panel is expected to load exactly two non-null sound clips.
        Assert.Equal(2, Array.FindAll(ui.audioClip, c => c != null).Length);
        Click(ui, "Tabs/Tab1");
        Click(Array.Find(ui.posItems, p => p.attachid == 2).msgButton.gameObject);
        Click(ui, "Fight/Btn");
        // Removing hero 2 from its slot and pressing Fight sends pos -1 for that hero; the log
        // line checks what the game printed for it.
        Until(() => Hero(2).pos == -1);
        Assert.Contains("校尉 Pos:-1", Game.Log.ToString());

        Click(ui, "Upgrade/Btn");
        // An upgrade moves the formation to id 2 and leaves 5 remnants in the bag.
        Until(() => ActorManager.Instance.curFromationid == 2);
        Assert.Equal(5, ItemManager.Instance.GetRemnants());
    }

    [Fact]
    public void AHeroTakenOffBeforeItsModelLoadsLeavesTheSlotEmptyAndShowsWhenPlacedAgain()
    {
        Game.Login();
        UIBattleFormation ui = Show<UIBattleFormation>("ShowFormation");
        // Sent without frames, so hero models the tab starts to load are still loading when the
        // slot is clicked.
        ui.transform.Find("Tabs/Tab1").gameObject.SendMessage("OnClick");
        PosItem slot = Array.Find(ui.posItems, p => p.attachid == 2);
        Click(slot.msgButton.gameObject); // taken off while its model still loads
        Assert.Null(slot.role);

        // The sort button with data 2 puts hero 2 back; its model must then appear, and cachPlayer
        // must hold that model name only once.
        Click(Array.Find(ui.tabNode.GetComponentsInChildren<UIButtonIntProxy>(), b => b.functionName == "OnSortItemClick" && b.data == 2).gameObject);
        Assert.NotNull(Array.Find(ui.posItems, p => p.attachid == 2).role);
        Assert.Single(ui.cachPlayer.Values, "hero_xiaowei");
    }

    [Fact]
    public void PracticeStartsWithAStatusIconAndStops()
    {
        Game.Login();
        PracticePanel panel = Show<PracticePanel>("ShowPractice");
        Click(panel, "Places/P0");
        PracticeSysPanel ui = PracticeDataManger.Instance.practiceSysUI;
        Click(ui, "Before/Practice");
        Assert.Equal("请先选择修炼的角色", UnityEngine.Object.FindObjectOfType<MessageBox>().Text);
        Click(ui.GetComponentsInChildren<ActorItem>()[0].gameObject);
        Click(ui, "Before/Practice");
        Until(() => PracticeDataManger.Instance.pLTime > 0);
        // Starting practice is expected to set the actor speed to 0.25.
        Assert.Equal(0.25f, ActorManager.Instance.speed);
        Hero(1).exercise = 0;
        // Setting the remaining time to 301 with exercise at 0 is expected to produce exactly 300
        // exercise on the next update, with status 1 and one status icon shown.
        PracticeDataManger.Instance.pLTime = 301;
        Until(() => Hero(1).exercise == 300);
        Assert.Equal(1, Hero(1).status);
        Assert.Single(StatusIconPanel.instance.icons);

        Click(ui, "After/Stop");
        Until(() => PracticeDataManger.Instance.pLTime == 0);
        Assert.Equal(0, Hero(1).status);
    }

    [Fact]
    public void GoldTrainingRunsAndStops()
    {
        Game.Login();
        ActorTrainingPanel ui = Show<ActorTrainingPanel>("ShowTrainingPanel");
        Click(ui.actorTable.transform.GetChild(1).gameObject);
        Click(ui.trainingTip, "Gold");
        Until(() => Hero(2).trainigTime > 0);
        // Gold training is shown with an eight-hour timer.
        Assert.Equal("08:00:00", ui.trainingTable.GetComponentInChildren<TrainingTableItem>().timeLbl.text);

        // Gold training costs 20 of the 100 gold.
        Until(() => ActorManager.Instance.Gold == 80);
        // Lets a little over two seconds of real time pass without running frames, so the stop
        // comes later than the start.
        System.Threading.Thread.Sleep(2100);

        Click(ui.trainingTable.GetComponentInChildren<TrainingTableItem>().stopButton.gameObject);
        Until(() => Hero(2).trainigTime == 0 && Hero(2).exp > 40);
        long exp = Hero(2).exp;
        // Hero 2's experience before training is taken as 40, so the message must end with the
        // gain above 40; for example 52 experience gives a gain of 12.
        Assert.EndsWith("共获得经验：" + (exp - 40), GameObject.Find("Messagebox(Clone)").GetComponent<MessageBox>().Text);
        Click(ui.actorTable.transform.GetChild(1).gameObject);
        Click(ui.trainingTip, "Gold");
        Until(() => Hero(2).trainigTime > 0);
        Click(ui.trainingTable.GetComponentInChildren<TrainingTableItem>().promotButton.gameObject);
        // Promoting finishes the whole eight hours at once, adding 8 * 3600 = 28800 experience for
        // 40 more gold, which leaves 40.
        Until(() => Hero(2).exp == exp + 8 * 3600);
        Assert.Equal(40, ActorManager.Instance.Gold);
    }

    [Fact]
    public void TrainingThatCostsMoreSilverThanHeldIsRefused()
    {
        Game.Login();
        ActorTrainingPanel ui = Show<ActorTrainingPanel>("ShowTrainingPanel");
        // Coin is set low enough that silver training cannot be paid; the message must be the
        // refusal and no timer may start.
        ActorManager.Instance.Coin = 50000;
        Click(ui.actorTable.transform.GetChild(1).gameObject);
        Click(ui.trainingTip, "Silver");
        Until(() => GameObject.Find("Messagebox(Clone)") != null);
        Assert.Equal("银币不足", GameObject.Find("Messagebox(Clone)").GetComponent<MessageBox>().Text);
        Assert.Equal(0, Hero(2).trainigTime);
    }

    [Fact]
    public void PotentialPillRaisesIntelligence()
    {
        Game.Login();
        ActorPromotionPanel ui = Show<ActorPromotionPanel>("ShowActorPromotionPanel");
        Click(ui.actorTable.transform.GetChild(1).gameObject);
        Click(ui, "Poten");
        Until(() => Hero(2).intelligence > 1f);
        // One pill adds 0.1, taking intelligence from 1 to 1.1, compared to three decimal places
        // to allow for float rounding.
        Assert.Equal(1.1f, Hero(2).intelligence, 3);
        Assert.Equal("0", ui.lblPotenPill.text);
        // the bag's one pill is spent: the next is refused
        Click(ui, "Poten");
        Until(() => GameObject.Find("Messagebox(Clone)") != null);
        Assert.Equal("物品不足", GameObject.Find("Messagebox(Clone)").GetComponent<MessageBox>().Text);
        Assert.Equal(1.1f, Hero(2).intelligence, 3);
        // The other pill button must raise practice above 3.
        Click(ui, "Quali");
        Until(() => Hero(2).practice > 3f);
    }

    [Fact]
    public void TavernRefusesAHireWithEightHeroes()
    {
        Game.Login();
        HeroSystemUI ui = Show<HeroSystemUI>("ShowHero");
        while (ActorManager.Instance.playerList.Count < 8)
            ActorManager.Instance.playerList.Add(new PlayerData { id = 10 + ActorManager.Instance.playerList.Count, pos = -1 });
        Click(ui, "Tavern/Hero1/Apply");
        // Thirty frames give time for any request and reply; the roster must stay at eight and the
        // candidate in slot 1 must keep hero id 2.
        EngineHost.RunFrames(30);
        Assert.Equal(8, ActorManager.Instance.playerList.Count);
        Assert.Equal(2, ui.herolist[1].heroid);
    }

    [Fact]
    public void FormationSlotRaisesItsStatByItsPercent()
    {
        Game.Login();
        PlayerData hero = Hero(2);
        hero.pos = -1;
        hero.InitData();
        int health = hero.maxHealth;
        hero.pos = 2;
        hero.InitData();
        // A hero placed at position 2 gains 3 percent health, truncated: 2000 becomes 2060 and
        // 1010 becomes 1040, since 30.3 is cut to 30.
        Assert.Equal(health + (int)(health * 0.03f), hero.maxHealth);
    }

    [Fact]
    public void PillsAreRefusedAtTheCapWithoutARequest()
    {
        Game.Login();
        ActorPromotionPanel ui = Show<ActorPromotionPanel>("ShowActorPromotionPanel");
        Click(ui.actorTable.transform.GetChild(1).gameObject);
        Hero(2).intelligence = ActorPromotion.maxPotenNum;
        Click(ui, "Poten");
        EngineHost.RunFrames(30);
        Assert.Equal("当前角色潜力已达最大值", GameObject.Find("Messagebox(Clone)").GetComponent<MessageBox>().Text);
        // The cap is checked before anything is sent, so no request is waiting in sequneceDic and
        // intelligence stays at the cap.
        Assert.Empty(ActorPromotion.Instance.sequneceDic);
        Assert.Equal(ActorPromotion.maxPotenNum, Hero(2).intelligence);
    }
}
