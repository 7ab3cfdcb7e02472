/*
 * Drives the case library panel: it switches between the user's own cases and server cases,
 * rebuilds the category menu for the chosen library, and starts list loads through CaseItemManage.
 * Awake finds the child UI by path and publishes caseItemManage, scrollBar and casePagingManage as
 * statics, so CaseMenuItem and CaseItemManage can reach them only after Awake has run. Showing the
 * panel turns the MyCase toggle on. Its handler reloads the categories, and the category entry
 * with id 0 turns itself on, which loads page 1 of that category. caseLibraryType, caseClassfiyId
 * and searchStr are static state that later list loads and searches read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CaseFuctionManage : MonoBehaviour
{
    /// <summary>
    /// Categories shown in the menu, in menu order, starting with the id-0 entry; their count sets
    /// the menu width. Being static, the list is shared by every instance.
    /// </summary>
    public static List<ThingCategoryItem> gridItemList = new List<ThingCategoryItem>();
    private RectTransform gridGroupTran;
    private float leftWidth;
    private float spaceWidth;
    private float cellWidth;

    public static CaseItemManage caseItemManage;
    /// <summary>
    /// Chooses which library LoadCaseListData requests; the two toggle handlers set it before the
    /// categories reload.
    /// </summary>
    public static CaseLibraryType caseLibraryType = CaseLibraryType.ServerCase;

    private Toggle myCaseToggle;
    private Toggle serverCaseToggle;
    private Color preTextColor;

    private Transform caseBackGroundTran;

    public static Scrollbar scrollBar;

    public static PagingManage casePagingManage;
    /// <summary>
    /// Category id of the last selected menu entry, which searches reuse so they stay within that
    /// category. Awake and OnDestroy reset it to 0 because the static outlives the instance.
    /// </summary>
    public static int caseClassfiyId = 0;

    private Button closeButton;

    private InputField searchInput;
    private Button searchBut;
    /// <summary>
    /// Last search text; it is cleared whenever the library or the category changes.
    /// </summary>
    public static string searchStr = string.Empty;

    private void Awake()
    {
        caseBackGroundTran = transform.Find("BackGround");

        gridGroupTran = caseBackGroundTran.Find("MiddleShowArea/MenuPanel/Viewport/MenuShow").GetComponent<RectTransform>();
        gridGroupTran.anchoredPosition = Vector3.zero;
        GridLayoutGroup gridGroupLayout = gridGroupTran.GetComponent<GridLayoutGroup>();
        // Cell width and spacing are read once from the menu grid and used by
        // ChangeGridGroupWidth.
        cellWidth = gridGroupLayout.cellSize.x;
        spaceWidth = gridGroupLayout.spacing.x;

        caseItemManage = caseBackGroundTran.Find("CaseListShowArea").GetComponent<CaseItemManage>();

        scrollBar = caseItemManage.transform.Find("ShowCaseItemGroup/Scrollbar Vertical").GetComponent<Scrollbar>();

        myCaseToggle = caseBackGroundTran.Find("TopShowArea/MyCase").GetComponent<Toggle>();
        serverCaseToggle = caseBackGroundTran.Find("TopShowArea/ServerCase").GetComponent<Toggle>();

        // Runtime listeners are cleared before adding, so each toggle has exactly this one runtime
        // handler.
        myCaseToggle.onValueChanged.RemoveAllListeners();
        myCaseToggle.onValueChanged.AddListener(OnMyCaseChange);

        serverCaseToggle.onValueChanged.RemoveAllListeners();
        serverCaseToggle.onValueChanged.AddListener(OnServerCaseChange);

        closeButton = caseBackGroundTran.Find("TopShowArea/Close").GetComponent<Button>();
        closeButton.onClick.AddListener(HidePlane);

        // Keeps the label's starting colour so that a toggle which turns off can go back to it.
        preTextColor = myCaseToggle.transform.Find("Text").GetComponent<Text>().color;
        searchInput = caseBackGroundTran.Find("TopShowArea/SearchAndFilter/Search/InputField").GetComponent<InputField>();
        searchInput.onEndEdit.AddListener(OnSearchInputEvent);

        casePagingManage = caseItemManage.transform.Find("BottomPanel").GetComponent<PagingManage>();
        casePagingManage.InitData();
        // Paging stays hidden until a page-1 list load reports its page count.
        casePagingManage.HidePagingPanle();
        caseClassfiyId = 0;

        searchBut = caseBackGroundTran.Find("TopShowArea/SearchAndFilter/Search/SearchButton").GetComponent<Button>();
        searchBut.onClick.AddListener(OnSearchButtonClick);
    }
    private void Start()
    {
        // When editing is allowed the panel starts hidden; otherwise it opens at once without a
        // close button and sets the hall load type first.
        if (MySettings.CanEditThing)
        {
            HidePlane();
        }
        else
        {
            FindUIObject.isShowCaseHallCloseBut = false;
            ShowHallManage.loadHallType = LoadHallType.CaseAndHall;

            ShowCasePanle();
        }
    }
    private void Update()
    {
    }
    private void InitData(bool value)
    {
        // onValueChanged fires only when isOn actually changes. HidePlane passes false, which lets
        // the next ShowCasePanle set true and reach OnMyCaseChange, so the panel reloads each time
        // it opens.
        myCaseToggle.isOn = value;
        scrollBar.value = 1;
    }
    void OnDestroy()
    {
        caseClassfiyId = 0;
        myCaseToggle.onValueChanged.RemoveListener(OnMyCaseChange);
        serverCaseToggle.onValueChanged.RemoveListener(OnServerCaseChange);
        searchInput.onEndEdit.RemoveListener(OnSearchInputEvent);
        searchBut.onClick.RemoveListener(OnSearchButtonClick);
    }
    /// <summary>
    /// Runs when the search field ends editing. It reloads page 1 of the current category, filtered
    /// by the text, or unfiltered when the text is null or empty. It also moves the scrollbar to
    /// value 1 when the scrollbar is visible.
    /// </summary>
    public void OnSearchInputEvent(string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            StartCoroutine(caseItemManage.LoadCaseListData(caseClassfiyId, 1, value));

            if (scrollBar.gameObject.activeSelf)
            {
                scrollBar.value = 1;
            }
        }
        else
        {
            StartCoroutine(caseItemManage.LoadCaseListData(caseClassfiyId, 1, string.Empty));

            if (scrollBar.gameObject.activeSelf)
            {
                scrollBar.value = 1;
            }
        }
        searchStr = value;
    }
    /// <summary>
    /// Does the same reload as OnSearchInputEvent but reads the field's current text.
    /// </summary>
    public void OnSearchButtonClick()
    {
        if (!string.IsNullOrEmpty(searchInput.text))
        {
            StartCoroutine(caseItemManage.LoadCaseListData(caseClassfiyId, 1, searchInput.text));

            if (scrollBar.gameObject.activeSelf)
            {
                scrollBar.value = 1;
            }
        }
        else
        {
            StartCoroutine(caseItemManage.LoadCaseListData(caseClassfiyId, 1, string.Empty));

            if (scrollBar.gameObject.activeSelf)
            {
                scrollBar.value = 1;
            }
        }
        searchStr = searchInput.text;
    }
    /// <summary>
    /// Clears the menu list and the old menu objects, waits for the categories, then resizes the
    /// grid. The resize must come after LoadCategory because it counts gridItemList.
    /// </summary>
    IEnumerator LoadMenuCategoryData()
    {
        gridItemList.Clear();
        ClearPreData();

        yield return LoadCategory();

        ChangeGridGroupWidth();
    }
    IEnumerator LoadCategory()
    {
        List<ThingCategoryItem> categoryList = ThingCategoryManager.GetCaseCategoryList();
        // An empty cached list triggers one request for case categories. If that request still
        // yields none, only the id-0 entry is built.
        if (categoryList.Count <= 0)
        {
            yield return ThingCategoryManager.RequestCategory(ThingCategoryType.Case, false);
            categoryList = ThingCategoryManager.GetCaseCategoryList();
        }
        LoadCaseMenuUI(categoryList);
    }
    /// <summary>
    /// Builds a leading entry with id 0, then one menu entry per category under the grid, all
    /// sharing one ToggleGroup. Building the id-0 entry turns it on, which starts the first list
    /// load.
    /// </summary>
    private void LoadCaseMenuUI(List<ThingCategoryItem> list)
    {
        GameObject gameObejct = Instantiate(Resources.Load<GameObject>("UIPrefabs/CaseMenuItem"));
        if (gameObejct)
        {
            gameObejct.transform.SetParent(gridGroupTran);
            gameObejct.transform.localScale = Vector3.one;
            CaseMenuItem categoryItem = gameObejct.GetComponent<CaseMenuItem>();
            ThingCategoryItem categoryData = new ThingCategoryItem("全部", 0);
            categoryItem.InitData(categoryData, gridGroupTran.GetComponent<ToggleGroup>());

            gridItemList.Add(categoryData);
        }

        for (int i = 0; i < list.Count; i++)
        {
            GameObject gameObejct2 = Instantiate(Resources.Load<GameObject>("UIPrefabs/CaseMenuItem"));
            if (gameObejct2)
            {
                gameObejct2.transform.SetParent(gridGroupTran);
                gameObejct2.transform.localScale = Vector3.one;
                CaseMenuItem categoryItem = gameObejct2.GetComponent<CaseMenuItem>();
                categoryItem.InitData(list[i], gridGroupTran.GetComponent<ToggleGroup>());
            }
            gridItemList.Add(list[i]);
        }
    }
    private void ChangeGridGroupWidth()
    {
        if (gridItemList.Count > 0)
        {
            // Example: 6 entries with cell width 120 and spacing 10 give 6 * 130 = 780, plus
            // leftWidth. Only the width changes; the height is kept.
            float width = gridItemList.Count * (cellWidth + spaceWidth) + leftWidth;
            gridGroupTran.sizeDelta = new Vector2(width, gridGroupTran.sizeDelta.y);
        }
    }
    private void ClearPreData()
    {
        // Children are collected first because destroying them while enumerating the transform
        // would change the set being walked. DestroyImmediate removes them before the new entries
        // are added in the same frame.
        System.Collections.ArrayList destroyChildList = new System.Collections.ArrayList();
        foreach (Transform tran in gridGroupTran)
        {
            destroyChildList.Add(tran.gameObject);
        }

        foreach (GameObject obj in destroyChildList)
        {
            DestroyImmediate(obj);
        }
    }
    // MyCase 值改变
    public void OnMyCaseChange(bool value)
    {
        // Turning on selects the MyCase library, clears the search, shows the loading panel and
        // rebuilds the categories; turning off only restores the label colour. The list load that
        // follows hides the loading panel when it finishes.
        if (value)
        {
            searchStr = string.Empty;
            FindUIObject.loadingWait.ShowLoadingPanel(true);
            myCaseToggle.transform.Find("Text").GetComponent<Text>().color = Color.white;
            caseLibraryType = CaseLibraryType.MyCase;
            StartCoroutine(LoadMenuCategoryData());
        }
        else
        {
            myCaseToggle.transform.Find("Text").GetComponent<Text>().color = preTextColor;
        }
    }
    // ServerCase 值改变
    public void OnServerCaseChange(bool value)
    {
        // Same as OnMyCaseChange, but for server cases.
        if (value)
        {
            searchStr = string.Empty;
            FindUIObject.loadingWait.ShowLoadingPanel(true);
            serverCaseToggle.transform.Find("Text").GetComponent<Text>().color = Color.white;
            caseLibraryType = CaseLibraryType.ServerCase;
            StartCoroutine(LoadMenuCategoryData());
        }
        else
        {
            serverCaseToggle.transform.Find("Text").GetComponent<Text>().color = preTextColor;
        }
    }
    /// <summary>
    /// Disables operationControll while the panel is open and shows the close button only when
    /// FindUIObject.isShowCaseHallCloseBut is set. It then clears the search field and turns MyCase
    /// on.
    /// </summary>
    public void ShowCasePanle()
    {
        if (FindUIObject.operationControll)
        {
            FindUIObject.operationControll.enabled = false;
        }
        caseBackGroundTran.gameObject.SetActive(true);

        if (FindUIObject.isShowCaseHallCloseBut)
        {
            closeButton.gameObject.SetActive(true);
        }
        else
        {
            closeButton.gameObject.SetActive(false);
        }

        searchInput.text = string.Empty;
        InitData(true);
    }
    /// <summary>
    /// Re-enables operationControll, hides the panel and turns MyCase off, so the next show
    /// reloads.
    /// </summary>
    public void HidePlane()
    {
        if (FindUIObject.operationControll)
        {
            FindUIObject.operationControll.enabled = true;
        }
        caseBackGroundTran.gameObject.SetActive(false);
        InitData(false);
    }
}
