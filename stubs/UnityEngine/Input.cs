// Stand-in for Unity's UnityEngine.Input and KeyCode (the Unity Editor is not available here).
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        KeypadEnter = 271
    }

    public static class Input
    {
        /// <summary>False unless the host pressed the key with Engine.SetKeyDown.</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.IsKeyDown(key);
        }

        public static bool GetKey(KeyCode key)
        {
            return Engine.IsKeyDown(key);
        }
    }
}
