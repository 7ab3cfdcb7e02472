/*
 * Runs a paged, searchable grid of downloadable things. Awake caches the search controls, scroll
 * content, paging panel and GridLayoutGroup metrics. OnLoadData then clears the grid and fetches
 * one page through RequestData, placing one DivThingItem card per result under contentRect and
 * tracking it in showItemList. Typing or pressing the search button only toggles which cards are
 * active and never re-requests data. Each change in the visible set recomputes the content height
 * from the cached cell size, spacing and padding, so the scroll view fits the visible rows.
 */
using System.Net.Sockets;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class DivShowThingManage : MonoBehaviour {
    private InputField searchInput;
    private Button searchBut;
    private RectTransform contentRect;
    private PagingManage pageManage;
    private Scrollbar scrollBar;
    private GridLayoutGroup gridLayout;
    private List<RectTransform> showItemList = new List<RectTransform>();
    public ClickType clickType = ClickType.Layout2D;
    private float imageWidth;
    private float imageHeight;
    private float spaceWidth;
    private float spaceHeight;
    private float lefteSpace;
    private float topSpace;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void Awake()
    {
        InitData();
    }

    public void InitData()
    {
        searchInput = transform.Find("SearchPanle/Back/InputField").GetComponent<InputField>();
        // Removing before adding keeps a repeated InitData call from registering the handler
        // twice.
        searchInput.onValueChanged.RemoveListener(SearchInputFieldEvent);
        searchInput.onValueChanged.AddListener(SearchInputFieldEvent);
        searchBut = transform.Find("SearchPanle/Back/SearchButton").GetComponent<Button>();
        searchBut.onClick.RemoveListener(SeachButtonClick);
        searchBut.onClick.AddListener(SeachButtonClick);
        contentRect = transform.Find("ShowTextureNode/Scroll View/Viewport/Content").GetComponent<RectTransform>();
        scrollBar = transform.Find("ShowTextureNode/Scroll View/Scrollbar Vertical").GetComponent<Scrollbar>();
        pageManage = transform.Find("ShowTextureNode/BottomPanle").GetComponent<PagingManage>();
        pageManage.InitData();
        pageManage.HidePagingPanle(); 
        gridLayout = contentRect.GetComponent<GridLayoutGroup>();
        // Cell, spacing and padding are read once here; later height updates use these cached
        // numbers, not the live layout.
        imageWidth = gridLayout.cellSize.x;
        imageHeight = gridLayout.cellSize.y;
        spaceWidth = gridLayout.spacing.x;
        spaceHeight = gridLayout.spacing.y;
        lefteSpace = gridLayout.padding.left;
        topSpace = gridLayout.padding.top;
    }

    void OnDestroy()
    {
        searchInput.onValueChanged.RemoveListener(SearchInputFieldEvent);
        searchBut.onClick.RemoveListener(SeachButtonClick);
    }

    public void SearchInputFieldEvent(string value)
    {
        FilterShowItem(value);
    }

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
            DivThingItem item = showItemList[i].GetComponent<DivThingItem>();
            // An empty or null value shows every card. Otherwise the test is a case-sensitive
            // substring match on the name, and a card without a DivThingItem is hidden.
            bool isShow = string.IsNullOrEmpty(value) || (item != null && item.thingData.name != null && item.thingData.name.Contains(value));
            showItemList[i].gameObject.SetActive(isShow);
        }
        UpdataContentHeight();
    }

    public int GetPageNum()
    {
        return pageManage.currSelectIndex;
    }

    public IEnumerator OnLoadData(int id,int pagNum)
    {
        // Old cards are destroyed and the list is emptied before the request, so the previous page
        // is gone while it runs.
        ClearItem();
        showItemList.Clear();
        yield return RequestData(id, pagNum);
    }

    IEnumerator RequestData(int id, int pagNum)
    {
        FindUIObject.loadingWait.ShowLoadingPanel(true);
        RequestData request = new RequestData();
        yield return request.RequestThing(id, pagNum, false, string.Empty);
        // New cards all start active, so text already in the search field is not applied until the
        // next filter call.
        LoadTextureUIData(request.GetThingList(), showItemList);
        //重置分页信息
        if (pagNum == 1)
        {
            // Only a page-1 load rebuilds the paging panel; loading a later page keeps the
            // existing page buttons.
            pageManage.ShowPagingPanle(request.GetThingPages(), pagNum, PagingType.HallThing, 5);
        }
        //刷新Content大小
        if (showItemList.Count > 0)
        {
            // With zero results the content height keeps its previous value.
            UpdataContentHeight();
        }
        FindUIObject.loadingWait.HideLoadingPanel();
    }

    private void LoadTextureUIData(List<RDThingItem> thingItems, List<RectTransform> rectList)
    {
        for (int i = 0; i < thingItems.Count; i++)
        {
            GameObject obj = (GameObject)Instantiate(Resources.Load<GameObject>("2DHall/UIPrefabe/DivThingItem"));
            if (obj)
            {
                obj.transform.SetParent(contentRect);
                RectTransform rectTransItem = obj.GetComponent<RectTransform>();
                // SetParent keeps the world transform by default, so the local rotation, scale and
                // position are reset to sit under the grid.
                rectTransItem.localRotation = Quaternion.identity;
                rectTransItem.localScale = Vector3.one;
                rectTransItem.localPosition = Vector3.zero;
                DivThingItem item = obj.GetComponent<DivThingItem>();
                if (item != null)
                {
                    item.thingData = thingItems[i];
                    // thingData must be set before InitData, which reads its download state.
                    item.InitData();
                    Image image = item.GetShowImge();
                    if (image)
                    {
                        AsyncImageDownload.Instance.SetAsyncImage(thingItems[i].cover, image);
                    }
                    item.SetShowInfo(thingItems[i].name);
                    item.clickType = clickType;
                }
                RectTransform rectTrans = obj.GetComponent<RectTransform>();
                rectList.Add(rectTrans);
            }
        }
        // Value 1 is the top end of a vertical scrollbar in its default direction, so a new page
        // starts scrolled up.
        scrollBar.value = 1;
    }

    public IEnumerator LoadLocalTexture(string path, Image image)
    {
        // The image stays hidden until a texture arrives, so a failed load leaves it disabled and
        // only logs the error.
        image.enabled = false;
        path = "file:///" + path;
        WWW www = new WWW(path);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D tempTexture = www.texture;
            // The image may be destroyed while the request is pending, so it is checked again
            // before assigning.
            if (image != null && !image.IsDestroyed())
            {
                //UV原点左下角
                Sprite newSprite = Sprite.Create(tempTexture, new Rect(0, 0, tempTexture.width, tempTexture.height), new Vector2(0.5f, 0.5f));
                image.sprite = newSprite;
                image.enabled = true;
            }
        }
        else
        {
            Debug.LogError("-----" + www.error);
        }
    }

    private void ClearItem()
    {
        for (int i = contentRect.childCount - 1; i >= 0; i--)
        {
            DestroyObject(contentRect.GetChild(i).gameObject);
        }
    }

    private void UpdataContentHeight()
    {
        int showCount = showItemList.FindAll(r => r.gameObject.activeSelf).Count;
        if (showCount > 0 && (imageWidth + spaceWidth > 0))
        {
            // Counts the cells that fit across. For example, width 800, left padding 10, cell 180
            // and spacing 20 give (800 - 10 + 20) / 200 = 4.05, truncated to 4; a too-narrow
            // content is clamped to 1.
            int perLineNum = (int)((contentRect.rect.width - lefteSpace + spaceWidth) / (imageWidth + spaceWidth));
            if(perLineNum <= 0)
            {
                perLineNum = 1;
            }
            // Rounds the row count up. 9 visible cards at 4 per line give (9 - 1) / 4 + 1 = 3
            // rows; with cell height 200, spacing 20 and top padding 10, the height is 220 * 3 +
            // 10 = 670.
            int lineNum = (showCount - 1) / perLineNum + 1;
            float height = (imageHeight + spaceHeight) * lineNum + topSpace;
            contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, height);
        }
    }
}
