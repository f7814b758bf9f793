// Stand-in for Unity's UnityEngine.EventType (the Unity Editor is not available here).
namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0,
        Repaint = 7,
        Layout = 8,
        Used = 12,
        DragExited = 15
    }
}
