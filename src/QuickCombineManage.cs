using UnityEngine;

/// <summary>
/// 单个物体修改面板（UIPrefabs/QuickCombineManage），只由FindUIObject创建并挂到界面上
/// </summary>
public class QuickCombineManage : MonoBehaviour
{
}
