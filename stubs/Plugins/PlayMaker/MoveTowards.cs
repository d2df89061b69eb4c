// Replacement for PlayMaker's stock MoveTowards action: moves the GameObject towards a target object or
// position each frame at a top speed, and finishes within a distance of it.
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Each frame, steps the GameObject at up to maxSpeed per second towards the target object,
    /// offset locally by targetPosition when that is set, or else towards the world targetPosition.
    /// Finishes once it is nearer than finishDistance.
    /// </summary>
    [ActionCategory(ActionCategory.Transform)]
    [Tooltip("Moves a Game Object towards a Target. Optionally sends an event when successful.")]
    public class MoveTowards : FsmStateAction
    {
        public FsmOwnerDefault gameObject = new FsmOwnerDefault();
        [Tooltip("A target GameObject to move towards. Or use a world Target Position below.")]
        public FsmGameObject targetObject = new FsmGameObject { UseVariable = true };
        [Tooltip("A world position if no Target Object. Otherwise used as a local offset from the Target Object.")]
        public FsmVector3 targetPosition = new FsmVector3 { UseVariable = true };
        [Tooltip("Ignore any height difference in the target.")]
        public FsmBool ignoreVertical = false;
        [Tooltip("The maximum movement speed.")]
        public FsmFloat maxSpeed = 10f;
        [Tooltip("Distance at which the move is considered finished.")]
        public FsmFloat finishDistance = 1f;

        public override void OnUpdate()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            GameObject target = targetObject.Value;
            if (go == null || (target == null && targetPosition.IsNone))
                return;
            Vector3 to = target == null ? targetPosition.Value
                : targetPosition.IsNone ? target.transform.position : target.transform.TransformPoint(targetPosition.Value);
            if (ignoreVertical.Value)
                to.y = go.transform.position.y;
            go.transform.position = Vector3.MoveTowards(go.transform.position, to, maxSpeed.Value * Time.deltaTime);
            if ((go.transform.position - to).magnitude < finishDistance.Value)
                Finish();
        }
    }
}
