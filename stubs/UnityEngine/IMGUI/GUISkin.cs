// Stand-in for Unity's UnityEngine.GUISkin (the Unity Editor is not available here).
namespace UnityEngine
{
    /// <summary>
    /// A plain class with six styles; Unity's GUISkin is a ScriptableObject.
    /// </summary>
    public sealed class GUISkin
    {
        public GUIStyle box { get; set; } = new GUIStyle("box");

        public GUIStyle horizontalSlider { get; set; } = new GUIStyle("horizontalslider");

        public GUIStyle verticalScrollbar { get; set; } = new GUIStyle("verticalscrollbar");

        public GUIStyle verticalScrollbarThumb { get; set; } = new GUIStyle("verticalscrollbarthumb");

        public GUIStyle verticalScrollbarUpButton { get; set; } = new GUIStyle("verticalscrollbarupbutton");

        public GUIStyle verticalScrollbarDownButton { get; set; } = new GUIStyle("verticalscrollbardownbutton");
    }
}
