/*
 * Drives canvas navigation and editing shortcuts for the area-divide drawing mode. Each frame,
 * while that mode is active and no preview click is pending, Update handles wheel zoom, panning
 * with the middle or right mouse button, and Ctrl+Z, Ctrl+Y, Delete and Ctrl+C. Zoom goes through
 * ScaleCanvas, which clamps the factor to 0.3–3, scales screenNodeParent and divides mesh, ruler,
 * measuring and line widths by the factor so they keep the same thickness on screen. The static
 * scaleVaule holds the current zoom and is shared by the instance and static helpers. Undo and
 * Redo clear the drawn children before a region step, and the focus helpers recenter and fit the
 * view to the children of DivPointRect.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DivideControll : MonoBehaviour
{
    /// <summary>
    /// Multiplier for the Mouse X/Y axis deltas while panning: an axis value of 0.5 moves
    /// screenNode by 10 units.
    /// </summary>
    float speed = 20;
    Vector3 screenPos = Vector3.zero;
    /// <summary>
    /// Wheel deltas accumulate here, ScaleCanvas writes back the clamped factor, and InitGridBack
    /// resets it to 1.
    /// </summary>
    static float scaleVaule = 1;
    /// <summary>
    /// Target position of screenNode, captured when a pan starts and then advanced by mouse deltas
    /// each frame.
    /// </summary>
    float hpos, vpos;
    public Texture2D moveTexture;

    /// <summary>
    /// Unit direction from vectors[1] to vectors[0], captured once per wheel gesture and used to
    /// re-place the dashed line after rescaling.
    /// </summary>
    Vector2 dir = Vector2.zero;
    /// <summary>
    /// Gap between the two vectors along the horizontal or vertical axis in ruler-line space; for a
    /// diagonal dir it keeps the value from an earlier gesture.
    /// </summary>
    float perDis = 0;

    /// <summary>
    /// Ruler-space position of vectors[0] at pan start, so that point can be re-derived while the
    /// view moves.
    /// </summary>
    Vector2 startPos = Vector2.zero;

    /// <summary>
    /// True while consecutive frames have wheel input; cleared on the first frame without it, so
    /// the pivot and dir capture runs once per gesture.
    /// </summary>
    bool isScrollWheel;
    /// <summary>
    /// Set on the first frame a pan button is held and cleared on release, so the pan start is
    /// captured only once.
    /// </summary>
    bool isMiddling;

    void Start()
    {
    }
    public static int colorIndex = -1;
    public static string colorIndexStr;

    void Update() {
        // All zoom, pan and shortcut handling runs only in AreaDivide mode.
        if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide)
        {
            // A pending preview click skips zoom, pan and every shortcut for this frame.
            if (FindUIObject.previewHotelPlane.CheckPreviewClick())
            {
                return;
            }
            // Zoom runs before pan in the same frame, so both can act on the vectors in one frame.
            OnScrollWheelControll();
            OnMoveMeshBackGround();

            //按下ctrl + z快捷键
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Z))
            {
                // Only LeftControl is checked, so Right Ctrl combinations do nothing here.
                Undo();
            }
            //按下ctrl + y快捷键
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Y))
            {
                Redo();
            }

            //按下delete
            if (Input.GetKeyDown(KeyCode.Delete))
            {
                OnDeleteObj();
            }


            //按下ctrl + c快捷键
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.C))
            {
                OnCopyObj();
            }
        }
    }

    /// <summary>
    /// 删除物体
    /// </summary>
    public static void OnDeleteObj()
    {
        // In PointLine or CopyMeasuring brush modes the call returns before anything happens, so
        // the property panel is not hidden either.
        if (DivideManage.brushType == DivideManage.BrushType.PointLine || DivideManage.brushType == DivideManage.BrushType.CopyMeasuring)
        {
            return;
        }
        // A selected collider other than the UI root takes priority over the ScalePointManage
        // target, and at most one of the two is deleted per call.
        if (DivideManage.colliderObj != null && DivideManage.colliderObj != FindUIObject.uiRoot.gameObject)
        {
            if (DivideManage.colliderObj.GetComponent<UILine>())
            {
                //delete hallway if selected
                UILine line = DivideManage.colliderObj.GetComponent<UILine>();
                // Only lines whose Crline is movable are removed; other lines are ignored without
                // feedback.
                if (line && line.Crline != null && line.Crline.isMoveable)
                {
                    FenvoVan.CloseRegionManager.Instance.decorateLayout.RemoveLine(line.Crline, true);
                }
            }
            else if (DivideManage.colliderObj.GetComponent<UIPlane>())
            {
                //delete region if selected
                UIPlane plane = DivideManage.colliderObj.GetComponent<UIPlane>();
                FenvoVan.CloseRegionManager.Instance.decorateLayout.RemoveRegion(plane.cregion, true);
            }
        }
        else if (ScalePointManage.target != null)
        {
            ThingElement thingElement = ScalePointManage.target.GetComponent<ThingElement>();
            if (thingElement)
            {
                thingElement.DeleteObject();
            }
        }
        // The property panel is hidden whenever the brush check passes, even if nothing was
        // deleted.
        FindUIObject.propertyManage.Hide();
    }

    /// <summary>
    /// 复制拷贝
    /// </summary>
    public static void OnCopyObj()
    {
        // Same brush guard as OnDeleteObj.
        if (DivideManage.brushType == DivideManage.BrushType.PointLine || DivideManage.brushType == DivideManage.BrushType.CopyMeasuring)
        {
            return;
        }
        // Only the ThingElement on the scale target can be copied; a collider selection is not
        // considered.
        if (ScalePointManage.target != null)
        {
            ThingElement thingElement = ScalePointManage.target.GetComponent<ThingElement>();
            if (thingElement)
            {
                thingElement.CopyElement();
            }
        }
    }

    public static void Undo()
    {
        if (CRUndoManager.Instance.canUndo)
        {
            // Queried before Undo runs, so it describes the step about to be undone.
            bool isRegionUndo = CRUndoManager.Instance.isRegionUndo();
            if (isRegionUndo)
            {
                // Passing false removes points, lines, planes, labels and measuring objects but
                // keeps thing elements before the undo manager applies the region step.
                DivideControll.ClearCanvas(false);
            }
            CRUndoManager.Instance.Undo();
            if (isRegionUndo)
            {
                DivideManage.isRepeatLine = false;
            }
        }
        else
        {
            // Shows a bubble tip when there is nothing to undo.
            FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("无法撤销");
        }
    }

    public static void Redo()
    {
        if (CRUndoManager.Instance.canRedo)
        {
            // Mirrors Undo: the region check is made before Redo runs, and the canvas is cleared
            // without thing elements for a region step.
            bool isRegionRedo = CRUndoManager.Instance.isRegionRedo();
            if (isRegionRedo)
            {
                DivideControll.ClearCanvas(false);
            }
            CRUndoManager.Instance.Redo();
            if (isRegionRedo)
            {
                DivideManage.isRepeatLine = false;
            }
        }
        else
        {
            FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("无法恢复");
        }
    }

    /// <summary>
    /// 清除画布
    /// </summary>
    public static void InitGridBack()
    {
        //缩放大小设为1倍
        scaleVaule = 1;
        FindUIObject.screenNodeParent.localScale = Vector3.one;

        // Both the parent's pivot offset and the child's position are zeroed, so the view returns
        // to its origin.
        FindUIObject.screenNodeParent.anchoredPosition = Vector2.zero;
        FindUIObject.screenNode.anchoredPosition = Vector2.zero;

        DrawLineMesh drawLineMesh = FindUIObject.screenNode.GetComponent<DrawLineMesh>();
        drawLineMesh.Setting.meshWidth = 1;

        DivideManage.scaleLine.SetScaleLineWidth(1);
        FindUIObject.uIMeasuring.SetLineWidth(1);
        // "100" matches the percentage format ScaleCanvas uses for a factor of 1.
        FindUIObject.drawClassicManage.SetShowLable("100");
    }


    /// <summary>
    /// 判断经过缩放 标尺距离是否为放大
    /// </summary>
    /// <param name="op1"></param>
    /// <param name="op2"></param>
    /// <param name="lp1"></param>
    /// <param name="lp2"></param>
    /// <returns></returns>
    bool IsEnlarge(Vector2 op1, Vector2 op2, Vector2 lp1, Vector2 lp2)
    {
        // Both are plain Euclidean lengths; e.g. op1 (0,0), op2 (3,4) gives 5, and lp points 10
        // apart give true.
        float scaleDis = Mathf.Sqrt((op1.x - op2.x) * (op1.x - op2.x) + (op1.y - op2.y) * (op1.y - op2.y));
        float lineDis = Mathf.Sqrt((lp1.x - lp2.x) * (lp1.x - lp2.x) + (lp1.y - lp2.y) * (lp1.y - lp2.y));
        if (scaleDis < lineDis)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 鼠标中间滚动缩放 画布
    /// </summary>
    public void OnScrollWheelControll()
    {
        // The wheel axis is non-zero only on frames with wheel movement, which is how a gesture's
        // start and end are detected.
        if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            if (DivideManage.CheckIsDrawLine(Input.mousePosition, false, false))
            {
                // Deltas add linearly, e.g. 1 + 0.1 = 1.1. ScaleCanvas then writes the clamped
                // value back, so the accumulator stays within 0.3–3.
                scaleVaule += Input.GetAxis("Mouse ScrollWheel");

                if (isScrollWheel == false)
                {
                    // Moving the parent's anchoredPosition to the mouse offset from screen center
                    // makes the cursor the zoom pivot. Saving and restoring screenNode.position
                    // keeps the content where it was while the pivot moves.
                    isScrollWheel = true;
                    screenPos = FindUIObject.screenNode.position;
                    FindUIObject.screenNodeParent.anchoredPosition = new Vector2(Input.mousePosition.x - Screen.width * 0.5f, Input.mousePosition.y - Screen.height * 0.5f);
                    FindUIObject.screenNode.position = screenPos;

                    DivideManage.vectors[1] = DivideManage.GetDeshedLineExtendDir(DivideManage.vectors[0], DivideManage.vectors[1]);

                    // Points from vectors[1] toward vectors[0].
                    dir = (DivideManage.vectors[0] - DivideManage.vectors[1]).normalized;

                    //横线
                    if (Vector3.Cross(Vector2.right, dir).sqrMagnitude <= 0.001f)
                    {
                        // The z of the cross product is the sine of the angle between the axis and
                        // dir, so a squared value of 0.001 or less means within about 1.8 degrees
                        // of horizontal; the x gap is used. The next test does the same for
                        // vertical with the y gap.
                        perDis = Mathf.Abs(DivideManage.PointToScaleLine(DivideManage.vectors[0]).x -
                            DivideManage.PointToScaleLine(DivideManage.vectors[1]).x);
                    }

                    //竖线
                    if (Vector3.Cross(Vector2.up, dir).sqrMagnitude <= 0.001f)
                    {
                        perDis = Mathf.Abs(DivideManage.PointToScaleLine(DivideManage.vectors[0]).y -
                            DivideManage.PointToScaleLine(DivideManage.vectors[1]).y);
                    }
                }

                ScaleCanvas(scaleVaule);

                // With no current point, vectors[0] is re-placed perDis along dir from vectors[1]
                // in ruler space. Otherwise vectors[0] follows currPoint and vectors[1] is placed
                // perDis back, so the segment keeps its ruler-space length across zoom.
                if (DivideManage.currPoint == null)
                {
                    Vector2 toPos = DivideManage.PointToScaleLine(DivideManage.vectors[1]) + dir * (perDis);
                    DivideManage.vectors[0] = DivideManage.LinePointToPoint(toPos);
                }
                else
                {
                    DivideManage.vectors[0] = DivideManage.currPoint.transform.position;
                    DivideManage.vectors[1] = DivideManage.LinePointToPoint(DivideManage.PointToScaleLine(DivideManage.vectors[0]) - dir * (perDis));
                }

                if (DivideManage.ClickCount == 1)
                {
                    // scaleVaule already holds the clamped factor written by ScaleCanvas.
                    DivideManage.scaleLine.SetScaleLineWidth(1.0f / scaleVaule);
                }

            }
            // Plane humps are refreshed on every wheel frame, even when the cursor is outside the
            // drawing area.
            SetAllPlaneUI(true);
        }
        else
        {
            isScrollWheel = false;
            // ScaleCanvas sets this flag, so the plane UI is refreshed once more after a gesture
            // ends and the flag is cleared.
            if (UILableChange.IsChange)
            {
                SetAllPlaneUI(true);
            }
            UILableChange.IsChange = false;
        }
    }

    /// <summary>
    /// 缩放视图
    /// </summary>
    /// <param name="value">缩放比例</param>
    public static void ScaleCanvas(float value)
    {
        DrawLineMesh drawLineMesh = FindUIObject.screenNode.GetComponent<DrawLineMesh>();
        // Values below 0.3 become 0.3 and above 3 become 3; e.g. 4 gives scale 3, mesh width 0.333
        // and the label "300". Widths are divided by the factor so they look constant on screen.
        if (value < 1)
        {
            if (value < 0.3f)
            {
                value = 0.3f;
            }
            FindUIObject.screenNodeParent.localScale = new Vector3(value, value, 1);
            drawLineMesh.Setting.meshWidth = 1.0f / value;

            DivideManage.scaleLine.SetScaleLineWidth(1.0f / value);
            FindUIObject.uIMeasuring.SetLineWidth(1.0f / value);
            SetAllLineWidth(DivideManage.PointWidth / value);

        }
        else if (value >= 1)
        {
            if (value > 3)
            {
                value = 3;
            }

            drawLineMesh.Setting.meshWidth = 1.0f / value;

            DivideManage.scaleLine.SetScaleLineWidth(1.0f / value);
            FindUIObject.uIMeasuring.SetLineWidth(1.0f / value);
            FindUIObject.screenNodeParent.localScale = new Vector3(value, value, 1);
            SetAllLineWidth(DivideManage.PointWidth / value);
        }


        // Runs after SetAllLineWidth, so line meshes are rebuilt with the new width.
        UpdataLineWidth();
        UILableChange.IsChange = true;
        // The percentage is truncated, e.g. 1.256 shows "125".
        FindUIObject.drawClassicManage.SetShowLable(((int)(value * 100)).ToString());

        scaleVaule = value;

    }

    /// <summary>
    /// 更新线的宽度
    /// </summary>
    static void UpdataLineWidth()
    {
        // Only lines with IsRenderMesh rebuild their mesh; other children are skipped.
        for (int i = 0; i < FindUIObject.DivLineRect.childCount; i++)
        {
            UILine uiLine = FindUIObject.DivLineRect.GetChild(i).GetComponent<UILine>();
            if (uiLine && uiLine.IsRenderMesh)
            {
                uiLine.SetMeshData();
            }
        }
    }

    /// <summary>
    /// Sets the width of every UILine under DivLineRect; children without one are skipped.
    /// </summary>
    static void SetAllLineWidth(float width)
    {
        for (int i = 0; i < FindUIObject.DivLineRect.childCount; i++)
        {
            UILine uiLine = FindUIObject.DivLineRect.GetChild(i).GetComponent<UILine>();
            if (uiLine)
            {
                uiLine.Width = width;
            }
        }
    }
    /// <summary>
    /// 画布中键控制移动
    /// </summary>
    public void OnMoveMeshBackGround()
    {
        //按下鼠标中键
        if (Input.GetMouseButton(2) || Input.GetMouseButton(1))
        {
            // The start is captured only on the first held frame, and only if the cursor is in the
            // drawing area at that moment.
            if (isMiddling == false)
            {
                isMiddling = true;
                if (DivideManage.CheckIsDrawLine(Input.mousePosition, false, false))
                {
                    Cursor.SetCursor(moveTexture, new Vector2(moveTexture.width * 0.5f, moveTexture.height * 0.5f), CursorMode.Auto);
                    hpos = FindUIObject.screenNode.position.x;
                    vpos = FindUIObject.screenNode.position.y;
                    startPos = DivideManage.PointToScaleLine(DivideManage.vectors[0]);
                }
            }
            // While one click is placed, vectors[0] is re-derived from the ruler-space startPos
            // each frame, so the line start stays on the same drawing point as the view moves.
            if (DivideManage.ClickCount == 1)
            {
                DivideManage.vectors[0] = DivideManage.LinePointToPoint(startPos);
            }
            if (DivideManage.CheckIsDrawLine(Input.mousePosition, false, false))
            {
                hpos += Input.GetAxis("Mouse X") * speed;
                vpos += Input.GetAxis("Mouse Y") * speed;
                // The position is written only on frames where the mouse moved.
                if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
                {
                    FindUIObject.screenNode.position = new Vector3(hpos, vpos, 0);
                }
            }
        }
        //松开鼠标中键
        else if (Input.GetMouseButtonUp(2) || Input.GetMouseButtonUp(1))
        {
            isMiddling = false;

            // The default brush gets the system cursor, CopyMeasuring and PointLine get the
            // centered draw-line cursor, and any other brush keeps the move cursor.
            if (DivideManage.brushType == default(DivideManage.BrushType))
            {
                Cursor.SetCursor(null, new Vector2(moveTexture.width * 0.5f, moveTexture.height * 0.5f), CursorMode.Auto);
            }
            else if (DivideManage.brushType == DivideManage.BrushType.CopyMeasuring)
            {
                Cursor.SetCursor(DivideManage.drawLineTexture, new Vector2(DivideManage.drawLineTexture.width * 0.5f, DivideManage.drawLineTexture.height * 0.5f), CursorMode.Auto);
            }
            else if(DivideManage.brushType == DivideManage.BrushType.PointLine)
            {
                Cursor.SetCursor(DivideManage.drawLineTexture, new Vector2(DivideManage.drawLineTexture.width * 0.5f, DivideManage.drawLineTexture.height * 0.5f), CursorMode.Auto);
            }
        }
    }

    /// <summary>
    /// 清除可以撤回的物体
    /// </summary>
    public static void ClearCanvas(bool isClearThing = true)
    {

        FindUIObject.propertyManage.Hide();
        FindUIObject.scalePointManage.SetParentAndHide();
        // Children are collected first and destroyed afterwards, because DestroyImmediate removes
        // them at once and would shift the GetChild indices during the loops.
        ArrayList array = new ArrayList();

        //添加线条
        for (int i = 0; i < FindUIObject.DivPointRect.childCount; i++)
        {
            GameObject obj = FindUIObject.DivPointRect.GetChild(i).gameObject;
            array.Add(obj);
        }

        //添加横竖线条
        for (int i = 0; i < FindUIObject.DivLineRect.childCount; i++)
        {
            GameObject obj = FindUIObject.DivLineRect.GetChild(i).gameObject;
            array.Add(obj);
        }

        //添加面板
        for (int i = 0; i < FindUIObject.DivPlaneRect.childCount; i++)
        {
            GameObject obj = FindUIObject.DivPlaneRect.GetChild(i).gameObject;
            array.Add(obj);
        }

        //添加标签
        for (int i = 0; i < FindUIObject.divPlaneLableRect.childCount; i++)
        {
            GameObject obj = FindUIObject.divPlaneLableRect.GetChild(i).gameObject;
            array.Add(obj);
        }

        // Undo and Redo pass false, which keeps thing elements on the canvas.
        if (isClearThing)
        {
            //添加物体
            for (int i = 0; i < FindUIObject.thingElementRect.childCount; i++)
            {
                GameObject obj = FindUIObject.thingElementRect.GetChild(i).gameObject;
                array.Add(obj);
            }
        }

        //添加测量工具
        for (int i = 0; i < FindUIObject.divScaleRect.childCount; i++)
        {
            GameObject obj = FindUIObject.divScaleRect.GetChild(i).gameObject;
            array.Add(obj);
        }

        foreach (GameObject item in array)
        {
            GameObject.DestroyImmediate(item);
        }
    }

    /// <summary>
    /// 设置所有面板UI的显示状态
    /// </summary>
    /// <param name="isShow"></param>
    static void SetAllPlaneUI(bool isShow)
    {
        // Every child of DivPlaneRect is assumed to carry a UIPlane.
        for (int i = 0; i < FindUIObject.DivPlaneRect.childCount; i++)
        {
            UIPlane uiPlane = FindUIObject.DivPlaneRect.GetChild(i).GetComponent<UIPlane>();
            uiPlane.ShowHideHump(isShow);
        }
    }


    /// <summary>
    /// 获取所有点的最小坐标
    /// </summary>
    /// <returns></returns>
    public static Vector2 GetAllPointMinPos()
    {
        // Seeded with MaxValue, so the first point replaces both axes; with no points the seed is
        // returned. The x and y minima can come from different points.
        Vector2 minPos = new Vector2(float.MaxValue, float.MaxValue);
        for (int i = 0; i < FindUIObject.DivPointRect.childCount; i++)
        {
            Transform trans = FindUIObject.DivPointRect.GetChild(i);
            if (minPos.x > trans.position.x)
            {
                minPos = new Vector2(trans.position.x, minPos.y);
            }

            if (minPos.y > trans.position.y)
            {
                minPos = new Vector2(minPos.x, trans.position.y);
            }
        }
        return minPos;
    }

    /// <summary>
    /// 获取所有点的最大坐标
    /// </summary>
    /// <returns></returns>
    public static Vector2 GetAllPointMaxPos()
    {
        // Same as GetAllPointMinPos but for the maxima, seeded with MinValue.
        Vector2 maxPos = new Vector2(float.MinValue, float.MinValue);
        for (int i = 0; i < FindUIObject.DivPointRect.childCount; i++)
        {
            Transform trans = FindUIObject.DivPointRect.GetChild(i);
            if (maxPos.x < trans.position.x)
            {
                maxPos = new Vector2(trans.position.x, maxPos.y);
            }

            if (maxPos.y < trans.position.y)
            {
                maxPos = new Vector2(maxPos.x, trans.position.y);
            }
        }
        return maxPos;
    }

    /// <summary>
    /// 展示所有房型户型绘制中心
    /// </summary>
    public static void Focus2DDrawCenter()
    {
        Vector3 center = Vector3.zero;

        int childCount = FindUIObject.DivPointRect.childCount;
        // With no points the view is left unchanged and no division by zero happens.
        if (childCount > 0)
        {
            for (int i = 0; i < childCount; i++)
            {
                Transform trans = FindUIObject.DivPointRect.GetChild(i);
                center += trans.position;
            }

            center /= childCount;
            // The offset from screen center plus 20: a centroid of (980,560) on 1920x1080 gives
            // (40,40), so screenNode shifts by (-40,-40).
            center = new Vector3(center.x - Screen.width * 0.5f + 20, center.y - Screen.height * 0.5f + 20);

            FindUIObject.screenNode.position = new Vector3(FindUIObject.screenNode.position.x - center.x, FindUIObject.screenNode.position.y - center.y, FindUIObject.screenNode.position.z);
            Vector2 pos = FindUIObject.screenNode.position;
            // The parent pivot is moved onto that spot while screenNode keeps its new position, so
            // later zooms scale around it.
            FindUIObject.screenNodeParent.anchoredPosition = new Vector2(center.x, center.y);
            FindUIObject.screenNode.position = pos;
        }
    }

    /// <summary>
    /// 展示并缩放适应所有点
    /// </summary>
    public static void FocusScale2DDrawHallCenter()
    {
        //中心
        Vector2 minPos = DivideManage.PointToLinePoint(GetAllPointMinPos());
        Vector2 maxPos = DivideManage.PointToLinePoint(GetAllPointMaxPos());
        float xDis = Mathf.Abs(maxPos.x - minPos.x);
        float yDis = Mathf.Abs(maxPos.y - minPos.y);

        //每格的长度
        float gridLength = Screen.width / xDis;
        // Screen pixels per unit on each axis; the smaller one makes both extents fit. E.g. xDis
        // 800 and yDis 300 on 1920x1080 give 2.4 and 3.6, so 2.4 is chosen.
        float gridLength1 = Screen.height / yDis;

        //确定每格的长度
        float gridLength2 = gridLength > gridLength1 ? gridLength1 : gridLength;
        //缩放
        if (gridLength2 > 1)
        {
            // Leaves a margin: 2.4 becomes 1.9, while 0.8 takes the smaller step to 0.7. With one
            // point both extents are 0, the lengths are infinite, and ScaleCanvas clamps the
            // result to 3.
            gridLength2 -= 0.5f;
        }
        else
        {
            gridLength2 -= 0.1f;
        }

        // The view is reset to factor 1 before centering, then the fit factor is applied and
        // clamped by ScaleCanvas.
        ScaleCanvas(1);
        Focus2DDrawCenter();
        ScaleCanvas(gridLength2);
    }

}
