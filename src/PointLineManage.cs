/*
 * Drives interactive drawing of a floor plan's walls on a UI canvas and keeps UI points, lines,
 * regions and scene elements in step with the hall layout held by CloseRegionManager. Each frame,
 * Update hit-tests left clicks through CheckIsDrawLine. DrawPointAndLine then turns the first
 * click into a layout point and later clicks into layout lines, while DrawLineLimitDirection and
 * LateUpdate draw the preview, snapping and same-axis guide. The layout reports adds, deletes,
 * modifications and finishes through the four handlers registered in InitData, and those handlers
 * build, move or destroy the matching UI objects. Drawing state (click count, the two endpoint
 * vectors, current point, selection, brush) is static and shared with other classes through the
 * static reset and cancel methods. Coordinates pass between screen space, line space under
 * pointAreaRect and layout units that are enlargeConversion times larger.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using FenvoVan;
using UnityEngine.EventSystems;
using System.Linq;

public class PointLineManage : MonoBehaviour
{
    /// <summary>
    /// Prefabs shared by every instance. They stay null until InitData loads them, and
    /// CreateUILine, CreateUIPoint and CreatUIPlane instantiate them, so those need InitData to
    /// have run first.
    /// </summary>
    static GameObject linePrefab;
    static GameObject pointPrefab;
    static GameObject planePrefab;
    /// <summary>
    /// The single preview line with its length readout, instantiated once under screenNode in
    /// InitData. It is shown while a segment is dragged and hidden by the cancel and reset paths.
    /// </summary>
    public static ScaleLine scaleLine;

    /// <summary>
    /// Read-only view for other classes; from outside, the count can only be reset through
    /// InitDrawState, SetNotDrawLineState or CancleDrawControll.
    /// </summary>
    public static int ClickCount { get { return clickCount; } }

    private Material material;
    /// <summary>
    /// Screen-space ends of the segment being drawn. [0] is the current start of the chain; [1] is
    /// the snapped cursor, rewritten each frame by DrawLineLimitDirection while clickCount is 1.
    /// </summary>
    public static Vector2[] vectors = new Vector2[2];
    /// <summary>
    /// 0 means no segment has been started; 1 means a start exists and the next left click commits
    /// a line. It is only incremented from 0, so it never exceeds 1.
    /// </summary>
    static int clickCount = 0;
    /// <summary>
    /// The UI point at the open end of the chain. PointEvent makes every newly added point current,
    /// and a right click removes it from the layout when CanDelete allows.
    /// </summary>
    public static UIPoint currPoint;
    public Texture2D CursorTexture;
    /// <summary>
    /// Static copy of CursorTexture made in InitState, so that static methods can set the drawing
    /// cursor. Its size gives a centred hotspot, e.g. 32×32 → (16, 16). The SetCursor calls read
    /// its width, so they throw while it is still null.
    /// </summary>
    public static Texture2D drawLineTexture;
    /// <summary>
    /// Set when the preview runs exactly along a line already leaving currPoint. While it is true,
    /// DrawPointAndLine ignores clicks and TouchDrawLine ignores touches.
    /// </summary>
    public static bool isRepeatLine = false;
    /// <summary>
    /// Distance threshold in screen units. The snapping tests multiply it by
    /// pointAreaRect.lossyScale.x, while MouseDrawLine compares raw screen differences against it
    /// as a minimum segment length.
    /// </summary>
    static float minPointSpacing = 18;
    /// <summary>
    /// Wall thickness in line space, passed to new lines and to the preview. Door elements also use
    /// it as their width, so doors match the wall.
    /// </summary>
    public static float PointWidth = 16;
    /// <summary>
    /// The point, line or plane last picked by CheckIsDrawLine. CancleSelectState restores its
    /// normal look before it is replaced or cleared.
    /// </summary>
    public static GameObject colliderObj = null;
    /// <summary>
    /// Layout units per line-space unit: with the default 50, the line-space point (2, 3) becomes
    /// (100, 150) in the layout.
    /// </summary>
    public static float enlargeConversion = 50;
    /// <summary>
    /// Computed once when the class is initialised (0.02 for the default 50). Assigning
    /// enlargeConversion later does not change this value unless it is assigned as well.
    /// </summary>
    public static float narrowConversion = 1 / enlargeConversion;
    /// <summary>
    /// Passed to each UIPoint's SetID when the point is created.
    /// </summary>
    public bool isShowPointText = false;

    /// <summary>
    /// The active tool. Only PointLine and CopyMeasuring are acted on in ManageDrawPointAndLine;
    /// with any other value, clicks only go through the selection hit test.
    /// </summary>
    public enum BrushType
    {
        None, PointLine, CopyMeasuring, China, Cut
    }
    public static BrushType brushType = BrushType.None;

    public enum SameAxisTipLineType
    {
        None, XAxis, YAxis
    }
    /// <summary>
    /// Written by CheckSameAxisLine during a drag and read in LateUpdate. YAxis gives a vertical
    /// guide through the cursor x; XAxis gives a horizontal guide through the cursor y.
    /// </summary>
    SameAxisTipLineType sameAxisTipLine;

    void Start()
    {
        InitData();
    }

    /// <summary>
    /// Must run before anything that instantiates the prefabs or uses scaleLine. InitState follows
    /// the scale line's creation because it hides it. The four handlers are registered last under
    /// the tag "UI", which OnDestroy also uses. Each call instantiates another ScaleLine and
    /// registers the handlers again.
    /// </summary>
    public void InitData()
    {
        // The material is created on the first call only, even if InitData runs again.
        if (material == null)
        {
            material = new Material(Shader.Find("Custom/DrawLine"));
        }
        linePrefab = Resources.Load<GameObject>(DrawClassifManage.prefabeDirectory2DPath + "line");
        pointPrefab = Resources.Load<GameObject>(DrawClassifManage.prefabeDirectory2DPath + "Point");
        planePrefab = Resources.Load<GameObject>(DrawClassifManage.prefabeDirectory2DPath + "Plane");
        scaleLine = Instantiate(Resources.Load<GameObject>(DrawClassifManage.prefabeDirectory2DPath + "ScaleLine")).GetComponent<ScaleLine>();
        scaleLine.transform.SetParent(FindUIObject.screenNode);
        scaleLine.InitData();
        InitState();
        CloseRegionManager.Instance.hallLayout.RegisterLineEvent(LineEvent, "UI");
        CloseRegionManager.Instance.hallLayout.RegisterPointEvent(PointEvent, "UI");
        CloseRegionManager.Instance.hallLayout.RegisterRegionEvent(PlaneEvent, "UI");
        CloseRegionManager.Instance.hallLayout.RegisterThingEvent(UIThingEvent, "UI");
    }

    /// <summary>
    /// Resets drawing and ends with the system cursor. InitDrawState sets the drawing cursor, then
    /// the last line replaces it with null, which Unity treats as the default cursor.
    /// </summary>
    public void InitState()
    {
        drawLineTexture = CursorTexture;
        scaleLine.gameObject.SetActive(false);
        InitDrawState();
        Cursor.SetCursor(null, new Vector2(drawLineTexture.width * 0.5f, drawLineTexture.height * 0.5f), CursorMode.Auto);
    }

    /// <summary>
    /// Static exit from drawing mode for other classes. It hides both the preview and the guide
    /// line, resets the chain, restores the system cursor and hides the drag handles. The property
    /// panel is hidden again when a scale target is still set.
    /// </summary>
    public static void SetNotDrawLineState()
    {
        scaleLine.gameObject.SetActive(false);
        FindUIObject.screenShowLine.gameObject.SetActive(false);
        InitDrawState();
        Cursor.SetCursor(null, new Vector2(drawLineTexture.width * 0.5f, drawLineTexture.height * 0.5f), CursorMode.Auto);
        FindUIObject.scalePointManage.HideDragPoint();
        if (ScalePointManage.target != null)
        {
            FindUIObject.show2DProperty.HideAtrribute();
        }
    }

    /// <summary>
    /// Returns to the state before a first click and deselects colliderObj. It leaves brushType
    /// untouched and sets the drawing cursor, so the tool stays active.
    /// </summary>
    public static void InitDrawState()
    {
        clickCount = 0;
        currPoint = null;
        vectors[0] = vectors[1] = Vector2.zero;
        isRepeatLine = false;
        if (colliderObj != null)
        {
            PointLineManage.CancleSelectState(colliderObj);
            if (FindUIObject.show2DProperty != null)
            {
                FindUIObject.show2DProperty.HideAtrribute();
            }
        }
        colliderObj = null;
        Cursor.SetCursor(drawLineTexture, new Vector2(drawLineTexture.width * 0.5f, drawLineTexture.height * 0.5f), CursorMode.Auto);
    }

    /// <summary>
    /// Handles only Add events, and only while a floor plan is being drawn. It builds a
    /// SceneElementData in line-space units and passes it, with the layout thing, to
    /// DrawClassifManage.LoadSceneElement.
    /// </summary>
    public static void UIThingEvent(CRThing cRThing, CREventType type)
    {
        if (FindUIObject.drawLineType != DrawLineUtility.DrawLineType.DrawFloorPlan)
            return;
        if (type == CREventType.Add)
        {
            SceneElementData sceneElementData = new SceneElementData();
            // Fallback when the thing type matches no case below; the element's name then stays
            // unset.
            UIThingElement.ElementType elementType = UIThingElement.ElementType.DoorWay;
            switch (cRThing.type)
            {
                case CRThingType.Stage:
                    elementType = UIThingElement.ElementType.Stage;
                    sceneElementData.Name = "舞台";
                    break;
                case CRThingType.Welcome:
                    elementType = UIThingElement.ElementType.Welcome;
                    sceneElementData.Name = "迎宾";
                    break;
                case CRThingType.Sign:
                    elementType = UIThingElement.ElementType.Sign;
                    sceneElementData.Name = "签到";
                    break;
                case CRThingType.Food:
                    elementType = UIThingElement.ElementType.Food;
                    sceneElementData.Name = "甜品";
                    break;
                case CRThingType.MainTable:
                    elementType = UIThingElement.ElementType.MainDesk;
                    sceneElementData.Name = "主桌";
                    break;
                case CRThingType.GuestTable:
                    elementType = UIThingElement.ElementType.GuestDesk;
                    sceneElementData.Name = "客桌";
                    break;
                case CRThingType.DoorOpening:
                    elementType = UIThingElement.ElementType.DoorWay;
                    sceneElementData.Name = "门洞";
                    break;
                case CRThingType.SingleDoor:
                    elementType = UIThingElement.ElementType.SingDoor;
                    sceneElementData.Name = "单开门";
                    break;
                case CRThingType.DoubleDoor:
                    elementType = UIThingElement.ElementType.DoubleDoor;
                    sceneElementData.Name = "双开门";
                    break;
                case CRThingType.MultipDoor:
                    elementType = UIThingElement.ElementType.MultiDoor;
                    sceneElementData.Name = "多开门";
                    break;
                case CRThingType.Pillar:
                    elementType = UIThingElement.ElementType.Pillar;
                    sceneElementData.Name = "立柱";
                    break;
                case CRThingType.TrussLight:
                    elementType = UIThingElement.ElementType.TrussLight;
                    sceneElementData.Name = "行架";
                    break;
            }
            sceneElementData.elementType = elementType;
            sceneElementData.Angle = cRThing.rotateAngle;
            // Layout position to screen: (5000, 2500) × 0.02 = (100, 50) in line space, which
            // LinePointToPoint then scales by pointAreaRect and offsets by its position.
            Vector2 vector = NarrowUnitConvsion(cRThing.position);
            sceneElementData.Pos = LinePointToPoint(vector);
            sceneElementData.Height = cRThing.sizeY;
            // Tables take length and width both from CRThingRule.TableSize.x and use unit scale,
            // whatever the thing's own size fields hold.
            if (elementType == UIThingElement.ElementType.MainDesk || elementType == UIThingElement.ElementType.GuestDesk)
            {
                sceneElementData.Length = CRThingRule.TableSize.x * narrowConversion;
                sceneElementData.Width = CRThingRule.TableSize.x * narrowConversion;
                sceneElementData.XScale = 1;
                sceneElementData.YScale = 1;
                DrawClassifManage.LoadSceneElement(sceneElementData, cRThing);
            }
            else
            {
                // Length is narrowed from layout units, e.g. sizeX 4000 → 80.
                sceneElementData.Length = cRThing.sizeX * narrowConversion;
                if (elementType == UIThingElement.ElementType.DoorWay || elementType == UIThingElement.ElementType.DoubleDoor ||
                    elementType == UIThingElement.ElementType.SingDoor || elementType == UIThingElement.ElementType.MultiDoor)
                {
                    // Doors take the wall thickness, so their width matches the line they sit on.
                    sceneElementData.Width = PointWidth;
                }
                else if (elementType == UIThingElement.ElementType.TrussLight)
                {
                    // Truss lights use a fixed width of 12 in line space.
                    sceneElementData.Width = 12;
                }
                else
                {
                    sceneElementData.Width = cRThing.width * narrowConversion;
                }
                // Non-table elements keep the layout thing's own scale.
                sceneElementData.XScale = cRThing.scale.x;
                sceneElementData.YScale = cRThing.scale.y;
                DrawClassifManage.LoadSceneElement(sceneElementData, cRThing);
            }
        }
    }

    void Update()
    {
        ManageDrawPointAndLine();
    }

    /// <summary>
    /// Resets the static drawing state, which outlives this component, then unregisters the four
    /// handlers under the same "UI" tag they were registered with.
    /// </summary>
    void OnDestroy()
    {
        InitState();
        CloseRegionManager.Instance.hallLayout.UnregisterLineEvent(LineEvent, "UI");
        CloseRegionManager.Instance.hallLayout.UnregisterPointEvent(PointEvent, "UI");
        CloseRegionManager.Instance.hallLayout.UnregisterRegionEvent(PlaneEvent, "UI");
        CloseRegionManager.Instance.hallLayout.UnregisterThingEvent(UIThingEvent, "UI");
    }

    /// <summary>
    /// Hit-tests the UI at screenPos and returns true when the topmost hit is a UIRayCastCollider
    /// or a UIThingElement on the hit object or its parent. A false return makes
    /// ManageDrawPointAndLine skip drawing for that frame. With isChange set, it also updates the
    /// selection; isCtrl extends the thing multi-selection instead of clearing it.
    /// </summary>
    public static bool CheckIsDrawLine(Vector2 screenPos, bool isChange = true, bool isCtrl = false)
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = screenPos;
        eventData.pressPosition = screenPos;
        List<RaycastResult> result = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, result);
        // Only result[0], the topmost hit in RaycastAll's sorted order, decides the outcome.
        if (result != null && result.Count > 0)
        {
            if (result[0].gameObject.GetComponent<UIRayCastCollider>())
            {
                if (isChange)
                {
                    // The previous collider is deselected only when a different one was hit, so
                    // clicking the same object keeps its highlight.
                    if (colliderObj != result[0].gameObject)
                    {
                        CancleSelectState(colliderObj);
                    }
                    colliderObj = result[0].gameObject;
                    // Selecting a collider drops any thing selection and hides the thing editor.
                    ScalePointManage.target = null;
                    UIThingElement.ClearTableList();
                    FindUIObject.thingEditorPanle.HidePanel();
                }
                return true;
            }
            else if (result[0].gameObject.GetComponent<UIThingElement>() || result[0].gameObject.transform.parent.GetComponent<UIThingElement>())
            {
                if (isChange)
                {
                    CancleSelectState(colliderObj);
                    colliderObj = null;
                    if (isCtrl)
                    {
                        var thingElement = result[0].gameObject.GetComponent<UIThingElement>();
                        if (thingElement)
                        {
                            // Starting a Ctrl multi-selection while one other thing is singly
                            // selected adds that thing first, so both end up in the list.
                            if (UIThingElement.seleTableList.Count == 0 && ScalePointManage.target != null && ScalePointManage.target != thingElement.transform)
                            {
                                var old = ScalePointManage.target.GetComponent<UIThingElement>();
                                old.AddMultiSelectTable();
                            }
                            // The element is looked up on the hit object only, so a hit on a child
                            // of a thing adds nothing here, though the method still returns true.
                            thingElement.AddMultiSelectTable();
                        }
                    }
                    else
                    {
                        // A plain click on a thing clears any multi-selection.
                        UIThingElement.ClearTableList();
                    }
                }
                return true;
            }
            else if (!result[0].gameObject.GetComponent<ThingEditorPanle>() &&
                  !result[0].gameObject.transform.parent.GetComponent<ThingEditorPanle>())
            {
                FindUIObject.thingEditorPanle.HidePanel();
            }
        }
        return false;
    }

    /// <summary>
    /// Restores the unselected look of a plane, line or point; null and other objects are ignored.
    /// The parameter hides the static field of the same name, so only the argument is changed. Line
    /// colours follow wallType 0, 1 or 2; any other wallType leaves the colour as it is.
    /// </summary>
    public static void CancleSelectState(GameObject colliderObj)
    {
        if (colliderObj != null)
        {
            if (colliderObj.GetComponent<UIPlane>())
            {
                var uiPlane = colliderObj.GetComponent<UIPlane>();
                uiPlane.SetHeight(false);
            }
            else if (colliderObj.GetComponent<UILine>())
            {
                UILine uiLineContent = colliderObj.GetComponent<UILine>();
                if (uiLineContent.Crline != null)
                {
                    if (uiLineContent.Crline.wallType == 0)
                    {
                        uiLineContent.SetColor(uiLineContent.normalColor, uiLineContent.bNormalColor);
                    }
                    else if (uiLineContent.Crline.wallType == 1)
                    {
                        uiLineContent.SetColor(uiLineContent.hideWallColor, uiLineContent.bHideColor);
                    }
                    else if (uiLineContent.Crline.wallType == 2)
                    {
                        uiLineContent.SetColor(uiLineContent.noShowWallColor, uiLineContent.bNoShowColor);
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
    /// Per-frame input for floor-plan drawing. A left click that CheckIsDrawLine rejects ends the
    /// frame early, so that frame neither draws nor updates the preview. Otherwise a left click
    /// adds a point or line and a right-button release cancels. The preview update runs every
    /// frame, not only on clicks.
    /// </summary>
    void ManageDrawPointAndLine()
    {
        if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.DrawFloorPlan)
        {
            // Holding left Control makes the hit test extend the thing multi-selection.
            if (Input.GetKey(KeyCode.LeftControl))
            {
                if (Input.GetMouseButtonDown(0))
                {
                    if (!CheckIsDrawLine(Input.mousePosition, true, true))
                        return;
                }
            }
            else
            {
                if (Input.GetMouseButtonDown(0))
                {
                    if (!CheckIsDrawLine(Input.mousePosition))
                        return;
                }
            }

            if (brushType == BrushType.PointLine || brushType == BrushType.CopyMeasuring)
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
            DrawLineLimitDirection();
        }
    }

    /// <summary>
    /// Touch counterpart of the first two clicks. One touch beginning with no start point sets
    /// vectors[0], and lifting it once a start exists commits a line. Touches are ignored while
    /// isRepeatLine is set.
    /// </summary>
    void TouchDrawLine()
    {
        if (Input.touchCount == 1 && !isRepeatLine)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                if (clickCount == 0)
                {
                    // The start is snapped onto the x or y of nearby points; if the selected
                    // collider is a UIPoint, the chain starts exactly at that point instead.
                    vectors[0] = CheckExistPointPosWithMinSpacing(Input.mousePosition);

                    if (colliderObj != null)
                    {
                        UIPoint uiPoint = colliderObj.GetComponent<UIPoint>();
                        if (uiPoint)
                        {
                            currPoint = uiPoint;
                            vectors[0] = currPoint.transform.position;
                        }
                    }
                    clickCount++;
                }
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                if (clickCount == 1)
                {
                    // vectors[1] holds whatever DrawLineLimitDirection wrote last.
                    MouseDrawLine();
                }
            }
        }

        if (Input.GetMouseButtonUp(1))
        {
            CancleDrawControll();
        }
    }

    /// <summary>
    /// Draws the same-axis guide after Update has recomputed sameAxisTipLine. The guide is hidden
    /// first every frame and shown again only while clickCount is 1, because sameAxisTipLine keeps
    /// its last value after a chain ends.
    /// </summary>
    void LateUpdate()
    {
        if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.DrawFloorPlan)
        {
            if (sameAxisTipLine == SameAxisTipLineType.None)
            {
                if (FindUIObject.screenShowLine.gameObject && FindUIObject.screenShowLine.gameObject.activeSelf)
                {
                    FindUIObject.screenShowLine.gameObject.SetActive(false);
                }
                return;
            }

            if (FindUIObject.screenShowLine.gameObject.activeSelf)
            {
                FindUIObject.screenShowLine.gameObject.SetActive(false);
            }

            if (clickCount == 1)
            {
                if (sameAxisTipLine == SameAxisTipLineType.YAxis)
                {
                    FindUIObject.screenShowLine.gameObject.SetActive(true);
                    // screenShowLine takes screen-centred coordinates. With Screen.width 1920 and
                    // cursor x 1200, the vertical guide runs at x = 240 from y −4000 to 4000.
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

    /// <summary>
    /// While a drawing brush has a start point, moves vectors[1] to the snapped cursor and
    /// refreshes the axis guide. It flags a repeat when the preview overlaps a line leaving
    /// currPoint, then redraws the preview.
    /// </summary>
    void DrawLineLimitDirection()
    {
        if (clickCount == 1)
        {
            if (brushType == BrushType.PointLine || brushType == BrushType.CopyMeasuring)
            {
                vectors[1] = GetDeshedLineExtendDir(vectors[0], Input.mousePosition);
                CheckSameAxisLine();
                if (currPoint != null)
                {
                    Vector2 currPointEndDir = (vectors[1] - vectors[0]).normalized;
                    List<UILine> pointContainLineList = currPoint.GetLineList();
                    for (int i = 0; i < pointContainLineList.Count; i++)
                    {
                        Vector2 perPointEndDir = Vector2.zero;
                        if (pointContainLineList[i].StartPoint != null && pointContainLineList[i].EndPoint != null)
                        {
                            if (currPoint == pointContainLineList[i].StartPoint)
                            {
                                perPointEndDir = (pointContainLineList[i].EndPoint.transform.position - currPoint.transform.position).normalized;
                            }
                            else if (currPoint == pointContainLineList[i].EndPoint)
                            {
                                perPointEndDir = (pointContainLineList[i].StartPoint.transform.position - currPoint.transform.position).normalized;
                            }

                            // The acos of the dot product of the two unit directions is the angle
                            // between the preview and the existing line. An angle of at most 0.001
                            // degrees means the new segment would lie on that line; e.g. a preview
                            // toward (1, 0) and a line to a point directly right of currPoint give
                            // acos(1) = 0.
                            float angle = Mathf.Acos(Vector2.Dot(currPointEndDir, perPointEndDir)) * Mathf.Rad2Deg;
                            if (Mathf.Abs(angle) <= 0.001f)
                            {
                                isRepeatLine = true;
                                // The loop stops at the first overlap, and each non-overlapping
                                // line resets the flag, so the result says whether any attached
                                // line overlaps.
                                break;
                            }
                            else
                            {
                                isRepeatLine = false;
                            }
                        }
                        else
                        {
                            Debug.Log("____StartPoint and EndPoint is null.");
                        }
                    }
                }
                scaleLine.gameObject.SetActive(true);
                // The preview lives under screenNode, so both ends are converted with
                // PointToScaleLine rather than to line space.
                scaleLine.ShowScaleLine(PointToScaleLine(vectors[0]), PointToScaleLine(vectors[1]), PointWidth, true);
            }
        }
    }

    /// <summary>
    /// Chooses a guide when the cursor lines up with another point, comparing screen distances
    /// against minPointSpacing × pointAreaRect.lossyScale.x (18 at scale 1). Example: start (100,
    /// 100), cursor (300, 105), other point (305, 400). Here |300−305| = 5 &lt; 18 and |300−100| =
    /// 200 ≥ 18, so YAxis is chosen.
    /// </summary>
    void CheckSameAxisLine()
    {
        sameAxisTipLine = SameAxisTipLineType.None;
        for (int i = 0; i < FindUIObject.pointAreaRect.childCount; i++)
        {
            Transform t = FindUIObject.pointAreaRect.GetChild(i);
            var pos = t.position;
            // A chain start is required and is itself skipped, so without currPoint no guide is
            // shown. The x alignment is tested before the y alignment for each point.
            if (currPoint != null && currPoint.transform != t)
            {
                // Previews shorter than the threshold on both axes never get a guide.
                if (Mathf.Abs(vectors[1].x - vectors[0].x) >= minPointSpacing * FindUIObject.pointAreaRect.lossyScale.x ||
                    Mathf.Abs(vectors[1].y - vectors[0].y) >= minPointSpacing * FindUIObject.pointAreaRect.lossyScale.x)
                {
                    if (Mathf.Abs(vectors[1].x - pos.x) < minPointSpacing * FindUIObject.pointAreaRect.lossyScale.x ||
                    Mathf.Abs(vectors[1].y - pos.y) < minPointSpacing * FindUIObject.pointAreaRect.lossyScale.x)
                    {
                        if (Mathf.Abs(vectors[1].x - pos.x) < minPointSpacing * FindUIObject.pointAreaRect.lossyScale.x)
                        {
                            if (Mathf.Abs(vectors[1].x - vectors[0].x) >= minPointSpacing * FindUIObject.pointAreaRect.lossyScale.x)
                            {
                                sameAxisTipLine = SameAxisTipLineType.YAxis;
                                break;
                            }
                        }
                        if (Mathf.Abs(vectors[1].y - pos.y) < minPointSpacing * FindUIObject.pointAreaRect.lossyScale.x)
                        {
                            if (Mathf.Abs(vectors[1].y - vectors[0].y) >= minPointSpacing * FindUIObject.pointAreaRect.lossyScale.x)
                            {
                                sameAxisTipLine = SameAxisTipLineType.XAxis;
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
    /// Snaps a screen position onto the x and/or y of nearby points, one axis at a time. A point
    /// within the threshold on both axes supplies both coordinates, and later children overwrite
    /// values from earlier ones. With threshold 18, pos (200, 150) and a point at (210, 400) give
    /// xValue 210, so the result is (210, 150).
    /// </summary>
    Vector3 CheckExistPointPosWithMinSpacing(Vector2 pos)
    {
        float xValue = 0;
        float yValue = 0;
        for (int i = 0; i < FindUIObject.pointAreaRect.childCount; i++)
        {
            Transform t = FindUIObject.pointAreaRect.GetChild(i);
            // A point lying exactly at pos is skipped.
            if (pos != new Vector2(t.position.x, t.position.y))
            {
                Vector2 posT = t.position;
                if (Mathf.Abs(pos.x - posT.x) < minPointSpacing * FindUIObject.pointAreaRect.lossyScale.x &&
                    Mathf.Abs(pos.y - posT.y) < minPointSpacing * FindUIObject.pointAreaRect.lossyScale.x)
                {
                    xValue = posT.x;
                    yValue = posT.y;
                }
                else if (Mathf.Abs(pos.x - posT.x) < minPointSpacing * FindUIObject.pointAreaRect.lossyScale.x)
                {
                    xValue = posT.x;
                }
                else if (Mathf.Abs(pos.y - posT.y) < minPointSpacing * FindUIObject.pointAreaRect.lossyScale.x)
                {
                    yValue = posT.y;
                }
            }
        }

        // During a chain only one axis may snap: a vertical previous segment (x within 0.1) takes
        // a nearby y, a horizontal one takes a nearby x. This keeps the segment on its axis.
        if(currPoint != null)
        {
            if(Mathf.Abs(vectors[0].x - vectors[1].x) <= 0.1f)
            {
                if(yValue != 0)
                {
                    pos = new Vector2(pos.x, yValue);
                }
            }
            else if(Mathf.Abs(vectors[0].y - vectors[1].y) <= 0.1f)
            {
                if(xValue != 0)
                {
                    pos = new Vector2(xValue, pos.y);
                }
            }
        }
        else
        {
            if (xValue != 0)
            {
                pos = new Vector2(xValue, pos.y);
            }

            if (yValue != 0)
            {
                pos = new Vector2(pos.x, yValue);
            }
        }

        // Returned as a Vector3 with z 0 through the implicit Vector2 conversion.
        return pos;
    }

    /// <summary>
    /// Left-click handler for the drawing brushes; it does nothing while the preview overlaps an
    /// existing line.
    /// </summary>
    void DrawPointAndLine()
    {
        if (!isRepeatLine)
        {
            if (clickCount == 0)
            {
                // First click: the raw cursor is converted to layout units and added as a point.
                // vectors[0] is then taken from the returned CRPoint's coordinates, so the preview
                // starts where the layout placed the point rather than at the raw cursor.
                vectors[0] = Input.mousePosition;

                Vector2 startPoint = PointToLinePoint(vectors[0]);
                Vector2 enlargeStart = EnlargeUnitConvsion(startPoint);

                CRPoint cRPoint = CloseRegionManager.Instance.hallLayout.AddPoint(enlargeStart.x, enlargeStart.y, true);
                Vector2 narrowStart = NarrowUnitConvsion(new Vector2(cRPoint.x, cRPoint.y));
                vectors[0] = LinePointToPoint(narrowStart);
                UIPoint endPoint = null;
                // currPoint is set here only if a UIPoint is already bound to that CRPoint, which
                // happens once PointEvent has built it.
                if (IsUIPointContainCRPoint(cRPoint, out endPoint))
                {
                    currPoint = endPoint;
                }
                clickCount++;
            }
            else if (clickCount == 1)
            {
                // Second click: PointLine commits a wall. CopyMeasuring ends the measurement,
                // leaves vectors holding the measured segment and opens the scale-ratio panel.
                if (brushType == BrushType.PointLine)
                {
                    MouseDrawLine();
                }
                else if (brushType == BrushType.CopyMeasuring)
                {
                    clickCount = 0;
                    FindUIObject.setScaleRatio.ShowSetPanle();
                }
            }
        }
    }

    /// <summary>
    /// Commits the previewed segment to the layout and continues the chain from its end. Segments
    /// shorter than minPointSpacing on both axes are dropped without changing state: (100,
    /// 100)→(110, 115) differs by 10 and 15, both under 18, so the click does nothing.
    /// </summary>
    void MouseDrawLine()
    {
        if (Mathf.Abs(vectors[1].x - vectors[0].x) < minPointSpacing &&
            Mathf.Abs(vectors[1].y - vectors[0].y) < minPointSpacing)
            return;

        Vector2 startPos = PointToLinePoint(vectors[0]);
        Vector2 endPos = PointToLinePoint(vectors[1]);
        Vector2 enlargeStart = EnlargeUnitConvsion(startPos);
        Vector2 enlargeEnd = EnlargeUnitConvsion(endPos);
        // StartLine takes layout units, so each screen end goes screen → line space → ×
        // enlargeConversion.
        CRLine cRLine = CloseRegionManager.Instance.hallLayout.StartLine(enlargeStart.x, enlargeStart.y, enlargeEnd.x, enlargeEnd.y);
        if (cRLine != null)
        {
            // On success the end becomes the next start, so consecutive clicks draw a polyline.
            vectors[0] = vectors[1];
            CRPoint point = cRLine.p2;
            UIPoint endPoint = null;
            if (IsUIPointContainCRPoint(point, out endPoint))
            {
                // An end point that already has more than one line means the segment joined
                // existing walls. The chain then ends and the preview is hidden; otherwise drawing
                // continues from that point.
                if (endPoint.GetLineList().Count > 1)
                {
                    clickCount = 0;
                    currPoint = null;
                    scaleLine.gameObject.SetActive(false);
                }
                else
                {
                    currPoint = endPoint;
                }
            }
        }
    }

    /// <summary>
    /// Line space to layout units, e.g. (3, 4) → (150, 200) with the default factor 50.
    /// </summary>
    static Vector2 EnlargeUnitConvsion(Vector2 vect)
    {
        Vector2 newVect = new Vector2(vect.x * enlargeConversion, vect.y * enlargeConversion);
        return newVect;
    }

    /// <summary>
    /// Layout units to line space, e.g. (150, 200) → (3, 4). It is the inverse of
    /// EnlargeUnitConvsion while narrowConversion equals 1/enlargeConversion.
    /// </summary>
    static Vector2 NarrowUnitConvsion(Vector2 vect)
    {
        Vector2 newVect = new Vector2(vect.x * narrowConversion, vect.y * narrowConversion);
        return newVect;
    }

    /// <summary>
    /// Linear search of pointAreaRect's children for the UIPoint bound to interPoint, matched by
    /// reference. Each child is read as a UIPoint.
    /// </summary>
    static bool IsUIPointContainCRPoint(CRPoint interPoint, out UIPoint endPoint)
    {
        endPoint = null;
        for (int i = 0; i < FindUIObject.pointAreaRect.childCount; i++)
        {
            UIPoint point = FindUIObject.pointAreaRect.GetChild(i).GetComponent<UIPoint>();
            if (point.crpoint == interPoint)
            {
                endPoint = point;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same linear search over lineAreaRect, matching UILine.Crline by reference.
    /// </summary>
    public static bool IsUILineContainCRLine(CRLine cRLine, out UILine uILine)
    {
        uILine = null;
        for (int i = 0; i < FindUIObject.lineAreaRect.childCount; i++)
        {
            UILine line = FindUIObject.lineAreaRect.GetChild(i).GetComponent<UILine>();
            if (line.Crline == cRLine)
            {
                uILine = line;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same linear search over planeAreaRect, matching UIPlane.cregion by reference.
    /// </summary>
    public static bool IsUIPlaneContainCRRegin(CRRegion cRRegion, out UIPlane uIPlane)
    {
        uIPlane = null;
        for (int i = 0; i < FindUIObject.planeAreaRect.childCount; i++)
        {
            UIPlane plane = FindUIObject.planeAreaRect.GetChild(i).GetComponent<UIPlane>();
            if (plane.cregion == cRRegion)
            {
                uIPlane = plane;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Right-click cancel. With PointLine and no chain in progress, it leaves the tool (brush None,
    /// system cursor, tip hidden). During a chain it only abandons the chain, asking the layout to
    /// remove the open point when CanDelete allows, and keeps the tool active. Any other brush
    /// leaves the tool.
    /// </summary>
    public static void CancleDrawControll()
    {
        if (brushType == BrushType.PointLine)
        {
            clickCount = 0;
            if (currPoint == null)
            {
                brushType = BrushType.None;
                Cursor.SetCursor(null, new Vector2(drawLineTexture.width * 0.5f, drawLineTexture.height * 0.5f), CursorMode.Auto);
                FindUIObject.drawClassicManage.tipControllNode.SetActive(false);
            }
            else
            {
                if (currPoint.crpoint.CanDelete())
                {
                    // Removal is requested from the layout; the UIPoint itself is destroyed by
                    // PointEvent when the matching Delete event arrives.
                    CloseRegionManager.Instance.hallLayout.RemovePoint(currPoint.crpoint);
                }
            }

            // The show-2D-ratio button is re-enabled only when OperationControll reports no lines
            // or elements left.
            if (OperationControll.IsNoneLineAndElement())
            {
                FindUIObject.topPanelManage.controllFuction.show2DRatoBut.interactable = true;
            }

            currPoint = null;
            isRepeatLine = false;
        }
        else
        {
            clickCount = 0;
            currPoint = null;
            isRepeatLine = false;
            if (OperationControll.IsNoneLineAndElement())
            {
                FindUIObject.topPanelManage.controllFuction.show2DRatoBut.interactable = true;
            }
            brushType = BrushType.None;
            Cursor.SetCursor(null, new Vector2(drawLineTexture.width * 0.5f, drawLineTexture.height * 0.5f), CursorMode.Auto);
            FindUIObject.drawClassicManage.tipControllNode.SetActive(false);
        }
        scaleLine.gameObject.SetActive(false);
    }

    /// <summary>
    /// Mirrors layout point events onto UI points while a floor plan is being drawn.
    /// </summary>
    void PointEvent(CRPoint crpoint, CREventType type)
    {
        if (FindUIObject.drawLineType != DrawLineUtility.DrawLineType.DrawFloorPlan)
            return;
        switch (type)
        {
            case CREventType.Add:
                UIPoint point = CreateUIPoint(crpoint);
                if (point)
                {
                    point.crpoint = crpoint;
                    // Each newly added point becomes currPoint, the open end used by the repeat
                    // check and the right-click cancel.
                    currPoint = point;
                }
                break;
            case CREventType.Delete:
                UIPoint endPoint = null;
                if (IsUIPointContainCRPoint(crpoint, out endPoint))
                {
                    // DestroyImmediate removes the object at once, so later searches in the same
                    // frame no longer find it.
                    DestroyImmediate(endPoint.gameObject);
                }
                break;
            case CREventType.Modify:
                UIPoint uIPoint = null;
                if (IsUIPointContainCRPoint(crpoint, out uIPoint))
                {
                    // Moves the point to its new screen position and rebuilds each attached line
                    // from its CRLine ends in p1, p2 order, whichever end moved.
                    Vector2 tempPos = NarrowUnitConvsion(crpoint.point);
                    uIPoint.transform.position = LinePointToPoint(tempPos);

                    for (int i = 0; i < uIPoint.GetLineList().Count; i++)
                    {
                        UILine lineTemp = uIPoint.GetLineList()[i].GetComponent<UILine>();
                        Vector2 lineP1 = NarrowUnitConvsion(lineTemp.Crline.p1.point);
                        Vector2 lineP2 = NarrowUnitConvsion(lineTemp.Crline.p2.point);
                        if (lineTemp.StartPoint == uIPoint)
                        {
                            lineTemp.SetLineEndPoint(lineP1, lineP2, lineTemp.Width);
                        }
                        else if (lineTemp.EndPoint == uIPoint)
                        {
                            lineTemp.SetLineEndPoint(lineP1, lineP2, lineTemp.Width);
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Returns the existing UIPoint if the CRPoint already has one; otherwise it builds one at the
    /// point's screen position. The id is the name without its first character, e.g. a name like
    /// "X12" gives 12, and int.Parse throws a FormatException if the rest is not an integer.
    /// </summary>
    UIPoint CreateUIPoint(CRPoint rPoint)
    {
        UIPoint point = null;
        if (!IsUIPointContainCRPoint(rPoint, out point))
        {
            point = Instantiate(pointPrefab).GetComponent<UIPoint>();
            point.transform.SetParent(FindUIObject.pointAreaRect);
            (point.transform as RectTransform).localScale = Vector2.one;
            int id = int.Parse(rPoint.name.Substring(1, rPoint.name.Length - 1));
            point.SetID(id, isShowPointText);
            Vector2 narrowVect = NarrowUnitConvsion(new Vector2(rPoint.x, rPoint.y));
            Vector2 vect = LinePointToPoint(narrowVect);
            point.transform.position = vect;
        }
        return point;
    }

    /// <summary>
    /// Mirrors layout regions onto UIPlanes. Region corners without a UIPoint are left out.
    /// </summary>
    void PlaneEvent(CRRegion cRRegion, CREventType type)
    {
        if (FindUIObject.drawLineType != DrawLineUtility.DrawLineType.DrawFloorPlan)
            return;
        switch (type)
        {
            case CREventType.Add:
                List<UIPoint> pointList = new List<UIPoint>();
                for (int i = 0; i < cRRegion.withPoints.Count; i++)
                {
                    UIPoint tempPoint = null;
                    if (IsUIPointContainCRPoint(cRRegion.withPoints[i], out tempPoint))
                    {
                        pointList.Add(tempPoint);
                    }
                }
                // CreatUIPlane returns null for fewer than three matched corners, so no plane is
                // added.
                UIPlane plane = CreatUIPlane(pointList, cRRegion);
                if (plane)
                {
                    plane.SetData();
                }
                break;
            case CREventType.Delete:
                UIPlane endPlane = null;
                if (IsUIPlaneContainCRRegin(cRRegion, out endPlane))
                {
                    endPlane.DeleteUpdataScaleLine();
                    endPlane.DestroyShowLable();
                    DestroyImmediate(endPlane.gameObject);
                }
                break;
            case CREventType.Modify:
                UIPlane uIPlane = null;
                if (IsUIPlaneContainCRRegin(cRRegion, out uIPlane))
                {
                    // Modify adds new corners to PointList without removing old ones, then passes
                    // the corners in region order to SetPlanePoint.
                    List<UIPoint> tempList = new List<UIPoint>();
                    for (int i = 0; i < cRRegion.withPoints.Count; i++)
                    {
                        UIPoint tempPoint = null;
                        if (IsUIPointContainCRPoint(cRRegion.withPoints[i], out tempPoint))
                        {
                            if (!uIPlane.PointList.Contains(tempPoint))
                            {
                                uIPlane.PointList.Add(tempPoint);
                            }
                            tempList.Add(tempPoint);
                        }
                    }
                    uIPlane.SetPlanePoint(tempList, cRRegion);
                }
                break;
        }
    }

    /// <summary>
    /// A region needs at least three corners. The plane rect is stretched to screenNode's size at
    /// zero anchored position and given the white cover texture. It is faded to copyImageAlpha when
    /// both IsHallCopyImage and IsShowCopyImage are set.
    /// </summary>
    static UIPlane CreatUIPlane(List<UIPoint> points, CRRegion cRRegion)
    {
        UIPlane plane = null;
        if (points.Count > 2)
        {
            plane = Instantiate(planePrefab).GetComponent<UIPlane>();
            RectTransform rect = plane.GetComponent<RectTransform>();
            rect.SetParent(FindUIObject.planeAreaRect);
            rect.GetComponent<RectTransform>().localScale = Vector2.one;
            rect.anchoredPosition = Vector2.zero;
            rect.sizeDelta = new Vector2(FindUIObject.screenNode.rect.width, FindUIObject.screenNode.rect.height);
            Texture t1 = Resources.Load<Texture>("CodeModel/Covers/white");
            plane.SetPlaneTexture(t1, false);
            plane.SetPlanePoint(points, cRRegion);
            if (FindUIObject.IsHallCopyImage && FindUIObject.IsShowCopyImage)
            {
                plane.SetAlpha(FindUIObject.copyImageAlpha);
            }
        }
        return plane;
    }

    /// <summary>
    /// Mirrors layout lines onto UILines and updates the doors attached to them; Finish rebuilds
    /// every wall mesh and re-attaches doors.
    /// </summary>
    void LineEvent(CRLine cRLine, CREventType type)
    {
        if (FindUIObject.drawLineType != DrawLineUtility.DrawLineType.DrawFloorPlan)
            return;
        switch (type)
        {
            case CREventType.Add:
                // Built from layout coordinates, then linked both ways to its end points so that
                // point and line can find each other.
                UILine line = CreateUILine(cRLine.p1.point, cRLine.p2.point);
                if (line)
                {
                    line.name = cRLine.name;
                    line.Crline = cRLine;
                    UIPoint startPoint = null;
                    if (IsUIPointContainCRPoint(cRLine.p1, out startPoint))
                    {
                        line.StartPoint = startPoint;
                        line.StartPoint.AddLine(line);
                    }

                    UIPoint endPoint = null;
                    if (IsUIPointContainCRPoint(cRLine.p2, out endPoint))
                    {
                        line.EndPoint = endPoint;
                        line.EndPoint.AddLine(line);
                    }
                    // Mesh rendering stays off until a Finish event has computed the corner
                    // angles.
                    line.IsRenderMesh = false;
                }
                break;
            case CREventType.Delete:
                UILine uILine = null;
                if (IsUILineContainCRLine(cRLine, out uILine))
                {
                    // Unlinks the line from both points, then deletes doors whose position no
                    // longer lies on any layout line; doors still on another line are kept.
                    if (uILine.StartPoint != null && uILine.EndPoint != null)
                    {
                        uILine.StartPoint.RemoveLine(uILine);
                        uILine.EndPoint.RemoveLine(uILine);

                        foreach (RectTransform item in uILine.DoorList)
                        {
                            UIThingElement thingElement = item.GetComponent<UIThingElement>();
                            CRLine pointInOnLine = CloseRegionManager.Instance.hallLayout.GetLineIncludePoint(thingElement.CrThing.position);
                            if (pointInOnLine == null)
                            {
                                FindUIObject.scalePointManage.SetParentAndHide();
                                CloseRegionManager.Instance.hallLayout.DeleteThing(thingElement.CrThing);
                                DestroyImmediate(item.gameObject);
                            }
                        }
                        uILine.DoorList.Clear();
                        uILine.DestroyScaleLine();
                        DestroyImmediate(uILine.gameObject);
                    }
                    else
                    {
                        Debug.Log("_____uILine.StartPoint and uILine.EndPoint is null.");
                    }
                    uILine.IsRenderMesh = false;
                }
                break;
            case CREventType.Modify:
                UILine uiLine = null;
                if (IsUILineContainCRLine(cRLine, out uiLine))
                {
                    if (uiLine.StartPoint != null && uiLine.StartPoint != null)
                    {
                        UIPoint tempPoint = null;
                        // If StartPoint's CRPoint is no longer an end of the line, StartPoint is
                        // rebound to the end not held by EndPoint; e.g. with EndPoint on p1, it
                        // moves to p2. Otherwise the same check is made for EndPoint, so at most
                        // one end is rebound per event.
                        if (uiLine.StartPoint.crpoint != cRLine.p1 && uiLine.StartPoint.crpoint != cRLine.p2)
                        {
                            CRPoint pointTemp = cRLine.p1;
                            if (uiLine.EndPoint.crpoint == cRLine.p1)
                            {
                                pointTemp = cRLine.p2;
                            }

                            if (IsUIPointContainCRPoint(pointTemp, out tempPoint))
                            {
                                uiLine.StartPoint.RemoveLine(uiLine);
                                uiLine.StartPoint = tempPoint;
                                uiLine.StartPoint.AddLine(uiLine);
                            }
                        }
                        else if (uiLine.EndPoint.crpoint != cRLine.p1 && uiLine.EndPoint.crpoint != cRLine.p2)
                        {
                            CRPoint pointTemp = cRLine.p1;
                            if (uiLine.StartPoint.crpoint == cRLine.p1)
                            {
                                pointTemp = cRLine.p2;
                            }

                            if (IsUIPointContainCRPoint(pointTemp, out tempPoint))
                            {
                                uiLine.EndPoint.RemoveLine(uiLine);
                                uiLine.EndPoint = tempPoint;
                                uiLine.EndPoint.AddLine(uiLine);
                            }
                        }
                        // StartPos and EndPos go through PointToLinePoint, so they are treated as
                        // screen positions and converted back to line space.
                        uiLine.SetLineEndPoint(PointToLinePoint(uiLine.StartPos), PointToLinePoint(uiLine.EndPos), uiLine.Width);

                        // The doors are copied to a list first, and each one is handed to
                        // whichever layout line now contains its position.
                        List<RectTransform> rectTempList = new List<RectTransform>();
                        for (int i = 0; i < uiLine.DoorList.Count; i++)
                        {
                            Transform trans = uiLine.DoorList[i].transform;
                            rectTempList.Add(trans as RectTransform);
                        }

                        for (int i = 0; i < rectTempList.Count; i++)
                        {
                            UIThingElement thingElement = rectTempList[i].GetComponent<UIThingElement>();
                            CRLine ponitOnLine = CloseRegionManager.Instance.hallLayout.GetLineIncludePoint(thingElement.CrThing.position);
                            if (ponitOnLine != null)
                            {
                                UILine lineTemp = null;
                                if (IsUILineContainCRLine(ponitOnLine, out lineTemp))
                                {
                                    lineTemp.AddDoorList(uiLine.DoorList[i]);
                                }
                            }
                        }
                    }
                    else
                    {
                        Debug.Log("_____uILine.StartPoint and uILine.StartPoint is null.");
                    }
                    uiLine.IsRenderMesh = false;
                }
                break;
            case CREventType.Finish:
                // Finish: for each line, tempPointInLine is the CR end bound to StartPoint. Corner
                // angles are gathered looking out from both ends, and then the mesh is rebuilt.
                for (int i = 0; i < FindUIObject.lineAreaRect.childCount; i++)
                {
                    UILine uILines = FindUIObject.lineAreaRect.GetChild(i).GetComponent<UILine>();
                    if (uILines != null && uILines.Crline != null)
                    {
                        CRPoint tempPointInLine = null;
                        CRPoint outPointInLine = null;
                        if (uILines.StartPoint.crpoint == uILines.Crline.p1)
                        {
                            tempPointInLine = uILines.Crline.p1;
                            outPointInLine = uILines.Crline.p2;
                        }
                        else
                        {
                            tempPointInLine = uILines.Crline.p2;
                            outPointInLine = uILines.Crline.p1;
                        }

                        uILines.angeLists.Clear();
                        uILines.angeLists = HotelGeneraterManage.instance.GetLinesAngle(tempPointInLine, outPointInLine, false);
                        uILines.angeLists.AddRange(HotelGeneraterManage.instance.GetLinesAngle(outPointInLine, tempPointInLine, true));
                        uILines.SetMeshData();
                        // wallType indexes the wall name list; out-of-range values fall back to
                        // entry 0.
                        if (uILines.Crline.wallType >= 0 && uILines.Crline.wallType < FindUIObject.wallList.Count)
                        {
                            uILines.WallName = FindUIObject.wallList[uILines.Crline.wallType];
                        }
                        else
                        {
                            uILines.WallName = FindUIObject.wallList[0];
                        }
                        uILines.IsRenderMesh = true;
                    }
                }

                // Door-type elements re-attach to lines only after every wall mesh has been
                // rebuilt.
                for (int i = 0; i < FindUIObject.thingElement.childCount; i++)
                {
                    UIThingElement thingElement = FindUIObject.thingElement.GetChild(i).GetComponent<UIThingElement>();
                    if (thingElement != null)
                    {
                        if (thingElement.elementType == UIThingElement.ElementType.DoorWay ||
                            thingElement.elementType == UIThingElement.ElementType.DoubleDoor ||
                            thingElement.elementType == UIThingElement.ElementType.SingDoor ||
                            thingElement.elementType == UIThingElement.ElementType.MultiDoor)
                        {
                            thingElement.SorptionLine(false);
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Takes layout coordinates and narrows them to line space. The rect is stretched over
    /// screenNode's size so the line draws in the shared line space.
    /// </summary>
    UILine CreateUILine(Vector2 start, Vector2 end)
    {
        UILine line = Instantiate(linePrefab).GetComponent<UILine>();
        RectTransform rect = line.GetComponent<RectTransform>();
        rect.SetParent(FindUIObject.lineAreaRect);
        rect.localScale = Vector2.one;
        rect.anchoredPosition = Vector2.zero;
        Vector2 narrowStart = NarrowUnitConvsion(start);
        Vector2 narrowEnd = NarrowUnitConvsion(end);
        line.SetLineEndPoint(narrowStart, narrowEnd, PointWidth);
        rect.sizeDelta = new Vector2(FindUIObject.screenNode.rect.width, FindUIObject.screenNode.rect.height);
        return line;
    }

    /// <summary>
    /// 平面图所有点的包围盒(屏幕坐标)
    /// </summary>
    public static void GetMinMaxPos(out Vector2 minPos, out Vector2 maxPos)
    {
        minPos = OperationControll.GetAllPointMinPos();
        maxPos = OperationControll.GetAllPointMaxPos();
    }

    /// <summary>
    /// Screen to screenNode-local coordinates: subtract screenNode's position and divide by its x
    /// scale.
    /// </summary>
    public static Vector2 PointToScaleLine(Vector2 point)
    {
        Vector2 anchor = new Vector2(FindUIObject.screenNode.position.x, FindUIObject.screenNode.position.y);
        return new Vector2(point.x - anchor.x, point.y - anchor.y) / FindUIObject.screenNode.lossyScale.x;
    }

    /// <summary>
    /// Screen to line space, e.g. anchor (500, 300), scale 2 and point (600, 400) give (50, 50).
    /// </summary>
    public static Vector2 PointToLinePoint(Vector2 point)
    {
        Vector2 anchor = new Vector2(FindUIObject.pointAreaRect.position.x, FindUIObject.pointAreaRect.position.y);
        return new Vector2(point.x - anchor.x, point.y - anchor.y) / FindUIObject.pointAreaRect.lossyScale.x;
    }

    /// <summary>
    /// Inverse of PointToLinePoint: (50, 50) × 2 + (500, 300) = (600, 400). Only lossyScale.x is
    /// used, so both axes are scaled alike.
    /// </summary>
    public static Vector2 LinePointToPoint(Vector2 linePoint)
    {
        Vector2 anchor = new Vector2(FindUIObject.pointAreaRect.position.x, FindUIObject.pointAreaRect.position.y);
        return linePoint * FindUIObject.pointAreaRect.lossyScale.x + anchor;
    }

    /// <summary>
    /// Snaps the cursor through the layout's GetPointAdsorption in layout units. A positive result
    /// replaces the cursor with the first adjusted point converted back to screen space; otherwise
    /// endPos is returned unchanged.
    /// </summary>
    public static Vector2 GetDeshedLineExtendDir(Vector2 startPos, Vector2 endPos)
    {
        Vector2 linePoint = PointToLinePoint(endPos);
        Vector2 enlargeCurrent = EnlargeUnitConvsion(linePoint);

        Vector2 tempPoint = enlargeCurrent;
        Vector2 tempPoint2;
        int ret = CloseRegionManager.Instance.hallLayout.GetPointAdsorption(enlargeCurrent, out tempPoint, out tempPoint2);
        if (ret > 0)
        {
            enlargeCurrent = NarrowUnitConvsion(tempPoint);
            linePoint = LinePointToPoint(enlargeCurrent);
            return linePoint;
        }
        return endPos;
    }
}
