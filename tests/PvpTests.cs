/*
 * Exercises the client's PvP features end to end: arena, honour ranking, nation war, escort and
 * robbery, and the monster tower. Each test logs in or boots, presses buttons by sending "OnClick"
 * along transform paths, injects server messages through the socket dispatcher, and polls game
 * state with Until while the engine steps. Every check reads shared singletons such as
 * ActorManager, RecordCombat and the feature managers, so a step relies on the state the steps
 * before it left. A reply listener has to be added before the action that triggers the reply.
 */
using System;
using System.Threading;
using UnityEngine;
using Xunit;

public class PvpTests
{
    static T Find<T>() where T : UnityEngine.Object
    {
        // Tests call this again after a fight instead of keeping the old reference, because the
        // window they read may have been recreated by then; it returns null while no such object
        // exists.
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    static void Click(Component ui, string path)
    {
        // A missing path makes Find return null and the test fails here. DontRequireReceiver means
        // a target with no OnClick handler does nothing, and the failure then shows up in the next
        // Until.
        ui.transform.Find(path).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }

    static void Push(CmdResponse push)
    {
        SocketClient.Instance.dispatch.DispatchMsg(push.cmd, push);
    }

    /// <summary>
    /// Runs frames until done, giving the server stand-in real time to answer between them.
    /// </summary>
    static void Until(Func<bool> done)
    {
        // Gives up after 2000 steps, which with the 5 ms sleep is at least ten seconds. done is
        // tested before each step, so a condition that already holds costs no frame.
        for (int i = 0; i < 2000 && !done(); i++)
        {
            EngineHost.Step();
            Thread.Sleep(5);
        }
        // Re-evaluates done once more; on failure the message is the game log, which Login also
        // routes stderr into.
        Assert.True(done(), Game.Log.ToString());
    }

    static void Login()
    {
        Game.Login();
        // Anything written to stderr from here on ends up in the log that failing assertions
        // print.
        Console.SetError(Game.Log);
        FileServer.StartAtProxy();
    }

    /// <summary>
    /// The fight the challenge started, as the start plays it: FightingZone replays the server's
    /// rounds, showing their damage over the fighters (the last round's 500), and shows the result,
    /// whose OK goes back to the regional map.
    /// </summary>
    static void FightAndBack()
    {
        // "-500" is the last round's damage, so once it shows, the replay has reached its end and
        // Fight only has to wait for the result.
        Until(() => Array.Exists(UnityEngine.Object.FindObjectsOfType<BloodNum>(), b => b.number.text == "-500"));
        WorldTests.Fight();
        WorldTests.Back("RegionalMap");
    }

    static MessageBox Box(string text)
    {
        // Returns null when no box contains text, so Box can sit in an Until predicate; used as a
        // Click target, a null throws.
        return Array.Find(UnityEngine.Object.FindObjectsOfType<MessageBox>(), b => b.Text.Contains(text));
    }

    static string Rival()
    {
        // Null unless exactly one right-side actor is recorded, so "Rival() == name" means a
        // one-on-one fight against that name has been set up.
        return RecordCombat.Instance.rightRecordActor.Count == 1 ? RecordCombat.Instance.rightRecordActor[0].actorName : null;
    }

    [Fact]
    public void ArenaOpensOnTheBeginPushEntersBuysABuffChallengesAndEnds()
    {
        Login();
        // The begin push opens the arena, which the arena button and the entry window depend on.
        Push(new ArenaBegin_Resp());
        Click(Find<ArenaButton>(), "Button");
        Click(Find<EnterArenaUI>(), "Enter");
        Until(() => Find<ArenaUI>() != null && Find<ArenaUI>().mineScore.text == "120");
        ArenaUI ui = Find<ArenaUI>();
        // The starting energy is 50 of 100; buff B0 below costs 25 of it, leaving 25/100.
        Assert.Equal("50/100", ui.arrogance.text);
        Click(ui, "Bufs/B0");
        Until(() => ui.arrogance.text == "25/100");
        bool confirmed = false;
        // The listener is registered before the challenge so that the confirm sent after the fight
        // is not missed.
        SocketClient.Instance.AddListener(new ArenaConfrim_Resp(), m => confirmed = true);
        Click(ui, "Players/P0");
        Until(() => Rival() == "关羽");
        // back from the fight, the arena opens again and confirms it
        FightAndBack();
        Until(() => confirmed && Find<ArenaUI>() != null);
        ui = Find<ArenaUI>();
        // A won battle info with point 160 must update the score label at once and add a line
        // naming the defeated rival in colour.
        Push(new ArenaBattleInfo_Resp { win = 1, point = 160, group = 1, rank = 2, grouppoint = new[] { 310, 200, 100 },
            stAttack = new ArenaFighteInfo { uin = LoginSystem.uin, name = "桃园客", group = 1, rank = 2 },
            stDefender = new ArenaFighteInfo { uin = 20001, name = "关羽", nation = 1, group = 1, rank = 3 } });
        Assert.Equal("160", ui.mineScore.text);
        Assert.Contains("战胜了[0A87DF]关羽", string.Join("", ui.richLabel.textData.textCache));
        // The end push closes the arena window and opens the end tips with the final score of 180.
        Push(new ArenaEnd_Resp { score = 180, group = 1, rank = 2 });
        Until(() => Find<ArenaEndTips>() != null && Find<ArenaEndTips>().score.text == "180");
        Assert.Null(Find<ArenaUI>());
    }

    [Fact]
    public void HonourRankingShowsRanksDuelsCollectsAndSpeedsUp()
    {
        Login();
        // Typed into the login scene's console, this opens the honour ranking window.
        LoginScene.Type("showfameui");
        FameUI ui = Find<FameUI>();
        // Waiting for the first challenge node as well makes sure the challenger list has been
        // built, not only the player's rank.
        Until(() => ui.lbrank.text == "12" && ui.transform.Find("Challenge/Node1/challenge1") != null);
        Assert.Equal("478荣誉", ui.lbreward.text);
        // Honour is read before collecting, so the final check covers both the collected reward
        // and the duel.
        int honor = ActorManager.Instance.Honor;
        Click(ui, "Get");
        Until(() => Box("第5名") != null);

        // A reply whose next free time is 600 s ahead puts the collect on a cooldown, which
        // re-enables the speed-up collider.
        Push(new FameMine_Resp { rank = 12, nftime = (int)FrameWork.Instance.ServerTime + 600, record = new FightRecord[0] });
        Assert.True(ui.aclCollider.enabled);
        Click(ui, "Accelerate");
        // Two frames let the confirm box appear before Box looks for it.
        EngineHost.RunFrames(2);
        int gold = ActorManager.Instance.Gold;
        Click(Box("加速需要消耗10金币"), "Both/Ok");
        // After paying, the countdown is cleared to zero and the speed-up button is disabled
        // again.
        Until(() => !ui.aclCollider.enabled && ui.lbtime.text == "00:00:00");
        Click(ui, "Challenge/Node0/challenge0");
        Until(() => Rival() == "姜维");
        FightAndBack();
        // Both gains are checked together. For example, starting at 50 gold and 1000 honour, it
        // waits for 40 gold and 1492 honour.
        Until(() => ActorManager.Instance.Gold == gold - 10 && ActorManager.Instance.Honor == honor + 492);
    }

    static string FirstRank(Transform[] rows)
    {
        // Rows hold either an FnameSort or an Fname component; the first row's rank label is read
        // from whichever one it has.
        return rows[0].GetComponentInChildren<FnameSort>() != null ? rows[0].GetComponentInChildren<FnameSort>().rank.text
            : rows[0].GetComponentInChildren<Fname>().rank.text;
    }

    [Fact]
    public void HonourRankingPagesTheWorldListAndPaysForAHigherPageOfChallengers()
    {
        Login();
        FameUI ui = (FameUI)FameManager.Instance.Show(true);
        // Both lists must have rows before their first ranks can be read.
        Until(() => ui.FameNode[7].childCount > 0 && ui.FameSortNode[4].childCount > 0);
        Assert.Equal("7", FirstRank(ui.FameSortNode));
        // Paging down and then up must move the world list's first row to rank 9 and then back to
        // rank 1.
        Click(ui, "PgDn");
        Until(() => FirstRank(ui.FameNode) == "9");
        Click(ui, "PgUp");
        Until(() => FirstRank(ui.FameNode) == "1");

        // The higher page of challengers is paid for: after the cost tips' OK, the list starts at
        // rank 2 and 200 coins are gone.
        int coin = ActorManager.Instance.Coin;
        Click(ui, "PrevPage");
        EngineHost.RunFrames(2);
        Click(Find<CostTips>(), "Ok");
        Until(() => FirstRank(ui.FameSortNode) == "2" && ActorManager.Instance.Coin == coin - 200);
    }

    [Fact]
    public void NationWarChoosesANationEntersBuysAutoBattleReplaysEndsAndLeaves()
    {
        Login();
        SelectCountryUI select = Find<SelectCountryUI>();
        Click(select, "Shu");
        Click(select, "Enter");
        // Choosing Shu sets the player's nation to 2; Wei in the next test gives 1.
        Until(() => ActorManager.Instance.nation == 2);
        // The begin push opens the battle for 1800 s; without it the enter window would have no
        // battle to enter.
        Push(new BattleBeg_Resp { lefttime = 1800, countdown = 1 });
        CountryBattleManager.Instance.ShowEnterUI(true);
        Click(Find<EnterCountryBattle>(), "Enter");
        Until(() => Find<CountryBattleUI>() != null && Find<CountryBattleUI>().lbScore[0].text.EndsWith(" 300"));
        int coin = ActorManager.Instance.Coin;
        Click(Find<CountryBattleUI>(), "Auto");
        // Auto battle costs 5000 coins and is only checked once both the flag and the deduction
        // have arrived.
        Until(() => CountryBattleManager.Instance.GetBattleData().isAutoBattle && ActorManager.Instance.Coin == coin - 5000);
        bool confirmed = false;
        SocketClient.Instance.AddListener(new NationConfirm_Resp(), m => confirmed = true);
        // the server stand-in pushes the player's fight a few seconds after entering
        Until(() => Rival() == "关羽");
        // back from the replay, the battle window opens again and confirms it
        FightAndBack();
        Until(() => confirmed && Find<CountryBattleUI>() != null);
        // The end push carries the three nations' totals and the player's own score, which is
        // stored in the battle data.
        Push(new NationEnd_Resp { wei = 320, shu = 210, wu = 90, score = 40, rewardflag = 1 });
        Until(() => Find<CountryReward>() != null);
        Assert.Equal(40, CountryBattleManager.Instance.GetBattleData().score);
        Click(Find<CountryBattleUI>(), "Leave");
        // Leave must reset inBattle.
        Until(() => !CountryBattleManager.Instance.inBattle);
    }

    [Fact]
    public void NationWarAndWorldBossOfTheEventsDataBeginAtLogin()
    {
        Login();
        // Entry is refused until a nation is chosen, and allowed right after it.
        Assert.False(CountryBattleManager.Instance.CanEnterBattle());
        SelectCountryUI select = Find<SelectCountryUI>();
        Click(select, "Wei");
        Click(select, "Enter");
        Until(() => ActorManager.Instance.nation == 1);
        Assert.True(CountryBattleManager.Instance.CanEnterBattle());
        // The boss data from login must be usable at once: its boss NPC is placed, and its
        // position is known to the path search's map data.
        Assert.True(BossSystem.Instance.canStart);
        Assert.Equal("魔王", NpcDialogPopupManager.Instance.npcMapPosDic[BossSystem.Instance.monsters.bossId].npcPos[0].name);
        Assert.True(PathSearch.Instance.mapDataDic.ContainsKey(BossSystem.Instance.monsters.bosspos));
    }

    /// <summary>
    /// Logs in, opens the escort, starts the second caravan and searches the first plot, where the hunter waits.
    /// </summary>
    static EscortUI MeetTheHunter()
    {
        Login();
        EscortUI ui = (EscortUI)EscortSys.Instance.Show(true);
        // The remaining escort count of 3 and the loaded prey list mark the window as ready.
        Until(() => ui.gameObject.activeSelf && ui.esUI.lblCount.text == "3" && EscortTempData.Instance.preys != null);
        Click(ui, "Escort/Select/Car2");
        // Choosing the second caravan shows its silver, 7500.
        Until(() => ui.esUI.lblLeftCoin.text == "押运银币：+7500");
        EscortSys.Instance.ReqFindEnemy(null);
        Until(() => ui.esUI.lblEnemy.text.Contains("关羽"));
        return ui;
    }

    [Fact]
    public void EscortStartsMeetsAHunterFightsAndRobberyRobsAPrey()
    {
        EscortUI ui = MeetTheHunter();
        Assert.Equal("1/7", ui.esUI.lblPlot.text);
        Click(ui, "Escort/Enemy/Fight");
        Until(() => Rival() == "关羽");
        // back from the fight, the escort opens again
        FightAndBack();
        Until(() => Find<EscortUI>() != null && Find<EscortUI>().gameObject.activeSelf);
        ui = Find<EscortUI>();
        // The loop variable is captured by the lambda, which is safe here because Until finishes
        // within the same iteration. Each search moves one plot on, from 2/7 to 5/7.
        for (int plot = 2; plot <= 5; plot++)
        {
            EscortSys.Instance.ReqFindEnemy(null);
            Until(() => ui.esUI.lblPlot.text == plot + "/7");
        }
        EscortSys.Instance.ReqFindEnemy(null);
        // The following search brings back the caravan selection, ends the sending state and
        // lowers the remaining escorts from 3 to 2.
        Until(() => ui.esUI.selectNode.activeSelf && !EscortTempData.Instance.sendState && ui.esUI.lblCount.text == "2");

        // Clearing the recorded combat keeps Rival from still returning the hunter of the earlier
        // fight.
        RecordCombat.Instance.ClearComBatData();
        Click(ui, "Tabs/Robbery");
        Until(() => Find<RobberyCar>() != null);
        RobberyCar car = Find<RobberyCar>();
        // The expected coins are computed before the click. A prey of level 30, for example, adds
        // 3000.
        int coin = ActorManager.Instance.Coin + car.prey.level * 100;
        car.SendMessage("OnClick");
        // One robbery uses one hunt, leaving 2.
        Until(() => Rival() == car.prey.name && EscortTempData.Instance.huntleft == 2);
        FightAndBack();
        Until(() => Find<EscortUI>() != null && Find<EscortUI>().robUI.gameObject.activeSelf && ActorManager.Instance.Coin == coin);
    }

    [Fact]
    public void EscortFleeingFromAHunterGoesOnFromItsPlotWithItsSilver()
    {
        EscortUI ui = MeetTheHunter();
        Click(ui, "Escort/Enemy/Run");
        // Fleeing ends the sending state without any fight; the plot and the silver must stay as
        // they were.
        Until(() => !EscortTempData.Instance.sendState);
        Assert.Equal("1/7", ui.esUI.lblPlot.text);
        Assert.Equal("押运银币：+7500", ui.esUI.lblLeftCoin.text);
        Assert.Null(Rival());
    }

    [Fact]
    public void MonsterTowerAttacksTheNextFloorAndChallengesTheGuardBelow()
    {
        Login();
        MonsterTower ui = (MonsterTower)MonsterTowerManager.Instance.Show(true);
        // The tower opens on floor 3 with 7 fragments.
        Until(() => ui.lbfloor.text == "第3层" && ui.lbfragment.text == "7");
        Click(ui, "Buttons/B0");
        Until(() => Rival() != null);
        // A tower attack records a single fighter on the left side.
        Assert.Single(RecordCombat.Instance.leftRecordActor);
        // back from the fight, the tower opens again
        FightAndBack();
        Until(() => Find<MonsterTower>() != null);
        ui = Find<MonsterTower>();

        Click(ui, "Buttons/B3");
        // Trim removes every '0' and ':', so "00:00:00" becomes empty; a non-empty result means
        // the guard timer is running.
        Until(() => ui.lbfloor.text == "第2层" && ui.pageBn[1].collider.enabled && ui.lbtime.text.Trim('0', ':') != "");
        Click(ui, "Buttons/B1");
        EngineHost.RunFrames(2);
        // Challenging the guard below asks to give up guarding first; its OK starts the fight.
        Click(Box("放弃镇守"), "Both/Ok");
        Until(() => Rival() == "关羽");
        FightAndBack();
        Until(() => Find<MonsterTower>() != null);
        ui = Find<MonsterTower>();
        // After the win, the player guards floor 2 under the attacker name used in the arena push.
        Until(() => ui.lbfloor.text == "第2层" && ui.lbguard.text.Contains("桃园客"));
    }

    static void HeartBeat(int hour, int minute)
    {
        // Builds the Unix time of the given hour and minute at UTC+8 on a fixed day; 14:50 there
        // is 06:50 UTC.
        Push(new HeatBeat_Resp { time = (uint)new DateTimeOffset(2026, 12, 14, hour, minute, 0, TimeSpan.FromHours(8)).ToUnixTimeSeconds() });
    }

    [Fact]
    public void ArenaWindowOpensTenMinutesBefore1500AndClosesAt1530()
    {
        Game.Boot();
        // 14:49 is before the window and 15:30 is its closing edge, so both must leave the arena
        // closed; 14:50 opens it.
        HeartBeat(14, 49);
        HeartBeat(15, 30);
        Assert.False(ArenaManager.Instance.isArenaStart);
        HeartBeat(14, 50);
        Assert.True(ArenaManager.Instance.isArenaStart);
    }

    [Fact]
    public void ArenaAndNationWarRefuseEntryWhileIdlingOrBelowLevel40()
    {
        Login();
        // A non-zero auto time counts as idling, and both entries must refuse with a message box.
        ActorManager.Instance.leftAutoTime = 60;
        ArenaManager.Instance.EnterArena();
        Assert.NotNull(Box("挂机中不能进行擂台"));
        CountryBattleManager.Instance.EnterCountryBattle();
        Assert.NotNull(Box("挂机中不能进行国战"));
        ActorManager.Instance.leftAutoTime = 0;
        // Level 39 is one below the required 40.
        ActorManager.Instance.GetMainPlayer().level = 39;
        ArenaManager.Instance.EnterArena();
        Assert.NotNull(Box("等级不够,加入擂台需40级"));
        // Fixed frames instead of Until, since the point is that nothing happens: 40 steps must
        // start no arena fight.
        for (int i = 0; i < 40; i++)
        {
            EngineHost.Step();
            Thread.Sleep(5);
        }
        Assert.False(ArenaManager.Instance.inBattle);
        Assert.False(CountryBattleManager.Instance.CanEnterBattle());
    }

    [Fact]
    public void ArenaBuffsCostEnergyOrAngerAndTheListRefreshesAndLeaves()
    {
        Login();
        LoginScene.Type("showArena");
        ArenaUI ui = Find<ArenaUI>();
        // "[-]" closes a colour tag, so the name is matched at the label's end.
        Until(() => ui.mineScore.text == "120" && ui.attachNode[1].actorName.text.EndsWith("张飞[-]"));
        // The push replaces the list with one fighter whose status 2 prefixes the name with "[离]"
        // and empties the second slot.
        Push(new ArenaFighterPush_Resp { fighters = new[] { new ArenaFighteInfo { uin = 20003, name = "赵云", resid = 2, nation = 1, status = 2, group = 1 } } });
        Until(() => ui.attachNode[0].actorName.text.EndsWith("[离]赵云[-]"));
        Assert.Equal("", ui.attachNode[1].actorName.text);
        Assert.True(ui.attachNode[0].node.Find("hero_xiaowei(Clone)").gameObject.activeSelf);
        Assert.True(ui.arenaButton[3].boxCollider.enabled);
        Assert.False(ui.arenaButton[4].boxCollider.enabled);
        Click(ui, "Bufs/B0");
        Until(() => ui.arrogance.text == "25/100");
        Assert.True(ui.arenaButton[0].selected.activeSelf);
        Assert.False(ui.arenaButton[0].boxCollider.enabled);
        // B1 and B5 together take the remaining 25 energy; with it gone, B2 is disabled and anger
        // shows 20/100.
        Click(ui, "Bufs/B1");
        Click(ui, "Bufs/B5");
        Until(() => ui.arrogance.text == "0/100");
        Assert.False(ui.arenaButton[2].boxCollider.enabled);
        Assert.Equal("20/100", ui.anger.text);

        Click(ui, "Refresh");
        // Refresh disables its own collider immediately; the list reply enables it again.
        Assert.False(ui.refreshboxCollider.collider.enabled);
        Until(() => ui.refreshboxCollider.collider.enabled);
        Click(ui, "Close");
        EngineHost.RunFrames(2);
        Click(Box("确定要退出擂台"), "Both/Ok");
        Until(() => Find<ArenaUI>() == null);
    }

    [Fact]
    public void ClosingAWindowThatIsNotOpenOpensNothing()
    {
        Game.Boot();
        // Show(false) on a window that was never opened returns null, and three frames later none
        // of the five windows exists.
        Assert.Null(FameManager.Instance.Show(false));
        Assert.Null(CountryBattleManager.Instance.ShowEnterUI(false));
        Assert.Null(MonsterTowerManager.Instance.Show(false));
        Assert.Null(ArenaManager.Instance.Show(false));
        Assert.Null(EscortSys.Instance.Show(false));
        EngineHost.RunFrames(3);
        Assert.True(Find<FameUI>() == null && Find<EnterCountryBattle>() == null && Find<MonsterTower>() == null
            && Find<ArenaUI>() == null && Find<EscortUI>() == null);
    }

    [Fact]
    public void EscortSearchAtTheRouteEndDoesNotBlockLaterRequests()
    {
        Login();
        // Seven replies arrive before any request, carrying the search past the route's end; the
        // request and the window's loading after them must still complete.
        for (int i = 0; i < 7; i++)
            Push(new FindEnemy_Resp());
        EscortSys.Instance.ReqFindEnemy(null);
        EscortUI ui = (EscortUI)EscortSys.Instance.Show(true);
        Until(() => ui.gameObject.activeSelf && ui.esUI.lblCount.text == "3");
    }

    [Fact]
    public void MonsterTowerRestoresHealthAutoGuardsUsesUpItsCardsAndLosesItsFloor()
    {
        Login();
        MonsterTower ui = (MonsterTower)MonsterTowerManager.Instance.Show(true);
        Until(() => ui.lbfloor.text == "第3层");
        Click(ui, "SkipOwn");
        // Skipping the owner's floor drops the player to floor 1 and shows the resume panel.
        Until(() => ui.resume.activeSelf && ui.lbfloor.text == "第1层");
        Click(ui, "Resume/Button");
        Until(() => ui.lbhealth.text == "100%");
        Click(ui, "Buttons/B8");
        Until(() => ui.lbpoint.text == "100/1000" && ui.pageBn[8].collider.enabled);

        // The double time counts down from the reply, however long ago the floors were fetched.
        Push(new HeatBeat_Resp { time = (uint)FrameWork.Instance.ServerTime + 600 });
        Click(ui, "Buttons/B7");
        // B7 is pressed until no item 520 is left, at which point the lookup returns 0.
        Until(() => ItemManager.Instance.GetConsoumeCommonItemUid(520, true) == 0);
        EngineHost.RunFrames(45);
        // The double time counts down from one hour; after 45 frames the label may have reached
        // 00:59:5x.
        Assert.Matches("^(01:00:00|00:59:5)", ui.lbdouble.text);
        Click(ui, "Buttons/B7");
        // With no card left, B7 only shows a shortage message and stays enabled.
        Assert.NotNull(Box("道具数量不够"));
        Assert.True(ui.pageBn[7].collider.enabled);

        Click(ui, "Buttons/B6");
        Assert.False(ui.pageBn[6].collider.enabled);
        Push(new TowerLose_Resp());
        Click(ui, "SkipOwn");
        // After the lose push, skipping is refused with a message.
        Assert.NotNull(Box("还没有成功挑战镇守玩家"));
        MonsterTowerManager.Instance.Show(false);
        // Closing and reopening the window must keep B6 disabled, so that state outlives the
        // window.
        ui = (MonsterTower)MonsterTowerManager.Instance.Show(true);
        Until(() => ui.lbpoint.text == "100/1000");
        Assert.False(ui.pageBn[6].collider.enabled);
    }
}
