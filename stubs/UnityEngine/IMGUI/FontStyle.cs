// Stand-in for Unity's UnityEngine.FontStyle (the Unity Editor is not available here).
namespace UnityEngine
{
    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2
    }
}
