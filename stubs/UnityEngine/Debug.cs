// Stand-in for Unity's UnityEngine.Debug (the Unity Editor is not available here).
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly object s_Lock = new object();

        private static void Write(string prefix, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (s_Lock)
                Engine.RaiseLog(prefix + text);
        }

        public static void Log(object message) { Write("Log: ", message); }
        /// <summary>
        /// Context is ignored in every overload here; Unity links the message to that object in the
        /// Console.
        /// </summary>
        public static void Log(object message, Object context) { Write("Log: ", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogException(Exception exception)
        {
            Write("Exception: ", exception == null ? "null" : exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }
    }
}
