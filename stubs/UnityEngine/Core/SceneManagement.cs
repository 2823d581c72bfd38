// Stand-in for UnityEngine.SceneManagement: scenes are built by functions the host registers.
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly Runtime.SceneData m_Data;

        internal Scene(Runtime.SceneData data) { m_Data = data; }

        public string name => m_Data?.name ?? "";
        public int handle => m_Data?.handle ?? 0;
        public bool isLoaded => m_Data != null && m_Data.loaded;
        /// <summary>
        /// Unity throws for a scene that isn't loaded; this stub doesn't.
        /// </summary>
        public GameObject[] GetRootGameObjects() => m_Data == null ? new GameObject[0] : Runtime.RootsOf(m_Data.handle);

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object other) => other is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => Runtime.ActiveScene;
        public static Scene GetSceneByName(string name) => Runtime.GetSceneByName(name);

        public static void LoadScene(string sceneName) => Runtime.QueueLoad(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName) => Runtime.LoadAsync(sceneName, LoadSceneMode.Single);
    }
}
