/*
 * A paging bar that shows at most maxItemCount numbered PagingItem buttons for TotalPagingCount
 * pages, with left and right arrows. ShowPagingPanle stores the page count, current page and type;
 * CreateUIItem then destroys the old buttons, creates new ones labelled from 1, and places the
 * arrows on either side of the row. When there are more pages than buttons, UpdateShowPaging
 * relabels the buttons so the selected page moves toward the centre, clamped to the first or last
 * window. The arrows never change the page themselves: they switch on a neighbouring button's
 * toggle, whose handler does the loading. Separate EventTriggerListener callbacks only recolour
 * the arrow text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 分页管理：最多分为前后各两页
/// </summary>
public class PagingManage : MonoBehaviour {
    [HideInInspector]
    public PagingType pagingType;
    private Button leftPagingButton;    //左翻页按钮
    private Button rightPagingButton;   //右翻页按钮
    [HideInInspector]
    public int currSelectIndex = 1;     //当前索引
    private RectTransform content;      //内容区域
    /// <summary>
    /// The defaults here and on the next line are replaced on every ShowPagingPanle call.
    /// </summary>
    private int maxItemCount = 5;       //最大展示个数
    private int TotalPagingCount = 10;  //总的分页个数
    public Color normalColor;           //按钮正常颜色
    public Color heightColor = Color.white;     //按钮高亮颜色
    public Color redColor = new Color(254 / 255.0f, 62 / 255.0f, 98 / 255.0f, 1.0f); //选中选颜色
    private GameObject pagingNodeObj;   //翻页节点
    private List<PagingItem> pagingList = new List<PagingItem>();  //分页选项
    private bool isListen;
    /// <summary>
    /// The arrow last clicked; it keeps its highlight on pointer exit until it is deselected.
    /// </summary>
    private GameObject currButObj;      //当前翻页箭头

    // Use this for initialization 
    public void InitData() {
        // InitData must run before any other method; it needs the PagingNode, arrow and Content
        // child paths.
        pagingNodeObj = transform.Find("PagingNode").gameObject;
        leftPagingButton = transform.Find("PagingNode/LeftButton").GetComponent<Button>();
        rightPagingButton = transform.Find("PagingNode/RightButton").GetComponent<Button>();
        content = transform.Find("PagingNode/PagingGroup/Viewport/Content").GetComponent<RectTransform>();
        // The left arrow's label colour becomes the normal colour for both arrows.
        normalColor = leftPagingButton.GetComponentInChildren<Text>().color;
        // Each arrow gets click, deselect, enter and exit callbacks; the int and string arguments
        // given here are not used by those callbacks.
        EventTriggerListener.Get(leftPagingButton.gameObject, 0, "Left").onClick = OnButtonClick;
        EventTriggerListener.Get(leftPagingButton.gameObject, 0, "Left").onDeselect = OnButtonDeselect;
        EventTriggerListener.Get(leftPagingButton.gameObject, 0, "Left").onEnter = OnButtonEnter;
        EventTriggerListener.Get(leftPagingButton.gameObject, 0, "Left").onExit = OnButtonExit;
        EventTriggerListener.Get(rightPagingButton.gameObject, 0, "Right").onClick = OnButtonClick;
        EventTriggerListener.Get(rightPagingButton.gameObject, 0, "Right").onDeselect = OnButtonDeselect;
        EventTriggerListener.Get(rightPagingButton.gameObject, 0, "Right").onEnter = OnButtonEnter;
        EventTriggerListener.Get(rightPagingButton.gameObject, 0, "Right").onExit = OnButtonExit;
        currButObj = null;
    }

    void Start() {

    }

    void Update() {

    }
    /// <summary>
    /// 箭头点击事件
    /// </summary>
    /// <param name="go"></param>
    /// <param name="param1"></param>
    /// <param name="param2"></param>
    public void OnButtonClick(GameObject go, int param1, string param2) {
        currButObj = go;
        go.GetComponentInChildren<Text>().color = heightColor;
    }
    /// <summary>
    /// 取消事件
    /// </summary>
    /// <param name="go"></param>
    /// <param name="param1"></param>
    /// <param name="param2"></param>
    public void OnButtonDeselect(GameObject go, int param1, string param2) {
        currButObj = null;
        go.GetComponentInChildren<Text>().color = normalColor;
    }
    /// <summary>
    /// 鼠标进入事件
    /// </summary>
    /// <param name="go"></param>
    /// <param name="param1"></param>
    /// <param name="param2"></param>
    public void OnButtonEnter(GameObject go, int param1, string param2) {
        go.GetComponentInChildren<Text>().color = heightColor;
    }
    /// <summary>
    /// 鼠标退出事件
    /// </summary>
    /// <param name="go"></param>
    /// <param name="param1"></param>
    /// <param name="param2"></param>
    public void OnButtonExit(GameObject go, int param1, string param2) {
        // Exit restores the normal colour except on the arrow that was last clicked.
        if (currButObj != go) {
            go.GetComponentInChildren<Text>().color = normalColor;
        }
    }
    /// <summary>
    /// 显示翻页面板
    /// </summary>
    /// <param name="totalPaging">总的分页数</param>
    /// <param name="pagNum">当前分页坐标</param>
    ///<param name="type">分页类型</param>
    ///<param name="maxShowUINum">最多显示UI数</param>
    public void ShowPagingPanle(int totalPaging, int pagNum, PagingType type = PagingType.Thing, int maxShowUINum = 5) {
        // The arrow handlers ignore clicks while this is false; it stays false when the page count
        // is below 1.
        isListen = false;
        pagingType = type;
        currSelectIndex = pagNum;
        maxItemCount = maxShowUINum;
        TotalPagingCount = totalPaging;
        // Zero or negative page counts hide the bar and skip the rebuild, so the buttons from the
        // previous call stay under content.
        if (TotalPagingCount < 1) {
            pagingNodeObj.SetActive(false);
            return;
        }
        else {
            pagingNodeObj.SetActive(true);
        }
        // Removing before adding keeps repeated calls from stacking arrow handlers.
        leftPagingButton.onClick.RemoveAllListeners();
        leftPagingButton.onClick.AddListener(OnLeftTurningPanging);
        rightPagingButton.onClick.RemoveAllListeners();
        rightPagingButton.onClick.AddListener(OnRightTurningPaging);
        isListen = true;
        CreateUIItem();
    }
    private void OnDestroy() {
        if (leftPagingButton != null && rightPagingButton != null) {
            leftPagingButton.onClick.RemoveListener(OnLeftTurningPanging);
            rightPagingButton.onClick.RemoveListener(OnRightTurningPaging);
        }
    }
    /// <summary>
    /// 隐藏翻页面板
    /// </summary>
    public void HidePagingPanle() {
        pagingNodeObj.SetActive(false);
    }

    /// <summary>
    /// 左翻页
    /// </summary>
    public void OnLeftTurningPanging() {
        if (isListen) {
            // For a target page above 1, the button carrying that label is switched on, or nothing
            // happens if no visible button carries it. For target page 1, the first button is
            // switched on directly. On page 1 the arrow does nothing.
            if (currSelectIndex - 1 > 1) {
                PagingItem pagingItem = GetPagingItemByPagingNum(currSelectIndex - 1);
                if (pagingItem != null) {
                    pagingItem.SetToggleState(true);
                }
            }
            else if (currSelectIndex - 1 == 1 && content.childCount >0)  //左边一次翻页
            {
                content.GetChild(0).GetComponent<PagingItem>().SetToggleState(true);
            }
        }
    }
    /// <summary>
    /// 右翻页
    /// </summary>
    public void OnRightTurningPaging() {
        if (isListen) {
            // This mirrors the left arrow: the last page goes to the last button, and on the last
            // page the arrow does nothing.
            if (currSelectIndex + 1 < TotalPagingCount) //中间翻页
            {
                PagingItem pagingItem = GetPagingItemByPagingNum(currSelectIndex + 1);
                if (pagingItem != null) {
                    pagingItem.SetToggleState(true);
                }
            }
            else if (currSelectIndex + 1 == TotalPagingCount && content.childCount > 0)   //右边一次翻页
            {
                content.GetChild(content.childCount - 1).GetComponent<PagingItem>().SetToggleState(true);
            }

        }
    }
    /// <summary>
    /// 根据分页数获取翻页Item
    /// </summary>
    /// <param name="pagingNum"></param>
    public PagingItem GetPagingItemByPagingNum(int pagingNum) {
        // The search goes by label, not position, because labels shift as the window moves; it
        // returns null for a page outside the visible window.
        if (pagingNum < 1 || pagingNum > TotalPagingCount) {
            HBLog.Error("PagingNum out of range");
            return null;
        }
        for (int i = 0; i < pagingList.Count; i++) {
            if (pagingNum == pagingList[i].GetPagingInex()) {
                return pagingList[i];
            }
        }
        return null;
    }
    /// <summary>
    /// 创建分页UIItem
    /// </summary>
    public void CreateUIItem() {
        ClearChildObj();
        // Button count is the smaller of TotalPagingCount and maxItemCount; for example, 3 pages
        // with a maximum of 5 gives 3 buttons.
        if (TotalPagingCount >= maxItemCount) {
            LoadPagingItem(maxItemCount);
        }
        else if (TotalPagingCount > 0) {
            LoadPagingItem(TotalPagingCount);
        }
        else {
            HBLog.Error("PagingNum less than zero.");
        }
        if (content.childCount >= 1) {
            RectTransform leftRect = leftPagingButton.GetComponent<RectTransform>();
            RectTransform rightRect = rightPagingButton.GetComponent<RectTransform>();
            GridLayoutGroup gridLayout = content.GetComponent<GridLayoutGroup>();
            // Half the row width is n*(cell+spacing)+spacing, halved. For example, 5 cells 30 wide
            // with spacing 10 give (5*40+10)*0.5 = 105, so the right arrow sits at x 105 and the
            // left at -105 minus its own width.
            float pagingItemLeft = (content.childCount * (gridLayout.cellSize.x + gridLayout.spacing.x) + gridLayout.spacing.x) * 0.5f;
            leftRect.anchoredPosition = new Vector2(-pagingItemLeft - leftRect.rect.width, leftRect.anchoredPosition.y);
            rightRect.anchoredPosition = new Vector2(pagingItemLeft, rightRect.anchoredPosition.y);
        }
    }
    /// <summary>
    /// 加载分页Item
    /// </summary>
    /// <param name="itemCount"></param>
    private void LoadPagingItem(int itemCount) {
        // Only the list is cleared here; ClearChildObj has already destroyed the old objects.
        pagingList.Clear(); //清除
        ToggleGroup toggleGroup = content.GetComponent<ToggleGroup>();
        for (int i = 0; i < itemCount; i++) {
            GameObject pagingItemObj = Instantiate(Resources.Load<GameObject>("UIPrefabs/PagingItem"));    //加载资料
            pagingItemObj.transform.SetParent(content);
            pagingItemObj.transform.localScale = Vector3.one;
            // The name is the 0-based position and the label is position+1, so a new bar shows
            // pages 1..n. If currSelectIndex is above n, InitData switches no button on.
            pagingItemObj.name = i + "";
            PagingItem pagingItem = pagingItemObj.GetComponent<PagingItem>();
            pagingItem.InitData(i + 1, toggleGroup, this);
            pagingList.Add(pagingItem);
        }
    }

    /// <summary>
    /// 更新展示分页数（） 
    /// </summary>
    /// <param name="posIndex">分页位置</param>
    /// <param name="pagingNum">分页数</param>
    public void UpdateShowPaging(int posIndex, int pagingNum) {
        // Out-of-range positions or page numbers are logged and ignored.
        if (posIndex < 0 || posIndex >= pagingList.Count || pagingNum < 1 || pagingNum > TotalPagingCount) {
            HBLog.Error("PagingNum Out of range."); return;
        }
        // Selecting the first or last page needs no relabelling, since the button carrying that
        // label is already visible.
        if (pagingNum == 1 || pagingNum == TotalPagingCount) {
            //UI不变化值改变
            return;
        }
        // With no more pages than buttons, the labels stay fixed at 1..TotalPagingCount.
        if (TotalPagingCount > pagingList.Count) {   //如果有分页数 > 当前总的UIItem数
            // The centre position is count/2 rounded down: 5 buttons give 2, and 4 buttons also
            // give 2.
            int centerPagingNum = (int)(pagingList.Count * 0.5f);
            if (posIndex == centerPagingNum) {
                return; //UI不变化值改变
            }
            else if (posIndex < centerPagingNum) {
                // For example, with 10 pages and labels 3..7, clicking 4 at position 1 gives
                // difCenterValue -1; the head becomes 2, so the labels shift to 2..6 and page 4
                // lands at the centre.
                int difCenterValue = posIndex - centerPagingNum;
                //判断前面的头部是否越界
                if (pagingNum + difCenterValue >= 0) {   //左边
                    int headPagingValue = pagingList[0].GetPagingInex();
                    // If shifting would push the first label below 1, the window is clamped to
                    // 1..n instead. For example, with labels 1..5, clicking 2 gives a head of 0.
                    if (headPagingValue + difCenterValue >= 1) {
                        for (int i = 0; i < pagingList.Count; i++) {
                            int targetValue = pagingList[i].GetPagingInex() + difCenterValue;
                            SetCurrSelectPageText(pagingList[i], pagingNum, targetValue);
                        }
                    }
                    else {
                        SetOutHeadPageNum(pagingNum);
                    }
                }
                else {
                    SetOutHeadPageNum(pagingNum);
                }

            }
            else if (posIndex > centerPagingNum) {
                // For example, with labels 3..7, clicking 7 at position 4 gives difCenterValue 2;
                // the tail becomes 9, which is at most 10, so the labels become 5..9.
                int difCenterValue = posIndex - centerPagingNum;
                if (pagingNum + difCenterValue <= TotalPagingCount) {    //右边
                    int tailPaginValue = pagingList[pagingList.Count - 1].GetPagingInex();
                    // If the tail would pass the last page, the window is clamped to the end. For
                    // example, with labels 5..9 out of 10, clicking 9 would give a tail of 11, so
                    // the labels become 6..10.
                    if (tailPaginValue + difCenterValue <= TotalPagingCount) {
                        for (int i = 0; i < pagingList.Count; i++) {
                            int targetValue = pagingList[i].GetPagingInex() + difCenterValue;
                            SetCurrSelectPageText(pagingList[i], pagingNum, targetValue);
                        }
                    }
                    else {
                        SetOutTailPageNum(pagingNum);
                    }

                }
                else {
                    SetOutTailPageNum(pagingNum);
                }
            }
        }
    }
    /// <summary>
    /// 设置前面的页面
    /// </summary>
    /// <param name="pagingNum"></param>
    private void SetOutHeadPageNum(int pagingNum) {
        // Labels the buttons 1..n and switches on the one that now carries pagingNum, if any.
        int count = 0;
        for (int i = 0; i < pagingList.Count; i++) {
            count = i + 1;
            SetCurrSelectPageText(pagingList[i], pagingNum, count);
        }
    }
    /// <summary>
    /// 设置尾部的页面
    /// </summary>
    /// <param name="pagingNum"></param>
    private void SetOutTailPageNum(int pagingNum) {
        int count = 0;
        for (int i = 0; i < pagingList.Count; i++) {
            // Labels end at the last page; with 10 pages and 5 buttons they run 6..10.
            count = TotalPagingCount + i - (pagingList.Count - 1);
            SetCurrSelectPageText(pagingList[i], pagingNum, count);
        }
    }
    /// <summary>
    /// 设置当前选中的翻页页面值
    /// </summary>
    /// <param name="pagingItem"></param>
    /// <param name="pagingNum"></param>
    /// <param name="value"></param>
    private void SetCurrSelectPageText(PagingItem pagingItem, int pagingNum, int value) {
        // Switching on the button that now carries the page fires its handler, but currSelectIndex
        // already equals pagingNum, so nothing reloads. The ToggleGroup turns off the button that
        // was on, which may now carry a different label.
        pagingItem.SetPagingIndex(value);
        if (pagingItem.GetPagingInex() == pagingNum) {
            pagingItem.SetToggleState(true);
        }
    }
    /// <summary>
    /// 清除翻页资料
    /// </summary>
    private void ClearChildObj() {
        // Children are collected first and then destroyed. DestroyImmediate removes them at once,
        // so the childCount read in CreateUIItem counts only the new buttons.
        ArrayList destroyList = new ArrayList();
        for (int i = 0; i < content.childCount; i++) {
            destroyList.Add(content.GetChild(i).gameObject);
        }
        foreach (GameObject go in destroyList) {
            DestroyImmediate(go);
        }
    }
}
