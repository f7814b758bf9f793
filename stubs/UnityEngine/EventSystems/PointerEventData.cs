// Stand-in for Unity's UnityEngine.EventSystems.PointerEventData (the Unity Editor is not available here).
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public InputButton button { get; set; } = InputButton.Left;
    }
}
