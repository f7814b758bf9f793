// Stand-in for Unity's UnityEngine.Events.UnityEvent (the Unity Editor is not available here).
// Runtime listeners (AddListener), and the persistent calls a prefab binds (a target and a public method without arguments).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    [Serializable]
    public class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;

        // A GameObject target stands for its component that has the method.
        internal void Invoke()
        {
            if (m_Target == null || string.IsNullOrEmpty(m_MethodName))
                return;
            Object[] targets = m_Target is GameObject go ? (Object[])go.GetComponents<Component>() : new[] { m_Target };
            foreach (Object target in targets)
            {
                // Only public instance methods without parameters are found here; Unity's
                // persistent calls can also pass one argument set in the inspector, and with a
                // GameObject target Unity calls the GameObject's own method rather than a
                // component's.
                MethodInfo method = target.GetType().GetMethod(m_MethodName, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(target, null);
                    return;
                }
            }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        // What Instantiate gives the copy: the persistent calls (their targets mapped into the copy), no runtime listeners.
        internal UnityEventBase CopyFor(Func<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (PersistentCall call in m_PersistentCalls)
                copy.m_PersistentCalls.Add(new PersistentCall { m_Target = map(call.m_Target), m_MethodName = call.m_MethodName });
            return copy;
        }

        protected void InvokePersistent()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
                call.Invoke();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            if (call != null)
                m_Calls.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            m_Calls.Remove(call);
        }

        public void RemoveAllListeners()
        {
            m_Calls.Clear();
        }

        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction call in m_Calls.ToArray())
                call();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            if (call != null)
                m_Calls.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            m_Calls.Remove(call);
        }

        public void RemoveAllListeners()
        {
            m_Calls.Clear();
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent();
            foreach (UnityAction<T0> call in m_Calls.ToArray())
                call(arg0);
        }
    }
}
