// Stand-in for Unity's UnityEngine.Application (the Unity Editor is not available here).
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        public static string dataPath
        {
            get { return Engine.dataPath; }
        }

        public static string unityVersion
        {
            // Returns a fixed string here; Unity reports the version of the running engine.
            get { return "2019.2.21f1"; }
        }

        public static bool isPlaying
        {
            get { return Engine.isPlaying; }
        }

        /// <summary>The host may set it through Engine.internetReachability.</summary>
        public static NetworkReachability internetReachability
        {
            get { return Engine.internetReachability; }
        }

        public static void OpenURL(string url)
        {
            // Only logs here; Unity opens the URL.
            Engine.RaiseLog("OpenURL: " + url);
        }
    }
}
