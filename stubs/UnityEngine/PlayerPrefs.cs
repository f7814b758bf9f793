// Stand-in for Unity's UnityEngine.PlayerPrefs (kept in memory for the session).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly object s_Lock = new object();
        private static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        private static T Get<T>(string key, T defaultValue)
        {
            lock (s_Lock)
                return s_Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        }

        private static void Set(string key, object value)
        {
            lock (s_Lock)
                s_Values[key] = value;
        }

        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        /// <summary>
        /// Does nothing: values live only in memory for this process, whereas Unity's Save writes
        /// them to persistent storage.
        /// </summary>
        public static void Save()
        {
        }
    }
}
