// Stand-in for Unity's UnityEditor.EditorGUI (the Unity Editor is not available here).
using UnityEngine;
using UnityEngine.StandIn;

namespace UnityEditor
{
    public static class EditorGUI
    {
        // Controls drawn inside print "(disabled)" and take no input.
        public static void BeginDisabledGroup(bool disabled)
        {
            Gui.BeginDisabled(disabled);
        }

        public static void EndDisabledGroup()
        {
            Gui.EndDisabled();
        }

        // Prints "[progress P%] text" at the rect.
        public static void ProgressBar(Rect position, float value, string text)
        {
            int percent = Mathf.RoundToInt(Mathf.Clamp01(value) * 100f);
            Gui.AddLine(position, ("[progress " + percent + "%] " + (text ?? string.Empty)).TrimEnd(), "progress");
        }
    }
}
