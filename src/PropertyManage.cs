/*
 * Drives an in-scene property panel that shows and edits the size, rotation and offset height of
 * the selected object, along with a material sub-panel. ShowPanle is the entry point. It stores
 * the selected transform and decides, per component type (UIPlane, ThingElement, ModelDataManage
 * by divide type, ModelElement), which UI rows are visible or read-only. It then loads the current
 * values into the backing fields without going through the property setters. Edits come back
 * through AssignmentValue or the Length/Width/Height/Angle/OffHeight setters, which store the
 * value and call ChangeValue to push it onto the selected object and, for a ThingElement, onto
 * each element in the shared selection list. Both paths end in OnSendEvent, which hands the
 * current transform to onPropertyEvent listeners, and all of them rely on the UI references
 * InitData resolves in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

/// <summary>
/// Holds one selected transform at a time in currentTrans; every edit and every event refers to it,
/// so a call to ShowPanle with a new object redirects all later edits.
/// </summary>
public class PropertyManage : MonoBehaviour
{
    /// <summary>
    /// The two values are reciprocals and are used in pairs: 2.5 engine units times enlargeUnit
    /// gives 2500 drawing units, and 2500 times narrowUnit gives 2.5 back.
    /// </summary>
    public static float narrowUnit = 0.001f;           //用于引擎中和 图纸中数据的转化
    public static float enlargeUnit = 1000f;             //用于引擎中和 图纸中数据的转化


    /// <summary>
    /// UI references resolved once by InitData from fixed child paths; they stay null until Awake
    /// has run.
    /// </summary>
    private GameObject backNode;
    private Text topShowLable;
    private Button closeBut;
    private RectTransform content;
    private RectTransform propertyRect;
    private RectTransform node;
    /// <summary>
    /// Material sub-panel; its children are shown or hidden per selection and their heights are
    /// summed to size materilaRect.
    /// </summary>
    private UIDivideManage materilaNode;
    private RectTransform materilaRect;
    /// <summary>
    /// The object being edited; replaced by ShowPanle and, after a pillar length edit, by the newly
    /// created pillar.
    /// </summary>
    private Transform currentTrans;

    /// <summary>
    /// Guards InitData so a repeated call returns early and does not add the close listener a
    /// second time.
    /// </summary>
    private bool _isInit = false;
    public Transform CurrentTrans
    {
        get { return currentTrans; }
    }

    /// <summary>
    /// Invoked through OnSendEvent with the current transform after a panel load or an applied
    /// edit.
    /// </summary>
    public ThingPropertyEvent onPropertyEvent = new ThingPropertyEvent();

    private float m_length;
    /// <summary>
    /// Setting the property applies the value at once: the setter stores it and calls SetLength,
    /// which runs ChangeValue. ShowPanle writes m_length directly instead, so loading a selection
    /// does not push its values back onto it. The other four properties follow the same pattern.
    /// </summary>
    public float Length
    {
        get { return m_length; }
        set
        {
            m_length = value;
            SetLength();
        }
    }
    private float m_width;
    public float Width
    {
        get { return m_width; }
        set
        {
            m_width = value;
            SetWidth();
        }
    }
    private float m_height;
    public float Height
    {
        get { return m_height; }
        set
        {
            m_height = value;
            SetHeight();
        }
    }
    private float m_angle;
    public float Angle
    {
        get { return m_angle; }
        set
        {
            m_angle = value;
            SetAngle();
        }
    }
    private float m_offHeight;
    public float OffHeight
    {
        get { return m_offHeight; }
        set
        {
            m_offHeight = value;
            SetOffHeight();
        }
    }
    /// <summary>
    /// Each SetX re-applies the stored backing value for its ValueType, so calling one without
    /// changing the field re-pushes the current value to the selection.
    /// </summary>
    public void SetLength()
    {
        ChangeValue(ValueType.Length);
    }
    public void SetWidth()
    {
        ChangeValue(ValueType.Width);
    }
    public void SetHeight()
    {
        ChangeValue(ValueType.Height);
    }
    public void SetAngle()
    {
        ChangeValue(ValueType.Angle);
    }
    public void SetOffHeight()
    {
        ChangeValue(ValueType.OffHeight);
    }
    /// <summary>
    /// Restores the values through the setters in the order length, width, height, angle, offset
    /// height; each assignment runs ChangeValue and fires onPropertyEvent, so listeners see five
    /// events. For a pillar, the length assignment replaces currentTrans before the remaining ones
    /// run.
    /// </summary>
    public void RecovertyData(RecoverData data)
    {
        Length = data.length;
        Width = data.width;
        Height = data.height;
        Angle = data.angle;
        OffHeight = data.offHeight;
    }
    /// <summary>
    /// Entry point for UI rows that report a value as object; nothing happens without a selection.
    /// The value is unboxed with a float cast, so it must be a boxed float: a boxed int or double
    /// throws InvalidCastException. Types not listed in the switch are ignored.
    /// </summary>
    public void AssignmentValue(ValueType type, object value)
    {
        if (currentTrans == null)
        {
            return;
        }
        switch (type)
        {
            case ValueType.Length:
                Length = (float)value;
                break;
            case ValueType.Width:
                Width = (float)value;
                break;
            case ValueType.Height:
                Height = (float)value;
                break;
            case ValueType.Angle:
                Angle = (float)value;
                break;
            case ValueType.OffHeight:
                OffHeight = (float)value;
                break;
        }
    }
    /// <summary>
    /// Applies the backing field for the given type to currentTrans. A ThingElement takes
    /// precedence over ModelDataManage when both are present, because the checks are chained with
    /// else. Divide types without a case here (Wall, SkyBoard, Floor) change nothing but still fire
    /// the event; with no selection, nothing runs and no event is sent.
    /// </summary>
    void ChangeValue(ValueType type)
    {
        if (currentTrans != null)
        {
            if (currentTrans.GetComponent<ThingElement>())
            {
                ThingElement package = currentTrans.GetComponent<ThingElement>();
                if (package)
                {
                    // Length on a thing element is converted with DivideManage.enlargeConversion
                    // into the record's sizeX. With a multi-selection, every listed element gets
                    // the same length and a copy of the package's sizeX, then rebuilds through
                    // SetCrThingData; package.SetCrThingData runs only when the list is empty.
                    if (type == ValueType.Length)
                    {
                        package.Length = m_length;
                        package.CrThing.sizeX = m_length * DivideManage.enlargeConversion;
                        if (ThingElement.selectList.Count > 0)
                        {
                            for (int i = 0; i < ThingElement.selectList.Count; ++i)
                            {
                                ThingElement ele = ThingElement.selectList[i];
                                ele.Length = m_length;
                                ele.CrThing.sizeX = package.CrThing.sizeX;
                                ele.SetCrThingData();
                            }
                        }
                        else
                        {
                            package.SetCrThingData();
                        }
                    }
                    else if (type == ValueType.Width)
                    {
                        package.Width = m_width;
                        package.CrThing.sizeY = m_width * DivideManage.enlargeConversion;
                        // Same pattern as length, writing the converted width into sizeY.
                        if (ThingElement.selectList.Count > 0)
                        {
                            for (int i = 0; i < ThingElement.selectList.Count; ++i)
                            {
                                ThingElement ele = ThingElement.selectList[i];
                                ele.Width = m_width;
                                ele.CrThing.sizeY = package.CrThing.sizeY;
                                ele.SetCrThingData();
                            }
                        }
                        else
                        {
                            package.SetCrThingData();
                        }
                    }
                    else if (type == ValueType.Height)
                    {
                        package.Height = m_height;
                        package.CrThing.sizeHeight = m_height * DivideManage.enlargeConversion;
                        // Same pattern, writing the converted height into sizeHeight.
                        if (ThingElement.selectList.Count > 0)
                        {
                            for (int i = 0; i < ThingElement.selectList.Count; ++i)
                            {
                                ThingElement ele = ThingElement.selectList[i];
                                ele.Height = m_height;
                                ele.CrThing.sizeHeight = package.CrThing.sizeHeight;
                                ele.SetCrThingData();
                            }
                        }
                        else
                        {
                            package.SetCrThingData();
                        }
                    }
                    else if (type == ValueType.Angle)
                    {
                        package.Angle = m_angle;
                        package.CrThing.rotateAngle = m_angle;
                        // The angle is copied into rotateAngle without conversion, unlike the size
                        // values.
                        if (ThingElement.selectList.Count > 0)
                        {
                            for (int i = 0; i < ThingElement.selectList.Count; ++i)
                            {
                                ThingElement ele = ThingElement.selectList[i];
                                ele.Angle = m_angle;
                                ele.CrThing.rotateAngle = package.CrThing.rotateAngle;
                                ele.SetCrThingData();
                            }
                        }
                        else
                        {
                            package.SetCrThingData();
                        }
                    }
                    else if (type == ValueType.OffHeight)
                    {
                        package.OffHeight = m_offHeight;
                        package.CrThing.offsetHeight = m_offHeight * DivideManage.enlargeConversion;
                        // Same pattern, writing the offset converted like the sizes into
                        // offsetHeight.
                        if (ThingElement.selectList.Count > 0)
                        {
                            for (int i = 0; i < ThingElement.selectList.Count; ++i)
                            {
                                ThingElement ele = ThingElement.selectList[i];
                                ele.OffHeight = m_offHeight;
                                ele.CrThing.offsetHeight = package.CrThing.offsetHeight;
                                ele.SetCrThingData();
                            }
                        }
                        else
                        {
                            package.SetCrThingData();
                        }
                    }
                }
            }
            else if (currentTrans.GetComponent<ModelDataManage>())
            {
                ModelDataManage pd = currentTrans.GetComponent<ModelDataManage>();
                if (pd)
                {
                    switch (pd.divideType)
                    {
                        // Door: a length edit resizes and repositions, a height edit rescales
                        // vertically, and a width edit changes nothing; ShowPanle shows the door
                        // width row disabled.
                        case DivideAreaType.Door:
                            if (type == ValueType.Length)
                            {
                                UIThingElement thingElement = pd.GetUIObj().GetComponent<UIThingElement>();
                                if (thingElement)
                                {
                                    // DoorSorptionSize takes m_length by reference and may adjust
                                    // it, so the adjusted value is the one stored in the UI
                                    // element, the record and pd.Length.
                                    thingElement.DoorSorptionSize(ref m_length);
                                    thingElement.Length = m_length;
                                    // sizeX is in drawing units via
                                    // PointLineManage.enlargeConversion, and multiplying by
                                    // narrowUnit turns it back into engine units for pd.Length.
                                    pd.cRThing.sizeX = m_length * PointLineManage.enlargeConversion;
                                    pd.Length = pd.cRThing.sizeX * narrowUnit;
                                    thingElement.SetCrThingData();
                                    //引擎转化
                                    Vector3 size = ModelUtility.GetMeshSize(pd.gameObject);
                                    // Keeps the mirror direction: a negative scale.x in the record
                                    // gives -1, so a flipped door stays flipped after resizing.
                                    float sign = Mathf.Sign(pd.cRThing.scale.x);
                                    //pos
                                    pd.transform.localPosition = new Vector3(thingElement.CrThing.position.x, 0, thingElement.CrThing.position.y) * narrowUnit;
                                    // Scale is the wanted length over the measured mesh length;
                                    // for example, pd.Length 0.9 and size.x 0.45 give 2, or -2
                                    // with sign -1.
                                    pd.transform.localScale = new Vector3(pd.Length / size.x * sign, pd.transform.localScale.y, pd.transform.localScale.z);
                                }
                            }
                            else if (type == ValueType.Width)
                            {
                            }
                            else if (type == ValueType.Height)
                            {
                                UIThingElement thingElement = pd.GetUIObj().GetComponent<UIThingElement>();
                                if (thingElement)
                                {
                                    // The clamp tests thingElement.CrThing.sizeY against the
                                    // maximum from GetDoorMaxHeight and lowers it to that maximum
                                    // when larger.
                                    pd.cRThing.sizeY = m_height * PointLineManage.enlargeConversion;
                                    float maxHeight = HotelGeneraterManage.instance.GetDoorMaxHeight(thingElement.CrThing);
                                    if (thingElement.CrThing.sizeY > maxHeight)
                                    {
                                        thingElement.CrThing.sizeY = maxHeight;
                                    }                                                                       
                                    thingElement.Height = m_height;
                                    // pd.Height is taken from pd.cRThing.sizeY in engine units
                                    // (2100 becomes 2.1) and becomes the Y scale over the measured
                                    // mesh height.
                                    pd.Height = pd.cRThing.sizeY * narrowUnit;
                                    //引擎转化
                                    Vector3 size = ModelUtility.GetMeshSize(pd.gameObject);
                                    pd.transform.localScale = new Vector3(pd.transform.localScale.x, pd.Height / size.y, pd.transform.localScale.z);
                                }
                            }
                            break;
                        // Wall and sky objects are sized by localScale alone: target size over
                        // measured mesh size, with length on x, width on z and height on y.
                        case DivideAreaType.WallThing:
                        case DivideAreaType.SkyThing:
                            if (type == ValueType.Length)
                            {
                                Vector3 size = ModelUtility.GetMeshSize(pd.gameObject);
                                // The value passes through narrowUnit and
                                // DivideManage.enlargeConversion before being divided by the mesh
                                // size on that axis.
                                float x = m_length * narrowUnit * DivideManage.enlargeConversion;
                                pd.transform.localScale = new Vector3(x / size.x, pd.transform.localScale.y, pd.transform.localScale.z);
                            }
                            else if (type == ValueType.Width)
                            {
                                Vector3 size = ModelUtility.GetMeshSize(pd.gameObject);
                                float z = m_width * narrowUnit * DivideManage.enlargeConversion;
                                pd.transform.localScale = new Vector3(pd.transform.localScale.x, pd.transform.localScale.y, z / size.z);
                            }
                            else if (type == ValueType.Height)
                            {
                                Vector3 size = ModelUtility.GetMeshSize(pd.gameObject);
                                float y = m_height * narrowUnit * DivideManage.enlargeConversion;
                                pd.transform.localScale = new Vector3(pd.transform.localScale.x, y / size.y, pd.transform.localScale.z);
                            }
                            else if (type == ValueType.Angle)
                            {
                                // Ceiling and floor objects turn around the local Y axis and wall
                                // objects around Z; other place types, and objects without
                                // ThingObject, are left unchanged.
                                ThingObject thingObject = pd.GetComponent<ThingObject>();
                                if (thingObject)
                                {
                                    if (thingObject.PlaceType == ThingObjectPlaceType.Ceiling || thingObject.PlaceType == ThingObjectPlaceType.Floor)
                                    {
                                        pd.transform.localEulerAngles = new Vector3(pd.transform.localEulerAngles.x, m_angle, pd.transform.localEulerAngles.z);
                                    }
                                    else if (thingObject.PlaceType == ThingObjectPlaceType.Wall)
                                    {
                                        pd.transform.localEulerAngles = new Vector3(pd.transform.localEulerAngles.x, pd.transform.localEulerAngles.y, m_angle);
                                    }
                                }
                            }
                            else if (type == ValueType.OffHeight)
                            {
                                // Only ceiling and floor objects move; the offset is measured
                                // downward from the height of the hall region under the object.
                                ThingObject thingObject = pd.GetComponent<ThingObject>();
                                if (thingObject)
                                {
                                    if (thingObject.PlaceType == ThingObjectPlaceType.Ceiling || thingObject.PlaceType == ThingObjectPlaceType.Floor)
                                    {
                                        // The object's XZ position relative to the hall root,
                                        // scaled to drawing units, is the point used to look up
                                        // its region.
                                        Vector2 pos = new Vector2(thingObject.transform.position.x - Hall3D.hall3DRoot.position.x, (thingObject.transform.position.z - Hall3D.hall3DRoot.position.z)) * enlargeUnit;
                                        var result = FenvoVan.CloseRegionManager.Instance.hallLayout.GetRegionIncludePoint(pos);
                                        if (result != null)
                                        {
                                            float offHeight = m_offHeight * narrowUnit * DivideManage.enlargeConversion;
                                            Vector3 v = thingObject.transform.position;
                                            // Example: hallHeight 3000 gives 3 engine units, and
                                            // with a converted offset of 0.5 the object is placed
                                            // at y 2.5; x and z are kept.
                                            float y = result.hallHeight * narrowUnit - offHeight;
                                            thingObject.transform.position = new Vector3(v.x, y, v.z);
                                        }
                                        else
                                        {
                                            // When no region contains the point, the object is not
                                            // moved and the stored offset drops to 0.
                                            m_offHeight = 0;
                                        }
                                    }
                                }
                            }
                            break;
                        // A pillar length edit rebuilds the pillar: CreatePillar makes a new model
                        // from the updated record under the same parent, currentTrans switches to
                        // it, and the old object is destroyed, so the event below carries the new
                        // transform. Other value types change nothing for pillars.
                        case DivideAreaType.Pillar:
                            if (type == ValueType.Length)
                            {
                                UIThingElement thingElement = pd.GetUIObj().GetComponent<UIThingElement>();
                                if (thingElement)
                                {
                                    thingElement.Length = m_length;
                                    thingElement.SetCrThingData();
                                    pd.cRThing.sizeX = m_length * DivideManage.enlargeConversion;
                                    ModelDataManage model = HotelGeneraterManage.instance.CreatePillar(pd.transform.parent, pd.crRegion, pd.cRThing);
                                    currentTrans = model.transform;
                                    // Unity defers Destroy to the end of the frame, so pd is still
                                    // usable for the rest of this call.
                                    Destroy(pd.gameObject);
                                }
                            }
                            break;
                    }
                }

            }
            // Runs whenever a selection exists, whether or not a branch above applied the value.
            OnSendEvent();
        }
    }
    /// <summary>
    /// Passes currentTrans as it is, which can be null if nothing was selected.
    /// </summary>
    public void OnSendEvent()
    {
        onPropertyEvent.Invoke(currentTrans);
    }

    // Use this for initialization
    void Awake()
    {
        // References are resolved in Awake so they exist before ShowPanle, Hide or
        // RecoverMatAttribut are used.
        InitData();
    }
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Removes the close-button listener added in InitData and clears the flag; relies on InitData
    /// having set closeBut.
    /// </summary>
    void OnDestroy()
    {
        _isInit = false;
        closeBut.onClick.RemoveListener(Hide);
    }
    /// <summary>
    /// Finds the panel parts by fixed hierarchy paths under this object. Find returns null for a
    /// missing path, and the chained gameObject or GetComponent call then throws, so renaming or
    /// moving any of these children breaks the lookups.
    /// </summary>
    void InitData()
    {
        if (_isInit)
        {
            return;
        }
        // The flag is set before the lookups, so if one of them throws, later calls still return
        // early.
        _isInit = true;
        backNode = transform.Find("BackNode").gameObject;
        closeBut = backNode.transform.Find("TopTip/Button").GetComponent<Button>();
        closeBut.onClick.AddListener(Hide);
        topShowLable = backNode.transform.Find("TopTip/Name").GetComponent<Text>();
        content = backNode.transform.Find("ShowNode/Viewport/Content").GetComponent<RectTransform>();
        propertyRect = content.Find("Property").GetComponent<RectTransform>();
        node = propertyRect.Find("Node").GetComponent<RectTransform>();
        materilaNode = propertyRect.Find("MaterialNode").GetComponent<UIDivideManage>();
        materilaRect = materilaNode.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Refreshes only the material sub-panel, for decorated planes, model elements and pillars;
    /// other selections and a missing selection are ignored.
    /// </summary>
    public void RecoverMatAttribut()
    {
        if (currentTrans != null)
        {
            if (currentTrans.GetComponent<UIPlane>() || currentTrans.GetComponent<ModelElement>() ||
                (currentTrans.GetComponent<ModelDataManage>() && currentTrans.GetComponent<ModelDataManage>().divideType == DivideAreaType.Pillar))
            {
                materilaNode.ShowPanle(currentTrans);
            }
        }
    }
    public void ShowPanle(Transform trans)
    {
        // The selection is stored first, so even a null argument replaces the previous selection
        // before the panel is hidden.
        currentTrans = trans;
        if (!currentTrans)
        {
            Hide();
            Debug.LogError("ShowPanle__object is null");
            return;
        }
        // Resets the panel before configuring it: the dimension rows are hidden at their default
        // offset of -30 and the material sub-panel is hidden; each branch below re-enables what it
        // needs.
        backNode.SetActive(true);
        node.gameObject.SetActive(false);
        node.anchoredPosition = new Vector2(0, -30);
        materilaNode.gameObject.SetActive(false);
        // Decorated plane: only the material sub-panel is used; the dimension rows stay hidden and
        // no event is sent.
        if (currentTrans.GetComponent<UIPlane>())
        {
            topShowLable.text = "装饰区域";
            materilaNode.gameObject.SetActive(true);
            UIPlane pane = currentTrans.GetComponent<UIPlane>();
            if (pane)
            {
                // hig sums the height of each shown child plus 10 spacing; for example, visible
                // rows of 40, 60 and 30 give 40+60+30+3*10 = 160, which becomes the sub-panel
                // height.
                float hig = 0;
                float spaceing = 10;
                for (int i = 0; i < materilaNode.transform.childCount; ++i)
                {
                    Transform child = materilaNode.transform.GetChild(i);
                    UIMPropertyRange prange = child.GetComponent<UIMPropertyRange>();
                    // The Spin row appears only if the material has an open SMRAO value, and the
                    // vector row only if its texture uses tiling; hidden rows add no height.
                    if (prange && prange.pRangeType == PropertyType.Spin)
                    {
                        if (pane.cregion.material.GetOpenSMRAO() == null)
                        {
                            child.gameObject.SetActive(false);
                        }
                        else
                        {
                            child.gameObject.SetActive(true);
                            prange.IsDisable(false);
                            hig += child.GetComponent<RectTransform>().rect.height + spaceing;
                        }
                    }
                    else if (child.GetComponent<UIMVectorManage>())
                    {
                        UIMVectorManage umv = child.GetComponent<UIMVectorManage>();
                        if (!pane.cregion.material.texture.UseTiling)
                        {
                            child.gameObject.SetActive(false);
                        }
                        else
                        {
                            child.gameObject.SetActive(true);
                            umv.IsDisable(false);
                            hig += child.GetComponent<RectTransform>().rect.height + spaceing;
                        }
                    }
                    else if (child.GetComponent<UIThingRecover>())
                    {
                        // For planes, the restore row is shown and counted in the height.
                        child.gameObject.SetActive(true);
                        hig += child.GetComponent<RectTransform>().rect.height + spaceing;
                    }
                    else
                    {
                        child.gameObject.SetActive(true);
                        UIAreaColor ua = child.GetComponent<UIAreaColor>();
                        if (ua)
                        {
                            ua.IsDisable(false);
                        }
                        hig += child.GetComponent<RectTransform>().rect.height + spaceing;
                    }
                }
                // The sub-panel is sized before materilaNode.ShowPanle fills its rows from the
                // plane.
                materilaRect.sizeDelta = new Vector2(materilaRect.sizeDelta.x, hig);
                materilaNode.ShowPanle(pane.transform);
            }
        }
        else if (currentTrans.GetComponent<ThingElement>())
        {
            // Thing element: every dimension row is shown and enabled, and each restore row
            // records this panel through RecordData.
            topShowLable.text = "装饰物件";
            for (int i = 0; i < node.childCount; ++i)
            {
                Transform child = node.GetChild(i);
                child.gameObject.SetActive(true);
                UIThingRange pd = child.GetComponent<UIThingRange>();
                if (pd)
                {
                    pd.IsDisable(false);
                }
                else if (child.GetComponent<UIThingRecover>())
                {
                    UIThingRecover rd = child.GetComponent<UIThingRecover>();
                    // RecordData runs here, before the fields below are refreshed from the new
                    // selection.
                    rd.RecordData(this);
                }
            }
            node.gameObject.SetActive(true);
            ThingElement thing = currentTrans.GetComponent<ThingElement>();
            if (thing)
            {
                // Values are read straight into the fields rather than through the setters, so
                // showing a thing does not write to it. Drawing-unit sizes go through
                // DivideManage.narrowConversion, while the angle is copied as it is.
                m_length = thing.CrThing.size.x * DivideManage.narrowConversion;
                m_width = thing.CrThing.size.y * DivideManage.narrowConversion;
                m_height = thing.CrThing.sizeHeight * DivideManage.narrowConversion;
                m_angle = thing.CrThing.rotateAngle;
                m_offHeight = thing.CrThing.offsetHeight * DivideManage.narrowConversion;
                OnSendEvent();
            }
        }
        else if (currentTrans.GetComponent<ModelDataManage>())
        {
            node.gameObject.SetActive(true);
            ModelDataManage pd = currentTrans.GetComponent<ModelDataManage>();
            if (pd)
            {
                switch (pd.divideType)
                {
                    case DivideAreaType.Door:
                        // Door: the angle and offset rows are hidden, the width row is shown but
                        // disabled, and length and height are editable. m_angle and m_offHeight
                        // are not set here and keep their earlier values.
                        topShowLable.text = "门";
                        for (int i = 0; i < node.childCount; ++i)
                        {
                            Transform child = node.GetChild(i);
                            child.gameObject.SetActive(true);
                            if (child.GetComponent<UIThingRange>())
                            {
                                UIThingRange range = child.GetComponent<UIThingRange>();
                                range.IsDisable(false);
                                if (range.type == ValueType.Angle || range.type == ValueType.OffHeight)
                                {
                                    child.gameObject.SetActive(false);
                                }
                                else if (range.type == ValueType.Width)
                                {
                                    range.IsDisable(true);
                                }
                            }
                            else if (child.GetComponent<UIThingRecover>())
                            {
                                UIThingRecover rd = child.GetComponent<UIThingRecover>();
                                rd.RecordData(this);
                            }
                        }
                        if (pd.cRThing != null)
                        {
                            // These use PointLineManage.narrowConversion, matching the
                            // PointLineManage.enlargeConversion that ChangeValue uses for doors;
                            // without a record, the fields keep their earlier values.
                            m_length = pd.cRThing.size.x * PointLineManage.narrowConversion;
                            m_width = pd.cRThing.width * PointLineManage.narrowConversion;
                            m_height = pd.cRThing.size.y * PointLineManage.narrowConversion;
                        }
                        break;
                    case DivideAreaType.Pillar:
                    case DivideAreaType.WallThing:
                    case DivideAreaType.SkyThing:

                        // Pillars keep only the length row enabled, wall objects hide the offset
                        // row, and sky objects enable every row.
                        topShowLable.text = "物件";
                        for (int i = 0; i < node.childCount; ++i)
                        {
                            Transform child = node.GetChild(i);
                            child.gameObject.SetActive(true);
                            UIThingRange range = child.GetComponent<UIThingRange>();
                            if (range)
                            {
                                range.IsDisable(false);
                                if (pd.divideType == DivideAreaType.Pillar)
                                {
                                    //柱子只显示大小
                                   if(range.type != ValueType.Length)
                                    {
                                        range.IsDisable(true);
                                    }
                                }
                                else if (pd.divideType == DivideAreaType.WallThing)
                                {
                                    if (range.type == ValueType.OffHeight)
                                    {
                                        child.gameObject.SetActive(false);
                                    }
                                }
                            }
                            else if (child.GetComponent<UIThingRecover>())
                            {
                                UIThingRecover rd = child.GetComponent<UIThingRecover>();
                                rd.RecordData(this);
                            }
                        }
                        // For wall and sky objects, the sizes are measured from the mesh in engine
                        // units and converted (size.x 1.2 gives 1200 before narrowConversion).
                        // Width comes from mesh z and height from mesh y, matching the axes
                        // ChangeValue scales.
                        if (pd.divideType != DivideAreaType.Pillar)
                        {
                            ThingObject thingObject = pd.GetComponent<ThingObject>();
                            if (thingObject)
                            {
                                Vector3 size = ModelUtility.GetMeshSize(pd.gameObject);
                                m_length = size.x * enlargeUnit * DivideManage.narrowConversion;
                                m_width = size.z * enlargeUnit * DivideManage.narrowConversion;
                                m_height = size.y * enlargeUnit * DivideManage.narrowConversion;
                                // The angle is read from the same axis ChangeValue writes: Y for
                                // ceiling and floor, Z for wall.
                                if (thingObject.PlaceType == ThingObjectPlaceType.Ceiling || thingObject.PlaceType == ThingObjectPlaceType.Floor)
                                {
                                    m_angle = pd.transform.localEulerAngles.y;
                                    Vector2 pos = new Vector2(thingObject.transform.position.x - Hall3D.hall3DRoot.position.x, (thingObject.transform.position.z - Hall3D.hall3DRoot.position.z)) * enlargeUnit;
                                    var result = FenvoVan.CloseRegionManager.Instance.hallLayout.GetRegionIncludePoint(pos);
                                    if (result != null)
                                    {
                                        // Inverse of the offset written in ChangeValue: region
                                        // height in engine units minus the object's y, back in
                                        // drawing units; for example, hallHeight 3000 and y 2.5
                                        // give 500 before narrowConversion.
                                        m_offHeight = ((result.hallHeight * narrowUnit) - thingObject.transform.position.y) * enlargeUnit * DivideManage.narrowConversion;
                                    }
                                    else
                                    {
                                        m_offHeight = 0;
                                    }
                                }
                                else if (thingObject.PlaceType == ThingObjectPlaceType.Wall)
                                {
                                    m_angle = pd.transform.localEulerAngles.z;
                                }
                            }
                        }
                        else
                        {
                            // Pillars also get the material sub-panel, built from the base
                            // material of the record's decoration. Each child is hidden first;
                            // restore rows stay hidden, as do UIShowHide rows not matched by an
                            // earlier check.
                            float hig = 0;
                            float spaceing = 10;
                            CRMaterial mt = pd.cRThing.GetDecorate().baseMaterial;
                            for (int i = 0; i < materilaNode.transform.childCount; ++i)
                            {
                                Transform child = materilaNode.transform.GetChild(i);
                                child.gameObject.SetActive(false);
                                UIMPropertyRange prange = child.GetComponent<UIMPropertyRange>();
                                if (prange && (prange.pRangeType == PropertyType.Spin))
                                {
                                    if (mt.GetOpenSMRAO() == null)
                                    {
                                        child.gameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        child.gameObject.SetActive(true);
                                        prange.IsDisable(false);
                                        hig += child.GetComponent<RectTransform>().rect.height + spaceing;
                                    }
                                }
                                else if (child.GetComponent<UIMVectorManage>())
                                {
                                    UIMVectorManage umv = child.GetComponent<UIMVectorManage>();
                                    if (!mt.texture.UseTiling)
                                    {
                                        child.gameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        child.gameObject.SetActive(true);
                                        umv.IsDisable(false);
                                        hig += child.GetComponent<RectTransform>().rect.height + spaceing;
                                    }
                                }
                                else if (child.GetComponent<UIThingRecover>())
                                {
                                    child.gameObject.SetActive(false);
                                }
                                else if (!child.GetComponent<UIShowHide>())
                                {
                                    child.gameObject.SetActive(true);
                                    UIAreaColor ua = child.GetComponent<UIAreaColor>();
                                    if (ua)
                                    {
                                        ua.IsDisable(false);
                                    }
                                    hig += child.GetComponent<RectTransform>().rect.height + spaceing;
                                }
                            }
                            materilaRect.sizeDelta = new Vector2(materilaRect.sizeDelta.x, hig);
                            // The dimension rows move below the sub-panel with a 40 gap; for
                            // example, hig 160 places them at y -200.
                            node.anchoredPosition = new Vector2(0, -hig - 40);
                            materilaNode.gameObject.SetActive(true);
                            materilaNode.ShowPanle(pd.transform);
                            // Pillar values come from the record, except height, which is taken
                            // from pd.Height in engine units.
                            m_angle = pd.cRThing.rotateAngle;
                            m_length = pd.cRThing.size.x * DivideManage.narrowConversion;
                            m_width = pd.cRThing.size.y * DivideManage.narrowConversion;
                            m_height = pd.Height * PropertyManage.enlargeUnit * DivideManage.narrowConversion;
                        }
                        break;
                    case DivideAreaType.Wall:
                    case DivideAreaType.SkyBoard:
                    case DivideAreaType.Floor:
                        // Structural areas are read-only and are set up only when selectType is
                        // ModelDataManage. Walls show length and height, and floors and sky boards
                        // show length and width, all disabled; every other row, including restore,
                        // is hidden.
                        topShowLable.text = "装饰区域";
                        if (SelectModelElement.selectType == SelectType.ModelDataManage)
                        {
                            for (int i = 0; i < node.childCount; ++i)
                            {
                                Transform child = node.GetChild(i);
                                if (child.GetComponent<UIThingRange>())
                                {
                                    UIThingRange range = child.GetComponent<UIThingRange>();
                                    if (pd.divideType == DivideAreaType.Wall)
                                    {
                                        if (range.type == (ValueType.Length) || range.type == ValueType.Height)
                                        {
                                            child.gameObject.SetActive(true);
                                            range.IsDisable(true);
                                        }
                                        else
                                        {
                                            child.gameObject.SetActive(false);
                                        }
                                    }
                                    else if (pd.divideType == DivideAreaType.Floor || pd.divideType == DivideAreaType.SkyBoard)
                                    {
                                        if (range.type == (ValueType.Length) || range.type == ValueType.Width)
                                        {
                                            child.gameObject.SetActive(true);
                                            range.IsDisable(true);
                                        }
                                        else
                                        {
                                            child.gameObject.SetActive(false);
                                        }
                                    }
                                }
                                else
                                {
                                    child.gameObject.SetActive(false);
                                }
                            }
                            // pd.Length, pd.Height and pd.Width are in engine units, so they go
                            // through enlargeUnit and then narrowConversion.
                            m_length = pd.Length * enlargeUnit * DivideManage.narrowConversion;
                            if (pd.divideType == DivideAreaType.Wall)
                            {
                                m_height = pd.Height * enlargeUnit * DivideManage.narrowConversion;
                            }
                            else if (pd.divideType == DivideAreaType.Floor || pd.divideType == DivideAreaType.SkyBoard)
                            {
                                m_width = pd.Width * enlargeUnit * DivideManage.narrowConversion;
                            }
                        }
                        break;
                }
                // Sent for any model divide type, whether or not the switch had a case for it.
                OnSendEvent();
            }
        }
        else if (currentTrans.GetComponent<ModelElement>())
        {
            // Model element: handled only when selectType is ModeElement; it shows the material
            // sub-panel and read-only dimensions of the element's extent.
            node.gameObject.SetActive(true);
            ModelElement model = currentTrans.GetComponent<ModelElement>();
            if (SelectModelElement.selectType == SelectType.ModeElement)
            {
                float hig = 0;
                float spaceing = 10;
                CRMaterial mt = model.decoMaterial;
                bool isSameMaterial = false;
                // When SelectModelElement.IsSameMaterial() returns false, the material rows below
                // are still shown but disabled.
                if (SelectModelElement.IsSameMaterial())
                {
                    isSameMaterial = true;
                }

                for (int i = 0; i < materilaNode.transform.childCount; ++i)
                {
                    Transform child = materilaNode.transform.GetChild(i);
                    child.gameObject.SetActive(false);
                    UIMPropertyRange prange = child.GetComponent<UIMPropertyRange>();
                    if (prange && (prange.pRangeType == PropertyType.Spin))
                    {
                        if (mt.GetOpenSMRAO() == null)
                        {
                            child.gameObject.SetActive(false);
                        }
                        else
                        {
                            child.gameObject.SetActive(true);
                            if (!isSameMaterial)
                            {
                                prange.IsDisable(true);
                            }
                            else
                            {
                                prange.IsDisable(false);
                            }
                            hig += child.GetComponent<RectTransform>().rect.height + spaceing;
                        }
                    }
                    else if (child.GetComponent<UIMVectorManage>())
                    {
                        UIMVectorManage umv = child.GetComponent<UIMVectorManage>();
                        if (!mt.texture.UseTiling)
                        {
                            child.gameObject.SetActive(false);
                        }
                        else
                        {
                            child.gameObject.SetActive(true);
                            if (!isSameMaterial)
                            {
                                umv.IsDisable(true);
                            }
                            else
                            {
                                umv.IsDisable(false);
                            }
                            hig += child.GetComponent<RectTransform>().rect.height + spaceing;
                        }
                    }
                    else if (child.GetComponent<UIThingRecover>())
                    {
                        child.gameObject.SetActive(false);
                    }
                    else if (!child.GetComponent<UIShowHide>())
                    {
                        child.gameObject.SetActive(true);
                        UIAreaColor ua = child.GetComponent<UIAreaColor>();
                        if (ua)
                        {
                            if (!isSameMaterial)
                            {
                                ua.IsDisable(true);
                            }
                            else
                            {
                                ua.IsDisable(false);
                            }
                        }
                        hig += child.GetComponent<RectTransform>().rect.height + spaceing;
                    }
                }
                materilaRect.sizeDelta = new Vector2(materilaRect.sizeDelta.x, hig);
                node.anchoredPosition = new Vector2(0, -hig - 40);
                materilaNode.gameObject.SetActive(true);
                materilaNode.ShowPanle(model.transform);

                // The parent area type picks the rows as for structural areas: length and height
                // for walls, length and width for sky boards and floors. The restore row is shown
                // and records this panel, and other rows are hidden.
                DivideAreaType type = model.GetParentType();
                for (int i = 0; i < node.childCount; ++i)
                {
                    Transform child = node.GetChild(i);
                    if (child.GetComponent<UIThingRange>())
                    {
                        UIThingRange range = child.GetComponent<UIThingRange>();
                        if (type == DivideAreaType.Wall)
                        {
                            if (range.type == (ValueType.Length) || range.type == ValueType.Height)
                            {
                                child.gameObject.SetActive(true);
                                range.IsDisable(true);
                            }
                            else
                            {
                                child.gameObject.SetActive(false);
                            }
                        }
                        else if (type == DivideAreaType.SkyBoard || type == DivideAreaType.Floor)
                        {
                            if (range.type == (ValueType.Length) || range.type == ValueType.Width)
                            {
                                child.gameObject.SetActive(true);
                                range.IsDisable(true);
                            }
                            else
                            {
                                child.gameObject.SetActive(false);
                            }
                        }
                    }
                    else if (child.GetComponent<UIThingRecover>())
                    {
                        UIThingRecover rd = child.GetComponent<UIThingRecover>();
                        rd.gameObject.SetActive(true);
                        rd.RecordData(this);
                    }
                    else
                    {
                        child.gameObject.SetActive(false);
                    }
                }

                // Dimensions are the absolute extent between MinPos and MaxPos; for example, x
                // from 1.2 to 3.7 gives 2.5, or 2500 before narrowConversion. The y extent becomes
                // height on a wall and width on a floor or sky board.
                float xdis = Mathf.Abs(model.MinPos.x - model.MaxPos.x);
                m_length = xdis * enlargeUnit * DivideManage.narrowConversion;
                float ydis = Mathf.Abs(model.MinPos.y - model.MaxPos.y);
                if (type == DivideAreaType.Wall)
                {
                    m_height = ydis * enlargeUnit * DivideManage.narrowConversion;
                }
                else if (type == DivideAreaType.SkyBoard || type == DivideAreaType.Floor)
                {
                    m_width = ydis * enlargeUnit * DivideManage.narrowConversion;
                }
                OnSendEvent();
            }
        }
    }

    /// <summary>
    /// Hides the panel only; currentTrans is kept, so later setter calls still edit the last
    /// selection. This is also the close button's handler.
    /// </summary>
    public void Hide()
    {
        backNode.SetActive(false);
    }
}
