/*
 * Turns pointer events on an editor object into edits and feedback. The same component serves
 * points, lines, the plane and the background root, and the branches choose by which component
 * sits on the GameObject. Drags move a point's model position through RegionManage and record one
 * MovePoint undo step from the start to the end position. The shared
 * KLinePlaneManage.IsControllDrag flag is set during a drag and stops hover highlighting on other
 * objects. Clicks show tangents or the right-click menu, and enter and exit events swap highlight
 * colours.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DorbeLix;

public class UIRayCollider : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public void OnBeginDrag(PointerEventData eventData)
    {
        // Raises the shared drag flag so OnPointerEnter on other objects skips highlighting while
        // a drag is active.
        KLinePlaneManage.IsControllDrag = true;
        // isDrag stays false here, so the SetPosition call below does not move anything at drag
        // start.
        isDrag = false;
        KUIPoint tempPoint = GetComponent<KUIPoint>();
        if (tempPoint)
        {
            // The model position before the drag becomes the "from" value of the undo record.
            startPos = tempPoint.dPoint.position; 
        }
        SetPosition(eventData);
    }


    public void OnDrag(PointerEventData eventData)
    {
        KLinePlaneManage.IsControllDrag = true;
        isDrag = true;  
        SetPosition(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        SetPosition(eventData);
        isDrag = false;
        // The point is moved one last time before the flag drops, so the undo record gets the
        // final position.
        KLinePlaneManage.IsControllDrag = false;

        //记录点的移动
        KUIPoint tempPoint = GetComponent<KUIPoint>();
        if (tempPoint)
        {
            // One undo step covers the whole drag, whatever the number of OnDrag calls.
            DUndoManage.Instance.RecordPointExecute(tempPoint.dPoint, UndoType.MovePoint, startPos, tempPoint.dPoint.position, null);
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    private bool isDrag = false;
    private Vector2 startPos = Vector2.zero;
    /// <summary>
    /// 控件被拖拽
    /// </summary>
    /// <param name="eventData"></param>
    private void SetPosition(PointerEventData eventData)
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        Vector3 worldPos = Vector2.zero;

        KUIPoint tempPoint = GetComponent<KUIPoint>();
        if (tempPoint)
        {
            // Projects the pointer onto the plane of this RectTransform. The move is applied only
            // during OnDrag and only when the result lies within 0 to Screen.width and 0 to
            // Screen.height, so drags outside these bounds leave the point where it was.
            bool state = RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out worldPos);
            if (isDrag && state && worldPos.x >= 0 && worldPos.x <= Screen.width && worldPos.y >= 0 && worldPos.y <= Screen.height)
            {
                // The world position goes through PointToLine and then EnlargeUnitConvsion before
                // it reaches the model, and the view follows from RegionManage.MovePoint.
                Vector2 linePos = KLinePlaneManage.EnlargeUnitConvsion(KLinePlaneManage.PointToLine(worldPos));
                RegionManage.Instance.MovePoint(tempPoint.dPoint, linePos);
            }
        }
    }

    /// <summary>
    /// 被点击
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData)
    {
        // Middle and other buttons are ignored.
        if (eventData.button != PointerEventData.InputButton.Right && eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        // A click on the background root only closes the menu.
        if (this.gameObject == FindUIObject.ktBackRoot)
        {
            FindUIObject.ktEditorRightMenu.Hide();
            return;
        }

        // Any left click also closes an open context menu before it is handled.
        if(eventData.button == PointerEventData.InputButton.Left)
        {
            FindUIObject.ktEditorRightMenu.Hide();
        }

        if (this.gameObject.GetComponent<KUIPoint>())
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                KUIPoint tempPoint = this.gameObject.GetComponent<KUIPoint>();
                if (tempPoint)
                {
                    tempPoint.ShowTangent(true);
                }
            }
            else if (eventData.button == PointerEventData.InputButton.Right)
            {
                // A right click opens the context menu for this object at the pointer. Planes get
                // no menu.
                FindUIObject.ktEditorRightMenu.ShowPlane(this.gameObject, eventData.position);
            }
        }
        else if (this.gameObject.GetComponent<KUILine>())
        {
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                FindUIObject.ktEditorRightMenu.ShowPlane(this.gameObject, eventData.position);
            }
        }
    }

    /// <summary>
    /// 当鼠标进入点区域时
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        // No highlighting during a drag, so objects passed over do not light up.
        if (KLinePlaneManage.IsControllDrag)
        {
            return;
        }

        if (this.gameObject.GetComponent<KUIPoint>())
        {
            KUIPoint tempPoint = this.gameObject.GetComponent<KUIPoint>();
            if (tempPoint)
            {
                tempPoint.SetShowColor(SelectColorType.Height);
            }
        }
        else if (this.gameObject.GetComponent<KUILine>())
        {
            KUILine tempLine = this.gameObject.GetComponent<KUILine>();
            if (tempLine)
            {
                // Outline lines use their own heightColor through the Custom mode rather than the
                // shared Height colour.
                if (!tempLine.IsOutLine)
                {
                    tempLine.SetShowColor(SelectColorType.Height);
                }
                else
                {
                    tempLine.SetShowColor(SelectColorType.Custom, tempLine.heightColor);
                }
            }
        }
        else if (this.gameObject.GetComponent<KUIPlane>())
        {
            KUIPlane tempPlane = this.gameObject.GetComponent<KUIPlane>();
            if (tempPlane)
            {
                tempPlane.SetShowColor(SelectColorType.Height);
            }
        }
    }

    /// <summary>
    /// 当鼠标离开点区域时
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerExit(PointerEventData eventData)
    {
        // The object held in KLinePlaneManage.targetObj keeps its highlight when the pointer
        // leaves. Unlike OnPointerEnter, this handler does not check the drag flag.
        if (this.gameObject != KLinePlaneManage.targetObj)
        {

            if (this.gameObject.GetComponent<KUIPoint>())
            {
                KUIPoint tempPoint = this.gameObject.GetComponent<KUIPoint>();
                if (tempPoint)
                {
                    tempPoint.SetShowColor(SelectColorType.Normal);
                }
            }
            else if (this.gameObject.GetComponent<KUILine>())
            {
                KUILine tempLine = this.gameObject.GetComponent<KUILine>();
                if (tempLine)
                {
                    if (!tempLine.IsOutLine)
                    {
                        tempLine.SetShowColor(SelectColorType.Normal);
                    }
                    else
                    {
                        // Outline lines go back to their outFrameColor rather than the normal
                        // colour.
                        tempLine.SetShowColor(SelectColorType.Custom, tempLine.outFrameColor);
                    }
                }
            }
            else if (this.gameObject.GetComponent<KUIPlane>())
            {
                KUIPlane tempPlane = this.gameObject.GetComponent<KUIPlane>();
                if (tempPlane)
                {
                    tempPlane.SetShowColor(SelectColorType.Normal);
                }
            }
        }
    }

}
