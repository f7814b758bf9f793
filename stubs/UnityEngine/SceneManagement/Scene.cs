// Stand-in for Unity's UnityEngine.SceneManagement.Scene (the Unity Editor is not available here).
using System.IO;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string m_Path;

        internal Scene(string path)
        {
            m_Path = path ?? "";
        }

        /// <summary>Project-relative path ("Assets/Scenes/Main.unity"); "" for an unsaved scene.</summary>
        public string path
        {
            get { return m_Path ?? ""; }
        }

        public string name
        {
            get { return Path.GetFileNameWithoutExtension(path); }
        }
    }
}
