/*
 * Runs queued work one item at a time, driven by whoever calls Update. Both Enqueue overloads
 * queue a lambda that starts an editor coroutine. Update invokes at most one lambda per call and
 * then sets _lock. The coroutine's wrapper clears _lock when it ends, so the next item starts only
 * after the previous one has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace RaldaVio.SDK.EditorSDK.Helpers
{
    public class UnityMainThreadDispatcher
    {
        private bool _lock;
        
        public static UnityMainThreadDispatcher Instance { get; set; }
        
        private static readonly Queue<Action> _executionQueue = new Queue<Action>();
        
        public void Update()
        {
            lock (_executionQueue)
            {
                if (_executionQueue.Count > 0 && !_lock)
                {
                    // Invoking only subscribes the coroutine, whose first step runs on a later
                    // editor tick. So _lock is already set before the wrapper can clear it.
                    _executionQueue.Dequeue()?.Invoke();
                    _lock = true;
                }
            }
        }
        
        public void Enqueue(Action action)
        {
            // The plain action runs on the coroutine's first step. ActionWrapper then waits one
            // tick and clears _lock.
            Enqueue(ActionWrapper(action));
        }
        
        public void Enqueue(IEnumerator action)
        {
                lock (_executionQueue)
                {
                    _executionQueue.Enqueue(() => { EditorCoroutineHelper.Start(UnlockWrapper(action)); });
                }
        }
        
        IEnumerator ActionWrapper(Action a)
        {
            a();
            yield return null;
            _lock = false;
        }        

        IEnumerator UnlockWrapper(IEnumerator routine)
        {
            try
            {
                while (routine.MoveNext()) yield return routine.Current;
            }
            finally
            {
                // In finally, so _lock is cleared even when the routine throws or is stopped and
                // disposed; otherwise the queue would stall.
                _lock = false;
            }
        }
    }
}
