using UnityEngine;

/// <summary>
/// 宴会厅场景里的灯光开关，记录透影灯当前状态
/// </summary>
public class HBLightSwitchItem : MonoBehaviour
{
    //透影灯是否开启
    public static bool g_isLightOn = true;
}
