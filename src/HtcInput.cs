/// <summary>
/// VR手柄输入状态：手柄脚本置按下标记，VRModeManage/diyScene每帧处理后清除；其余为对玩家控制器的请求
/// </summary>
public static class HtcInput
{
    /// <summary>
    /// ClearAllPress resets only these three press flags. The player request flags below are not
    /// touched by it and stay set until assigned false.
    /// </summary>
    public static bool pressLight = false;   //开关灯
    public static bool pressReset = false;   //回到起点
    public static bool pressBack = false;    //返回

    public static bool SlowPlayerRotate = false;   //放慢玩家转向
    public static bool DisablePlayerMove = false;  //禁止玩家移动
    public static bool ResetPlayerCamera = false;  //重置玩家相机朝向

    public static void ClearAllPress()
    {
        pressLight = false;
        pressReset = false;
        pressBack = false;
    }
}
