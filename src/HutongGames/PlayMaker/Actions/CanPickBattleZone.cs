/*
 * Writes true into the block variable when the ActorManager's leftAutoTime is zero or less, and
 * false while it is still positive.
 */
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.UI)]
	[Tooltip("Clamps the position of ortho camera in screen.")]
    public class CanPickBattleZone : FsmStateAction
	{
        [ActionSection("Storage")]
        public FsmBool block;

		public override void Reset()
		{
			block = false;
		}

        public override void OnEnter()
        {
                block.Value = ActorManager.Instance.leftAutoTime > 0 ? false : true;
                Finish();
        }
	}
}
