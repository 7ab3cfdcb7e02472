/*
 * Makes a horizontal divider between an upper and a lower panel that the user drags up or down.
 * Start sizes the upper panel to 37% of the screen resolution height and places the divider and
 * the lower panel below it. A drag records its starting point once, then moves the divider, trades
 * height between the two panels and asks the bottom panel manager to refresh. Leaving the divider
 * or releasing off it restores SelectThing's replacement cursor when a replacement object is set,
 * and the default cursor otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RectTransform))]
public class UIMiddleDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    //鼠标样式
    public Texture2D textureCurose;
    public RectTransform upPanelWithDrag, downPanelWithDrag;
    bool isDrag = false;
    bool isCuroseChange = false;
    Vector3 moveOff = Vector3.zero;
    Vector2 startPos = Vector2.zero;
    float upPanelHeiht;
    float downPanelHeiht;
    // Use this for initialization
    void Start () {
        RectTransform panel = GetComponent<RectTransform>();
        // For a 1080-pixel-high resolution, the upper panel becomes 399.6 high, the divider sits
        // at -399.6 and the lower panel's top edge at -404.6, which leaves 5 pixels under the
        // divider.
        upPanelWithDrag.sizeDelta = new Vector2(upPanelWithDrag.sizeDelta.x, Screen.currentResolution.height * 0.37f);
        panel.anchoredPosition = new Vector2(0, -upPanelWithDrag.sizeDelta.y);
        downPanelWithDrag.offsetMax = new Vector2(downPanelWithDrag.offsetMax.x, -upPanelWithDrag.sizeDelta.y - 5);
    }

    // Update is called once per frame
    void Update () {
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDrag = false;
        SetPosition(eventData);
    }
    public void OnDrag(PointerEventData eventData)
    {
        isDrag = true;
        SetPosition(eventData);
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        SetPosition(eventData);
    }

    public void SetPosition(PointerEventData eventData)
    {
        RectTransform panel = GetComponent<RectTransform>();
        Vector3 dragPosition;
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(panel, eventData.position, eventData.enterEventCamera, out dragPosition))
        {
            if (isDrag)
            {
                //主要原因是开始拖动时获取的位置，不同一个地方获得的值
                if ((dragPosition + moveOff).y > 60)
                {
                    // The divider's y is kept above 60 and below 100 short of the screen height.
                    if ((dragPosition + moveOff).y < Screen.height - 100){
                        panel.position = new Vector3(panel.position.x, (dragPosition + moveOff).y, panel.position.z);
                        // Moving the divider up by 50 from its start shrinks the upper panel by 50
                        // and raises the lower panel's top edge by 50. For example, a height of
                        // 400 and an offset of -405 become 350 and -355.
                        upPanelWithDrag.sizeDelta = new Vector2(upPanelWithDrag.sizeDelta.x, upPanelHeiht - (panel.anchoredPosition.y - startPos.y));
                        //注意是+
                        downPanelWithDrag.offsetMax = new Vector2(downPanelWithDrag.offsetMax.x, downPanelHeiht + (panel.anchoredPosition.y - startPos.y));

                        FindUIObject.bottomPanelInputSlider.manangeMMatPanel.RefreshPanelHeight();
                    }
                }
            }
            else
            {
                //第一次拖动的时候才激活
                moveOff = panel.position - dragPosition;
                startPos = panel.anchoredPosition;
                upPanelHeiht = upPanelWithDrag.rect.height;
                // For the lower panel, the top offset is stored rather than its height, because it
                // is resized through offsetMax.
                downPanelHeiht = downPanelWithDrag.offsetMax.y;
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
            if (SelectThing.replaceThingObj != null)
            {
                // While a replacement object is selected, its cursor is put back instead of the
                // system default.
                Cursor.SetCursor(SelectThing.replaceTexture, new Vector2(SelectThing.replaceTexture.width * 0.5f, SelectThing.replaceTexture.height * 0.5f), CursorMode.Auto);
            }
            else
            {
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            }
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
        if (!RectTransformUtility.RectangleContainsScreenPoint(panel, eventData.position))
        {
            if (SelectThing.replaceThingObj != null)
            {
                Cursor.SetCursor(SelectThing.replaceTexture, new Vector2(SelectThing.replaceTexture.width * 0.5f, SelectThing.replaceTexture.height * 0.5f), CursorMode.Auto);
            }
            else
            {
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            }
        }
    }
}
