/*
 * Builds a scrolling list of decoration-thing category buttons under "Viewport/Content" and
 * resizes that content to fit them. InitData must run first, because it caches the grid's top
 * padding, vertical spacing and cell height used for the resize. LoadMenuCategoryData clears the
 * old buttons and waits for ThingCategoryManager to fetch the DecoThing categories. It then adds
 * one prefab button per category, selects the first and asks the given DivThingPlaneManage to load
 * page 1 of it, and finally sets the content height.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DivThingOneClassify : MonoBehaviour
{
    #region 成员变量
    private Transform gridGroupTran;
    private List<RectTransform> gridItemList = new List<RectTransform>();
    private float topHeight;
    private float spaceHeight;
    private float cellHeight;
    #endregion
    public void InitData()
    {
        gridGroupTran = transform.Find("Viewport/Content");
        var gridGroup = gridGroupTran.GetComponent<GridLayoutGroup>();
        topHeight = gridGroup.padding.top;
        spaceHeight = gridGroup.spacing.y;
        cellHeight = gridGroup.cellSize.y;
    }

    void Start()
    {
    }

    void Update()
    {
    }
    /// <summary>
    /// 加载分类数据
    /// </summary>
    public IEnumerator LoadMenuCategoryData(DivThingPlaneManage thingMg)//硬装数据
    {
        gridItemList.Clear();
        // Old buttons are destroyed before the new request, so the list stays empty while the
        // fetch is pending.
        ClearPreData();
        yield return LoadCategory(thingMg);
    }
    /// <summary>
    /// 获取分类数据
    /// </summary>
    IEnumerator LoadCategory(DivThingPlaneManage thingMg)
    {
        yield return ThingCategoryManager.RequestCategory(ThingCategoryType.DecoThing, false);//硬装
        LoadOneMenuUI(ThingCategoryManager.GetDecoThingCategoryList(), thingMg);
        ChangeGridGroupHeight();
    }

    /// <summary>
    /// 加载UI
    /// </summary>
    private void LoadOneMenuUI(List<ThingCategoryItem> categoryList, DivThingPlaneManage thingMg)
    {
        for (int i = 0; i < categoryList.Count; i++)
        {
            GameObject oneItemObj = GameObject.Instantiate(Resources.Load<GameObject>("2DHall/UIPrefabe/OneThingItem"));
            if (oneItemObj)
            {
                oneItemObj.transform.SetParent(gridGroupTran);
                oneItemObj.transform.localScale = Vector3.one;
                DivOneThingItem script = oneItemObj.GetComponent<DivOneThingItem>();
                script.SetText(categoryList[i], thingMg);
                if (i == 0)
                {
                    script.ShowHightLight();//高亮显示
                    DivOneThingItem.currSelectItem = script;
                    thingMg.LoadData(categoryList[i].Id, 1);
                }
            }
            gridItemList.Add(oneItemObj.GetComponent<RectTransform>());
        }
    }

    void ClearPreData()
    {
        // Runs from the last child down, because DestroyImmediate removes each child at once and
        // shifts the indices of the ones after it.
        for (int i = gridGroupTran.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(gridGroupTran.GetChild(i).gameObject);
        }
    }

    void ChangeGridGroupHeight()
    {
        // With no categories the content keeps its previous height.
        if (gridItemList.Count > 0)
        {
            // Example: 5 items, cell 40, spacing 10, top padding 5 gives 5 * (40 + 10) + 5 + 20 =
            // 275.
            float tempHeight = gridItemList.Count * (cellHeight + spaceHeight) + topHeight + 20;
            RectTransform gridRect = gridGroupTran.GetComponent<RectTransform>();
            gridRect.sizeDelta = new Vector2(gridRect.sizeDelta.x, tempHeight);
        }
    }
}
