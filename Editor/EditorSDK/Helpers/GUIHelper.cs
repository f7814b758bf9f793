using System;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.EditorSDK.Helpers
{
    /// <summary>
    /// Small IMGUI drawing helpers shared by the SDK windows and inspectors.
    /// </summary>
    public static class GUIHelper
    {
        #region Textures

        /// <summary>
        /// Returns a 1x1 texture, which is stretched when drawn, so it works as a solid fill. Apply
        /// uploads the SetPixels data, and without it the texture draws with its initial content.
        /// Each call creates a new texture.
        /// </summary>
        public static Texture2D GetTextureWithColor(Color color)
        {
            var texture = new Texture2D(1, 1);
            texture.SetPixels(new[] { color });
            texture.Apply();
            return texture;
        }

        #endregion

        #region Labels and buttons

        public static void CenterLabel(string text)
        {
            // A null style makes the label use the default label style.
            CenterLabel(text, null, 0, 0, 0, 0);
        }

        public static void CenterLabel(string text, GUIStyle style)
        {
            CenterLabel(text, style, 0, 0, 0, 0);
        }

        /// <summary>
        /// Draws a label centred in the free space, with the given left, top, right and bottom offsets.
        /// </summary>
        public static void CenterLabel(string text, GUIStyle style, int left, int top, int right, int bottom)
        {
            // The flexible spaces split whatever room the fixed offsets leave. So top=20 and
            // bottom=0 puts the label about 10 px below centre, not 20.
            GUILayout.FlexibleSpace();
            GUILayout.Space(top);
            EditorGUILayout.BeginHorizontal();
            {
                GUILayout.Space(left);
                GUILayout.FlexibleSpace();

                if (style == null)
                    GUILayout.Label(text);
                else
                    GUILayout.Label(text, style);

                GUILayout.FlexibleSpace();
                GUILayout.Space(right);
            }
            EditorGUILayout.EndHorizontal();
            GUILayout.Space(bottom);
            GUILayout.FlexibleSpace();
        }

        /// <summary>
        /// Foldout header: a button with the label that opens or closes the section below it.
        /// </summary>
        public static void DrawOpenButton(string label, ref bool isOpen, GUIStyle style)
        {
            // The arrow points down when open and right when closed. The flag flips during this
            // GUI pass, so code below that reads isOpen sees the click at once.
            if (GUILayout.Button((isOpen ? "\u25BC " : "\u25BA ") + label, style))
                isOpen = !isOpen;
        }

        /// <summary>
        /// Draws a message in the middle of the window and, when an action is given, a button under it.
        /// </summary>
        public static void DrawMessageOfCenterScreen(string message, Action onButton, string buttonText)
        {
            // The expanding group and the flexible spaces above and below centre the block.
            // buttonText is used only when onButton is non-null.
            EditorGUILayout.BeginVertical(GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true));
            {
                GUILayout.FlexibleSpace();

                EditorGUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                GUILayout.Label(message);
                GUILayout.FlexibleSpace();
                EditorGUILayout.EndHorizontal();

                if (onButton != null)
                {
                    EditorGUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();
                    if (GUILayout.Button(buttonText, GUILayout.Width(200)))
                        onButton();
                    GUILayout.FlexibleSpace();
                    EditorGUILayout.EndHorizontal();
                }

                GUILayout.FlexibleSpace();
            }
            EditorGUILayout.EndVertical();
        }

        #endregion
    }
}
