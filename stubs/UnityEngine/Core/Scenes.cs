// Stand-in for UnityEngine.SceneManagement (Scene, SceneManager, LoadSceneMode) and UnityEngine.Assertions.Assert (Unity engine).
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        internal int handle => m_Handle;

        public string name => Runtime.GetScene(m_Handle)?.name;
        public int buildIndex => Runtime.GetScene(m_Handle)?.buildIndex ?? -1;
        public bool IsValid() => Runtime.GetScene(m_Handle) != null;
        public GameObject[] GetRootGameObjects() => Runtime.Roots(m_Handle);

        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public override bool Equals(object other) => other is Scene s && s.m_Handle == m_Handle;
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        public static int sceneCount => Runtime.SceneCount;
        public static Scene GetSceneAt(int index) => new Scene(Runtime.SceneAt(index));
        public static Scene GetActiveScene() => new Scene(Runtime.ActiveScene);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Runtime.QueueLoad(sceneName, mode);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(Runtime.SceneName(sceneBuildIndex), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Runtime.QueueLoad(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(Runtime.SceneName(sceneBuildIndex), LoadSceneMode.Single);
        public static AsyncOperation UnloadSceneAsync(Scene scene) => scene.IsValid() ? Runtime.QueueUnload(scene.handle) : null;
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            for (int i = 0; i < sceneCount; i++) { var s = GetSceneAt(i); if (s.name == sceneName) return UnloadSceneAsync(s); }
            return null;
        }
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition) { if (!condition) throw new Exception("Assertion failed. Value was False"); }
    }
}
