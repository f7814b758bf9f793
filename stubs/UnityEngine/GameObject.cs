// Stand-in for Unity's UnityEngine.GameObject (the Unity Editor is not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        private readonly Transform m_Transform;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
                AddComponent(t);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is stored here; Unity accepts only layers 0 to 31 and logs an error otherwise.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return m_Tag; }
            // Any string is kept here; Unity throws for a tag that is not defined in the project.
            set { m_Tag = value ?? "Untagged"; }
        }

        public bool CompareTag(string tag)
        {
            // A plain string comparison here; Unity also logs an error when the tag is not
            // defined.
            return m_Tag == tag;
        }

        #region Active

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf)
                        return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes here; Unity also calls OnEnable or OnDisable on the components
            // whose active state changes.
            m_ActiveSelf = value;
        }

        #endregion

        #region Components

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type");
                return null;
            }
            if (componentType == typeof(Transform))
                return null;
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true)
                && m_Components.Any(c => c.GetType() == componentType))
            {
                Debug.LogWarning("Can't add component '" + componentType.Name + "' to " + name +
                                 " because such a component is already added to the game object!");
                return null;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null)
                        AddComponent(t);
            var component = (Component)Activator.CreateInstance(componentType, true);
            FillSerializedFields(component, 0);
            component.m_GameObject = this;
            m_Components.Add(component);
            // As Unity's MeshCollider.Reset does: take the mesh of the object's MeshFilter.
            if (component is MeshCollider mc && mc.sharedMesh == null)
                mc.sharedMesh = GetComponent<MeshFilter>()?.sharedMesh;
            // Unlike Unity, no Awake, OnEnable or Reset message is sent to the new component here.
            Engine.RaiseComponentAdded(component);
            return component;
        }

        // As Unity's serializer does: a serialized field of a [Serializable] class or a list is never null, nor are those inside one already set.
        private static void FillSerializedFields(object owner, int depth)
        {
            if (depth > 7)
                return;
            foreach (var f in owner.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            {
                Type t = f.FieldType;
                if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) || f.IsInitOnly
                    || !t.IsClass || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.GetConstructor(Type.EmptyTypes) == null)
                    continue;
                bool isList = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
                if (!isList && !t.IsDefined(typeof(SerializableAttribute), false))
                    continue;
                object value = f.GetValue(owner);
                if (value == null)
                    f.SetValue(owner, value = Activator.CreateInstance(t));
                if (!isList)
                    FillSerializedFields(value, depth + 1);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return AddComponent(typeof(T)) as T;
        }

        internal void RemoveComponent(Component c)
        {
            m_Components.Remove(c);
        }

        internal void DestroyHierarchy()
        {
            foreach (Transform child in m_Transform.m_Children.ToList())
                child.m_GameObject.DestroyHierarchy();
            foreach (Component c in m_Components)
                c.m_Destroyed = true;
            m_Components.Clear();
            if (m_Transform.m_Parent != null)
                m_Transform.m_Parent.m_Children.Remove(m_Transform);
            m_Destroyed = true;
        }

        private static bool Matches(Component c, Type type)
        {
            return type != null && type.IsInstanceOfType(c);
        }

        public Component GetComponent(Type type)
        {
            return m_Components.FirstOrDefault(c => Matches(c, type));
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T t)
                    return t;
            return default(T);
        }

        public Component GetComponent(string type)
        {
            return m_Components.FirstOrDefault(c => c.GetType().Name == type);
        }

        public Component[] GetComponents(Type type)
        {
            return m_Components.Where(c => Matches(c, type)).ToArray();
        }

        public T[] GetComponents<T>()
        {
            return m_Components.OfType<T>().ToArray();
        }

        /// <summary>Depth-first, this object first, in hierarchy order.</summary>
        private IEnumerable<Component> ComponentsInChildren(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                yield break;
            foreach (Component c in m_Components.ToList())
                yield return c;
            foreach (Transform child in m_Transform.m_Children.ToList())
                foreach (Component c in child.m_GameObject.ComponentsInChildren(includeInactive))
                    yield return c;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return ComponentsInChildren(includeInactive).OfType<T>().ToArray();
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return GetComponentsInChildren(type, false);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            if (type == null)
                return new Component[0];
            return ComponentsInChildren(includeInactive).Where(c => Matches(c, type)).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return ComponentsInChildren(includeInactive).OfType<T>().FirstOrDefault();
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (type == null)
                return null;
            return ComponentsInChildren(includeInactive).FirstOrDefault(c => Matches(c, type));
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy)
                    continue;
                T c = t.m_GameObject.GetComponent<T>();
                if (c != null && !(c is Object o && o == null))
                    return c;
            }
            return default(T);
        }

        #endregion

        public static GameObject Find(string name)
        {
            // Compares the whole name only; Unity also treats a name containing '/' as a path
            // through the hierarchy.
            return Engine.SceneObjects.OfType<GameObject>().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }
}
