/*
 * Shows a custom cursor over a UI area and keeps it while a pointer is pressed there, with IsDrag
 * reporting the pressed state.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 拖动改变数值的区域：悬停和按下时换鼠标样式，按下期间IsDrag为真
/// </summary>
public class DragChangeValue : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    //鼠标样式
    public Texture2D cursorTexture;
    protected bool isCuroseChange = false;

    public bool IsDrag()
    {
        return isCuroseChange;
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        Cursor.SetCursor(cursorTexture, CursorHotspot(), CursorMode.Auto);
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        // While pressed, leaving the area keeps the custom cursor until release.
        if (!isCuroseChange)
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        isCuroseChange = true;
        Cursor.SetCursor(cursorTexture, CursorHotspot(), CursorMode.Auto);
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        // Release restores the default cursor even if the pointer is still over the area.
        isCuroseChange = false;
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }

    Vector2 CursorHotspot()
    {
        // Centres the hotspot, so a 32x32 texture gives (16, 16). Without a texture it is zero.
        return cursorTexture != null ? new Vector2(cursorTexture.width * 0.5f, cursorTexture.height * 0.5f) : Vector2.zero;
    }
}
