/*
 * Lets the user drag this element to move its parent around the screen. OnBeginDrag records the
 * offset between the parent's position and the pointer's world point. Each later drag event moves
 * the parent to the pointer plus that offset, so it does not jump to the pointer, and then clamps
 * it inside the screen.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.EventSystems;
/// <summary>
/// 拖动
/// </summary>
public class DragUpLoadCombinPanel : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Set to false in OnBeginDrag so that SetDragPosition only records the offset, and set to true
    /// in OnDrag so that it moves the parent.
    /// </summary>
    bool isClick;
    /// <summary>
    /// Parent position minus the pointer's world point at drag start, added back on every move.
    /// </summary>
    Vector3 moveOff;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OnDrag(PointerEventData eventData)
    {
        isClick = true;
        SetDragPosition(eventData);
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        isClick = false;
        SetDragPosition(eventData);
    }
    //拖动结束
    public void OnEndDrag(PointerEventData eventData)
    {
        // isClick keeps the value that the last OnDrag gave it, so the end event applies one final
        // move rather than recording a new offset.
        SetDragPosition(eventData);
    }
    void SetDragPosition(PointerEventData eventData)
    {
        RectTransform rt = GetComponent<RectTransform>();
        Vector3 globalMousePos;
        // If the screen point cannot be projected onto the rect's plane, the event is ignored.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, eventData.position, eventData.pressEventCamera, out globalMousePos))
        {
            if (isClick)
            {
                Transform showRt = rt.parent;
                showRt.position = new Vector3((globalMousePos + moveOff).x, (globalMousePos + moveOff).y, showRt.position.z);
                if (showRt.position.x <= 0)
                {
                    showRt.position = new Vector3(0, showRt.position.y);
                }
                if (showRt.position.y <= 0)
                {
                    showRt.position = new Vector2(showRt.position.x, 0);
                }
                if (showRt.position.x >= Screen.width)
                {
                    showRt.position = new Vector2(Screen.width, showRt.position.y);
                }
                // The top limit keeps half the parent's height below the screen top: with a
                // 1080-pixel screen and a 200-high rect, y stops at 980.
                if (showRt.position.y >= Screen.height - showRt.GetComponent<RectTransform>().rect.height * 0.5f)
                {
                    showRt.position = new Vector2(showRt.position.x, Screen.height - showRt.GetComponent<RectTransform>().rect.height * 0.5f);
                }
            }
            else
            {
                moveOff = rt.parent.position - globalMousePos;
            }

        }
    }

}
