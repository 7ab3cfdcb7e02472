using UnityEngine;

/// <summary>
/// 场景中挂在界面根上的控制事件组件，FindUIObject在检视面板中引用
/// </summary>
public class CONTROL_EVENT : MonoBehaviour
{
}
