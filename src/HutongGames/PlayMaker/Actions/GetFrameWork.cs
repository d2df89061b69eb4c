/*
 * Stores the GameObject of FrameWork.Instance in gameObject and finishes; if no instance exists,
 * the variable keeps its previous value.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.StateMachine)]
	[Tooltip("Get FrameWork GameObject")]
	public class GetFrameWork : FsmStateAction
	{
		[ActionSection("Storage")]
		[UIHint(UIHint.Variable)]
		public FsmGameObject gameObject;

		public override void Reset()
		{
			gameObject = null;
		}

		public override void OnEnter()
		{
			if (FrameWork.Instance != null)
			{
				gameObject.Value = FrameWork.Instance.gameObject;
			}
			Finish();
		}
	}
}
