/*
 * Drives an inspector panel with three tabs for the first selected scene object: a left tab with
 * position, rotation, scale, size and light or property widgets, a right tab with material
 * settings, and an animation tab shown only for a single selected group. ShowUIWithTransform takes
 * the current transform from SelectThing's list and routes to whichever tab is on. Property
 * setters store UI values, write them to the transform and fire onChangeTranform, with positions
 * and sizes shown at 100 times scene units. Sizes convert to and from scale through the shared
 * static currentBounds. InitData must run first, since the handlers read the widgets it looks up.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InputSliderManage : MonoBehaviour {
    /// <summary>
    /// Result of CheckThingBlendType, which picks the left-tab property panel. Blend covers groups,
    /// area objects and lights that are neither point nor spot; OnlyThingObj is a plain non-area
    /// object.
    /// </summary>
    public enum ThingBlendType {
        OnlyPointLight=0,
        OnlySpotLight = 1,
        OnlyBeamLight = 2,
        OnlyBeamLightGroup = 3,
        Blend = 4,
        OnlyThingObj = 5,
    }
    /// <summary>
    /// First entry of SelectThing's selection list, set by SetCurrentTransform; every setter writes
    /// to it, so it must be non-null before any property is assigned.
    /// </summary>
    private Transform currentTrans;
    /// <summary>
    /// Unscaled size of the current plain object along its own axes, measured in
    /// CheckLightThingObjAndThingObj. Being static, it is shared by all instances, and ScaleChange
    /// and BoundsChange read whatever value was last measured.
    /// </summary>
    public static Bounds currentBounds;
    /// <summary>
    /// Backing fields for the UI: positions are localPosition times 100, scales are raw localScale,
    /// angles are eulerAngles in degrees.
    /// </summary>
    private float m_Xpos;
    private float m_Ypos;
    private float m_Zpos;
    private float m_XScale;
    private float m_YScale;
    private float m_ZScale;
    private float m_XAngle;
    private float m_YAngle;
    private float m_ZAngle;
    /// <summary>
    /// Displayed sizes: Length follows the x axis, Height the y axis and Width the z axis, each
    /// equal to scale times currentBounds size times 100.
    /// </summary>
    private float m_Length;
    private float m_Width;
    private float m_Height;

    [HideInInspector]public ThingBlendType thingBlendType = ThingBlendType.OnlyThingObj;

    private Toggle leftToggle;
    private Toggle rightToggle;
    private Color normalColor;
    private GameObject showLeftContentObj;
    private GameObject showRightContentObj;
    public ManangeMultMaterialPanel manangeMMatPanel;

    private Toggle animateToggle;
    private GameObject showAnimateContentObj;
    public UIAnimateManage animateManage;

    private GameObject setInputInfoObj;
    private GameObject rightContentobj;
    private RectTransform transShowRect;
    private RectTransform transInfoRect;
    private RectTransform leftContentRect;
    private ShowObjectLayer ThingLayer;
    private ShowDecorateLayer decorateLayer;
    private UIToggle emissToggle;
    private UIToggle showHideToggle;
    private RectTransform originalClassifyRect;
    private Text currSourceNameText;
    private Text originalThingNameText;

    private RectTransform propertyNodeRect;

    private RectTransform sampThingRect;
    private RectTransform pointLightRect;
    private RectTransform spotLightRect;
    private RectTransform beamLightRect;
    private Text pointShowText;
    private Text spotShowText;
    private Text beamLightText;
    private RectTransform groupBeamLightRect;
    private Text groupBeamLightText;

    /// <summary>
    /// Raised with currentTrans after every accepted property change and after SetTransformInfo
    /// loads a new object.
    /// </summary>
    public ChangeTranformEvent onChangeTranform = new ChangeTranformEvent();

    /// <summary>
    /// Label color for the tab that is on; normalColor, read from the left label in InitData, is
    /// restored when a tab turns off.
    /// </summary>
    private Color heightColor = Color.white;
    /// <summary>
    /// Vertical gap added after each visible child when SetTransformInfoNotTRS stacks the transform
    /// rows.
    /// </summary>
    private float spaceHeight = 10;


    #region external property
    public float Xpos {
        get {
            return m_Xpos;
        }
        set {
            // Returning on an equal value skips both the transform write and the event, so
            // re-assigning the shown value is a no-op.
            if (m_Xpos == value) {
                return;
            }
            m_Xpos = value;
            // The position setters share this pattern: store the UI value, push all three axes to
            // the transform, then notify listeners.
            PositionChange();
            SendEvent();
        }
    }
    public float Ypos {
        get {
            return m_Ypos;
        }
        set {
            if (m_Ypos == value) {
                return;
            }
            m_Ypos = value;
            PositionChange();
            SendEvent();
        }
    }
    public float Zpos {
        get {
            return m_Zpos;
        }
        set {
            if (m_Zpos == value) {
                return;
            }
            m_Zpos = value;
            PositionChange();
            SendEvent();
        }
    }
    /// <summary>
    /// The scale setters also recompute Length, Height and Width through ScaleChange, so the size
    /// fields stay in step with the scale.
    /// </summary>
    public float XScale {
        get {
            return m_XScale;
        }
        set {
            if (m_XScale == value) {
                return;
            }
            m_XScale = value;
            ScaleChange();
            SendEvent();
        }
    }
    public float YScale {
        get {
            return m_YScale;
        }
        set {
            if (m_YScale == value) {
                return;
            }
            m_YScale = value;
            ScaleChange();
            SendEvent();
        }
    }
    public float ZScale {
        get {
            return m_ZScale;
        }
        set {
            if (m_ZScale == value) {
                return;
            }
            m_ZScale = value;
            ScaleChange();
            SendEvent();
        }
    }
    /// <summary>
    /// Angles are written to world eulerAngles; RotateChange also refreshes the beam-light Y-angle
    /// widget when the object has a BeamLightManage.
    /// </summary>
    public float XAngle {
        get {
            return m_XAngle;
        }
        set {
            if (m_XAngle == value) {
                return;
            }
            m_XAngle = value;
            RotateChange();
            SendEvent();
        }
    }
    public float YAngle {
        get {
            return m_YAngle;
        }
        set {
            if (m_YAngle == value) {
                return;
            }
            m_YAngle = value;
            RotateChange();
            SendEvent();
        }
    }
    public float ZAngle {
        get {
            return m_ZAngle;
        }
        set {
            if (m_ZAngle == value) {
                return;
            }
            m_ZAngle = value;
            RotateChange();
            SendEvent();
        }
    }
    /// <summary>
    /// The size setters go the other way: BoundsChange derives the three scales from the three
    /// sizes and currentBounds.
    /// </summary>
    public float Length {
        get {
            return m_Length;
        }
        set {
            if (m_Length == value) {
                return;
            }
            m_Length = value;
            
            BoundsChange();
            SendEvent();
        }
    }
    public float Width {
        get {
            return m_Width;
        }
        set {
            if (m_Width == value) {
                return;
            }
            m_Width = value;
            BoundsChange();
            SendEvent();
        }
    }
    public float Height {
        get {
            return m_Height;
        }
        set {
            if (m_Height == value) {
                return;
            }
            m_Height = value;
            BoundsChange();
            SendEvent();
        }
    }

    /// <summary>
    /// Listeners get the transform itself rather than the values, so they read its current state.
    /// </summary>
    private void SendEvent() {

        onChangeTranform.Invoke(currentTrans);
    }
    #endregion

    #region reaction change
    /// <summary>
    /// Example: XScale 2 with currentBounds.size.x 0.5 gives Length 2 * 0.5 * 100 = 100. A mirrored
    /// scale of -1 gives a negative Length of -50.
    /// </summary>
    private void ScaleChange() {
        m_Length = m_XScale * currentBounds.size.x * 100f;
        m_Height = m_YScale * currentBounds.size.y * 100f;
        m_Width = m_ZScale * currentBounds.size.z * 100f;
        currentTrans.localScale = new Vector3(m_XScale, m_YScale, m_ZScale);
    }
    /// <summary>
    /// All three angles are written together, so a change on one axis also writes the stored values
    /// of the other two.
    /// </summary>
    private void RotateChange() {
        currentTrans.eulerAngles = new Vector3(m_XAngle, m_YAngle, m_ZAngle);
        BeamLightManage beamMgr = currentTrans.GetComponent<BeamLightManage>();
        if (beamMgr) {
            SetBeamLightHandlerYAngle();
        }
    }

    /// <summary>
    /// Inverse of ScaleChange: Length 100 over size.x 0.5 times 0.01 gives XScale 2. Only the z
    /// size is checked; a zero or NaN depth makes ZScale 1 instead of dividing by it.
    /// </summary>
    private void BoundsChange() {
        m_XScale = m_Length / currentBounds.size.x * 0.01f;
        m_YScale = m_Height / currentBounds.size.y * 0.01f;
        if (currentBounds.size.z == 0 || float.IsNaN(currentBounds.size.z)) {
            m_ZScale = 1f;
        }
        else {
            m_ZScale = m_Width / currentBounds.size.z * 0.01f;
        }
        // Scale is rewritten from all three derived values, even when only one size changed.
        currentTrans.localScale = new Vector3(m_XScale, m_YScale, m_ZScale);
    }
    private void PositionChange() {
        // UI values are hundredths of scene units: Xpos 150 places the object at local x 1.5.
        currentTrans.localPosition = new Vector3(m_Xpos * 0.01f, m_Ypos * 0.01f, m_Zpos * 0.01f);
        // Keeps the shared axis handle on the object's world position after the move.
        FindUIObject.axisTrans.position = currentTrans.position;
    }
    #endregion

    /// <summary>
    /// Applies one field from the UI. The current transform goes through the property setter, which
    /// fires the event and updates the size fields; every other selected transform gets the same
    /// component written directly, with no event. Length, Width and Height only touch the current
    /// transform, since they depend on its measured bounds. The loop over the others runs even when
    /// the setter returned early on an equal value.
    /// </summary>
    public void AssignTranformValue(TransformTypeValue typeValue,float value) {
        switch (typeValue) {
            case TransformTypeValue.X:
                Xpos = value;
                for (int i = 0; i < SelectThing.GetCurrSelectList().Count; i++) {
                    Transform tranform = SelectThing.GetCurrSelectList()[i];
                    if (tranform != currentTrans) {
                        // Only the matching axis changes; each object keeps its own other two
                        // position components.
                        tranform.localPosition = new Vector3(value*0.01f, tranform.localPosition.y, tranform.localPosition.z);
                    }
                }
                break;
            case TransformTypeValue.Y:
                Ypos = value;
                for (int i = 0; i < SelectThing.GetCurrSelectList().Count; i++) {
                    Transform tranform = SelectThing.GetCurrSelectList()[i];
                    if (tranform != currentTrans) {
                        tranform.localPosition = new Vector3(tranform.localPosition.x, value*0.01f, tranform.localPosition.z);
                    }
                }
                break;
            case TransformTypeValue.Z:
                Zpos = value;
                for (int i = 0; i < SelectThing.GetCurrSelectList().Count; i++) {
                    Transform tranform = SelectThing.GetCurrSelectList()[i];
                    if (tranform != currentTrans) {
                        tranform.localPosition = new Vector3(tranform.localPosition.x, tranform.localPosition.y, value*0.01f);
                    }
                }
                break;
            case TransformTypeValue.Length:  Length = value; break;
            case TransformTypeValue.Width:   Width = value; break;
            case TransformTypeValue.height:  Height = value; break;
            case TransformTypeValue.XScale:
                XScale = value;
                for (int i = 0; i < SelectThing.GetCurrSelectList().Count; i++) {
                    Transform tranform = SelectThing.GetCurrSelectList()[i];
                    if (tranform != currentTrans) {
                        tranform.localScale = new Vector3(value, tranform.localScale.y, tranform.localScale.z);
                    }
                }
                break;
            case TransformTypeValue.YScale:
                YScale = value;
                for (int i = 0; i < SelectThing.GetCurrSelectList().Count; i++) {
                    Transform tranform = SelectThing.GetCurrSelectList()[i];
                    if (tranform != currentTrans) {
                        tranform.localScale = new Vector3(tranform.localScale.x, value, tranform.localScale.z);
                    }
                }
                break;
            case TransformTypeValue.ZScale:
                ZScale = value;
                for (int i = 0; i < SelectThing.GetCurrSelectList().Count; i++) {
                    Transform tranform = SelectThing.GetCurrSelectList()[i];
                    if (tranform != currentTrans) {
                        tranform.localScale = new Vector3(tranform.localScale.x, tranform.localScale.y, value);
                    }
                }
                break;
            case TransformTypeValue.XAngle:
                XAngle = value;
                for (int i = 0; i < SelectThing.GetCurrSelectList().Count; i++) {
                    Transform tranform = SelectThing.GetCurrSelectList()[i];
                    if (tranform != currentTrans) {
                        // Other selected objects take the same world angle on this axis, not the
                        // same relative turn.
                        tranform.eulerAngles = new Vector3(value, tranform.eulerAngles.y, tranform.eulerAngles.z);
                    }
                }
                break;
            case TransformTypeValue.YAngle:
                YAngle = value;
                for (int i = 0; i < SelectThing.GetCurrSelectList().Count; i++) {
                    Transform tranform = SelectThing.GetCurrSelectList()[i];
                    if (tranform != currentTrans) {
                        tranform.eulerAngles = new Vector3(tranform.eulerAngles.x, value, tranform.eulerAngles.z);
                    }
                }
                break;
            case TransformTypeValue.ZAngle:
                ZAngle = value;
                for (int i = 0; i < SelectThing.GetCurrSelectList().Count; i++) {
                    Transform tranform = SelectThing.GetCurrSelectList()[i];
                    if (tranform != currentTrans) {
                        tranform.eulerAngles = new Vector3(tranform.eulerAngles.x, tranform.eulerAngles.y, value);
                    }
                }
                break;
            default: break;
        }
    }

    /// <summary>
    /// Looks up every widget by a fixed child path under this object, wires the three tab toggles
    /// and puts the panel in its start state: left tab on, right and animate tabs off, property
    /// panels and the info block hidden. Listeners are attached before each isOn assignment, so any
    /// assignment that changes a toggle runs its handler.
    /// </summary>
    public void InitData() {
        showLeftContentObj = transform.Find("ShowLeftContent").gameObject;
        leftContentRect = showLeftContentObj.transform.Find("Viewport/Content").GetComponent<RectTransform>();
           
        showLeftContentObj.SetActive(true);
        leftToggle = transform.Find("ToggleGroup/LeftListToggle").GetComponent<Toggle>();
        // The left label's color is read before it is recolored, so normalColor holds the
        // unhighlighted color used for all tabs.
        normalColor = leftToggle.transform.Find("Label").GetComponent<Text>().color;
        leftToggle.onValueChanged.AddListener(OnLeftToggle);
        leftToggle.isOn = true;
        leftToggle.transform.Find("Label").GetComponent<Text>().color = heightColor;

        rightToggle = transform.Find("ToggleGroup/RightListToggle").GetComponent<Toggle>();
        rightToggle.onValueChanged.AddListener(OnRightToggle);
        rightToggle.isOn = false;

        setInputInfoObj = transform.Find("ShowLeftContent/Viewport/Content/SetInfoText").gameObject;
        transShowRect = setInputInfoObj.transform.Find("TransShow").GetComponent<RectTransform>();

        transInfoRect = setInputInfoObj.transform.Find("Transform").GetComponent<RectTransform>();
        ThingLayer = transInfoRect.Find("ThingLaye").GetComponent<ShowObjectLayer>();
        decorateLayer = transInfoRect.Find("ThingDecLaye").GetComponent<ShowDecorateLayer>();

        originalClassifyRect = transInfoRect.Find("OriginalClassify").GetComponent<RectTransform>();
        currSourceNameText = originalClassifyRect.Find("SourceName/ClassifyName").GetComponent<Text>();
        originalThingNameText = originalClassifyRect.Find("OriginalName/ThingName").GetComponent<Text>();
        // Name fields start blank until SetTransformInfoNotTRS fills them for a selected object.
        currSourceNameText.text = string.Empty;
        originalThingNameText.text = string.Empty;

        showHideToggle = transInfoRect.Find("ShowHide").GetComponent<UIToggle>();
        showHideToggle.InitData();

        emissToggle = transInfoRect.Find("Bright").GetComponent<UIToggle>();
        emissToggle.InitData();

        propertyNodeRect = setInputInfoObj.transform.Find("PropertyNode").GetComponent<RectTransform>();
        sampThingRect = propertyNodeRect.transform.Find("SampleThing").GetComponent<RectTransform>();

        pointLightRect  = propertyNodeRect.transform.Find("PointLight").GetComponent<RectTransform>();
        pointShowText   = pointLightRect.transform.Find("PropertyShow").GetComponent<Text>();

        spotLightRect   = propertyNodeRect.transform.Find("SpotLight").GetComponent<RectTransform>();
        spotShowText    = spotLightRect.transform.Find("PropertyShow").GetComponent<Text>();

        beamLightRect   = propertyNodeRect.transform.Find("BeamLight").GetComponent<RectTransform>();
        beamLightText   = beamLightRect.transform.Find("PropertyShow").GetComponent<Text>();

        groupBeamLightRect = propertyNodeRect.transform.Find("BeamLightGroup").GetComponent<RectTransform>();
        groupBeamLightText = groupBeamLightRect.transform.Find("PropertyShow").GetComponent<Text>();


        // Light widgets are initialised while their panels are still active; the panels are hidden
        // only afterwards.
        InitLightData(pointLightRect);
        InitLightData(spotLightRect);
        InitBeamLightData(beamLightRect);
        InitGroupBeamLightData(groupBeamLightRect);

        pointLightRect.gameObject.SetActive(false);
        spotLightRect.gameObject.SetActive(false);
        setInputInfoObj.SetActive(false);
        beamLightRect.gameObject.SetActive(false);
        groupBeamLightRect.gameObject.SetActive(false);


        showRightContentObj = transform.Find("ShowRightContent").gameObject;
        rightContentobj = showRightContentObj.transform.Find("Viewport/Content").gameObject;
        manangeMMatPanel = rightContentobj.GetComponent<ManangeMultMaterialPanel>();
        manangeMMatPanel.InitData();
        showRightContentObj.SetActive(false);

        animateToggle = transform.Find("ToggleGroup/AnimateToggle").GetComponent<Toggle>();
        showAnimateContentObj = transform.Find("ShowAnimateContent").gameObject;
        animateManage = showAnimateContentObj.transform.Find("Viewport/Content/AnimateNode/Node").GetComponent<UIAnimateManage>();
        animateManage.InitData();
        animateToggle.onValueChanged.AddListener(OnAnimateToggle);
        animateToggle.isOn = false;
        // The animation tab button stays hidden until AnimatToggleShowState finds a single
        // selected group.
        animateToggle.gameObject.SetActive(false);
        showAnimateContentObj.SetActive(false);



    }
    /// <summary>
    /// Detaches the three handlers InitData attached.
    /// </summary>
    private void OnDestroy() {
        leftToggle.onValueChanged.RemoveListener(OnLeftToggle);
        rightToggle.onValueChanged.RemoveListener(OnRightToggle);
        animateToggle.onValueChanged.RemoveListener(OnAnimateToggle);
    }

    /// <summary>
    /// Each child gets InitData for the first widget type it carries, in the order range, enable,
    /// color, culling mask; a child with several of these types only has the first initialised.
    /// </summary>
    private void InitLightData(RectTransform rectTran) {
        for (int i = 0; i < rectTran.childCount; i++) {
            if (rectTran.GetChild(i).GetComponent<UILightRange>()) {
                UILightRange rangeSlder = rectTran.GetChild(i).GetComponent<UILightRange>();
                rangeSlder.InitData();
            }
            else if (rectTran.GetChild(i).GetComponent<UILightEnable>()) {
                UILightEnable enableSlider = rectTran.GetChild(i).GetComponent<UILightEnable>();
                enableSlider.InitData();
            }
            else if (rectTran.GetChild(i).GetComponent<UILightColor>()) {
                UILightColor makeColor = rectTran.GetChild(i).GetComponent<UILightColor>();
                makeColor.InitData();
            }
            else if (rectTran.GetChild(i).GetComponent<UILightCullingMask>()) {
                UILightCullingMask lightCullingMask = rectTran.GetChild(i).GetComponent<UILightCullingMask>();
                lightCullingMask.InitData();
            }
        }
    }

    /// <summary>
    /// Beam panels hold only range and color widgets; the group panel below holds only color
    /// widgets.
    /// </summary>
    private void InitBeamLightData(RectTransform rectTran) {
        for (int i = 0; i < rectTran.childCount; i++) {
            if (rectTran.GetChild(i).GetComponent<UIBeamLightRangle>()) {
                UIBeamLightRangle beamRange = rectTran.GetChild(i).GetComponent<UIBeamLightRangle>();
                beamRange.InitData();
            }
            else if (rectTran.GetChild(i).GetComponent<UIBeamLightSelectColor>()) {
                UIBeamLightSelectColor beamSelectColor = rectTran.GetChild(i).GetComponent<UIBeamLightSelectColor>();
                beamSelectColor.InitData();
            }
        }
    }

    private void InitGroupBeamLightData(RectTransform rectTran) {
        for (int i = 0; i < rectTran.childCount; i++) {
            if (rectTran.GetChild(i).GetComponent<UIBeamLightSelectColor>()) {
                UIBeamLightSelectColor beamSelectColor = rectTran.GetChild(i).GetComponent<UIBeamLightSelectColor>();
                beamSelectColor.InitData();
            }
        }
    }


    /// <summary>
    /// Entry point after a selection change or tab switch. It hides the previous object's view
    /// object, takes the first selected transform and fills the tab that is on. The right tab
    /// chooses a material mode: 0 for one plain object, 1 for several plain objects sharing an id
    /// or materials, 2 for one group with at most ten plain children; anything else clears the
    /// panel.
    /// </summary>
    public void ShowUIWithTransform() {
        SetCurrentTransform();

        if (currentTrans != null) {
            // Runs before the tab check because it may switch the animate tab off and the left tab
            // on.
            AnimatToggleShowState();
            if (leftToggle.isOn) {
                CheckLightThingObjAndThingObj();
            }
            else if (rightToggle.isOn) {
                ThingBlendType blendtype = CheckThingBlendType(currentTrans);
                if (blendtype == ThingBlendType.OnlyThingObj && SelectThing.GetCurrSelectList().Count == 1) {
                    ShowMaterialShader(currentTrans);
                }
                else if (IsMutlSmapleThing()&&IsSameIDORSameMaterial()) {
                    ShowMaterialShader(currentTrans,1);
                }
                else if (blendtype==ThingBlendType.Blend&& SelectThing.GetCurrSelectList().Count == 1  && IsGroupThing(currentTrans)) {
                    ShowMaterialShader(currentTrans, 2);
                }
                else {
                    manangeMMatPanel.ClearMaterialPanel();
                }
            }
            else if(animateToggle.isOn && animateToggle.gameObject.activeSelf) {
                SceneObjectRecordUIItem uiItem = currentTrans.GetComponent<SceneObjectRecordUIItem>();
                if (uiItem) {
                    if (!showAnimateContentObj.activeSelf) {
                        showAnimateContentObj.SetActive(true);
                    }
                    // Nothing is shown when the object lacks a SceneObjectRecordUIItem.
                    animateManage.ShowAnimatePanle(uiItem.objectListItem.GetThingObject());
                }
            }
        }
    }

    //非光源多选
    private bool IsMutlSmapleThing() {
        //是否只选中了一个
        if (SelectThing.GetCurrSelectList().Count == 1) {
            // A single selection is handled by the mode 0 check in ShowUIWithTransform instead.
            return false;
        }

        //是否所有都选中了物品
        if (SelectThing.GetCurrSelectList().Count > 1) {
            foreach (var item in SelectThing.GetCurrSelectList()) {
                ThingBlendType ThingBlendType = CheckThingBlendType(item);
                if (ThingBlendType != ThingBlendType.OnlyThingObj) {

                    return false;
                }
            }
        }
        // True when every selected item is a plain object. With an empty list the loop is skipped
        // and it also returns true.
        return true;
    }
    //判断选中的物体组是否≤10个物品
    private bool IsGroupThing(Transform trans) {
        if (trans != null) {
            SceneObjectRecordUIItem uiItem = trans.GetComponent<SceneObjectRecordUIItem>();
            // Relies on the transform carrying a SceneObjectRecordUIItem with a list item.
            ThingObject tr = uiItem.objectListItem.GetThingObject();
            if (tr && tr.IsNormalGroup) {
                int childCount = 0;
                for (int i = 0; i < tr.ChildThings.Count; i++) {
                    ThingBlendType type = CheckThingBlendType(tr.ChildThings[i].transform);
                    if (type == ThingBlendType.OnlyThingObj)
                        childCount++;
                }
                if (childCount <= 10)
                    return true;
            }
        }
        return false;
    }
    //判断id是否一样
    private bool IsSameID() {
        if (SelectThing.GetCurrSelectList().Count > 1) {
            ThingObject firstThingObject = currentTrans.GetComponent<ThingObject>();
            foreach (Transform item in SelectThing.GetCurrSelectList()) {
                if (item != currentTrans) {
                    ThingObject thingObject = item.GetComponent<ThingObject>();
                    if (thingObject.ThingId != firstThingObject.ThingId) {
                        return false;
                    }
                }
            }
            return true;
        }
        return false;
    }
    //判断材质是否一样
    private bool IsSameMaterial() {
        if (SelectThing.GetCurrSelectList().Count > 1) {
            ThingObject firstThingObject = currentTrans.GetComponent<ThingObject>();
            foreach (Transform item in SelectThing.GetCurrSelectList()) {
                if (item != currentTrans) {
                    ThingObject otherThingObject = item.GetComponent<ThingObject>();
                    if (firstThingObject.materialCount != otherThingObject.materialCount) {
                        return false;
                    }
                    for (int i = 0; i < firstThingObject.materialCount; i++) {
                        if (firstThingObject.GetMaterial(i).material.shader != otherThingObject.GetMaterial(i).material.shader) {
                            return false;
                        }
                        for (int j = 0; j < firstThingObject.GetMaterial(i).ShaderGroupList.Count; j++) {
                            ShaderPropertyGroup firstGroup = firstThingObject.GetMaterial(i).ShaderGroupList[j];
                            ShaderPropertyGroup otherGroup = otherThingObject.GetMaterial(i).ShaderGroupList[j];
                            if (firstGroup.Property.IsOpen != otherGroup.Property.IsOpen) {
                                return false;
                            }
                            for (int k = 0; k < firstGroup.childs.Count; k++) {
                                if (firstGroup.childs[k].IsOpen != otherGroup.childs[k].IsOpen) {
                                    return false;
                                }
                                if (firstGroup.childs[k].BaseProperty.ValueType == ShaderPropertyValueType.Float) {
                                    if (firstGroup.childs[k].BaseProperty.FloatMin != otherGroup.childs[k].FloatMin || firstGroup.childs[k].BaseProperty.FloatMax != otherGroup.childs[k].FloatMax) {
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }
        return false;
    }
    //多选物品判断
    public bool IsSameIDORSameMaterial() {
        if (SelectThing.GetCurrSelectList().Count == 1) {
            return false;
        }
        if (SelectThing.GetCurrSelectList().Count > 1) {
            if (IsSameID()) {
                return true;
            }
            if (IsSameMaterial()) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Shows the animate tab button only when one group is selected. Otherwise, if that tab was on,
    /// the left tab is switched on before the button is hidden, so the panel never sits on a hidden
    /// tab; that switch runs OnLeftToggle, which can re-enter ShowUIWithTransform.
    /// </summary>
    private void AnimatToggleShowState() {
        SceneObjectRecordUIItem uiItem = currentTrans.GetComponent<SceneObjectRecordUIItem>();
        if (uiItem) {
            ThingObject thingObject = uiItem.objectListItem.GetThingObject();
            if (SelectThing.GetCurrSelectList().Count == 1 && thingObject.IsNormalGroup) {
                animateToggle.gameObject.SetActive(true);
            }
            else {
                if (animateToggle.isOn) { leftToggle.isOn = true; }
                animateToggle.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hides the old object's view object before replacing it, so only the current selection's view
    /// is left as it was.
    /// </summary>
    private void SetCurrentTransform() {
        if (currentTrans) {
            HideModeView();
        }
        if (SelectThing.GetCurrSelectList().Count > 0) {
            // Only the first selected transform drives the panel; other selected items are touched
            // only by AssignTranformValue.
            currentTrans = SelectThing.GetCurrSelectList()[0];
        }
        else {
            HBLog.Debug("Select object is null object!");
            currentTrans = null;
        }
    }

    /// <summary>
    /// Writes the backing fields directly rather than through the setters, so loading a selection
    /// neither moves the object nor fires nine events; one event is sent at the end. Example:
    /// localPosition.y 0.25 shows as Ypos 25.
    /// </summary>
    private void SetTransformInfo(Transform trans) {
        m_Xpos = trans.localPosition.x * 100;
        m_Ypos = trans.localPosition.y * 100;
        m_Zpos = trans.localPosition.z * 100;
        m_XScale = trans.localScale.x;
        m_YScale = trans.localScale.y;
        m_ZScale = trans.localScale.z;
        m_XAngle = trans.eulerAngles.x;
        m_YAngle = trans.eulerAngles.y;
        m_ZAngle = trans.eulerAngles.z;

        SendEvent();
    }

    //改方法负责判断
    private void CheckLightThingObjAndThingObj() {
        if (currentTrans == null) {
            HBLog.Error("Select object is null object!");
            return;
        }
        setInputInfoObj.SetActive(true);
        SetTransformInfo(currentTrans);

        SceneObjectRecordUIItem uiItem = currentTrans.GetComponent<SceneObjectRecordUIItem>();
        ThingObject thingObject = uiItem.objectListItem.GetThingObject();

        // Runs before the type switch because it lays out the info rows whose height
        // SetLeftContentHeight adds up.
        SetTransformInfoNotTRS(thingObject);

        ThingBlendType type = CheckThingBlendType(currentTrans);
        switch (type) {
            case ThingBlendType.OnlyPointLight:
                SetPropertyShow(pointLightRect);
                SetLeftContentHeight(pointLightRect);
                SetLightPropertyValue(pointLightRect, thingObject);
                break;
            case ThingBlendType.OnlySpotLight:
                SetPropertyShow(spotLightRect);
                SetLeftContentHeight(spotLightRect);
                SetLightPropertyValue(spotLightRect, thingObject);
                break;
            case ThingBlendType.OnlyBeamLight:
                SetPropertyShow(beamLightRect);
                SetLeftContentHeight(beamLightRect);
                SetBeamLightPropertyValue(beamLightRect, thingObject);
                break;
            case ThingBlendType.OnlyBeamLightGroup:
                SetPropertyShow(groupBeamLightRect);
                SetLeftContentHeight(groupBeamLightRect);
                SetGroupBeamLightPropertyValue(groupBeamLightRect, thingObject);
                break;
            case ThingBlendType.OnlyThingObj:
                SetPropertyShow(sampThingRect);
                SetLeftContentHeight(sampThingRect);
                
                // Rotation is cleared while measuring so the world-axis renderer bounds line up
                // with the object's own axes, then restored below.
                Quaternion defQua = currentTrans.rotation;
                currentTrans.rotation = Quaternion.identity;
                
                Renderer[] renderers = currentTrans.GetComponentsInChildren<Renderer>();
                // Starting from the pivot with zero size keeps the pivot inside the bounds even if
                // all renderers lie to one side.
                Bounds bounds = new Bounds(currentTrans.position,Vector3.zero);
                foreach (Renderer elt in renderers) {
                    // Renderers named with a _view or _shadow suffix are left out of the
                    // measurement.
                    if (!elt.name.EndsWith("_view") && !elt.name.EndsWith("_shadow")) {
                        bounds.Encapsulate(elt.bounds);
                    }
                }

                // Dividing by localScale stores the unscaled size: measured width 1.0 at scale 2
                // gives 0.5, which ScaleChange multiplies back.
                currentBounds.size = new Vector3(bounds.size.x / 
                                                     currentTrans.localScale.x,
                    bounds.size.y / 
                    currentTrans.localScale.y,
                    bounds.size.z / 
                    currentTrans.localScale.z);
                
                currentTrans.rotation = defQua;
                
                // Size fields are recomputed here because SetTransformInfo ran before the bounds
                // were known.
                m_Length = currentTrans.localScale.x * currentBounds.size.x * 100;
                m_Height = currentTrans.localScale.y * currentBounds.size.y * 100;
                m_Width = currentTrans.localScale.z * currentBounds.size.z * 100;

                SendEvent();
                break;
            case ThingBlendType.Blend:
                // Groups, areas and other lights get no property panel, so content height is the
                // two upper blocks plus 36 of padding.
                propertyNodeRect.gameObject.SetActive(false);
                float height = transShowRect.rect.height + transInfoRect.rect.height + 36;
                leftContentRect.sizeDelta = new Vector2(0, height);
                break;
            default: break;
        }

    }

    /// <summary>
    /// Shows the property node and exactly one of the five panels, hiding the rest; an unmatched
    /// argument leaves the panels as they were. Light panels also get their heading text.
    /// </summary>
    private void SetPropertyShow(RectTransform rectTran) {
        propertyNodeRect.gameObject.SetActive(true);
        if (rectTran == sampThingRect) {
            sampThingRect.gameObject.SetActive(true);

            pointLightRect.gameObject.SetActive(false);
            spotLightRect.gameObject.SetActive(false);
            beamLightRect.gameObject.SetActive(false);
            groupBeamLightRect.gameObject.SetActive(false);
        }
        else if (rectTran == pointLightRect) {
            pointShowText.text = "点光源设置";
            sampThingRect.gameObject.SetActive(false);

            pointLightRect.gameObject.SetActive(true);
            spotLightRect.gameObject.SetActive(false);
            beamLightRect.gameObject.SetActive(false);
            groupBeamLightRect.gameObject.SetActive(false);
        }
        else if (rectTran == spotLightRect) {
            spotShowText.text = "聚光等设置";
            sampThingRect.gameObject.SetActive(false);

            pointLightRect.gameObject.SetActive(false);
            spotLightRect.gameObject.SetActive(true);
            beamLightRect.gameObject.SetActive(false);
            groupBeamLightRect.gameObject.SetActive(false);
        }
        else if (rectTran == beamLightRect) {
            beamLightText.text = "摇头灯设置";
            sampThingRect.gameObject.SetActive(false);

            pointLightRect.gameObject.SetActive(false);
            spotLightRect.gameObject.SetActive(false);
            beamLightRect.gameObject.SetActive(true);
            groupBeamLightRect.gameObject.SetActive(false);
        }
        else if (rectTran == groupBeamLightRect) {
            groupBeamLightText.text = "摇头灯组设置";
            sampThingRect.gameObject.SetActive(false);

            pointLightRect.gameObject.SetActive(false);
            spotLightRect.gameObject.SetActive(false);
            beamLightRect.gameObject.SetActive(false);
            groupBeamLightRect.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Fills the info block: thing layer, category and raw name, and the show-hide and emission
    /// switches, then restacks the visible rows and places the property node below them.
    /// </summary>
    private void SetTransformInfoNotTRS(ThingObject thingObject) {
        // In a Decorate area the layer rows keep their previous visibility.
        if (WeddingManager.Instance.WorkingArea.AreaType == WeddingAreaType.Decorate) {
        }
        else {
            ThingLayer.gameObject.SetActive(true);
            decorateLayer.gameObject.SetActive(false);
            ThingLayer.ShowThingLayer(thingObject);
        }

        if (MySettings.CanEditThing == true) {
            originalClassifyRect.gameObject.SetActive(true);
        }
        else {
            originalClassifyRect.gameObject.SetActive(false);
        }

        currSourceNameText.text = thingObject.GetCategoryName();
        originalThingNameText.text = thingObject.ThingRawName;


        //显示和隐藏开关
        bool isShow = false;

        // The show-hide and emission switches appear for every object in simple edit mode;
        // otherwise only when the object's own flag allows it.
        if (WeddingManager.Instance.IsEditThingMode && WeddingManager.Instance.IsEditThingSimple) {
            isShow = true;
        }
        else {
            if (thingObject.HideLightOn) {
                isShow = true;
            }
        }

        if (isShow) {
            showHideToggle.gameObject.SetActive(true);
            showHideToggle.ShowOpenState(thingObject);
        }
        else {
            showHideToggle.gameObject.SetActive(false);
        }

        //自发光开关
        bool isSelfShow = false;

        if (WeddingManager.Instance.IsEditThingMode && WeddingManager.Instance.IsEditThingSimple) {
            isSelfShow = true;
        }
        else {
            if (thingObject.IsUseEmiss) {
                isSelfShow = true;
            }
        }

        if (isSelfShow) {
            emissToggle.gameObject.SetActive(true);
            emissToggle.ShowOpenState(thingObject);
        }
        else {
            emissToggle.gameObject.SetActive(false);
        }


        // Stacks active children from the top: heights 30 and 50 give positions 0 and -40 and a
        // total of 30 + 10 + 50 + 10 = 100.
        float transHeight = 0;
        for (int i = 0; i < transInfoRect.childCount; i++) {
            RectTransform ThingRect = transInfoRect.GetChild(i).GetComponent<RectTransform>();
            if (ThingRect.gameObject.activeSelf) {
                ThingRect.anchoredPosition = new Vector2(0, -transHeight);
                transHeight += ThingRect.rect.height + spaceHeight;
            }
        }
        transInfoRect.sizeDelta = new Vector2(0, transHeight);

        // The property node starts where the info block ends, measured from the top using the
        // block's offset plus its new height.
        float topHeight = Mathf.Abs(transInfoRect.anchoredPosition.y) + transInfoRect.rect.height;
        propertyNodeRect.anchoredPosition = new Vector2(0, -topHeight);



    }

    /// <summary>
    /// Sizes the property node to the chosen panel, then the scroll content to the three blocks
    /// plus 36 padding: 40 + 100 + 200 + 36 = 376.
    /// </summary>
    private void SetLeftContentHeight(RectTransform rectTrans) {
        propertyNodeRect.sizeDelta = new Vector2(0, rectTrans.rect.height);
        float height = transShowRect.rect.height + transInfoRect.rect.height + propertyNodeRect.rect.height + 36;

        leftContentRect.sizeDelta = new Vector2(0, height);
    }

    /// <summary>
    /// Same child scan as InitLightData, but each widget loads its values from the object.
    /// </summary>
    private void SetLightPropertyValue(RectTransform rectTran, ThingObject thingObject) {
        for (int i = 0; i < rectTran.childCount; i++) {
            if (rectTran.GetChild(i).GetComponent<UILightRange>()) {
                UILightRange rangeSlder = rectTran.GetChild(i).GetComponent<UILightRange>();
                rangeSlder.ShowLightValue(thingObject);
            }
            else if (rectTran.GetChild(i).GetComponent<UILightEnable>()) {
                UILightEnable enableSlider = rectTran.GetChild(i).GetComponent<UILightEnable>();
                enableSlider.ShowOpenLight(thingObject);
            }
            else if (rectTran.GetChild(i).GetComponent<UILightColor>()) {
                UILightColor makeColor = rectTran.GetChild(i).GetComponent<UILightColor>();
                makeColor.ShowLightColor(thingObject);
            }
            else if (rectTran.GetChild(i).GetComponent<UILightCullingMask>()) {
                UILightCullingMask lightCullingMask = rectTran.GetChild(i).GetComponent<UILightCullingMask>();
                lightCullingMask.ShowCullingMask(thingObject);
            }
        }
    }

    private void SetBeamLightPropertyValue(RectTransform rectTran, ThingObject thingObject) {
        for (int i = 0; i < rectTran.childCount; i++) {
            if (rectTran.GetChild(i).GetComponent<UIBeamLightRangle>()) {
                UIBeamLightRangle beamRange = rectTran.GetChild(i).GetComponent<UIBeamLightRangle>();
                beamRange.ShowLightValue(thingObject);
            }
            else if (rectTran.GetChild(i).GetComponent<UIBeamLightSelectColor>()) {
                UIBeamLightSelectColor beamSelectColor = rectTran.GetChild(i).GetComponent<UIBeamLightSelectColor>();
                beamSelectColor.ShowSelectColorPanle(thingObject);
            }
        }
    }

    private void SetGroupBeamLightPropertyValue(RectTransform rectTran, ThingObject thingObject) {
        for (int i = 0; i < rectTran.childCount; i++) {
            if (rectTran.GetChild(i).GetComponent<UIBeamLightSelectColor>()) {
                UIBeamLightSelectColor beamSelectColor = rectTran.GetChild(i).GetComponent<UIBeamLightSelectColor>();
                beamSelectColor.ShowSelectColorPanle(thingObject);
            }
        }
    }

    /// <summary>
    /// After a rotation, reloads only the beam range widget of type YAngle so its value follows the
    /// new angle.
    /// </summary>
    private void SetBeamLightHandlerYAngle() {
        if (beamLightRect != null && currentTrans != null) {
            for (int i = 0; i < beamLightRect.childCount; i++) {
                if (beamLightRect.GetChild(i).GetComponent<UIBeamLightRangle>()) {
                    SceneObjectRecordUIItem uiItem = currentTrans.GetComponent<SceneObjectRecordUIItem>();
                    if (uiItem != null && uiItem.objectListItem != null && uiItem.objectListItem.GetThingObject()) {
                        UIBeamLightRangle beamRange = beamLightRect.GetChild(i).GetComponent<UIBeamLightRangle>();
                        if (beamRange && beamRange.beamLightRangType == UIBeamLightRangle.BeamLightRangType.YAngle) {
                            beamRange.ShowLightValue(uiItem.objectListItem.GetThingObject());
                        }
                    }
                }
            }
        }
    }



    /// <summary>
    /// Decides from ThingObject flags: any group gives Blend; lights give point or spot, and other
    /// light types fall through to the final Blend; otherwise beam group is tested before single
    /// beam, then non-area objects give OnlyThingObj and area objects give Blend. The transform
    /// must carry a SceneObjectRecordUIItem.
    /// </summary>
    public static ThingBlendType CheckThingBlendType(Transform trans) {
        SceneObjectRecordUIItem uiItem = trans.GetComponent<SceneObjectRecordUIItem>();
        ThingObject thingObject = uiItem.objectListItem.GetThingObject();
        if (!thingObject.IsNormalGroup && !thingObject.IsThingGroup) {
            if (thingObject.IsLight) {
                if (thingObject.thingLight.type == LightType.Point) {
                    return ThingBlendType.OnlyPointLight;
                }
                else if (thingObject.thingLight.type == LightType.Spot) {
                    return ThingBlendType.OnlySpotLight;
                }
            }
            else {
                if (thingObject.IsBeamLightGroup) {
                    return ThingBlendType.OnlyBeamLightGroup;
                }
                else if (thingObject.IsBeamLight) {
                    return ThingBlendType.OnlyBeamLight;
                }
                else if (thingObject.ObjectType != ThingObjectType.Area) {
                    return ThingBlendType.OnlyThingObj;
                }
                else {
                    return ThingBlendType.Blend;
                }
            }
        }
        else {
            return ThingBlendType.Blend;
        }
        return ThingBlendType.Blend;
    }


    /// <summary>
    /// Each tab handler sets pane visibility whatever the value, so when several handlers run in
    /// one switch the last one decides which pane shows.
    /// </summary>
    public void OnLeftToggle(bool value) {
        showLeftContentObj.SetActive(true);
        showRightContentObj.SetActive(false);
        showAnimateContentObj.SetActive(false);

        // Turning the tab on refills it for the current object; turning it off hides the info
        // block.
        if (value) {
            if (currentTrans != null) {
                ShowUIWithTransform();
            }
            leftToggle.transform.Find("Label").GetComponent<Text>().color = heightColor;
        }
        else {
            if (setInputInfoObj.activeSelf) {
                setInputInfoObj.SetActive(false);
            }
            leftToggle.transform.Find("Label").GetComponent<Text>().color = normalColor;
        }     
    }

    public void OnRightToggle(bool value) {
        showRightContentObj.SetActive(true);
        showLeftContentObj.SetActive(false);
        showAnimateContentObj.SetActive(false);
        // With no current object the material panel is cleared instead of left showing old data.
        if (value) {
            if (currentTrans != null) {
                ShowUIWithTransform();
            }
            else {
                manangeMMatPanel.ClearMaterialPanel();
            }
            rightToggle.transform.Find("Label").GetComponent<Text>().color = heightColor;
        }
        else {
            manangeMMatPanel.ClearMaterialPanel();

            rightToggle.transform.Find("Label").GetComponent<Text>().color = normalColor;
        }      
    }   
     public void OnAnimateToggle(bool value) {
        showRightContentObj.SetActive(false);
        showLeftContentObj.SetActive(false);
        showAnimateContentObj.SetActive(true);
        if (value) {
            if (currentTrans != null) {
                ShowUIWithTransform();
            }
            animateToggle.transform.Find("Label").GetComponent<Text>().color = heightColor;
        }
        else {
            animateToggle.transform.Find("Label").GetComponent<Text>().color = normalColor;
        }
    }

    /// <summary>
    /// 显示材质球属性
    /// </summary>
    /// <param name="thingType">0表示单物体   1表示多物体 2表示整个组内的物品</param>
    private void ShowMaterialShader(Transform trans, int thingType=0) {
        if (rightToggle.isOn) {
            if (trans != null) {
                if (WeddingManager.Instance.IsEditThingMode) {
                    if(WeddingManager.Instance.IsEditThingSimple)
                        manangeMMatPanel.useType = UseType.Major;
                    else
                        manangeMMatPanel.useType = UseType.Ordinary;
                }
                else {
                    manangeMMatPanel.useType = UseType.Ordinary;
                }
                manangeMMatPanel.ShowMaterialProperty(trans, thingType);
            }
            else {
                manangeMMatPanel.ClearMaterialPanel();
            }
        }
    }

    public void OnClockWiseClick() {
        if (currentTrans != null) {
            // Goes through the YAngle setter, so the object turns, the event fires and beam
            // widgets refresh. Angles are not wrapped: 350 becomes 440.
            YAngle += 90;
        }
    }

    public void OnAntiClockWiseClick() {
        if (currentTrans != null) {
            YAngle -= 90;
        }
    }

    public void OnOverTurnClick() {
        if (currentTrans != null) {
            YAngle += 180;
        }
    }

    public void OnXMirrorClick() {
        if (currentTrans != null) {
            // Mirrors by negating scale; ScaleChange makes the matching size negative as well.
            XScale = XScale * -1;
        }
    }

    public void OnYMirrorClick() {
        if (currentTrans != null) {
            YScale = YScale * -1;
        }
    }

    /// <summary>
    /// Clears the tab that is on, hides the current view object and drops the current transform, so
    /// later setter calls need a new selection first.
    /// </summary>
    public void HideInputObjectInfoPanel() {
        if (leftToggle.isOn) {
            if (setInputInfoObj.activeSelf) {
                setInputInfoObj.SetActive(false);
            }
        }
        else if (rightToggle.isOn) {
            manangeMMatPanel.ClearMaterialPanel();
        }
        else if (animateToggle.isOn) {
            showAnimateContentObj.SetActive(false);
        }

        if (currentTrans) {
            HideModeView();
        }
        currentTrans = null;        
    }

    /// <summary>
    /// Turns off the current object's view object, puts it on layer 0 and moves it to its parent's
    /// origin; logs an error when the object has no record item or view data.
    /// </summary>
    private void HideModeView() {
        if (currentTrans != null) {
            SceneObjectRecordUIItem uiItem = currentTrans.GetComponent<SceneObjectRecordUIItem>();
            if (uiItem&& uiItem.objectListItem != null && uiItem.objectListItem.GetThingObject() != null) {
                if (uiItem.objectListItem.GetThingObject().viewObject != null) {
                    Transform viewTran = uiItem.objectListItem.GetThingObject().viewObject.transform;
                    viewTran.gameObject.SetActive(false);

                    viewTran.gameObject.layer = 0;
                    viewTran.localPosition = Vector3.zero;
                }
            }
            else {
                HBLog.Error("Select object is miss whith Script!");
            }
        }
        else {
            HBLog.Error("Select object is not exist!");
        }
    }

    void Start() {
    }

    void Update() {
    }


}
