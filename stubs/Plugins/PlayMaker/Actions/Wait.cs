// Replacement for PlayMaker's stock Wait action: finishes after a time.
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Finishes once time seconds of scene time have passed since the state was entered.
    /// </summary>
    public class Wait : FsmStateAction
    {
        public FsmFloat time;

        private float startTime;

        public override void Reset()
        {
            time = 1f;
        }

        public override void OnEnter()
        {
            startTime = Time.time;
            OnUpdate();
        }

        public override void OnUpdate()
        {
            if (Active && Time.time - startTime >= time.Value)
                Finish();
        }
    }
}
