/*
 * Fills the case list area with one CaseItem per result of a case request and sizes the scroll
 * content to fit. LoadCaseListData is the only public method. CaseFuctionManage and CaseMenuItem
 * start it as a coroutine with a category id, a page and a search text, and it reads
 * CaseFuctionManage.caseLibraryType to pick the library. A version counter lets only the most
 * recent load build the list and hide the loading panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class CaseItemManage : MonoBehaviour
{
    private Transform showCaseContentTran;
    private GridLayoutGroup contentGridLayoutGroup;
    private float imageWidth; //应用缩略图的宽
    private float imageHeight;//应用缩略图的高
    private float spaceWidth; //应用缩略图之间的宽间隔
    private float spaceHeight;//应用缩略图之间的高间隔

    private float lefteSpace;//物件展示区域左边间隔
    private float topSpace; //物件展示区域上边间隔

    /// <summary>
    /// Tiles built by the current load; ChangeCaseContentHeight counts them.
    /// </summary>
    private List<RectTransform> caseIteamRectList = new List<RectTransform>();
    //最近一次加载的编号，旧的加载返回后不再显示
    private int loadVersion = 0;
    void Start()
    {
    }
    /// <summary>
    /// Reads the content's cell size, spacing and padding from its GridLayoutGroup; this runs at
    /// the start of every load.
    /// </summary>
    private void InitData()
    {
        showCaseContentTran = transform.Find("ShowCaseItemGroup/Viewport/Content");
        contentGridLayoutGroup = showCaseContentTran.GetComponent<GridLayoutGroup>();
        imageWidth = contentGridLayoutGroup.cellSize.x;
        imageHeight = contentGridLayoutGroup.cellSize.y;
        spaceWidth = contentGridLayoutGroup.spacing.x;
        spaceHeight = contentGridLayoutGroup.spacing.y;

        lefteSpace = contentGridLayoutGroup.padding.left;
        topSpace = contentGridLayoutGroup.padding.top;
    }

    void Update()
    {
    }
    private void ClearThingList()
    {
        // Collects all tiles first and then destroys them, the same way as
        // CaseFuctionManage.ClearPreData.
        System.Collections.ArrayList destroyChildList = new System.Collections.ArrayList();
        foreach (Transform tran in showCaseContentTran)
        {
            destroyChildList.Add(tran.gameObject);
        }

        foreach (GameObject obj in destroyChildList)
        {
            DestroyImmediate(obj);
        }
    }
    // caseId 当前方案分类id
    public IEnumerator LoadCaseListData(int caseId, int pagNum, string name = "")
    {
        FindUIObject.loadingWait.ShowLoadingPanel(true);
        // Example: load A takes version 1, and load B starts before A returns and takes version 2.
        // When A resumes, 1 != 2, so A stops without building tiles or hiding the loading panel; B
        // does both.
        int version = ++loadVersion;
        InitData();
        caseIteamRectList.Clear();

        // Old tiles are removed before the request, so the list stays empty while waiting.
        ClearThingList();
        RequestData requestData = new RequestData();

        if (CaseFuctionManage.caseLibraryType == CaseLibraryType.ServerCase)
        {
            yield return requestData.RequestCase(caseId, pagNum, false, name);
        }
        else if (CaseFuctionManage.caseLibraryType == CaseLibraryType.MyCase)
        {
            yield return requestData.RequestCase(caseId, pagNum, true, name);
        }
        //已有更新的加载开始，本次结果丢弃
        if (version != loadVersion)
        {
            yield break;
        }
        // Only page 1 rebuilds the paging bar with the total page count; loads of later pages keep
        // the existing bar.
        if (pagNum == 1)
        {
            CaseFuctionManage.casePagingManage.ShowPagingPanle(requestData.GetCasePages(), pagNum, PagingType.Case, 5);
        }

        LoadUICaseIteamData(requestData.GetCaseList(), caseIteamRectList);
        ChangeCaseContentHeight();

        FindUIObject.loadingWait.HideLoadingPanel();
    }
    private void LoadUICaseIteamData(List<RDCaseItem> caseIteamList, List<RectTransform> caseRectList)
    {
        for (int i = 0; i < caseIteamList.Count; i++)
        {
            RDCaseItem curCaseItem = caseIteamList[i];
            GameObject caseIteamObj = Instantiate(Resources.Load<GameObject>("UIPrefabs/CaseItem"));
            if (caseIteamObj)
            {
                caseIteamObj.transform.SetParent(showCaseContentTran);

                RectTransform rectTran = caseIteamObj.GetComponent<RectTransform>();
                // Rotation, scale and position are reset after parenting so the tile takes the
                // grid's layout rather than its prefab transform.
                rectTran.localRotation = Quaternion.identity;
                rectTran.localScale = Vector3.one;
                rectTran.localPosition = Vector3.zero;

                CaseItem caseItem = caseIteamObj.GetComponent<CaseItem>();
                if (caseItem)
                {
                    // rDCaseItem must be set before InitData, which reads its download state.
                    caseItem.rDCaseItem = curCaseItem;
                    caseItem.InitData();
                    caseItem.SetCaseName(curCaseItem.name, curCaseItem.description);

                    Image sourceImage = caseItem.GetSourceImage();
                    if (sourceImage)
                    {
                        // The cover is loaded asynchronously into the tile's source image.
                        AsyncImageDownload.Instance.SetAsyncImage(curCaseItem.cover, sourceImage);
                    }
                }

                caseRectList.Add(caseIteamObj.GetComponent<RectTransform>());
            }
        }
    }
    private void ChangeCaseContentHeight()
    {
        if (caseIteamRectList.Count > 0)
        {
            RectTransform viewport = showCaseContentTran.GetComponent<RectTransform>();
            // This check stops a division by zero, and a width too narrow for one cell still gets
            // one column.
            if (imageWidth + spaceWidth > 0)
            {
                // Columns = (width - left + spacing) / (cell + spacing). Example: width 1000, left
                // 20, cell 200 and spacing 20 give 1000 / 220 = 4 columns. Ten tiles then need (10
                // - 1) / 4 + 1 = 3 rows, so the height is 3 * (cell height + row spacing) + top.
                int countX = (int)((viewport.rect.width - lefteSpace + spaceWidth) / (imageWidth + spaceWidth));
                if (countX <= 0)
                {
                    countX = 1;
                }
                int numLine = (caseIteamRectList.Count - 1) / countX + 1;

                float height = (imageHeight + spaceHeight) * numLine + topSpace;
                viewport.sizeDelta = new Vector2(viewport.sizeDelta.x, height);
            }
        }
    }
}
