// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager (the Unity Editor is not available here).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene(StandIn.Scenes.ActiveScenePath);
        }
    }
}
