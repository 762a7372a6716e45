// Stand-in for the Unity engine: loading the scenes the host registered, by build index or name.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public int buildIndex { get; }
        public string path { get; }
        public string name => path == null ? null : path.Substring(path.LastIndexOf('/') + 1);
        internal Scene(int buildIndex, string path) { this.buildIndex = buildIndex; this.path = path; }
    }

    public static class SceneManager
    {
        public static UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static UnityAction<Scene, Scene> activeSceneChanged;
        public static Scene GetActiveScene() => Engine.activeScene;
        /// <summary>The scene is swapped at the start of the next frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoad(sceneBuildIndex);
        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName);
    }
}

namespace UnityEngine.Animations.Rigging
{
    /// <summary>Animation rigging is unused by the scripts beyond their using directives.</summary>
    public class RigBuilder : Behaviour { }
}
