/*
 * Copies the flag returned by FightingDataProxy.Instance.GetActorReadyFlag into isReady, once on
 * enter or every frame when everyFrame is set.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Actor"), Tooltip("Count items from a CombatList component")]
	public class GetActorReadyFlag : FsmStateAction
	{
		[ActionSection("Storage"), UIHint(UIHint.FsmBool), Tooltip("Store the count value")]
		public FsmBool isReady;
		public bool everyFrame;

		public override void Reset()
		{
			this.isReady = null;
			this.everyFrame = false;
		}

		public override void OnEnter()
		{
			this.DoGetFlag();
			if (!this.everyFrame)
			{
				base.Finish();
			}
		}

		public override void OnUpdate()
		{
			this.DoGetFlag();
		}

		public void DoGetFlag()
		{
			FightingDataProxy script = FightingDataProxy.Instance;
			// With no proxy instance, isReady is left as it was.
			if (script == null)
			{
				return;
			}
			this.isReady.Value = script.GetActorReadyFlag();
		}
	}
}
