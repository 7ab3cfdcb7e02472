/*
 * Applies ambient colors and fog from a static XML asset when this component starts. Other code
 * must set SceneSettingsAsset before Start runs. A null asset, or a document without wed3d/render,
 * leaves RenderSettings untouched. Only the lights-on ambient attributes are read.
 */
using System.Xml;
using UnityEngine;

/// <summary>
/// 场景设置：LoadScenes 加载完成后启用，按设置文件(wed3d 格式，颜色 0-255)设置环境光与雾
/// </summary>
public class autoscene : MonoBehaviour
{
    public static string SceneName = string.Empty;
    public static string DocumentDir = string.Empty;
    public static TextAsset SceneSettingsAsset = null;

    void Start()
    {
        if (SceneSettingsAsset == null)
        {
            return;
        }
        XmlDocument xmldoc = new XmlDocument();
        // With a null resolver, LoadXml does not fetch external DTDs or entities.
        xmldoc.XmlResolver = null;
        // Malformed XML throws here and ends Start before any setting is applied.
        xmldoc.LoadXml(SceneSettingsAsset.text);
        XmlNode render = xmldoc.SelectSingleNode("wed3d/render");
        if (render == null)
        {
            return;
        }
        foreach (XmlNode node in render.ChildNodes)
        {
            XmlElement el = node as XmlElement;
            if (el == null)
            {
                continue;
            }
            // Element names match case-sensitively, and unknown elements are ignored.
            switch (el.Name)
            {
                case "AmbientSkyColor":
                    RenderSettings.ambientSkyColor = GetColor(el, "r_on", "g_on", "b_on");
                    break;
                case "AmbientEquatorColor":
                    RenderSettings.ambientEquatorColor = GetColor(el, "r_on", "g_on", "b_on");
                    break;
                case "AmbientGroundColor":
                    RenderSettings.ambientGroundColor = GetColor(el, "r_on", "g_on", "b_on");
                    break;
                case "fog":
                    // Any enable value other than true, in any letter case, turns fog off and
                    // skips the remaining fog attributes.
                    RenderSettings.fog = el.GetAttribute("enable").ToLower() == "true";
                    if (RenderSettings.fog)
                    {
                        RenderSettings.fogColor = GetColor(el, "c_r", "c_g", "c_b");
                        string mode = el.GetAttribute("mode");
                        // Any mode other than Linear or ExponentialSquared, including a missing
                        // one, becomes Exponential.
                        RenderSettings.fogMode = mode == "Linear" ? FogMode.Linear : (mode == "ExponentialSquared" ? FogMode.ExponentialSquared : FogMode.Exponential);
                        RenderSettings.fogDensity = GetFloat(el, "density");
                        RenderSettings.fogStartDistance = GetFloat(el, "start");
                        RenderSettings.fogEndDistance = GetFloat(el, "end");
                    }
                    break;
            }
        }
    }

    private static Color GetColor(XmlElement el, string r, string g, string b)
    {
        // Example: r_on=255, g_on=128 and b_on=0 give about (1, 0.502, 0, 1). Alpha is always 1.
        return new Color(GetFloat(el, r) / 255f, GetFloat(el, g) / 255f, GetFloat(el, b) / 255f, 1);
    }

    private static float GetFloat(XmlElement el, string name)
    {
        float value;
        // Invariant culture makes 0.5 parse the same on machines that use a comma as the decimal
        // separator. A missing or bad attribute gives 0, because TryParse sets value to 0 on
        // failure.
        float.TryParse(el.GetAttribute(name), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
        return value;
    }
}
