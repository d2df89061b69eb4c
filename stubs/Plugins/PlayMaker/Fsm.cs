// Replacement for PlayMaker's Fsm: states with their actions, event transitions and the FSM's variables.
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    /// <summary>
    /// Holds an FSM's states, each with its actions and event-name transitions, plus the global
    /// transitions and the variables. Start enters StartState, which is the first state added
    /// unless it was set. Event looks in the active state's transitions first and then in the
    /// global ones. SetState exits the current state before entering the next. Update resets a
    /// counter, so more than 1000 state changes between two Update calls are logged and refused
    /// rather than looping forever.
    /// </summary>
    public class Fsm
    {
        public const string FinishedEvent = "FINISHED";
        private const int MaxLoopCount = 1000;

        /// <summary>Data passed along with the next event.</summary>
        public static FsmEventData EventData = new FsmEventData();

        public string Name = "FSM";
        public readonly MonoBehaviour Owner;
        public readonly FsmVariables Variables = new FsmVariables();
        public readonly List<FsmState> States = new List<FsmState>();
        /// <summary>Events that lead to a state whatever the active state is.</summary>
        public readonly Dictionary<string, string> GlobalTransitions = new Dictionary<string, string>();
        public string StartState;

        public FsmState ActiveState { get; private set; }
        public bool Started { get; private set; }
        private int loopCount;

        public Fsm(MonoBehaviour owner)
        {
            Owner = owner;
        }

        public GameObject GameObject
        {
            get { return Owner == null ? null : Owner.gameObject; }
        }

        public FsmState AddState(string name, params FsmStateAction[] actions)
        {
            FsmState state = new FsmState(this, name);
            state.Actions.AddRange(actions);
            States.Add(state);
            if (StartState == null)
                StartState = name;
            return state;
        }

        public FsmState GetState(string name)
        {
            foreach (FsmState state in States)
                if (state.Name == name)
                    return state;
            return null;
        }

        /// <summary>Enters the start state (done by PlayMakerFSM on Start).</summary>
        public void Start()
        {
            if (Started)
                return;
            Started = true;
            if (ActiveState == null && StartState != null)
                SetState(StartState);
        }

        public void Update()
        {
            loopCount = 0;
            if (ActiveState != null)
                ActiveState.OnUpdate();
        }

        public void LateUpdate()
        {
            if (ActiveState != null)
                ActiveState.OnLateUpdate();
        }

        public void Stop()
        {
            if (ActiveState != null)
                ActiveState.OnExit();
            ActiveState = null;
            Started = false;
        }

        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent != null)
                Event(fsmEvent.Name);
        }

        /// <summary>Moves to the state the active state's (or a global) transition on this event names.</summary>
        public void Event(string eventName)
        {
            if (string.IsNullOrEmpty(eventName))
                return;
            string target;
            if (ActiveState != null && ActiveState.Transitions.TryGetValue(eventName, out target))
                SetState(target);
            else if (GlobalTransitions.TryGetValue(eventName, out target))
                SetState(target);
        }

        public void SetState(string stateName)
        {
            FsmState next = GetState(stateName);
            if (next == null)
            {
                Debug.LogError(Name + ": no state " + stateName);
                return;
            }
            if (++loopCount > MaxLoopCount)
            {
                Debug.LogError(Name + ": loop count above " + MaxLoopCount + " entering " + stateName);
                return;
            }
            Started = true;
            if (ActiveState != null)
                ActiveState.OnExit();
            ActiveState = next;
            next.OnEnter();
        }

        /// <summary>The owner, or the GameObject the field names.</summary>
        public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
        {
            if (ownerDefault == null || ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner)
                return GameObject;
            return ownerDefault.GameObject == null ? null : ownerDefault.GameObject.Value;
        }

        public FsmFloat GetFsmFloat(string name) { return Variables.GetFsmFloat(name); }
        public FsmGameObject GetFsmGameObject(string name) { return Variables.GetFsmGameObject(name); }
    }
}
