// Stand-in for UnityEngine.Rendering enums, UnityEngine.XR/VR and UnityEngine.Video (Unity engine).
namespace UnityEngine.Rendering
{
    /// <summary>
    /// These enums hold only some of Unity's values.
    /// </summary>
    public enum BlendMode { One = 1, SrcAlpha = 5, OneMinusSrcAlpha = 10 }
    public enum CullMode { Off = 0 }
    public enum DefaultReflectionMode { Skybox, Custom }
}

namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled { get; set; }
    }
}

namespace UnityEngine.VR
{
    public static class VRSettings { }
}

namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour { }
}
