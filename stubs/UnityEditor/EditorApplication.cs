// Stand-in for Unity's UnityEditor.EditorApplication and PlayModeStateChange (the Unity Editor is not available here).
using System;
using System.Diagnostics;
using UnityEngine.StandIn;

namespace UnityEditor
{
    public enum PlayModeStateChange
    {
        EnteredEditMode = 0,
        ExitingEditMode = 1,
        EnteredPlayMode = 2,
        ExitingPlayMode = 3
    }

    public sealed class EditorApplication
    {
        public delegate void CallbackFunction();

        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();

        /// <summary>The play state asked for by the last isPlaying set; the host switches at its next tick.</summary>
        internal static bool? s_RequestedPlaying;

        public static CallbackFunction update;

        public static event Action quitting;

        public static event Action<PlayModeStateChange> playModeStateChanged;

        public static bool isPlaying
        {
            get { return Engine.isPlaying; }
            set { s_RequestedPlaying = value == Engine.isPlaying ? (bool?)null : value; }
        }

        internal static void RaiseQuitting()
        {
            quitting?.Invoke();
        }

        internal static void RaisePlayModeStateChanged(PlayModeStateChange state)
        {
            playModeStateChanged?.Invoke(state);
        }
    }
}
