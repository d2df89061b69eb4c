/*
 * Copies the world position of the owner-default GameObject into dodgePos. It does this once on
 * entering the state, or every frame when everyFrame is set.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [Tooltip("Get Actor's Dodge pos")]
	[ActionCategory("Actor")]
    public class GetActorDodgePos : FsmStateAction
    {
		[RequiredField]
        [CheckForComponent(typeof(Actor))]
        public FsmOwnerDefault gameObject;

		[UIHint(UIHint.Variable)]
		public FsmVector3 dodgePos;

        public bool everyFrame;

        public override void Reset()
        {
            this.dodgePos = null;
            this.everyFrame = false;
        }

        public override void OnEnter()
        {
            this.DoGetPos();
            if (!this.everyFrame)
                base.Finish();
        }

        public override void OnUpdate()
        {
            this.DoGetPos();
        }

		private void DoGetPos()
		{
			GameObject go = base.Fsm.GetOwnerDefaultTarget(gameObject);
			// A missing target leaves dodgePos unchanged, and with everyFrame off the action still
			// finishes.
			if (go == null)
				return;

			Vector3 pos = go.transform.position;

			this.dodgePos.Value = pos;
		}
    }
}
