/*
 * Drag handle that resizes the selected element, ScalePointManage.target. Beginning a drag only
 * records the handle's direction from the target and the gap between handle and pointer. Each drag
 * event then rebuilds the target's size from the pointer, clamps it to the element's minimum and
 * repositions the handles. Ending the drag restores the target's pivot and reopens the editor
 * panel for it; FindUIObject.drawLineType decides whether a UIThingElement or a ThingElement is
 * resized.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
/// <summary>
/// 处理UIThingElement的拖拽缩放事件
/// </summary>
public partial class ScalePointEvent : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    Image showImage;
    //鼠标悬浮颜色
    Color heightColor = new Color(0.34509805f, 0.6392157f, 0.9529412f, 1);
    Color normalColor = Color.white;

    /// <summary>
    /// isDrag and dirVect are static, so all handles share them. While isDrag is false,
    /// SetDragPosition records offsets instead of resizing.
    /// </summary>
    public static bool isDrag = false;
    public static Vector2 dirVect = Vector2.zero;
    Vector2 offset = Vector2.zero;
    private void Awake()
    {
        // The image's starting colour is kept so pointer exit can restore it; this object must
        // carry an Image.
        showImage = GetComponent<Image>();
        normalColor = showImage.color;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // The editor panel is hidden during the drag and shown again in OnEndDrag only if it was
        // editing the same target.
        FindUIObject.thingEditorPanle.HidePanel();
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
        isDrag = false;
        SetDragPosition(eventData);
        // In modes other than None and AreaDivide the pivot is left unchanged.
        if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.None)
        {
            ScalePointManage.target.GetComponent<UIThingElement>().RecoveryPivotPos();
        }
        else if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide)
        {
            ScalePointManage.target.GetComponent<ThingElement>().RecoveryPivotPos();
        }
        if (ScalePointManage.target != null)
        {
            if (FindUIObject.thingEditorPanle.GetCurrTrans() == ScalePointManage.target)
            {
                FindUIObject.thingEditorPanle.ShowPlane(ScalePointManage.target.position, ScalePointManage.target, true);
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        showImage.color = heightColor;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        showImage.color = normalColor;
    }

    /// <summary>
    /// The pointer is projected onto the handle's rect plane in world space; if that projection
    /// fails, nothing changes.
    /// </summary>
    void SetDragPosition(PointerEventData eventData)
    {
        if (ScalePointManage.target == null) return;
        RectTransform backRect = GetComponent<RectTransform>();
        Vector3 globalMousePos;
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(backRect, eventData.position, eventData.pressEventCamera, out globalMousePos))
        {
            if (isDrag)
            {
                SetTargeSize(eventData, globalMousePos);
            }
            else
            {
                //拖拽开始，记录鼠标和缩放点的偏移                
                RectTransform targetRect = ScalePointManage.target.GetComponent<RectTransform>();
                // offset keeps the handle's grab distance, so the handle does not jump to the
                // pointer on the first drag event.
                dirVect = (backRect.position - targetRect.position).normalized;
                offset = backRect.position - globalMousePos;
            }
        }
    }

    //缩放大小
    void SetTargeSize(PointerEventData eventData, Vector2 mousePos)
    {
        RectTransform targetRect = ScalePointManage.target.GetComponent<RectTransform>();
        Vector2 currPivotPos = Vector2.zero;
        if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.None)
        {
            UIThingElement thing = ScalePointManage.target.GetComponent<UIThingElement>();
            // The pivot from GetPiovt is applied before NewChangeSize, which measures from the
            // rect's position, i.e. its pivot in world space.
            GetPiovt(out currPivotPos);
            //通过锚点位置或者锚点位置差值，解决物体的移动问题和大小控制问题
            thing.SetPivotPos(currPivotPos);
            NewChangeSize(targetRect, mousePos, offset, FindUIObject.screenNode.lossyScale.x);
            float tempWidth = targetRect.rect.width;
            // DoorSorptionSize may adjust the width through ref; the result is written back before
            // both axes are clamped to the minimum.
            thing.DoorSorptionSize(ref tempWidth);
            targetRect.sizeDelta = new Vector2(tempWidth, targetRect.sizeDelta.y);
            if (targetRect.sizeDelta.x < thing.minWidth)
            {
                targetRect.sizeDelta = new Vector2(thing.minWidth, targetRect.sizeDelta.y);
            }
            if (targetRect.sizeDelta.y < thing.minHeight)
            {
                targetRect.sizeDelta = new Vector2(targetRect.sizeDelta.x, thing.minHeight);
            }
            thing.SetBoxCollider();
            thing.GetChangeValue();
        }
        else if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide)
        {
            ThingElement thingElement = ScalePointManage.target.GetComponent<ThingElement>();
            GetPiovt(out currPivotPos);
            thingElement.SetPivotPos(currPivotPos);
            NewChangeSize(targetRect, mousePos, offset, FindUIObject.screenNode.lossyScale.x);
            if (targetRect.sizeDelta.x < thingElement.minWidth)
            {
                targetRect.sizeDelta = new Vector2(thingElement.minWidth, targetRect.sizeDelta.y);
            }
            if (targetRect.sizeDelta.y < thingElement.minHeight)
            {
                targetRect.sizeDelta = new Vector2(targetRect.sizeDelta.x, thingElement.minHeight);
            }
            thingElement.SetBoxCollider();
            thingElement.GetChangeValue();
        }
        FindUIObject.scalePointManage.SetDragPointPos();
    }

    /// <summary>
    /// 新的缩放
    /// </summary>
    /// <param name="rect"></param>
    /// <param name="mousePos"></param>
    /// <param name="offset"></param>
    /// <param name="scale"></param>
    void NewChangeSize(RectTransform rect, Vector2 mousePos, Vector2 offset, float scale)
    {
        // The handle's target point (pointer plus grab offset) minus the rect's position is
        // projected onto the rect's own right and up axes, so rotation is respected. Dividing by
        // scale converts world units to size units, and an axis changes only where the pivot is
        // off centre; e.g. pivot (0, 0.5), 300 world units to the right, scale 1.5 gives width 200
        // with height unchanged.
        var fixedCenter = new Vector2(0.5f, 0.5f);
        //锚点相对中心点的偏移
        Vector2 rectPivotOffset = rect.pivot - fixedCenter;
        Vector2 currOffset = mousePos + offset - new Vector2(rect.position.x, rect.position.y);
        //获取基于自身的方向向量与鼠标位置的标量
        float cacDistanceX = Mathf.Abs(Vector2.Dot(currOffset, rect.right));
        float cacDistanceY = Mathf.Abs(Vector2.Dot(currOffset, rect.up));
        //这里敲定之后要除于缩放比例   
        if (Mathf.Abs(rectPivotOffset.x) > 0.001f && Mathf.Abs(rectPivotOffset.y) > 0.001f)
        {
            rect.sizeDelta = new Vector2(cacDistanceX, cacDistanceY) / scale;
        }
        else
        {
            if (Mathf.Abs(rectPivotOffset.x) > 0.001f)
            {
                rect.sizeDelta = new Vector2(cacDistanceX / scale, rect.sizeDelta.y);
            }

            if (Mathf.Abs(rectPivotOffset.y) > 0.001f)
            {
                rect.sizeDelta = new Vector2(rect.sizeDelta.x, cacDistanceY / scale);
            }
        }
    }
}
