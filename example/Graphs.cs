// The scenes' PlayMaker graphs, the host's part of the scenes and prefabs, in plain code: each FSM
// that the game drives gets its states, transitions and variables when it is made. Graphs.*.cs hold
// them by scene; each checks whether the FSM is one of its own.
using System;
using HutongGames.PlayMaker;
using UnityEngine;

public static partial class Graphs
{
    public static void Build(PlayMakerFSM owner)
    {
        Region(owner);
        Fighting(owner);
        Login(owner);
    }

    /// <summary>RegionalMap: the world (GoMap), the player's role and the other players.</summary>
    static partial void Region(PlayMakerFSM owner);
    /// <summary>FightingZone and Dungeon worlds, the fight from each scene, the result and the fighters.</summary>
    static partial void Fighting(PlayMakerFSM owner);
    /// <summary>The Login scene's update chain.</summary>
    static partial void Login(PlayMakerFSM owner);

    /// <summary>An action of plain code: runs its body on entering the state, then finishes.</summary>
    public class Do : FsmStateAction
    {
        readonly Action<Fsm> body;
        public Do(Action<Fsm> body) { this.body = body; }
        public override void OnEnter() { body(Fsm); Finish(); }
    }

    /// <summary>An action that finishes in the first frame in which its condition holds.</summary>
    public class Until : FsmStateAction
    {
        readonly Func<Fsm, bool> done;
        public Until(Func<Fsm, bool> done) { this.done = done; }
        public override void OnEnter() { OnUpdate(); }
        public override void OnUpdate() { if (Active && done(Fsm)) Finish(); }
    }
}
