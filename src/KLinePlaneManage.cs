/*
 * Bridges the region model held by RegionManage and the on-screen editing view: it turns model
 * events into KUIPoint, KUILine and KUIPlane objects under the FindUIObject containers, and turns
 * mouse input into model calls. Start loads the cursor, subscribes the four handlers under the
 * "UI" key and creates the scale frame; OnDestroy removes the same subscriptions. Selection and
 * rectangle-drawing state live in static fields, so the static helpers can be called from
 * elsewhere but all share one selection and one rectangle. Coordinates move between three spaces:
 * model units (×50), container-local "line" units, and screen pixels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DorbeLix;
using UnityEngine.EventSystems;
using LitJson;

public class KLinePlaneManage : MonoBehaviour
{
    /// <summary>
    /// 侧面放大比值
    /// </summary>
    private static float enlargeConversion = 50f;

    /// <summary>
    /// 侧面缩小比值
    /// </summary>
    private static float narrowConversion = 0.02f;

    /// <summary>
    /// 是否显示点的序号
    /// </summary>
    public bool isShowPointLable = false;
    /// <summary>
    /// 被操作的游戏体
    /// </summary>
    public static GameObject targetObj = null;
    /// <summary>
    /// 指示框是否处于拖拽状态
    /// </summary>
    public static bool IsControllDrag = false;
    /// <summary>
    /// 绘制边际框状态
    /// </summary>
    public enum DrawRectState { DrawRect, None }
    /// <summary>
    /// Drawing mode. DrawRect stays on across several rectangles and ends only on a right click
    /// made with no first corner placed.
    /// </summary>
    public static DrawRectState drawRectState = DrawRectState.None;
    /// <summary>
    /// Cursor image loaded in Start and shown while drawing. SetDrawRectState reads its size, so it
    /// must be loaded before drawing mode is entered or left.
    /// </summary>
    public static Texture2D curTexture;
    /// <summary>
    /// Rectangle corners in screen pixels: [0] is the snapped first corner, and [1] follows the
    /// mouse after the first click.
    /// </summary>
    public static Vector2[] vertexs = new Vector2[2];
    /// <summary>
    /// Clicks taken for the current rectangle: 0 means no corner yet, 1 means the first corner is
    /// placed and the frame is being dragged.
    /// </summary>
    public static int ClickCount = 0;
    public static float pointWidth = 6f;
    public static float lineWidth = 2f;
    /// <summary>
    /// Scale frame created in Start and parented under ktScreenRect. It is shown only while a
    /// rectangle is being dragged.
    /// </summary>
    public static RectScaleFrame rectScaleFrame = null;
    /// <summary>
    /// Reusable list of the four corners in line units, cleared and refilled on every drag frame.
    /// </summary>
    private static List<Vector2> rectPoints = new List<Vector2>();
    void Start()
    {
        targetObj = null;
        // The loaded texture is not null-checked here; SetDrawRectState later reads its width and
        // height.
        curTexture = Resources.Load("Textures/cross_r") as Texture2D;
        // Each handler is registered under the same key, and the four calls in OnDestroy remove
        // the same handlers.
        RegionManage.Instance.RegisterPointEvent(OnPointEvent, "UI");
        RegionManage.Instance.RegisterLineEvent(OnLineEvent, "UI");
        RegionManage.Instance.RegisterRegionEvent(OnPlaneEvent, "UI");
        RegionManage.Instance.RegisterModeUpdateEvent(OnKTModelUpdateEvent, "UI");

        // The frame is instantiated once per manager and kept in a static field, so InitCanvas can
        // hide it without an instance.
        rectScaleFrame = (Instantiate(Resources.Load("KTModel/Prefabes/PLP/ScaleRectFrame")) as GameObject).GetComponent<RectScaleFrame>();
        rectScaleFrame.transform.SetParent(FindUIObject.ktScreenRect);
        rectScaleFrame.InitData();
    }

    void Update()
    {
        DrawRect();
    }

    void OnDestroy()
    {
        // Clears the shared selection so a reloaded scene does not keep a reference to a destroyed
        // object.
        targetObj = null;
        RegionManage.Instance.UnRegisterPointEvent(OnPointEvent);
        RegionManage.Instance.UnRegisterLineEvent(OnLineEvent);
        RegionManage.Instance.UnRegisterRegionEvent(OnPlaneEvent);
        RegionManage.Instance.UnRegisterModeUpdateEvent(OnKTModelUpdateEvent);
    }

    /// <summary>
    /// 删除trim、laon、plane
    /// </summary>
    public static void DeletePLP()
    {
        // Only a selected point or plane is deleted through the model. A selected line matches
        // neither branch, so nothing is deleted for it.
        if (targetObj != null)
        {
            if (targetObj.GetComponent<KUIPoint>())
            {
                KUIPoint kpoint = targetObj.GetComponent<KUIPoint>();
                if (kpoint)
                {
                    if (kpoint.dPoint != null)
                    {
                        RegionManage.Instance.DeletePoint(kpoint.dPoint, true);
                    }
                }
            }
            else if (targetObj.GetComponent<KUIPlane>())
            {
                KUIPlane kplane = targetObj.GetComponent<KUIPlane>();
                if (kplane)
                {
                    if (kplane.dRegion != null)
                    {
                        RegionManage.Instance.DeleteRegion(kplane.dRegion, true);
                    }
                }
            }
        }
    }

    public static void AddPoint(Vector2 pos)
    {
        if (targetObj != null)
        {
            // A point can be inserted only when a line is selected. The screen position becomes
            // line units and then model units, e.g. screen (300,200), container origin (100,100),
            // scale 2 → (100,50) → (5000,2500).
            if (targetObj.GetComponent<KUILine>())
            {
                KUILine kline = targetObj.GetComponent<KUILine>();
                if (kline)
                {
                    if (kline.DLine != null)
                    {
                        Vector2 newPos = PointToLine(pos);
                        Vector2 ktLinePos = EnlargeUnitConvsion(newPos);
                        RegionManage.Instance.AddPoint(kline.DLine, ktLinePos);
                    }
                }
            }
        }
    }

    #region 交互操作
    /// <summary>
    /// 检测是否拾取到trim、laon和plane
    /// </summary>
    /// <returns></returns>
    public static bool CheckIsDrawLine(Vector2 screenPos)
    {
        // Builds a pointer event at the given screen position so the UI raycasters can be queried
        // outside the normal input flow.
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = screenPos;
        eventData.pressPosition = screenPos;
        List<RaycastResult> result = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, result);

        if (result != null && result.Count > 0)
        {
            // Only the topmost hit counts. A selectable element under a non-selectable one is not
            // picked.
            GameObject go = result[0].gameObject;
            if (go.GetComponent<UIRayCollider>())
            {
                // The previous selection is reset to its normal colour before being replaced.
                // Re-clicking the same object keeps its current colour.
                if (go != targetObj)
                {
                    CancelSelectState();
                }
                targetObj = go;
                return true;
            }
        }
        // A miss leaves targetObj as it was, so a click on empty space does not clear the
        // selection.
        return false;
    }

    /// <summary>
    /// 取消选中状态
    /// </summary>
    public static void CancelSelectState()
    {
        if (targetObj == null)
        {
            return;
        }

        // Lines have two resting colours: frame lines go back to outFrameColor and other lines to
        // the normal colour. Points also hide their tangent handles.
        if (targetObj.GetComponent<KUIPoint>())
        {
            KUIPoint kUIPoint = targetObj.GetComponent<KUIPoint>();
            if (kUIPoint)
            {
                kUIPoint.SetShowColor(SelectColorType.Normal);
                kUIPoint.ShowTangent(false);
            }
        }
        else if (targetObj.GetComponent<KUILine>())
        {
            KUILine kUILine = targetObj.GetComponent<KUILine>();
            if (kUILine)
            {
                if (!kUILine.IsOutLine)
                {
                    kUILine.SetShowColor(SelectColorType.Normal);
                }
                else
                {
                    kUILine.SetShowColor(SelectColorType.Custom, kUILine.outFrameColor);
                }
            }
        }
        else if (targetObj.GetComponent<KUIPlane>())
        {
            KUIPlane kUIPlane = targetObj.GetComponent<KUIPlane>();
            if (kUIPlane)
            {
                kUIPlane.SetShowColor(SelectColorType.Normal);
            }
        }
    }
    #endregion

    #region 绘制框选
    /// <summary>
    /// 初始化框选
    /// </summary>
    public static void InitDrawRect()
    {
        SetDrawRectState(true);
        // The selection is dropped without CancelSelectState, so the previous target keeps
        // whatever colour it had.
        targetObj = null;
        IsControllDrag = false;
    }
    /// <summary>
    /// 初始化画布
    /// </summary>
    public static void InitCanvas()
    {
        vertexs[0] = vertexs[1] = Vector2.zero;
        ClickCount = 0;
        drawRectState = DrawRectState.None;
        // Restores the system cursor. This can run before Start (scene switch), so it does not
        // rely on curTexture or the frame being there yet.
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        if (rectScaleFrame != null)
            rectScaleFrame.gameObject.SetActive(false);
        targetObj = null;
        IsControllDrag = false;
        FindUIObject.kTLeftPlaneManage.tipControllNode.gameObject.SetActive(false);
    }
    /// <summary>
    /// 设置框选状态
    /// </summary>
    /// <param name="state">ture为进行绘制，false为取消绘制</param>
    private static void SetDrawRectState(bool isDraw = false)
    {
        // Entering drawing always starts from a clean rectangle and swaps the cursor for the
        // centred crosshair texture.
        if (isDraw)
        {
            vertexs[0] = vertexs[1] = Vector2.zero;
            ClickCount = 0;
            drawRectState = DrawRectState.DrawRect;
            Cursor.SetCursor(curTexture, new Vector2(curTexture.width * 0.5f, curTexture.height * 0.5f), CursorMode.Auto);
            FindUIObject.kTLeftPlaneManage.tipControllNode.gameObject.SetActive(true);
        }
        else
        {
            // A right click before the first corner leaves drawing mode. After the first corner it
            // only throws away the half-drawn rectangle and stays in DrawRect.
            if (ClickCount == 0)
            {
                vertexs[0] = vertexs[1] = Vector2.zero;
                ClickCount = 0;
                drawRectState = DrawRectState.None;
                Cursor.SetCursor(null, new Vector2(curTexture.width * 0.5f, curTexture.height * 0.5f), CursorMode.Auto);
                FindUIObject.kTLeftPlaneManage.tipControllNode.gameObject.SetActive(false);
            }
            else
            {
                ClickCount = 0;
                rectScaleFrame.gameObject.SetActive(false);
            }
        }
    }

    private void DrawRect()
    {
        // Outside rectangle drawing, a mouse release that misses every selectable element ends this
        // frame's work early; while drawing, the release still reaches the click handling below.
        if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
        {
            // CheckIsDrawLine runs on every mouse release in either mode, because it is evaluated
            // first, so a release over a selectable element also changes the selection while
            // drawing.
            if (!CheckIsDrawLine(Input.mousePosition) && drawRectState != DrawRectState.DrawRect)
            {
                return;
            }
        }

        if (drawRectState == DrawRectState.DrawRect)
        {
            if (Input.GetMouseButtonUp(0))
            {
                //第一次左击
                if (ClickCount == 0)
                {
                    vertexs[0] = Input.mousePosition;
                    // The clicked corner goes to model units, RegionManage may move it (its
                    // returned position is used), and the result comes back to screen pixels so
                    // the dragged frame starts at the snapped spot.
                    Vector2 p_startVect = EnlargeUnitConvsion(PointToLine(vertexs[0]));
                    Vector2 m_startVect = RegionManage.Instance.SetRectStart(p_startVect);
                    vertexs[0] = LineToPoint(NarrowUnitConvsion(m_startVect));
                    ClickCount++;
                }
                //第二次左击
                else if (ClickCount == 1)
                {
                    vertexs[1] = Input.mousePosition;
                    Vector2 p_endVect = EnlargeUnitConvsion(PointToLine(vertexs[1]));
                    // The stored first corner is already snapped, so both corners reach the model
                    // in model units.
                    Vector2 p_startVect = EnlargeUnitConvsion(PointToLine(vertexs[0]));
                    // The first rectangle creates the outer region through SetOutRectPoint. Once
                    // one exists, later rectangles go through SetRectPoint.
                    if (RegionManage.Instance.IsExistOutRegion())
                    {
                        RegionManage.Instance.SetRectPoint(p_startVect, p_endVect);
                    }
                    else
                    {
                        RegionManage.Instance.SetOutRectPoint(p_startVect, p_endVect);
                    }
                    rectScaleFrame.gameObject.SetActive(false);
                    // Resetting to 0 while staying in DrawRect lets the next left click start a
                    // new rectangle. DragDrawRectLine then skips this frame, so the frame stays
                    // hidden.
                    ClickCount = 0;
                }
            }
            //右击取消绘制
            else if (Input.GetMouseButtonUp(1))
            {
                SetDrawRectState(false);
            }
        }
        // Runs every frame, not only on clicks, so the frame tracks the mouse between the two
        // clicks.
        DragDrawRectLine();
    }

    /// <summary>
    /// 拖拽矩型边框线
    /// </summary>
    private void DragDrawRectLine()
    {
        if (ClickCount == 1 && drawRectState == DrawRectState.DrawRect)
        {
            rectPoints.Clear();
            vertexs[1] = Input.mousePosition;
            // Corners are listed as (x0,y1),(x0,y0),(x1,y0),(x1,y1). For example, first corner
            // (10,20) and mouse (50,80) give (10,80),(10,20),(50,20),(50,80) before conversion to
            // line units.
            Vector2 v0 = PointToLine(new Vector2(vertexs[0].x, vertexs[1].y));
            Vector2 v1 = PointToLine(vertexs[0]);
            Vector2 v2 = PointToLine(new Vector2(vertexs[1].x, vertexs[0].y));
            Vector2 v3 = PointToLine(vertexs[1]);
            rectPoints.Add(v0); rectPoints.Add(v1); rectPoints.Add(v2); rectPoints.Add(v3);
            rectScaleFrame.gameObject.SetActive(true);
            rectScaleFrame.ShowRectScale(rectPoints);
        }
    }

    #endregion

    #region  点、线、平面更新事件响应
    /// <summary>
    /// 响应DPoint的事件
    /// </summary>
    /// <param name="dpoint"></param>
    /// <param name="type"></param>
    public void OnPointEvent(DPoint dpoint, EventType type)
    {
        if (dpoint == null)
        {
            Debug.Log(GetType() + "/OnPointEvent()/object is null");
            return;
        }

        switch (type)
        {
            case EventType.ADD:
                // CreatePoint returns the existing view when one is already bound to this DPoint,
                // so a repeated ADD creates no duplicate.
                KUIPoint uIPointAdd = CreatePoint(dpoint);
                if (uIPointAdd)
                {
                }
                break;
            case EventType.DELETE:
                KUIPoint uIPointDelete = null;
                if (IsExistUIPoint(dpoint, out uIPointDelete))
                {
                    uIPointDelete.DeletePoint();
                }
                break;
            case EventType.MODIFY:
                KUIPoint uIPointModify = null;
                if (IsExistUIPoint(dpoint, out uIPointModify))
                {
                    // Model position → line units → screen pixels. For example, (5000,2500) →
                    // (100,50) → (300,200) with origin (100,100) and scale 2.
                    Vector2 ktPointPos = NarrowUnitConvsion(dpoint.position);
                    uIPointModify.Position = LineToPoint(ktPointPos);
                    // Every line attached to the moved point re-reads its tangents and both
                    // endpoints from the model. Both are needed because moving an endpoint may
                    // also change the curve's control points.
                    for (int i = 0; i < uIPointModify.GetLineList().Count; i++)
                    {                        
                        KUILine ktrim = uIPointModify.GetLineList()[i].GetComponent<KUILine>();
                        
                        Vector2 p0Pos = NarrowUnitConvsion(ktrim.DLine.p0.position);
                        Vector2 p1Pos = NarrowUnitConvsion(ktrim.DLine.p1.position);
                        Vector2 leftPos = NarrowUnitConvsion(ktrim.DLine.leftTanget);
                        Vector2 rightPos = NarrowUnitConvsion(ktrim.DLine.rightTanget);
                        ktrim.InitTangentPos(leftPos, rightPos);
                        // Both branches pass the same model endpoints. A line listed on this point
                        // but matching neither end gets new tangents but is not redrawn.
                        if (ktrim.startPoint == uIPointModify)
                        {
                            ktrim.SetLinePoint(p0Pos, p1Pos);
                        }
                        else if (ktrim.endPoint == uIPointModify)
                        {
                            ktrim.SetLinePoint(p0Pos, p1Pos);
                        }
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 响应DTrim生成
    /// </summary>
    /// <param name="dtrim"></param>
    /// <param name="type"></param>
    public void OnLineEvent(DLine dline, EventType type)
    {
        if (dline == null)
        {
            Debug.Log(GetType() + "/OnLineEvent()/object is null");
            return;
        }

        switch (type)
        {
            case EventType.ADD:
                // CreateLine does not check for an existing view, so every ADD event produces a
                // new KLine object.
                KUILine uILineAdd = CreateLine(dline);
                if (uILineAdd)
                {
                    KUIPoint kuIPoint;
                    // Links the line and its end points both ways. KUIPoint.GetLineList relies on
                    // this when a point is moved, and DeleteLine relies on it when unlinking.
                    if (IsExistUIPoint(dline.p0, out kuIPoint))
                    {
                        uILineAdd.startPoint = kuIPoint;
                        uILineAdd.startPoint.AddLine(uILineAdd);
                    }
                    if (IsExistUIPoint(dline.p1, out kuIPoint))
                    {
                        uILineAdd.endPoint = kuIPoint;
                        uILineAdd.endPoint.AddLine(uILineAdd);
                    }

                    // Lines that belong to the outer frame get a fixed colour and the IsOutLine
                    // flag that CancelSelectState uses to restore it.
                    if (RegionManage.Instance.IsOutFrameLine(uILineAdd.DLine))
                    {
                        uILineAdd.IsOutLine = true;
                        uILineAdd.SetShowColor(SelectColorType.Custom, uILineAdd.outFrameColor);
                    }
                    else
                    {
                        uILineAdd.IsOutLine = false;
                    }
                }
                break;
            case EventType.DELETE:
                KUILine uILineDelete = null;
                if (IsExitUILine(dline, out uILineDelete))
                {
                    uILineDelete.DeleteLine();
                }
                break;
            // Shape changes are handled through point MODIFY events and the tangent events below,
            // so a line MODIFY does nothing here.
            case EventType.MODIFY:
                break;
            case EventType.LeftTangle:
                ModifyLineTangle(dline, true);
                break;
            case EventType.RightTangle:
                ModifyLineTangle(dline, false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 响应DPlane的事件
    /// </summary>
    /// <param name="dregion"></param>
    /// <param name="type"></param>
    public void OnPlaneEvent(DRegion dregion, EventType type)
    {
        if (dregion == null)
        {
            Debug.Log(GetType() + "/OnPlaneEvent()/object is null");
            return;
        }

        switch (type)
        {
            //添加UIPlane
            case EventType.ADD:
                List<KUIPoint> uIPoints = new List<KUIPoint>();
                // Model points with no view are skipped, so the plane may get fewer points than
                // the region has.
                for (int i = 0; i < dregion.points.Count; i++)
                {
                    KUIPoint uIPoint = null;
                    if (IsExistUIPoint(dregion.points[i], out uIPoint))
                    {
                        uIPoints.Add(uIPoint);
                    }
                }
                KUIPlane uIPlane = CreateUIPlane(uIPoints, dregion);
                if (uIPlane)
                {
                    // The region thickness is cut to an int before display, e.g. 2.7 becomes 2.
                    uIPlane.SetHumpShow((int)dregion.regionThick);
                }
                break;
            //删除UIPlane
            case EventType.DELETE:
                KUIPlane uIPlaneDelete = null;
                if (IsExistUIPlane(dregion, out uIPlaneDelete))
                {
                    uIPlaneDelete.DeletePlane();
                }
                break;
            case EventType.MODIFY:
                KUIPlane uIPlaneModify = null;
                if (IsExistUIPlane(dregion, out uIPlaneModify))
                {
                    List<KUIPoint> points = new List<KUIPoint>();
                    for (int i = 0; i < dregion.points.Count; i++)
                    {
                        KUIPoint point = null;
                        if (IsExistUIPoint(dregion.points[i], out point))
                        {
                            // Points are only added to the plane's own list, never removed here.
                            // The plane is then passed the fresh list separately.
                            if (!uIPlaneModify.Points.Contains(point))
                            {
                                uIPlaneModify.Points.Add(point);
                            }
                            points.Add(point);
                        }
                    }
                    // Walks consecutive point pairs with wraparound: with four points the pairs
                    // are 0-1, 1-2, 2-3, 3-0. An empty list skips the loop, so the modulo never
                    // divides by zero.
                    for (int i = 0; i < points.Count; i++)
                    {
                        DPoint dpoint1 = points[i].dPoint;
                        DPoint dpoint2 = points[(i + 1) % (points.Count)].dPoint;
                        DLine dline = dpoint1.GetLine(dpoint2);
                        for (int j = 0; j < FindUIObject.ktLineRect.childCount; j++)
                        {
                            KUILine t_kUiLine = FindUIObject.ktLineRect.GetChild(j).GetComponent<KUILine>();
                            // Every UI line is scanned for each edge. Matching frame lines are
                            // only ever switched on as frame lines, never back off.
                            if (t_kUiLine && t_kUiLine.DLine == dline && RegionManage.Instance.IsOutFrameLine(t_kUiLine.DLine))
                            {
                                t_kUiLine.IsOutLine = true;
                                t_kUiLine.SetShowColor(SelectColorType.Custom, t_kUiLine.outFrameColor);
                            }
                        }
                    }
                    uIPlaneModify.SetPlanePoint(points, dregion);
                    uIPlaneModify.IsShowUpdata(true);
                }
                break;
            default:
                break;
        }
    }

    #endregion

    #region 访问接口

    /// <summary>
    /// 创建DPoint数据的ui视图
    /// </summary>
    /// <param name="dPoint">dpoin数据</param>
    /// <returns></returns>
    private KUIPoint CreatePoint(DPoint dPoint)
    {
        KUIPoint kUIPoint = null;
        // Returns the existing view unchanged when one is found, skipping placement.
        if (!IsExistUIPoint(dPoint, out kUIPoint))
        {
            GameObject go = Instantiate(Resources.Load("KTModel/Prefabes/PLP/KPoint")) as GameObject;
            go.transform.SetParent(FindUIObject.ktPointRect);
            go.transform.localScale = Vector3.one;
            go.name = dPoint.name;
            kUIPoint = go.GetComponent<KUIPoint>();
            kUIPoint.dPoint = dPoint;
            // The point number is the name minus its first character, e.g. "P12" gives 12.
            // int.Parse throws if the rest is not an integer, and Substring throws on an empty
            // name.
            string idstr = dPoint.name.Substring(1, (dPoint.name.Length - 1));
            kUIPoint.SetID(int.Parse(idstr), isShowPointLable);
            Vector2 ktPointPos = NarrowUnitConvsion(dPoint.position);
            Vector2 pos = LineToPoint(ktPointPos);
            kUIPoint.Position = pos;
        }
        return kUIPoint;
    }

    /// <summary>
    /// 是否存在UIPoint
    /// </summary>
    /// <param name="dPoint"></param>
    /// <param name="kUIPoint">返回存在的UIPoint</param>
    /// <returns></returns>
    private bool IsExistUIPoint(DPoint dPoint, out KUIPoint kUIPoint)
    {
        kUIPoint = null;
        // Linear search over the point container's children by DPoint reference. It returns the
        // first match and null when none.
        for (int i = 0; i < FindUIObject.ktPointRect.childCount; i++)
        {
            KUIPoint point = FindUIObject.ktPointRect.GetChild(i).gameObject.GetComponent<KUIPoint>();
            if (point && point.dPoint == dPoint)
            {
                kUIPoint = point;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 根据DTrim的数据创建对应的UITrim视图
    /// </summary>
    /// <param name="dTrim"></param>
    /// <returns></returns>
    public KUILine CreateLine(DLine dLine)
    {
        KUILine trim = null;

        GameObject go = Instantiate(Resources.Load("KTModel/Prefabes/PLP/KLine")) as GameObject;
        go.transform.SetParent(FindUIObject.ktLineRect);
        go.transform.localScale = Vector3.one;
        go.name = dLine.name;
        RectTransform rectTransform = go.transform as RectTransform;
        // The line object is anchored at the container origin and sized to the screen, so its
        // curve, drawn in line units, shares the point container's frame.
        rectTransform.anchoredPosition = Vector2.zero;
        trim = go.GetComponent<KUILine>();

        // Tangents are converted to line units here and then to screen pixels inside
        // InitTangentPos. They must be set before SetLinePoint, which reads them.
        Vector2 leftPos = NarrowUnitConvsion(dLine.leftTanget);
        Vector2 rightPos = NarrowUnitConvsion(dLine.rightTanget);
        trim.InitTangentPos(leftPos, rightPos);

        Vector2 start = NarrowUnitConvsion(dLine.p0.position);
        Vector2 end = NarrowUnitConvsion(dLine.p1.position);
        trim.SetLinePoint(start, end);

        // DLine is assigned after drawing, so the view lookups cannot find this object until this
        // line runs.
        trim.DLine = dLine;

        #region 设置自适应屏幕
        rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
        #endregion

        return trim;
    }

    /// <summary>
    /// 是否存在UITrim
    /// </summary>
    /// <param name="dTrim"></param>
    /// <param name="kUITrim">！注意，这里有初始化</param>
    /// <returns></returns>
    public bool IsExistUILine(DLine line, out KUILine kUILine)
    {
        kUILine = null;
        for (int i = 0; i < FindUIObject.ktLineRect.childCount; i++)
        {
            KUILine uiline = FindUIObject.ktLineRect.GetChild(i).gameObject.GetComponent<KUILine>();
            if (uiline && uiline.DLine == line)
            {
                kUILine = uiline;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 设置线的轨道切线控制
    /// </summary>
    /// <param name="dLine"></param>
    public void ModifyLineTangle(DLine dLine, bool isLeft)
    {
        KUILine uILine = null;
        if (IsExistUILine(dLine, out uILine))
        {
            if (isLeft)
            {
                // A line's left tangent is paired with its start point's right handle, and its
                // right tangent with the end point's left handle. The matching end point must be
                // linked for the branch taken.
                Vector2 ktVect = LineToPoint(NarrowUnitConvsion(dLine.leftTanget));
                uILine.leftTangentPos = ktVect;
                uILine.startPoint.SetRightTangent(ktVect);
            }
            else
            {
                Vector2 ktVect = LineToPoint(NarrowUnitConvsion(dLine.rightTanget));
                uILine.rightTangentPos = ktVect;
                uILine.endPoint.SetLeftTangent(ktVect);
            }
            // Point positions are screen pixels and are converted back to line units, the units
            // SetLinePoint expects.
            Vector2 start = PointToLine(uILine.startPos);
            Vector2 end = PointToLine(uILine.endPos);
            uILine.SetLinePoint(start, end);
        }
    }

    /// <summary>
    /// 是否存在游戏体UITrim
    /// </summary>
    /// <param name="dTrim"></param>
    /// <returns></returns>
    private bool IsExitUILine(DLine line, out KUILine kUILine)
    {
        // Same search as IsExistUILine. It is used by the line DELETE event.
        kUILine = null;
        for (int i = 0; i < FindUIObject.ktLineRect.childCount; i++)
        {
            KUILine uILine = FindUIObject.ktLineRect.GetChild(i).gameObject.GetComponent<KUILine>();
            if (uILine != null)
            {
                if (uILine.DLine == line)
                {
                    kUILine = uILine;
                    return true;
                }
            }
        }
        return false;
    }

    public KUIPlane CreateUIPlane(List<KUIPoint> points, DRegion region)
    {
        KUIPlane kplane = null;
        GameObject _kplane = Instantiate(Resources.Load("KTModel/Prefabes/PLP/kPlane")) as GameObject;
        _kplane.name = region.name;
        RectTransform rectTransform = _kplane.GetComponent<RectTransform>();
        rectTransform.SetParent(FindUIObject.ktPlaneRect);
        rectTransform.localScale = Vector3.one;
        rectTransform.anchoredPosition = Vector2.zero;
        #region 设置自适应屏幕
        rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
        #endregion
        kplane = _kplane.GetComponent<KUIPlane>();
        // The plane receives its points and region before being returned, so callers can style it
        // at once.
        kplane.SetPlanePoint(points, region);
        return kplane;
    }

    public void OnKTModelUpdateEvent(DRegion dregion, EventType type)
    {
        // Other event types are ignored. Only ModelUpdate triggers a rebuild.
        if (type == EventType.ModelUpdate)
        {
            StartCoroutine(UpdateModel());
        }
    }
    private IEnumerator UpdateModel()
    {
        // The plane attributes are shown only after the coroutine resumes from the value
        // GenerateCurveModel returns.
        yield return FindUIObject.kTModelManage.GenerateCurveModel();
        FindUIObject.kTAttributeManage.ShowPlane();
    }

    /// <summary>
    /// 存在UIPlane
    /// </summary>
    /// <param name="region"></param>
    /// <param name="uIPlane"></param>
    /// <returns></returns>
    private bool IsExistUIPlane(DRegion region, out KUIPlane uIPlane)
    {
        uIPlane = null;
        for (int i = 0; i < FindUIObject.ktPlaneRect.childCount; i++)
        {
            KUIPlane plane = FindUIObject.ktPlaneRect.GetChild(i).gameObject.GetComponent<KUIPlane>();
            if (plane && plane.dRegion == region)
            {
                uIPlane = plane;
                return true;
            }
        }
        return false;
    }

    #endregion

    #region 单位转换

    public static Vector2 EnlargeUnitConvsion(Vector2 vect)
    {
        // Line units to model units, e.g. (2,3) becomes (100,150). NarrowUnitConvsion reverses it
        // exactly.
        Vector2 newVect = new Vector2(vect.x * enlargeConversion, vect.y * enlargeConversion);
        return newVect;
    }

    public static Vector2 NarrowUnitConvsion(Vector2 vect)
    {
        // Model units to line units, e.g. (100,150) times 0.02 gives (2,3).
        Vector2 newVect = new Vector2(vect.x * narrowConversion, vect.y * narrowConversion);
        return newVect;
    }

    public static Vector2 PointToScaleLine(Vector2 point)
    {
        Vector2 origin = new Vector2(FindUIObject.ktScreenRect.position.x, FindUIObject.ktScreenRect.position.y);
        // Same mapping as PointToLine but relative to ktScreenRect. Only the x scale is used, so
        // uniform scaling is assumed.
        return (point - origin) / (FindUIObject.ktScreenRect.lossyScale.x);
    }

    public static Vector2 PointToLine(Vector2 point)
    {
        Vector2 origin = new Vector2(FindUIObject.ktPointRect.position.x, FindUIObject.ktPointRect.position.y);
        // Screen pixels to line units: subtract the container origin, then divide by its x scale,
        // e.g. (300,200) with origin (100,100) and scale 2 gives (100,50).
        return (point - origin) / (FindUIObject.ktPointRect.lossyScale.x);
    }

    public static Vector2 LineToPoint(Vector2 point)
    {
        Vector2 origin = new Vector2(FindUIObject.ktPointRect.position.x, FindUIObject.ktPointRect.position.y);
        // Inverse of PointToLine, e.g. (100,50) times 2 plus (100,100) gives (300,200).
        return point * (FindUIObject.ktPointRect.lossyScale.x) + origin;
    }
    #endregion
}
