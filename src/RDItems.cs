/*
 * Plain data holders for requested items: an abstract base carries the shared fields (id, name,
 * file paths, category, favourite flag, download state and progress), and each subclass
 * constructor sets the type tag. Hall and case items also hold id-keyed dictionaries of
 * RDThingAsset, read through lookup methods that return null on a miss.
 */
using System.Collections.Generic;

/// <summary>
/// The constructor is protected, so only subclasses create instances, and each one sets type in its
/// own constructor.
/// </summary>
public abstract class RequestDataItem {
    public RDThingType type;

    public string id;

    public string name;

    public string cover;

    public string asset_file;

    public string xml_file;

    public int category_id;

    public bool is_favorite;

    public RDThingState downstate;

    public float downprogress;

    protected RequestDataItem() {}
}

/// <summary>
/// 婚礼物品
/// </summary>
public class RDThingAsset {
    public RDThingType type;

    public string name;

    public string asset_file;

    public string xml_file;

    public string raw_id;

    public string raw_name;

    public int category_id;

    public bool tex_tiling;

    public float tex_width;

    public float tex_height;

    /// <summary>
    /// Only group or simple can be chosen here; unlike RDThingItem there is no raw case.
    /// </summary>
    public RDThingAsset(bool isGroup) {
        if (isGroup) {
            type = RDThingType.ThingGroup;
        }
        else {
            type = RDThingType.ThingSimple;
        }
    }
}

public class RDThingItem : RequestDataItem {
    public string raw_id;
    public string raw_name;

    public Dictionary<string, RDThingAsset> assetList;

    /// <summary>
    /// isGroup is checked first, so (isRaw: true, isGroup: true) yields ThingGroup. assetList is
    /// created only for groups and stays null for raw and simple items.
    /// </summary>
    public RDThingItem(bool isRaw, bool isGroup) {
        if (isGroup) {
            type = RDThingType.ThingGroup;
            assetList = new Dictionary<string, RDThingAsset>();
        }
        else if (isRaw) {
            type = RDThingType.ThingRaw;
        }
        else {
            type = RDThingType.ThingSimple;
        }
    }
}

/// <summary>
/// 婚礼庄园
/// </summary>
public class RDHallItem : RequestDataItem {
    public string asset_file_lm;

    public bool is_layout_hall;

    public string layout_hall_id;

    public bool is_layout;

    public string painting_file;

    public string app_house_image;


    /// <summary>
    /// 手机端Xml
    /// </summary>
    public string app_xml;

    public string house_styles;

    public string hotel_name;

    public string description;

    /// <summary>
    /// The three dictionaries are created with the object, so the lookup methods below do not meet
    /// a null dictionary unless a field is reassigned.
    /// </summary>
    public Dictionary<string, RDThingAsset> thingList = new Dictionary<string, RDThingAsset>();
    public Dictionary<string, RDThingAsset> texList = new Dictionary<string, RDThingAsset>();
    public Dictionary<string, RDThingAsset> matList = new Dictionary<string, RDThingAsset>();

    public RDHallItem(bool isLayout = false) {
        type = RDThingType.WeddingHall;
        is_layout = isLayout;
    }

    /// <summary>
    /// TryGetValue leaves result null when the id is absent, so a miss returns null rather than
    /// throwing. A null id still throws ArgumentNullException from Dictionary.
    /// </summary>
    public RDThingAsset GetThingItem(string thingId) {
        RDThingAsset result = null;
        thingList.TryGetValue(thingId, out result);
        return result;
    }

    public RDThingAsset GetTextureItem(string texId) {
        RDThingAsset result = null;
        texList.TryGetValue(texId, out result);
        return result;
    }

    public RDThingAsset GetMaterialItem(string matId) {
        RDThingAsset result = null;
        matList.TryGetValue(matId, out result);
        return result;
    }
}

/// <summary>
/// 婚礼案例
/// </summary>
public class RDCaseItem : RequestDataItem {
    /// <summary>
    /// Ownership is set by the constructor and exposed read-only through isOwn. After construction
    /// it can only be changed by SetOwn, which sets it to true; nothing here sets it back to false.
    /// </summary>
    private bool m_IsOwn;

    public string description;

    public RDHallItem hallItem;

    public string musicPath = string.Empty;

    public int caseType;

    public Dictionary<string, RDThingAsset> thingList = new Dictionary<string, RDThingAsset>();

    public RDCaseItem(bool isOwn = false) {
        type = RDThingType.WeddingCase;
        m_IsOwn = isOwn;
    }

    public bool isOwn {
        get { return m_IsOwn; }
    }

    public RDThingAsset GetThingItem(string thingId) {
        RDThingAsset result = null;
        thingList.TryGetValue(thingId, out result);
        return result;
    }

    public void SetOwn() {
        m_IsOwn = true;
    }
}

/// <summary>
/// 通用资源，比如贴纸、背景等
/// </summary>
public class RDCommonItem : RequestDataItem {
    public RDCommonItem() {
        type = RDThingType.Common;
    }
}

public class RDHouseThingItem : RequestDataItem {
    public RDHouseThingItem() {
        type = RDThingType.HouseThing;
    }
}

/// <summary>
/// 贴图
/// </summary>
public class RDTextureItem : RequestDataItem {
    public bool is_tiling;

    /// <summary>
    /// width and height default to 1 when no size is assigned.
    /// </summary>
    public float width = 1f;

    public float height = 1f;

    public RDTextureItem() {
        type = RDThingType.Texture;
    }
}

/// <summary>
/// 材质
/// </summary>
public class RDMaterialItem : RequestDataItem {
    public RDMaterialItem() {
        type = RDThingType.Material;
    }
}
