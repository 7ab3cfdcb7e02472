/*
 * Uploads content built in the client to a web API as Unity coroutines, and offers a few related
 * account and sharing calls. A lazily created singleton holds one shared set of status fields, so
 * only one tracked operation runs at a time. PostData, FavoriteThing, CaseQRCode, CaseShare and
 * FogetPsw each refuse to start while isUploading is set, and callers poll IsDone, IsFailed,
 * GetErrorInfo and GetReturnId until IsDone returns true, which also releases the lock. PostData
 * first uploads local temp files (cover image, XML asset, optional painting, app image and JSON)
 * and keeps the returned remote paths in fields, then sends those paths with the item fields to a
 * type-specific create or update endpoint. SubmitDebug runs outside the lock and uploads the log
 * and the temp XML before reporting their paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using LitJson;

/// <summary>
/// The state is per instance but is reached through Instance, so all callers share one set of flags
/// and remote paths.
/// </summary>
public class AsyncThingUpload
{
    //单例对象
    private static AsyncThingUpload _instance = null;
    /// <summary>
    /// Creates the instance on first access and makes sure persistentDataPath/Temp exists first, so
    /// the Temp*FilePath locations have a directory; the directory check runs only on that first
    /// access.
    /// </summary>
    public static AsyncThingUpload Instance
    {
        get
        {
            if (_instance == null)
            {
                if (!Directory.Exists(Application.persistentDataPath + "/Temp/"))
                {
                    Directory.CreateDirectory(Application.persistentDataPath + "/Temp/");
                }
                _instance = new AsyncThingUpload();
            }
            return _instance;
        }
    }
    //外部调用参数
    private bool isUploading = false;
    /// <summary>
    /// Set only at the end of a tracked coroutine; IsDone reads it and, once it is true, clears
    /// isUploading.
    /// </summary>
    private bool isDone = false;
    /// <summary>
    /// Set by any failing validation, upload or response step; PostData checks it between steps, so
    /// the first failure skips the rest.
    /// </summary>
    private bool isFailed = false;
    /// <summary>
    /// Message for the caller: preset to a success text at start, then replaced by a local error
    /// text or by the server's info field.
    /// </summary>
    private string retInfo = string.Empty;
    /// <summary>
    /// Holds the id of the created or updated item after PostData, or the QR code url after
    /// CaseQRCode.
    /// </summary>
    private string retId = string.Empty;
    //内部调用属性
    private string cover_file = string.Empty;
    /// <summary>
    /// Remote paths returned by the upload endpoints for the current PostData run; cleared at its
    /// start and read by the Post* request builders.
    /// </summary>
    private string asset_file = string.Empty;
    /// <summary>
    /// Stays empty unless importPaintingFile is set or PostHallLayout extracts a path from
    /// data.painting_file.
    /// </summary>
    private string painting_file = string.Empty;
    private string app_hall_image_file = string.Empty;
    private string app_hall_txt_file = string.Empty;//json文件
    private bool hasImportPaintingFile = false;//是否有导入绘制图片
    /// <summary>
    /// PostData never resets this, so a value set for one upload stays in effect for the next until
    /// it is changed.
    /// </summary>
    public bool importPaintingFile
    {
        get { return hasImportPaintingFile; }
        set { hasImportPaintingFile = value; }
    }
    /// <summary>
    /// Remote path of the last UploadDebugFile call; cleared at the start of each call, so a failed
    /// upload leaves it empty.
    /// </summary>
    private string debug_file = string.Empty;
    //对外调用方法
    public System.Collections.IEnumerator PostData(PostDataItem data)
    {
        // Runs one upload: validates by type, uploads files in a fixed order, then posts the
        // record. It returns at once, without touching any state, when another tracked call is in
        // progress or the name is empty, so the status getters then still describe the previous
        // operation.
        if (isUploading)
        {
            yield break;
        }
        if (string.IsNullOrEmpty(data.name))
        {
            yield break;
        }
        // From here on isUploading stays true until a caller reads IsDone after the run, or
        // ForceReset is called.
        isUploading = true;
        isDone = false;
        isFailed = false;
        retInfo = "上传成功";
        retId = string.Empty;
        // A non-empty data.cover is taken as an already uploaded remote path, and the cover upload
        // below is skipped.
        cover_file = data.cover;
        asset_file = string.Empty;
        painting_file = string.Empty;
        app_hall_image_file = string.Empty;
        app_hall_txt_file = string.Empty;
        // Validation sets isFailed but does not return, so isDone is still set at the end and
        // pollers see a finished, failed run.
        if (data.type == PDThingType.Material)
        {
            if (data.name.Length < 1 || data.category_id < 1 || string.IsNullOrEmpty(data.raw_id))
            {
                isFailed = true;
                retInfo = "参数错误";
            }
        }
        else if (data.type == PDThingType.ThingGroup)
        {
            if (data.name.Length < 1 || data.category_id < 1 || data.childs.Count < 1 )
            {
                isFailed = true;
                retInfo = "参数错误";
            }
            else if (!string.IsNullOrEmpty(data.id) && data.childs.Contains(data.id))
            {
                // An existing group may not list its own id among its children.
                HBLog.Error("! ThingGroup can't include itself - " + data.id);
                isFailed = true;
                retInfo = "不能将素材保存为组合素材";
            }
        }
        else if (data.type == PDThingType.WeddingCase)
        {
            if (data.name.Length < 1 || data.category_id < 1 )
            {
                isFailed = true;
                retInfo = "参数错误";
            }
        }
        else if (data.type == PDThingType.HallLayout)
        {
            // Hall layouts are checked for a hotel name instead of a category id.
            if (data.name.Length < 1 || data.hotel_name.Length < 1)
            {
                isFailed = true;
                retInfo = "参数错误";
            }
        }
        // The order matters: each step stores a remote path in a field that the final post reads,
        // and each later step runs only if all earlier ones succeeded.
        if (!isFailed)
        {
            // For a hall layout the cover comes from the Hall2D cover file rather than the normal
            // cover file.
            if (string.IsNullOrEmpty(cover_file))
            {
                yield return UploadCoverFile(data.type == PDThingType.HallLayout);
            }
            if (!isFailed)
            {
                yield return UploadAssetFile();
            }
            // The same isHall2D flag is passed, but the painting flag overrides the file choice
            // inside UploadCoverFile.
            if (!isFailed && importPaintingFile)
            {
                yield return UploadCoverFile(data.type == PDThingType.HallLayout, true);
            }
            if (!isFailed && data.has_app_hall_image)
            {
                yield return UploadCoverFile(data.type == PDThingType.HallLayout, false, true);
            }
            // The app JSON goes to the same endpoint as the XML asset and its path lands in
            // app_hall_txt_file.
            if (!isFailed && data.has_app_hall_txt)
            {
                yield return UploadAssetFile(true);
            }
        }
        // One endpoint is called per type; a type outside these four gets its files uploaded but
        // no record request.
        if (!isFailed)
        {
            if (data.type == PDThingType.WeddingCase)
            {
                yield return PostCase(data);
            }
            else if (data.type == PDThingType.ThingGroup)
            {
                yield return PostThingGroup(data);
            }
            else if (data.type == PDThingType.Material)
            {
                yield return PostThingSimple(data);
            }
            else if (data.type == PDThingType.HallLayout)
            {
                yield return PostHallLayout(data);
            }
        }
        // Reached on every path that got past the early exits, whether the run failed or not.
        isDone = true;
    }
    /// <summary>
    /// Does not clear itself; a finished run still reports true until IsDone is read.
    /// </summary>
    public bool IsUploading()
    {
        return isUploading;
    }
    /// <summary>
    /// Polling this is what ends a run: the first call that sees isDone true also clears
    /// isUploading, which lets the next tracked call start. isDone itself stays true until the next
    /// run resets it.
    /// </summary>
    public bool IsDone()
    {
        if (isDone && isUploading)
            isUploading = false;
        return isDone;
    }
    public bool IsFailed()
    {
        return isFailed;
    }
    /// <summary>
    /// Holds the server's info text after any request that returned parseable JSON, even on
    /// success.
    /// </summary>
    public string GetErrorInfo()
    {
        return retInfo;
    }
    /// <summary>
    /// Its meaning depends on the last call: an item id after PostData, a QR code url after
    /// CaseQRCode.
    /// </summary>
    public string GetReturnId()
    {
        return retId;
    }
    //内部调用方法
    private System.Collections.IEnumerator PostThingSimple(PostDataItem data)
    {
        // Creates or updates a single material. A positive numeric data.id selects PUT to the add
        // url with the id appended; otherwise a POST creates a new record. Example: id "42" gives
        // a PUT to the add url followed by 42 and the extra info, and on success retId becomes
        // "42" without reading any id from the response.
        bool isPut = false;
        string url = MyGlobal.API_ThingSimpleAddUrl;
        string id = data.id;
        if (!string.IsNullOrEmpty(id) && Int32.Parse(id) > 0)
        {
            isPut = true;
            url += id;
        }
        // Each field below starts with '&' and is appended after the text GetHttpExtraInfo
        // returns.
        url += Utility.GetHttpExtraInfo();
        string postData = "&type=1";
        // Only user text is percent-encoded; cover_file and asset_file are server-returned paths
        // appended as they are.
        postData += "&name=" + EscapeQueryValue(data.name);
        postData += "&category_id=" + data.category_id;
        postData += "&cover=" + cover_file;
        postData += "&asset_file=" + asset_file;
        postData += "&asset_name=uploadsimple.xml";
        // record_id carries the single raw_id checked in PostData.
        postData += "&record_id=" + data.raw_id;
        // The body string is only a placeholder word; all data travels in the URL built above.
        UnityWebRequest www = isPut ? UnityWebRequest.Put(url + postData, "put") : UnityWebRequest.Post(url + postData, "post");
        www.SetRequestHeader("Halo-App", "client");
        www.SetRequestHeader("Authorization", "Bearer " + MySettings.token);
        yield return www.SendWebRequest();
        // isNetworkError covers transport failures; a response with any HTTP status is parsed
        // below as JSON.
        if (www.isNetworkError)
        {
            HBLog.Error(www.error + " >> " + www.downloadHandler.text);
            isFailed = true;
            retInfo = "网络错误";
        }
        else
        {
            HBLog.Debug(">> " + www.downloadHandler.text);
            try
            {
                // The server answers with iRet, info and, for a create, data.id; iRet 1 means
                // success. A missing key or a wrong type throws, and the catch turns that into a
                // failure.
                JsonData jd = JsonMapper.ToObject(www.downloadHandler.text);
                int iRet = (int)jd["iRet"];
                retInfo = (string)jd["info"];
                if (iRet != 1)
                {
                    HBLog.Warning("error: " + (string)jd["info"]);
                    isFailed = true;
                }
                else if (isPut)
                {
                    retId = id;
                }
                else
                {
                    // The numeric id is converted to text: data.id 1057 gives retId "1057".
                    retId = string.Empty + (int)jd["data"]["id"];
                }
            }
            catch (Exception ex)
            {
                HBLog.Error(ex.Message);
                isFailed = true;
                retInfo = "素材上传返回异常";
            }
        }
    }
    /// <summary>
    /// Uses the same request and response handling as PostThingSimple, but for a group: type=2, a
    /// different asset name, and record_id holding the child ids joined with commas.
    /// </summary>
    private System.Collections.IEnumerator PostThingGroup(PostDataItem data)
    {
        bool isPut = false;
        string url = MyGlobal.API_ThingGroupAddUrl;
        string id = data.id;
        if (!string.IsNullOrEmpty(id) && Int32.Parse(id) > 0)
        {
            isPut = true;
            url += id;
        }
        url += Utility.GetHttpExtraInfo();
        string child_ids = string.Empty;
        // Joins the ids without a trailing comma: ["12","34","5"] gives "12,34,5". PostData has
        // already rejected an empty list.
        for (int i = 0; i < data.childs.Count; i++)
        {
            if (i == 0)
                child_ids = data.childs[i];
            else
                child_ids += "," + data.childs[i];
        }
        string postData = "&type=2";
        postData += "&name=" + EscapeQueryValue(data.name);
        postData += "&category_id=" + data.category_id;
        postData += "&cover=" + cover_file;
        postData += "&asset_file=" + asset_file;
        postData += "&asset_name=uploadgroup.xml";
        postData += "&record_id=" + child_ids;
        UnityWebRequest www = isPut ? UnityWebRequest.Put(url + postData, "put") : UnityWebRequest.Post(url + postData, "post");
        www.SetRequestHeader("Halo-App", "client");
        www.SetRequestHeader("Authorization", "Bearer " + MySettings.token);
        yield return www.SendWebRequest();
        if (www.isNetworkError)
        {
            HBLog.Error(www.error + " >> " + www.downloadHandler.text);
            isFailed = true;
            retInfo = "网络错误";
        }
        else
        {
            HBLog.Debug(">> " + www.downloadHandler.text);
            try
            {
                JsonData jd = JsonMapper.ToObject(www.downloadHandler.text);
                int iRet = (int)jd["iRet"];
                retInfo = (string)jd["info"];
                if (iRet != 1)
                {
                    HBLog.Warning("error: " + (string)jd["info"]);
                    isFailed = true;
                }
                else if (isPut)
                {
                    retId = id;
                }
                else
                {
                    retId = string.Empty + (int)jd["data"]["id"];
                }
            }
            catch (Exception ex)
            {
                HBLog.Error(ex.Message);
                isFailed = true;
                retInfo = "素材上传返回异常";
            }
        }
    }
    /// <summary>
    /// Posts a wedding case built from the uploaded cover and asset plus its material ids. This is
    /// the only post method that checks childs itself, so an empty case fails after the files were
    /// already uploaded.
    /// </summary>
    private System.Collections.IEnumerator PostCase(PostDataItem data)
    {
        bool isPut = false;
        string url = MyGlobal.API_CaseAddUrl;
        if (data.childs.Count < 1)
        {
            isFailed = true;
            retInfo = "请增加素材到婚礼方案";
            yield break;
        }
        string id = data.id;
        if (!string.IsNullOrEmpty(id) && Int32.Parse(id) > 0)
        {
            isPut = true;
            url += id;
        }
        url += Utility.GetHttpExtraInfo();
        string child_ids = string.Empty;
        for (int i = 0; i < data.childs.Count; i++)
        {
            if (i == 0)
                child_ids = data.childs[i];
            else
                child_ids += "," + data.childs[i];
        }
        // data.hall_id goes into exactly one of two fields, chosen by hall_is_layout, and the
        // other gets "0". Example: hall_id "7" with hall_is_layout true sends hall_id=0,
        // hall_type=1, house_id=7; with false it sends hall_id=7, hall_type=0, house_id=0.
        string hall_id = (!data.hall_is_layout) ? data.hall_id : "0";
        string house_id = (data.hall_is_layout) ? data.hall_id : "0";
        string postData = "&hall_id=" + hall_id;
        postData += "&hall_type=" + (data.hall_is_layout ? "1" : "0");
        postData += "&house_id=" + house_id;
        postData += "&name=" + EscapeQueryValue(data.name);
        postData += "&description=" + EscapeQueryValue(data.description);
        postData += "&category_id=" + data.category_id;
        postData += "&cover=" + cover_file;
        postData += "&asset_file=" + asset_file;
        postData += "&asset_name=uploadcase.xml";
        // Child ids are sent as material_id here, not as record_id.
        postData += "&material_id=" + child_ids;
        UnityWebRequest www = isPut ? UnityWebRequest.Put(url + postData, "put") : UnityWebRequest.Post(url + postData, "post");
        www.SetRequestHeader("Halo-App", "client");
        www.SetRequestHeader("Authorization", "Bearer " + MySettings.token);
        yield return www.SendWebRequest();
        if (www.isNetworkError)
        {
            HBLog.Error(www.error + " >> " + www.downloadHandler.text);
            isFailed = true;
            retInfo = "网络错误";
        }
        else
        {
            HBLog.Debug(">> " + www.downloadHandler.text);
            try
            {
                JsonData jd = JsonMapper.ToObject(www.downloadHandler.text);
                int iRet = (int)jd["iRet"];
                retInfo = (string)jd["info"];
                if (iRet != 1)
                {
                    HBLog.Warning("error: " + (string)jd["info"]);
                    isFailed = true;
                }
                else if (isPut)
                {
                    retId = id;
                }
                else
                {
                    retId = string.Empty + (int)jd["data"]["id"];
                }
            }
            catch (Exception ex)
            {
                HBLog.Error(ex.Message);
                isFailed = true;
                retInfo = "方案上传返回异常";
            }
        }
    }
    /// <summary>
    /// Posts a hall layout with three comma-joined id lists (childs, mat_childs and tex_childs),
    /// sent as material_id, ball_id and texture_id. Unlike the other types, its name and hotel go
    /// in the hall and hotel fields, and it adds optional painting and app image paths plus the
    /// table count and the app JSON path.
    /// </summary>
    private System.Collections.IEnumerator PostHallLayout(PostDataItem data)
    {
        bool isPut = false;
        string url = MyGlobal.API_HallLayoutAddUrl;
        string id = data.id;
        if (!string.IsNullOrEmpty(id) && Int32.Parse(id) > 0)
        {
            isPut = true;
            url += id;
        }
        url += Utility.GetHttpExtraInfo();
        // Empty lists give empty values, so those keys are still sent with nothing after '='.
        string child_ids = string.Empty;
        for (int i = 0; i < data.childs.Count; i++)
        {
            if (i == 0)
                child_ids = data.childs[i];
            else
                child_ids += "," + data.childs[i];
        }
        string mat_child_ids = string.Empty;
        for (int i = 0; i < data.mat_childs.Count; i++)
        {
            if (i == 0)
                mat_child_ids = data.mat_childs[i];
            else
                mat_child_ids += "," + data.mat_childs[i];
        }
        string tex_child_ids = string.Empty;
        for (int i = 0; i < data.tex_childs.Count; i++)
        {
            if (i == 0)
                tex_child_ids = data.tex_childs[i];
            else
                tex_child_ids += "," + data.tex_childs[i];
        }

        string postData = "&hall=" + EscapeQueryValue(data.name);
        postData += "&hotel=" + EscapeQueryValue(data.hotel_name);
        postData += "&description=" + EscapeQueryValue(data.description);
        postData += "&cover=" + cover_file;
        postData += "&asset_file=" + asset_file;
        postData += "&asset_name=uploadhalllayout.xml";
        // The hall_id key is left out entirely when layout_hall_id is empty.
        if (!string.IsNullOrEmpty(data.layout_hall_id))
            postData += "&hall_id=" + data.layout_hall_id;
        // When no painting was uploaded in this run and the record is new, the painting path of
        // the copied layout is reused: the text after the first ".com/" up to and including the
        // last ".png". Example: if ".com/" starts at index 10, the cut starts at 15; if ".png"
        // then starts at index 7 of the rest, the first 11 characters are kept.
        if (string.IsNullOrEmpty(painting_file) && !isPut && !string.IsNullOrEmpty(data.painting_file))
        {//从已有方案复制过来,需要提取图片名
            int unityPos = data.painting_file.IndexOf(".com/");
            // If ".com/" is missing or sits at position 0, nothing is reused and no painting_file
            // field is sent.
            if (unityPos > 0)
            {
                painting_file = data.painting_file.Substring(unityPos + 5);
                int unityPngPos = painting_file.LastIndexOf(".png");
                // Without ".png", the whole remainder after ".com/" is kept, including any text
                // after the file name.
                if (unityPngPos > 0)
                    painting_file = painting_file.Substring(0, unityPngPos + 4);
            }
        }
        if (!string.IsNullOrEmpty(painting_file))
        {
            postData += "&painting_file=" + painting_file;
        }
        postData += "&material_id=" + child_ids;
        postData += "&ball_id=" + mat_child_ids;
        postData += "&texture_id=" + tex_child_ids;
        postData += "&styles=" + EscapeQueryValue(data.styles);
        // Applies the same extraction as for the painting, to the app hall image of the copied
        // layout.
        if (string.IsNullOrEmpty(app_hall_image_file) && !isPut && !string.IsNullOrEmpty(data.app_hall_image_file))
        {//从已有方案复制过来,需要提取图片名
            int unityPos = data.app_hall_image_file.IndexOf(".com/");
            if (unityPos > 0)
            {
                app_hall_image_file = data.app_hall_image_file.Substring(unityPos + 5);
                int unityPngPos = app_hall_image_file.LastIndexOf(".png");
                if (unityPngPos > 0)
                    app_hall_image_file = app_hall_image_file.Substring(0, unityPngPos + 4);
            }
        }
        if (!string.IsNullOrEmpty(app_hall_image_file))
        {
            postData += "&app_house_image=" + app_hall_image_file;
        }
        // table_num and app_xml are always sent, with app_xml empty when no app JSON was uploaded.
        postData += "&table_num=" + data.app_hall_table_num;
        postData += "&app_xml=" + app_hall_txt_file;

        UnityWebRequest www = isPut ? UnityWebRequest.Put(url + postData, "put") : UnityWebRequest.Post(url + postData, "post");
        www.SetRequestHeader("Halo-App", "client");
        www.SetRequestHeader("Authorization", "Bearer " + MySettings.token);
        yield return www.SendWebRequest();
        if (www.isNetworkError)
        {
            HBLog.Error(www.error + " >> " + www.downloadHandler.text);
            isFailed = true;
            retInfo = "网络错误";
        }
        else
        {
            HBLog.Debug(">> " + www.downloadHandler.text);
            try
            {
                JsonData jd = JsonMapper.ToObject(www.downloadHandler.text);
                int iRet = (int)jd["iRet"];
                retInfo = (string)jd["info"];
                if (iRet != 1)
                {
                    HBLog.Warning("error: " + (string)jd["info"]);
                    isFailed = true;
                }
                else if (isPut)
                {
                    retId = id;
                }
                else
                {
                    retId = string.Empty + (int)jd["data"]["id"];
                }
            }
            catch (Exception ex)
            {
                HBLog.Error(ex.Message);
                isFailed = true;
                retInfo = "绘制户型上传返回异常";
            }
        }
    }
    //外部高级功能调用
    public IEnumerator FavoriteThing(string thing_id)
    {
        // Marks a thing as a favorite with a bare POST to a url built from thing_id. It uses the
        // same lock and status fields as PostData, so neither can start while the other is
        // running. retId is left as it was.
        if (isUploading)
        {
            yield break;
        }
        if (string.IsNullOrEmpty(thing_id))
        {
            yield break;
        }
        isUploading = true;
        isDone = false;
        isFailed = false;
        retInfo = "收藏成功";
        // Example: thing_id "42" gives the favorite base url followed by "42/favorite" and the
        // extra info.
        string url = MyGlobal.API_ThingFavoriteAddUrl + thing_id + "/favorite" + Utility.GetHttpExtraInfo();
        HBLog.Info("--> FavoriteThing : " + url);
        UnityWebRequest www = UnityWebRequest.Post(url, "post");
        www.SetRequestHeader("Halo-App", "client");
        www.SetRequestHeader("Authorization", "Bearer " + MySettings.token);
        yield return www.SendWebRequest();
        if (www.isNetworkError)
        {
            HBLog.Warning("error: " + www.error + " >> " + www.downloadHandler.text);
            isFailed = true;
            retInfo = "网络错误";
        }
        else
        {
            try
            {
                JsonData jd = JsonMapper.ToObject(www.downloadHandler.text);
                int iRet = (int)jd["iRet"];
                retInfo = (string)jd["info"];
                if (iRet != 1)
                {
                    isFailed = true;
                    HBLog.Warning("error: " + (string)jd["info"]);
                }
            }
            catch (Exception ex)
            {
                HBLog.Error(ex.Message);
            }
        }
        isDone = true;
    }
    /// <summary>
    /// Fetches the share QR code of a case with a GET. On success the url from data.url is put into
    /// retId, so GetReturnId returns the url, not an id.
    /// </summary>
    public IEnumerator CaseQRCode(string case_id)
    {
        if (isUploading)
        {
            yield break;
        }
        if (string.IsNullOrEmpty(case_id))
        {
            yield break;
        }
        isUploading = true;
        isDone = false;
        isFailed = false;
        retId = string.Empty;
        retInfo = "获取成功";
        string url = MyGlobal.API_CaseShareUrl + case_id + "/qrcode" + Utility.GetHttpExtraInfo();
        HBLog.Info("--> CaseQRCode : " + url);
        UnityWebRequest www = UnityWebRequest.Get(url);
        www.SetRequestHeader("Halo-App", "client");
        www.SetRequestHeader("Authorization", "Bearer " + MySettings.token);
        yield return www.SendWebRequest();
        if (www.isNetworkError)
        {
            HBLog.Warning("error: " + www.error + " >> " + www.downloadHandler.text);
            isFailed = true;
            retInfo = "网络错误";
        }
        else
        {
            try
            {
                JsonData jd = JsonMapper.ToObject(www.downloadHandler.text);
                int iRet = (int)jd["iRet"];
                retInfo = (string)jd["info"];
                if (iRet != 1)
                {
                    isFailed = true;
                    HBLog.Warning("error: " + (string)jd["info"]);
                }
                else
                {
                    retId = (string)jd["data"]["url"];
                }
            }
            catch (Exception ex)
            {
                HBLog.Error(ex.Message);
            }
        }
        isDone = true;
    }
    /// <summary>
    /// Asks the server to share a case to a phone number, which is sent as a form field rather than
    /// in the URL. Only case_id is checked for emptiness here, not phone.
    /// </summary>
    public IEnumerator CaseShare(string case_id, string phone)
    {
        if (isUploading)
        {
            yield break;
        }
        if (string.IsNullOrEmpty(case_id))
        {
            yield break;
        }
        isUploading = true;
        isDone = false;
        isFailed = false;
        retInfo = "发送成功";
        string url = MyGlobal.API_CaseShareUrl + case_id + "/share" + Utility.GetHttpExtraInfo();
        HBLog.Info("--> CaseShare : " + url);

        WWWForm form = new WWWForm();
        form.AddField("phone", phone);

        UnityWebRequest www = UnityWebRequest.Post(url, form);
        www.SetRequestHeader("Halo-App", "client");
        www.SetRequestHeader("Authorization", "Bearer " + MySettings.token);
        yield return www.SendWebRequest();
        if (www.isNetworkError)
        {
            HBLog.Warning("error: " + www.error + " >> " + www.downloadHandler.text);
            isFailed = true;
            retInfo = "网络错误";
        }
        else
        {
            try
            {
                JsonData jd = JsonMapper.ToObject(www.downloadHandler.text);
                int iRet = (int)jd["iRet"];
                retInfo = (string)jd["info"];
                if (iRet != 1)
                {
                    isFailed = true;
                    HBLog.Warning("error: " + (string)jd["info"]);
                }
            }
            catch (Exception ex)
            {
                HBLog.Error(ex.Message);
            }
        }
        isDone = true;
    }
    /// <summary>
    /// Drives the three-step password reset for a phone number: step 1 requests a code, step 2
    /// checks it, and step 3 sets the new password with PUT. Each step needs the inputs of the
    /// earlier steps, and a missing input or a step outside 1 to 3 returns without starting. Unlike
    /// the other calls, no Authorization header is sent.
    /// </summary>
    public IEnumerator FogetPsw(int step, string phone, string code = "", string password = "", string password_confirm = "")
    {
        if (isUploading)
        {
            yield break;
        }
        if (string.IsNullOrEmpty(phone) || step < 1 || step > 3)
        {
            yield break;
        }
        if (step > 1 && string.IsNullOrEmpty(code))
        {
            yield break;
        }
        if (step > 2 && (string.IsNullOrEmpty(password) || string.IsNullOrEmpty(password_confirm)))
        {
            yield break;
        }
        isUploading = true;
        isDone = false;
        isFailed = false;
        retInfo = "成功";
        bool isPut = false;
        // Step 1 keeps this url and uses POST.
        string url = MyGlobal.API_ThingFogetPswCodeUrl;
        if (step == 2)
        {
            url = MyGlobal.API_ThingFogetPswCodeCheckUrl;
        }
        else if(step == 3)
        {
            url = MyGlobal.API_ThingFogetPswSetUrl;
            isPut = true;
        }
        url += Utility.GetHttpExtraInfo();
        HBLog.Info("--> ForgetPsw : " + url);
        // The fields build on each other: step 2 adds code, and step 3 adds code, password and
        // confirmation.
        string postData = "&type=merchant_forget";
        postData += "&phone=" + EscapeQueryValue(phone);
        if (step > 1)
            postData += "&code=" + EscapeQueryValue(code);
        if (step > 2)
        {
            postData += "&password=" + EscapeQueryValue(password);
            postData += "&password_confirmation=" + EscapeQueryValue(password_confirm);
        }
        // The new password goes in the PUT body, not in the URL.
        UnityWebRequest www = isPut ? UnityWebRequest.Put(url, postData) : UnityWebRequest.Post(url + postData, "post");
        // The PUT body is form-encoded text, so the matching content type is set explicitly.
        if (isPut)
            www.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
        www.SetRequestHeader("Halo-App", "client");
        yield return www.SendWebRequest();
        if (www.isNetworkError)
        {
            HBLog.Warning("error: " + www.error + " >> " + www.downloadHandler.text);
            isFailed = true;
            retInfo = "网络错误";
        }
        else
        {
            try
            {
                JsonData jd = JsonMapper.ToObject(www.downloadHandler.text);
                int iRet = (int)jd["iRet"];
                retInfo = (string)jd["info"];
                if (iRet != 1)
                {
                    isFailed = true;
                    HBLog.Warning("error: " + (string)jd["info"]);
                }
                else if (step == 2)
                {
                    // Step 2 needs a second check: iRet 1 only says the request went through, and
                    // data.status must also be 1 for the code to count as correct.
                    isFailed = ((int)jd["data"]["status"] != 1);
                    if (isFailed)
                    {
                        retInfo = "验证码错误";
                    }
                }
            }
            catch (Exception ex)
            {
                HBLog.Error(ex.Message);
                // Only step 2 sets isFailed when the response cannot be parsed; for steps 1 and 3
                // the exception is only logged.
                if (step == 2)
                    isFailed = true;
            }
        }
        isDone = true;
    }
    /// <summary>
    /// Sends a debug report: copies output_log.txt and the temp XML into Temp/Debug, uploads each
    /// copy, then posts the app version and the two remote paths. It neither checks nor sets the
    /// lock or status fields, and a missing file or failed upload just sends an empty path for it.
    /// </summary>
    public IEnumerator SubmitDebug()
    {
        string debugDir = Application.persistentDataPath + "/Temp/Debug";
        if (!Directory.Exists(debugDir))
        {
            Directory.CreateDirectory(debugDir);
        }
        string output_file = string.Empty;
        string xml_file = string.Empty;
        string outputSrcFile = Application.persistentDataPath + "/output_log.txt";
        if (File.Exists(outputSrcFile))
        {
            string localOutputFile = debugDir + "/output_log.txt";
            File.Copy(outputSrcFile, localOutputFile, true);
            yield return UploadDebugFile(localOutputFile, 0);
            // debug_file is read right after each upload, because the next UploadDebugFile call
            // clears it.
            output_file = debug_file;
        }
        string localXmlSrcFile = TempXmlFilePath();
        if (File.Exists(localXmlSrcFile))
        {
            string localXmlFile = debugDir + "/testuploadxml.xml";
            File.Copy(localXmlSrcFile, localXmlFile, true);
            yield return UploadDebugFile(localXmlFile, 1);
            xml_file = debug_file;
        }

        string url = MyGlobal.API_SubmitDebugUrl + Utility.GetHttpExtraInfo();
        HBLog.Info("--> SubmitDebug : " + url);
        WWWForm form = new WWWForm();
        form.AddField("version", MyGlobal.APP_Version);
        form.AddField("log", output_file);
        form.AddField("resource", xml_file);
        UnityWebRequest www = UnityWebRequest.Post(url, form);
        www.SetRequestHeader("Halo-App", "client");
        www.SetRequestHeader("Authorization", "Bearer " + MySettings.token);
        yield return www.SendWebRequest();
        if (www.isNetworkError)
        {
            HBLog.Warning("error: " + www.error + " >> " + www.downloadHandler.text);
        }
        else
        {
            HBLog.Debug(">> " + www.downloadHandler.text);
            try
            {
                JsonData jd = JsonMapper.ToObject(www.downloadHandler.text);
                int iRet = (int)jd["iRet"];
                if (iRet != 1)
                {
                    HBLog.Warning("error: " + (string)jd["info"]);
                }
            }
            catch (Exception ex)
            {
                HBLog.Error(ex.Message);
            }
        }
    }
    //内部调用方法
    private IEnumerator UploadCoverFile(bool isHall2D = false, bool isHall2DPainting = false, bool isHall2DApp = false)
    {
        // Uploads one local PNG to the picture endpoint and stores the returned path. The flags
        // choose both source and target: the painting flag reads the Hall2D painting file into
        // painting_file, and the app flag reads the app image into app_hall_image_file. Otherwise
        // the Hall2D or normal cover goes to cover_file. If both the painting and app flags are
        // set, painting wins.
        string url = MyGlobal.API_UploadPictureUrl;
        string localImageFile = isHall2D ? TempHall2DCoverFilePath() : TempCoverFilePath();
        if (isHall2DPainting)
        {
            localImageFile = TempHall2DPaintingFilePath();
        }
        else if (isHall2DApp)
        {
            localImageFile = TempHall2DAPPImageFilePath();
        }
        if (File.Exists(localImageFile))
        {
            // The whole file is read into memory and always sent under the name uploadcover.png,
            // whichever source file was chosen.
            FileStream fs = File.OpenRead(localImageFile);
            byte[] bytes = new byte[fs.Length];
            fs.Read(bytes, 0, (int)fs.Length);
            fs.Close();
            WWWForm form = new WWWForm();
            form.AddBinaryData("file", bytes, "uploadcover.png", "image/png");
            // File uploads authenticate with MySettings.uptoken as a form field, not with the
            // Bearer header used for API calls.
            form.AddField("token", MySettings.uptoken);
            using (UnityWebRequest www = UnityWebRequest.Post(url, form))
            {
                yield return www.SendWebRequest();
                // HTTP error status codes count as failure here, as well as transport errors.
                if (www.isNetworkError || www.isHttpError)
                {
                    HBLog.Error(www.error + " >> " + www.downloadHandler.text);
                    isFailed = true;
                    retInfo = "网络错误";
                }
                else
                {
                    HBLog.Debug(">> " + www.downloadHandler.text);
                    try
                    {
                        JsonData jd = JsonMapper.ToObject(www.downloadHandler.text);
                        string strPath = (string)jd["path"];
                        // An empty path marks failure, but the target field below is still
                        // overwritten with that empty value.
                        if (string.IsNullOrEmpty(strPath))
                        {
                            HBLog.Warning("error: " + www.downloadHandler.text);
                            isFailed = true;
                            retInfo = "图片上传失败";
                        }
                        if (isHall2DPainting)
                        {
                            painting_file = strPath;
                        }
                        else if (isHall2DApp)
                        {
                            app_hall_image_file = strPath;
                        }
                        else
                        {
                            cover_file = strPath;
                        }
                    }
                    catch (Exception ex)
                    {
                        HBLog.Error(ex.Message);
                        isFailed = true;
                        retInfo = "图片上传返回异常";
                    }
                }
            }
        }
        else
        {
            // A missing local file fails the run, and PostData then skips all later steps.
            isFailed = true;
            retInfo = "图片不存在";
        }
    }
    /// <summary>
    /// Does for data files what UploadCoverFile does for images: uploads the temp XML into
    /// asset_file, or with isHall2DApp the app JSON into app_hall_txt_file, each with a matching
    /// file name and content type.
    /// </summary>
    private IEnumerator UploadAssetFile(bool isHall2DApp = false)
    {
        string url = MyGlobal.API_UploadFileUrl;
        string localXmlFile = TempXmlFilePath();
        if (isHall2DApp)
        {
            localXmlFile = TempHall2DAPPTxtFilePath();
        }
        if (File.Exists(localXmlFile))
        {
            FileStream fs = File.OpenRead(localXmlFile);
            byte[] bytes = new byte[fs.Length];
            fs.Read(bytes, 0, (int)fs.Length);
            fs.Close();
            WWWForm form = new WWWForm();
            if (isHall2DApp)
            {
                form.AddBinaryData("file", bytes, "uploadjson.json", "application/json");
            }
            else
            {
                form.AddBinaryData("file", bytes, "uploadxml.xml", "text/xml");
            }
            form.AddField("token", MySettings.uptoken);
            using (UnityWebRequest www = UnityWebRequest.Post(url, form))
            {
                yield return www.SendWebRequest();
                if (www.isNetworkError || www.isHttpError)
                {
                    HBLog.Error(www.error + " >> " + www.downloadHandler.text);
                    isFailed = true;
                    retInfo = "网络错误";
                }
                else
                {
                    HBLog.Debug(">> " + www.downloadHandler.text);
                    try
                    {
                        JsonData jd = JsonMapper.ToObject(www.downloadHandler.text);
                        string strPath = (string)jd["path"];
                        if (string.IsNullOrEmpty(strPath))
                        {
                            HBLog.Warning("error: " + www.downloadHandler.text);
                            isFailed = true;
                            retInfo = "资源上传失败";
                        }
                        if (isHall2DApp)
                        {
                            app_hall_txt_file = strPath;
                        }
                        else
                        {
                            asset_file = strPath;
                        }
                    }
                    catch (Exception ex)
                    {
                        HBLog.Error(ex.Message);
                        isFailed = true;
                        retInfo = "资源上传返回异常";
                    }
                }
            }
        }
        else
        {
            isFailed = true;
            retInfo = "资源不存在";
        }
    }
    /// <summary>
    /// Adds a form field, replacing null with an empty string and logging the field name.
    /// </summary>
    private void AddFieldString(WWWForm form, string name, string value)
    {
        if (value == null)
        {
            HBLog.Warning("-- WWWForm value be null with " + name);
            value = string.Empty;
        }
        form.AddField(name, value);
    }
    /// <summary>
    /// Percent-encodes a value for a query string; null and empty both give an empty string.
    /// Example: "A &amp; B" becomes "A%20%26%20B".
    /// </summary>
    private static string EscapeQueryValue(string value)
    {
        return string.IsNullOrEmpty(value) ? string.Empty : Uri.EscapeDataString(value);
    }
    //! 上传失败时,可以用此函数重置以重新上传
    public void ForceReset()
    {
        // Releases the lock after a failed or abandoned run so a new call can start. retInfo,
        // retId and the remote paths keep their old values until a new run overwrites them.
        isUploading = false;
        isDone = false;
        isFailed = false;
    }
    //pc端传输临时文件接口
    public string TempCoverFilePath()
    {
        // These fixed paths sit under persistentDataPath/Temp, which the Instance getter creates;
        // PostData and SubmitDebug read their files from here.
        return Application.persistentDataPath + "/Temp/testupload.png";
    }
    /// <summary>
    /// Read both as the asset for every PostData run and as the XML that SubmitDebug copies.
    /// </summary>
    public string TempXmlFilePath()
    {
        return Application.persistentDataPath + "/Temp/testuploadxml.xml";
    }
    public string TempHall2DCoverFilePath()
    {
        return Application.persistentDataPath + "/Temp/testhall2d.png";
    }
    public string TempHall2DAPPImageFilePath()
    {
        return Application.persistentDataPath + "/Temp/apphall2d.png";
    }
    public string TempHall2DAPPTxtFilePath()
    {
        return Application.persistentDataPath + "/Temp/apphall2dtxt.json";
    }
    public string TempHall2DPaintingFilePath()
    {
        return Application.persistentDataPath + "/Temp/paintinghall2d.png";
    }
    /// <summary>
    /// Uploads a debug file to the file endpoint and puts the returned path in debug_file. fileType
    /// 1 sends it as XML, and any other value sends it as a plain-text log. Failures are only
    /// logged: debug_file stays empty and no status field changes.
    /// </summary>
    private IEnumerator UploadDebugFile(string localFile, int fileType)
    {
        debug_file = string.Empty;
        string url = MyGlobal.API_UploadFileUrl;
        if (File.Exists(localFile))
        {
            FileStream fs = File.OpenRead(localFile);
            byte[] bytes = new byte[fs.Length];
            fs.Read(bytes, 0, (int)fs.Length);
            fs.Close();
            WWWForm form = new WWWForm();
            if (fileType == 1)
            {
                form.AddBinaryData("file", bytes, "uploadxml.xml", "text/xml");
            }
            else
            {
                form.AddBinaryData("file", bytes, "outputlog.txt", "text/plain");
            }
            form.AddField("token", MySettings.uptoken);
            using (UnityWebRequest www = UnityWebRequest.Post(url, form))
            {
                yield return www.SendWebRequest();
                if (www.isNetworkError || www.isHttpError)
                {
                    HBLog.Error(www.error + " >> " + www.downloadHandler.text);
                }
                else
                {
                    HBLog.Debug(">> " + www.downloadHandler.text);
                    try
                    {
                        JsonData jd = JsonMapper.ToObject(www.downloadHandler.text);
                        debug_file = (string)jd["path"];
                    }
                    catch (Exception ex)
                    {
                        HBLog.Error(ex.Message);
                    }
                }
            }
        }
    }
}
