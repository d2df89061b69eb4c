// The RegionalMap scene's graphs: the world's (the map and the player's role placed on entering and on
// GoMap), the player's role and the other players walking to a target, and the robbery view's caravans.
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

public static partial class Graphs
{
    static partial void Region(PlayMakerFSM owner)
    {
        Fsm fsm = owner.Fsm;
        if (owner.GetComponent<RegionWorld>() != null)
            RegionGraphs.WorldGraph(fsm);
        else if (owner.GetComponent<RegionalRole>() != null)
            RegionGraphs.Walker(fsm, 5f, new Do(f =>
                RegionGraphs.Arrive(f.GameObject.GetComponent<RegionalRole>(), f.GetFsmGameObject("target").Value.name)));
        else if (owner.GetComponent<RobotPlayer>() != null)
            RegionGraphs.Walker(fsm, 2f);
        else if (owner.GetComponent<RobberyCar>() != null)
            RegionGraphs.Caravan(fsm);
    }

    static class RegionGraphs
    {
        const string Teleport = "teleport:";

        /// <summary>
        /// "Start" waits for the world to be WorldMgr's and for the actor list, which names the map (waitNet
        /// is set when it comes while the level loads; it is there already when the level is entered again).
        /// Then the map of WorldMgr.MapId is placed under the world (from the pool, or made from its MapRes
        /// prefab and pooled as DungeonWorld does) and the role is made by CreateRegionRole; one frame later
        /// the role stands at WorldMgr.SpawnPos. "Map" then sends the spot GoMap brought (a jump's or a
        /// teleport's) and asks for the map's players; leaving "Map" returns the map, the players and the
        /// role to the pool. GoMap (JumpMap's event) leads to "GoMap" from any state.
        /// </summary>
        public static void WorldGraph(Fsm fsm)
        {
            FsmString pos = fsm.Variables.GetFsmString("pos");
            FsmGameObject map = fsm.Variables.GetFsmGameObject("map"), role = fsm.Variables.GetFsmGameObject("role");
            FsmInt mapId = fsm.Variables.GetFsmInt("mapId");
            int frame = 0;
            FsmBool waitNet = fsm.Variables.GetFsmBool("waitNet");
            fsm.AddState("Start", new Until(f => WorldMgr.Instance.world != null
                && (waitNet.Value || ActorManager.Instance.GetMainPlayer() != null)))
                .Transitions[Fsm.FinishedEvent] = "LoadMap";
            fsm.AddState("GoMap", new Do(f => pos.Value = Fsm.EventData.StringData))
                .Transitions[Fsm.FinishedEvent] = "LoadMap";
            fsm.AddState("LoadMap", new GetCurMapId { id = mapId }, new Do(f => map.Value = PlaceMap(mapId.Value)))
                .Transitions[Fsm.FinishedEvent] = "CreateRole";
            fsm.AddState("CreateRole",
                new CreateRegionRole { gameObject = role, spawnPoint = new FsmVector3 { UseVariable = true } })
                .Transitions[Fsm.FinishedEvent] = "PlaceRole";
            fsm.AddState("PlaceRole", new Do(f => frame = Time.frameCount), new Until(f => Time.frameCount > frame + 1))
                .Transitions[Fsm.FinishedEvent] = "Map";
            fsm.AddState("Map", new Do(f => EnterMap(pos)), new OnMap { map = map, role = role });
            fsm.GlobalTransitions["GoMap"] = "GoMap";
            fsm.StartState = "Start";
        }

        static GameObject PlaceMap(int id)
        {
            WorldMgr mgr = WorldMgr.Instance;
            string name = mgr.GetMapName(id);
            GameObject map = GameObjectPool.AllocateMap(name);
            if (map == null)
            {
                map = (GameObject)Object.Instantiate(mgr.LoadMapPrefab(id));
                map.name = name;
                GameObjectPool.CacheObject(map, name, GOPoolType.Map);
            }
            UnGfx.Attach(mgr.world.transform, map.transform);
            return map;
        }

        /// <summary>A jump stores its spot, a teleport its map and the map left (which leads the auto-path on).</summary>
        static void EnterMap(FsmString pos)
        {
            WorldMgr mgr = WorldMgr.Instance;
            if (pos.Value.StartsWith(Teleport))
                mgr.Teleport(int.Parse(pos.Value.Substring(Teleport.Length)));
            else if (pos.Value != "")
                mgr.OnGoMap(pos.Value);
            pos.Value = "";
            mgr.RequestMapPlayers();
        }

        /// <summary>
        /// Being on the map: the world boss's bar may show (BossSystem.inRegional); leaving the state returns
        /// the map and the role to the pool while the world stands.
        /// </summary>
        class OnMap : FsmStateAction
        {
            public FsmGameObject map, role;

            public override void OnEnter()
            {
                BossSystem.Instance.inRegional = true;
                BossSystem.Instance.OnHudCreated();
            }

            public override void OnExit()
            {
                BossSystem.Instance.inRegional = false;
                if (WorldMgr.Instance == null || WorldMgr.Instance.world == null)
                    return;
                WorldMgr.Instance.OnMapDestroy(map.Value);
                if (role.Value != null)
                    role.Value.GetComponent<RegionalRole>().OnMapDestroy();
                map.Value = role.Value = null;
            }
        }

        /// <summary>
        /// "Target Set" walks to the variable target ("Run"), then runs the arrival actions; "StopRun" stops.
        /// </summary>
        public static void Walker(Fsm fsm, float speed, params FsmStateAction[] arrive)
        {
            fsm.AddState("Idle");
            fsm.AddState("Run", new MoveTowards { targetObject = fsm.Variables.GetFsmGameObject("target"),
                ignoreVertical = true, maxSpeed = speed, finishDistance = 0.1f }).Transitions[Fsm.FinishedEvent] = "Arrive";
            fsm.AddState("Arrive", arrive).Transitions[Fsm.FinishedEvent] = "Idle";
            fsm.GlobalTransitions["Target Set"] = "Run";
            fsm.GlobalTransitions["StopRun"] = "Idle";
            fsm.StartState = "Idle";
        }

        /// <summary>
        /// The role at a spot enters it (its NPC dialog opens); at a teleport it goes to the map the
        /// teleport names, arriving at that map's teleport back.
        /// </summary>
        public static void Arrive(RegionalRole role, string node)
        {
            int spot;
            if (node.StartsWith(Teleport))
                WorldMgr.Instance.GoMapPos(int.Parse(node.Substring(Teleport.Length)), Teleport + WorldMgr.Instance.MapId);
            else if (int.TryParse(node, out spot))
                role.EnterNpcSpawn(spot);
        }

        /// <summary>
        /// Robbery sends "Go" before it sets the variables: the caravan drives (from the next frame) to its
        /// road's target, where it asks Robbery (gameObj) for the next one: either a new caravan comes and
        /// this one drives on to RobberyCar.endpos, or Robbery sends "GoBack" and it drives back to start
        /// first.
        /// </summary>
        public static void Caravan(Fsm fsm)
        {
            FsmVector3 to = new FsmVector3();
            fsm.AddState("Idle");
            fsm.AddState("Go", new MoveTowards { targetObject = fsm.Variables.GetFsmGameObject("target"),
                ignoreVertical = true, maxSpeed = 200f }).Transitions[Fsm.FinishedEvent] = "Next";
            fsm.AddState("Next", new Do(f => f.GetFsmGameObject("gameObj").Value.SendMessage("CreateCar")))
                .Transitions[Fsm.FinishedEvent] = "Leave";
            fsm.AddState("Leave", new Do(f => to.Value = Along(f, f.GameObject.GetComponent<RobberyCar>().endpos)),
                new MoveTowards { targetPosition = to, maxSpeed = 200f }).Transitions[Fsm.FinishedEvent] = "End";
            fsm.AddState("End");
            fsm.AddState("GoBack", new Do(f => to.Value = Along(f, f.GetFsmFloat("start").Value)),
                new MoveTowards { targetPosition = to, maxSpeed = 200f }).Transitions[Fsm.FinishedEvent] = "Go";
            fsm.GlobalTransitions["Go"] = "Go";
            fsm.GlobalTransitions["GoBack"] = "GoBack";
            fsm.StartState = "Idle";
        }

        /// <summary>The world position at local x on the caravan's road.</summary>
        static Vector3 Along(Fsm fsm, float x)
        {
            Transform car = fsm.GameObject.transform;
            Vector3 local = car.localPosition;
            local.x = x;
            return car.parent.TransformPoint(local);
        }
    }
}
