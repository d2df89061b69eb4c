// Replacement for PlayMaker's FsmStateAction: the base of an action run by an FSM state.
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public abstract class FsmStateAction
    {
        public bool Enabled = true;

        public Fsm Fsm { get; private set; }
        public FsmState State { get; private set; }
        /// <summary>The GameObject that owns the FSM.</summary>
        public GameObject Owner { get { return Fsm == null ? null : Fsm.GameObject; } }
        public bool Active { get; internal set; }
        public bool Finished { get; internal set; }
        internal bool Entered;

        internal void Init(FsmState state)
        {
            State = state;
            Fsm = state.Fsm;
        }

        public virtual void Reset() {}
        public virtual void OnEnter() {}
        public virtual void OnUpdate() {}
        public virtual void OnLateUpdate() {}
        public virtual void OnExit() {}

        /// <summary>Ends this action; the state sends FINISHED once all its actions are done.</summary>
        public void Finish()
        {
            Active = false;
            Finished = true;
            if (State != null)
                State.ActionFinished();
        }

        public void LogError(string text)
        {
            Debug.LogError(FormatLog(text));
        }

        private string FormatLog(string text)
        {
            string where = Fsm == null ? "" : Fsm.Name + " : " + (State == null ? "" : State.Name) + " : ";
            return where + GetType().Name + " : " + text;
        }
    }
}
