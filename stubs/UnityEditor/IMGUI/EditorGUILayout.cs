// Stand-in for Unity's UnityEditor.EditorGUILayout (the Unity Editor is not available here).
// One row per control (see UnityEngine.StandIn.Gui); fields return what the user typed, chose or picked.
using System;
using UnityEngine;
using UnityEngine.StandIn;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static class EditorGUILayout
    {
        #region Groups

        /// <summary>
        /// Layout options are ignored by every method in this class, so no width or height is
        /// applied as Unity would apply it.
        /// </summary>
        public static Rect BeginHorizontal(params GUILayoutOption[] options)
        {
            return Gui.BeginGroup();
        }

        public static Rect BeginHorizontal(GUIStyle style, params GUILayoutOption[] options)
        {
            return Gui.BeginGroup();
        }

        // Ends the top group, whatever began it (Begin/End pairs may be mismatched).
        public static void EndHorizontal()
        {
            Gui.EndGroup();
        }

        public static Rect BeginVertical(params GUILayoutOption[] options)
        {
            return Gui.BeginGroup();
        }

        public static Rect BeginVertical(GUIStyle style, params GUILayoutOption[] options)
        {
            return Gui.BeginGroup();
        }

        public static void EndVertical()
        {
            Gui.EndGroup();
        }

        // Everything is visible, so the scroll position stays as given.
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            Gui.BeginGroup();
            return scrollPosition;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options)
        {
            Gui.BeginGroup();
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            Gui.EndGroup();
        }

        #endregion

        #region Labels

        public static void LabelField(string label, params GUILayoutOption[] options)
        {
            Gui.Label(label);
        }

        public static void LabelField(string label, GUIStyle style, params GUILayoutOption[] options)
        {
            Gui.Label(label, style);
        }

        public static void LabelField(string label, string label2, params GUILayoutOption[] options)
        {
            Gui.Label(Gui.Prefix(label) + label2);
        }

        public static void LabelField(string label, string label2, GUIStyle style, params GUILayoutOption[] options)
        {
            // The style is dropped here, unlike the single-label overload with a style and unlike
            // Unity, which draws with it.
            Gui.Label(Gui.Prefix(label) + label2);
        }

        public static void HelpBox(string message, MessageType type)
        {
            // The message type is ignored, so no info, warning or error icon marks the box as it
            // does in Unity.
            Gui.Row(message, "help");
        }

        #endregion

        #region Fields

        public static Enum EnumPopup(string label, Enum selected, params GUILayoutOption[] options)
        {
            return Gui.EnumPopup(label, selected);
        }

        public static Enum EnumPopup(Enum selected, params GUILayoutOption[] options)
        {
            return Gui.EnumPopup(null, selected);
        }

        /// <summary>
        /// allowSceneObjects is ignored, so scene objects are not refused when it is false, unlike
        /// in Unity.
        /// </summary>
        public static Object ObjectField(string label, Object obj, Type objType, bool allowSceneObjects, params GUILayoutOption[] options)
        {
            return Gui.ObjectField(label, obj, objType);
        }

        public static int Popup(string label, int selectedIndex, string[] displayedOptions, params GUILayoutOption[] options)
        {
            return Gui.Popup(label, selectedIndex, displayedOptions);
        }

        public static bool Toggle(string label, bool value, params GUILayoutOption[] options)
        {
            return Gui.Toggle(label, value);
        }

        public static bool Toggle(string label, bool value, GUIStyle style, params GUILayoutOption[] options)
        {
            return Gui.Toggle(label, value);
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            return Gui.TextField(null, text, "text");
        }

        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return Gui.TextField(null, text, "text");
        }

        public static string PasswordField(string password, GUIStyle style, params GUILayoutOption[] options)
        {
            return Gui.TextField(null, password, "password");
        }

        public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return Gui.TextField(null, text, "textarea");
        }

        public static Vector3 Vector3Field(string label, Vector3 value, params GUILayoutOption[] options)
        {
            return Gui.Vector3Field(label, value);
        }

        public static float FloatField(string label, float value, params GUILayoutOption[] options)
        {
            return Gui.FloatField(label, value);
        }

        public static float Slider(string label, float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            return Gui.Slider(label, value, leftValue, rightValue);
        }

        #endregion
    }
}
