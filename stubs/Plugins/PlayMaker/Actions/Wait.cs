// Replacement for PlayMaker's stock Wait action: finishes (or sends its event) after a time.
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class Wait : FsmStateAction
    {
        public FsmFloat time;
        public FsmEvent finishEvent;

        private float startTime;

        public override void Reset()
        {
            time = 1f;
            finishEvent = null;
        }

        public override void OnEnter()
        {
            startTime = Time.time;
            OnUpdate();
        }

        public override void OnUpdate()
        {
            if (!Active || Time.time - startTime < time.Value)
                return;
            Finish();
            if (finishEvent != null)
                Fsm.Event(finishEvent);
        }
    }
}
