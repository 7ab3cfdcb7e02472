/*
 * One numbered page button backed by a Toggle in a shared ToggleGroup. InitData links it to its
 * PagingManage, writes the page number as the label text, and switches it on if that number equals
 * the manager's currSelectIndex. The label text is the only store of the page number and is read
 * back with int.Parse. When the toggle switches on after setup, OnChangePagingIndexToggle updates
 * currSelectIndex, asks the manager to renumber the visible buttons, and then loads that page for
 * the screen named by the manager's pagingType, reading category IDs and search strings from
 * static managers. The pointer handlers only change the colour and background.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 分页项
/// </summary>
public class PagingItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler {
    private Toggle pagingToggle;    //分页开关
    private Text showText;          //分页文本
    private Image backImge;         //显示底板
    /// <summary>
    /// False while InitData sets isOn, so an old listener firing during setup only recolours and
    /// never loads a page.
    /// </summary>
    private bool isListen;          //是否监听事件
    private Color heightColor = new Color(254 / 255.0f, 62 / 255.0f, 98 / 255.0f, 1.0f);
    private Color normalColor = Color.white;
    private PagingManage currPagingManage;

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// 初始化加载资料
    /// </summary>
    /// <param name="pagingIndex">分页索引</param>
    /// <param name="toggleGroup">开关组</param>
    public void InitData(int pagingIndex, ToggleGroup toggleGroup, PagingManage pagingManage) {
        // Kept false until the listener is attached at the end, so setting isOn below cannot
        // trigger a page load.
        isListen = false;
        currPagingManage = pagingManage;
        pagingToggle = transform.GetComponent<Toggle>();
        pagingToggle.group = toggleGroup;
        backImge = transform.Find("Background").GetComponent<Image>();
        backImge.gameObject.SetActive(false);
        showText = transform.Find("Label").GetComponent<Text>();
        // The label holds the page number; GetPagingInex parses it back, so it must stay a plain
        // integer.
        showText.text = pagingIndex + "";
        pagingToggle.isOn = false;
        if (currPagingManage != null) {
            if (pagingIndex == currPagingManage.currSelectIndex) {
                pagingToggle.isOn = true;
                showText.color = heightColor;
                backImge.gameObject.SetActive(true);
                currPagingManage.currSelectIndex = pagingIndex;

            }
        }
        else {
            // Without a manager the button still recolours but never loads data, because
            // OnChangePagingIndexToggle checks currPagingManage.
            HBLog.Error("PagingManage object is null.");
        }
        // Clearing runtime listeners first keeps repeated InitData calls from stacking handlers,
        // so one change triggers one load.
        pagingToggle.onValueChanged.RemoveAllListeners();
        pagingToggle.onValueChanged.AddListener(OnChangePagingIndexToggle);
        isListen = true;
    }

    /// <summary>
    /// 设置关联分页索引
    /// </summary>
    /// <param name="pagingIndex"></param>
    public void SetPagingIndex(int pagingIndex) {
        showText.text = pagingIndex + "";
    }

    /// <summary>
    /// 获取分页索引
    /// </summary>
    /// <returns></returns>
    public int GetPagingInex() {
        // int.Parse throws a FormatException if the label is not numeric.
        int pagingIndex = int.Parse(showText.text);
        return pagingIndex;
    }

    /// <summary>
    /// 设置切换池
    /// </summary>
    /// <param name="value"></param>
    public void SetToggleState(bool value) {
        // Setting isOn raises onValueChanged, so SetToggleState(true) from PagingManage takes the
        // full page-load path. The ToggleGroup then turns the previous button off, which calls the
        // handler with false.
        pagingToggle.isOn = value;
    }
    /// <summary>
    /// 获取分切换池状态
    /// </summary>
    /// <returns></returns>
    public bool GetToggleState() {
        return pagingToggle.isOn;
    }
    private void OnDestroy() {
        // PagingManage destroys these buttons with DestroyImmediate in ClearChildObj, which runs
        // this removal.
        pagingToggle.onValueChanged.RemoveListener(OnChangePagingIndexToggle);
    }
    /// <summary>
    /// 切换开关
    /// </summary>
    /// <param name="value"></param>
    public void OnChangePagingIndexToggle(bool value) {
        // The colours follow the value on every call, including off events from the ToggleGroup
        // and changes during setup.
        if (value) {
            showText.color = heightColor;
            backImge.gameObject.SetActive(true);
        }
        else {
            showText.color = normalColor;
            backImge.gameObject.SetActive(false);
        }
        // Data loads only when a button switches on after setup; the off event from the previously
        // selected button only recolours.
        if (isListen && currPagingManage != null && value) {
            // Re-selecting the current page does nothing. For example, after UpdateShowPaging
            // moves label 4 to another button and switches it on, currSelectIndex is already 4, so
            // there is no second load.
            if (currPagingManage.currSelectIndex != int.Parse(showText.text)) {
                currPagingManage.currSelectIndex = int.Parse(showText.text);
                // gameObject.name is the 0-based position set in LoadPagingItem and is passed as
                // posIndex, so the name must stay numeric.
                currPagingManage.UpdateShowPaging(int.Parse(gameObject.name), currPagingManage.currSelectIndex);
                //第一功能（加载对应页面页数数据）
                if (currPagingManage.pagingType == PagingType.Thing) {
                    //加载对应分类数据
                    if (LeftPanelFuctionManage.classifyType != ClassifyType.COLLECTSOURCE) {
                        // A set second-level ID takes precedence over the first-level one; when
                        // both are -1 the pages belong to a search result.
                        if (LeftPanelFuctionManage.oneMenuId != -1) {
                            if (LeftPanelFuctionManage.secondMenuId != -1) {
                                LeftPanelFuctionManage.showImageManage.LoadThingDataAndShowImageItem(LeftPanelFuctionManage.secondMenuId, currPagingManage.currSelectIndex);
                            }
                            else {
                                LeftPanelFuctionManage.showImageManage.LoadThingDataAndShowImageItem(LeftPanelFuctionManage.oneMenuId, currPagingManage.currSelectIndex);
                            }
                        }
                        else if (LeftPanelFuctionManage.oneMenuId == -1 && LeftPanelFuctionManage.secondMenuId == -1)     //搜索结果翻页
                        {
                            // Search paging passes category 0 together with the current search
                            // field text.
                            LeftPanelFuctionManage.showImageManage.LoadThingDataAndShowImageItem(0, currPagingManage.currSelectIndex, LeftPanelFuctionManage.searchInputField.text);
                        }
                    }
                    else {
                        // Collection mode always pages category 0 of the collection image manager.
                        LeftPanelFuctionManage.collectShowImageManage.LoadThingDataAndShowImageItem(0, currPagingManage.currSelectIndex);
                    }
                }
                else if (currPagingManage.pagingType == PagingType.BrushThing) {     //工具面板笔刷
                    // Each remaining branch passes the new page number to the screen that owns
                    // this paging type, along with that screen's current classify ID or search
                    // string.
                    FindUIObject.leftPanelFuction.toolPanelManage.brushPanelManage.LoadThingDataAndShowImageItem(currPagingManage.currSelectIndex);
                }
                else if (currPagingManage.pagingType == PagingType.Case) {   //案例
                    // The coroutine runs on this button, so Unity stops it if this button's
                    // GameObject is destroyed or deactivated before loading finishes.
                    StartCoroutine(CaseFuctionManage.caseItemManage.LoadCaseListData(CaseFuctionManage.caseClassfiyId, currPagingManage.currSelectIndex, CaseFuctionManage.searchStr));

                }
                else if (currPagingManage.pagingType == PagingType.Hall) { //户型
                    StartCoroutine(FindUIObject.showHallManage.OnLoadHallList(currPagingManage.currSelectIndex, ShowHallManage.searchStr));
                }
                else if (currPagingManage.pagingType == PagingType.Texture) {    //贴图
                    DrawClassifManage.texturePanleManage.LoadTextureData(DrawClassifManage.texturePanleManage.GetClassifyId(), currPagingManage.currSelectIndex);
                }
                else if (currPagingManage.pagingType == PagingType.Material) {   //材质
                    DrawClassifManage.materialPanleManage.LoadMaterialData(DrawClassifManage.materialPanleManage.GetClassifyId(), currPagingManage.currSelectIndex);
                }
                else if (currPagingManage.pagingType == PagingType.HallThing) {  //大厅物体
                    DrawClassifManage.divThingPlane.LoadData(DrawClassifManage.divThingPlane.GetClassifyId(), currPagingManage.currSelectIndex);

                }
                else if (currPagingManage.pagingType == PagingType.HallDoor) {   //门
                    FindUIObject.recplaceThingManage.LoadReplaceData(0, currPagingManage.currSelectIndex, DivideAreaType.Door);

                }
                else if (currPagingManage.pagingType == PagingType.HallPillar) {   //柱子
                    StartCoroutine(FindUIObject.recplaceThingManage.RequestMaterialTexture(FindUIObject.recplaceThingManage.GetClassifyId(), currPagingManage.currSelectIndex, FindUIObject.recplaceThingManage.type, FindUIObject.recplaceThingManage.divideAreaType));
                }
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData) {
        // Hover highlights the button whatever its toggle state.
        showText.color = heightColor;
        backImge.gameObject.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData) {
        // Leaving restores the normal look only if this button is not the selected page.
        if (!pagingToggle.isOn) {
            showText.color = normalColor;
            backImge.gameObject.SetActive(false);
        }
    }

    public void OnPointerClick(PointerEventData eventData) {
        // Highlights at once on click; the toggle's own change event follows through the
        // ToggleGroup.
        showText.color = heightColor;
        backImge.gameObject.SetActive(true);
    }
}
