// Stand-in plumbing for Unity's active scene; host-side API, not a Unity type.
namespace UnityEngine.StandIn
{
    public static class Scenes
    {
        /// <summary>Path of the active scene, as SceneManager.GetActiveScene().path returns it ("" = untitled).</summary>
        public static string ActiveScenePath { get; set; } = "";
    }
}
