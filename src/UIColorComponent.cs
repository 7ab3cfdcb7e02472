/*
 * Colour swatch that stores a colour and tints its own Image with it. On a left click it opens the
 * colour picker for itself, and rows poll GetShowColor while the picker's objColor is this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 颜色框：显示当前颜色，左键点击时把拾色器绑定到自己
/// </summary>
public class UIColorComponent : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// 拾色面板，objColor 为本物体时表示正在给本颜色框取色
    /// </summary>
    public ColorPicker dragColorPanel;
    private Color showColor = Color.white;

    public Color GetShowColor()
    {
        return showColor;
    }

    public void SetShowColor(Color color)
    {
        showColor = color;
        Image image = GetComponent<Image>();
        if (image != null)
        {
            image.color = color;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // 右键留给复制粘贴菜单
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }
        if (dragColorPanel == null)
        {
            // Falls back to the shared picker when none was assigned in the Inspector.
            dragColorPanel = FindUIObject.colorPicker;
        }
        if (dragColorPanel != null)
        {
            dragColorPanel.ShowPicker(gameObject);
        }
    }
}
