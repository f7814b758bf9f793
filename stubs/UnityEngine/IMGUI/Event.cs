// Stand-in for Unity's UnityEngine.Event (the Unity Editor is not available here).
// The stand-in's IMGUI engine (UnityEngine.StandIn.Gui) sets Event.current for each OnGUI pass.
namespace UnityEngine
{
    public sealed class Event
    {
        /// <summary>
        /// Outside OnGUI, Unity gives null; this stub starts with a Repaint event instead.
        /// </summary>
        private static Event s_Current = new Event { type = EventType.Repaint, mousePosition = new Vector2(-1f, -1f) };

        public static Event current
        {
            get { return s_Current; }
            set { s_Current = value; }
        }

        public EventType type { get; set; }

        public Vector2 mousePosition { get; set; }

        public void Use()
        {
            type = EventType.Used;
        }
    }
}
