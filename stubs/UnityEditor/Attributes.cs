// Stand-in for Unity's UnityEditor attributes CustomEditor, InitializeOnLoad and MenuItem (the Unity Editor is not available here).
using System;

namespace UnityEditor
{
    /// <summary>
    /// This stub has no isFallback property, which Unity's CustomEditor has for marking an editor
    /// used only when no other editor matches.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class CustomEditor : Attribute
    {
        internal Type m_InspectedType;
        internal bool m_EditorForChildClasses;

        public CustomEditor(Type inspectedType)
        {
            m_InspectedType = inspectedType;
        }

        public CustomEditor(Type inspectedType, bool editorForChildClasses)
        {
            m_InspectedType = inspectedType;
            m_EditorForChildClasses = editorForChildClasses;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class InitializeOnLoadAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class MenuItem : Attribute
    {
        public string menuItem;
        public bool validate;
        public int priority;

        public MenuItem(string itemName) : this(itemName, false)
        {
        }

        public MenuItem(string itemName, bool isValidateFunction) : this(itemName, isValidateFunction, 1000)
        {
        }

        public MenuItem(string itemName, bool isValidateFunction, int priority)
        {
            menuItem = itemName;
            validate = isValidateFunction;
            this.priority = priority;
        }
    }
}
