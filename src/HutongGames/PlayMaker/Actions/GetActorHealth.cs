/*
 * Reads CurrentHealth from the Actor component on the owner-default GameObject into intVariable,
 * once or every frame when everyFrame is set. The Actor is found once and kept in a field, so
 * later frames reuse it.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [Tooltip("Set Actor's Health")]
	[ActionCategory("Actor")]
    public class GetActorHealth : FsmStateAction
    {
		[RequiredField]
        [CheckForComponent(typeof(Actor))]
        public FsmOwnerDefault gameObject;

		[UIHint(UIHint.Variable)]
		public FsmInt intVariable;
        public bool everyFrame;

        private Actor actor;

        public override void Reset()
        {
            this.intVariable = null;
            this.everyFrame = false;
            this.actor = null;
        }

        public override void OnEnter()
        {
            this.DoGetHealth();
            if (!this.everyFrame)
                base.Finish();
        }

        public override void OnUpdate()
        {
            this.DoGetHealth();
        }

        private void DoGetHealth()
        {
            // The Actor is only fetched while the field is null. Reset clears the field, so the
            // next run looks it up again.
            if(actor == null)
            {
                GameObject go = base.Fsm.GetOwnerDefaultTarget(gameObject);
                if (go == null)
                    return;

                actor = go.GetComponent<Actor>();
                // Without an Actor component, intVariable keeps its old value and the lookup is
                // tried again on the next call.
                if (actor == null)
                    return;
            }

            this.intVariable.Value = actor.CurrentHealth;
        }
    }
}
