// Stand-in for Unity's UnityEngine.GUIStyleState (the Unity Editor is not available here).
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Texture2D background { get; set; }

        public Color textColor { get; set; } = Color.black;

        internal GUIStyleState Copy()
        {
            return new GUIStyleState { background = background, textColor = textColor };
        }
    }
}
