/*
 * Keeps a tree-shaped object list UI in step with a tree of scene ThingObjects, and runs the tab
 * bar, series switcher and search box around it. Each scene object that gets a row is given a
 * SceneObjectRecordUIItem whose objectListItem points at its ObjectListItem row; rows are nested
 * as child transforms of their parent's row, and the root rows sit under one of three content
 * nodes (case, thing or search). Creation goes through CreateSimpleUIItem or CreateObjectItem.
 * Layout then runs SetHeightOfUIItem, which sizes rows bottom-up, then SetUIItemPos, which stacks
 * them top-down, then SortShowContentChildUIItem, which stacks the root rows. Almost all state is
 * static and is filled by InitData, so the static methods need InitData to have run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Most fields are static, so every static helper here works on the single set of panels found by
/// the last InitData call, whichever component calls it.
/// </summary>
public class ShowObectListManage : MonoBehaviour
{
    /// <summary>
    /// Left scroll panel. The content of its ScrollRect is switched between the case, thing and
    /// search content nodes depending on mode and on search text.
    /// </summary>
    private static GameObject showLeftContentObj;
    private static Transform showEditorCaseItemTrans;//editorCaseContent  案例编辑
    private GameObject showRightContentObj;
    private GameObject showInfoContentObj;
    private static Toggle topObjListToggle;
    private static Toggle topEnvironToggle;
    private static Toggle topInfoToggle;
    /// <summary>
    /// Root parent for rows whose area type is Thing. SetPlatformUIItemNode puts area-less root
    /// rows here, and SortShowContentChildUIItem stacks them.
    /// </summary>
    private static Transform showEditorThingItemTrans;
    /// <summary>
    /// Holds flat copies of matching rows while search text is present. These rows are cross-linked
    /// to the originals and destroyed on each new search.
    /// </summary>
    private static Transform showSearchItemTrans;
    private static EnvironmentalLightManage environmentalLight;
    /// <summary>
    /// Viewport rect of the left panel. Its height decides whether the content is scrolled to show
    /// a row and whether the search content grows.
    /// </summary>
    private static RectTransform leftViewPort = null;

    /// <summary>
    /// Horizontal indent per nesting level, added to the parent's ThingItem x: a child of a root
    /// row at x 0 gets 14, a grandchild 28.
    /// </summary>
    private static float offXPos = 14f;
    /// <summary>
    /// Names of the fixed children of a row prefab, looked up with Transform.Find; a row is
    /// expected to contain all four.
    /// </summary>
    private static string thingItemName = "ThingItem";
    private static string selectButtonName = "SelectButton";
    private static string showLineName = "line";
    private static string toggleName = "ToggleNode";

    /// <summary>
    /// Read from the object-list tab label before that label is recolored, and used to restore any
    /// tab label when it is turned off.
    /// </summary>
    private static Color normalColor;
    private static Color heightColor = Color.white;

    private static InputField searchInpuField;
    private Button searchButton;

    private static GameObject seriesObj = null;
    /// <summary>
    /// When false, OnSeries1Change only repaints a toggle and does not switch the working area; it
    /// is cleared while toggles are set from code.
    /// </summary>
    private static bool isListener = false;
    /// <summary>
    /// Line color of a series toggle. OnSeries1Change applies it in both the on and the off state,
    /// so only the label color shows the selection.
    /// </summary>
    private static Color seriesNColor = new Color(47.0f / 255.0f, 47.0f / 255.0f, 47.0f / 255.0f);
    private static Color serfrontNClr = new Color(176.0f / 255.0f, 176.0f / 255.0f, 176.0f / 255.0f);
    private static Color serfrontHClr = Color.white;

    private static ConnectHotlePanle hotlePanle = null;

    /// <summary>
    /// One shared instance, refilled from the hall layout each time the info tab opens and then
    /// handed to the hotel panel.
    /// </summary>
    private static ConnectHoteData connectHote = new ConnectHoteData();

    /// <summary>
    /// The left panel viewport. Update uses it to tell a right click on an empty part of the list
    /// from a click on a row.
    /// </summary>
    private static GameObject viewportObj = null;
    /// <summary>
    /// Vertical scrollbar of the left panel, reset after a series switch.
    /// </summary>
    private static Scrollbar scrollbar = null;

    void Start()
    {
        // Node creation is deferred to a coroutine so the area tree can be read on a later frame.
        StartCoroutine(DelayInitNode());
    }

    private void Update()
    {
        // Only a right-button press that hits the viewport itself, not a row drawn over it, opens
        // the list's context menu.
        if (Input.GetMouseButtonDown(1) && viewportObj)
        {
            if (IsPointOverGameObject(Input.mousePosition))
            {
                // Clears the current selection first, then shows the right-click panel at the
                // cursor in the ThingUISpace mode.
                SelectThing.HideAllSelectState();
                FindUIObject.mouseRightShowPanel.ShowPanelPos(Input.mousePosition, SelectThingType.ThingUISpace, true);
            }
        }
    }

    /// <summary>
    /// 判断是否点击的是某个UI
    /// </summary>
    /// <param name="screenPos"></param>
    /// <returns></returns>
    private bool IsPointOverGameObject(Vector2 screenPos)
    {
        // Builds a pointer event at the given screen point so it can be raycast against every UI
        // raycaster of the current EventSystem.
        var eventDataCurrentPosition = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        eventDataCurrentPosition.position = screenPos;
        eventDataCurrentPosition.pressPosition = screenPos;

        List<UnityEngine.EventSystems.RaycastResult> results = new List<UnityEngine.EventSystems.RaycastResult>();
        UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

        // RaycastAll returns hits ordered front to back, so results[0] is the topmost UI element
        // under the cursor. Any hit other than the viewport, such as a row, returns false.
        if (results.Count > 0)
        {
            GameObject go = results[0].gameObject;
            if (viewportObj && go == viewportObj.gameObject)
            {
                return true;
            }
        }
        return false;
    }

    public static GameObject GetViewObj()
    {
        // Dereferences the static viewport, so it must not be called before InitData has assigned
        // it.
        return viewportObj.gameObject;
    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    public void InitData()
    {
        // Finds every panel by fixed child paths under this transform. A missing path throws here
        // and leaves the remaining static fields unset.
        showLeftContentObj = transform.Find("ShowLeftContent").gameObject;
        showLeftContentObj.SetActive(true);

        topObjListToggle = transform.Find("ToggleGroup/ThingList").GetComponent<Toggle>();
        // The normal label color is captured before the label is turned to the highlight color
        // below; in the other order the "normal" color would be white.
        normalColor = topObjListToggle.transform.Find("Label").GetComponent<Text>().color;
        // isOn is set before the listener is added on the next lines, so OnObjListChange does not
        // run here and the label highlight is applied by hand.
        topObjListToggle.isOn = true;
        topObjListToggle.transform.Find("Label").GetComponent<Text>().color = heightColor;
        topObjListToggle.onValueChanged.AddListener(OnObjListChange);

        topEnvironToggle = transform.Find("ToggleGroup/AmbientList").GetComponent<Toggle>();
        topEnvironToggle.onValueChanged.AddListener(OnEnvironChange);

        scrollbar = transform.Find("ShowLeftContent/Scrollbar Vertical").GetComponent<Scrollbar>();
        leftViewPort = transform.Find("ShowLeftContent/Viewport").GetComponent<RectTransform>();
        viewportObj = transform.Find("ShowLeftContent/Viewport").gameObject;

        // Only the thing content starts active. OnChangeUIPlaformNode later picks the case or
        // thing content from the edit mode.
        showEditorCaseItemTrans = transform.Find("ShowLeftContent/Viewport/EditorCaseContent");
        showEditorCaseItemTrans.gameObject.SetActive(false);

        showEditorThingItemTrans = transform.Find("ShowLeftContent/Viewport/EditorThingContent");
        showEditorThingItemTrans.gameObject.SetActive(true);

        showSearchItemTrans = transform.Find("ShowLeftContent/Viewport/SearchContent");
        showSearchItemTrans.gameObject.SetActive(false);

        searchInpuField = transform.Find("SearchAndFilter/Search/InputField").GetComponent<InputField>();
        // Typing disables the global mouse control and finishing the edit enables it again, so
        // list keystrokes and scene mouse input do not mix.
        searchInpuField.onValueChanged.AddListener(OnSearchChangeClick);
        searchInpuField.onEndEdit.AddListener(OnSearchEditorChange);
        searchButton = transform.Find("SearchAndFilter/Search/SearchButton").GetComponent<Button>();
        searchButton.onClick.AddListener(OnSearchClick);

        showRightContentObj = transform.Find("ShowRightContent").gameObject;
        // The light component is fetched before its panel is hidden; Transform.Find also reaches
        // inactive children.
        environmentalLight = transform.Find("ShowRightContent/Viewport/Content/DirectionNode").GetComponent<EnvironmentalLightManage>();
        showRightContentObj.SetActive(false);

        showInfoContentObj = transform.Find("ShowInfoContent").gameObject;
        hotlePanle = showInfoContentObj.transform.Find("Viewport/Content/HotelPanle").GetComponent<ConnectHotlePanle>();
        showInfoContentObj.SetActive(false);

        topInfoToggle = transform.Find("ToggleGroup/InfoList").GetComponent<Toggle>();
        topInfoToggle.onValueChanged.AddListener(OnInfoChange);
        // Needs topInfoToggle, assigned just above, to decide whether the hotel info tab is
        // visible.
        ShowHotelConnectToggle();

        seriesObj = transform.Find("SeriesNode").gameObject;
        // Listener off while the first series toggle is turned on, so that change only repaints it
        // and does not switch working areas during init.
        isListener = false;
        for (int i = 0; i < seriesObj.transform.childCount; i++)
        {
            GameObject obj = seriesObj.transform.GetChild(i).gameObject;
            Toggle tog = obj.GetComponent<Toggle>();
            if (tog)
            {
                // obj is declared inside the loop, so each delegate captures its own toggle object
                // and not the last one.
                tog.onValueChanged.AddListener(delegate (bool value)
                {
                    OnSeries1Change(value, obj);
                });
                if (i == 0)
                {
                    tog.isOn = true;
                    // Colors are also set directly, because if the toggle was already on, setting
                    // isOn raises no event to repaint it.
                    obj.transform.Find("Line").GetComponent<Image>().color = seriesNColor;

                    obj.transform.Find("Label").GetComponent<Text>().color = serfrontHClr;
                }
            }
        }
        // Starts with the series bar hidden, which also gives the left list its taller layout.
        ShowSeriesPanle(false);
        isListener = true;
    }

    private void OnDestroy()
    {
        // The named handlers are removed by reference. The series toggles use anonymous delegates,
        // which cannot be matched that way, so all their listeners are cleared instead.
        topObjListToggle.onValueChanged.RemoveListener(OnObjListChange);
        topEnvironToggle.onValueChanged.RemoveListener(OnEnvironChange);
        topInfoToggle.onValueChanged.RemoveListener(OnInfoChange);

        searchInpuField.onValueChanged.RemoveListener(OnSearchChangeClick);
        searchInpuField.onEndEdit.RemoveListener(OnSearchEditorChange);
        searchButton.onClick.RemoveListener(OnSearchClick);

        for (int i = 0; i < seriesObj.transform.childCount; i++)
        {
            Toggle tog = seriesObj.transform.GetChild(i).GetComponent<Toggle>();
            if (tog)
            {
                tog.onValueChanged.RemoveAllListeners();
            }
        }
    }

    /// <summary>
    /// 初始化平台节点
    /// </summary>
    IEnumerator DelayInitNode()
    {
        // Yielding a plain value waits one frame, so area objects set up in Start elsewhere exist
        // before the case tree is read.
        yield return 10;
        OnChangeUIPlaformNode();
        ThingObject caseNode = WeddingManager.Instance.GetArea(WeddingAreaType.Case);

        foreach (WeddingArea wa in caseNode.ChildThings)
        {
            // Areas that already have a record are treated as already listed and skipped, so a
            // repeated run does not add duplicate rows.
            if (!wa.gameOjbect.GetComponent<SceneObjectRecordUIItem>())
            {
                // Main tables, guest tables and stage groups get a parent row with one nested row
                // per child thing. Every other area goes through the generic builder.
                if (wa.AreaType == WeddingAreaType.MainTable || wa.AreaType == WeddingAreaType.GuestTable || wa.IsStageGroup())
                {
                    if (!wa.gameOjbect.GetComponent<SceneObjectRecordUIItem>())
                    {
                        // CreateObjectItem returns null for an object without a record, so the
                        // record is added before each call.
                        wa.gameOjbect.AddComponent<SceneObjectRecordUIItem>();
                    }
                    ObjectListItem objItem = CreateObjectItem(wa, false);
                    if (objItem != null)
                    {
                        foreach (WeddingArea childItem in wa.ChildThings)
                        {
                            if (!childItem.gameOjbect.GetComponent<SceneObjectRecordUIItem>())
                            {
                                childItem.gameOjbect.AddComponent<SceneObjectRecordUIItem>();
                            }
                            ObjectListItem childObjItem = CreateObjectItem(childItem, false);
                            if (childObjItem != null)
                            {
                                // Nests the child row under the group's row. The child row then
                                // takes the group's display Name, which is also the key it is
                                // grouped under by search.
                                childObjItem.transform.SetParent(objItem.transform);
                                childObjItem.Name = objItem.Name;
                                if (wa.IsStageGroup())
                                {
                                    // In stage groups each child row's toggle mirrors whether that
                                    // child object is active in the scene.
                                    childObjItem.SetObjectItemToggleState(childItem.gameObject.activeSelf, false);
                                }
                            }
                        }
                        // Refreshes the group's expand button without a relayout, because
                        // isSortChild is false.
                        RerfreshThingToUIItem(objItem.GetThingObject(), false);
                    }
                }
                else
                {
                    // Builds the row with colliders enabled and without relayout; child things are
                    // not walked because isSeekChild keeps its default of false.
                    CreateUIItemDependentThingObject(wa, true, false);
                }
            }
        }
        yield return null;
    }

    /// <summary>
    /// 显示隐藏连酒店的页签
    /// </summary>
    public static void ShowHotelConnectToggle()
    {
        // The hotel info tab is shown only while the hall layout uses a hall model.
        if (FenvoVan.CloseRegionManager.Instance.hallLayout.IsUsingHallModel())
        {
            topInfoToggle.gameObject.SetActive(true);
        }
        else
        {
            topInfoToggle.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 获取编辑的节点
    /// </summary>
    /// <returns></returns>
    public static Transform GetThingEditorUINode()
    {
        return showEditorThingItemTrans;
    }

    /// <summary>
    /// 载入连酒店数据
    /// </summary>
    public static void ShowConnectHotelData()
    {
        if (FenvoVan.CloseRegionManager.Instance.hallLayout.IsUsingHallModel())
        {
            topInfoToggle.gameObject.SetActive(true);
        }
        else
        {//如果加入信息之后，需要重新编辑再保存时导致没有加入会场，这说切换页标从会场对象列表位置会有问题
            topInfoToggle.gameObject.SetActive(false);
        }
        // Selecting the object-list tab raises its onValueChanged when the state changes, so
        // OnObjListChange shows the left panel.
        topObjListToggle.isOn = true;
    }

    /// <summary>
    /// 顶部工具栏中的对象列表按钮切换状态事件
    /// </summary>
    public void OnObjListChange(bool value)
    {
        // Turning on shows only the left list panel and highlights the label; turning off only
        // restores the label color.
        if (value)
        {
            showLeftContentObj.SetActive(true);
            showRightContentObj.SetActive(false);
            showInfoContentObj.SetActive(false);
            topObjListToggle.transform.Find("Label").GetComponent<Text>().color = heightColor;

        }
        else
        {
            topObjListToggle.transform.Find("Label").GetComponent<Text>().color = normalColor;
        }
    }

    /// <summary>
    /// 顶部工具栏中的环境按钮切换状态事件
    /// </summary>
    public void OnEnvironChange(bool value)
    {
        if (value)
        {
            showLeftContentObj.SetActive(false);
            showInfoContentObj.SetActive(false);
            showRightContentObj.SetActive(true);
            // Light colors are re-read each time the environment tab is opened, so the panel shows
            // current values.
            environmentalLight.InitColor();
            topEnvironToggle.transform.Find("Label").GetComponent<Text>().color = heightColor;

        }
        else
        {
            topEnvironToggle.transform.Find("Label").GetComponent<Text>().color = normalColor;
        }
    }

    /// <summary>
    /// 设置环境属性
    /// </summary>
    public static void SetEnvironProperty()
    {
        // Refreshes the light panel only while its tab is on; otherwise the next OnEnvironChange
        // refreshes it when the tab is opened.
        if (topEnvironToggle.isOn)
        {
            environmentalLight.InitColor();
        }
    }

    /// <summary>
    /// 顶部工具栏中的连接酒店按钮事件
    /// </summary>
    public void OnInfoChange(bool value)
    {
        if (value)
        {
            showLeftContentObj.SetActive(false);
            showRightContentObj.SetActive(false);
            showInfoContentObj.SetActive(true);
            // Copies the hall layout into the shared data object. The offsets are scaled by 0.1,
            // so a layout x of 250 is shown as 25, while the angle and show flag pass through
            // unchanged.
            connectHote.imgePath = FenvoVan.CloseRegionManager.Instance.hallLayout.hallModelCover;
            connectHote.xValue = FenvoVan.CloseRegionManager.Instance.hallLayout.layoutOffsetPosition.x * 0.1f;
            connectHote.yValue = FenvoVan.CloseRegionManager.Instance.hallLayout.layoutOffsetPosition.y * 0.1f;
            connectHote.zValue = FenvoVan.CloseRegionManager.Instance.hallLayout.layoutOffsetPosition.z * 0.1f;
            connectHote.angle = FenvoVan.CloseRegionManager.Instance.hallLayout.layoutRotateY;
            connectHote.isShow = FenvoVan.CloseRegionManager.Instance.hallLayout.isShowLayout3D;
            hotlePanle.SHowHotelInfoPanle(connectHote);
            // The panel's open state follows the layout's 3D show flag.
            if (connectHote.isShow)
            {
                hotlePanle.OpenAndDisable(true);
            }
            else
            {
                hotlePanle.OpenAndDisable(false);
            }
            topInfoToggle.transform.Find("Label").GetComponent<Text>().color = heightColor;
        }
        else
        {
            topInfoToggle.transform.Find("Label").GetComponent<Text>().color = normalColor;
        }
    }

    /// <summary>
    /// 产品系列按钮切换状态事件
    /// </summary>
    public static void OnSeries1Change(bool value, GameObject obj)
    {
        // Each series toggle must have Line and Label children; only the label color differs
        // between the on and off states.
        Image lineImg = obj.transform.Find("Line").GetComponent<Image>();
        Text labTex = obj.transform.Find("Label").GetComponent<Text>();
        if (value)
        {
            lineImg.color = seriesNColor;
            labTex.color = serfrontHClr;
            // Programmatic changes made while isListener is false stop here after repainting, so
            // no working-area switch or scroll reset takes place.
            if (!isListener)
            {
                return;
            }
            SeriesEvent(obj);
            // Scrollbar value 1 is the top end for the default bottom-to-top direction, so the
            // list starts at the top after a switch.
            scrollbar.value = 1;
        }
        else
        {
            lineImg.color = seriesNColor;
            labTex.color = serfrontNClr;
        }
    }

    /// <summary>
    /// 显示工作区事件
    /// </summary>
    /// <param name="obj"></param>
    private static void SeriesEvent(GameObject obj)
    {
        if (obj != null)
        {
            // The stage group is taken from the parent of the current working area, so the working
            // area must belong to a stage group.
            WeddingAreaStageGroup stageGroup = WeddingManager.Instance.WorkingArea.ParentThing.GetComponent<WeddingAreaStageGroup>();
            // The toggle name must have an underscore followed by the area index: a toggle named
            // "Series_2" switches to working area 2.
            string[] arrManes = obj.name.Split('_');
            int switchIndex = 0;
            if (int.TryParse(arrManes[1], out switchIndex))
            {
                // Selection is cleared before the switch, and the list visibility is reapplied
                // afterwards even when the index was out of range and only logged.
                SelectThing.HideAllSelectState();
                if (switchIndex >= 0 && switchIndex < stageGroup.WorkingAreaCount)
                {
                    stageGroup.SwitchWorkingArea(switchIndex);
                }
                else
                {
                    Debug.LogError("index is out WorkingAreaCount");
                }
                OnHideNonPlatformNode();
            }
        }
        else
        {
            Debug.LogError("GameObject is null");
        }
    }

    /// <summary>
    /// 显示隐藏产品系列工作区面板
    /// </summary>
    /// <param name="value"></param>
    public static void ShowSeriesPanle(bool value)
    {
        // Showing the bar moves the left list's top edge down to -120; hiding it restores -84.
        seriesObj.SetActive(value);
        RectTransform rectTran = showLeftContentObj.GetComponent<RectTransform>();
        if (value)
        {
            rectTran.offsetMax = new Vector2(rectTran.offsetMax.x, -120.0f);

            // Listener off while toggles are set from code; the matching area's SeriesEvent is
            // then called directly instead of through the toggle event.
            isListener = false;
            int count = 0;
            WeddingAreaStageGroup stageGroup = WeddingManager.Instance.WorkingArea.ParentThing.GetComponent<WeddingAreaStageGroup>();
            count = stageGroup.WorkingAreaCount;
            for (int i = 0; i < seriesObj.transform.childCount; i++)
            {
                GameObject obj = seriesObj.transform.GetChild(i).gameObject;
                Toggle tog = obj.GetComponent<Toggle>();
                // Only toggles that are currently active are synced to WorkingAreaIndex.
                // Visibility is set after that: with 3 working areas and 5 toggles, toggles 3 and
                // 4 are hidden.
                if (tog && tog.gameObject.activeSelf)
                {
                    if (i == stageGroup.WorkingAreaIndex)
                    {
                        tog.isOn = true;
                        SeriesEvent(obj);
                    }
                    else
                    {
                        tog.isOn = false;
                    }
                }
                if (i >= count)
                {
                    obj.SetActive(false);
                }
                else
                {
                    obj.SetActive(true);
                }
            }

            isListener = true;
        }
        else
        {
            rectTran.offsetMax = new Vector2(rectTran.offsetMax.x, -84f);
        }
    }

    #region 查找
    /// <summary>
    /// 输入框值更改事件
    /// </summary>
    /// <param name="value"></param>
    public void OnSearchChangeClick(string value)
    {
        // Any change in the search box turns off the global mouse control until the edit ends.
        FindUIObject.mouseControl.enabled = false;
    }

    /// <summary>
    /// 输入框值输入完成事件
    /// </summary>
    /// <param name="value"></param>
    public void OnSearchEditorChange(string value)
    {
        FindUIObject.mouseControl.enabled = true;
        if (!string.IsNullOrEmpty(searchInpuField.text))
        {
            // End of edit also fires on focus loss, so a non-empty search runs only when Return or
            // keypad Enter went down this frame. Empty text always runs, which restores the normal
            // list.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                SearchFuction();
            }
        }
        else
        {
            SearchFuction();
        }
    }

    /// <summary>
    /// 搜索按钮点击事件
    /// </summary>
    public void OnSearchClick()
    {
        SearchFuction();
    }

    /// <summary>
    /// 搜索方法
    /// </summary>
    private void SearchFuction()
    {
        if (!string.IsNullOrEmpty(searchInpuField.text))
        {
            // Clears earlier results, shows the search content and makes it the scroll content
            // before any copies are added.
            ClearSearchPanleChild();
            showSearchItemTrans.gameObject.SetActive(true);
            showLeftContentObj.GetComponent<ScrollRect>().content = showSearchItemTrans.GetComponent<RectTransform>();

            Dictionary<string, List<ObjectListItem>> ObjItemDic = GetCurrNodeUIAndName();
            foreach (string name in ObjItemDic.Keys)
            {
                // Match is case-insensitive on the row name: text "lamp" matches a key "Desk
                // Lamp", and every row under that key gets a search copy.
                if (name.ToLower().Contains(searchInpuField.text.ToLower()))
                {
                    for (int i = 0; i < ObjItemDic[name].Count; i++)
                    {
                        ThingObject thingobj = ObjItemDic[name][i].GetThingObject();
                        CreatSearchUIItem(thingobj);
                    }
                }
            }
        }
        else
        {
            // Empty text hides and clears the search list, then gives scrolling back to the thing
            // or case content according to the edit mode.
            showSearchItemTrans.gameObject.SetActive(false);
            ClearSearchPanleChild();
            if (WeddingManager.Instance.IsEditThingMode)
            {
                showLeftContentObj.GetComponent<ScrollRect>().content = showEditorThingItemTrans.GetComponent<RectTransform>();
            }
            else
            {
                showLeftContentObj.GetComponent<ScrollRect>().content = showEditorCaseItemTrans.GetComponent<RectTransform>();
            }
        }
    }

    /// <summary>
    /// 清除搜索面板下所有子节点
    /// </summary>
    private void ClearSearchPanleChild()
    {
        // Children are collected first because DestroyImmediate removes them at once, which would
        // shift the indices of a loop over childCount.
        ArrayList removeList = new ArrayList();
        for (int i = 0; i < showSearchItemTrans.childCount; i++)
        {
            removeList.Add(showSearchItemTrans.GetChild(i).gameObject);
        }
        foreach (GameObject obj in removeList)
        {
            DestroyImmediate(obj);
        }
    }

    /// <summary>
    /// 获取选中的搜索UI
    /// </summary>
    /// <returns></returns>
    public static List<ObjectListItem> GetSelectSearchUI(bool isAllSelect = true)
    {
        // Returns an empty list when there is no search text.
        if (!string.IsNullOrEmpty(searchInpuField.text))
        {
            List<ObjectListItem> selectSearchUIList = new List<ObjectListItem>();
            // For each selected scene object with a row, adds that row and all its descendant
            // rows, active or not. With isAllSelect false only the first selected object is used.
            for (int i = 0; i < SelectThing.GetCurrSelectList().Count; i++)
            {
                SceneObjectRecordUIItem obj = SelectThing.GetCurrSelectList()[i].GetComponent<SceneObjectRecordUIItem>();
                if (obj && obj.objectListItem != null)
                {
                    GetActiveUIItem(obj.objectListItem, selectSearchUIList, true);
                }
                if (!isAllSelect)
                {
                    break;
                }
            }
            List<ObjectListItem> searchUIList = new List<ObjectListItem>();
            for (int j = 0; j < selectSearchUIList.Count; j++)
            {
                // Keeps rows whose Name contains the search text. Contains is case-sensitive here,
                // unlike the ToLower match in SearchFuction.
                if (selectSearchUIList[j].Name.Contains(searchInpuField.text))
                {
                    searchUIList.Add(selectSearchUIList[j]);
                }
            }
            selectSearchUIList.Clear();
            return searchUIList;
        }
        return new List<ObjectListItem>();
    }
    #endregion

    /// <summary>
    /// 设置多个桌子的场景工作区节点
    /// </summary>
    public static void CreateMainAndGusetTableCloneNode()
    {
        // Rows are added under the main table row for every child except child 0; with 4 tables,
        // children 1 to 3 get new nested rows.
        ThingObject mainTableObj = WeddingManager.Instance.GetArea(WeddingAreaType.MainTable).ParentThing;
        SceneObjectRecordUIItem mianTableRecordUIItem = mainTableObj.gameOjbect.GetComponent<SceneObjectRecordUIItem>();
        if (mianTableRecordUIItem)
        {
            ObjectListItem objItem = mianTableRecordUIItem.objectListItem;
            if (objItem != null)
            {
                for (int i = 0; i < mainTableObj.ChildThings.Count; i++)
                {
                    if (i != 0)
                    {
                        if (!mainTableObj.ChildThings[i].gameOjbect.GetComponent<SceneObjectRecordUIItem>())
                        {
                            mainTableObj.ChildThings[i].gameOjbect.AddComponent<SceneObjectRecordUIItem>();
                        }
                        ObjectListItem childObjItem = CreateObjectItem(mainTableObj.ChildThings[i], false);
                        if (childObjItem != null)
                        {
                            childObjItem.transform.SetParent(objItem.transform);
                        }
                    }
                }
                // Refresh without relayout, then HideChildeUIItem(false) on the table row.
                RerfreshThingToUIItem(mainTableObj, false);
                objItem.HideChildeUIItem(false);
            }
        }

        // Same steps for the guest table group.
        ThingObject guestTableObj = WeddingManager.Instance.GetArea(WeddingAreaType.GuestTable).ParentThing;
        SceneObjectRecordUIItem guestTableObjRecordUIItem = guestTableObj.gameOjbect.GetComponent<SceneObjectRecordUIItem>();
        if (guestTableObjRecordUIItem)
        {
            ObjectListItem objItem = guestTableObjRecordUIItem.objectListItem;
            if (objItem != null)
            {
                for (int i = 0; i < guestTableObj.ChildThings.Count; i++)
                {
                    if (i != 0)
                    {
                        if (!guestTableObj.ChildThings[i].gameOjbect.GetComponent<SceneObjectRecordUIItem>())
                        {
                            guestTableObj.ChildThings[i].gameOjbect.AddComponent<SceneObjectRecordUIItem>();
                        }
                        ObjectListItem childObjItem = CreateObjectItem(guestTableObj.ChildThings[i], false);
                        if (childObjItem != null)
                        {
                            childObjItem.transform.SetParent(objItem.transform);
                        }
                    }
                }
                RerfreshThingToUIItem(guestTableObj, false);
                objItem.HideChildeUIItem(false);
            }
        }
    }

    /// <summary>
    /// 创建对象列表中的信息项
    /// </summary>
    /// <returns></returns>
    public static ObjectListItem LoadShowObjcetListItem()
    {
        // Loads the row prefab from Resources on every call. Returns null if the prefab is
        // missing; a prefab without ObjectListItem gives a null component.
        GameObject itemPrefabs = Resources.Load("UIPrefabs/ObectListNode") as GameObject;
        if (itemPrefabs != null)
        {
            GameObject itemObj = Instantiate(itemPrefabs);
            return itemObj.GetComponent<ObjectListItem>();
        }
        return null;
    }

    /// <summary>
    /// 创建搜索UIItem
    /// </summary>
    /// <param name="thingobj"></param>
    /// <returns></returns>
    public static ObjectListItem CreatSearchUIItem(ThingObject thingobj)
    {
        // Only objects that already have a list row can get a search copy, because the copy is
        // linked to that row.
        if (thingobj == null || !thingobj.gameOjbect.GetComponent<SceneObjectRecordUIItem>())
        {
            return null;
        }

        ObjectListItem objectItem = LoadShowObjcetListItem();
        if (objectItem != null)
        {
            objectItem.SetSelectThingObject(thingobj);
            objectItem.isSearchUI = true;

            objectItem.name = thingobj.Name;
            objectItem.Name = thingobj.Name;
            ObjectListItem orginUIItem = thingobj.gameOjbect.GetComponent<SceneObjectRecordUIItem>().objectListItem;
            // The copy and the original row are linked both ways through SetSearchUIItem.
            objectItem.SetSearchUIItem(orginUIItem);
            orginUIItem.SetSearchUIItem(objectItem);

            objectItem.transform.SetParent(showSearchItemTrans);
            // Name editing is disabled on search copies. The type label is a group, light or model
            // text; other groups get an empty label.
            objectItem.DisableChangeNameInput(false);
            objectItem.SetThingTypeName(string.Empty);
            if (thingobj.IsThingGroup)
            {
                objectItem.SetThingTypeName("组合");
            }
            else if (thingobj.IsLight)
            {
                objectItem.SetThingTypeName("灯光");
            }
            else if (!thingobj.IsGroup)
            {
                objectItem.SetThingTypeName("模型");
            }
            // Resets the copy to stretch across the parent's width, anchored at the top, at
            // position zero before the list is stacked.
            objectItem.transform.localScale = Vector3.one;
            objectItem.transform.rotation = Quaternion.identity;
            RectTransform objRect = objectItem.GetComponent<RectTransform>();
            objRect.anchorMin = new Vector2(0, 1);
            objRect.anchorMax = new Vector2(1, 1);
            objRect.sizeDelta = new Vector2(0, objRect.sizeDelta.y);
            objRect.anchoredPosition = Vector2.zero;

            // Each new copy restacks the whole search list, so positions are always current after
            // an insert.
            SortSearchUIItem();
        }
        return objectItem;
    }

    /// <summary>
    /// 搜索下的孩子UIItem排序
    /// </summary>
    public static void SortSearchUIItem()
    {
        // Stacks active rows down from the top: heights 30, 30 and 60 give y 0, -30 and -60 and a
        // total of 120.
        float offYPos = 0;
        for (int i = 0; i < showSearchItemTrans.childCount; i++)
        {
            RectTransform childRect = showSearchItemTrans.GetChild(i).GetComponent<RectTransform>();
            if (childRect.gameObject.activeSelf)
            {
                childRect.anchoredPosition = new Vector2(childRect.anchoredPosition.x, -offYPos);

                RectTransform itemRect = childRect.transform.Find(thingItemName).GetComponent<RectTransform>();
                // The indent is reset to 0 and the fold button hidden, because search results are
                // listed flat.
                itemRect.anchoredPosition = new Vector2(0, itemRect.anchoredPosition.y);

                offYPos += childRect.rect.height;

                ObjectListItem objectItem = childRect.GetComponent<ObjectListItem>();
                if (objectItem != null)
                {
                    objectItem.HideFlodButton();
                }
            }
        }
        RectTransform selfRect = showSearchItemTrans.GetComponent<RectTransform>();
        // The content height is set only when the rows are taller than the viewport; otherwise the
        // previous height is left unchanged.
        if (offYPos > leftViewPort.rect.height)
        {
            selfRect.sizeDelta = new Vector2(selfRect.sizeDelta.x, offYPos);
        }
    }

    /// <summary>
    /// 根据ThingObject创建UI
    /// </summary>
    /// <param name="thingobj"></param>
    /// <returns></returns>
    public static ObjectListItem CreateObjectItem(ThingObject thingobj, bool isSortChild = true)
    {
        // Without a record component nothing is created and null is returned; callers add the
        // record first.
        if (thingobj == null || !thingobj.gameOjbect.GetComponent<SceneObjectRecordUIItem>())
        {
            return null;
        }
        HBProfileManager.Instance.BeginSample("SOLM::CreateObjectItem");
        ObjectListItem objectItem = LoadShowObjcetListItem();
        if (objectItem != null)
        {
            objectItem.SetSelectThingObject(thingobj);
            objectItem.name = thingobj.Name;
            // This back-link from the scene object to its row is what GetThingUIItem, the search
            // code and the visibility passes read.
            thingobj.gameOjbect.GetComponent<SceneObjectRecordUIItem>().objectListItem = objectItem;

            // Names the row, then parents it. Parenting reads the parent thing's record, so that
            // parent must be listed before its children to nest correctly.
            SetNodeChineseNameAndDisableChangeName(objectItem);
            SetPlatformUIItemNode(objectItem);

            objectItem.transform.localScale = Vector3.one;
            objectItem.transform.rotation = Quaternion.identity;
            RectTransform objRect = objectItem.GetComponent<RectTransform>();
            objRect.anchorMin = new Vector2(0, 1);
            objRect.anchorMax = new Vector2(1, 1);
            objRect.sizeDelta = new Vector2(0, objRect.sizeDelta.y);
            objRect.anchoredPosition = Vector2.zero;

            // Relayouts the topmost listed ancestor; with isSortChild false only the expand button
            // is refreshed.
            SetRootNodeThingUIItemPos(thingobj, isSortChild);
        }

        HBProfileManager.Instance.EndSample();
        return objectItem;
    }

    /// <summary>
    /// 绑定ThingObject和UI
    /// </summary>
    /// <param name="thingobj"></param>
    /// <param name="objectItem"></param>
    public static void BingingThingToObjectListItem(ObjectListItem objectItem, ThingObject thingobj)
    {
        // Rebinds an existing row to a thing and reparents it, without resetting its rect and
        // without relayout.
        objectItem.SetSelectThingObject(thingobj);
        objectItem.name = thingobj.Name;
        thingobj.gameOjbect.GetComponent<SceneObjectRecordUIItem>().objectListItem = objectItem;

        SetNodeChineseNameAndDisableChangeName(objectItem);
        SetPlatformUIItemNode(objectItem);
    }

    /// <summary>
    /// 设置节点的中文名和是否可以改变名称
    /// </summary>
    /// <param name="objectItem"></param>
    private static void SetNodeChineseNameAndDisableChangeName(ObjectListItem objectItem)
    {
        ThingObject thingObj = objectItem.GetThingObject();
        if (thingObj != null)
        {
            // Area rows show the area's alias name and cannot be renamed. Other rows show the
            // thing's name, and only non-normal groups get renaming disabled here; normal groups
            // keep the prefab's default.
            if (thingObj.ObjectType == ThingObjectType.Area)
            {
                objectItem.Name = WeddingAreaCase.GetThingArea(thingObj).AliasName;
                objectItem.DisableChangeNameInput(false);//不能修改名称
                objectItem.SetThingTypeName(string.Empty);
            }
            else
            {
                if (!thingObj.IsNormalGroup)
                {
                    objectItem.DisableChangeNameInput(false);//不能修改名称
                }
                objectItem.Name = thingObj.Name;
                objectItem.SetThingTypeName(string.Empty);
                if (thingObj.IsThingGroup)
                {
                    objectItem.SetThingTypeName("组合");
                }
                else if (thingObj.IsLight)
                {
                    objectItem.SetThingTypeName("灯光");
                }
                else if (!thingObj.IsGroup)
                {
                    objectItem.SetThingTypeName("模型");
                }
            }
        }
    }

    /// <summary>
    /// 设置平台节点的UIItem节点
    /// </summary>
    /// <param name="objectItem"></param>
    private static void SetPlatformUIItemNode(ObjectListItem objectItem)
    {
        ThingObject thingObj = objectItem.GetThingObject();

        if (thingObj == null)
        {
            HBLog.Error("Creat UI'thingObject is not exist");
            return;
        }
        if (thingObj.ParentThing == null)
        {
            HBLog.Error("Platform parentNode (hall、sign...) is not exist");
            return;
        }

        // If the parent thing is listed, the row nests under the parent's row and starts hidden
        // when that parent is collapsed.
        SceneObjectRecordUIItem platformRecord = thingObj.ParentThing.gameOjbect.GetComponent<SceneObjectRecordUIItem>();
        if (platformRecord)
        {
            objectItem.transform.SetParent(platformRecord.objectListItem.transform);

            if (!platformRecord.objectListItem.IsExpand)
            {
                objectItem.transform.gameObject.SetActive(false);
            }
        }
        else
        {
            // Otherwise it is a root row: things in the Thing area go to the thing content and all
            // others to the case content.
            if (WeddingAreaCase.GetThingArea(thingObj).AreaType == WeddingAreaType.Thing)
            {
                objectItem.transform.SetParent(showEditorThingItemTrans);
            }
            else
            {
                objectItem.transform.SetParent(showEditorCaseItemTrans);
            }
        }
    }

    /// <summary>
    /// 给父节点的孩子UIItem排序
    /// </summary>
    private static void SortShowContentChildUIItem()
    {
        // Stacks the active root rows of the case content with the same running offset as
        // SortSearchUIItem, then sizes the content to the total height.
        float offYPos = 0;
        for (int i = 0; i < showEditorCaseItemTrans.childCount; i++)
        {
            RectTransform childRect = showEditorCaseItemTrans.GetChild(i).GetComponent<RectTransform>();
            if (childRect.gameObject.activeSelf)
            {
                childRect.anchoredPosition = new Vector2(childRect.anchoredPosition.x, -offYPos);

                RectTransform itemRect = childRect.transform.Find(thingItemName).GetComponent<RectTransform>();
                itemRect.anchoredPosition = new Vector2(0, itemRect.anchoredPosition.y);

                offYPos += childRect.rect.height;

                ObjectListItem objectItem = childRect.GetComponent<ObjectListItem>();
                if (objectItem != null)
                {
                    objectItem.ShowHideExpandButtonClick();
                }

                if (objectItem.GetThingObject() != null)
                {
                    WeddingAreaType tarType = WeddingAreaCase.GetThingArea(objectItem.GetThingObject()).AreaType;
                    // For table and stage group areas, the expand button of an ObjectListItem on
                    // the first child thing's object is refreshed as well, when one is found.
                    if (tarType == WeddingAreaType.MainTable || tarType == WeddingAreaType.GuestTable || WeddingAreaCase.IsAreaStageGroup(tarType))
                    {
                        if (objectItem.GetThingObject().ChildThings != null && objectItem.GetThingObject().ChildThings[0] != null && objectItem.GetThingObject().ChildThings[0].gameOjbect != null && objectItem.GetThingObject().ChildThings[0].gameOjbect.GetComponent<ObjectListItem>())
                        {
                            objectItem.GetThingObject().ChildThings[0].gameOjbect.GetComponent<ObjectListItem>().ShowHideExpandButtonClick();
                        }
                    }
                }
            }
        }
        RectTransform selfRect = showEditorCaseItemTrans.GetComponent<RectTransform>();
        selfRect.sizeDelta = new Vector2(selfRect.sizeDelta.x, offYPos);

        offYPos = 0;
        // The thing content is stacked without an active check, so hidden rows there still take
        // their height, and each ThingItem width is reset to full.
        for (int j = 0; j < showEditorThingItemTrans.childCount; j++)
        {
            RectTransform childRect = showEditorThingItemTrans.GetChild(j).GetComponent<RectTransform>();
            childRect.anchoredPosition = new Vector2(childRect.anchoredPosition.x, -offYPos);

            RectTransform itemRect = childRect.transform.Find(thingItemName).GetComponent<RectTransform>();
            itemRect.anchoredPosition = new Vector2(0, itemRect.anchoredPosition.y);
            itemRect.sizeDelta = new Vector2(0, itemRect.sizeDelta.y);

            offYPos += childRect.rect.height;

            ObjectListItem objectItem = childRect.GetComponent<ObjectListItem>();
            if (objectItem != null)
            {
                objectItem.ShowHideExpandButtonClick();
            }
        }

        RectTransform thingItemRect = showEditorThingItemTrans.GetComponent<RectTransform>();
        thingItemRect.sizeDelta = new Vector2(thingItemRect.sizeDelta.x, offYPos);
    }

    /// <summary>
    /// 根据ThingObject创建相关UI
    /// </summary>
    /// <param name="thingobj"></param>
    public static void CreateUIItemDependentThingObject(ThingObject thingobj, bool isClosCollider = true, bool isSortChild = true, bool isSeekChild = false)
    {
        // A row is built only when the object has none. Group members are walked only with
        // isSeekChild on a normal group, and a refresh follows in either case.
        SceneObjectRecordUIItem record = thingobj.gameObject.GetComponent<SceneObjectRecordUIItem>();
        if (record == null || record.objectListItem == null)
        {
            CreateSimpleUIItem(thingobj, isClosCollider, isSortChild);
        }
        if (isSeekChild && thingobj.IsNormalGroup)
        {
            CreateGroupThingUIItem(thingobj, isClosCollider, isSortChild);
        }
        RerfreshThingToUIItem(thingobj, isSortChild);
    }

    /// <summary>
    /// 设置多选成组后的孩子节点UIItem
    /// </summary>
    /// <param name="thingobj"></param>
    public static void SetNewMakeGroupChilidUIItem(ThingObject thingobj)
    {
        // After grouping, each member's row moves under the group's row, then the group's row
        // moves under its own parent, and the root is relaid out.
        for (int i = 0; i < thingobj.ChildThings.Count; i++)
        {
            ChangeUIItemParent(thingobj.ChildThings[i]);
        }
        ChangeUIItemParent(thingobj);
        SetRootNodeThingUIItemPos(thingobj);
    }

    /// <summary>
    /// 改变UIItem的节点
    /// </summary>
    /// <param name="thingobj"></param>
    private static void ChangeUIItemParent(ThingObject thingobj)
    {
        if (thingobj == null || thingobj.ParentThing == null)
        {
            return;
        }
        SceneObjectRecordUIItem record = thingobj.gameOjbect.GetComponent<SceneObjectRecordUIItem>();
        SceneObjectRecordUIItem parentRecord = thingobj.ParentThing.gameOjbect.GetComponent<SceneObjectRecordUIItem>();
        // Does nothing unless both the object and its parent have rows.
        if (!record || !parentRecord || record.objectListItem == null || parentRecord.objectListItem == null)
        {
            return;
        }
        RectTransform childRect = record.objectListItem.transform.GetComponent<RectTransform>();
        // Resets the rect to a full-width, top-anchored row before reparenting; the row is hidden
        // if its new parent is collapsed.
        childRect.anchorMin = new Vector2(0, 1);
        childRect.anchorMax = new Vector2(1, 1);
        childRect.sizeDelta = new Vector2(0, childRect.sizeDelta.y);
        childRect.anchoredPosition = Vector2.zero;
        childRect.SetParent(parentRecord.objectListItem.transform);

        if (!parentRecord.objectListItem.IsExpand)
        {
            record.objectListItem.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 显示当前的thingobj对应的UIItem
    /// </summary>
    /// <param name="thingobj"></param>
    public static void ShowCurrentThingUIItem(ThingObject thingobj)
    {
        if (thingobj == null || thingobj.gameOjbect == null)
        {
            return;
        }

        // Climbs through listed ancestors, updating each ancestor row's height for its shown
        // children, and stops below the first unlisted parent.
        ThingObject root = thingobj;
        while (root.ParentThing != null)
        {
            if (!root.ParentThing.gameOjbect.GetComponent<SceneObjectRecordUIItem>())
            {
                break;
            }
            else
            {
                root = root.ParentThing;
                SceneObjectRecordUIItem objItem = root.gameOjbect.GetComponent<SceneObjectRecordUIItem>();
                if (objItem)
                {
                    objItem.objectListItem.UpdateUIItemHeightWithShowChild();
                }
            }
        }

        // Reapplies working-area visibility, then relayouts the root so the row's position is
        // current before it is scrolled into view.
        OnHideNonPlatformNode();
        RerfreshThingToUIItem(root, true);

        SceneObjectRecordUIItem record = thingobj.gameOjbect.GetComponent<SceneObjectRecordUIItem>();
        if (record)
        {
            Transform trans = record.objectListItem.transform;
            if (WeddingManager.Instance != null)
            {
                if (WeddingManager.Instance.IsEditThingMode)
                {
                    RectTransform viewPort = leftViewPort;
                    RectTransform viewContent = showEditorThingItemTrans.GetComponent<RectTransform>();
                    // Scrolls only when the content is taller than the viewport. curY is the row's
                    // distance below the content top. If it falls outside the viewport band, the
                    // content moves so the row sits half a viewport down: curY 900 with a 400-high
                    // viewport sets y to 700.
                    if (viewContent.rect.height > viewPort.rect.height)
                    {
                        float curY = Mathf.Abs(showEditorThingItemTrans.position.y - trans.position.y);
                        float topY = Mathf.Abs(showEditorThingItemTrans.position.y - viewPort.position.y);
                        float bottomY = Mathf.Abs(showEditorThingItemTrans.position.y - (viewPort.position.y - viewPort.rect.height));
                        if (curY < topY || curY > bottomY)
                        {
                            viewContent.anchoredPosition = new Vector2(0, curY - viewPort.rect.height * 0.5f);
                        }
                    }
                }
                else
                {
                    RectTransform viewPort = leftViewPort;
                    RectTransform viewContent = showEditorCaseItemTrans.GetComponent<RectTransform>();
                    if (viewContent.rect.height > viewPort.rect.height)
                    {
                        float curY = Mathf.Abs(showEditorCaseItemTrans.position.y - trans.position.y);
                        float topY = Mathf.Abs(showEditorCaseItemTrans.position.y - viewPort.position.y);
                        float bottomY = Mathf.Abs(showEditorCaseItemTrans.position.y - (viewPort.position.y - viewPort.rect.height));

                        if (curY < topY || curY > bottomY)
                        {
                            viewContent.anchoredPosition = new Vector2(0, curY - viewPort.rect.height * 0.5f);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 查找两个UIItem的所有同级UI之间的数据
    /// </summary>
    /// <param name="startItem"></param>
    /// <param name="endItem"></param>
    public static void SeekAllUIItemWhithStartUIToEndUI(ObjectListItem startItem, ObjectListItem endItem)
    {
        // Range selection between two rows: every row whose world y lies between the two clicked
        // rows is selected, and everything else in the selection is deselected.
        ObjectListItem root1 = GetRootUIItem(startItem);
        ObjectListItem root2 = GetRootUIItem(endItem);

        List<ObjectListItem> listDelete = new List<ObjectListItem>();
        List<Transform> currSelectList = new List<Transform>();
        if (root1 != null && root2 != null)
        {
            // Same root: the active rows of that root subtree are collected. Start at y 500 and
            // end at y 300 give a range of 300 to 500, inclusive.
            if (root1 == root2)
            {
                GetActiveUIItem(root1, listDelete);
                float tarHight1 = startItem.transform.position.y > endItem.transform.position.y ? endItem.transform.position.y : startItem.transform.position.y;
                float tarHight2 = startItem.transform.position.y > endItem.transform.position.y ? startItem.transform.position.y : endItem.transform.position.y;
                for (int i = 0; i < listDelete.Count; i++)
                {
                    if (listDelete[i].transform.position.y >= tarHight1 && listDelete[i].transform.position.y <= tarHight2)
                    {
                        currSelectList.Add(listDelete[i].GetThingObject().transform);
                        if (!SelectThing.GetCurrSelectList().Contains(listDelete[i].GetThingObject().transform))
                        {
                            SelectThing.ActiveSelectObjectState(listDelete[i].GetThingObject());
                        }
                    }
                }
            }
            else
            {
                // Different roots: siblings of the start row and siblings of the end row's root
                // that lie in the range are collected with their active descendants.
                float tarHight1 = startItem.transform.position.y > endItem.transform.position.y ? endItem.transform.position.y : startItem.transform.position.y;
                float tarHight2 = startItem.transform.position.y > endItem.transform.position.y ? startItem.transform.position.y : endItem.transform.position.y;
                for (int i = 0; i < startItem.transform.parent.childCount; i++)
                {
                    ObjectListItem item = startItem.transform.parent.GetChild(i).GetComponent<ObjectListItem>();
                    if (item)
                    {
                        if (item.transform.position.y >= tarHight1 && item.transform.position.y <= tarHight2)
                        {
                            GetActiveUIItem(item, listDelete);
                        }
                    }
                }
                for (int i = 0; i < root2.transform.parent.childCount; i++)
                {
                    ObjectListItem item = root2.transform.parent.GetChild(i).GetComponent<ObjectListItem>();
                    if (item)
                    {
                        if (item.transform.position.y >= tarHight1 && item.transform.position.y <= tarHight2)
                        {
                            GetActiveUIItem(item, listDelete);
                        }
                    }
                }

                for (int i = 0; i < listDelete.Count; i++)
                {
                    if (listDelete[i].transform.position.y >= tarHight1 && listDelete[i].transform.position.y <= tarHight2)
                    {
                        currSelectList.Add(listDelete[i].GetThingObject().transform);
                        if (!SelectThing.GetCurrSelectList().Contains(listDelete[i].GetThingObject().transform))
                        {
                            SelectThing.ActiveSelectObjectState(listDelete[i].GetThingObject());
                        }
                    }
                }
            }
            // Works on a copy of the selection, so the loop is not affected if deselecting changes
            // the selection list.
            List<Transform> removeThingTrans = new List<Transform>();
            for (int i = 0; i < SelectThing.GetCurrSelectList().Count; i++)
            {
                removeThingTrans.Add(SelectThing.GetCurrSelectList()[i]);
            }
            foreach (Transform removeTrans in removeThingTrans)
            {
                if (!currSelectList.Contains(removeTrans))
                {
                    SceneObjectRecordUIItem record = removeTrans.GetComponent<SceneObjectRecordUIItem>();
                    if (record && record.objectListItem != null && record.objectListItem.GetThingObject() != null)
                    {
                        SelectThing.HideCurrSelectState(record.objectListItem.GetThingObject(), true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 获取活跃的UIItem，包括子节点
    /// </summary>
    /// <param name="objectListItem"></param>
    /// <param name="itemList"></param>
    private static void GetActiveUIItem(ObjectListItem objectListItem, List<ObjectListItem> itemList, bool isAllChild = false)
    {
        // With isAllChild false only rows whose own activeSelf is true are added, but children of
        // an inactive row are still visited. No row is added twice.
        if (isAllChild == false)
        {
            if (objectListItem.gameObject.activeSelf)
            {
                if (itemList.Contains(objectListItem) == false)
                {
                    itemList.Add(objectListItem);
                }
            }
        }
        else
        {
            if (!itemList.Contains(objectListItem))
            {
                itemList.Add(objectListItem);
            }
        }
        for (int i = 0; i < objectListItem.transform.childCount; i++)
        {
            ObjectListItem item = objectListItem.transform.GetChild(i).GetComponent<ObjectListItem>();
            if (item)
            {
                GetActiveUIItem(item, itemList, isAllChild);
            }
        }
    }

    /// <summary>
    /// 获取UIItem的根UIItem
    /// </summary>
    /// <param name="objectListItem"></param>
    private static ObjectListItem GetRootUIItem(ObjectListItem objectListItem)
    {
        if (objectListItem == null)
        {
            HBLog.Error("UI is not exist.");
            return null;
        }

        // Climbs to the topmost row ancestor. Outside the hall working area it also stops just
        // below an area row, so the root is the top row inside that area.
        ObjectListItem root = objectListItem;
        while (root.transform.parent != null)
        {
            if (WeddingManager.Instance.WorkingArea.AreaType != WeddingAreaType.Hall)
            {
                ObjectListItem parentItem = root.transform.parent.GetComponent<ObjectListItem>();
                if (parentItem != null && parentItem.GetThingObject() != null && parentItem.GetThingObject().IsArea)
                {
                    break;
                }
            }
            if (!root.transform.parent.GetComponent<ObjectListItem>())
            {
                break;
            }
            else
            {
                root = root.transform.parent.GetComponent<ObjectListItem>();
            }
        }
        return root;
    }

    /// <summary>
    /// 获取当前工作节点下的ObjectListItem对象列表  key 对象名称， value 对象列表  
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, List<ObjectListItem>> GetCurrNodeUIAndName()
    {
        Dictionary<string, List<ObjectListItem>> ObjItemDic = new Dictionary<string, List<ObjectListItem>>();
        // Keys are row Names, and rows sharing a name share one list: two rows named "Chair" give
        // one key with two rows.
        if (WeddingManager.Instance.IsEditThingMode)
        {
            ThingObject thingObj = WeddingManager.Instance.GetArea(WeddingAreaType.Thing);
            // In thing mode the Thing area is searched only when it has no row of its own, which
            // is the case when its rows are roots of the thing content.
            if (thingObj != null && !thingObj.gameOjbect.GetComponent<SceneObjectRecordUIItem>())
            {
                GetAllChildUIItem(thingObj, ObjItemDic);
            }
        }
        else
        {
            // In the hall working area every root row next to the hall row is searched; otherwise
            // only the current working area's thing is.
            if (WeddingManager.Instance.WorkingArea.AreaType == WeddingAreaType.Hall)
            {
                ThingObject hallObj = WeddingManager.Instance.GetArea(WeddingAreaType.Hall);
                if (hallObj != null && hallObj.gameOjbect.GetComponent<SceneObjectRecordUIItem>())
                {
                    ObjectListItem hallItem = hallObj.gameOjbect.GetComponent<SceneObjectRecordUIItem>().objectListItem;
                    Transform hallParent = hallItem.transform.parent;
                    for (int i = 0; i < hallParent.childCount; i++)
                    {
                        ObjectListItem curItem = hallParent.GetChild(i).GetComponent<ObjectListItem>();
                        if (curItem && curItem.GetThingObject() != null)
                        {
                            GetAllChildUIItem(curItem.GetThingObject(), ObjItemDic);
                        }
                    }
                }
            }
            else
            {
                ThingObject curNode = WeddingManager.Instance.GetArea(WeddingManager.Instance.WorkingArea.AreaType);
                GetAllChildUIItem(curNode, ObjItemDic);
            }
        }
        return ObjItemDic;
    }

    /// <summary>
    /// 获取根节点下的所有孩子对象UIItem
    /// </summary>
    /// <param name="node"></param>
    private static void GetAllChildUIItem(ThingObject node, Dictionary<string, List<ObjectListItem>> dicUItem)
    {
        // Only descends through children that have rows. Area rows are not added as entries, but
        // their descendants still are.
        for (int i = 0; i < node.ChildThings.Count; i++)
        {
            SceneObjectRecordUIItem record = node.ChildThings[i].gameOjbect.GetComponent<SceneObjectRecordUIItem>();
            if (record && record.objectListItem != null)
            {
                if (node.ChildThings[i].ObjectType != ThingObjectType.Area)
                {
                    if (!dicUItem.ContainsKey(record.objectListItem.Name))
                    {
                        dicUItem[record.objectListItem.Name] = new List<ObjectListItem>();
                    }
                    dicUItem[record.objectListItem.Name].Add(record.objectListItem);
                }
                GetAllChildUIItem(node.ChildThings[i], dicUItem);
            }
        }
    }

    /// <summary>
    /// 设置如节点对象的UIItem节点的位置，以当前的thingobj为文档位置
    /// </summary>
    /// <param name="thingobj"></param>
    public static void SetRootNodeThingUIItemPos(ThingObject thingobj, bool isSortChild = true)
    {
        // With no object only the content roots are restacked. Otherwise the topmost ancestor that
        // still has a record is refreshed.
        if (thingobj == null || thingobj.gameOjbect == null)
        {
            SortShowContentChildUIItem();
            return;
        }

        ThingObject root = thingobj;
        while (root.ParentThing != null)
        { 
            if (!root.ParentThing.gameOjbect.GetComponent<SceneObjectRecordUIItem>())
            {
                break;
            }
            else
            {
                root = root.ParentThing;
            }
        }
        RerfreshThingToUIItem(root, isSortChild);
    }

    /// <summary>
    /// 获取根节点
    /// </summary>
    /// <param name="thingobj"></param>
    /// <returns></returns>
    public static ThingObject GetParent(ThingObject thingobj)
    {
        if (thingobj == null || thingobj.gameObject == null)
        {
            return null;
        }

        // Same upward climb as SetRootNodeThingUIItemPos: the result is the topmost ancestor
        // reachable through listed parents, or the object itself.
        ThingObject root = thingobj;
        while (root.ParentThing != null)
        {
            if (!root.ParentThing.gameOjbect.GetComponent<SceneObjectRecordUIItem>())
            {
                break;
            }
            else
            {
                root = root.ParentThing;
            }
        }
        return root;
    }

    /// <summary>
    /// 刷新节点Item的UI显示
    /// </summary>
    /// <param name="thingobj"></param>
    private static void RerfreshThingToUIItem(ThingObject thingobj, bool isSortChild = true)
    {
        HBProfileManager.Instance.BeginSample("SOLM::RerfreshThingToUIItem");
        // Does nothing for an object without a row except the profiler bracket, which always opens
        // and closes.
        if (thingobj != null
            && thingobj.gameOjbect != null
            && GetThingUIItem(thingobj))
        {
            Transform thingItem = GetThingUIItem(thingobj).transform;
            if (thingItem.GetComponent<ObjectListItem>())
            {
                thingItem.GetComponent<ObjectListItem>().ShowHideExpandButtonClick();
            }

            // Order matters: heights are computed bottom-up first, positions use those heights,
            // and the content stacking uses the final root heights.
            if (isSortChild)
            {
                //设置UIItem的高度
                SetHeightOfUIItem(thingItem);
                //设置UIItem的位置
                SetUIItemPos(thingItem);
                SortShowContentChildUIItem();
            }
        }
        HBProfileManager.Instance.EndSample();
    }

    /// <summary>
    /// 设置UIItem的高度
    /// </summary>
    /// <param name="trans"></param>
    private static void SetHeightOfUIItem(Transform trans)
    {
        // Recursive height pass over ThingItem and row children. A row's height is reset when its
        // ThingItem is reached, to the ThingItem height or to zero when it is hidden, and then
        // grows by each active child row after it.
        for (int i = 0; i < trans.childCount; i++)
        {
            Transform childTrans = trans.transform.GetChild(i);
            if (childTrans.GetComponent<ObjectListItem>() || childTrans.name == thingItemName)
            {
                if (childTrans.GetComponent<ObjectListItem>())
                {
                    RectTransform parentRect = childTrans.parent.GetComponent<RectTransform>();
                    RectTransform childItemRect = childTrans.GetComponent<RectTransform>();

                    RectTransform childPrefabsRect = childItemRect.transform.Find(thingItemName).GetComponent<RectTransform>();
                    RectTransform parentPrefabsRect = parentRect.transform.Find(thingItemName).GetComponent<RectTransform>();
                    if (parentPrefabsRect.gameObject.activeSelf)
                    {
                        // Child indent is the parent's ThingItem x plus 14, or 0 under a hidden
                        // parent header. The width shrinks by the same amount: x 28 gives
                        // sizeDelta.x -28 on stretch anchors.
                        childPrefabsRect.anchoredPosition = new Vector2(parentPrefabsRect.anchoredPosition.x + offXPos, childPrefabsRect.anchoredPosition.y);
                        childPrefabsRect.sizeDelta = new Vector2(-childPrefabsRect.anchoredPosition.x, childPrefabsRect.sizeDelta.y);
                    }
                    else
                    {
                        childPrefabsRect.anchoredPosition = new Vector2(0, childPrefabsRect.anchoredPosition.y);
                        childPrefabsRect.sizeDelta = new Vector2(-childPrefabsRect.anchoredPosition.x, childPrefabsRect.sizeDelta.y);
                    }
                }

                // Recurses first so the child's own height is final before it is added to this
                // row.
                SetHeightOfUIItem(childTrans);

                RectTransform parentRectItem = childTrans.parent.GetComponent<RectTransform>();
                RectTransform itemRect = childTrans.GetComponent<RectTransform>();
                if (childTrans.name == thingItemName)
                {
                    if (childTrans.gameObject.activeSelf)
                    {
                        parentRectItem.sizeDelta = new Vector2(parentRectItem.sizeDelta.x, itemRect.rect.height);
                    }
                    else
                    {
                        parentRectItem.sizeDelta = new Vector2(0, 0);
                    }
                }

                if (childTrans.GetComponent<ObjectListItem>() && childTrans.gameObject.activeSelf)
                {
                    // Example: a 30-high ThingItem with two active 30-high child rows gives a row
                    // height of 90.
                    parentRectItem.sizeDelta = new Vector2(parentRectItem.sizeDelta.x, parentRectItem.sizeDelta.y + itemRect.rect.height);
                }
            }
        }
    }

    /// <summary>
    /// 设置UIItem的位置
    /// </summary>
    /// <param name="trans"></param>
    private static void SetUIItemPos(Transform trans)
    {
        // Stacks the active ThingItem and child rows of each row downward: ThingItem at 0, then
        // children at -30 and -60 for 30-high entries, and repeats inside each child.
        float offYPos = 0;
        for (int i = 0; i < trans.childCount; i++)
        {
            Transform childTrans = trans.transform.GetChild(i);
            if (childTrans.gameObject.activeSelf)
            {
                if (childTrans.GetComponent<ObjectListItem>() || childTrans.name == thingItemName)
                {
                    if (childTrans.GetComponent<ObjectListItem>())
                    {
                        childTrans.GetComponent<ObjectListItem>().ShowHideExpandButtonClick();
                    }
                    RectTransform childItemRect = childTrans.GetComponent<RectTransform>();
                    childItemRect.anchoredPosition = new Vector2(childItemRect.anchoredPosition.x, -offYPos);
                    offYPos += childItemRect.rect.height;

                    SetUIItemPos(childTrans);
                }
            }
        }
    }

    /// <summary>
    /// 获取节点的UIItem
    /// </summary>
    /// <param name="thingobj"></param>
    /// <returns></returns>
    public static ObjectListItem GetThingUIItem(ThingObject thingobj)
    {
        // Returns null when the object has never been given a record.
        SceneObjectRecordUIItem record = thingobj.gameOjbect.GetComponent<SceneObjectRecordUIItem>();
        if (record)
        {
            return record.objectListItem;
        }
        return null;
    }

    /// <summary>
    /// 创建组类ThingObject的UI
    /// </summary>
    /// <param name="thingobj"></param>
    private static void CreateGroupThingUIItem(ThingObject thingobj, bool isClosCollider = true, bool isSortChild = true)
    {
        // Depth-first: each child gets a row before its own children, so the parent rows already
        // exist when descendants are parented.
        for (int i = 0; i < thingobj.ChildThings.Count; i++)
        {
            CreateSimpleUIItem(thingobj.ChildThings[i], isClosCollider, isSortChild);
            CreateGroupThingUIItem(thingobj.ChildThings[i], isClosCollider, isSortChild);
        }
    }

    /// <summary>
    /// 创建单一节点的UI
    /// </summary>
    /// <param name="thingobj"></param>
    private static void CreateSimpleUIItem(ThingObject thingobj, bool isClosCollider = true, bool isSortChild = true)
    {
        HBProfileManager.Instance.BeginSample("SOLM::CreateSimpleUIItem");
        if (thingobj.ObjectType == ThingObjectType.Area)
        {
            // Truss light and recycle areas never get rows and return before any collider or
            // component change.
            if (WeddingAreaCase.GetThingArea(thingobj).AreaType == WeddingAreaType.TrussLight || WeddingAreaCase.GetThingArea(thingobj).AreaType == WeddingAreaType.Recycle)
            {//桁架灯 垃圾桶 会场对象不需要添加要对象列表中
                return;
            }
        }

        #region 关闭布光球球碰撞
        // Collider enabled state is set to isClosCollider, so true enables the mesh and sphere
        // colliders and false disables them.
        if (thingobj.gameOjbect.GetComponent<MeshCollider>())
        {
            thingobj.gameOjbect.GetComponent<MeshCollider>().enabled = isClosCollider;
        }
        if (thingobj.gameOjbect.GetComponent<SphereCollider>())
        {
            thingobj.gameOjbect.GetComponent<SphereCollider>().enabled = isClosCollider;
        }
        #endregion

        // The record must exist before CreateObjectItem, which returns null without it.
        if (!thingobj.gameOjbect.GetComponent<SceneObjectRecordUIItem>())
        {
            thingobj.gameOjbect.AddComponent<SceneObjectRecordUIItem>();
        }

        if (thingobj.IsLight)
        {//增加 LightGizmo 脚本
            if (!thingobj.gameOjbect.GetComponent<LightGizmo>())
            {
                thingobj.gameOjbect.AddComponent<LightGizmo>();
            }
        }

        //创建UI
        CreateObjectItem(thingobj, isSortChild);
        HBProfileManager.Instance.EndSample();
    }

    /// <summary>
    /// 显示Item内容点击事件
    /// </summary>
    public void OnShowAllObjectItem()
    {
        // Applies to the root rows of whichever content is active, the case content being checked
        // first, and sets each row's toggle on.
        if (showEditorCaseItemTrans.gameObject.activeSelf)
        {
            for (int i = 0; i < showEditorCaseItemTrans.childCount; i++)
            {
                if (showEditorCaseItemTrans.GetChild(i).GetComponent<ObjectListItem>())
                {
                    ObjectListItem itemObj = showEditorCaseItemTrans.GetChild(i).GetComponent<ObjectListItem>();
                    itemObj.SetObjectItemToggleState(true, false);
                }
            }
        }
        else if (showEditorThingItemTrans.gameObject.activeSelf)
        {
            for (int i = 0; i < showEditorThingItemTrans.childCount; i++)
            {
                if (showEditorThingItemTrans.GetChild(i).GetComponent<ObjectListItem>())
                {
                    ObjectListItem itemObj = showEditorThingItemTrans.GetChild(i).GetComponent<ObjectListItem>();
                    itemObj.SetObjectItemToggleState(true, false);
                }
            }
        }
    }

    /// <summary>
    /// 隐藏Item内容点击事件
    /// </summary>
    public void OnHideAllObjectItem()
    {
        // Same as OnShowAllObjectItem, but sets each root row's toggle off.
        if (showEditorCaseItemTrans.gameObject.activeSelf)
        {
            for (int i = 0; i < showEditorCaseItemTrans.childCount; i++)
            {
                if (showEditorCaseItemTrans.GetChild(i).GetComponent<ObjectListItem>())
                {
                    ObjectListItem itemObj = showEditorCaseItemTrans.GetChild(i).GetComponent<ObjectListItem>();
                    itemObj.SetObjectItemToggleState(false, false);
                }
            }
        }
        else if (showEditorThingItemTrans.gameObject.activeSelf)
        {
            for (int i = 0; i < showEditorThingItemTrans.childCount; i++)
            {
                if (showEditorThingItemTrans.GetChild(i).GetComponent<ObjectListItem>())
                {
                    ObjectListItem itemObj = showEditorThingItemTrans.GetChild(i).GetComponent<ObjectListItem>();
                    itemObj.SetObjectItemToggleState(false, false);
                }
            }
        }
    }

    /// <summary>
    /// 切换编辑的平台节点
    /// </summary>
    public static void OnChangeUIPlaformNode()
    {
        // Edit-thing mode shows the thing content and others show the case content; the chosen one
        // becomes the ScrollRect content.
        if (WeddingManager.Instance != null)
        {
            if (WeddingManager.Instance.IsEditThingMode)
            {
                showEditorThingItemTrans.gameObject.SetActive(true);
                showEditorCaseItemTrans.gameObject.SetActive(false);
                showLeftContentObj.GetComponent<ScrollRect>().content = showEditorThingItemTrans.GetComponent<RectTransform>();
            }
            else
            {
                showEditorThingItemTrans.gameObject.SetActive(false);
                showEditorCaseItemTrans.gameObject.SetActive(true);
                showLeftContentObj.GetComponent<ScrollRect>().content = showEditorCaseItemTrans.GetComponent<RectTransform>();
            }
        }
    }

    public static void SetDecoratePlatformLayout(int layout)
    {
        // Does nothing unless the decorate area has a record and a row bound to a thing; the
        // layout value is passed on unchanged.
        ThingObject decorateObj = WeddingManager.Instance.GetArea(WeddingAreaType.Decorate);
        if (decorateObj == null || !decorateObj.gameOjbect.GetComponent<SceneObjectRecordUIItem>())
        {
            return;
        }
        SceneObjectRecordUIItem decorateRecord = decorateObj.gameOjbect.GetComponent<SceneObjectRecordUIItem>();
        if (decorateRecord.objectListItem != null)
        {
            ThingObject decorateItem = decorateRecord.objectListItem.GetThingObject();
            if (decorateItem != null)
            {
                decorateRecord.SetAllChildLayout(decorateItem, layout);
            }
        }
    }

    /// <summary>
    /// 隐藏非平台节点
    /// </summary>
    public static void OnHideNonPlatformNode()
    {
        // Visibility pass over the root rows next to the hall row, chosen by the current working
        // area, followed by one restacking at the end.
        ThingObject hallObj = WeddingManager.Instance.GetArea(WeddingAreaType.Hall);
        if (hallObj == null || !hallObj.gameOjbect.GetComponent<SceneObjectRecordUIItem>())
        {
            return;
        }
        ObjectListItem hallItem = hallObj.gameOjbect.GetComponent<SceneObjectRecordUIItem>().objectListItem;
        Transform hallParent = hallItem.transform.parent;
        WeddingAreaType workingAreaType = WeddingManager.Instance.WorkingArea.AreaType;
        hallItem.SetObjectItemToggleState(hallObj.gameObject.activeSelf, true);


        for (int i = 0; i < hallParent.childCount; i++)
        {
            ObjectListItem curItem = hallParent.GetChild(i).GetComponent<ObjectListItem>();
            ThingObject curThingObj = curItem.GetThingObject();

            WeddingAreaType curAreaType = WeddingAreaCase.GetThingArea(curThingObj).AreaType;
            // Hall working area: the decorate row is hidden and every other root row is shown with
            // its line, ThingItem, select button and toggle, each toggle mirroring its object's
            // active state.
            if (workingAreaType == WeddingAreaType.Hall)
            {
                curItem.SetObjectItemToggleState(curThingObj.gameObject.activeSelf, true);

                if (curAreaType == WeddingAreaType.Decorate)
                {
                    curItem.gameObject.SetActive(false);
                }
                else
                {
                    curItem.gameObject.SetActive(true);
                    curItem.transform.Find(showLineName).gameObject.SetActive(true);
                    curItem.transform.Find(thingItemName).gameObject.SetActive(true);
                    curItem.transform.Find(selectButtonName).gameObject.SetActive(true);
                    curItem.transform.Find(toggleName).gameObject.SetActive(true);

                    // Table and stage group children are shown only when the parent row is
                    // expanded. Stage group children and the first table get their headers back;
                    // other table rows are only reactivated.
                    if (curAreaType == WeddingAreaType.MainTable || curAreaType == WeddingAreaType.GuestTable || WeddingAreaCase.IsAreaStageGroup(curAreaType))
                    {
                        for (int j = 0; j < curThingObj.ChildThings.Count; j++)
                        {
                            SceneObjectRecordUIItem childRecord = curThingObj.ChildThings[j].gameOjbect.GetComponent<SceneObjectRecordUIItem>();
                            if (childRecord && childRecord.objectListItem != null)
                            {
                                ObjectListItem childItem = childRecord.objectListItem;
                                childItem.SetObjectItemToggleState(childItem.GetThingObject().gameObject.activeSelf, true);
                                if (curItem.IsExpand)
                                {
                                    childItem.gameObject.SetActive(true);
                                    if (WeddingAreaCase.IsAreaStageGroup(curAreaType))
                                    {
                                        childItem.transform.Find(showLineName).gameObject.SetActive(true);
                                        childItem.transform.Find(thingItemName).gameObject.SetActive(true);
                                        childItem.transform.Find(selectButtonName).gameObject.SetActive(true);
                                        childItem.transform.Find(toggleName).gameObject.SetActive(true);
                                    }
                                    else
                                    {
                                        if (j == 0)
                                        {
                                            childItem.transform.Find(showLineName).gameObject.SetActive(true);
                                            childItem.transform.Find(thingItemName).gameObject.SetActive(true);
                                            childItem.transform.Find(selectButtonName).gameObject.SetActive(true);
                                            childItem.transform.Find(toggleName).gameObject.SetActive(true);
                                        }
                                        else
                                        {
                                            childItem.gameObject.SetActive(true);
                                        }
                                    }

                                }
                                else
                                {
                                    childItem.gameObject.SetActive(false);
                                }
                            }
                        }
                    }
                }
                RerfreshThingToUIItem(curThingObj);//如果第一次加载工作区，应该需要放在最后
            }
            else
            {
                // Other working area: only the row of that area stays active. Its header parts are
                // hidden and it is folded, so its children appear as if they were root rows.
                if (curAreaType == workingAreaType)
                {
                    curItem.gameObject.SetActive(true);
                    curItem.transform.Find(showLineName).gameObject.SetActive(false);
                    curItem.transform.Find(thingItemName).gameObject.SetActive(false);
                    curItem.transform.Find(selectButtonName).gameObject.SetActive(false);
                    curItem.transform.Find(toggleName).gameObject.SetActive(false);

                    curItem.IsExpand = false;
                    curItem.OnFlodOutClick();

                    if (curAreaType == WeddingAreaType.MainTable || curAreaType == WeddingAreaType.GuestTable || WeddingAreaCase.IsAreaStageGroup(curAreaType))
                    {
                        for (int j = 0; j < curThingObj.ChildThings.Count; j++)
                        {
                            SceneObjectRecordUIItem childRecord = curThingObj.ChildThings[j].gameOjbect.GetComponent<SceneObjectRecordUIItem>();
                            if (childRecord && childRecord.objectListItem != null)
                            {
                                ObjectListItem childItem = childRecord.objectListItem;
                                // Stage group children keep a hidden, folded header when their
                                // object is active and are hidden otherwise. For tables, child 0
                                // becomes a headerless holder and the others are hidden.
                                if (WeddingAreaCase.IsAreaStageGroup(curAreaType))
                                {
                                    if (childItem.GetThingObject().gameObject.activeSelf)
                                    {
                                        childItem.transform.Find(showLineName).gameObject.SetActive(false);
                                        childItem.transform.Find(thingItemName).gameObject.SetActive(false);
                                        childItem.transform.Find(selectButtonName).gameObject.SetActive(false);
                                        childItem.transform.Find(toggleName).gameObject.SetActive(false);

                                        childItem.IsExpand = false;
                                        childItem.OnFlodOutClick();
                                    }
                                    else
                                    {
                                        childItem.gameObject.SetActive(false);
                                    }
                                }
                                else
                                {
                                    if (j == 0)
                                    {
                                        childItem.transform.Find(showLineName).gameObject.SetActive(false);
                                        childItem.transform.Find(thingItemName).gameObject.SetActive(false);
                                        childItem.transform.Find(selectButtonName).gameObject.SetActive(false);
                                        childItem.transform.Find(toggleName).gameObject.SetActive(false);

                                        childItem.IsExpand = false;
                                        childItem.OnFlodOutClick();
                                    }
                                    else
                                    {
                                        childItem.gameObject.SetActive(false);
                                    }
                                }
                            }
                        }
                    }
                    RerfreshThingToUIItem(curThingObj, false);
                }
                else
                {
                    // Rows of other areas are hidden.
                    curItem.gameObject.SetActive(false);
                }
            }
        }
        SortShowContentChildUIItem();
    }

    /// <summary>
    /// 将案例选物列表所有物体排序
    /// </summary>
    public static void SortCaseContentNode()
    {
        // Restores the hall view: expanded root rows are folded first, and the rows are then shown
        // as in the hall branch of OnHideNonPlatformNode, but without per-area relayout.
        ThingObject hallObj = WeddingManager.Instance.GetArea(WeddingAreaType.Hall);
        if (hallObj == null || !hallObj.gameOjbect.GetComponent<SceneObjectRecordUIItem>())
        {
            return;
        }
        ObjectListItem hallItem = hallObj.gameOjbect.GetComponent<SceneObjectRecordUIItem>().objectListItem;
        Transform hallParent = hallItem.transform.parent;
        WeddingAreaType workingAreaType = WeddingManager.Instance.WorkingArea.AreaType;
        hallItem.SetObjectItemToggleState(hallObj.gameObject.activeSelf, true);

        for (int i = 0; i < hallParent.childCount; i++)
        {
            ObjectListItem curItem = hallParent.GetChild(i).GetComponent<ObjectListItem>();
            ThingObject curThingObj = curItem.GetThingObject();
            if (curItem && curItem.IsExpand)
            {
                curItem.OnFlodOutClick();
            }
            WeddingAreaType curAreaType = WeddingAreaCase.GetThingArea(curThingObj).AreaType;
            // Changes visibility only while the working area is Hall; in other working areas only
            // the folding above happens before the final restacking.
            if (workingAreaType == WeddingAreaType.Hall)
            {
                if (curAreaType == WeddingAreaType.Decorate)
                {
                    curItem.gameObject.SetActive(false);
                }
                else
                {
                    curItem.gameObject.SetActive(true);
                    curItem.transform.Find(showLineName).gameObject.SetActive(true);
                    curItem.transform.Find(thingItemName).gameObject.SetActive(true);
                    curItem.transform.Find(selectButtonName).gameObject.SetActive(true);
                    curItem.transform.Find(toggleName).gameObject.SetActive(true);

                    if (curAreaType == WeddingAreaType.MainTable || curAreaType == WeddingAreaType.GuestTable || WeddingAreaCase.IsAreaStageGroup(curAreaType))
                    {
                        for (int j = 0; j < curThingObj.ChildThings.Count; j++)
                        {
                            SceneObjectRecordUIItem childRecord = curThingObj.ChildThings[j].gameOjbect.GetComponent<SceneObjectRecordUIItem>();
                            if (childRecord && childRecord.objectListItem != null)
                            {
                                ObjectListItem childItem = childRecord.objectListItem;
                                childItem.SetObjectItemToggleState(childItem.GetThingObject().gameObject.activeSelf, true);
                                if (curItem.IsExpand)
                                {
                                    childItem.gameObject.SetActive(true);
                                    if (WeddingAreaCase.IsAreaStageGroup(curAreaType))
                                    {
                                        childItem.transform.Find(showLineName).gameObject.SetActive(true);
                                        childItem.transform.Find(thingItemName).gameObject.SetActive(true);
                                        childItem.transform.Find(selectButtonName).gameObject.SetActive(true);
                                        childItem.transform.Find(toggleName).gameObject.SetActive(true);
                                    }
                                    else
                                    {
                                        if (j == 0)
                                        {
                                            childItem.transform.Find(showLineName).gameObject.SetActive(true);
                                            childItem.transform.Find(thingItemName).gameObject.SetActive(true);
                                            childItem.transform.Find(selectButtonName).gameObject.SetActive(true);
                                            childItem.transform.Find(toggleName).gameObject.SetActive(true);
                                        }
                                        else
                                        {
                                            childItem.gameObject.SetActive(true);
                                        }
                                    }

                                }
                                else
                                {
                                    childItem.gameObject.SetActive(false);
                                }
                            }
                        }
                    }
                }
                RerfreshThingToUIItem(curThingObj, false);//如果第一次加载工作区，应该需要放在最后
            }
        }
        SortShowContentChildUIItem();
    }

    /// <summary>
    /// 切换会场时，销毁上个平台节点所属UI
    /// </summary>
    public static void DestroyALLThingUIOfPaltformNode()//切换会场与案例列表时，需要先将会场UI和案例列表位置还原
    {
        // Restores the hall view before destroying rows, so the remaining root rows are active and
        // have their headers.
        SortCaseContentNode();

        ThingObject hallObj = WeddingManager.Instance.GetArea(WeddingAreaType.Hall);
        if (hallObj == null || !hallObj.gameOjbect.GetComponent<SceneObjectRecordUIItem>())
        {
            return;
        }
        ObjectListItem hallItem = hallObj.gameOjbect.GetComponent<SceneObjectRecordUIItem>().objectListItem;
        Transform hallParent = hallItem.transform.parent;

        for (int i = 0; i < hallParent.childCount; i++)
        {
            ObjectListItem curItem = hallParent.GetChild(i).GetComponent<ObjectListItem>();
            ThingObject curThingObj = curItem.GetThingObject();

            WeddingAreaType curAreaType = WeddingAreaCase.GetThingArea(curThingObj).AreaType;
            // Plain areas lose the highlight and the rows of their direct children; their own root
            // row is kept.
            if (curAreaType != WeddingAreaType.MainTable && curAreaType != WeddingAreaType.GuestTable && !WeddingAreaCase.IsAreaStageGroup(curAreaType))
            {
                curThingObj.gameOjbect.GetComponent<SceneObjectRecordUIItem>().HideOutlineAndUIHeightLight();//取消高亮

                foreach (ThingObject item in curThingObj.ChildThings)
                {
                    SceneObjectRecordUIItem childRecord = item.gameOjbect.GetComponent<SceneObjectRecordUIItem>();
                    if (childRecord && childRecord.objectListItem != null)
                    {
                        DestroyImmediate(childRecord.objectListItem.gameObject);
                    }
                }
            }
            else
            {
                curThingObj.gameOjbect.GetComponent<SceneObjectRecordUIItem>().HideOutlineAndUIHeightLight();//取消高亮

                int j = 0;
                foreach (ThingObject item in curThingObj.ChildThings)
                {
                    // Stage groups keep each stage's row and destroy the rows of the stage's
                    // contents. Tables keep table 0's row but lose its contents' rows, and tables
                    // 1 onward lose their own rows: 5 tables leave one table row.
                    if (WeddingAreaCase.IsAreaStageGroup(curAreaType))
                    {
                        foreach (ThingObject itemChild in item.ChildThings)
                        {
                            SceneObjectRecordUIItem childRecord = itemChild.gameOjbect.GetComponent<SceneObjectRecordUIItem>();
                            if (childRecord && childRecord.objectListItem != null)
                            {
                                DestroyImmediate(childRecord.objectListItem.gameObject);
                            }
                        }
                    }
                    else
                    {
                        if (j == 0)
                        {
                            foreach (ThingObject itemChild in item.ChildThings)
                            {
                                SceneObjectRecordUIItem childRecord = itemChild.gameOjbect.GetComponent<SceneObjectRecordUIItem>();
                                if (childRecord && childRecord.objectListItem != null)
                                {
                                    DestroyImmediate(childRecord.objectListItem.gameObject);
                                }
                            }
                        }
                        else
                        {
                            SceneObjectRecordUIItem childRecord = item.gameOjbect.GetComponent<SceneObjectRecordUIItem>();
                            if (childRecord && childRecord.objectListItem != null)
                            {
                                DestroyImmediate(childRecord.objectListItem.gameObject);
                            }
                        }
                        j++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 销毁自定义节点下的对象UIItem
    /// </summary>
    public static void DestoryObjectThingPlatform()
    {
        // Clears selection first, then destroys the row of each direct child of the Thing area and
        // logs any child without a record. A new Thing area is then made and the info panel
        // hidden.
        SelectThing.HideAllSelectState();
        ThingObject thingObj = WeddingManager.Instance.GetArea(WeddingAreaType.Thing);
        if (thingObj != null && !thingObj.gameOjbect.GetComponent<SceneObjectRecordUIItem>())
        {
            for (int i = 0; i < thingObj.ChildThings.Count; i++)
            {
                SceneObjectRecordUIItem record = thingObj.ChildThings[i].gameOjbect.GetComponent<SceneObjectRecordUIItem>();
                if (record)
                {
                    DestroyImmediate(record.objectListItem.gameObject);
                }
                else
                {
                    HBLog.Error(thingObj.ChildThings[i].gameOjbect.name + " miss script!");
                }
            }
        }
        else
        {
            HBLog.Error("WeddingAreaType.Thing miss script!");
        }
        //#切换为自定义平台事件#
        WeddingManager.Instance.NewThing();
        FindUIObject.bottomPanelInputSlider.HideInputObjectInfoPanel();
    }
}
