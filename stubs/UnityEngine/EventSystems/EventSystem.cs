// Stand-in for Unity's UnityEngine.EventSystems.EventSystem (the Unity Editor is not available here).
// It keeps the selected GameObject; input modules and raycasting are not rebuilt.
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private static EventSystem s_Current;
        private GameObject m_CurrentSelected;

        /// <summary>The one set, else the first active and enabled EventSystem of the scene.</summary>
        public static EventSystem current
        {
            get
            {
                if (s_Current && s_Current.isActiveAndEnabled)
                    return s_Current;
                return Engine.AllObjects.OfType<EventSystem>().FirstOrDefault(e => e.isActiveAndEnabled && !Engine.IsAsset(e));
            }
            set
            {
                s_Current = value;
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected ? m_CurrentSelected : null; }
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            m_CurrentSelected = selected;
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }
    }
}
