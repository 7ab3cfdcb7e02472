/*
 * Static 2D geometry and Unity mesh helpers: segment intersection, several point-in-polygon tests,
 * polygon area and centroid, triangulated polygon meshes, extrusion into prisms, mesh subdivision,
 * slicing a region into axis-aligned cells, and merging two overlapping polygons. Polygons are
 * lists of Vector2 treated as closed loops, with the last vertex joined back to the first by
 * modulo indexing. Closeness uses two tolerances: constSpace (0.01) for equal points, equal
 * coordinates and parallel lines, and Esp (0.1) for the collinearity test inside IsOnline and the
 * ray-casting tests built on it. Mesh builders map world (x, z) to polygon (x, y), triangulate
 * through PlaneTriangle, and reuse x and z as UVs. Slicing and merging are built on the
 * lower-level tests, so changing a tolerance or a test changes their results too.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// All members are static, and the only values shared between calls are the tolerances constSpace
/// and Esp.
/// </summary>
public class MathUtility
{
    /// <summary>
    /// 线段判断误差值
    /// </summary>
    private const float constSpace = 0.01f;

    /// <summary>
    /// 求交点
    /// </summary>
    /// <param name="v0"></param>
    /// <param name="v1"></param>
    /// <param name="v2"></param>
    /// <param name="v3"></param>
    /// <param name="interPoints"></param>
    /// <returns></returns>
    public static bool IntersectLineSegment(Vector2 v0, Vector2 v1, Vector2 v2, Vector2 v3, out Vector2 interPoints)
    {
        // The out point is set before either early return, so callers see zero whenever the result
        // is false.
        interPoints = Vector2.zero;
        // The denominator is a 2D cross product of the two direction vectors (v1-v0) and (v3-v2).
        // It is zero exactly when the segments are parallel or one has zero length. The compare is
        // exact, so nearly parallel segments pass it and produce large parameters.
        float denominator = (v1.x - v0.x) * (v3.y - v2.y) - (v3.x - v2.x) * (v1.y - v0.y);
        if (denominator == 0)//拒绝平行
        {
            // Parallel or collinear segments are rejected even when they overlap.
            return false;
        }
        //求出两个线段所在直线的交点所对应两条线段方程的参数解
        float ua = ((v2.x - v0.x) * (v3.y - v2.y) - (v3.x - v2.x) * (v2.y - v0.y)) / denominator;
        // ua is the position along v0→v1 and ub the position along v2→v3, both as fractions: 0 at
        // the start point and 1 at the end. Example: v0=(0,0), v1=(2,0), v2=(1,-1), v3=(1,1) gives
        // denominator 4, ua = 2/4 = 0.5 and ub = 2/4 = 0.5.
        float ub = ((v2.x - v0.x) * (v1.y - v0.y) - (v1.x - v0.x) * (v2.y - v0.y)) / denominator;

        //代入直线方程可求得交点
        if (ua < 0 || ua > 1 || ub < 0 || ub > 1)
        {
            // A parameter outside [0,1] means the infinite lines cross beyond the end of one
            // segment. Values of exactly 0 or 1 still count, so touching at an endpoint is a hit.
            return false;
        }
        // The point is rebuilt from the first segment only. With the example above this gives
        // (0,0) + 0.5·(2,0) = (1,0).
        interPoints.x = v0.x + (ua * (v1.x - v0.x));
        interPoints.y = v0.y + (ua * (v1.y - v0.y));
        return true;
    }



    /// <summary>
    /// 使用CrossNumber判断点是否在多边形内部
    /// </summary>
    /// <param name="checkPoint"></param>
    /// <param name="polygonPoints"></param>
    /// <returns></returns>
    public static bool IsInPolygon(Vector2 checkPoint, List<Vector2> polygonPoints)
    {
        // Null returns false. An empty list is not caught here, and the read of element 0 below
        // needs at least one vertex.
        if (polygonPoints == null)
            return false;

        int inPolygonNum = 0;
        double xintersection;
        var nCount = polygonPoints.Count;

        // p1 trails p2 through the loop, so each pass looks at one edge. The index i % nCount
        // sends the last edge back to vertex 0.
        var p1 = polygonPoints[0];
        for (int i = 1; i <= nCount; i++)
        {
            var p2 = polygonPoints[i % nCount];
            // The half-open y test (strictly above the lower end, at or below the upper end) makes
            // a vertex shared by two edges count once for the horizontal ray. The x test drops
            // edges that lie wholly left of the point, so the ray runs toward +x.
            if (checkPoint.y > Mathf.Min(p1.y, p2.y) && checkPoint.y <= Mathf.Max(p1.y, p2.y) && checkPoint.x <= Mathf.Max(p1.x, p2.x))
            {
                // Horizontal edges are skipped here, which also keeps the division below away from
                // a zero denominator.
                if (p1.y != p2.y)
                {
                    // This is the x where the edge crosses the horizontal line through checkPoint,
                    // found by linear interpolation along the edge.
                    xintersection = (checkPoint.y - p1.y) * (p2.x - p1.x) / (p2.y - p1.y) + p1.x;
                    // A vertical edge counts without a compare, because the bounding test above
                    // has already placed the point at or left of it.
                    if (p1.x == p2.x || checkPoint.x <= xintersection)
                        inPolygonNum++;
                }
            }
            p1 = p2;
        }

        // An odd crossing count means inside. Example: for the square (0,0),(1,0),(1,1),(0,1) and
        // the point (0.5,0.5), only the right edge passes every test, so the count is 1 and the
        // result is true.
        if (inPolygonNum % 2 == 0)
            return false;
        else
            return true;
    }





    /// <summary>
    /// 判定点p是否在多边形内部 (视线法)
    /// </summary>
    /// <param name="p"></param>
    /// <param name="polygonPoints"></param>
    /// <returns></returns>
    private static bool PtInPolygon(Vector2 p, List<Vector2> polygonPoints)
    {
        // This counts crossings of a horizontal ray toward +x. It is the same idea as IsInPolygon,
        // but with a tolerance for horizontal edges.
        int nCount = 0;
        // 先判断水平线y是否在图形内
        // 水平线可以过判断点，图形最上边线顶点及最下边线顶点
        // 循环判断图形的每条边是否相交，求出相交点的X轴坐标
        // 根据所有的相交点的X轴坐标算交点个数，如果相交点的数量是奇数则判定点在图形内；否则判定点在图形外，
        for (int i = 0; i < polygonPoints.Count; i++)
        {
            Vector2 p1 = polygonPoints[i];
            var i2 = (i + 1) % polygonPoints.Count;
            Vector2 p2 = polygonPoints[i2];            // 以Y轴为X轴作水平线，计算出判定点水平线上的最大区间
            // Edges whose ends differ in y by less than constSpace are treated as horizontal and
            // skipped. This also keeps the interpolation away from tiny denominators.
            if (Mathf.Abs(p1.y - p2.y) < constSpace)
            {
                // 两个顶点连线与水平线平行线或重合，忽略
                continue;
            }
            // The range [min, max) makes a vertex at the point's height count for only one of its
            // two edges.
            if (p.y >= Mathf.Min(p1.y, p2.y) && p.y < Mathf.Max(p1.y, p2.y))
            {
                //判断图形的边与水平线的距离是否在判定点的区域上
                double y = (double)(p.y - p1.y) * (double)(p2.x - p1.x) / (p2.y - p1.y) + p1.x;
                //相交时，交点一定在判定点的右边
                if (y > p.x)
                {
                    // 求交点以减少跟判定点的比较次数
                    nCount++;
                }
            }
        }
        // Only crossings strictly right of the point count, so a point lying exactly on a
        // non-horizontal edge gets no crossing from that edge.
        return (nCount % 2 == 1);
    }

    /// <summary>
    /// 判断三角形abc是朝向顺时针还是逆时针
    /// </summary>
    /// <param name="p1"></param>
    /// <param name="p2"></param>
    /// <param name="p0"></param>
    /// <returns></returns>
    private static float Mulutiply(Vector2 p1, Vector2 p2, Vector2 p0)
    {
        //叉乘
        return ((p1.y - p0.y) * (p2.x - p0.x) - (p2.y - p0.y) * (p1.x - p0.x));
    }


    /// <summary>
    /// 线段相交判断
    /// </summary>
    /// <param name="p0"></param>
    /// <param name="p1"></param>
    /// <param name="p2"></param>
    /// <param name="p3"></param>
    /// <returns></returns>
    private static bool Intersect(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
    {
        // The first four terms test whether the two segments' bounding boxes overlap. The last two
        // use the signs of Mulutiply cross products to require that each segment's endpoints lie
        // on opposite sides of the other segment's line, or on it. Zero products are accepted, so
        // touching at an endpoint and collinear overlap both return true.
        return
        (
            Mathf.Max(p0.x, p1.x) >= Mathf.Min(p2.x, p3.x) &&
            Mathf.Max(p2.x, p3.x) >= Mathf.Min(p0.x, p1.x) &&
            Mathf.Max(p0.y, p1.y) >= Mathf.Min(p2.y, p3.y) &&
            Mathf.Max(p2.y, p3.y) >= Mathf.Min(p0.y, p1.y) &&
            Mulutiply(p2, p1, p0) * Mulutiply(p1, p3, p0) >= 0 &&
            Mulutiply(p0, p3, p2) * Mulutiply(p3, p1, p2) >= 0
        );
    }

    /// <summary>
    /// 判断pos是否在线段p1 p2上
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="p1"></param>
    /// <param name="p2"></param>
    /// <returns></returns>
    public static bool IsOnline(Vector2 pos, Vector2 p1, Vector2 p2)
    {
        // The cross product must be within Esp of zero (near collinear), and this tolerance grows
        // with segment length because the product is not normalised. Both coordinate products must
        // be at most 0, which puts pos between p1 and p2 on each axis. Example: pos=(1,0) with
        // p1=(0,0), p2=(2,0) gives cross 0, x product -1 and y product 0, so true. pos=(3,0) fails
        // the x product, which is 3.
        return
        (
            Mathf.Abs(Mulutiply(p1, p2, pos)) < Esp &&
            ((p1.x - pos.x) * (p2.x - pos.x) <= 0) &&
            ((p1.y - pos.y) * (p2.y - pos.y) <= 0)
        );
    }




    /// <summary>
    /// 射线法判断点是否在多边形内部
    /// </summary>
    /// <param name="point"></param>
    /// <param name="polygon"></param>
    /// <returns></returns>
    public static bool InPolygon(Vector2 point, List<Vector2> polygon)
    {
        // This is ray casting that counts points on an edge as inside. InPolygonOnLine repeats the
        // same walk but returns a three-way code.
        int vcout = polygon.Count;
        int nCount = 0;
        // The ray runs from the point leftward to x = float.MinValue, so crossings are counted on
        // the left side.
        Vector2 beginPoint = new Vector2(float.MinValue, point.y);
        for (int i = 0; i < vcout; i++)
        {
            var p1 = polygon[i];
            var p2 = polygon[(i + 1) % vcout];
            // A point on any edge, within IsOnline's tolerance, returns inside at once, before any
            // counting.
            if (IsOnline(point, p1, p2))//最坏情况 点在线段上
            {
                return true;
            }
            // Edges that are nearly horizontal (y difference under Esp) are skipped before the
            // vertex checks.
            if (Mathf.Abs(p1.y - p2.y) < Esp)//当线段和水平线平行时 跳过
            {
                continue;
            }
            // A vertex lying on the ray is counted only when it is the upper end of the edge.
            // Checking p1 here and p2 below, a vertex where the outline crosses the ray counts
            // once, and a vertex where it only touches counts 0 or 2, which leaves the parity
            // right.
            if (IsOnline(p1, point, beginPoint))//当p1坐标和点的坐标y相等时
            {
                if (p1.y > p2.y)//p2在p1点上方 p1point在线段内 则交点数加1
                {
                    nCount++;
                }
                continue;
            }
            if (IsOnline(p2, point, beginPoint))//当p2坐标和点的坐标y相等时
            {
                if (p2.y > p1.y)//p1在p2点上方 p2point在线段内 则交点数加1
                {
                    nCount++;
                }
                continue;
            }
            // The remaining edges have neither end on the ray, so a hit from Intersect is a plain
            // crossing.
            if (Intersect(point, beginPoint, p1, p2))//当线段和射线相交 正确的相交
            {
                nCount++;
            }
        }
        //交点为偶数时，点在多边形外部；为奇数时，点在多边形内部。 
        if (nCount % 2 == 1)
        {
            // An odd count means inside. Edges already returned true earlier.
            return true;
        }
        return false;
    }


    /// <summary>
    /// 求平面多边形的面积
    /// </summary>
    /// <param name="Points"></param>
    /// <returns></returns>
    public static float CalculateArea(List<Vector2> Points)
    {
        //多边形面积部分
        float area = 0;
        // The shoelace formula sums x_i·y_j − x_j·y_i over every edge (i, j), with j wrapping to
        // 0.
        int j = 0;
        for (int i = 0; i < Points.Count; i++)
        {
            j = (i + 1) % Points.Count;
            // Example: the square (0,0),(2,0),(2,2),(0,2) gives terms 0, 4, 4 and 0. The sum is 8
            // and the area is 4.
            area += Points[i].x * Points[j].y - Points[j].x * Points[i].y;
        }
        // The absolute value makes the result the same for either winding. An empty list gives 0.
        float tempArea = Mathf.Abs(0.5f * area);
        return tempArea;
    }


    /// <summary>
    /// 创建平面多边形
    /// </summary>
    /// <param name="mater"></param>
    /// <param name="faceDown"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public static GameObject CreatPloygonMesh(Vector3[] s_Vertives, Material mater, bool faceDown, string name = "PloygonMesh")
    {
        // An empty array returns null before any GameObject is created.
        if (s_Vertives.Length <= 0) return null;
        GameObject tempPloygonMesh = new GameObject(name);
        tempPloygonMesh.AddComponent<MeshFilter>();
        tempPloygonMesh.AddComponent<MeshRenderer>();
        Mesh tempMesh = new Mesh();
        Vector3[] tempVertives = s_Vertives;
        List<Vector2> vertives = new List<Vector2>();
        for (int i = 0; i < tempVertives.Length; i++)
        {
            // Vertices are projected onto the XZ plane for triangulation. Their y values stay in
            // the mesh but take no part in the triangulation.
            vertives.Add(new Vector2(tempVertives[i].x, tempVertives[i].z));
        }
        // GetMinPos and GetMaxPos return a Vector2 widened to Vector3 (z = 0), so the XZ point's
        // second coordinate sits in .y until the next lines move it to z. Both methods pick an
        // actual vertex with extreme x, not a bounding-box corner.
        Vector3 localMin = GetMinPos(vertives);
        Vector3 localMax = GetMaxPos(vertives);
        // Both corners take the first vertex's y, so they lie on one height.
        localMin = new Vector3(localMin.x, tempVertives[0].y, localMin.y);
        localMax = new Vector3(localMax.x, tempVertives[0].y, localMax.y);
        // This centre is replaced with zero before the method returns, and the vertices are never
        // offset by it, so the mesh keeps its input coordinates.
        tempPloygonMesh.transform.position = (localMin + localMax) * 0.5f;
        List<int> triVertives = new List<int>();
        PlaneTriangle planeTri = new PlaneTriangle(vertives.ToArray());
        // PlaneTriangle returns index triples in the vertex order of vertives, which matches
        // s_Vertives one to one. That is why the indices apply directly to the 3D array.
        int[] indexTri = planeTri.Triangulate();
        for (int i = 0; i < indexTri.Length; i += 3)
        {
            // faceDown reverses each triangle's corner order. This flips which side is the front
            // face and the normal that RecalculateNormals derives.
            if (faceDown)
            {
                triVertives.Add(indexTri[i + 2]);
                triVertives.Add(indexTri[i + 1]);
                triVertives.Add(indexTri[i]);
            }
            else
            {
                triVertives.Add(indexTri[i]);
                triVertives.Add(indexTri[i + 1]);
                triVertives.Add(indexTri[i + 2]);
            }
        }
        List<Vector2> uvs = new List<Vector2>();
        for (int i = 0; i < tempVertives.Length; i++)
        {
            // UVs equal world x and z, so a texture repeats once per world unit.
            Vector2 uv = new Vector2(tempVertives[i].x, tempVertives[i].z);
            uvs.Add(uv);
        }
        tempMesh.vertices = tempVertives;
        tempMesh.uv = uvs.ToArray();
        tempMesh.triangles = triVertives.ToArray();
        tempMesh.RecalculateBounds();
        // Normals are computed after the triangles are assigned, because they are derived from the
        // triangle winding.
        tempMesh.RecalculateNormals();
        tempPloygonMesh.GetComponent<MeshFilter>().mesh = tempMesh;
        tempPloygonMesh.GetComponent<MeshRenderer>().material = mater;
        tempPloygonMesh.transform.position = Vector3.zero;
        return tempPloygonMesh;
    }

    /// <summary>
    /// 点是否在点集合中
    /// </summary>
    /// <param name="pointList"></param>
    /// <param name="point"></param>
    private static bool IsContainPoint(List<Vector3> pointList, Vector3 point)
    {
        for (int i = 0; i < pointList.Count; i++)
        {
            Vector3 pos = pointList[i];
            // Vector3 == in Unity compares within a small built-in tolerance rather than exactly.
            if (pos == point)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 求重心算法
    /// </summary>
    /// <param name="mPoints"></param>
    /// <returns></returns>
    public static Vector2 GetCenterOfGravityPoint(List<Vector2> mPoints)
    {
        // Each step adds the signed area of the triangle formed by the origin, the current vertex
        // and the previous vertex. That triangle's centroid, (sum of the two vertices)/3, is
        // weighted by its area. Dividing by the total area gives the polygon centroid, and the
        // sign cancels. Example: the square (0,0),(2,0),(2,2),(0,2) gives area −4 and Gx = Gy =
        // −4, so the result is (1,1).
        float area = 0.0f;//多边形面积
        float Gx = 0.0f, Gy = 0.0f;// 重心的x、y
        for (int i = 1; i <= mPoints.Count; i++)
        {
            float iLat = mPoints[i % mPoints.Count].x;
            float iLng = mPoints[i % mPoints.Count].y;
            float nextLat = mPoints[i - 1].x;
            float nextLng = mPoints[i - 1].y;
            float temp = (iLat * nextLng - iLng * nextLat) / 2.0f;
            area += temp;
            Gx += temp * (iLat + nextLat) / 3.0f;
            Gy += temp * (iLng + nextLng) / 3.0f;
        }
        // A zero-area input, such as collinear or repeated points, divides by zero here.
        Gx = Gx / area;
        Gy = Gy / area;
        return new Vector2(Gx, Gy);
    }

    /// <summary>
    /// 横线段 + 物体 -> 线段排序 -> polyggen  [ 支持特殊图形]
    /// </summary>
    /// <param name="points">四点中心的边线集合</param>
    /// <param name="things">包含的物体</param>
    /// <param name="dicGapAreas">只有物体的面积</param>
    /// <returns></returns>
    public static Dictionary<int, List<Vector2>> SliptAreaSupportSpecial(List<Vector2> points, List<Vector2> things, out Dictionary<int, List<Vector2>> dicGapAreas)
    {
        // dicGapAreas is assigned first, so it is a valid empty dictionary even when the method
        // returns null early.
        dicGapAreas = new Dictionary<int, List<Vector2>>();
        // This is the next key for dicGapAreas. It advances only when a cell is moved there.
        int noSepcialAreaCnt = 0;

        //检测参数
        if (points == null || points.Count < 3) return null;
        //删除在同一条边上的顶点的关键点 新关键点关键点变少
        List<Vector2> pointsL = removeLinePoint(points);
        // removeLinePoint drops vertices where consecutive edges run in the same or the opposite
        // direction. Fewer than three remaining vertices leaves no region to slice.
        if (pointsL.Count < 3)
        {
            Debug.LogError("don't constructing the graph after delete the point on the line");
            return null;
        }

        //点都已经确定的线段集合 On + On  -- On
        List<Vector2> lineAreaPoints = new List<Vector2>();
        // This copy keeps the simplified outline in its order for every later InPolygon test.
        // GetDoLineIntersertPoint sorts its first list in place, so pointsL is reordered and then
        // grows with extra key points.
        for (int i = 0; i < pointsL.Count; i++)
        {
            lineAreaPoints.Add(pointsL[i]);
        }

        //构建横线模块
        Dictionary<int, List<Vector2>> dicLineObline = GetAreaObLine(pointsL);
        //横线与横线交点的关键点 On * On  -- O1
        List<Vector2> doLinePointList = GetDoLineIntersertPoint(pointsL, dicLineObline, lineAreaPoints);
        // Horizontal and vertical lines through each outline vertex are cut against the slanted
        // outline edges. Crossings inside the outline that are not already outline vertices become
        // extra key points.
        if (doLinePointList.Count > 0)
        {
            pointsL.AddRange(doLinePointList);
        }

        //横线与物体边的交点的关键点 (On + O4) * On -- O2
        List<Vector2> pointsDetail1 = new List<Vector2>();
        List<Vector2> soLineIntertPointList = new List<Vector2>();
        // things is read as groups of four corners, one quadrilateral per object, so its count
        // must be a multiple of four.
        for (int i = 0; things != null && i < things.Count; i += 4)
        {
            pointsDetail1.Clear();
            soLineIntertPointList.Clear();

            pointsDetail1.Add(things[i]);
            pointsDetail1.Add(things[i + 1]);
            pointsDetail1.Add(things[i + 2]);
            pointsDetail1.Add(things[i + 3]);
            // Lines through each object corner are cut against the slanted outline edges in the
            // same way as for the outline's own vertices.
            soLineIntertPointList.AddRange(GetDoLineIntersertPoint(pointsDetail1, dicLineObline, lineAreaPoints));
            if (soLineIntertPointList.Count > 0)
            {
                pointsL.AddRange(soLineIntertPointList);
            }
        }

        //物体得关键点 4
        if (things != null && things.Count > 0)
        {
            // Object corners are added as key points too, so cell boundaries line up with the
            // objects' x and y values.
            pointsL.AddRange(things);
        }

        //所有的关键点集合 On + O1 + O2 + 4

        List<float> xValues = new List<float>();
        List<float> yValues = new List<float>();
        // The distinct x and y values, merged within constSpace, become the grid lines. The first
        // value seen in a cluster is the one kept.
        for (int i = 0; i < pointsL.Count; i++)
        {
            Vector2 pos = pointsL[i];
            if (!IsContainValue(xValues, pos.x))
            {
                xValues.Add(pos.x);
            }
            if (!IsContainValue(yValues, pos.y))
            {
                yValues.Add(pos.y);
            }
        }

        //最终的所有得切片的关键点 (On + O1 + O2 + 4)(x) * (On + O1 + O2 + 4)(y)  --  O(n ^ 3) 
        List<Vector2> allPoints = new List<Vector2>();
        // Both value lists are sorted ascending, so the grid is built from the lowest y and the
        // lowest x upward.
        xValues.Sort((float s0, float s1) => {
            return s0.CompareTo(s1);
        });
        yValues.Sort((float s0, float s1) => {
            return s0.CompareTo(s1);
        });
        // The grid is scanned row by row from the lowest y, so allPoints is ordered by y and then
        // by x. A candidate is kept only if InPolygon puts it inside or on the outline and it is
        // not a near duplicate.
        for (int i = 0; i < yValues.Count; i++)
        {
            for (int j = 0; j < xValues.Count; j++)
            {
                Vector2 maybeAddPoint = new Vector2(xValues[j], yValues[i]);
                //剔除不在边线范围的没有用的点
                if (InPolygon(maybeAddPoint, lineAreaPoints) && !IsContainPoints(allPoints, maybeAddPoint))
                {
                    allPoints.Add(maybeAddPoint);
                }
            }
        }

        //行与列的集合
        Dictionary<int, List<Vector2>> rowPoints = new Dictionary<int, List<Vector2>>();
        // Points are grouped into rows. A point whose y is more than constSpace from the current
        // row's first y starts a new key, giving keys 0, 1, 2… in rising y.
        if (allPoints.Count > 0)
        {
            int keyCount = 0;
            float preY = allPoints[0].y;
            for (int i = 0; i < allPoints.Count; i++)
            {
                if (Mathf.Abs(preY - allPoints[i].y) > constSpace)
                {
                    preY = allPoints[i].y;
                    keyCount++;
                }

                if (!rowPoints.ContainsKey(keyCount))
                {
                    rowPoints[keyCount] = new List<Vector2>();
                }
                rowPoints[keyCount].Add(allPoints[i]);

            }


        }
        else
        {
            // No grid point inside the outline leaves rowPoints empty, and the check that follows
            // returns null.
            Debug.LogError("allPoints cout less than 1");
        }


        Dictionary<int, List<Vector2>> tempAreas = new Dictionary<int, List<Vector2>>();

        //切片数 0 == less
        if (rowPoints.Keys.Count < 1) return null;
        // This is the next key for kept cells. It advances only when a cell is kept, so the keys
        // stay contiguous from 0.
        int tempAreaIndex = 0;

        //使用三点切割 最下面的点舍弃掉了
        for (int i = 0; i < rowPoints.Count - 1; i++)
        {
            // Each pass takes the band between row i and row i+1. The two rows' points are merged
            // and sorted by x so they can be grouped into columns.
            List<Vector2> pointsxAll = new List<Vector2>();
            pointsxAll.AddRange(rowPoints[i]);
            pointsxAll.AddRange(rowPoints[i + 1]);
            // List.Sort is not stable, so within one column the order of the lower and upper
            // points is not fixed. This is why four-point cells are later rebuilt from their min
            // and max.
            pointsxAll.Sort((Vector2 s0, Vector2 s1) => {
                return s0.x.CompareTo(s1.x);
            });

            //根据列号 按X进行分类
            Dictionary<int, List<Vector2>> rowPointxDic = new Dictionary<int, List<Vector2>>();
            if (pointsxAll.Count > 0)
            {
                // Columns are grouped the same way as rows: an x more than constSpace from the
                // current column's first x starts the next key.
                int keyCount = 0;
                float preY = pointsxAll[0].x;
                for (int j = 0; j < pointsxAll.Count; j++)
                {
                    if (Mathf.Abs(preY - pointsxAll[j].x) > constSpace)
                    {
                        preY = pointsxAll[j].x;
                        keyCount++;
                    }

                    if (!rowPointxDic.ContainsKey(keyCount))
                    {
                        rowPointxDic[keyCount] = new List<Vector2>();
                    }
                    rowPointxDic[keyCount].Add(pointsxAll[j]);

                }

                //所有的行都有两个以上的点  以shang左 右 下 左右下  左 右  左 右 下  左 下
                // ----------------------------------------   i+1  行
                //0    1              2             
                // ---------------------------------------   i    行
                for (int j = 0; j < rowPointxDic.Count - 1; j++)
                {
                    //创建切片列表
                    if (!tempAreas.ContainsKey(tempAreaIndex))
                    {
                        // Adjacent columns j and j+1 form one cell. Each column adds its first one
                        // or two points, so a cell holds 2 to 4 points.
                        tempAreas[tempAreaIndex] = new List<Vector2>();
                    }

                    //添加切片点到切片
                    if (rowPointxDic[j].Count < 2)
                    {
                        tempAreas[tempAreaIndex].Add(rowPointxDic[j][0]);
                    }
                    else
                    {
                        tempAreas[tempAreaIndex].Add(rowPointxDic[j][0]);
                        tempAreas[tempAreaIndex].Add(rowPointxDic[j][1]);
                    }
                    if (rowPointxDic[j + 1].Count < 2)
                    {
                        tempAreas[tempAreaIndex].Add(rowPointxDic[j + 1][0]);
                    }
                    else
                    {
                        tempAreas[tempAreaIndex].Add(rowPointxDic[j + 1][0]);
                        tempAreas[tempAreaIndex].Add(rowPointxDic[j + 1][1]);
                    }

                    //小于三个点
                    if (tempAreas[tempAreaIndex].Count < 3)
                    {
                        // A cell with fewer than three points is no polygon. It is emptied, and
                        // its index is reused for the next cell.
                        tempAreas[tempAreaIndex].Clear();
                    }
                    else
                    {
                        // When objects exist, four-point cells are squared to their min/max
                        // rectangle and checked against the objects. Triangles are kept as they
                        // are.
                        if (things != null && things.Count > 0)
                        {
                            //矩形 或去 最大 最小 的x，y大小
                            if (tempAreas[tempAreaIndex].Count == 4)
                            {
                                // For an axis-aligned four-point cell, GetMinPos gives the
                                // lower-left point and GetMaxPos the upper-right point, because
                                // ties in x are broken by y.
                                Vector3 minPos = GetMinPos(tempAreas[tempAreaIndex]);
                                Vector3 maxPos = GetMaxPos(tempAreas[tempAreaIndex]);

                                tempAreas[tempAreaIndex].Clear();
                                // The rectangle is rebuilt as lower-left, upper-left, upper-right,
                                // lower-right.
                                Vector2 p0 = new Vector2(minPos.x, minPos.y);
                                Vector2 p1 = new Vector2(minPos.x, maxPos.y);
                                Vector2 p2 = new Vector2(maxPos.x, maxPos.y);
                                Vector2 p3 = new Vector2(maxPos.x, minPos.y);
                                tempAreas[tempAreaIndex].Add(p0);
                                tempAreas[tempAreaIndex].Add(p1);
                                tempAreas[tempAreaIndex].Add(p2);
                                tempAreas[tempAreaIndex].Add(p3);


                                //矩形的中心点在任意一个四边物体上
                                if (IsAreaInThingArea(things, tempAreas[tempAreaIndex]))
                                {
                                    // A cell whose centre lies inside an object moves to
                                    // dicGapAreas and is cleared here. tempAreaIndex is not
                                    // advanced, so the next cell takes the same slot.
                                    if (!dicGapAreas.ContainsKey(noSepcialAreaCnt))
                                    {
                                        dicGapAreas[noSepcialAreaCnt] = new List<Vector2>();
                                    }
                                    dicGapAreas[noSepcialAreaCnt].AddRange(tempAreas[tempAreaIndex]);
                                    tempAreas[tempAreaIndex].Clear();
                                    noSepcialAreaCnt++;
                                }
                                else
                                {
                                    // A rectangle outside every object is kept, and the next cell
                                    // gets a new slot.
                                    tempAreaIndex++;
                                }
                            }
                            else
                            {
                                tempAreaIndex++;
                            }
                        }
                        else
                        {
                            tempAreaIndex++;
                        }
                    }
                }
            }
            else
            {
                Debug.LogError("tempAreas cout less than 1");
            }
        }

        // Final pass over the kept cells: triangles are sorted by descending y and then descending
        // x, and four-point cells become min/max rectangles. Example: the outline
        // (0,0),(2,0),(2,2),(0,2) with no objects yields one cell, (0,0),(0,2),(2,2),(2,0).
        for (int i = 0; i < tempAreas.Count; i++)
        {
            var area = tempAreas[i];
            if (area.Count == 3)
            {
                area.Sort((Vector2 s0, Vector2 s1) =>
                {
                    // Descending y, with ties broken by descending x, gives a triangle a fixed
                    // order no matter how the slicing added its points.
                    var res = s1.y.CompareTo(s0.y);
                    if (res == 0)
                    {
                        res = s1.x.CompareTo(s0.x);
                    }
                    return res;
                });
            }
            else if (area.Count == 4)
            {
                //矩形 或去 最大 最小 的x，y大小
                Vector3 minPos = GetMinPos(area);
                Vector3 maxPos = GetMaxPos(area);

                area.Clear();
                Vector2 p0 = new Vector2(minPos.x, minPos.y);
                Vector2 p1 = new Vector2(minPos.x, maxPos.y);
                Vector2 p2 = new Vector2(maxPos.x, maxPos.y);
                Vector2 p3 = new Vector2(maxPos.x, minPos.y);
                area.Add(p0);
                area.Add(p1);
                area.Add(p2);
                area.Add(p3);
            }
            else
            {
                Debug.LogError(i + "__area point Count = " + area.Count);
            }
        }

        if (dicGapAreas.Count > 1)
        {
            //优化空白区域
            for (int i = dicGapAreas.Count - 1; i >= 0; i--)
            {
                List<Vector2> oarea;
                if (!dicGapAreas.TryGetValue(i, out oarea)) continue;
                Vector3 min1 = GetMinPos(oarea);
                Vector3 max1 = GetMaxPos(oarea);
                for (int j = dicGapAreas.Count - 2; j >= 0; j--)
                {
                    List<Vector2> narea;
                    if (!dicGapAreas.TryGetValue(j, out narea)) continue;
                    Vector3 min2 = GetMinPos(narea);

                    // A gap cell whose min point lies strictly inside another gap cell's box is
                    // removed.
                    if (min2.x > min1.x && min2.x < max1.x && min2.y > min1.y && min2.y < max1.y)
                    {
                        dicGapAreas.Remove(j);
                    }
                    else if (min1.x > min2.x && max1.x < min2.x && min1.y > min2.y && max1.y < min2.y)
                    {
                        dicGapAreas.Remove(j);
                    }
                }
            }
        }


        // Only the non-gap cells are returned. Cells that cover objects leave through dicGapAreas.
        return tempAreas;
    }


    #region support special

    /// <summary>
    /// 计算浮点的误差
    /// </summary>
    /// <param name="p0"></param>
    /// <param name="p1"></param>
    /// <returns></returns>
    private static bool IsPointEqual(Vector2 p0, Vector2 p1)
    {
        // Each axis is compared separately against constSpace, so the tolerance region is a
        // square, not a circle. The compare is strict, unlike IsContainPoints.
        if (Mathf.Abs(p0.x - p1.x) < constSpace && Mathf.Abs(p0.y - p1.y) < constSpace)
        {
            return true;
        }
        return false;

    }


    /// <summary>
    /// 当前区域的中心点是否被物体包含
    /// </summary>
    /// <param name="things"></param>
    /// <param name="areas"></param>
    /// <returns></returns>
    private static bool IsAreaInThingArea(List<Vector2> things, List<Vector2> areas)
    {
        if (areas.Count < 0) return false;

        // For the rectangle cells passed in, these are opposite corners, so their midpoint is the
        // cell centre.
        Vector2 min = GetMinPos(areas);
        Vector2 max = GetMaxPos(areas);
        Vector2 center = (max + min) * 0.5f;

        List<Vector2> thingPointsRect = new List<Vector2>();
        // Objects are read four corners at a time. IsInPolygon has no on-edge tolerance, so a
        // centre exactly on an object's left edge may not count.
        for (int i = 0; i < things.Count; i += 4)
        {
            thingPointsRect.Clear();
            thingPointsRect.Add(things[i]);
            thingPointsRect.Add(things[i + 1]);
            thingPointsRect.Add(things[i + 2]);
            thingPointsRect.Add(things[i + 3]);

            if (IsInPolygon(center, thingPointsRect))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 获取线段和横线的交点
    /// </summary>
    /// <param name="areaPoints"></param>
    /// <param name="dicObline"></param>
    /// <param name="points"></param>
    /// <returns></returns>
    private static List<Vector2> GetDoLineIntersertPoint(List<Vector2> areaPoints, Dictionary<int, List<Vector2>> dicObline, List<Vector2> points)
    {
        // Intersections are collected in a list separate from the outline points, because callers
        // merge them into their own key-point list.
        List<Vector2> doLinePointList = new List<Vector2>();
        //范围中的横线应该和包含横行物体的个横线和线段的交点  或物体的一个边
        if (dicObline != null && dicObline.Count > 0)
        {
            //是否有y值相同的两个点 交叉线段加上的线段点  无法换算
            areaPoints.Sort((Vector2 s0, Vector2 s1) => { return s0.y.CompareTo(s1.y); });
            // preY starts at float.MaxValue so the first point passes. Later points within
            // constSpace of the last processed y are skipped, giving one horizontal probe line per
            // distinct y.
            float preY = float.MaxValue;
            for (int i = 0; i < areaPoints.Count; i++)
            {
                Vector2 tmpPos0 = areaPoints[i];
                //法线
                Vector2 tmpPos1 = new Vector2(areaPoints[i].x - 1, tmpPos0.y);

                // The probe from tmpPos0 to tmpPos1 is a unit-length horizontal line pointing
                // left. LineIntersection2 treats it as an infinite line.
                if (Mathf.Abs(tmpPos0.y - preY) > constSpace)
                {

                    for (int j = 0; j < dicObline.Count; j++)
                    {
                        Vector2 p0 = dicObline[j][0];
                        Vector2 p1 = dicObline[j][1];
                        Vector2 outPos = Vector2.zero;


                        //防止法线方向集中  用法线的内积判定
                        float normalD = Vector2.Dot((tmpPos1 - tmpPos0).normalized, (p1 - p0).normalized);
                        // A |dot| within 0.0001 of 1 means the probe is parallel to the edge, and
                        // such edges are skipped.
                        if (Mathf.Abs(Mathf.Abs(normalD) - 1) > 0.0001)
                        {
                            // LineIntersection2 intersects infinite lines, so the crossing may lie
                            // beyond the edge's ends. The InPolygon test keeps only crossings
                            // inside or on the outline given in points, and the two duplicate
                            // checks drop outline vertices and repeats.
                            if (MathUtility.LineIntersection2(tmpPos0, tmpPos1, p0, p1, out outPos))
                            {
                                //添加点在物体的范围中
                                if (MathUtility.InPolygon(outPos, points) && !IsContainPoints(points, outPos) && !IsContainPoints(doLinePointList, outPos))
                                {
                                    doLinePointList.Add(outPos);
                                }
                            }
                        }
                    }
                    // preY is updated only for lines that were processed, so a cluster of close y
                    // values is measured from its first member.
                    preY = tmpPos0.y;
                }

            }

            //竖线
            areaPoints.Sort((Vector2 s0, Vector2 s1) => { return s0.x.CompareTo(s1.x); });
            // This is the vertical pass. It mirrors the horizontal one, with points sorted by x
            // and a downward probe of length 1.
            float preX = float.MaxValue;
            for (int i = 0; i < areaPoints.Count; i++)
            {
                Vector2 tmpPos0 = areaPoints[i];
                //法线
                Vector2 tmpPos1 = new Vector2(tmpPos0.x, areaPoints[i].y - 1);

                if (Mathf.Abs(tmpPos0.x - preX) > constSpace)
                {
                    for (int j = 0; j < dicObline.Count; j++)
                    {
                        Vector2 p0 = dicObline[j][0];
                        Vector2 p1 = dicObline[j][1];
                        Vector2 outPos = Vector2.zero;

                        //防止法线方向集中  用法线的内积判定
                        float normalD = Vector2.Dot((tmpPos1 - tmpPos0).normalized, (p1 - p0).normalized);
                        if (Mathf.Abs(Mathf.Abs(normalD) - 1) > 0.0001)
                        {
                            if (MathUtility.LineIntersection2(tmpPos0, tmpPos1, p0, p1, out outPos))
                            {
                                //添加点在物体的范围中
                                if (MathUtility.InPolygon(outPos, points) && !IsContainPoints(points, outPos) && !IsContainPoints(doLinePointList, outPos))
                                {
                                    doLinePointList.Add(outPos);
                                }
                            }
                        }
                    }
                    preX = tmpPos0.x;
                }

            }
        }

        // The caller's areaPoints list is left sorted by x.
        return doLinePointList;
    }

    /// <summary>
    /// 求线段的交点
    /// </summary>
    /// <param name="p1"></param>
    /// <param name="p2"></param>
    /// <param name="p3"></param>
    /// <param name="p4"></param>
    /// <param name="interPoint"></param>
    /// <returns></returns>
    public static bool LineIntersection2(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, out Vector2 interPoint)
    {
        // When the lines are treated as parallel, the result is false and the out point is (0,0).
        bool res = false;
        interPoint.x = 0;
        interPoint.y = 0;
        float xDet = Cross2D(p1, p2, p3, p4);
        // Lines count as parallel when the unnormalised cross product is under constSpace in
        // magnitude, so how much angle is tolerated depends on the segments' lengths.
        if (Mathf.Abs(xDet) >= constSpace)//相交
        {
            //此处求出的交点是线段的直线方程的交点
            interPoint.x = ((p2.x - p1.x) * (p4.x - p3.x) * (p3.y - p1.y) + (p2.y - p1.y) * (p4.x - p3.x) * p1.x - (p2.x - p1.x) * (p4.y - p3.y) * p3.x) / xDet;
            interPoint.y = -((p2.y - p1.y) * (p4.y - p3.y) * (p3.x - p1.x) + (p2.x - p1.x) * (p4.y - p3.y) * p1.y - (p2.y - p1.y) * (p4.x - p3.x) * p3.y) / xDet;
            return true;
        }
        return res;

    }

    /// <summary>
    /// 平面朝向
    /// 
    /// </summary>
    /// <param name="p1"></param>
    /// <param name="p2"></param>
    /// <param name="p3"></param>
    /// <param name="p4"></param>
    /// <returns>
    /// 第一条线在第二条线的顺时针方向 >0
    /// 第一条线在第二条线的逆时针方向 <0
    /// 平行
    /// xDet == 0
    /// </returns>


    public static float Cross2D(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
    {
        // This computes dy1·dx2 − dx1·dy2 for directions (p2−p1) and (p4−p3), which is the usual
        // x1·y2 − y1·x2 cross product with its sign flipped. It is zero for parallel lines.
        float xDet = (p2.y - p1.y) * (p4.x - p3.x) - (p2.x - p1.x) * (p4.y - p3.y);
        return xDet;
    }


    /// <summary>
    /// 获取最小的位置
    /// </summary>
    /// <param name="points"></param>
    /// <returns></returns>
    public static Vector3 GetMinPos(List<Vector2> points)
    {
        // The start value is float.MaxValue so the first point replaces it. An empty list returns
        // (MaxValue, MaxValue, 0).
        Vector2 minPos = new Vector2(float.MaxValue, float.MaxValue);
        for (int i = 0; i < points.Count; i++)
        {
            // The result is one input point: the one with the smallest x, where a later point
            // within 0.1 in x wins if its y is lower. The result can depend on input order.
            // Example: (0,5),(0.05,1),(3,0) gives (0.05,1), but in the order (0.05,1),(0,5) it
            // gives (0,5).
            if (points[i].x < minPos.x)
            {
                minPos = points[i];
            }
            else if (Mathf.Abs(points[i].x - minPos.x) < 0.1f)
            {
                if (points[i].y < minPos.y)
                {
                    minPos = points[i];
                }
            }
        }

        return minPos;
    }
    /// <summary>
    /// 获取最大的位置
    /// </summary>
    /// <param name="points"></param>
    /// <returns></returns>
    public static Vector3 GetMaxPos(List<Vector2> points)
    {
        // This mirrors GetMinPos: the largest x, with ties within 0.1 broken toward the higher y.
        // An empty list returns (MinValue, MinValue, 0).
        Vector2 maxPos = new Vector2(float.MinValue, float.MinValue);
        for (int i = 0; i < points.Count; i++)
        {
            if (points[i].x > maxPos.x)
            {
                maxPos = points[i];
            }
            else if (Mathf.Abs(points[i].x - maxPos.x) < 0.1f)
            {
                if (points[i].y > maxPos.y)
                {
                    maxPos = points[i];
                }
            }
        }

        return maxPos;
    }

    /// <summary>
    /// 删除同一条边上的多余的 顶点 构建新的图形
    /// </summary>
    /// <param name="points"></param>
    /// <returns></returns>
    private static List<Vector2> removeLinePoint(List<Vector2> points)
    {
        // Null or fewer than three points returns null. SliptAreaSupportSpecial checks its input
        // before calling.
        if (points == null || points.Count < 3) return null;

        List<Vector2> removeLineVer = new List<Vector2>();
        // preVct holds the previous vertex, not a direction. Starting at Vector2.zero is harmless
        // because isInit skips the first comparison.
        Vector2 preVct = Vector2.zero;
        bool isInit = true;
        for (int i = 0; i < points.Count; i++)
        {
            //两个VecX01满足 ->方向相同 ->方向不同（要么再在逆时针方向不用的两个边上） V 法线相同VecX01((1,2),(2,4))
            //保证在有顺序的列表中这样只可能一个正一个反
            var VecX0 = points[(i) % points.Count];
            var VecX1 = points[(i + 1) % points.Count];
            // nowVct is the unit direction of the edge leaving the current vertex toward the next
            // one, wrapping at the end.
            Vector2 nowVct = (VecX1 - VecX0).normalized;
            if (!isInit)
            {
                //判断上次的线和此次的线方向是否相同 相同则记录这三个点中间的点 下一次循环剔除所有的记录过的顶点 即完成删除同一条边上的多余的点
                Vector2 preVct1 = (VecX0 - preVct).normalized;
                // The incoming direction (previous→current) is compared with the outgoing one.
                // |dot| within 0.001 of 1 marks the current vertex as lying on a straight run or a
                // reversal. Vertex 0 is never marked, because its incoming edge from the last
                // vertex is not compared. Example: (0,0),(1,0),(2,0),(2,2),(0,2) marks (1,0) and
                // leaves the four corners.
                float dot = Mathf.Abs(Vector2.Dot(preVct1, nowVct));
                //相同添加到清除List
                if (Mathf.Abs(Mathf.Abs(dot) - 1f) < 0.001f)
                {
                    removeLineVer.Add(VecX0);
                }
            }

            if (isInit) isInit = false;
            preVct = VecX0; //不是zero了
        }

        // Removal matches through IsContainPoints, so any vertex within constSpace of a marked one
        // is dropped as well.
        List<Vector2> newPoints = new List<Vector2>();
        for (int i = 0; i < points.Count; i++)
        {
            if (!IsContainPoints(removeLineVer, points[i]))
            {
                newPoints.Add(points[i]);
            }
        }
        return newPoints;
    }


    /// <summary>
    /// 添加的是否包含列表中的数据
    /// </summary>
    /// <param name="points"></param>
    /// <param name="pos"></param>
    /// <returns></returns>
    private static bool IsContainPoints(List<Vector2> points, Vector2 pos)
    {
        // Null counts as not found. Both axes must be within constSpace, inclusive.
        if (points == null) return false;

        for (int i = 0; i < points.Count; i++)
        {
            if (Mathf.Abs(points[i].x - pos.x) <= constSpace)
            {
                if (Mathf.Abs(points[i].y - pos.y) <= constSpace)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 添加的值是否包含 误差使用constSpace
    /// </summary>
    /// <param name="values"></param>
    /// <param name="v"></param>
    /// <returns></returns>
    private static bool IsContainValue(List<float> values, float v)
    {

        // Null counts as not found. The tolerance is inclusive, so values exactly constSpace apart
        // are merged.
        if (values == null) return false;


        for (int i = 0; i < values.Count; i++)
        {
            if (Mathf.Abs(values[i] - v) <= constSpace)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 线段列表
    /// </summary>
    /// <param name="points"></param>
    /// <returns></returns>
    private static Dictionary<int, List<Vector2>> GetAreaObLine(List<Vector2> points)
    {
        // Only slanted outline edges are collected, each as a two-point list keyed 0, 1, 2… in
        // outline order. Edges within constSpace of vertical or horizontal are left out. An
        // all-axis-aligned outline gives an empty dictionary, and fewer than three points gives
        // null.
        if (points == null || points.Count < 3) return null;

        Dictionary<int, List<Vector2>> dicLines = new Dictionary<int, List<Vector2>>();
        int lineIndex = 0;
        for (int i = 0; i < points.Count; i++)
        {
            Vector2 p0 = points[i % points.Count];
            Vector2 p1 = points[(i + 1) % points.Count];
            //过滤竖线和横线
            if (Mathf.Abs(p0.x - p1.x) < constSpace) continue;
            if (Mathf.Abs(p0.y - p1.y) < constSpace) continue;
            if (!dicLines.ContainsKey(lineIndex))
            {
                dicLines[lineIndex] = new List<Vector2>();
            }
            dicLines[lineIndex].Add(p0);
            dicLines[lineIndex].Add(p1);

            lineIndex++;
        }

        return dicLines;
    }



    #endregion support special


    #region 3D部分 2D 扩展



    /// <summary>
    /// 根据面数增加面数  主要用于优化后效果较差  原始2D网格有两万多的顶点数据
    /// </summary>
    /// <param name="mesh"></param>
    public static void AddFaceNumForMesh(Mesh mesh)
    {
        // Each triangle is split into four using its edge midpoints. The mesh is changed in place.
        if (mesh == null)
        {
            Debug.LogError("mesh is null.");
            return;
        }
        //顶点数超过18432抛出异常数据
        if (mesh.vertexCount > 18432)
        {
            // Meshes above 18432 vertices are refused with an error and left unchanged.
            Debug.LogError("mesh vertices to many.");
            return;
        }

        //获取顶点和三角形的数据
        Vector3[] vertices = mesh.vertices;
        int[] triangles = mesh.triangles;

        //添加新的顶点数据
        Dictionary<Vector3, int> dicVertex = new Dictionary<Vector3, int>();
        List<int> triIndex = new List<int>();

        // triangles holds three indices per face. Any remainder beyond a multiple of three is
        // ignored.
        int triFaceCount = triangles.Length / 3;
        int vertexIndex = 0;
        for (int i = 0; i < triFaceCount; i++)
        {
            //表示三角形面数据
            Vector3[] tes = new Vector3[] {
                vertices[triangles[i * 3]],
                vertices[triangles[i * 3 + 1]],
                vertices[triangles[i * 3 + 2]] };


            //计算出各个顶点连线的中点的坐标
            Vector3 vertex12 = (tes[0] + tes[1]) * 0.5f;
            Vector3 vertex23 = (tes[1] + tes[2]) * 0.5f;
            Vector3 vertex31 = (tes[2] + tes[0]) * 0.5f;



            //关键点替换(去除重复的顶点)
            if (AddVertexToDic(dicVertex, tes[0], vertexIndex)) vertexIndex++;
            if (AddVertexToDic(dicVertex, tes[1], vertexIndex)) vertexIndex++;
            if (AddVertexToDic(dicVertex, tes[2], vertexIndex)) vertexIndex++;
            if (AddVertexToDic(dicVertex, vertex12, vertexIndex)) vertexIndex++;
            if (AddVertexToDic(dicVertex, vertex23, vertexIndex)) vertexIndex++;
            if (AddVertexToDic(dicVertex, vertex31, vertexIndex)) vertexIndex++;

            //面片替换 重构索引
            triIndex.Add(dicVertex[tes[0]]);
            triIndex.Add(dicVertex[vertex12]);
            triIndex.Add(dicVertex[vertex31]);

            triIndex.Add(dicVertex[vertex31]);
            triIndex.Add(dicVertex[vertex23]);
            triIndex.Add(dicVertex[tes[2]]);

            triIndex.Add(dicVertex[vertex12]);
            triIndex.Add(dicVertex[tes[1]]);
            triIndex.Add(dicVertex[vertex23]);

            triIndex.Add(dicVertex[vertex12]);
            triIndex.Add(dicVertex[vertex23]);
            triIndex.Add(dicVertex[vertex31]);
        }

        //根据优化后的重构数据
        mesh.vertices = GetVertexWithDic(dicVertex);
        mesh.triangles = triIndex.ToArray();

        // 设置UV 根据坐标
        List<Vector2> points = new List<Vector2>();
        // UVs are rebuilt from world x and z, as in the mesh builders, because the vertex set has
        // changed.
        for (int i = 0; i < mesh.vertices.Length; i++)
        {
            points.Add(new Vector2(mesh.vertices[i].x, mesh.vertices[i].z));
        }

        mesh.SetUVs(0, points);
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
        // Bounds, normals and tangents are recomputed after the UVs are set, since tangents depend
        // on them.
        mesh.RecalculateTangents();
    }



    /// <summary>
    /// 添加变化的顶点位置
    /// </summary>
    /// <param name="dicVertex"></param>
    /// <param name="v"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    private static bool AddVertexToDic(Dictionary<Vector3, int> dicVertex, Vector3 v, int index)
    {
        // A pair is added only when neither the position nor the index is already present.
        // ContainsValue scans every entry, so each call takes time linear in the dictionary's
        // size.
        bool isNotContain = !dicVertex.ContainsKey(v) && !dicVertex.ContainsValue(index);
        if (isNotContain == false) return false;

        dicVertex.Add(v, index);
        return true;
    }

    /// <summary>
    /// 统计修改过的顶点数据
    /// </summary>
    /// <param name="dicVertex"></param>
    /// <returns></returns>
    private static Vector3[] GetVertexWithDic(Dictionary<Vector3, int> dicVertex)
    {
        //统计顶点
        int keyCount = dicVertex.Keys.Count;
        // The array is filled from the keys in the dictionary's enumeration order. The stored
        // index values are not used here.
        Vector3[] newVertex = new Vector3[keyCount];
        List<Vector3> vectices = new List<Vector3>(dicVertex.Keys);
        for (int j = 0; j < keyCount; j++)
        {
            newVertex[j] = vectices[j];
        }


        return newVertex;
    }

    /// <summary>
    /// 创建3D  模型
    /// </summary>
    /// <param name="s_Vertives"></param>
    /// <param name="mater"></param>
    /// <param name="height"></param>
    /// <param name="faceDown"></param>
    /// <returns></returns>
    public static GameObject Create3DPolygn(Vector3[] s_Vertives, Material mater, float height, bool faceDown = true)
    {
        // The flat polygon is built first, then its own mesh is extruded in place by height. The
        // returned object carries the extruded mesh.
        GameObject polygn = Creat2DPloygonMesh(s_Vertives, mater, height, faceDown);
        MeshFilter mf = polygn.GetComponent<MeshFilter>();
        if (mf != null && mf.mesh != null)
        {
            List<Mesh> tempMeshs = new List<Mesh>() { mf.mesh };
            // The list form lets Create3DPolygnBy2D work on several meshes. Here it holds just the
            // one.
            Create3DPolygnBy2D(tempMeshs, height);
        }
        else
        {
            Debug.LogError("MeshFilter is null or mesh is null");
        }
        return polygn;
    }

    /// <summary>
    /// 变化顶点位置
    /// </summary>
    /// <param name="polygn"></param>
    /// <param name="distance"></param>
    public static void ChangeVertexWith3DPolygn(GameObject polygn, int polygnVNum, float distance)
    {
        if (polygn != null)
        {
            // Holds the indices of the vertices to be raised. Nothing changes when this stays
            // empty.
            List<int> topVertexIndex = new List<int>();
            MeshFilter mf = polygn.GetComponent<MeshFilter>();
            if (mf != null && mf.mesh != null)
            {
                List<Vector3> vertives = new List<Vector3>();
                mf.mesh.GetVertices(vertives);

                #region 此处修改成底部平面可抬升的范围 一个多边形为10  根据位置来划定位置 10个一组依次为 ： 底面  竖直面  底面 竖直面

                //不要一个平面的间隔为1 的数据会被筛除 平面必须是多个平面组成

                //使用两个平面作或不做交换 遍历获取上下两个平面的顶点索引
                if (polygnVNum < vertives.Count)
                {
                    // Selects the first polygnVNum vertices, then from the middle band (everything
                    // except the last polygnVNum) takes two and skips two, counted from the band's
                    // start. This matches the layout Create3DPolygnBy2D produces for one polygon
                    // of n vertices: n moved cap vertices, four per side quad with the moved pair
                    // first, then n unmoved cap copies.
                    int index = 0;
                    for (int i = 0; i < vertives.Count; i++)
                    {
                        if (i >= polygnVNum && i < vertives.Count - polygnVNum)
                        {
                            if (index % 4 == 0 || index % 4 == 1)
                            {
                                topVertexIndex.Add(i);
                            }
                            index++;
                        }
                        else if (i < polygnVNum)
                        {
                            topVertexIndex.Add(i);
                        }
                    }
                }
                #endregion

                //改变平面的y坐标
                if (vertives.Count > 0 && topVertexIndex.Count > 0)
                {
                    // For a mesh laid out by Create3DPolygnBy2D, vertex 0 is on the moved cap and
                    // the last vertex is on the unmoved cap. The new height is capped at the level
                    // of the unmoved cap.
                    float height = vertives[0].y;
                    float maxHeight = vertives[vertives.Count - 1].y;
                    float newHeight = height + distance;
                    // If the new height would pass the cap, nothing changes. There is no clamping.
                    if (newHeight <= maxHeight)
                    {

                        for (int i = 0; i < topVertexIndex.Count; i++)
                        {
                            vertives[topVertexIndex[i]] = new Vector3(vertives[topVertexIndex[i]].x, newHeight,
                                vertives[topVertexIndex[i]].z);
                        }
                        // The vertex list is written back in full before bounds, normals and
                        // tangents are recomputed.
                        mf.mesh.SetVertices(vertives);
                        mf.mesh.RecalculateBounds();
                        mf.mesh.RecalculateNormals();
                        mf.mesh.RecalculateTangents();
                    }
                }

            }
        }
    }

    /// <summary>
    /// 2D平面
    /// </summary>
    /// <param name="mater"></param>
    /// <param name="faceDown"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    private static GameObject Creat2DPloygonMesh(Vector3[] s_Vertives, Material mater, float height, bool faceDown = true)
    {
        if (s_Vertives.Length <= 0) return null;
        // Builds the same flat mesh as CreatPloygonMesh, under a fixed object name.
        GameObject tempPloygonMesh = new GameObject("3DPolMesh");
        tempPloygonMesh.AddComponent<MeshFilter>();
        tempPloygonMesh.AddComponent<MeshRenderer>();
        Mesh tempMesh = new Mesh();
        Vector3[] tempVertives = s_Vertives;
        List<Vector2> vertives = new List<Vector2>();
        Vector3 dis = Vector3.zero;
        for (int i = 0; i < tempVertives.Length; i++)
        {
            vertives.Add(new Vector2(tempVertives[i].x, tempVertives[i].z));
        }
        Vector3 localMin = GetMinPos(vertives);
        Vector3 localMax = GetMaxPos(vertives);
        localMin = new Vector3(localMin.x, tempVertives[0].y, localMin.y);
        localMax = new Vector3(localMax.x, tempVertives[0].y, localMax.y);
        tempPloygonMesh.transform.position = (localMin + localMax) * 0.5f;
        List<int> triVertives = new List<int>();
        PlaneTriangle planeTri = new PlaneTriangle(vertives.ToArray());
        int[] indexTri = planeTri.Triangulate();
        for (int i = 0; i < indexTri.Length; i += 3)
        {
            if (faceDown)
            {
                triVertives.Add(indexTri[i + 2]);
                triVertives.Add(indexTri[i + 1]);
                triVertives.Add(indexTri[i]);
            }
            else
            {
                triVertives.Add(indexTri[i]);
                triVertives.Add(indexTri[i + 1]);
                triVertives.Add(indexTri[i + 2]);
            }
        }
        List<Vector2> uvs = new List<Vector2>();
        for (int i = 0; i < tempVertives.Length; i++)
        {
            Vector2 uv = new Vector2(tempVertives[i].x, tempVertives[i].z);
            uvs.Add(uv);
        }
        tempMesh.vertices = tempVertives;
        tempMesh.uv = uvs.ToArray();
        tempMesh.triangles = triVertives.ToArray();
        tempMesh.RecalculateBounds();
        tempMesh.RecalculateNormals();
        tempPloygonMesh.GetComponent<MeshFilter>().mesh = tempMesh;
        tempPloygonMesh.GetComponent<MeshRenderer>().material = mater;
        tempPloygonMesh.transform.position = Vector3.zero;
        return tempPloygonMesh;
    }

    /// <summary>
    /// 将平面转化为模型
    /// </summary>
    /// <param name="meshes"></param>
    /// <param name="distance"></param>
    private static void Create3DPolygnBy2D(List<Mesh> meshes, float distance)
    {
        for (int i = 0; i < meshes.Count; i++)
        {
            Mesh mesh = meshes[i];
            // oVertices keeps the original positions. newVertices starts as a copy that is pushed
            // along each vertex normal by distance to form the offset cap.
            Vector3[] oVertices = mesh.vertices;
            List<Vector3> newVertices = new List<Vector3>();
            mesh.GetVertices(newVertices);

            Vector3[] oNormals = mesh.normals;
            List<Vector3> newNormals = new List<Vector3>();
            mesh.GetNormals(newNormals);
            for (int j = 0; j < newVertices.Count; j++)
            {
                newVertices[j] += newNormals[j] * distance;
            }

            //用于设置UV
            List<Vector3> points = new List<Vector3>();
            // Existing channel-0 UVs are read into a Vector3 list so side and cap UVs can be
            // appended in step with the vertices.
            mesh.GetUVs(0, points);
            //获取侧平面的边
            List<int> edges = GetPolygnEdges(newVertices);

            //原始的面片三角形
            List<int> newTriangles = new List<int>();
            mesh.GetTriangles(newTriangles, 0);
            //增加侧平面的边
            for (int j = 0; j < edges.Count; j += 2)
            {
                // Each side quad gets four new vertices, moved pair first and original pair
                // second, so side faces do not share vertices or normals with the caps.
                newVertices.Add(newVertices[edges[j]]);
                newVertices.Add(newVertices[edges[j + 1]]);
                newVertices.Add(oVertices[edges[j]]);
                newVertices.Add(oVertices[edges[j + 1]]);
                // Side UVs take the x and y of the 3D positions, while the cap UVs use x and z.
                points.Add(new Vector3(newVertices[newVertices.Count - 4].x, newVertices[newVertices.Count - 4].y));
                points.Add(new Vector3(newVertices[newVertices.Count - 3].x, newVertices[newVertices.Count - 3].y));
                points.Add(new Vector3(newVertices[newVertices.Count - 2].x, newVertices[newVertices.Count - 2].y));
                points.Add(new Vector3(newVertices[newVertices.Count - 1].x, newVertices[newVertices.Count - 1].y));
                // With a and b the moved pair and c and d the original pair, the quad is split
                // into the triangles (a, b, d) and (c, a, d).
                newTriangles.Add(newVertices.Count - 4);
                newTriangles.Add(newVertices.Count - 3);
                newTriangles.Add(newVertices.Count - 1);
                newTriangles.Add(newVertices.Count - 2);
                newTriangles.Add(newVertices.Count - 4);
                newTriangles.Add(newVertices.Count - 1);
                // The face normal is the normalized cross of (c−d) and (b−d), copied to all four
                // quad vertices.
                Vector3 normal = Vector3.Cross(newVertices[newVertices.Count - 2] - newVertices[newVertices.Count - 1],
                    newVertices[newVertices.Count - 3] - newVertices[newVertices.Count - 1]);
                normal = normal.normalized;
                newNormals.Add(normal);
                newNormals.Add(normal);
                newNormals.Add(normal);
                newNormals.Add(normal);
            }

            //增加顶部的面片 三角化面片 增加新的顶点
            List<Vector2> planvertives = new List<Vector2>();
            // The second cap is made of copies of the original positions, with x,z UVs,
            // triangulated again from scratch.
            for (int j = 0; j < oVertices.Length; j++)
            {
                Vector2 p = new Vector2(oVertices[j].x, oVertices[j].z);
                planvertives.Add(p);
                newVertices.Add(oVertices[j]);
                points.Add(p);
            }

            PlaneTriangle planeTri = new PlaneTriangle(planvertives.ToArray());
            int[] indexTri = planeTri.Triangulate();

            // vertexCount is the index of the first appended cap copy, so PlaneTriangle's indices
            // are shifted by it. These triangles keep PlaneTriangle's own order, without the
            // faceDown flip.
            int vertexCount = newVertices.Count - oVertices.Length;
            for (int j = 0; j < indexTri.Length; j += 3)
            {
                newTriangles.Add(vertexCount + indexTri[j]);
                newTriangles.Add(vertexCount + indexTri[j + 1]);
                newTriangles.Add(vertexCount + indexTri[j + 2]);
            }
            //修改法线 包含新增加的侧边  上下面的法线都应该反向
            for (int j = 0; j < oNormals.Length; j++)
            {
                // The copied cap gets the original normals negated, one per copy. This keeps the
                // normal list the same length as the vertex list.
                newNormals.Add(-oNormals[j]);
            }

            //赋值
            mesh.SetVertices(newVertices);
            mesh.SetNormals(newNormals);
            mesh.SetTriangles(newTriangles, 0);
            mesh.SetUVs(0, points);
            mesh.RecalculateBounds();
            mesh.RecalculateNormals();
            mesh.RecalculateTangents();
        }
    }

    /// <summary>
    /// 获取侧面的边集
    /// </summary>
    /// <param name="vertexs"></param>
    /// <returns></returns>
    private static List<int> GetPolygnEdges(List<Vector3> vertexs)
    {
        // Returns 2n indices for n vertices, one (i, i+1) pair per vertex, with the last pair
        // wrapping to 0.
        List<int> edges = new List<int>();
        for (int i = 0; i < vertexs.Count; i++)
        {
            edges.Add(i % vertexs.Count);
            edges.Add((i + 1) % vertexs.Count);
        }
        return edges;
    }





    /// <summary>
    /// 融合多边形
    /// </summary>
    /// <param name="points"></param>
    /// <param name="points1"></param>
    /// <returns></returns>
    public static List<Vector2> MergePolygn(List<Vector2> points, List<Vector2> points1)
    {
        List<Vector2> mergeList = new List<Vector2>();
        // A merge is attempted only when some vertex of the first polygon lies inside or on the
        // second. Crossing edges alone do not count.
        if (IsIntersectPolygn(points, points1))//判断相交
        {
            //我们计算最左边的顶点 最左边的顶点一定在另一多边形的外部
            Vector2 minPos = GetMinPos(points);
            Vector2 minPos1 = GetMinPos(points1);
            if (minPos.x <= minPos1.x)
            {
                // startIndex is incremented at the top of each loop, so it starts at -1 to begin
                // at edge 0.
                int startIndex = -1;//当前处理查询的已经寻找到的最大的偏移量
                int startIndex1 = 0;
                // The walk alternates between the polygons. AddPolygnPoint advances along one
                // until an edge touches the other, raising the other's index to the touched edge.
                // The loop then advances that index by one and walks the other polygon back. It
                // ends when either index reaches its polygon's count.
                while (startIndex < points.Count && startIndex1 < points1.Count)
                {
                    startIndex++;
                    AddPolygnPoint(ref startIndex, ref startIndex1, points, points1, mergeList);
                    startIndex1++;
                    //防止越界 和第一个多边形的偏移量没有跑完的情况防止思想上漏洞

                    if (startIndex < points.Count && startIndex1 < points1.Count)
                    {
                        // The second call is skipped once either index has run out, so neither
                        // list is read past its end by the swapped walk.
                        AddPolygnPoint(ref startIndex1, ref startIndex, points1, points, mergeList);
                    }
                }
            }
            else
            {
                int startIndex = -1;
                int startIndex1 = 0;
                while (startIndex < points.Count && startIndex1 < points1.Count)
                {
                    startIndex++;
                    AddPolygnPoint(ref startIndex, ref startIndex1, points1, points, mergeList);
                    startIndex1++;
                    if (startIndex < points.Count && startIndex1 < points1.Count)
                    {
                        AddPolygnPoint(ref startIndex1, ref startIndex, points, points1, mergeList);
                    }
                }
            }
            return mergeList;
        }
        else
        {
            // No merge yields an empty list, not null.
            mergeList.Clear();
            return mergeList;
        }
    }



    /// <summary>
    /// 添加多边形点 有交叉相交的多边形相加
    /// </summary>
    /// <param name="i"></param>
    /// <param name="index"></param>
    /// <param name="points"></param>
    /// <param name="points1"></param>
    /// <param name="mergeList"></param>
    private static void AddPolygnPoint(ref int i, ref int index, List<Vector2> points, List<Vector2> points1, List<Vector2> mergeList)
    {
        // i walks edges (i, i+1) of the current polygon. index is the position reached on the
        // other polygon, and this method only raises it.
        while (i < points.Count)
        {
            var p0 = points[i % points.Count];
            var p1 = points[(i + 1) % points.Count];
            bool isEnd = false;
            int tempIndex1 = 0;
            // A true result means this edge touches the other polygon, and tempIndex1 is the edge
            // chosen among those touched.
            if (IsNoInterectLine(p0, p1, points1, out tempIndex1))
            {
                //当前线会切两个多边形
                //添加交点 当前的两条线一定会和另外一个多边形相交
                var p2 = points1[tempIndex1 % points1.Count];
                var p3 = points1[(tempIndex1 + 1) % points1.Count];
                Vector2 insertP;
                // The crossing point is added unless an entry within constSpace is already in the
                // list.
                if (MathUtility.IntersectLineSegment(p0, p1, p2, p3, out insertP))
                {
                    //线段座标误差
                    if (!IsContain(mergeList, insertP))
                    {
                        mergeList.Add(insertP);
                    }
                }
                isEnd = true;
                // index is raised to the crossed edge, never lowered, so the other polygon's walk
                // does not go back over edges already passed.
                if (index < tempIndex1)
                {
                    index = tempIndex1;
                }
                // Non-zero only for edges that are not parallel, where the crossing point is known
                // and the endpoints are added by direction.
                if (MathUtility.Cross2D(p0, p1, p2, p3) != 0)
                {
                    if (mergeList.Count > 0)
                    {
                        // If an endpoint of either edge matches the first merged point, the
                        // outline has come back to its start. Both indices are pushed to their
                        // counts, which ends the caller's loop.
                        if (IsPointEqual(p0, mergeList[0]) ||
                            IsPointEqual(p1, mergeList[0]) ||
                            IsPointEqual(p2, mergeList[0]) ||
                            IsPointEqual(p3, mergeList[0]))
                        {
                            i = points.Count;
                            index = points1.Count;
                        }
                    }

                    Vector3 normal = (insertP - p0).normalized;
                    // IsPointInPolygn is true only for points strictly inside one of the polygons.
                    // Points on a boundary or outside both are therefore kept.
                    if (!IsPointInPolygn(p0, points, points1))
                    {
                        if (!IsContain(mergeList, p0))
                        {
                            mergeList.Add(p0);
                        }
                    }

                    if (!IsPointInPolygn(p3, points, points1))
                    {
                        Vector3 normal1 = (p3 - insertP).normalized;
                        // p3 is kept only when the turn from (insertP − p0) to (p3 − insertP) is
                        // clockwise, meaning the z of the cross product of the two directions,
                        // lifted into 3D, is negative.
                        if (Vector3.Cross(normal, normal1).z < 0)
                        {
                            if (!IsContain(mergeList, p3))
                            {
                                mergeList.Add(p3);
                            }
                        }
                    }

                }
                // After a crossing the walk stops here, so control passes to the other polygon.
                break;
            }
            else
            {
                // For an edge with no contact, endpoints outside both polygons are added in walk
                // order, skipping near duplicates.
                if (!IsPointInPolygn(p0, points, points1))
                {
                    if (!IsContain(mergeList, p0))
                    {
                        mergeList.Add(p0);
                    }
                }

                if (!IsPointInPolygn(p1, points, points1))
                {
                    if (!IsContain(mergeList, p1))
                    {
                        mergeList.Add(p1);
                    }
                }

                if (isEnd)
                {
                    //上一次的线跟当前线段有交点
                    break;
                }
            }
            // The loop moves to the next edge. It ends at points.Count, since the crossing branch
            // has already left through break.
            i++;
        }
    }


    /// <summary>
    /// 是否没有交叉的线段
    /// </summary>
    /// <param name="p0"></param>
    /// <param name="p1"></param>
    /// <param name="points1"></param>
    /// <param name="curIndex"></param>
    /// <returns></returns>
    private static bool IsNoInterectLine(Vector2 p0, Vector2 p1, List<Vector2> points1, out int curIndex)
    {
        // curIndex stays -1 when no edge is touched. The result is true when at least one edge of
        // points1 touches p0–p1, including touching at an endpoint.
        curIndex = -1;
        int tmpIndex = 0;
        //此算法在极端情况下还是有点问题 尤其是交点和顶点位置偏差大爆炸
        for (int i = 0; i < points1.Count; i++)
        {
            var p2 = points1[i % points1.Count];
            var p3 = points1[(i + 1) % points1.Count];
            if (Intersect(p0, p1, p2, p3))
            {
                if (curIndex < 0)
                {
                    // The first touched edge becomes the candidate.
                    curIndex = i;
                }
                else
                {
                    //线段方向一致性
                    var d0 = (p1 - p0).normalized;
                    var d1 = (points1[(curIndex + 1) % points1.Count] - points1[curIndex % points1.Count]).normalized;
                    var d2 = (p3 - p2).normalized;

                    if (!IsPointEqual(p1, p3))
                    {
                        // Each edge is scored by |sin θ| × θ in degrees, where θ is the angle
                        // between the segment and the edge, and the lower score wins. Example: a
                        // current edge at 90° scores 90, and a new edge at 30° scores 0.5 × 30 =
                        // 15, so the new edge replaces it. No switch is made when p1 coincides
                        // with the new edge's end p3.
                        var x1 = Mathf.Abs(Vector3.Cross(d0, d1).z) * Vector2.Angle(d0, d1);
                        var x2 = Mathf.Abs(Vector3.Cross(d0, d2).z) * Vector2.Angle(d0, d2);

                        if (x1 > x2)
                        {
                            //反顺序
                            curIndex = i;
                        }
                    }

                }
                // tmpIndex counts every touched edge. The code only tests whether it is greater
                // than zero.
                tmpIndex++;
            }
        }
        if (tmpIndex > 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 点是否已在列表中(含误差)
    /// </summary>
    /// <param name="points"></param>
    /// <param name="p0"></param>
    /// <returns></returns>
    private static bool IsContain(List<Vector2> points, Vector2 p0)
    {
        // Points are equal when each axis differs by less than constSpace, strictly, through
        // IsPointEqual.
        for (int i = 0; i < points.Count; i++)
        {
            //误差不循环多余的检测 规避误差
            var point = points[i];
            if (IsPointEqual(point, p0))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 判断相交采用交叉点射线法
    /// </summary>
    /// <param name="polygn1"></param>
    /// <param name="polygn2"></param>
    /// <returns></returns>
    private static bool IsIntersectPolygn(List<Vector2> polygn1, List<Vector2> polygn2)
    {
        for (int i = 0; i < polygn1.Count; i++)
        {
            var point = polygn1[i];
            //交点也算 且不采用三角面的方式处理
            if (InPolygonOnLine(point, polygn2) == 1)
            {
                return true;
            }
            if (InPolygonOnLine(point, polygn2) == 2)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 一个顶点在另外一个顶点内部
    /// </summary>
    /// <param name="p"></param>
    /// <param name="polygn1"></param>
    /// <param name="polygn2"></param>
    /// <returns></returns>
    private static bool IsPointInPolygn(Vector2 p, List<Vector2> polygn1, List<Vector2> polygn2)
    {
        // Only strictly inside counts (code 2). A point on an edge of either polygon is treated as
        // outside, so boundary points stay in the merge.
        if (InPolygonOnLine(p, polygn2) == 2 || InPolygonOnLine(p, polygn1) == 2)
        {
            return true;
        }
        return false;
    }

    #endregion 3D部分


    /// <summary>
    /// 两个多边形交线
    /// </summary>
    /// <param name="polygon1"></param>
    /// <param name="polygon"></param>
    /// <returns></returns>
    public static List<Vector2> PolygonOnLineNum(List<Vector2> polygon1, List<Vector2> polygon)
    {
        // Vertices of polygon1 that lie on any edge of polygon are collected, within IsOnline's
        // tolerance and without near duplicates.
        List<Vector2> addPoints = new List<Vector2>();
        for (int i = 0; i < polygon1.Count; i++)
        {
            var p = polygon1[i];
            for (int j = 0; j < polygon.Count; j++)
            {
                var p1 = polygon[j];
                var p2 = polygon[(j + 1) % polygon.Count];
                if (IsOnline(p, p1, p2) && !MathUtility.IsContain(addPoints, p))
                {
                    addPoints.Add(p);
                }
            }
        }
        // If no vertex of polygon1 touches polygon, the result is empty even when vertices of
        // polygon lie on polygon1's edges.
        if (addPoints.Count == 0)
        {
            return addPoints;
        }
        // The reverse pass adds vertices of polygon that lie on polygon1's edges to the same list.
        for (int i = 0; i < polygon.Count; i++)
        {
            var p = polygon[i];
            for (int j = 0; j < polygon1.Count; j++)
            {
                var p1 = polygon1[j];
                var p2 = polygon1[(j + 1) % polygon1.Count];
                if (IsOnline(p, p1, p2) && !MathUtility.IsContain(addPoints, p))
                {
                    addPoints.Add(p);
                }
            }
        }
        return addPoints;
    }

    /// <summary>
    /// 射线法判断点是否在多边形内部
    /// </summary>
    /// <param name="point"></param>
    /// <param name="polygon"></param>
    /// <returns></returns>
    public static int InPolygonOnLine(Vector2 point, List<Vector2> polygon)
    {
        // This is the same ray casting as InPolygon, but it returns 1 for on an edge, 2 for inside
        // and 0 for outside.
        int vcout = polygon.Count;
        int nCount = 0;
        Vector2 beginPoint = new Vector2(float.MinValue, point.y);
        for (int i = 0; i < vcout; i++)
        {
            var p1 = polygon[i];
            var p2 = polygon[(i + 1) % vcout];
            if (IsOnline(point, p1, p2))//最坏情况 点在线段上
            {
                // On-edge is reported before any counting, so a boundary point never reaches the
                // parity test.
                return 1;
            }
            if (Mathf.Abs(p1.y - p2.y) < Esp)//当线段和水平线平行时 跳过
            {
                continue;
            }
            if (IsOnline(p1, point, beginPoint))//当p1坐标和点的坐标y相等时
            {
                if (p1.y > p2.y)//p2在p1点上方 p1point在线段内 则交点数加1
                {
                    nCount++;
                }
                continue;
            }
            if (IsOnline(p2, point, beginPoint))//当p2坐标和点的坐标y相等时
            {
                if (p2.y > p1.y)//p1在p2点上方 p2point在线段内 则交点数加1
                {
                    nCount++;
                }
                continue;
            }
            if (Intersect(point, beginPoint, p1, p2))//当线段和射线相交 正确的相交
            {
                nCount++;
            }
        }
        if (nCount % 2 == 1)
        {
            // An odd number of leftward crossings means strictly inside.
            return 2;
        }
        return 0;
    }

    /// <summary>
    /// 利用计算处理点和顶点分割多边形系数
    /// </summary>
    private static float Esp = 0.1f;
}
