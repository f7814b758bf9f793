// Stand-in for Unity's UnityEngine.AsyncOperation (the Unity Editor is not available here).
// isDone is set and `completed` raised on the main loop (UnityEngine.StandIn.MainLoop), as in Unity.
using System;

namespace UnityEngine
{
    public class AsyncOperation
    {
        private Action<AsyncOperation> m_Completed;
        private bool m_IsDone;

        public bool isDone
        {
            get { return m_IsDone; }
        }

        public float progress
        {
            get { return m_IsDone ? 1f : GetProgress(); }
        }

        public event Action<AsyncOperation> completed
        {
            add
            {
                // Unity calls a handler added after completion at once.
                if (m_IsDone)
                    value?.Invoke(this);
                else
                    m_Completed += value;
            }
            remove
            {
                m_Completed -= value;
            }
        }

        internal virtual float GetProgress()
        {
            return 0f;
        }

        /// <summary>Marks the operation done and raises completed; call on the main loop.</summary>
        internal void Complete()
        {
            if (m_IsDone)
                return;
            m_IsDone = true;
            Action<AsyncOperation> handlers = m_Completed;
            m_Completed = null;
            handlers?.Invoke(this);
        }
    }
}
