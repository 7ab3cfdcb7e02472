/*
 * Runs a property panel for the one selected 2D plan object: a wall (UILine), an area (UIPlane) or
 * an element (UIThingElement). ShowAttributPlane stores the selection in currentTrans, shows the
 * panel rows that fit its kind, sizes the panel through SetShowNode, and then SetDataProperty
 * copies the object's current values into the backing fields. Edits come in through
 * AssignmentValue, which routes each one to a property setter. The setters push the value into the
 * UI component and into its data object (CrThing, Crline or cregion), scaling by
 * PointLineManage.enlargeConversion on the way to data and by narrowConversion on the way back.
 * Most pushes end in OnSendEvent, which raises onPropertyChange. InitData must run first, because
 * it looks up every node the display methods use.
 */
using FenvoVan;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 属性管理
/// </summary>
public class Show2DPropertyManage : MonoBehaviour
{
    //当前的这个类
    private Transform currentTrans;
    /// <summary>
    /// Read-only view of the selection. Only ShowAttributPlane sets it, and HideAtrribute and
    /// HidePlane clear it to null.
    /// </summary>
    public Transform CurrentTrans { get { return currentTrans; } }
    //名称
    private string m_name;
    /// <summary>
    /// Each setter in this group stores the value before it applies it, so a setter that ignores
    /// the selected kind of object still keeps the value in its backing field.
    /// </summary>
    public string Name
    {
        get { return m_name; }
        set
        {
            m_name = value;
            // SetName turns the name into an index in a name list, so the text decides the area
            // class or wall type, not just the label.
            SetName();
        }
    }
    //长度
    private float m_length;
    /// <summary>
    /// Length and Width both run SetRectTransform, which reads both m_length and m_width, so
    /// setting either one reapplies the pair. It can also overwrite the other field with a value
    /// read back from the data object.
    /// </summary>
    public float Length
    {
        get { return m_length; }
        set
        {
            m_length = value;
            SetRectTransform();
        }
    }
    //宽度
    private float m_width;
    public float Width
    {
        get { return m_width; }
        set
        {
            m_width = value;
            SetRectTransform();
        }
    }
    //高度 
    private float m_height;
    /// <summary>
    /// For an area this sets the hall height. For a door type it sets the door height. For any
    /// other element it only raises the change event.
    /// </summary>
    public float Height
    {
        get { return m_height; }
        set
        {
            m_height = value;
            SetHeight();
        }
    }
    //角度 
    private float m_angle;
    /// <summary>
    /// Door types ignore the angle, but a change event is still raised for them.
    /// </summary>
    public float Angle
    {
        get { return m_angle; }
        set
        {
            m_angle = value;
            SetAngle();
        }
    }
    //X缩放 
    private float m_xScale;
    /// <summary>
    /// Only a SingDoor takes an X scale. Every other element just raises the change event.
    /// </summary>
    public float XScale
    {
        get { return m_xScale; }
        set
        {
            m_xScale = value;
            SetXScale();
        }
    }
    //Y缩放 
    private float m_yScale;
    /// <summary>
    /// DoubleDoor, SingDoor and MultiDoor take a Y scale. DoorWay and all other elements only raise
    /// the change event.
    /// </summary>
    public float YScale
    {
        get { return m_yScale; }
        set
        {
            m_yScale = value;
            SetYScale();
        }
    }
    //等比缩放
    private bool m_equalRatio;
    /// <summary>
    /// Only Stage and TStage elements use this. It switches which of their size rows can still be
    /// edited.
    /// </summary>
    public bool EqualRatio
    {
        get { return m_equalRatio; }
        set
        {
            m_equalRatio = value;
            SetEqualRatio();
        }
    }
    //多开门的数量
    private int m_doorNum;
    /// <summary>
    /// Only a MultiDoor reacts. SetMultiDoorNum rebuilds m_length from the count, so a door count
    /// also changes the stored length.
    /// </summary>
    public int DoorNum
    {
        get { return m_doorNum; }
        set
        {
            m_doorNum = value;
            SetMultiDoorNum();
        }
    }
    //桌子的编号
    private int m_tableId;
    /// <summary>
    /// Only a GuestDesk reacts. The number is written both to its data and to its "Text" label.
    /// </summary>
    public int TableId
    {
        get { return m_tableId; }
        set
        {
            m_tableId = value;
            SetTableID();
        }
    }
    //样式类型
    private string m_styleType;
    /// <summary>
    /// StypeType and StypeType1 both call SetStyle. For walls and areas, SetStyle writes both
    /// fields, so setting one also rewrites the other from its stored value.
    /// </summary>
    public string StypeType
    {
        get { return m_styleType; }
        set
        {
            m_styleType = value;
            SetStyle();
        }
    }
    //样式类型1
    private string m_styleType1;
    public string StypeType1
    {
        get { return m_styleType1; }
        set
        {
            m_styleType1 = value;
            SetStyle();
        }
    }
    //跟新名称显示
    private void SetName()
    {
        // SetName does nothing when nothing is selected. For an element it does nothing at all,
        // not even raise an event.
        if (currentTrans != null)
        {
            if (currentTrans.GetComponent<UIPlane>())
            {
                UIPlane plane = currentTrans.GetComponent<UIPlane>();
                if (plane)
                {
                    plane.AreaName = m_name;
                    // A name missing from the list keeps index 0. For example, with areaList ["A",
                    // "B"], the name "B" gives hallClass 1, and "Z" falls back to 0.
                    int parameter = 0;
                    for (int i = 0; i < FindUIObject.areaList.Count; i++)
                    {
                        if (m_name == FindUIObject.areaList[i])
                        {
                            parameter = i;
                            break;
                        }
                    }
                    plane.cregion.hallClass = parameter;
                    // Rebuilds the panel held in FindUIObject.show2DProperty. The hall table rows
                    // appear only for hallClass 1, so a class change shows or hides them at once.
                    FindUIObject.show2DProperty.ShowAttributPlane(plane.transform);
                    OnSendEvent();
                }
            }
            else if (currentTrans.GetComponent<UILine>())
            {
                UILine line = currentTrans.GetComponent<UILine>();
                if (line)
                {
                    // Same lookup as for areas, over wallList. An unknown name gives wall type 0
                    // and so the normal colors.
                    int parameter = 0;
                    for (int i = 0; i < FindUIObject.wallList.Count; i++)
                    {
                        if (m_name == FindUIObject.wallList[i])
                        {
                            parameter = i;
                            break;
                        }
                    }
                    line.WallName = m_name;
                    line.Crline.wallType = parameter;
                    // Types 0, 1 and 2 each pick a color pair. Any higher index leaves the line's
                    // current colors unchanged.
                    if (line.Crline.wallType == 0)
                    {
                        line.SetColor(line.normalColor, line.bNormalColor);
                    }
                    else if (line.Crline.wallType == 1)
                    {
                        line.SetColor(line.hideWallColor, line.bHideColor);
                    }
                    else if (line.Crline.wallType == 2)
                    {
                        line.SetColor(line.noShowWallColor, line.bNoShowColor);
                    }
                    OnSendEvent();
                }
            }
        }
    }
    //转换显示长度和宽度
    private void SetRectTransform()
    {
        // Elements get a full resize. Areas reuse the two values as table spacing instead.
        if (currentTrans != null)
        {
            if (currentTrans.GetComponent<UIThingElement>())
            {
                UIThingElement element = currentTrans.GetComponent<UIThingElement>();
                CRThing cThing = element.CrThing;
                // A TStage writes its sizes into its parent's CrThing. The Stage branch below
                // finds its TStage as a child named "TStage", so the TStage data lives on the
                // stage.
                if (element.elementType == UIThingElement.ElementType.TStage)
                {
                    UIThingElement whole = currentTrans.parent.GetComponent<UIThingElement>();
                    cThing = whole.CrThing;
                }
                // Door types first let DoorSorptionSize adjust m_length by reference. The possibly
                // changed value is then used for both the UI length and the data sizeX.
                if (element.elementType == UIThingElement.ElementType.DoorWay ||
                 element.elementType == UIThingElement.ElementType.DoubleDoor ||
                 element.elementType == UIThingElement.ElementType.SingDoor ||
                 element.elementType == UIThingElement.ElementType.MultiDoor)
                {
                    element.DoorSorptionSize(ref m_length);
                    element.Length = m_length;
                    cThing.sizeX = element.Length * PointLineManage.enlargeConversion;
                }
                else
                {
                    element.Length = m_length;
                    if (element.elementType == UIThingElement.ElementType.Stage)
                    {
                        // With equal ratio on, the stage length goes through SetStageSizeXForWhole
                        // instead of a plain sizeX write, and the width is not written from
                        // m_width further down.
                        if (element.IsEqualRatio)
                        {
                            cThing.SetStageSizeXForWhole(m_length * PointLineManage.enlargeConversion, true);
                        }
                        else
                        {
                            cThing.sizeX = m_length * PointLineManage.enlargeConversion;
                        }
                    }
                    else
                    {
                        // A TStage takes its X size from m_width and its Y size from m_length, the
                        // reverse of other elements. ShowAttributPlane swaps the order of the
                        // Length and Width rows to match.
                        if (element.elementType == UIThingElement.ElementType.TStage)
                        {
                            if (element.IsEqualRatio)
                            {
                                cThing.SetTStageSizeXForWhile(m_width * PointLineManage.enlargeConversion);
                            }
                            else
                            {
                                cThing.tStageSizeX = m_width * PointLineManage.enlargeConversion;
                            }
                        }
                        else
                        {
                            cThing.sizeX = m_length * PointLineManage.enlargeConversion;
                        }
                    }
                    // TrussLight skips this whole block, so its width is neither written nor read
                    // back.
                    if (element.elementType != UIThingElement.ElementType.TrussLight)
                    {
                        if (element.elementType == UIThingElement.ElementType.Stage)
                        {
                            if (!element.IsEqualRatio)
                            {
                                cThing.sizeY = m_width * PointLineManage.enlargeConversion;
                            }
                        }
                        // A TStage without equal ratio writes its Y size, then reads the UI length
                        // back from the data after the conversion round trip.
                        if (element.elementType == UIThingElement.ElementType.TStage && !element.IsEqualRatio)
                        {
                            cThing.tStageSizeY = m_length * PointLineManage.enlargeConversion;
                            element.Length = cThing.tStageSizeY * PointLineManage.narrowConversion;
                        }
                        else
                        {
                            // Every other case reads the width back from the data object. The
                            // data's width, not the typed value, then becomes the UI width and
                            // m_width. A TStage in equal ratio instead re-reads m_length from
                            // tStageSizeY.
                            element.Width = cThing.width * PointLineManage.narrowConversion;
                            if (element.elementType != UIThingElement.ElementType.TStage)
                            {
                                m_width = cThing.width * PointLineManage.narrowConversion;
                            }
                            else
                            {
                                m_length = cThing.tStageSizeY * PointLineManage.narrowConversion;
                            }
                        }

                    }
                    // A pillar's height comes from the plane returned by GetInsidePlane. Setting
                    // it through Height runs SetHeight, which for a pillar only raises an extra
                    // change event.
                    if (element.elementType == UIThingElement.ElementType.Pillar)
                    {
                        UIPlane plane = element.GetInsidePlane();
                        if (plane)
                        {
                            Height = plane.cregion.hallHeight * PointLineManage.narrowConversion;
                        }
                    }
                    else
                    {
                        // Other elements refresh their UI height from the data, using tStageHeight
                        // for a TStage and height otherwise.
                        if (cThing != null)
                        {
                            if (element.elementType == UIThingElement.ElementType.TStage)
                            {
                                element.Height = cThing.tStageHeight * PointLineManage.narrowConversion;
                            }
                            else
                            {
                                element.Height = cThing.height * PointLineManage.narrowConversion;
                            }
                        }
                    }
                    if (element.elementType == UIThingElement.ElementType.Stage)
                    {
                        // After any stage change, the child TStage is resized to the data's
                        // tStageSize and moved below the stage. SetThingLengthAndScale receives
                        // the y component first.
                        UIThingElement tStage = currentTrans.Find("TStage").GetComponent<UIThingElement>();
                        RectTransform tStageTransform = tStage.transform as RectTransform;
                        RectTransform parentTransform = currentTrans.GetComponent<RectTransform>();
                        Vector3 scaleSize = (Vector3)(cThing.tStageSize * PointLineManage.narrowConversion);
                        tStage.SetThingLengthAndScale(scaleSize.y, scaleSize.x, new Vector2(1, 1));
                        // The offset is half of the two heights combined. For example, a stage 100
                        // high and a TStage 40 high give y = -70, which puts the edges together
                        // when both are centered.
                        Vector2 backPos = new Vector2(0, -(parentTransform.rect.height + tStageTransform.rect.height) * 0.5f);
                        tStageTransform.anchoredPosition = backPos;
                    }
                    else if (element.elementType == UIThingElement.ElementType.TStage)
                    {
                        // Same placement when the TStage itself is selected. Here the parent
                        // stage's rect supplies the first height.
                        UIThingElement tThing = currentTrans.GetComponent<UIThingElement>();
                        RectTransform tTransform = tThing.transform as RectTransform;
                        RectTransform parentTransform = currentTrans.parent.GetComponent<RectTransform>();
                        Vector3 scaleSize = (Vector3)(cThing.tStageSize * PointLineManage.narrowConversion);
                        tThing.SetThingLengthAndScale(scaleSize.y, scaleSize.x, new Vector2(1, 1));
                        Vector2 backPos = new Vector2(0, -(parentTransform.rect.height + tTransform.rect.height) * 0.5f);
                        tTransform.anchoredPosition = backPos;
                    }
                }
                //测量
                FindUIObject.uIMeasuring.ShowMeasuring(currentTrans as RectTransform);
                OnSendEvent();
            }
            else if (currentTrans.GetComponent<UIPlane>())
            {
                UIPlane plane = currentTrans.GetComponent<UIPlane>();
                // Areas with tables reuse Length and Width as horizontal and vertical table
                // spacing. No change event is raised for this.
                plane.TableHSpace = m_length;
                plane.TableVSpace = m_width;
            }
        }
    }
    //修改高度
    private void SetHeight()
    {
        if (currentTrans != null)
        {
            if (currentTrans.GetComponent<UIPlane>())
            {
                UIPlane plane = currentTrans.GetComponent<UIPlane>();
                // The UI height is the source, and hallHeight is its data-unit copy.
                plane.Height = m_height;
                plane.cregion.hallHeight = plane.Height * PointLineManage.enlargeConversion;
                OnSendEvent();
            }
            else if (currentTrans.GetComponent<UIThingElement>())
            {
                UIThingElement element = currentTrans.GetComponent<UIThingElement>();
                if (element.elementType == UIThingElement.ElementType.DoorWay ||
                element.elementType == UIThingElement.ElementType.DoubleDoor ||
                element.elementType == UIThingElement.ElementType.SingDoor ||
                element.elementType == UIThingElement.ElementType.MultiDoor)
                {
                    element.Height = m_height;
                    // A door's height lives in the data sizeY. SetDataProperty reads a DoorWay's
                    // height back from the same field.
                    element.CrThing.sizeY = element.Height * PointLineManage.enlargeConversion;
                }
                OnSendEvent();
            }
        }
    }
    //自动编号
    private void SetTableID()
    {
        if (currentTrans != null)
        {
            UIThingElement element = currentTrans.GetComponent<UIThingElement>();
            if (element)
            {
                if (element.elementType == UIThingElement.ElementType.GuestDesk)
                {
                    element.CrThing.number = m_tableId;
                    Text number = element.transform.Find("Text").GetComponent<Text>();
                    number.text = m_tableId.ToString();
                    // Zero hides the label but still writes "0" into its text. Any other value,
                    // negative ones included, shows it.
                    if (m_tableId == 0)
                    {
                        number.gameObject.SetActive(false);
                    }
                    else
                    {
                        number.gameObject.SetActive(true);
                    }
                    OnSendEvent();
                }
            }
        }
    }
    //修改样式
    private void SetStyle()
    {
        // Walls store two decoration styles, elements only the first, and areas store the first as
        // the top decoration and the second as the floor style.
        if (currentTrans.GetComponent<UILine>())
        {
            UILine line = currentTrans.GetComponent<UILine>();
            line.Crline.decoStyle = m_styleType;
            line.Crline.decoStyle2 = m_styleType1;
            OnSendEvent();
        }
        else if (currentTrans.GetComponent<UIThingElement>())
        {
            UIThingElement element = currentTrans.GetComponent<UIThingElement>();
            element.CrThing.decoStyle = m_styleType;
            OnSendEvent();
        }
        else if (currentTrans.GetComponent<UIPlane>())
        {
            UIPlane plane = currentTrans.GetComponent<UIPlane>();
            plane.cregion.decoStyleTop = m_styleType;
            plane.cregion.floorStyle = m_styleType1;
            OnSendEvent();
        }
    }
    //更换角度
    private void SetAngle()
    {
        if (currentTrans != null)
        {
            UIThingElement element = currentTrans.GetComponent<UIThingElement>();
            if (element)
            {
                // Door angles follow their wall, so only non-door elements take the angle and
                // refresh the measuring display.
                if (!(element.elementType == UIThingElement.ElementType.DoorWay ||
            element.elementType == UIThingElement.ElementType.DoubleDoor ||
            element.elementType == UIThingElement.ElementType.SingDoor ||
            element.elementType == UIThingElement.ElementType.MultiDoor))
                {
                    element.Angle = m_angle;
                    element.CrThing.rotateAngle = m_angle;
                    FindUIObject.uIMeasuring.ShowMeasuring(currentTrans as RectTransform);
                }
                OnSendEvent();
            }
        }
    }
    //更换X斜率
    private void SetXScale()
    {
        if (currentTrans != null)
        {
            UIThingElement element = currentTrans.GetComponent<UIThingElement>();
            if (element)
            {
                if (element.elementType == UIThingElement.ElementType.SingDoor)
                {
                    element.XScale = m_xScale;
                    // Only the X component changes; the data's current Y scale is kept.
                    element.CrThing.scale = new Vector2(m_xScale, element.CrThing.scale.y);
                }
                OnSendEvent();
            }
        }
    }
    //更换Y斜率
    private void SetYScale()
    {
        if (currentTrans != null)
        {
            UIThingElement element = currentTrans.GetComponent<UIThingElement>();
            if (element)
            {
                if (element.elementType == UIThingElement.ElementType.DoubleDoor ||
                element.elementType == UIThingElement.ElementType.SingDoor ||
                element.elementType == UIThingElement.ElementType.MultiDoor)
                {
                    element.YScale = m_yScale;
                    // Only the Y component changes; the current X scale is kept.
                    element.CrThing.scale = new Vector2(element.CrThing.scale.x, m_yScale);
                }
                OnSendEvent();
            }
        }
    }
    //多开门设置数量
    public static float doorLength = 30f;

    //修改多开门数量
    private void SetMultiDoorNum()
    {
        if (currentTrans != null)
        {
            UIThingElement element = currentTrans.GetComponent<UIThingElement>();
            if (element)
            {
                if (element.elementType == UIThingElement.ElementType.MultiDoor)
                {
                    // A multi-door's length is always doorNum multiples of doorLength, converted
                    // to UI units. For example, 3 doors give 3 × 30 × narrowConversion.
                    // SetDataProperty reverses this by dividing by the same door length, which
                    // truncates. No change event is sent here.
                    m_length = m_doorNum * (doorLength * PointLineManage.narrowConversion);
                    element.Length = m_length;
                    element.CrThing.sizeX = m_length * PointLineManage.enlargeConversion;
                }
            }
        }
    }
    //是否等比缩放
    private void SetEqualRatio()
    {
        if (currentTrans != null)
        {
            UIThingElement element = currentTrans.GetComponent<UIThingElement>();
            if (element)
            {
                // Stage and TStage lock opposite rows. A Stage in equal ratio sizes from its
                // length, so its Width row is disabled. A TStage sizes from its width, so its
                // Length row is disabled.
                if (element.elementType == UIThingElement.ElementType.Stage|| element.elementType == UIThingElement.ElementType.TStage)
                {
                    element.IsEqualRatio = m_equalRatio;
                    // Walks all rows of the element section and toggles only the UI2DRange rows
                    // for Width and Length.
                    for (int i = 0; i < elementNode.childCount; i++)
                    {
                        Transform item = elementNode.GetChild(i);
                        if (item.GetComponent<UI2DRange>())
                        {
                            UI2DRange range = item.GetComponent<UI2DRange>();
                            if(element.elementType == UIThingElement.ElementType.Stage)
                            {
                                if (range.type == ShowValueType.Width)
                                {
                                    range.IsDisable(m_equalRatio);
                                }
                                else if (range.type == ShowValueType.Length)
                                {
                                    range.IsDisable(false);
                                }
                            }
                            else
                            {
                                if (range.type == ShowValueType.Width)
                                {
                                    range.IsDisable(false);
                                }
                                else if (range.type == ShowValueType.Length)
                                {
                                    range.IsDisable(m_equalRatio);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    //给不同的赋值
    public void AssignmentValue(ShowValueType type, object value)
    {
        // Edits are dropped when nothing is selected.
        if (currentTrans == null)
        {
            return;
        }
        // Each value is unboxed with a direct cast, so its boxed type must match exactly. A boxed
        // int sent for a float case throws InvalidCastException. Types not listed are ignored.
        switch (type)
        {
            case ShowValueType.Name:
                Name = (string)value;
                break;
            case ShowValueType.Length:
                Length = (float)value;
                break;
            case ShowValueType.Width:
                Width = (float)value;
                break;
            case ShowValueType.Height:
                Height = (float)value;
                break;
            case ShowValueType.Angle:
                Angle = (float)value;
                break;
            case ShowValueType.XScale:
                XScale = (float)value;
                break;
            case ShowValueType.YScale:
                YScale = (float)value;
                break;
            case ShowValueType.DoorNum:
                DoorNum = (int)value;
                break;
            case ShowValueType.TableId:
                TableId = (int)value;
                break;
            case ShowValueType.Style1:
                StypeType = (string)value;
                break;
            case ShowValueType.Style2:
                StypeType1 = (string)value;
                break;
            case ShowValueType.EqualRatio:
                EqualRatio = (bool)value;
                break;
        }
    }
    //设置属性的数据类型
    public void SetDataProperty()
    {
        // Fills the backing fields directly, bypassing the setters, so reading values never pushes
        // anything back into the object. Fields a kind does not use keep their earlier values.
        if (currentTrans != null)
        {
            if (currentTrans.GetComponent<UILine>())
            {
                UILine line = currentTrans.GetComponent<UILine>();
                m_styleType = line.Crline.decoStyle;
                m_styleType1 = line.Crline.decoStyle2;
                m_name = line.WallName;
                OnSendEvent();
            }
            else if (currentTrans.GetComponent<UIPlane>())
            {
                UIPlane plane = currentTrans.GetComponent<UIPlane>();
                m_name = plane.AreaName;
                m_height = plane.Height;
                m_length = plane.TableHSpace;
                m_width = plane.TableVSpace;
                m_styleType = plane.cregion.decoStyleTop;
                m_styleType1 = plane.cregion.floorStyle;
                OnSendEvent();
            }
            else if (currentTrans.GetComponent<UIThingElement>())
            {
                UIThingElement element = currentTrans.GetComponent<UIThingElement>();
                if (element.elementType == UIThingElement.ElementType.DoorWay)
                {
                    // A DoorWay's height is taken from the data sizeY. The other door types read
                    // the UI Height.
                    m_length = element.Length;
                    m_height = element.CrThing.sizeY * PointLineManage.narrowConversion;
                    m_styleType = element.CrThing.decoStyle;
                }
                else if (element.elementType == UIThingElement.ElementType.DoubleDoor ||
                element.elementType == UIThingElement.ElementType.SingDoor ||
                element.elementType == UIThingElement.ElementType.MultiDoor)
                {
                    m_length = element.Length;
                    m_xScale = element.XScale;
                    m_yScale = element.YScale;
                    m_height = element.Height;
                    if (element.elementType == UIThingElement.ElementType.MultiDoor)
                    {
                        // One door in UI units, as SetMultiDoorNum builds the length. The cast
                        // truncates toward zero.
                        m_doorNum = (int)(element.Length / (doorLength * PointLineManage.narrowConversion));
                    }
                    m_styleType = element.CrThing.decoStyle;
                }
                else
                {
                    m_length = element.Length;
                    m_width = element.Width;
                    m_angle = element.Angle;
                    m_height = element.Height;
                    if (element.elementType == UIThingElement.ElementType.GuestDesk)
                    {
                        m_tableId = element.CrThing.number;
                    }
                    else if (element.elementType == UIThingElement.ElementType.Pillar)
                    {
                        m_styleType = element.CrThing.decoStyle;
                        m_equalRatio = element.IsEqualRatio;
                    }
                    else if (element.elementType == UIThingElement.ElementType.Stage || element.elementType == UIThingElement.ElementType.TStage)
                    {
                        m_equalRatio = element.IsEqualRatio;
                    }

                }

                // Raised once after the fields are filled, so listeners see the newly selected
                // object's values.
                OnSendEvent();
            }
        }
    }
    //发送事件
    public OnPropertyChange onPropertyChange = new OnPropertyChange();
    /// <summary>
    /// Listeners receive the selected transform. Every setter path calls this after it has changed
    /// the object.
    /// </summary>
    public void OnSendEvent()
    {
        onPropertyChange.Invoke(currentTrans);
    }
    private void Start()
    {

    }
    private void Update()
    {

    }
    //初始化数据
    public void InitData()
    {
        // Every path below must exist under this object. Each lookup result is used right away, so
        // a missing node stops the setup with an exception.
        rect = transform as RectTransform;
        mainBackObj = transform.Find("BackGround").gameObject;
        mainBackObj.SetActive(true);
        propertyNode = transform.Find("BackGround/Property").GetComponent<RectTransform>();
        backNodeNode = propertyNode.Find("BackNode").GetComponent<RectTransform>();
        nameNode = backNodeNode.Find("NameNode").GetComponent<RectTransform>();
        lineNode = backNodeNode.Find("LineNode").GetComponent<RectTransform>();
        elementNode = backNodeNode.Find("ElementNode").GetComponent<RectTransform>();
        areaNode = backNodeNode.Find("AreaNode").GetComponent<RectTransform>();
        showText = nameNode.Find("Name").GetComponent<Text>();
        areaHallNode = areaNode.Find("HallNode").GetComponent<RectTransform>();
        tableGenerate = areaHallNode.GetComponent<TableGenerateManage>();
        // The table manager needs its own setup before ShowAttributPlane can call
        // ShowHallTableManage on it.
        tableGenerate.InitData();
        connectHotle = transform.Find("BackGround/HotelPanle").GetComponent<ConnectHotlePanle>();
        connectHotle.gameObject.SetActive(false);
        propertyTg = transform.Find("BackGround/ToggleNode/PropertyTg").GetComponent<Toggle>();
        hotelTg = transform.Find("BackGround/ToggleNode/HotelTg").GetComponent<Toggle>();
        propertyLable = propertyTg.transform.Find("Label").GetComponent<Text>();
        hotelLable = hotelTg.transform.Find("Label").GetComponent<Text>();
        // The listeners are added before isOn is set, so switching the property tab on here
        // already runs OnChangePropertyEvent.
        hotelTg.onValueChanged.AddListener(OnChangeHotelEvent);
        propertyTg.onValueChanged.AddListener(OnChangePropertyEvent);
        propertyTg.isOn = true;
    }
    //存放供应商的数据
    private ConnectHoteData connectHote = new ConnectHoteData();
    #region UI显示
    /// <summary>
    /// Label color of the active tab. normalColor marks the inactive tab.
    /// </summary>
    private Color heightColor = Color.white;
    public Color normalColor = new Color(177 / 255f, 177 / 255f, 177 / 255f, 255 / 255f);
    //固定的高度  
    private float fixedHeight = 15;
    /// <summary>
    /// Holds the property rows. SetShowNode and HideAtrribute resize it, and the outer rect's
    /// height is derived from it.
    /// </summary>
    private RectTransform propertyNode;
    private RectTransform backNodeNode;
    private RectTransform nameNode;   //名称显示
    private RectTransform lineNode;   //空间显示
    private RectTransform elementNode;//元素显示
    private RectTransform areaNode;   //区域显示
    /// <summary>
    /// The panel's own rect. Its height follows propertyNode's offset plus its height.
    /// </summary>
    private RectTransform rect;
    private RectTransform areaHallNode;
    /// <summary>
    /// Filled by InitData from the HallNode object, so it stays hidden in the Inspector.
    /// </summary>
    [HideInInspector]
    public TableGenerateManage tableGenerate;
    //连接供应商
    private ConnectHotlePanle connectHotle;
    private Toggle propertyTg;
    private Text propertyLable;
    private Toggle hotelTg;
    private Text hotelLable;
    private GameObject mainBackObj;
    //显示名称
    private Text showText;
    /// <summary>
    /// The kind of the last selection. SetShowNode uses it to choose which section to show.
    /// </summary>
    private UISelectType uISelectType;
    public enum UISelectType
    {
        None,
        UILine,      //墙的Ui
        UIElement,   //元素的UI
        UIArea,      //区域的UI
    }
    /// <summary>
    /// Undoes the listener registration made in InitData.
    /// </summary>
    private void OnDestroy()
    {
        hotelTg.onValueChanged.RemoveListener(OnChangeHotelEvent);
        propertyTg.onValueChanged.RemoveListener(OnChangePropertyEvent);
    }
    //设置属性的显示
    public void SetProperShow()
    {
        // Showing the panel always returns to the property tab. The hotel tab is visible in
        // FunctionAreaDraw, hidden in AreaDivide, and left as it is in any other mode.
        propertyTg.isOn = true;
        if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.FunctionAreaDraw)
        {
            hotelTg.gameObject.SetActive(true);
        }
        else if(FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide)
        {
            hotelTg.gameObject.SetActive(false);
        }
    }
    //显示属性的界面
    public void ShowAttributPlane(Transform trans)
    {
        // Outside FunctionAreaDraw nothing changes, not even the selection. Inside it, the
        // PointLine and CopyMeasuring brushes also leave the panel as it is.
        if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.FunctionAreaDraw)
        {
            if (PointLineManage.brushType == PointLineManage.BrushType.PointLine || PointLineManage.brushType == PointLineManage.BrushType.CopyMeasuring)
            {
                return;
            }
            mainBackObj.SetActive(true);
            //是否有桌子,并保存相关数据
            if (currentTrans != null)
            {
                UIPlane plane = currentTrans.GetComponent<UIPlane>();
                if (plane)
                {
                    if (plane.cregion.hallClass == 1)
                    {
                        OperationControll.SaveTableData();
                    }
                }
            }
            currentTrans = trans;
            uISelectType = UISelectType.None;
            // A null selection clears currentTrans but skips SetShowNode and SetDataProperty, so
            // the section layout from before stays.
            if (currentTrans != null)
            {
                if (currentTrans.GetComponent<UILine>())
                {
                    uISelectType = UISelectType.UILine;
                    showText.text = "墙体";
                }
                else if (currentTrans.GetComponent<UIPlane>())
                {
                    uISelectType = UISelectType.UIArea;
                    showText.text = "区域";
                    //各个区域的数量不一样
                    UIPlane plane = currentTrans.GetComponent<UIPlane>();
                    if (plane.cregion.hallClass == 1)
                    {
                        areaHallNode.gameObject.SetActive(true);
                        tableGenerate.ShowHallTableManage(plane);
                    }
                    else
                    {
                        areaHallNode.gameObject.SetActive(false);
                    }
                }
                else if (currentTrans.GetComponent<UIThingElement>())
                {
                    uISelectType = UISelectType.UIElement;
                    UIThingElement element = currentTrans.GetComponent<UIThingElement>();
                    showText.text = element.Name;
                    // A TStage shows Width before Length, matching SetRectTransform's swapped
                    // axes. Every other element shows Length first.
                    if (element.elementType == UIThingElement.ElementType.TStage)
                    {
                        //改层级
                        Transform trans1 = elementNode.Find("Length");
                        Transform trans2 = elementNode.Find("Width");
                        trans1.SetSiblingIndex(2);
                        trans2.SetSiblingIndex(1);
                    }
                    else
                    {
                        Transform trans1 = elementNode.Find("Length");
                        Transform trans2 = elementNode.Find("Width");
                        trans1.SetSiblingIndex(1);
                        trans2.SetSiblingIndex(2);
                    }
                    // Each row is hidden first and switched back on only when the element's type
                    // uses it, so no row from the previous selection stays visible.
                    for (int i = 0; i < elementNode.childCount; i++)
                    {
                        Transform item = elementNode.GetChild(i);
                        item.gameObject.SetActive(false);
                        //UI2DRange
                        if (item.GetComponent<UI2DRange>())
                        {
                            UI2DRange range = item.GetComponent<UI2DRange>();
                            if (element.elementType == UIThingElement.ElementType.DoorWay ||
                element.elementType == UIThingElement.ElementType.DoubleDoor ||
                element.elementType == UIThingElement.ElementType.SingDoor ||
                element.elementType == UIThingElement.ElementType.MultiDoor)
                            {
                                // Door types show length, width and height, with width read-only.
                                // The door count row appears only for a MultiDoor.
                                if (range.type == ShowValueType.Length || range.type == ShowValueType.Width || range.type == ShowValueType.Height)
                                {
                                    item.gameObject.SetActive(true);
                                    if (range.type == ShowValueType.Width)
                                    {
                                        range.IsDisable(true);
                                    }
                                    else
                                    {
                                        range.IsDisable(false);
                                    }
                                }
                                else if (range.type == ShowValueType.DoorNum && element.elementType == UIThingElement.ElementType.MultiDoor)
                                {
                                    item.gameObject.SetActive(true);
                                }
                            }
                            else
                            {
                                if (range.type == ShowValueType.Length)
                                {
                                    // Desks show their length read-only. Stage and other non-door
                                    // elements can edit it, and a TStage can edit it only when
                                    // equal ratio is off.
                                    if (element.elementType == UIThingElement.ElementType.MainDesk ||
                                        element.elementType == UIThingElement.ElementType.GuestDesk)
                                    {
                                        item.gameObject.SetActive(true);
                                        range.IsDisable(true);
                                    }
                                    else if (element.elementType == UIThingElement.ElementType.Stage)
                                    {
                                        item.gameObject.SetActive(true);
                                        range.IsDisable(false);
                                        range.SetChangeUIName(true);
                                    }
                                    else if (element.elementType == UIThingElement.ElementType.TStage)
                                    {
                                        item.gameObject.SetActive(true);
                                        if (element.IsEqualRatio)
                                        {
                                            range.IsDisable(true);
                                        }
                                        else
                                        {
                                            range.IsDisable(false);
                                        }
                                        range.SetChangeUIName(false);
                                    }
                                    else
                                    {
                                        item.gameObject.SetActive(true);
                                        range.IsDisable(false);
                                        range.SetChangeUIName(true);
                                    }
                                }
                                else if (range.type == ShowValueType.Width || range.type == ShowValueType.Height)
                                {
                                    // A Stage's width is editable unless equal ratio is on, and
                                    // its height is read-only. A TStage's width is always
                                    // editable, and its height is read-only. Other elements except
                                    // TrussLight show both as read-only.
                                    if (element.elementType == UIThingElement.ElementType.Stage)
                                    {
                                        item.gameObject.SetActive(true);
                                        if (range.type == ShowValueType.Width)
                                        {
                                            if(element.elementType == UIThingElement.ElementType.Stage)
                                            {
                                                range.SetChangeUIName(true);
                                                if (element.IsEqualRatio)
                                                {
                                                    range.IsDisable(true);
                                                }
                                                else
                                                {
                                                    range.IsDisable(false);
                                                }
                                            }
                                            else
                                            {
                                                range.SetChangeUIName(false);
                                                range.IsDisable(false);
                                            }
                                        }
                                        else
                                        {
                                            range.IsDisable(true);
                                        }
                                    }
                                    else if (element.elementType == UIThingElement.ElementType.TStage)
                                    {
                                        item.gameObject.SetActive(true);
                                        if (range.type == ShowValueType.Width)
                                        {
                                            if (element.elementType == UIThingElement.ElementType.Stage)
                                            {
                                                range.SetChangeUIName(true);
                                                if (element.IsEqualRatio)
                                                {
                                                    range.IsDisable(true);
                                                }
                                                else
                                                {
                                                    range.IsDisable(false);
                                                }
                                            }
                                            else
                                            {
                                                range.SetChangeUIName(false);
                                                range.IsDisable(false);
                                            }
                                        }
                                        else
                                        {
                                            range.IsDisable(true);
                                        }
                                    }
                                    else if (element.elementType != UIThingElement.ElementType.TrussLight)
                                    {
                                        item.gameObject.SetActive(true);
                                        range.IsDisable(true);
                                    }
                                }
                                else if (range.type == ShowValueType.TableId)
                                {
                                    if (element.elementType == UIThingElement.ElementType.GuestDesk)
                                    {
                                        item.gameObject.SetActive(true);
                                    }
                                    else
                                    {
                                        item.gameObject.SetActive(false);
                                    }
                                }
                                else
                                {
                                    item.gameObject.SetActive(false);
                                }
                            }
                        }
                        //UI2DStyle
                        else if (item.GetComponent<UI2DStyle>())
                        {
                            // The style row is for the door types and pillars, and the rotate row
                            // is for Welcome, Sign, Food and TrussLight.
                            if (element.elementType == UIThingElement.ElementType.DoorWay ||
                            element.elementType == UIThingElement.ElementType.DoubleDoor ||
                            element.elementType == UIThingElement.ElementType.SingDoor ||
                            element.elementType == UIThingElement.ElementType.MultiDoor ||
                            element.elementType == UIThingElement.ElementType.Pillar)
                            {
                                item.gameObject.SetActive(true);
                            }
                        }
                        //UI2DRotate
                        else if (item.GetComponent<UI2DRotate>())
                        {
                            if (element.elementType == UIThingElement.ElementType.Welcome ||
                            element.elementType == UIThingElement.ElementType.Sign ||
                            element.elementType == UIThingElement.ElementType.Food ||
                            element.elementType == UIThingElement.ElementType.TrussLight)
                            {
                                item.gameObject.SetActive(true);
                            }
                        }
                        else if (item.GetComponent<UI2DToggle>())
                        {
                            // The equal-ratio toggle row is only for Stage and TStage.
                            if (element.elementType == UIThingElement.ElementType.Stage || element.elementType == UIThingElement.ElementType.TStage)
                            {
                                item.gameObject.SetActive(true);
                            }
                        }
                        //门
                        else if (element.elementType == UIThingElement.ElementType.DoubleDoor ||
                        element.elementType == UIThingElement.ElementType.SingDoor ||
                        element.elementType == UIThingElement.ElementType.MultiDoor)
                        {
                            item.gameObject.SetActive(true);
                            if (element.elementType == UIThingElement.ElementType.DoubleDoor || element.elementType == UIThingElement.ElementType.MultiDoor)
                            {
                                item.Find("Node/left").gameObject.SetActive(false);
                            }
                            else
                            {
                                item.Find("Node/left").gameObject.SetActive(true);
                            }
                        }
                    }
                }
                //设置属性节点
                SetShowNode(uISelectType);
                SetDataProperty();
            }
        }
    }
    //设置数据属性的显示内容
    private void SetShowNode(UISelectType type)
    {
        // Each case shows one section and sizes propertyNode to it.
        if (currentTrans != null)
        {
            switch (type)
            {
                case UISelectType.None:
                    backNodeNode.gameObject.SetActive(false);
                    break;
                case UISelectType.UILine:  //墙的UI
                    backNodeNode.gameObject.SetActive(true);
                    lineNode.gameObject.SetActive(true);
                    {
                        //坐标位置发生改变
                        float valuehight = 0;
                        // Height is the sum, over active rows, of row height plus fixedHeight,
                        // plus the section's distance from the top. For example, two rows 30 high
                        // with fixedHeight 15 and an offset of -20 give 2 × 45 + 20 = 110.
                        for (int i = 0; i < lineNode.childCount; i++)
                        {
                            RectTransform item = lineNode.GetChild(i).GetComponent<RectTransform>();
                            if (item.gameObject.activeSelf)
                            {
                                valuehight += item.rect.height + fixedHeight;
                            }
                        }
                        valuehight += Mathf.Abs(lineNode.anchoredPosition.y);
                        propertyNode.sizeDelta = new Vector2(propertyNode.sizeDelta.x, valuehight);
                    }
                    elementNode.gameObject.SetActive(false);
                    areaNode.gameObject.SetActive(false);
                    break;
                case UISelectType.UIElement: //元素的UI
                    backNodeNode.gameObject.SetActive(true);
                    lineNode.gameObject.SetActive(false);
                    elementNode.gameObject.SetActive(true);
                    {
                        //坐标位置发生改变
                        float valuehight = 0;
                        for (int i = 0; i < elementNode.childCount; i++)
                        {
                            RectTransform item = elementNode.GetChild(i).GetComponent<RectTransform>();
                            if (item.gameObject.activeSelf)
                            {
                                valuehight += item.rect.height + fixedHeight;
                            }
                        }
                        valuehight += Mathf.Abs(elementNode.anchoredPosition.y);
                        propertyNode.sizeDelta = new Vector2(propertyNode.sizeDelta.x, valuehight);
                    }
                    areaNode.gameObject.SetActive(false);
                    break;
                case UISelectType.UIArea:    //区域的UI
                    backNodeNode.gameObject.SetActive(true);
                    lineNode.gameObject.SetActive(false);
                    elementNode.gameObject.SetActive(false);
                    areaNode.gameObject.SetActive(true);
                    {
                        //坐标位置发生改变
                        float valuehight = 0;
                        for (int i = 0; i < areaNode.childCount; i++)
                        {
                            RectTransform item = areaNode.GetChild(i).GetComponent<RectTransform>();
                            if (item.gameObject.activeSelf)
                            {
                                valuehight += item.rect.height + fixedHeight;
                            }
                        }
                        valuehight += Mathf.Abs(areaNode.anchoredPosition.y);
                        propertyNode.sizeDelta = new Vector2(propertyNode.sizeDelta.x, valuehight);
                    }
                    break;
            }
            // The outer panel then spans propertyNode's offset plus the height just set.
            float height = Mathf.Abs(propertyNode.anchoredPosition.y) + propertyNode.rect.height;
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
        }
    }
    //隐藏属性界面
    public void HideAtrribute()
    {
        // In FunctionAreaDraw the panel shrinks to its base height and hides the rows. In every
        // mode the selection is cleared.
        if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.FunctionAreaDraw)
        {
            float height = 80; //基础高度
            propertyNode.sizeDelta = new Vector2(propertyNode.sizeDelta.x, height);
            //坐标位置发生改变
            float value = Mathf.Abs(propertyNode.anchoredPosition.y) + propertyNode.rect.height;
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, value);
            backNodeNode.gameObject.SetActive(false);
        }
        currentTrans = null;
    }
    //显示与隐藏
    public void ShowPlane()
    {
        // Only shows the background. The selection stays null after HidePlane until
        // ShowAttributPlane sets it again.
        mainBackObj.SetActive(true);
    }
    public void HidePlane()
    {
        mainBackObj.SetActive(false);
        currentTrans = null;
    }
    //改变属性的颜色
    public void OnChangePropertyEvent(bool value)
    {
        // Turning the property tab on rebuilds the panel for the current selection, so the rows
        // reflect any changes made while it was hidden.
        if (value)
        {
            propertyLable.color = heightColor;
            propertyNode.gameObject.SetActive(true);
            if (currentTrans != null)
            {
                ShowAttributPlane(currentTrans);
            }
        }
        else
        {
            propertyLable.color = normalColor;
            propertyNode.gameObject.SetActive(false);
        }
    }
    public void OnChangeHotelEvent(bool value)
    {
        if (value)
        {
            hotelLable.color = heightColor;
            connectHotle.gameObject.SetActive(true);
            // Copies the hall layout from CloseRegionManager into the shared connectHote buffer.
            // The offsets are scaled by 0.1f before they are handed to the hotel panel.
            connectHote.imgePath = CloseRegionManager.Instance.hallLayout.hallModelCover;
            connectHote.xValue = CloseRegionManager.Instance.hallLayout.layoutOffsetPosition.x * 0.1f;
            connectHote.yValue = CloseRegionManager.Instance.hallLayout.layoutOffsetPosition.y * 0.1f;
            connectHote.zValue = CloseRegionManager.Instance.hallLayout.layoutOffsetPosition.z * 0.1f;
            connectHote.angle = CloseRegionManager.Instance.hallLayout.layoutRotateY;
            connectHote.isShow = CloseRegionManager.Instance.hallLayout.isShowLayout3D;
            connectHotle.SHowHotelInfoPanle(connectHote);
            connectHotle.OpenAndDisable(false);
        }
        else
        {
            hotelLable.color = normalColor;
            connectHotle.gameObject.SetActive(false);
        }
    }
    public void RefeshHotelData()
    {
        // Same copy as OnChangeHotelEvent, but it does not activate the hotel panel or call
        // OpenAndDisable, so it only refreshes the panel's shown data.
        connectHote.imgePath = CloseRegionManager.Instance.hallLayout.hallModelCover;
        connectHote.xValue = CloseRegionManager.Instance.hallLayout.layoutOffsetPosition.x * 0.1f;
        connectHote.yValue = CloseRegionManager.Instance.hallLayout.layoutOffsetPosition.y * 0.1f;
        connectHote.zValue = CloseRegionManager.Instance.hallLayout.layoutOffsetPosition.z * 0.1f;
        connectHote.angle = CloseRegionManager.Instance.hallLayout.layoutRotateY;
        connectHote.isShow = CloseRegionManager.Instance.hallLayout.isShowLayout3D;
        connectHotle.SHowHotelInfoPanle(connectHote);
    }
    #endregion
}
