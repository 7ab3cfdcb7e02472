// Stand-in for UnityEngine.SceneManagement (Scene, SceneManager, LoadSceneMode) and UnityEngine.Assertions.Assert (Unity engine).

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        internal int handle => m_Handle;

        public string name => Runtime.GetScene(m_Handle)?.name;
        public bool IsValid() => Runtime.GetScene(m_Handle) != null;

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
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Runtime.QueueLoad(sceneName, mode);
        public static AsyncOperation UnloadSceneAsync(Scene scene) => scene.IsValid() ? Runtime.QueueUnload(scene.handle) : null;
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>
    /// Assert has no members in this stub, unlike Unity's Assert, which offers checks such as
    /// IsTrue, AreEqual and IsNotNull.
    /// </summary>
    public static class Assert { }
}
