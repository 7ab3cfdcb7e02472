/*
 * Fills a scrollable grid with first-level category buttons and resizes the grid to fit them.
 * InitData caches the grid transform and its top padding, row spacing and cell height, and it must
 * run before LoadMenuCategoryData, which Start calls. LoadMenuCategoryData empties the list and
 * the grid, then starts a coroutine that picks a category list from
 * LeftPanelFuctionManage.classifyType, waiting on ThingCategoryManager for the data where needed.
 * Each kept category becomes an instantiated OneMenuItem. The first one also becomes the shared
 * current selection and triggers the image load for its Id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FirstMenuManage : MonoBehaviour
{
    /// <summary>
    /// Categories that were given a button in the last load, in order; its count drives the grid
    /// height.
    /// </summary>
    public List<ThingCategoryItem> gridItemList = new List<ThingCategoryItem>();

    Transform gridGroupTran;
    float topHeight;
    float spaceHeight;
    float cellHeight;

    public void InitData()
    {
        gridGroupTran = transform.Find("Viewport/GridGroup");
        GridLayoutGroup grid = gridGroupTran.GetComponent<GridLayoutGroup>();
        topHeight = grid.padding.top;
        spaceHeight = grid.spacing.y;
        cellHeight = grid.cellSize.y;
    }


    void Start()
    {
        LoadMenuCategoryData();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void LoadMenuCategoryData()
    {
        gridItemList.Clear();
        ClearPreData();
        StartCoroutine(LoadCategory());
    }
        
    IEnumerator LoadCategory()
    {
        // The collection view sends no request. It shows a single highlighted item named "所有" with
        // Id 0 and does not change the shared selection.
        if (LeftPanelFuctionManage.classifyType == ClassifyType.COLLECTSOURCE)
        {
            List<ThingCategoryItem> allList = new List<ThingCategoryItem>();
            ThingCategoryItem all = new ThingCategoryItem("所有", 0);
            allList.Add(all);
            LoadOneMenuUI(allList);
        }
        else 
        {
            if (LeftPanelFuctionManage.classifyType == ClassifyType.SOURCE || LeftPanelFuctionManage.classifyType == ClassifyType.MYSOURCE)
            {
                // The request is awaited before the list is read, so the list holds the fetched
                // categories. Source and group views both request the Thing categories but read
                // different lists.
                yield return ThingCategoryManager.RequestCategory(ThingCategoryType.Thing, false);
                LoadOneMenuUI(ThingCategoryManager.GetCategoryList());
            }
            else if (LeftPanelFuctionManage.classifyType == ClassifyType.GROUP || LeftPanelFuctionManage.classifyType == ClassifyType.MYGROUP)
            {
                yield return ThingCategoryManager.RequestCategory(ThingCategoryType.Thing, false);
                LoadOneMenuUI(ThingCategoryManager.GetGroupCategoryList());
            }
            else if (LeftPanelFuctionManage.classifyType == ClassifyType.SURFACE || LeftPanelFuctionManage.classifyType == ClassifyType.ORIGINAL)
            {
                yield return ThingCategoryManager.RequestCategory(ThingCategoryType.ThingRaw, false);
                LoadOneMenuUI(ThingCategoryManager.GetRawCategoryList());
            }
        }
        // Runs for every type; a type that matches no branch leaves the list empty and the height
        // unchanged.
        ChangeGridGroupHeight();
    }

    private void LoadOneMenuUI(List<ThingCategoryItem> categoryList)
    {
        for (int i = 0; i < categoryList.Count; i++)
        {
            if (categoryList[i].Id != 81)//过滤掉动画
            {
                GameObject go = Instantiate(Resources.Load<GameObject>("UIPrefabs/OneMenuItem"));
                if (go)
                {
                    go.transform.SetParent(gridGroupTran);
                    go.transform.localScale = Vector3.one;
                    OneMenuItem item = go.GetComponent<OneMenuItem>();
                    item.thingCategoryItem = categoryList[i];
                    item.SetText(categoryList[i].Name);
                    if (LeftPanelFuctionManage.classifyType == ClassifyType.COLLECTSOURCE)
                    {
                        item.ShowHightLight();
                    }
                    else if (i == 0)
                    {
                        // Only index 0 of the incoming list becomes the selection, so if that
                        // entry is the filtered Id, this load selects no item.
                        LeftPanelFuctionManage.currSelectItem = item;
                        LeftPanelFuctionManage.preSelectItem = item;
                        LeftPanelFuctionManage.oneMenuId = item.thingCategoryItem.Id;
                        LeftPanelFuctionManage.showImageManage.LoadThingDataAndShowImageItem(item.thingCategoryItem.Id, 1, string.Empty);
                        item.ShowHightLight();
                    }
                }
                // Recorded even if the prefab failed to load, so the height still counts it.
                gridItemList.Add(categoryList[i]);
            }
        }

    }

    void ClearPreData()
    {
        // Children are gathered first because destroying them while indexing would shift
        // childCount. DestroyImmediate removes them at once, so the new items are laid out in a
        // grid that holds only them.
        ArrayList arl = new ArrayList();
        for (int i = 0; i < gridGroupTran.childCount; i++)
        {
            arl.Add(gridGroupTran.GetChild(i).gameObject);
        }

        foreach (var go in arl)
        {
            DestroyImmediate(go as GameObject);
        }
    }

    void ChangeGridGroupHeight()
    {
        if (gridItemList.Count > 0)
        {
            // Treats each item as one row. With 5 items, cell height 60, spacing 10 and top
            // padding 15, the height is 5 × 70 + 15 + 20 = 385. Only the height changes; the width
            // keeps the current rect width.
            float height = gridItemList.Count * (cellHeight + spaceHeight) + topHeight + 20;
            RectTransform rect = gridGroupTran.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(rect.rect.width, height);
        }
    }
}
