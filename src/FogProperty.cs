/*
 * Plain data for fog settings: on or off, a colour defaulting to grey, a mode name, a density, and
 * start and end distances.
 */
using UnityEngine;

namespace Wed3D
{
    /// <summary>
    /// variants设置中的雾效：fogMode为"Linear"、"ExponentialSquared"或其他（按Exponential）
    /// </summary>
    public class FogProperty
    {
        public bool enable;
        public Color fogColor = Color.gray;
        public string fogMode = string.Empty;
        public float fogDensity;
        public float fogStart;
        public float fogEnd;
    }
}
