/*
 * Edits the colour of one of four directional lights, chosen by the lightOn and inHall flags.
 * SetDirectionValue binds the row to a light and shows its colour. Update then polls each frame
 * and writes the swatch colour through WeddingManager while the picker targets this swatch or the
 * drag image is dragged. Colours that have not changed are skipped.
 */
using UnityEngine;

/// <summary>
/// 环境光颜色行：白天/夜晚、厅内/走廊四盏平行光之一，调色后写回WeddingManager
/// </summary>
public class UIDirectionColor : MonoBehaviour
{
    private UIColorComponent iColorComponent;
    private DragChangeValue dragChange;
    /// <summary>
    /// Stays false until SetDirectionValue has run, so Update never touches the unset controls.
    /// </summary>
    private bool isListen;
    private bool lightOn;
    private bool inHall;

    void Update()
    {
        if (isListen)
        {
            ChangeColor();
        }
    }

    // 正在编辑本色块（调色板或拖动）且颜色有变化时写回灯光
    private void ChangeColor()
    {
        bool isEditing = iColorComponent.dragColorPanel != null && iColorComponent.dragColorPanel.objColor != null
            && iColorComponent.dragColorPanel.objColor.transform == iColorComponent.transform;
        if (isEditing || dragChange.IsDrag())
        {
            Color color = iColorComponent.GetShowColor();
            if (WeddingManager.Instance.GetLightColor(lightOn, inHall) != color)
            {
                WeddingManager.Instance.SetLightColor(color, lightOn, inHall);
            }
        }
    }

    public void InitData()
    {
        iColorComponent = transform.Find("ShowColor/Color").GetComponent<UIColorComponent>();
        dragChange = transform.Find("dragIamge").GetComponent<DragChangeValue>();
    }

    public void SetDirectionValue(Color color, bool isLightOn, bool isInHall)
    {
        isListen = false;
        InitData();
        lightOn = isLightOn;
        inHall = isInHall;
        iColorComponent.SetShowColor(color);
        isListen = true;
    }
}
