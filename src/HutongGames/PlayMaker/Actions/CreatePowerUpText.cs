/*
 * Spawns a pooled power-up label that follows the owner object, with its kind given by the type
 * variable or, when type is None, by FightingDataProxy's current power-up. A current power-up of 0
 * means there is nothing to show, so the action finishes without spawning. The label's height
 * above the actor depends on haveSkill and the screen width, and a set time despawns it after that
 * delay.
 */
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("GameLogic")]
    public class CreatePowerUpText : FsmStateAction
	{
		[RequiredField]
		[Tooltip("which game object to attach")]
		public FsmOwnerDefault gameObject;

		[RequiredField]
		[UIHint(UIHint.Prefab)]
		[Tooltip("GameObject or prefab to spawn")]
		public FsmGameObject prefabObject;

		[RequiredField]
		[UIHint(UIHint.Variable)]
		[ObjectType(typeof(SpawnPool))]
        public FsmObject pool;

        [RequiredField]
        [UIHint(UIHint.Variable)]
        [ObjectType(typeof(Actor))]
        public FsmObject actor;

		[Tooltip("Delta Position")]
		public FsmBool haveSkill;

		[Tooltip("Show Time")]
		public FsmFloat time = 0.5f;

		public FsmInt type = 0;

		public override void Reset()
		{
			gameObject = null;
			haveSkill = false;
			time = null;
			pool = null;
			prefabObject = null;
			type = null;
		}

		public override void OnEnter()
        {
			//Get game object
            UnityEngine.GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			// Returning here skips Finish, so the action stays running in its state.
			if (go == null || pool.Value == null || prefabObject.Value == null)
			{
				return;
			}
			int t = 0;
			if(type.IsNone)
			{
			    t = FightingDataProxy.Instance.GetCurPowerUp();
			    if(t == 0)
			    {
			        Finish();
			        return;
			    }
			}
			else
			{
				t = type.Value;
			}

			//Spawn Prefab
            SpawnPool p = pool.Value as SpawnPool;
			UnityEngine.Transform clone = p.Spawn(prefabObject.Value.transform);
			//Set Parent Node
			PowerUpText ui3d = clone.GetComponent<PowerUpText>();
            float delta = 0f;
            // With haveSkill the base offset is larger: 124 or 102 instead of 60 or 48. The larger
            // value in each pair applies when the screen is at least 1280 pixels wide.
            if (haveSkill.Value)
            {
                delta = UnityEngine.Screen.width >= 1280 ? 124 : 102;
            }
            else
            {
                delta = UnityEngine.Screen.width >= 1280 ? 60 : 48;
            }
            Actor a = actor.Value as Actor;
            float delta1 = a.CaluateDeltaY(ui3d, delta);
		    ui3d.deltaPos = new UnityEngine.Vector3 (0f, a.height * 1.5f + delta1, 0);
            ui3d.followNode = go.transform;
			// SetType receives either the explicit type value or the non-zero current power-up
			// read above.
			ui3d.SetType(t);
			if (!time.IsNone)
			{
                p.Despawn(clone, time.Value);
			}

            Finish();
        }

	}
}
