/*
 * Maps each UnityEditorWindowType value to the full type name of the matching built-in Unity
 * editor window, so callers can find that window by comparing type names.
 */
namespace RaldaVio.SDK.EditorSDK.Windows
{
    public static class UnityEditorWindowAliasHelper
    {
        public static string ToWindowsAlias(this UnityEditorWindowType editorType)
        {
            switch (editorType)
            {
                case UnityEditorWindowType.GAME: return "UnityEditor.GameView";
                case UnityEditorWindowType.PROJECT: return "UnityEditor.ProjectBrowser";
                case UnityEditorWindowType.ANIMATION: return "UnityEditor.AnimationWindow";
                case UnityEditorWindowType.SCENE: return "UnityEditor.SceneView";
                case UnityEditorWindowType.INSPECTOR: return "UnityEditor.InspectorWindow";
                // Unmapped values give an empty string, which no loaded window's full type name
                // equals, so lookups by it find nothing.
                default: return string.Empty;
            }
        }
    }
}
