/*
 * Holds the variants settings of a hall's light bundle: ambient colors for the lights-on and
 * lights-off states, fog, the projector light's color range and rotation, and the music for each
 * light state. Clear resets every section to defaults and sets isInit and outdoorHall back to
 * false.
 */
using UnityEngine;

namespace Wed3D
{
    /// <summary>
    /// 宴会厅灯光包中variants设置（根节点wed3d：render、hall、light、music）
    /// </summary>
    public class WedConfig
    {
        /// <summary>
        /// 开灯、关灯两种状态下的颜色
        /// </summary>
        public class ColorOnOff
        {
            public Color color_on = Color.white;
            public Color color_off = Color.white;
        }

        public class RenderProperty
        {
            public ColorOnOff ambientSkyColor = new ColorOnOff();
            public ColorOnOff ambientEquatorColor = new ColorOnOff();
            public ColorOnOff ambientGroundColor = new ColorOnOff();
        }

        /// <summary>
        /// 投影灯（cooklight）的颜色变化范围和旋转设置
        /// </summary>
        public class CookieLightProperty
        {
            /// <summary>
            /// The default start color is (1, 0.5, 1).
            /// </summary>
            public Color color_start = new Color(1, 0.5f, 1);
            public Color color_end = Color.black;
            public Color color_max = Color.white;
            public float rotateIntensityMin;
            public float rotateIntensityMax;
            public float rotateSpeed;
        }

        public class MusicProperty
        {
            /// <summary>
            /// Empty by default rather than null, so callers can compare names without a null
            /// check.
            /// </summary>
            public string name = string.Empty;
            public bool disable;
        }

        public bool isInit;
        public bool outdoorHall;
        public FogProperty fogProperty = new FogProperty();
        public RenderProperty renderProperty = new RenderProperty();
        public CookieLightProperty lightProperty = new CookieLightProperty();
        public MusicProperty musicLighton = new MusicProperty();
        public MusicProperty musicLightoff = new MusicProperty();

        /// <summary>
        /// Each section is replaced with a new instance instead of having its fields reset, so
        /// references taken earlier keep their old values.
        /// </summary>
        public void Clear()
        {
            isInit = false;
            outdoorHall = false;
            fogProperty = new FogProperty();
            renderProperty = new RenderProperty();
            lightProperty = new CookieLightProperty();
            musicLighton = new MusicProperty();
            musicLightoff = new MusicProperty();
        }
    }
}
