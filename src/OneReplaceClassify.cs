/*
 * Builds the list of replacement category buttons, either material or texture categories depending
 * on the manager's type, and sizes the "Viewport/Content" area to fit them. InitData must run
 * first to cache the grid padding, spacing and cell height. LoadMenuCategoryData destroys the
 * previous buttons, waits for ThingCategoryManager to request the chosen category kind, and
 * creates one OneReplaceItem per category. The first item is highlighted, stored as the shared
 * selection, and its page 1 is requested through the manager. The content height is then set.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OneReplaceClassify : MonoBehaviour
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
    public IEnumerator LoadMenuCategoryData(RecplaceThingManage replaceMg)//材质数据
    {
        gridItemList.Clear();
        // Destroying old items runs their OnDestroy, which clears OneReplaceItem.currSelectItem
        // before the new first item takes it.
        ClearPreData();
        yield return LoadCategory(replaceMg);
    }
    /// <summary>
    /// 获取分类数据
    /// </summary>
    IEnumerator LoadCategory(RecplaceThingManage replaceMg)
    {
        // Any type other than Material or Texture creates no buttons, so the height step below
        // leaves the content unchanged.
        if (replaceMg.type == RecplaceThingManage.LoadDataType.Material)
        {
            yield return ThingCategoryManager.RequestCategory(ThingCategoryType.Material, false);//材质
            LoadOneMenuUI(ThingCategoryManager.GetMaterialCategoryList(), replaceMg);
        }
        else if (replaceMg.type == RecplaceThingManage.LoadDataType.Texture)
        {
            yield return ThingCategoryManager.RequestCategory(ThingCategoryType.Texture, false);//贴图
            LoadOneMenuUI(ThingCategoryManager.GetTextureCategoryList(), replaceMg);
        }
        ChangeGridGroupHeight();
    }

    /// <summary>
    /// 加载UI
    /// </summary>
    private void LoadOneMenuUI(List<ThingCategoryItem> categoryList, RecplaceThingManage replaceMg)
    {
        for (int i = 0; i < categoryList.Count; i++)
        {
            GameObject oneItemObj = GameObject.Instantiate(Resources.Load<GameObject>("2DHall/UIPrefabe/OneReplaceItem"));
            if (oneItemObj)
            {
                oneItemObj.transform.SetParent(gridGroupTran);
                oneItemObj.transform.localScale = Vector3.one;
                OneReplaceItem script = oneItemObj.GetComponent<OneReplaceItem>();
                script.SetText(categoryList[i], replaceMg);
                if (i == 0)
                {
                    script.ShowHightLight();//高亮显示
                    OneReplaceItem.currSelectItem = script;
                    // The request for the first category is started on this component, so it
                    // depends on this object staying active, not the manager.
                    StartCoroutine(replaceMg.RequestMaterialTexture(categoryList[i].Id, 1, replaceMg.type, replaceMg.divideAreaType));
                }
            }
            gridItemList.Add(oneItemObj.GetComponent<RectTransform>());
        }
    }

    void ClearPreData()
    {
        // Goes backwards because each DestroyImmediate shifts the indices of later children.
        for (int i = gridGroupTran.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(gridGroupTran.GetChild(i).gameObject);
        }
    }

    void ChangeGridGroupHeight()
    {
        if (gridItemList.Count > 0)
        {
            // Example: 4 items, cell 50, spacing 8, top padding 10 gives 4 * 58 + 10 + 20 = 262.
            float tempHeight = gridItemList.Count * (cellHeight + spaceHeight) + topHeight + 20;
            RectTransform gridRect = gridGroupTran.GetComponent<RectTransform>();
            gridRect.sizeDelta = new Vector2(gridRect.sizeDelta.x, tempHeight);
        }
    }
}
