// Stand-in for UnityEngine's Input: there is no mouse, keyboard or sensor, so every input reads as idle.
namespace UnityEngine
{
    public sealed class Input
    {
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static Vector3 acceleration { get { return Vector3.zero; } }
        public static bool GetMouseButton(int button) { return false; }
    }
}
