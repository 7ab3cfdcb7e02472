/*
 * Wraps one placeable scene object (a thing, light, group or area) and keeps its identity, layers,
 * lights, emissive materials and bounds in step with the Unity objects beneath it. InitThing sets
 * the type and detects beam-light components. InitMaterialProperty or InitLight then builds the
 * runtime state that is not serialized. SaveToXml and LoadFromXml turn that state into an XML
 * element and back. Things form their own parent/child tree through m_Parent and m_Childs,
 * separate from the transform hierarchy, and the recursive layer, hall, light and id operations
 * walk that tree down to its leaves. The static isLightOff flag is shared by every instance and
 * decides which light-dependent parts are shown.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class ThingObject : MonoBehaviour
{
    /// <summary>
    /// In code this is assigned only by InitThing; it picks the branch that most methods take
    /// (Light, Thing/Origin or Group).
    /// </summary>
    [SerializeField]
    private ThingObjectType m_ObjectType;
    [SerializeField]
    private string m_ThingName;
    [SerializeField]
    private string m_Id;
    /// <summary>
    /// For Origin things InitThing copies the thing's own id here; other types keep the raw_id
    /// argument, which may be null.
    /// </summary>
    [SerializeField]
    private string m_RawId;
    /// <summary>
    /// InitThing turns this on for Light things, and a "disable" attribute in LoadFromXml clears
    /// it. ForceResetWithLight requires it together with LightProperty.enableLight before switching
    /// lights on.
    /// </summary>
    [SerializeField]
    private bool m_LightEnable;
    [SerializeField]
    private bool m_DisableEmissLightOn;
    [SerializeField]
    private bool m_HideLightOn;
    [SerializeField]
    private bool m_IsInHall;
    [SerializeField]
    private bool m_IsUseEmiss;
    [SerializeField]
    private int m_Version;
    [SerializeField]
    private bool m_IsBeamLight;
    [SerializeField]
    private bool m_IsBeamLightGroup;
    /// <summary>
    /// Zero or below means no category, and GetCategoryName then returns an empty string.
    /// </summary>
    [SerializeField]
    private int m_CategoryId;
    [SerializeField]
    private string m_RawName;
    /// <summary>
    /// Logical layer number; the Unity layer actually applied is LayerProperty.layerValue(m_Layer,
    /// m_IsInHall).
    /// </summary>
    [SerializeField]
    private int m_Layer;
    [SerializeField]
    private ThingObjectPlaceType m_PlaceType;
    /// <summary>
    /// InitSize fills this with its center in local space and its size divided by the lossy scale,
    /// so Size and GetBoxCenter can apply the current transform again later.
    /// </summary>
    [SerializeField]
    private Bounds m_Bounds;
    [SerializeField]
    private bool m_PlaceMatchSize;
    /// <summary>
    /// SaveToXml writes the GT element only when this value is above zero, so at zero none of the
    /// grow fields are saved.
    /// </summary>
    [SerializeField]
    private int m_GrowType;
    [SerializeField]
    private bool m_GrowIsGroup;
    [SerializeField]
    private int m_GrowAniType;
    [SerializeField]
    private int m_GrowOutAniType;
    /// <summary>
    /// Starts at 1 and is kept even for things that are not lights. SetLightCullingMask overwrites
    /// it, and SaveToXml writes it for lights.
    /// </summary>
    [SerializeField]
    private int m_CullingMask = 1;
    [SerializeField]
    private int m_GrowLayer = 1;

    /// <summary>
    /// The fields from here down carry no SerializeField attribute, so Instantiate in Clone does
    /// not copy them. RefactorFromThing rebuilds the light, the material list and the child links
    /// of the copy.
    /// </summary>
    private LightProperty m_Light;
    private GameObject m_PreviewGameObject;
    /// <summary>
    /// Holds one entry per halo-shader material of the main renderer, in renderer order. The
    /// Material_n elements in XML are indexes into this list.
    /// </summary>
    private List<HaloMaterial> m_MaterialList = new List<HaloMaterial>();
    /// <summary>
    /// m_Parent and m_Childs form the thing tree. ParentThing and SetParentThing keep both sides
    /// consistent, so assign through them rather than editing the lists.
    /// </summary>
    private ThingObject m_Parent;
    private List<ThingObject> m_Childs = new List<ThingObject>();
    /// <summary>
    /// Set only by a positive "hide" attribute in LoadFromXml; the object's active state is not
    /// changed by it.
    /// </summary>
    private bool m_isHide = false;
    public bool isHide
    {
        get { return m_isHide; }
    }
    /// <summary>
    /// Must run before the material or light setup, because InitLight, the beam flags and the raw
    /// id and name all depend on the type set here. For an Origin thing the raw id and name become
    /// the thing's own id and name, overriding raw_id and raw_name. A Light thing is enabled and
    /// gets its LightProperty at once.
    /// </summary>
    public void InitThing(string name, string id, ThingObjectType type, string raw_id = null, string raw_name = "", int categoryId = 0)
    {
        m_ThingName = name;
        m_Id = id;
        m_RawId = raw_id;
        m_RawName = raw_name;
        m_CategoryId = categoryId;

        m_ObjectType = type;

        if (type == ThingObjectType.Origin)
        {
            m_RawId = id;
            m_RawName = name;
        }
        else
        {
            if (type == ThingObjectType.Light)
            {
                m_LightEnable = true;
                InitLight();
            }
        }

        // Beam detection looks only at components on this object itself. When both components are
        // present, BeamLightManage wins and IsBeamLightGroup stays false.
        if (type == ThingObjectType.Origin
            || type == ThingObjectType.Thing)
        {
            if (this.gameObject.GetComponent<BeamLightManage>())
            {
                m_IsBeamLight = true;
            }
            else
            {
                if (this.gameObject.GetComponent<BeamLightGroup>())
                {
                    m_IsBeamLightGroup = true;
                }
            }
        }
    }

    public int DataVersion
    {
        get { return m_Version; }
        set { m_Version = value; }
    }

    /// <summary>
    /// True only when the stored data version is strictly greater than MyGlobal.DATA_Version; an
    /// equal version returns false.
    /// </summary>
    public bool IsHigherVersion()
    {
        return m_Version > MyGlobal.DATA_Version ? true : false;
    }

    public ThingObjectType ObjectType
    {
        get { return m_ObjectType; }
    }

    public string Name
    {
        get { return m_ThingName; }
        // A rename is accepted only for a normal group, one without a thing id. For any other
        // thing the assignment is silently ignored.
        set
        {
            if (IsNormalGroup)
            {
                m_ThingName = value;
            }
        }
    }

    public string ThingId
    {
        get { return m_Id; }
    }

    /// <summary>
    /// An empty string counts as no id. Leaves without an id are skipped by the layer checks and by
    /// GetThingAllNum.
    /// </summary>
    public bool HasThingId()
    {
        return !string.IsNullOrEmpty(m_Id);
    }

    public string ThingRawId
    {
        get { return m_RawId; }
    }

    public string ThingRawName
    {
        get { return m_RawName; }
    }

    public int CategoryId
    {
        get { return m_CategoryId; }
    }
    /// <summary>
    /// Origin things look their category up in the raw category table, and all other types use the
    /// regular one. A category id of zero or below, or a lookup that returns null, yields an empty
    /// string rather than null.
    /// </summary>
    public string GetCategoryName()
    {
        ThingCategoryItem category_item = null;
        if (m_CategoryId > 0)
        {
            if (m_ObjectType == ThingObjectType.Origin)
            {
                category_item = ThingCategoryManager.GetRawCategoryItem(m_CategoryId);
            }
            else
            {
                category_item = ThingCategoryManager.GetCategoryItem(m_CategoryId);
            }
        }
        return category_item != null ? category_item.WholeName : "";
    }

    public GameObject gameOjbect
    {
        get { return this.gameObject; }
    }

    /// <summary>
    /// Assigned by InitMaterialBase, only when this object has no MeshRenderer of its own, from a
    /// child whose name contains "_view" after its first character. Otherwise it stays null.
    /// </summary>
    public GameObject viewObject
    {
        get { return m_PreviewGameObject; }
    }

    /// <summary>
    /// Reads activeSelf, so a thing under an inactive parent still reports true. SaveToXml writes
    /// "hide" from this value.
    /// </summary>
    public bool active
    {
        get { return this.gameObject.activeSelf; }
        set { this.gameObject.SetActive(value); }
    }

    public bool isInHall
    {
        get { return m_IsInHall; }
    }

    public int layer
    {
        get { return m_Layer; }
    }

    public int cullingMask
    {
        get { return m_CullingMask; }
    }

    public ThingObject ParentThing
    {
        get { return m_Parent; }
        // Detaches from the old parent's child list before attaching to the new one, so a thing is
        // never listed under two parents; assigning null only detaches. The transform hierarchy is
        // not touched.
        set
        {
            if (m_Parent != null)
            {
                m_Parent.m_Childs.Remove(this);
            }
            m_Parent = value;
            if (m_Parent != null)
            {
                m_Parent.m_Childs.Add(this);
            }
        }
    }
    /// <summary>
    /// Works like the ParentThing setter but can insert at a position. The index is checked against
    /// the new parent's list after this thing has left its old parent: with three children there, 0
    /// to 2 inserts, while 3 or -1 appends at the end.
    /// </summary>
    public void SetParentThing(ThingObject parent, int childIndex = -1)
    {
        if (m_Parent != null)
        {
            m_Parent.m_Childs.Remove(this);
        }
        m_Parent = parent;
        if (m_Parent != null)
        {
            if (childIndex >= 0 && childIndex < m_Parent.m_Childs.Count)
            {
                m_Parent.m_Childs.Insert(childIndex, this);
            }
            else
            {
                m_Parent.m_Childs.Add(this);
            }
        }
    }
    /// <summary>
    /// Returns the live list itself. Adding or removing entries here bypasses the parent links that
    /// ParentThing maintains.
    /// </summary>
    public List<ThingObject> ChildThings
    {
        get { return m_Childs; }
    }

    public LightProperty thingLight
    {
        get { return m_Light; }
    }

    public bool IsArea
    {
        get { return this.ObjectType == ThingObjectType.Area; }
    }

    public bool IsGroup
    {
        get { return this.ObjectType == ThingObjectType.Group; }
    }
    /// <summary>
    /// A Group with no id is a normal group and a Group with an id is a thing group. The two
    /// exclude each other, and UnpickThingGroup turns the second into the first.
    /// </summary>
    public bool IsNormalGroup
    {
        get { return string.IsNullOrEmpty(m_Id) && this.ObjectType == ThingObjectType.Group; }
    }
    public bool IsThingGroup
    {
        get { return !string.IsNullOrEmpty(m_Id) && this.ObjectType == ThingObjectType.Group; }
    }
    public bool HasChilds
    {
        get { return m_Childs.Count > 0; }
    }

    public ThingObjectPlaceType PlaceType
    {
        get { return m_PlaceType; }
        set { m_PlaceType = value; }
    }

    /// <summary>
    /// Multiplies the stored unscaled size by the current lossy scale. For example, a stored size
    /// of (2,1,1) under a lossy scale of (2,2,2) gives (4,2,2). A negative scale component makes
    /// that component negative.
    /// </summary>
    public Vector3 Size
    {
        get
        {
            return Vector3.Scale(m_Bounds.size, this.transform.lossyScale);
        }
    }

    /// <summary>
    /// MultiplyVector applies rotation and scale but not translation. It turns the local center
    /// offset stored by InitSize back into a world offset, which is then added to the position.
    /// </summary>
    public Vector3 GetBoxCenter()
    {
        return this.transform.position + this.transform.localToWorldMatrix.MultiplyVector(m_Bounds.center);
    }

    /// <summary>
    /// Builds an axis-aligned box around every renderer below this object whose name does not end
    /// in "_view" or "_shadow". The box is seeded at the average of those renderers' centers with
    /// zero size, so the first Encapsulate does not pull the world origin into it. For example,
    /// centers (0,0,0) and (2,0,0) seed the box at (1,0,0). With no matching renderer the size
    /// stays zero.
    /// </summary>
    public void InitSize()
    {
        Vector3 v3_Center = Vector3.zero;
        Renderer[] renderers = this.GetComponentsInChildren<Renderer>();
        if (renderers.Length > 0)
        {
            int nCount = 0;
            foreach (Renderer render in renderers)
            {
                if (render.name.EndsWith("_view") == false && render.name.EndsWith("_shadow") == false)
                {
                    v3_Center += render.bounds.center;
                    nCount++;
                }
            }
            if (nCount > 0)
            {
                v3_Center /= nCount;
            }
        }

        m_Bounds = new Bounds(v3_Center, Vector3.zero);

        foreach (Renderer render in renderers)
        {
            if (render.name.EndsWith("_view") == false && render.name.EndsWith("_shadow") == false)
            {
                m_Bounds.Encapsulate(render.bounds);
            }
        }

        // Dividing by the lossy scale stores the size unscaled, so Size can apply whatever scale
        // the object has later. An axis whose scale lies within ±0.001 is left undivided to avoid
        // a near-zero divisor. For example, a world size of (4,2,2) under scale (2,2,2) is stored
        // as (2,1,1).
        Vector3 obj_scale = this.transform.lossyScale;
        Vector3 size = m_Bounds.size;
        if (obj_scale.x > 0.001f || obj_scale.x < -0.001f)
        {
            size.x /= obj_scale.x;
        }
        if (obj_scale.y > 0.001f || obj_scale.y < -0.001f)
        {
            size.y /= obj_scale.y;
        }
        if (obj_scale.z > 0.001f || obj_scale.z < -0.001f)
        {
            size.z /= obj_scale.z;
        }
        m_Bounds.size = size;

        // The center becomes an offset from the pivot and is then mapped into local space;
        // GetBoxCenter does the reverse with localToWorldMatrix.
        m_Bounds.center -= transform.position;
        m_Bounds.center = this.transform.worldToLocalMatrix.MultiplyVector(m_Bounds.center);
    }

    /// <summary>
    /// Every place type other than Hall counts as special, and only then does SaveToXml write a
    /// "place" attribute.
    /// </summary>
    public bool IsSpecialPlace
    {
        get { return m_PlaceType != ThingObjectPlaceType.Hall; }
    }

    public bool IsPlaceMatchSize
    {
        get { return m_PlaceMatchSize; }
    }
    public int GTType
    {
        get { return m_GrowType; }
        set { m_GrowType = value; }
    }
    public bool GTIsGroup
    {
        get { return m_GrowIsGroup; }
        set { m_GrowIsGroup = value; }
    }
    public int GTLayer
    {
        get { return m_GrowLayer; }
        set { m_GrowLayer = value; }
    }
    public int GTAniType
    {
        get { return m_GrowAniType; }
        set { m_GrowAniType = value; }
    }
    public int GTOutAniType
    {
        get { return m_GrowOutAniType; }
        set { m_GrowOutAniType = value; }
    }

    public bool IsBeamLight
    {
        get { return m_IsBeamLight; }
    }
    public bool IsBeamLightGroup
    {
        get { return m_IsBeamLightGroup; }
    }

    public bool IsLight
    {
        get { return m_Light != null; }
    }

    /// <summary>
    /// The flag is stored even when there is no LightProperty. It is pushed to the light only if
    /// InitLight found a Light component.
    /// </summary>
    public bool LightEnable
    {
        get { return m_LightEnable; }
        set
        {
            m_LightEnable = value;

            if (IsLight)
            {
                m_Light.setEnabled(m_LightEnable);
            }
        }
    }

    public bool IsUseEmiss
    {
        get { return m_IsUseEmiss; }
    }
    /// <summary>
    /// Writes use_Emiss to every emissive material: 1 when this flag is off, and when it is on, 1
    /// while isLightOff is set and 0 otherwise. It passes isChangeValue as false, so the
    /// per-material useEmiss flags and m_IsUseEmiss keep their values. Nothing is written unless
    /// m_IsUseEmiss is already set.
    /// </summary>
    public bool DisableEmissLightOn
    {
        get { return m_DisableEmissLightOn; }
        set
        {
            m_DisableEmissLightOn = value;

            if (m_IsUseEmiss)
            {
                int nDisable = 1;
                if (m_DisableEmissLightOn)
                {
                    nDisable = isLightOff ? 1 : 0;
                }
                for (int i = 0; i < m_MaterialList.Count; i++)
                {
                    if (m_MaterialList[i].useEmiss)
                    {
                        SetMateiralProperty(i, "use_Emiss", nDisable, false);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Applies only to things that are not lights. The object is deactivated only when hiding is
    /// requested and lights are currently on; every other combination sets it active.
    /// </summary>
    public bool HideLightOn
    {
        get { return m_HideLightOn; }
        set
        {
            m_HideLightOn = value;

            if (!IsLight)
            {
                if (m_HideLightOn && !isLightOff)
                {
                    this.gameObject.SetActive(false);
                }
                else
                {
                    this.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Clearing the id turns a thing group into a normal group, so it is saved as a Group and its
    /// name becomes editable. For any other thing it returns false and changes nothing.
    /// </summary>
    public bool UnpickThingGroup()
    {
        if (IsThingGroup)
        {
            m_Id = string.Empty;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sets the flag on this thing and, when forChilds is true, on every descendant. It does not
    /// reapply Unity layers, so SetLayer must follow, as in SetHallLayer.
    /// </summary>
    public void SetInHall(bool bInHall, bool forChilds = true)
    {
        m_IsInHall = bInHall;
        if (m_Childs.Count > 0
            && forChilds)
        {
            foreach (ThingObject child in m_Childs)
            {
                child.SetInHall(bInHall, forChilds);
            }
        }
    }

    /// <summary>
    /// A thing group whose leaves carry different layers keeps those layers: forChilds is forced
    /// off, so only the group's own m_Layer changes. Things with children never set Unity layers
    /// themselves. Only childless things turn the logical layer into a Unity layer, through
    /// LayerProperty.layerValue and SetObjectLayer.
    /// </summary>
    public void SetLayer(int layer, bool forChilds = true)
    {
        if (IsThingGroup
            && !IsSameLayerOfChilds())
        {
            forChilds = false;
        }

        m_Layer = layer;

        if (m_Childs.Count > 0)
        {
            if (forChilds)
            {
                foreach (ThingObject child in m_Childs)
                {
                    child.SetLayer(layer, forChilds);
                }
            }
        }
        else
        {
            int layerVal = LayerProperty.layerValue(layer, isInHall);
            SetObjectLayer(layerVal);
        }
    }

    /// <summary>
    /// The hall flag is set first because SetLayer reads isInHall when it computes each leaf's
    /// Unity layer.
    /// </summary>
    public void SetHallLayer(int layer, bool isInHall, bool forChilds = true)
    {
        SetInHall(isInHall, forChilds);
        SetLayer(layer, forChilds);
    }

    /// <summary>
    /// Reapplies stored layers to the Unity objects. On the top call only (bFirst), a thing group
    /// whose leaves share one layer adopts that layer as its own m_Layer. A useLayer of zero or
    /// more overwrites every leaf's stored layer before it is applied, while the default -1 keeps
    /// them. Leaves that are lights also reapply their culling mask.
    /// </summary>
    public void RestoreLayer(int useLayer = -1, bool bFirst = true)
    {
        if (m_Childs.Count > 0)
        {
            if (bFirst && IsThingGroup && useLayer < 0 && IsSameLayerOfChilds())
            {
                m_Layer = GetFirstLayerOfChilds();
            }
            foreach (ThingObject child in m_Childs)
            {
                child.RestoreLayer(useLayer, false);
            }
        }
        else
        {
            if (useLayer >= 0)
            {
                m_Layer = useLayer;
            }
            int layerVal = LayerProperty.layerValue(layer, isInHall);
            SetObjectLayer(layerVal);

            if (IsLight)
            {
                SetLightCullingMask(cullingMask);
            }
        }
    }

    /// <summary>
    /// Walks the subtree depth-first. It returns false at the first leaf with a thing id whose
    /// layer differs from the first such leaf found; leaves without an id are ignored. A subtree
    /// with no such leaves counts as uniform. For example, leaves with layers 2, 2 and 3 return
    /// false at the third.
    /// </summary>
    private bool IsSameLayerOfChilds(int lastLayer = -1)
    {
        if (m_Childs.Count > 0)
        {
            foreach (ThingObject child in m_Childs)
            {
                if (child.HasChilds)
                {
                    // lastLayer is passed by value, so when none is set yet the subtree's first
                    // layer is taken here for the following comparisons.
                    if (!child.IsSameLayerOfChilds(lastLayer))
                    {
                        return false;
                    }
                    if (lastLayer < 0)
                    {
                        lastLayer = child.GetFirstLayerOfChilds();
                    }
                }
                else
                {
                    if (child.HasThingId())
                    {
                        if (lastLayer < 0)
                        {
                            lastLayer = child.layer;
                        }
                        else if (child.layer != lastLayer)
                        {
                            return false;
                        }
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Returns the layer of the first leaf with a thing id, in depth-first order, or -1 when there
    /// is none. A subtree that yields -1 is passed over and the search continues with the next
    /// child.
    /// </summary>
    private int GetFirstLayerOfChilds()
    {
        if (m_Childs.Count > 0)
        {
            foreach (ThingObject child in m_Childs)
            {
                if (child.HasChilds)
                {
                    int value = child.GetFirstLayerOfChilds();
                    if (value >= 0)
                    {
                        return value;
                    }
                }
                else
                {
                    if (child.HasThingId())
                    {
                        return child.layer;
                    }
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// In a beam group, each direct child whose name starts with "light-" is handled as a beam
    /// light and the others as plain objects. In every branch the root object's own layer stays
    /// unchanged, because SetGameObjectLayer touches only children. ForceLayerValue with
    /// forCollider is what sets the root's layer.
    /// </summary>
    private void SetObjectLayer(int layerValue)
    {
        if (IsBeamLight)
        {
            SetGameObjectLayer(this.gameObject, layerValue, true);
        }
        else if (this.IsBeamLightGroup)
        {
            for (int n = 0; n < this.gameObject.transform.childCount; n++)
            {
                GameObject child_go = this.gameObject.transform.GetChild(n).gameObject;
                if (child_go.name.IndexOf("light-") == 0)
                {
                    SetGameObjectLayer(child_go, layerValue, true);
                }
                else
                {
                    SetGameObjectLayer(child_go, layerValue);
                }
            }
        }
        else
        {
            SetGameObjectLayer(this.gameObject, layerValue);
        }
    }

    /// <summary>
    /// Sets the layer of each direct child, except those whose name contains "_view" after the
    /// first character; IndexOf returns -1 when the text is absent, so those children pass. Deeper
    /// descendants keep their layers, apart from the first child of child 0 when bBeamLight is
    /// true.
    /// </summary>
    private void SetGameObjectLayer(GameObject go, int layerValue, bool bBeamLight = false)
    {
        for (int n = 0; n < go.transform.childCount; n++)
        {
            GameObject child_go = go.transform.GetChild(n).gameObject;
            if (child_go.name.IndexOf("_view") <= 0)
            {
                child_go.layer = layerValue;
                if (bBeamLight && n == 0 && child_go.transform.childCount > 0)
                {
                    child_go.transform.GetChild(0).gameObject.layer = layerValue;
                }
            }
        }
    }

    /// <summary>
    /// For Thing and Origin things, collects the same transforms that SetObjectLayer would relayer,
    /// in the same order. For every other type it returns null rather than an empty list.
    /// </summary>
    public List<Transform> GetValidObjects()
    {
        List<Transform> list = null;

        if (ObjectType == ThingObjectType.Thing || ObjectType == ThingObjectType.Origin)
        {
            if (IsBeamLight)
            {
                list = GetGameObjectValidObjects(this.gameObject, true);
            }
            else if (IsBeamLightGroup)
            {
                list = new List<Transform>();

                for (int n = 0; n < this.gameObject.transform.childCount; n++)
                {
                    List<Transform> childList = null;
                    GameObject child_go = this.gameObject.transform.GetChild(n).gameObject;
                    if (child_go.name.IndexOf("light-") == 0)
                    {
                        childList = GetGameObjectValidObjects(child_go, true);
                    }
                    else
                    {
                        childList = GetGameObjectValidObjects(child_go);
                    }
                    if (childList != null
                        && childList.Count > 0)
                    {
                        list.AddRange(childList);
                    }
                }
            }
            else
            {
                list = GetGameObjectValidObjects(this.gameObject);
            }
        }

        return list;
    }

    /// <summary>
    /// Uses the same child filter and the same extra beam-light grandchild as SetGameObjectLayer,
    /// so the two must be changed together.
    /// </summary>
    private List<Transform> GetGameObjectValidObjects(GameObject go, bool bBeamLight = false)
    {
        List<Transform> list = new List<Transform>();
        for (int n = 0; n < go.transform.childCount; n++)
        {
            GameObject child_go = go.transform.GetChild(n).gameObject;
            if (child_go.name.IndexOf("_view") <= 0)
            {
                list.Add(child_go.transform);
                if (bBeamLight && n == 0 && child_go.transform.childCount > 0)
                {
                    list.Add(child_go.transform.GetChild(0));
                }
            }
        }

        return list;
    }

    /// <summary>
    /// With forCollider the layer goes on this object alone, which SetObjectLayer never touches.
    /// Otherwise Thing and Origin things relayer their children the way SetObjectLayer does, and
    /// other types are left alone. RestoreLayer(bool) undoes either case.
    /// </summary>
    public void ForceLayerValue(int layerValue, bool forCollider = false)
    {
        if (forCollider)
        {
            this.gameObject.layer = layerValue;
        }
        else if (ObjectType == ThingObjectType.Thing || ObjectType == ThingObjectType.Origin)
        {
            SetObjectLayer(layerValue);
        }
    }

    /// <summary>
    /// The collider case resets this object's own layer to 16. The other case recomputes the Unity
    /// layer from the stored logical layer and the hall flag.
    /// </summary>
    public void RestoreLayer(bool forCollider)
    {
        if (forCollider)
        {
            this.gameObject.layer = 16;
        }
        else if (ObjectType == ThingObjectType.Thing || ObjectType == ThingObjectType.Origin)
        {
            int layerVal = LayerProperty.layerValue(layer, isInHall);
            SetObjectLayer(layerVal);
        }
    }

    /// <summary>
    /// Brings leaves in line with the global isLightOff state and their own flags; things with
    /// children only recurse, and only when forChilds is true. A Light thing switches two lights:
    /// the first Light on this object or below, and the Light on a direct child named "LightHall".
    /// Both go on only when m_LightEnable and LightProperty.enableLight are both set.
    /// </summary>
    public virtual void ForceResetWithLight(bool forChilds = true)
    {
        if (m_Childs.Count > 0)
        {
            if (forChilds)
            {
                foreach (ThingObject child in m_Childs)
                {
                    child.ForceResetWithLight(forChilds);
                }
            }
        }
        else
        {
            if (ObjectType == ThingObjectType.Light)
            {
                Light light = this.gameObject.GetComponentInChildren<Light>();
                if (light != null)
                {
                    Transform importantLightObj = this.gameObject.transform.Find("LightHall");
                    Light importantLight = importantLightObj ? importantLightObj.GetComponent<Light>() : null;

                    if (m_LightEnable && LightProperty.enableLight)
                    {
                        light.enabled = true;
                        if (importantLight)
                            importantLight.enabled = true;
                    }
                    else
                    {
                        light.enabled = false;
                        if (importantLight)
                            importantLight.enabled = false;
                    }
                }
            }
            else if (ObjectType == ThingObjectType.Thing || ObjectType == ThingObjectType.Origin)
            {
                // Emissive materials get use_Emiss 1 while lights are off and 0 while they are on.
                // isChangeValue is false, so the stored useEmiss flags survive the toggle.
                if (m_IsUseEmiss && m_DisableEmissLightOn)
                {
                    for (int i = 0; i < m_MaterialList.Count; i++)
                    {
                        if (m_MaterialList[i].useEmiss)
                        {
                            SetMateiralProperty(i, "use_Emiss", isLightOff ? 1 : 0, false);
                        }
                    }
                }
                // A hide-on-light thing is active exactly while lights are off.
                if (m_HideLightOn)
                {
                    this.gameObject.SetActive(isLightOff);
                }
                // The beam part sits three levels down: child 0, its child 0, and that one's child
                // 0. It is shown only while lights are off, and if any level is missing nothing
                // changes.
                if (IsBeamLight && this.gameObject.transform.childCount > 0)
                {
                    Transform tuberObj = this.gameObject.transform.GetChild(0);
                    if (tuberObj.childCount > 0)
                    {
                        Transform lightObj = tuberObj.GetChild(0);
                        if (lightObj.childCount > 0)
                        {
                            lightObj.GetChild(0).gameObject.SetActive(isLightOff);
                        }
                    }
                }
                else if (IsBeamLightGroup)
                {
                    // GetComponentsInChildren also returns a BeamLightManage on this object
                    // itself. Each beam's part is reached by the same three-level path as above.
                    BeamLightManage[] beams = this.gameObject.transform.GetComponentsInChildren<BeamLightManage>();
                    foreach (var beam in beams)
                    {
                        Transform tuberObj = beam.transform.transform.GetChild(0);
                        if (tuberObj.childCount > 0)
                        {
                            Transform lightObj = tuberObj.GetChild(0);
                            if (lightObj.childCount > 0)
                            {
                                lightObj.GetChild(0).gameObject.SetActive(isLightOff);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Wraps the first Light on this object or below, together with the Light of a direct child
    /// named "LightHall" when that child exists. With no Light found, m_Light is left as it was, so
    /// IsLight stays false on a fresh object.
    /// </summary>
    public void InitLight()
    {
        Light light = this.gameObject.GetComponentInChildren<Light>();
        if (light != null)
        {
            Transform importantLightObj = this.gameObject.transform.Find("LightHall");
            if (importantLightObj != null)
            {
                m_Light = new LightProperty(light, importantLightObj.GetComponent<Light>());
            }
            else
            {
                m_Light = new LightProperty(light, null);
            }
        }
    }

    /// <summary>
    /// The mask is stored even when this thing has no light, and the hall flag is passed along when
    /// the mask is applied.
    /// </summary>
    public void SetLightCullingMask(int cullingMask)
    {
        m_CullingMask = cullingMask;

        if (IsLight)
        {
            m_Light.SetCullingMask(cullingMask, isInHall);
        }
    }

    public int materialCount
    {
        get { return m_MaterialList.Count; }
    }
    /// <summary>
    /// Out-of-range indices, including negative ones, return null instead of throwing;
    /// SetMateiralPropertyOpen and SetMateiralProperty ignore them the same way.
    /// </summary>
    public HaloMaterial GetMaterial(int matIndex)
    {
        if (matIndex >= 0 && matIndex < m_MaterialList.Count)
        {
            return m_MaterialList[matIndex];
        }

        return null;
    }
    public void SetMateiralPropertyOpen(int matIndex, string name, bool isOpen)
    {
        if (matIndex >= 0 && matIndex < m_MaterialList.Count)
        {
            m_MaterialList[matIndex].SetPropertyOpen(name, isOpen);
        }
    }
    /// <summary>
    /// When isChangeValue is true, a use_Emiss write also updates that material's useEmiss flag,
    /// and m_IsUseEmiss is then recomputed as true if any material is emissive. For that write the
    /// value must be a boxed int, because the unboxing cast throws for any other type. The light
    /// toggles pass false to leave these flags alone.
    /// </summary>
    public void SetMateiralProperty(int matIndex, string name, System.Object value, bool isChangeValue = true)
    {
        if (matIndex >= 0 && matIndex < m_MaterialList.Count)
        {
            m_MaterialList[matIndex].SetProperty(name, value, false, isChangeValue);

            if (isChangeValue)
            {
                if (name == "use_Emiss")
                {
                    m_MaterialList[matIndex].useEmiss = ((int)value == 1);
                }

                m_IsUseEmiss = false;
                for (int i = 0; i < m_MaterialList.Count; i++)
                {
                    if (m_MaterialList[i].useEmiss)
                    {
                        m_IsUseEmiss = true;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Builds the material list from the renderer and then reads each halo property's current
    /// value. The order matters because InitMaterialFromObject fills the entries that
    /// InitMaterialBase created. Only Origin things read use_Emiss from the materials here; other
    /// types get their emissive state from LoadFromXml or SetMateiralProperty.
    /// </summary>
    public void InitMaterialProperty()
    {
        InitMaterialBase();
        InitMaterialFromObject();

        if (ObjectType == ThingObjectType.Origin)
        {
            if (m_MaterialList.Count > 0)
            {
                for (int i = 0; i < m_MaterialList.Count; i++)
                {
                    ShaderPropertyItem useEmiss = m_MaterialList[i].GetPropertyItem("use_Emiss");
                    if (useEmiss != null)
                    {
                        if ((int)useEmiss.Value == 1)
                        {
                            m_IsUseEmiss = true;
                            m_MaterialList[i].useEmiss = true;
                        }
                    }
                }
                // Applies the current light state to this thing only, without recursing.
                if (m_IsUseEmiss)
                {
                    this.ForceResetWithLight(false);
                }
            }
        }
    }

    /// <summary>
    /// Chooses the renderer whose materials are tracked. It is this object's own MeshRenderer when
    /// present. Otherwise, with a LODGroup, the first child whose name contains "_lod" after its
    /// first character supplies it, and later ones fill the LOD list. Without a LODGroup, it comes
    /// from the first child that has a MeshRenderer and whose name lacks "_shadow". With no
    /// renderer the list stays empty.
    /// </summary>
    private void InitMaterialBase()
    {
        MeshRenderer renderer = this.gameObject.GetComponent<MeshRenderer>();
        List<MeshRenderer> rendererLodList = null;
        if (renderer == null)
        {
            if (this.gameObject.GetComponent<LODGroup>())
            {
                rendererLodList = new List<MeshRenderer>();

                for (int n = 0; n < this.gameObject.transform.childCount; n++)
                {
                    GameObject child_go = this.gameObject.transform.GetChild(n).gameObject;
                    if (child_go.name.IndexOf("_view") > 0)
                    {
                        m_PreviewGameObject = child_go;
                    }
                    else
                    {
                        if (child_go.name.IndexOf("_lod") > 0)
                        {
                            MeshRenderer rendererLod = child_go.GetComponent<MeshRenderer>();
                            if (rendererLod)
                            {
                                if (renderer == null)
                                {
                                    renderer = rendererLod;
                                }
                                else
                                {
                                    rendererLodList.Add(rendererLod);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                for (int n = 0; n < this.gameObject.transform.childCount; n++)
                {
                    GameObject child_go = this.gameObject.transform.GetChild(n).gameObject;
                    if (child_go.name.IndexOf("_view") > 0)
                    {
                        m_PreviewGameObject = child_go;
                    }
                    else
                    {
                        if (child_go.name.IndexOf("_shadow") < 0)
                        {
                            if (renderer == null)
                            {
                                renderer = child_go.GetComponent<MeshRenderer>();
                            }
                        }
                    }
                }
            }
        }

        if (renderer == null)
        {
            return;
        }

        // Reading renderer.materials gives this renderer its own material instances, which is why
        // their names carry the " (Instance)" suffix that is stripped below.
        Material[] all_materials = renderer.materials;

        List<Material> all_lod_materials = null;
        if (rendererLodList != null)
        {
            all_lod_materials = new List<Material>();
            foreach (var renderLod in rendererLodList)
            {
                Material[] lodMaterials = renderLod.materials;
                foreach (var lodMat in lodMaterials)
                {
                    all_lod_materials.Add(lodMat);
                }
            }
        }

        // Only materials whose shader passes ShaderPropertyTable.BelongToHaloShader get an entry,
        // so list indices can differ from the renderer's material slots.
        foreach (Material mat in all_materials)
        {
            if (ShaderPropertyTable.BelongToHaloShader(mat.shader.name))
            {
                Material realMat = mat;

                HaloMaterial halo_material = new HaloMaterial(realMat);
                if (all_lod_materials != null)
                {
                    foreach (var lodMat in all_lod_materials)
                    {
                        // LOD materials are matched by name. For example, "wood_lod0 (Instance)"
                        // becomes "wood_lod", which is contained in "wood_lod1 (Instance)" and
                        // "wood_lod2 (Instance)". A LOD material whose name contains several main
                        // names is added to each of them.
                        string matName = mat.name.Replace(" (Instance)", string.Empty);
                        matName = matName.Replace("_lod0", "_lod");
                        if (lodMat.name.IndexOf(matName) >= 0)
                        {
                            halo_material.AddLod(lodMat);
                        }
                    }
                }
                m_MaterialList.Add(halo_material);
            }
        }
    }
    /// <summary>
    /// For each tracked material and each halo group, in ShaderPropertyTable order, creates a group
    /// only when it applies. BaseGroup and MaskGroup bases always exist, with value 1. Any other
    /// group needs the material to have its base property, whose value is read with GetInt.
    /// MaskGroup children are added with value 0 and marked open. Other children are read from the
    /// material by value type and skipped when the material lacks them.
    /// </summary>
    private void InitMaterialFromObject()
    {
                foreach (HaloMaterial halo_material in m_MaterialList)
                {
                    Material material = halo_material.material;

                    for (int nGroup = 0; nGroup < ShaderPropertyTable.GetHaloGroupNums(); nGroup++)
                    {
                        ShaderPropertyGroup shaderGroup = null;
                        ShaderPropertyBaseGroup shaderBaseGroup = ShaderPropertyTable.GetHaloGroup(nGroup);

                        if (shaderBaseGroup.BaseProperty.ShaderType == ShaderPropertyType.BaseGroup
                            || shaderBaseGroup.BaseProperty.ShaderType == ShaderPropertyType.MaskGroup)
                        {
                            ShaderPropertyItem baseItem = new ShaderPropertyItem(shaderBaseGroup.BaseProperty, 1);
                            shaderGroup = new ShaderPropertyGroup(baseItem);
                        }
                        else
                        {
                            if (material.HasProperty(shaderBaseGroup.BaseProperty.SelfName))
                            {
                                ShaderPropertyItem baseItem = new ShaderPropertyItem(shaderBaseGroup.BaseProperty, material.GetInt(shaderBaseGroup.BaseProperty.SelfName));
                                shaderGroup = new ShaderPropertyGroup(baseItem);
                            }
                        }

                        if (shaderGroup != null)
                        {
                            foreach (ShaderPropertyBase property in shaderBaseGroup.childs)
                            {
                                if (shaderBaseGroup.BaseProperty.ShaderType == ShaderPropertyType.MaskGroup)
                                {
                                    ShaderPropertyItem item = new ShaderPropertyItem(property, 0);
                                    item.IsOpen = true;
                                    shaderGroup.childs.Add(item);
                                }
                                else
                                {
                                    if (material.HasProperty(property.SelfName))
                                    {
                                        // A value type outside the four handled ones keeps a boxed
                                        // int 0.
                                        object defaultValue = 0;
                                        if (property.ValueType == ShaderPropertyValueType.Int)
                                        {
                                            defaultValue = material.GetInt(property.SelfName);
                                        }
                                        else if (property.ValueType == ShaderPropertyValueType.Float)
                                        {
                                            defaultValue = material.GetFloat(property.SelfName);
                                        }
                                        else if (property.ValueType == ShaderPropertyValueType.Color)
                                        {
                                            defaultValue = material.GetColor(property.SelfName);
                                        }
                                        else if (property.ValueType == ShaderPropertyValueType.Vector4)
                                        {
                                            defaultValue = material.GetVector(property.SelfName);
                                        }

                                        ShaderPropertyItem item = new ShaderPropertyItem(property, defaultValue);
                                        shaderGroup.childs.Add(item);
                                    }
                                }
                            }

                            halo_material.ShaderGroupList.Add(shaderGroup);
                        }
                    }
                }
    }

    /// <summary>
    /// Pairs materials by index with the source thing. If the counts differ, only a warning is
    /// logged and nothing is copied. Each group is copied with its Clone method and appended to
    /// this material's list.
    /// </summary>
    private void CloneMaterialFromThing(ThingObject cloneThing)
    {
        if (m_MaterialList.Count != cloneThing.m_MaterialList.Count)
        {
            HBLog.Warning("Warning: material is inconsistent with clone thing.", null);
            return;
        }
        for (int i = 0; i < m_MaterialList.Count; i++)
        {
            HaloMaterial halo_material = m_MaterialList[i];
            HaloMaterial halo_material_clone = cloneThing.m_MaterialList[i];

            halo_material.useEmiss = halo_material_clone.useEmiss;

            for (int n = 0; n < halo_material_clone.ShaderGroupList.Count; n++)
            {
                ShaderPropertyGroup originShaderGroupClone = halo_material_clone.ShaderGroupList[n].Clone();

                halo_material.ShaderGroupList.Add(originShaderGroupClone);
            }
        }
    }

    /// <summary>
    /// Builds one element for this thing. Normal groups, and thing groups when isSaveThing is true,
    /// become a "Group" element listing their children under ThingList; otherwise a thing group is
    /// written as a single thing with its id. Lights are named "Light". Other things are named "T_"
    /// plus the raw id when isThingSimple is set, or the id otherwise.
    /// </summary>
    public XmlElement SaveToXml(XmlDocument xmlDoc, bool isSaveThing, bool isThingSimple, float lightSaveScale = 1.0f)
    {
        bool isGroup = false;
        if (IsNormalGroup || (isSaveThing && IsThingGroup))
        {
            isGroup = true;
        }

        string strName = "Group";
        if (!isGroup)
        {
            if (IsLight)
            {
                strName = "Light";
            }
            else
            {
                strName = "T_" + (isThingSimple ? ThingRawId : ThingId);
            }
        }
        XmlElement mandatoryInfoAttribute = xmlDoc.CreateElement(strName);
        mandatoryInfoAttribute.SetAttribute("name", this.Name);
        // Concatenating with string.Empty turns the light type into its ToString text.
        if (thingLight != null)
            mandatoryInfoAttribute.SetAttribute("type", string.Empty + thingLight.type);

        //Location
        XmlElement locationAttribute = xmlDoc.CreateElement("Location");
        Vector3 position = this.gameObject.transform.localPosition;
        // The "0.###" format keeps at most three decimals and drops trailing zeros, so 1.23456
        // becomes "1.235" and 2.0 becomes "2".
        locationAttribute.SetAttribute("x", position.x.ToString("0.###"));
        locationAttribute.SetAttribute("y", position.y.ToString("0.###"));
        locationAttribute.SetAttribute("z", position.z.ToString("0.###"));
        mandatoryInfoAttribute.AppendChild(locationAttribute);

        //Rotation
        XmlElement rotationAttribute = xmlDoc.CreateElement("Rotation");
        // Rotation is stored as Euler angles in degrees taken from the quaternion, so values fall
        // in the 0 to 360 range; LoadFromXml rebuilds the quaternion with Quaternion.Euler.
        Vector3 rotation = this.gameObject.transform.localRotation.eulerAngles;
        rotationAttribute.SetAttribute("x", rotation.x.ToString("0.###"));
        rotationAttribute.SetAttribute("y", rotation.y.ToString("0.###"));
        rotationAttribute.SetAttribute("z", rotation.z.ToString("0.###"));
        mandatoryInfoAttribute.AppendChild(rotationAttribute);

        //Scale
        XmlElement scaleAttribute = xmlDoc.CreateElement("Scale");
        Vector3 scale = this.gameObject.transform.localScale;
        scaleAttribute.SetAttribute("x", scale.x.ToString("0.###"));
        scaleAttribute.SetAttribute("y", scale.y.ToString("0.###"));
        scaleAttribute.SetAttribute("z", scale.z.ToString("0.###"));
        mandatoryInfoAttribute.AppendChild(scaleAttribute);

        //Property
        XmlElement propertyAttribute = xmlDoc.CreateElement("Property");
        // The simple form leaves out layer, hide, hidelo and place. The delo flag and the beam
        // attributes below are written in both forms.
        if (!isThingSimple)
        {
            propertyAttribute.SetAttribute("layer", m_Layer.ToString());
            if (!active)
            {
                propertyAttribute.SetAttribute("hide", "1");
            }
            if (m_HideLightOn)
            {
                propertyAttribute.SetAttribute("hidelo", "1");
            }
            if (IsSpecialPlace)
            {
                propertyAttribute.SetAttribute("place", m_PlaceType.ToString());
            }
        }
        // delo is written only when this thing has an emissive material and the flag is on, so its
        // value is always "1". LoadFromXml treats a missing delo as off.
        if (IsUseEmiss && m_DisableEmissLightOn)
        {
            propertyAttribute.SetAttribute("delo", m_DisableEmissLightOn ? "1" : "0");
        }

        if (IsBeamLight)
        {
            BeamLightManage beamLight = this.gameObject.GetComponent<BeamLightManage>();
            if (beamLight)
            {
                // Unity's Color.ToString gives text such as "RGBA(1.000, 0.500, 0.000, 1.000)".
                // LoadFromXml takes it apart by stripping the first five characters and the last
                // one.
                propertyAttribute.SetAttribute("bl_hAngle", beamLight.LightHandlerAngle.ToString());
                propertyAttribute.SetAttribute("bl_tAngle", beamLight.LightTuberAngle.ToString());

                propertyAttribute.SetAttribute("bl_flareColor", beamLight.LenFareColor.ToString());
                propertyAttribute.SetAttribute("bl_psColor", beamLight.ParticleStartColor.ToString());
                propertyAttribute.SetAttribute("bl_peColor", beamLight.ParticleEndColor.ToString());
            }
        }
        else
        {
            if (IsBeamLightGroup)
            {
                BeamLightGroup beamLightGroup = this.gameObject.GetComponent<BeamLightGroup>();
                if (beamLightGroup)
                {
                    propertyAttribute.SetAttribute("bl1_flareColor", beamLightGroup.color1LenFare.ToString());
                    propertyAttribute.SetAttribute("bl1_psColor", beamLightGroup.color1ParticleStart.ToString());
                    propertyAttribute.SetAttribute("bl1_peColor", beamLightGroup.color1ParticleEnd.ToString());

                    propertyAttribute.SetAttribute("bl2_flareColor", beamLightGroup.color2LenFare.ToString());
                    propertyAttribute.SetAttribute("bl2_psColor", beamLightGroup.color2ParticleStart.ToString());
                    propertyAttribute.SetAttribute("bl2_peColor", beamLightGroup.color2ParticleEnd.ToString());
                }
            }
        }

        mandatoryInfoAttribute.AppendChild(propertyAttribute);

        //Growing
        if (m_GrowType > 0)
        {
            // The group attribute is written only when true, and LoadFromXml can only set
            // m_GrowIsGroup to true from it.
            XmlElement growingAttribute = xmlDoc.CreateElement("GT");
            growingAttribute.SetAttribute("cate", m_GrowType.ToString());
            if (m_GrowIsGroup)
            {
                growingAttribute.SetAttribute("group", "1");
            }
            growingAttribute.SetAttribute("layer", m_GrowLayer.ToString());
            growingAttribute.SetAttribute("ani", m_GrowAniType.ToString());
            growingAttribute.SetAttribute("outani", m_GrowOutAniType.ToString());

            mandatoryInfoAttribute.AppendChild(growingAttribute);
        }

        if (!isGroup)
        {
            if (IsLight)
            {
                float fRange = thingLight.range;
                // The range is scaled only when lightSaveScale falls outside 0.9 to 1.1. A range
                // of 5 with scale 2 is saved as 10, while with 1.05 it stays 5.
                if (lightSaveScale > 1.1f || lightSaveScale < 0.9f)
                {
                    fRange *= lightSaveScale;
                }
                XmlElement lightAttribute = xmlDoc.CreateElement("Light");
                lightAttribute.SetAttribute("color", thingLight.color.ToString());
                lightAttribute.SetAttribute("range", fRange.ToString());
                lightAttribute.SetAttribute("intensity", thingLight.intensity.ToString());
                lightAttribute.SetAttribute("spotAngle", thingLight.spotAngle.ToString());
                lightAttribute.SetAttribute("cullingMask", cullingMask.ToString());
                if (!m_LightEnable)
                    lightAttribute.SetAttribute("disable", "1");

                mandatoryInfoAttribute.AppendChild(lightAttribute);
            }
            else
            {
                XmlElement matListAttribute = xmlDoc.CreateElement("MatList");
                for (int nMat = 0; nMat < m_MaterialList.Count; nMat++)
                {
                    HaloMaterial halo_material = m_MaterialList[nMat];
                    XmlElement matAttribute = xmlDoc.CreateElement("Material_" + nMat);

                    foreach (ShaderPropertyGroup shaderGroup in halo_material.ShaderGroupList)
                    {
                        // The simple form writes each group's base value unless the group is a
                        // BaseGroup or MaskGroup. For groups whose base equals 1 it also writes
                        // "_open_" flags: always for MaskGroup children, and for other children
                        // only when open and of open mode Param. It then writes every child value
                        // except those of MaskGroup children.
                        if (isThingSimple)
                        {
                            if (shaderGroup.Property.BaseProperty.ShaderType != ShaderPropertyType.BaseGroup
                                    && shaderGroup.Property.BaseProperty.ShaderType != ShaderPropertyType.MaskGroup)
                            {
                                matAttribute.SetAttribute(shaderGroup.Property.BaseProperty.ByName, shaderGroup.Property.Value.ToString());
                            }

                            // Equals(1) is true only for a boxed int equal to 1, so a base value
                            // stored as any other type counts as off.
                            if (shaderGroup.Property.Value.Equals(1))
                            {
                                foreach (ShaderPropertyItem shaderProperty in shaderGroup.childs)
                                {
                                    if (shaderProperty.BaseProperty.ShaderType == ShaderPropertyType.MaskGroup)
                                    {
                                        matAttribute.SetAttribute("_open_" + shaderProperty.BaseProperty.ByName, (shaderProperty.IsOpen ? "1" : "0"));
                                    }
                                    else
                                    {
                                        if (shaderProperty.IsOpen && shaderProperty.BaseProperty.ShaderOpen == ShaderPropertyOpen.Param)
                                        {
                                            matAttribute.SetAttribute("_open_" + shaderProperty.BaseProperty.ByName, "1");
                                        }
                                    }
                                    if (shaderProperty.BaseProperty.ShaderType != ShaderPropertyType.MaskGroup)
                                    {
                                        matAttribute.SetAttribute(shaderProperty.BaseProperty.ByName, shaderProperty.Value.ToString());
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The full form writes only open children whose value differs from
                            // their OpenDefaultValue; children with no open default are never
                            // written.
                            if (shaderGroup.Property.Value.Equals(1))
                            {
                                foreach (ShaderPropertyItem shaderProperty in shaderGroup.childs)
                                {
                                    if (shaderProperty.IsOpen)
                                    {
                                        if (shaderProperty.OpenDefaultValue != null)
                                        {
                                            if (!shaderProperty.Value.Equals(shaderProperty.OpenDefaultValue))
                                            {
                                                matAttribute.SetAttribute(shaderProperty.BaseProperty.ByName, shaderProperty.Value.ToString());
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Materials with nothing to write are left out, and MatList is dropped when
                    // empty. The remaining names keep their indices, so LoadFromXml parses the
                    // number from each name rather than counting elements.
                    if (matAttribute.HasAttributes)
                    {
                        matListAttribute.AppendChild(matAttribute);
                    }
                }
                if (matListAttribute.HasChildNodes)
                {
                    mandatoryInfoAttribute.AppendChild(matListAttribute);
                }
            }
        }
        else
        {
            // The reused variable holds the ThingList element: one child element per child thing,
            // in child order, each saved with isThingSimple false.
            XmlElement matListAttribute = xmlDoc.CreateElement("ThingList");
            foreach (ThingObject thing in m_Childs)
            {
                matListAttribute.AppendChild(thing.SaveToXml(xmlDoc, isSaveThing, false, lightSaveScale));
            }

            mandatoryInfoAttribute.AppendChild(matListAttribute);
        }

        return mandatoryInfoAttribute;
    }

    /// <summary>
    /// Reads an element produced by SaveToXml, given the same isThingSimple. Every child node must
    /// be an element, since the foreach casts each one to XmlElement. Transforms are set as local
    /// values, and unknown child elements are ignored. A Light element is read only when this thing
    /// already has a LightProperty, so InitLight must run first.
    /// </summary>
    public void LoadFromXml(XmlElement nodeList, bool isThingSimple = false)
    {
        char[] chArrSeparator = new char[] { ',' };
        foreach (XmlElement infoNode in nodeList)
        {
            if (infoNode.Name == "Location")
            {
                Vector3 position = Vector3.zero;
                position.x = float.Parse(infoNode.GetAttribute("x"));
                position.y = float.Parse(infoNode.GetAttribute("y"));
                position.z = float.Parse(infoNode.GetAttribute("z"));
                this.gameObject.transform.localPosition = position;
            }
            else if (infoNode.Name == "Rotation")
            {
                Vector3 rotation = Vector3.zero;
                rotation.x = float.Parse(infoNode.GetAttribute("x"));
                rotation.y = float.Parse(infoNode.GetAttribute("y"));
                rotation.z = float.Parse(infoNode.GetAttribute("z"));
                this.gameObject.transform.localRotation = Quaternion.Euler(rotation);
            }
            else if (infoNode.Name == "Scale")
            {
                Vector3 scale = new Vector3(1, 1, 1);
                scale.x = float.Parse(infoNode.GetAttribute("x"));
                scale.y = float.Parse(infoNode.GetAttribute("y"));
                scale.z = float.Parse(infoNode.GetAttribute("z"));
                this.gameObject.transform.localScale = scale;
            }
            else if (infoNode.Name == "Property")
            {
                BeamLightManage beamLight = IsBeamLight ? this.gameObject.GetComponent<BeamLightManage>() : null;
                BeamLightGroup beamLightGroup = IsBeamLightGroup ? this.gameObject.GetComponent<BeamLightGroup>() : null;
                // Cleared before the attributes are read, so an element without delo turns the
                // flag off. The hide, hidelo and GT flags have no such reset and can only be
                // switched on here.
                m_DisableEmissLightOn = false;
                foreach (XmlAttribute infoAtt in infoNode.Attributes)
                {
                    if (infoAtt.Name == "layer")
                    {
                        m_Layer = int.Parse(infoNode.GetAttribute("layer"));
                    }
                    else if (infoAtt.Name == "hide")
                    {
                        if (int.Parse(infoAtt.Value) > 0)
                        {
                            m_isHide = true;
                        }
                    }
                    else if (infoAtt.Name == "delo")
                    {
                        if (int.Parse(infoAtt.Value) > 0)
                        {
                            m_DisableEmissLightOn = true;
                        }
                    }
                    else if (infoAtt.Name == "hidelo")
                    {
                        if (int.Parse(infoAtt.Value) > 0)
                        {
                            m_HideLightOn = true;
                        }
                    }
                    else if (infoAtt.Name == "place")
                    {
                        m_PlaceType = GetPlaceTypeWithName(infoAtt.Value);
                    }
                    else if (beamLight != null)
                    {
                        if (infoAtt.Name == "bl_hAngle")
                        {
                            beamLight.LightHandlerAngle = float.Parse(infoAtt.Value);
                        }
                        else if (infoAtt.Name == "bl_tAngle")
                        {
                            float value = float.Parse(infoAtt.Value);
                            // Tuber angles above 45 are shifted down by 360, so a saved 350
                            // becomes -10 while 30 stays 30.
                            beamLight.LightTuberAngle = value > 45 ? value-360 : value;
                        }
                        else if (infoAtt.Name == "bl_flareColor" || infoAtt.Name == "bl_psColor" || infoAtt.Name == "bl_peColor")
                        {
                            // Substring(5, Length - 6) strips the "RGBA(" prefix and the closing
                            // parenthesis. The pieces keep a leading space, which float.Parse
                            // accepts. A value that does not split into exactly four parts is
                            // skipped.
                            string colorValues = infoAtt.Value.Substring(5, infoAtt.Value.Length-6);
                            string[] values = colorValues.Split(chArrSeparator);
                            if (values.Length == 4)
                            {
                                Color color = new Color();
                                color.r = float.Parse(values[0]);
                                color.g = float.Parse(values[1]);
                                color.b = float.Parse(values[2]);
                                color.a = float.Parse(values[3]);

                                if (infoAtt.Name == "bl_flareColor")
                                {
                                    beamLight.LenFareColor = color;
                                }
                                else if (infoAtt.Name == "bl_psColor")
                                {
                                    beamLight.ParticleStartColor = color;
                                }
                                else if (infoAtt.Name == "bl_peColor")
                                {
                                    beamLight.ParticleEndColor = color;
                                }
                            }
                        }
                    }
                    else if (beamLightGroup != null)
                    {
                        if (infoAtt.Name == "bl1_flareColor" || infoAtt.Name == "bl1_psColor" || infoAtt.Name == "bl1_peColor" ||
                            infoAtt.Name == "bl2_flareColor" || infoAtt.Name == "bl2_psColor" || infoAtt.Name == "bl2_peColor")
                        {
                            string colorValues = infoAtt.Value.Substring(5, infoAtt.Value.Length - 6);
                            string[] values = colorValues.Split(chArrSeparator);
                            if (values.Length == 4)
                            {
                                Color color = new Color();
                                color.r = float.Parse(values[0]);
                                color.g = float.Parse(values[1]);
                                color.b = float.Parse(values[2]);
                                color.a = float.Parse(values[3]);
                                // Group colors with alpha above 0.9 are lowered to 60/255, about
                                // 0.235. For example, an alpha of 1.0 loads as 0.235, while 0.5 is
                                // kept.
                                if (color.a > 0.9f)
                                    color.a = 60f/255f;

                                if (infoAtt.Name == "bl1_flareColor")
                                {
                                    beamLightGroup.color1LenFare = color;
                                }
                                else if (infoAtt.Name == "bl1_psColor")
                                {
                                    beamLightGroup.color1ParticleStart = color;
                                }
                                else if (infoAtt.Name == "bl1_peColor")
                                {
                                    beamLightGroup.color1ParticleEnd = color;
                                }
                                else if (infoAtt.Name == "bl2_flareColor")
                                {
                                    beamLightGroup.color2LenFare = color;
                                }
                                else if (infoAtt.Name == "bl2_psColor")
                                {
                                    beamLightGroup.color2ParticleStart = color;
                                }
                                else if (infoAtt.Name == "bl2_peColor")
                                {
                                    beamLightGroup.color2ParticleEnd = color;
                                }
                            }
                        }
                    }
                }

                // The loaded colors take effect only through SetColor: the first color set is
                // passed with true and the second with false.
                if (beamLightGroup != null)
                {
                    beamLightGroup.SetColor(beamLightGroup.color1LenFare, beamLightGroup.color1ParticleStart, beamLightGroup.color1ParticleEnd, true);
                    beamLightGroup.SetColor(beamLightGroup.color2LenFare, beamLightGroup.color2ParticleStart, beamLightGroup.color2ParticleEnd, false);
                }
            }
            else if (infoNode.Name == "GT")
            {
                foreach (XmlAttribute infoAtt in infoNode.Attributes)
                {
                    if (infoAtt.Name == "cate")
                    {
                        m_GrowType = int.Parse(infoAtt.Value);
                    }
                    else if (infoAtt.Name == "group")
                    {
                        if (int.Parse(infoAtt.Value) > 0)
                        {
                            m_GrowIsGroup = true;
                        }
                    }
                    else if (infoAtt.Name == "layer")
                    {
                        m_GrowLayer = int.Parse(infoAtt.Value);
                    }
                    else if (infoAtt.Name == "ani")
                    {
                        m_GrowAniType = int.Parse(infoAtt.Value);
                    }
                    else if (infoAtt.Name == "outani")
                    {
                        m_GrowOutAniType = int.Parse(infoAtt.Value);
                    }
                }
            }
            else if (infoNode.Name == "MatList")
            {
                foreach (XmlElement matNode in infoNode)
                {
                    // material: name = Material_n
                    if (matNode.Name.IndexOf("Material_") == 0)
                    {
                        // "Material_" is nine characters long, so "Material_3" yields index 3.
                        // Indices outside the material list are ignored.
                        int matIndex = int.Parse(matNode.Name.Substring(9));
                        if (matIndex >= 0 && matIndex < m_MaterialList.Count)
                        {
                            foreach (XmlAttribute matAtt in matNode.Attributes)
                            {
                                // In the simple form, a "_open_" prefix (six characters) marks an
                                // open flag: "_open_X" sets X open when its value is positive. In
                                // the full form such names go to the property lookup below.
                                // Attributes that name no known shader property are skipped.
                                if (isThingSimple && matAtt.Name.IndexOf("_open_") == 0)
                                {
                                    string openName = matAtt.Name.Substring(6);
                                    ShaderPropertyBase property = ShaderPropertyTable.GetShaderProperty(openName);
                                    if (property != null)
                                    {
                                        m_MaterialList[matIndex].SetPropertyOpen(openName, (int.Parse(matAtt.Value) > 0));
                                    }
                                }
                                else
                                {
                                    ShaderPropertyBase property = ShaderPropertyTable.GetShaderProperty(matAtt.Name);
                                    if (property != null)
                                    {
                                        if (property.ValueType == ShaderPropertyValueType.Int)
                                        {
                                            m_MaterialList[matIndex].SetProperty(matAtt.Name, int.Parse(matAtt.Value), isThingSimple);
                                        }
                                        else if (property.ValueType == ShaderPropertyValueType.Float)
                                        {
                                            m_MaterialList[matIndex].SetProperty(matAtt.Name, float.Parse(matAtt.Value), isThingSimple);
                                        }
                                        else if (property.ValueType == ShaderPropertyValueType.Color)
                                        {
                                            string colorValues = matAtt.Value.Substring(5, matAtt.Value.Length - 6);
                                            string[] values = colorValues.Split(chArrSeparator);
                                            if (values.Length == 4)
                                            {
                                                Color color = new Color();
                                                color.r = float.Parse(values[0]);
                                                color.g = float.Parse(values[1]);
                                                color.b = float.Parse(values[2]);
                                                color.a = float.Parse(values[3]);

                                                m_MaterialList[matIndex].SetProperty(matAtt.Name, color, isThingSimple);
                                            }
                                        }
                                        else if (property.ValueType == ShaderPropertyValueType.Vector4)
                                        {
                                            // Vector4.ToString text looks like "(1.0, 2.0, 3.0,
                                            // 4.0)", so only the two parentheses are stripped.
                                            string colorValues = matAtt.Value.Substring(1, matAtt.Value.Length - 2);
                                            string[] values = colorValues.Split(chArrSeparator);
                                            if (values.Length == 4)
                                            {
                                                Vector4 vector4 = new Vector4();
                                                vector4.x = float.Parse(values[0]);
                                                vector4.y = float.Parse(values[1]);
                                                vector4.z = float.Parse(values[2]);
                                                vector4.w = float.Parse(values[3]);

                                                m_MaterialList[matIndex].SetProperty(matAtt.Name, vector4, isThingSimple);
                                            }
                                        }
                                    }
                                }
                            }

                            // Only the simple form derives emissive state from the loaded
                            // use_Emiss value. A value of 1 marks both the material and the thing
                            // as emissive; any other value leaves the flags unchanged.
                            if (isThingSimple)
                            {
                                ShaderPropertyItem useEmiss = m_MaterialList[matIndex].GetPropertyItem("use_Emiss");
                                if (useEmiss != null)
                                {
                                    if ((int)useEmiss.Value == 1)
                                    {
                                        m_IsUseEmiss = true;
                                        m_MaterialList[matIndex].useEmiss = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (infoNode.Name == "Light" && IsLight)
            {
                foreach (XmlAttribute infoAtt in infoNode.Attributes)
                {
                    if (infoAtt.Name == "color")
                    {
                        string colorValues = infoAtt.Value.Substring(5, infoAtt.Value.Length - 6);
                        string[] values = colorValues.Split(chArrSeparator);
                        if (values.Length == 4)
                        {
                            Color color = new Color();
                            color.r = float.Parse(values[0]);
                            color.g = float.Parse(values[1]);
                            color.b = float.Parse(values[2]);
                            color.a = float.Parse(values[3]);
                            thingLight.color = color;
                        }
                    }
                    else if (infoAtt.Name == "range")
                    {
                        thingLight.range = float.Parse(infoAtt.Value);
                    }
                    else if (infoAtt.Name == "intensity")
                    {
                        thingLight.intensity = float.Parse(infoAtt.Value);
                    }
                    else if (infoAtt.Name == "spotAngle")
                    {
                        thingLight.spotAngle = float.Parse(infoAtt.Value);
                    }
                    else if (infoAtt.Name == "cullingMask")
                    {
                        // Goes through SetLightCullingMask, so the mask is both stored and applied
                        // with the hall flag.
                        SetLightCullingMask(int.Parse(infoAtt.Value));
                    }
                    else if (infoAtt.Name == "disable")
                    {
                        // disable can only switch the light off; without it m_LightEnable keeps
                        // its current value.
                        if (int.Parse(infoAtt.Value) > 0)
                        {
                            m_LightEnable = false;
                        }
                    }
                }
            }
        }

        // When anything light-dependent was loaded, the current light state is applied once to
        // this thing alone, without recursing into children.
        if (m_IsUseEmiss || m_HideLightOn || IsLight || IsBeamLight || IsBeamLightGroup)
        {
            this.ForceResetWithLight(false);
        }
    }

    /// <summary>
    /// Uses the same group test as SaveToXml. Groups written as groups contribute their children's
    /// ids, and everything else contributes its own id. Each id is added once, in first-seen order,
    /// and empty ids are skipped.
    /// </summary>
    public void GetThingAllIds(List<string> allThingIds, bool isSaveThing)
    {
        bool isGroup = false;
        if (IsNormalGroup || (isSaveThing && IsThingGroup))
        {
            isGroup = true;
        }

        if (!isGroup)
        {
            if (!string.IsNullOrEmpty(ThingId))
            {
                if (!allThingIds.Contains(ThingId))
                {
                    allThingIds.Add(ThingId);
                }
            }
        }
        else
        {
            foreach (ThingObject thing in ChildThings)
            {
                thing.GetThingAllIds(allThingIds, isSaveThing);
            }
        }
    }
    /// <summary>
    /// Counts leaves with a non-empty id. A thing with children contributes only its descendants,
    /// so a thing group over three child things with ids counts 3, not 4.
    /// </summary>
    public int GetThingAllNum()
    {
        int nCount = 0;
        if (ChildThings.Count > 0)
        {
            foreach (ThingObject thing in ChildThings)
            {
                nCount += thing.GetThingAllNum();
            }
        }
        else if (!string.IsNullOrEmpty(m_Id))
        {
            nCount = 1;
        }
        return nCount;
    }

    /// <summary>
    /// The copy is created under the same transform parent and then rebuilt from this thing through
    /// RefactorFromThing, because Instantiate does not copy the unserialized light, materials and
    /// child links. The copy's own ParentThing is not set here.
    /// </summary>
    public ThingObject Clone()
    {
        GameObject clone = GameObject.Instantiate(this.gameObject, this.gameObject.transform.parent);
        ThingObject thingObject = clone.GetComponent<ThingObject>();
        thingObject.RefactorFromThing(this);
        // The copied records still point at the source's list rows; the clone gets rows of its own.
        foreach (SceneObjectRecordUIItem record in clone.GetComponentsInChildren<SceneObjectRecordUIItem>(true))
        {
            record.objectListItem = null;
        }
        return thingObject;
    }
    /// <summary>
    /// Thing copies rebuild their material list and copy the source's shader groups. Light copies
    /// rebuild their LightProperty and reapply the copied culling mask. Group copies relink each
    /// child to this copy and recurse, pairing children by transform index. Children without a
    /// ThingObject are skipped, a child-count mismatch only logs a warning, and Origin and Area
    /// things are left as copied.
    /// </summary>
    private void RefactorFromThing(ThingObject cloneThing)
    {
        if (ObjectType == ThingObjectType.Thing)
        {
            InitMaterialBase();
            CloneMaterialFromThing(cloneThing);
        }
        else if (ObjectType == ThingObjectType.Light)
        {
            InitLight();
            SetLightCullingMask(cullingMask);
        }
        else if (ObjectType == ThingObjectType.Group)
        {
            if (this.gameObject.transform.childCount == cloneThing.gameObject.transform.childCount)
            {
                for (int i = 0; i < this.gameObject.transform.childCount; i++)
                {
                    ThingObject thingChild = this.gameObject.transform.GetChild(i).GetComponent<ThingObject>();
                    ThingObject thingCloneChild = cloneThing.gameObject.transform.GetChild(i).GetComponent<ThingObject>();
                    if (thingChild)
                    {
                        thingChild.ParentThing = this;
                        thingChild.RefactorFromThing(thingCloneChild);
                    }
                }
            }
            else
            {
                HBLog.Warning("Warning: child is inconsistent with clone thing.", null);
            }
        }
    }

    /// <summary>
    /// Exact, case-sensitive match on the enum names that SaveToXml writes; anything else,
    /// including null, falls back to Hall.
    /// </summary>
    public static ThingObjectPlaceType GetPlaceTypeWithName(string name)
    {
        if (name == "Wall")
        {
            return ThingObjectPlaceType.Wall;
        }
        if (name == "Ceiling")
        {
            return ThingObjectPlaceType.Ceiling;
        }
        if (name == "Floor")
        {
            return ThingObjectPlaceType.Floor;
        }
        return ThingObjectPlaceType.Hall;
    }

    /// <summary>
    /// Logs one line per thing in the subtree, prefixed by one dash per level, so level 2 gives
    /// "--/ ".
    /// </summary>
    public void DebugInfo(int level = 0)
    {
        string strTab = string.Empty;
        for (int i = 0; i < level; i++)
        {
            strTab += "-";
        }
        strTab += "/ ";
        HBLog.Debug(strTab + ThingId + " - " + Name + " - " + ObjectType + " | " + isInHall + " - " + m_Layer, null);

        level++;
        foreach (ThingObject thing in ChildThings)
        {
            thing.DebugInfo(level);
        }
    }

    /// <summary>
    /// Draws a green wireframe box from GetBoxCenter and Size when the static showBox flag is on
    /// and every size component exceeds 0.1. The lines follow the world axes, and the line material
    /// is created once and shared by all things.
    /// </summary>
    private void OnRenderObject()
    {
        if (showBox)
        {
            if (Size.x > 0.1f && Size.y > 0.1f && Size.z > 0.1f)
            {
                if (box_mat == null)
                {
                    Shader shader = Shader.Find("Hidden/Internal-Colored");
                    box_mat = new Material(shader);
                    box_mat.hideFlags = HideFlags.HideAndDontSave;
                    box_mat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                    box_mat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                    box_mat.SetInt("_Cull", (int)UnityEngine.Rendering.CullMode.Off);
                    box_mat.SetInt("_ZWrite", 0);
                }

                box_mat.SetPass(0);
                GL.PushMatrix();
                // GL.LINES takes vertices in pairs. The first eight pairs outline the faces at
                // v0.z and v1.z, and the last four join them, twelve edges in all.
                GL.Begin(GL.LINES);
                GL.Color(Color.green);
                Vector3 center = GetBoxCenter();
                Vector3 halfSize = Size * 0.5f;
                Vector3 v0 = center - halfSize;
                Vector3 v1 = center + halfSize;
                GL.Vertex3(v0.x, v0.y, v0.z);
                GL.Vertex3(v0.x, v1.y, v0.z);
                GL.Vertex3(v0.x, v1.y, v0.z);
                GL.Vertex3(v1.x, v1.y, v0.z);
                GL.Vertex3(v1.x, v1.y, v0.z);
                GL.Vertex3(v1.x, v0.y, v0.z);
                GL.Vertex3(v1.x, v0.y, v0.z);
                GL.Vertex3(v0.x, v0.y, v0.z);

                GL.Vertex3(v0.x, v0.y, v1.z);
                GL.Vertex3(v0.x, v1.y, v1.z);
                GL.Vertex3(v0.x, v1.y, v1.z);
                GL.Vertex3(v1.x, v1.y, v1.z);
                GL.Vertex3(v1.x, v1.y, v1.z);
                GL.Vertex3(v1.x, v0.y, v1.z);
                GL.Vertex3(v1.x, v0.y, v1.z);
                GL.Vertex3(v0.x, v0.y, v1.z);

                GL.Vertex3(v0.x, v0.y, v0.z);
                GL.Vertex3(v0.x, v0.y, v1.z);
                GL.Vertex3(v0.x, v1.y, v0.z);
                GL.Vertex3(v0.x, v1.y, v1.z);
                GL.Vertex3(v1.x, v0.y, v0.z);
                GL.Vertex3(v1.x, v0.y, v1.z);
                GL.Vertex3(v1.x, v1.y, v0.z);
                GL.Vertex3(v1.x, v1.y, v1.z);
                GL.End();
                GL.PopMatrix();
            }
        }
    }
    /// <summary>
    /// Shared by all instances; HideAndDontSave keeps it out of the scene hierarchy and out of
    /// saved data.
    /// </summary>
    static Material box_mat = null;
    static bool showBox = false;
    /// <summary>
    /// Global light-off state read by ForceResetWithLight and by the DisableEmissLightOn and
    /// HideLightOn setters. Changing it alone updates no object until those run.
    /// </summary>
    public static bool isLightOff = false;
}
