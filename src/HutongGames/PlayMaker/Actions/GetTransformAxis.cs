/*
 * Copies a game object's world-space up, right or forward direction into a Vector3 variable, once
 * on entering the state, or on every update while everyFrame is set.
 */
using UnityEngine;


namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Gets the value of the specified Input Axis and stores it in a Float Variable. See Unity Input Manager doc.")]
	[ActionCategory(ActionCategory.GameObject)]
	public class GetTransformAxis : FsmStateAction
	{
        [RequiredField]
        public FsmGameObject gameObject;
        [RequiredField]
        public Axis axis;
		[UIHint(UIHint.Variable)]
		[RequiredField]
		public FsmVector3 store;
        public bool everyFrame;

        public enum Axis {
            Up=0,
            Right=1,
            Forward=2
        }

		public override void Reset()
		{
			gameObject = new FsmGameObject{UseVariable = true};
			store = null;
			everyFrame = true;
            axis = Axis.Up;
		}

		public override void OnEnter()
		{
			DoGetAxis();
			
			// Without everyFrame, the action finishes after this single read, so OnUpdate does not
			// keep refreshing the value.
			if (!everyFrame)
			{
				Finish();
			}
		}
		
		public override void OnUpdate()
		{
			DoGetAxis();
		}

		void DoGetAxis()
		{
            GameObject go = gameObject.Value;
            // With no object assigned, the stored vector keeps its previous value.
            if(go == null){
                return;
            }
            // Transform directions are unit-length vectors in world space.
            if(axis == Axis.Forward){
                store.Value = go.transform.forward;
            } else if(axis== Axis.Up) {
                store.Value = go.transform.up;
            } else if(axis == Axis.Right) {
                store.Value = go.transform.right;
            }
		}
	}
}
