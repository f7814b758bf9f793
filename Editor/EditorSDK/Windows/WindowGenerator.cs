/*
 * Static hub that hooks the editor when scripts load and opens the SDK windows. Because of
 * InitializeOnLoad, the static constructor registers the update, quit and play-mode handlers and
 * creates the main-thread dispatcher. GenerateWindow maps each WindowType to a Window subclass
 * with its title and size limits, then calls Window.Generate, which accepts calls only from this
 * class. Play-mode changes are handled here first, then forwarded to open windows through
 * OnSwitchPlayMode and to BuildAndUploadWindow. A PlayerPrefs flag records whether play mode was
 * started from the upload window, so the Game view is maximized only in that case.
 */
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.EditorSDK.Controllers;
using RaldaVio.SDK.EditorSDK.Helpers;
using RaldaVio.SDK.Helpers;
using System;
using UnityEditor;
using UnityEngine;
using UnityEngine.Profiling;
using UnityObject = UnityEngine.Object;

namespace RaldaVio.SDK.EditorSDK.Windows
{
    [InitializeOnLoad]
    public class WindowGenerator
    {
        #region Private Const

        /// <summary>
        /// PlayerPrefs key that stores 1 when the upload window started play mode and 0 otherwise.
        /// </summary>
        private const string StartPlaymodeByUploadWindow = "StartPlaymodeByUploadWindow";

        #endregion

        #region Static Variables

        public static bool IsOpenImportWindow = false;

        public static Action<PlayModeStateChange> OnSwitchPlayMode;

        /// <summary>
        /// Seconds left before the startup windows open; LocalUpdate counts it down.
        /// </summary>
        private static float _startTimer = 5;

        #endregion

        /// <summary>
        /// Runs on every script reload, so the handlers are registered again after each domain
        /// reload.
        /// </summary>
        static WindowGenerator()
        {
            IsOpenImportWindow = false;
            EditorApplication.update += LocalUpdate;
            EditorApplication.update += EditorUpdate;
            EditorApplication.quitting += EditorApplication_quitting;
            EditorApplication.playModeStateChanged += EditorApplication_playModeStateChanged;

            UnityMainThreadDispatcher.Instance = new UnityMainThreadDispatcher();
            // The dispatcher's queue is pumped on every editor update tick.
            EditorApplication.update += UnityMainThreadDispatcher.Instance.Update;
        }

        /// <summary>
        /// On each editor tick, a drag carrying outside files opens the import window if it is not
        /// flagged as open and then focuses it. Only the first dragged path is checked.
        /// </summary>
        public static void EditorUpdate()
        {
            // Is drag'n'drop
            if (DragAndDrop.paths == null || DragAndDrop.paths.Length == 0)
                return;

            // Example: "Assets/Models/a.fbx" is a project asset and is ignored; a path outside the
            // project continues to the import window.
            var isAssetPath = DragAndDrop.paths[0].StartsWith("Assets");

            // Is file from project
            if (isAssetPath)
                return;

            if (!IsOpenImportWindow)
            {
                WindowGenerator.GenerateWindow(WindowType.IMPORT);
            }

            EditorWindow.FocusWindowIfItsOpen<ImportWindow>();
        }

        #region Start playmode by upload window

        public static void SetPlaymodeByUploadWindowState(bool activateByUploadWindow)
        {
            if(activateByUploadWindow)
            {
                PlayerPrefs.SetInt(StartPlaymodeByUploadWindow, 1);
            }
            else
            {
                PlayerPrefs.SetInt(StartPlaymodeByUploadWindow, 0);
            }
        }

        public static bool GetPlaymodeByUploadWindowState()
        {
            // The default of 0 makes this false when the key has never been set.
            return PlayerPrefs.GetInt(StartPlaymodeByUploadWindow, 0) == 1;
        }
        #endregion

        #region Events

        #region Switch playmode

        private static void EditorApplication_playModeStateChanged(PlayModeStateChange playModeState)
        {
            switch (playModeState)
            {
                case PlayModeStateChange.ExitingEditMode:
                    if (!LoginController.IsLoggedIn)
                    {
                        Debug.LogWarning("Please login first!!!");
                        // Clearing isPlaying while still leaving edit mode cancels entering play
                        // mode when nobody is logged in.
                        EditorApplication.isPlaying = false;        // Exit from playmode
                    }
                    break;
                case PlayModeStateChange.EnteredEditMode:
                    #region Clear

                    // On return to edit mode, the Game view is un-maximized and the build
                    // resources are cleared and the directory prepared, then the asset database is
                    // refreshed to pick up the changes.
                    ChangeStateGameWindow(false);

                    BuildAndUploadHelper.ClearResourcesFolder();
                    BuildAndUploadHelper.PrepareDirectory(false);
                    AssetDatabase.Refresh();

                    #endregion
                    break;
                case PlayModeStateChange.EnteredPlayMode:
                    ChangeStateGameWindow(true);
                    break;
            }

            // Runs after the local handling, so subscribed windows react after the Game view and
            // folders have been updated.
            OnSwitchPlayMode?.Invoke(playModeState);

            BuildAndUploadWindow.ChangePlayModeState(playModeState);
        }

        private static void ChangeStateGameWindow(bool maximized)
        {
            var editorWindow = GetUnityEditorWindow(UnityEditorWindowType.GAME);

            if (editorWindow == null)
                return;

            // Maximizing happens only when the upload-window flag is set, and the flag is
            // consumed. Un-maximizing always applies.
            if (maximized)
            {
                // Example: flag 1 is reset to 0 and the view is maximized; flag 0 returns and
                // leaves the view as it is.
                if(!GetPlaymodeByUploadWindowState())
                {
                    return;
                }
                else
                {
                    SetPlaymodeByUploadWindowState(false);
                }
            }

            editorWindow.maximized = maximized;

            UnityEditorInternal.InternalEditorUtility.RepaintAllViews();
        }

        #endregion

        private static void EditorApplication_quitting()
        {
            // The stored registry key is cleared on quit unless RememberMe is set.
            if (!DataController.RememberMe)
                DataController.ClearRegistryKey();
        }

        private static void LocalUpdate()
        {
            // Counts down from 5 by Time.deltaTime on each update tick.
            _startTimer -= Time.deltaTime;

            if (_startTimer <= 0)
            {
                // Unsubscribes itself so the startup windows open at most once per load; nothing
                // opens if the editor is already playing.
                EditorApplication.update -= LocalUpdate;

                if (EditorApplication.isPlaying)
                    return;

                // The splash screen opens when ShowAtStartUp is set or nobody is logged in. The
                // SDK update check opens in every case.
                if (DataController.ShowAtStartUp || !LoginController.IsLoggedIn)
                    GenerateWindow(WindowType.SPLASH_SCREEN);

                GenerateWindow(WindowType.CHECK_UPDATE_SDK);
            }
        }

        #endregion

        #region Getter

        public static EditorWindow GetUnityEditorWindow(UnityEditorWindowType windowType)
        {
            // Scans every loaded EditorWindow and returns the first whose full type name equals
            // the alias, or null when none matches.
            var wnds = Resources.FindObjectsOfTypeAll(typeof(EditorWindow));

            foreach (var wnd in wnds)
                if (wnd != null && wnd.GetType().FullName == windowType.ToWindowsAlias())
                    return wnd as EditorWindow;

            return null;
        }

        #endregion

        #region Window Generator

        public static Window GenerateWindow(WindowType windowType)
        {
            // No SDK window opens during play mode; callers get null.
            if (Application.isPlaying)
            {
                Debug.LogWarning("Please, exit from playmode first.");
                return null;
            }

            switch (windowType)
            {
                // The first vector is the maximum size and the second the minimum; equal pairs
                // such as 500x500 fix the window size.
                case WindowType.ABOUT_SDK: return Window.Generate<AboutSDKWindow>(windowType, "About SDK", true, new Vector2(500, 500), new Vector2(500, 500));
                case WindowType.SPLASH_SCREEN: return Window.Generate<SplashScreenWindow>(windowType, "RaldaVio SDK", true, new Vector2(500, 1500), new Vector2(500, 700));
                case WindowType.BUILD: return Window.Generate<BuildAndUploadWindow>(windowType, "Build & Upload", true, new Vector2(500, 1500), new Vector2(500, 700));
                case WindowType.CHECK_UPDATE_SDK: return Window.Generate<CheckUpdateSDKWindow>(windowType, "SDK Update", true, new Vector2(500, 150), new Vector2(500, 150));
                case WindowType.MANAGE_UPLOAD_CONTENT:
                    // The content manager needs a logged-in user, matching the check its own Init
                    // repeats.
                    if (!LoginController.IsLoggedIn)
                    {
                        Debug.LogWarning("Please logged in!!!!!");
                        return null;
                    }

                    return Window.Generate<UploadContentWindow>(windowType, "Manage Uploaded Content", true, new Vector2(800, 1500), new Vector2(700, 700));
                case WindowType.RELOGIN_INFO: return Window.Generate<ReloginInfoWindow>(windowType, "Please relogin", true, new Vector2(500, 100), new Vector2(500, 100));
                case WindowType.IMPORT: return Window.Generate<ImportWindow>(windowType, "Import Window", true, new Vector2(600, 350), new Vector2(600, 350));
                case WindowType.SELECT_OBJECT: return Window.Generate<SelectObjectWindow>(windowType, "Select Game Object", true, new Vector2(600, 300), new Vector2(600, 300));
                case WindowType.BUILDING_INTERACTION: return Window.Generate<BuildingInteractionWindow>(windowType, "Edit Building Interaction", true, new Vector2(450, 600), new Vector2(450, 600));
                case WindowType.PRICE_INFO: return Window.Generate<PriceInfoWindow>(windowType, "Price Info", true, new Vector2(300, 550), new Vector2(300, 550));
            }

            // Window types without a case here open nothing and return null.
            return null;
        }
        #endregion
    }
}
