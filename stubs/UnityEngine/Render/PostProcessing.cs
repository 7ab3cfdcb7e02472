// Stand-in for the PostProcessing v1 package (UnityEngine.PostProcessing): profiles keep their settings, nothing is drawn.
namespace UnityEngine.PostProcessing
{
    /// <summary>
    /// Profiles and their models only hold settings, and nothing is rendered, unlike the package,
    /// whose behaviour draws the enabled effects on the camera.
    /// </summary>
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }

    public class PostProcessingProfile : ScriptableObject
    {
        public BuiltinDebugViewsModel debugViews = new BuiltinDebugViewsModel();
        public FogModel fog = new FogModel();
        public AntialiasingModel antialiasing = new AntialiasingModel();
        public AmbientOcclusionModel ambientOcclusion = new AmbientOcclusionModel();
        public ScreenSpaceReflectionModel screenSpaceReflection = new ScreenSpaceReflectionModel();
        public DepthOfFieldModel depthOfField = new DepthOfFieldModel();
        public MotionBlurModel motionBlur = new MotionBlurModel();
        public EyeAdaptationModel eyeAdaptation = new EyeAdaptationModel();
        public BloomModel bloom = new BloomModel();
        public ColorGradingModel colorGrading = new ColorGradingModel();
        public UserLutModel userLut = new UserLutModel();
        public ChromaticAberrationModel chromaticAberration = new ChromaticAberrationModel();
        public GrainModel grain = new GrainModel();
        public VignetteModel vignette = new VignetteModel();
    }

    public abstract class PostProcessingModel
    {
        public bool enabled { get; set; }
        public abstract void Reset();
    }

    /// <summary>
    /// These models carry no settings here, so Reset has nothing to restore. In the package, Reset
    /// puts each model's settings back to their defaults.
    /// </summary>
    public sealed class BuiltinDebugViewsModel : PostProcessingModel { public override void Reset() { } }
    public sealed class FogModel : PostProcessingModel { public override void Reset() { } }
    public sealed class AntialiasingModel : PostProcessingModel { public override void Reset() { } }
    public sealed class AmbientOcclusionModel : PostProcessingModel { public override void Reset() { } }
    public sealed class ScreenSpaceReflectionModel : PostProcessingModel { public override void Reset() { } }
    public sealed class MotionBlurModel : PostProcessingModel { public override void Reset() { } }
    public sealed class EyeAdaptationModel : PostProcessingModel { public override void Reset() { } }
    public sealed class UserLutModel : PostProcessingModel { public override void Reset() { } }
    public sealed class ChromaticAberrationModel : PostProcessingModel { public override void Reset() { } }
    public sealed class GrainModel : PostProcessingModel { public override void Reset() { } }
    public sealed class VignetteModel : PostProcessingModel { public override void Reset() { } }

    public sealed class BloomModel : PostProcessingModel
    {
        public struct BloomSettings
        {
            public float intensity, threshold, softKnee, radius;
        }

        public struct Settings
        {
            public BloomSettings bloom;
            public static Settings defaultSettings => new Settings { bloom = new BloomSettings { intensity = 0.5f, threshold = 1.1f, softKnee = 0.5f, radius = 4f } };
        }

        public Settings settings { get; set; } = Settings.defaultSettings;
        public override void Reset() => settings = Settings.defaultSettings;
    }

    public sealed class ColorGradingModel : PostProcessingModel
    {
        public enum Tonemapper { None, ACES, Neutral }

        public struct TonemappingSettings { public Tonemapper tonemapper; }
        public struct BasicSettings { public float postExposure, saturation, contrast; }
        public struct LogWheelsSettings { public Color slope, power, offset; }
        public struct ColorWheelsSettings { public LogWheelsSettings log; }

        public struct Settings
        {
            public TonemappingSettings tonemapping;
            public BasicSettings basic;
            public ColorWheelsSettings colorWheels;

            public static Settings defaultSettings => new Settings
            {
                tonemapping = new TonemappingSettings { tonemapper = Tonemapper.Neutral },
                basic = new BasicSettings { saturation = 1f, contrast = 1f },
                colorWheels = new ColorWheelsSettings { log = new LogWheelsSettings { slope = new Color(0, 0, 0, 0), power = new Color(0, 0, 0, 0), offset = new Color(0, 0, 0, 0) } }
            };
        }

        public Settings settings { get; set; } = Settings.defaultSettings;
        public override void Reset() => settings = Settings.defaultSettings;
    }

    public sealed class DepthOfFieldModel : PostProcessingModel
    {
        public struct Settings
        {
            public float focusDistance, aperture, focalLength;
            public static Settings defaultSettings => new Settings { focusDistance = 10f, aperture = 5.6f, focalLength = 50f };
        }

        public Settings settings { get; set; } = Settings.defaultSettings;
        public override void Reset() => settings = Settings.defaultSettings;
    }

    public static class GraphicsUtils
    {
        public static void Destroy(Object obj)
        {
            if (obj != null) Object.Destroy(obj);
        }
    }
}
