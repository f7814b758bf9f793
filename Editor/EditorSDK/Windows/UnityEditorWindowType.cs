using System;

namespace RaldaVio.SDK.EditorSDK.Windows
{
    /// <summary>
    /// Describes type of unity editor window.
    /// </summary>
    [Serializable]
    public enum UnityEditorWindowType
    {
        /// <summary>
        /// Starts at 1, so the others are 2 to 5 and the default, 0, names no member.
        /// </summary>
        GAME = 1,
        PROJECT,
        ANIMATION,
        SCENE,
        INSPECTOR
    }
}
