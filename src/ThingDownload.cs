/*
 * Checks whether downloadable content (things, thing groups, halls, cases, textures, common and
 * house assets) is already on local storage, and queues any missing files for asynchronous
 * download. Every local path comes from GetThingLocalFile, so both the "has download" checks and
 * the queue builders agree on where a file lives, and a file counts as present exactly when that
 * path exists. Most download methods build a DownloadFileQueue, start it and record it in a static
 * dictionary keyed by the item; callers then poll UpdateThing or UpdateCase, which removes the
 * entry once the queue reports done. GameDownloadCase instead fills four static queues that
 * GameUpdateCase and the Game*Num counters read, so those must run after it. House style bundle
 * lists must be registered with AddHouseStyleABFiles before a game case download asks for house
 * assets.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ThingDownload
{
    /// <summary>
    /// Holds the result of the latest CaseCheckForUpdate or HallLayoutForUpdate run; because it is
    /// static, overlapping runs overwrite each other's result.
    /// </summary>
    public static bool isSuccess { get; private set; }

    /// <summary>
    /// Starts at true, so a path that cannot be built (empty URL) counts as present, not missing.
    /// Simple things need both their raw asset and their xml; groups check only the group xml
    /// unless bWhole also asks for every member's raw asset and xml. Types not handled here return
    /// true.
    /// </summary>
    public static bool HasDownload(RDThingItem item, bool bWhole=false)
    {
        bool bDown = true;
        if (item.type == RDThingType.ThingRaw || item.type == RDThingType.ThingSimple)
        {
            // Raw assets sit under the ThingRaw folder keyed by raw_id, so simple things that
            // share a raw_id share one local file.
            string g_path = GetThingLocalFile(item.raw_id, item.asset_file, RDThingType.ThingRaw);
            if (!string.IsNullOrEmpty(g_path))
            {
                bDown = File.Exists(g_path);
            }
            // The xml is only checked once the raw file is known to exist, so a missing raw file
            // already decides the result.
            if (bDown && item.type == RDThingType.ThingSimple)
            {
                g_path = GetThingLocalFile(item.id, item.xml_file, RDThingType.ThingSimple);
                if (!string.IsNullOrEmpty(g_path))
                {
                    bDown = File.Exists(g_path);
                }
            }
        }
        else if (item.type == RDThingType.ThingGroup)
        {
            string g_path = GetThingLocalFile(item.id, item.xml_file, item.type);
            if (!string.IsNullOrEmpty(g_path))
            {
                bDown = File.Exists(g_path);
            }

            // Without bWhole only the group description file is checked.
            if (bDown && bWhole)
            {
                foreach (KeyValuePair<string, RDThingAsset> kvp in item.assetList)
                {
                    RDThingAsset asset = kvp.Value;
                    
                    g_path = GetThingLocalFile(asset.raw_id, asset.asset_file, RDThingType.ThingRaw);
                    if (!string.IsNullOrEmpty(g_path))
                    {
                        bDown = File.Exists(g_path);
                    }
                    if (bDown)
                    {
                        g_path = GetThingLocalFile(kvp.Key, asset.xml_file, RDThingType.ThingSimple);
                        if (!string.IsNullOrEmpty(g_path))
                        {
                            bDown = File.Exists(g_path);
                        }
                    }
                    // Stops at the first missing file so bDown stays false.
                    if (!bDown)
                        break;
                }
            }
        }

        return bDown;
    }

    /// <summary>
    /// Downloads in progress, keyed by the item object. DownloadThing, DownloadTexture,
    /// DownloadHall and DownloadCase add entries; UpdateThing removes one when its queue is done
    /// and CancelAllDownload clears them all. An item found here counts as in progress, so a second
    /// request returns true without starting another queue.
    /// </summary>
    private static Dictionary<RequestDataItem, DownloadFileQueue> m_DownloadingRDQueue = new Dictionary<RequestDataItem, DownloadFileQueue>();

    //download thing file
    //return true: has downloading & valid id in list (need update progress)
    public static bool DownloadThing(RDThingItem item)
    {
        // An item with neither URL cannot yield any path; if only one URL is set, the queue
        // builder skips the empty one.
        if (string.IsNullOrEmpty(item.asset_file) && string.IsNullOrEmpty(item.xml_file))
        {
            HBLog.Warning("Warnning -- invalid thing: " + item.id);
            return false;
        }

        if (m_DownloadingRDQueue.ContainsKey(item))
        {
            HBLog.Warning("Warnning -- already downloading thing: " + item.id);
            return true;
        }

        HBLog.Debug("--> to download thing: " + item.id);

        DownloadFileQueue fileQueue = new DownloadFileQueue("thing");
        DownloadThingFilesToQueue(item, fileQueue);

        // When every needed file already exists nothing is queued, downstate is left unchanged and
        // false is returned.
        if (fileQueue.GetFileNum() > 0)
        {
            item.downstate = RDThingState.Downloading;
            fileQueue.StartDownloadAsync();

            // Registered only after the queue has started, so UpdateThing finds a running queue.
            m_DownloadingRDQueue.Add(item, fileQueue);
            return true;
        }

        return false;
    }

    //update progress
    //return true: still downloading
    public static bool UpdateThing(RequestDataItem item) {        
        // Advances the item's queue, copies its progress onto the item, and on IsDone marks the
        // item HasDown and drops the entry. The result comes from downstate, so an item not in the
        // dictionary reports whatever state it already has.
        DownloadFileQueue fileQueue = null;
        if (m_DownloadingRDQueue.TryGetValue(item, out fileQueue)) {
            fileQueue.Update();
            item.downprogress = fileQueue.downloadProgresss;

            if (fileQueue.IsDone)
            {
                item.downstate = RDThingState.HasDown;
                m_DownloadingRDQueue.Remove(item);
            }
        }

        return (item.downstate == RDThingState.Downloading);
    }

    /// <summary>
    /// Mirrors HasDownload but adds only files that are missing, pairing each local path with its
    /// remote URL. Group members are always included here, unlike HasDownload, where bWhole
    /// controls them.
    /// </summary>
    private static void DownloadThingFilesToQueue(RDThingItem item, DownloadFileQueue fileQueue)
    {
        if (item.type == RDThingType.ThingRaw)
        {
            string g_path = GetThingLocalFile(item.raw_id, item.asset_file, RDThingType.ThingRaw);
            if (!string.IsNullOrEmpty(g_path) && !File.Exists(g_path))
            {
                fileQueue.AddFile(g_path, item.asset_file);
            }
        }
        else if (item.type == RDThingType.ThingSimple)
        {
            string g_path = GetThingLocalFile(item.raw_id, item.asset_file, RDThingType.ThingRaw);
            if (!string.IsNullOrEmpty(g_path) && !File.Exists(g_path))
            {
                fileQueue.AddFile(g_path, item.asset_file);
            }
            
            g_path = GetThingLocalFile(item.id, item.xml_file, RDThingType.ThingSimple);
            if (!string.IsNullOrEmpty(g_path) && !File.Exists(g_path))
            {
                fileQueue.AddFile(g_path, item.xml_file);
            }
        }
        else if (item.type == RDThingType.ThingGroup)
        {
            string g_path = GetThingLocalFile(item.id, item.xml_file, item.type);
            if (!string.IsNullOrEmpty(g_path) && !File.Exists(g_path))
            {
                fileQueue.AddFile(g_path, item.xml_file);
            }

            foreach (KeyValuePair<string, RDThingAsset> kvp in item.assetList)
            {
                RDThingAsset asset = kvp.Value;
                
                g_path = GetThingLocalFile(asset.raw_id, asset.asset_file, RDThingType.ThingRaw);
                if (!string.IsNullOrEmpty(g_path) && !File.Exists(g_path))
                {
                    fileQueue.AddFile(g_path, asset.asset_file);
                }

                g_path = GetThingLocalFile(kvp.Key, asset.xml_file, RDThingType.ThingSimple);
                if (!string.IsNullOrEmpty(g_path) && !File.Exists(g_path))
                {
                    fileQueue.AddFile(g_path, asset.xml_file);
                }
            }
        }
    }

    /// <summary>
    /// Builds the pak root, a per-type folder and prefix, the id, an underscore, then the file name
    /// from the URL. Example: ThingRaw, id "42", url "files/chair.ab?e=9" gives root +
    /// "ThingRaw/TR_42_chair.ab". A type not listed gets only root + file name, with no folder or
    /// id. An empty URL logs a warning and returns an empty string, which every caller treats as
    /// "skip".
    /// </summary>
    public static string GetThingLocalFile(string id, string url, RDThingType type)
    {
        if (string.IsNullOrEmpty(url))
        {
            HBLog.Warning("asset file url is null, " + type + ", " + id);
            return string.Empty;
        }

        string path = Utility.GetDLCPakPath();

        if (type == RDThingType.ThingSimple)
        {
            path += "Thing/T_" + id + "_";
        }
        else if (type == RDThingType.ThingRaw)
        {
            path += "ThingRaw/TR_" + id + "_";
        }
        else if (type == RDThingType.ThingGroup)
        {
            path += "ThingGroup/TG_" + id + "_";
        }
        else if (type == RDThingType.WeddingCase)
        {
            path += "WeddingCase/WC_" + id + "_";
        }
        else if (type == RDThingType.WeddingHall)
        {
            path += "WeddingHall/WH_" + id + "_";
        }
        else if (type == RDThingType.Common)
        {
            path += "Common/Common_" + id + "_";
        }
        else if (type == RDThingType.HouseThing)
        {
            path += "HouseThing/HT_" + id + "_";
        }
        else if (type == RDThingType.Texture)
        {
            path += "Texture/Tex_" + id + "_";
        }
        else if (type == RDThingType.Material)
        {
            path += "Material/Mat_" + id + "_";
        }
        else if (type == RDThingType.Music)
        {
            path += "Music/Mus_" + id + "_";
        }

        // A slash at index 0 does not count, so "/x" is appended whole, slash included.
        int pos = url.LastIndexOf('/');
        if (pos > 0)
        {
            // A "?e=" query suffix is cut off so the local name is only the file part. In the
            // example the last slash is at 5 and "?e=" at 14, so Substring(6, 8) yields
            // "chair.ab".
            int pos_q = url.LastIndexOf("?e=");
            if (pos_q > 0)
            {
                path += url.Substring(pos + 1, pos_q - pos - 1);
            }
            else
            {
                path += url.Substring(pos+1);
            }
        }
        else
        {
            path += url;
        }

        return path;
    }

    /// <summary>
    /// Strips the directory and then only the last extension: "a/b/chair.v2.ab" gives "chair.v2". A
    /// name starting with a dot, such as ".ab", is kept whole because the dot must be past index 0.
    /// </summary>
    public static string GetResourceName(string filePath)
    {
        int pos = filePath.LastIndexOf('/');
        pos = (pos >= 0) ? pos + 1 : 0;
        string name = filePath.Substring(pos);
        pos = name.LastIndexOf('.');
        
        if (pos > 0) {
            name = name.Substring(0, pos);
        }
        return name;
    }

    public static bool TextureHasDownload(RequestDataItem item)
    {
        // Starts at false, unlike the other checks, so other types or an empty URL count as not
        // downloaded.
        bool bDown = false;
        if (item.type == RDThingType.Texture || item.type == RDThingType.Material)
        {
            string g_path = GetThingLocalFile(item.id, item.asset_file, item.type);
            if (!string.IsNullOrEmpty(g_path))
            {
                bDown = File.Exists(g_path);
            }
        }

        return bDown;
    }

    public static bool DownloadTexture(RequestDataItem item)
    {
        // Only asset_file is downloaded below; an item with just xml_file passes this check but
        // queues nothing and returns false.
        if (string.IsNullOrEmpty(item.asset_file) && string.IsNullOrEmpty(item.xml_file))
        {
            HBLog.Warning("Warnning -- invalid data: " + item.id);
            return false;
        }

        if (m_DownloadingRDQueue.ContainsKey(item))
        {
            HBLog.Warning("Warnning -- already downloading data: " + item.id);
            return true;
        }

        HBLog.Debug("--> to download data: " + item.id);

        DownloadFileQueue fileQueue = new DownloadFileQueue("tex");
        // Texture and Material files are stored under their own type folders keyed by item id,
        // matching TextureHasDownload.
        if (item.type == RDThingType.Texture || item.type == RDThingType.Material)
        {
            string g_path = GetThingLocalFile(item.id, item.asset_file, item.type);
            if (!string.IsNullOrEmpty(g_path) && !File.Exists(g_path))
            {
                fileQueue.AddFile(g_path, item.asset_file);
            }
        }

        if (fileQueue.GetFileNum() > 0)
        {
            item.downstate = RDThingState.Downloading;
            fileQueue.StartDownloadAsync();
            
            m_DownloadingRDQueue.Add(item, fileQueue);
            return true;
        }

        return false;
    }

    public static bool HallHasDownload(RDHallItem item, bool bWhole=false)
    {
        // Layout halls use xml_file as their main file, other halls use asset_file. With bWhole, a
        // WeddingHall also needs its lightmap file and, when set, its app_xml.
        bool bDown = true;

        string xml_file = (item.is_layout) ? item.xml_file : item.asset_file;
        string g_path = GetThingLocalFile(item.id, xml_file, item.type);
        if (!string.IsNullOrEmpty(g_path))
        {
            bDown = File.Exists(g_path);
        }

        if (bWhole && bDown)
        {
            if (item.type == RDThingType.WeddingHall)
            {
                // A plain hall keeps its lightmap under its own id; a layout flagged
                // is_layout_hall keeps it under layout_hall_id; any other layout has no lightmap
                // to check.
                if (!item.is_layout || item.is_layout_hall)
                {
                    g_path = GetThingLocalFile(item.is_layout ? item.layout_hall_id : item.id, item.asset_file_lm, item.type);
                    if (!string.IsNullOrEmpty(g_path))
                    {
                        bDown = File.Exists(g_path);
                    }
                }

                if (!string.IsNullOrEmpty(item.app_xml))
                {
                    // app_xml is known to be non-empty here, so the path is never empty.
                    g_path = GetThingLocalFile(item.id, item.app_xml, item.type);
                    bDown = File.Exists(g_path);
                }
            }
        }

        return bDown;
    }

    public static bool DownloadHall(RDHallItem item)
    {
        // Uses the same main-file choice as HallHasDownload, so a hall without that URL is
        // rejected before anything is queued.
        string xml_file = (item.is_layout)? item.xml_file : item.asset_file;
        if(string.IsNullOrEmpty(xml_file))
        {
            HBLog.Warning("Warnning -- invalid thing: " + item.id);
            return false;
        }

        if (m_DownloadingRDQueue.ContainsKey(item))
        {
            HBLog.Warning("Warnning -- already downloading hall: " + item.id);
            return true;
        }

        HBLog.Debug("--> to download hall: " + item.id);

        DownloadFileQueue fileQueue = new DownloadFileQueue("hall");
        DownloadHallFilesToQueue(item, fileQueue);

        if (fileQueue.GetFileNum() > 0)
        {
            item.downstate = RDThingState.Downloading;
            fileQueue.StartDownloadAsync();

            m_DownloadingRDQueue.Add(item, fileQueue);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Queues the hall's main file, its WeddingHall extras, the xml and raw assets of its listed
    /// things and, when forHouseAsset is set for a layout, the house asset bundles. Only
    /// GameDownloadCase passes forHouseAsset.
    /// </summary>
    private static void DownloadHallFilesToQueue(RDHallItem item, DownloadFileQueue fileQueue, bool forHouseAsset=false)
    {
        string xml_file = (item.is_layout) ? item.xml_file : item.asset_file;
        string g_path = GetThingLocalFile(item.id, xml_file, item.type);
        if (!string.IsNullOrEmpty(g_path) && !File.Exists(g_path))
        {
            fileQueue.AddFile(g_path, xml_file);
        }

        // Extras are skipped when the main path could not be built.
        if (item.type == RDThingType.WeddingHall && !string.IsNullOrEmpty(g_path))
        {
            // A layout that is also a hall pulls the fill asset and lightmap of the hall it points
            // to, keyed by layout_hall_id rather than the item's own id.
            if (item.is_layout && item.is_layout_hall)
            {
                string fill_path = GetThingLocalFile(item.layout_hall_id, item.asset_file, item.type);
                if (!string.IsNullOrEmpty(fill_path) && !File.Exists(fill_path))
                {
                    fileQueue.AddFile(fill_path, item.asset_file);
                }

                string lm_path = GetThingLocalFile(item.layout_hall_id, item.asset_file_lm, item.type);
                if (!string.IsNullOrEmpty(lm_path) && !File.Exists(lm_path))
                {
                    fileQueue.AddFile(lm_path, item.asset_file_lm);
                }
            }
            else if (!item.is_layout)
            {
                string lm_path = GetThingLocalFile(item.id, item.asset_file_lm, item.type);
                if (!string.IsNullOrEmpty(lm_path) && !File.Exists(lm_path))
                {
                    fileQueue.AddFile(lm_path, item.asset_file_lm);
                }
            }

            if (!string.IsNullOrEmpty(item.app_xml))
            {
                g_path = GetThingLocalFile(item.id, item.app_xml, item.type);
                if (!File.Exists(g_path))
                {
                    fileQueue.AddFile(g_path, item.app_xml);
                }
            }
        }

        //thing list: could be layout && without thing
        foreach (KeyValuePair<string, RDThingAsset> kvp in item.thingList)
        {
            RDThingAsset asset = kvp.Value;

            // Each thing's xml goes under the folder of its own type, keyed by the dictionary key;
            // simple things also need their shared raw asset.
            g_path = GetThingLocalFile(kvp.Key, asset.xml_file, asset.type);
            if (!string.IsNullOrEmpty(g_path) && !File.Exists(g_path))
            {
                fileQueue.AddFile(g_path, asset.xml_file);
            }

            if (asset.type == RDThingType.ThingSimple)
            {
                string asset_file = GetThingLocalFile(asset.raw_id, asset.asset_file, RDThingType.ThingRaw);
                if (!string.IsNullOrEmpty(asset_file) && !File.Exists(asset_file))
                {
                    fileQueue.AddFile(asset_file, asset.asset_file);
                }
            }
        }
        
        // Collects the bundle names registered for each comma-separated style, skipping unknown
        // styles and duplicates, then adds "norm" if missing. Example: styles "a,b" with a to [x,
        // norm] and b to [x, y] gives [x, norm, y]. Styles are not trimmed, so "a, b" looks up "
        // b".
        if (forHouseAsset && item.is_layout)
        {
            List<string> abFiles = new List<string>();

            if (!string.IsNullOrEmpty(item.house_styles))
            {
                string[] styles = item.house_styles.Split(',');
                foreach (string style in styles)
                {
                    List<string> styleABFiles = null;
                    if (houseStyleABList.TryGetValue(style, out styleABFiles))
                    {
                        foreach (string abfile in styleABFiles)
                        {
                            if(!abFiles.Contains(abfile))
                            {
                                abFiles.Add(abfile);
                            }
                        }
                    }
                }
            }

            if (!abFiles.Contains("norm"))
            {
                abFiles.Add("norm");
            }
                
            foreach (string file_name in abFiles)
            {
                HBLog.Info("- house thing ab: " + file_name);

                string ab_file = RequestData.GetHouseThingUrl(file_name);
                string asset_file = GetThingLocalFile(file_name, ab_file, RDThingType.HouseThing);
                if (!string.IsNullOrEmpty(asset_file) && !File.Exists(asset_file))
                {
                    fileQueue.AddFile(asset_file, ab_file);
                }
            }
        }   
    }

    public static bool CaseHasDownload(RDCaseItem item, bool bWhole=false)
    {
        // Starts at true like HasDownload. With bWhole a WeddingCase also needs its whole hall
        // and, for each thing, its xml plus the raw asset of simple things, stopping at the first
        // missing file.
        bool bDown = true;        
        string g_path = GetThingLocalFile(item.id, item.xml_file, item.type);
        if (!string.IsNullOrEmpty(g_path))
        {
            bDown = File.Exists(g_path);
        }

        if (bWhole && bDown)
        {
            if (item.type == RDThingType.WeddingCase)
            {
                bDown = HallHasDownload(item.hallItem, true);

                if (bDown)
                {
                    foreach (KeyValuePair<string, RDThingAsset> kvp in item.thingList)
                    {
                        RDThingAsset asset = kvp.Value;

                        g_path = GetThingLocalFile(kvp.Key, asset.xml_file, asset.type);
                        if (!string.IsNullOrEmpty(g_path))
                        {
                            bDown = File.Exists(g_path);
                        }

                        if (bDown && asset.type == RDThingType.ThingSimple)
                        {
                            g_path = GetThingLocalFile(asset.raw_id, asset.asset_file, RDThingType.ThingRaw);
                            if (!string.IsNullOrEmpty(g_path))
                            {
                                bDown = File.Exists(g_path);
                            }
                        }

                        if (!bDown)
                            break;
                    }
                }
            }
        }

        return bDown;
    }

    /// <summary>
    /// Fetches case info only when thingList is empty, treating a filled list as already loaded,
    /// then fetches layout info when the case's hall is a layout. isSuccess is reset to true first
    /// and holds the last request's result, so read it after the coroutine ends.
    /// </summary>
    public static IEnumerator CaseCheckForUpdate(RDCaseItem item, int house_id=0, bool isAppHouseId=false)
    {
        HBLog.Debug("--> to check case update: " + item.id + " house: " + house_id);

        isSuccess = true;
        if (item.thingList.Count == 0)
        {
            RequestData rd = new RequestData();
            yield return rd.RequestCaseInfo(item, house_id, isAppHouseId);
            isSuccess = rd.isSuccess;

            // Layout info is requested only after the case info succeeded, since the case request
            // is what can supply hallItem.
            if (rd.isSuccess && item.hallItem!=null && item.hallItem.is_layout)
            {
                yield return rd.RequestHallLayoutInfo(item.hallItem);
                isSuccess = rd.isSuccess;
            }
        }
        else
        {
            // Every path yields at least once, even when nothing needs fetching.
            yield return null;
        }
    }

    /// <summary>
    /// Same pattern as CaseCheckForUpdate for a single hall layout: request only when thingList is
    /// empty, result left in isSuccess.
    /// </summary>
    public static IEnumerator HallLayoutForUpdate(RDHallItem item)
    {
        HBLog.Debug("--> to check hall layout update: " + item.id);

        isSuccess = true;
        if (item.thingList.Count == 0)
        {
            RequestData rd = new RequestData();
            yield return rd.RequestHallLayoutInfo(item);
            isSuccess = rd.isSuccess;
        }
        else
        {
            yield return null;
        }
    }

    /// <summary>
    /// Queues the case xml, the hall files without house bundles, and every thing's xml and raw
    /// asset into one queue tracked in the shared dictionary.
    /// </summary>
    public static bool DownloadCase(RDCaseItem item)
    {
        if(string.IsNullOrEmpty(item.xml_file))
        {
            HBLog.Warning("Warnning -- invalid thing: " + item.id);
            return false;
        }

        if (m_DownloadingRDQueue.ContainsKey(item))
        {
            HBLog.Warning("Warnning -- already downloading case: " + item.id);
            return true;
        }

        HBLog.Debug("--> to download case: " + item.id + " | " + item.thingList.Count);
        
        DownloadFileQueue fileQueue = new DownloadFileQueue("case");
        string g_path = GetThingLocalFile(item.id, item.xml_file, item.type);
        if (!string.IsNullOrEmpty(g_path) && !File.Exists(g_path))
        {
            fileQueue.AddFile(g_path, item.xml_file);
        }

        // The hall is optional here; when absent, only the case and thing files are queued.
        if (item.hallItem != null)
        {
            DownloadHallFilesToQueue(item.hallItem, fileQueue);
        }

        foreach (KeyValuePair<string, RDThingAsset> kvp in item.thingList)
        {
            RDThingAsset asset = kvp.Value;

            g_path = GetThingLocalFile(kvp.Key, asset.xml_file, asset.type);
            if (!string.IsNullOrEmpty(g_path) && !File.Exists(g_path))
            {
                fileQueue.AddFile(g_path, asset.xml_file);
            }

            if (asset.type == RDThingType.ThingSimple)
            {
                string asset_file = GetThingLocalFile(asset.raw_id, asset.asset_file, RDThingType.ThingRaw);
                if (!string.IsNullOrEmpty(asset_file) && !File.Exists(asset_file))
                {
                    fileQueue.AddFile(asset_file, asset.asset_file);
                }
            }
        }

        if (fileQueue.GetFileNum() > 0)
        {
            item.downstate = RDThingState.Downloading;
            fileQueue.StartDownloadAsync();

            m_DownloadingRDQueue.Add(item, fileQueue);            
            return true;
        }

        // Unlike the other download methods, a case with nothing missing is marked HasDown right
        // away.
        item.downstate = RDThingState.HasDown;
        return false;
    }

    //return true: still downloading
    public static bool UpdateCase(RDCaseItem item) {
        // Case downloads sit in the same dictionary as things, so the shared update logic applies.
        return UpdateThing(item);
    }

    /// <summary>
    /// Queues for GameDownloadCase, split by kind: xml, raw assets, hall files, music. They are not
    /// in m_DownloadingRDQueue, so the duplicate check and CancelAllDownload do not see them.
    /// </summary>
    private static DownloadFileQueue gameFileQueue1 = null;
    private static DownloadFileQueue gameFileQueue2 = null;
    private static DownloadFileQueue gameFileQueue3 = null;
    private static DownloadFileQueue gameFileQueue4 = null;

    public static bool GameDownloadCase(RDCaseItem item)
    {
        if (string.IsNullOrEmpty(item.xml_file))
        {
            HBLog.Warning("Warnning -- invalid thing: " + item.id);
            return false;
        }

        if (m_DownloadingRDQueue.ContainsKey(item))
        {
            HBLog.Warning("Warnning -- already downloading case: " + item.id);
            return true;
        }

        HBLog.Debug("--> to download case: " + item.id + " | " + item.thingList.Count);

        // Each call replaces all four queues; queues from an earlier call are only dropped from
        // these fields, not cancelled here.
        gameFileQueue1 = new DownloadFileQueue("xml");
        gameFileQueue2 = new DownloadFileQueue("asset");
        gameFileQueue3 = new DownloadFileQueue("hall");
        gameFileQueue4 = new DownloadFileQueue("music");
        
        string g_path = GetThingLocalFile(item.id, item.xml_file, item.type);
        if (!string.IsNullOrEmpty(g_path) && !File.Exists(g_path))
        {
            gameFileQueue1.AddFile(g_path, item.xml_file);
        }

        if (!string.IsNullOrEmpty(item.musicPath))
        {
            string music_file = GetThingLocalFile(item.id, item.musicPath, RDThingType.Music);
            if (!string.IsNullOrEmpty(music_file) && !File.Exists(music_file))
            {
                gameFileQueue4.AddFile(music_file, item.musicPath);
            }
        }

        // forHouseAsset is true, so a layout hall also pulls the house asset bundles for its
        // styles.
        DownloadHallFilesToQueue(item.hallItem, gameFileQueue3, true);

        foreach (KeyValuePair<string, RDThingAsset> kvp in item.thingList)
        {
            RDThingAsset asset = kvp.Value;

            g_path = GetThingLocalFile(kvp.Key, asset.xml_file, asset.type);
            if (!string.IsNullOrEmpty(g_path) && !File.Exists(g_path))
            {
                gameFileQueue1.AddFile(g_path, asset.xml_file);
            }

            if (asset.type == RDThingType.ThingSimple)
            {
                string asset_file = GetThingLocalFile(asset.raw_id, asset.asset_file, RDThingType.ThingRaw);
                if (!string.IsNullOrEmpty(asset_file) && !File.Exists(asset_file))
                {
                    gameFileQueue2.AddFile(asset_file, asset.asset_file);
                }
            }
        }

        // Only queues with files are started; GameUpdateCase skips empty ones by their file count.
        if(gameFileQueue1.GetFileNum() > 0 || gameFileQueue2.GetFileNum() > 0 || gameFileQueue3.GetFileNum() > 0 || gameFileQueue4.GetFileNum() > 0)
        {
            item.downstate = RDThingState.Downloading;
            if (gameFileQueue1.GetFileNum() > 0)
            {
                gameFileQueue1.StartDownloadAsync();
            }
            if (gameFileQueue2.GetFileNum() > 0)
            {
                gameFileQueue2.StartDownloadAsync();
            }
            if (gameFileQueue3.GetFileNum() > 0)
            {
                gameFileQueue3.StartDownloadAsync();
            }
            if (gameFileQueue4.GetFileNum() > 0)
            {
                gameFileQueue4.StartDownloadAsync();
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Averages progress over the non-empty queues among the first three, counting a finished queue
    /// as 1: xml done, assets at 0.5 and no hall files gives (1 + 0.5) / 2 = 0.75. The music queue
    /// is neither polled nor counted. The four queue fields must already be set by
    /// GameDownloadCase.
    /// </summary>
    public static bool GameUpdateCase(RDCaseItem item)
    {
        float downprogress = 0;
        int num = 0;

        bool bDone = true;
        if (gameFileQueue1.GetFileNum() > 0)
        {
            // A queue that is already done is not updated again.
            if (gameFileQueue1.IsDone)
            {
                downprogress += 1;
            }
            else
            {
                gameFileQueue1.Update();
                downprogress += gameFileQueue1.downloadProgresss;

                // Rechecked after Update, so a queue that finishes during this call stops blocking
                // completion.
                if (!gameFileQueue1.IsDone)
                {
                    bDone = false;
                }
            }
            num++;
        }

        if (gameFileQueue2.GetFileNum() > 0)
        {
            if (gameFileQueue2.IsDone)
            {
                downprogress += 1;
            }
            else
            {
                gameFileQueue2.Update();
                downprogress += gameFileQueue2.downloadProgresss;

                if (!gameFileQueue2.IsDone)
                {
                    bDone = false;
                }
            }
            num++;
        }

        if (gameFileQueue3.GetFileNum() > 0)
        {
            if (gameFileQueue3.IsDone)
            {
                downprogress += 1;
            }
            else
            {
                gameFileQueue3.Update();
                downprogress += gameFileQueue3.downloadProgresss;

                if (!gameFileQueue3.IsDone)
                {
                    bDone = false;
                }
            }
            num++;
        }

        if (num > 0)
        {
            item.downprogress = downprogress / num;
        }

        if (bDone)
        {
            item.downstate = RDThingState.HasDown;
        }

        // When every counted queue is done the item becomes HasDown and false is returned.
        return (item.downstate == RDThingState.Downloading);
    }

    public static int GameFileNum()
    {
        // Counts files across the first three queues only; the music queue is left out, as it is
        // in GameDownloadedNum and GameErrorNum.
        return gameFileQueue1.GetFileNum() + gameFileQueue2.GetFileNum() + gameFileQueue3.GetFileNum();
    }

    public static int GameDownloadedNum()
    {
        return gameFileQueue1.GetDownloadedNum() + gameFileQueue2.GetDownloadedNum() + gameFileQueue3.GetDownloadedNum();
    }

    public static int GameErrorNum()
    {
        return gameFileQueue1.GetErrorNum() + gameFileQueue2.GetErrorNum() + gameFileQueue3.GetErrorNum();
    }

    public static void CancelAllDownload()
    {
        // Asks each tracked queue to cancel, then forgets all of them. Items keep their downstate,
        // so an item left as Downloading makes UpdateThing return true for it from then on.
        foreach (KeyValuePair<RequestDataItem, DownloadFileQueue> kvp in m_DownloadingRDQueue)
        {
            DownloadFileQueue queue = kvp.Value;
            queue.ToCancel();
        }
        m_DownloadingRDQueue.Clear();
    }
        
    /// <summary>
    /// Can append to a caller's queue, and with startDownload false the caller can add more files
    /// before starting it. The queue is returned even when empty and is not tracked in the
    /// dictionary, so the caller must poll it.
    /// </summary>
    public static DownloadFileQueue DownloadCommon(List<RDCommonItem> itemList, DownloadFileQueue fileQueue=null, bool startDownload=true)
    {
        if(fileQueue==null)
            fileQueue = new DownloadFileQueue("common");
                
        foreach (RDCommonItem item in itemList)
        {
            string g_path = GetThingLocalFile(item.id, item.asset_file, item.type);
            if (!string.IsNullOrEmpty(g_path) && !File.Exists(g_path))
            {
                fileQueue.AddFile(g_path, item.asset_file);
            }
        }

        HBLog.Info("--> to download common: " + itemList.Count + " | " + fileQueue.GetFileNum());

        if (fileQueue.GetFileNum() > 0 && startDownload)
        {
            fileQueue.StartDownloadAsync();
        }

        return fileQueue;
    }

    public static DownloadFileQueue DownloadHouseThing(List<RDHouseThingItem> itemList, bool isWhole=true, DownloadFileQueue fileQueue=null, bool startDownload=true)
    {
        if(fileQueue==null)
            fileQueue = new DownloadFileQueue("house");
        
        foreach (RDHouseThingItem item in itemList)
        {
            // When isWhole is false, only the items named "styleconfig" and "outside" are queued.
            if(isWhole || item.name=="styleconfig" || item.name == "outside")
            {
            // House things are keyed by item.name rather than by an id.
            string g_path = GetThingLocalFile(item.name, item.asset_file, item.type);
            if (!string.IsNullOrEmpty(g_path) && !File.Exists(g_path))
            {
                fileQueue.AddFile(g_path, item.asset_file);
            }
            }
        }

        HBLog.Info("--> to download house thing: " + itemList.Count + " | " + fileQueue.GetFileNum());

        if (fileQueue.GetFileNum() > 0 && startDownload)
        {
            fileQueue.StartDownloadAsync();
        }

        return fileQueue;
    }
    
    /// <summary>
    /// Maps a style name to its asset bundle names; DownloadHallFilesToQueue reads it when pulling
    /// house assets for a layout.
    /// </summary>
    private static Dictionary<string, List<string>> houseStyleABList = new Dictionary<string, List<string>>();

    public static void ClearHouseStyleABList()
    {
        houseStyleABList.Clear();
    }

    public static void AddHouseStyleABFiles(string styleName, List<string> abFiles)
    {
        // The first list registered for a style wins until ClearHouseStyleABList runs. The list is
        // stored by reference, so later changes to it by the caller show up here.
        if (!houseStyleABList.ContainsKey(styleName))
        {
            houseStyleABList.Add(styleName, abFiles);
        }
    }
}
