// Stand-in for Unity's UnityEditor.EditorGUIUtility (the Unity Editor is not available here).
// Load reads the project's "Assets/Editor Default Resources/" folder, as Unity does; null when the file is absent.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public class EditorGUIUtility
    {
        public static Object Load(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            string assetPath = "Assets/Editor Default Resources/" + path.Replace('\\', '/').TrimStart('/');
            string full = AssetDatabase.ToFull(assetPath);
            if (!File.Exists(full))
                return null;
            return AssetDatabase.LoadFile(assetPath);
        }

        public static void PingObject(Object obj)
        {
            if (obj == null)
                return;
            string path = AssetDatabase.GetAssetPath(obj);
            Console.WriteLine("Ping: " + (string.IsNullOrEmpty(path) ? obj.name : path));
        }
    }
}
