// Stand-in for Unity's UnityEngine.Time (the Unity Editor is not available here).
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime
        {
            get { return Engine.deltaTime; }
        }

        public static float time
        {
            get { return Engine.time; }
        }

    }
}
