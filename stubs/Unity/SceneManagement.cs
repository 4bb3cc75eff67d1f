// Stand-in for the Unity engine (UnityEngine.SceneManagement; scenes are the builders the host registers with Engine.RegisterScene).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
        public string name { get; }
        public int buildIndex { get; }
        /// <summary>
        /// A scene with build index -1 counts as invalid here, while Unity still treats a loaded
        /// scene outside the build list as valid.
        /// </summary>
        public bool IsValid() => name != null && buildIndex >= 0;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => Engine.activeScene;
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName, -1);
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(null, sceneBuildIndex);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.RequestScene(sceneName, -1);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Engine.RequestScene(null, sceneBuildIndex);
    }
}
