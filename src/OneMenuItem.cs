/*
 * A first-level menu entry that reacts to pointer events. Entering starts a short hover timer.
 * When the timer runs out in Update, it opens the shared second-level menu for this entry's
 * category, or hides it, depending on where the pointer is and whether the category has children.
 * Clicking loads the category at the default page number into the main or the collection image
 * view, chosen by LeftPanelFuctionManage.classifyType, and records this entry and its ID as the
 * selection. Highlight means swapping the Selectable's ColorBlock and toggling a "SelectImage"
 * child; the static preSelectItem decides which entry keeps its highlight after the pointer
 * leaves.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 一级菜单选项（包含鼠标响应处理）
/// </summary>

public class OneMenuItem : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {
    [HideInInspector]
    public ThingCategoryItem thingCategoryItem;
    /// <summary>
    /// Seconds of hover before the second-menu decision runs; startTime counts up toward it by
    /// Time.deltaTime, so 0.3 at 60 frames per second takes about 18 frames.
    /// </summary>
    public float duration = 0.3f;                   //计时持续时间
    /// <summary>
    /// Captured in Awake before ShowHightLight overwrites the Selectable's colours, so
    /// HideHightLight can restore it.
    /// </summary>
    private Color normalColor;                      //一级菜单文本默认颜色
    private Selectable selectable;                  //一级菜单选项对象 
    /// <summary>
    /// Set only by OnPointerEnter outside collection mode, and cleared by a click or when the timer
    /// expires.
    /// </summary>
    private bool isTiming;                          //是否计时
    /// <summary>
    /// Despite the name, this holds elapsed seconds since the pointer entered; it is reset to 0 on
    /// each enter.
    /// </summary>
    private float startTime;                        //计时开始时间
    private Text showText;                          //展示文本   
    private GameObject showObj;                     //展示对象物体
                                                    /// <summary>
                                                    /// 初始化资料
                                                    /// </summary>
    private void Awake() {
        // Awake needs a Selectable on this object and children named "Text" and "SelectImage"; if
        // any is missing, the lookups throw.
        selectable = transform.GetComponent<Selectable>();
        normalColor = selectable.colors.normalColor;
        showText = transform.Find("Text").GetComponent<Text>();
        showObj = transform.Find("SelectImage").gameObject;
    }

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        //是否计时
        if (isTiming) {
            //根据持续持续：计时轻重启还是重新计时
            if (startTime < duration) { //重复计时
                startTime += Time.deltaTime;
            }
            else {
                // The timer is one-shot: it is cleared before the decision, so the menu logic runs
                // once per pointer enter.
                isTiming = false;

                //判断鼠标点击范围是否有菜单栏或者是二级菜单栏
                if (RectTransformUtility.RectangleContainsScreenPoint(LeftPanelFuctionManage.firstMenuManage.GetComponent<RectTransform>(), Input.mousePosition)) {
                    // Reached while the pointer is still over the first-level panel; the shared
                    // second menu is refilled with this category's children, or hidden when it has
                    // none.
                    if (thingCategoryItem.Childs.Count > 0) {   //如果有二级节点
                        LeftPanelFuctionManage.secondMenu.SetActive(true);
                        LeftPanelFuctionManage.secondMenu.GetComponent<SecondMenuMange>().ShowSecondMenuData(thingCategoryItem, this);
                    }
                    else {
                        LeftPanelFuctionManage.secondMenu.SetActive(false);
                    }


                }
                else {  //都没有
                    // The pointer has left the first-level panel; the second menu stays open only
                    // if the pointer has moved onto it, so the user can reach its entries.
                    if (!RectTransformUtility.RectangleContainsScreenPoint(LeftPanelFuctionManage.secondMenu.GetComponent<RectTransform>(), Input.mousePosition)) {    //而且屏幕上没有菜单
                        LeftPanelFuctionManage.secondMenu.SetActive(false);
                    }
                }

            }
        }

    }

    /// <summary>
    /// 点击选择菜单
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData) {
        // In collection mode, the collection second menu and collection image manager are used
        // instead; both branches load the defaultPagNum page of this category.
        if (LeftPanelFuctionManage.classifyType != ClassifyType.COLLECTSOURCE) {
            LeftPanelFuctionManage.secondMenu.SetActive(false); //先不要二级菜单
            LeftPanelFuctionManage.showImageManage.LoadThingDataAndShowImageItem(thingCategoryItem.Id, LeftPanelFuctionManage.defaultPagNum);   //加载分类数据
        }
        else {

            LeftPanelFuctionManage.collectSecondMenu.SetActive(false);
            LeftPanelFuctionManage.collectShowImageManage.LoadThingDataAndShowImageItem(thingCategoryItem.Id, LeftPanelFuctionManage.defaultPagNum);   //加载分类数据
        }
        //上一个选择的菜单隐藏
        if (LeftPanelFuctionManage.preSelectItem != null) {
            // The previous highlight is cleared before this entry claims the selection; if the
            // previous entry is this one, the ShowHightLight call at the end turns it back on.
            LeftPanelFuctionManage.preSelectItem.HideHightLight();
        }
        // Stops any pending hover timer so Update does not reopen the second menu that this click
        // just hid.
        isTiming = false;
        LeftPanelFuctionManage.currSelectItem = this;
        LeftPanelFuctionManage.preSelectItem = this;
        //记录下当前的菜单项的ID
        LeftPanelFuctionManage.oneMenuId = thingCategoryItem.Id;
        // -1 means no second-level choice; PagingItem reads oneMenuId and secondMenuId to decide
        // which category a page change reloads.
        LeftPanelFuctionManage.secondMenuId = -1;
        ShowHightLight();
    }

    /// <summary>
    /// 鼠标进入，显示蓝色底板，如果有二级菜单，启动计时操作（展示二级菜单）
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerEnter(PointerEventData eventData) {
        // In collection mode no timer starts, so hovering never opens the second menu; the
        // highlight still shows.
        if (LeftPanelFuctionManage.classifyType != ClassifyType.COLLECTSOURCE) {
            startTime = 0;
            isTiming = true;
        }
        ShowHightLight();
    }

    /// <summary>
    /// 设置文本
    /// </summary>
    /// <param name="text">文本内容</param>
    public void SetText(string text) {
        // showText is assigned in Awake, so text set before Awake has run is dropped.
        if (showText != null) {
            showText.text = text;
        }
    }

    /// <summary>
    /// 显示蓝色高亮底板
    /// </summary>
    public void ShowHightLight() {
        // A new ColorBlock starts zeroed, so every field is set; normalColor takes the highlighted
        // colour so the entry stays lit without hover.
        ColorBlock mColorBlock = new ColorBlock();
        mColorBlock.normalColor = selectable.colors.highlightedColor;
        mColorBlock.highlightedColor = selectable.colors.highlightedColor;
        mColorBlock.pressedColor = selectable.colors.pressedColor;
        mColorBlock.disabledColor = selectable.colors.disabledColor;
        mColorBlock.colorMultiplier = 1.0f;
        mColorBlock.fadeDuration = 0.1f;
        selectable.colors = mColorBlock;
        showObj.SetActive(true);
    }

    /// <summary>
    /// 隐藏蓝色高亮底板
    /// </summary>
    public void HideHightLight() {
        // normalColor goes back to the value captured in Awake; the other fields are copied from
        // the current block.
        ColorBlock mColorBlock = new ColorBlock();
        mColorBlock.normalColor = normalColor;
        mColorBlock.highlightedColor = selectable.colors.highlightedColor;
        mColorBlock.pressedColor = selectable.colors.pressedColor;
        mColorBlock.disabledColor = selectable.colors.disabledColor;
        mColorBlock.colorMultiplier = 1.0f;
        mColorBlock.fadeDuration = 0.1f;
        selectable.colors = mColorBlock;
        showObj.SetActive(false);
    }

    /// <summary>
    /// Only the selected entry keeps its highlight when the pointer leaves. The hover timer is not
    /// stopped here; the pointer-position checks in Update deal with a pointer that has left.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData) {
        if (LeftPanelFuctionManage.preSelectItem != this)
            HideHightLight();
    }
}
