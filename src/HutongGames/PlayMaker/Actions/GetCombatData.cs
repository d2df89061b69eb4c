/*
 * Reads one CombatData entry from FightingDataProxy.Instance.datas and splits it into FSM
 * variables. These are the attacker's GameObject, the skill type as an int, the power-up value,
 * and the GameObject of the first hurt entry's target. The action finishes inside OnEnter and logs
 * an error when the proxy or the entry is null.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Actor"), Tooltip("Count items from a CombatList component")]
	public class GetCombatData : FsmStateAction
	{
		[ActionSection("Set up"), CheckForComponent(typeof(FightingDataProxy)), RequiredField, Tooltip("The gameObject with the CombatList component")]
		public FsmOwnerDefault gameObject;
		
		[UIHint(UIHint.Variable), Tooltip("The index to retrieve the item from")]
		public FsmInt atIndex;
		
		[ActionSection("Data Storage"), UIHint(UIHint.Variable)]
		public FsmGameObject attacker;
		
		[UIHint(UIHint.Variable)]
		public FsmGameObject target;
		
		[UIHint(UIHint.Variable)]
		public FsmInt skillType;
		
		[UIHint(UIHint.Variable)]
		public FsmInt powerUp;
		
		public override void Reset()
		{
			this.gameObject = null;
			this.atIndex = null;
			this.attacker = null;
			this.target = null;
			this.skillType = null;
			this.powerUp = null;
		}
		
		public override void OnEnter()
		{
			FightingDataProxy script = FightingDataProxy.Instance;
			CombatData data = null;

			if (script == null)
			{
				Debugger.LogError("GetCombatData FightingDataProxy is null");
				base.Finish();
				return;
			}
			// When atIndex is None, the proxy's own index selects the entry. Otherwise
			// atIndex.Value does, so atIndex 2 reads datas[2].
			if (this.atIndex.IsNone)
			{
				data = script.datas[script.index];
			}
			else
			{
				data = script.datas[this.atIndex.Value];
			}
			if (data == null)
			{
				Debugger.LogError("GetCombatData CombatData is null");
				base.Finish();
				return;
			}

			UnGfx.Assert((object)data.attack, "GetCombatData data.attack is null");
			this.attacker.Value = data.attack.gameObject;
			this.skillType.Value = (int)data.skillType;
			this.powerUp.Value = data.powerUp;

			// Only the first element of hurtDatas supplies target; later hurt entries are not read
			// here.
			UnGfx.Assert((object)data.hurtDatas[0].target, "GetCombatData data.hurtDatas[0].target is null");
			this.target.Value = data.hurtDatas[0].target.gameObject;
			base.Finish();
		}
	}
}
