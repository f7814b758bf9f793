/*
 * Adds the SDK's entries to the Unity Editor menu bar. Each entry opens one window through
 * WindowGenerator, chosen by its WindowType.
 */
using RaldaVio.SDK.EditorSDK.Windows;
using UnityEditor;

namespace RaldaVio.SDK.EditorSDK
{
    /// <summary>
    /// The SDK's menu entries in the Unity Editor.
    /// </summary>
    public static class Menu
    {
        #region Menu Items

        /// <summary>
        /// The Login entry opens the SPLASH_SCREEN window type.
        /// </summary>
        [MenuItem("RaldaVio SDK/Login")]
        public static void GetLoginWindow()
        {
            WindowGenerator.GenerateWindow(WindowType.SPLASH_SCREEN);
        }

        [MenuItem("RaldaVio SDK/Build & Upload")]
        public static void GetBuildWindow()
        {
            WindowGenerator.GenerateWindow(WindowType.BUILD);
        }

        [MenuItem("RaldaVio SDK/Manage Uploaded Content")]
        public static void GetManageUploadedContent()
        {
            WindowGenerator.GenerateWindow(WindowType.MANAGE_UPLOAD_CONTENT);
        }

        [MenuItem("RaldaVio SDK/SDK Update")]
        public static void GetCheckUpdate()
        {
            WindowGenerator.GenerateWindow(WindowType.CHECK_UPDATE_SDK);
        }

        [MenuItem("RaldaVio SDK/About SDK")]
        public static void GetAboutSDK()
        {
            WindowGenerator.GenerateWindow(WindowType.ABOUT_SDK);
        }

        #endregion
    }
}
