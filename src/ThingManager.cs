/*
 * Creates, loads, groups, saves and unloads scene things built on ThingObject components, and
 * caches Unity AssetBundles by local file path in static dictionaries. Loading starts at LoadThing
 * or LoadThingFromAsset, which pick LoadThingSimple or LoadThingGroup by item type. These read a
 * local XML description and recurse through LoadThingFromXml, while LoadThingGameObject
 * instantiates the first asset of a cached bundle. Group edits rewire ParentThing links and
 * announce each change through one static multicast event that handlers join with
 * RegisterThingEvent. Saving writes XML with a Version node and a ThingList node, then posts it
 * through a coroutine, and bundles stay loaded until one of the unload methods runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class ThingManager : MonoBehaviour {
	/// <summary>
	/// Handlers receive the affected thing, the parent it belongs to after the change, and the kind
	/// of change.
	/// </summary>
	public delegate void ThingEventHandler(ThingObject to, ThingObject parent, ThingEventType type);
	/// <summary>
	/// Shared by the whole class rather than per instance; it is null while no handler is
	/// registered, which DoThingEvent checks before invoking.
	/// </summary>
	private static event ThingEventHandler m_ThingEvent;

	/// <summary>
	/// The name only labels the debug log line. Registering the same handler twice makes it run
	/// twice per event, because multicast delegates keep duplicates.
	/// </summary>
	public static void RegisterThingEvent(ThingEventHandler handler, string name) {
		m_ThingEvent += handler;
		HBLog.Debug("[+] Thing Event: " + name, null);
	}
	
	/// <summary>
	/// Removes one registration of the handler; removing a handler that was never added leaves the
	/// event unchanged.
	/// </summary>
	public static void UnregisterThingEvent(ThingEventHandler handler, string name) {
		m_ThingEvent -= handler;
		HBLog.Debug("[-] Thing Event: " + name, null);
	}
	
	/// <summary>
	/// For Create events with doInit true, first syncs the thing's in-hall state with its area and
	/// restores its layer, then notifies handlers. UnpickThingGroup passes doInit false to skip
	/// that area setup.
	/// </summary>
	public static void DoThingEvent(ThingObject to, ThingObject parent, ThingEventType type, bool doInit = true) {
		if (type == ThingEventType.Create && doInit) {
            WeddingArea area = WeddingAreaCase.GetThingArea(to);
			bool isIn = area.IsInHall();
			to.SetInHall(isIn, true);
			to.RestoreLayer(-1, true);
		}

        // The profiler sample wraps only the handler invocation and is skipped entirely when
        // nobody is subscribed.
        if (m_ThingEvent != null) {
            HBProfileManager.Instance.BeginSample("ThingManager::DoThingEvent - " + type);
            m_ThingEvent(to, parent, type);
            HBProfileManager.Instance.EndSample ();
        }
    }
	
    /// <summary>
    /// Raw-thing bundles keyed by local file path, so each file is opened once with
    /// AssetBundle.LoadFromFile; emptied only by UnloadAssetBundles.
    /// </summary>
    private static Dictionary<string, AssetBundle> m_LoadedAssetBundles =
        new Dictionary<string, AssetBundle>();
    /// <summary>
    /// Shared common bundles filled by LoadHaloCommon, keyed by local path and released by
    /// UnloadCommonAssetBundles.
    /// </summary>
    private static Dictionary<string, AssetBundle> m_LoadedCommonAssetBundles =
        new Dictionary<string, AssetBundle>();
    /// <summary>
    /// Points at the common bundle whose item name is decomat; set in LoadHaloCommon, cleared in
    /// UnloadCommonAssetBundles, read through BaseDecoMatAseetBundle.
    /// </summary>
    private static AssetBundle m_LoadedBaseDecoMatAssetBundle = null;

    /// <summary>
    /// Scene bundles shared by LoadHouseThingGameObject and LoadHouseThingImage, so a prefab and an
    /// image from the same bundle file reuse one loaded bundle.
    /// </summary>
    private static Dictionary<string, AssetBundle> m_LoadedHouseAssetBundles =
    new Dictionary<string, AssetBundle>();
    /// <summary>
    /// Message from the last failed MakeThingGroup; it is not cleared on success, so it is
    /// meaningful only right after a null result.
    /// </summary>
    private static string m_ErrorInfo = string.Empty;

    public static string GetLastError() {
        return m_ErrorInfo;
    }

    /// <summary>
    /// Builds an empty Group thing, a fresh GameObject on layer 16 carrying a ThingObject. A null
    /// or empty name becomes Group. The result is neither parented nor announced; callers do both.
    /// </summary>
    public static ThingObject CreateEmpty(String name, String thingId = "", int category_id = 0)
    {
        if(string.IsNullOrEmpty(name)) {
            name = "Group";
        }
        GameObject go = new GameObject(name);
        go.layer = 16;
        ThingObject to = go.AddComponent<ThingObject>();
        to.InitThing(name, thingId, ThingObjectType.Group, string.Empty, string.Empty, category_id);
        return to;
    }

    /// <summary>
    /// Instantiates the point or spot light prefab from Resources; for any other LightType no
    /// object is made and null is returned.
    /// </summary>
    public static ThingObject CreateLight(string name, LightType type) {
        ThingObject to = null;
        GameObject go = null;
        if (type == LightType.Point) {
            go = UnityEngine.Object.Instantiate(
                Resources.Load<GameObject>("Prefabs/ThingPointLight"));
        }
        else if (type == LightType.Spot) {
            go = UnityEngine.Object.Instantiate(
                Resources.Load<GameObject>("Prefabs/ThingSpotLight"));
        }

        if (go != null) {
            // In game mode the icon child is hidden and the sphere collider disabled, so the light
            // shows no icon and takes no collider hits.
            if (MyGlobal.gameMode == MyGlobal.GameMode.Game) {
                Transform t = go.transform.Find("LightIcon");
                if (t != null) {
                    t.gameObject.SetActive(false);
                }
                SphereCollider sc = go.GetComponent<SphereCollider>();
                if (sc != null) {
                    sc.enabled = false;
                }
            }
            go.layer = 16;
            go.tag = "Light";
            // An empty name falls back to the light type, for example PointLight for
            // LightType.Point.
            if(string.IsNullOrEmpty(name)) {
                name = (type == LightType.Point) ? "PointLight" : "SpotLight";
            }
            to = go.AddComponent<ThingObject>();
            to.InitThing(name, string.Empty, ThingObjectType.Light, null, string.Empty, 0);
            to.LightEnable = true;
        }
        return to;
    }
    
    /// <summary>
    /// 加载物件
    /// </summary>
    public static ThingObject LoadThing(RDThingItem item, ThingObject parent,
        bool bInitSize = false)
    {
        HBLog.Debug("--> to load thing: " + item.id);

        // Dispatches on item.type. Raw items are instantiated directly, and simple and group items
        // go through their XML loaders. Any other type returns null. InitSize runs only when a
        // thing was made and bInitSize is set.
        ThingObject resultThing = null;
        // Raw items read no XML file: they get type ThingRaw and no LoadFromXml call.
        if(item.type == RDThingType.ThingRaw) {
            GameObject go = LoadThingGameObject(item.raw_id, item.asset_file);
            if (go) {
                go.name = item.name;
                resultThing = go.AddComponent<ThingObject>();
                resultThing.InitThing(item.name, item.id,
                    ThingObjectType.ThingRaw, string.Empty, string.Empty, item.category_id);
                resultThing.InitMaterialProperty();
                // The logical ParentThing link and the Transform parent are set together; the same
                // pair of assignments appears wherever a thing is attached in this class.
                if(parent != null) {
                    resultThing.ParentThing = parent;
                    resultThing.gameOjbect.transform.parent = parent.gameOjbect.transform;
                }
            }
        }
        else if(item.type == RDThingType.ThingSimple) {
            resultThing = LoadThingSimple(item.id, item.name, item.raw_id, item.raw_name,
              item.asset_file, item.xml_file, item.category_id, parent);
        }
        else if(item.type == RDThingType.ThingGroup) {
            resultThing = LoadThingGroup(item.id, item.name, item.xml_file,
                item.category_id, item.assetList, parent);
        }
        if(resultThing != null && bInitSize) {
            resultThing.InitSize();
        }
        return resultThing;
    }
    
    /// <summary>
    /// 从资源字典中加载物件
    /// </summary>
    public static ThingObject LoadThingFromAsset(string thingId,
        Dictionary<string, RDThingAsset> assetList, ThingObject parent,
        bool bInitSize = false)
    {
        // A missing id logs a warning and returns null. This method has no ThingRaw branch, so an
        // asset of that type also yields null. The same assetList is passed to LoadThingGroup to
        // resolve its children.
        ThingObject resultThing = null;
        RDThingAsset asset = null;
        assetList.TryGetValue(thingId, out asset);
        if(asset != null) {
            if(asset.type == RDThingType.ThingSimple) {
                resultThing = LoadThingSimple(thingId, asset.name,
                    asset.raw_id, asset.raw_name, asset.asset_file, asset.xml_file,
                    asset.category_id, parent);
            }
            else if(asset.type == RDThingType.ThingGroup) {
                resultThing = LoadThingGroup(thingId, asset.name, 
                    asset.xml_file, asset.category_id, assetList, parent);
            }

            if(resultThing != null && bInitSize) {
                resultThing.InitSize();
            }
        }
        else {
            HBLog.Warning("Warnning: miss thing " + thingId);
        }
        return resultThing;
    }
    
    /// <summary>
    /// 加载简单的物件
    /// </summary>
    private static ThingObject LoadThingSimple(string id, string name,
        string raw_id, string raw_name, string asset_file, string xml_file,
        int category_id, ThingObject parent) {
        // Instantiates the raw asset, wraps it in a Thing-type ThingObject and attaches it to
        // parent. It then applies saved settings from the simple XML file if one exists. If the
        // bundle cannot be loaded, null is returned and no XML is read.
        ThingObject to = null;
        GameObject go = LoadThingGameObject(raw_id, asset_file);
        if (go) {
            go.name = name;
            to = go.AddComponent<ThingObject>();
            to.InitThing(name, id, ThingObjectType.Thing, raw_id, raw_name, category_id);
            to.InitMaterialProperty();
            if(parent != null) {
                to.ParentThing = parent;
                to.gameOjbect.transform.parent = parent.gameOjbect.transform;
            }
            // load xml file
            string xmlFile = ThingDownload.GetThingLocalFile(id, xml_file, RDThingType.ThingSimple);
            // A missing XML file is not an error: the thing keeps its defaults.
            if (File.Exists(xmlFile)) {
                XmlDocument doc = new XmlDocument();
                // With no resolver, loading does not fetch external entities or DTDs.
                doc.XmlResolver = null;
                try {
                    doc.Load(xmlFile);
                    // The expected shape is a ThingSimple root holding ThingList and Version
                    // elements. A missing root, a non-element child or a bad Version number
                    // throws. The catch below logs it, and any settings applied before the throw
                    // remain on the returned thing.
                    XmlNodeList dataNodeList = doc.SelectSingleNode("ThingSimple").ChildNodes;
                    foreach (XmlElement node in dataNodeList) {
                        if (node.Name == "ThingList") {
                            foreach (XmlElement childNode in node) {
                                // Child names are T_ followed by a raw id, and only the entry
                                // whose id equals this thing's raw_id is applied; for example
                                // T_abc applies when raw_id is abc.
                                if (childNode.Name.IndexOf("T_") == 0) {
                                    string childRawId = childNode.Name.Substring(2);
                                    if (childRawId == raw_id) {
                                        to.LoadFromXml(childNode, true);
                                    }
                                }
                            }
                        }
                        else if (node.Name == "Version") {
                            to.DataVersion = Int32.Parse(node.InnerText);
                        }
                    }
                }
                catch (Exception e) {
                    HBLog.Error("Error : " + e.Message);
                }
            }
            // In game mode the mesh collider of a small thing is disabled. A thing counts as small
            // when its category's parent id lies in 15 to 20, a test that categories 34 and 43
            // skip. It also counts as small when its bounds are under 0.05 on some axis or under
            // 0.6 on every axis.
            if(MyGlobal.gameMode == MyGlobal.GameMode.Game) {
                MeshCollider mc = go.GetComponent<MeshCollider>();
                if(mc != null) {
                    bool isSmall = false;
                    Vector3 size = mc.bounds.size;
                    if(to != null && to.CategoryId > 0) {
                        int cateId = to.CategoryId;
                        if(cateId != 34 && cateId != 43) {
                            ThingCategoryItem cateItem = 
                                ThingCategoryManager.GetCategoryItem(to.CategoryId);
                            if(cateItem.Parent != null) {
                                int parentId = cateItem.Parent.Id;
                                if(parentId >= 15 && parentId <= 20) {
                                    isSmall = true;
                                }
                            }
                        }
                    }
                    if(!isSmall) {
                        // Example: bounds 1.0 x 0.03 x 1.0 give minSize 0.03, below 0.05, so the
                        // collider is disabled; bounds 0.5 x 0.5 x 0.5 give maxSize 0.5, below
                        // 0.6, with the same result.
                        float minSize = Mathf.Min(Mathf.Min(size.x, size.y), size.z);
                        float maxSize = Mathf.Max(Mathf.Max(size.x, size.y), size.z);
                        if (minSize < 0.05f || maxSize < 0.6f) {
                            isSmall = true;
                        }
                    }
                    if(isSmall) {
                        mc.enabled = false;
                    }
                }
            }
        }
        return to;
    }
    
    /// <summary>
    /// 加载物件组
    /// </summary>
    private static ThingObject LoadThingGroup(string id, string name,
        string xml_file, int category_id,
        Dictionary<string, RDThingAsset> assetList, ThingObject parent) {
        // With more than one node under ThingList, a new empty Group thing becomes the result and
        // the parent of every child. Otherwise the lone child is loaded directly under parent and
        // returned itself. A missing file returns null. On a parse failure, objects already
        // created stay in the scene and the result built so far is returned.
        ThingObject parentThing = parent;
        ThingObject resultThing = null;
        // load xml file
        int dataVersion = 0;
        string xmlFile = ThingDownload.GetThingLocalFile(id, xml_file, RDThingType.ThingGroup);
        if (File.Exists(xmlFile)) {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try {
                doc.Load(xmlFile);
                XmlNodeList dataNodeList = doc.SelectSingleNode("ThingGroup").ChildNodes;
                foreach (XmlElement node in dataNodeList) {
                    if (node.Name == "ThingList") {
                        // Example: two T_ entries produce a new group holding both; a single entry
                        // produces no wrapper group.
                        if (node.ChildNodes.Count > 1) {
                            resultThing = ThingManager.CreateEmpty(name, id, category_id);
                            parentThing = resultThing;
                            if (parent != null) {
                                parentThing.ParentThing = parent;
                                parentThing.gameOjbect.transform.parent = parent.gameOjbect.transform;
                            }
                        }
                        foreach (XmlElement childNode in node) {
                            //load thingId
                            ThingObject childThing = LoadThingFromXml(childNode, assetList, parentThing, false);
                            // With several children resultThing is already the group, so this only
                            // picks up a lone child; a child that fails to load leaves the result
                            // unset.
                            if (resultThing == null) {
                                resultThing = childThing;
                            }
                        }
                    }
                    else if (node.Name == "Version") {
                        dataVersion = Int32.Parse(node.InnerText);
                    }
                }
                // Version is stored after the whole element list is read, so it applies whether it
                // appears before or after ThingList.
                if (resultThing != null) {
                    resultThing.DataVersion = dataVersion;
                }
            }
            catch (Exception e) {
                HBLog.Error("Error : " + e.Message);
            }
        }
        return resultThing;
    }
    
    /// <summary>
    /// 加载物件资源
    /// </summary>
    private static GameObject LoadThingGameObject(string thingId, string url) {
        // Returns a new instance of the first asset in the raw bundle for thingId, at the origin
        // with no rotation on layer 16. Returns null when the file is missing or the bundle fails
        // to load.
        GameObject resultObject = null;
        string localPath = ThingDownload.GetThingLocalFile(thingId, url, RDThingType.ThingRaw);
        if (File.Exists(localPath)) {
            AssetBundle assetBundle = null;
            // A bundle that fails to load is not cached, so the next call tries LoadFromFile
            // again.
            if (!m_LoadedAssetBundles.ContainsKey(localPath))
            {
                assetBundle = AssetBundle.LoadFromFile(localPath);
                if (assetBundle)
                {
                    m_LoadedAssetBundles.Add(localPath, assetBundle);
                }
            }
            else
            {
                m_LoadedAssetBundles.TryGetValue(localPath, out assetBundle);
            }

            if(assetBundle != null) {
                Vector3 v3 = new Vector3(0, 0, 0);
                // Only the first asset name is used, since the loop breaks after one
                // instantiation; an empty bundle yields null.
                string[] names = assetBundle.GetAllAssetNames();
                foreach(string tmpName in names) {
                    GameObject assetObject = assetBundle.LoadAsset(tmpName) as GameObject;

                    resultObject = UnityEngine.Object.Instantiate(
                        assetObject, v3, Quaternion.identity);
                    resultObject.layer = 16;
                    break;
                }
            }
            else {
                HBLog.Warning("Warnning: load thing failed " + thingId);
            }
        }
        return resultObject;
    }

    private static ThingObject LoadThingFromXml(XmlElement thingNode,
        Dictionary<string, RDThingAsset> assetList, ThingObject parent, bool bInitSize) {
        // Recursively rebuilds one ThingList entry by element name. Group creates an empty group,
        // applies its settings and loads its nested ThingList under it. Light creates a light, and
        // a T_ prefix loads a simple thing by id from assetList. Any other name returns null.
        ThingObject resultThing = null;
        if (thingNode.Name == "Group") {
            ThingObject thingGroup = ThingManager.CreateEmpty(thingNode.GetAttribute("name"));
            if (parent != null) {
                thingGroup.ParentThing = parent;
                thingGroup.gameOjbect.transform.parent = parent.gameOjbect.transform;
            }
            thingGroup.LoadFromXml(thingNode, false);

            foreach (XmlElement childNode in thingNode) {
                if (childNode.Name == "ThingList") {
                    foreach (XmlElement tmpNode in childNode) {
                        // Nested groups recurse here; the return value is not kept because each
                        // child attaches itself to thingGroup.
                        LoadThingFromXml(tmpNode, assetList, thingGroup, false);
                    }
                }
            }
            resultThing = thingGroup;
            if (bInitSize) {
                resultThing.InitSize();
            }
        }
        else if (thingNode.Name == "Light") {
            LightType lightType = LightType.Point;
            // Any type attribute other than Spot, including a missing one, gives a point light.
            if(thingNode.GetAttribute("type") == "Spot") {
                lightType = LightType.Spot;
            }
            resultThing = ThingManager.CreateLight(thingNode.GetAttribute("name"), lightType);
            if(parent != null) {
                resultThing.ParentThing = parent;
                resultThing.gameOjbect.transform.parent = parent.gameOjbect.transform;
            }
            resultThing.LoadFromXml(thingNode, false);
        }
        else if (thingNode.Name.IndexOf("T_") == 0) {
            // Example: an element named T_123 looks up id 123 in assetList; an unknown id logs a
            // warning and returns null.
            string thingId = thingNode.Name.Substring(2);
            RDThingAsset asset = null;
            if (assetList.TryGetValue(thingId, out asset))  {
                resultThing = LoadThingSimple(thingId, asset.name, asset.raw_id,
                    asset.raw_name, asset.asset_file, asset.xml_file,
                    asset.category_id, parent);
                // LoadThingSimple has already applied the thing's own simple XML, so where both
                // set a value, this group entry's LoadFromXml runs last.
                if (resultThing != null) {
                    if (bInitSize) {
                        resultThing.InitSize();
                    }
                    resultThing.LoadFromXml(thingNode, false);
                }
            }
            else {
                HBLog.Warning("Warnning: miss child " + thingId);
            }
        }
        return resultThing;
    }
    
    /// <summary>
    /// 销毁物件
    /// </summary>
    public static void DestroyThing(ThingObject to) {
        // The ParentThing link is cleared first; Unity destroys the GameObject at the end of the
        // frame, not immediately.
        to.ParentThing = null;
        GameObject.Destroy(to.gameObject);
    }
    
    /// <summary>
    /// 卸载所有物件资源
    /// </summary>
    public static void UnloadAssetBundles() {
        // Unload(false) releases the bundle files but keeps objects already loaded or instantiated
        // from them; clearing the cache makes later loads reopen the files.
        foreach(KeyValuePair<string, AssetBundle> tmpPair in m_LoadedAssetBundles)
        {
            AssetBundle tmpAssetBundle = tmpPair.Value;
            tmpAssetBundle.Unload(false);
        }
        m_LoadedAssetBundles.Clear();
    }
    
    #region -----------单个物件上传---------------------------
    /// <summary>
    /// Writes the cover image and the simple XML to the upload temp paths, builds the post data,
    /// then yields the upload coroutine. The id is sent only for Thing-type objects, so other types
    /// post without it.
    /// </summary>
    public static IEnumerator SaveThingSimple(ThingObject thingObject, string name, int cate_id,
        string id = "", string cover = "")
    {
        RTShowThing.SaveToPng(AsyncThingUpload.Instance.TempCoverFilePath());
        SaveThingSimpleToXml (thingObject, AsyncThingUpload.Instance.TempXmlFilePath ());
        PostDataItem data = new PostDataItem (PDThingType.ThingSimple);
        if(thingObject.ObjectType == ThingObjectType.Thing) {
            data.id = id;
        }
        data.name = name;
        data.cover = cover;
        data.category_id = cate_id;
        data.raw_id = thingObject.ThingRawId;
        
        yield return AsyncThingUpload.Instance.PostData (data);
    }
    /// <summary>
    /// Produces the ThingSimple root with Version and ThingList that LoadThingSimple reads back. It
    /// returns true on every path; a failing doc.Save throws instead of returning false.
    /// </summary>
    private static bool SaveThingSimpleToXml(ThingObject thingObject, string filePath)
    {
        XmlDocument doc = new XmlDocument();
        XmlElement root = doc.CreateElement("ThingSimple");
        
        XmlElement versionNode = doc.CreateElement("Version");
        // The current data version is written so a later load can store it in DataVersion.
        versionNode.InnerText = string.Empty + MyGlobal.DATA_Version;
        root.AppendChild(versionNode);
        
        XmlElement thingListNode = doc.CreateElement("ThingList");
        XmlElement thingNode = thingObject.SaveToXml(doc, true, true, 1.0f);
        thingListNode.AppendChild(thingNode);
        root.AppendChild(thingListNode);
        
        doc.AppendChild(root);
        doc.Save(filePath);
        HBLog.Debug("save xml: " + filePath, null);
        return true;
    }
    #endregion
    
    #region ------分组与解组--------
    /// <summary>
    /// 创建分组
    /// </summary>
    /// <param name="bUndoGroup">是否取消分组，如果ture则选择的借组也被保留</param>
    public static ThingObject MakeThingGroup(List<ThingObject> selectedThings,
        bool bUndoGroup = false) {
        // With two or more things, wraps them in a new group under the first thing's parent and
        // returns it. With one, it returns that thing unchanged; with none, null. If the things
        // are not all in the first one's area or the first has no parent, m_ErrorInfo is set and
        // null returned.
        ThingObject groupOject = null;
        if(selectedThings.Count > 1) {
            WeddingArea area = WeddingAreaCase.GetThingArea(selectedThings[0]);
            bool bSameArea = true;
            for (int index = 1; index < selectedThings.Count; index++) {
                if(area != WeddingAreaCase.GetThingArea(selectedThings[index])) {
                    bSameArea = false;
                    break;
                }
            }
            ThingObject parentThing = selectedThings[0].ParentThing;
            if (parentThing == null || !bSameArea) {
                m_ErrorInfo = "请选择同一婚礼区域的素材!";
                return null;
            }
            
            // The selection is copied so the loop iterates its own list even if event handlers
            // change selectedThings.
            List<ThingObject> things = new List<ThingObject>();
            foreach(ThingObject to in selectedThings) {
                things.Add(to);
            }
            groupOject = CreateEmpty(string.Empty);
            groupOject.ParentThing = parentThing;
            groupOject.gameOjbect.transform.SetParent(parentThing.gameOjbect.transform);
            // The group is announced as created before any child moves, so MoveTo handlers receive
            // an already registered parent.
            DoThingEvent(groupOject, parentThing, ThingEventType.Create);
            Vector3 avgPos = Vector3.zero;
            // minY starts at 10, so the pivot height is the lowest averaged child if it is below
            // 10, then clamped at 0 below.
            float minY = 10.0f;
            Vector3 lightPos = Vector3.zero;
            float lightMinY = 10.0f;
            int lightCnt = 0;
            foreach(ThingObject tmpObject in things) {
                // With bUndoGroup, a selected normal group is dissolved rather than nested: its
                // children move straight into the new group and the old group is deleted.
                if(bUndoGroup && tmpObject.IsNormalGroup) {
                    // Children are copied first because reassigning ParentThing alters the
                    // ChildThings being iterated.
                    ArrayList childs = new ArrayList();
                    foreach(ThingObject tmpChild in tmpObject.ChildThings) {
                        childs.Add(tmpChild);
                    }
                    foreach(ThingObject tmpChild in childs) {
                        tmpChild.ParentThing = groupOject;
                        DoThingEvent(tmpChild, groupOject, ThingEventType.MoveTo);
                        // Lights are summed separately so they do not shift the pivot of a group
                        // that also holds other things.
                        if(tmpChild.ObjectType == ThingObjectType.Light) {
                            lightPos += tmpChild.gameOjbect.transform.position;
                            lightMinY = Mathf.Min(lightMinY, tmpChild.gameOjbect.transform.position.y);
                            lightCnt++;
                        }
                        else {
                            avgPos += tmpChild.gameOjbect.transform.position;
                            minY = Mathf.Min(minY, tmpChild.gameOjbect.transform.position.y);
                        }
                    }
                    DoThingEvent(tmpObject, parentThing, ThingEventType.Delete);
                    ThingManager.DestroyThing(tmpObject);
                }
                else {
                    tmpObject.ParentThing = groupOject;
                    DoThingEvent(tmpObject, groupOject, ThingEventType.MoveTo);
                    if(tmpObject.ObjectType == ThingObjectType.Light) {
                        lightPos += tmpObject.gameOjbect.transform.position;
                        lightMinY = Mathf.Min(lightMinY, tmpObject.gameOjbect.transform.position.y);
                        lightCnt++;
                    }
                    else {
                        avgPos += tmpObject.gameOjbect.transform.position;
                        minY = Mathf.Min(minY, tmpObject.gameOjbect.transform.position.y);
                    }
                }         
            }
            // The pivot is the average of non-light children, or of the lights when the group
            // holds only lights. Example: meshes at (0,1,0) and (2,3,0) average to (1,2,0), and
            // minY 1 gives a pivot of (1,1,0).
            if(groupOject.ChildThings.Count - lightCnt > 0) {
                avgPos /=(groupOject.ChildThings.Count - lightCnt);
            }
            else {
                avgPos = lightPos / lightCnt;
                minY = lightMinY;
            }
            avgPos.y = Mathf.Max(minY, 0);
            groupOject.gameOjbect.transform.position = avgPos;
            // Transforms are reparented only after the group is positioned; SetParent keeps world
            // positions, so children stay where they were.
            foreach (ThingObject tmpObject in groupOject.ChildThings) {
                tmpObject.gameOjbect.transform.SetParent(groupOject.gameOjbect.transform);
            }
            area.HasEdited = true;
        }
        else if(selectedThings.Count > 0) {
            // A single selection is returned as is, with no new group, event or area change.
            groupOject = selectedThings[0];
        }
        return groupOject;
    }
    
    /// <summary>
    /// 取消分组
    /// </summary>
    public static List<ThingObject> UndoThingGroup(ThingObject toRoot) {
        // Moves the children of a normal group up to its parent and announces each move, then
        // announces and destroys the group and returns the moved children. A null thing, a thing
        // with no parent, or a thing that is not a normal group gives an empty list and no change.
        List<ThingObject> childObjects = new List<ThingObject>();
        if (toRoot != null && toRoot.ParentThing != null && toRoot.IsNormalGroup) {
            WeddingArea thingArea = WeddingAreaCase.GetThingArea(toRoot);
            thingArea.HasEdited = true;
            // clone wirte there, avoid dead circulation
            foreach(ThingObject tmpChild in toRoot.ChildThings) {
                childObjects.Add(tmpChild);
            }
            ThingObject parentThing = toRoot.ParentThing;
            foreach (ThingObject tmpChild in childObjects) {
                tmpChild.ParentThing = parentThing;
                // SetParent keeps world positions, so children stay in place after the group is
                // removed.
                tmpChild.gameOjbect.transform.SetParent(parentThing.gameOjbect.transform);
                DoThingEvent(tmpChild, parentThing, ThingEventType.MoveTo);
            }
            // Delete is raised before DestroyThing clears the parent link and queues destruction.
            DoThingEvent(toRoot, parentThing, ThingEventType.Delete);
            ThingManager.DestroyThing(toRoot);
        }
        return childObjects;
    }
    
    /// <summary>
    /// 创建取消分组成物件
    /// </summary>
    public static bool UnpickThingGroup(ThingObject toRoot) {
        // Delegates the split to ThingObject.UnpickThingGroup. On success every active ThingObject
        // below toRoot gets a Create event with doInit false, skipping DoThingEvent's area and
        // layer setup.
        bool bOk = toRoot.UnpickThingGroup();
        if(bOk) {
            ThingObject[] things = toRoot.GetComponentsInChildren<ThingObject>();
            foreach(ThingObject tmpThing in things) {
                if(tmpThing != toRoot) {
                    ThingManager.DoThingEvent(tmpThing, tmpThing.ParentThing,
                        ThingEventType.Create, false);
                }
            }
        }
        return bOk;
    }
    #endregion
    
    #region -----------物件组上传---------------------------
    /// <summary>
    /// Same upload flow as SaveThingSimple but for a group: the id is always sent, and childs lists
    /// the ids gathered by GetThingAllIds.
    /// </summary>
    public static IEnumerator SaveThingGroup(ThingObject thingObject, string name,
        int cate_id, string id = "")
    {
        RTShowThing.SaveToPng(AsyncThingUpload.Instance.TempCoverFilePath());
        SaveThingGroupToXml(thingObject, AsyncThingUpload.Instance.TempXmlFilePath());
        PostDataItem data = new PostDataItem(PDThingType.ThingGroup);
        data.id = id;
        data.name = name;
        data.category_id = cate_id;
        List<string> allThingIds = new List<string>();
        thingObject.GetThingAllIds(allThingIds, true);
        data.childs = allThingIds;
        
        yield return AsyncThingUpload.Instance.PostData (data);
    }
    
    private static bool SaveThingGroupToXml(ThingObject thingObject, string filePath)
    {
        XmlDocument doc = new XmlDocument();
        XmlElement root = doc.CreateElement("ThingGroup");
        
        XmlElement versionNode = doc.CreateElement("Version");
        versionNode.InnerText = string.Empty + MyGlobal.DATA_Version;
        root.AppendChild(versionNode);
        
        XmlElement thingListNode = doc.CreateElement("ThingList");
        List<ThingObject> childThings = thingObject.ChildThings;
        // A thing with no children is saved as a one-entry list of itself, so LoadThingGroup later
        // returns that entry directly instead of making a wrapper group.
        if(childThings.Count < 1) {
            childThings = new List<ThingObject>();
            childThings.Add(thingObject);
        }
        foreach(ThingObject tmpChild in childThings)
        {
            XmlElement thingNode = tmpChild.SaveToXml(doc, true, false, 1.0f);
            thingListNode.AppendChild(thingNode);
        }
        root.AppendChild(thingListNode);
        
        doc.AppendChild(root);
        doc.Save(filePath);
        HBLog.Debug("save xml: " + filePath, null);
        return true;
    }
    #endregion
    
    #region ------公共资源-----
    /// <summary>
    /// Waits for the common list request, then loads each listed bundle whose local file exists and
    /// whose name is shader, tex, mat, mesh or decomat. It then waits for the house thing request.
    /// Already cached paths are skipped, so a repeat call does not reload bundles.
    /// </summary>
    public static IEnumerator LoadHaloCommon() {
        yield return RequestData.RequestCommon(false);
        List<RDCommonItem> thingList = RequestData.GetCommonList();
        foreach (RDCommonItem item in thingList) {
            string localPath = ThingDownload.GetThingLocalFile(item.id, item.asset_file, item.type);
            if (File.Exists(localPath)) {
                if(item.name == "shader"
                    || item.name == "tex"
                    || item.name == "mat"
                    || item.name == "mesh"
                    || item.name == "decomat") {
                    if (!m_LoadedCommonAssetBundles.ContainsKey(localPath)) {
                        AssetBundle assetBundle = AssetBundle.LoadFromFile(localPath);
                        if (assetBundle) {
                            m_LoadedCommonAssetBundles.Add(localPath, assetBundle);
                            if (item.name == "decomat") {
                                // If more than one decomat item loads, the last one loaded is
                                // kept.
                                m_LoadedBaseDecoMatAssetBundle = assetBundle;
                            }
                        }
                    }
                }
            }
        }
        yield return RequestData.RequestHouseThing(false);
    }
    
    /// <summary>
    /// Unloads the scene and common bundles with Unload(false) and clears both caches; raw-thing
    /// bundles stay until UnloadAssetBundles is called.
    /// </summary>
    public static void UnloadCommonAssetBundles() {
        foreach(KeyValuePair<string, AssetBundle> tmpPair in m_LoadedHouseAssetBundles) {
            AssetBundle tmpAssetBundle = tmpPair.Value;
            tmpAssetBundle.Unload(false);
        }
        m_LoadedHouseAssetBundles.Clear();
        
        foreach(KeyValuePair<string, AssetBundle> tmpPair in m_LoadedCommonAssetBundles) {
            AssetBundle tmpAssetBundle = tmpPair.Value;
            tmpAssetBundle.Unload(false);
        }
        m_LoadedBaseDecoMatAssetBundle = null;
        m_LoadedCommonAssetBundles.Clear();
    }
    
    public static AssetBundle BaseDecoMatAseetBundle() {
        return m_LoadedBaseDecoMatAssetBundle;
    }
    #endregion
    
    #region 场景
    
    /// <summary>
    /// 获取场景风格配置文件
    /// </summary>
    /// <returns>The house style config file.</returns>
    public static String GetHouseStyleConfigFile() {
        // Returns the local path for the styleconfig bundle whether or not the file exists yet.
        string abName = "styleconfig";
        string url = RequestData.GetHouseThingUrl(abName);
        string localPath = ThingDownload.GetThingLocalFile(abName,
            url, RDThingType.HouseThing);
        return localPath;
    }
    
    /// <summary>
    /// 加载场景素材GameObject
    /// </summary>
    /// <param name="assetName">Asset name.</param>
    /// <param name="assetRoot">Asset root.</param>
    public static GameObject LoadHouseThingFromAsset(string assetName, string assetRoot) {
        // The bundle name is the part of assetName before the first slash. Example: assetName
        // wall/red with assetRoot root/ reads bundle wall and asset root/wall/red.prefab. A name
        // with no slash or a leading slash logs a warning and returns null; an empty name returns
        // null without a warning.
        GameObject resultObject = null;
        if (!string.IsNullOrEmpty (assetName)) {
            int tag = assetName.IndexOf ('/');
            if (tag > 0) {
                string abName = assetName.Substring (0, tag);
                resultObject = LoadHouseThingGameObject(abName, assetRoot + assetName + ".prefab");
            }
            if (resultObject == null) {
                HBLog.Warning ("Warnning: == house style AB == house thing is not exist - " + assetName);
            }
        }
        return resultObject;
    }
    
    /// <summary>
    /// 加载物件资源
    /// </summary>
    private static GameObject LoadHouseThingGameObject(string abName, string assetName) {
        // A missing file or a failed load returns null and caches nothing, so the load is retried
        // on the next call.
        GameObject resultObject = null;
        string url = RequestData.GetHouseThingUrl(abName);
        string localPath = ThingDownload.GetThingLocalFile(abName, url, RDThingType.HouseThing);
        if (File.Exists(localPath)) {
            AssetBundle assetBundle = null;
            if (!m_LoadedHouseAssetBundles.ContainsKey(localPath)) {
                assetBundle = AssetBundle.LoadFromFile(localPath);
                if (assetBundle) {
                    m_LoadedHouseAssetBundles.Add(localPath, assetBundle);
                }
            } else {
                m_LoadedHouseAssetBundles.TryGetValue(localPath, out assetBundle);
            }
            if (assetBundle != null) {
                // This returns the prefab asset stored in the bundle, not an instance; an asset
                // that is not a GameObject gives null.
                resultObject = assetBundle.LoadAsset(assetName) as GameObject;
            }
        }
        return resultObject;
    }
    
    /// <summary>
    /// 加载场景贴图
    /// </summary>
    public static Texture2D LoadHouseImageFromAsset(string assetName, string assetRoot) {
        // Uses the same bundle-name and path rules as LoadHouseThingFromAsset with a .png suffix,
        // returning the texture or null after a warning.
        Texture2D resultTex = null;
        if (!string.IsNullOrEmpty (assetName)) {
            int tag = assetName.IndexOf ('/');
            if (tag > 0) {
                string abName = assetName.Substring (0, tag);
                resultTex = LoadHouseThingImage(abName, assetRoot + assetName + ".png");
            }
            if (resultTex == null) {
                HBLog.Warning ("Warnning: load house image failed - " + assetName);
            }
        }
        return resultTex;        
    }
    
    /// <summary>
    /// 加载场景贴图资源
    /// </summary>
    private static Texture2D LoadHouseThingImage(string abName, string assetName) {
        Texture2D tex = null;
        string url = RequestData.GetHouseThingUrl(abName);
        string localPath = ThingDownload.GetThingLocalFile(abName,
                            url, RDThingType.HouseThing);
        if (File.Exists(localPath)) {
            AssetBundle assetBundle = null;
            if (!m_LoadedHouseAssetBundles.ContainsKey(localPath)) {
                assetBundle = AssetBundle.LoadFromFile(localPath);
                if (assetBundle) {
                    m_LoadedHouseAssetBundles.Add(localPath, assetBundle);
                }
            } else {
                m_LoadedHouseAssetBundles.TryGetValue(localPath, out assetBundle);
            }
            if (assetBundle != null) {
                // An asset that exists but is not a Texture2D also yields null because of the as
                // cast.
                tex = assetBundle.LoadAsset(assetName) as Texture2D;
            }
        }
        return tex;
    }
    #endregion

}
