/*
 * Edits one end of the cookie light colour range. SetColorValue shows a colour and turns on
 * listening, and Update then polls each frame. While the picker targets this swatch or the drag
 * image is being dragged, the swatch colour is pushed to WeddingManager, but only when it differs
 * from the stored one.
 */
using UnityEngine;

/// <summary>
/// 投影灯（cooklight）颜色变化范围的一端：IsMin为起始颜色，否则为结束颜色
/// </summary>
public class UIColorRange : MonoBehaviour
{
    public bool IsMin = true;
    private UIColorComponent iColorComponent;
    private DragChangeValue dragChange;
    private bool isListen;

    void Update()
    {
        if (isListen)
        {
            ChangeColor();
        }
    }

    private void ChangeColor()
    {
        bool isEditing = iColorComponent.dragColorPanel != null && iColorComponent.dragColorPanel.objColor != null
            && iColorComponent.dragColorPanel.objColor.transform == iColorComponent.transform;
        if (isEditing || dragChange.IsDrag())
        {
            Color color = iColorComponent.GetShowColor();
            if (WeddingManager.Instance.GetCookieLightColor(IsMin) != color)
            {
                WeddingManager.Instance.SetCookieLightColor(color, IsMin);
            }
        }
    }

    public void InitData()
    {
        iColorComponent = transform.Find("ShowColor/Color").GetComponent<UIColorComponent>();
        dragChange = transform.Find("dragIamge").GetComponent<DragChangeValue>();
    }

    public void SetColorValue(Color color)
    {
        isListen = false;
        // Finds the controls again on every call, so this works even if InitData was never called.
        InitData();
        iColorComponent.SetShowColor(color);
        isListen = true;
    }
}
