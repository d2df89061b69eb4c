/*
 * Copies WorldMgr.Instance.MapId into id and finishes at once; when id is None nothing is read,
 * but the action still finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("GameLogic")]
	public class GetCurMapId : FsmStateAction
	{
		[ActionSection("Storage"), UIHint(UIHint.Variable)]
		public FsmInt id;

		public override void Reset()
		{
			this.id = null;
		}

		public override void OnEnter()
		{
			if (!this.id.IsNone)
			{
				this.id.Value = WorldMgr.Instance.MapId;
			}
			base.Finish();
		}
	}
}
