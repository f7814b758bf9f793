// Stand-in for the Unity player loop's coroutine scheduler and main-thread queue; host-side API, not a Unity type.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    public static class MainLoop
    {
        private class Routine
        {
            public MonoBehaviour Owner;
            public bool HasOwner;
            public readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
            public object Waiting;
            public float SecondsLeft;
            public Coroutine Handle;
            public long StartFrame;
        }

        private static readonly object s_Lock = new object();
        private static readonly Queue<Action> s_Posted = new Queue<Action>();
        private static readonly List<Routine> s_Routines = new List<Routine>();
        private static bool s_Ticking;
        private static long s_Frame;

        /// <summary>
        /// The main thread's SynchronizationContext, as Unity's: what .NET posts to it (e.g. WebClient's completed events) runs on the next Tick.
        /// </summary>
        public sealed class Context : System.Threading.SynchronizationContext
        {
            public override void Post(System.Threading.SendOrPostCallback d, object state) => MainLoop.Post(() => d(state));

            public override System.Threading.SynchronizationContext CreateCopy() => this;
        }

        /// <summary>Queues an action to run on the next Tick (on the main thread). Thread-safe.</summary>
        public static void Post(Action action)
        {
            if (action == null)
                return;
            lock (s_Lock)
                s_Posted.Enqueue(action);
        }

        /// <summary>Starts a coroutine; its first step runs now, as in Unity.</summary>
        public static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            var r = new Routine
            {
                Owner = owner, HasOwner = !ReferenceEquals(owner, null), Handle = new Coroutine(), StartFrame = s_Frame
            };
            r.Stack.Push(routine);
            Step(r);
            if (!r.Handle.m_Done)
            {
                lock (s_Lock)
                    s_Routines.Add(r);
            }
            return r.Handle;
        }

        /// <summary>Stops every coroutine the owner started.</summary>
        public static void StopCoroutines(MonoBehaviour owner)
        {
            lock (s_Lock)
            {
                foreach (Routine r in s_Routines)
                    if (ReferenceEquals(r.Owner, owner))
                        r.Handle.m_Done = true;
                s_Routines.RemoveAll(r => r.Handle.m_Done);
            }
        }

        /// <summary>Drops all posted actions and coroutines.</summary>
        public static void Clear()
        {
            lock (s_Lock)
            {
                s_Posted.Clear();
                foreach (Routine r in s_Routines)
                    r.Handle.m_Done = true;
                s_Routines.Clear();
            }
        }

        /// <summary>One frame: runs the posted actions, then advances the coroutines that are ready.</summary>
        public static void Tick()
        {
            if (s_Ticking)
                return;
            s_Ticking = true;
            s_Frame++;
            try
            {
                RunPosted();
                AdvanceRoutines();
            }
            finally
            {
                s_Ticking = false;
            }
        }

        private static void RunPosted()
        {
            Action[] actions;
            lock (s_Lock)
            {
                actions = s_Posted.ToArray();
                s_Posted.Clear();
            }
            foreach (Action a in actions)
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static void AdvanceRoutines()
        {
            Routine[] routines;
            lock (s_Lock)
                routines = s_Routines.ToArray();
            float dt = Engine.deltaTime;
            foreach (Routine r in routines)
            {
                if (r.Handle.m_Done || r.StartFrame == s_Frame)
                    continue; // a routine started during this frame resumes on the next one
                if (IsOwnerGone(r))
                {
                    r.Handle.m_Done = true;
                    continue;
                }
                if (IsReady(r, dt))
                    Step(r);
            }
            lock (s_Lock)
                s_Routines.RemoveAll(r => r.Handle.m_Done);
        }

        /// <summary>
        /// Only a destroyed owner ends its routines here; Unity also stops an owner's coroutines
        /// when its GameObject is deactivated.
        /// </summary>
        private static bool IsOwnerGone(Routine r)
        {
            return r.HasOwner && !r.Owner;
        }

        private static bool IsReady(Routine r, float dt)
        {
            object w = r.Waiting;
            if (w is AsyncOperation op)
                return op.isDone;
            if (w is Coroutine c)
                return c.m_Done;
            if (w is WaitForSeconds)
            {
                r.SecondsLeft -= dt;
                return r.SecondsLeft <= 0f;
            }
            // A yield that Unity resumes later in the same frame, such as its end-of-frame wait,
            // resumes here only on the next Tick.
            return true; // null or anything else: next frame
        }

        /// <summary>Runs the routine until it yields something to wait for, or ends.</summary>
        private static void Step(Routine r)
        {
            r.Waiting = null;
            while (true)
            {
                if (r.Handle.m_Done)
                    return;
                if (IsOwnerGone(r))
                {
                    r.Handle.m_Done = true;
                    return;
                }
                IEnumerator top = r.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    r.Handle.m_Done = true;
                    return;
                }
                if (!moved)
                {
                    r.Stack.Pop();
                    if (r.Stack.Count == 0)
                    {
                        r.Handle.m_Done = true;
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    r.Stack.Push(nested);
                    continue;
                }
                r.Waiting = current;
                if (current is WaitForSeconds wait)
                    r.SecondsLeft = wait.m_Seconds;
                return;
            }
        }
    }
}
