// Stand-in for Unity's UnityEngine.GUILayoutUtility (the Unity Editor is not available here).
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class GUILayoutUtility
    {
        // The rect of the last layout control or group (Unity gives a dummy rect in the Layout pass).
        public static Rect GetLastRect()
        {
            return Gui.LastRect;
        }
    }
}
