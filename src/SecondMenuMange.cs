/*
 * Fills a scrollable second-level menu with one item per child category of a chosen first-level
 * category, then sizes the grid to fit and places the panel beside the first-level entry. Awake
 * caches the GridLayoutGroup padding, spacing and cell height so the content height can be
 * computed directly. ShowSecondMenuData clears old items, builds new ones, and records each label
 * in gridItemList. Only after that does it call ChangeGridGroupHeight, because the height is
 * derived from that list's count. When the pointer leaves the panel, its items are destroyed and
 * the panel is hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class SecondMenuMange : MonoBehaviour,IPointerExitHandler {
    /// <summary>
    /// GridGroup节点
    /// </summary>
    private Transform gridGroupTran;
    /// <summary>
    /// 顶部距离
    /// </summary>
    private float topHeight;
    /// <summary>
    /// 间距
    /// </summary>
    private float spaceHeight;
    /// <summary>
    /// 单元格高度
    /// </summary>
    private float cellHeight;
    /// <summary>
    /// 底部距离
    /// </summary>
    private float bottomHeight;
    /// <summary>
    /// 存储二级菜单按钮引用的集合
    /// </summary>
    private List<Text> gridItemList=new List<Text>();
    /// <summary>
    /// Its sizeDelta.y is added to the content height, and its offsetMax.y is subtracted when the
    /// panel is placed.
    /// </summary>
    private RectTransform viewportRect;

    private void Awake()
    {
        // Requires children at "Viewport" and "Viewport/GridGroup"; the values are read once here,
        // so later edits to the layout component are not seen.
        viewportRect = transform.Find("Viewport").GetComponent<RectTransform>();
        gridGroupTran = transform.Find("Viewport/GridGroup");
        GridLayoutGroup groupLayout= gridGroupTran.GetComponent<GridLayoutGroup>();
        topHeight = groupLayout.padding.top;
        spaceHeight = groupLayout.spacing.y;
        cellHeight = groupLayout.cellSize.y;
        bottomHeight = groupLayout.padding.bottom;
    }
    // Use this for initialization
    void Start () {

    }
	
	// Update is called once per frame
	void Update () {

    }

    /// <summary>
    /// 显示二级菜单数据
    /// </summary>
    public void ShowSecondMenuData(ThingCategoryItem oneMenuItem,OneMenuItem menuItem)
    {
        //先清除原来的数据
        ClearPreData();
        //使GridGroup到顶部
        gridGroupTran.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        // With no children, no items are made and gridItemList stays empty, so
        // ChangeGridGroupHeight leaves the sizes unchanged.
        for (int i = 0; i < oneMenuItem.Childs.Count; i++)
        {
            GameObject secondMenuItem = Instantiate(Resources.Load<GameObject>("UIPrefabs/ScendMenuItem"));
            if (secondMenuItem)
            {
           
                // SetParent keeps the world scale by default, so the local scale is reset to one
                // to match the grid's own scale.
                secondMenuItem.transform.SetParent(this.gridGroupTran);
                secondMenuItem.transform.localScale = new Vector3(1, 1, 1);

                //设置二级菜单要传递的数据
                SecondMenuItem item = secondMenuItem.GetComponent<SecondMenuItem>();
                item.thingCategoryItem = oneMenuItem.Childs[i];
                // Each item keeps both the child category it shows and the first-level entry it
                // was opened from.
                item.oneMenuItem = menuItem;
                //设置二级菜单名字
                Text menuText = secondMenuItem.GetComponentInChildren<Text>();
                if (menuText)
                {
                    menuText.text = oneMenuItem.Childs[i].Name;
                    // Only items that have a Text child are counted, so the computed height covers
                    // labelled items only.
                    gridItemList.Add(menuText);
                }
            }
        }
        //设置二级菜单的高度
        ChangeGridGroupHeight(menuItem.transform.position);
    }

    /// <summary>
    /// 清理上一次打开的数据
    /// </summary>
    private void ClearPreData()
    {
        // Children are collected first because destroying by index while looping would shift the
        // indices and lower childCount.
        ArrayList childList = new ArrayList();
        for (int i = 0; i < gridGroupTran.childCount; i++)
        {
            childList.Add(gridGroupTran.GetChild(i).gameObject);
        }
        foreach (GameObject del in childList)
        {
            // DestroyImmediate empties the grid at once, so the new items added in the same frame
            // are not mixed with old ones.
            DestroyImmediate(del);
        }
        gridItemList.Clear();
    }

    /// <summary>
    /// 设置二级菜单的高度
    /// </summary>
    /// <param name="currPos"></param>
    private void ChangeGridGroupHeight(Vector3 currPos)
    {
        // n items have n-1 gaps, so one spacing is subtracted. Example: top 10, cell 40, spacing
        // 5, 3 items, bottom 10, viewport sizeDelta.y -20 gives 10 + 45*3 - 5 + 10 + 20 = 170.
        if (gridItemList.Count > 0 &&this.gameObject.activeSelf)
        {
            //设置GridGroup的高度
            float gridGroupHeight = topHeight + ((cellHeight + spaceHeight) * gridItemList.Count) - spaceHeight + bottomHeight + Mathf.Abs(viewportRect.sizeDelta.y);
            RectTransform groupRect = gridGroupTran.GetComponent<RectTransform>();
            groupRect.sizeDelta = new Vector2(groupRect.sizeDelta.x, gridGroupHeight);
            // For COLLECTSOURCE only the grid height changes; the panel keeps its size and
            // position.
            if (LeftPanelFuctionManage.classifyType != ClassifyType.COLLECTSOURCE)
            {
                Vector3 tempVec = LeftPanelFuctionManage.secondMenu.transform.position;
                Vector3 mainMenuPos = LeftPanelFuctionManage.firstMenuManage.transform.position;
                RectTransform mainMenuRect = LeftPanelFuctionManage.firstMenuManage.GetComponent<RectTransform>();
                RectTransform itemMenuRect = LeftPanelFuctionManage.secondMenu.transform.GetComponent<RectTransform>();
                if (gridGroupHeight > mainMenuRect.rect.height + Mathf.Abs(viewportRect.sizeDelta.y))
                {
                    // In either branch the panel height becomes gridGroupHeight.
                    itemMenuRect.sizeDelta = new Vector2(itemMenuRect.sizeDelta.x, gridGroupHeight);
                }
                else
                {
                    itemMenuRect.sizeDelta = new Vector2(itemMenuRect.sizeDelta.x, gridGroupHeight);
                }
                //设置二级菜单的位置
                if ((currPos.y - itemMenuRect.rect.height) < 0.0f)
                {
                    // If the panel would reach below zero when hung from the clicked entry (entry
                    // y 100, height 300), it is raised so its top sits at its own height, less the
                    // viewport's top offset.
                    LeftPanelFuctionManage.secondMenu.transform.position = new Vector3(tempVec.x, itemMenuRect.rect.height - Mathf.Abs(viewportRect.offsetMax.y), 0.0f);
                }
                else
                {
                    // Otherwise the top lines up with the clicked entry, less the viewport's top
                    // offset.
                    LeftPanelFuctionManage.secondMenu.transform.position = new Vector3(tempVec.x, currPos.y- Mathf.Abs(viewportRect.offsetMax.y), 0.0f);
                }
            }
        }
    }

    /// <summary>
    /// Destroys the items before hiding, so the next open starts from an empty grid.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        ClearPreData();
        this.gameObject.SetActive(false);
    }
}
