// Stand-in for Unity's UnityEngine.Object (the Unity Editor is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextInstanceID;

        internal bool m_Destroyed;
        private int m_InstanceID;
        private string m_Name = "";

        public Object()
        {
            m_InstanceID = Interlocked.Increment(ref s_NextInstanceID);
            Engine.Register(this);
        }

        public string name
        {
            get
            {
                if (this is Component c && !ReferenceEquals(c.m_GameObject, null))
                    return c.m_GameObject.name;
                return m_Name;
            }
            set
            {
                if (this is Component c && !ReferenceEquals(c.m_GameObject, null))
                    c.m_GameObject.name = value;
                else
                    m_Name = value ?? "";
            }
        }

        public int GetInstanceID()
        {
            return m_InstanceID;
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object))
                return false;
            return CompareBaseObjects(this, o);
        }

        public override int GetHashCode()
        {
            return m_InstanceID;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        private static bool IsNativeNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        private static bool CompareBaseObjects(Object a, Object b)
        {
            bool aNull = IsNativeNull(a);
            bool bNull = IsNativeNull(b);
            if (aNull && bNull)
                return true;
            if (aNull || bNull)
                return false;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareBaseObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareBaseObjects(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNativeNull(exists);
        }

        #region Destroy

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored here; Unity refuses to destroy an asset unless it is
        /// true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNativeNull(obj))
                return;
            if (obj is GameObject go)
            {
                go.DestroyHierarchy();
                return;
            }
            if (obj is Component c)
            {
                if (c is Transform && !ReferenceEquals(c.m_GameObject, null) && !c.m_GameObject.m_Destroyed)
                {
                    Debug.LogError("Destroying the transform component is not allowed.");
                    return;
                }
                if (!ReferenceEquals(c.m_GameObject, null))
                    c.m_GameObject.RemoveComponent(c);
            }
            obj.m_Destroyed = true;
        }

        /// <summary>
        /// Destroys at once, as DestroyImmediate does; Unity's Destroy waits until after the
        /// current Update loop, so here the object already compares equal to null right after the
        /// call.
        /// </summary>
        public static void Destroy(Object obj)
        {
            DestroyImmediate(obj);
        }

        #endregion

        #region Find

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return Engine.SceneObjects.Where(o => type.IsInstanceOfType(o) && IsActiveForFind(o)).ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        private static bool IsActiveForFind(Object o)
        {
            if (o is GameObject g)
                return g.activeInHierarchy;
            if (o is Component c)
                return !ReferenceEquals(c.m_GameObject, null) && c.m_GameObject.activeInHierarchy;
            return true;
        }

        #endregion

        #region Instantiate

        public static Object Instantiate(Object original)
        {
            if (IsNativeNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go)
                return CloneGameObject(go);
            if (original is Component c)
            {
                var map = new Dictionary<Object, Object>();
                GameObject clone = CloneGameObject(c.gameObject, map);
                return map.TryGetValue(c, out Object cc) ? cc : clone.transform;
            }
            Object copy = (Object)original.MemberwiseClone();
            copy.m_InstanceID = Interlocked.Increment(ref s_NextInstanceID);
            copy.m_Name = original.m_Name + "(Clone)";
            Engine.Register(copy);
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            Object o = Instantiate(original);
            GameObject g = o as GameObject ?? (o as Component)?.gameObject;
            if (g != null && parent != null)
                g.transform.SetParent(parent, false);
            return o;
        }

        private static GameObject CloneGameObject(GameObject original)
        {
            return CloneGameObject(original, new Dictionary<Object, Object>());
        }

        private static GameObject CloneGameObject(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject root = CloneTree(original, null, map);
            root.name = original.name + "(Clone)";
            foreach (var kv in map)
                if (kv.Value is Component comp && !(comp is Transform))
                    RemapFields(comp, map);
            // Place the clone where the original is, in world space, as a new root.
            root.transform.position = original.transform.position;
            root.transform.rotation = original.transform.rotation;
            // Like Unity in play mode, the host may wake the new components.
            foreach (var kv in map)
                if (kv.Value is Component added && !(added is Transform))
                    Engine.RaiseComponentAdded(added);
            return root;
        }

        private static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(original.name);
            clone.layer = original.layer;
            clone.tag = original.tag;
            clone.m_ActiveSelf = original.m_ActiveSelf;
            map[original] = clone;
            map[original.transform] = clone.transform;
            if (parent != null)
                clone.transform.SetParent(parent, false);
            Transform ot = original.transform;
            clone.transform.localPosition = ot.localPosition;
            clone.transform.localRotation = ot.localRotation;
            clone.transform.localScale = ot.localScale;
            foreach (Component c in original.m_Components)
            {
                if (c is Transform)
                    continue;
                // MemberwiseClone copies every field as it stands, so the clone shares any
                // reference the remap pass does not replace, such as a list of plain values, and
                // it keeps non-serialized fields too; Unity clones a component through
                // serialization, which gives it its own copies of serialized data and does not
                // carry over non-serialized fields.
                Component cc = (Component)c.MemberwiseClone();
                cc.m_InstanceID = Interlocked.Increment(ref s_NextInstanceID);
                cc.m_GameObject = clone;
                Engine.Register(cc);
                clone.m_Components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in ot.m_Children.ToList())
                CloneTree(child.gameObject, clone.transform, map);
            return clone;
        }

        private static void RemapFields(Component comp, Dictionary<Object, Object> map)
        {
            for (Type t = comp.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && f.FieldType.IsValueType)
                        continue;
                    object value = f.GetValue(comp);
                    if (value is Events.UnityEventBase unityEvent && !f.IsInitOnly)
                        f.SetValue(comp, unityEvent.CopyFor(o => !ReferenceEquals(o, null) && map.TryGetValue(o, out Object n) ? n : o));
                    else if (value is Object o)
                    {
                        if (map.TryGetValue(o, out Object n))
                            f.SetValue(comp, n);
                    }
                    else if (value is Object[] arr)
                    {
                        var copy = (Object[])arr.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (!ReferenceEquals(copy[i], null) && map.TryGetValue(copy[i], out Object n))
                                copy[i] = n;
                        f.SetValue(comp, copy);
                    }
                    else if (value is IList list && value.GetType().IsGenericType && !f.IsInitOnly
                             && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
                    {
                        var copy = (IList)Activator.CreateInstance(value.GetType());
                        foreach (object item in list)
                            copy.Add(item is Object io && map.TryGetValue(io, out Object n) ? n : item);
                        f.SetValue(comp, copy);
                    }
                }
            }
        }

        #endregion
    }
}
