/*
 * Finds a large rectangle inside a closed region and returns it as a CRRectEx. GetMaxRectInRegion
 * drops nearly straight vertices, then chooses a path. When a slanted edge has right angles at
 * both ends and no axis-aligned edge does, it builds a rotated rectangle on the longest such edge.
 * Otherwise it lays a grid over the distinct vertex coordinates, keeps cells whose four corners
 * pass r1.IsInRegion, and finds the largest all-kept block with LargestRectangleInMatrix, which
 * applies LargestRectangleInHistogram to each row's run heights; sides of that block may then be
 * moved to a nearby region edge.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ==================================================
/// 文件名：CRUtilityEx.cs
/// 命名空间：FenvoVan
/// 功能：关闭区域工具类
/// ==================================================
/// </summary>

namespace FenvoVan
{
    /// <summary>
    /// 矩形区域
    /// </summary>
    public class CRRectEx
    {
        /// <summary>
        /// Corners in order around the rectangle; until a SetRect call every field is zero.
        /// </summary>
        private Vector2 m_p1;
        private Vector2 m_p2;
        private Vector2 m_p3;
        private Vector2 m_p4;
        private Vector2 m_center;       // 中心
        private Vector2 m_size;         // 尺寸
        private bool m_isRotating;      // 是否有角度的矩形
        /// <summary>
        /// Set only by the four-corner overload; the two-corner overload sets 0.
        /// </summary>
        private float m_rotatingAngle;  // 旋转角度 (0 <= angle <= 360)

        public Vector2 p1 { get { return m_p1; } }
        public Vector2 p2 { get { return m_p2; } }
        public Vector2 p3 { get { return m_p3; } }
        public Vector2 p4 { get { return m_p4; } }
        public Vector2 center { get { return m_center; } }
        public Vector2 size { get { return m_size; } }
        public bool isRotating { get { return m_isRotating; } }
        public float rotatingAngle { get { return m_rotatingAngle; } }

        public void SetRect(Vector2 boxMin, Vector2 boxMax)
        {
            m_isRotating = false;
            m_rotatingAngle = 0;
            // Corners become p1 = min, p2 = (min.x, max.y), p3 = max, p4 = (max.x, min.y); p1→p2
            // runs along y, so size.x is the p1–p4 length. Reversed inputs give a negative size.
            m_center = (boxMax + boxMin) * 0.5f;
            m_size.x = boxMax.x - boxMin.x;
            m_size.y = boxMax.y - boxMin.y;
            m_p1.Set(boxMin.x, boxMin.y);
            m_p2.Set(boxMin.x, boxMax.y);
            m_p3.Set(boxMax.x, boxMax.y);
            m_p4.Set(boxMax.x, boxMin.y);
        }

        public void SetRect(Vector2 P1, Vector2 P2, Vector2 P3, Vector2 P4)
        {
            m_p1 = P1;
            m_p2 = P2;
            m_p3 = P3;
            m_p4 = P4;

            m_center = (m_p1 + m_p2 + m_p3 + m_p4) * 0.25f;

            // size.x is the p1–p2 length and size.y the p1–p4 length; the corners are not checked
            // for right angles.
            float width = Vector2.Distance(m_p1, m_p2);
            float height = Vector2.Distance(m_p1, m_p4);

            m_size.Set(width, height);

            m_isRotating = true;
            // Counterclockwise angle from p1→p2 to the -x direction: p1→p2 pointing +y gives 90,
            // and pointing -x gives 360.
            float angle = CRUtility.LineAngle(m_p1, m_p2, m_p1 + new Vector2(-2000, 0), false);
            m_rotatingAngle = angle;
        }
    }

    public class CRUtilityEx
    {
        /// <summary>
        /// 获取最大矩形
        /// </summary>
        /// <param name="extBox"> 外扩 </param>
        public static CRRectEx GetMaxRectInRegion(CRRegion r1, bool extBox = true)
        {
            CRRectEx ret = new CRRectEx();

            DateTime t1 = DateTime.Now;

            // Step 1: at each vertex, the clockwise angle between its unfiltered neighbours is
            // tested; strictly between 162 and 198 the vertex is dropped. A midpoint of a straight
            // edge (180) or a 170-degree bend goes; a 150-degree bend stays.
            List<Vector2> points = new List<Vector2>();
            for (int i = 0; i < r1.withPoints.Count; ++i)
            {
                CRPoint p = r1.withPoints[i];
                CRPoint P1 = (i > 0) ? r1.withPoints[i - 1] : r1.withPoints[r1.withPoints.Count - 1];
                CRPoint P2 = (i < (r1.withPoints.Count - 1)) ? r1.withPoints[i + 1] : r1.withPoints[0];
                float angle = CRUtility.LineAngle(p.point, P1.point, P2.point, true);
                if (!CRUtility.AngleLikeEqual(angle, 180, CRUtility.ParallelAngleEpsinon))
                {
                    points.Add(p.point);
                }
            }

            // 2. 判断是否符合闭合转曲直线区域
            bool isRectangleLike_90 = false;

            // Counterclockwise angle at each kept vertex. For a square listed
            // (0,0),(0,1),(1,1),(1,0) every value is 90; in reverse order every value is 270, so
            // the right-angle test below depends on vertex order.
            float[] angleList = new float[points.Count];
            for (int i = 0; i < points.Count; ++i)
            {
                Vector2 p = points[i];
                Vector2 P1 = (i > 0) ? points[i - 1] : points[points.Count - 1];
                Vector2 P2 = (i < (points.Count - 1)) ? points[i + 1] : points[0];
                angleList[i] = CRUtility.LineAngle(p, P1, P2, false);
            }

            int _longLineIndex = 0;
            float _longLineLength = 0f;

            // 至少有两个角度为90度
            for (int i = 0; i < angleList.Length; i++)
            {
                // Consecutive vertices both strictly within 85 to 95 degrees make the edge between
                // them a candidate.
                float a1 = angleList[i];
                float a2 = (i < angleList.Length - 1) ? angleList[i + 1] : angleList[0];
                if (CRUtility.LikeEqual(a1, 90, 5f) && CRUtility.LikeEqual(a2, 90, 5f))
                {
                    Vector2 P1 = points[i];
                    Vector2 P2 = (i < (points.Count - 1)) ? points[i + 1] : points[0];
                    // Any axis-aligned candidate sends the region to the grid path, even after
                    // slanted candidates were found, since the flag is reset and the loop stops.
                    if (!CRUtility.IsSlashLine(P1, P2))
                    {
                        isRectangleLike_90 = false;
                        break;
                    }
                    else
                    {
                        isRectangleLike_90 = true;
                        // Keeps the longest candidate by squared length; ties keep the first.
                        float sqrDistPP = CRUtility.SqrDistPoint2Point(P1, P2);
                        if (sqrDistPP > _longLineLength)
                        {
                            _longLineLength = sqrDistPP;
                            _longLineIndex = i;
                        }
                    }
                }
            }

            if (isRectangleLike_90)
            {
                int P1_index = _longLineIndex;
                Vector2 P1 = points[_longLineIndex];
                Vector2 P1_pre = (_longLineIndex > 0) ? points[_longLineIndex - 1] : points[points.Count - 1];

                int P2_index = (_longLineIndex < points.Count - 1) ? _longLineIndex + 1 : 0;
                Vector2 P2 = points[P2_index];
                Vector2 P2_next = (P2_index < points.Count - 1) ? points[P2_index + 1] : points[0];

                // 直线垂线与区域相交的最远垂线
                Vector2 v = Vector2.zero;
                // v becomes the perpendicular offset from the line through P1 and P2 to the
                // nearest other kept vertex, which sets the rectangle's depth; if none is closer
                // than 100000, v stays zero.
                float d = 100000;
                for (int i = 0; i < points.Count; ++i)
                {
                    if (i == P1_index || i == P2_index)
                    {
                        continue;
                    }

                    Vector2 projP;
                    float tdist = CRUtility.DistPoint2Line(points[i], P1, P2, out projP);
                    if (tdist < d)
                    {
                        d = tdist;
                        v = points[i] - projP;
                    }
                }

                Vector2 P1P = P1;
                Vector2 P2P = P2;
                // P1S-P2S is the chosen edge shifted by v: the far side of the rectangle.
                Vector2 P1S = P1 + v;
                Vector2 P2S = P2 + v;
                Vector2 P1EP = P1_pre;
                Vector2 P2EP = P2_next;

                // If the shifted line crosses the side at P1, that point is the far corner, and
                // P1P becomes P2 + (P1EP - P2S), which equals P1EP - v since P2S = P2 + v.
                // Otherwise the far corner is P1S and P1P stays P1.
                int ints = CRUtility.SegmentIntersection(P1S, P2S, P1, P1_pre, out P1EP);
                if (ints != 1)
                {
                    P1EP = P1S;
                }
                else
                {
                    P1P = P2P + P1EP - P2S;
                }

                ints = CRUtility.SegmentIntersection(P1S, P2S, P2, P2_next, out P2EP);
                if (ints != 1)
                {
                    P2EP = P2S;
                }
                else
                {
                    // Same as above for P2: this equals P2EP - v.
                    P2P = P1 + P2EP - P1S;
                }

                // Order near P1, near P2, far P2, far P1, so size.x runs along the chosen edge and
                // size.y is the depth.
                ret.SetRect(P1P, P2P, P2EP, P1EP);
                Debug.Log("-- max area (R): (" + P1P.x + ", " + P1P.y + "), (" + ret.size.x + ", " + ret.size.y + ") : " + ret.rotatingAngle);
            }
            else
            {
                // Grid path: each list is sorted ascending, and a value within 500 of one already
                // stored is dropped. Example: x values 0, 300, 1000 give [0, 1000].
                List<float> xList = new List<float>();
                List<float> yList = new List<float>();

                float epsinon = 500f;

                for (int i = 0; i < points.Count; ++i)
                {
                    float x = points[i].x;
                    float y = points[i].y;

                    // idx ends as the first position holding a larger value, the end, or -1 for a
                    // near-duplicate.
                    int idx = xList.Count;
                    for (int j = 0; j < xList.Count; ++j)
                    {
                        if (Mathf.Abs(xList[j] - x) < epsinon)
                        {
                            idx = -1;
                            break;
                        }
                        else if (x < xList[j])
                        {
                            idx = j;
                            break;
                        }
                    }
                    if (idx >= 0)
                    {
                        xList.Insert(idx, x);
                    }

                    idx = yList.Count;
                    for (int j = 0; j < yList.Count; ++j)
                    {
                        if (Mathf.Abs(yList[j] - y) < epsinon)
                        {
                            idx = -1;
                            break;
                        }
                        else if (y < yList[j])
                        {
                            idx = j;
                            break;
                        }
                    }
                    if (idx >= 0)
                    {
                        yList.Insert(idx, y);
                    }
                }

                // Row-major grid flags: row r is yList[r], column c is xList[c], each flagged by
                // r1.IsInRegion(point, true).
                int[] maxtrix = new int[xList.Count * yList.Count];
                int maxRow = 0;
                Vector2 p = Vector2.zero;
                for (int r = 0; r < yList.Count; r++)
                {
                    maxRow = r * xList.Count;
                    p.y = yList[r];
                    for (int c = 0; c < xList.Count; c++)
                    {
                        p.x = xList[c];
                        if (r1.IsInRegion(p, true))
                        {
                            maxtrix[maxRow] = 1;
                        }
                        else
                        {
                            maxtrix[maxRow] = 0;
                        }
                        maxRow++;
                    }
                }

                // Cells lie between neighbouring grid lines. At least two distinct x and two
                // distinct y values must remain after merging; with fewer, xList or yList is later
                // indexed out of range and throws.
                int w = xList.Count - 1;
                int h = yList.Count - 1;
                int[] array = new int[w * h];
                float[] area = new float[w * h];
                int curArrIdx = 0;
                for (int r = 0; r < h; r++)
                {
                    curArrIdx = r * w;
                    maxRow = r * xList.Count;
                    for (int c = 0; c < w; c++)
                    {
                        // A grid row holds w + 1 points, so maxRow + w + 1 and maxRow + w + 2 are
                        // the corners on row r + 1.
                        if (maxtrix[maxRow] == 1 && maxtrix[maxRow + 1] == 1 &&
                            maxtrix[maxRow + w + 1] == 1 && maxtrix[maxRow + w + 2] == 1)
                        {
                            array[curArrIdx] = 1;
                            area[curArrIdx] = (yList[r + 1] - yList[r]) * (xList[c + 1] - xList[c]);
                        }
                        else
                        {
                            array[curArrIdx] = 0;
                        }
                        curArrIdx++;
                        maxRow++;
                    }
                }

                int startX;
                int startY;
                int lengthX;
                int lengthY;
                // The block is largest by cell count, not real area, since cells differ in size.
                // With no kept cell it defaults to the first cell.
                int retArea = LargestRectangleInMatrix(array, w, out startX, out startY, out lengthX, out lengthY);

                // Cell c spans xList[c] to xList[c + 1], so lengthX cells end at xList[startX +
                // lengthX]; likewise for y.
                float px = xList[startX];
                float py = yList[startY];
                float pxe = xList[startX + lengthX];
                float pye = yList[startY + lengthY];

                // "Top" is the smaller y (py), "bottom" the larger (pye).
                Vector2 leftTop = new Vector2(px, py);
                Vector2 leftBottom = new Vector2(px, pye);
                Vector2 rightBottom = new Vector2(pxe, pye);
                Vector2 rightTop = new Vector2(pxe, py);

                // Index order for outSide and the loop below: 0 leftTop, 1 leftBottom, 2
                // rightBottom, 3 rightTop. With extBox false all are 1, so nothing is moved.
                int[] outSide = new int[4]; // 0 - in box, 1 - not in box
                for (int i = 0; i < 4; ++i)
                {
                    if (extBox)
                    {
                        Vector2 boxP = leftTop;
                        if (i == 1) boxP = leftBottom;
                        else if (i == 2) boxP = rightBottom;
                        else if (i == 3) boxP = rightTop;

                        if (r1.IsInRegion(boxP, false))
                        {
                            outSide[i] = 0;
                        }
                        else
                        {
                            outSide[i] = 1;
                        }
                    }
                    else
                    {
                        outSide[i] = 1;
                    }
                }

                // True when any corner is 0, that is, passes r1.IsInRegion(corner, false).
                if (!(outSide[0] == 1 && outSide[2] == 1) || !(outSide[1] == 1 && outSide[3] == 1))
                {
                    bool needTransR = false;
                    for (int i = 0; i < 4; ++i)
                    {
                        bool needTrans = false;
                        if (i < 2)
                        {
                            // Side i to move: 0 left (corners 0 and 1 are 0), 1 right (2 and 3), 2
                            // smaller-y (0 and 3), 3 larger-y (1 and 2).
                            needTrans = outSide[i * 2] == 0 && outSide[1 + i * 2] == 0;
                        }
                        else if (i == 2)
                        {
                            needTrans = outSide[0] == 0 && outSide[3] == 0;
                        }
                        else if (i == 3)
                        {
                            needTrans = outSide[1] == 0 && outSide[2] == 0;
                        }

                        if (needTrans)
                        {
                            // Two rays start on the opposite side and run through the moved side's
                            // corners to 100000 past them; for the left side, from rightTop and
                            // rightBottom towards -x.
                            Vector2 stP = (i == 0) ? rightTop : leftTop;
                            Vector2 edP = (i == 0) ? leftTop : rightTop;
                            Vector2 edT = (i == 0) ? rightBottom : leftBottom;
                            Vector2 stT = (i == 0) ? leftBottom : rightBottom;
                            if (i >= 2)
                            {
                                stP = (i == 2) ? leftBottom : leftTop;
                                edP = (i == 2) ? leftTop : leftBottom;
                                edT = (i == 2) ? rightBottom : rightTop;
                                stT = (i == 2) ? rightTop : rightBottom;
                            }
                            if (i == 0)
                            {
                                edP.x -= 100000;
                                stT.x -= 100000;
                            }
                            else if (i == 1)
                            {
                                edP.x += 100000;
                                stT.x += 100000;
                            }
                            else if (i == 2)
                            {
                                edP.y -= 100000;
                                stT.y -= 100000;
                            }
                            else if (i == 3)
                            {
                                edP.y += 100000;
                                stT.y += 100000;
                            }
                            // Takes the edge crossing of the kept-vertex polygon nearest a ray's
                            // start but over 500 from it; if none qualifies, newP stays at edP,
                            // 100000 beyond the corner.
                            Vector2 newP = edP;
                            float minDist = 100000;
                            for (int j = 0; j < points.Count; ++j)
                            {
                                Vector2 newLineP1 = points[j];
                                Vector2 newLineP2 = (j < points.Count - 1) ? points[j + 1] : points[0];
                                for (int k = 0; k < 2; ++k)
                                {
                                    Vector2 newLineSTP = (k == 0) ? stP : edT;
                                    Vector2 newLineEDP = (k == 0) ? edP : stT;
                                    Vector2 newIntersP = newLineEDP;
                                    if (CRUtility.SegmentIntersection(newLineSTP, newLineEDP, newLineP1, newLineP2, out newIntersP) == 1)
                                    {
                                        float newDist = Vector2.Distance(newIntersP, newLineSTP);
                                        if (newDist < minDist && newDist > 500f)
                                        {
                                            minDist = newDist;
                                            newP = newIntersP;
                                        }
                                    }
                                }
                            }
                            if (i == 0)
                            {
                                leftTop.x = newP.x;
                                leftBottom.x = newP.x;
                            }
                            else if (i == 1)
                            {
                                rightTop.x = newP.x;
                                rightBottom.x = newP.x;
                            }
                            else if (i == 2)
                            {
                                leftTop.y = newP.y;
                                rightTop.y = newP.y;
                            }
                            else if (i == 3)
                            {
                                leftBottom.y = newP.y;
                                rightBottom.y = newP.y;
                            }
                            // After the left or right side moves, the loop stops at i = 1, so the
                            // y sides are left unchanged.
                            if (i < 2)
                            {
                                needTransR = true;
                            }
                        }
                        if (i == 1 && needTransR)
                        {
                            break;
                        }
                    }
                    // The adjusted corners give the bounds for the axis-aligned SetRect below.
                    px = leftTop.x;
                    pxe = rightTop.x;
                    py = leftTop.y;
                    pye = leftBottom.y;
                }

                ret.SetRect(new Vector2(px, py), new Vector2(pxe, pye));
                Debug.Log("-- max area: (" + px + ", " + py + "), (" + ret.size.x + ", " + ret.size.y + ") " + retArea);
            }

            DateTime t2 = DateTime.Now;
            int ms = (int)(t2 - t1).TotalMilliseconds;

            return ret;
        }

        /// <summary>
        /// 求矩阵中最大的方框
        /// </summary>
        /// <param name="matrix"></param>
        /// <param name="cols"></param>
        /// <param name="startX"></param>
        /// <param name="startY"></param>
        /// <param name="lengthX"></param>
        /// <param name="lengthY"></param>
        /// <returns></returns>
        private static int LargestRectangleInMatrix(int[] matrix, int cols, out int startX, out int startY, out int lengthX, out int lengthY)
        {
            // A 1-by-1 block at (0,0) is what callers get whenever the result is 0.
            startX = startY = 0;
            lengthX = lengthY = 1;

            if (cols < 1)
            {
                return 0;
            }

            // matrix must hold whole rows of cols values, otherwise the result is 0.
            int rows = matrix.Length / cols;
            if (rows * cols != matrix.Length)
            {
                return 0;
            }

            int maxArea = 0;
            int[] height = new int[cols];
            for (int r = 0; r < rows; r++)
            {
                int row = cols * r;
                for (int c = 0; c < cols; c++)
                {
                    // height[c] counts consecutive 1s ending at row r, turning each row into a
                    // histogram of upward runs.
                    height[c] = matrix[row] == 0 ? 0 : height[c] + 1;
                    row++;
                }

                int startIdx = 0;
                int length = 1;
                int area = LargestRectangleInHistogram(height, out startIdx, out length);

                // Only a strictly larger area replaces the best, so ties keep the earlier row.
                // Block height is area / lengthX, ending at row r. Example: a 2-by-2 all-ones
                // matrix gives area 2 on row 0, then heights [2,2] give area 4, lengthY 2, startY
                // 0.
                if (area > maxArea)
                {
                    startX = startIdx;
                    lengthX = length;
                    lengthY = area / lengthX;
                    startY = r - lengthY + 1;
                    maxArea = area;
                }
            }

            return maxArea;
        }

        /// <summary>
        /// 求直方图中最大矩形
        /// </summary>
        /// <param name="heights"></param>
        /// <param name="startIdx"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        private static int LargestRectangleInHistogram(int[] heights, out int startIdx, out int length)
        {
            startIdx = 0;
            length = 1;

            int maxArea = 0;
            int i = 0;
            // The stack holds indices of strictly increasing heights; a bar is popped when one not
            // taller arrives, and its width runs from just after the new top to i - 1.
            Stack<int> stack = new Stack<int>();
            while (i <= heights.Length)
            {
                // The final step at i == heights.Length uses height 0 to pop every remaining bar;
                // an empty array returns 0.
                float curHeight = (i < heights.Length) ? heights[i] : 0;
                if (stack.Count == 0 || heights[stack.Peek()] < curHeight)
                {
                    stack.Push(i++);
                }
                else
                {
                    int index = stack.Pop();
                    // An empty stack means no lower bar on the left, so the width starts at index
                    // 0. Example: heights [2,2] pop bar 0 at i = 1 with area 2, then bar 1 at i =
                    // 2 with width 2 and area 4.
                    int area = heights[index] * (stack.Count == 0 ? i : i - stack.Peek() - 1);

                    if (area > maxArea)
                    {
                        // Equal areas keep the first; startIdx is the left end of that width.
                        length = stack.Count == 0 ? i : i - stack.Peek() - 1;
                        startIdx = i - length;
                        maxArea = area;
                    }
                }
            }
            return maxArea;
        }
    }
}
