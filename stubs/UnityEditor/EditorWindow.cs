// Stand-in for Unity's UnityEditor.EditorWindow (the Unity Editor is not available here).
// Unity messages (OnEnable, OnGUI, OnFocus...) are not declared here: the editor host calls them by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEditor.StandIn;

namespace UnityEditor
{
    public class EditorWindow : ScriptableObject
    {
        /// <summary>Windows on the screen, in opening order (the host draws these).</summary>
        internal static readonly List<EditorWindow> s_Open = new List<EditorWindow>();
        internal static EditorWindow s_Focused;

        private Rect m_Position = new Rect(100, 100, 500, 600);
        private Vector2 m_MinSize;
        private Vector2 m_MaxSize = new Vector2(4000, 4000);
        private bool m_Enabled;
        internal bool m_Shown;

        public GUIContent titleContent { get; set; } = new GUIContent("");

        /// <summary>
        /// Setting this only stores the flag here, while Unity also maximizes or restores the
        /// window.
        /// </summary>
        public bool maximized { get; set; }

        public Rect position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }

        public Vector2 minSize
        {
            get { return m_MinSize; }
            set
            {
                m_MinSize = value;
                Clamp();
            }
        }

        public Vector2 maxSize
        {
            get { return m_MaxSize; }
            set
            {
                m_MaxSize = value;
                Clamp();
            }
        }

        private void Clamp()
        {
            float w = Mathf.Max(m_Position.width, m_MinSize.x);
            float h = Mathf.Max(m_Position.height, m_MinSize.y);
            if (m_MaxSize.x > 0) w = Mathf.Min(w, Mathf.Max(m_MaxSize.x, m_MinSize.x));
            if (m_MaxSize.y > 0) h = Mathf.Min(h, Mathf.Max(m_MaxSize.y, m_MinSize.y));
            m_Position = new Rect(m_Position.x, m_Position.y, w, h);
        }

        /// <summary>
        /// The utility flag is ignored, so no utility-style window is made, unlike in Unity.
        /// </summary>
        public static EditorWindow GetWindow(Type t, bool utility, string title)
        {
            EditorWindow window = s_Open.FirstOrDefault(w => w != null && t.IsInstanceOfType(w));
            if (window == null)
                window = (EditorWindow)CreateInstance(t);
            if (title != null)
                window.titleContent = new GUIContent(title);
            window.Show();
            window.Focus();
            return window;
        }

        public static EditorWindow GetWindow(Type t)
        {
            return GetWindow(t, false, null);
        }

        public static void FocusWindowIfItsOpen<T>() where T : EditorWindow
        {
            EditorWindow window = s_Open.FirstOrDefault(w => w != null && w is T);
            if (window != null)
                window.Focus();
        }

        public void Show()
        {
            if (m_Shown)
                return;
            m_Shown = true;
            s_Open.Add(this);
            Console.WriteLine("Window opened: " + titleContent.text);
            RaiseEnable();
        }

        internal void RaiseEnable()
        {
            if (m_Enabled)
                return;
            m_Enabled = true;
            EditorHost.Send(this, "OnEnable");
        }

        public void Close()
        {
            if (s_Focused == this)
                s_Focused = null;
            bool wasOpen = s_Open.Remove(this);
            if (m_Enabled)
            {
                m_Enabled = false;
                EditorHost.Send(this, "OnDisable");
            }
            EditorHost.Send(this, "OnDestroy");
            m_Shown = false;
            if (wasOpen)
                Console.WriteLine("Window closed: " + titleContent.text);
            DestroyImmediate(this);
        }

        public void Focus()
        {
            if (s_Focused == this)
                return;
            EditorWindow previous = s_Focused;
            s_Focused = this;
            if (previous != null && previous.m_Shown)
                EditorHost.Send(previous, "OnLostFocus");
            if (s_Focused == this && m_Shown)
                EditorHost.Send(this, "OnFocus");
        }

        /// <summary>
        /// Does nothing here, whereas Unity queues a redraw that calls OnGUI again.
        /// </summary>
        public void Repaint()
        {
        }
    }

    public class SceneView : EditorWindow
    {
        public static event Action<SceneView> duringSceneGui;

        internal static void RaiseDuringSceneGui(SceneView view)
        {
            duringSceneGui?.Invoke(view);
        }
    }

    // Unity's own editor windows, which the SDK finds by reflection (FindObjectsOfTypeAll + type name).
    internal class GameView : EditorWindow
    {
    }

    internal class ProjectBrowser : EditorWindow
    {
    }

    internal class AnimationWindow : EditorWindow
    {
    }

    internal class InspectorWindow : EditorWindow
    {
    }

    internal class SceneHierarchyWindow : EditorWindow
    {
    }
}
