/*
 * Shows one placed object on a 2D floor plan as a UI rectangle and keeps it in sync with a layout
 * model object (cRThing). Pointer drags, clicks and the Flying pick-up state move the rectangle.
 * Each move goes through the onDrag callback, which Awake sets to SetPosition, and then through
 * SorptionLine, which asks the layout for a snapped position and shows guide lines. Setters for
 * Length, Width, Angle and the scales write straight to the RectTransform. SetCrThingData converts
 * those screen values into layout units with enlargeConversion, writes them to the model and reads
 * the resulting values back with narrowConversion. A static selectList, shared by every instance,
 * tracks multi-selection.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using FenvoVan;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ThingElement : MonoBehaviour, IPointerClickHandler, IDragHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Ground elements move only through pointer drag events. A Flying element is moved by Update
    /// to follow the mouse every frame until a left click drops it or a right-button release
    /// deletes it.
    /// </summary>
    public enum PickUpState
    {
        Ground, //地面
        Flying,//空中悬空
    }

    public enum ThingType
    {
        SkyElement, // 天花板物件
        WallElement, // 墙面物件
        FloorThing,
    }

    [SerializeField]
    private float _width;
    /// <summary>
    /// _length pairs with the rect's horizontal size and _width with its vertical size, as GetData
    /// and SetLW show, so keep that pairing when changing either.
    /// </summary>
    [SerializeField]
    private float _length;
    [SerializeField]
    private float _height;
    /// <summary>
    /// Stored with the opposite sign to the transform's z rotation: SetAngle writes -_angle and
    /// GetData reads back -z, so an angle of 30 gives a local z of -30 (shown as 330).
    /// </summary>
    [SerializeField]
    private float _angle;
    [SerializeField]
    private float _xScale;
    [SerializeField]
    private float _yScale;
    /// <summary>
    /// In screen units; SetCrThingData multiplies it by enlargeConversion to get the model's
    /// offsetHeight.
    /// </summary>
    [SerializeField]
    private float _offHeight = 0;
    private string _name = string.Empty;
    private FenvoVan.CRThing cRThing;

    public ThingType thingType;
    public PickUpState pickUpState;
    public float minWidth = 30;
    public float minHeight = 30;
    private RectTransform rect;
    /// <summary>
    /// Receives the new screen position to apply. DragAndSorption does nothing while this is null.
    /// </summary>
    private Action<Vector2> onDrag;

    private static Color heightColor = new Color(254f/255f, 62f/255f, 98f/255f ,1);
    private static Color normalColor = Color.white;
    /// <summary>
    /// Members are tinted heightColor while they are listed and are reset to white when removed or
    /// cleared.
    /// </summary>
    public static List<ThingElement> selectList = new List<ThingElement>();
    private ThingFrameLine thingFrameLine;
    public string Name { get => _name; set => _name = value; }
    /// <summary>
    /// Setting Width or Length resizes the rect at once through SetLW, while Height and OffHeight
    /// are only stored.
    /// </summary>
    public float Width { get => _width; set { _width = value; SetLW(); } }
    public float Length { get => _length; set { _length = value; SetLW(); } }
    public float Height { get => _height; set { _height = value; } }
    public float Angle { get => _angle; set { _angle = value; SetAngle(); } }
    public float XScale { get => _xScale; set { _xScale = value; SetXScale(); } }
    public float YScale { get => _yScale; set { _yScale = value; SetYScale(); } }
    public float OffHeight { get => _offHeight; set => _offHeight = value; }
    public FenvoVan.CRThing CrThing { get => cRThing; set => cRThing = value; }

    /// <summary>
    /// Copies the GameObject name and the rect's current size, rotation and scale into the fields
    /// without touching cRThing. It needs rect, so call it only after Awake.
    /// </summary>
    public void GetData()
    {
        _name = gameObject.name;
        _length = rect.rect.width;
        _width = rect.rect.height;
        _angle = -this.transform.localEulerAngles.z;
        _xScale = this.transform.localScale.x;
        _yScale = this.transform.localScale.y;
    }

    /// <summary>
    /// Reads the rect's current size, for example after it was stretched, refreshes the property
    /// panel, reapplies the size and pushes the result to the model.
    /// </summary>
    public void GetChangeValue()
    {
        _length = rect.rect.width;
        _width = rect.rect.height;
        FindUIObject.propertyManage.ShowPanle(this.transform);
        rect.sizeDelta = new Vector2(_length, _width);
        SetCrThingData();
    }


    /// <summary>
    /// Needs a child named LineNode that carries a ThingFrameLine; otherwise the GetComponent call
    /// on the missing child throws.
    /// </summary>
    private void Awake()
    {
        rect = GetComponent<RectTransform>();
        thingFrameLine = transform.Find("LineNode").GetComponent<ThingFrameLine>();
        OnDrag((positon) =>
        {
            SetPosition(positon);
        });
    }

    private void Start()
    {

    }

    private void Update()
    {
        if (pickUpState == PickUpState.Flying)
        {
            if (rect != null)
            {
                // Moves and snaps before the button checks, so a left-click drop lands on the
                // position snapped in that same frame.
                DragAndSorption(Input.mousePosition);
                if (Input.GetMouseButtonDown(0))
                {
                    pickUpState = PickUpState.Ground;
                }
                else if (Input.GetMouseButtonUp(1))
                {
                    // A right-button release while Flying cancels placement by deleting the
                    // element, its model and its 3D object; CopyElement leaves new copies in this
                    // state.
                    DeleteObject();
                }
            }
            else
            {
                Debug.Log("rect is null");       
            }
        }
    }

    //吸附边线绘制
    public void SorptionLine(bool isFirst = false)
    {
        Vector2 _showType = Vector2.zero;
        Vector2 _upDowmType = Vector2.zero;

        // Converts the world position to plan coordinates, then scales it into model units so it
        // can be compared with the layout.
        Vector2 p1 = DivideManage.PointToLinePoint((Vector2)this.transform.position) * DivideManage.enlargeConversion;
        // A return of 0 means no snap. Otherwise _showType holds the snapped position in model
        // units, and the type picks which guide lines to show.
        int type = CloseRegionManager.Instance.decorateLayout.GetThingAdsorption(p1, out _showType, out _upDowmType, CrThing);
        if (type!=0)
        {
            // Scales the snapped position back down and turns it into a world position before
            // moving the rect.
            Vector2 showX = _showType * DivideManage.narrowConversion;

            rect.transform.position = (Vector3)DivideManage.LinePointToPoint(showX);
            // Type 3 draws a vertical guide and type 4 a horizontal one; types 1 and 2 draw both.
            // Positions are shifted by half the screen size to make them relative to the screen
            // centre, and the lines span ±4000.
            if (type == 3)
            {
                FindUIObject.sorptionLineX.gameObject.SetActive(true);
                FindUIObject.sorptionLineX.SetLine(new Vector2(rect.transform.position.x - Screen.width * 0.5f,-4000), new Vector2(rect.transform.position.x - Screen.width * 0.5f, 4000), 1);
            }
            else if (type == 4)
            {
                FindUIObject.sorptionLineX.gameObject.SetActive(true);
                FindUIObject.sorptionLineX.SetLine(new Vector2(-4000, rect.transform.position.y - Screen.height * 0.5f), new Vector2(4000, rect.transform.position.y - Screen.height * 0.5f), 1);
            }
            else if (type == 2|| type == 1)
            {
                FindUIObject.sorptionLineX.gameObject.SetActive(true);
                FindUIObject.sorptionLineY.gameObject.SetActive(true);
                FindUIObject.sorptionLineX.SetLine(new Vector2(rect.transform.position.x - Screen.width * 0.5f, -4000), new Vector2(rect.transform.position.x - Screen.width * 0.5f, 4000), 1);
                FindUIObject.sorptionLineY.SetLine(new Vector2(-4000, rect.transform.position.y - Screen.height * 0.5f), new Vector2(4000, rect.transform.position.y - Screen.height * 0.5f), 1);
            }
            // Writes the snapped position to the model so the model matches what is on screen.
            SetCrThingData();
        }
        else
        {
            FindUIObject.sorptionLineX.gameObject.SetActive(false);
            FindUIObject.sorptionLineY.gameObject.SetActive(false);
        }
    }

    public void SetCrThingData()
    {
        if (cRThing != null)
        {
            var lp = DivideManage.PointToLinePoint((Vector2)this.transform.position);
            var p = new Vector2(lp.x * DivideManage.enlargeConversion, lp.y * DivideManage.enlargeConversion);
            // Example: a Length of 50 becomes 50 × enlargeConversion model units; narrowConversion
            // reverses this on the way back.
            float len = Length * DivideManage.enlargeConversion;
            cRThing.position = p;
            cRThing.rotateAngle = Angle;
            cRThing.sizeX = len;
            CrThing.offsetHeight = OffHeight * DivideManage.enlargeConversion;
            float h = Height * DivideManage.enlargeConversion;
            Vector2 size = new Vector2(Length,Width) * DivideManage.enlargeConversion;
            // The layout applies size, then rotation, then position, in the order of these calls.
            CloseRegionManager.Instance.decorateLayout.SetThingSize(cRThing, size,h);
            CloseRegionManager.Instance.decorateLayout.SetThingRotation(cRThing, cRThing.rotateAngle);
            // Reads the model's size, height, offset and angle back after the layout calls.
            // Assigning Length and Width runs SetLW, so the rect shows whatever size the layout
            // kept.
            Length = cRThing.size.x * DivideManage.narrowConversion;
            Width = cRThing.size.y * DivideManage.narrowConversion;
            Height = cRThing.sizeHeight* DivideManage.narrowConversion;
            OffHeight = CrThing.offsetHeight * DivideManage.narrowConversion;
            Angle = cRThing.rotateAngle;
            CloseRegionManager.Instance.decorateLayout.SetThingPosition(cRThing, cRThing.position, true, CrThing.offsetHeight);
        }
    }

    /// <summary>
    /// Toggles membership: the first call adds the element and tints it, and a second call removes
    /// it and restores white. The element needs an Image component.
    /// </summary>
    public static void AddMultiSelectTable(ThingElement uIThing)
    {
        if (!selectList.Contains(uIThing))
        {
            uIThing.GetComponent<Image>().color = heightColor;
            selectList.Add(uIThing);
        }
        else
        {
            uIThing.GetComponent<Image>().color = normalColor;
            selectList.Remove(uIThing);
        }
    }

    public static void ClearTableList()
    {
        if (selectList.Count > 0)
        {
            // Walks the list backwards and skips entries whose GameObject has been destroyed,
            // because Unity's bool test on them is false, then empties the list.
            for (int i = selectList.Count - 1; i >= 0; i--)
            {
                if (selectList[i])
                {
                    ThingElement temp = selectList[i].GetComponent<ThingElement>();
                    temp.GetComponent<Image>().color = normalColor;
                }
            }
            selectList.Clear();
        }

    }

    /// <summary>
    /// Resizes and rotates the element to the largest rectangle GetMaxRectInRegion finds in the
    /// plane that contains it. If no plane contains it, nothing changes.
    /// </summary>
    public void AdaptAreaSize()
    {
        UIPlane p = GetInsidePlane();
        if (p == null) {
            return;
        }

        CRRectEx rt = CRUtilityEx.GetMaxRectInRegion(p.cregion, true);
        
        // rt.center is in model units; it is scaled down and converted to a world position.
        Vector2 size = rt.center * DivideManage.narrowConversion;
        Vector2 pos = DivideManage.LinePointToPoint(size);

        Length = rt.size.x * DivideManage.narrowConversion;
        Width = rt.size.y * DivideManage.narrowConversion;
        Angle = rt.rotatingAngle;
        rect.position = pos;

        SetCrThingData();
        FindUIObject.propertyManage.ShowPanle(this.transform);
    }


 

    /// <summary>
    /// Tests each child plane of DivPlaneRect against the element's four rotated corners and keeps
    /// only planes that contain all four. minPlane is set as soon as any plane qualifies, so the
    /// result is the smallest containing plane, or null if none contains it.
    /// </summary>
    private UIPlane GetInsidePlane() {

        UIPlane minPlane = null;
        UIPlane MaxPlane = null;
        for (int i = 0; i < FindUIObject.DivPlaneRect.childCount; i++)
        {
            UIPlane uIPlane = FindUIObject.DivPlaneRect.GetChild(i).GetComponent<UIPlane>();
            List<Vector2> list=uIPlane.GetVectorWithUIPlane();

            // Corner offsets use the rect's own right and up axes, so rotation is respected. Both
            // axes are scaled by DivPointRect's lossyScale.x.
            Vector3 p0 = -this.transform.right * rect.rect.width*0.5f * FindUIObject.DivPointRect.lossyScale.x - this.transform.up * rect.rect.height * 0.5f* FindUIObject.DivPointRect.lossyScale.x;
            Vector3 p1 = -this.transform.right * rect.rect.width * 0.5f * FindUIObject.DivPointRect.lossyScale.x + this.transform.up * rect.rect.height * 0.5f * FindUIObject.DivPointRect.lossyScale.x;
            Vector3 p2 = this.transform.right* rect.rect.width* 0.5f* FindUIObject.DivPointRect.lossyScale.x + this.transform.up * rect.rect.height * 0.5f* FindUIObject.DivPointRect.lossyScale.x;
            Vector3 p3 = this.transform.right* rect.rect.width* 0.5f* FindUIObject.DivPointRect.lossyScale.x - this.transform.up* rect.rect.height* 0.5f* FindUIObject.DivPointRect.lossyScale.x;
            Vector3 f0 = rect.transform.position + p0;
            Vector3 f1 = rect.transform.position + p1;
            Vector3 f2 = rect.transform.position + p2;
            Vector3 f3 = rect.transform.position + p3;
            if (MathUtility.IsInPolygon(f0, list) && MathUtility.IsInPolygon(f1, list) && MathUtility.IsInPolygon(f2, list) && MathUtility.IsInPolygon(f3, list))
            {
                if (minPlane == null) {
                    minPlane = uIPlane;
                }
                if (minPlane.Aream> uIPlane.Aream) {
                    minPlane = uIPlane;
                }
                if (MaxPlane == null) {
                    MaxPlane = uIPlane;
                }
                if (MaxPlane.Aream< uIPlane.Aream)
                {
                    MaxPlane = uIPlane;
                }
            }
        }
        if (minPlane != null) {
            return minPlane;
        }
        else
        {
            return MaxPlane;
        }
    }

    /// <summary>
    /// Orders points by x, then by y when x differs by less than 0.1. The tolerance applies only
    /// once p0.x is not smaller, e.g. p0=(1.05,2) and p1=(1,5) gives (1.05,2).
    /// </summary>
    private Vector2 GetMinPos(Vector2 p0,Vector2 p1)
    {
        Vector2 min = p1;
        if (p0.x < p1.x)
        {
            min = p0;
        }
        else if (Mathf.Abs(p0.x- p1.x)<0.1f)
        {
            if (p0.y < p1.y)
            {
                min = p0;
            }
        }
        return min;
    }
    /// <summary>
    /// Mirror of GetMinPos: p0=(1.05,5) and p1=(1,2) gives p0, because the x values are within 0.1
    /// and 5 &gt; 2.
    /// </summary>
    private Vector2 GetMaxPos(Vector2 p0, Vector2 p1)
    {
        Vector2 max = p1;
        if (p0.x > p1.x)
        {
            max = p0;
        }
        else if (Mathf.Abs(p0.x - p1.x) < 0.1f)
        {
            if (p0.y > p1.y)
            {
                max = p0;
            }
        }
        return max;
    }

    public void SetMinWidthHeight(float minW, float minH) {
        minWidth = minW;
        minHeight = minH;
    }

    /// <summary>
    /// Goes through the property setters, so the rect is resized and rescaled at once; Height is
    /// only stored.
    /// </summary>
    public void SetThingLengthAndScale(float length, float width, float height, Vector2 scale)
    {
        this.Length = length;
        this.Width = width;
        this.Height = height;
        XScale = scale.x;
        YScale = scale.y;
    }

    #region 物体变化


    private void SetLW()
    { 
        // Fetches the RectTransform again so the setter also works before Awake has cached it.
        rect = this.GetComponent<RectTransform>();
        if (rect != null)
        {
            rect.sizeDelta = new Vector2(_length, _width);
            // Moves the scale handles and fits the collider and frame lines to the new size. The
            // collider reads rect.rect after sizeDelta is set so both match.
            FindUIObject.scalePointManage.SetDragPointPos();

            BoxCollider2D bc2d = rect.GetComponent<BoxCollider2D>();
            if (bc2d)
            {
                bc2d.size = new Vector2(rect.rect.width, rect.rect.height);
            }
            if (thingFrameLine)
            {
                thingFrameLine.SetFrameLine(rect);
            }
        }
        
    }

    private void SetAngle()
    {
        rect = this.GetComponent<RectTransform>();
        if (rect != null)
        {
            rect.localEulerAngles = new Vector3(0, 0, -_angle);
        }
    }

    private void SetXScale()
    {
        rect = this.GetComponent<RectTransform>();
        if (rect != null)
        {
            // Z scale is always reset to 1; only x changes here.
            rect.localScale = new Vector3(_xScale, rect.localScale.y,1);
        }
    }
    private void SetYScale()
    {
        rect = this.GetComponent<RectTransform>();
        if (rect != null)
        {
            rect.localScale = new Vector3(rect.localScale.x, _yScale,1);
        }
    }
    public void SetPosition(Vector2 pos)
    {
        rect.position = pos;
    }

    /// <summary>
    /// Ensures a trigger BoxCollider2D that exactly covers the rect. The pivot is centred first so
    /// a zero offset lines up. A kinematic Rigidbody2D is added so trigger contacts are reported
    /// without physics moving the element.
    /// </summary>
    public void SetBoxCollider()
    {
        if (!this.GetComponent<BoxCollider2D>())
        {
            this.gameObject.AddComponent<BoxCollider2D>();
        }

        SetPivotPos(new Vector2(0.5f, 0.5f));
        var boxCollider2d = this.GetComponent<BoxCollider2D>();
        var rectTransform = this.GetComponent<RectTransform>();
        boxCollider2d.size = new Vector2(rectTransform.rect.width, rectTransform.rect.height);
        boxCollider2d.offset = Vector2.zero;
        boxCollider2d.edgeRadius = 0.01f;
        boxCollider2d.isTrigger = true;
        if (!this.GetComponent<Rigidbody2D>())
        {
            this.gameObject.AddComponent<Rigidbody2D>();
        }
        var rb2d = this.GetComponent<Rigidbody2D>();
        rb2d.bodyType = RigidbodyType2D.Kinematic;
    }
    #endregion


    /// <summary>
    /// Registers the position callback; this is separate from the explicit IDragHandler.OnDrag
    /// below.
    /// </summary>
    public void OnDrag(Action<Vector2> callBack)
    {
        onDrag = callBack;
    }


    // 物体跟随鼠标移动
    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        // Drags are ignored while a brush tool is active or when more than one finger touches.
        if (DivideManage.brushType != DivideManage.BrushType.None || Input.touchCount > 1)
        {
            return;
        }
        eventData.Use();

        if (eventData.button == PointerEventData.InputButton.Left)
        {
            // Passing eventData sends DragAndSorption down its Ground branch.
            DragAndSorption(eventData.position, eventData);
            FindUIObject.uIMeasuring.ShowMeasuring(rect);
        }
    }

    /// <summary>
    /// A pointer event (eventData set) moves only Ground elements, and a per-frame call from Update
    /// (eventData null) moves only Flying ones. Mouse-follow and pointer drag therefore never act
    /// on the same element at once.
    /// </summary>
    private void DragAndSorption(Vector2 pos,PointerEventData eventData =null)
    {
        if (onDrag != null)
        {
            if (eventData != null)
            {
                if (pickUpState == PickUpState.Ground)
                {

                    onDrag(pos);
                    SorptionLine();
                }
            }
            else
            {
                if (pickUpState == PickUpState.Flying)
                {
                    onDrag(pos);
                    SorptionLine();
                }
            }
        }
    }

    public void RecoveryPivotPos()
    {
        SetPivotPos(new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Changes the pivot without moving the rect on screen. It shifts anchoredPosition by the pivot
    /// change times the rect size, rotated by localRotation. Example: width 100, no rotation, pivot
    /// x from 0 to 0.5 adds 50 to x.
    /// </summary>
    public void SetPivotPos(Vector2 pivot)
    {
        RectTransform rect = this.GetComponent<RectTransform>();
        Vector2 oldPivot = rect.pivot;
        rect.pivot = pivot;
        Vector2 dPivot = pivot - oldPivot;
        Vector3 deltaPosition = rect.localRotation * new Vector2(rect.rect.width * dPivot.x, rect.rect.height * dPivot.y);
        rect.anchoredPosition += new Vector2(deltaPosition.x, deltaPosition.y);
    }

    // 物体选中时候显示 3*3的拉伸按钮
    public void OnPointerClick(PointerEventData eventData)
    {
        if (DivideManage.brushType != DivideManage.BrushType.None)
        {
            return;
        }
        // A single left click on a grounded element selects it: shows handles and the property
        // panel, brings it to the front, shows measurements, syncs the model and opens the editor
        // panel.
        if (eventData.button == PointerEventData.InputButton.Left && eventData.clickCount == 1 && pickUpState == PickUpState.Ground)
        {
            FindUIObject.scalePointManage.ShowDragPoint(this.transform);
            FindUIObject.propertyManage.ShowPanle(this.transform);
            rect.SetAsLastSibling();
            FindUIObject.uIMeasuring.ShowMeasuring(rect);
            // 设置CRThing数据
            SetCrThingData();
            FindUIObject.thingEditorPanle.ShowPlane(rect.position,rect.transform, true);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (DivideManage.brushType != DivideManage.BrushType.None)
        {
            return;
        }
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            // Handles are hidden only when the press lands inside the rect; they come back in
            // OnPointerUp.
            if (pickUpState == PickUpState.Ground&& RectTransformUtility.RectangleContainsScreenPoint(rect, Input.mousePosition))
            {
                FindUIObject.scalePointManage.HideDragPoint();
                FindUIObject.uIMeasuring.ShowMeasuring(rect);
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (DivideManage.brushType != DivideManage.BrushType.None)
        {
            return;
        }
        // Handles reappear only after a left release, but the guide lines are hidden after any
        // release while the element is Ground.
        if (pickUpState == PickUpState.Ground)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                FindUIObject.scalePointManage.ShowDragPoint(this.transform);
            }
            FindUIObject.sorptionLineX.gameObject.SetActive(false);
            FindUIObject.sorptionLineY.gameObject.SetActive(false);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Commits the final dragged position to the model. The editor panel hidden in OnBeginDrag
        // is shown again at the handle target, if one exists.
        SetCrThingData();
        if (ScalePointManage.target != null)
        {
            FindUIObject.thingEditorPanle.ShowPlane(ScalePointManage.target.position, ScalePointManage.target, true);
        }
        FindUIObject.sorptionLineX.gameObject.SetActive(false);
        FindUIObject.sorptionLineY.gameObject.SetActive(false);
    }

    /// <summary>
    /// A null region counts as not containing the point. Both the region points and pos are scaled
    /// by 0.001 before the polygon test.
    /// </summary>
    static bool IsContainPointWithArea(CRRegion cRRegion, Vector2 pos)
    {
        if (cRRegion == null)
        {
            return false;
        }
        List<Vector2> vectors = new List<Vector2>();
        for (int i = 0; i < cRRegion.withPoints.Count; i++)
        {
            vectors.Add(cRRegion.withPoints[i].point * 0.001f);
        }

        return MathUtility.InPolygon(pos * 0.001f, vectors);
    }


    public void CopyElement() {
        // Takes the handle object off this element before Instantiate so the clone does not
        // include it, and puts it back on rect at the end.
        FindUIObject.scalePointManage.transform.SetParent(FindUIObject.thingElementRect);
        ClearTableList();
        GameObject copy = GameObject.Instantiate(rect.gameObject);
        copy.transform.SetParent(FindUIObject.thingElementRect);
        ThingElement thing = copy.GetComponent<ThingElement>();
        if (thing)
        {
            thing.Name = Name;
            thing.Angle = Angle;
            // The clone gets its own copied model object rather than sharing this one.
            thing.CrThing = CloseRegionManager.Instance.decorateLayout.CopyThing(CrThing);
            thing.thingType = thingType;
            if (thing.CrThing.thing3d != null) {
                ModelDataManage temp = thing.CrThing.thing3d.gameObject.GetComponent<ModelDataManage>();
                if (!temp)
                {
                    temp = thing.CrThing.thing3d.gameObject.AddComponent<ModelDataManage>();
                }
                temp.cRThing = thing.CrThing;
                // Reads the source 3D object's ModelDataManage, so the source must carry that
                // component.
                temp.divideType = this.CrThing.thing3d.gameObject.GetComponent<ModelDataManage>().divideType;
            }
            thing.SetThingLengthAndScale(Length, Width, Height, new Vector2(XScale,YScale));
            // Starting Flying makes the copy follow the mouse until a click places it.
            thing.pickUpState = PickUpState.Flying;
        }
        FindUIObject.scalePointManage.transform.SetParent(rect);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Hidden at drag start; OnEndDrag shows it again.
        FindUIObject.thingEditorPanle.HidePanel();
    }

    public void DeleteObject()
    {
        // Handles are moved out and hidden first, because CopyElement parents them to this rect,
        // and they would otherwise be destroyed with it.
        FindUIObject.scalePointManage.SetParentAndHide();
        // 移除对应的3D模型
        if (CrThing.thing3d != null) {
            ModelDataManage m = CrThing.thing3d.GetComponent<ModelDataManage>();
            HotelGeneraterManage.instance.hallModelManage.RemoveItem(m);
        }
        // Removes the 3D model, then the layout object, then the UI object. Destroy is deferred
        // until the end of the frame, so the lines below still run.
        CloseRegionManager.Instance.decorateLayout.DeleteThing(CrThing, true);
        GameObject.Destroy(this.gameObject);
        
        FindUIObject.sorptionLineX.gameObject.SetActive(false);
        FindUIObject.sorptionLineY.gameObject.SetActive(false);
        FindUIObject.thingEditorPanle.HidePanel();
    }
}
