// Stand-in for Unity's UnityEngine.SceneManagement (UnityEngine.CoreModule): one scene holding every root GameObject.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name => SceneManager.ActiveSceneName;
        public string path => "Assets/Scenes/" + name + ".unity";
        public int buildIndex => 0;
        public bool isLoaded => true;
        public bool IsValid() => true;
        public int rootCount => GetRootGameObjects().Length;

        public GameObject[] GetRootGameObjects() =>
            GameObject.AllLive().Where(g => g.transform.parent == null).ToArray();
    }

    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public static class SceneManager
    {
        /// <summary>Stand-in only: the name the one scene answers to.</summary>
        public static string ActiveSceneName { get; set; } = "MelveNex";

        public static int sceneCount => 1;
        public static int sceneCountInBuildSettings => 1;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => new Scene();
        public static Scene GetSceneAt(int index) => new Scene();
        /// <summary>
        /// Always a valid scene. Unity returns an invalid Scene when no loaded scene has that name.
        /// </summary>
        public static Scene GetSceneByName(string name) => new Scene();
        public static bool SetActiveScene(Scene scene) => true;

        /// <summary>Loading another scene only renames the one scene and reports it loaded.</summary>
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        /// <summary>
        /// Runs at once and raises only sceneLoaded. Unity finishes the load in the next frame and
        /// also raises sceneUnloaded and activeSceneChanged for a Single load.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            ActiveSceneName = sceneName;
            sceneLoaded?.Invoke(new Scene(), mode);
        }

        /// <summary>
        /// The index is ignored and the current scene is loaded again. Unity loads the scene at
        /// that build index.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => LoadScene(ActiveSceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            LoadScene(sceneName, mode);
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(ActiveSceneName);

        public static void MoveGameObjectToScene(GameObject go, Scene scene) { }
    }
}
