// Stands in for UnityEngine.SceneManagement: scenes are the ones the host registered (EngineHost.Host.RegisterScene).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { buildIndex = Runtime.ActiveScene, name = Runtime.Scenes.TryGetValue(Runtime.ActiveScene, out var s) ? s.name : "" };
        }
        /// <summary>
        /// Only records the index; unlike Unity, this stub has no LoadSceneMode overload.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) { Runtime.NextScene = sceneBuildIndex; }
        public static void LoadScene(string sceneName) { Runtime.NextScene = Runtime.SceneIndex(sceneName); }
    }
}
