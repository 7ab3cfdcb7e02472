/*
 * Holds a catalogue of things read from two XML files under the project data folder:
 * classifications, and groups of items keyed by Id. A single lazily created instance is shared
 * through instance. Each load method clears its list and refills it through XmlSerializer, and the
 * page methods then serve a group's items 30 at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class ThingGroup
{
    public int Id;
    public List<ThingData> thingItems = new List<ThingData>();
}
public class ThingData
{
    public float length;
    public float width;
    public string name;
    public string chinaName;
    public string imagePath;
    public string filePath;
}
public class ThingClassify
{
    public int Id;
    public string Name;
}
public class ThingDataManage
{
    static ThingDataManage m_instance;
    int perPageNum = 30;
    /// <summary>
    /// Created on first access; later calls return the same object.
    /// </summary>
    public static ThingDataManage instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new ThingDataManage();
            }
            return m_instance;
        }
    }

    string directoryPath = "/Res/Resources/CodeModel/TextFile/";

    string classifyPath = "ThingClassify.xml";
    string dataPath = "ThingItem.xml";

    public List<ThingClassify> classifies = new List<ThingClassify>();
    public List<ThingGroup> thingItems = new List<ThingGroup>();

    /// <summary>
    /// If the file is missing, FileStream throws and the list stays empty, since it is cleared
    /// first.
    /// </summary>
    public void LoadThingClassify()
    {
        classifies.Clear();
        string path = Application.dataPath + directoryPath + classifyPath;
        // The XML root element must be Data here and Thing in the item file.
        List<ThingClassify> classTmpList = this.LoadData<List<ThingClassify>>("Data", path);
        if (classTmpList != null)
        {
            classifies.AddRange(classTmpList);
        }
    }

    public void LoadThingData()
    {
        thingItems.Clear();
        string path = Application.dataPath + directoryPath + dataPath;
        List<ThingGroup> listTmpList = this.LoadData<List<ThingGroup>>("Thing", path);
        if (listTmpList != null)
        {
            thingItems.AddRange(listTmpList);
        }
    }

    /// <summary>
    /// 计算可显示的页数
    /// </summary>
    /// <param name="totalNum"></param>
    /// <returns></returns>
    int ComputPageNum(int totalNum)
    {
        // The result is totalNum divided by perPageNum, rounded up. Example: 30
        // items gives 1, and 59 items gives 2.
        int tempNum = (totalNum + perPageNum - 1) / perPageNum;
        return tempNum;
    }

    /// <summary>
    /// 获取页面个数
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public int GetPageNum(int id)
    {
        // An Id with no group counts as 0 items and gives 0 pages; only the first matching group
        // is counted.
        int pageNum = 0;
        for (int i = 0; i < thingItems.Count; i++)
        {
            if (id == thingItems[i].Id)
            {
                pageNum = thingItems[i].thingItems.Count;
                break;
            }
        }
        pageNum = ComputPageNum(pageNum);
        return pageNum;
    }
    /// <summary>
    /// 加载数据
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="path"></param>
    /// <returns></returns>
    T LoadData<T>(string rootName, string path)
    {
        //适用xml流的反序列化
        FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
        // Without the root override, the serializer would expect a root named after the list type,
        // such as ArrayOfThingClassify.
        XmlSerializer serializer = new XmlSerializer(typeof(T), new XmlRootAttribute(rootName));
        //使用xml进行序列化
        T className = (T)serializer.Deserialize(fs);
        fs.Close();
        return className;
    }

    /// <summary>
    /// 根据具体页数筛选出可显示项目
    /// </summary>
    /// <param name="id"></param>
    /// <param name="pageNum"></param>
    /// <returns></returns>
    public List<ThingData> GetIDItem(int id, int pageNum)
    {
        // Items are copied into a new list, so callers can change the result without changing the
        // loaded group.
        List<ThingData> tempThings = new List<ThingData>();
        for (int i = 0; i < thingItems.Count; i++)
        {
            if (id == thingItems[i].Id)
            {
                tempThings.AddRange(thingItems[i].thingItems);
                break;
            }
        }
        // Returns one page of up to 30 items starting at pageNum * 30. Example: 75 items
        // with pageNum 1 gives items 30 to 59.
        if (tempThings.Count > 0 && tempThings.Count > pageNum * perPageNum)
        {
            List<ThingData> addThingData = new List<ThingData>();
            for (int i = pageNum * perPageNum; i < tempThings.Count && i < (pageNum + 1) * perPageNum; i++)
            {
                addThingData.Add(tempThings[i]);
            }
            return addThingData;
        }
        else if (tempThings.Count > 0 && tempThings.Count <= pageNum * perPageNum)
        {
            // A page at or past the end falls back to the page before it, running from (pageNum -
            // 1) * 30 to the end. Example: 45 items with pageNum 2 gives items 30 to 44, while 30
            // items with pageNum 1 takes the else branch and returns all 30.
            if (pageNum - 1 > 0)
            {
                List<ThingData> addThingData = new List<ThingData>();
                for (int i = (pageNum - 1) * perPageNum; i < tempThings.Count; i++)
                {
                    addThingData.Add(tempThings[i]);
                }
                return addThingData;
            }
            else
            {
                return tempThings;
            }
        }
        else
        {
            // An unknown Id, or a group with no items, gives an empty list.
            return tempThings;
        }
    }
}
