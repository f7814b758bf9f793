// Stand-in for Unity's UnityEngine.GUILayout (the Unity Editor is not available here).
// One row per control (see UnityEngine.StandIn.Gui); styles and options do not change the rows.
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class GUILayout
    {
        #region Label

        public static void Label(string text, params GUILayoutOption[] options)
        {
            Gui.Label(text);
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            Gui.Label(text, style);
        }

        // Prints "[image <name>]" ("[image WxH]" for a texture without a name).
        public static void Label(Texture image, params GUILayoutOption[] options)
        {
            Gui.Row(Gui.ImageText(image), "image");
        }

        public static void Label(GUIContent content, params GUILayoutOption[] options)
        {
            Gui.Label(Gui.ContentText(content));
        }

        #endregion

        #region Button

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return Gui.Button(text);
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return Gui.Button(text);
        }

        public static bool Button(GUIContent content, params GUILayoutOption[] options)
        {
            return Gui.Button(Gui.ContentText(content));
        }

        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            return Gui.Button(Gui.ContentText(content));
        }

        #endregion

        #region Space and groups

        public static void Space(float pixels)
        {
            Gui.Space(pixels);
        }

        /// <summary>
        /// Does nothing here; Unity inserts space that grows to fill the rest of the group.
        /// </summary>
        public static void FlexibleSpace()
        {
        }

        /// <summary>
        /// Opens the same kind of group as BeginVertical here; Unity places the controls inside
        /// side by side.
        /// </summary>
        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
            Gui.BeginGroup();
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
            Gui.BeginGroup();
        }

        public static void EndVertical()
        {
            Gui.EndGroup();
        }

        #endregion

        #region Options

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption("Width", width);
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption("Height", height);
        }

        public static GUILayoutOption MinWidth(float minWidth)
        {
            return new GUILayoutOption("MinWidth", minWidth);
        }

        public static GUILayoutOption MaxWidth(float maxWidth)
        {
            return new GUILayoutOption("MaxWidth", maxWidth);
        }

        public static GUILayoutOption MinHeight(float minHeight)
        {
            return new GUILayoutOption("MinHeight", minHeight);
        }

        public static GUILayoutOption MaxHeight(float maxHeight)
        {
            return new GUILayoutOption("MaxHeight", maxHeight);
        }

        public static GUILayoutOption ExpandWidth(bool expand)
        {
            return new GUILayoutOption("ExpandWidth", expand);
        }

        public static GUILayoutOption ExpandHeight(bool expand)
        {
            return new GUILayoutOption("ExpandHeight", expand);
        }

        #endregion
    }
}
