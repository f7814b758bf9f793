/*
 * Base class for the SDK's editor windows, built on Unity's EditorWindow. Generate opens or reuses
 * a window of type T only when the caller is WindowGenerator, then sets its size limits. Import
 * and building-interaction windows are centered over Unity's Animation or Inspector window. Each
 * instance subscribes to WindowGenerator.OnSwitchPlayMode in OnEnable, unsubscribes in OnDestroy,
 * and by default closes when play mode is entered. The remaining virtual hooks are empty or
 * minimal for subclasses to override.
 */
using RaldaVio.SDK.EditorSDK.Helpers;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.EditorSDK.Windows
{
    public class Window : EditorWindow
    {
        /// <summary>
        /// Holds the last window made by Generate; it is a single static field shared by every
        /// subclass.
        /// </summary>
        public static Window _window;

        public bool IsOpen = false;

        public int GetWindowWidth => (int)position.width;

        public static Window Generate<T>(WindowType windowType, string title, bool utility,Vector2 maxSize, Vector2 minSize) where T : class
        {
            // Returns null without opening anything when EditorHelper reports any other calling
            // class.
            if (EditorHelper.CallingClass() != typeof(WindowGenerator))
            {
                Debug.LogError("You try open window from other class!!");
                return null;
            }

            // GetWindow returns the open instance of T or creates one. The cast requires T to
            // derive from Window, or it throws InvalidCastException.
            _window = (Window)GetWindow(typeof(T), utility, title);
            _window.minSize = minSize;
            _window.maxSize = maxSize;

            switch (windowType)
            {
                case WindowType.IMPORT:
                case WindowType.BUILDING_INTERACTION:

                    var unityWindowType = (windowType == WindowType.IMPORT ? UnityEditorWindowType.ANIMATION : UnityEditorWindowType.INSPECTOR);
                    var unityWindow = WindowGenerator.GetUnityEditorWindow(unityWindowType);

                    if (unityWindow != null)
                    {
                        // Example: minSize 600x350 over a window centered at (800, 500) gives an
                        // origin of (500, 325). The window is sized to minSize, and it keeps its
                        // default position if the Unity window isn't found.
                        var customWindowPos = unityWindow.position.center - minSize / 2;

                        _window.position = new Rect(customWindowPos, minSize);
                    }


                    break;
            }

            _window.Show();

            return _window;
        }

        public virtual void OnEnable()
        {
            WindowGenerator.OnSwitchPlayMode += SwitchPlayModeState;
        }

        public virtual void OnDisable()
        {

        }

        public virtual void OnFocus()
        {

        }

        public virtual void OnLostFocus()
        {

        }

        public virtual void OnDestroy()
        {
            WindowGenerator.OnSwitchPlayMode -= SwitchPlayModeState;
        }

        /// <summary>
        /// Repaints from the inspector update tick so windows refresh even without user input.
        /// </summary>
        public virtual void OnInspectorUpdate()
        {
            Repaint();
        }

        public virtual void OnGUI()
        {

        }

        public virtual void Init()
        {

        }

        public virtual void InitStyles()
        {

        }

        public virtual void InitButtons()
        {

        }

        public virtual bool IsCanOpen()
        {
            return true;
        }

        public virtual void Open()
        {

        }

        public virtual void CloseWindow()
        {
            Close();
        }

        public virtual void SwitchPlayModeState(PlayModeStateChange stateType)
        {
            switch (stateType)
            {
                // Only entering play mode closes the window; every other transition is ignored.
                case PlayModeStateChange.EnteredPlayMode: CloseWindow(); break;
            }
        }
    }
}
