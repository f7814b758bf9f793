// Stand-in for Unity's UnityEditor.HandleUtility (the Unity Editor is not available here).
using UnityEngine;

namespace UnityEditor
{
    public static class HandleUtility
    {
        // No scene camera: every handle has size 1.
        public static float GetHandleSize(Vector3 position)
        {
            return 1f;
        }
    }
}
