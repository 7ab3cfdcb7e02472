/*
 * Fills a scrolling grid with ShowImageItem tiles for one page of materials fetched through
 * RequestData, choosing the request by LeftPanelFuctionManage.classifyType. Each load clears the
 * grid and starts GetThingData, and only the newest load's results are shown. Page one also
 * rebuilds the paging bar. After the tiles are created, the content height is recomputed from the
 * GridLayoutGroup metrics cached in InitData, which must run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 展示图片的管理类
/// </summary>
public class ShowImageManage : MonoBehaviour
{
    
    //展示图片的容器
    private Transform showImageContentTran;
    //滚动条
    private Scrollbar scrollbar;
   
    /// <summary>
    /// Cell size, spacing and padding are read once in InitData, so later changes to the grid
    /// layout are not reflected in the height calculation.
    /// </summary>
    private GridLayoutGroup gridLayout;
    //图片的宽高和空隙
    private float imageWidth;
    private float imageHeight;
    private float spaceWidth;
    private float spaceHeight;
    private float lefteSpace;
    private float topSpace;

    /// <summary>
    /// RectTransforms of the current tiles; only its Count is used when sizing the content.
    /// </summary>
    private List<RectTransform> showItemList=new List<RectTransform>();//展示图片列表
    //最近一次加载的编号，旧的加载返回后不再显示
    private int loadVersion = 0;
    // Use this for initialization

    void Awake()
    {
        InitData();
    }
    public void InitData()
    {
        showImageContentTran = transform.Find("Viewport/Content");
        scrollbar = transform.Find("Scrollbar Vertical").GetComponent<Scrollbar>();
        gridLayout = showImageContentTran.GetComponent<GridLayoutGroup>();
        imageWidth = gridLayout.cellSize.x;
        imageHeight = gridLayout.cellSize.y;
        spaceWidth = gridLayout.spacing.x;
        spaceHeight = gridLayout.spacing.y;
        lefteSpace = gridLayout.padding.left;
        topSpace = gridLayout.padding.top;
    }
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


    /// <summary>
    /// 清除物体列表
    /// </summary>
    private void ClearThingList()
    {
        ArrayList tempArrayList = new ArrayList();
        // Children are collected first because DestroyImmediate removes each child from the
        // transform at once, which would shift the indices of a forward loop.
        for (int i = 0; i < showImageContentTran.childCount; i++)
        {

            tempArrayList.Add(showImageContentTran.GetChild(i).gameObject);

        }
        foreach (GameObject tempChild in tempArrayList)
        {
            DestroyImmediate(tempChild);
        }
    }

    /// <summary>
    /// 清除所有
    /// </summary>
    public void ClearAll()
    {
        showItemList.Clear();
        ClearThingList();
    }

    /// <summary>
    /// 加载物体数据并且显示展示图片
    /// </summary>
    /// <param name="itemId">物体种类</param>
    public void LoadThingDataAndShowImageItem(int itemId,int currPage,string searchName="")
    {
        showItemList.Clear();
        ClearThingList();
       
        StartCoroutine(GetThingData(itemId,currPage,searchName));

    }

    IEnumerator GetThingData(int caseId,int currPage,string searchName="")
    {
        RequestData requestData = new RequestData();
        
        FindUIObject.loadingWait.ShowLoadingPanel(false);
        // Each call takes a new number. If a newer call has started by the time the request
        // returns, this one exits without touching the grid and leaves the loading panel to the
        // newer call.
        int version = ++loadVersion;
        
        // RequestThing gets false for SOURCE and GROUP and true for MYSOURCE and MYGROUP. A type
        // not listed sends no request before the list is read.
        switch (LeftPanelFuctionManage.classifyType)
        {
            //原始分类的素材与收藏的素材
            //原始类型只有一种加载方式、其它类型有两种。
            case ClassifyType.ORIGINAL:
                yield return requestData.RequestRawThing(caseId,currPage,searchName);
                break;
            //其他分类的素材与收藏的素材
            case ClassifyType.SOURCE:
            case ClassifyType.GROUP:
                yield return requestData.RequestThing(caseId, currPage, false,searchName);
                break;
            case ClassifyType.MYSOURCE:
            case ClassifyType.MYGROUP:
                yield return requestData.RequestThing(caseId, currPage, true,searchName);
                break;
           
            case ClassifyType.COLLECTSOURCE:
                yield return requestData.RequestFavoriteThing(caseId, currPage,searchName);
                break;
        }
        //已有更新的加载开始，本次结果丢弃
        if (version != loadVersion)
        {
            yield break;
        }
        // Only the first page rebuilds the paging bar, and COLLECTSOURCE uses its own paging
        // manager.
        if (currPage==1)
        {
            if (LeftPanelFuctionManage.classifyType != ClassifyType.COLLECTSOURCE)
            {
                LeftPanelFuctionManage.sourcePagingManage.ShowPagingPanle(requestData.GetThingPages(), currPage,
                    PagingType.Thing, 5);
            }
            else
            {
                LeftPanelFuctionManage.collectPagingManage.ShowPagingPanle(requestData.GetThingPages(),currPage,PagingType.Thing,5);
            }
        }
        LoadShowImageItem(requestData.GetThingList());
        OnChangeShowImagePanleSize();
        // Resets the scrollbar to value 1 once the new page is shown.
        scrollbar.value = 1;
        FindUIObject.loadingWait.HideLoadingPanel();
    }

    /// <summary>
    /// 加载展示图片项
    /// </summary>
    /// <param name="thingItemList"></param>
    public void LoadShowImageItem(List<RDThingItem> thingItemList)
    {
        for (int i = 0; i < thingItemList.Count; i++)
        {
            RDThingItem thingItem = thingItemList[i];
            GameObject obj = GameObject.Instantiate(Resources.Load<GameObject>("UIPrefabs/ShowImageItem"));
            if (obj)
            {
                // SetParent keeps the world position by default, so local rotation, scale and
                // position are reset afterwards to fit the grid.
                obj.transform.SetParent(showImageContentTran);
                RectTransform imageTransform = obj.GetComponent<RectTransform>();
                imageTransform.localRotation = Quaternion.identity;
                imageTransform.localScale = Vector3.one;
                imageTransform.localPosition = Vector3.zero;
                ShowImageItem imageItem = obj.GetComponent<ShowImageItem>();
                if (imageItem)
                {
                    // thingItem must be set before InitStatData, which reads its download state.
                    imageItem.thingItem = thingItem;
                    imageItem.InitStatData(thingItem.is_favorite);
                    imageItem.SetImageItemName(thingItem.name);

                    Image sourceImage = imageItem.GetSourceImage();
                    if (sourceImage)
                    {
                        AsyncImageDownload.Instance.SetAsyncImage(thingItem.cover,sourceImage);
                    }
                }
                RectTransform itemTransform = obj.GetComponent<RectTransform>();
                // The tile is counted even when it has no ShowImageItem component.
                showItemList.Add(itemTransform);
            }

        }

    }

    private void OnChangeShowImagePanleSize()
    {
        if (showItemList.Count > 0)
        {
            RectTransform containTransform = showImageContentTran.GetComponent<RectTransform>();
            // Fits cells plus spacing into the width minus left padding, adding one spacing back
            // for the last column. Width 800, padding 10, cell 150 and spacing 10 give (800 - 10 +
            // 10) / 160 = 5 columns. Twelve tiles then need (12 - 1) / 5 + 1 = 3 rows. With cell
            // height 200, spacing 10 and top padding 10, the height is 210 * 3 + 10 = 640.
            if (imageWidth + spaceWidth > 0)
            {
                //加spaceWidth是为了补充由最后一个没有空隙做除数的差值。
                int widthCount = (int)((containTransform.rect.width - lefteSpace + spaceWidth) / (imageWidth + spaceWidth));
                // A width narrower than one cell still counts as one column, which also keeps the
                // row division from dividing by zero.
                if (widthCount <= 0)
                {
                    widthCount = 1;
                }
                int columCount = (showItemList.Count - 1) / widthCount + 1;
                float height = (imageHeight + spaceHeight) * columCount + topSpace;
                // Only the height changes; the width in sizeDelta is kept.
                containTransform.sizeDelta = new Vector2(containTransform.sizeDelta.x, height);

            }
        }
    }
}
