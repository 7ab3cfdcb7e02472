/*
 * Extracts closed outlines of the opaque area of an image loaded through WWW, as lists of 2D
 * points. GetOutLineWithPNG stores the path and runs ComputeEdge as a nested coroutine, which
 * works in three stages. First it binarizes alpha into a per-pixel grid and keeps opaque pixels
 * with one to seven opaque neighbours as edge points; then it walks connected edge points into
 * ordered contours thinned by OptimizeVertex; finally it orients each contour and files those with
 * area above 10 into CloseAreas. Results are complete only once the coroutine finishes, and each
 * successful load clears the previous results.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;

public class PNGOutLineExtract : MonoBehaviour
{
    /// <summary>
    /// Edge points as (column, row, 0), filled in stage 1.
    /// </summary>
    private List<Vector3> newLists = new List<Vector3>();
    /// <summary>
    /// One entry per pixel in row-major order, index = row * width + column, rebuilt on each load.
    /// </summary>
    private List<PNGVertex> pngVertexList = new List<PNGVertex>();
    /// <summary>
    /// Four orthogonal offsets first, then four diagonal; this order decides which neighbour the
    /// contour walk takes first.
    /// </summary>
    private List<ClPoint> dir8s = new List<ClPoint>();
    private List<List<PNGVertex>> vertexCloses; //轮廓线数据
    private List<List<Vector2>> closeAreas; //轮廓闭合区域
    private string m_pngPath = string.Empty;

    public PNGOutLineExtract()
    {
        dir8s.Add(new ClPoint(-1, 0));
        dir8s.Add(new ClPoint(0, 1));
        dir8s.Add(new ClPoint(1, 0));
        dir8s.Add(new ClPoint(0, -1));
        dir8s.Add(new ClPoint(-1, 1));
        dir8s.Add(new ClPoint(1, 1));
        dir8s.Add(new ClPoint(1, -1));
        dir8s.Add(new ClPoint(-1, -1));
        vertexCloses = new List<List<PNGVertex>>();
        closeAreas = new List<List<Vector2>>();
    }

    /// <summary>
    /// Returns the live list, which is cleared and refilled on each successful load.
    /// </summary>
    public List<List<Vector2>> CloseAreas
    {
        get
        {
            return closeAreas;
        }
    }

    public string pngPath
    {
        get
        {
            return m_pngPath;
        }
    }


    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public IEnumerator GetOutLineWithPNG(string fileName)
    {
        m_pngPath = fileName;
        // Takes the text between the last backslash and the last dot, so "C:\img\a.png" gives
        // "Out_a". Without a dot the length clamps to 0 and the name is just "Out_"; without a
        // backslash the start is 0.
        int startWordIndex = fileName.LastIndexOf("\\") + 1;
        int wordLength = fileName.LastIndexOf(".");
        wordLength = wordLength - startWordIndex;
        if (wordLength < 0)
        {
            wordLength = 0;
        }
        if (startWordIndex < 0)
        {
            startWordIndex = 0;
        }

        string outName = "Out_" + fileName.Substring(startWordIndex, wordLength);
        // Yielding the enumerator makes Unity run ComputeEdge as a nested coroutine and resume
        // only after it finishes.
        yield return ComputeEdge(fileName, outName);
    }

    private IEnumerator ComputeEdge(string fileName, string outName)  // 包涵了非同步方法
    {
        WWW www = new WWW(fileName);
        yield return www;
        // On a load error only a log is written, so the results of the previous load stay in
        // place.
        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D texture = www.texture;
            //  测试边缘检测
            Color[] colors = texture.GetPixels();

            // GetPixels lays pixels out left to right, bottom row first, so the outer loop index i
            // is the row counted from the bottom.
            int width = texture.width;
            int hight = texture.height;
            newLists.Clear();
            pngVertexList.Clear();
            closeAreas.Clear();
            vertexCloses.Clear();

            Stopwatch watch = new Stopwatch();
            watch.Start();

            #region 1、先取出所有Alpha通道 > 0的所有边缘点
            for (int i = 0; i < hight; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    int index = i * width + j;
                    // Alpha is binarized: exactly 0 stays 0 and any other value, including
                    // semi-transparent, becomes 1. point.x is the row and point.y the column.
                    PNGVertex pNGVertex = new PNGVertex(i, j, colors[index].a == 0 ? new Color(colors[index].r, colors[index].g, colors[index].b, 0) : new Color(colors[index].r, colors[index].g, colors[index].b, 1));
                    pNGVertex.visited = false;
                    pNGVertex.isTranparent = false;
                    pngVertexList.Add(pNGVertex);
                }
            }

            List<PNGVertex> contourLineLists = new List<PNGVertex>();
            for (int i = 0; i < hight; i++)
            {
                for (int j = 0; j < width; j++)  // 找所有边缘线点
                {
                    int index = i * width + j;
                    int aroundTransparent = 0;
                    PNGVertex points = pngVertexList[index];
                    // Counts opaque in-range neighbours; out-of-image neighbours are not counted.
                    for (int k = 0; k < dir8s.Count; k++)  // 计算各点四周有几个点是不透明的，按八邻域搜索方式找
                    {
                        ClPoint tempPoint = points.point + dir8s[k];
                        if (tempPoint.x >= 0 && tempPoint.x < hight && tempPoint.y >= 0 && tempPoint.y < width)
                        {
                            int tempIndex = tempPoint.x * width + tempPoint.y;
                            PNGVertex tempPoints = pngVertexList[tempIndex];
                            if (tempPoints.color.a.Equals(1))
                            {
                                aroundTransparent += 1;
                            }
                        }
                    }

                    // An interior opaque pixel with all 8 neighbours opaque and an isolated one
                    // with none are both excluded. A fully opaque pixel on the image border has at
                    // most 5 in-range neighbours, so it counts as an edge.
                    if (0 < aroundTransparent && aroundTransparent < 8 && points.color.a.Equals(1))
                    {
                        newLists.Add(new Vector3(points.point.y, points.point.x));  // 将边缘点加入集合
                        contourLineLists.Add(points);
                    }
                    else
                    {
                        // This flag marks every non-edge pixel, including opaque interior ones.
                        points.isTranparent = true;
                    }
                }
            }
            #endregion

            #region 2、将所有同一轮廓上的边缘状态设置为已走过
            // Depth-first walk: each pop pushes at most one unvisited neighbouring edge point, so
            // mConturlist grows as an ordered path along the outline.
            Stack<PNGVertex> mStack = new Stack<PNGVertex>();
            for (int i = 0; i < contourLineLists.Count; i++)
            {
                PNGVertex tempEature = contourLineLists[i];
                List<PNGVertex> mConturlist = new List<PNGVertex>();
                // mConturlist is new on each pass, so only visited decides here. For an already
                // visited start the list stays empty and the OptimizeVertex call below stores
                // nothing.
                if (tempEature.visited == false && mConturlist.Contains(tempEature) == false)  // 遍历设置同一轮廓线的所有点(要求：IsQual函数在中，点的xy不能相同，否则遍历过程会出错)
                {
                    tempEature.visited = true;
                    mStack.Push(tempEature);
                    mConturlist.Add(tempEature);
                    while (mStack.Count != 0)
                    {
                        PNGVertex PNGVertex = mStack.Peek();
                        mStack.Pop();
                        int aroundUnVisit = 0;
                        for (int j = 0; j < dir8s.Count; j++)   // 按八邻域方法找
                        {
                            ClPoint tempPoints = PNGVertex.point + dir8s[j];  // 得到每个邻居的坐标

                            if (tempPoints.x >= 0 && tempPoints.x < hight && tempPoints.y >= 0 && tempPoints.y < width)
                            {
                                // GetVertex scans the whole edge list linearly for every neighbour
                                // lookup.
                                PNGVertex VertexVisit = GetVertex(contourLineLists, tempPoints.x, tempPoints.y);  // 根据邻域坐标找到点位置
                                if (VertexVisit != null && !VertexVisit.visited && !mConturlist.Contains(VertexVisit))
                                {
                                    mStack.Push(VertexVisit);
                                    VertexVisit.visited = true;
                                    mConturlist.Add(VertexVisit);
                                    aroundUnVisit += 1;
                                    break;
                                }
                            }
                        }

                        // Dead end: look for a neighbour of the path's last point that is already
                        // on the path, to close a loop or cut off a side branch.
                        if (aroundUnVisit == 0)
                        {
                            // 找到没走过的点
                            PNGVertex PNGVertexUnVisit = mConturlist[mConturlist.Count - 1];
                            PNGVertex tempPNGVertexEdge = null;
                            int tempEdgeIndex = -1;
                            for (int j = 0; j < dir8s.Count; j++)
                            {
                                ClPoint tempPoints = PNGVertexUnVisit.point + dir8s[j];
                                if (tempPoints.x >= 0 && tempPoints.x < hight && tempPoints.y >= 0 && tempPoints.y < width)
                                {
                                    PNGVertex VertexVisit = GetVertex(contourLineLists, tempPoints.x, tempPoints.y);
                                    if (VertexVisit != null)
                                    {
                                        // GetListVertexIndex returns the last matching position in
                                        // the path.
                                        tempEdgeIndex = GetListVertexIndex(mConturlist, VertexVisit);
                                        if (tempEdgeIndex > -1)
                                        {
                                            tempPNGVertexEdge = mConturlist[tempEdgeIndex];
                                            break;
                                        }
                                    }
                                }
                            }

                            if (tempPNGVertexEdge != null) // 如果找到没走过的点，且待添加回路(在边缘邻域八方向内)
                            {
                                // For a path P0..P9 ending at P9 whose first path neighbour is P7,
                                // the points P9, P8, P7 (in that order) are cut off and stored as
                                // their own contour, which OptimizeVertex drops at 3 or fewer
                                // points, and the walk resumes from P7. If that neighbour is P0,
                                // or the path has 3 points or fewer, nothing is pushed and this
                                // walk may end.
                                if (!tempPNGVertexEdge.IsQual(mConturlist[0]) && mConturlist.Count > 3)
                                {
                                    List<PNGVertex> mAgainClose = new List<PNGVertex>();  // 添加没遍历到的点形成新闭合轮廓
                                    for (int j = mConturlist.Count - 1; j >= tempEdgeIndex; j--)
                                    {
                                        mAgainClose.Add(mConturlist[j]);
                                        mConturlist.Remove(mConturlist[j]);
                                    }
                                    OptimizeVertex(vertexCloses, mAgainClose);
                                    mStack.Push(tempPNGVertexEdge);
                                }
                            }
                            else
                            {
                                // No path neighbour: backtrack from the end, dropping points until
                                // one still has an unvisited edge neighbour, and resume from it.
                                mConturlist.Remove(PNGVertexUnVisit);
                                while (mConturlist.Count > 0)
                                {
                                    PNGVertex tempEdgeVertex = mConturlist[mConturlist.Count - 1];  // 返回最后一元素
                                    aroundUnVisit = 0;
                                    for (int j = 0; j < dir8s.Count; j++)
                                    {
                                        ClPoint tempPoints = tempEdgeVertex.point + dir8s[j];
                                        if (tempPoints.x >= 0 && tempPoints.x < hight && tempPoints.y >= 0 && tempPoints.y < width)
                                        {
                                            PNGVertex VertexVisit = GetVertex(contourLineLists, tempPoints.x, tempPoints.y);
                                            if (VertexVisit != null && !VertexVisit.visited && !mConturlist.Contains(VertexVisit))
                                            {
                                                aroundUnVisit += 1;
                                                break;
                                            }
                                        }
                                    }
                                    if (aroundUnVisit != 0)
                                    {
                                        mStack.Push(tempEdgeVertex);
                                        break;
                                    }
                                    else
                                    {
                                        mConturlist.Remove(tempEdgeVertex); // 做兼容
                                    }
                                }

                            }
                        }
                    }
                }
                // The path left after the walk becomes a contour, subject to OptimizeVertex's
                // minimum of 4 points.
                OptimizeVertex(vertexCloses, mConturlist);  // 优化
            }
            #endregion

            #region 3、将相应封闭区域存储(1.顺逆时针方向存储 2.按从大到小顺序存储)
            // tempArea holds the largest area accepted so far. minIndex counts the contours
            // accepted so far. Contours with area 10 or less are discarded.
            float tempArea = float.MinValue;
            int minIndex = 0;
            float areaMinValue = 10;
            for (int i = 0; i < vertexCloses.Count; i++)
            {
                List<Vector2> tempClosePosition = new List<Vector2>();
                for (int j = 0; j < vertexCloses[i].Count; j++)
                {
                    PNGVertex vertex = vertexCloses[i][j];
                    // Converted to (column, row) so x is horizontal and y vertical.
                    tempClosePosition.Add(new Vector2(vertex.point.y, vertex.point.x));  // 屏幕坐标转换为PNG图片坐标
                }

                float tempArea2 = MathUtility.CalculateArea(tempClosePosition);

                // 如果坐标系(x向右，y向上)
                bool isPointsClockwise = KUIType.PointsClockwise(tempClosePosition);
                // A clockwise list keeps its first point and reverses the rest, e.g. [p0, p1, p2,
                // p3] becomes [p0, p3, p2, p1].
                if (isPointsClockwise == true)  // 如果是顺时针方向,调整为逆Unity的左手定义规则
                {
                    List<Vector2> tempCloseAreaPositionInvert = new List<Vector2>(); // Unity的左手定义规则
                    tempCloseAreaPositionInvert.Add(tempClosePosition[0]);
                    for (int j = tempClosePosition.Count - 1; j >= 1; j--) // 逆Unity的左手定义规则
                    {
                        tempCloseAreaPositionInvert.Add(tempClosePosition[j]);
                    }

                    // Accepted areas 50, 80, 60 in that order give [80, 50, 60]: each new record
                    // goes to the front and anything else goes to the back, so the list is not
                    // fully sorted.
                    if (minIndex == 0)
                    {
                        if (tempArea2 > areaMinValue) // 如果面积大于某小面积(如10)将轮廓线添加进去，并记录最大面积，用于以后的某面积轮廓插入头部
                        {
                            tempArea = tempArea2;
                            closeAreas.Add(tempCloseAreaPositionInvert);
                            minIndex += 1;
                        }
                    }
                    else
                    {
                        if (tempArea2 > areaMinValue) // 如果面积大于某小面积(如10)将轮廓线添加进去
                        {
                            // A contour goes to the front only if its area is larger than the
                            // largest area accepted so far. Otherwise it is appended.
                            if (tempArea2 > tempArea)
                            {
                                closeAreas.Insert(0, tempCloseAreaPositionInvert); // 如果面积大于最大面积，则从前面插入
                                tempArea = tempArea2;
                            }
                            else
                            {
                                closeAreas.Add(tempCloseAreaPositionInvert); // 如果面积大于某值小于最大面积，则从后面添加
                            }
                            minIndex += 1;
                        }
                    }
                }
                else
                {
                    if (minIndex == 0)
                    {
                        if (tempArea2 > areaMinValue) // 如果面积大于某小面积(如10)将轮廓线添加进去，并记录最大面积，用于以后的某面积轮廓插入头部
                        {
                            tempArea = tempArea2;
                            closeAreas.Add(tempClosePosition);
                            minIndex += 1;
                        }
                    }
                    else
                    {
                        if (tempArea2 > areaMinValue) // 如果面积大于某小面积(如10)将轮廓线添加进去
                        {
                            if (tempArea2 > tempArea)
                            {
                                closeAreas.Insert(0, tempClosePosition); // 如果面积大于最大面积，则从前面插入
                                tempArea = tempArea2;
                            }
                            else
                            {
                                closeAreas.Add(tempClosePosition); // 如果面积大于某值小于最大面积，则从后面添加
                            }
                            minIndex += 1;
                        }
                    }
                }
            }
            #endregion

            watch.Stop();

            // Logs the contour count before the area filter and the elapsed time in seconds.
            UnityEngine.Debug.Log(GetType() + "/ComputeEdge/__区域数：" + vertexCloses.Count + "__" + (watch.ElapsedMilliseconds * 0.001f).ToString());
        }
        else
        {
            UnityEngine.Debug.Log("___" + www.error);
        }
    }

    /// <summary>
    /// 轮廓优化算法：封闭曲线层优化
    /// </summary>
    /// <param name="vertexCloses"></param>
    /// <param name="tempClose"></param>
    private void OptimizeVertex(List<List<PNGVertex>> vertexCloses, List<PNGVertex> tempClose)
    {
        // Lists of 3 or fewer points are ignored and never stored.
        if (tempClose.Count > 3)
        {
            List<PNGVertex> tempAddClose = new List<PNGVertex>();
            int count = 0;
            int count2 = 0;
            ClPoint tempPoint = tempClose[0].point;
            tempAddClose.Add(tempClose[0]);
            for (int i = 1; i < tempClose.Count; i++)
            {
                ClPoint tempPoint2 = tempClose[i].point;
                int absX = Mathf.Abs(tempPoint2.x - tempPoint.x);
                int absY = Mathf.Abs(tempPoint2.y - tempPoint.y);
                int MaxAbs = absX > absY ? absX : absY;
                int MinAbs = absX < absY ? absX : absY;
                // A point is kept by distance only if it is more than 10 pixels from the last kept
                // point on its larger axis and more than 1 on its smaller axis. Long straight runs
                // have a smaller offset of 0 and are thinned by the skip counter instead.
                if (MaxAbs > 10)
                {
                    if (MinAbs > 1)
                    {
                        tempAddClose.Add(tempClose[i]);
                        tempPoint = tempPoint2;
                        count += 1;
                    }
                    else
                    {
                        count2 += 1;
                    }
                }
                else
                {
                    count2 += 1;
                }

                // Every tenth skipped point is kept; count2 is not reset when a point is kept by
                // distance.
                if (count2 >= 10)
                {
                    tempAddClose.Add(tempClose[i]);
                    tempPoint = tempPoint2;
                    count += 1;
                    count2 = 0;
                }
            }

            // If thinning leaves fewer than 4 points, the unthinned list is stored instead.
            if (tempAddClose.Count < 4)
                vertexCloses.Add(tempClose);
            else
                vertexCloses.Add(tempAddClose);
        }
    }

    /// <summary>
    /// Returns the index of the last point with the same coordinates, or -1 if none matches.
    /// </summary>
    private int GetListVertexIndex(List<PNGVertex> points, PNGVertex vertex)
    {
        int listVertexIndex = -1;
        for (int i = 0; i < points.Count; i++)
        {
            PNGVertex curVertex = points[i];
            if (curVertex.IsQual(vertex))
            {
                listVertexIndex = i;
            }
        }
        return listVertexIndex;
    }

    /// <summary>
    /// Returns the first point at the given row and column, or null.
    /// </summary>
    private PNGVertex GetVertex(List<PNGVertex> points, int x, int y)
    {
        for (int i = 0; i < points.Count; i++)
        {
            int tempX = points[i].point.x;
            int tempY = points[i].point.y;
            if (x == tempX && y == tempY)
            {
                return points[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Pixel with point.x as row and point.y as column. Equals is not overridden, so List.Contains
    /// on these compares references.
    /// </summary>
    private class PNGVertex
    {
        public ClPoint point;
        public Color color;
        public bool visited = false;
        public bool isTranparent = false;
        public PNGVertex(int X, int Y, Color _color)
        {
            point = new ClPoint(X, Y);
            color = _color;
            visited = false;
            isTranparent = false;
        }

        public PNGVertex(ClPoint point, Color _color)
        {
            this.point = point;
            color = _color;
            visited = false;
            isTranparent = false;
        }

        /// <summary>
        /// Compares coordinates through ClPoint.Equals, so two separate instances at one pixel
        /// count as equal.
        /// </summary>
        public bool IsQual(PNGVertex vertex)
        {
            if (vertex.point.Equals(point))
            {
                return true;
            }
            return false;
        }
    }

    private class ClPoint
    {
        public int x;
        public int y;

        public ClPoint(int X, int Y)
        {
            x = X;
            y = Y;
        }

        public static bool operator ==(ClPoint point1, ClPoint point2)
        {
            return point1.x - point2.x == 0 && point1.y - point2.y == 0; // 运算符重载
        }

        public static bool operator !=(ClPoint point1, ClPoint point2)
        {
            return !(point1 == point2);  // 运算符重载
        }

        public static ClPoint operator +(ClPoint point1, ClPoint point2)
        {
            return new ClPoint(point1.x + point2.x, point1.y + point2.y); // 运算符重载
        }

        public static ClPoint operator -(ClPoint point1, ClPoint point2)
        {
            return new ClPoint(point1.x - point2.x, point1.y - point2.y); // 运算符重载
        }

        // 重写GetHashCode()
        public override int GetHashCode()
        {
            // Combines x with y shifted left by 2, e.g. (1, 2) gives 1 ^ 8 = 9; equal points
            // always hash alike.
            return x.GetHashCode() ^ (y.GetHashCode() << 2);
        }

        // 重写 Equals()函数
        public override bool Equals(object other)
        {
            // Null or any non-ClPoint argument returns false.
            if (!(other is ClPoint))
            {
                return false;
            }

            ClPoint other2 = (ClPoint)other;
            return (this.x.Equals(other2.x) && this.y.Equals(other2.y));
        }

    }
}
