/*
 * Tests the game's PlayMaker actions by putting them into one state of a throwaway FSM and then
 * reading back the FSM variables they filled. Run builds that state, wires FINISHED to an empty
 * Done state and steps the engine once. Reaching Done therefore shows that the actions completed
 * within that step. Until instead keeps running frames, with short sleeps, for actions that wait
 * on downloads. Fight plays out the fight with spot 102's chief through the NPC dialog, which
 * leaves FightingDataProxy.Instance filled for the combat-reading actions. Each test boots or logs
 * in first, because the actions read singletons such as WorldMgr, ActorManager and FrameWork.
 */
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using PathologicalGames;
using UnityEngine;
using Xunit;

public class ActionTests
{
    /// <summary>
    /// SpecifyGameObject makes the action act on go rather than on the object the FSM sits on.
    /// </summary>
    static FsmOwnerDefault On(GameObject go)
    {
        return new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = go };
    }

    /// <summary>
    /// A state holding the actions, entered on the stand-in FSM's start; FINISHED leads to "Done".
    /// </summary>
    static PlayMakerFSM Run(params FsmStateAction[] actions)
    {
        PlayMakerFSM fsm = new GameObject("Actions").AddComponent<PlayMakerFSM>();
        // Mapping FINISHED to Done means the FSM leaves Run only once its actions report finished,
        // which is what the tests read back through ActiveState.
        fsm.Fsm.AddState("Run", actions).Transitions[Fsm.FinishedEvent] = "Done";
        fsm.Fsm.AddState("Done");
        // This single step starts the component, enters Run and updates its actions, so actions
        // that finish at once leave the FSM in Done before Run returns.
        EngineHost.Step();
        return fsm;
    }

    static void Until(System.Func<bool> done)
    {
        // Each check sleeps 5 ms so that background downloads can make progress between frames. If
        // the limit of 1000 given to RunUntil is reached, the test fails with the game log as its
        // message.
        Assert.True(EngineHost.RunUntil(() => { System.Threading.Thread.Sleep(5); return done(); }, 1000), Game.Log.ToString());
    }

    /// <summary>
    /// The fight with the bandit chief of spot 102, as the start plays it to its result.
    /// </summary>
    static FightingDataProxy Fight()
    {
        NpcDialogPopupManager npcs = NpcDialogPopupManager.Instance;
        npcs.ShowNpcDialog(102);
        // Two frames follow each click so that the dialog can react before the next button,
        // ManualAttack, is pressed.
        Object.FindObjectOfType<NpcDialog>().transform.Find("Item1").gameObject.SendMessage("OnClick");
        EngineHost.RunFrames(2);
        npcs.dialogPopup.transform.Find("ManualAttack").gameObject.SendMessage("OnClick");
        EngineHost.RunFrames(2);
        // The proxy is read only after WorldTests.Fight has played the fight, so its datas are
        // filled by then.
        WorldTests.Fight();
        return FightingDataProxy.Instance;
    }

    [Fact]
    public void QueryAndFightTextActionsReadTheSimulatedFight()
    {
        Game.Login();
        FightingDataProxy proxy = Fight();
        // the fighters know no skill yet: the first round's attack, shown again, is 无双 (detail 10), as the fight text shows it
        proxy.SetIndex(0);
        CombatData first = proxy.datas[0];
        first.skillID = 10;
        GameObject attack = first.attack.gameObject, hurt = first.hurtDatas[0].target.gameObject;
        Actor actor = attack.GetComponent<Actor>();
        // The target moved to (1,0,2) gives GetActorDodgePos a known position to report. Turning
        // the attacker 90 degrees about y turns its forward (0,0,1) into world right (1,0,0),
        // which GetTransformAxis must return.
        hurt.transform.position = new Vector3(1, 0, 2);
        attack.transform.rotation = Quaternion.Euler(0, 90, 0);
        // Both text actions spawn from this pool. PowerUpText is built by hand, with a child
        // label, because CreatePowerUpText takes it as its prefab.
        SpawnPool pool = new GameObject("UIPool").AddComponent<SpawnPool>();
        GameObject power = new GameObject("PowerUpText");
        power.AddComponent<PowerUpText>().label = new GameObject("Label").AddComponent<UILabel>();
        power.GetComponent<PowerUpText>().label.transform.parent = power.transform;

        // The integers start at -1, so an action that never writes one fails its assert unless the
        // expected value is itself -1.
        FsmInt count = -1, hp = -1, skill = -1, powerUp = -1, map = -1, maxLoads = -1;
        FsmBool finished = false, ready = false, block = true;
        FsmGameObject attacker = new FsmGameObject(), target = new FsmGameObject(), frameWork = new FsmGameObject();
        FsmVector3 dodge = Vector3.zero, forward = Vector3.zero;
        // All thirteen actions sit in the one state and run in the single step that Run takes.
        // fValue, strValue and the power-up time use UseVariable with no variable behind them,
        // which is PlayMaker's None, so those are left out.
        PlayMakerFSM fsm = Run(
            new GetCombatCount { gameObject = On(proxy.gameObject), count = count },
            new GetCombatData { atIndex = 0, attacker = attacker, target = target, skillType = skill, powerUp = powerUp },
            new GetCombatFinishFlag { gameObject = On(proxy.gameObject), isFinished = finished },
            new GetActorReadyFlag { isReady = ready },
            new GetActorHealth { gameObject = On(attack), intVariable = hp },
            new GetActorDodgePos { gameObject = On(hurt), dodgePos = dodge },
            new GetCurMapId { id = map },
            new GetFrameWork { gameObject = frameWork },
            new GetCvar { name = "MaxLoads", iValue = maxLoads, fValue = new FsmFloat { UseVariable = true },
                strValue = new FsmString { UseVariable = true } },
            new GetTransformAxis { gameObject = attack, axis = GetTransformAxis.Axis.Forward, store = forward },
            new CanPickBattleZone { block = block },
            new CreateFightingText { gameObject = On(attack), prefabObject = (GameObject)UnGfx.Load("Prefabs/UI/UILabel3D"),
                pool = pool, actor = actor, time = 0.5f },
            new CreatePowerUpText { gameObject = On(hurt), prefabObject = power, pool = pool, actor = actor,
                haveSkill = false, time = new FsmFloat { UseVariable = true }, type = 2 });

        Assert.Equal("Done", fsm.Fsm.ActiveState.Name);
        Assert.Equal(proxy.datas.Length, count.Value);
        Assert.Same(attack, attacker.Value);
        Assert.Same(hurt, target.Value);
        Assert.Equal((int)first.skillType, skill.Value);
        Assert.Equal(first.powerUp, powerUp.Value);
        Assert.Equal(proxy.IsAllFinished(), finished.Value);
        Assert.Equal(proxy.GetActorReadyFlag(), ready.Value);
        Assert.Equal(actor.CurrentHealth, hp.Value);
        Assert.Equal(new Vector3(1, 0, 2), dodge.Value);
        Assert.Equal(WorldMgr.Instance.MapId, map.Value);
        Assert.Same(FrameWork.Instance.gameObject, frameWork.Value);
        Assert.Equal(2, maxLoads.Value);
        // Rotating (0,0,1) by 90 degrees about y gives (1,0,0). The check allows 1e-4 of float
        // error instead of demanding exact equality.
        Assert.True((forward.Value - Vector3.right).magnitude < 1e-4f);
        Assert.Equal(ActorManager.Instance.leftAutoTime <= 0, block.Value);
        // Single also fails if more than one matching label is spawned from the pool, so exactly
        // one fight text must exist.
        UILabel3D text = Object.FindObjectsOfType<UILabel3D>().Single(l => pool.IsSpawned(l.transform) && !(l is PowerUpText));
        Assert.Same(attack.transform, text.followNode);
        Assert.Equal("无双", text.label.text);
        PowerUpText up = Object.FindObjectsOfType<PowerUpText>().Single(l => pool.IsSpawned(l.transform));
        Assert.Same(hurt.transform, up.followNode);
        Assert.Equal("破击", up.label.text);
        // After 20 frames, the fight text with its 0.5 time must be back out of the pool, while
        // the power-up text, whose time is None, stays spawned.
        EngineHost.RunFrames(20);
        Assert.False(pool.IsSpawned(text.transform));
        Assert.True(pool.IsSpawned(up.transform));
    }

    [Fact]
    public void EffectActionsPlayBlockClampAndReadColours()
    {
        Game.Boot();
        // The orthographic size is the camera's half height, 6, which the clamp result below is
        // worked from.
        Camera.main.orthographicSize = 6;
        GameObject speaker = new GameObject("Speaker");
        AudioSource source = speaker.AddComponent<AudioSource>();
        source.clip = new AudioClip();
        GameObject box = new GameObject("Box");
        Material red = new Material((Shader)null);
        // GetMaterialColor reads the named colour _Tint of material 0, so the material carries a
        // known red; the shader is null because only the colour is read.
        red.SetColor("_Tint", new Color(1, 0, 0, 1));
        box.AddComponent<Renderer>().material = red;
        // (100,0,-100) lies outside the world on both x and z, so ClampInScreen has to move both
        // of them.
        FsmVector3 pos = new Vector3(100, 0, -100);
        FsmColor colour = new Color(0, 0, 0, 1);
        PlayMakerFSM fsm = Run(
            new AudioPlay2 { gameObject = On(speaker), volume = 0.5f },
            new BlockUIInput { block = true },
            new ClampInScreen { vector3Variable = pos },
            new GetMaterialColor { gameObject = On(box), materialIndex = 0, namedColor = "_Tint", storedColor = colour });

        Assert.Equal("Done", fsm.Fsm.ActiveState.Name);
        Assert.True(source.isPlaying);
        Assert.Equal(0.5f, source.volume);
        // With blocking on, the GUI camera's event mask must be 0, so no layer receives UI events.
        Assert.Equal(0, (int)GameObject.FindGameObjectWithTag("GUI Camera").GetComponent<UICamera>().eventReceiverMask);
        // a world of scale 1 is 25 wide: the camera's half height 6 (half width 8 at 4:3) stays inside it
        Assert.Equal(new Vector3(4.5f, 0, -6.5f), pos.Value);
        Assert.Equal(new Color(1, 0, 0, 1), colour.Value);
    }

    [Fact]
    public void BattleMapAndRegionRoleLoadTheirBundlesThroughDownLoad()
    {
        Game.Login();
        // The file server is started and the bundle cache emptied so that both bundles are fetched
        // rather than read from a cached file.
        FileServer.StartAtProxy();
        Caching.CleanCache();
        UIBase.CreateUI<LoadLevelProgress>("Prefabs/UI/Loading");
        FsmGameObject map = new FsmGameObject(), role = new FsmGameObject();
        FsmString mapName = new FsmString();
        PlayMakerFSM fsm = Run(new GetBattleMap { gameObject = map, mapName = mapName });
        // GetBattleMap waits on a download and is not Done after Run's single step, so frames are
        // run until it is.
        Until(() => fsm.Fsm.ActiveState.Name == "Done");
        // read as the action leaves it: from its Start on, the role stands at the map's spawn spot
        fsm = Run(new CreateRegionRole { gameObject = role, spawnPoint = new Vector3(3, 0, 4) });
        Until(() => fsm.Fsm.ActiveState.Name == "Done");

        Assert.Equal("battle_1", mapName.Value);
        Assert.Equal("battle_1", map.Value.name);
        Assert.True(DownLoad.IsDown("battle_1"));
        // The role's bundle is named after the file name of the main player's prefab path, and the
        // created object carries that name.
        string model = UnGfx.GetFileName(ActorManager.Instance.GetMainPlayer().prefabPath);
        Assert.True(DownLoad.IsDown(model));
        Assert.Equal(model, role.Value.name);
        Assert.NotNull(role.Value.GetComponent<RegionalRole>());
        Assert.Equal(new Vector3(3, 0, 4), role.Value.transform.position);
    }
}
