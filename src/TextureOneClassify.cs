/*
 * Builds the left-hand list of texture categories and sizes its scroll content. InitData must run
 * first to find the content transform and read the grid's top padding, vertical spacing and cell
 * height. LoadMenuCategoryData clears the old entries, waits for ThingCategoryManager to fetch
 * texture categories, then instantiates one OneTextureItem prefab per category and wires each to
 * the TexturePanleManage. The first entry is highlighted, made the current selection and its first
 * page of textures requested.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 纹理库分类
/// </summary>
public class TextureOneClassify : MonoBehaviour
{
    private Transform gridGroupTran;    //网格布局父物体
    private float topHeight;  //Grid布局高度
    private float spaceHeight;  //间隔距离
    private float cellHeight;   //一个cell的高度
    /// <summary>
    /// One entry per created category item; only its count is used, for the content height.
    /// </summary>
    private List<RectTransform> gridItemList = new List<RectTransform>();

    #region 初始化
    public void InitData()
    {
        gridGroupTran = transform.Find("Viewport/Content");
        GridLayoutGroup tempGridLayout = gridGroupTran.GetComponent<GridLayoutGroup>();
        topHeight = tempGridLayout.padding.top;
        spaceHeight = tempGridLayout.spacing.y;
        cellHeight = tempGridLayout.cellSize.y;
    }
    #endregion

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    #region 加载菜单
    /// <summary>
    /// 加载分类菜单数据
    /// </summary>
    /// <param name="texturePanle"></param>
    public IEnumerator LoadMenuCategoryData(TexturePanleManage texturePanle)
    {
        gridItemList.Clear();
        ClearPreData();

        // Clearing happens before the request, so the old list disappears while categories load.
        yield return LoadCategory(texturePanle);
    }

    IEnumerator LoadCategory(TexturePanleManage texturePanle)
    {
        yield return ThingCategoryManager.RequestCategory(ThingCategoryType.Texture, false);
        //加载布局
        LoadOneMenuUI(ThingCategoryManager.GetTextureCategoryList(), texturePanle);
        ChangeGridGroupHeight();
    }

    /// <summary>
    /// 加载分类菜单项
    /// </summary>
    /// <param name="categoryList"></param>
    /// <param name="texturePanle"></param>
    private void LoadOneMenuUI(List<ThingCategoryItem> categoryList, TexturePanleManage texturePanle)
    {
        for (int i = 0; i < categoryList.Count; i++)
        {
            GameObject itemObj = GameObject.Instantiate(Resources.Load<GameObject>("2DHall/UIPrefabe/OneTextureItem"));
            if (itemObj)
            {
                itemObj.transform.SetParent(gridGroupTran);
                itemObj.transform.localScale = Vector3.one;
                TextureOneItem item = itemObj.GetComponent<TextureOneItem>();
                item.SetText(categoryList[i], texturePanle);
                item.thingCategoryItem = categoryList[i];

                // Selecting the first category here is what starts the first texture load after
                // categories arrive.
                if (i == 0)
                {
                    item.ShowHightLight();
                    TextureOneItem.currSelectItem = item;
                    texturePanle.LoadTextureData(categoryList[i].Id, 1);
                }
            }
            gridItemList.Add(itemObj.GetComponent<RectTransform>());
        }
    }

    /// <summary>
    /// 清理之前的分类项
    /// </summary>
    private void ClearPreData()
    {
        for (int i = gridGroupTran.childCount - 1; i >= 0; i--)
        {
            // DestroyImmediate removes old entries at once, so their OnDestroy clears the shared
            // selection before the new first entry sets it.
            GameObject.DestroyImmediate(gridGroupTran.GetChild(i).gameObject);
        }
    }

    private void ChangeGridGroupHeight()
    {
        if (gridItemList.Count > 0)
        {
            // E.g. 6 categories, cell height 40, spacing 5, top padding 10: 6*45+10+20 = 300.
            float height = gridItemList.Count * (cellHeight + spaceHeight) + topHeight + 20;
            RectTransform tempRect = gridGroupTran.GetComponent<RectTransform>();
            tempRect.sizeDelta = new Vector2(tempRect.sizeDelta.x, height);
        }
    }
    #endregion
}
