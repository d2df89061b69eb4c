// Stand-in for UnityEngine's immediate-mode GUI: nothing is drawn, so no button is ever pressed.
namespace UnityEngine
{
    public class GUI
    {
        public static bool Button(Rect position, string text) { return false; }
    }
}
