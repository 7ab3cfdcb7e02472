/*
 * Places and edits one item of a 2D hall layout (stage, T stage, welcome, sign-in and food points,
 * desks, doors, pillars, truss lights) as a UI element, and keeps its RectTransform in step with a
 * layout-model CRThing. Property setters resize, rotate or move the rect. SetCrThingData writes
 * the rect's position, size, angle and scale back to the model, converting screen points through
 * PointLineManage into model units. A new element starts Flying and follows the mouse in Update; a
 * left click lands it as Ground and creates its model anchor, and a right button release while
 * flying destroys it. Grounded elements are moved by pointer drags and snapped to wall lines by
 * SorptionLine; door types also join the line's DoorList, where overlaps are checked and lengths
 * clamped. A static list shared by all instances holds the multi-selection and its highlight
 * colour.
 */
using FenvoVan;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Needs a RectTransform and an Image on the same object, because Awake and the colour methods read
/// them. The DoubleDoor, SingDoor and MultiDoor types also need a child named "Icon" with an Image,
/// and a Stage needs a child named "TStage" carrying its own UIThingElement.
/// </summary>
public class UIThingElement : MonoBehaviour, IPointerClickHandler, IDragHandler, IPointerDownHandler, IPointerUpHandler,
    IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Many branches treat DoorWay, DoubleDoor, SingDoor and MultiDoor as one door group. The door
    /// group plus MainDesk, GuestDesk, Pillar and TrussLight are anchored in the model at their
    /// centre, and the remaining types at the midpoint of their top edge.
    /// </summary>
    public enum ElementType
    {
        Stage,      // 舞台
        TStage,     // T台
        Welcome,    //欢迎词
        Sign,       //签到
        Food,       //点餐
        MainDesk,   //主桌
        GuestDesk,  //客桌
        DoorWay,    //门洞
        DoubleDoor, //双开门
        SingDoor,   //单开门
        Pillar,     //立柱
        MultiDoor,
        TrussLight //桁架灯
    }

    /// <summary>
    /// Flying means the element follows the cursor each frame in Update and has not been placed
    /// yet. Ground means it is placed and reacts to click and drag events.
    /// </summary>
    public enum PickUpState
    {
        Ground,
        Flying,
    }

    /// <summary>
    /// Filled from gameObject.name by GetData; the Name setter stores a value without touching the
    /// GameObject.
    /// </summary>
    private string _name = string.Empty;

    /// <summary>
    /// 宽度
    /// </summary>
    private float _width;

    /// <summary>
    /// 长度
    /// </summary>
    private float _length;

    /// <summary>
    /// 高度
    /// </summary>
    private float _height;

    /// <summary>
    /// 角度
    /// </summary>
    private float _angle;

    /// <summary>
    /// X轴缩放
    /// </summary>
    private float _xScale;

    /// <summary>
    /// Y轴缩放
    /// </summary>
    private float _yScale;

    /// <summary>
    /// Stored and returned by IsEqualRatio; nothing else in this class reads it.
    /// </summary>
    private bool _isEqualRatio = true;
    /// <summary>
    /// Static, so every element shares one selection. AddMultiSelectTable toggles an element in and
    /// out of it, and ClearTableList restores colours and empties it.
    /// </summary>
    public static List<UIThingElement> seleTableList = new List<UIThingElement>();
    /// <summary>
    /// Public defaults of 30; SetMinWidthHeight overwrites both values.
    /// </summary>
    public float minWidth = 30;
    public float minHeight = 30;
    /// <summary>
    /// Null until AddThingAnchorData creates the model object or the CrThing setter assigns one.
    /// SetCrThingData does nothing while this is null, and a Stage shares its instance with its
    /// TStage child.
    /// </summary>
    CRThing cRThing;

    /// <summary>
    /// 元素类型
    /// </summary>
    public ElementType elementType;

    /// <summary>
    /// 拾取状态
    /// </summary>
    public PickUpState pickUpState;

    //旧的位置以及四元素（门洞用）
    private Vector2 originPos = Vector2.zero;

    /// <summary>
    /// Captured together with originPos in OnBeginDrag for door types, and restored in OnEndDrag
    /// when the drop leaves the door off a line or overlapping another door.
    /// </summary>
    private Quaternion rotate = Quaternion.identity;

    /// <summary>
    /// Set in Awake and fetched again by SetLW, SetAngle, SetXScale and SetYScale, so those setters
    /// have a rect even when they run before Awake.
    /// </summary>
    private RectTransform rect = null;

    /// <summary>
    /// Holds a single callback; Awake sets it to SetPosition, and DragAndSorption invokes it with
    /// the pointer position.
    /// </summary>
    private Action<Vector2> onDrag = null;

    //相交的线（门洞用）
    private GameObject doorCollObj = null;

    /// <summary>
    /// Highlight colour applied by AddMultiSelectTable while the element is in the multi-selection.
    /// </summary>
    Color heightColor = new Color(254 / 255f, 62 / 255f, 98 / 255f, 1);
    /// <summary>
    /// Overwritten in Awake with the element's starting Image colour, so deselection can restore
    /// the colour the prefab had.
    /// </summary>
    Color normalColor = Color.white;
    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }

    /// <summary>
    /// Width is the rect's height (sizeDelta.y) and Length is the rect's width. Setting Width calls
    /// SetLW(true), which also moves the rect back onto the model anchor.
    /// </summary>
    public float Width
    {
        get { return _width; }
        set
        {
            _width = value;
            SetLW(true);
        }
    }

    /// <summary>
    /// SetLW(false) only resizes the rect, collider and drag handles; it never repositions from the
    /// model.
    /// </summary>
    public float Length
    {
        get { return _length; }
        set
        {
            _length = value;
            SetLW(false);
        }
    }

    /// <summary>
    /// No UI effect. AddThingAnchorData and SetCrThingData assign it from the model heights,
    /// multiplied by narrowConversion.
    /// </summary>
    public float Height
    {
        get { return _height; }
        set
        {
            _height = value;
        }
    }

    /// <summary>
    /// Rotates the rect about z and then calls SetCrThingData, so assigning Angle also writes the
    /// model's position and angle.
    /// </summary>
    public float Angle
    {
        get { return _angle; }
        set
        {
            _angle = value;
            SetAngle();
        }
    }

    /// <summary>
    /// SetXScale keeps the current y scale and forces z to 1.
    /// </summary>
    public float XScale
    {
        get { return _xScale; }
        set
        {
            _xScale = value;
            SetXScale();
        }
    }

    public float YScale
    {
        get { return _yScale; }
        set
        {
            _yScale = value;
            SetYScale();
        }
    }

    public bool IsEqualRatio
    {
        get { return _isEqualRatio; }
        set { _isEqualRatio = value; }
    }

    public CRThing CrThing
    {
        get { return cRThing; }
        set { cRThing = value; }
    }
    /// <summary>
    /// Copies the current rect state into the backing fields directly, so no setter side effects
    /// run. Length comes from the rect width and Width from the rect height; a 200×80 rect gives
    /// Length 200 and Width 80.
    /// </summary>
    public void GetData()
    {
        _name = gameObject.name;
        _length = rect.rect.width;
        _width = rect.rect.height;
        _angle = rect.localEulerAngles.z;
        _xScale = rect.localScale.x;
        _yScale = rect.localScale.y;
    }

    /// <summary>
    /// Refreshes Length and Width from the rect after an external resize, opens the property panel
    /// for this element, writes the size back as sizeDelta, and then pushes the new size to the
    /// model.
    /// </summary>
    public void GetChangeValue()
    {
        _length = rect.rect.width;
        _width = rect.rect.height;
        FindUIObject.show2DProperty.ShowAttributPlane(transform);                //修改信息的属性编辑面板
        rect.sizeDelta = new Vector2(_length, _width);

        SetCrThingData();
    }

    void Awake()
    {
        //拖动逻辑
        rect = GetComponent<RectTransform>();
        // Dragging sets the world position through SetPosition; a TStage moves its parent stage
        // instead of itself.
        OnDrag(positon =>
        {
            SetPosition(positon);
        });
        doorCollObj = null;

        //拖动的数据
        originPos = Vector2.zero;
        rotate = Quaternion.identity;

        //记录原色
        if (elementType == ElementType.DoubleDoor || elementType == ElementType.SingDoor || elementType == ElementType.MultiDoor)
        {
            Transform Icon = transform.Find("Icon");
            normalColor = Icon.GetComponent<Image>().color;
        }
        else
        {
            normalColor = GetComponent<Image>().color;
        }
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (pickUpState == PickUpState.Flying)
        {
            if (rect != null)
            {
                // Without event data, DragAndSorption moves a flying element under the mouse but
                // does not snap it.
                DragAndSorption(Input.mousePosition);

                // A left click lands the element. This branch is checked before the right-button
                // one, so a left click wins if both happen in the same frame.
                if (Input.GetMouseButtonDown(0))
                {
                   
                    // Door types do not create their anchor here. SorptionLine(true) snaps the
                    // door to a line and creates the anchor only if it lands on a line without
                    // overlapping another door; otherwise it destroys the door.
                    if (elementType == ElementType.DoorWay || elementType == ElementType.DoubleDoor || elementType == ElementType.SingDoor || elementType == ElementType.MultiDoor)
                    {
                        pickUpState = PickUpState.Ground;
                        // Turns raycast targets back on so the placed element receives click and
                        // drag events.
                        ChangeRayCasetEvent(true);
                        SorptionLine(true);             
                    }
                    else
                    {
                        // Other types land where they are, and their model anchor is created from
                        // the current rect position.
                        pickUpState = PickUpState.Ground;
                        ChangeRayCasetEvent(true);

                        AddThingAnchorData();

                        // Landing a stage sets the containing plane's hallClass to 1 and renames
                        // the plane from FindUIObject.areaList at that index.
                        if (elementType == ElementType.Stage)
                        {
                            UIPlane uiPlane = GetInsidePlane();
                            if (uiPlane)
                            {
                                uiPlane.cregion.hallClass = 1;
                                uiPlane.AreaName = FindUIObject.areaList[uiPlane.cregion.hallClass];
                            }
                        }
                    }
                }
                else if (Input.GetMouseButtonUp(1))
                {
                    // Releasing the right button while flying cancels the placement.
                    Destroy(gameObject);
                }
            }
            else
            {
                Debug.Log("rect is null");
            }
        }
    }

    /// <summary>
    /// 吸附线  
    /// </summary>
    public void SorptionLine(bool isFirst = false)
    {
        UILine uILine = null;
        Vector2 pos = Vector2.zero;
        // Screen point to line space through PointToLinePoint, then multiplied by
        // enlargeConversion into model units. The reverse direction uses narrowConversion and then
        // LinePointToPoint.
        Vector2 linePos = PointLineManage.PointToLinePoint(transform.position) * PointLineManage.enlargeConversion;
        // Search reach in model units: the element's Length plus the line thickness PointWidth.
        float length = (Length + PointLineManage.PointWidth) * PointLineManage.enlargeConversion;

        //吸附
        CRLine crLine = CloseRegionManager.Instance.hallLayout.GetPointAdsorbedLine(linePos, length, out pos);
        if (crLine != null)
        {
           

            //拿到UiLine
            if (PointLineManage.IsUILineContainCRLine(crLine, out uILine))       //如果cline包含了uiline
            {                                                                    //如果是门洞或者门类型
                if (elementType == ElementType.DoorWay || elementType == ElementType.DoubleDoor || elementType == ElementType.SingDoor
                    || elementType == ElementType.MultiDoor)
                {
                    if (uILine != null)
                    {
                        GetLineAngle(uILine);           //获取直线角度

                        // pos is the snapped point in model units; it is converted back to a
                        // screen position to centre the door on the line.
                        Vector2 doorunLineSpace = pos * PointLineManage.narrowConversion;
                        rect.position = PointLineManage.LinePointToPoint(doorunLineSpace);

                            if (isFirst == true)
                            {
                                // On first placement an overlapping door is removed. Destroy takes
                                // effect at the end of the frame, so the assignment after it still
                                // runs.
                                if (CheckDoorGroundOverlay(uILine) == false)
                                {
                                    AddThingAnchorData();

                                doorCollObj = uILine.gameObject;
                                    uILine.AddDoorList(rect);
                                }
                                else
                                {
                                    Destroy(gameObject);
                                    doorCollObj = null;
                                }
                            }
                            else
                            {
                                // During later drags an overlapping door keeps its previous
                                // doorCollObj and is not added to this line. OnEndDrag checks for
                                // overlap again and restores the pose from before the drag.
                                if (CheckDoorGroundOverlay(uILine) == false)
                                {
                                    doorCollObj = uILine.gameObject;
                                    uILine.AddDoorList(rect);
                                    //门编辑后位置更新
                                    SetCrThingData();
                                }
                            }
                    }
                    else
                    {
                        Debug.LogError(crLine + "is not exist uiline");
                    }
                }
                else
                {
                    //吸附完垂直后锚点的位置仍然未更新
                    if (Math.Abs(uILine.StartPos.x - uILine.EndPos.x) < 0.1f || Math.Abs(uILine.StartPos.y - uILine.EndPos.y) < 0.1f)
                    {
                        //中心并不是在中点处，去看看初始化的那个脚本
                        Vector2 linePos2 = pos * PointLineManage.narrowConversion;      //吸附到线上后的位置信息
                        Vector2 oldPos = rect.position;
                        rect.position = PointLineManage.LinePointToPoint(linePos2);     //这个是计算了发现出来了。
                        // Points from the snapped point back to where the element was, which picks
                        // the side of the line to offset toward.
                        Vector3 dir = oldPos - new Vector2(rect.position.x, rect.position.y);
                        dir = dir.normalized;
                        // Offset is half of Width (the rect height) plus half of PointWidth, in
                        // screen units. With Width 60, PointWidth 10 and lossyScale 1, the centre
                        // ends up 35 units from the line, so the element's edge rests against the
                        // drawn line.
                        rect.position = rect.position + dir * (Width + PointLineManage.PointWidth) * (0.5f * FindUIObject.pointAreaRect.transform.lossyScale.x);

                        //点餐/欢迎词/签到/桁架灯吸附后朝向线的方向
                        if (elementType == ElementType.Food || elementType == ElementType.Welcome || elementType == ElementType.Sign || elementType == ElementType.TrussLight)
                        {
                            Vector2 dire = Vector2.zero;           //传入一个向量2，引用修改值就可以求出来线的方向，然后传入一个crLine，看看里面是在什么区域中，此时两点需要在同一区域中
                            CRRegion targetArea = null;
                            if (LineInAreaDir(uILine.Crline,out dire, out targetArea))
                            {
                                //计算出的dire如果与真实的方向相反时转180度
                                if (!IsContainPointWithArea(targetArea, CrThing.position))
                                {
                                    dire *= -1;
                                }
                                Vector2 forwardDir = Vector2.right;
                                // Signed angle from +x, with the sign taken from the cross
                                // product's z. For dire (0,1), cross with (1,0,0) has z = -1, so
                                // the angle stays +90. For (0,-1), z = +1, so the angle becomes
                                // -90.
                                Vector3 crossR = Vector3.Cross(dire, new Vector3(1, 0, 0));
                                float dot = Vector3.Angle(dire, new Vector3(1, 0, 0));
                                if (crossR.z > 0)
                                {
                                    //逆时针y轴向左为负
                                    dot = -dot;
                                }
                                // The Angle setter rotates the rect and also calls SetCrThingData.
                                Angle = dot;
                            }
                        }
                        SetCrThingData();
                    }
                }
            }
        }
        else
        {
            // No line within reach. A door on its first landing is removed. A door being dragged
            // loses its line, which makes OnEndDrag restore the pose from before the drag.
            if (elementType == ElementType.DoorWay || elementType == ElementType.DoubleDoor || elementType == ElementType.SingDoor || elementType == ElementType.MultiDoor)
            {
                if (isFirst == true)
                {
                    Destroy(this.gameObject);
                    doorCollObj = null;
                }
                else
                {
                    doorCollObj = null;
                }
            }
        }
    }

    /// <summary>
    /// 门在线上时限制长度与位置
    /// </summary>
    public void DoorSorptionSize(ref float Len)
    {
        if (elementType == ElementType.DoubleDoor || elementType == ElementType.SingDoor || elementType == ElementType.MultiDoor
            || elementType == ElementType.DoorWay)
        {
            if (doorCollObj != null)
            {
                // World units per UI unit; every screen distance below is divided by it to get
                // back to Len's units.
                float screenScale = FindUIObject.screenNode.transform.lossyScale.x;
                UILine uILine = doorCollObj.GetComponent<UILine>();
                if (uILine)
                {
                    List<RectTransform> doorList = new List<RectTransform>();
                    Vector2 startPos = uILine.StartPos;
                    Vector2 endPos = uILine.EndPos;
                    // Works on a copy so sorting does not reorder the line's own DoorList.
                    for (int i = 0; i < uILine.DoorList.Count; i++)
                    {
                        doorList.Add(uILine.DoorList[i]);
                    }
                    //按到起点的距离排序
                    doorList.Sort((first, second) =>
                    {
                        float firstDistance = Vector2.Distance(first.position, startPos);
                        float secondDistance = Vector2.Distance(second.position, startPos);
                        return firstDistance.CompareTo(secondDistance);
                    });

                    // Stays 0 if this rect is not in the list.
                    int index = 0;
                    for (int i = 0; i < doorList.Count; i++)
                    {
                        if (rect == doorList[i])
                        {
                            index = i;
                            break;
                        }
                    }

                    if (!ScalePointEvent.isDrag)
                    {
                        Vector2 lineDir = (endPos - startPos).normalized;
                        float maxLength = 0f;
                        Vector2 center = Vector2.zero;
                        // Alone on the line, the gap is the whole line minus half of PointWidth at
                        // each end. Line (0,0)-(500,0) with PointWidth 20 and scale 1 gives beginP
                        // (10,0), endP (490,0) and maxLength 480.
                        if (doorList.Count == 1)
                        {
                            Vector2 beginP = startPos + lineDir * PointLineManage.PointWidth * 0.5f * screenScale;
                            Vector2 endP = endPos - lineDir * PointLineManage.PointWidth * 0.5f * screenScale;
                            Vector2 segment = endP - beginP;
                            // Dot of a vector with its own unit vector is its length, so maxLength
                            // is the gap length in UI units.
                            maxLength = Vector2.Dot(segment, segment.normalized) / screenScale;
                            center = (beginP + endP) * 0.5f;
                            if (Len < maxLength)
                            {
                                SetDoorPosAndLength(rect, Len, beginP, endP);
                            }
                        }
                        else if (index == 0)
                        {
                            UIThingElement nextDoor = doorList[index + 1].GetComponent<UIThingElement>();
                            Vector2 endP = new Vector2(doorList[index + 1].position.x, doorList[index + 1].position.y) - lineDir * nextDoor.Length * 0.5f * screenScale;
                            Vector2 beginP = startPos + lineDir * PointLineManage.PointWidth * 0.5f * screenScale;
                            Vector2 segment = endP - beginP;
                            maxLength = Vector2.Dot(segment, segment.normalized) / screenScale;
                            center = (endP + beginP) * 0.5f;
                            if (Len < maxLength)
                            {
                                SetDoorPosAndLength(rect, Len, beginP, endP);
                            }
                        }
                        else if (index == doorList.Count - 1)
                        {
                            UIThingElement lastDoor = doorList[index - 1].GetComponent<UIThingElement>();
                            Vector2 beginP = new Vector2(doorList[index - 1].position.x, doorList[index - 1].position.y) + lineDir * lastDoor.Length * 0.5f * screenScale;
                            Vector2 endP = endPos - lineDir * PointLineManage.PointWidth * 0.5f * screenScale;
                            Vector2 segment = endP - beginP;
                            maxLength = Vector2.Dot(segment, segment.normalized) / screenScale;
                            center = (endP + beginP) * 0.5f;
                            if (Len < maxLength)
                            {
                                SetDoorPosAndLength(rect, Len, beginP, endP);
                            }
                        }
                        else
                        {
                            UIThingElement lastDoor = doorList[index - 1].GetComponent<UIThingElement>();
                            UIThingElement nextDoor = doorList[index + 1].GetComponent<UIThingElement>();
                            Vector2 beginP = new Vector2(doorList[index - 1].position.x, doorList[index - 1].position.y) + lineDir * lastDoor.Length * 0.5f * screenScale;
                            Vector2 endP = new Vector2(doorList[index + 1].position.x, doorList[index + 1].position.y) - lineDir * nextDoor.Length * 0.5f * screenScale;
                            Vector2 segment = endP - beginP;
                            maxLength = Vector2.Dot(segment, segment.normalized) / screenScale;
                            center = (endP + beginP) * 0.5f;
                            if (Len < maxLength)
                            {
                                SetDoorPosAndLength(rect, Len, beginP, endP);
                            }
                        }

                        // A length that is too long is cut to the gap length, and the door is
                        // centred in the gap. A length exactly equal to maxLength takes neither
                        // branch, so the position is left as it is.
                        if (Len > maxLength)
                        {
                            Len = maxLength;
                            rect.position = new Vector3(center.x, center.y, 0f);
                        }
                    }
                    else
                    {
                        // The handle drag keeps the pivot at one edge. The pivot's offset from the
                        // centre, rotated by the rect's rotation, points toward that fixed edge.
                        Vector2 middlePivot = new Vector2(0.5f, 0.5f);
                        Vector2 pivotDir = rect.transform.localRotation * (Vector3)(rect.pivot - middlePivot);
                        Vector2 lineDir = (endPos - startPos).normalized;
                        Vector3 pivotCross = Vector3.Cross(pivotDir, new Vector3(0f, 0f, 1f));
                        Vector3 lineCross = Vector3.Cross(lineDir, new Vector3(0f, 0f, 1f));
                        //拖动方向是否朝向线的终点
                        bool toEnd = !(pivotCross.x * lineCross.x + pivotCross.y * lineCross.y > 0f);
                        float maxLength = 0f;
                        // rect.position is the pivot's world position, which is the edge held
                        // still during the resize.
                        Vector2 curPos = new Vector2(rect.position.x, rect.position.y);
                        if (doorList.Count == 1)
                        {
                            if (toEnd)
                            {
                                // Growing toward the end with no neighbour on that side, the limit
                                // is the inset line end.
                                Vector2 space = endPos - lineDir * PointLineManage.PointWidth * 0.5f * screenScale - curPos;
                                maxLength = Vector2.Dot(space, space.normalized) / screenScale;
                            }
                            else
                            {
                                Vector2 space = startPos + lineDir * PointLineManage.PointWidth * 0.5f * screenScale - curPos;
                                maxLength = Vector2.Dot(space, space.normalized) / screenScale;
                            }
                        }
                        else if (index == doorList.Count - 1)
                        {
                            if (toEnd)
                            {
                                Vector2 space = endPos - lineDir * PointLineManage.PointWidth * 0.5f * screenScale - curPos;
                                maxLength = Vector2.Dot(space, space.normalized) / screenScale;
                            }
                            else
                            {
                                // Growing toward the start with a previous door, the limit is that
                                // door's far edge.
                                UIThingElement lastDoor = doorList[index - 1].GetComponent<UIThingElement>();
                                Vector2 lastEdge = new Vector2(doorList[index - 1].position.x, doorList[index - 1].position.y) + lineDir * lastDoor.Length * 0.5f * screenScale;
                                Vector2 space = lastEdge - curPos;
                                maxLength = Vector2.Dot(space, space.normalized) / screenScale;
                            }
                        }
                        else if (index == 0)
                        {
                            if (toEnd)
                            {
                                UIThingElement nextDoor = doorList[index + 1].GetComponent<UIThingElement>();
                                // Growing toward the end with a next door, the limit is that
                                // door's near edge.
                                Vector2 nextEdge = new Vector2(doorList[index + 1].position.x, doorList[index + 1].position.y) - lineDir * nextDoor.Length * 0.5f * screenScale;
                                Vector2 space = nextEdge - curPos;
                                maxLength = Vector2.Dot(space, space.normalized) / screenScale;
                            }
                            else
                            {
                                Vector2 space = startPos + lineDir * PointLineManage.PointWidth * 0.5f * screenScale - curPos;
                                maxLength = Vector2.Dot(space, space.normalized) / screenScale;
                            }
                        }
                        else if (toEnd)
                        {
                            UIThingElement nextDoor = doorList[index + 1].GetComponent<UIThingElement>();
                            Vector2 nextEdge = new Vector2(doorList[index + 1].position.x, doorList[index + 1].position.y) - lineDir * nextDoor.Length * 0.5f * screenScale;
                            Vector2 space = nextEdge - curPos;
                            maxLength = Vector2.Dot(space, space.normalized) / screenScale;
                        }
                        else
                        {
                            UIThingElement lastDoor = doorList[index - 1].GetComponent<UIThingElement>();
                            Vector2 lastEdge = new Vector2(doorList[index - 1].position.x, doorList[index - 1].position.y) + lineDir * lastDoor.Length * 0.5f * screenScale;
                            Vector2 space = lastEdge - curPos;
                            maxLength = Vector2.Dot(space, space.normalized) / screenScale;
                        }

                        // Only the length is cut here; the position is left alone, because the
                        // pivot edge stays fixed.
                        if (Len > maxLength)
                        {
                            Len = maxLength;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 修改门的图标
    /// </summary>
    public void ChangeDoorIcon(ElementType type)
    {
        switch (type)
        {
            case ElementType.DoubleDoor:
                rect.Find("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("2DHall/UI/h2d_image_door2");
                break;
            case ElementType.SingDoor:
                rect.Find("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("2DHall/UI/h2d_image_door1");
                break;
        }
    }

    /// <summary>
    /// 门超出区间时移回区间内
    /// </summary>
    private void SetDoorPosAndLength(RectTransform rect, float len, Vector2 startP, Vector2 endP)
    {
        len *= FindUIObject.screenNode.transform.lossyScale.x;
        Vector2 dir = (endP - startP).normalized;
        Vector2 toStart = new Vector2(rect.position.x, rect.position.y) - startP;
        float startDistance = Vector2.Dot(toStart, toStart.normalized);
        Vector2 toEnd = new Vector2(rect.position.x - endP.x, rect.position.y - endP.y);
        float endDistance = Vector2.Dot(toEnd, toEnd.normalized);
        if (len * 0.5f > startDistance)
        {
            Vector2 newPos = startP + dir * len * 0.5f;
            rect.position = new Vector3(newPos.x, newPos.y, 0f);
        }
        else if (len * 0.5f > endDistance)
        {
            Vector2 newPos = endP - dir * len * 0.5f;
            rect.position = new Vector3(newPos.x, newPos.y, 0f);
        }
    }

    /// <summary>
    /// 从所在线的门列表中移除
    /// </summary>
    public void RemoveDoorContainLine()
    {
        if (doorCollObj != null)
        {
            UILine uILine = doorCollObj.GetComponent<UILine>();
            if (uILine)
            {
                uILine.RemoveDoorList(rect);
                doorCollObj = null;
            }
        }
    }

    /// <summary>
    /// 寻找包含它的线，找到的话，添加到门的链表里
    /// </summary>
    public void SeekDoorContainLine()
    {
        UIThingElement element = GetComponent<UIThingElement>();
        CRLine crLine = CloseRegionManager.Instance.hallLayout.GetLineIncludePoint(element.CrThing.position);
        if (crLine != null)
        {
            UILine uILine = null;
            if (PointLineManage.IsUILineContainCRLine(crLine, out uILine))
            {
                uILine.AddDoorList(rect);
            }
        }
    }

    /// <summary>
    /// Creates this element's model object in hallLayout and fills Height from it. Centre-anchored
    /// types use the rect centre; the others use the midpoint of the top edge. Desks go through
    /// AddWorkingTableAnchor with a main-table flag. All other types use AddThingAnchor with the
    /// mapped type, angle, scale and Length.
    /// </summary>
    public void AddThingAnchorData()
    {
            Vector2 linePos = Vector2.zero;
            if (elementType == ElementType.DoorWay
                || elementType == ElementType.DoubleDoor
                || elementType == ElementType.SingDoor
                || elementType == ElementType.MultiDoor
                || elementType == ElementType.MainDesk
                || elementType == ElementType.GuestDesk
                || elementType == ElementType.Pillar
                || elementType == ElementType.TrussLight)
            {
                linePos = PointLineManage.PointToLinePoint(transform.position);
                // Both coordinates are multiplied by enlargeConversion to move from line space
                // into model units.
                Vector2 doorunLineSpace = new Vector2(linePos.x * PointLineManage.enlargeConversion, linePos.y * PointLineManage.enlargeConversion);
                Vector2 doorScale = new Vector2(transform.localScale.x, transform.localScale.y);
                float thingLength = Length * PointLineManage.enlargeConversion;

                if (elementType == ElementType.MainDesk || elementType == ElementType.GuestDesk)
                {
                    bool isMain = false;
                    if (elementType == ElementType.MainDesk)
                    {
                        isMain = true;
                    }
                    cRThing = CloseRegionManager.Instance.hallLayout.AddWorkingTableAnchor(doorunLineSpace.x, doorunLineSpace.y, isMain, 0,false, true); ;
                }
                else
                {
                    cRThing = CloseRegionManager.Instance.hallLayout.AddThingAnchor(GetThingAnchorType(elementType), doorunLineSpace.x,
                                                                          doorunLineSpace.y, Angle, doorScale, thingLength, false, true);
                }

                if (elementType == ElementType.Pillar)
                {

                    UIPlane uiPlane = GetInsidePlane();

                    if (uiPlane)
                    {
                        // A pillar takes the hall height of the plane it stands in, converted back
                        // with narrowConversion. Outside every plane, Height is left unchanged.
                        Height = uiPlane.cregion.hallHeight * PointLineManage.narrowConversion;
                    }
                }
                else if (elementType == ElementType.TrussLight)
                {
                    //桁架灯
                }
                else
                {
                    if (elementType == ElementType.DoorWay
                        || elementType == ElementType.DoubleDoor
                        || elementType == ElementType.SingDoor
                        || elementType == ElementType.MultiDoor)
                    {
                        // Door model height starts at 2500 and is lowered to GetDoorMaxHeight when
                        // that is smaller. With a maximum of 2200, sizeY becomes 2200 and Height
                        // becomes 2200 times narrowConversion.
                        cRThing.sizeY = 2500;
                        float doorHeight = HotelGeneraterManage.instance.GetDoorMaxHeight(cRThing);
                        if (cRThing.sizeY > doorHeight)
                        {
                            cRThing.sizeY = doorHeight;
                        }
                        Height = cRThing.sizeY * PointLineManage.narrowConversion;
                    }
                    else
                    {
                        Height = cRThing.height * PointLineManage.narrowConversion;
                    }
                }
            }
            else
            {
                // Midpoint of the top edge: centre plus up times half the rect height, in screen
                // units. A rect 80 high with lossyScale 0.5 and up (0,1) gives a point 20 units
                // above the centre.
                Vector2 ppw2 = (Vector2)transform.position + (Vector2)transform.up * rect.rect.height * 0.5f * FindUIObject.pointAreaRect.transform.lossyScale.x;

                linePos = PointLineManage.PointToLinePoint(ppw2);
                Vector2 doorunLineSpace = new Vector2(linePos.x * PointLineManage.enlargeConversion, linePos.y * PointLineManage.enlargeConversion);
                Vector2 doorScale = new Vector2(transform.localScale.x, transform.localScale.y);
                float thingLength = Length * PointLineManage.enlargeConversion;

                cRThing = CloseRegionManager.Instance.hallLayout.AddThingAnchor(GetThingAnchorType(elementType), doorunLineSpace.x,
                                                                        doorunLineSpace.y, Angle, doorScale, thingLength, false, true);
                // Skipping TStage here keeps its Height from the stage's tStageHeight, which the
                // Stage branch below assigns.
                if (elementType != ElementType.TStage)      //T台的话应该限制高度，所以不会设置
                {
                    Height = cRThing.height * PointLineManage.narrowConversion;
                }

                //如果是舞台的话，设置子节点T台的数据
                if(elementType == ElementType.Stage)
                {
                    // The stage's TStage child shares the same CRThing, so its size and height
                    // come from the stage's tStage fields.
                    UIThingElement uIThingElement = transform.Find("TStage").GetComponent<UIThingElement>();

                    uIThingElement.CrThing = cRThing;
                    uIThingElement.Height = cRThing.tStageHeight* PointLineManage.narrowConversion;

                    var tStage = uIThingElement.transform as RectTransform;

                    Vector3 uiTStageSize = cRThing.tStageSize * PointLineManage.narrowConversion;
                    // tStageSize.y becomes the T stage's Length (rect width) and x becomes its
                    // Width (rect height). The Width setter runs SetLW(true), which skips
                    // repositioning for a TStage.
                    uIThingElement.SetThingLengthAndScale(uiTStageSize.y, uiTStageSize.x, new Vector2(1, 1));
                    // With centred anchors and pivot, a y of minus half the sum of both heights
                    // puts the T stage's top edge on the stage's bottom edge. A stage 100 high and
                    // a T stage 40 high give y = -70.
                    tStage.anchoredPosition = new Vector2(0, -(rect.rect.height + tStage.rect.height) * 0.5f);
                }

                SetUIPlaneLablePos(CrThing);
            }
    }

    /// <summary>
    /// Writes the current UI state into an existing model object and refreshes Height. It mirrors
    /// AddThingAnchorData's two anchoring rules, writing position and sizeX from Length. A TStage
    /// writes only tStageSizeX from its Width. Every type except TStage also writes the angle and
    /// scale.
    /// </summary>
    public void SetCrThingData()
    {
        if (cRThing != null)
        {
            Vector2 linePos = Vector2.zero;
            if (elementType == ElementType.DoorWay
                || elementType == ElementType.DoubleDoor
                || elementType == ElementType.SingDoor
                || elementType == ElementType.MultiDoor
                || elementType == ElementType.MainDesk
                || elementType == ElementType.GuestDesk
                || elementType == ElementType.Pillar
                || elementType == ElementType.TrussLight)
            {
                linePos = PointLineManage.PointToLinePoint(transform.position);
                Vector2 doorunLineSpace = new Vector2(linePos.x * PointLineManage.enlargeConversion, linePos.y * PointLineManage.enlargeConversion);
                float thingLength = Length * PointLineManage.enlargeConversion;

                cRThing.position = doorunLineSpace;
                cRThing.sizeX = thingLength;

                if (elementType == ElementType.Pillar)
                {
                    UIPlane uiPlane = GetInsidePlane();
                    if (uiPlane)
                    {
                        Height = uiPlane.cregion.hallHeight * PointLineManage.narrowConversion;
                    }
                }
                else if (elementType == ElementType.TrussLight)
                {
                    //桁架灯
                }
                else
                {
                    if (elementType == ElementType.DoorWay
                       || elementType == ElementType.DoubleDoor
                       || elementType == ElementType.SingDoor
                       || elementType == ElementType.MultiDoor)
                    {
                        // Doors reuse the stored sizeY here; it is not reset to 2500 as it is on
                        // creation.
                        Height = cRThing.sizeY * PointLineManage.narrowConversion; 
                    }
                    else
                    {
                        Height = cRThing.height * PointLineManage.narrowConversion;
                    }
                }
            }
            else
            {
                if (elementType != ElementType.TStage)  //T台的话是直接负t舞台锚点，所以不会设置这个
                {

                    Vector2 ppw2 = (Vector2)transform.position + (Vector2)transform.up * rect.rect.height * 0.5f * FindUIObject.pointAreaRect.transform.lossyScale.x;
                    linePos = PointLineManage.PointToLinePoint(ppw2);
                    Vector2 doorunLineSpace = new Vector2(linePos.x * PointLineManage.enlargeConversion, linePos.y * PointLineManage.enlargeConversion);
                    cRThing.position = doorunLineSpace;

                    float thingLength = Length * PointLineManage.enlargeConversion;

                    cRThing.sizeX = thingLength;
                    Height = cRThing.height * PointLineManage.narrowConversion;
                }
                else
                {            
                    // The T stage's Width (rect height) becomes the model's tStageSizeX; its
                    // position and angle stay with the parent stage.
                    float thingLength = Width * PointLineManage.enlargeConversion;
                    cRThing.tStageSizeX = thingLength;          //这里只设置Crthing相关才对
                    Height = cRThing.tStageHeight * PointLineManage.narrowConversion;
                }

                if (elementType == ElementType.Stage)
                {
                    UIThingElement uIThingElement = transform.Find("TStage").GetComponent<UIThingElement>();
                    var tStage = uIThingElement.transform as RectTransform;

                    // Resizes the TStage child from the model and keeps it attached under the
                    // stage, as in AddThingAnchorData.
                    Vector3 uiTStageSize = cRThing.tStageSize * PointLineManage.narrowConversion;
                    uIThingElement.SetThingLengthAndScale(uiTStageSize.y, uiTStageSize.x, new Vector2(1, 1));
                    tStage.anchoredPosition = new Vector2(0, -(rect.rect.height + tStage.rect.height) * 0.5f);
                }
                else if (elementType == ElementType.TStage)
                {
                    // A TStage resizes itself from the shared model and re-aligns under its parent
                    // rect with the same half-height rule.
                    UIThingElement uIThingElement = transform.GetComponent<UIThingElement>();
                    var tStage = uIThingElement.transform as RectTransform;

                    var tStagePar = transform.parent.GetComponent<RectTransform>();
                    Vector3 uiTStageSize = cRThing.tStageSize * PointLineManage.narrowConversion;
                    uIThingElement.SetThingLengthAndScale(uiTStageSize.y, uiTStageSize.x, new Vector2(1, 1));
                    tStage.anchoredPosition = new Vector2(0, -(tStagePar.rect.height + tStage.rect.height) * 0.5f);
                }
                SetUIPlaneLablePos(CrThing);
            }

            // A TStage shares the stage's CRThing, so it must not overwrite the stage's angle and
            // scale.
            if (elementType != ElementType.TStage)
            {
                cRThing.rotateAngle = Angle;
                cRThing.scale = new Vector2(transform.localScale.x, transform.localScale.y);
            }
        }
    }


    //设置UIPlane标签的位置信息
    public void SetUIPlaneLablePos(CRThing cRThing)
    {
        if (elementType == ElementType.Stage)
        {
            CRRegion cRRegion = CloseRegionManager.Instance.hallLayout.GetRegionIncludePoint(cRThing.position);
            if (cRRegion != null)
            {
                UIPlane uiPlane = null;
                if (PointLineManage.IsUIPlaneContainCRRegin(cRRegion, out uiPlane))          //反正此时判断是取了所有顶点左下角的最小值，然后比较
                {
                    Vector2 pointV = uiPlane.GetMinPosOfPolgonBox();
                    float showPoint = uiPlane.GetshowNode().position.y;
                    //舞台高度
                    float topY = rect.position.y + rect.rect.height * 0.5f * FindUIObject.screenNode.transform.lossyScale.x;
                    //T台高度
                    RectTransform uIThingElement = transform.Find("TStage").GetComponent<RectTransform>();
                    // With centre y 500, stage height 100, T stage 40 and scale 1, bottomY is 500
                    // - (50 + 40 + 30) = 380 and topY is 550. A label at y 450 moves to 380 if
                    // pointV.y is below 350.
                    float bottomY = rect.position.y - (rect.rect.height * 0.5f + uIThingElement.rect.height + 30) * FindUIObject.screenNode.transform.lossyScale.x;
                    if (bottomY - 30 > pointV.y &&
                        showPoint > bottomY
                        && showPoint < topY)
                    {
                        Vector3 originPos = uiPlane.GetshowNode().position;
                        uiPlane.GetshowNode().position = new Vector3(originPos.x, bottomY, 0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 获取类型
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    CRThingType GetThingAnchorType(ElementType type)
    {
        CRThingType cRThingType = CRThingType.Invalid;
        switch (type)
        {
            case ElementType.Stage:
                cRThingType = CRThingType.Stage;
                break;
            case ElementType.Welcome:
                cRThingType = CRThingType.Welcome;
                break;
            case ElementType.Sign:
                cRThingType = CRThingType.Sign;
                break;
            case ElementType.Food:
                cRThingType = CRThingType.Food;
                break;
            case ElementType.MainDesk:
                cRThingType = CRThingType.MainTable;
                break;
            case ElementType.GuestDesk:
                cRThingType = CRThingType.GuestTable;
                break;
            case ElementType.DoorWay:
                cRThingType = CRThingType.DoorOpening;
                break;
            case ElementType.DoubleDoor:
                cRThingType = CRThingType.DoubleDoor;
                break;
            case ElementType.MultiDoor:
                cRThingType = CRThingType.MultipDoor;
                break;
            case ElementType.SingDoor:
                cRThingType = CRThingType.SingleDoor;
                break;
            case ElementType.Pillar:
                cRThingType = CRThingType.Pillar;
                break;
            case ElementType.TrussLight:
                cRThingType = CRThingType.TrussLight;
                break;
        }
        return cRThingType;
    }

    //区域编辑拿到区域名
    public UIPlane GetInsidePlane()
    {
        for (int i = 0; i < FindUIObject.planeAreaRect.transform.childCount; i++)
        {
            UIPlane uIPlane = FindUIObject.planeAreaRect.transform.GetChild(i).GetComponent<UIPlane>();
            List<Vector2> vectorArrayPt = uIPlane.GetVectorWithUIPlane();
            
            if (MathUtility.IsInPolygon(rect.position, vectorArrayPt))
            {
                return uIPlane;
            }
        }

        return null;
    }

    /// <summary>
    /// 开拓射线事件
    /// </summary>
    public void ChangeRayCasetEvent(bool value)
    {
        rect.GetComponent<Image>().raycastTarget = value;
        if (elementType == ElementType.DoorWay || elementType == ElementType.DoubleDoor || elementType == ElementType.SingDoor
                || elementType == ElementType.MultiDoor)
        {
            for (int i = 0; i < rect.childCount; i++)
            {
                rect.GetChild(i).GetComponent<Image>().raycastTarget = value;
                
            }
        }
    }

    public void SetMinWidthHeight(float minW, float minH)
    {
        minWidth = minW;
        minHeight = minH;
    }

    /// <summary>
    /// Goes through the setters, so the rect, collider, drag handles and, for Width, the
    /// model-based position all update. Length is applied before Width.
    /// </summary>
    public void SetThingLengthAndScale(float length, float width, Vector2 scale)
    {
        Length = length;
        Width = width;
        XScale = scale.x;
        YScale = scale.y;
    }

    /// <summary>
    /// Applies Length and Width to sizeDelta, with a pillar kept square by copying Length into
    /// Width. When a width change arrives and a model exists, the rect is placed back on the model
    /// anchor, except for a TStage, which follows its parent. Finally the drag handles and any
    /// BoxCollider2D are resized to match.
    /// </summary>
    private void SetLW(bool isWidth = false)
    {
        rect = GetComponent<RectTransform>();
        if (rect != null)
        {
            if (elementType == ElementType.Pillar)
            {
                // A pillar with Length 50 gets Width 50, whatever Width was set.
                _width = _length;
            }
            rect.sizeDelta = new Vector2(_length, _width);
            if (elementType != ElementType.TStage && isWidth && cRThing != null)
            {
                //似乎只有门洞，点餐等必须是长度的时候才需要修改位置
                Vector2 linePoint = PointLineManage.narrowConversion * cRThing.position;
                Vector3 doorPos = PointLineManage.LinePointToPoint(linePoint);
                if (elementType == ElementType.DoorWay || elementType == ElementType.DoubleDoor ||
            elementType == ElementType.SingDoor ||
            elementType == ElementType.MultiDoor || elementType == ElementType.MainDesk
            || elementType == ElementType.GuestDesk || elementType == ElementType.TrussLight || elementType == ElementType.Pillar)
                {
                    //直接设置位置
                    rect.transform.position = doorPos;
                }
                else
                {
                    // These types are anchored in the model at the centre of their top edge, not
                    // at their centre. The rect is therefore shifted half the model width back
                    // along -up. For example, a model width of 600 and a narrowConversion of 0.1
                    // gives a shift of 30 units, scaled to screen units.
                    Vector3 concertPos = new Vector3(doorPos.x, doorPos.y) - rect.transform.up * cRThing.width * PointLineManage.narrowConversion * 0.5f * FindUIObject.pointAreaRect.transform.lossyScale.x;

                    rect.transform.position = concertPos;
                }

                if (elementType == ElementType.Stage)
                {
                    UIThingElement uIThingElement = transform.Find("TStage").GetComponent<UIThingElement>();
                    var tStage = uIThingElement.transform as RectTransform;

                    Vector3 uiTStageSize = cRThing.tStageSize * PointLineManage.narrowConversion;
                    uIThingElement.SetThingLengthAndScale(uiTStageSize.y, uiTStageSize.x, new Vector2(1, 1));
                    tStage.anchoredPosition = new Vector2(0, -(rect.rect.height + tStage.rect.height) * 0.5f);
                }
            }
            // Runs on every size change, even when the element is not the one the handles are
            // attached to.
            FindUIObject.scalePointManage.SetDragPointPos();

            BoxCollider2D boxCollider2D = rect.GetComponent<BoxCollider2D>();
            if (boxCollider2D)
            {
                boxCollider2D.size = new Vector2(rect.rect.width, rect.rect.height);
            }
        }
    }

    /// <summary>
    /// Every angle change is written to the model right away through SetCrThingData.
    /// </summary>
    private void SetAngle()
    {
        rect = GetComponent<RectTransform>();
        if (rect != null)
        {
            rect.localEulerAngles = new Vector3(0, 0, _angle);
            SetCrThingData();
        }
    }

    private void SetXScale()
    {
        rect = GetComponent<RectTransform>();
        if (rect != null)
        {
            rect.localScale = new Vector3(_xScale, rect.localScale.y, 1);
        }
    }

    private void SetYScale()
    {
        rect = GetComponent<RectTransform>();
        if (rect != null)
        {
            rect.localScale = new Vector3(rect.localScale.x, _yScale, 1);
        }
    }

    /// <summary>
    /// 检测门在地上的碰撞（确保门必须在线上）
    /// </summary>
    /// <param name="uILine"></param>
    private bool CheckDoorGroundOverlay(UILine uILine)
    {
        bool isOverlay = false;
        if (uILine)
        {
            for (int i = 0; i < uILine.DoorList.Count; i++)
            {
                if (uILine.DoorList[i] != null && uILine.DoorList[i] != rect)
                {
                    Vector3 pos = uILine.DoorList[i].position;
                    UIThingElement uIThingElement = uILine.DoorList[i].GetComponent<UIThingElement>();
                    var collider = uIThingElement.GetComponent<BoxCollider2D>();
                    var curCollider = rect.GetComponent<BoxCollider2D>();
                    if (collider.Distance(curCollider).isOverlapped)
                    {
                        isOverlay = true;
                    }
                }
            }

        }
        return isOverlay;
    }

    /// <summary>
    /// 获取线与最近点的反方向
    /// </summary>
    private void GetLineAngle(UILine uILine)
    {
        if (uILine)
        {
            //求朝内向量 
            Vector2 dir = (uILine.EndPos - uILine.StartPos).normalized;
            //求取角度
            Vector2 Vdir = Vector2.right;
            Vector3 crossR = Vector3.Cross(dir, new Vector3(1, 0, 0));
            float dot = Vector3.Angle(dir, new Vector3(1, 0, 0));
            if (crossR.z > 0)
            {
                //逆时针y轴向左为负
                dot = -dot;
            }
            Angle = dot;
        }
    }

    /// <summary>
    /// Dragging a T stage moves its parent stage, so the pair moves together.
    /// </summary>
    public void SetPosition(Vector2 pos)
    {
        if (elementType == ElementType.TStage)
        {
            rect.transform.parent.position = pos;
        }
        else
        {
            rect.position = pos;
        }
    }

    /// <summary>
    /// 组合突破
    /// </summary>
    public void SetBoxCollider()
    {
        if (!GetComponent<BoxCollider2D>())
        {
            gameObject.AddComponent<BoxCollider2D>();
        }

        // The collider's zero offset is measured from the pivot, so the pivot is centred first to
        // make the collider cover the rect.
        SetPivotPos(new Vector2(0.5f, 0.5f));             //设置中心点是在中心

        var boxCollider = GetComponent<BoxCollider2D>();
        var rect = GetComponent<RectTransform>();
        boxCollider.size = new Vector2(rect.rect.width, rect.rect.height);
        boxCollider.offset = Vector2.zero;
        boxCollider.edgeRadius = 0.01f;
        boxCollider.isTrigger = true;

        if (!GetComponent<Rigidbody2D>())
        {
            gameObject.AddComponent<Rigidbody2D>();
        }
        var rigidbody = GetComponent<Rigidbody2D>();
        rigidbody.bodyType = RigidbodyType2D.Kinematic;
    }

    /// <summary>
    /// Replaces any earlier callback; only one can be set at a time.
    /// </summary>
    public void OnDrag(Action<Vector2> callBack)
    {
        onDrag = callBack;
    }

    /// <summary>
    /// Ignored while a drawing brush is active or with more than one touch. Only the left button
    /// drags, and snapping runs on every drag frame.
    /// </summary>
    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        if (PointLineManage.brushType != PointLineManage.BrushType.None || Input.touchCount > 1)
        {
            return;
        }
        eventData.Use();//自己新加的,为了防止双击之后一起拖动背景图片
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            DragAndSorption(eventData.position, eventData);
            FindUIObject.uIMeasuring.ShowMeasuring(rect);
        }
    }

    /// <summary>
    /// 拖动与吸附
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="eventData"></param>
    private void DragAndSorption(Vector2 pos, PointerEventData eventData = null)
    {
        if (onDrag != null)
        {
            if (eventData != null)
            {
                if (pickUpState == PickUpState.Ground)
                {
                    onDrag(pos);
                    SorptionLine();         //线的吸附                  
                }
            }
            else if (pickUpState == PickUpState.Flying)
            {
                onDrag(pos);
            }
        }
    }

    /// <summary>
    /// 恢复中心位置
    /// </summary>
    public void RecoveryPivotPos()
    {
        SetPivotPos(new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// 设置中心点--与位置有关
    /// </summary>
    public void SetPivotPos(Vector2 pivot)
    {
        var rectTransform = GetComponent<RectTransform>();
        Vector2 oldPivot = rectTransform.pivot;
        rectTransform.pivot = pivot;
        Vector2 diff = pivot - oldPivot;
        Vector3 vOffset = rectTransform.localRotation * new Vector2(rectTransform.rect.width * diff.x, rectTransform.rect.height * diff.y);
        rectTransform.anchoredPosition += new Vector2(vOffset.x, vOffset.y);

    }

    /// <summary>
    /// Selects the element: shows its handles and property panel, brings it to the front (the last
    /// sibling draws on top), shows measurements, syncs the model and opens the editor panel at its
    /// position.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (PointLineManage.brushType != PointLineManage.BrushType.None)
        {
            return;
        }

        //点击的Element到最上层
        if (eventData.button == PointerEventData.InputButton.Left && pickUpState == PickUpState.Ground)
        {
            //拖动点设初始化，初始化的对于宽度的问题
            FindUIObject.scalePointManage.ShowDragPoint(this.transform);
            //属性编辑面板
            FindUIObject.show2DProperty.ShowAttributPlane(transform);

            rect.SetAsLastSibling();
            FindUIObject.uIMeasuring.ShowMeasuring(rect);
            SetCrThingData();

            FindUIObject.thingEditorPanle.ShowPlane(rect.position, transform.transform,true);
        }
    }

    /// <summary>
    /// While pressing inside the root rect, the handles are hidden. Pressing a stage also updates
    /// the class, name and label position of the plane it stands in.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (PointLineManage.brushType != PointLineManage.BrushType.None)
        {
            return;
        }
        if (eventData.button == PointerEventData.InputButton.Left && pickUpState == PickUpState.Ground)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(rect, Input.mousePosition))               //判断点击对象是否是父对象(子对象都没问题了才对)
            {
                FindUIObject.scalePointManage.HideDragPoint();
                FindUIObject.uIMeasuring.ShowMeasuring(rect);
            }

            if (elementType == ElementType.Stage)
            {
                UIPlane uiPlane = GetInsidePlane();
                if (uiPlane)
                {
                    uiPlane.cregion.hallClass = 1;
                    uiPlane.AreaName = FindUIObject.areaList[uiPlane.cregion.hallClass];
                    uiPlane.ComputeLablePos();
                }
            }
        }
    }

    /// <summary>
    /// Shows the handles again when the press ends, whether or not a drag happened.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (PointLineManage.brushType != PointLineManage.BrushType.None)
        {
            return;
        }
        if (pickUpState == PickUpState.Ground && eventData.button == PointerEventData.InputButton.Left)
        {
            //拖动点设初始化，初始化的对于宽度的问题
            FindUIObject.scalePointManage.ShowDragPoint(this.transform);
        }
    }

    /// <summary>
    /// Door types save their pose so OnEndDrag can undo a drop that is not allowed. The editor
    /// panel is hidden for every type during a drag.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (elementType == ElementType.DoorWay || elementType == ElementType.DoubleDoor ||
                elementType == ElementType.SingDoor ||
                elementType == ElementType.MultiDoor)
        {
            //只有门洞才参与这个逻辑
            originPos = rect.position;
            rotate = rect.rotation;
        }
        //暂时将属性编辑面板隐藏
        FindUIObject.thingEditorPanle.HidePanel();
    }

    /// <summary>
    /// A door that ends without a line, or overlapping a door on its line, is put back where the
    /// drag began. Every type then syncs its model, and the editor panel reopens on the current
    /// handle target.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {

        //只有门洞才参与这个逻辑
        if (elementType == ElementType.DoorWay || elementType == ElementType.DoubleDoor ||
                elementType == ElementType.SingDoor ||
                elementType == ElementType.MultiDoor)
        {
            if (doorCollObj != null)
            {
                UILine uILine = doorCollObj.GetComponent<UILine>();
                if (uILine && CheckDoorGroundOverlay(uILine))
                {
                    rect.rotation = rotate;
                    rect.position = originPos;
                }
            }
            else
            {
                rect.rotation = rotate;
                rect.position = originPos;
            }
            //拖动之后进行调整
            FindUIObject.uIMeasuring.ShowMeasuring(rect);
        }
        else if (elementType == ElementType.Stage)
        {
            UIPlane uiPlane = GetInsidePlane();
            if (uiPlane)
            {
                uiPlane.cregion.hallClass = 1;
                uiPlane.AreaName = FindUIObject.areaList[uiPlane.cregion.hallClass];
            }
        }

        SetCrThingData();

        if (ScalePointManage.target != null)
        {
            //继续原来的逻辑
            FindUIObject.thingEditorPanle.ShowPlane(ScalePointManage.target.position, ScalePointManage.target, true);
        }
    }

    /// <summary>
    /// 删除该物体
    /// </summary>
    public void DestoryThing()
    {
        CloseRegionManager.Instance.hallLayout.DeleteThing(CrThing, true);
        FindUIObject.scalePointManage.SetParentAndHide();

        //需要将门的门洞去掉
        if (elementType == ElementType.DoorWay || elementType == ElementType.DoubleDoor ||
                elementType == ElementType.SingDoor ||
                elementType == ElementType.MultiDoor)
        {
            for (int i = 0; i < FindUIObject.lineAreaRect.transform.childCount; i++)
            {
                UILine uILine = FindUIObject.lineAreaRect.transform.GetChild(i).GetComponent<UILine>();
                if (uILine.DoorList.Contains(transform as RectTransform))
                {
                    uILine.DoorList.Remove(transform as RectTransform);
                }
            }
        }

        DestroyImmediate(gameObject);
    }

    /// <summary>
    /// 直线是否在矩形框框里 是的话给出方向
    /// </summary>
    /// <param name="cRLine">直线</param>
    /// <param name="dir">方向</param>
    public bool LineInAreaDir(CRLine cRLine, out Vector2 dir, out  CRRegion area)
    {
        dir = Vector2.zero;
        //pos
        var pos1 = cRLine.p1.point;
        var pos2 = cRLine.p2.point;
        //area
        var cRRegions = CloseRegionManager.Instance.hallLayout.regionList;
        area = null;
        foreach (var region in cRRegions)
        {
            for (int i = 0; i < region.withPoints.Count; i++)
            {
                var bottomLeft = region.withPoints[i].point;
                Vector2 upRight;
                if (i < region.withPoints.Count - 1)
                {
                    upRight = region.withPoints[i + 1].point;
                }
                else
                {
                    upRight = region.withPoints[0].point;
                }
                var dir2 = (upRight - bottomLeft).normalized;
                if (CRUtility.IsInRectangle(pos1, bottomLeft, upRight, 1) && CRUtility.IsInRectangle(pos2, bottomLeft, upRight, 1))
                {
                    dir = dir2;
                    area = region;
                    return true;
                }
            }
        }
        return false;
    }

    //根据规则判断扇形的方向，需要反转的话-1*dir即可
    static bool IsContainPointWithArea(CRRegion cRRegion, Vector2 pos)
    {
        if (cRRegion == null) { return false; }
        List<Vector2> vectorPts = new List<Vector2>();
        for (int i = 0; i < cRRegion.withPoints.Count; i++)
        {
            vectorPts.Add(cRRegion.withPoints[i].point * 0.001f);
        }
        if (MathUtility.InPolygon(pos * 0.001f, vectorPts))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stage, TStage, Welcome, Sign and Food cannot be copied. The drag handles are moved off this
    /// element before Instantiate so the clone does not copy them, and they are put back
    /// afterwards. The clone starts Flying, so it follows the mouse, and it gets its own model
    /// anchor only when it lands.
    /// </summary>
    public void CopyElement()
    {
        if (elementType != ElementType.Stage &&
elementType != ElementType.TStage && elementType != ElementType.Welcome && elementType != ElementType.Sign && elementType != ElementType.Food)
        {
            FindUIObject.scalePointManage.transform.SetParent(FindUIObject.thingElement.transform);
            ClearTableList();
            GameObject newObj = GameObject.Instantiate(rect.gameObject);
            newObj.transform.SetParent(FindUIObject.thingElement.transform);
            UIThingElement element = newObj.GetComponent<UIThingElement>();
            if (element)
            {
                element.Name = Name;
                element.Angle = Angle;
                element.SetThingLengthAndScale(Length, Width, new Vector2(XScale, YScale));
                element.pickUpState = PickUpState.Flying;
            }
            FindUIObject.scalePointManage.transform.SetParent(rect.transform);
        }
    }


    /// <summary>
    /// 将表格塞入列表中
    /// </summary>
    public void AddMultiSelectTable()
    {
        if (seleTableList.Contains(this) == false)
        {
            if (elementType == ElementType.DoubleDoor || elementType == ElementType.SingDoor ||
                elementType == ElementType.MultiDoor)
            {
                Transform Icon = transform.Find("Icon");
                Icon.GetComponent<Image>().color = heightColor;
            }
            else
            {
                GetComponent<Image>().color = heightColor;
            }
            seleTableList.Add(this);
        }
        else
        {
            //恢复原色
            if (elementType == ElementType.DoubleDoor || elementType == ElementType.SingDoor ||
                elementType == ElementType.MultiDoor)
            {
                Transform Icon = transform.Find("Icon");
                Icon.GetComponent<Image>().color = normalColor;
            }
            else
            {
                GetComponent<Image>().color = normalColor;
            }
            seleTableList.Remove(this);
        }
    }

    /// <summary>
    /// 清空表格列表
    /// </summary>
    public static void ClearTableList()
    {
        if (seleTableList.Count > 0)
        {
            for (int i = (seleTableList.Count - 1); i >= 0; i--)
            {
                if (seleTableList[i])
                {
                    UIThingElement uIThingElement = seleTableList[i].GetComponent<UIThingElement>();
                    uIThingElement.InitSelectColor();
                }
            }
            seleTableList.Clear();
        }
    }


    /// <summary>
    /// Restores the colour captured in Awake on the same Image that AddMultiSelectTable recolours.
    /// </summary>
    public void InitSelectColor()
    {
        if (elementType == ElementType.DoubleDoor || elementType == ElementType.SingDoor ||
                elementType == ElementType.MultiDoor)
        {
            Transform Icon = transform.Find("Icon");
            Icon.GetComponent<Image>().color = normalColor;
        }
        else
        {
            GetComponent<Image>().color = normalColor;
        }
    }
}
