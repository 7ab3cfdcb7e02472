/*
 * Lets the user drag one tangent handle of a curve point: a child "point" image marks the handle
 * and a child "line" mesh line joins it to the point. Dragging turns the pointer into a world
 * position and, while a drag is under way, converts it with KLinePlaneManage.PointToLine and
 * EnlargeUnitConvsion and hands it to RegionManage.ModifyLineTangent for kUIPoint.dPoint.
 * SetLinePoint places the handle and line from outside, hover and drag tint the handle, and drag
 * events do nothing until kUIPoint is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 切线点的点击拖动控制
/// </summary>
public class TangentControll : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    private bool isDrag = false;
    /// <summary>
    /// Left sends true and Right sends false as the last argument of ModifyLineTangent.
    /// </summary>
    public DirType dirType= DirType.Left;
    private UIMeshLine uIMeshLine;
    private RectTransform pointRect;

    private Image pointImg;

    public KUIPoint kUIPoint;

    Color lineNormalColor = Color.white;//普通状态显示颜色

    public enum DirType
    {
        Left,
        Right
    }

    void Awake()
    {
        uIMeshLine = transform.Find("line").GetComponent<UIMeshLine>();
        pointRect = transform.Find("point").GetComponent<RectTransform>();
        pointImg = pointRect.GetComponent<Image>();
        // The line's colour is captured here and reused as the handle's highlight colour.
        lineNormalColor = uIMeshLine.color;
        uIMeshLine.Width= 2;

    }


    void Start()
    {

    }

    void Update()
    {

    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (kUIPoint == null)
        {
            return;
        }
        // Clearing the flag means the press position is converted but not applied; the tangent
        // first moves in OnDrag.
        isDrag = false;

        SetPosition(eventData);

    }


    public void OnDrag(PointerEventData eventData)
    {
        if (kUIPoint == null)
        {
            return;
        }
        isDrag = true;
        SetPosition(eventData);
        SetPointColor(false);
    }


    public void OnEndDrag(PointerEventData eventData)
    {
        if (kUIPoint == null)
        {
            return;
        }

        // Applied before isDrag is cleared, so the release position still updates the tangent.
        SetPosition(eventData);
        isDrag = false;
        SetPointColor(true);

    }


    /// <summary>
    /// 设置点击的位置
    /// </summary>
    /// <param name="eventData"></param>
    private void SetPosition(PointerEventData eventData)
    {
        Vector3 globalMousePos = Vector3.zero;

        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(pointRect, eventData.position, eventData.pressEventCamera, out globalMousePos))
        {
            if (isDrag == true)
            {
                // World positions outside 0 to Screen.width and 0 to Screen.height are dropped
                // without updating the tangent.
                if(globalMousePos.x>=0&& globalMousePos.x <= Screen.width 
                    && globalMousePos.y>=0 && globalMousePos.y <= Screen.height)
                {
                    Vector2 TouchPoint = KLinePlaneManage.EnlargeUnitConvsion(KLinePlaneManage.PointToLine(new Vector2(globalMousePos.x, globalMousePos.y)));
                    SetTouchPoint(TouchPoint);

                }

            }
        }

    }

    /// <summary>
    /// 设置切线位置转换
    /// </summary>
    /// <param name="pos">世界坐标</param>
    public void SetTouchPoint(Vector2 pos)
    {
        if (kUIPoint == null)
        {
            return;
        }

        if (dirType == DirType.Left)
        {
            DorbeLix.RegionManage.Instance.ModifyLineTangent(kUIPoint.dPoint, pos, true);
        }
        else if (dirType == DirType.Right)
        {
            DorbeLix.RegionManage.Instance.ModifyLineTangent(kUIPoint.dPoint, pos,false);
        }
    }

    /// <summary>
    /// 设置线条的位置信息
    /// </summary>
    /// <param name="start">起始点</param>
    /// <param name="end">终止点</param>
    public void SetLinePoint(Vector2 start,Vector2 end)
    {
        pointRect.position = end;

        Vector2 sPos= KLinePlaneManage.PointToLine(start);
        Vector2 eDown = sPos;//保留下来
        // Line points are stored relative to the start: if start maps to (100, 50) and end to
        // (130, 70), the points become (0, 0) and (30, 20).
        sPos = sPos - sPos;//用于计算相对偏移

        Vector2 ePos= KLinePlaneManage.PointToLine(end)- eDown;

        // Adds two points on first use, otherwise moves the first two.
        if (uIMeshLine.Points.Count < 2)
        {
            uIMeshLine.Points.Add(new LinePoint(sPos));
            uIMeshLine.Points.Add(new LinePoint(ePos));
        }
        else
        {
            uIMeshLine.SetPointPosition(0,sPos);
            uIMeshLine.SetPointPosition(1, ePos);
        }

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        SetPointColor(false);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        SetPointColor(true);
    }

    /// <summary>
    /// 设置切线位置颜色
    /// </summary>
    private void SetPointColor(bool isOrigionColor=false)
    {
        // true restores white; false, used on hover and during a drag, applies the colour captured
        // from the line in Awake.
        if (isOrigionColor)
        {
            pointImg.color = Color.white;

        }
        else
        {
            pointImg.color = lineNormalColor;
        }
    }
}
