using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests
{
    static void Click(Component ui, string path)
    {
        ui.transform.Find(path).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        EngineHost.RunFrames(2);
    }

    /// <summary>
    /// Runs frames, with a little real time between them for the socket and the timers, until done.
    /// </summary>
    static void Until(System.Func<bool> done)
    {
        Assert.True(EngineHost.RunUntil(() => { System.Threading.Thread.Sleep(5); return done(); }, 1000), Game.Log.ToString());
    }

    static void Logged(string text)
    {
        Until(() => Game.Log.ToString().Contains(text));
    }

    static UIBase Hud(string cmd)
    {
        UIBase ui = FrameWork.Instance.hudModel.cmds[cmd].handle(true);
        EngineHost.RunFrames(2);
        return ui;
    }

    /// <summary>
    /// The fight the scene's graphs run once a fight has been started: FightingZone loads its battle
    /// map and the fighters' models (bundles of the file server) under its loading bar, simulates the
    /// fight, plays its rounds and shows the result.
    /// </summary>
    internal static FightingResult Fight()
    {
        FileServer.StartAtProxy();
        Until(() => Object.FindObjectOfType<FightingResult>() != null);
        EngineHost.RunFrames(2);
        return Object.FindObjectOfType<FightingResult>();
    }

    /// <summary>
    /// Clicks the result's OK and runs until the level it names has loaded.
    /// </summary>
    internal static void Back(string level)
    {
        LoginScene.Type("click FightResult(Clone)/Ok");
        Until(() => Application.loadedLevelName == level && Object.FindObjectOfType<FightingResult>() == null);
        EngineHost.RunFrames(3);
    }

    /// <summary>
    /// Opens the monster spot 102 and attacks its bandit chief (no task names him) by hand.
    /// </summary>
    static NpcDialogPopupManager AttackNpc()
    {
        NpcDialogPopupManager npcs = NpcDialogPopupManager.Instance;
        npcs.ShowNpcDialog(102);
        Click(Object.FindObjectOfType<NpcDialog>(), "Item1");
        Click(npcs.dialogPopup, "ManualAttack");
        return npcs;
    }

    [Fact]
    public void MapJumpStoresTheSpotListsPlayersAndNpcsAndTheWorldMapTravels()
    {
        Game.Login();
        WorldMgr world = WorldMgr.Instance;
        int jumps = 0;
        SocketClient.Instance.AddListener(new JumpMap_Resp(), m => jumps++);
        Until(() => RegionalRole.Instance != null);
        LoginScene.Type("JumpTo 3 301");
        Assert.Equal(3, world.MapId);
        Assert.Equal("301", world.SpawnPos);
        // the region graph's GoMap sends the spot, places map 3 and the role, and lists the map's players
        // with their models
        Until(() => jumps == 1);
        Logged("MapPlayerRsp mapId 3, Actors: 2");
        Assert.Equal("青锋", world.world.robots[0].name);
        Until(() => Object.FindObjectsOfType<RobotPlayer>().Length == 2);
        Assert.Equal(new[] { "墨言 hero_moushi", "青锋 hero_xiaowei" }, Object.FindObjectsOfType<RobotPlayer>()
            .Where(p => p.transform.Find(p.path) != null).Select(p => p.actorName + " " + p.path)
            .OrderBy(n => n, System.StringComparer.Ordinal));
        Assert.Equal(new[] { "书生", "野狼" }, world.GetNpcInfo(201).Select(n => n.name));

        // the role walks to the spot and opens its NPC dialog; the settings' HideTitle names it again
        Assert.Equal("map_3", world.world.transform.GetChild(0).name);
        LoginScene.Type("MoveTo 301");
        Until(() => NpcDialogPopupManager.Instance.posID == 301);
        Click(Hud("ShowSetUpPanel"), "HideTitle");
        Assert.DoesNotContain("Exception", Game.Log.ToString());

        // the task panel's auto-path leads over map 2 to the task's NPC, 村长 at spot 101 of map 1
        Click(Hud("ShowTaskPanel"), "FrontGround/MoveBtn");
        Until(() => world.MapId == 1 && NpcDialogPopupManager.Instance.posID == 101);
        Assert.Equal("村长", Object.FindObjectOfType<NpcDialog>().transform.Find("Item0/Name").GetComponent<UILabel>().text);

        Click(Hud("ShowMap"), "MapAll/Place2");
        Assert.Equal(2, world.MapId);
        Assert.Equal("201", world.SpawnPos);
        Assert.Null(Object.FindObjectOfType<BigMapUI>());
        Until(() => jumps == 6);

        // a teleport sent keeps its spot: the teleport back to the map left
        world.Teleport(101);
        Assert.Equal("teleport:1", world.SpawnPos);
    }

    [Fact]
    public void NpcTalkShowsTheLineAndABattleNpcStartsTheFight()
    {
        Game.Login();
        NpcDialogPopupManager npcs = NpcDialogPopupManager.Instance;
        npcs.ShowNpcDialog(101);
        Click(Object.FindObjectOfType<NpcDialog>(), "Item0");
        Assert.Equal("年轻人，镇外山贼横行，出门要多加小心。", npcs.dialogPopup.dialogContent.text);

        AttackNpc();
        Assert.True(npcs.killNormalNpc);
        Assert.Equal(new[] { "山贼", "山贼头目" }, ActorManager.Instance.enemyList.Select(a => a.actorName));
        Assert.Equal("RegionalMap", FrameWork.Instance.backLevel);
    }

    [Fact]
    public void FightIsSimulatedPlayedShownSavedAndPlaysBackFromTheConsole()
    {
        Game.Login();
        Random.seed = 7;
        PlayerData main = ActorManager.Instance.GetMainPlayer();
        long exp = main.exp;
        Until(() => TaskManager.Instance.taskDataList.Exists(t => t.curTaskID == 1001));
        BaseTaskInfo quest = TaskManager.Instance.taskDataList.Find(t => t.curTaskID == 1001);
        Assert.Equal(0, quest.taskProgress);
        NpcDialogPopupManager npcs = AttackNpc();
        // the damage the fighters show, in the order they show it, until the result
        System.Func<List<string>> shown = () =>
        {
            FileServer.StartAtProxy();
            List<string> numbers = new List<string>();
            BloodNum[] up = new BloodNum[0];
            Until(() =>
            {
                BloodNum[] now = Object.FindObjectsOfType<BloodNum>();
                numbers.AddRange(now.Except(up).Select(b => b.number.text));
                up = now;
                return Object.FindObjectOfType<FightingResult>() != null;
            });
            return numbers;
        };
        List<string> damage = shown();
        FightingResult result = Fight();
        FightingDataProxy proxy = FightingDataProxy.Instance;
        Assert.NotEmpty(proxy.datas);
        Assert.NotEmpty(damage);
        Assert.Equal(proxy.datas.Length - 1, proxy.index);
        Assert.True(proxy.IsWin());
        Assert.False(result.fail.activeSelf);
        // the fight blocked UI input while it loaded; it plays with the UI layer's input only
        Assert.Equal(1 << LayerMask.NameToLayer("UILayer"), (int)GameObject.FindGameObjectWithTag("GUI Camera").GetComponent<UICamera>().eventReceiverMask);
        Assert.Empty(ActorManager.Instance.enemyList);
        Assert.False(npcs.killNormalNpc);
        Until(() => main.exp != exp);
        // enough for the next level: the level-up screen names what it opens
        Until(() => Object.FindObjectOfType<UpgradeUI>() != null);
        Assert.Equal("开放新功能\n", Object.FindObjectOfType<UpgradeUI>().lblLeft.text);
        // the bandit it beat counts for the first quest
        Assert.Equal(1, quest.taskProgress);
        Assert.Equal("RegionalMap", result.fsm.FsmVariables.GetFsmString("goLevel").Value);
        Back("RegionalMap");
        // the HUD buttons the level-up showed in the fight went with it
        Assert.DoesNotContain(ActivityButton.activityButtonList, b => b == null);

        LoginScene.Type("playVideo");
        Until(() => FightingDataProxy.Instance != null && FightingDataProxy.Instance.datas != null);
        RecordCombat record = RecordCombat.Instance;
        Assert.Equal(proxy.datas.Length, FightingDataProxy.Instance.datas.Length);
        Assert.All(FightingDataProxy.Instance.datas, c => Assert.NotNull(c.attack.gameObject));
        // the replay shows the fight as it was fought: the same damage and the same result
        Assert.Equal(damage, shown());
        Assert.False(Fight().fail.activeSelf);
        Back("RegionalMap");
    }

    [Fact]
    public void DungeonIsEnteredItsNpcsFoughtTheKillsReportedAndItsAutoRunOpens()
    {
        Game.Login();
        FileServer.StartAtProxy();
        Random.seed = 7;
        Dungeon dungeon = Dungeon.Instance;
        DungeonUI ui = (DungeonUI)Hud("ShowDungeonUI");
        ui.SendMessage("OnClickAdventure", 0);
        Until(() => Object.FindObjectOfType<UIBubble>() != null);
        Assert.Equal("什么人敢闯我黑风寨！", Object.FindObjectOfType<UIBubble>().lblMsg.text);
        int bid = dungeon.bid;
        Assert.False(ActorManager.Instance.CanAutoDungeon(bid));
        // its quit button leaves it; choosing it again goes on where it was left
        EngineHost.RunFrames(2);
        LoginScene.Type("click QuitBtn(Clone)");
        Until(() => Application.loadedLevelName == "RegionalMap" && WorldMgr.Instance.world != null);
        ((DungeonUI)Hud("ShowDungeonUI")).SendMessage("OnClickAdventure", 0);
        Until(() => Object.FindObjectOfType<UIBubble>() != null);

        foreach (string npc in new[] { "1001", "1002", "1003" })
        {
            ActorManager.Instance.killTime -= 12; // the fight fatigue has passed
            Until(() => GameObject.Find("dungeon_10/Actor/" + npc) != null);
            EngineHost.RunFrames(2);
            LoginScene.Type("click dungeon_10/Actor/" + npc);
            Assert.True(Fight().bWin);
            Logged("kill npc " + npc + " ok");
            Assert.Equal(npc == "1003" ? -1 : int.Parse(npc) + 1, dungeon.CurNpcId);
            Back(npc == "1003" ? "RegionalMap" : "Dungeon");
        }
        Until(() => ActorManager.Instance.CanAutoDungeon(bid));
    }

    [Fact]
    public void AutoDungeonRunsPausesResumesAndIsRewarded()
    {
        Game.Login();
        DungeonUI ui = (DungeonUI)Hud("ShowDungeonUI");
        Assert.Equal("40级副本", ui.ids[0].obj.btnLevel.text);
        ui.SendMessage("OnClickAutoButton", (object)0);
        EngineHost.RunFrames(2);
        Click(Object.FindObjectOfType<MessageBox>(), "Both/Ok");
        Until(() => Object.FindObjectOfType<AutoDungeonPanel>() != null);
        AutoDungeonPanel panel = Object.FindObjectOfType<AutoDungeonPanel>();
        Assert.Equal("40级副本扫荡中", panel.titleLbl.text);
        Assert.Equal(4000, ActorManager.Instance.Coin);
        Click(panel, "PauseBtn");
        Until(() => ActorManager.Instance.dgnInfo.status == DungeonStatus.Pause);

        Hud("ShowDungeonUI");
        Until(() => Object.FindObjectOfType<AutoDungeonPanel>() != null);
        panel = Object.FindObjectOfType<AutoDungeonPanel>();
        Until(() => panel.rewardBtn.activeSelf);
        Click(panel, "RewardBtn");
        Until(() => ActorManager.Instance.dgnInfo.status == DungeonStatus.None);
        Assert.Equal(-1, Dungeon.Instance.bid);
        // the resumed run is not paid again; the reward is the exp of the dungeon's three fights
        Assert.Equal(4000, ActorManager.Instance.Coin);
        Assert.Equal(12370 + 100 + 120 + 150, ActorManager.Instance.GetMainPlayer().exp);
    }

    [Fact]
    public void WorldBossMonsterKillIsReportedAndTheBossFoughtUnderItsHpBar()
    {
        Game.Login();
        FileServer.StartAtProxy();
        Random.seed = 7;
        BossSystem boss = BossSystem.Instance;
        NpcDialogPopupManager npcs = NpcDialogPopupManager.Instance;
        SocketClient.Instance.dispatch.DispatchMsg(110007, new BossBegin_Resp { step = 0, monster = new[] { 102 }, monsterid = 3101 });
        npcs.ShowNpcDialog(102);
        Click(Object.FindObjectOfType<NpcDialog>(), "Item2");
        Assert.Equal("魔兵", ActorManager.Instance.enemyList[0].actorName);
        // the monsters stand at the player's level: a stronger hero beats them
        ActorManager.Instance.GetMainPlayer().damage *= 4;
        Assert.True(Fight().bWin);
        Logged("request kill monster pos = 102");
        Back("RegionalMap");

        // the fight fatigue has passed
        ActorManager.Instance.killTime -= 12;
        SocketClient.Instance.dispatch.DispatchMsg(110007, new BossBegin_Resp { step = 1, health = 100, bosspos = 301, bossid = 3100, bosslv = 60 });
        Assert.Equal("魔王", boss.bossInfo.bossName.text);
        Assert.Equal(1f, boss.bossInfo.bloodItem.sliderValue);
        npcs.ShowNpcDialog(301);
        Click(Object.FindObjectOfType<NpcDialog>(), "Item1");
        Logged("receive pk boss data");
        Assert.True(ActorManager.Instance.IsBattleType);
        Assert.Equal(800, RecordCombat.Instance.combatList[0].hurtDatas[0].damage);
        Fight();
        Back("RegionalMap");
        // the boss's 100000 health less the fight's 800
        Until(() => boss.bossInfo != null && boss.bossInfo.bloodItem.sliderValue == 0.99f);

        Assert.IsType<EnterBoss>(Hud("ShowBoss"));
        SocketClient.Instance.dispatch.DispatchMsg(110008, new BossEnd_Resp());
        EngineHost.RunFrames(2);
        Assert.Null(boss.bossInfo);
    }

    [Fact]
    public void AutoTravelGoesToTheFarmingPointOfTheLevel()
    {
        Game.Login();
        LoginScene.Type("Robot 16");
        Assert.Equal(2, WorldMgr.Instance.MapId);
        Assert.Equal("201", WorldMgr.Instance.SpawnPos);
        Hud("AutoRobot");
        Assert.Equal(3, WorldMgr.Instance.MapId);
        Assert.Equal("301", WorldMgr.Instance.SpawnPos);
    }

    static CombatData Hit(ActorData attack, ActorData target)
    {
        CombatData data = new CombatData { attack = attack, hurtDatas = new[] { new HurtData { target = target } } };
        new CalculateDamage().SetCombatData(data);
        return data;
    }

    [Fact]
    public void PlainHitRollsHitCritAndCounterByTheActorsRates()
    {
        Random.seed = 3;
        // at level 10 a defence of 105 neither lowers nor raises the damage
        ActorData attack = new ActorData { level = 10, damage = 100, defense = 105, hitsPercent = 1, criPercent = 1, criDamage = 2 };
        ActorData target = new ActorData { defense = 105, damage = 50 };
        CombatData crit = Hit(attack, target);
        Assert.InRange(crit.hurtDatas[0].damage, 180, 220);
        Assert.Equal((int)DamageEffect.Crit, crit.powerUp);
        Assert.Equal(0, crit.hurtDatas[0].hitBack);

        attack.hitsPercent = 0;
        target.dodgePercent = 1;
        target.counterAttackRage = 1;
        // the counter is lowered by the attacker's defence, not by the target's own
        target.defense = 1000;
        HurtData dodged = Hit(attack, target).hurtDatas[0];
        Assert.Equal(0, dodged.damage);
        Assert.InRange(dodged.hitBack, 45, 55);
    }

    [Fact]
    public void PathSearchChainsTeleportsAcrossMaps()
    {
        Game.Boot();
        PathSearch search = PathSearch.Instance;
        search.SearchBestPath(101, 301);
        Assert.Equal(2, search.pathIndex);
        Assert.Equal(new[] { "1>2", "2>3" }, search.path.Take(2).Select(p => p.mapId + ">" + p.teleport));
        search.SearchBestPath(301, 102);
        Assert.Equal(new[] { "3>2", "2>1" }, search.path.Take(2).Select(p => p.mapId + ">" + p.teleport));
    }

    [Fact]
    public void FaintedFighterLosesOneTurnAndFullRageFiresTheLimitSkill()
    {
        Game.Boot();
        Random.seed = 5;
        ActorManager mgr = ActorManager.Instance;
        PlayerData hero = new PlayerData { id = 1, gridX = 4, gridY = 7, speed = 10, rage = 100, limitSkill = 10 };
        ActorData foe = new ActorData { id = 2, gridX = 4, gridY = 4, speed = 20, hurtEffect = HurtEffect.Faint };
        foreach (ActorData a in new[] { hero, foe })
        {
            a.health = a.maxHealth = 300;
            a.damage = 40;
            a.level = 10;
            a.hitsPercent = 1;
            mgr.actorArray[a.gridX, a.gridY] = a;
        }
        mgr.fightList.Add(hero);
        mgr.enemyList.Add(foe);
        Combat combat = new Combat();
        combat.Run();
        Assert.Same(hero, combat.combatList[0].attack);
        Assert.Equal(10, combat.combatList[0].skillID);
        Assert.Same(foe, combat.combatList[1].attack);
        Assert.Equal(0, combat.combatList[1].skillID);
    }
}
