/*
 * Lays out main and guest desk objects inside a polygonal area of a UI plan and numbers them.
 * CalculatePos first clears earlier desks through DestroyDeskItem. It then moves a temporary track
 * rect, which carries a box collider, over a grid of cells to the left and right of a central
 * strip. That strip is either the stage's "TStage" child or a fixed-width strip at the top centre
 * of the area. At each cell CreateItem keeps a desk only if IsInPolygon finds the cell inside the
 * area and IsLineIntersect finds no overlap with drawn lines; the kept guest desks are then
 * ordered alternately left and right and renumbered from 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 在限制区域内自动计算并摆放桌子
/// </summary>
public class AutoCalculationPos : MonoBehaviour
{
    /// <summary>
    /// Tag put on every created desk; DestroyDeskItem deletes children by this tag. Unity requires
    /// the tag to be defined in the project, or the assignment in CreateItem throws.
    /// </summary>
    static string tag_Desk = "Desk";
    //成组桌子一个item的宽度和高度
    public static float itemWidth = 80;
    public static float itemHeight = 80;
    //行与行之间的间距
    float deskSpace;
    //垂直间隔
    float verticalSpace;
    //水平间隔  
    float horizontalSpace; 
    //顶部垂直间距
    float fixedTopSpace = 40;
    //舞台长度
    float fixedTStageLength = 20;
    //桌子追踪点下面距离
    float fixedTableRadiu = 48;

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// 在区域内创建桌子并编号
    /// </summary>
    /// <param name="parentNode">空间创建的父节点</param>
    /// <param name="minPos">当前限制区域的最小位置</param>
    /// <param name="maxPos">当前限制区域的最大位置</param>
    /// <param name="points">限制区域的点位</param>
    /// <param name="deskNum">桌子数量，0表示尽量摆满</param>
    /// <param name="stageRect">舞台的rect</param>
    /// <param name="isSaveCRThing">是否保存工厂类的工作室区域，默认不保存，做为展示逻辑</param>
    public void CalculatePos(RectTransform parentNode, Vector2 minPos, Vector2 maxPos, List<Vector2> points, int deskNum = 0, RectTransform stageRect = null, bool isSaveCRThing = false)
    {
        // A null point list stops the method before anything is destroyed or created, so the desks
        // already laid out stay in place.
        if (points == null)
        {
            Debug.Log("points is null.");
            return;
        }
        // Earlier desks are removed first, and with isSaveCRThing their working table group in the
        // hall layout is cleared too, so repeated calls do not pile up desks.
        DestroyDeskItem(parentNode, isSaveCRThing);
        // The track point is a probe: each grid cell position is written to it in turn, and its
        // collider is what IsLineIntersect tests. It is destroyed at the end of the method.
        GameObject trackGameObject = new GameObject("TrackPoint");
        trackGameObject.transform.SetParent(parentNode);
        trackGameObject.transform.localScale = Vector3.one;
        RectTransform trackRect = trackGameObject.AddComponent<RectTransform>();
        trackRect.anchoredPosition = Vector2.zero;
        // A cell is the item size plus deskSpace on each side, multiplied by the lossy x scale of
        // the thing element root; e.g. with deskSpace 0 and scale 1.5 a cell is 120 by 120.
        trackRect.sizeDelta = new Vector2(itemWidth + 2 * deskSpace, itemHeight + 2 * deskSpace) * FindUIObject.thingElement.lossyScale.x;
        // Bounds are measured relative to the track rect itself, so bounds.size is the cell size
        // in its own space, and the collider is given exactly that size.
        Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(trackRect);
        BoxCollider2D boxCollider2D = trackGameObject.AddComponent<BoxCollider2D>();
        boxCollider2D.size = bounds.size;
        // Left and right edges of the central strip that desk columns grow away from, and the y
        // reference from which rows go down.
        float leftPointX = 0;
        float rightPointX = 0;
        float topPointY = 0;
        UIThingElement stageThing = stageRect != null ? stageRect.GetComponent<UIThingElement>() : null;
        // With a stage, the strip is as wide as the stage's "TStage" child, and rows start at the
        // stage's lower edge (its centre y minus half its scaled height). The stage must have a
        // child named "TStage".
        if (stageThing != null && stageThing.elementType == UIThingElement.ElementType.Stage)
        {
            RectTransform tStageRect = stageRect.Find("TStage").GetComponent<RectTransform>();
            topPointY = stageRect.position.y - stageRect.rect.height * 0.5f * FindUIObject.thingElement.lossyScale.x;
            leftPointX = tStageRect.position.x - tStageRect.rect.width * 0.5f * FindUIObject.thingElement.lossyScale.x;
            rightPointX = tStageRect.position.x + tStageRect.rect.width * 0.5f * FindUIObject.thingElement.lossyScale.x;
        }
        else
        {
            // Without a stage, a strip fixedTStageLength wide (scaled) is centred between minPos.x
            // and maxPos.x, and the top reference sits half a point width plus fixedTopSpace below
            // maxPos.y; e.g. minPos.x 0, maxPos.x 1000 and scale 1 give a strip from 490 to 510.
            float centerPosX = (maxPos.x + minPos.x) * 0.5f;
            topPointY = maxPos.y - PointLineManage.PointWidth * 0.5f - fixedTopSpace * FindUIObject.thingElement.lossyScale.x;
            leftPointX = centerPosX - fixedTStageLength * 0.5f * FindUIObject.thingElement.lossyScale.x;
            rightPointX = centerPosX + fixedTStageLength * 0.5f * FindUIObject.thingElement.lossyScale.x;
        }
        //桌子的高度
        float tableHeight = Mathf.Abs(maxPos.y - minPos.y);
        // Row count is the area's height divided by the cell height, truncated; e.g. 500 / 80
        // gives 6 rows.
        int verticalNum = (int)(tableHeight / trackRect.rect.height);
        //桌子区域算出来的中心点离左右边的距离
        float leftAreaWidth = Mathf.Abs(leftPointX - minPos.x);
        float rightAreaWidth = Mathf.Abs(maxPos.x - rightPointX);
        //每一边的间距数量
        int horizontalNumLeft = (int)(leftAreaWidth / trackRect.rect.width);
        int horizontalNumRight = (int)(rightAreaWidth / trackRect.rect.width);
        //中间的区域留给支柱的宽度
        float tempHorizontalNum = fixedTableRadiu * FindUIObject.thingElement.lossyScale.x;
        // offsetX is the larger of half the collider height and the scaled fixedTableRadiu. The
        // first row's centre is placed that far below the top reference, lowered further by
        // verticalSpace and 0.01.
        float offsetX = boxCollider2D.size.y * 0.5f < tempHorizontalNum ? tempHorizontalNum : boxCollider2D.size.y * 0.5f;
        float offsetTopY = topPointY - verticalSpace * FindUIObject.thingElement.lossyScale.x - offsetX - 0.01f;
        //子集列表
        List<GameObject> leftGameObject = new List<GameObject>();
        List<GameObject> rightGameObject = new List<GameObject>();
        List<GameObject> useGameObject = new List<GameObject>();
        leftGameObject.Clear();
        rightGameObject.Clear();
        useGameObject.Clear();
        // deskNum 0 fills every fitting cell, and a positive value fills cells until that many
        // desks exist. A negative value creates nothing; only the clearing above and the probe
        // cleanup take place.
        if (deskNum == 0)
        {
            //左边
            bool tempOffset = false;
            for (int i = 0; i < verticalNum; i++)
            {
                for (int j = 0; j < horizontalNumLeft; j++)
                {
                    // On the first cell only, if half the cell width is less than the scaled
                    // fixedTableRadiu, the left reference moves outward by that radius and the
                    // half-cell offset is dropped for every cell after. This keeps the first
                    // column's centre at least the radius away from the strip; e.g. a half width
                    // of 40 with radius 48 puts it 48 away instead of 40.
                    if (i == 0 && j == 0)
                    {
                        if (boxCollider2D.size.x * 0.5f < tempHorizontalNum)
                        {
                            leftPointX -= tempHorizontalNum;
                            tempOffset = true;
                        }
                    }
                    float offsetExtraDis = boxCollider2D.size.x * 0.5f;
                    if (tempOffset)
                    {
                        offsetExtraDis = 0;
                    }
                    // Columns run leftward from the strip and rows run downward one cell height
                    // each. Example with horizontalSpace 0, scale 1, a 100-wide cell and edge 490:
                    // half width 50 exceeds radius 48, so there is no shift; column 0 is at 440.01
                    // and column 1 at 340.01.
                    float currX = leftPointX - (horizontalSpace * FindUIObject.thingElement.lossyScale.x + offsetExtraDis) - boxCollider2D.size.x * j + 0.01f;
                    float currY = offsetTopY - boxCollider2D.size.y * i;
                    trackRect.position = new Vector2(currX, currY);
                    // Index 0 (row 0, column 0, beside the strip) becomes the main desk in
                    // CreateItem, and every other index a guest desk. A null for a rejected cell
                    // is still added, which keeps list positions equal to i * columns + j.
                    int currIndex = i * horizontalNumLeft + j;
                    GameObject createGameObject = CreateItem(trackRect, points, currIndex, parentNode, isSaveCRThing);
                    leftGameObject.Add(createGameObject);
                }
            }
            //右边                   
            tempOffset = false;
            // The right side mirrors the left, with columns growing rightward from the right strip
            // edge. Its cell 0 also yields a main desk, so up to two main desks can be placed.
            for (int i = 0; i < verticalNum; i++)
            {
                for (int j = 0; j < horizontalNumRight; j++)
                {
                    if (i == 0 && j == 0)
                    {
                        if (boxCollider2D.size.x * 0.5f < tempHorizontalNum)
                        {
                            rightPointX += tempHorizontalNum;
                            tempOffset = true;
                        }
                    }
                    float offsetExtraDis = boxCollider2D.size.x * 0.5f;
                    if (tempOffset)
                    {
                        offsetExtraDis = 0;
                    }
                    float currX = rightPointX + (horizontalSpace * FindUIObject.thingElement.lossyScale.x + offsetExtraDis) + boxCollider2D.size.x * j + 0.01f;
                    float currY = offsetTopY - boxCollider2D.size.y * i;
                    trackRect.position = new Vector2(currX, currY);
                    int currIndex = i * horizontalNumRight + j;
                    GameObject createGameObject = CreateItem(trackRect, points, currIndex, parentNode, isSaveCRThing);
                    rightGameObject.Add(createGameObject);
                }
            }

            //优先获取左边桌子排序到优先数组
            for (int i = 0; i < verticalNum; i++)
            {
                //倒序赋值保存顺序对应UI显示顺序 目的：！ 最上边优先展示
                for (int j = horizontalNumLeft - 1; j >= 0; j--)
                {
                    // Each row is read from its outermost column inward. The row 0, column 0 cell
                    // is left out, so the main desk gets no guest number.
                    int currIndex = i * horizontalNumLeft + j;
                    if (currIndex < leftGameObject.Count)
                    {
                        if (leftGameObject[currIndex] != null)
                        {
                            //跳过类型为MainDesk的桌子
                            if (j != 0 || i != 0)
                            {
                                useGameObject.Add(leftGameObject[currIndex]);
                            }
                        }
                    }

                }
            }
            //1之后插入右边桌子数据
            int k = 1;
            // Right desks are interleaved: k starts at 1 and steps by 2, so each right desk lands
            // after a left one. Once k passes the list length the remaining right desks are
            // appended; e.g. left [L1, L2] and right [R1, R2, R3] give [L1, R1, L2, R2, R3].
            for (int i = 0; i < verticalNum; i++)
            {
                //优先展示右边桌子 上边最先展示
                for (int j = horizontalNumRight - 1; j >= 0; j--)
                {
                    int currIndex = i * horizontalNumRight + j;
                    if (currIndex < rightGameObject.Count)
                    {
                        if (rightGameObject[currIndex] != null)
                        {
                            // The right side's main desk cell is skipped in the same way.
                            if (j == 0 && i == 0)
                            {
                                continue;
                            }
                            else
                            {
                                if (k > useGameObject.Count)
                                {
                                    useGameObject.Add(rightGameObject[currIndex]);
                                }
                                else
                                {
                                    useGameObject.Insert(k, rightGameObject[currIndex]);
                                }
                                k += 2;
                            }
                        }
                    }

                }
            }
            //排序及赋值编号展示
            for (int i = 0; i < useGameObject.Count; i++)
            {
                // Each desk's CrThing.number becomes its position in useGameObject plus one, shown
                // in its "Text" child and used in its object name. This overwrites the number
                // CreateItem displayed, and each desk must carry a UIThingElement with a "Text"
                // child holding a Text.
                UIThingElement currThingElement = useGameObject[i].GetComponent<UIThingElement>();
                Text currTxt = currThingElement.transform.Find("Text").GetComponent<Text>();
                currThingElement.CrThing.number = i + 1;
                currTxt.text = currThingElement.CrThing.number.ToString();
                currThingElement.gameObject.name = "客桌" + currTxt.text;

                if (currThingElement.CrThing.number == 0)
                {
                    currTxt.gameObject.SetActive(false);
                }
                else
                {
                    currTxt.gameObject.SetActive(true);
                }
            }
        }
        else if (deskNum > 0)
        {
            // The requested count is split with the left side taking the odd one; e.g. 7 gives 4
            // left and 3 right, and 1 gives 1 and 0.
            float leftItemNum = deskNum % 2 == 0 ? deskNum / 2 : deskNum / 2 + 1;
            float rightItemNum = deskNum - leftItemNum;
            if (leftItemNum > 0)
            {
                int tempNumLeft = 0;
                //左边
                bool tempOffset = false;
                for (int i = 0; i < verticalNum; i++)
                {
                    for (int j = 0; j < horizontalNumLeft; j++)
                    {
                        // Only desks actually created count toward the side's quota, including the
                        // main desk at cell 0. Rejected cells still use up an index, and once the
                        // quota is met the remaining cells get null so the list keeps one entry
                        // per cell.
                        if (tempNumLeft < leftItemNum)
                        {
                            if (i == 0 && j == 0)
                            {
                                if (boxCollider2D.size.x * 0.5f < tempHorizontalNum)
                                {
                                    leftPointX -= tempHorizontalNum;
                                    tempOffset = true;
                                }
                            }
                            float offsetExtraDis = boxCollider2D.size.x * 0.5f;
                            if (tempOffset)
                            {
                                offsetExtraDis = 0;
                            }
                            float currX = leftPointX - (horizontalSpace * FindUIObject.thingElement.lossyScale.x + offsetExtraDis) - boxCollider2D.size.x * j + 0.01f;
                            float currY = offsetTopY - boxCollider2D.size.y * i;
                            trackRect.position = new Vector2(currX, currY);
                            int currIndex = i * horizontalNumLeft + j;
                            GameObject createGameObject = CreateItem(trackRect, points, currIndex, parentNode, isSaveCRThing);
                            if (createGameObject != null)
                            {
                                tempNumLeft++;
                            }
                            leftGameObject.Add(createGameObject);
                        }
                        else
                        {
                            leftGameObject.Add(null);
                        }
                    }
                }
            }
            // With deskNum 1 the right quota is 0 and the right list stays empty; the ordering
            // loop below then skips it through its Count check.
            if (rightItemNum > 0)
            {
                int tempNumRight = 0;
                //右边                   
                bool tempOffset = false;
                for (int i = 0; i < verticalNum; i++)
                {
                    for (int j = 0; j < horizontalNumRight; j++)
                    {
                        if (tempNumRight < rightItemNum)
                        {
                            if (i == 0 && j == 0)
                            {
                                if (boxCollider2D.size.x * 0.5f < tempHorizontalNum)
                                {
                                    rightPointX += tempHorizontalNum;
                                    tempOffset = true;
                                }
                            }
                            float offsetExtraDis = boxCollider2D.size.x * 0.5f;
                            if (tempOffset)
                            {
                                offsetExtraDis = 0;
                            }
                            float currX = rightPointX + (horizontalSpace * FindUIObject.thingElement.lossyScale.x + offsetExtraDis) + boxCollider2D.size.x * j + 0.01f;
                            float currY = offsetTopY - boxCollider2D.size.y * i;
                            trackRect.position = new Vector2(currX, currY);
                            int currIndex = i * horizontalNumRight + j;
                            GameObject createGameObject = CreateItem(trackRect, points, currIndex, parentNode, isSaveCRThing);
                            if (createGameObject != null)
                            {
                                tempNumRight++;
                            }
                            rightGameObject.Add(createGameObject);
                        }
                        else
                        {
                            rightGameObject.Add(null);
                        }
                    }
                }
            }
            //优先获取左边桌子排序到优先数组
            for (int i = 0; i < verticalNum; i++)
            {
                // Unlike the fill-all branch, this branch reads both sides innermost column first.
                for (int j = 0; j < horizontalNumLeft; j++)
                {
                    int currIndex = i * horizontalNumLeft + j;
                    if (currIndex < leftGameObject.Count)
                    {
                        if (leftGameObject[currIndex] != null)
                        {
                            //跳过类型为MainDesk的桌子
                            if (j != 0 || i != 0)
                            {
                                useGameObject.Add(leftGameObject[currIndex]);
                            }
                        }
                    }

                }
            }
            //1之后插入右边桌子数据
            int k = 1;
            // Same alternating insertion as the fill-all branch: right desks go into every second
            // slot from index 1, and the rest are appended.
            for (int i = 0; i < verticalNum; i++)
            {
                for (int j = 0; j < horizontalNumRight; j++)
                {
                    int currIndex = i * horizontalNumRight + j;
                    if (currIndex < rightGameObject.Count)
                    {
                        if (rightGameObject[currIndex] != null)
                        {
                            if (j != 0 || i != 0)
                            {
                                if (k > useGameObject.Count)
                                {
                                    useGameObject.Add(rightGameObject[currIndex]);
                                }
                                else
                                {
                                    useGameObject.Insert(k, rightGameObject[currIndex]);
                                }
                                k += 2;
                            }
                        }
                    }
                }
            }
            //排序及赋值编号展示
            for (int i = 0; i < useGameObject.Count; i++)
            {
                // Numbering matches the fill-all branch: list position plus one, written to the
                // CrThing, the label and the object name.
                UIThingElement currThingElement = useGameObject[i].GetComponent<UIThingElement>();
                Text currTxt = currThingElement.transform.Find("Text").GetComponent<Text>();
                currThingElement.CrThing.number = i + 1;
                currTxt.text = currThingElement.CrThing.number.ToString();
                currThingElement.gameObject.name = "客桌" + currTxt.text;

                if (currThingElement.CrThing.number == 0)
                {
                    currTxt.gameObject.SetActive(false);
                }
                else
                {
                    currTxt.gameObject.SetActive(true);
                }
            }
        }
        // The probe is removed at once so it does not remain under parentNode; the early return at
        // the top happens before it exists.
        DestroyImmediate(trackGameObject);
    }

    /// <summary>
    /// 创建桌子物体item
    /// </summary>
    /// <param name="trackRect">桌子的追踪点</param>
    /// <param name="points">区域的所有点</param>
    /// <param name="index">当前桌子是第几个</param>
    /// <param name="parentNode">新创建的物体父节点</param>
    GameObject CreateItem(RectTransform trackRect, List<Vector2> points, int index, RectTransform parentNode, bool isSaveCRThing = false)
    {
        // A desk is created only when the probe's position lies inside the polygon and its
        // collider overlaps no drawn line. Otherwise nothing is instantiated and null is returned.
        if (IsInPolygon(trackRect.position, points) && !IsLineIntersect(trackRect))
        {
            GameObject createGameObject = null;
            UIThingElement thing = null;
            // Index 0 loads the MainDesk prefab and a main table record; any other index loads
            // GuestDesk. Both are loaded from Resources under the path built from
            // DrawClassifManage.
            if (index == 0)
            {
                createGameObject = Object.Instantiate<GameObject>(Resources.Load<GameObject>(DrawClassifManage.prefabeDirectory2DPath + DrawClassifManage.loading2DThingPath + "MainDesk"));
                thing = createGameObject.GetComponent<UIThingElement>();
                if (thing == null)
                {
                    // A UIThingElement is added if the prefab lacks one, so the type, name and
                    // CrThing can always be set below.
                    thing = createGameObject.AddComponent<UIThingElement>();
                }
                thing.elementType = UIThingElement.ElementType.MainDesk;
                string nameTxt = "主桌" + index;
                thing.Name = createGameObject.name = nameTxt;
                float currWidth = thing.GetComponent<RectTransform>().rect.width;
                float currHeight = thing.GetComponent<RectTransform>().rect.height;
                //默认大小80*80 + 50厘米边
                thing.SetThingLengthAndScale(currWidth, currHeight, Vector3.one);

                //这是一个按照像素计算的物体坐标值
                var pos = PointLineManage.PointToLinePoint(thing.transform.position);
                // Both coordinates from PointToLinePoint are multiplied by enlargeConversion, and
                // that scaled pair is what the CrThing stores.
                var pos1 = new Vector2(pos.x * PointLineManage.enlargeConversion, pos.y * PointLineManage.enlargeConversion);
                //在基类中添加对应的工厂物体（不保存时只做展示，不进入工厂类）
                thing.CrThing = isSaveCRThing ? FenvoVan.CloseRegionManager.Instance.hallLayout.AddWorkingTableAnchor(pos1.x, pos1.y, true, 0, false, true)
                    : new FenvoVan.CRThing(FenvoVan.CRThingType.MainTable, pos1.x, pos1.y, 0, Vector2.one);
            }
            else
            {
                createGameObject = Object.Instantiate<GameObject>(Resources.Load<GameObject>(DrawClassifManage.prefabeDirectory2DPath + DrawClassifManage.loading2DThingPath + "GuestDesk"));
                thing = createGameObject.GetComponent<UIThingElement>();
                if (thing == null)
                {
                    thing = createGameObject.AddComponent<UIThingElement>();
                }
                thing.elementType = UIThingElement.ElementType.GuestDesk;
                string nameTxt = "客桌" + index;
                thing.Name = createGameObject.name = nameTxt;
                float currWidth = thing.GetComponent<RectTransform>().rect.width;
                float currHeight = thing.GetComponent<RectTransform>().rect.height;
                //默认大小80*80 + 50厘米边
                thing.SetThingLengthAndScale(currWidth, currHeight, Vector3.one);

                //这是一个按照像素计算的物体坐标值
                var pos = PointLineManage.PointToLinePoint(thing.transform.position);
                var pos1 = new Vector2(pos.x * PointLineManage.enlargeConversion, pos.y * PointLineManage.enlargeConversion);
                //在基类中添加对应的工厂物体（不保存时只做展示，不进入工厂类）
                thing.CrThing = isSaveCRThing ? FenvoVan.CloseRegionManager.Instance.hallLayout.AddWorkingTableAnchor(pos1.x, pos1.y, false, 0, false, true)
                    : new FenvoVan.CRThing(FenvoVan.CRThingType.GuestTable, pos1.x, pos1.y, 0, Vector2.one);
                //战术编号设置
                Text textOther = thing.transform.Find("Text").GetComponent<Text>();
                // A guest desk's label shows its CrThing number and is hidden while that number is
                // 0. CalculatePos later renumbers the kept desks from 1.
                textOther.text = thing.CrThing.number.ToString();
                if (thing.CrThing.number == 0)
                {
                    textOther.gameObject.SetActive(false);
                }
                else
                {
                    textOther.gameObject.SetActive(true);
                }
            }
            // The tag is what lets DestroyDeskItem find this desk on the next layout.
            createGameObject.tag = tag_Desk;
            // After parenting, local scale is reset to one and the world position is copied from
            // the probe, so the desk centre lands on the tested cell.
            createGameObject.transform.SetParent(parentNode);
            createGameObject.transform.localScale = Vector3.one;
            RectTransform itemRect = createGameObject.GetComponent<RectTransform>();
            itemRect.position = trackRect.position;
            // The prefab must already carry a BoxCollider2D; its size is matched to the rect and
            // given a 0.1 edge radius.
            BoxCollider2D boxCollider = itemRect.GetComponent<BoxCollider2D>();
            boxCollider.size = new Vector2(itemRect.rect.width, itemRect.rect.height);
            boxCollider.edgeRadius = 0.1f;
            return createGameObject;
        }
        return null;
    }

    /// <summary>
    /// Deletes every direct child of backRect tagged as a desk. Moving scalePointManage under
    /// backRect first keeps it alive if it was parented to one of those desks. Children are
    /// collected before any are destroyed, because DestroyImmediate removes a child at once and
    /// would shift indices during the scan.
    /// </summary>
    public static void DestroyDeskItem(RectTransform backRect, bool isSaveCRThing = false)
    {
        FindUIObject.scalePointManage.transform.SetParent(backRect);
        System.Collections.ArrayList remove = new System.Collections.ArrayList();
        int count = backRect.childCount;
        if (count > 0)
        {
            for (int i = 0; i < count; i++)
            {
                if (backRect.GetChild(i).tag == tag_Desk)
                {
                    remove.Add(backRect.GetChild(i).gameObject);
                }
            }
        }
        //清空工作桌子组
        if (isSaveCRThing)
        {
            // The hall layout's working table group is cleared only in save mode, matching
            // CreateItem, which registers anchors only then.
            FenvoVan.CloseRegionManager.Instance.hallLayout.ClearWorkingTableGroup();
        }

        foreach (GameObject item in remove)
        {
            DestroyImmediate(item);
        }
    }
    /// <summary>
    /// 判断是否挤压其他
    /// </summary>
    /// <param name="rect"></param>
    /// <param name="backRect"></param>
    /// <returns></returns>
    bool IsIntersect(RectTransform rect, RectTransform backRect)
    {
        var item = rect.GetComponent<BoxCollider2D>();
        if (!item)
        {
            return false;
        }
        for (int i = 0; i < backRect.childCount; i++)
        {
            Transform needCheck = backRect.GetChild(i);
            if (needCheck != rect.transform)
            {
                BoxCollider2D boxCollider = needCheck.GetComponent<BoxCollider2D>();
                if (boxCollider)
                {
                    if (boxCollider.Distance(item).isOverlapped)

                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Tests the probe's collider against the collider from GetBoxCollider on each UILine child of
    /// lineAreaRect. Children without a UILine or without a collider are ignored, and the first
    /// overlap returns true.
    /// </summary>
    bool IsLineIntersect(RectTransform rect)
    {
        var item = rect.GetComponent<BoxCollider2D>();
        if (!item)
        {
            return false;
        }
        for (int i = 0; i < FindUIObject.lineAreaRect.childCount; i++)
        {
            UILine needCheck = FindUIObject.lineAreaRect.GetChild(i).GetComponent<UILine>();
            if (needCheck)
            {
                BoxCollider2D boxCollider = needCheck.GetBoxCollider();
                if (boxCollider)
                {
                    if (item.Distance(boxCollider).isOverlapped)

                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    //射线法判断点是否在多边形内部
    public bool IsInPolygon(Vector2 checkPoint, List<Vector2> polygonPoints)
    {
        // A null polygon counts as containing nothing. The list must hold at least one point,
        // because index 0 is read directly.
        if (polygonPoints == null)
        {
            return false;
        }
        int counter = 0;
        double xinters;
        Vector2 p1, p2;
        int pointCount = polygonPoints.Count;
        p1 = polygonPoints[0];
        // The loop runs pointCount times, and i % pointCount wraps the last step back to point 0,
        // which closes the polygon.
        for (int i = 1; i <= pointCount; i++)
        {
            p2 = polygonPoints[i % pointCount];
            // An edge is counted when the point's y lies in the half-open range (min, max] of the
            // edge's y values, so a vertex shared by two edges counts once. The point must also be
            // at or left of the crossing, and horizontal edges never count.
            if (checkPoint.y > Mathf.Min(p1.y, p2.y))
            {
                if (checkPoint.y <= Mathf.Max(p1.y, p2.y))
                {
                    if (checkPoint.x <= Mathf.Max(p1.x, p2.x))
                    {
                        if (p1.y != p2.y)
                        {
                            // Example: square (0,0), (10,0), (10,10), (0,10) and point (5,5). Only
                            // the edge x = 10 passes, giving crossing 10, so the count is 1, which
                            // is odd, and the point is inside.
                            xinters = (checkPoint.y - p1.y) * (p2.x - p1.x) / (p2.y - p1.y) + p1.x;
                            if (p1.x == p2.x || checkPoint.x <= xinters)
                            {
                                counter++;
                            }
                        }
                    }
                }
            }
            p1 = p2;
        }
        //偶数在盒子外
        if (counter % 2 == 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }
}
