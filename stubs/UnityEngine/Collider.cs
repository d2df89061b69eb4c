// Stand-in for UnityEngine's Collider and BoxCollider: holders of enabled, center and size; there is no physics.
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set { enabledValue = value; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
    }
}
