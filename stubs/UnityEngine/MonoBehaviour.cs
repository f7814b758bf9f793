// Stand-in for Unity's UnityEngine.MonoBehaviour (the Unity Editor is not available here).
// Unity messages (Awake, Start, Update, OnEnable...) are not declared here: the host calls them by reflection.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StandIn.MainLoop.StartCoroutine(this, routine);
        }
    }
}
