// Stand-in for DOTween (DG.Tweening): ease types and their curves.
using System;

namespace DG.Tweening
{
    /// <summary>
    /// Unlike DOTween, whose Ease enum also has Flash, InFlash, OutFlash and InOutFlash, this enum
    /// has no Flash eases.
    /// </summary>
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    internal static class EaseCurve
    {
        /// <summary>
        /// Overshoot, elastic amplitude and elastic period are fixed constants here. DOTween can
        /// set them per tween through SetEase overloads, which this stub does not have.
        /// </summary>
        const float Back = 1.70158f, BackInOut = Back * 1.525f;
        const float Elastic = 2f * MathF.PI / 3f, ElasticInOut = 2f * MathF.PI / 4.5f;

        static float Pow(float x, float p) => MathF.Pow(x, p);

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - MathF.Cos(t * MathF.PI / 2f);
                case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2f);
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1f) / 2f;
                case Ease.InQuad: return InPow(t, 2);
                case Ease.InOutQuad: return InOutPow(t, 2);
                case Ease.InCubic: return InPow(t, 3);
                case Ease.OutCubic: return 1f - InPow(1f - t, 3);
                case Ease.InOutCubic: return InOutPow(t, 3);
                case Ease.InQuart: return InPow(t, 4);
                case Ease.OutQuart: return 1f - InPow(1f - t, 4);
                case Ease.InOutQuart: return InOutPow(t, 4);
                case Ease.InQuint: return InPow(t, 5);
                case Ease.OutQuint: return 1f - InPow(1f - t, 5);
                case Ease.InOutQuint: return InOutPow(t, 5);
                case Ease.InExpo: return Pow(2f, 10f * t - 10f);
                case Ease.OutExpo: return 1f - Pow(2f, -10f * t);
                case Ease.InOutExpo: return t < 0.5f ? Pow(2f, 20f * t - 10f) / 2f : (2f - Pow(2f, -20f * t + 10f)) / 2f;
                case Ease.InCirc: return 1f - MathF.Sqrt(1f - t * t);
                case Ease.OutCirc: return MathF.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc:
                    return t < 0.5f ? (1f - MathF.Sqrt(1f - 4f * t * t)) / 2f : (MathF.Sqrt(1f - Pow(-2f * t + 2f, 2f)) + 1f) / 2f;
                case Ease.InElastic: return -Pow(2f, 10f * t - 10f) * MathF.Sin((10f * t - 10.75f) * Elastic);
                case Ease.OutElastic: return Pow(2f, -10f * t) * MathF.Sin((10f * t - 0.75f) * Elastic) + 1f;
                case Ease.InOutElastic:
                    return t < 0.5f
                        ? -(Pow(2f, 20f * t - 10f) * MathF.Sin((20f * t - 11.125f) * ElasticInOut)) / 2f
                        : Pow(2f, -20f * t + 10f) * MathF.Sin((20f * t - 11.125f) * ElasticInOut) / 2f + 1f;
                case Ease.InBack: return (Back + 1f) * t * t * t - Back * t * t;
                case Ease.OutBack: return 1f + (Back + 1f) * Pow(t - 1f, 3f) + Back * Pow(t - 1f, 2f);
                case Ease.InOutBack:
                    return t < 0.5f
                        ? Pow(2f * t, 2f) * ((BackInOut + 1f) * 2f * t - BackInOut) / 2f
                        : (Pow(2f * t - 2f, 2f) * ((BackInOut + 1f) * (t * 2f - 2f) + BackInOut) + 2f) / 2f;
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : (1f + OutBounce(2f * t - 1f)) / 2f;
                default: return 1f - InPow(1f - t, 2);
            }
        }

        static float InPow(float t, int p) => Pow(t, p);
        static float InOutPow(float t, int p) => t < 0.5f ? Pow(2f, p - 1) * Pow(t, p) : 1f - Pow(-2f * t + 2f, p) / 2f;

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}
