/*
 * Spawns a floating label from a pool that follows the owner object and shows the current skill
 * name from FightingDataProxy. Its height is the actor's height times 1.5 plus an offset from the
 * actor's CaluateDeltaY, whose base is chosen by screen width. When a time is set, the pool
 * despawns the label after that many seconds.
 */
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("GameLogic")]
    public class CreateFightingText : FsmStateAction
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

        [Tooltip("Show Time")]
        public FsmFloat time = 0.5f;

        public override void Reset()
        {
            gameObject = null;
            // Reset sets time to null, which replaces the 0.5 default from the field initializer.
            time = null;
            pool = null;
            prefabObject = null;
            actor = null;
        }

        public override void OnEnter()
        {
            //Get game object
            UnityEngine.GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            // This path returns without calling Finish, so the action stays active in this state.
            if (go == null || pool.Value == null || prefabObject.Value == null)
            {
                return;
            }

            //Spawn Prefab
            SpawnPool p = pool.Value as SpawnPool;
            UnityEngine.Transform clone = p.Spawn(prefabObject.Value.transform);
            //Set Parent Node
            UILabel3D ui3d = clone.GetComponent<UILabel3D>();
            ui3d.followNode = go.transform;
            ui3d.label.text = FightingDataProxy.Instance.GetCurSkillName();
            Actor a = actor.Value as Actor;
            // The base offset is 78 when the screen is at least 1280 pixels wide and 68 otherwise.
            // For example, at 1920 wide the base is 78.
            float delta = UnityEngine.Screen.width >= 1280 ? 78 : 68;

            float delta1 = a.CaluateDeltaY(ui3d, delta);
            ui3d.deltaPos = new UnityEngine.Vector3 (0f, a.height * 1.5f + delta1, 0);
            // When time is None, the label is never despawned by this action.
            if (!time.IsNone)
            {
                p.Despawn(clone, time.Value);
            }

            Finish();
        }

    }
}
