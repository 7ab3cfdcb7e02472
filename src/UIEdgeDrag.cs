/*
 * Turns this RectTransform into a draggable vertical divider that resizes the material preview
 * panel beside it. The first drag event only records the pointer offset, the divider's starting
 * position and the preview width. Each later event moves the divider along x inside the screen
 * bounds and resizes ShowImageRect and the two middle panels by the distance moved, and
 * isReverseMove picks which side grows. Pointer events switch the cursor to textureCurose and keep
 * it while the button is held, even if the pointer leaves the divider.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RectTransform))]
public class UIEdgeDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// 反转移动判定，当lable界面在左边时右边的大小改变lable界面大小不变，lable界面在右边时左边的大小改变lable界面大小不变
    /// </summary>
    public bool isReverseMove;
    /// <summary>
    /// 改变材质球预览界面的大小
    /// </summary>
    public RectTransform ShowImageRect;
    /// <summary>
    /// 上下轴心材质球预览界面
    /// </summary>
    public RectTransform topMiddelRect, bottomMiddelRect;


    Vector2 startPos = Vector2.zero;
    /// <summary>
    /// World-space gap between the divider and the pointer at drag start. Adding it to each later
    /// pointer position keeps the divider from jumping to the pointer.
    /// </summary>
    Vector3 moveOff = Vector3.zero;
    float distanceToScreenEdge = 50f;

    //鼠标样式
    public Texture2D textureCurose;
    float showImagePanleWidth;
    /// <summary>
    /// False on the first event of a drag, so SetDragPosition records its starting values instead
    /// of moving anything.
    /// </summary>
    bool isDrag = false;
    /// <summary>
    /// True while a button is held on the divider, so leaving it mid-drag keeps the custom cursor.
    /// </summary>
    bool isCuroseChange = false;

    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDrag = false;
        SetDragPosition(eventData);
    }
    public void OnDrag(PointerEventData eventData)
    {
        isDrag = true;
        SetDragPosition(eventData);
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        SetDragPosition(eventData);
    }

    void SetDragPosition(PointerEventData eventData)
    {
        RectTransform panel = GetComponent<RectTransform>();
        Vector3 dragPosition;
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(panel, eventData.position, eventData.pressEventCamera, out dragPosition))
        {
            if(isDrag)
            {
                //主要原因是开始拖动时获取的位置，不同一个地方获得的值
                if (!isReverseMove)
                {
                    float left = Screen.width;
                    if ((dragPosition + moveOff).x > distanceToScreenEdge)
                    {
                        // Mirrors the reverse branch: x between 50 and Screen.width.
                        if ((dragPosition + moveOff).x < left)
                        {
                            panel.position = new Vector3((dragPosition + moveOff).x, panel.position.y, panel.position.z);
                            // The width follows the anchored x moved since drag start. For
                            // example, a start width of 300, a start x of 400 and a divider now at
                            // 450 give 350.
                            ShowImageRect.sizeDelta = new Vector2(showImagePanleWidth + (panel.anchoredPosition.x - startPos.x), ShowImageRect.sizeDelta.y);
                            // The middle panels begin where the preview plus the divider end, so
                            // their left edge follows the new width.
                            topMiddelRect.offsetMin = new Vector2(ShowImageRect.sizeDelta.x + panel.rect.width - 1, topMiddelRect.offsetMin.y);
                            bottomMiddelRect.offsetMin = new Vector2(ShowImageRect.sizeDelta.x + panel.rect.width - 1, bottomMiddelRect.offsetMin.y);
                        }
                    }
                }
                else
                {
                    float right = 0;
                    if ((dragPosition + moveOff).x < Screen.width - distanceToScreenEdge)
                    {
                        if ((dragPosition + moveOff).x > right)
                        {
                            panel.position = new Vector3((dragPosition + moveOff).x, panel.position.y, panel.position.z);
                            // Mirror case: moving the divider right shrinks the preview. A start
                            // width of 300 with the divider 50 to the right gives 250.
                            ShowImageRect.sizeDelta = new Vector2(showImagePanleWidth - (panel.anchoredPosition.x - startPos.x), ShowImageRect.sizeDelta.y);
                            // The right offsets are negative, which pulls the panels' right edge
                            // in by the preview width plus the divider width.
                            topMiddelRect.offsetMax = new Vector2(-(ShowImageRect.rect.width + panel.rect.width - 1), topMiddelRect.offsetMax.y);
                            bottomMiddelRect.offsetMax = new Vector2(-(ShowImageRect.rect.width + panel.rect.width - 1), bottomMiddelRect.offsetMax.y);
                        }
                    }
                }
            }
            else
            {
                //第一次拖动的时候才激活
                moveOff = panel.position - dragPosition;
                startPos = panel.anchoredPosition;
                showImagePanleWidth = ShowImageRect.rect.width;
                //以上只是进来的时候第一次获取的数据，并没有关联到界面的变化
                //http://answers.unity3d.com/questions/1006327/ugui-drag-is-not-smooth.html
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Cursor.SetCursor(textureCurose, new Vector2(textureCurose.width * 0.5f, textureCurose.height * 0.5f), CursorMode.Auto);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!isCuroseChange)
        {
            // The default cursor comes back only when no button is held; otherwise OnPointerUp
            // decides.
            Cursor.SetCursor(null, new Vector2(textureCurose.width * 0.5f, textureCurose.height * 0.5f), CursorMode.Auto);
        }
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        isCuroseChange = true;
        Cursor.SetCursor(textureCurose, new Vector2(textureCurose.width * 0.5f, textureCurose.height * 0.5f), CursorMode.Auto);
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        isCuroseChange = false;
        RectTransform panel = GetComponent<RectTransform>();
        // Releasing over the divider keeps the custom cursor because the pointer is still on it.
        if (!RectTransformUtility.RectangleContainsScreenPoint(panel, eventData.position))
        {
            Cursor.SetCursor(null, new Vector2(textureCurose.width * 0.5f, textureCurose.height * 0.5f), CursorMode.Auto);
        }
    }
}
