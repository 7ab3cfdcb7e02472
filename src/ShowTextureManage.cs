/*
 * Fills the right-hand scroll grid with texture tiles for one category page, filters them by name
 * and sizes the scroll content to fit. OnLoadTextureData is the entry point: it destroys the
 * previous tiles, requests the page through RequestData, instantiates a TextureItem prefab per
 * result and sets up each tile. The loadVersion counter lets only the latest request reach the UI;
 * an older request that finishes later is dropped. Filtering only toggles tiles active or
 * inactive, and both filtering and loading recompute the content height from the grid cell,
 * spacing and padding captured in InitData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 显示列表
/// </summary>
public class ShowTextureManage : MonoBehaviour
{
    private InputField searchInput;
    private Button searchBut;

    private RectTransform contentRect;  //内容区域
    private PagingManage pageManage;    //分页
    private Scrollbar scrollBar;     //进度条
    private GridLayoutGroup gridLayout;
    /// <summary>
    /// This and the next five fields are copied from the GridLayoutGroup in InitData and feed
    /// UpdataContentHeight.
    /// </summary>
    private float imageWidth;   //图片
    private float imageHeight;  //图片
    private float spaceWidth;   //间隔
    private float spaceHeight;  //间隔
    private float lefteSpace;   //左边距
    private float topSpace; //顶部间距
    /// <summary>
    /// Tiles of the current page in creation order; cleared on each load and used for filtering and
    /// height.
    /// </summary>
    private List<RectTransform> showItemList = new List<RectTransform>();
    //最近一次加载的编号，旧的加载返回后不再显示
    private int loadVersion = 0;

    //3D和2D布局public参数不一致，需要在选中时动态改变
    public ClickType clickType = ClickType.Layout2D;
    #region 初始化
    // Use this for initialization
    private void Awake()
    {
        // Running InitData in Awake makes the search, scroll and layout fields exist before any
        // load; calling it again re-subscribes through remove-then-add.
        InitData();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void InitData()
    {
        Transform tran = transform.Find("SearchPanle/Back/InputField");      
        searchInput = tran.GetComponent<InputField>();
        searchInput.onValueChanged.RemoveListener(SearchInputFieldEvent);
        searchInput.onValueChanged.AddListener(SearchInputFieldEvent);

        tran = transform.Find("SearchPanle/Back/SearchButton");
        searchBut = tran.GetComponent<Button>();
        searchBut.onClick.RemoveListener(SeachButtonClick);
        searchBut.onClick.AddListener(SeachButtonClick);

        tran = transform.Find("ShowTextureNode/Scroll View/Viewport/Content");
        contentRect = tran.GetComponent<RectTransform>();
        tran = transform.Find("ShowTextureNode/Scroll View/Scrollbar Vertical");
        scrollBar = tran.GetComponent<Scrollbar>();

        tran = transform.Find("ShowTextureNode/BottomPanle");
        pageManage = tran.GetComponent<PagingManage>();
        pageManage.InitData();
        // The page bar stays hidden until page 1 of a load arrives.
        pageManage.HidePagingPanle();

        gridLayout = contentRect.GetComponent<GridLayoutGroup>();
        imageWidth = gridLayout.cellSize.x;
        imageHeight = gridLayout.cellSize.y;
        spaceWidth = gridLayout.spacing.x;
        spaceHeight = gridLayout.spacing.y;
        lefteSpace = gridLayout.padding.left;
        topSpace = gridLayout.padding.top;
    }
    #endregion

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnDestroy()
    {
        searchInput.onValueChanged.RemoveListener(SearchInputFieldEvent);
        searchBut.onClick.RemoveListener(SeachButtonClick);
    }

    #region 操作逻辑
    //文件修改
    public void SearchInputFieldEvent(string value)
    {
        // Filtering runs on every keystroke as well as on the search button.
        FilterShowItem(value);
    }

    //搜索
    public void SeachButtonClick()
    {
        FilterShowItem(searchInput.text);
    }

    /// <summary>
    /// 只显示名称包含搜索文字的项，空文字时全部显示
    /// </summary>
    private void FilterShowItem(string value)
    {
        for (int i = 0; i < showItemList.Count; i++)
        {
            ShowTextureItem item = showItemList[i].GetComponent<ShowTextureItem>();
            // Empty or null text shows every tile; otherwise a case-sensitive substring match on
            // the name, e.g. "wood" matches "oakwood" but not "Wood". Tiles without a
            // ShowTextureItem are hidden whenever text is entered.
            bool isShow = string.IsNullOrEmpty(value) || (item != null && item.textData.name != null && item.textData.name.Contains(value));
            showItemList[i].gameObject.SetActive(isShow);
        }
        UpdataContentHeight();
    }
    #endregion

    #region 数据处理
    /// <summary>
    /// 加载数据
    /// </summary>
    /// <param name="id"></param>
    /// <param name="pagNum"></param>
    public IEnumerator OnLoadTextureData(int id, int pagNum)
    {
        ClearItem();
        // Clearing the list as well keeps filtering and height from touching the destroyed tiles.
        showItemList.Clear();

        yield return RequestTextureData(id, pagNum);
    }
    #endregion

    /// <summary>
    /// 获取页数
    /// </summary>
    /// <returns></returns>
    public int GetPageNum()
    { 
        // The paging bar's selected index is returned unchanged.
        return pageManage.currSelectIndex;
    }

    #region 请求纹理数据、加载UI
    /// <summary>
    /// 请求纹理数据
    /// </summary>
    /// <param name="id"></param>
    /// <param name="pagNum"></param>
    /// <returns></returns>
    private IEnumerator RequestTextureData(int id, int pagNum)
    {
        // The loading panel is shown for every request but hidden only by the request that is not
        // superseded, so the latest one hides it.
        FindUIObject.loadingWait.ShowLoadingPanel(true);
        // E.g. request A gets version 1 and request B version 2; if A finishes after B, 1 != 2 and
        // A's results are dropped.
        int version = ++loadVersion;
        RequestData data = new RequestData();
        yield return data.RequestTexture(id, pagNum);
        //已有更新的加载开始，本次结果丢弃
        if (version != loadVersion)
        {
            yield break;
        }
        //加载到界面UI上
        LoadTextureUIData(data.GetTextureList(), showItemList);

        // The page bar is rebuilt only when page 1 loads, so moving to later pages keeps the
        // existing bar.
        if (pagNum == 1)
        {
            pageManage.ShowPagingPanle(data.GetTexturePages(), pagNum, PagingType.Texture, 5);
        }
        // An empty result leaves the content height from the previous load.
        if (showItemList.Count > 0)
        {
            UpdataContentHeight();
        }
        FindUIObject.loadingWait.HideLoadingPanel();
    }

    /// <summary>
    /// 加载纹理UI
    /// </summary>
    /// <param name="textureDatas"></param>
    /// <param name="rectList"></param>
    private void LoadTextureUIData(List<RDTextureItem> textureDatas, List<RectTransform> rectList)
    {
        //创建Item
        for (int i = 0; i < textureDatas.Count; i++)
        {
            //gameObject
            GameObject itemObj = GameObject.Instantiate(Resources.Load<GameObject>("2DHall/UIPrefabe/TextureItem"));
            if (itemObj)
            {
                // SetParent keeps the world transform by default, so local rotation, scale and
                // position are reset afterwards.
                itemObj.transform.SetParent(contentRect);
                RectTransform itemRect = itemObj.GetComponent<RectTransform>();
                itemRect.localRotation = Quaternion.identity;
                itemRect.localScale = Vector3.one;
                itemRect.localPosition = Vector3.zero;
                //text
                ShowTextureItem item = itemObj.GetComponent<ShowTextureItem>();
                if (item != null)
                {
                    item.textData = textureDatas[i];
                    item.InitData();
                    // The cover image is fetched asynchronously into the tile's source image.
                    AsyncImageDownload.Instance.SetAsyncImage(textureDatas[i].cover, item.GetShowImge());
                    item.SetShowInfo(textureDatas[i].name);
                    // clickType is copied after InitData, which does not read it.
                    item.clickType = clickType;
                }
                RectTransform tran = itemObj.GetComponent<RectTransform>();
                showItemList.Add(tran);
            }
        }
        scrollBar.value = 1;
    }

    /// <summary>
    /// 清理之前的
    /// </summary>
    private void ClearItem()
    {
        // Destroys every child of the content, including any not held in showItemList.
        for (int i = contentRect.childCount - 1; i >= 0; i--)
        {
            GameObject.DestroyObject(contentRect.GetChild(i).gameObject);
        }
    }

    /// <summary>
    ///通过修改后面的数据改变滚动条的大小
    /// </summary>
    private void UpdataContentHeight()
    {
        //如果没有数据，不处理
        int showCount = showItemList.FindAll(r => r.gameObject.activeSelf).Count;
        // The width check keeps the division below from dividing by zero.
        if (showCount > 0 && imageWidth + spaceWidth > 0)
        {
            // Number of tiles that fit across, e.g. content width 800, left padding 10, cell 150,
            // spacing 10 gives (800-10+10)/160 = 5.
            int rowNum = (int)((contentRect.rect.width - lefteSpace + spaceWidth) / (imageWidth + spaceWidth));
            if (rowNum <= 0)
            {
                rowNum = 1;
            }
            // Rounds up: 12 visible tiles at 5 across gives (12-1)/5+1 = 3, and with cell height
            // 200, spacing 10 and top padding 10 the height is 210*3+10 = 640.
            int collNum = (showCount - 1) / rowNum + 1;
            //高度
            float height = (imageHeight + spaceHeight) * collNum + topSpace;
            //调整高度
            contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, height);
        }
    }
    #endregion
}
