/*
 * A second-level menu entry that loads its own category on click and records it as the selected
 * submenu, while its parent first-level OneMenuItem is kept highlighted as the current selection.
 * Hover only recolours the child Text.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 二级菜单选项
/// </summary>
public class SecondMenuItem : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {
    public ThingCategoryItem thingCategoryItem;
    /// <summary>
    /// The parent entry must be set before a click; its category ID becomes oneMenuId, and it takes
    /// the selection highlight.
    /// </summary>
    public OneMenuItem oneMenuItem;
    public Color heightColor = new Color(254 / 255.0f, 62 / 255.0f, 98 / 255.0f);             //高亮状态文本颜色
    private Color normalColor;                      //默认状态文本颜色

    private void Awake() {
        // The first child Text's starting colour, restored on pointer exit.
        normalColor = GetComponentInChildren<Text>().color;
    }

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    public void OnPointerClick(PointerEventData eventData) {

        // Hides the menu and loads the defaultPagNum page into the main image manager, whatever
        // classifyType is.
        LeftPanelFuctionManage.secondMenu.SetActive(false);
        //加载分类数据
        LeftPanelFuctionManage.showImageManage.LoadThingDataAndShowImageItem(thingCategoryItem.Id, LeftPanelFuctionManage.defaultPagNum);   //加载分类数据
        //记录下当前ID
        LeftPanelFuctionManage.secondMenuId = thingCategoryItem.Id;

        //当前正确选择，保存当前和上一次资料源（可以用于资料TAB切换）
        LeftPanelFuctionManage.currSelectItem = oneMenuItem;
        // With both IDs set, PagingItem pages this subcategory, because a secondMenuId other than
        // -1 takes precedence.
        LeftPanelFuctionManage.oneMenuId = oneMenuItem.thingCategoryItem.Id;

        //关闭上一个有效的选项
        if (LeftPanelFuctionManage.preSelectItem != null) {
            // The previous highlight is cleared before the parent is lit, so if the previous entry
            // is the parent itself it ends up highlighted.
            LeftPanelFuctionManage.preSelectItem.HideHightLight();
        }
        if (LeftPanelFuctionManage.currSelectItem != null) {
            //保留当前选中资料源
            LeftPanelFuctionManage.currSelectItem.ShowHightLight();
            LeftPanelFuctionManage.preSelectItem = LeftPanelFuctionManage.currSelectItem;
        }
    }

    public void OnPointerEnter(PointerEventData eventData) {
        GetComponentInChildren<Text>().color = heightColor;
    }

    public void OnPointerExit(PointerEventData eventData) {
        GetComponentInChildren<Text>().color = normalColor;
    }
}
