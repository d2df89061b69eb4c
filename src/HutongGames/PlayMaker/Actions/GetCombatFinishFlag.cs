/*
 * Writes the result of FightingDataProxy.Instance.IsAllFinished into isFinished, once on enter or
 * every frame when everyFrame is set. This lets a state wait until the proxy reports that
 * everything has finished.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Actor"), Tooltip("Count items from a CombatList component")]
	public class GetCombatFinishFlag : FsmStateAction
	{
		[ActionSection("Set up"), CheckForComponent(typeof(FightingDataProxy)), RequiredField, Tooltip("The gameObject with the CombatList component")]
		public FsmOwnerDefault gameObject;
		
		[ActionSection("Storage"), UIHint(UIHint.FsmBool), Tooltip("Store the count value")]
		public FsmBool isFinished;
		public bool everyFrame;
		
		public override void Reset()
		{
			this.gameObject = null;
			this.isFinished = null;
			this.everyFrame = false;
		}
		
		public override void OnEnter()
		{
			this.DoGetFinished();
			if (!this.everyFrame)
			{
				base.Finish();
			}
		}
		
		public override void OnUpdate()
		{
			this.DoGetFinished();
		}
		
		public void DoGetFinished()
		{
			// The owner GameObject serves only as a guard. Without it, or without a proxy
			// instance, isFinished is not written on that call.
			GameObject go = base.Fsm.GetOwnerDefaultTarget(this.gameObject);
			if (go == null)
			{
				return;
			}
			FightingDataProxy script = FightingDataProxy.Instance;
			if (script == null)
			{
				return;
			}
			this.isFinished.Value = script.IsAllFinished();
		}
	}
}
