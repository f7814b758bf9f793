// Stand-in for Unity's UnityEditor.Handles (the Unity Editor is not available here).
// There is no scene view to draw in: handles draw nothing and leave the values as they are.
using UnityEngine;

namespace UnityEditor
{
    public static class Handles
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 p1, Vector3 p2)
        {
        }

        public static void DrawSolidArc(Vector3 center, Vector3 normal, Vector3 from, float angle, float radius)
        {
        }

        public static void DrawWireArc(Vector3 center, Vector3 normal, Vector3 from, float angle, float radius)
        {
        }

        public static void Label(Vector3 position, string text, GUIStyle style)
        {
        }

        public static void SphereHandleCap(int controlID, Vector3 position, Quaternion rotation, float size, EventType eventType)
        {
        }

        public static void ArrowHandleCap(int controlID, Vector3 position, Quaternion rotation, float size, EventType eventType)
        {
        }

        public static void TransformHandle(ref Vector3 position, ref Quaternion rotation)
        {
        }
    }
}
