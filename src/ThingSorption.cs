/// <summary>
/// 物品吸附开关
/// </summary>
public static class ThingSorption
{
    public static bool isSorption = false;
}
