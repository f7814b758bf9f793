// Stand-in for Unity's UnityEditor.EditorStyles (the Unity Editor is not available here).
using UnityEngine;

namespace UnityEditor
{
    /// <summary>
    /// These are fixed styles built once here; Unity takes them from the editor skin.
    /// </summary>
    public static class EditorStyles
    {
        private static readonly GUIStyle s_Label = new GUIStyle("label");
        private static readonly GUIStyle s_BoldLabel = new GUIStyle("BoldLabel") { fontStyle = FontStyle.Bold };
        private static readonly GUIStyle s_MiniBoldLabel = new GUIStyle("MiniBoldLabel") { fontStyle = FontStyle.Bold, fontSize = 9 };

        public static GUIStyle label
        {
            get { return s_Label; }
        }

        public static GUIStyle boldLabel
        {
            get { return s_BoldLabel; }
        }

        public static GUIStyle miniBoldLabel
        {
            get { return s_MiniBoldLabel; }
        }
    }
}
