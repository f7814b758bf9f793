// Stand-in for Unity's UnityEditor.Selection and DragAndDrop (the Unity Editor is not available here).
using System.Linq;
using UnityEngine;

namespace UnityEditor
{
    public sealed class Selection
    {
        private static Object[] s_Objects = new Object[0];

        public static Object activeObject
        {
            get { return s_Objects.FirstOrDefault(o => o != null); }
            set { s_Objects = value == null ? new Object[0] : new[] { value }; }
        }

        public static GameObject activeGameObject
        {
            get { return activeObject as GameObject; }
            set { activeObject = value; }
        }

        public static GameObject[] gameObjects
        {
            get { return s_Objects.OfType<GameObject>().Where(g => g != null).ToArray(); }
        }

        public static Object[] objects
        {
            get { return s_Objects.Where(o => o != null).ToArray(); }
            set { s_Objects = value ?? new Object[0]; }
        }
    }

    public class DragAndDrop
    {
        /// <summary>Set by the host's drag action; cleared after the next drop or a few ticks.</summary>
        public static string[] paths { get; set; } = new string[0];
    }
}
