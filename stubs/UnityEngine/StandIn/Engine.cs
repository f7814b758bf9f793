// Stand-in for the Unity engine's runtime plumbing (object registry, messages, clocks); host-side API, not a Unity type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        private static readonly object s_Lock = new object();
        private static readonly List<Object> s_Objects = new List<Object>();
        private static readonly HashSet<Object> s_Assets = new HashSet<Object>();
        private static readonly Dictionary<int, string> s_LayerNames = new Dictionary<int, string>
        {
            { 0, "Default" }, { 1, "TransparentFX" }, { 2, "Ignore Raycast" }, { 4, "Water" }, { 5, "UI" }
        };
        private static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();

        /// <summary>
        /// Stays fixed until the host sets it; Unity measures deltaTime anew every frame.
        /// </summary>
        public static float deltaTime { get; set; } = 0.02f;
        public static bool isPlaying { get; set; }
        public static string dataPath { get; set; } = System.IO.Path.Combine(Environment.CurrentDirectory, "Assets");
        /// <summary>Seconds since start; the host advances it (Time.time).</summary>
        public static float time { get; set; }
        /// <summary>
        /// Fixed until the host sets it; Unity reports the device's actual network state.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static event Action<string> LogWritten;
        public static event Action<Component> ComponentAdded;

        /// <summary>Every live (not destroyed) UnityEngine.Object ever constructed, in creation order.</summary>
        public static IEnumerable<Object> AllObjects
        {
            get
            {
                lock (s_Lock)
                    return s_Objects.Where(o => !o.m_Destroyed).ToList();
            }
        }

        /// <summary>Scene roots (GameObjects without parent that are not assets), in creation order.</summary>
        public static IEnumerable<GameObject> RootGameObjects
        {
            get
            {
                return AllObjects.OfType<GameObject>().Where(g => g.transform.parent == null && !IsAsset(g)).ToList();
            }
        }

        /// <summary>Scene objects: live objects that are not assets nor part of an asset's hierarchy.</summary>
        public static IEnumerable<Object> SceneObjects
        {
            get { return AllObjects.Where(o => !IsAsset(o)).ToList(); }
        }

        /// <summary>Marks an object (for a GameObject: its whole hierarchy) as an asset (prefab, mesh...), not part of the scene.</summary>
        public static void MarkAsset(Object o)
        {
            if (ReferenceEquals(o, null))
                return;
            lock (s_Lock)
                s_Assets.Add(o);
        }

        public static bool IsAsset(Object o)
        {
            if (ReferenceEquals(o, null))
                return false;
            GameObject go = o as GameObject;
            if (go == null && o is Component c)
                go = c.m_GameObject;
            lock (s_Lock)
            {
                if (s_Assets.Contains(o))
                    return true;
                if (go == null)
                    return false;
                for (Transform t = go.transform; t != null; t = t.m_Parent)
                    if (s_Assets.Contains(t.m_GameObject))
                        return true;
            }
            return false;
        }

        internal static void Register(Object o)
        {
            lock (s_Lock)
                s_Objects.Add(o);
        }

        internal static void RaiseComponentAdded(Component c)
        {
            ComponentAdded?.Invoke(c);
        }

        internal static void RaiseLog(string line)
        {
            Console.Out.WriteLine(line);
            Console.Out.Flush();
            LogWritten?.Invoke(line);
        }

        /// <summary>Invokes a parameterless instance method by name (any access, searched up the hierarchy); no-op if missing.</summary>
        public static void SendMessage(Object target, string method)
        {
            if (ReferenceEquals(target, null))
                return;
            MethodInfo m = null;
            for (Type t = target.GetType(); t != null && m == null; t = t.BaseType)
                m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
            if (m == null)
                return;
            try
            {
                m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        #region Layers

        /// <summary>Names a user layer (8..31), as the project's tag manager does.</summary>
        public static void SetLayerName(int layer, string name)
        {
            lock (s_Lock)
                s_LayerNames[layer] = name;
        }

        internal static int NameToLayer(string name)
        {
            lock (s_Lock)
                foreach (var kv in s_LayerNames)
                    if (kv.Value == name)
                        return kv.Key;
            return -1;
        }

        internal static string LayerToName(int layer)
        {
            lock (s_Lock)
                return s_LayerNames.TryGetValue(layer, out string n) ? n : "";
        }

        #endregion

        #region Input

        /// <summary>Makes Input.GetKeyDown(key) true (until SetKeyDown(key, false) or ClearKeys()).</summary>
        public static void SetKeyDown(KeyCode key, bool down)
        {
            lock (s_Lock)
            {
                if (down)
                    s_KeysDown.Add(key);
                else
                    s_KeysDown.Remove(key);
            }
        }

        public static void ClearKeys()
        {
            lock (s_Lock)
                s_KeysDown.Clear();
        }

        /// <summary>
        /// Stays true until cleared, where Unity's Input.GetKeyDown is true only in the frame of
        /// the press.
        /// </summary>
        internal static bool IsKeyDown(KeyCode key)
        {
            lock (s_Lock)
                return s_KeysDown.Contains(key);
        }

        #endregion
    }
}
