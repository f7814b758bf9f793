// Stand-in for Unity's UnityEngine.GUIStyle (the Unity Editor is not available here).
// Styles only carry their settings; the stand-in's screen is text, so they do not change what is printed.
namespace UnityEngine
{
    public class GUIStyle
    {
        public GUIStyle()
        {
            name = string.Empty;
        }

        // Unity builds a style from the skin's style of that name; here the name is all it keeps.
        public GUIStyle(string styleName)
        {
            name = styleName ?? string.Empty;
        }

        public GUIStyle(GUIStyle other)
        {
            if (other == null)
            {
                name = string.Empty;
                return;
            }

            name = other.name;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            font = other.font;
            fixedWidth = other.fixedWidth;
            contentOffset = other.contentOffset;
            wordWrap = other.wordWrap;
            richText = other.richText;
            normal = other.normal.Copy();
            active = other.active.Copy();
            focused = other.focused.Copy();
            hover = other.hover.Copy();
            onNormal = other.onNormal.Copy();
            onActive = other.onActive.Copy();
            onHover = other.onHover.Copy();
            onFocused = other.onFocused.Copy();
        }

        /// <summary>
        /// Unlike Unity, which looks the name up in the current GUI skin's styles, this conversion
        /// makes a bare style that keeps only the name.
        /// </summary>
        public static implicit operator GUIStyle(string str)
        {
            return new GUIStyle(str);
        }

        public string name { get; set; }

        public int fontSize { get; set; }

        public FontStyle fontStyle { get; set; }

        public TextAnchor alignment { get; set; } = TextAnchor.MiddleLeft;

        public Font font { get; set; }

        public float fixedWidth { get; set; }

        public Vector2 contentOffset { get; set; }

        public bool wordWrap { get; set; }

        public bool richText { get; set; }

        public GUIStyleState normal { get; } = new GUIStyleState();

        public GUIStyleState active { get; } = new GUIStyleState();

        public GUIStyleState focused { get; } = new GUIStyleState();

        public GUIStyleState hover { get; } = new GUIStyleState();

        public GUIStyleState onNormal { get; } = new GUIStyleState();

        public GUIStyleState onActive { get; } = new GUIStyleState();

        public GUIStyleState onHover { get; } = new GUIStyleState();

        public GUIStyleState onFocused { get; } = new GUIStyleState();

        public override string ToString()
        {
            return name;
        }
    }
}
