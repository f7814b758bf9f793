/*
 * Runs an IEnumerator inside the editor by advancing it once per EditorApplication.update tick.
 * Start subscribes Update, Update calls MoveNext and unsubscribes once the routine ends, and Stop
 * ends it early. Yielded values are ignored, so any yield just waits one tick.
 */
using System.Collections;
using UnityEditor;

namespace RaldaVio.SDK.EditorSDK.Helpers
{
    public class EditorCoroutineHelper
    {
        public static EditorCoroutineHelper Start(IEnumerator routine)
        {
            EditorCoroutineHelper coroutine = new EditorCoroutineHelper(routine);
            coroutine.Start();
            return coroutine;
        }

        readonly IEnumerator _routine;
        EditorCoroutineHelper(IEnumerator routine) { _routine = routine; }

        void Start()
        {
            EditorApplication.update += Update;
        }
        public void Stop()
        {
            EditorApplication.update -= Update;
        }

        void Update()
        {
            if (!_routine.MoveNext())
            {
                Stop();
            }
        }        
        
    }
}
