// Stand-in driver: how the host program and tests run the Unity engine stand-in (frames, input, screen, paths).
using System;
using System.IO;

namespace UnityEngine.StandIn
{
    public static class Host
    {
        internal static bool s_QuitRequested;

        public static void Step(float deltaTime = 1f / 30f) => Runtime.Step(deltaTime);

        public static bool RunUntil(Func<bool> done, float deltaTime = 1f / 30f, int maxFrames = 100000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                Step(deltaTime);
            }
            return done();
        }

        public static void SetKey(KeyCode key, bool down) => Input.SetKey(key, down);
        public static void SetMouseButton(int button, bool down) => Input.SetKey(KeyCode.Mouse0 + button, down);
        public static void SetMousePosition(Vector3 position) => Input.SetMouse(position);
        public static void SetAxis(string axisName, float value) => Input.SetAxis(axisName, value);
        public static void SetScreenSize(int width, int height) { Screen.s_Width = width; Screen.s_Height = height; }

        public static void SetDataPath(string root)
        {
            Application.s_Root = Path.GetFullPath(root).TrimEnd('/', '\\');
            PlayerPrefs.Forget();
        }

        public static string ResourcesPath { get => Resources.s_Path; set { Resources.s_Path = value; Resources.Forget(); } }

        public static string UrlMap { get; set; } = Environment.GetEnvironmentVariable("STANDIN_URL_MAP") ?? "";

        public static bool QuitRequested => s_QuitRequested;

        public static void Reset()
        {
            Runtime.ResetAll();
            Resources.Forget();
            AssetBundle.Forget();
            AssetBundles.AssetBundleManager.Forget();
            PlayerPrefs.Forget();
            Time.Reset();
            Input.Clear();
            s_QuitRequested = false;
        }
    }
}
