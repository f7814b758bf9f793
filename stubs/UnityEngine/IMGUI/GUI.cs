// Stand-in for Unity's UnityEngine.GUI (the Unity Editor is not available here).
// Drawing with explicit Rects adds screen lines at those rects (see UnityEngine.StandIn.Gui); images print nothing.
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class GUI
    {
        private static GUISkin s_Skin = new GUISkin();

        public static GUISkin skin
        {
            get { return s_Skin; }
            set { s_Skin = value ?? new GUISkin(); }
        }

        public static bool changed { get; set; }

        // EditorGUI.BeginDisabledGroup(true) clears it; disabled controls take no input.
        public static bool enabled { get; set; } = true;

        public static Color backgroundColor { get; set; } = Color.white;

        /// <summary>
        /// Does nothing here; Unity gives keyboard focus to the control named with
        /// GUI.SetNextControlName.
        /// </summary>
        public static void FocusControl(string name)
        {
        }

        #region DrawTexture

        // A null texture draws nothing, as in Unity; a texture adds a line without text at the rect.
        public static void DrawTexture(Rect position, Texture image)
        {
            if (image != null)
                Gui.AddLine(position, string.Empty, "image");
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
        {
            DrawTexture(position, image);
        }

        /// <summary>
        /// The scale mode, blending, aspect, tint and border arguments are ignored here; only the
        /// rect and image matter.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect,
            Color color, float borderWidth, float borderRadius)
        {
            DrawTexture(position, image);
        }

        #endregion

        #region Label and Button with a Rect (for the SDK's own controls drawn into layout rects)

        public static void Label(Rect position, string text)
        {
            Gui.AddLine(position, text, "label");
        }

        /// <summary>
        /// The style is ignored here, so styled and plain labels give the same line.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style)
        {
            Gui.AddLine(position, text, "label");
        }

        public static void Label(Rect position, GUIContent content)
        {
            Gui.AddLine(position, Gui.ContentText(content), "label");
        }

        public static void Label(Rect position, GUIContent content, GUIStyle style)
        {
            Gui.AddLine(position, Gui.ContentText(content), "label");
        }

        public static bool Button(Rect position, string text)
        {
            return Gui.Button(position, text);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return Gui.Button(position, text);
        }

        public static bool Button(Rect position, GUIContent content)
        {
            return Gui.Button(position, Gui.ContentText(content));
        }

        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            return Gui.Button(position, Gui.ContentText(content));
        }

        #endregion

        internal static void ResetState()
        {
            changed = false;
            enabled = true;
            backgroundColor = Color.white;
        }
    }
}
