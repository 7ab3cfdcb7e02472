/*
 * Runs the interactive area-divide drawing mode. Each frame it raycasts the pointer to select
 * lines, points, planes or thing elements, and with the PointLine brush it turns clicks into
 * points and chained lines in CloseRegionManager's decorate layout. Drawing only edits that layout
 * model. The UIPoint, UILine and UIPlane children under FindUIObject's containers are built, moved
 * and destroyed by the handlers InitData registers for the layout's point, line, region and thing
 * events. Positions move between screen space, a "line point" space (relative to DivPointRect and
 * divided by its lossy scale) and model space (line points times enlargeConversion). Stroke state
 * lives in static fields shared by the static helpers and is reset by InitDrawState and
 * CancleDrawControll; the class also holds tiling and fit-to-region helpers for selected thing
 * elements.
 */
using FenvoVan;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using DG.Tweening;
using System.Linq;

public class DivideManage : MonoBehaviour
{
    /// <summary>
    /// Index 0 is the stroke's anchor and index 1 its current snapped end, both in screen space.
    /// DrawLineLimitDirection rewrites index 1 every frame, and MouseDrawLine copies index 1 into
    /// index 0 after committing a line so the next segment starts from the previous end.
    /// </summary>
    public static Vector2[] vectors = new Vector2[2];//0=>起始、1=>坐标点
    /// <summary>
    /// Loaded in InitData and kept static so static helpers such as CreatUIPlane can instantiate
    /// them; they stay null until InitData has run.
    /// </summary>
    private static GameObject linePrefab = null;
    private static GameObject pointPrefab = null;
    private static GameObject planePrefab = null;
    /// <summary>
    /// 0 means no anchor yet; 1 means an anchor is set and the preview line follows the cursor. The
    /// shown code only ever sets 0 or increments from 0 to 1.
    /// </summary>
    private static int clickCount = 0;
    /// <summary>
    /// Set by DrawLineLimitDirection when the drag direction runs along a line already attached to
    /// currPoint; while true, DrawPointAndLine and TouchDrawLine ignore clicks and touches.
    /// </summary>
    public static bool isRepeatLine = false;
    /// <summary>
    /// UIPoint the current stroke is chained from; null when the stroke has no model point yet or
    /// after the chain ends.
    /// </summary>
    public static UIPoint currPoint;
    /// <summary>
    /// 单击次数
    /// </summary>
    public static int ClickCount
    {
        get { return clickCount; }
    }

    /// <summary>
    /// Expressed in DivPointRect's unscaled units; screen comparisons multiply it by
    /// DivPointRect.lossyScale.x, so at scale 0.5 the snap distance is 9 screen pixels.
    /// </summary>
    private static float minPointSpacing = 18;//最小间距 18像素
    /// <summary>
    /// Width handed to new UILines and to the preview scale line.
    /// </summary>
    public static float PointWidth = 2;//点宽度
    /// <summary>
    /// Object last picked by CheckIsDrawLine; its highlight is undone by CancleSelectState when
    /// another object is picked or when InitDrawState runs.
    /// </summary>
    public static GameObject colliderObj = null;//碰撞器对象
    /// <summary>
    /// Created once in InitData under screenNode and reused as the rubber-band preview for the
    /// stroke.
    /// </summary>
    public static ScaleLine scaleLine;
    private Material material;

    #region 服装厂方面区域数据
    /// <summary>
    /// Factor from line-point space to model units. The two pairs are reciprocal (20 × 0.05 = 1 and
    /// 25 × 0.04 = 1), so enlarging and then narrowing returns the original value for either
    /// modelType.
    /// </summary>
    public static float enlargeConversion
    {
        get
        {
            if(modelType == 0)
            {
                return _enlargeConversion_w;
            }

            return _enlargeConversion_f;
        }
    }

    /// <summary>
    /// Inverse of enlargeConversion for the same modelType, used whenever model coordinates are
    /// placed back on screen.
    /// </summary>
    public static float narrowConversion
    {
        get
        {
            if(modelType == 0)
            {
                return _narrowConversion_w;
            }

            return _narrowConversion_f;
        }
    }

    //天花面板数据-----
    // value 值是 narrowConversion的 0.8倍
    // key   值是 enlargeConversion的 1.25倍
    // rate 是 0.8 / 1.25 == 0.64
    private static float _enlargeConversion_w = 20f;
    /// <summary>
    /// Pair used while modelType is 0; SetScaleRatio picks the pair before every layout event is
    /// handled.
    /// </summary>
    private static float _narrowConversion_w = 0.05f;

    /// <summary>
    /// Pair used while modelType is 1 (SkyBoard or Floor divide types).
    /// </summary>
    private static float _enlargeConversion_f = 25f;
    private static float _narrowConversion_f = 0.04f;

    //0 表示服装厂，1 表示天花面板
    private static int modelType = 0;
    #endregion

    /// <summary>
    /// Only PointLine lets left clicks create points and lines in ManageDrawPointAndLine;
    /// CancleDrawControll can drop it back to None.
    /// </summary>
    public static BrushType brushType = BrushType.None;//画笔类型

    public enum BrushType
    {
        None,
        PointLine,
        CopyMeasuring,
        China,
        Cut,
    }

    //两个方向同时有点
    public enum SameAxisTipLineType
    {
        None,
        XAxis,
        YAxis
    } 

    /// <summary>
    /// Set by CheckSameAxisLine during a stroke and read in LateUpdate: YAxis draws a vertical
    /// guide through the cursor x, XAxis a horizontal guide through the cursor y.
    /// </summary>
    SameAxisTipLineType sameAxisTipLine = SameAxisTipLineType.None;

    /// <summary>
    /// Copied into the static drawLineTexture by InitState so static methods can use its size to
    /// place the cursor hotspot.
    /// </summary>
    public Texture2D CursorTexture;

    public static Texture2D drawLineTexture;

    private void Start()
    {
        InitData();
    }

    /// <summary>
    /// Must run before the static drawing helpers are used, because it creates scaleLine and loads
    /// the prefabs they rely on. The four handlers are registered under the "DivideArea" key, and
    /// each handler returns early unless the draw line type is AreaDivide.
    /// </summary>
    public void InitData()
    {
        if (material == null)
        {
            // The material is created only on the first call; later calls keep the existing
            // instance.
            material = new Material(Shader.Find("Custom/DrawLine"));
        }
        // All prefabs come from the same 2D prefab directory; a wrong name leaves the static field
        // null.
        linePrefab = Resources.Load<GameObject>(DrawClassifManage.prefabeDirectory2DPath + "line");
        pointPrefab = Resources.Load<GameObject>(DrawClassifManage.prefabeDirectory2DPath + "Point");
        planePrefab = Resources.Load<GameObject>(DrawClassifManage.prefabeDirectory2DPath + "Plane");
        // The preview line is instantiated once and parented to screenNode, which is the space
        // PointToScaleLine converts into.
        scaleLine = Instantiate(Resources.Load<GameObject>(DrawClassifManage.prefabeDirectory2DPath + "ScaleLine")).GetComponent<ScaleLine>();
        scaleLine.transform.SetParent(FindUIObject.screenNode);
        scaleLine.InitData();
        InitState();
        // From here on, every point, line, region or thing change in decorateLayout calls back
        // into PointEvent, LineEvent, PlaneEvent or ThingEvent, including changes started by
        // DrawPointAndLine and MouseDrawLine.
        FenvoVan.CloseRegionManager.Instance.decorateLayout.RegisterLineEvent(new CloseRegionBase.CRLineEventHandler(LineEvent), "DivideArea");
        FenvoVan.CloseRegionManager.Instance.decorateLayout.RegisterPointEvent(new CloseRegionBase.CRPointEventHandler(PointEvent), "DivideArea");
        FenvoVan.CloseRegionManager.Instance.decorateLayout.RegisterRegionEvent(new CloseRegionBase.CRRegionEventHandler(PlaneEvent), "DivideArea");
        FenvoVan.CloseRegionManager.Instance.decorateLayout.RegisterThingEvent(new CloseRegionDecorate.CRThingEventHandler(ThingEvent), "DivideArea");
    }

    /// <summary>
    /// Passed to UIPoint.SetID in CreateUIPoint to choose whether new points show their number.
    /// </summary>
    public bool isShowPointText = false;

    /// <summary>
    /// 初始化绘画状态
    /// </summary>
    public void InitState()
    {
        // Has to be assigned before InitDrawState, which reads drawLineTexture's size for the
        // hotspot.
        drawLineTexture = CursorTexture;
        scaleLine.gameObject.SetActive(false);
        InitDrawState();
        // InitDrawState has just set the drawing cursor; this call replaces it with the system
        // cursor, so after InitState the default cursor is shown.
        Cursor.SetCursor(null, new Vector2(drawLineTexture.width * 0.5f, drawLineTexture.height * 0.5f), CursorMode.Auto);
    }

    /// <summary>
    /// Static counterpart of InitState that also hides the screen guide line; it relies on
    /// scaleLine and drawLineTexture already being set by InitData and InitState.
    /// </summary>
    public static void SetNotDrawLineState()
    {
        scaleLine.gameObject.SetActive(false);
        FindUIObject.screenShowLine.gameObject.SetActive(false);
        InitDrawState();
        Cursor.SetCursor(null, new Vector2(drawLineTexture.width * 0.5f, drawLineTexture.height * 0.5f), CursorMode.Auto);
    }

    /// <summary>
    /// Clears the stroke and the current selection. The property panel is hidden only when
    /// something was selected, and the cursor ends as drawLineTexture with its hotspot at the
    /// texture centre (a 32×32 texture gives 16,16).
    /// </summary>
    public static void InitDrawState()
    {
        clickCount = 0;
        currPoint = null;
        // Zeroing both entries keeps the preview and guide code from reading a stale anchor on the
        // next stroke.
        vectors[0] = vectors[1] = Vector2.zero;
        isRepeatLine = false;
        if (colliderObj != null)
        {
            CancleSelectState(colliderObj);
            if (FindUIObject.propertyManage != null)
            {
                FindUIObject.propertyManage.Hide();
            }
        }
        colliderObj = null;
        Cursor.SetCursor(drawLineTexture, new Vector2(drawLineTexture.width * 0.5f, drawLineTexture.height * 0.5f), CursorMode.Auto);
    }

    private void Update()
    {
        // Input is handled only while no preview operation is running and the scene is in the
        // AreaDivide state.
        if (!PreviewHotelPlane.isOperating && FindUIObject.scenenState == ControllFuction.ScenenState.AreaDivide)
        {
            ManageDrawPointAndLine();
        }
    }

    private void OnDestroy()
    {
        // Resets the stroke and cursor before the handlers are unregistered.
        InitState();
        FenvoVan.CloseRegionManager.Instance.decorateLayout.UnregisterLineEvent(new CloseRegionBase.CRLineEventHandler(LineEvent), "UI");
        FenvoVan.CloseRegionManager.Instance.decorateLayout.UnregisterPointEvent(new CloseRegionBase.CRPointEventHandler(PointEvent), "UI");
        FenvoVan.CloseRegionManager.Instance.decorateLayout.UnregisterRegionEvent(new CloseRegionBase.CRRegionEventHandler(PlaneEvent), "UI");
        FenvoVan.CloseRegionManager.Instance.decorateLayout.UnregisterThingEvent(new CloseRegionDecorate.CRThingEventHandler(ThingEvent), "DivideArea");
    }

    /// <summary>
    /// 检查射线是否碰撞到LineCollider
    /// </summary>
    public static bool CheckIsDrawLine(Vector2 screenPos, bool isChange = true, bool isCtrl = false)
    {
        // A synthetic pointer event at screenPos is raycast against every UI raycaster, and only
        // the topmost hit (results[0]) is used. It returns true for a UIRayCastCollider or a
        // ThingElement on the hit or its parent, otherwise false. With isChange false it only
        // tests and leaves selection untouched.
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = screenPos;
        eventData.pressPosition = screenPos;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);
        if (results != null && results.Count > 0)
        {
            // UIRayCastCollider marks pickable drawing objects (lines, points, planes), which
            // CancleSelectState later recognises by their UIPlane, UILine or UIPoint component.
            if (results[0].gameObject.GetComponent<UIRayCastCollider>())
            {

                if (isChange)
                {
                    // The old highlight is reset only when a different object is hit, so clicking
                    // the selected object again keeps its state.
                    if (colliderObj != results[0].gameObject)
                    {
                        CancleSelectState(colliderObj);

                    }
                    colliderObj = results[0].gameObject;
                    // Picking a drawing object ends any thing-element selection: scale handles,
                    // editor panel and the multi-select list are all cleared.
                    ScalePointManage.target = null;
                    FindUIObject.thingEditorPanle.HidePanel();
                    ThingElement.ClearTableList();

                }
                return true;
            }
            else if (results[0].gameObject.GetComponent<ThingElement>() || results[0].gameObject.transform.parent.GetComponent<ThingElement>())
            {
                // A thing element was hit, so any drawing-object selection is dropped. With Ctrl
                // the element joins the multi-select list; otherwise the list is cleared and
                // single selection is left to the element itself.
                if (isChange)
                {
                    CancleSelectState(colliderObj);
                    colliderObj = null;
                    if (isCtrl)
                    {
                        ThingElement element = results[0].gameObject.GetComponent<ThingElement>();
                        if (element)
                        {
                            // When Ctrl-clicking the first extra element, the element that
                            // currently owns the scale handles is added first, so a Ctrl-click
                            // after a single selection yields a list of two.
                            if (ThingElement.selectList.Count == 0 && ScalePointManage.target != null && ScalePointManage.target != element.gameObject)
                            {
                                ThingElement p = ScalePointManage.target.GetComponent<ThingElement>();
                                ThingElement.AddMultiSelectTable(p);
                            }
                            ThingElement.AddMultiSelectTable(element);
                        }

                    }
                    else
                    {
                        // A plain click on a thing element starts a fresh selection by emptying
                        // the multi-select list.
                        ThingElement.ClearTableList();
                    }
                }
                return true;
            }
            else if (!results[0].gameObject.GetComponent<ThingEditorPanle>())
            {
                // Clicking anything that is neither the editor panel nor its direct child hides
                // the panel; the method still returns false here.
                if (!results[0].gameObject.transform.parent.GetComponent<ThingEditorPanle>())
                {
                    FindUIObject.thingEditorPanle.HidePanel();
                }
            }
        }
        return false;
    }

    public static void CancleSelectState(GameObject colliderObj)
    {
        // A null argument does nothing. Planes drop their raised highlight, points go back to
        // normal colour, and lines get a colour chosen from isMoveable and wallType.
        if (colliderObj != null)
        {
            if (colliderObj.GetComponent<UIPlane>())
            {
                UIPlane uiPlane = colliderObj.GetComponent<UIPlane>();
                uiPlane.SetHeight(false);
            }
            else if (colliderObj.GetComponent<UILine>())
            {
                UILine uiLine = colliderObj.GetComponent<UILine>();
                // Lines without a model line keep whatever colour they have.
                if (uiLine.Crline != null)
                {
                    if (!uiLine.Crline.isMoveable)
                    {

                        // wallType 0, 1 and 2 map to normal, hidden and not-shown wall colours;
                        // other values leave the colour unchanged.
                        if (uiLine.Crline.wallType == 0)
                        {
                            uiLine.SetColor(uiLine.normalColor, uiLine.bNormalColor);
                        }
                        else if (uiLine.Crline.wallType == 1)
                        {
                            uiLine.SetColor(uiLine.hideWallColor, uiLine.bHideColor);
                        }
                        else if (uiLine.Crline.wallType == 2)
                        {
                            uiLine.SetColor(uiLine.noShowWallColor, uiLine.bNoShowColor);
                        }
                    }
                    else
                    {
                        // Movable lines use the divide colours that LineEvent's Finish case
                        // assigns, not the wall colours.
                        uiLine.SetColor(uiLine.skyDivideColor, uiLine.bskyDivideColor);
                    }
                }
            }
            else if (colliderObj.GetComponent<UIPoint>())
            {
                UIPoint uiPoint = colliderObj.GetComponent<UIPoint>();
                uiPoint.SetColor(uiPoint.normalColor);
            }
        }
    }

    /// <summary>
    /// 处理画线和点
    /// </summary>
    private void ManageDrawPointAndLine()
    {
        if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide)
        {
            // Holding LeftControl passes isCtrl so thing elements are added to the multi-select
            // list rather than replacing it.
            if (Input.GetKey(KeyCode.LeftControl))
            {
                if (Input.GetMouseButtonDown(0) && !CheckIsDrawLine(Input.mousePosition, true, true))
                {
                    return;
                }
            }
            else
            {
                if (Input.GetMouseButtonDown(0) && !CheckIsDrawLine(Input.mousePosition))
                {
                    return;//射线有没碰撞到 检测是否射到了碰撞器
                }
            }
            // The hit test above runs first, so a left click that hits nothing pickable ends the
            // frame before a point can be placed.
            if (brushType == BrushType.PointLine)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    DrawPointAndLine();
                }
                else if (Input.GetMouseButtonUp(1))
                {
                    CancleDrawControll();
                }
            }
            // Runs every frame, even without a click, so the preview and axis guides follow the
            // cursor once an anchor exists.
            DrawLineLimitDirection();
        }
    }

    /// <summary>
    /// Copies every selected UIThingElement three times to the right, each copy shifted by the
    /// selection's horizontal span plus 1.5 units. leftPos ends at the right edge of the element
    /// with the largest x and rightPos at the left edge of the one with the smallest x. For
    /// elements at x=0 and x=10, each 4 wide and unrotated, the span is 12-(-2)=14 and the copies
    /// land at +15.5, +31 and +46.5.
    /// </summary>
    private void TilingObjectWithXAxis()
    {
        if (UIThingElement.seleTableList.Count <= 0)
        {
            return;
        }
        // Starting from the float extremes lets the first element always win both comparisons, so
        // minRect and maxRect are set whenever the list is not empty.
        Vector3 leftPos = new Vector3(float.MinValue, float.MinValue);
        Vector3 rightPos = new Vector3(float.MaxValue, float.MaxValue);
        RectTransform minRect = null;
        RectTransform maxRect = null;
        for (int i = 0; i < UIThingElement.seleTableList.Count; i++)
        {
            RectTransform rect = UIThingElement.seleTableList[i].transform as RectTransform;
            // Half-diagonal of the rect in world space; its dot with the world x axis gives the
            // half width used to find the element's edges, which also accounts for rotation.
            Vector3 dir = rect.right * rect.rect.width * 0.5f + rect.up * rect.rect.height * 0.5f;
            float halfWidth = Vector3.Dot(dir, Vector3.right);
            Vector3 leftPos1 = rect.position + rect.right * halfWidth;
            // Both sides add the same offset, so this reduces to keeping the element whose
            // position x is larger; maxRect ends as the rightmost element.
            if ((leftPos + rect.right * halfWidth).x < leftPos1.x)
            {
                leftPos = rect.position;
                maxRect = rect;
            }
            Vector3 rightPos1 = rect.position - rect.right * halfWidth;

            // Likewise reduces to keeping the element whose position x is smaller, so minRect ends
            // as the leftmost element.
            if ((rightPos - rect.right * halfWidth).x > rightPos1.x)
            {
                rightPos = rect.position;
                minRect = rect;
            }
        }
        // The stored centre positions are pushed out to the outer edges of the extreme elements so
        // the span covers their full width.
        Vector3 dir2 = minRect.right * minRect.rect.width * 0.5f + minRect.up * minRect.rect.height * 0.5f;
        float halfWidth2 = Vector3.Dot(dir2, Vector3.right);
        rightPos += -minRect.right * halfWidth2;

        Vector3 dir3 = maxRect.right * maxRect.rect.width * 0.5f + maxRect.up * maxRect.rect.height * 0.5f;
        float halfWidth3 = Vector3.Dot(dir3, Vector3.right);
        leftPos += maxRect.right * halfWidth3;

        // Width of the whole selection in world units; adding weight leaves a 1.5 unit gap between
        // rows of copies.
        float dist = Mathf.Abs(leftPos.x - rightPos.x);
        int row = 3;
        float weight = 1.5f;
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < UIThingElement.seleTableList.Count; j++)
            {
                GameObject seleObj = UIThingElement.seleTableList[j].gameObject;
                bool isEqualObj = false;
                // The scale handles are moved off the source element before Instantiate so the
                // clone does not copy them, then put back under the source afterwards.
                if (FindUIObject.scalePointManage.transform.parent == seleObj.transform)
                {
                    FindUIObject.scalePointManage.transform.SetParent(FindUIObject.thingElementRect);
                    isEqualObj = true;
                }
                GameObject go = Instantiate(seleObj);
                if (isEqualObj)
                {
                    FindUIObject.scalePointManage.transform.SetParent(seleObj.transform);
                }
                go.name = "Copy_" + seleObj.name;
                go.transform.SetParent(FindUIObject.thingElementRect);
                // The copy first gets the source's local position in the same container; the world
                // offset for copy row i is added after that.
                go.transform.localPosition = seleObj.transform.localPosition;
                // Row i is shifted by (i+1) × (dist + weight), so the copies are spaced evenly
                // away from the originals.
                go.transform.position += new Vector3(dist + weight, 0, 0) * (i + 1);
                UIThingElement ele = go.GetComponent<UIThingElement>();
                if (ele)
                {
                    ele.InitSelectColor();
                    ele.AddThingAnchorData();
                }
            }
        }

    }
    /// <summary>
    /// Vertical counterpart of TilingObjectWithXAxis: every selected element is copied three times
    /// downward, each row moved by the selection's vertical span plus 1.5 units. Each copy also
    /// takes the source's name, angle, size and scale.
    /// </summary>
    private void TilingObjectWithYAxis()
    {
        if (UIThingElement.seleTableList.Count <= 0)
        {
            return;
        }
        Vector3 buttomPos = new Vector3(float.MinValue, float.MinValue);
        Vector3 topPos = new Vector3(float.MaxValue, float.MaxValue);
        RectTransform minRect = null;
        RectTransform maxRect = null;
        for (int i = 0; i < UIThingElement.seleTableList.Count; i++)
        {
            RectTransform rect = UIThingElement.seleTableList[i].transform as RectTransform;
            Vector3 dir = rect.right * rect.rect.width * 0.5f + rect.up * rect.rect.height * 0.5f;
            // Projection of the half-diagonal onto the world y axis gives the element's half
            // height used for the top and bottom edges.
            float halfWidth = Vector3.Dot(dir, Vector3.up);
            Vector3 buttomPos1 = rect.position + rect.up * halfWidth;
            if ((buttomPos + rect.up * halfWidth).y < buttomPos1.y)
            {
                buttomPos = rect.position;
                maxRect = rect;
            }
            Vector3 topPos1 = rect.position - maxRect.up * halfWidth;

            if ((topPos - maxRect.up * halfWidth).y > topPos1.y)
            {
                topPos = rect.position;
                minRect = rect;
            }
        }
        Vector3 dir2 = minRect.right * minRect.rect.width * 0.5f + minRect.up * minRect.rect.height * 0.5f;
        float halfWidth2 = Vector3.Dot(dir2, Vector3.up);
        topPos += -minRect.up * halfWidth2;

        Vector3 dir3 = maxRect.right * maxRect.rect.width * 0.5f + maxRect.up * maxRect.rect.height * 0.5f;
        float halfWidth3 = Vector3.Dot(dir3, Vector3.up);
        buttomPos += maxRect.up * halfWidth3;

        float dist = Mathf.Abs(buttomPos.y - topPos.y);
        int row = 3;
        float weight = 1.5f;
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < UIThingElement.seleTableList.Count; j++)
            {
                GameObject seleObj = UIThingElement.seleTableList[j].gameObject;
                bool isEqualObj = false;
                if (FindUIObject.scalePointManage.transform.parent == seleObj.transform)
                {
                    FindUIObject.scalePointManage.transform.SetParent(FindUIObject.thingElementRect);
                    isEqualObj = true;
                }
                GameObject go = Instantiate(seleObj);
                if (isEqualObj)
                {
                    FindUIObject.scalePointManage.transform.SetParent(seleObj.transform);
                }
                go.name = "Copy_" + seleObj.name;
                go.transform.SetParent(FindUIObject.thingElementRect);
                go.transform.localPosition = seleObj.transform.localPosition;
                // Copies go down the screen: row i is shifted by -(i+1) × (dist + weight) in y.
                go.transform.position += new Vector3(0, -(dist + weight) * (i + 1), 0);
                UIThingElement ele = go.GetComponent<UIThingElement>();
                if (ele)
                {
                    // Name, angle, size and scale are copied explicitly from the source element
                    // after instantiation.
                    UIThingElement thingCopy = UIThingElement.seleTableList[j];
                    ele.Name = thingCopy.Name;
                    ele.Angle = thingCopy.Angle;
                    ele.SetThingLengthAndScale(thingCopy.Length, thingCopy.Width, new Vector2(thingCopy.XScale, thingCopy.YScale));
                    ele.InitSelectColor();
                    ele.AddThingAnchorData();
                }
            }
        }
    }
    /// <summary>
    /// Resizes rect's UIThingElement to one cell of a row×col grid covering TotLength by TotWidth
    /// and fills the remaining cells with copies. For 300 by 200 with 2 rows and 3 columns each
    /// cell is 100×100, and five copies are placed at x+100, x+200 on the first row and x, x+100,
    /// x+200 one row (100 units) lower.
    /// </summary>
    public static void TilingXY(float TotLength, float TotWidth, RectTransform rect, int row, int col)
    {
        if (rect == null)
        {
            Debug.LogError("obj is null Object.");
            return;
        }

        float totLength = TotLength;
        float totWidth = TotWidth;
        // Cell size comes from dividing the totals; the check for non-positive arguments runs
        // after the element has already been resized.
        float length = totLength / col;
        float width = totWidth / row;
        Vector2 tmepDir = rect.right * length;
        Vector2 tmepDir2 = rect.up * width;
        Vector2 tmepDir3 = tmepDir + tmepDir2;

        // Projecting the rotated cell diagonal onto the world axes gives the cell's axis-aligned
        // extents, which become the element's Length and Width.
        float computeLength = Mathf.Abs(Vector2.Dot(tmepDir3, Vector2.right));
        float computeWidth = Mathf.Abs(Vector2.Dot(tmepDir3, Vector2.up));


        UIThingElement ele = rect.GetComponent<UIThingElement>();

        ele.Length = computeLength;
        ele.Width = computeWidth;
        ele.SetCrThingData();

        // With any non-positive total, row or col, the method logs and returns without creating
        // copies.
        if (totLength <= 0 || totWidth <= 0 || row <= 0 || col <= 0)
        {
            Debug.LogError("length、width、row、col equal or less than zero.");
            return;
        }

        // The grid starts at the original element; x resets each row and y steps down by the cell
        // width per row.
        Vector2 pos = rect.position;
        for (int i = 0; i < row; i++)
        {
            pos.x = rect.position.x;
            for (int j = 0; j < col; j++)
            {
                // Cell (0,0) is the original element itself, so only row×col−1 copies are created.
                if (i != 0 || j != 0)
                {
                    bool isEqualObj = false;
                    // The scale handles are detached before cloning and reattached after, so they
                    // are not duplicated into the copies.
                    if (FindUIObject.scalePointManage.transform.parent == rect.transform)
                    {
                        FindUIObject.scalePointManage.transform.SetParent(FindUIObject.thingElementRect);
                        isEqualObj = true;
                    }
                    GameObject go = Instantiate(rect.gameObject, rect.parent);
                    go.transform.position = pos;
                    if (isEqualObj)
                    {
                        FindUIObject.scalePointManage.transform.SetParent(rect);
                    }
                    UIThingElement ele1 = go.GetComponent<UIThingElement>();
                    if (ele1)
                    {
                        ele1.Name = ele.Name;
                        ele1.SetThingLengthAndScale(ele.Length, ele.Width, new Vector2(ele.XScale, ele.YScale));
                        ele1.InitSelectColor();
                        ele1.AddThingAnchorData();
                    }
                }
                // Step along a row in world units equals the cell length, so cells are laid out
                // edge to edge with no gap.
                pos.x += length;
            }
            pos.y -= width;
        }
    }

    /// <summary>
    /// Fits the thing that owns the scale handles to the largest rectangle of a hall region
    /// containing it. Each containing region is split into rectangles and the one with the biggest
    /// area wins; on equal areas the earlier one stays. For rectangles 10×20 (area 200) and 30×5
    /// (area 150) the first is used. If several regions contain the point, each applies in turn and
    /// the last one wins.
    /// </summary>
    public void MaxReaAdapt()
    {
        if (ScalePointManage.target != null)
        {
            UIThingElement ele = ScalePointManage.target.GetComponent<UIThingElement>();
            if (ele)
            {
                // The thing's position is in model units, which is also what the region polygon
                // test expects.
                Vector2 pos = ele.CrThing.position;
                List<CRRegion> areaList = CloseRegionManager.Instance.hallLayout.regionList;
                foreach (var item in areaList)
                {
                    if (IsContainPointWithArea(item, pos))
                    {
                        // Rectangles come back in model units; they are narrowed before being
                        // placed on screen.
                        List<Rect> list = CloseRegionManager.Instance.hallLayout.SplitRegionToRectangles(item);
                        Rect max = list[0];
                        // Linear scan for the largest width × height, starting from the first
                        // rectangle.
                        for (int i = 1; i < list.Count; i++)
                        {
                            float width = list[i].width;
                            float height = list[i].height;
                            float maxArea = width * height;
                            float minArea = max.width * max.height;
                            if (maxArea > minArea)
                            {
                                max = list[i];
                            }
                        }
                        // The rectangle centre goes model → line-point space → screen, the same
                        // route used for points.
                        Vector2 center = LinePointToPoint(NarrowUnitConvsion(max.center));
                        float witdh = max.width * narrowConversion;
                        float height1 = max.height * narrowConversion;
                        RectTransform rect = ScalePointManage.target.GetComponent<RectTransform>();
                        rect.position = center;
                        // As in TilingXY, the rotated size vector is projected onto the world axes
                        // to get the axis-aligned sizeDelta.
                        Vector2 dir = rect.right * witdh;
                        Vector2 dir2 = rect.up * height1;
                        Vector2 dir3 = dir + dir2;
                        float computeWidth = Mathf.Abs(Vector2.Dot(dir3, Vector2.right));
                        float computeHeight = Mathf.Abs(Vector2.Dot(dir3, Vector2.up));
                        rect.sizeDelta = new Vector2(computeWidth, computeHeight);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Polygon vertices and the test point are both scaled by 0.001, so the shape is unchanged and
    /// the result is whatever MathUtility.InPolygon returns for those values.
    /// </summary>
    private static bool IsContainPointWithArea(CRRegion cRRegion, Vector2 pos)
    {
        List<Vector2> poss = new List<Vector2>();
        for (int i = 0; i < cRRegion.withPoints.Count; i++)
        {
            // Vertices follow the region's point order, which the polygon test treats as the
            // outline.
            poss.Add(cRRegion.withPoints[i].point * 0.001f);
        }
        if (MathUtility.InPolygon(pos * 0.001f, poss))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 手机触摸画线
    /// </summary>
    private void TouchDrawLine()
    {
        // Touch counterpart of the mouse drawing: with exactly one touch and no overlap with an
        // existing line, a touch that begins with no anchor sets one, and a touch that ends while
        // an anchor exists commits a line through MouseDrawLine.
        if (Input.touchCount == 1 && (isRepeatLine == false))
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                // The anchor is snapped to nearby point coordinates; if the selected object is a
                // UIPoint, the stroke is chained from that point instead.
                if (clickCount == 0)
                {
                    vectors[0] = CheckExistPointPosWithMinSpacing(Input.mousePosition);
                    if (colliderObj != null)
                    {
                        UIPoint tempPoint = colliderObj.GetComponent<UIPoint>();
                        if (tempPoint)
                        {
                            currPoint = tempPoint;
                            vectors[0] = currPoint.transform.position;
                        }
                    }

                    clickCount++;
                }
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                // Commits only after an anchor exists, so a single tap sets the start and the next
                // release draws.
                if (clickCount == 1)
                {
                    MouseDrawLine();
                }
            }
        }
        //取消点选
        if (Input.GetMouseButtonUp(1))
        {
            CancleDrawControll();
        }
    }

    /// <summary>
    /// Runs after Update has set sameAxisTipLine for this frame. The guide is hidden first and
    /// shown again only while a stroke is in progress, so it never stays on screen after the cursor
    /// leaves alignment.
    /// </summary>
    private void LateUpdate()
    {
        if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide)
        {
            if (sameAxisTipLine == SameAxisTipLineType.None)
            {
                // With no alignment, the guide is just hidden.
                if (FindUIObject.screenShowLine.gameObject.activeSelf)
                {
                    FindUIObject.screenShowLine.gameObject.SetActive(false);
                }
            }
            else
            {
                if (FindUIObject.screenShowLine.gameObject.activeSelf)
                {
                    FindUIObject.screenShowLine.gameObject.SetActive(false);
                }

                // Guides appear only while an anchor is set, since vectors[1] is only updated
                // then.
                if (clickCount == 1)
                {
                    if (sameAxisTipLine == SameAxisTipLineType.YAxis)
                    {
                        FindUIObject.screenShowLine.gameObject.SetActive(true);
                        // The guide uses screen-centred coordinates, so half the screen size is
                        // subtracted: with Screen.width 1920 and cursor x 1200, the vertical line
                        // sits at x=240 and runs from y=-4000 to 4000.
                        FindUIObject.screenShowLine.SetLine(new Vector2(vectors[1].x - Screen.width * 0.5f, -4000), new Vector2(vectors[1].x - Screen.width * 0.5f, 4000), 1);
                    }
                    else if (sameAxisTipLine == SameAxisTipLineType.XAxis)
                    {
                        FindUIObject.screenShowLine.gameObject.SetActive(true);
                        FindUIObject.screenShowLine.SetLine(new Vector2(-4000, vectors[1].y - Screen.height * 0.5f), new Vector2(4000, vectors[1].y - Screen.height * 0.5f), 1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 画线鼠标方向限制线（水平，垂直，45）
    /// </summary>
    private void DrawLineLimitDirection()
    {
        // While a PointLine stroke has an anchor, it updates the snapped end, the axis guide, the
        // overlap flag and the preview line each frame.
        if (clickCount == 1 && brushType == BrushType.PointLine)
        {
            // The end point is snapped to model points through decorateLayout's adsorption;
            // otherwise it is the raw mouse position.
            vectors[1] = GetDeshedLineExtendDir(vectors[0], UnityEngine.Input.mousePosition);
            CheckSameAxisLine();
            if (currPoint != null)
            {
                // Overlap test: the drag direction is compared with the direction from currPoint
                // to the other end of every line attached to it.
                Vector2 dragDir = (vectors[1] - vectors[0]).normalized;

                List<UILine> lineList = currPoint.GetLineList();

                for (int i = 0; i < lineList.Count; i++)
                {
                    Vector2 dir = Vector2.zero;
                    if (lineList[i].StartPoint != null && lineList[i].EndPoint != null)
                    {
                        if (currPoint == lineList[i].StartPoint)
                        {
                            dir = (lineList[i].EndPoint.transform.position - currPoint.transform.position).normalized;
                        }
                        else if (currPoint == lineList[i].EndPoint)
                        {
                            dir = (lineList[i].StartPoint.transform.position - currPoint.transform.position).normalized;
                        }


                        // The angle between two unit vectors is acos of their dot product; an
                        // existing line heading right (1,0) and a drag heading right give dot 1
                        // and angle 0, which marks the stroke as overlapping.
                        float angle = Mathf.Acos(Vector2.Dot(dragDir, dir)) * Mathf.Rad2Deg;
                        // Any later non-matching line resets the flag to false, so the result
                        // reflects the first match (via break) or else false.
                        if (Mathf.Abs(angle) <= 0.001f)
                        {
                            isRepeatLine = true;
                            break;
                        }
                        else
                        {
                            isRepeatLine = false;//重置线状态
                        }
                    }
                    else
                    {
                        Debug.Log("____StartPoint and EndPoint is null.");
                    }
                }
            }
            // The preview is converted into screenNode's local space because scaleLine is parented
            // there.
            scaleLine.gameObject.SetActive(true);

            scaleLine.ShowScaleLine(PointToScaleLine(vectors[0]), PointToScaleLine(vectors[1]), PointWidth, true);
        }
    }

    /// <summary>
    /// 检查是否存在相同X轴或Y轴
    /// </summary>
    private void CheckSameAxisLine()
    {
        // Looks for another point whose x or y is within the snap distance of the cursor, but only
        // once the cursor has moved at least that far from the anchor. The first match wins: YAxis
        // when the x values line up and the stroke has moved horizontally, XAxis when the y values
        // line up and it has moved vertically.
        sameAxisTipLine = SameAxisTipLineType.None;
        for (int i = 0; i < FindUIObject.DivPointRect.childCount; i++)
        {
            Transform pointRect = FindUIObject.DivPointRect.GetChild(i);
            Vector2 pos = pointRect.position;
            if (currPoint != null && currPoint.transform != pointRect)
            {
                // Tests run only when currPoint is set, so a stroke started without a model point
                // never gets a guide.
                if (Mathf.Abs(vectors[1].x - vectors[0].x) >= minPointSpacing * FindUIObject.DivPointRect.lossyScale.x || Mathf.Abs(vectors[1].y - vectors[0].y) >= minPointSpacing * FindUIObject.DivPointRect.lossyScale.x)
                {
                    // The threshold is 18 × DivPointRect.lossyScale.x in screen pixels; at scale
                    // 1, a point 10 px away in x counts as aligned.
                    if (Mathf.Abs(vectors[1].x - pos.x) < minPointSpacing * FindUIObject.DivPointRect.lossyScale.x || Mathf.Abs(vectors[1].y - pos.y) < minPointSpacing * FindUIObject.DivPointRect.lossyScale.x)
                    {
                        if (Mathf.Abs(vectors[1].x - pos.x) < minPointSpacing * FindUIObject.DivPointRect.lossyScale.x)
                        {
                            if (Mathf.Abs(vectors[1].x - vectors[0].x) >= minPointSpacing * FindUIObject.DivPointRect.lossyScale.x)
                            {
                                sameAxisTipLine = SameAxisTipLineType.YAxis;//同一条Y线
                                break;
                            }
                        }
                        if (Mathf.Abs(vectors[1].y - pos.y) < minPointSpacing * FindUIObject.DivPointRect.lossyScale.x)
                        {
                            if (Mathf.Abs(vectors[1].y - vectors[0].y) >= minPointSpacing * FindUIObject.DivPointRect.lossyScale.x)
                            {
                                sameAxisTipLine = SameAxisTipLineType.XAxis;//同一条X线
                                break;
                            }
                        }
                    }
                    else
                    {
                        sameAxisTipLine = SameAxisTipLineType.None;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Snaps a screen position to the x and/or y of nearby points. Later points overwrite earlier
    /// matches, and a point exactly at pos is skipped. Zero doubles as "no match", so the final
    /// checks test against 0.
    /// </summary>
    private Vector3 CheckExistPointPosWithMinSpacing(Vector2 pos)
    {
        float valueX = 0;
        float valueY = 0;
        for (int i = 0; i < FindUIObject.DivPointRect.childCount; i++)
        {
            Transform pointRect = FindUIObject.DivPointRect.GetChild(i);
            // Skipping a point at exactly the same position stops the input from snapping to
            // itself.
            if (pos == new Vector2(pointRect.position.x, pointRect.position.y))
            {
                continue;
            }
            Vector2 pos1 = pointRect.position;
            // When both axes are within the threshold the position takes both coordinates of that
            // point; when only one is, it takes just that coordinate.
            if (Mathf.Abs(pos.x - pos1.x) < minPointSpacing * FindUIObject.DivPointRect.lossyScale.x)
            {
                if (Mathf.Abs(pos.y - pos1.y) < minPointSpacing * FindUIObject.DivPointRect.lossyScale.x)
                {
                    valueX = pos1.x;
                    valueY = pos1.y;
                }
                else
                {
                    valueX = pos1.x;
                }
            }
            else if (Mathf.Abs(pos.y - pos1.y) < minPointSpacing * FindUIObject.DivPointRect.lossyScale.x)
            {
                valueY = pos1.y;
            }
        }
        // While chained from a point, only the axis across the stroke is snapped, so vertical or
        // horizontal strokes keep their direction: a vertical stroke (x difference ≤ 0.1) snaps
        // only y.
        if (currPoint != null)
        {
            if (Mathf.Abs(vectors[0].x - vectors[1].x) <= 0.1f)
            {
                if (valueY != 0)
                {
                    pos = new Vector2(pos.x, valueY);
                }

            }
            else if (Mathf.Abs(vectors[0].y - vectors[1].y) <= 0.1f)
            {
                if (valueX != 0)
                {
                    pos = new Vector2(valueX, pos.y);
                }

            }

        }
        else
        {
            // Without an anchor point both snapped coordinates are applied.
            if (valueX != 0)
            {
                pos = new Vector2(valueX, pos.y);
            }
            if (valueY != 0)
            {
                pos = new Vector2(pos.x, valueY);
            }
        }
        // The Vector2 is returned as a Vector3 with z = 0.
        return pos;
    }

    /// <summary>
    /// 绘画点和线
    /// </summary>
    private void DrawPointAndLine()
    {
        // Ignores clicks while the stroke overlaps an existing line and clicks away from existing
        // lines and planes. The first click creates the anchor in the model; later clicks commit
        // segments.
        if (!isRepeatLine)
        {
            //只在标识大厅区域区域划线
            if (!IsInUIArea(Input.mousePosition)) return;
            if (clickCount == 0)
            {
                vectors[0] = Input.mousePosition;

                //确定起点坐标
                Vector2 p1 = PointToLinePoint(vectors[0]);
                // Round trip example: mouse (500,300) with DivPointRect at (100,100) and scale 2
                // gives line point (200,100), and ×20 gives model point (4000,2000).
                Vector2 crP1 = EnlargeUnitConvsion(p1);
                // Adding the point raises the layout's point Add event, so the matching UIPoint is
                // created by PointEvent and can be found just below.
                CRPoint interPoint = CloseRegionManager.Instance.decorateLayout.AddPoint(crP1.x, crP1.y, true, string.Empty);
                Vector2 pos = NarrowUnitConvsion(new Vector2(interPoint.x, interPoint.y));
                // The anchor is recomputed from the returned model point, so the stroke starts
                // exactly where the model placed the point.
                vectors[0] = LinePointToPoint(pos);
                UIPoint endPoint = null;
                // The anchor's UIPoint becomes currPoint so repeat-line and axis checks can use
                // its attached lines.
                if (IsUIPointContainCRPoint(interPoint, out endPoint))
                {
                    currPoint = endPoint;//起始点为第一个节点
                }
                clickCount++;
            }
            else if (clickCount == 1 && brushType == BrushType.PointLine)
            {
                MouseDrawLine();
            }
        }
    }

    /// <summary>
    /// A click counts as inside the drawing area when it is near any drawn line or inside any drawn
    /// plane; everything else is rejected by DrawPointAndLine.
    /// </summary>
    private bool IsInUIArea(Vector2 p)
    {
        //判断线矩形是否包含点
        for (int i = 0; i < FindUIObject.DivLineRect.childCount; i++)
        {
            UILine temp = FindUIObject.DivLineRect.GetChild(i).GetComponent<UILine>();
            if (temp)
            {
                // Points are read in screen space, the same space as the mouse position passed in.
                Vector2 p1 = temp.EndPoint.transform.position;//终点
                Vector2 p2 = temp.StartPoint.transform.position;//起点

                //方向向量
                Vector2 dir = (p2 - p1).normalized;

                //目标点向量
                Vector2 dir2 = p - p1;

                //垂直方向向量
                Vector2 dir3 = Vector3.Cross(dir, new Vector3(0, 0, 1));

                //判断目标点是否距离直线的距离小于阈值
                float value = Vector2.Dot(dir2, dir3);
                // The point only needs to fall within the segment's x span or its y span, not
                // both.
                bool isRect = p.x >= p1.x && p.x <= p2.x || p.x >= p2.x && p.x <= p1.x || p.y >= p1.y && p.y <= p2.y || p.y >= p2.y && p.y <= p1.y;
                // Distance threshold is 10 screen pixels scaled by screenNode's lossy scale.
                float gate = 10 * FindUIObject.screenNode.lossyScale.x;
                // Example: segment (0,0)-(100,0) gives normal (0,-1); p=(50,5) gives value -5,
                // |−5| < 10 and x lies within the span, so the point counts as on the line.
                if (MathUtility.IsOnline(p, p1, p2) || Mathf.Abs(value) < gate && isRect)
                {
                    return true;
                }
            }
        }

        //判断区域是否包含点
        for (int i = 0; i < FindUIObject.DivPlaneRect.childCount; i++)
        {
            // Plane outlines are built from their UIPoints' screen positions in list order.
            UIPlane plane = FindUIObject.DivPlaneRect.GetChild(i).GetComponent<UIPlane>();
            if (plane)
            {
                List<Vector2> polygon = new List<Vector2>();
                for (int j = 0; j < plane.PointList.Count; j++)
                {
                    polygon.Add(plane.PointList[j].transform.position);
                }
                if (MathUtility.IsInPolygon(p, polygon))
                {
                    return true;
                }
            }
        }

        // False when no line or plane is near the point, including when none exist yet.
        return false;
    }
    /// <summary>
    /// Commits the segment from vectors[0] to vectors[1] into the model and chains the next segment
    /// from its end. A segment shorter than minPointSpacing on both axes is ignored: from (100,100)
    /// to (110,115), dx 10 and dy 15 are both below 18.
    /// </summary>
    private void MouseDrawLine()
    {
        if (Mathf.Abs(vectors[1].x - vectors[0].x) < minPointSpacing && Mathf.Abs(vectors[1].y - vectors[0].y) < minPointSpacing)
        {
            return;
        }

        // Both ends go screen → line-point space → model units before StartLine.
        Vector2 startPoint = PointToLinePoint(vectors[0]);
        Vector2 endPoint = PointToLinePoint(vectors[1]);

        Vector2 crStartPoint = EnlargeUnitConvsion(startPoint);
        Vector2 crEndPoint = EnlargeUnitConvsion(endPoint);
        //无论是开始点和当前节点连线还是新线模式的开始
        CRLine crLine = FenvoVan.CloseRegionManager.Instance.decorateLayout.StartLine(crStartPoint.x, crStartPoint.y, crEndPoint.x, crEndPoint.y);
        // The anchor moves to the end before the model result is checked, so the next segment
        // starts from here even if no line was returned.
        vectors[0] = vectors[1];

        // If the model returns no line, the stroke keeps its anchor state unchanged apart from the
        // moved start.
        if (crLine != null)
        {
            CRPoint targetPoint = crLine.p2;
            UIPoint endPoint1 = null;
            if (IsUIPointContainCRPoint(targetPoint, out endPoint1))
            {
                // If the end point now carries more than one line, the stroke ends there and the
                // preview is hidden; otherwise drawing continues from that point.
                if (endPoint1.GetLineList().Count > 1)
                {
                    clickCount = 0;
                    currPoint = null;
                    scaleLine.gameObject.SetActive(false);
                }
                else
                {
                    currPoint = endPoint1;
                }
            }
        }
    }
    /// <summary>
    /// Scales line-point coordinates into model units; with modelType 0, (1,2) becomes (20,40).
    /// </summary>
    private static Vector2 EnlargeUnitConvsion(Vector2 vect)
    {
        Vector2 vector2 = new Vector2(vect.x * enlargeConversion, vect.y * enlargeConversion);
        return vector2;
    }
    /// <summary>
    /// Scales model units back to line-point space; with modelType 0, (20,40) becomes (1,2).
    /// </summary>
    private static Vector2 NarrowUnitConvsion(Vector2 vect)
    {
        Vector2 vector2 = new Vector2(vect.x * narrowConversion, vect.y * narrowConversion);
        return vector2;
    }
    /// <summary>
    /// Linear search by reference through DivPointRect's children for the UIPoint bound to
    /// interPoint; returns false and a null out value when none matches.
    /// </summary>
    private static bool IsUIPointContainCRPoint(CRPoint interPoint, out UIPoint endPoint)
    {
        endPoint = null;
        for (int i = 0; i < FindUIObject.DivPointRect.childCount; i++)
        {
            UIPoint temp = FindUIObject.DivPointRect.GetChild(i).GetComponent<UIPoint>();
            // Comparison is by reference to the model point, not by position.
            if (temp.crpoint == interPoint)
            {
                endPoint = temp;
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Same lookup as for points, matching each UILine's Crline by reference.
    /// </summary>
    public static bool IsUILineContainCRLine(FenvoVan.CRLine cRLine, out UILine uILine)
    {
        uILine = null;
        for (int i = 0; i < FindUIObject.DivLineRect.childCount; i++)
        {
            UILine temp = FindUIObject.DivLineRect.GetChild(i).GetComponent<UILine>();
            if (temp.Crline == cRLine)
            {
                uILine = temp;
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Same lookup for UIPlanes, matching their cregion by reference.
    /// </summary>
    private bool IsUIPlaneContainCRRegin(CRRegion cRRegion, out UIPlane uIPlane)
    {
        uIPlane = null;
        for (int i = 0; i < FindUIObject.DivPlaneRect.childCount; i++)
        {
            UIPlane temp = FindUIObject.DivPlaneRect.GetChild(i).GetComponent<UIPlane>();
            if (temp.cregion == cRRegion)
            {
                uIPlane = temp;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Right-click handling. In PointLine mode with no anchor point it leaves the brush entirely;
    /// with an anchor it only ends the stroke and stays in PointLine, so a second right-click exits
    /// the brush. Other brush types always reset fully.
    /// </summary>
    public static void CancleDrawControll()
    {
        // clickCount is cleared first so the next click starts a new stroke regardless of which
        // branch runs.
        if (brushType == BrushType.PointLine)
        {
            clickCount = 0;
            // With no anchor point the brush itself is cancelled: default cursor and tip panel
            // hidden.
            if (currPoint == null)
            {
                brushType = BrushType.None;
                Cursor.SetCursor(null, new Vector2(drawLineTexture.width * 0.5f, drawLineTexture.height * 0.5f), CursorMode.Auto);
                FindUIObject.drawClassicManage.tipControllNode.SetActive(false);
            }
            else
            {
                // Cancelling mid-stroke removes the dangling anchor point from decorateLayout, but
                // only when the model reports it can be deleted.
                if (currPoint.crpoint.CanDelete())
                {
                    FenvoVan.CloseRegionManager.Instance.decorateLayout.RemovePoint(currPoint.crpoint, true);
                }
            }
            currPoint = null;
            isRepeatLine = false;
        }

        else
        {
            // Non-PointLine brushes clear every piece of stroke state and return to the default
            // cursor.
            clickCount = 0;
            currPoint = null;
            isRepeatLine = false;
            brushType = BrushType.None;
            Cursor.SetCursor(null, new Vector2(drawLineTexture.width * 0.5f, drawLineTexture.height * 0.5f), CursorMode.Auto);
            FindUIObject.drawClassicManage.tipControllNode.SetActive(false);
        }

        // The preview line is hidden in every case.
        scaleLine.gameObject.SetActive(false);
    }

    /// <summary>
    /// Mirrors model point changes on screen while in AreaDivide mode. Add creates or reuses a
    /// UIPoint and makes it currPoint, Delete destroys it, and Modify moves it and re-lays every
    /// attached line from model coordinates.
    /// </summary>
    private void PointEvent(CRPoint crpoint, CREventType type)
    {
        if (FindUIObject.drawLineType != DrawLineUtility.DrawLineType.AreaDivide) { return; }
        // modelType is refreshed first so the conversions below use the current divide type's
        // factors.
        SetScaleRatio();
        switch (type)
        {
            case CREventType.Add:
                // CreateUIPoint returns the existing UIPoint when one is already bound to this
                // model point, so repeated Add events do not create duplicates.
                UIPoint uIpoint = CreateUIPoint(crpoint);
                if (uIpoint)
                {
                    // With PointWidth 2 this passes 1.
                    uIpoint.SetWidth(PointWidth / PointWidth);
                    uIpoint.crpoint = crpoint;

                    // A newly added point becomes the chaining anchor for the stroke.
                    currPoint = uIpoint;
                }
                break;
            case CREventType.Delete:
                UIPoint endPoint = null;
                if (IsUIPointContainCRPoint(crpoint, out endPoint))
                {
                    // DestroyImmediate removes the child at once, so later lookups in the same
                    // frame no longer find it.
                    DestroyImmediate(endPoint.gameObject);
                }
                break;
            case CREventType.Modify:
                UIPoint endPoint1 = null;
                if (IsUIPointContainCRPoint(crpoint, out endPoint1))
                {
                    // Model coordinates are narrowed and mapped to screen to place the point.
                    Vector2 narrowPoint = NarrowUnitConvsion(crpoint.point);
                    endPoint1.transform.position = LinePointToPoint(narrowPoint);
                    // Each attached line is re-laid from both of its model endpoints, whichever
                    // end this point is.
                    for (int i = 0; i < endPoint1.GetLineList().Count; i++)
                    {
                        UILine temp = endPoint1.GetLineList()[i].GetComponent<UILine>();
                        Vector2 startPoint = NarrowUnitConvsion(temp.Crline.p1.point);
                        Vector2 endPoint2 = NarrowUnitConvsion(temp.Crline.p2.point);
                        if (temp.StartPoint == endPoint1)//当前点为起点
                        {
                            temp.SetLineEndPoint(startPoint, endPoint2, temp.Width);
                        }
                        else if (temp.EndPoint == endPoint1)//当前点为终点
                        {
                            temp.SetLineEndPoint(startPoint, endPoint2, temp.Width);
                        }
                    }
                }
                break;

        }
    }

    /// <summary>
    /// Returns the UIPoint already bound to rPoint or creates one under DivPointRect. The ID is the
    /// model point's name without its first character, so a name like "P12" gives 12; int.Parse
    /// throws if the remainder is not an integer.
    /// </summary>
    private UIPoint CreateUIPoint(CRPoint rPoint)
    {
        UIPoint temp = null;
        // The point is only created and positioned when no UIPoint is bound yet; an existing one
        // is returned unchanged.
        if (!IsUIPointContainCRPoint(rPoint, out temp))
        {
            temp = Instantiate(pointPrefab).GetComponent<UIPoint>();
            temp.transform.SetParent(FindUIObject.DivPointRect);
            temp.transform.localScale = Vector2.one;
            int id = int.Parse(rPoint.name.Substring(1, rPoint.name.Length - 1));
            temp.SetID(id, isShowPointText);
            Vector2 point1 = NarrowUnitConvsion(new Vector2(rPoint.x, rPoint.y));
            Vector2 point2 = LinePointToPoint(point1);
            temp.transform.position = point2;
        }
        return temp;
    }

    /// <summary>
    /// 设置缩放比例
    /// </summary>
    private void SetScaleRatio()
    {
        // Defaults to 0 and switches to 1 only for the SkyBoard or Floor divide types; with no
        // modelDataManage it stays 0.
        modelType = 0;

        if ((FindUIObject.modelDataManage != null))
        {

            if (FindUIObject.modelDataManage.divideType == DivideAreaType.SkyBoard || FindUIObject.modelDataManage.divideType == DivideAreaType.Floor)
            {
                modelType = 1;
            }
        }
    }

    /// <summary>
    /// Mirrors thing changes: Add asks FindUIObject to build the element, Delete removes every
    /// element bound to the thing, and other event types are ignored.
    /// </summary>
    private void ThingEvent(CRThing thing, CREventType type)
    {
        if (FindUIObject.drawLineType != DrawLineUtility.DrawLineType.AreaDivide) { return; }
        SetScaleRatio();
        switch (type)
        {
            case CREventType.Add:
                FindUIObject.ReadUIElement(thing);
                break;
            case CREventType.Delete:
                // The loop keeps scanning after a match, so every element bound to the same thing
                // gets DeleteObject.
                for (int i = 0; i < FindUIObject.thingElementRect.childCount; i++)
                {
                    ThingElement ele = FindUIObject.thingElementRect.GetChild(i).GetComponent<ThingElement>();
                    if (ele != null && ele.CrThing == thing)
                    {
                        ele.DeleteObject();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Mirrors model region changes as UIPlanes. Region points without a UIPoint are skipped, plane
    /// UVs are recomputed after every add, delete or modify, and the raised height is shown
    /// truncated to an int.
    /// </summary>
    private void PlaneEvent(CRRegion cRRegion, CREventType type)
    {
        if (FindUIObject.drawLineType != DrawLineUtility.DrawLineType.AreaDivide) { return; }
        SetScaleRatio();
        switch (type)
        {
            case CREventType.Add:
                // UIPoints are collected in the region's point order, which becomes the plane
                // outline.
                List<UIPoint> endPointList = new List<UIPoint>();
                for (int i = 0; i < cRRegion.withPoints.Count; i++)
                {
                    UIPoint endPoint = null;
                    if (IsUIPointContainCRPoint(cRRegion.withPoints[i], out endPoint))
                    {
                        endPointList.Add(endPoint);
                    }
                }
                // CreatUIPlane returns null for fewer than three points, and in that case no plane
                // setup happens.
                UIPlane plane = CreatUIPlane(endPointList, cRRegion);
                if (plane)
                {
                    plane.SetData();
                    plane.SetHumpShow((int)cRRegion.raisedHeight, "凸起");
                    if (cRRegion.material.material)
                    {
                        plane.SetPlaneTexture(cRRegion.material.material.mainTexture, true);
                    }
                    // UVs of all planes are recomputed, not only this one.
                    AdjustAreaUV();
                }
                break;
            case CREventType.Delete:
                UIPlane endPlane = null;
                if (IsUIPlaneContainCRRegin(cRRegion, out endPlane))
                {
                    endPlane.DestroyShowLable();
                    DestroyImmediate(endPlane.gameObject);
                    AdjustAreaUV();
                }
                break;
            case CREventType.Modify:
                UIPlane endPlane1 = null;
                if (IsUIPlaneContainCRRegin(cRRegion, out endPlane1))
                {
                    // New region points are appended to the plane's list only if missing, while
                    // endPointList1 holds the full current outline in order.
                    List<UIPoint> endPointList1 = new List<UIPoint>();
                    for (int i = 0; i < cRRegion.withPoints.Count; i++)
                    {
                        UIPoint endPoint = null;
                        if (IsUIPointContainCRPoint(cRRegion.withPoints[i], out endPoint))
                        {
                            if (!endPlane1.PointList.Contains(endPoint))
                            {
                                endPlane1.PointList.Add(endPoint);
                            }
                            endPointList1.Add(endPoint);
                        }
                    }

                    // The plane is reshaped from the ordered outline and the region.
                    endPlane1.SetPlanePoint(endPointList1, cRRegion);
                    endPlane1.SetHumpShow((int)cRRegion.raisedHeight, "凸起");
                    AdjustAreaUV();
                }
                break;

        }

    }
    /// <summary>
    /// 调整区域UV
    /// </summary>
    public static void AdjustAreaUV()
    {
        // Children without a UIPlane are skipped.
        for (int i = 0; i < FindUIObject.DivPlaneRect.childCount; i++)
        {
            UIPlane temp = FindUIObject.DivPlaneRect.GetChild(i).GetComponent<UIPlane>();
            if (temp)
            {
                temp.SetUV();
            }
        }
    }
    /// <summary>
    /// Builds a plane only when there are at least three points, the minimum for an area; otherwise
    /// it returns null. The rect covers the whole screenNode at its origin, the points give the
    /// shape, and a white texture is the default look.
    /// </summary>
    private static UIPlane CreatUIPlane(List<UIPoint> points, CRRegion cRRegion)
    {
        UIPlane temp = null;
        if (points.Count > 2)
        {
            temp = Instantiate(planePrefab).GetComponent<UIPlane>();
            RectTransform rect = temp.GetComponent<RectTransform>();
            rect.SetParent(FindUIObject.DivPlaneRect);

            //设置点连成的区域（面）
            rect.localScale = Vector2.one;
            rect.anchoredPosition = Vector2.zero;
            // Sized to screenNode so coordinates on the plane line up with the point and line
            // containers.
            rect.sizeDelta = new Vector2(FindUIObject.screenNode.rect.width, FindUIObject.screenNode.rect.height);

            temp.SetPlanePoint(points, cRRegion);
            Texture texture = Resources.Load<Texture>("CodeModel/Covers/white");
            temp.SetPlaneTexture(texture, false);
        }
        return temp;
    }
    /// <summary>
    /// Mirrors model line changes as UILines. Mesh rendering is switched off on Add, Delete and
    /// Modify and rebuilt for every line on Finish, when the angle data from neighbouring lines is
    /// available.
    /// </summary>
    private void LineEvent(CRLine cRLine, CREventType type)
    {
        if (FindUIObject.drawLineType != DrawLineUtility.DrawLineType.AreaDivide)
        {
            return;
        }
        SetScaleRatio();
        switch (type)
        {
            case CREventType.Add:
                // The model endpoints are passed in model units; CreateUILine narrows them.
                UILine createLine = CreateUILine(cRLine.p1.point, cRLine.p2.point);
                if (createLine)
                {
                    createLine.name = cRLine.name;
                    createLine.Crline = cRLine;

                    //设置点1
                    UIPoint endPoint1 = null;
                    if (IsUIPointContainCRPoint(cRLine.p1, out endPoint1))
                    {
                        createLine.StartPoint = endPoint1;
                        createLine.StartPoint.AddLine(createLine);
                    }
                    //设置点2
                    UIPoint endPoint2 = null;
                    if (IsUIPointContainCRPoint(cRLine.p2, out endPoint2))
                    {
                        createLine.EndPoint = endPoint2;
                        createLine.EndPoint.AddLine(createLine);
                    }
                    // Kept unrendered until the Finish event builds the mesh.
                    createLine.IsRenderMesh = false;

                }
                break;
            case CREventType.Delete:
                UILine endLine = null;
                if (IsUILineContainCRLine(cRLine, out endLine))
                {
                    endLine.IsRenderMesh = false;
                    // The UILine is detached from its points and destroyed only when both ends are
                    // bound; otherwise it is only logged and left in place.
                    if (endLine.StartPoint != null && endLine.EndPoint != null)
                    {
                        endLine.StartPoint.RemoveLine(endLine);
                        endLine.EndPoint.RemoveLine(endLine);
                        endLine.DestroyScaleLine();
                        DestroyImmediate(endLine.gameObject);
                    }
                    else
                    {
                        Debug.Log("_____uILine.StartPoint and uILine.EndPoint is null.");
                    }
                }
                break;
            case CREventType.Modify:
                UILine endLine1 = null;
                if (IsUILineContainCRLine(cRLine, out endLine1))
                {
                    if (endLine1.StartPoint != null && endLine1.EndPoint != null)
                    {
                        UIPoint endPoint3 = null;
                        // When one end no longer refers to either model endpoint, that end is
                        // rebound to the model endpoint the other end does not hold. Example:
                        // start A, end B, model p1=C, p2=B; A matches neither, the end holds p2,
                        // so the start is rebound to C.
                        if (endLine1.StartPoint.crpoint != cRLine.p1 && endLine1.StartPoint.crpoint != cRLine.p2)
                        {
                            CRPoint crPoint = cRLine.p1;
                            if (endLine1.EndPoint.crpoint == cRLine.p1)
                            {
                                crPoint = cRLine.p2;
                            }
                            if (IsUIPointContainCRPoint(crPoint, out endPoint3))
                            {
                                endLine1.StartPoint.RemoveLine(endLine1);
                                endLine1.StartPoint = endPoint3;
                                endLine1.StartPoint.AddLine(endLine1);
                            }
                        }
                        else if (endLine1.EndPoint.crpoint != cRLine.p1 && endLine1.EndPoint.crpoint != cRLine.p2)
                        {
                            CRPoint crPoint = cRLine.p1;
                            if (endLine1.StartPoint.crpoint == cRLine.p1)
                            {
                                crPoint = cRLine.p2;
                            }
                            if (IsUIPointContainCRPoint(crPoint, out endPoint3))
                            {
                                endLine1.EndPoint.RemoveLine(endLine1);
                                endLine1.EndPoint = endPoint3;
                                endLine1.EndPoint.AddLine(endLine1);
                            }
                        }
                        // The line is re-laid from its current screen positions converted to
                        // line-point space.
                        endLine1.SetLineEndPoint(PointToLinePoint(endLine1.StartPos), PointToLinePoint(endLine1.EndPos), endLine1.Width);
                    }
                    else
                    {
                        Debug.Log("_____uILine.StartPoint and uILine.StartPoint is null.");
                    }
                    endLine1.IsRenderMesh = false;
                }
                break;
            case CREventType.Finish:
                // Runs over every UILine: orients each along its own start point, rebuilds angle
                // data and mesh, turns rendering on and assigns colours.
                for (int i = 0; i < FindUIObject.DivLineRect.childCount; i++)
                {
                    UILine temp = FindUIObject.DivLineRect.GetChild(i).GetComponent<UILine>();
                    if (temp != null && temp.Crline != null)
                    {
                        CRPoint startPoint = null;
                        CRPoint endPoint = null;
                        // If the UILine's start is bound to p2, the model order is reversed so the
                        // angle lookups follow the UILine's own direction.
                        if (temp.StartPoint.crpoint == temp.Crline.p1)
                        {
                            startPoint = temp.Crline.p1;
                            endPoint = temp.Crline.p2;
                        }
                        else
                        {
                            startPoint = temp.Crline.p2;
                            endPoint = temp.Crline.p1;
                        }


                        temp.angeLists.Clear();
                        // Angle data is gathered at both ends; the second call runs from the end
                        // point back to the start with the extra flag set.
                        temp.angeLists = HotelGeneraterManage.instance.GetLinesAngle(startPoint, endPoint);
                        temp.angeLists.AddRange(HotelGeneraterManage.instance.GetLinesAngle(endPoint, startPoint, true));

                        // The mesh is built only after the angle lists are complete.
                        temp.SetMeshData();
                        temp.IsRenderMesh = true;

                        // Movable lines get a fixed dark grey (0.2) as their divide colour; others
                        // reuse their normal colours, which CancleSelectState restores later.
                        if (temp.Crline.isMoveable)
                        {
                            temp.skyDivideColor = new Color(0.2f, 0.2f, 0.2f, 1);
                            temp.bskyDivideColor = new Color(0.2f, 0.2f, 0.2f, 1);
                            temp.ReadColor(temp.skyDivideColor, temp.bskyDivideColor);

                        }
                        else
                        {
                            temp.skyDivideColor = temp.normalColor;
                            temp.bskyDivideColor = temp.bNormalColor;
                            temp.ReadColor(temp.skyDivideColor, temp.bskyDivideColor);
                        }
                    }
                }
                break;
        }
    }
    /// <summary>
    /// Creates a UILine under DivLineRect from two model-unit endpoints, using the default
    /// PointWidth.
    /// </summary>
    private UILine CreateUILine(Vector2 start, Vector2 end)
    {
        //设置点
        UILine temp = Instantiate(linePrefab).GetComponent<UILine>();
        RectTransform rect = temp.GetComponent<RectTransform>();
        rect.SetParent(FindUIObject.DivLineRect);

        //设置线
        rect.localScale = Vector2.one;
        rect.anchoredPosition = Vector2.zero;
        // Endpoints are narrowed into line-point space, the space SetLineEndPoint receives in the
        // other callers too.
        Vector2 point1 = NarrowUnitConvsion(start);
        Vector2 point2 = NarrowUnitConvsion(end);
        temp.SetLineEndPoint(point1, point2, PointWidth);
        // The rect covers screenNode, like planes, so line geometry shares their coordinate frame.
        rect.sizeDelta = new Vector2(FindUIObject.screenNode.rect.width, FindUIObject.screenNode.rect.height);
        return temp;
    }

    /// <summary>
    /// World to screenNode-local: with screenNode at (960,540) and scale 1, (1000,600) becomes
    /// (40,60).
    /// </summary>
    public static Vector2 PointToScaleLine(Vector2 point)
    {
        Vector2 zero = new Vector2(FindUIObject.screenNode.position.x, FindUIObject.screenNode.position.y);
        return (point - zero) / FindUIObject.screenNode.lossyScale.x;
    }
    /// <summary>
    /// 屏幕点转成放大后的线点
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    public static Vector2 PointToLinePoint(Vector2 point)
    {
        // Uses the x lossy scale for both axes. With DivPointRect at (100,100) and scale 2, screen
        // (500,300) becomes (200,100).
        Vector2 zero = new Vector2(FindUIObject.DivPointRect.position.x, FindUIObject.DivPointRect.position.y);
        return (point - zero) / FindUIObject.DivPointRect.lossyScale.x;
    }

    /// <summary>
    /// 放大后点转屏幕点
    /// </summary>
    /// <param name="linePoint"></param>
    /// <returns></returns>
    public static Vector2 LinePointToPoint(Vector2 linePoint)
    {
        // Inverse of PointToLinePoint: (200,100) with scale 2 and origin (100,100) gives back
        // (500,300).
        Vector2 zero = new Vector2(FindUIObject.DivPointRect.position.x, FindUIObject.DivPointRect.position.y);
        return linePoint * FindUIObject.DivPointRect.lossyScale.x + zero;
    }

    /// <summary>
    /// 获取线拓展延伸点（x轴或者y轴）
    /// </summary>
    /// <param name="startPos">起始点</param>
    /// <param name="endPos">结束点</param>
    /// <returns></returns>
    public static Vector2 GetDeshedLineExtendDir(Vector2 startPos, Vector2 endPos)
    {
        // The cursor is converted to model units and offered to the layout's point adsorption.
        Vector2 vect2 = PointToLinePoint(endPos);
        Vector2 vect3 = EnlargeUnitConvsion(vect2);
        Vector2 pos = vect3;
        Vector2 pos2;
        // A positive result means the cursor snapped; the adsorbed model point is narrowed and
        // mapped back to screen.
        if (CloseRegionManager.Instance.decorateLayout.GetPointAdsorption(vect3, out pos, out pos2) > 0)
        {
            vect3 = NarrowUnitConvsion(pos);
            vect2 = LinePointToPoint(vect3);
            return vect2;
        }
        // Without adsorption the raw cursor position is returned unchanged.
        return endPos;
    }
}
