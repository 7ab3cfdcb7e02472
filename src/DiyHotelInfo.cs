/*
 * Switches the scene's three ambient colours between an on set and an off set to follow the global
 * flag HBLightSwitchItem.g_isLightOn, which is polled each frame. Other code can pin fixed colours
 * that override both sets until UnuseFixedColor is called.
 */
using UnityEngine;

/// <summary>
/// 酒店信息
/// 酒店相关数据
/// 设置酒店环境光等
/// </summary>
public class DiyHotelInfo : MonoBehaviour
{
    //酒店名称
    public string hotelName;

    //透影灯开启后的环境光
    public Color onAmbientSkyColor;
    public Color onAmbientEquatorColor;
    public Color onAmbientGroundColor;

    //透影灯关闭后的环境光
    public Color offAmbientSkyColor;
    public Color offAmbientEquatorColor;
    public Color offAmbientGroundColor;

    //开启透影灯时，使用环境光
    public bool useAmbientColor = true;
    //使用固定颜色，不用透影灯颜色
    bool useFixedColor = false;
    //当前透影灯状态
    bool isLightOn = true;

    // Use this for initialization
    void Start ()
    {

    }
	
	// Update is called once per frame
	void Update ()
    {
        // isLightOn starts true, so nothing is applied until the flag first differs from it. The
        // cached state keeps updating even while fixed colours are in use.
        if (useAmbientColor && (isLightOn != HBLightSwitchItem.g_isLightOn))
        {
            isLightOn = HBLightSwitchItem.g_isLightOn;
            SetAmbientColor(!isLightOn);
        }
    }

    /// <summary>
    /// 设置环境光
    /// </summary>
    /// <param name="bLightOff">透影灯是否关闭</param>
    public bool SetAmbientColor(bool bLightOff)
    {
        if (useAmbientColor && !useFixedColor)
        {
            if (bLightOff)
            {
                //环境光off
                RenderSettings.ambientSkyColor = offAmbientSkyColor;
                RenderSettings.ambientEquatorColor = offAmbientEquatorColor;
                RenderSettings.ambientGroundColor = offAmbientGroundColor;
            }
            else
            {
                //环境光on
                RenderSettings.ambientSkyColor = onAmbientSkyColor;
                RenderSettings.ambientEquatorColor = onAmbientEquatorColor;
                RenderSettings.ambientGroundColor = onAmbientGroundColor;
            }
        }

        // Returns useAmbientColor whether or not anything was written, so the caller learns only
        // whether ambient handling is enabled.
        return useAmbientColor;
    }

    //使用固定颜色，不用透影灯颜色
    public void UseFixedColor(Color skyColor, Color equatorColor, Color groundColor)
    {
        useFixedColor = true;

        RenderSettings.ambientSkyColor = skyColor;
        RenderSettings.ambientEquatorColor = equatorColor;
        RenderSettings.ambientGroundColor = groundColor;
    }

    public void UnuseFixedColor()
    {
        useFixedColor = false;
        // Reapplies the set that matches the last polled light state.
        SetAmbientColor(!isLightOn);
    }
}
