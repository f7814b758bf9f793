// Stand-in for Unity's UnityEngine.Coroutine and WaitForSeconds (the Unity Editor is not available here).
// The host's main loop (UnityEngine.StandIn.MainLoop) runs them.
namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal bool m_Done;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }
}
