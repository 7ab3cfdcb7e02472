/*
 * Drives the brush tool's side panel. InitData runs only once: it ties the Brush and Clear toggles
 * to ToolBrushThing.brushState, initialises the UIBrushRange children, caches the grid layout
 * metrics and sets up paging. ShowPanelData enters brush mode, refreshes the range controls and
 * loads page 1. Loading reads XML groups that map a category id to the item ids it allows, then
 * requests each category through RequestData and keeps only the listed ids. It pages the result
 * locally at 50 per page, creates one ShowImageItem per entry and resizes the scroll content to
 * fit.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 物件笔刷控制
/// </summary>
public class UIBrushPanelManage : MonoBehaviour
{
    private Toggle brushTg;
    private Toggle clearTg;
    private bool isInit = false;
    private Transform brushPropertyTrans;

    private RectTransform contentRect;
    private Scrollbar scrollbar;
    private GridLayoutGroup gridLayout;
    private PagingManage pagingManage;
    private float imageWidth = 0;
    private float imageHeight = 0;
    private float spaceWidth = 0;
    private float spaceHeight = 0;
    private float lefteSpace = 0;
    private float topSpace = 0;
    private List<RectTransform> showItemList = new List<RectTransform>();
    private int PerPageNum = 50;
    /// <summary>
    /// 搜索的分类
    /// </summary>
    Dictionary<int,List<int>> thingdirs=new Dictionary<int, List<int>>();
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// 初始化数据
    /// </summary>
    public void InitData()
    {
        // Repeat calls return here, so listeners are never added twice.
        if (isInit)
        {
            return;
        }
        brushTg = transform.Find("BrushProperty/OperatTg/Brush").GetComponent<Toggle>();
        clearTg = transform.Find("BrushProperty/OperatTg/Clear").GetComponent<Toggle>();
        brushTg.onValueChanged.AddListener(OnBrushStateChange);
        clearTg.onValueChanged.AddListener(OnClearStateChange);
        // Switching the toggle on after the listener is attached also sets the tool to Brush
        // state.
        brushTg.isOn = true;
        brushPropertyTrans = transform.Find("BrushProperty").transform;
        foreach (Transform item in brushPropertyTrans)
        {
            UIBrushRange uIBrushRange = item.GetComponent<UIBrushRange>();
            if (uIBrushRange)
            {
                uIBrushRange.InitData();
            }

        }
        // The flag is set before the list and paging lookups below.
        isInit = true;
        //Item使用s父物体
        contentRect = transform.Find("ThingList/Viewport/Content").GetComponent<RectTransform>();
        scrollbar = transform.Find("ThingList/Scrollbar Vertical").GetComponent<Scrollbar>();
        gridLayout = contentRect.GetComponent<GridLayoutGroup>();
        imageWidth = gridLayout.cellSize.x;
        imageHeight = gridLayout.cellSize.y;
        spaceWidth = gridLayout.spacing.x;
        spaceHeight = gridLayout.spacing.y;
        lefteSpace = gridLayout.padding.left;
        topSpace = gridLayout.padding.top;
        pagingManage = transform.Find("BottomPanel").GetComponent<PagingManage>();
        pagingManage.InitData();
        pagingManage.HidePagingPanle();
    }
    private void OnDestroy()
    {
        brushTg.onValueChanged.RemoveListener(OnBrushStateChange);
        clearTg.onValueChanged.RemoveListener(OnClearStateChange);
    }
    /// <summary>
    /// 清除物编列表
    /// </summary>
    private void ClearThingList()
    {
        // Children are collected first and destroyed afterwards, because DestroyImmediate during
        // index-based iteration would shift the remaining child indices.
        ArrayList Arry = new ArrayList();
        for (int i = 0; i < contentRect.childCount; i++)
        {
            Arry.Add(contentRect.GetChild(i).gameObject);
        }
        foreach (GameObject obj in Arry)
        {
            GameObject.DestroyImmediate(obj);
        }
    }
    /// <summary>
    /// 笔刷状态
    /// </summary>
    /// <param name="value"></param>
    public void OnBrushStateChange(bool value)
    {
        if (value)
        {
            FindUIObject.toolBrushThing.brushState = ToolBrushThing.BrushState.Brush;
        }
    }
    /// <summary>
    /// 清除状态
    /// </summary>
    /// <param name="value"></param>
    public void OnClearStateChange(bool value)
    {
        if (value)
        {
            FindUIObject.toolBrushThing.brushState = ToolBrushThing.BrushState.Clear;
        }
    }
    /// <summary>
    /// 显示数据
    /// </summary>
    public void ShowPanelData()
    {
        gameObject.SetActive(true);
        FindUIObject.toolBrushThing.OpenBrushState();
        foreach (Transform item in brushPropertyTrans)
        {
            UIBrushRange uIBrushRange = item.GetComponent<UIBrushRange>();
            if (uIBrushRange)
            {
                uIBrushRange.ShowBrushValue();
            }
        }
        brushTg.isOn = true;
        LoadThingDataAndShowImageItem(1);
    }

    /// <summary>
    /// 加载网络图片
    /// </summary>
    /// <param name="currPage"></param>
    /// <param name="searchName"></param>
    public void LoadThingDataAndShowImageItem(int currPage, string searchName = "")
    {
        showItemList.Clear();
        ClearThingList();
        StartCoroutine(GetThingData(currPage, searchName));
    }
    /// <summary>
    /// 协同网络请求
    /// </summary>
    /// <param name="currPage"></param>
    /// <param name="searchName"></param>
    /// <returns></returns>
    IEnumerator GetThingData(int currPage, string searchName = "")
    {
        RequestData requestData = new RequestData();
        FindUIObject.loadingWait.ShowLoadingPanel();
        // The XML category map is re-read on every load.
        OnXmlRead();
        List<RDThingItem> thingItems = new List<RDThingItem>();
        foreach (var thingdir in thingdirs)
        {
            // Categories are requested one after another. GetThingList is read right after each
            // request completes.
            yield return requestData.RequestThing(thingdir.Key, currPage, false, searchName);
            foreach (var item in requestData.GetThingList())
            {
                // Each returned id must parse as an integer, and only ids listed for that category
                // are kept.
                int id = int.Parse(item.id);
                if(thingdir.Value.Contains(id))
                {
                    thingItems.Add(item);
                }
            }
        }
        // This is ceiling division. For example, 120 items give (120+49)/50 = 3 pages, and 0 items
        // give 0 pages.
        int totalPage = (thingItems.Count + PerPageNum - 1) / PerPageNum;
        // The paging panel is rebuilt only when page 1 is loaded.
        if (currPage == 1)
        {
            pagingManage.ShowPagingPanle(totalPage, currPage,PagingType.BrushThing);
        }
        List<RDThingItem> thingItems1 = new List<RDThingItem>();
        for (int i = 0; i < thingItems.Count; i++)
        {
            // The page slice is taken locally: page 2 keeps indices 50 to 99.
            int startIndex = (currPage - 1) * PerPageNum;
            int endIndex = currPage * PerPageNum - 1;
            if (i >= startIndex && i <= endIndex)
            {
                thingItems1.Add(thingItems[i]);
            }
        }
        LoadShowImageItem(thingItems1);
        OnChangeShowImagePanleSize();
        // A value of 1 scrolls the vertical list back to the top.
        scrollbar.value = 1;
        FindUIObject.loadingWait.HideLoadingPanel();
    }

    private void OnXmlRead()
    {
        thingdirs.Clear();
        TextAsset textAsset = Resources.Load<TextAsset>("TextFile/BrushThingData");
        if (textAsset == null)
        {
            HBLog.Error("BrushThingData.xml is not exist");
            return;
        }
        XmlDocument xml = new XmlDocument();
        // With no resolver, no external resources referenced by the XML are fetched.
        xml.XmlResolver = null;
        xml.LoadXml(textAsset.text);//加载xml
        XmlNode node = xml.SelectSingleNode("BrushThing");

        foreach (XmlElement xmltype in node.ChildNodes)
        {
            if (xmltype.Name == "Group")
            {
                int id = int.Parse(xmltype.GetAttribute("ID"));
                List<int> list = new List<int>();
                string idStrs = xmltype.GetAttribute("IDList");
                // An IDList such as "3|7|12" becomes [3, 7, 12]; every part must parse as an
                // integer.
                string[] idList = idStrs.Split('|');
                for (int i = 0; i < idList.Length; i++)
                {
                    list.Add(int.Parse(idList[i]));
                }
                // When Group IDs repeat, their id lists are merged under one key.
                if(!thingdirs.ContainsKey(id))
                {
                    thingdirs.Add(id, list);
                }
                else
                {
                    thingdirs[id].AddRange(list);
                }
            
            }
        }

    }

    /// <summary>
    /// 加载创建Item
    /// </summary>
    /// <param name="thingItemList"></param>
    private void LoadShowImageItem(List<RDThingItem> thingItemList)
    {
        for (int i = 0; i < thingItemList.Count; i++)
        {
            RDThingItem thingData = thingItemList[i];
            GameObject itemPrefab = Resources.Load<GameObject>("UIPrefabs/ShowImageItem");
            GameObject itemObj = Instantiate(itemPrefab);
            if (itemObj)
            {
                // After reparenting, the local transform is reset so the grid layout alone decides
                // placement.
                itemObj.transform.SetParent(contentRect);
                RectTransform itemRect = itemObj.GetComponent<RectTransform>();
                itemRect.localRotation = Quaternion.identity;
                itemRect.localScale = Vector3.one;
                itemRect.localPosition = Vector3.zero;
                ShowImageItem showImageItem = itemObj.GetComponent<ShowImageItem>();
                if (showImageItem)
                {

                    showImageItem.thingItem = thingData;
                    showImageItem.InitStatData(thingData.is_favorite);
                    showImageItem.SetImageItemName(thingData.name);
                    Image image = showImageItem.GetSourceImage();
                    if (image)
                    {
                        // The cover image is loaded asynchronously into the item's image.
                        AsyncImageDownload.Instance.SetAsyncImage(thingData.cover, image);
                    }
                }
                RectTransform imageRect = itemObj.GetComponent<RectTransform>();
                showItemList.Add(imageRect);
            }
        }
    }
    /// <summary>
    /// 显示框大小改变
    /// </summary>
    private void OnChangeShowImagePanleSize()
    {
        if (showItemList.Count > 0 && (imageWidth + spaceWidth) > 0)
        {
            // Columns = (content width - left padding + spacing) / (cell width + spacing). For
            // example, a width of 520, left padding of 10, a cell of 100 and spacing of 10 give
            // 520/110, which truncates to 4 columns, with a minimum of 1.
            int count = (int)(((contentRect.rect.width - lefteSpace) + spaceWidth) / (imageWidth + spaceWidth));
            if (count <= 0)
            {
                count = 1;
            }
            // Rows are rounded up: 9 items in 4 columns give 8/4 + 1 = 3 rows, so the height is 3
            // x (cell height + spacing) plus the top padding.
            int row = (showItemList.Count - 1) / count + 1;
            float height = (imageHeight + spaceHeight) * row + topSpace;
            contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, height);
        }
    }
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
