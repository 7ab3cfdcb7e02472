/*
 * Runs the left-side asset panel. Four top toggles choose between the original table, source
 * things, grouped things and a tool panel, and three middle toggles choose between shared, own and
 * collected items. Together they set the static classifyType, which decides which image list and
 * paging control later loads use. InitData must run first: it finds every child by path,
 * initialises the menu, image and paging managers, and only then wires the toggle listeners.
 * Selected menu ids live in static fields so the static refresh and save helpers can tell whether
 * the shown page must reload after a save.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class LeftPanelFuctionManage : MonoBehaviour
{
    /// <summary>
    /// The four top toggles are static so the static show/hide helpers at the end of the class can
    /// switch them without an instance; they stay null until InitData runs.
    /// </summary>
    private static Toggle sourceToggle;
    private static Toggle groupToggle;
    private static Toggle toolToggle;
    private static Toggle originalToggle;

    public static FirstMenuManage firstMenuManage;//源表管理
    public static GameObject secondMenu;
    private RectTransform menuAndImageRect;
    public static ShowImageManage showImageManage;
    public static PagingManage sourcePagingManage;

    /// <summary>
    /// Current list mode, read by every load decision. It starts as ORIGINAL to match InitState
    /// turning the original toggle on, and InitValueData does not reset it.
    /// </summary>
    public static ClassifyType classifyType = ClassifyType.ORIGINAL;
    /// <summary>
    /// Which top toggle is active: SOURCE, GROUP or ORIGINAL. The middle toggles read it to pick
    /// the SOURCE/GROUP or MYSOURCE/MYGROUP variant, and the tool toggle leaves it unchanged.
    /// </summary>
    private ClassifyType toggleType;
    /// <summary>
    /// Unlike classifyType it is never set to COLLECTSOURCE, so after a visit to the collection it
    /// still tells whether the shared or the own list was shown last.
    /// </summary>
    private ClassifyType recordToggleType = ClassifyType.SOURCE;//记录搜索类别，回退源表管理需要使用
    /// <summary>
    /// Page number used when a mode change reloads the list from its start.
    /// </summary>
    public static readonly int defaultPagNum = 1;
    public static InputField searchInputField;
    private Button searchButton;

    private GameObject thingManagePanleObj;
    private GameObject thingManageObj;
    public ToolPackageManage toolPanelManage;
    Color normalColor;//文本未选中颜色
    private static Color heightColor = Color.white;

    private FirstMenuManage collecfirstMenu;//收藏菜单
    public static GameObject collectSecondMenu;
    private GameObject collectMenuAndImageObj;
    public static ShowImageManage collectShowImageManage;
    public static PagingManage collectPagingManage;
    /// <summary>
    /// Top offsets of menuAndImageRect: -80 while the middle toggle row is hidden (original mode)
    /// and -120 while it is shown, which leaves the row 40 units of room.
    /// </summary>
    private float notShowButHeight = -80f;
    private float showButHeight = -120f;
    //窗口动画
    RectTransform rectTrans;
    private const float animatTime = 0.5f;
    private Button hideButton;
    private Button showButton;
    /// <summary>
    /// Highlighted menu item; SearchFuction removes its highlight before setting it to null.
    /// </summary>
    public static OneMenuItem currSelectItem = null;
    public static OneMenuItem preSelectItem = null;
    /// <summary>
    /// Selected first- and second-level menu ids, where -1 means nothing is selected; when the
    /// second level is set, its id is the one used for loading.
    /// </summary>
    public static int oneMenuId = -1;
    public static int secondMenuId = -1;
    //不改变分页循环标记的菜单
    public static int oneDropMenuId = -1;
    public static int secondDropMenuId = -1;
    //放置物件管理菜单状态标记
    public static int thingOneMenuId = -1;
    public static int thingSecondMenuId = -1;

    private Toggle midSourceToggle;
    private Toggle myToggle;
    private Toggle collectionToggle;
    private Color preColor;

    public static ThingObject rightEditorThingObj = null;
    private GameObject tipDirectionObj;
    /// <summary>
    /// Static so other code can start or stop the tip countdown; Update only counts while it is
    /// true.
    /// </summary>
    public static bool isTiming = false;
    private float currentTime = 0;
    /// <summary>
    /// Seconds before the direction tip hides. Start sets it to 0 when editing is allowed, so the
    /// tip hides on the next Update unless InitValueData later restores 60.
    /// </summary>
    private float endTime = 60f;

    public void InitData()
    {
       
        // Anchored x 0 is the shown position; OnHideLeftPanel moves the panel to minus its own
        // width.
        rectTrans = transform.GetComponent<RectTransform>();
        rectTrans.anchoredPosition = new Vector2(0, rectTrans.anchoredPosition.y);
        sourceToggle = transform.Find("ViewPort/LeftTotalToggle/ToggleGroup/SourceToggle").GetComponent<Toggle>();
        groupToggle = transform.Find("ViewPort/LeftTotalToggle/ToggleGroup/GroupToggle").GetComponent<Toggle>();
        toolToggle = transform.Find("ViewPort/LeftTotalToggle/ToggleGroup/ToolToggle").GetComponent<Toggle>();
        originalToggle = transform.Find("ViewPort/LeftTotalToggle/ToggleGroup/OriginalToggle").GetComponent<Toggle>();
        thingManagePanleObj = transform.Find("ViewPort/ThingMangePanel").gameObject;
        menuAndImageRect = transform.Find("ViewPort/MenuAndImagePanel").GetComponent<RectTransform>();
        thingManageObj = thingManagePanleObj.transform.Find("ThingManage").gameObject;

        secondMenu = transform.Find("ViewPort/MenuAndImagePanel/SecondMenu").gameObject;
        secondMenu.SetActive(false);
        showImageManage = menuAndImageRect.transform.Find("ShowImagePanel").GetComponent<ShowImageManage>();
        showImageManage.InitData();
        firstMenuManage = transform.Find("ViewPort/MenuAndImagePanel/OneMenu").GetComponent<FirstMenuManage>();
        firstMenuManage.InitData();
        sourcePagingManage = menuAndImageRect.Find("BottomPanel").GetComponent<PagingManage>();
        sourcePagingManage.InitData();
        sourcePagingManage.HidePagingPanle();

        toolPanelManage = transform.Find("ViewPort/ToolPanel").GetComponent<ToolPackageManage>();
        toolPanelManage.InitData();

        //检索
        searchInputField = transform.Find("ViewPort/ThingMangePanel/SearchAndFilter/Search/InputField").GetComponent<InputField>();
        // onEndEdit also fires when focus is lost, so OnInputFieldSumbit checks for an Enter key
        // press before searching. onValueChanged turns mouse control off while typing.
        searchInputField.onEndEdit.AddListener(OnInputFieldSumbit);
        searchInputField.onValueChanged.AddListener(OnSearchChange);
        searchButton = searchInputField.transform.parent.Find("SearchButton").GetComponent<Button>();
        searchButton.onClick.AddListener(OnSearchClick);

        collecfirstMenu = transform.Find("ViewPort/CollectImagePanel/OneMenu").GetComponent<FirstMenuManage>();
        collecfirstMenu.InitData();
        collectSecondMenu = transform.Find("ViewPort/CollectImagePanel/SecondMenu").gameObject;
        collectSecondMenu.SetActive(false);
        collectMenuAndImageObj = transform.Find("ViewPort/CollectImagePanel").gameObject;
        collectShowImageManage = collectMenuAndImageObj.transform.Find("ShowImagePanel").GetComponent<ShowImageManage>();
        collectShowImageManage.InitData();
        collectMenuAndImageObj.SetActive(false);
        collectPagingManage = collectMenuAndImageObj.transform.Find("BottomPanel").GetComponent<PagingManage>();
        collectPagingManage.InitData();
        collectPagingManage.HidePagingPanle();
        //菜单状态变更
        InitState();

        // Listeners are added only after InitState, so its isOn changes do not call these
        // handlers; InitState lays out the original-mode panels directly.
        originalToggle.onValueChanged.AddListener(OnOriginalSourceChange);
        sourceToggle.onValueChanged.AddListener(OnSourceToggleChangeClick);
        groupToggle.onValueChanged.AddListener(OnGroupToggleChangeClick);
        toolToggle.onValueChanged.AddListener(OnToolToggleChangeClick);


        hideButton = transform.Find("ViewPort/LeftTotalToggle/HideButton/Button").GetComponent<Button>();
        showButton = transform.Find("LeftShowButton/Button").GetComponent<Button>();
        hideButton.onClick.AddListener(OnHideLeftPanel);
        showButton.onClick.AddListener(OnShowLeftPanel);
        showButton.transform.parent.gameObject.SetActive(false);

        tipDirectionObj = transform.Find("TipDirection").gameObject;
        tipDirectionObj.SetActive(true);

        midSourceToggle = transform.Find("ViewPort/ThingMangePanel/ThingManage/Thing").GetComponent<Toggle>();
        myToggle = transform.Find("ViewPort/ThingMangePanel/ThingManage/MyThing").GetComponent<Toggle>();
        collectionToggle = transform.Find("ViewPort/ThingMangePanel/ThingManage/Collector").GetComponent<Toggle>();
        midSourceToggle.onValueChanged.AddListener(OnMiddSourceChange);
        myToggle.onValueChanged.AddListener(OnMySourceChange);
        collectionToggle.onValueChanged.AddListener(OncollectionChange);
        // Unselected colour of the middle toggle texts, read before any of them is recoloured; the
        // three middle handlers restore it when their toggle turns off.
        preColor = midSourceToggle.transform.Find("Text").GetComponent<Text>().color;


        InitValueData();
    }

    /// <summary>
    /// When editing is off, this leaves the tip shown until something else sets isTiming. When
    /// editing is on, endTime 0 lets the first timed Update hide it.
    /// </summary>
    private void Start()
    {
        if (!MySettings.CanEditThing)
        {
            isTiming = false;
        }
        else
        {
            isTiming = true;
            endTime = 0f;
        }
    }

    public void InitState()
    {
        originalToggle.isOn = true;
        // normalColor must be read before the label is set to heightColor; read afterwards,
        // unselected labels would later be painted white.
        normalColor = originalToggle.transform.Find("Label").GetComponent<Text>().color;
        originalToggle.transform.Find("Label").GetComponent<Text>().color = heightColor;
        sourceToggle.isOn = false;
        groupToggle.isOn = false;
        toolToggle.isOn = false;
        toolPanelManage.Hide();
        thingManagePanleObj.SetActive(true);
        thingManageObj.SetActive(false);
        menuAndImageRect.gameObject.SetActive(true);
        menuAndImageRect.offsetMax = new Vector2(menuAndImageRect.offsetMax.x, notShowButHeight);
    }

    /// <summary>
    /// Resets selection and menu-id state to nothing selected. It runs at the end of InitData and
    /// again in OnDestroy, so the static fields do not carry one instance's selection into the
    /// next.
    /// </summary>
    private void InitValueData()
    {
        rightEditorThingObj = null;
        currSelectItem = null;
        preSelectItem = null;
        oneMenuId = -1;
        secondMenuId = -1;
        oneDropMenuId = -1;
        secondDropMenuId = -1;
        thingOneMenuId = -1;
        thingSecondMenuId = -1;
        recordToggleType = ClassifyType.SOURCE;
        currentTime = 0;
        endTime = 60f;
    }

    /// <summary>
    /// Removes the listeners that InitData added, then clears the shared static selection state.
    /// </summary>
    private void OnDestroy()
    {
        sourceToggle.onValueChanged.RemoveListener(OnSourceToggleChangeClick);
        groupToggle.onValueChanged.RemoveListener(OnGroupToggleChangeClick);
        toolToggle.onValueChanged.RemoveListener(OnToolToggleChangeClick);
        originalToggle.onValueChanged.RemoveListener(OnOriginalSourceChange);
        hideButton.onClick.RemoveListener(OnHideLeftPanel);
        showButton.onClick.RemoveListener(OnShowLeftPanel);
        midSourceToggle.onValueChanged.RemoveListener(OnMiddSourceChange);
        myToggle.onValueChanged.RemoveListener(OnMySourceChange);
        collectionToggle.onValueChanged.RemoveListener(OncollectionChange);
        InitValueData();
    }

    /// <summary>
    /// Adds frame time until endTime is reached. Then the counter goes back to 0, timing stops and
    /// the tip is hidden, so each timing run hides it once.
    /// </summary>
    private void Update()
    {
        if (isTiming)
        {
            currentTime += Time.deltaTime;
            if (currentTime >= endTime)
            {
                currentTime = 0;
                isTiming = false;
                tipDirectionObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Slides the panel left by its full width over 0.5 s. The show button appears only in
    /// OnComplete, once the panel is fully out of view.
    /// </summary>
    public void OnHideLeftPanel()
    {
        rectTrans.DOAnchorPosX(-rectTrans.rect.width, animatTime).SetEase(Ease.OutCubic).OnComplete(() =>
        {
            showButton.transform.parent.gameObject.SetActive(true);
        });
    }

    /// <summary>
    /// The show button is hidden at once, while the slide back to x 0 is still running.
    /// </summary>
    public void OnShowLeftPanel()
    {
        rectTrans.DOAnchorPosX(0, animatTime).SetEase(Ease.OutCubic);
        showButton.transform.parent.gameObject.SetActive(false);
    }

    #region 刷新分类菜单
    /// <summary>
    /// Called after a save. It takes the page index of the list now shown: shared paging for
    /// SOURCE, MYSOURCE, GROUP and MYGROUP, or collection paging for COLLECTSOURCE. The reload
    /// therefore stays on the same page; in ORIGINAL mode nothing reloads.
    /// </summary>
    public static void RefeshClassifyMenu(UpdataDataType type)
    {
        if (classifyType == ClassifyType.SOURCE || classifyType == ClassifyType.MYSOURCE
            || classifyType == ClassifyType.GROUP || classifyType == ClassifyType.MYGROUP)
        {
            reshClassifySelectPaging(classifyType, type, sourcePagingManage.currSelectIndex);
        }
        else if (classifyType == ClassifyType.COLLECTSOURCE)
        {
            reshClassifySelectPaging(classifyType, type, collectPagingManage.currSelectIndex);
        }
    }

    private static void reshClassifySelectPaging(ClassifyType classifyType, UpdataDataType type, int pagNum)
    {
        // A reload happens only when the drop menus, the first-level menu and the thing-management
        // menus all hold a selection. After SearchFuction resets them all to -1, no refresh
        // happens until menus are picked again.
        if (oneDropMenuId != -1 && secondDropMenuId != -1 && oneMenuId != -1 &&
            thingOneMenuId != -1 && thingSecondMenuId != -1)
        {
            //这三个菜单管理都有，一层、二层、物件管理
            if (secondMenuId != -1)
            {
                // SaveThing compares the thing-management selection with the shown menus, while
                // save-as and group saves compare the drop-menu selection. Example: oneMenuId 3,
                // secondMenuId 7, thingOneMenuId 3, thingSecondMenuId 7 in SOURCE mode on page 2
                // reloads menu 7 at page 2 with no search text. With thingSecondMenuId 8, nothing
                // reloads.
                if (type == UpdataDataType.SaveThing)
                {
                    if (thingOneMenuId == oneMenuId && thingSecondMenuId == secondMenuId)
                    {
                        if (classifyType != ClassifyType.COLLECTSOURCE)
                        {
                            showImageManage.LoadThingDataAndShowImageItem(secondMenuId, pagNum, string.Empty);
                        }
                        else
                        {
                            // The collection list always loads with id 0 instead of a menu id, as
                            // in OncollectionChange and SearchFuction.
                            collectShowImageManage.LoadThingDataAndShowImageItem(0, pagNum, string.Empty);
                        }
                    }
                }
                else if (type == UpdataDataType.SaveAsThing || type == UpdataDataType.SaveThingGroup)
                {
                    if (oneDropMenuId == oneMenuId && secondDropMenuId == secondMenuId)
                    {
                        if (classifyType != ClassifyType.COLLECTSOURCE)
                        {
                            showImageManage.LoadThingDataAndShowImageItem(secondMenuId, pagNum, string.Empty);
                        }
                        else
                        {
                            collectShowImageManage.LoadThingDataAndShowImageItem(0, pagNum, string.Empty);
                        }
                    }
                }

            }
            else
            {
                //二级菜单管理没有
                if (type == UpdataDataType.SaveThing)
                {
                    // With no second-level selection, the first-level id both gates the reload and
                    // is the id loaded.
                    if (thingOneMenuId == oneMenuId)
                    {
                        showImageManage.LoadThingDataAndShowImageItem(oneMenuId, pagNum, string.Empty);
                    }
                }
                else if (type == UpdataDataType.SaveAsThing || type == UpdataDataType.SaveThingGroup)
                {
                    if (oneDropMenuId == oneMenuId)
                    {
                        if (classifyType != ClassifyType.COLLECTSOURCE)
                        {
                            showImageManage.LoadThingDataAndShowImageItem(oneMenuId, pagNum, string.Empty);
                        }
                        else
                        {
                            collectShowImageManage.LoadThingDataAndShowImageItem(0, pagNum, string.Empty);
                        }
                    }
                }
            }
        }
    }
    #endregion

    #region 分类toggle切换

    /// <summary>
    /// Shows the search row and middle toggles, lowers the list to showButHeight and closes the
    /// second menu. The menu reloads only when the mode is outside the source family, so returning
    /// to the source toggle while in MYSOURCE keeps the own list.
    /// </summary>
    public void OnSourceToggleChangeClick(bool value)
    {
        if (value)
        {
            toggleType = ClassifyType.SOURCE;
            collectMenuAndImageObj.SetActive(false);
            thingManagePanleObj.SetActive(true);
            menuAndImageRect.gameObject.SetActive(true);
            menuAndImageRect.offsetMax = new Vector2(menuAndImageRect.offsetMax.x, showButHeight);
            thingManageObj.SetActive(true);
            secondMenu.SetActive(false);//切换二级菜单关闭
            if (classifyType != ClassifyType.SOURCE && classifyType != ClassifyType.MYSOURCE)
            {
                classifyType = ClassifyType.SOURCE;
                recordToggleType = ClassifyType.SOURCE;
                // Setting this fires OnMiddSourceChange, but classifyType and toggleType both
                // equal SOURCE by then, so that handler only recolours its text and does not
                // reload.
                midSourceToggle.isOn = true;
                firstMenuManage.LoadMenuCategoryData();
            }
            sourceToggle.transform.Find("Label").GetComponent<Text>().color = heightColor;
        }
        else
        {
            // Turning off hides both panels; the source, group and original handlers each
            // reactivate the panels they use when they turn on.
            thingManagePanleObj.SetActive(false);
            menuAndImageRect.gameObject.SetActive(false);
            sourceToggle.transform.Find("Label").GetComponent<Text>().color = normalColor;
        }
    }

    /// <summary>
    /// Works like the source handler for the grouped variant. GROUP and MYGROUP form the family
    /// that keeps the current list, and entering from any other mode sets GROUP and reloads the
    /// menu.
    /// </summary>
    public void OnGroupToggleChangeClick(bool value)
    {

        if (value)
        {
            toggleType = ClassifyType.GROUP;
            collectMenuAndImageObj.SetActive(false);
            thingManagePanleObj.SetActive(true);
            menuAndImageRect.gameObject.SetActive(true);
            menuAndImageRect.offsetMax = new Vector2(menuAndImageRect.offsetMax.x, showButHeight);
            thingManageObj.SetActive(true);
            secondMenu.SetActive(false);//切换二级菜单关闭
            if (classifyType != ClassifyType.GROUP && classifyType != ClassifyType.MYGROUP)
            {
                classifyType = ClassifyType.GROUP;
                recordToggleType = ClassifyType.GROUP;
                midSourceToggle.isOn = true;
                firstMenuManage.LoadMenuCategoryData();
            }
            groupToggle.transform.Find("Label").GetComponent<Text>().color = heightColor;
        }
        else
        {
            thingManagePanleObj.SetActive(false);
            menuAndImageRect.gameObject.SetActive(false);
            groupToggle.transform.Find("Label").GetComponent<Text>().color = normalColor;
        }
    }

    /// <summary>
    /// Original mode hides the middle toggle row and uses the smaller -80 offset. Coming from
    /// another mode, it empties the list, hides paging and reloads the menu, and it leaves
    /// recordToggleType as it was.
    /// </summary>
    public void OnOriginalSourceChange(bool value)
    {
        if (value)
        {
            toggleType = ClassifyType.ORIGINAL;
            collectMenuAndImageObj.SetActive(false);
            menuAndImageRect.gameObject.SetActive(true);
            secondMenu.SetActive(false);
            thingManagePanleObj.SetActive(true);
            menuAndImageRect.gameObject.SetActive(true);
            thingManageObj.SetActive(false);
            secondMenu.SetActive(false);
            menuAndImageRect.offsetMax = new Vector2(menuAndImageRect.offsetMax.x, notShowButHeight);
            if (classifyType != ClassifyType.ORIGINAL)
            {
                // Turning the shared toggle off only runs the colour-restore path of
                // OnMiddSourceChange.
                midSourceToggle.isOn = false;
                classifyType = ClassifyType.ORIGINAL;
                showImageManage.ClearAll();
                sourcePagingManage.HidePagingPanle();
                firstMenuManage.LoadMenuCategoryData();
            }
            originalToggle.transform.Find("Label").GetComponent<Text>().color = heightColor;
        }
        else
        {
            thingManagePanleObj.SetActive(false);
            menuAndImageRect.gameObject.SetActive(false);
            originalToggle.transform.Find("Label").GetComponent<Text>().color = normalColor;
        }
    }
    /// <summary>
    /// The tool panel opens alongside the current mode: classifyType and toggleType are untouched,
    /// and only the collection panel is hidden. Turning it off also clears the brush state, passing
    /// false.
    /// </summary>
    public void OnToolToggleChangeClick(bool value)
    {
        if (value)
        {
            collectMenuAndImageObj.SetActive(false);
            toolPanelManage.ShowPanle();
            toolToggle.transform.Find("Label").GetComponent<Text>().color = heightColor;
        }
        else
        {
            toolPanelManage.Hide();
            toolToggle.transform.Find("Label").GetComponent<Text>().color = normalColor;
            ClearBushState(false);
        }
    }

    /// <summary>
    /// Resets tool selection when the tool toggle object exists, then clears the brush. isClear
    /// defaults to true for other callers, and the tool toggle's off path passes false.
    /// </summary>
    public void ClearBushState(bool isClear = true)
    {
        if (toolToggle)
        {
            toolPanelManage.InitHideTgSele();
        }
        FindUIObject.toolBrushThing.ClearBrushState(isClear);
    }

    /// <summary>
    /// Switches to the shared list of the active top mode; nothing reloads when classifyType
    /// already equals toggleType. Example: toggleType SOURCE, classifyType MYSOURCE and
    /// recordToggleType MYSOURCE empties the list, sets SOURCE and reloads the selected menu at
    /// page 1. From COLLECTSOURCE with recordToggleType SOURCE, the list is not emptied but is
    /// still reloaded.
    /// </summary>
    public void OnMiddSourceChange(bool value)
    {
        if (value)
        {
            if (classifyType != toggleType)
            {
                if (classifyType == ClassifyType.COLLECTSOURCE)
                {
                    collectMenuAndImageObj.SetActive(false);
                    menuAndImageRect.gameObject.SetActive(true);
                }
                // Shared and own lists both use showImageManage, so the old content is emptied
                // when it came from an own list or original mode. On return from the collection,
                // recordToggleType tells which list was left in it.
                if (recordToggleType == ClassifyType.MYSOURCE || recordToggleType == ClassifyType.MYGROUP
                    || classifyType == ClassifyType.ORIGINAL)
                {
                    showImageManage.ClearAll();
                    sourcePagingManage.HidePagingPanle();
                }
                //源表和差分成组
                if (toggleType == ClassifyType.GROUP)
                {
                    classifyType = ClassifyType.GROUP;
                    recordToggleType = ClassifyType.GROUP;
                }
                else
                {
                    classifyType = ClassifyType.SOURCE;
                    recordToggleType = ClassifyType.SOURCE;
                }
                LoadPreShowImageItemData();
            }
            midSourceToggle.transform.Find("Text").GetComponent<Text>().color = Color.white;
        }
        else
        {
            midSourceToggle.transform.Find("Text").GetComponent<Text>().color = preColor;
        }
    }
    private void LoadPreShowImageItemData()
    {
        // The second-level menu takes priority, as in paging and refresh. With no menu selected,
        // nothing loads and the cleared list stays empty.
        if (oneMenuId != -1 || secondMenuId != -1)
        {
            if (secondMenuId == -1)
            {
                //这时候有一级菜单
                showImageManage.LoadThingDataAndShowImageItem(oneMenuId, defaultPagNum, string.Empty);
            }
            else
            {
                showImageManage.LoadThingDataAndShowImageItem(secondMenuId, defaultPagNum, string.Empty);
            }
        }
    }

    /// <summary>
    /// Own-list counterpart: flag stays true unless the own variant of the active top mode is
    /// already shown. It then sets MYSOURCE or MYGROUP and loads the selected menu at page 1.
    /// </summary>
    public void OnMySourceChange(bool value)
    {
        if (value)
        {
            bool flag = true;
            if (toggleType == ClassifyType.SOURCE && classifyType == ClassifyType.MYSOURCE)//源表
            {
                flag = false;
            }
            else if (toggleType == ClassifyType.GROUP && classifyType == ClassifyType.MYGROUP)//差分成组
            {
                flag = false;
            }
            if (flag)
            {
                if (classifyType == ClassifyType.COLLECTSOURCE)
                {
                    collectMenuAndImageObj.SetActive(false);
                    menuAndImageRect.gameObject.SetActive(true);
                }
                // The list is emptied when the last non-collection list was the shared one, since
                // the own items would otherwise mix with it.
                if (recordToggleType == ClassifyType.SOURCE || recordToggleType == ClassifyType.GROUP)
                {
                    showImageManage.ClearAll();
                    sourcePagingManage.HidePagingPanle();
                }
                if (toggleType == ClassifyType.GROUP)
                {
                    classifyType = ClassifyType.MYGROUP;
                    recordToggleType = ClassifyType.MYGROUP;
                }
                else
                {
                    classifyType = ClassifyType.MYSOURCE;
                    recordToggleType = ClassifyType.MYSOURCE;
                }
                LoadPreShowImageItemData();
            }
            myToggle.transform.Find("Text").GetComponent<Text>().color = Color.white;
        }
        else
        {
            myToggle.transform.Find("Text").GetComponent<Text>().color = preColor;
        }
    }

    /// <summary>
    /// Switches to the collection panel and hides the shared list. Loading id 0 at the collection
    /// paging's current index resumes the collection's own page, and recordToggleType is left
    /// unchanged so the middle handlers still know the earlier list.
    /// </summary>
    public void OncollectionChange(bool value)
    {
        if (value)
        {
            if (classifyType != ClassifyType.COLLECTSOURCE)
            {
                classifyType = ClassifyType.COLLECTSOURCE;
                collectMenuAndImageObj.SetActive(true);
                menuAndImageRect.gameObject.SetActive(false);
                collectPagingManage.HidePagingPanle();
                collectShowImageManage.LoadThingDataAndShowImageItem(0, collectPagingManage.currSelectIndex, string.Empty);
            }
            collectionToggle.transform.Find("Text").GetComponent<Text>().color = Color.white;
        }
        else
        {
            collectionToggle.transform.Find("Text").GetComponent<Text>().color = preColor;
        }
    }
    #endregion
    
    #region 搜索
    /// <summary>
    /// Any text change turns FindUIObject.mouseControl off; OnInputFieldSumbit turns it back on
    /// when editing ends.
    /// </summary>
    public void OnSearchChange(string value)
    {
        FindUIObject.mouseControl.enabled = false;
    }

    /// <summary>
    /// Mouse control is restored on any end of editing, but a search runs only when Enter or keypad
    /// Enter was pressed that frame and the text is not empty, so clicking away does not search.
    /// </summary>
    public void OnInputFieldSumbit(string text)
    {
        FindUIObject.mouseControl.enabled = true;
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            if (!string.IsNullOrEmpty(searchInputField.text))
            {
                SearchFuction();
            }
        }
    }


    /// <summary>
    /// Clears the highlight and every menu selection, because search results belong to no menu;
    /// LoadPreShowImageItemData and the save refresh then do nothing until a menu is picked.
    /// Results load with id 0 on page 1, into the collection list in collection mode and into the
    /// shared list otherwise.
    /// </summary>
    private void SearchFuction()
    {
        if (currSelectItem != null)
        {
            currSelectItem.HideHightLight();
        }
        currSelectItem = null;
        preSelectItem = null;
        oneMenuId = -1;
        secondMenuId = -1;
        oneDropMenuId = -1;
        secondDropMenuId = -1;
        thingOneMenuId = -1;
        thingSecondMenuId = -1;
        if (classifyType != ClassifyType.COLLECTSOURCE)
        {
            sourcePagingManage.HidePagingPanle();
            showImageManage.LoadThingDataAndShowImageItem(0, 1, searchInputField.text);
        }
        else
        {
            collectPagingManage.HidePagingPanle();
            collectShowImageManage.LoadThingDataAndShowImageItem(0, 1, searchInputField.text);
        }
    }
    /// <summary>
    /// Button path: searches on non-empty text without any key check.
    /// </summary>
    public void OnSearchClick()
    {
        if (!string.IsNullOrEmpty(searchInputField.text))
        {
            SearchFuction();
        }
    }
    #endregion
    #region 显示隐藏toggle
    /// <summary>
    /// 源表显示原表toggle
    /// </summary>
    public static void EditorThingToggleShow()
    {
        // Makes the original toggle visible again without turning it on, so the current mode
        // stays.
        originalToggle.gameObject.SetActive(true);
    }
    /// <summary>
    /// 布置场景时原表隐藏切换场景
    /// </summary>
    public static void EditorCaseToggleShow()
    {
        // If the original table was shown, group and then source are turned on, and their handlers
        // run in that order. The panel therefore ends in SOURCE mode with the source menu loaded
        // before the original toggle is hidden.
        if (originalToggle.isOn)
        {
            groupToggle.isOn = true;
            sourceToggle.isOn = true;
        }
        originalToggle.gameObject.SetActive(false);
    }
    /// <summary>
    /// 保存源表和摆放差分成组
    /// </summary>
    public static void TipSaveThing()
    {
        // If the version check fails, a message box opens with HidePanel as its action and text
        // saying the app version is older than the resource data and cannot overwrite. Otherwise
        // the thing-save panel opens with SaveThing and the message box is hidden.
        if (!WeddingManager.Instance.CanSaveThingOnVersion())
        {
            UnityAction cancelAc = FindUIObject.messageTipShow.HidePanel;
            FindUIObject.messageTipShow.ShowButnAndAddEvent(cancelAc, false, null, 460f, 200f);
            FindUIObject.messageTipShow.SetShowLable("当前应用程序版本比资源数据版本低，不能覆盖保存", "确定", "取消", "提示");
        }
        else
        {
            FindUIObject.upLoadCombinObjectPanel.ShowSaveCombinePanel(UpdataDataType.SaveThing);
            FindUIObject.messageTipShow.HidePanel();
        }
    }
    /// <summary>
    /// 场景保存
    /// </summary>
    public static void TipSaveCase()
    {
        // Same flow for scenes: it uses the scene version check and opens the scene save panel
        // with SaveCase.
        if (!WeddingManager.Instance.CanSaveCaseOnVersion())
        {
            UnityAction cancelAc = FindUIObject.messageTipShow.HidePanel;
            FindUIObject.messageTipShow.ShowButnAndAddEvent(cancelAc, false, null, 460f, 200f);
            FindUIObject.messageTipShow.SetShowLable("当前应用程序版本比资源数据版本低，不能覆盖保存", "确定", "取消", "提示");
        }
        else
        {
            FindUIObject.caseSaveUpLoading.ShowSaveCasePanel(UpdataDataType.SaveCase);
            FindUIObject.messageTipShow.HidePanel();
        }
    }
    #endregion
}
