// Stand-in for Unity's UnityEngine.TextAnchor (the Unity Editor is not available here).
namespace UnityEngine
{
    public enum TextAnchor
    {
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5
    }
}
