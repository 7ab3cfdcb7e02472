/*
 * Lets the user pick a color on a panel where horizontal position sets hue and vertical position
 * sets brightness, at full saturation, and writes it into the UIColorComponent of the bound color
 * box. ShowPicker binds the box and brings the panel to the front. Pointer down and drag both go
 * through PickColor. Update closes the panel and unbinds the box when either mouse button goes
 * down outside both of them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 拾色面板：面板横向为色相、纵向为亮度，按下或拖动取色并写回绑定的颜色框(objColor)；
/// 在面板和颜色框以外按下鼠标时关闭
/// </summary>
public class ColorPicker : MonoBehaviour, IPointerDownHandler, IDragHandler
{
    public GameObject objColor;

    void Update()
    {
        if (objColor != null && (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)))
        {
            RectTransform selfRect = GetComponent<RectTransform>();
            RectTransform colorRect = objColor.GetComponent<RectTransform>();
            // Both rects are tested, so clicking the color box that opened the picker does not
            // close it.
            bool inPicker = selfRect != null && RectTransformUtility.RectangleContainsScreenPoint(selfRect, Input.mousePosition);
            bool inColor = colorRect != null && RectTransformUtility.RectangleContainsScreenPoint(colorRect, Input.mousePosition);
            if (!inPicker && !inColor)
            {
                objColor = null;
                gameObject.SetActive(false);
            }
        }
    }

    public void ShowPicker(GameObject colorObj)
    {
        objColor = colorObj;
        gameObject.SetActive(true);
        transform.SetAsLastSibling();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        PickColor(eventData.position);
    }

    public void OnDrag(PointerEventData eventData)
    {
        PickColor(eventData.position);
    }

    private void PickColor(Vector2 screenPos)
    {
        RectTransform selfRect = GetComponent<RectTransform>();
        if (objColor == null || selfRect == null || selfRect.rect.width <= 0 || selfRect.rect.height <= 0)
        {
            return;
        }
        Vector2 local;
        // A null camera matches a Screen Space Overlay canvas.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(selfRect, screenPos, null, out local);
        // Clamping keeps drags past the edges on the border colors. Example: a point a quarter of
        // the way across at the top edge gives h 0.25 and v 1, a bright yellow-green.
        float h = Mathf.Clamp01((local.x - selfRect.rect.xMin) / selfRect.rect.width);
        float v = Mathf.Clamp01((local.y - selfRect.rect.yMin) / selfRect.rect.height);
        UIColorComponent colorComponent = objColor.GetComponent<UIColorComponent>();
        if (colorComponent != null)
        {
            Color color = Color.HSVToRGB(h, 1f, v);
            // 保留原来的透明度
            color.a = colorComponent.GetShowColor().a;
            colorComponent.SetShowColor(color);
        }
    }
}
