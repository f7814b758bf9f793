// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData (the Unity Editor is not available here).
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }
    }
}
