/*
 * Runs the hall library panel. Two toggles choose between the server list and the user's own list,
 * a search box filters by name, and each query fills the grid with one page of ShowHallItem cells.
 * Awake hooks up the buttons and caches the grid metrics. ShowHallPanel and HidePlane show or hide
 * the panel and turn the scene's operation controller off or on to match. A load runs
 * OnLoadHallList, then LoadHallListData, LoadUIHallIteamData and OnChangeShowImagePanleSize. The
 * static fields are shared with other code; for example, ShowHallItem reads isConnect. loadVersion
 * lets only the newest request reach the grid.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FenvoVan;

public class ShowHallManage : MonoBehaviour {
    
    private Transform showHallContentTran;
    private GridLayoutGroup gridLayout;
    private Button closeButton;
    public static PagingManage hallPagManage;
    public static LoadHallType loadHallType;
    private Button newDesignButton;
    private Toggle myHallToggle;
    private Toggle serverHallToggle;
    /// <summary>
    /// Set by the toggles; LoadHallListData picks its request by this value.
    /// </summary>
    public static CaseLibraryType caseLibraryType;
    /// <summary>
    /// Set on each ShowHallPanel call. ShowHallItem.GotoHall reads it to choose between the
    /// progress panel and applying the hall directly.
    /// </summary>
    public static bool isConnect = false;
    private Color preTextColor;
    public static Scrollbar scrollBar;              //滚动条
    private InputField searchInput;
    /// <summary>
    /// The last search text. It is emptied whenever either toggle turns on.
    /// </summary>
    public static string searchStr = string.Empty;
    private GameObject hallShowTextObj;
    private Button searchButton;
    
    /// <summary>
    /// These six values are copied from the GridLayoutGroup in InitData for the content-height
    /// calculation.
    /// </summary>
    private float imageWidth;
    private float imageHeight;
    private float spaceWidth;
    private float spaceHeight;
    private float lefteSpace;
    private float topSpace;
    //存储要显示的每个户型的对象
    private List<RectTransform> showItemList = new List<RectTransform>();
    //最近一次加载的编号，旧的加载返回后不再显示
    private int loadVersion = 0;

    private void Awake()
    {
        InitData();
    }

    // Use this for initialization
    void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}

    /// <summary>
    /// Removes the listeners that InitData added to the buttons and toggles.
    /// </summary>
    private void OnDestroy()
    {
        closeButton.onClick.RemoveListener(HidePlane);
        newDesignButton.onClick.RemoveListener(OnNewDesignClick);
        myHallToggle.onValueChanged.RemoveListener(OnMyHallChange);
        serverHallToggle.onValueChanged.RemoveListener(OnServerHallChange);
        searchButton.onClick.RemoveListener(OnSearchButtonClick);
    }

    public void InitData()
    {
        showHallContentTran = transform.Find("BackGround/ShowImagePanel/Viewport/Content");
        scrollBar = transform.Find("BackGround/ShowImagePanel/Scrollbar Vertical").GetComponent<Scrollbar>();
        closeButton = transform.Find("BackGround/TopArea/CloseButton").GetComponent<Button>();
        // Clearing first means that calling InitData again does not register HidePlane twice.
        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(HidePlane);
        newDesignButton = transform.Find("BackGround/TopArea/DrawHall").GetComponent<Button>();
        newDesignButton.onClick.RemoveAllListeners();
        newDesignButton.onClick.AddListener(OnNewDesignClick);
        myHallToggle = transform.Find("BackGround/TopArea/MyHall").GetComponent<Toggle>();
        serverHallToggle = transform.Find("BackGround/TopArea/ServerHall").GetComponent<Toggle>();
        myHallToggle.onValueChanged.RemoveAllListeners();
        myHallToggle.onValueChanged.AddListener(OnMyHallChange);
        serverHallToggle.onValueChanged.RemoveAllListeners();
        serverHallToggle.onValueChanged.AddListener(OnServerHallChange);
        // The label colour is captured before any toggle turns white, and either toggle's label
        // gets it back when switched off.
        preTextColor = myHallToggle.transform.Find("Text").GetComponent<Text>().color;
        searchInput = transform.Find("BackGround/TopArea/SearchAndFilter/Search/InputField").GetComponent<InputField>();
        searchInput.onEndEdit.AddListener(OnSearchInputEvent);
        hallShowTextObj = transform.Find("BackGround/ShowTextArea/Text").gameObject;
        hallShowTextObj.SetActive(true);
        gridLayout = showHallContentTran.GetComponent<GridLayoutGroup>();
        imageWidth = gridLayout.cellSize.x;
        imageHeight = gridLayout.cellSize.y;
        spaceWidth = gridLayout.spacing.x;
        spaceHeight = gridLayout.spacing.y;
        lefteSpace = gridLayout.padding.left;
        topSpace = gridLayout.padding.top;
        hallPagManage = transform.Find("BackGround/BottomPanel").GetComponent<PagingManage>();
        hallPagManage.InitData();
        hallPagManage.HidePagingPanle();
        searchButton = transform.Find("BackGround/TopArea/SearchAndFilter/Search/SearchButton").GetComponent<Button>();
        searchButton.onClick.AddListener(OnSearchButtonClick);
    }

    /// <summary>
    /// 进入户型库界面的时候
    /// </summary>
    private void InitData(bool value)
    {
        // Setting isOn fires OnServerHallChange only when the value changes. HidePlane sets false,
        // so the next ShowHallPanel's true triggers a fresh server load.
        serverHallToggle.isOn = value;
        hallShowTextObj.SetActive(value);
        // Resets the scrollbar to 1 on every open and close.
        scrollBar.value = 1.0f;
    }

    /// <summary>
    /// 显示户型库面板
    /// </summary>
    /// <param name="isconnect">为true时隐藏我的户型与公版户型的切换按钮</param>
    public void ShowHallPanel(bool isconnect=false)
    {
        if(FindUIObject.operationControll)
        {
            FindUIObject.operationControll.enabled = false;
        }
        // Activated before InitData(true), because that may start a load coroutine, and coroutines
        // cannot start on an inactive object.
        gameObject.SetActive(true);

        if(FindUIObject.isShowCaseHallCloseBut)
        {
            closeButton.gameObject.SetActive(true);
        }
        else
        {
            closeButton.gameObject.SetActive(false);
        }
        //默认进入户型库界面查询户型的名字要清空
        searchInput.text = string.Empty;
        // Search text is cleared just before this, so the reload that may follow is not filtered.
        InitData(true);
        isConnect = isconnect;
        // In connect mode both toggles are hidden, so the list that InitData(true) picked stays
        // fixed.
        if(isConnect)
        {
            myHallToggle.gameObject.SetActive(false);
            //公版区和我的户型库切换按钮隐藏
            serverHallToggle.gameObject.SetActive(false);
        }
        else
        {
            myHallToggle.gameObject.SetActive(true);
            serverHallToggle.gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// 清空显示的商品信息
    /// </summary>
    private void ClearThingList()
    {
        // Collects the children first and then destroys them, so the loop's indices stay valid;
        // destroying immediately leaves the grid empty before new cells arrive.
        ArrayList childList = new ArrayList();
        for (int i = 0; i < showHallContentTran.childCount; i++)
        {
            childList.Add(showHallContentTran.GetChild(i).gameObject);
        }
        foreach (GameObject del in childList)
        {
            DestroyImmediate(del);
        }
    }

    /// <summary>
    /// 隐藏面板
    /// </summary>
    public void HidePlane()
    {
        // Re-enables the scene controller that ShowHallPanel turned off.
        if(FindUIObject.operationControll)
        {
            FindUIObject.operationControll.enabled = true;
        }
        gameObject.SetActive(false);
        InitData(false);
    }


    public void OnSearchInputEvent(string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            // An empty value reloads page 1 unfiltered. In both cases the old cells are cleared at
            // once, because the coroutine runs up to its first yield right away.
            StartCoroutine(OnLoadHallList(1,value));
            if(scrollBar.gameObject.activeSelf)
            {
                scrollBar.value = 1.0f;
            }
        }
        else
        {
            StartCoroutine(OnLoadHallList(1));
            if (scrollBar.gameObject.activeSelf)
            {
                scrollBar.value = 1.0f;
            }
        }
        searchStr = value;
    }

    public void OnSearchButtonClick()
    {
        // Same as OnSearchInputEvent, but it reads the field directly, so it also works when
        // editing has not ended.
        if (!string.IsNullOrEmpty(searchInput.text))
        {
            StartCoroutine(OnLoadHallList(1, searchInput.text));
            if (scrollBar.gameObject.activeSelf)
            {
                scrollBar.value = 1.0f;
            }
        }
        else
        {
            StartCoroutine(OnLoadHallList(1));
            if (scrollBar.gameObject.activeSelf)
            {
                scrollBar.value = 1.0f;
            }
        }
        searchStr = searchInput.text;
    }

    /// <summary>
    /// 户型库中加载户型列表
    /// </summary>
    /// <param name="pagNum"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public IEnumerator OnLoadHallList(int pagNum, string name = "")
    {
        //清除上次户型
        ClearThingList();
        //清除上次数据
        showItemList.Clear();
        // Old cells and their rects are cleared before the request, so the count used for sizing
        // covers only the new page.
        yield return LoadHallListData( pagNum, name);
    }

    /// <summary>
    /// 这个显示大小默认或者说有一行要改成5，和上面方法分开是为了测试的时候做更方便
    /// </summary>
    /// <returns></returns>
    private IEnumerator LoadHallListData(int pagNum, string name = "")
    {
        //等待显示
        FindUIObject.loadingWait.ShowLoadingPanel(true);
        // Every load takes a new number. Example: a search starts load 1, then a toggle starts
        // load 2. When load 1 returns, loadVersion is 2, so it stops before touching the grid, and
        // load 2 hides the loading panel.
        int version = ++loadVersion;
        RequestData rd = new RequestData();
        if (caseLibraryType== CaseLibraryType.ServerCase)
        {
            yield return rd.RequestHall(pagNum,name);
        }
        else if (caseLibraryType == CaseLibraryType.MyCase)
        {
            yield return rd.RequestHallLayout(pagNum, name);
        }
        //已有更新的加载开始，本次结果丢弃
        if (version != loadVersion)
        {
            yield break;
        }
        //加载分页，在第一页加载的时候调用
        if (pagNum == 1)
        {
            // The pager is rebuilt only for page 1; requests for later pages keep the existing
            // pager.
            hallPagManage.ShowPagingPanle(rd.GetHallPages(),pagNum, PagingType.Hall, 5);
        }
        //加载UI预设，把数据赋给UI
        LoadUIHallIteamData(rd.GetHallList(), showItemList);
        
        //显示图片的时候才进行界面的缩放来适应宽度
        if (showItemList.Count > 0)
        {
            // The content is resized only when cells exist, so an empty result keeps the previous
            // height.
            OnChangeShowImagePanleSize();
        }

        FindUIObject.loadingWait.HideLoadingPanel();
    }
    
    /// <summary>
    /// 进入户型库的时候加载入户型的图片
    /// </summary>
    /// <param name="hallIteamList"></param>
    /// <param name="hallRectList"></param>
    private void LoadUIHallIteamData(List<RDHallItem> hallIteamList, List<RectTransform> hallRectList)
    {
        for (int i = 0; i < hallIteamList.Count; i++)
        {
            RDHallItem oneHallData = hallIteamList[i];
            GameObject tempObj = Instantiate(Resources.Load<GameObject>("UIPrefabs/HallItem"));
            if (tempObj)
            {
                tempObj.transform.SetParent(showHallContentTran);
                RectTransform recttra = tempObj.GetComponent<RectTransform>();
                // After SetParent, rotation, scale and position are reset so the cell takes its
                // place from the grid layout.
                recttra.localRotation = Quaternion.identity;
                recttra.localScale = Vector3.one;
                recttra.localPosition = Vector3.zero;
                ShowHallItem itemDate = tempObj.GetComponent<ShowHallItem>();
                if (itemDate)
                {
                    // The data is assigned before InitData, which reads downstate; SetHallName
                    // then needs the widgets that InitData found.
                    itemDate.rDHallItem = oneHallData;
                    itemDate.InitData();
                    itemDate.SetHallName(oneHallData.name, oneHallData.description);
                    Image tempImae = itemDate.GetSourceImage();
                    if (tempImae)
                    {
                        // The cover loads asynchronously into the cell's image.
                        AsyncImageDownload.Instance.SetAsyncImage(oneHallData.cover, tempImae);
                    }
                }
                // The rect is added even when the prefab lacks ShowHallItem, so such cells still
                // count toward the height.
                hallRectList.Add(tempObj.GetComponent<RectTransform>());
            }
        }
    }

    /// <summary>
    /// 根据户型数量动态更改ContentPanel的高度，方便滚动条来滚动
    /// </summary>
    private void OnChangeShowImagePanleSize()
    {
        if (showItemList.Count > 0)
        {
            RectTransform HallContentRect = showHallContentTran.GetComponent<RectTransform>();
            //不考虑等于0的情况列数为0是没有意义的
            if (imageWidth + spaceWidth > 0)
            {
                // One spacing is added because n columns have only n-1 gaps. Example: width 1000,
                // left 20, spacing 10, cell 180 gives 990/190 = 5 columns.
                int maxColumn = (int)((HallContentRect.rect.width - lefteSpace + spaceWidth) / (imageWidth + spaceWidth));
                if (maxColumn <= 0)
                {
                    // Narrow content still gets one column, which also keeps the row division from
                    // dividing by zero.
                    maxColumn = 1;
                }
                // This is the ceiling of count/columns: 12 cells in 5 columns gives 11/5 + 1 = 3
                // rows. With a cell height of 200, spacing 10 and top 20, the height is 210*3 + 20
                // = 650.
                int maxRow = ((showItemList.Count - 1) / maxColumn) + 1;
                float scorllSize = (imageHeight + spaceHeight) * maxRow + topSpace;
                HallContentRect.sizeDelta = new Vector2(HallContentRect.sizeDelta.x, scorllSize);
            }
        }
    }

    /// <summary>
    /// 户型库面板新建按钮事件
    /// </summary>
    public void OnNewDesignClick()
    {
        FindUIObject.topPanelManage.NewCreate2DHall();
    }

    public void OnMyHallChange(bool value)
    {
        // Turning on chooses the user's own list, shows the new-design button, hides the hint text
        // and loads page 1. Turning off only restores the label colour.
        if(value)
        {
            searchStr = string.Empty;
            hallShowTextObj.SetActive(false);
            myHallToggle.transform.Find("Text").GetComponent<Text>().color = Color.white;
            caseLibraryType = CaseLibraryType.MyCase;
            newDesignButton.gameObject.SetActive(true);
            StartCoroutine(OnLoadHallList(1));
        }
        else
        {
            myHallToggle.transform.Find("Text").GetComponent<Text>().color = preTextColor;
        }
    }

    public void OnServerHallChange(bool value)
    {
        // Mirrors OnMyHallChange for the server list, but shows the hint text and hides the
        // new-design button.
        if (value)
        {
            searchStr = string.Empty;
            hallShowTextObj.SetActive(true);
            serverHallToggle.transform.Find("Text").GetComponent<Text>().color = Color.white;
            caseLibraryType = CaseLibraryType.ServerCase;
            newDesignButton.gameObject.SetActive(false);
            StartCoroutine(OnLoadHallList(1));
        }
        else
        {
            serverHallToggle.transform.Find("Text").GetComponent<Text>().color = preTextColor;
        }
    }
}
