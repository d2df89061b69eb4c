// The fight's graphs: the regional map's way into a fight or a dungeon, the FightingZone world that
// loads the battle map and the fighters and plays the simulated rounds, each fighter (PlayerTemplate),
// the result screen (FightResult), the Dungeon world with its camera, its quit button (QuitBtn), and
// the FightingZone camera's shake.
using System;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using PathologicalGames;
using UnityEngine;

public static partial class Graphs
{
    static partial void Fighting(PlayMakerFSM owner)
    {
        RegionWorld region = owner.GetComponent<RegionWorld>();
        FightingWorld fighting = owner.GetComponent<FightingWorld>();
        DungeonWorld dungeon = owner.GetComponent<DungeonWorld>();
        if (region != null && region.fsm == owner)
            RegionFights(owner.Fsm);
        else if (fighting != null && fighting.fsm == owner)
            FightingZone(owner.Fsm);
        else if (dungeon != null && dungeon.fsm == owner)
            DungeonScene(owner.Fsm);
        else if (dungeon != null && dungeon.fsmCamera == owner)
            Events(owner.Fsm, "FadeIn");
        else if (owner.GetComponent<Actor>() != null)
            Fighter(owner.Fsm, owner.GetComponent<Actor>());
        else if (owner.GetComponent<FightingResult>() != null)
            Result(owner.Fsm, owner.transform.Find("Ok").gameObject);
        else if (owner.name.StartsWith("QuitBtn"))
            QuitDungeon(owner.Fsm);
        else if (owner.name == "CameraRoot")
            Events(owner.Fsm, "ShakeCamera");
    }

    /// <summary>The level's loading bar loads the level.</summary>
    static void Load(string level)
    {
        UIBase.CreateUI<LoadLevelProgress>("Prefabs/UI/Loading").Load(level);
    }

    /// <summary>
    /// On the region's world, from whichever state the map is in: "GoFighting" loads the fight
    /// (FrameWork.backLevel names where it returns), "GoDungeon" the dungeon Dungeon chose.
    /// </summary>
    static void RegionFights(Fsm fsm)
    {
        string start = fsm.StartState;
        fsm.AddState("GoFighting", new Do(f => Load("FightingZone")));
        fsm.AddState("GoDungeon", new Do(f => Load("Dungeon")));
        fsm.StartState = start;
        fsm.GlobalTransitions["GoFighting"] = "GoFighting";
        fsm.GlobalTransitions["GoDungeon"] = "GoDungeon";
    }

    /// <summary>
    /// The fight: the battle map under the loading bar, the fighters (the proxy sends "GoFighting"
    /// once they stand), the fight simulated, then each round played until all its fighters are done,
    /// and the result. UI input is blocked while the map and fighters load; once the fight plays only
    /// the UI layer (its skip button) gets it. "FastJump" (the proxy unloading) ends it wherever it is.
    /// </summary>
    static void FightingZone(Fsm fsm)
    {
        FsmVariables v = fsm.Variables;
        FsmGameObject map = v.GetFsmGameObject("map"), attacker = v.GetFsmGameObject("attacker"), target = v.GetFsmGameObject("target");
        FsmInt count = v.GetFsmInt("count"), index = v.GetFsmInt("index"), skillType = v.GetFsmInt("skillType"), powerUp = v.GetFsmInt("powerUp");
        FsmBool ready = v.GetFsmBool("isReady"), finished = v.GetFsmBool("isFinished");
        FsmEvent next = new FsmEvent("Next");

        fsm.AddState("LoadMap", new BlockUIInput { block = true }, new GetBattleMap { gameObject = map, mapName = v.GetFsmString("mapName") })
            .Transitions[Fsm.FinishedEvent] = "MapCreated";
        fsm.AddState("MapCreated", new Do(f => f.Owner.SendMessage("OnMapCreated", map.Value)))
            .Transitions[Fsm.FinishedEvent] = "LoadActors";
        fsm.AddState("LoadActors", new Do(f => f.Owner.SendMessage("SimulateActor")))
            .Transitions["GoFighting"] = "Simulate";
        fsm.AddState("Simulate", new Do(f =>
        {
            f.Owner.SendMessage("OnLoadingClose");
            f.Owner.SendMessage("SimulateFighting");
            index.Value = 0;
        }), new BlockUIInput { block = false }, new GetCombatCount { gameObject = new FsmOwnerDefault(), count = count })
            .Transitions[Fsm.FinishedEvent] = "WaitReady";
        fsm.AddState("WaitReady", new GetActorReadyFlag { isReady = ready, everyFrame = true },
            new BoolTest { boolVariable = ready, isTrue = next, everyFrame = true })
            .Transitions[next.Name] = "Round";
        fsm.AddState("Round", new Do(f =>
        {
            if (index.Value >= count.Value)
                f.Event("Over");
            else
                FightingDataProxy.Instance.SetIndex(index.Value);
        }), new GetCombatData { atIndex = index, attacker = attacker, target = target, skillType = skillType, powerUp = powerUp },
            new Do(f => attacker.Value.GetComponent<PlayMakerFSM>().SendEvent("Attack")));
        fsm.GetState("Round").Transitions["Over"] = "Over";
        fsm.GetState("Round").Transitions[Fsm.FinishedEvent] = "WaitRound";
        fsm.AddState("WaitRound", new GetCombatFinishFlag { gameObject = new FsmOwnerDefault(), isFinished = finished, everyFrame = true },
            new BoolTest { boolVariable = finished, isTrue = next, everyFrame = true })
            .Transitions[next.Name] = "Next";
        fsm.AddState("Next", new Do(f => index.Value++)).Transitions[Fsm.FinishedEvent] = "Round";
        fsm.AddState("Over", new Do(f => FightingDataProxy.Instance.FightingOver()));
        fsm.AddState("End");
        fsm.GlobalTransitions["FastJump"] = "End";
    }

    /// <summary>
    /// A fighter stands ready (isReady) until the fight's "Attack": it names its skill, strikes after
    /// a moment and hurts its targets ("Hurt": the power-up text, the damage, out when dead); each
    /// tells the proxy it is done.
    /// </summary>
    static void Fighter(Fsm fsm, Actor actor)
    {
        FsmBool ready = fsm.Variables.GetFsmBool("isReady");
        FsmOwnerDefault self = new FsmOwnerDefault();
        FsmObject pool = new FsmObject();
        FsmInt health = new FsmInt();
        fsm.AddState("Idle", new Do(f => ready.Value = true));
        fsm.AddState("Attack", new Do(f =>
        {
            ready.Value = false;
            pool.Value = UIPool();
            FightingDataProxy proxy = FightingDataProxy.Instance;
            f.Event(proxy.datas[proxy.index].skillID != 0 ? "Skill" : "Strike");
        }));
        fsm.GetState("Attack").Transitions["Skill"] = "Skill";
        fsm.GetState("Attack").Transitions["Strike"] = "Strike";
        fsm.AddState("Skill", new CreateFightingText { gameObject = self, prefabObject = (GameObject)UnGfx.Load("Prefabs/UI/UILabel3D"),
            pool = pool, actor = actor, time = 0.5f })
            .Transitions[Fsm.FinishedEvent] = "Strike";
        fsm.AddState("Strike", new Wait { time = 0.2f }, new Do(f =>
        {
            FightingDataProxy proxy = FightingDataProxy.Instance;
            CombatData data = proxy.datas[proxy.index];
            foreach (HurtData hurt in data.hurtDatas)
                if (hurt.target.gameObject != actor.gameObject)
                    hurt.target.gameObject.GetComponent<PlayMakerFSM>().SendEvent("Hurt");
            proxy.SetFinish(actor.gameObject);
        })).Transitions[Fsm.FinishedEvent] = "Idle";
        fsm.AddState("Hurt", new Do(f =>
            {
                ready.Value = false;
                pool.Value = UIPool();
            }),
            new CreatePowerUpText { gameObject = self, prefabObject = (GameObject)UnGfx.Load("Prefabs/UI/PowerUpText"), pool = pool,
                actor = actor, haveSkill = false, time = 0.5f, type = new FsmInt { UseVariable = true } },
            new GetActorHealth { gameObject = self, intVariable = health },
            new Do(f =>
            {
                FightingDataProxy proxy = FightingDataProxy.Instance;
                HurtData hurt = Array.Find(proxy.datas[proxy.index].hurtDatas, h => h.target.gameObject == actor.gameObject);
                actor.CurrentHealth = Mathf.Max(0, health.Value - hurt.damage);
                proxy.SetFinish(actor.gameObject);
                if (proxy.IsPlayerDead(actor.gameObject))
                {
                    actor.CloseUI();
                    actor.gameObject.SetActive(false);
                }
            })).Transitions[Fsm.FinishedEvent] = "Idle";
        fsm.GlobalTransitions["Attack"] = "Attack";
        fsm.GlobalTransitions["Hurt"] = "Hurt";
    }

    static SpawnPool UIPool()
    {
        SpawnPool pool;
        PoolManager.Pools.TryGetValue("UIPool", out pool);
        return pool;
    }

    /// <summary>
    /// The result screen: its OK ("OnClick") unloads the fight and loads the level in goLevel.
    /// </summary>
    static void Result(Fsm fsm, GameObject ok)
    {
        FsmString level = fsm.Variables.GetFsmString("goLevel");
        fsm.AddState("Wait");
        fsm.AddState("Go", new Do(f =>
        {
            FightingDataProxy.Instance.UnLoadAll();
            Load(level.Value);
        }));
        fsm.GetState("Wait").Transitions["OnClick"] = "Go";
        ok.AddComponent<ClickEvent>().fsm = (PlayMakerFSM)fsm.Owner;
    }

    /// <summary>
    /// The dungeon: once its map stands, the camera fades in and a click on an NPC of the map's
    /// "Actor" node asks the world to fight it (KillNpc); "GoFighting" leaves the map for the fight.
    /// </summary>
    static void DungeonScene(Fsm fsm)
    {
        FsmGameObject picked = fsm.Variables.GetFsmGameObject("picked");
        fsm.AddState("Load", new Until(f => UnGfx.FindNode(f.GameObject.transform, "Actor") != null))
            .Transitions[Fsm.FinishedEvent] = "Show";
        fsm.AddState("Show", new Do(f =>
        {
            f.Owner.SendMessage("DoFadeIn");
            foreach (Transform npc in UnGfx.FindNode(f.GameObject.transform, "Actor"))
            {
                ClickEvent click = npc.GetComponent<ClickEvent>();
                if (click == null)
                    click = npc.gameObject.AddComponent<ClickEvent>();
                click.fsm = (PlayMakerFSM)f.Owner;
                click.eventName = "Pick";
                click.picked = picked;
            }
        })).Transitions[Fsm.FinishedEvent] = "Idle";
        fsm.AddState("Idle").Transitions["Pick"] = "Pick";
        fsm.AddState("Pick", new Do(f => f.Owner.SendMessage("KillNpc", int.Parse(picked.Value.name))))
            .Transitions[Fsm.FinishedEvent] = "Idle";
        fsm.AddState("GoFighting", new Do(f =>
        {
            DungeonWorld.Instance.OnUnLoadMap();
            Load("FightingZone");
        }));
        fsm.GlobalTransitions["GoFighting"] = "GoFighting";
    }

    /// <summary>The dungeon's quit button: "OnClick" (a click, or Dungeon leaving) unloads the map and goes back to the region.</summary>
    static void QuitDungeon(Fsm fsm)
    {
        fsm.AddState("Wait").Transitions["OnClick"] = "Quit";
        fsm.AddState("Quit", new Do(f =>
        {
            if (DungeonWorld.Instance != null)
                DungeonWorld.Instance.OnUnLoadMap();
            Load("RegionalMap");
        }));
        fsm.GameObject.AddComponent<ClickEvent>().fsm = (PlayMakerFSM)fsm.Owner;
    }

    /// <summary>A graph of effects only (a camera's fade or shake): each event plays, then it idles.</summary>
    static void Events(Fsm fsm, params string[] events)
    {
        fsm.AddState("Idle");
        foreach (string e in events)
        {
            fsm.AddState(e).Transitions[Fsm.FinishedEvent] = "Idle";
            fsm.GlobalTransitions[e] = e;
        }
    }

    /// <summary>
    /// The scene's touch or NGUI event proxy: a click on the object sends the FSM its event, with the
    /// object in a variable when one is given.
    /// </summary>
    public class ClickEvent : MonoBehaviour
    {
        public PlayMakerFSM fsm;
        public string eventName = "OnClick";
        public FsmGameObject picked;

        void OnClick()
        {
            if (picked != null)
                picked.Value = gameObject;
            fsm.SendEvent(eventName);
        }
    }
}
