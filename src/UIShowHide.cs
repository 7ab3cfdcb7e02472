/*
 * Ties a toggle to whether the selected area plane's label node is active. ShowOpenState binds the
 * plane and copies its state into the toggle with listening off. Later toggle changes show or hide
 * that node.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 区域标注的显示隐藏：开关显示选中区域的名称和面积标注
/// </summary>
public class UIShowHide : MonoBehaviour
{
    private Toggle toggle;
    private UIPlane currPlane;
    private bool isListen = false;

    private void InitData()
    {
        toggle = transform.Find("ShowText/Toggle").GetComponent<Toggle>();
        toggle.onValueChanged.RemoveListener(OnToggleChange);
        toggle.onValueChanged.AddListener(OnToggleChange);
    }

    private void OnDestroy()
    {
        if (toggle != null)
        {
            toggle.onValueChanged.RemoveListener(OnToggleChange);
        }
    }

    /// <summary>
    /// 把开关设成选中区域标注当前的显示状态，不回写
    /// </summary>
    public void ShowOpenState(Transform trans)
    {
        isListen = false;
        InitData();
        currPlane = trans != null ? trans.GetComponent<UIPlane>() : null;
        // A transform without UIPlane leaves the toggle as it was and makes later changes do
        // nothing.
        if (currPlane)
        {
            toggle.isOn = currPlane.GetshowNode().gameObject.activeSelf;
        }
        isListen = true;
    }

    public void OnToggleChange(bool value)
    {
        if (isListen && currPlane)
        {
            currPlane.GetshowNode().gameObject.SetActive(value);
        }
    }
}
