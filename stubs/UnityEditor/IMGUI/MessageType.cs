// Stand-in for Unity's UnityEditor.MessageType (the Unity Editor is not available here).
namespace UnityEditor
{
    public enum MessageType
    {
        Info = 1
    }
}
