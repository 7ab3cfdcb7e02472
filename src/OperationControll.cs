/*
 * Reads mouse and keyboard input each frame, but only while FindUIObject.drawLineType is
 * CreateStyle, to zoom and pan a grid canvas and to run shortcut keys for scale lines, undo, redo,
 * delete and copy. The static helpers share state through the static scaleVaule and the static
 * fields of FindUIObject and PointLineManage. ScaleCanvas clamps the zoom and applies it, and
 * ClearCanvas destroys the drawn UI children before each undo or redo. Other helpers compute point
 * bounds, focus the view, store desk positions and renumber guest tables. After undo, redo and
 * delete, IsNoneLineAndElement decides whether show2DRatoBut can be clicked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using FenvoVan;

public class OperationControll : MonoBehaviour {
    /// <summary>
    /// Shared zoom factor. The wheel adds its raw axis delta to it, ScaleCanvas writes back the
    /// rounded and clamped result (0.3 to 3), and InitGridBack resets it to 1.
    /// </summary>
    [HideInInspector]public static float scaleVaule = 1;//放大缩小比例
    /// <summary>
    /// Multiplier that turns the Mouse X/Y axis values into a screenNode offset while panning.
    /// </summary>
    private float speed = 20;
    private float hpos;
    /// <summary>
    /// Running screenNode x and y during a pan, taken from its position when the button is first
    /// pressed.
    /// </summary>
    private float vpos;//背景网格移动
    public Texture2D moveTexture;//移动指针
    private Vector3 screenPos = Vector3.zero;//屏幕坐标
    /// <summary>
    /// Captured on the first tick of a scroll gesture: dir is the unit direction from vectors[1] to
    /// vectors[0]. perDis is that segment's length in scale-line units, and it is set only when dir
    /// is horizontal or vertical. Otherwise it keeps its previous value.
    /// </summary>
    private Vector2 dir = Vector2.zero;
    private float perDis;
    /// <summary>
    /// vectors[0] in scale-line coordinates, captured when a pan starts so the pending line start
    /// can be re-projected on every frame.
    /// </summary>
    private Vector2 startPos;//开始线所在场景位置
    /// <summary>
    /// isScrollWheel stays true while the wheel keeps moving, and isMiddle stays true while the
    /// middle or right button is held.
    /// </summary>
    private bool isScrollWheel,isMiddle = false;
    void Start () {

    }
	
	// Update is called once per frame
	void Update () {
        if (FindUIObject.drawLineType != DrawLineUtility.DrawLineType.CreateStyle) {
            return;
        }
        OnScrollWheelControll();//鼠标滚轮操作
        OnMoveMeshBackGround();//移动网格背景
        // M and N act only when the hovered object carries a UILine and is not the UI root itself.
        if (Input.GetKeyDown(KeyCode.M) && PointLineManage.colliderObj != null && PointLineManage.colliderObj!= FindUIObject.uiRoot.gameObject) {
            if (PointLineManage.colliderObj.GetComponent<UILine>()) {
                UILine line = PointLineManage.colliderObj.GetComponent<UILine>();
                if (line)
                {
                    line.ShowHideScaleLine();
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.N) && PointLineManage.colliderObj != null && PointLineManage.colliderObj != FindUIObject.uiRoot.gameObject)
        {
            if (PointLineManage.colliderObj.GetComponent<UILine>())
            {
                UILine line = PointLineManage.colliderObj.GetComponent<UILine>();
                if (line)
                {
                    line.ShowHideScaleLine1();
                }
            }

        }
        //撤销操作
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Z)) {
            Undo();
        }
        //恢复操作
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Y))
        {
            Redo();
        }
        //删除线，标注，几何图形
        if (Input.GetKeyDown(KeyCode.Delete)) {
            OnDeleteObj();
        }
        //ctrl+C 复制
        if (Input.GetKey(KeyCode.LeftControl)&&Input.GetKeyDown(KeyCode.C)) {
            OnCopyObj();
        }
    }
    //键盘操作复制
    public static void OnCopyObj() {
        // Copy is ignored while the PointLine or CopyMeasuring brush is active. A TStage element
        // copies its parent UIThingElement instead of itself.
        if (PointLineManage.brushType == PointLineManage.BrushType.PointLine || PointLineManage.brushType == PointLineManage.BrushType.CopyMeasuring )return;
        if (ScalePointManage.target != null) {
            UIThingElement element = ScalePointManage.target.GetComponent<UIThingElement>();
            if(element) {
                if (element.elementType != UIThingElement.ElementType.TStage) {
                    element.CopyElement();
                } else {
                    UIThingElement parentElement = element.transform.parent.GetComponent<UIThingElement>();
                    parentElement.CopyElement();
                }
            }
        }

    }
    //键盘操作删除
    public static void OnDeleteObj() {
        // The hovered line or plane takes priority over the selected element: the selection is
        // only considered when nothing other than the UI root is hovered.
        if (PointLineManage.brushType == PointLineManage.BrushType.PointLine || PointLineManage.brushType == PointLineManage.BrushType.CopyMeasuring) return;
        if (PointLineManage.colliderObj != null&& PointLineManage.colliderObj!= FindUIObject.uiRoot.gameObject) {
            if (PointLineManage.colliderObj.GetComponent<UILine>()) {
                UILine line = PointLineManage.colliderObj.GetComponent<UILine>();
                CloseRegionManager.Instance.hallLayout.RemoveLine(line.Crline, true);
            } else if (PointLineManage.colliderObj.GetComponent<UIPlane>()) {
                UIPlane plane= PointLineManage.colliderObj.GetComponent<UIPlane>();
                CloseRegionManager.Instance.hallLayout.RemoveRegion(plane.cregion, true);
            }
        }else if (ScalePointManage.target != null) {
            UIThingElement element = ScalePointManage.target.GetComponent<UIThingElement>();
            if (element) {
                if (element.elementType != UIThingElement.ElementType.TStage) {
                    // Main and guest tables go through DeleteWorkingTable and every other thing
                    // goes through DeleteThing. In both cases the UI object is then destroyed.
                    if (element.CrThing.type == CRThingType.MainTable || element.CrThing.type == CRThingType.GuestTable) {
                        CloseRegionManager.Instance.hallLayout.DeleteWorkingTable(element.CrThing,true);
                    }
                    else
                    {
                        //如果为门需要先删除门的约束
                        if (element.CrThing.isDoor())
                        {
                            element.RemoveDoorContainLine();
                        }
                        CloseRegionManager.Instance.hallLayout.DeleteThing(element.CrThing, true);
                    }
                    element.DestoryThing();
                } else {
                    // A TStage child makes no hallLayout call. Only its parent's UI object is
                    // destroyed.
                    UIThingElement parentElement = element.transform.parent.GetComponent<UIThingElement>();
                    parentElement.DestoryThing();
                }
                FindUIObject.thingEditorPanle.HidePanel();
            }
        }
        // The attribute panel is hidden on every call, even when nothing was deleted.
        FindUIObject.show2DProperty.HideAtrribute();
        if (IsNoneLineAndElement()) {
            FindUIObject.topPanelManage.controllFuction.show2DRatoBut.interactable = true;
        }
    }
    //撤销操作执行函数
    public static void Undo()
    {
        if (CRUndoManager.Instance.canUndo)
        {
            // The drawn UI children are destroyed immediately before CRUndoManager.Undo runs. The
            // line-repeat flag is then reset.
            ClearCanvas();
            CRUndoManager.Instance.Undo();
            PointLineManage.isRepeatLine = false;
        }
        else
        {
            FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("无法撤销");
        }
        // The button state is recomputed on every call, including when nothing could be undone.
        if (IsNoneLineAndElement())
        {
            FindUIObject.topPanelManage.controllFuction.show2DRatoBut.interactable = true;
        }
        else
        {
            FindUIObject.topPanelManage.controllFuction.show2DRatoBut.interactable = false;
        }
    }
    //恢复操作执行函数
    public static void Redo() {
        if (CRUndoManager.Instance.canRedo)
        {
            // This follows the same order as Undo: the canvas is cleared, then Redo runs, then
            // isRepeatLine is reset.
            ClearCanvas();
            CRUndoManager.Instance.Redo();
            PointLineManage.isRepeatLine = false;
        }
        else
        {
            FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("无法恢复");
        }

        if (IsNoneLineAndElement())
        {
            FindUIObject.topPanelManage.controllFuction.show2DRatoBut.interactable = true;
        }
        else
        {
            FindUIObject.topPanelManage.controllFuction.show2DRatoBut.interactable = false;
        }
    }
    //是否存在线或标注的判断
    public static bool IsNoneLineAndElement() {
        // Returns true only when lineAreaRect has no children and every thingElement child carries
        // ScalePointManage or UIMeasuring. For example, children [scale handle, measuring tool,
        // desk] give false because of the desk.
        bool isExistElement = false;
        for (int i = 0; i < FindUIObject.thingElement.childCount; i++)
        {
            GameObject obj = FindUIObject.thingElement.GetChild(i).gameObject;
            if (!obj.GetComponent<ScalePointManage>() && !obj.GetComponent<UIMeasuring>())
            {
                isExistElement = true;
            }
        }
        if (FindUIObject.lineAreaRect.childCount<=0 && !isExistElement)
        {
            return true;
        }
        return false;
    }
    //网格背景清零
    public static void InitGridBack() {
        // Returns the view to scale 1 with both nodes centred, all line widths set to 1 and the
        // zoom label showing "100".
        FindUIObject.screenNodeParent.localScale = Vector3.one;
        FindUIObject.screenNodeParent.anchoredPosition = Vector2.zero;
        FindUIObject.screenNode.anchoredPosition = Vector2.zero;
        DrawLineMesh meshLine = FindUIObject.screenNode.GetComponent<DrawLineMesh>();
        meshLine.Setting.meshWidth = 1;
        PointLineManage.scaleLine.SetScaleLineWidth(1);
        FindUIObject.uIMeasuring.SetLineWidth(1);
        FindUIObject.drawClassicManage.SetShowLable(100.ToString());
        scaleVaule = 1;
    }
    //屏幕大小改变时获取放大或缩小的标识
    bool IsEnlarge(Vector2 op1, Vector2 op2, Vector2 lp1, Vector2 lp2) {
        // Compares the Euclidean distance of the old pair with that of the new pair. The method
        // returns true only when the new pair is farther apart, so equal distances give false.
        float oldLableDis = Mathf.Sqrt((op1.x - op2.x) * (op1.x - op2.x) + (op1.y - op2.y) * (op1.y - op2.y));
        float newLableDis = Mathf.Sqrt((lp1.x - lp2.x) * (lp1.x - lp2.x) + (lp1.y - lp2.y) * (lp1.y - lp2.y));
        if (oldLableDis < newLableDis) { return true; } return false;
    }
    //鼠标滚轮操作
    public void OnScrollWheelControll() {
        // Zooming happens only while CheckIsDrawLine accepts the pointer. For example, scaleVaule
        // 1.0 plus an axis delta of 0.1 gives 1.1 before ScaleCanvas rounds and clamps it.
        if (Input.GetAxis("Mouse ScrollWheel") != 0) {
            if (PointLineManage.CheckIsDrawLine(Input.mousePosition, false, false)) {
                scaleVaule += Input.GetAxis("Mouse ScrollWheel");
                // On the first tick, the parent's pivot is moved under the cursor and screenNode's
                // world position is restored, so the content does not jump and the zoom centres on
                // the mouse. For example, a mouse at (1200,600) on a 1920x1080 screen gives
                // anchoredPosition (240,60).
                if (!isScrollWheel) {
                    isScrollWheel = true;
                    screenPos = FindUIObject.screenNode.position;
                    FindUIObject.screenNodeParent.anchoredPosition = new Vector2(Input.mousePosition.x - Screen.width * 0.5f, Input.mousePosition.y - Screen.height * 0.5f);
                    FindUIObject.screenNode.position = screenPos;
                    PointLineManage.vectors[1] = PointLineManage.GetDeshedLineExtendDir(PointLineManage.vectors[0], PointLineManage.vectors[1]);
                    dir = (PointLineManage.vectors[0] - PointLineManage.vectors[1]).normalized;
                    // A near-zero cross product with Vector2.right means dir is horizontal, so the
                    // x difference is used. The Vector2.up test picks the y difference for a
                    // vertical dir.
                    if (Vector3.Cross(Vector2.right, dir).sqrMagnitude <= 0.001f)
                    {
                        perDis = Mathf.Abs(PointLineManage.PointToScaleLine(PointLineManage.vectors[0]).x - PointLineManage.PointToScaleLine(PointLineManage.vectors[1]).x);
                    }
                    if (Vector3.Cross(Vector2.up, dir).sqrMagnitude <= 0.001f)
                    {
                        perDis = Mathf.Abs(PointLineManage.PointToScaleLine(PointLineManage.vectors[0]).y - PointLineManage.PointToScaleLine(PointLineManage.vectors[1]).y);
                    }
                }
                ScaleCanvas(scaleVaule);
                // After scaling, the preview segment is rebuilt with the same scale-line length.
                // Without a current point, vectors[0] is placed at perDis along dir from
                // vectors[1]. Otherwise vectors[0] follows currPoint and vectors[1] is placed back
                // along dir.
                if (PointLineManage.currPoint == null)
                {
                    Vector2 p = PointLineManage.PointToScaleLine(PointLineManage.vectors[1]) + dir *  perDis;
                    PointLineManage.vectors[0] = PointLineManage.LinePointToPoint(p);
                }
                else
                {
                    PointLineManage.vectors[0] = PointLineManage.currPoint.transform.position;
                    PointLineManage.vectors[1] = PointLineManage.LinePointToPoint(PointLineManage.PointToScaleLine(PointLineManage.vectors[0]) - dir * perDis);
                }
                // While a line's first click is pending, the scale line width is counter-scaled by
                // 1/scaleVaule.
                if (PointLineManage.ClickCount == 1) {
                    PointLineManage.scaleLine.SetScaleLineWidth( 1f / scaleVaule);
                }
            }
        }
        else{
            // A frame with no wheel input ends the gesture, so the next scroll picks a new pivot
            // under the cursor.
            isScrollWheel = false;
            UILableChange.IsChange = false;
        }
    }
    //放大缩小网格背景
    public static void ScaleCanvas(float value)
    {
        // Rounds to one decimal through a string round trip, so 1.14 becomes "1.1" and then 1.1.
        // The value is clamped to 0.3–3, and widths are set to 1/value so strokes keep a similar
        // on-screen thickness. For example, zoom 2 gives width 0.5.
        value = float.Parse(value.ToString("f1"));
        DrawLineMesh meshLine = FindUIObject.screenNode.GetComponent<DrawLineMesh>();
        if (value < 1)
        {
            if (value < 0.3f) value = 0.3f;
            FindUIObject.screenNodeParent.localScale = new Vector3(value, value, 1);
            meshLine.Setting.meshWidth = 1f / value;
            PointLineManage.scaleLine.SetScaleLineWidth(1f / value);
            FindUIObject.uIMeasuring.SetLineWidth(1f / value);

        }
        else if (value >= 1)
        {
            if (value > 3) value = 3;
            meshLine.Setting.meshWidth = 1f / value;
            PointLineManage.scaleLine.SetScaleLineWidth(1f / value);
            FindUIObject.uIMeasuring.SetLineWidth(1f / value);
            // Both branches apply the same values. They differ only in whether localScale is set
            // before or after the widths.
            FindUIObject.screenNodeParent.localScale = new Vector3(value, value, 1);
        }
        UpdataLineWidth();
        UILableChange.IsChange = true;
        // The label shows the clamped value as a percentage, so 1.5 becomes "150".
        FindUIObject.drawClassicManage.SetShowLable((value * 100).ToString());//百分比显示

        // Storing the clamped value stops the wheel from accumulating past the range. For example,
        // 3.0 plus 0.1 clamps back to 3.
        scaleVaule = value;
    }
    //设置相关联的位置的区域标志标签位置
    public static void SetStageAreaLablePos()
    {
        //设置大厅区域的标志位置
        for (int i = 0; i < FindUIObject.thingElement.childCount; i++)
        {
            // Only the first TStage element found under thingElement gets its plane label
            // repositioned.
            UIThingElement element = FindUIObject.thingElement.GetChild(i).GetComponent<UIThingElement>();
            if (element && element.elementType== UIThingElement.ElementType.TStage) {
                element.SetUIPlaneLablePos(element.CrThing);
                break;
            }
        }
    }
    //移动网格背景
    public void OnMoveMeshBackGround() {
        // Button 2 is the middle mouse button and button 1 is the right button. If the press
        // starts outside the drawing area, hpos, vpos and startPos keep their values from an
        // earlier pan.
        if (Input.GetMouseButton(2) || Input.GetMouseButton(1))//鼠标中键或右键按下
        {
            if (!isMiddle) {
                isMiddle = true;
                if (PointLineManage.CheckIsDrawLine(Input.mousePosition, false, false))
                {
                    Cursor.SetCursor(moveTexture, new Vector2(moveTexture.width * 0.5f, moveTexture.height * 0.5f), CursorMode.Auto);
                    hpos = FindUIObject.screenNode.position.x;
                    vpos = FindUIObject.screenNode.position.y;
                    startPos = PointLineManage.PointToScaleLine(PointLineManage.vectors[0]);
                }
            }
            // While a line's first click is pending, vectors[0] is re-projected from startPos on
            // every held frame, so the anchored start follows the panned canvas.
            if (PointLineManage.ClickCount == 1) {
                PointLineManage.vectors[0] = PointLineManage.LinePointToPoint(startPos);
            }
            if (PointLineManage.CheckIsDrawLine(Input.mousePosition, false, false))
            {
                // Each frame adds the axis value times 20. For example, a Mouse X of 0.5 moves the
                // canvas 10 units. The position is written only when the mouse actually moved.
                hpos += Input.GetAxis("Mouse X") * speed;
                vpos += Input.GetAxis("Mouse Y") * speed;

                if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0) {
                    FindUIObject.screenNode.position = new Vector3(hpos, vpos, 0);
                    if (PointLineManage.brushType == PointLineManage.BrushType.None) {
                        UpdataLineWidth();
                    }
                }
            }
        }
        else if (Input.GetMouseButtonUp(2) || Input.GetMouseButtonUp(1)) {//鼠标中键或右键松开
            // On release, the cursor is restored according to the brush. Other brush types leave
            // the move cursor in place.
            isMiddle = false;
            if (PointLineManage.brushType == PointLineManage.BrushType.None)
            {
                Cursor.SetCursor(null, new Vector2(moveTexture.width * 0.5f, moveTexture.height * 0.5f), CursorMode.Auto);
            }
            else if (PointLineManage.brushType== PointLineManage.BrushType.PointLine || PointLineManage.brushType == PointLineManage.BrushType.CopyMeasuring)
            {
                Cursor.SetCursor(PointLineManage.drawLineTexture, new Vector2(PointLineManage.drawLineTexture.width * 0.5f, PointLineManage.drawLineTexture.height * 0.5f), CursorMode.Auto);
            }
        }
    }
    //更新线宽
    private static void UpdataLineWidth() {
        for (int i = 0; i < FindUIObject.lineAreaRect.childCount; i++)
        {
            UILine line = FindUIObject.lineAreaRect.GetChild(i).GetComponent<UILine>();
            // Only lines that render a mesh rebuild their mesh data; other children are skipped.
            if (line && line.IsRenderMesh) {
                line.SetMeshData();
            }
        }
    }
    //清理整个画布
    public static void ClearCanvas() {
        // Children are collected into a list first and destroyed afterwards, because destroying
        // while indexing GetChild would shift the indices. DestroyImmediate makes the later
        // childCount read in IsNoneLineAndElement see the emptied containers in the same frame.
        // Children carrying ScalePointManage or UIMeasuring are kept.
        FindUIObject.scalePointManage.SetParentAndHide();
        FindUIObject.show2DProperty.HideAtrribute();
        ArrayList tempList = new ArrayList();
        for (int i = 0; i < FindUIObject.pointAreaRect.childCount; i++)
        {
            GameObject obj = FindUIObject.pointAreaRect.GetChild(i).gameObject;
            tempList.Add(obj);
        }

        for (int i = 0; i < FindUIObject.lineAreaRect.childCount; i++)
        {
            GameObject obj = FindUIObject.lineAreaRect.GetChild(i).gameObject;
            tempList.Add(obj);
        }

        for (int i = 0; i < FindUIObject.layoutScaleRect.childCount; i++)
        {
            GameObject obj = FindUIObject.layoutScaleRect.GetChild(i).gameObject;
            tempList.Add(obj);
        }

        for (int i = 0; i < FindUIObject.planeLableRect.childCount; i++)
        {
            GameObject obj = FindUIObject.planeLableRect.GetChild(i).gameObject;
            tempList.Add(obj);
        }

        for (int i = 0; i < FindUIObject.planeAreaRect.childCount; i++)
        {
            GameObject obj = FindUIObject.planeAreaRect.GetChild(i).gameObject;
            tempList.Add(obj);
        }

        for (int i = 0; i < FindUIObject.thingElement.childCount; i++)
        {
            GameObject obj = FindUIObject.thingElement.GetChild(i).gameObject;
            if (!obj.GetComponent<ScalePointManage>() && !obj.GetComponent<UIMeasuring>())
            {
                tempList.Add(obj);
            }
        }
        foreach (GameObject obj1 in tempList)
        {
            DestroyImmediate(obj1);
        }

        //重新显示出厅发布按钮标识
        if (IsNoneLineAndElement())
        {
            FindUIObject.topPanelManage.controllFuction.show2DRatoBut.interactable = true;
        }
    }
    //保存前创建了座位的台面
    public static void CreateTableByStage() {
        // SaveTableData runs only when at least one main or guest desk exists.
        if (IsExistTable()) {
            SaveTableData();
        }
    }
    //保存桌子位置数据
    public static void SaveTableData() {
        for (int i = 0; i < FindUIObject.thingElement.childCount; i++)
        {
            Transform child = FindUIObject.thingElement.GetChild(i);
            UIThingElement element = child.GetComponent<UIThingElement>();
            if (element) {
                if (element.elementType == UIThingElement.ElementType.GuestDesk ||
                    element.elementType == UIThingElement.ElementType.MainDesk) {
                    // Converts the desk's world position to line coordinates and scales it. For
                    // example, a vertex (12,5) with enlargeConversion 10 is stored as (120,50).
                    Vector2 vertex = PointLineManage.PointToLinePoint(child.position);
                    Vector2 vertex1 = new Vector2(vertex.x * PointLineManage.enlargeConversion, vertex.y * PointLineManage.enlargeConversion);
                    element.CrThing.position = vertex1;
                }
            }
        }
    }
    //判断是否存在大厅或散台(保存前操作）
    private static bool IsExistTable() {
        // Returns true at the first main or guest desk found.
        for (int i = 0; i < FindUIObject.thingElement.childCount; i++)
        {
            UIThingElement element = FindUIObject.thingElement.GetChild(i).GetComponent<UIThingElement>();
            if (element != null) {
                if (element.elementType == UIThingElement.ElementType.MainDesk ||
                    element.elementType == UIThingElement.ElementType.GuestDesk) {
                    return true;
                }
            }
        }
        return false;
    }

    //设置区域可用状态
    public static void SetExitPlaneAlpha(float a) {
        //大厅地图闭合区
        for (int i = 0; i < FindUIObject.planeAreaRect.childCount; i++)
        {
            // Applies the alpha to every child of planeAreaRect. Each child is expected to carry a
            // UIPlane.
            Transform child = FindUIObject.planeAreaRect.GetChild(i);
            UIPlane plane = child.GetComponent<UIPlane>();
            plane.SetAlpha(a);
        }
    }
    //获取所有点最小位置
    public static Vector2 GetAllPointMinPos() {
        // x and y are tracked independently, so the result is the bounding-box corner rather than
        // an actual point. With no points it stays at (MaxValue, MaxValue), and the max version
        // likewise stays at (MinValue, MinValue).
        Vector2 v = new Vector2(float.MaxValue, float.MaxValue);
        for (int i = 0; i < FindUIObject.pointAreaRect.childCount; i++)
        {
            Transform child = FindUIObject.pointAreaRect.GetChild(i);
            if (v.x > child.position.x) {
                v = new Vector2(child.position.x, v.y);
            }
            if (v.y > child.position.y) {
                v = new Vector2(v.x, child.position.y);
            }
        }
        return v;
    }
    //获取所有点最大位置
    public static Vector2 GetAllPointMaxPos() {
        Vector2 v = new Vector2(float.MinValue, float.MinValue);
        for (int i = 0; i < FindUIObject.pointAreaRect.childCount; i++)
        {
            Transform child = FindUIObject.pointAreaRect.GetChild(i);
            if (v.x < child.position.x) {
                v = new Vector2(child.position.x, v.y);
            }
            if (v.y < child.position.y) {
                v = new Vector2(v.x, child.position.y);
            }
        }
        return v;
    }
    //聚焦到绘图中心
    public static void Focus2DDrawCenter() {
        // Shifts screenNode so the point centroid lands 20 units left of and below the screen
        // centre. The parent is then re-anchored at that offset while screenNode's world position
        // is kept. For example, centroid (1100,700) on 1920x1080 gives an offset of (160,180).
        Vector3 drawCenterPos = Vector3.zero;
        int pointListCount = FindUIObject.pointAreaRect.childCount;
        if (pointListCount > 0) {
            for (int i = 0; i < pointListCount; i++)
            {
                Transform child = FindUIObject.pointAreaRect.GetChild(i);
                drawCenterPos += child.position;
            }
            drawCenterPos = drawCenterPos / (pointListCount);
            drawCenterPos = new Vector3(drawCenterPos.x - Screen.width * 0.5f + 20, drawCenterPos.y - Screen.height * 0.5f + 20);
            FindUIObject.screenNode.position = new Vector3(FindUIObject.screenNode.position.x - drawCenterPos.x, FindUIObject.screenNode.position.y - drawCenterPos.y, FindUIObject.screenNode.position.z);
            Vector2 v2 = FindUIObject.screenNode.position;
            FindUIObject.screenNodeParent.anchoredPosition = new Vector2(drawCenterPos.x, drawCenterPos.y);
            FindUIObject.screenNode.position = v2;
        }
    }
    //聚焦缩放到大厅绘图中心
    public static void FocusScale2DDrawHallCenter() {
        // The variable names are crossed: maxPosVertex holds the converted minimum. Because
        // Mathf.Abs is applied, the extents are the same either way.
        Vector2 maxPosVertex= PointLineManage.PointToLinePoint(GetAllPointMinPos());
        Vector2 minPosVertex= PointLineManage.PointToLinePoint(GetAllPointMaxPos());
        float wX = Mathf.Abs(minPosVertex.x - maxPosVertex.x);
        float hY = Mathf.Abs(minPosVertex.y - maxPosVertex.y);
        float scaleValueW = Screen.width / wX;
        float scaleValueH = Screen.height / hY;
        // Takes the smaller screen-to-extent ratio so both axes fit, then subtracts a margin. For
        // example, extents of 800x400 on 1920x1080 give ratios 2.4 and 2.7, so 2.4 minus 0.5 gives
        // 1.9.
        float scaleValue = scaleValueW > scaleValueH ? scaleValueH : scaleValueW;
        if (scaleValue > 1) {
            scaleValue -= 0.5f;
        } else {
            scaleValue -= 0.1f;
        }
        // The view is centred before scaling, and scaling is skipped when there are no points.
        Focus2DDrawCenter();
        int pointListCount = FindUIObject.pointAreaRect.childCount;
        if (pointListCount > 0){
            ScaleCanvas(scaleValue);
        }
    }
    //大厅桌号按编号顺序重新编号
    public static void SortBestTable() {
        List<CRThing> things = CloseRegionManager.Instance.hallLayout.tableWorkingList;
        if (things == null) {
            return;
        }
        // tableWorkingList is sorted in place by number, which changes its stored order.
        things.Sort((a, b) => {
            if (a.number > b.number) {
                return 1;
            }
            if (a.number < b.number) {
                return -1;
            }
            return 0;
        });
        int mainTableCount = 0;
        for (int i = 0; i < things.Count; i++)
        {
            CRThing thing = things[i];

            if (thing.type == CRThingType.MainTable)
            {
                mainTableCount++;
            }
            
        }
        // Main tables keep their numbers, while guest tables are renumbered consecutively after
        // the count of main tables, in their sorted order. For example, with 2 main tables, guests
        // numbered 4, 7 and 9 become 3, 4 and 5.
        for (int i = 0; i < things.Count; i++)
        {
            CRThing thing = things[i];
            if (thing.type == CRThingType.GuestTable)
            {
                mainTableCount++;
                thing.number = mainTableCount;
            }
        }
        for (int i = 0; i < FindUIObject.thingElement.childCount; i++)
        {
            UIThingElement element = FindUIObject.thingElement.GetChild(i).GetComponent<UIThingElement>();
            if (element && element.elementType== UIThingElement.ElementType.GuestDesk) {
                // Refreshes the "Text" child label of each GuestDesk from its updated number.
                Text txt = element.transform.Find("Text").GetComponent<Text>();
                txt.text = element.CrThing.number.ToString();
            }
        }
    }
}
