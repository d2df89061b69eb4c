/*
 * Turns UI input on or off by setting the event mask of the UICamera on the object tagged "GUI
 * Camera". If no object has that tag, the action finishes without changing anything.
 */
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.UI)]
	[Tooltip("Clamps the position of ortho camera in screen.")]
    public class BlockUIInput : FsmStateAction
	{
        public FsmBool block;

		public override void Reset()
		{
			block = false;
		}

		public override void OnEnter()
		{
			UnityEngine.GameObject c = UnityEngine.GameObject.FindGameObjectWithTag("GUI Camera");
			if(c == null)
			{
				Finish();
				return;
			}
			UICamera camera = c.GetComponent<UICamera>();
			// A mask of 0 makes the camera receive no events. With block false, only the UILayer
			// layer receives them.
			UnityEngine.LayerMask layerMask = (UnityEngine.LayerMask) (0);
			if (!block.Value)
			{
	            layerMask = (UnityEngine.LayerMask) (1 << UnityEngine.LayerMask.NameToLayer("UILayer"));
			}
            camera.eventReceiverMask = layerMask;
			Finish();
		}
	}
}
