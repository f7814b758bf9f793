// Stand-in for Unity's UnityEditor.Editor (the Unity Editor is not available here).
// OnEnable/OnDisable/OnDestroy/OnSceneGUI are not declared here: the editor host calls them by reflection.
using UnityEngine;

namespace UnityEditor
{
    public class Editor : ScriptableObject
    {
        internal Object[] m_Targets = new Object[0];

        public Object target
        {
            get { return m_Targets.Length > 0 ? m_Targets[0] : null; }
            set { m_Targets = new[] { value }; }
        }

        public Object[] targets
        {
            get { return m_Targets; }
        }

        public virtual void OnInspectorGUI()
        {
        }
    }
}
