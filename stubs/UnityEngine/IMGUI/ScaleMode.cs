// Stand-in for Unity's UnityEngine.ScaleMode (the Unity Editor is not available here).
namespace UnityEngine
{
    public enum ScaleMode
    {
        StretchToFill = 0,
        ScaleAndCrop = 1,
        ScaleToFit = 2
    }
}
