using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Collections;
using LitJson;
#if UNITY_2018_1_OR_NEWER
using UnityEngine.Networking;
#endif

public class RequestData
{
#region Thing
    private static int PerPageNum = 50;
    public static bool isOfflineMode = false;
    public static bool isCacheToLocal = false;

    public bool isSuccess { get; private set; }

    private List<RDThingItem> m_ThingList;
    private int m_ThingTotal = 0;

    public List<RDThingItem> GetThingList()
    {
        return m_ThingList;
    }
    public int GetThingPages() {
        return (m_ThingTotal + PerPageNum-1) / PerPageNum;
    }

    /// <summary>
    /// 分类参数：父分类id（无父分类时为本身），有父分类或未知分类时再加category_id
    /// </summary>
    static string CategoryQuery(ThingCategoryItem cateItem, int cate_id)
    {
        if (cateItem != null && cateItem.Parent != null)
        {
            return cateItem.Parent.Id + "&category_id=" + cate_id;
        }
        else if (cateItem == null)
        {
            return 0 + "&category_id=" + cate_id;
        }
        return cate_id.ToString();
    }

    public IEnumerator RequestRawThing(int cate_id, int page = 0, string name = "")
    {
        m_ThingList = new List<RDThingItem>();
        string url = MyGlobal.API_ThingRawListUrl;

        url += CategoryQuery(ThingCategoryManager.GetRawCategoryItem(cate_id), cate_id);


        if (!string.IsNullOrEmpty(name))
        {
            url += "&name="+name;
        }
        url += Utility.GetHttpExtraInfo(false, page, PerPageNum, false);

        MyWebRequest www = new MyWebRequest(url, isCacheToLocal, isOfflineMode);
        yield return www;
        if (www.isSuccess)
        {
            try
            {
                JsonData json = JsonMapper.ToObject(www.textData);
                int iRet = (int)json["iRet"];
                if (iRet == 1)
                {
                    m_ThingTotal = (int)json["data"]["total"];
                    JsonData list = json["data"]["list"];
                    if (list != null)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            try
                            {
                                RDThingItem item = new RDThingItem(true, false);
                                if (list[i]["id"].IsInt)
                                {
                                    item.id = "" + (int)list[i]["id"];
                                }
                                else
                                {
                                    item.id = (string)list[i]["id"];
                                }
                                item.raw_id = item.id;
                                item.name = (string)list[i]["name"];
                                item.raw_name = item.name;
                                item.cover = (string)list[i]["cover"];
                                item.asset_file = (string)list[i]["asset_file"];
                                item.category_id = (int)list[i]["category_id"];
                                if (item.category_id <= 0)
                                {
                                    item.category_id = (int)list[i]["parent_category_id"];
                                }

                                if (ThingDownload.HasDownload(item))
                                {
                                    item.downstate = RDThingState.HasDown;
                                }

                                m_ThingList.Add(item);
                            }
                            catch (Exception e)
                            {
                                HBLog.Error(e.Message);
                            }
                        }
                    }
                    isSuccess = true;
                }
                else
                {
                    HBLog.Warning("error: " + (string)json["info"]);
                }
            }
            catch (Exception e)
            {
                HBLog.Error(e.Message);
            }
        }
    }

    public IEnumerator RequestThing(int cate_id, int page = 0, bool is_own = false, string name = "")
    {
        m_ThingList = new List<RDThingItem>();
        string url = MyGlobal.API_ThingListUrl;

        url += CategoryQuery(ThingCategoryManager.GetCategoryItem(cate_id), cate_id);

        url += "&is_own=" + (is_own ? 1 : 0);
        if (!string.IsNullOrEmpty(name))
        {
            url += "&name="+name;
        }
        url += Utility.GetHttpExtraInfo(false, page, PerPageNum, false);

        MyWebRequest www = new MyWebRequest(url, isCacheToLocal, isOfflineMode);
        yield return www;
        if (www.isSuccess)
        {
            try
            {
                JsonData json = JsonMapper.ToObject(www.textData);
                int iRet = (int)json["iRet"];
                if (iRet == 1)
                {
                    m_ThingTotal = (int)json["data"]["total"];
                    JsonData list = json["data"]["list"];
                    if (list != null)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            try
                            {
                                int type = (int)list[i]["type"];
                                if (type == 1 || type == 2)
                                {
                                    // type: 1:三维物体, 2:组合物体
                                    bool isCombination = (type == 2);
                                    RDThingItem item = new RDThingItem(false, isCombination);
                                    if (list[i]["id"].IsInt)
                                    {
                                        item.id = "" + (int)list[i]["id"];
                                    }
                                    else
                                    {
                                        item.id = (string)list[i]["id"];
                                    }
                                    item.name = (string)list[i]["name"];

                                    try {
                                    item.cover = (string)list[i]["cover"];
                                    item.xml_file = (string)list[i]["asset_file"];
                                    item.category_id = (int)list[i]["category_id"];
                                    item.is_favorite = (int)list[i]["is_favorite"] == 1;

                                    if (!isCombination)
                                    {
                                        item.raw_id = "" + (int)list[i]["original_id"];
                                        if (list[i].Keys.Contains("original_name"))
                                        {
                                            item.raw_name = (string)list[i]["original_name"];
                                        }
                                        item.asset_file = (string)list[i]["original_asset_file"];
                                    }
                                    else
                                    {
                                        for (int j = 0; j < list[i]["child"].Count; j++)
                                        {
                                            var child = list[i]["child"][j];
                                            var child_id = "" + (int)child["id"];
                                            if (!item.assetList.ContainsKey(child_id))
                                            {
                                                RDThingAsset info = new RDThingAsset(false);
                                                info.name = (string)child["name"];
                                                info.xml_file = (string)child["asset_file"];
                                                info.raw_id = "" + (int)child["original_id"];
                                                if (child.Keys.Contains("original_name"))
                                                {
                                                    info.raw_name = (string)child["original_name"];
                                                }
                                                info.asset_file = (string)child["original_asset_file"];
                                                info.category_id = (int)child["category_id"];
                                                item.assetList.Add(child_id, info);
                                            }
                                        }
                                    }

                                    if (ThingDownload.HasDownload(item))
                                    {
                                        item.downstate = RDThingState.HasDown;
                                    }

                                    m_ThingList.Add(item);
                                    }
                                    catch (Exception subex)
                                    {
                                        HBLog.Error(subex.Message + " -- invalid thing: "+item.name+" | "+item.id);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                HBLog.Error(e.Message);
                            }
                        }
                    }
                    isSuccess = true;
                }
                else
                {
                    HBLog.Warning("error: " + (string)json["info"]);
                }
            }
            catch (Exception e)
            {
                HBLog.Error(e.Message);
            }
        }
    }

    public IEnumerator RequestFavoriteThing(int cate_id = 0, int page = 0, string name = "")
    {
        m_ThingList = new List<RDThingItem>();
        string url = MyGlobal.API_ThingFavoriteListUrl + "?parent_category_id=";

        // 分类参数同 RequestThing
        url += CategoryQuery(ThingCategoryManager.GetCategoryItem(cate_id), cate_id);

        if (!string.IsNullOrEmpty(name))
        {
            url += "&name=" + name;
        }
        url += Utility.GetHttpExtraInfo(false, page, PerPageNum, false);

        MyWebRequest www = new MyWebRequest(url, isCacheToLocal, isOfflineMode);
        yield return www;
        if (www.isSuccess)
        {
            try
            {
                JsonData json = JsonMapper.ToObject(www.textData);
                int iRet = (int)json["iRet"];
                if (iRet == 1)
                {
                    m_ThingTotal = (int)json["data"]["total"];
                    JsonData list = json["data"]["list"];
                    if (list != null)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            try
                            {
                                int type = (int)list[i]["type"];
                                if (type == 1 || type == 2)
                                {
                                    // type: 1:三维物体, 2:组合物体
                                    bool isCombination = (type == 2);
                                    RDThingItem item = new RDThingItem(false, isCombination);
                                    if (list[i]["id"].IsInt)
                                    {
                                        item.id = "" + (int)list[i]["id"];
                                    }
                                    else
                                    {
                                        item.id = (string)list[i]["id"];
                                    }
                                    item.name = (string)list[i]["name"];
                                    item.cover = (string)list[i]["cover"];
                                    item.xml_file = (string)list[i]["asset_file"];
                                    item.category_id = (int)list[i]["category_id"];
                                    item.is_favorite = true;

                                    if (!isCombination)
                                    {
                                        item.raw_id = "" + (int)list[i]["original_id"];
                                        if (list[i].Keys.Contains("original_name"))
                                        {
                                            item.raw_name = (string)list[i]["original_name"];
                                        }
                                        item.asset_file = (string)list[i]["original_asset_file"];
                                    }
                                    else
                                    {
                                        for (int j = 0; j < list[i]["child"].Count; j++)
                                        {
                                            var child = list[i]["child"][j];
                                            var child_id = "" + (int)child["id"];
                                            if (!item.assetList.ContainsKey(child_id))
                                            {
                                                RDThingAsset info = new RDThingAsset(false);
                                                info.name = (string)child["name"];
                                                info.xml_file = (string)child["asset_file"];
                                                info.raw_id = "" + (int)child["original_id"];
                                                if (child.Keys.Contains("original_name"))
                                                {
                                                    info.raw_name = (string)child["original_name"];
                                                }
                                                info.asset_file = (string)child["original_asset_file"];
                                                if (child.Keys.Contains("category_id"))
                                                {
                                                    info.category_id = (int)child["category_id"];
                                                }
                                                item.assetList.Add(child_id, info);
                                            }
                                        }
                                    }

                                    if (ThingDownload.HasDownload(item))
                                    {
                                        item.downstate = RDThingState.HasDown;
                                    }

                                    m_ThingList.Add(item);
                                }
                            }
                            catch (Exception e)
                            {
                                HBLog.Error(e.Message);
                            }
                        }
                    }
                    isSuccess = true;
                }
                else
                {
                    HBLog.Warning("error: " + (string)json["info"]);
                }
            }
            catch (Exception e)
            {
                HBLog.Error(e.Message);
            }
        }
    }

#endregion

#region Hall

    private static int PerPageNumCase = 20;
    private List<RDHallItem> m_HallList;
    private int m_HallTotal = 0;

    public List<RDHallItem> GetHallList()
    {
        return m_HallList;
    }
    public int GetHallPages() {
        return (m_HallTotal + PerPageNumCase - 1) / PerPageNumCase;
    }

    public IEnumerator RequestHall(int page = 0, string name = "")
    {
        m_HallList = new List<RDHallItem>();
        string url = MyGlobal.API_HallListUrl;

        if (!string.IsNullOrEmpty(name))
        {
            url += "?name="+name;
            url += Utility.GetHttpExtraInfo(false, page, PerPageNumCase, false);
        }
        else
        {
            url += Utility.GetHttpExtraInfo(true, page, PerPageNumCase, false);
        }

        MyWebRequest www = new MyWebRequest(url, isCacheToLocal, isOfflineMode);
        yield return www;
        if (www.isSuccess)
        {
            try
            {
                JsonData json = JsonMapper.ToObject(www.textData);
                int iRet = (int)json["iRet"];
                if (iRet == 1)
                {
                    m_HallTotal = (int)json["data"]["total"];
                    JsonData list = json["data"]["list"];
                    if (list != null)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            try
                            {
                                RDHallItem item = new RDHallItem(false);
                                if (list[i]["id"].IsInt)
                                {
                                    item.id = "" + (int)list[i]["id"];
                                }
                                else
                                {
                                    item.id = (string)list[i]["id"];
                                }
                                item.name = (string)list[i]["name"];
                                item.hotel_name = (string)list[i]["hotel_name"];
								item.description = item.hotel_name;
                                item.cover = (string)list[i]["cover"];
                                item.asset_file = (string)list[i]["asset_file"];
                                item.asset_file_lm = (string)list[i]["asset_lmd"];

                                if (ThingDownload.HallHasDownload(item))
                                {
                                    item.downstate = RDThingState.HasDown;
                                }

                                m_HallList.Add(item);
                            }
                            catch (Exception e)
                            {
                                HBLog.Error(e.Message);
                            }
                        }
                    }
                    isSuccess = true;
                }
                else
                {
                    HBLog.Warning("error: " + (string)json["info"]);
                }
            }
            catch (Exception e)
            {
                HBLog.Error(e.Message);
            }
        }
    }

    public IEnumerator RequestHallLayout(int page = 0, string name = "")
    {
        m_HallList = new List<RDHallItem>();
        string url = MyGlobal.API_HallLayoutListUrl;

        if (!string.IsNullOrEmpty(name))
        {
            url += "?name="+name;
            url += Utility.GetHttpExtraInfo(false, page, PerPageNumCase, false);
        }
        else
        {
            url += Utility.GetHttpExtraInfo(true, page, PerPageNumCase, false);
        }

        MyWebRequest www = new MyWebRequest(url, isCacheToLocal, isOfflineMode);
        yield return www;
        if (www.isSuccess)
        {
            try
            {
                JsonData json = JsonMapper.ToObject(www.textData);
                int iRet = (int)json["iRet"];
                if (iRet == 1)
                {
                    m_HallTotal = (int)json["data"]["total"];
                    JsonData list = json["data"]["list"];
                    if (list != null)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            try
                            {
                                RDHallItem item = new RDHallItem(true);
                                if (list[i]["id"].IsInt)
                                {
                                    item.id = "" + (int)list[i]["id"];
                                }
                                else
                                {
                                    item.id = (string)list[i]["id"];
                                }
                                item.name = (string)list[i]["hall"];
                                item.hotel_name = (string)list[i]["hotel"];
                                item.cover = (string)list[i]["cover"];
                                item.xml_file = (string)list[i]["asset_file"];
                                item.painting_file = (string)list[i]["painting_file"];
                                item.description = (string)list[i]["description"];

                                if (ThingDownload.HallHasDownload(item))
                                {
                                    item.downstate = RDThingState.HasDown;
                                }

                                m_HallList.Add(item);
                            }
                            catch (Exception e)
                            {
                                HBLog.Error(e.Message);
                            }
                        }
                    }
                    isSuccess = true;
                }
                else
                {
                    HBLog.Warning("error: " + (string)json["info"]);
                }
            }
            catch (Exception e)
            {
                HBLog.Error(e.Message);
            }
        }
    }
#endregion

#region Case

    private List<RDCaseItem> m_CaseList;
    private int m_CaseTotal = 0;

    public List<RDCaseItem> GetCaseList()
    {
        return m_CaseList;
    }
    public int GetCasePages() {
        return (m_CaseTotal + PerPageNumCase - 1) / PerPageNumCase;
    }

    public IEnumerator RequestCase(int cate_id = 0, int page = 0, bool is_own = false, string name = "")
    {
        bool isOwnCase = is_own || MySettings.CanEditThing && !is_own;
        m_CaseList = new List<RDCaseItem>();
        string url = MyGlobal.API_CaseListUrl + cate_id;
        if (!string.IsNullOrEmpty(name))
        {
            url += "&name="+name;
        }
        url += "&is_own=" + (is_own ? 1 : 0);
        url += Utility.GetHttpExtraInfo(false, page, PerPageNumCase, false);

        MyWebRequest www = new MyWebRequest(url, isCacheToLocal, isOfflineMode);
        yield return www;
        if (www.isSuccess)
        {
            try
            {
                JsonData json = JsonMapper.ToObject(www.textData);
                int iRet = (int)json["iRet"];
                if (iRet == 1)
                {
                    m_CaseTotal = (int)json["data"]["total"];
                    JsonData list = json["data"]["list"];
                    if (list != null)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            try
                            {
                                RDCaseItem item = new RDCaseItem(isOwnCase);
                                if (list[i]["id"].IsInt)
                                {
                                    item.id = "" + (int)list[i]["id"];
                                }
                                else
                                {
                                    item.id = (string)list[i]["id"];
                                }
                                item.name = (string)list[i]["name"];
                                item.description = (string)list[i]["description"];
                                item.cover = (string)list[i]["cover"];
                                item.xml_file = (string)list[i]["asset_file"];
                                item.category_id = (int)list[i]["category_id"];

                                if (ThingDownload.CaseHasDownload(item))
                                {
                                    item.downstate = RDThingState.HasDown;
                                }

                                m_CaseList.Add(item);
                            }
                            catch (Exception e)
                            {
                                HBLog.Error(e.Message);
                            }
                        }
                    }
                    isSuccess = true;
                }
                else
                {
                    HBLog.Warning("error: " + (string)json["info"]);
                }
            }
            catch (Exception e)
            {
                HBLog.Error(e.Message);
            }
        }
    }

    public IEnumerator RequestCaseInfo(RDCaseItem caseItem, int house_id = 0, bool isAppHouseId = false)
    {
        string url = MyGlobal.API_CaseInfoUrl + "mobile/" + caseItem.id;
        if (house_id > 0)
        {
            if (isAppHouseId)
            {
                url += "?house_id="+ house_id;
            }
            else
            {
                url += "?hall_id="+ house_id;
            }
            url += Utility.GetHttpExtraInfo(false, 0, 0, false);
        }
        else
        {
            url += Utility.GetHttpExtraInfo(true, 0, 0, false);
        }

        MyWebRequest www = new MyWebRequest(url, isCacheToLocal, isOfflineMode);
        yield return www;
        if (www.isSuccess)
        {
            try
            {
                JsonData json = JsonMapper.ToObject(www.textData);
                int iRet = (int)json["iRet"];
                if (iRet == 1)
                {
                    {
                        JsonData program = json["data"]["program"];
                        caseItem.name = (string)program["name"];
                        caseItem.cover = (string)program["cover"];
                        caseItem.xml_file = (string)program["asset_file"];
                        int type = 0;
                        if (program.Keys.Contains("type")) {
                            type = (int)program["type"];
                        }
                        caseItem.caseType = type;

                        caseItem.musicPath = (string)program["music_url"];
                        int hall_type = 0;
                        if (program.Keys.Contains("hall_type")) {
                            hall_type = (int)program["hall_type"];
                        }
                        caseItem.hallItem = new RDHallItem(hall_type == 1);
                        if (caseItem.hallItem.is_layout)
                        {
                            JsonData house = program["house"];
                            if (house != null)
                            {
                                if (house["id"].IsInt)
                                {
                                    caseItem.hallItem.id = "" + (int)house["id"];
                                }
                                else
                                {
                                    caseItem.hallItem.id = (string)house["id"];
                                }
                                caseItem.hallItem.name = (string)house["hall"];
                                caseItem.hallItem.hotel_name = (string)house["hotel"];
                                caseItem.hallItem.description = (string)house["description"];
                                caseItem.hallItem.xml_file = (string)house["asset_file"];

                                if (house.Keys.Contains("painting_file")) {
                                    caseItem.hallItem.painting_file = (string)house["painting_file"];
                                }
                            }
                        }
                        else
                        {
                            JsonData hall = program["hall"];
                            if (hall != null)
                            {
                                if (hall["id"].IsInt)
                                {
                                    caseItem.hallItem.id = "" + (int)hall["id"];
                                }
                                else
                                {
                                    caseItem.hallItem.id = (string)hall["id"];
                                }
                                caseItem.hallItem.name = (string)hall["name"];
                                caseItem.hallItem.asset_file = (string)hall["asset_file"];
                                caseItem.hallItem.asset_file_lm = (string)hall["asset_lmd_file"];
                            }
                        }
                    }

                    JsonData data;
                    data = json["data"]["combination"];
                    if (data != null)
                    {
                        for (int i = 0; i < data.Count; i++)
                        {
                            try {
                                string data_id = data[i]["id"].IsInt ? "" + (int)data[i]["id"] : (string)data[i]["id"];
                                RDThingAsset info = null;
                                if (!caseItem.thingList.TryGetValue(data_id, out info))
                                {
                                    info = new RDThingAsset(isGroup: true);
                                    info.name = (string)data[i]["name"];
                                    info.xml_file = (string)data[i]["asset_file"];
                                    info.category_id = (int)data[i]["category_id"];
                                    caseItem.thingList.Add(data_id, info);
                                }
                            } catch (Exception e) {
                                HBLog.Error(e.Message);
                            }
                        }
                    }
                    data = json["data"]["simple"];
                    if (data != null)
                    {
                        for (int i = 0; i < data.Count; i++)
                        {
                            try {
                                string data_id = data[i]["id"].IsInt ? "" + (int)data[i]["id"] : (string)data[i]["id"];
                                if(!caseItem.thingList.ContainsKey(data_id))
                                {
                                    RDThingAsset info = new RDThingAsset(isGroup: false);
                                    info.name = (string)data[i]["name"];
                                    info.xml_file = (string)data[i]["asset_file"];
                                    info.raw_id = "" + (int)data[i]["original_id"];
                                    if (data[i].Keys.Contains("original_name"))
                                    {
                                        info.raw_name = (string)data[i]["original_name"];
                                    }
                                    info.asset_file = (string)data[i]["original_asset_file"];
                                    info.category_id = (int)data[i]["category_id"];
                                    caseItem.thingList.Add(data_id, info);
                                }
                            } catch (Exception e) {
                                HBLog.Error(e.Message);
                            }
                        }
                    }

                    isSuccess = true;
                }
                else
                {
                    HBLog.Warning("error: " + (string)json["info"]);
                }
            }
            catch (Exception e)
            {
                HBLog.Error(e.Message);
            }
        }
    }

    public IEnumerator RequestHallLayoutInfo(RDHallItem hallItem)
    {
        isSuccess = false;
        string url = MyGlobal.API_HallLayoutInfoUrl + "mobile/" + hallItem.id;
        url += Utility.GetHttpExtraInfo(true, 0, 0, false);

        MyWebRequest www = new MyWebRequest(url, isCacheToLocal, isOfflineMode);
        yield return www;
        if (www.isSuccess)
        {
            try
            {
                JsonData json = JsonMapper.ToObject(www.textData);
                int iRet = (int)json["iRet"];
                if (iRet == 1)
                {
                    JsonData house = json["data"]["house"];
                    if (house["id"].IsInt)
                    {
                        hallItem.id = "" + (int)house["id"];
                    }
                    else
                    {
                        hallItem.id = (string)house["id"];
                    }
                    hallItem.name = (string)house["hall"];
                    hallItem.hotel_name = (string)house["hotel"];
                    hallItem.description = (string)house["description"];
                    hallItem.xml_file = (string)house["asset_file"];
                    if (house.Keys.Contains("painting_file"))
                    {
                        hallItem.painting_file = (string)house["painting_file"];
                    }
                    if (house.Keys.Contains("app_house_image"))
                    {
                        hallItem.app_house_image = (string)house["app_house_image"];
                    }
                    if (house.Keys.Contains("app_xml"))
                    {
                        hallItem.app_xml = (string)house["app_xml"];
                    }
                    hallItem.house_styles = (string)house["styles"];

                    if (house.Keys.Contains("hall_id"))
                    {
                        if (house["hall_id"].IsInt)
                        {
                            hallItem.layout_hall_id = "" + (int)house["hall_id"];
                        }
                        else
                        {
                            hallItem.layout_hall_id = (string)house["hall_id"];
                        }

                        if(hallItem.layout_hall_id.Length > 0)
                        {
                            int hid = 0;
                            int.TryParse(hallItem.layout_hall_id, out hid);
                            if (hid > 0)
                            {
                                hallItem.is_layout_hall = true;
                                var rh = house["hall_resource"];
                                hallItem.asset_file = (string)rh["asset_file"];
                                hallItem.asset_file_lm = (string)rh["asset_lmd_file"];
                            }
                            else
                            {
                                hallItem.layout_hall_id = string.Empty;
                            }
                        }
                    }

                    JsonData data;
                    data = json["data"]["combination"];
                    if (data != null)
                    {
                        for (int i = 0; i < data.Count; i++)
                        {
                            try {
                                string data_id = data[i]["id"].IsInt ? "" + (int)data[i]["id"] : (string)data[i]["id"];
                                RDThingAsset info = null;
                                if (!hallItem.thingList.TryGetValue(data_id, out info))
                                {
                                    info = new RDThingAsset(isGroup: true);
                                    info.name = (string)data[i]["name"];
                                    info.xml_file = (string)data[i]["asset_file"];
                                    info.category_id = (int)data[i]["category_id"];
                                    hallItem.thingList.Add(data_id, info);
                                }
                            } catch (Exception e) {
                                HBLog.Error(e.Message);
                            }
                        }
                    }
                    data = json["data"]["simple"];
                    if (data != null)
                    {
                        for (int i = 0; i < data.Count; i++)
                        {
                            try {
                                string data_id = data[i]["id"].IsInt ? "" + (int)data[i]["id"] : (string)data[i]["id"];
                                if(!hallItem.thingList.ContainsKey(data_id))
                                {
                                    RDThingAsset info = new RDThingAsset(isGroup: false);
                                    info.name = (string)data[i]["name"];
                                    info.xml_file = (string)data[i]["asset_file"];
                                    info.raw_id = "" + (int)data[i]["original_id"];
                                    if (data[i].Keys.Contains("original_name"))
                                    {
                                        info.raw_name = (string)data[i]["original_name"];
                                    }
                                    info.asset_file = (string)data[i]["original_asset_file"];
                                    info.category_id = (int)data[i]["category_id"];
                                    hallItem.thingList.Add(data_id, info);
                                }
                            } catch (Exception e) {
                                HBLog.Error(e.Message);
                            }
                        }
                    }

                    data = json["data"]["ball"];
                    if (data != null)
                    {
                        for (int i = 0; i < data.Count; i++)
                        {
                            try {
                                string data_id = data[i]["id"].IsInt ? "" + (int)data[i]["id"] : (string)data[i]["id"];
                                if(!hallItem.matList.ContainsKey(data_id))
                                {
                                    RDThingAsset info = new RDThingAsset(isGroup: false);
                                    info.asset_file = (string)data[i]["asset_file"];
                                    hallItem.matList.Add(data_id, info);
                                }
                            } catch (Exception e) {
                                HBLog.Error(e.Message);
                            }
                        }
                    }
                    data = json["data"]["texture"];
                    if (data != null)
                    {
                        for (int i = 0; i < data.Count; i++)
                        {
                            try {
                                string data_id = data[i]["id"].IsInt ? "" + (int)data[i]["id"] : (string)data[i]["id"];
                                if(!hallItem.texList.ContainsKey(data_id))
                                {
                                    RDThingAsset info = new RDThingAsset(isGroup: false);
                                    info.asset_file = (string)data[i]["asset_file"];
                                    info.tex_tiling = (int)data[i]["is_tiling"] == 1;
                                    info.tex_width = (int)data[i]["width"] / 100.0f;
                                    info.tex_height = (int)data[i]["height"] / 100.0f;
                                    hallItem.texList.Add(data_id, info);
                                }
                            } catch (Exception e) {
                                HBLog.Error(e.Message);
                            }
                        }
                    }

                    isSuccess = true;
                }
                else
                {
                    HBLog.Warning("error: " + (string)json["info"]);
                }
            }
            catch (Exception e)
            {
                HBLog.Error(e.Message);
            }
        }
    }

    private static List<RDHouseThingItem> m_HouseThingList = new List<RDHouseThingItem>();
    private static Dictionary<string, string> m_HouseThingUrls = new Dictionary<string, string>();

    public static List<RDHouseThingItem> GetHouseThingList()
    {
        return m_HouseThingList;
    }
    public static string GetHouseThingUrl(string name)
    {
        string url = string.Empty;
        if (!string.IsNullOrEmpty(name))
        {
            m_HouseThingUrls.TryGetValue(name, out url);
        }
        return url;
    }

    public static IEnumerator RequestHouseThing(bool bForce = false)
    {
        if (m_HouseThingList.Count > 0) {
            if (bForce)
            {
                m_HouseThingList.Clear();
                m_HouseThingUrls.Clear();
            }
            else
            {
                yield break;
            }
        }

        string url = MyGlobal.API_HouseThingListUrl + Utility.GetHttpExtraInfo(true, 0, 0, false);

        MyWebRequest www = new MyWebRequest(url, isCacheToLocal, isOfflineMode);
        yield return www;
        if (www.isSuccess)
        {
            try
            {
                JsonData json = JsonMapper.ToObject(www.textData);
                int iRet = (int)json["iRet"];
                if (iRet == 1)
                {
                    JsonData list = json["data"]["list"];
                    if (list != null)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            try
                            {
                                RDHouseThingItem item = new RDHouseThingItem();
                                if (list[i]["id"].IsInt)
                                {
                                    item.id = "" + (int)list[i]["id"];
                                }
                                else
                                {
                                    item.id = (string)list[i]["id"];
                                }
                                item.name = (string)list[i]["name"];
                                item.asset_file = (string)list[i]["asset_file"];

                                m_HouseThingList.Add(item);
                            }
                            catch (Exception e)
                            {
                                HBLog.Error(e.Message);
                            }
                        }

                        if (m_HouseThingList.Count > 0)
                        {
                            foreach(var item in m_HouseThingList)
                            {
                                m_HouseThingUrls.Add(item.name, item.asset_file);
                            }
                        }
                    }
                }
                else
                {
                    HBLog.Warning("error: " + (string)json["info"]);
                }
            }
            catch (Exception e)
            {
                HBLog.Error(e.Message);
            }
        }
    }

#endregion

#region Texture

    private List<RDTextureItem> m_TextureList;
    private int m_TextureTotal = 0;

    public List<RDTextureItem> GetTextureList()
    {
        return m_TextureList;
    }
    public int GetTexturePages() {
        return (m_TextureTotal + PerPageNumCase - 1) / PerPageNumCase;
    }

    public IEnumerator RequestTexture(int cate_id = 0, int page = 0)
    {
        m_TextureList = new List<RDTextureItem>();
        string url = MyGlobal.API_TextureListUrl + cate_id;
        url += Utility.GetHttpExtraInfo(false, page, PerPageNumCase, false);

        MyWebRequest www = new MyWebRequest(url, isCacheToLocal, isOfflineMode);
        yield return www;
        if (www.isSuccess)
        {
            try
            {
                JsonData json = JsonMapper.ToObject(www.textData);
                int iRet = (int)json["iRet"];
                if (iRet == 1)
                {
                    m_TextureTotal = (int)json["data"]["total"];
                    JsonData list = json["data"]["list"];
                    if (list != null)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            try
                            {
                                RDTextureItem item = new RDTextureItem();
                                if (list[i]["id"].IsInt)
                                {
                                    item.id = "" + (int)list[i]["id"];
                                }
                                else
                                {
                                    item.id = (string)list[i]["id"];
                                }
                                item.name = (string)list[i]["name"];
                                item.cover = (string)list[i]["cover"];
                                item.is_tiling = (int)list[i]["is_tiling"] == 1;
                                item.width = (int)list[i]["width"] / 100.0f;
                                item.height = (int)list[i]["height"] / 100.0f;
                                item.asset_file = (string)list[i]["asset_file"];
                                item.category_id = (int)list[i]["category_id"];

                                if (ThingDownload.TextureHasDownload(item))
                                {
                                    item.downstate = RDThingState.HasDown;
                                }
                                m_TextureList.Add(item);
                            }
                            catch (Exception e)
                            {
                                HBLog.Error(e.Message);
                            }
                        }
                    }
                    isSuccess = true;
                }
                else
                {
                    HBLog.Warning("error: " + (string)json["info"]);
                }
            }
            catch (Exception e)
            {
                HBLog.Error(e.Message);
            }
        }
    }

#endregion

#region Material

    private List<RDMaterialItem> m_MaterialList;
    private int m_MaterialTotal = 0;

    public List<RDMaterialItem> GetMaterialList()
    {
        return m_MaterialList;
    }
    public int GetMaterialPages() {
        return (m_MaterialTotal + PerPageNumCase - 1) / PerPageNumCase;
    }

    public IEnumerator RequestMaterial(int cate_id = 0, int page = 0)
    {
        m_MaterialList = new List<RDMaterialItem>();
        string url = MyGlobal.API_MaterialListUrl + cate_id;
        url += Utility.GetHttpExtraInfo(false, page, PerPageNumCase, false);

        MyWebRequest www = new MyWebRequest(url, isCacheToLocal, isOfflineMode);
        yield return www;
        if (www.isSuccess)
        {
            try
            {
                JsonData json = JsonMapper.ToObject(www.textData);
                int iRet = (int)json["iRet"];
                if (iRet == 1)
                {
                    m_MaterialTotal = (int)json["data"]["total"];
                    JsonData list = json["data"]["list"];
                    if (list != null)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            try
                            {
                                RDMaterialItem item = new RDMaterialItem();
                                if (list[i]["id"].IsInt)
                                {
                                    item.id = "" + (int)list[i]["id"];
                                }
                                else
                                {
                                    item.id = (string)list[i]["id"];
                                }
                                item.name = (string)list[i]["name"];
                                item.cover = (string)list[i]["cover"];
                                item.asset_file = (string)list[i]["asset_file"];
                                item.category_id = (int)list[i]["category_id"];

                                if (ThingDownload.TextureHasDownload(item))
                                {
                                    item.downstate = RDThingState.HasDown;
                                }
                                m_MaterialList.Add(item);
                            }
                            catch (Exception e)
                            {
                                HBLog.Error(e.Message);
                            }
                        }
                    }
                    isSuccess = true;
                }
                else
                {
                    HBLog.Warning("error: " + (string)json["info"]);
                }
            }
            catch (Exception e)
            {
                HBLog.Error(e.Message);
            }
        }
    }

#endregion

#region Common

    private static List<RDCommonItem> m_CommonList = new List<RDCommonItem>();
    public static List<RDCommonItem> GetCommonList()
    {
        return m_CommonList;
    }

    public static IEnumerator RequestCommon(bool bForce = false)
    {
        if (m_CommonList.Count > 0) {
            if (bForce)
            {
                m_CommonList.Clear();
            }
            else
            {
                yield break;
            }
        }

        string url = MyGlobal.API_CommonListUrl + Utility.GetHttpExtraInfo(true, 0, 0, false);

        MyWebRequest www = new MyWebRequest(url, isCacheToLocal, isOfflineMode);
        yield return www;
        if (www.isSuccess)
        {
            try
            {
                JsonData json = JsonMapper.ToObject(www.textData);
                int iRet = (int)json["iRet"];
                if (iRet == 1)
                {
                    JsonData list = json["data"]["list"];
                    if (list != null)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            try
                            {
                                RDCommonItem item = new RDCommonItem();
                                item.type = RDThingType.Common;
                                if (list[i]["id"].IsInt)
                                {
                                    item.id = "" + (int)list[i]["id"];
                                }
                                else
                                {
                                    item.id = (string)list[i]["id"];
                                }
                                item.name = (string)list[i]["name"];
                                item.asset_file = (string)list[i]["asset_file"];

                                m_CommonList.Add(item);
                            }
                            catch (Exception e)
                            {
                                HBLog.Error(e.Message);
                            }
                        }
                    }
                }
                else
                {
                    HBLog.Warning("error: " + (string)json["info"]);
                }
            }
            catch (Exception e)
            {
                HBLog.Error(e.Message);
            }
        }
    }
#endregion

#region Misc
    public static IEnumerator RequestUpToken()
    {
        string url = MyGlobal.API_UpTokenUrl + Utility.GetHttpExtraInfo(true, 0, 0, true);
        HBLog.Info("--> GetUpToken : " + url);

        UnityWebRequest www = UnityWebRequest.Get(url);
        www.SetRequestHeader("Halo-App", "client");
        www.SetRequestHeader("Authorization", "Bearer " + MySettings.token);

        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError && www.responseCode != 422)
        {
            HBLog.Warning("error: " + www.error);
        }
        else
        {
            try
            {
                JsonData json = JsonMapper.ToObject(www.downloadHandler.text);
                int iRet = (int)json["iRet"];
                if (iRet == 1)
                {
                    JsonData data = json["data"];
                    if (data != null)
                    {
                        MySettings.uptoken = (string)data["token"];
                        PlayerPrefs.SetString("uptoken", MySettings.uptoken);
                    }
                }
                else
                {
                    HBLog.Warning("error: " + (string)json["info"]);
                }
            }
            catch (Exception e)
            {
                HBLog.Error(e.Message);
            }
        }
    }
#endregion
}
