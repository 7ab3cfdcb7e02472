/*
 * Wraps an object's main light and an optional hall light so that colour, intensity, range and
 * spot angle are written to both, while reads come from the main light only. Whether each light
 * shows is decided in setEnabled from three inputs: the per-object flag, the static enableLight
 * switch and the hall bit taken from the culling mask. SetCullingMask turns a six-bit UI mask into
 * Unity layer bits and then calls setEnabled again, so visibility stays in step with the mask.
 */
using UnityEngine;

/// <summary>
/// 物件灯光：物件自身的灯和可选的子节点"LightHall"灯（照亮宴会厅），属性同时作用于两盏灯
/// </summary>
public class LightProperty
{
    /// <summary>
    /// 关灯（夜晚）模式下物件灯才亮
    /// </summary>
    public static bool enableLight = false;

    private Light m_Light;
    private Light m_HallLight;
    /// <summary>
    /// Keeps the last requested state so SetCullingMask can apply it again without the caller
    /// passing it.
    /// </summary>
    private bool m_Enabled = true;
    /// <summary>
    /// Written only by SetCullingMask, from bit 5 of its mask.
    /// </summary>
    private bool m_LightHall = false;   //剔除层是否选中宴会厅

    public LightProperty(Light light, Light hallLight)
    {
        m_Light = light;
        m_HallLight = hallLight;
    }

    public LightType type
    {
        get { return m_Light.type; }
    }

    public Color color
    {
        get { return m_Light.color; }
        set
        {
            m_Light.color = value;
            if (m_HallLight != null)
                m_HallLight.color = value;
        }
    }

    public float intensity
    {
        get { return m_Light.intensity; }
        set
        {
            m_Light.intensity = value;
            if (m_HallLight != null)
                m_HallLight.intensity = value;
        }
    }

    public float range
    {
        get { return m_Light.range; }
        set
        {
            m_Light.range = value;
            if (m_HallLight != null)
                m_HallLight.range = value;
        }
    }

    public float spotAngle
    {
        get { return m_Light.spotAngle; }
        set
        {
            m_Light.spotAngle = value;
            if (m_HallLight != null)
                m_HallLight.spotAngle = value;
        }
    }

    public void setEnabled(bool enabled)
    {
        m_Enabled = enabled;
        // Changing the static enableLight alone does not update existing lights; they change only
        // when setEnabled or SetCullingMask runs again.
        m_Light.enabled = enabled && enableLight;
        // The hall light also needs the hall bit, e.g. enabled at night with a mask lacking bit 5
        // leaves it off.
        if (m_HallLight != null)
            m_HallLight.enabled = enabled && enableLight && m_LightHall;
    }

    /// <summary>
    /// cullingMask: 第0-4位为物件层1-5，第5位为宴会厅（见UILightCullingMask）
    /// </summary>
    public void SetCullingMask(int cullingMask, bool inHall)
    {
        int mask = 0;
        // Bits 0-4 become the layers of object layers 1-5, e.g. cullingMask 0b000101 sets the bits
        // for layerValue(1, inHall) and layerValue(3, inHall).
        for (int i = 0; i < 5; i++)
        {
            if ((cullingMask & (1 << i)) != 0)
            {
                mask |= 1 << LayerProperty.layerValue(i + 1, inHall);
            }
        }
        m_LightHall = (cullingMask & (1 << 5)) != 0;
        // Bit 5 picks the hall layer when inHall is true, otherwise the corridor layer.
        int hallMask = m_LightHall ? 1 << (inHall ? MyGlobal.Layer_Hall : MyGlobal.Layer_Corrider) : 0;
        // With a separate hall light, the hall layer goes to that light only; without one, the
        // main light lights it too.
        if (m_HallLight != null)
        {
            m_Light.cullingMask = mask;
            m_HallLight.cullingMask = hallMask;
        }
        else
        {
            m_Light.cullingMask = mask | hallMask;
        }
        // Applied again because m_LightHall may have just changed.
        setEnabled(m_Enabled);
    }
}
