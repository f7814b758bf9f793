// Stand-in for Unity's UnityEngine.Input and KeyCode (the Unity Editor is not available here).
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Tab = 9
    }

    public static class Input
    {
        /// <summary>False unless the host pressed the key with Engine.SetKeyDown.</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.IsKeyDown(key);
        }
    }
}
