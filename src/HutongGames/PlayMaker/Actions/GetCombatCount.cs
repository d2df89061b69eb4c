/*
 * Stores the number of entries in FightingDataProxy.Instance.datas into count and then finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Actor"), Tooltip("Count items from a CombatList component")]
	public class GetCombatCount : FsmStateAction
	{
		[ActionSection("Set up"), CheckForComponent(typeof(FightingDataProxy)), RequiredField, Tooltip("The gameObject with the CombatList component")]
		public FsmOwnerDefault gameObject;
		
		[ActionSection("Storage"), UIHint(UIHint.FsmInt), Tooltip("Store the count value")]
		public FsmInt count;
		
		public override void Reset()
		{
			this.gameObject = null;
			this.count = null;
		}
		
		public override void OnEnter()
		{
			GameObject go = base.Fsm.GetOwnerDefaultTarget(this.gameObject);
			// With no owner GameObject or no proxy, the method returns before Finish, so the
			// action stays active without writing count.
			if (go == null)
			{
				return;
			}
			FightingDataProxy script = FightingDataProxy.Instance;
			if (script == null)
			{
				return;
			}
			// A null datas array skips the write but still finishes, leaving count unchanged.
			if (script.datas != null)
			{
				this.count.Value = script.datas.Length;
			}
			base.Finish();
		}
	}
}
