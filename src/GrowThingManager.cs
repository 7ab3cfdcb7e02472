/*
 * Collects scene objects whose names encode a growth animation into areas, so they can later be
 * animated, shown or hidden as groups. GetThingTypeByName turns a dash-separated name into a thing
 * type, group flag, layer and in and out animations. Callers then pick the current area with
 * SetWeddingArea or SetTableCloneArea and register objects with AddGrowThing, which always targets
 * that current area. Generic areas are keyed by area type and index, while the main and guest
 * tables each keep a list whose first entry is the original table and whose later entries are
 * clones.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One registered object, or the direct children of a group object, together with its animation
/// types and a layer clamped to 0..9.
/// </summary>
public class GrowThing
{
    GameObject m_baseObject;
    GrowAniType m_aniType;
    GrowAniType m_outAniType;
    bool m_isGroup;
    List<GameObject> m_objList = new List<GameObject>();
    int m_layer;

    public GrowThing(GrowAniType aniType, GrowAniType outAniType, int layer)
    {
        m_aniType = aniType;
        m_outAniType = outAniType;
        // For example, 12 becomes 9 and -3 becomes 0.
        m_layer = layer > 9 ? 9 : (layer < 0 ? 0 : layer);
    }

    public GrowAniType AnimateType
    {
        get { return m_aniType; }
    }

    public GrowAniType OutAnimateType
    {
        get { return m_outAniType; }
    }

    public bool IsGroup
    {
        get { return m_isGroup; }
    }

    public int Layer
    {
        get { return m_layer; }
    }

    public GameObject BaseObject
    {
        get { return m_baseObject; }
    }

    public List<GameObject> ObjectList
    {
        get { return m_objList; }
    }

    /// <summary>
    /// A group with two or more children contributes each direct child. A group with one child or
    /// none contributes the object itself while still reporting IsGroup. Calling again replaces
    /// BaseObject and IsGroup but keeps appending to ObjectList.
    /// </summary>
    public void AddGrowObject(GameObject thingObject, bool isGroup)
    {
        m_baseObject = thingObject;
        m_isGroup = isGroup;

        if(isGroup && thingObject.transform.childCount > 1)
        {
            for (int i = 0; i < thingObject.transform.childCount; ++i)
            {
                GameObject obj = thingObject.transform.GetChild(i).gameObject;
                m_objList.Add(obj);
            }
        }
        else
        {
            m_objList.Add(thingObject);
        }
    }

    public void DebugInfo()
    {
        HBLog.Debug(" -- name: " + m_baseObject.name + " layer: " + m_layer +
            " ani: " + m_aniType + " out ani: " + m_outAniType +
            " num: " + m_objList.Count);
    }
}

/// <summary>
/// Holds the things registered in one area, grouped in lists by thing type, plus the root object
/// that SetAllAreaShow toggles.
/// </summary>
public class GrowThingArea
{
    WeddingAreaType m_AreaType = WeddingAreaType.None;
    int m_AreaIdx = 0;
    public GameObject rootObject;
    Dictionary<GrowThingType, List<GrowThing>> m_GrowThings = new Dictionary<GrowThingType, List<GrowThing>>();

    public GrowThingArea(WeddingAreaType areaType, int areaIdx = 0)
    {
        m_AreaType = areaType;
        m_AreaIdx = areaIdx;
    }

    public WeddingAreaType AreaType
    {
        get { return m_AreaType; }
        set { m_AreaType = value; }
    }

    public int AreaIdx
    {
        get { return m_AreaIdx; }
    }

    /// <summary>
    /// Drops all things but keeps the type, index and rootObject.
    /// </summary>
    public void Clear()
    {
        m_GrowThings.Clear();
    }

    /// <summary>
    /// Counts the thing types that have a list, not the things: three props and one desk give 2.
    /// </summary>
    public int GetGrowThingCount()
    {
        return m_GrowThings.Count;
    }

    /// <summary>
    /// Without bAutoCreate, a missing type yields a new empty list that is not stored, so adding to
    /// it leaves the area unchanged. With bAutoCreate, the new list is stored under the type first.
    /// </summary>
    public List<GrowThing> GetGrowThingList(GrowThingType thingType, bool bAutoCreate = false)
    {
        List<GrowThing> thingList = null;
        if (!m_GrowThings.TryGetValue(thingType, out thingList) && bAutoCreate)
        {
            thingList = new List<GrowThing>();
            m_GrowThings.Add(thingType, thingList);
        }

        if (thingList == null) thingList = new List<GrowThing>();
        return thingList;
    }

    /// <summary>
    /// Each call creates a new GrowThing, so the same object added twice appears twice.
    /// </summary>
    public void AddGrowThing(GameObject thingObject, GrowThingType thingType,
        bool isGroup, int layer,
        GrowAniType aniType = GrowAniType.None, GrowAniType outAniType = GrowAniType.None)
    {
        List<GrowThing> thingList = GetGrowThingList(thingType, true);
        GrowThing growThing = new GrowThing(aniType, outAniType, layer);
        growThing.AddGrowObject(thingObject, isGroup);

        thingList.Add(growThing);
    }

    public void DebugInfo()
    {
        foreach (KeyValuePair<GrowThingType, List<GrowThing>> valuePair in m_GrowThings)
        {
            HBLog.Debug(" ==== " + AreaType + " " + valuePair.Key);
            List<GrowThing> thingList = valuePair.Value;
            foreach(GrowThing thing in thingList)
            {
                thing.DebugInfo();
            }
        }
    }
}

/// <summary>
/// Lazily created singleton. The constructor seeds entry 0 of both table lists, which
/// SetWeddingArea relies on.
/// </summary>
public class GrowThingManager
{
    static GrowThingManager _instance = null;
    public static GrowThingManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GrowThingManager();
            }
            return _instance;
        }
    }

    public GrowThingManager()
    {
        GrowThingArea mainTableArea = new GrowThingArea(WeddingAreaType.MainTable, 0);
        m_GrowMainTableList.Add(mainTableArea);
        GrowThingArea guestTableArea = new GrowThingArea(WeddingAreaType.GuestTable, 0);
        m_GrowGuestTableList.Add(guestTableArea);
    }

    bool m_EnableGrow = false;
    public bool EnableGrow
    {
        get { return m_EnableGrow; }
        set { m_EnableGrow = value; }
    }

    /// <summary>
    /// Becomes true on the first accepted AddGrowThing and false again only in ClearAll.
    /// </summary>
    bool m_HasGrowThing = false;
    public bool HasGrowThing
    {
        get { return (m_EnableGrow && m_HasGrowThing); }
    }

    List<GrowThingArea> m_GrowAreaList = new List<GrowThingArea>();
    List<GrowThingArea> m_GrowMainTableList = new List<GrowThingArea>();
    List<GrowThingArea> m_GrowGuestTableList = new List<GrowThingArea>();
    GrowThingArea m_CurrentArea = null;

    /// <summary>
    /// Set only by SetCloneTableDone and reset by ClearAll; this class does not act on them itself.
    /// </summary>
    bool m_IsCloneMainTableDone = false;
    bool m_IsCloneGuestTableDone = false;

    public bool IsCloneTableDone(bool isMain)
    {
        return isMain ? m_IsCloneMainTableDone : m_IsCloneGuestTableDone;
    }

    public void SetCloneTableDone(bool isMain)
    {
        if (isMain)
        {
            m_IsCloneMainTableDone = true;
        }
        else
        {
            m_IsCloneGuestTableDone = true;
        }
    }

    /// <summary>
    /// Generic areas stay in their list, emptied, with their roots. The table lists keep only entry
    /// 0, emptied, so all clones are dropped. EnableGrow is left as it is.
    /// </summary>
    public void ClearAll()
    {
        m_HasGrowThing = false;
        m_IsCloneMainTableDone = false;
        m_IsCloneGuestTableDone = false;

        foreach (GrowThingArea area in m_GrowAreaList)
        {
            area.Clear();
        }

        foreach (GrowThingArea area in m_GrowMainTableList)
        {
            area.Clear();
        }
        foreach (GrowThingArea area in m_GrowGuestTableList)
        {
            area.Clear();
        }

        if (m_GrowMainTableList.Count > 1)
        {
            m_GrowMainTableList.RemoveRange(1, m_GrowMainTableList.Count - 1);
        }
        if (m_GrowGuestTableList.Count > 1)
        {
            m_GrowGuestTableList.RemoveRange(1, m_GrowGuestTableList.Count - 1);
        }
    }

    /// <summary>
    /// Linear find-or-create by type and index. Table types get no special handling here;
    /// SetWeddingArea routes them to the table lists instead, so asking this method for MainTable
    /// would create a separate generic area.
    /// </summary>
    public GrowThingArea GetThingArea(WeddingAreaType areaType, int areaIdx = 0)
    {
        GrowThingArea thingArea = null;
        foreach (GrowThingArea area in m_GrowAreaList)
        {
            if (area.AreaType == areaType && area.AreaIdx == areaIdx)
            {
                thingArea = area;
                break;
            }
        }

        if (thingArea == null)
        {
            thingArea = new GrowThingArea(areaType, areaIdx);
            m_GrowAreaList.Add(thingArea);
        }

        return thingArea;
    }

    /// <summary>
    /// 全部区域：普通区域在前，主桌、来宾桌及其克隆在后
    /// </summary>
    public List<GrowThingArea> GetAllAreaList()
    {
        List<GrowThingArea> list = new List<GrowThingArea>(m_GrowAreaList);
        list.AddRange(m_GrowMainTableList);
        list.AddRange(m_GrowGuestTableList);
        return list;
    }

    public List<GrowThingArea> GetTableList(bool isMain)
    {
        return isMain ? m_GrowMainTableList : m_GrowGuestTableList;
    }

    /// <summary>
    /// For main and guest tables, areaIdx is ignored and entry 0 is always used; other types go
    /// through GetThingArea. In every case the area becomes current and its rootObject is replaced.
    /// </summary>
    public GrowThingArea SetWeddingArea(WeddingAreaType areaType, int areaIdx, GameObject areaRoot)
    {
        if(areaType == WeddingAreaType.MainTable || areaType == WeddingAreaType.GuestTable)
        {
            m_CurrentArea = areaType == WeddingAreaType.MainTable ? m_GrowMainTableList[0] : m_GrowGuestTableList[0];
        }
        else
        {
            m_CurrentArea = GetThingArea(areaType, areaIdx);
        }
        m_CurrentArea.rootObject = areaRoot;

        return m_CurrentArea;
    }

    /// <summary>
    /// Every call appends a new clone area with index 0, so two calls for the main table leave
    /// three entries in its list.
    /// </summary>
    public GrowThingArea SetTableCloneArea(bool isMain, GameObject areaRoot)
    {
        GrowThingArea thingArea = new GrowThingArea(isMain ? WeddingAreaType.MainTableClone : WeddingAreaType.GuestTableClone, 0);
        if (isMain)
        {
            m_GrowMainTableList.Add(thingArea);
        }
        else
        {
            m_GrowGuestTableList.Add(thingArea);
        }

        m_CurrentArea = thingArea;
        m_CurrentArea.rootObject = areaRoot;

        return m_CurrentArea;
    }

    public void AddGrowThing(GameObject thingObject, GrowThingType thingType, bool isGroup, int layer,
        GrowAniType aniType, GrowAniType outAniType, bool hideAtStart = false)
    {
        // Requests are dropped silently when growth is off or no area has been selected.
        if (!EnableGrow || m_CurrentArea == null)
            return;

        m_HasGrowThing = true;
        m_CurrentArea.AddGrowThing(thingObject, thingType, isGroup, layer, aniType, outAniType);

        // The object is hidden only after it is registered, so it is still tracked.
        if(hideAtStart)
        {
            thingObject.SetActive(false);
        }
    }

    /// <summary>
    /// Both methods do nothing unless a grow hall or a grow thing exists. The defaults touch only
    /// areas with no grow things, so HideAllArea() hides those, while areas holding things keep
    /// their state.
    /// </summary>
    public void HideAllArea(bool bForHasGrow = false, bool bForNoGrow = true)
    {
        if (GrowHallManager.Instance.HasGrowHall || HasGrowThing)
        {
            SetAllAreaShow(bForHasGrow, bForNoGrow, false);
        }
    }

    public void ShowAllArea(bool bForHasGrow = false, bool bForNoGrow = true)
    {
        if (GrowHallManager.Instance.HasGrowHall || HasGrowThing)
        {
            SetAllAreaShow(bForHasGrow, bForNoGrow, true);
        }
    }

    /// <summary>
    /// The same rule runs over generic, main table and guest table areas. An area with grow things
    /// is switched only if bForHasGrow is set, an empty area only if bForNoGrow is set, and an area
    /// without a live rootObject is skipped.
    /// </summary>
    void SetAllAreaShow(bool bForHasGrow, bool bForNoGrow, bool isShow)
    {
        foreach(GrowThingArea area in m_GrowAreaList)
        {
            if (area.rootObject)
            {
                if (area.GetGrowThingCount() > 0)
                {
                    if (bForHasGrow)
                    {
                        area.rootObject.SetActive(isShow);
                    }
                }
                else
                {
                    if (bForNoGrow)
                    {
                        area.rootObject.SetActive(isShow);
                    }
                }
            }
        }

        foreach (GrowThingArea area in m_GrowMainTableList)
        {
            if (area.rootObject)
            {
                if (area.GetGrowThingCount() > 0)
                {
                    if (bForHasGrow)
                    {
                        area.rootObject.SetActive(isShow);
                    }
                }
                else
                {
                    if (bForNoGrow)
                    {
                        area.rootObject.SetActive(isShow);
                    }
                }
            }
        }

        foreach (GrowThingArea area in m_GrowGuestTableList)
        {
            if (area.rootObject)
            {
                if (area.GetGrowThingCount() > 0)
                {
                    if (bForHasGrow)
                    {
                        area.rootObject.SetActive(isShow);
                    }
                }
                else
                {
                    if (bForNoGrow)
                    {
                        area.rootObject.SetActive(isShow);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Token 0 is ignored and token 1 names the type. Then come an optional "group" token, a layer,
    /// the in animation and the out animation, all matched case-sensitively. For example,
    /// "x-prop-group-2-mu-md" gives Prop, group, layer 2, MoveUp in and MoveDown out, while
    /// "x-desk-1-z" gives Desk, layer 1 and Zoom in.
    /// </summary>
    public GrowThingType GetThingTypeByName(string thingName, out bool isGroup, out int layer,
        out GrowAniType aniType, out GrowAniType outAniType)
    {
        GrowThingType type = GrowThingType.None;
        isGroup = false;
        layer = 0;
        aniType = GrowAniType.None;
        outAniType = GrowAniType.None;

        string[] tempTypes = thingName.Split('-');
        // A name with no dash gives only the defaults, including type None.
        if (tempTypes.Length > 1)
        {
            if (tempTypes[1] == "base")
            {
                type = GrowThingType.Base;
            }
            else if (tempTypes[1] == "truss")
            {
                type = GrowThingType.Truss;
            }
            else if (tempTypes[1] == "plate")
            {
                type = GrowThingType.Plate;
            }
            else if (tempTypes[1] == "desk")
            {
                type = GrowThingType.Desk;
            }
            else if (tempTypes[1] == "prop")
            {
                type = GrowThingType.Prop;
            }
            else if (tempTypes[1] == "sprop")
            {
                type = GrowThingType.SmallProp;
            }
        }

        // With fewer than three tokens, no layer or animation is read, since index 3 is past the
        // end.
        int aniIdx = 3;
        if (tempTypes.Length > 2)
        {
            int groupIdx = 2;
            if (tempTypes[2] == "group")
            {
                isGroup = true;
                ++groupIdx;
            }
            if (tempTypes.Length > groupIdx)
            {
                // A layer token that is not a number leaves layer 0, because TryParse writes 0 on
                // failure; the token is still used up as the layer slot.
                int.TryParse(tempTypes[groupIdx], out layer);
            }
            aniIdx = groupIdx + 1;
        }
        // An unknown animation token keeps None but still advances the index, so the next token is
        // read as the out animation.
        if (tempTypes.Length > aniIdx)
        {
            if (tempTypes[aniIdx] == "mu")
            {
                aniType = GrowAniType.MoveUp;
            }
            else if (tempTypes[aniIdx] == "md")
            {
                aniType = GrowAniType.MoveDown;
            }
            else if (tempTypes[aniIdx] == "mf")
            {
                aniType = GrowAniType.MoveFront;
            }
            else if (tempTypes[aniIdx] == "mb")
            {
                aniType = GrowAniType.MoveBack;
            }
            else if (tempTypes[aniIdx] == "z")
            {
                aniType = GrowAniType.Zoom;
            }
            else if (tempTypes[aniIdx] == "zy")
            {
                aniType = GrowAniType.ZoomY;
            }
            else if (tempTypes[aniIdx] == "collect")
            {
                aniType = GrowAniType.Collect;
            }
            ++aniIdx;
        }
        if (tempTypes.Length > aniIdx)
        {
            if (tempTypes[aniIdx] == "mu")
            {
                outAniType = GrowAniType.MoveUp;
            }
            else if (tempTypes[aniIdx] == "md")
            {
                outAniType = GrowAniType.MoveDown;
            }
            else if (tempTypes[aniIdx] == "mf")
            {
                outAniType = GrowAniType.MoveFront;
            }
            else if (tempTypes[aniIdx] == "mb")
            {
                outAniType = GrowAniType.MoveBack;
            }
            else if (tempTypes[aniIdx] == "z")
            {
                outAniType = GrowAniType.Zoom;
            }
            else if (tempTypes[aniIdx] == "zy")
            {
                outAniType = GrowAniType.ZoomY;
            }
            else if (tempTypes[aniIdx] == "collect")
            {
                outAniType = GrowAniType.Collect;
            }
            ++aniIdx;
        }

        return type;
    }

    /// <summary>
    /// false logs the generic areas and the two original tables; true logs only the clones, from
    /// index 1 on.
    /// </summary>
    public void DebugInfo(bool forCloneTable = false)
    {
        if (!forCloneTable)
        {
            foreach (GrowThingArea area in m_GrowAreaList)
            {
                area.DebugInfo();
            }

            m_GrowMainTableList[0].DebugInfo();
            m_GrowGuestTableList[0].DebugInfo();
        }
        else
        {
            for (int ii = 1; ii < m_GrowMainTableList.Count; ++ii)
            {
                m_GrowMainTableList[ii].DebugInfo();
            }
            for (int ii = 1; ii < m_GrowGuestTableList.Count; ++ii)
            {
                m_GrowGuestTableList[ii].DebugInfo();
            }
        }
    }
}
