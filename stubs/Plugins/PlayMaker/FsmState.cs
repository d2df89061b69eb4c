// Replacement for PlayMaker's FsmState: a named state running its actions and leaving on events.
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
    /// <summary>
    /// Runs a state's actions. Entering resets each action and activates the enabled ones, then
    /// calls OnEnter. Each pass goes only to active actions and stops early if an action changes
    /// the state. Once no action is active, the state sends FINISHED a single time. ActionFinished
    /// defers that check while a pass is running.
    /// </summary>
    public class FsmState
    {
        public readonly string Name;
        public readonly Fsm Fsm;
        public readonly List<FsmStateAction> Actions = new List<FsmStateAction>();
        /// <summary>Event name to the name of the state it leads to.</summary>
        public readonly Dictionary<string, string> Transitions = new Dictionary<string, string>();

        public bool Finished { get; private set; }
        private bool running;
        private int entries;

        public FsmState(Fsm fsm, string name)
        {
            Fsm = fsm;
            Name = name;
        }

        internal bool IsActive
        {
            get { return Fsm.ActiveState == this; }
        }

        internal void OnEnter()
        {
            Finished = false;
            ++entries;
            foreach (FsmStateAction action in Actions)
            {
                action.Init(this);
                action.Finished = false;
                action.Active = action.Enabled;
                action.Entered = action.Enabled;
            }
            RunActions(a => a.OnEnter());
        }

        internal void OnUpdate()
        {
            RunActions(a => a.OnUpdate());
        }

        internal void OnLateUpdate()
        {
            RunActions(a => a.OnLateUpdate());
        }

        internal void OnExit()
        {
            foreach (FsmStateAction action in Actions)
            {
                action.Active = false;
                if (action.Entered)
                {
                    action.Entered = false;
                    action.OnExit();
                }
            }
        }

        /// <summary>Calls step on each active action; stops when one of them moves the FSM to another state (or enters this one again).</summary>
        private void RunActions(System.Action<FsmStateAction> step)
        {
            int entry = entries;
            bool wasRunning = running;
            running = true;
            try
            {
                foreach (FsmStateAction action in Actions.ToArray())
                {
                    if (!action.Active)
                        continue;
                    step(action);
                    if (!IsActive || entries != entry)
                        return;
                }
            }
            finally
            {
                running = wasRunning;
            }
            CheckAllFinished();
        }

        internal void ActionFinished()
        {
            if (!running && IsActive)
                CheckAllFinished();
        }

        private void CheckAllFinished()
        {
            if (Finished || !IsActive)
                return;
            foreach (FsmStateAction action in Actions)
                if (action.Active)
                    return;
            Finished = true;
            Fsm.Event(Fsm.FinishedEvent);
        }
    }
}
