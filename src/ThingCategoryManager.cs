/*
 * Keeps static category trees for things, raw things, cases, textures and materials, filled by
 * coroutine requests to web API endpoints. RequestCategory downloads a JSON list, builds
 * ThingCategoryItem trees by linking each item to its parent, and writes the response to a local
 * file. The group and decoration lists are never requested. Instead they are taken lazily as the
 * child lists of two fixed nodes in the main thing tree, and they are reset whenever that tree is
 * reloaded. Lookups search only the top two levels of a tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using LitJson;
using UnityEngine;

/// <summary>
/// One named, numbered node of a category tree, linked both up to its parent and down to its
/// children.
/// </summary>
public class ThingCategoryItem
{
    private int m_Id;
    private string m_Name;
    private ThingCategoryItem m_Parent;
    private List<ThingCategoryItem> m_Childs = new List<ThingCategoryItem>();

    public ThingCategoryItem(string name, int id)
    {
        m_Name = name;
        m_Id = id;
    }

    public string Name { get { return m_Name; } }
    /// <summary>
    /// Prefixes only the direct parent's name, separated by a space: parent A and child B give "A
    /// B". Higher ancestors are not included.
    /// </summary>
    public string WholeName { get { return m_Parent != null ? m_Parent.Name + " " + m_Name : m_Name; } }
    public int Id { get { return m_Id; } }
    public ThingCategoryItem Parent
    {
        get
        {
            return m_Parent;
        }
        // Assigning a non-null parent appends this item to that parent's Childs, so one assignment
        // links both directions.
        set
        {
            m_Parent = value;
            if (m_Parent != null)
            {
                m_Parent.m_Childs.Add(this);
            }
        }
    }
    public List<ThingCategoryItem> Childs { get { return m_Childs; } }

    /// <summary>
    /// Logs the subtree depth-first with one dash per level. At level 2, an item with id 5 and name
    /// X prints "--/ 5 - X".
    /// </summary>
    public void DebugInfo(int level = 0)
    {
        string show = string.Empty;
        for (int i = 0; i < level; i++)
        {
            show += "-";
        }
        show += "/ ";
        HBLog.Debug(show + Id + " - " + Name);

        level++;
        foreach (ThingCategoryItem categoryItem in Childs)
        {
            categoryItem.DebugInfo(level);
        }

    }


}

public class ThingCategoryManager
{
    //物件分类列表
    private static List<ThingCategoryItem> m_CategoryList = new List<ThingCategoryItem>();
    //组合物件分类列表
    private static List<ThingCategoryItem> m_GroupCategoryList = new List<ThingCategoryItem>();
    //原始物件分类列表
    private static List<ThingCategoryItem> m_RawCategoryList = new List<ThingCategoryItem>();
    //样板间分类列表
    private static List<ThingCategoryItem> m_CaseCategoryList = new List<ThingCategoryItem>();
    //贴图分类列表
    private static List<ThingCategoryItem> m_TextureCategoryList = new List<ThingCategoryItem>();
    //材质分
    private static List<ThingCategoryItem> m_MaterialCategoryList = new List<ThingCategoryItem>();
    //装饰分级列表
    private static List<ThingCategoryItem> m_DecoThingCategoryList = new List<ThingCategoryItem>();

    /// <summary>
    /// ThingGroup and DecoThing lists are derived from the main tree; Thing and any unlisted type
    /// return the main list.
    /// </summary>
    public static List<ThingCategoryItem> GetCategoryList(ThingCategoryType type)
    {
        if (type == ThingCategoryType.ThingRaw)
        {
            return m_RawCategoryList;
        }
        else if (type == ThingCategoryType.ThingGroup)
        {
            return GetGroupCategoryList();
        }
        else if (type == ThingCategoryType.Case)
        {
            return m_CaseCategoryList;

        }
        else if (type == ThingCategoryType.Texture)
        {
            return m_TextureCategoryList;

        }
        else if (type == ThingCategoryType.Material)
        {
            return m_MaterialCategoryList;

        }
        else if (type == ThingCategoryType.DecoThing)
        {
            return GetDecoThingCategoryList();
        }

        return m_CategoryList;
    }

    public static List<ThingCategoryItem> GetCategoryList()
    {
        return m_CategoryList;
    }

    public static List<ThingCategoryItem> GetGroupCategoryList()
    {
        // Built only while empty, so a missing node or an unloaded main tree is retried on every
        // call. The node is found through FindItemFromList, so id 81 must sit at the top or second
        // level of the main tree.
        if(m_GroupCategoryList.Count == 0)
        {
            if (m_CategoryList.Count > 0)
            {
                ThingCategoryItem categoryItem = FindItemFromList(m_CategoryList, 81);
                if (categoryItem != null)
                {
                    // This assignment replaces the field; a refresh of the main tree resets it so
                    // it is built again from the new tree.
                    m_GroupCategoryList = categoryItem.Childs;
                }
            }
        }
        return m_GroupCategoryList;
    }

    public static List<ThingCategoryItem> GetRawCategoryList()
    {
        return m_RawCategoryList;
    }

    public static List<ThingCategoryItem> GetCaseCategoryList()
    {
        return m_CaseCategoryList;
    }

    public static List<ThingCategoryItem> GetTextureCategoryList()
    {
        return m_TextureCategoryList;
    }

    public static List<ThingCategoryItem> GetMaterialCategoryList()
    {
        return m_MaterialCategoryList;
    }

    public static List<ThingCategoryItem> GetDecoThingCategoryList()
    {
        if (m_DecoThingCategoryList.Count == 0)
        {
            if (m_CategoryList.Count > 0)
            {
                ThingCategoryItem categoryItem = FindItemFromList(m_CategoryList, 76);
                if (categoryItem != null)
                {
                    // Shares the node's own Childs list, so later changes to that node's children
                    // show up here. An empty result is rebuilt on the next call.
                    m_DecoThingCategoryList = categoryItem.Childs;
                }
            }
        }
        return m_DecoThingCategoryList;
    }

    public static ThingCategoryItem GetCategoryItem(ThingCategoryType type, int id)
    {
        // For ThingGroup and DecoThing this searches the derived list, so items above those nodes
        // are not found.
        List<ThingCategoryItem> itemList = GetCategoryList(type);
        return FindItemFromList(itemList, id);
    }

    public static ThingCategoryItem GetCategoryItem(int id)
    {
        return FindItemFromList(m_CategoryList, id);
    }

    public static ThingCategoryItem GetGroupCategoryItem(int id)
    {
        // Goes through GetGroupCategoryList so the list is built on first use.
        return FindItemFromList(GetGroupCategoryList(), id);
    }

    public static ThingCategoryItem GetRawCategoryItem(int id)
    {
        return FindItemFromList(m_RawCategoryList, id);
    }

    public static ThingCategoryItem GetCaseCategoryItem(int id)
    {
        return FindItemFromList(m_CaseCategoryList, id);
    }

    public static ThingCategoryItem GetTextureCategoryItem(int id)
    {
        return FindItemFromList(m_TextureCategoryList, id);
    }

    public static ThingCategoryItem GetMaterialCategoryItem(int id)
    {
        return FindItemFromList(m_MaterialCategoryList, id);
    }

    /// <summary>
    /// Searches only the given items and their direct children, and the first match in list order
    /// wins. With A containing B containing C, searching the list that holds A finds A and B but
    /// not C.
    /// </summary>
    private static ThingCategoryItem FindItemFromList(List<ThingCategoryItem> categoryList, int id)
    {
        foreach (ThingCategoryItem item in categoryList)
        {
            if (item.Id == id)
            {
                return item;
            }

            foreach (ThingCategoryItem item2 in item.Childs)
            {
                if (item2.Id == id)
                {
                    return item2;
                }
            }
        }
        return null;
    }

    //获取分类列表
    public static System.Collections.IEnumerator RequestAllCategory(bool bForce = false)
    {
        // When run as a Unity coroutine, each nested request finishes before the next one starts.
        // DecoThing and ThingGroup need no request because they come from the Thing tree.
        yield return RequestCategory(ThingCategoryType.ThingRaw, bForce);
        yield return RequestCategory(ThingCategoryType.Thing, bForce);
        yield return RequestCategory(ThingCategoryType.Case, bForce);
        yield return RequestCategory(ThingCategoryType.Texture, bForce);
        yield return RequestCategory(ThingCategoryType.Material, bForce);
    }

    public static System.Collections.IEnumerator RequestCategory(ThingCategoryType type, bool bForce = false)
    {
        // Both derived types are filled from the main Thing list.
        if(type == ThingCategoryType.DecoThing || type == ThingCategoryType.ThingGroup)
        {
            type = ThingCategoryType.Thing;
        }
        List<ThingCategoryItem> categoryList = GetCategoryList(type);

        // An already filled list is kept unless forced. Forcing empties it before the request, so
        // the list stays empty if the request or parsing fails.
        if (categoryList.Count > 0)
        {
            if (bForce)
            {
                categoryList.Clear();
            }
            else
            {
                yield break;
            }
        }

        string url = null;
        if (type == ThingCategoryType.ThingRaw)
        {
            url = MyGlobal.API_ThingRawCategoryUrl;
        }
        else if (type == ThingCategoryType.Case)
        {
            url = MyGlobal.API_CaseCategoryUrl;
        }
        else if (type == ThingCategoryType.Texture)
        {
            url = MyGlobal.API_TexturCategoryUrl;
        }
        else if (type == ThingCategoryType.Material)
        {
            url = MyGlobal.API_MaterialCategoryUrl;
        }
        else
        {
            url = MyGlobal.API_ThingCategoryUrl;
        }
        // Every endpoint gets the same extra info string appended.
        url += Utility.GetHttpExtraInfo();

        MyWebRequest www = new MyWebRequest(url, RequestData.isCacheToLocal, RequestData.isOfflineMode);

        yield return www;

        // A failed request leaves the list as it is at this point, which is empty when forced.
        if (www.isSuccess)
        {
            try
            {
                JsonData jsonObject = JsonMapper.ToObject(www.textData);
                // An iRet of 1 marks success. A missing or non-integer value throws and is logged
                // by the outer catch.
                int iRet = (int)jsonObject["iRet"];
                if (iRet == 1)
                {
                    categoryList.Clear();
                    // Reloading the main tree swaps in fresh, empty derived lists, so they are
                    // rebuilt from the new nodes rather than the old ones.
                    if (categoryList == m_CategoryList)
                    {
                        m_GroupCategoryList = new List<ThingCategoryItem>();
                        m_DecoThingCategoryList = new List<ThingCategoryItem>();
                    }
                    string name;
                    int id, parentId;

                    Dictionary<ThingCategoryItem, int> unsortList = new Dictionary<ThingCategoryItem, int>();

                    JsonData jsonData = jsonObject["data"]["list"];

                    for (int i = 0; i < jsonData.Count; i++)
                    {
                        try
                        {
                            id = (int)jsonData[i]["id"];
                            name = (string)jsonData[i]["name"];
                            // Case entries are all treated as top-level, whatever parent_id they
                            // carry.
                            if (type == ThingCategoryType.Case)
                            {
                                parentId = 0;
                            }
                            else
                            {
                                parentId = (int)jsonData[i]["parent_id"];
                            }

                            ThingCategoryItem item = new ThingCategoryItem(name, id);

                            if (parentId > 0)
                            {
                                // If the parent has not been seen yet, or sits deeper than two
                                // levels, the item is deferred to the second pass below.
                                ThingCategoryItem parent = FindItemFromList(categoryList, parentId);
                                if (parent != null)
                                {
                                    item.Parent = parent;
                                }
                                else
                                {
                                    unsortList.Add(item, parentId);
                                }

                                continue;
                            }
                            else
                            {
                                // Top-level items whose name starts with the prefix in this check
                                // are kept only when MySettings.CanEditThing is set. Children
                                // listed separately under a dropped item later fail the parent
                                // lookup and are logged as invalid.
                                if (MySettings.CanEditThing || item.Name.IndexOf("测试") != 0)
                                {
                                    categoryList.Add(item);

                                    // Only thing and raw-thing trees read the nested child array.
                                    // A child from that array is attached only when its parent_id
                                    // equals this item's id.
                                    if (type != ThingCategoryType.Case && type != ThingCategoryType.Texture && type != ThingCategoryType.Material)
                                    {
                                        JsonData childList = jsonData[i]["child"];
                                        for(int j = 0; j < childList.Count; j ++)
                                        {
                                            id = (int)childList[j]["id"];
                                            name = (string)childList[j]["name"];
                                            parentId = (int)childList[j]["parent_id"];
                                            if(parentId == item.Id)
                                            {
                                                ThingCategoryItem itemChild = new ThingCategoryItem(name, id);
                                                itemChild.Parent = item;
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        catch (Exception e)
                        {
                            // A malformed entry is logged and skipped, and the loop goes on with
                            // the next one.
                            HBLog.Error(e.Message);
                        }
                    }

                    // Deferred items get a single pass. Each parent must by then be within the top
                    // two levels; otherwise the item is left out with a warning.
                    foreach (KeyValuePair<ThingCategoryItem, int> kvp in unsortList)
                    {
                        ThingCategoryItem parent = FindItemFromList(categoryList, kvp.Value);
                        if (parent != null)
                        {
                            kvp.Key.Parent = parent;
                        }
                        else
                        {
                            HBLog.Warning("Warnning: invalid parent Id, ignore : " + kvp.Key.Id + "|" + kvp.Value);
                        }
                    }

                    // 缓存分类列表到本地
                    string url2 = Application.persistentDataPath + "/category_" + type.ToString() + ".json";
                    // Saves the raw response text under the persistent data path, for example
                    // category_Thing.json for the main tree. A write error is logged by the outer
                    // catch after the list is already built.
                    File.WriteAllText(url2, www.textData);
                }
                else
                {
                    // On an error code the list keeps whatever it held before, which is empty when
                    // forced.
                    HBLog.Warning("error: " + (string)jsonObject["info"]);
                }
            }
            catch (Exception e)
            {
                HBLog.Error(e.Message);
            }
        }
    }
}
