/*
 * Draws the hall and decoration layouts of the close-region system on screen and finds the largest
 * axis-aligned rectangle inside the first hall region. Start subscribes to line create and delete
 * events on both layouts, builds a closed L-shaped hall outline, and passes the first region to
 * GetMaxRegion, which stores the rectangle in boxMin and boxMax. The event handlers keep
 * hallLineList and decoLineList in step with the layouts, and OnPostRender reads those lists and
 * the box each frame to draw them with immediate-mode GL. GetMaxRegion turns the region into a
 * grid of inside and outside cells and runs a stack-based histogram search per row;
 * CalculteMaxRect runs a similar search on a fixed matrix and only logs the result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FenvoVan;
using DG.Tweening;

public class testCloseRegion : MonoBehaviour {

    /// <summary>
    /// Copy of hallLineList.Count, refreshed by LineEvent so the number shows on the component.
    /// </summary>
    public int hallLineCount;
    public int decoLineCount;
    /// <summary>
    /// Lines reported by the layouts' Create events and removed on Delete; OnPostRender draws only
    /// these lists.
    /// </summary>
    List<CRLine> hallLineList = new List<CRLine>();
    List<CRLine> decoLineList = new List<CRLine>();

    /// <summary>
    /// Offsets in GL.LoadOrtho space, 0 to 1 on both axes, where the hall drawing (lineCenter1) and
    /// the decoration drawing (lineCenter2) are placed.
    /// </summary>
    Vector2 lineCenter1 = new Vector2(0.3f, 0.4f);
    Vector2 lineCenter2 = new Vector2(0.6f, 0.4f);

    /// <summary>
    /// Screen width over height, set in Start; multiplying y by it makes equal layout lengths look
    /// equal on screen.
    /// </summary>
    float yRatio = 1.0f;

    /// <summary>
    /// Rectangle corners from GetMaxRegion in layout units; they stay at zero, giving an empty
    /// quad, until a region is measured.
    /// </summary>
    Vector2 boxMin = Vector2.zero;
    Vector2 boxMax = Vector2.zero;

    // Use this for initialization
    void Start () {
        yRatio = (float)Screen.width / (float)Screen.height;
        // Handlers are registered before the lines are built below, so any Create events raised
        // while building reach the lists.
        CloseRegionManager.Instance.hallLayout.RegisterLineEvent(LineEvent, "test hall");
        CloseRegionManager.Instance.decorateLayout.RegisterLineEvent(DecoLineEvent, "test deco");

        // Outlines an L shape: (0,0) up to (0,10000), across to (5000,10000), down to (5000,6000),
        // across to (10000,6000), down to (10000,0) and back to (0,0), closing the loop.
        CRLine cl1 = CloseRegionManager.Instance.hallLayout.StartLine(0f, 0f, 0f, 10000f);
        CloseRegionManager.Instance.hallLayout.ContinueLine(5000f, 10000f);
        CloseRegionManager.Instance.hallLayout.ContinueLine(5000f, 6000f);
        CloseRegionManager.Instance.hallLayout.ContinueLine(10000f, 6000f);
        CloseRegionManager.Instance.hallLayout.ContinueLine(10000f, 0f);
        CloseRegionManager.Instance.hallLayout.ContinueLine(0f, 0f);

        Vector2 tp;
        // Asks which hall line the point (500,0) attaches to with 1800 as the limit; tp receives
        // the point returned with it, and a null result is just skipped.
        var cline = CloseRegionManager.Instance.hallLayout.GetPointAdsorbedLine(new Vector2(500f, 0f), 1800f, out tp);
        if (cline != null)
        {
            Debug.Log("====== line adsorbed: " + cline.ToString() + " | tp: " + tp.ToString());
        }

        // Only the first region is measured; with no region the box stays at zero.
        if (CloseRegionManager.Instance.hallLayout.regionList.Count > 0)
        {
            CRRegion curReg = CloseRegionManager.Instance.hallLayout.regionList[0];
            GetMaxRegion(curReg);
        }
    }
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Runs after the camera renders; layout units are multiplied by 0.00002, so 10000 units span
    /// 0.2 of the screen width, then y is stretched by yRatio and the point shifted by a
    /// lineCenter.
    /// </summary>
    void OnPostRender()
    {
        GL.PushMatrix();
        GL.LoadOrtho();
        GL.Begin(GL.LINES);
        GL.Color(Color.red);
        for (int i = 0; i < hallLineList.Count; ++i)
        {
            CRLine line = hallLineList[i];
            // Example: (5000,10000) becomes (0.1,0.2); at 16:9 y becomes about 0.356, and adding
            // lineCenter1 gives about (0.4,0.756).
            Vector2 newPoint1 = (line.p1.point * 0.001f) * 0.02f;
            newPoint1.y *= yRatio;
            newPoint1 += lineCenter1;
            Vector2 newPoint2 = (line.p2.point * 0.001f) * 0.02f;
            newPoint2.y *= yRatio;
            newPoint2 += lineCenter1;
            GL.Vertex3(newPoint1.x, newPoint1.y, 0f);
            GL.Vertex3(newPoint2.x, newPoint2.y, 0f);
        }

        // Decoration lines use the same scaling but lineCenter2, so they appear beside the hall
        // lines instead of on top of them.
        GL.Color(Color.green);
        for (int i = 0; i < decoLineList.Count; ++i)
        {
            CRLine line = decoLineList[i];
            Vector2 newPoint1 = (line.p1.point * 0.001f) * 0.02f;
            newPoint1.y *= yRatio;
            newPoint1 += lineCenter2;
            Vector2 newPoint2 = (line.p2.point * 0.001f) * 0.02f;
            newPoint2.y *= yRatio;
            newPoint2 += lineCenter2;
            GL.Vertex3(newPoint1.x, newPoint1.y, 0f);
            GL.Vertex3(newPoint2.x, newPoint2.y, 0f);
        }
        GL.End();

        // The box uses lineCenter1 to overlay the hall outline; its four vertices go round the
        // rectangle corner by corner, as GL.QUADS needs.
        GL.Begin(GL.QUADS);
        GL.Color(Color.yellow);
        Vector2 p1 = (boxMin * 0.001f) * 0.02f;
        p1.y *= yRatio;
        p1 += lineCenter1;
        Vector2 p2 = (boxMax * 0.001f) * 0.02f;
        p2.y *= yRatio;
        p2 += lineCenter1;
        GL.Vertex3(p1.x, p1.y, 0f);
        GL.Vertex3(p1.x, p2.y, 0f);
        GL.Vertex3(p2.x, p2.y, 0f);
        GL.Vertex3(p2.x, p1.y, 0f);
        GL.End();
        GL.PopMatrix();
    }

    /// <summary>
    /// Create adds and Delete removes the line; any other event type leaves the list alone but
    /// still refreshes hallLineCount.
    /// </summary>
    void LineEvent(CRLine cRLine, CREventType type)
    {
        if (type == CREventType.Create)
            hallLineList.Add(cRLine);
        else if (type == CREventType.Delete)
        {
            hallLineList.Remove(cRLine);
        }
        hallLineCount = hallLineList.Count;
    }

    /// <summary>
    /// Same bookkeeping as LineEvent, for the decoration layout.
    /// </summary>
    void DecoLineEvent(CRLine cRLine, CREventType type)
    {
        if (type == CREventType.Create)
            decoLineList.Add(cRLine);
        else if (type == CREventType.Delete)
        {
            decoLineList.Remove(cRLine);
        }
        decoLineCount = decoLineList.Count;
    }

    /// <summary>
    /// For the matrix {{1,1},{1,0}} FindMaxArea gives area 2, length 2, xmax 1, ymax 0, so width is
    /// 1 and the log shows columns 0 to 1 and rows 0 to 0.
    /// </summary>
    void CalculteMaxRect()
    {
        int[][] m = new int[][]{new int[]{1,1},new int[]{1,0}};

        string sStr = string.Empty;
        for (int i = 0; i < m.Length; i++)
        {
            for (int j = 0; j < m[i].Length; j++)
            {
                sStr += m[i][j] + ", ";
            }
            Debug.Log(sStr);
            sStr = string.Empty;
        }

        int length = 0, xmax = 0, ymax = 0;
        int maxArea = FindMaxArea(m, ref length, ref xmax, ref ymax);

        int width;
        // Height in rows is area over column length; length stays 0 when nothing is found, so the
        // division is skipped.
        width = length == 0 ? 0 : maxArea / length;

        Debug.Log(string.Format("最大面积：{0} | x开始位置：{1}, x结束位置：{2}, y开始位置：{3}, y结束位置{4}",
            maxArea, xmax - length + 1, xmax, ymax - width + 1, ymax));
    }

    /// <summary>
    /// 查找最大矩形，允许居中
    /// </summary>
    /// <param name="maxtrixs"></param>
    /// <param name="length"></param>
    /// <param name="xMax"></param>
    /// <param name="yMax"></param>
    /// <returns></returns>
    private int FindMaxArea(int[][] maxtrixs, ref int length, ref int xMax, ref int yMax)
    {
        // A null or empty matrix returns -1 and leaves the ref outputs untouched.
        if (maxtrixs == null || maxtrixs.Length <= 0 || maxtrixs[0] == null || maxtrixs[0].Length <= 0)
        {
            return -1;
        }
        int maxArea = 0;

        // heights[j] counts consecutive nonzero cells in column j ending at the current row, so
        // each row becomes a histogram; it is sized from the first row.
        int[] heights = new int[maxtrixs[0].Length];

        for (int i = 0; i < maxtrixs.Length; ++i)
        {
            for (int j = 0; j < maxtrixs[i].Length; ++j)
            {
                if (maxtrixs[i][j] != 0)
                {
                    heights[j]++;
                }
                else
                {
                    heights[j] = 0;
                }
            }
            int tLength = 0, tMax = 0;
            int area = MaxRectangleArea(heights, ref tLength, ref tMax);

            // Only a strictly larger area replaces the result, so among equal areas the earliest
            // row wins; yMax is the rectangle's bottom row and xMax its last column.
            if (area > maxArea)
            {
                xMax = tMax;
                length = tLength;
                yMax = i;
                maxArea = area;
            }
        }

        return maxArea;
    }

    /// <summary>
    /// 查找矩阵中1（红色方块）的最大矩形面积
    /// </summary>
    /// <param name="heights"></param>
    /// <param name="length"></param>
    ///  <param name="xMax"></param>
    /// <returns></returns>
    private int MaxRectangleArea(int[] heights, ref int length, ref int xMax)
    {
        int maxArea = 0;

        // The stack holds bar indices in increasing height; when the current bar is not taller
        // than the top, the top is popped and its rectangle spans from just after the new top to i
        // - 1. The extra pass at i == heights.Length uses height 0 to pop every remaining bar.
        Stack<int> heightStack = new Stack<int>();
        int i = 0;
        while (i <= heights.Length)
        {
            int tempHeight = (i < heights.Length) ? heights[i] : 0;

            if (heightStack.Count == 0 || heights[heightStack.Peek()] < tempHeight)
            {
                heightStack.Push(i++);
            }
            else
            {
                int temp = heightStack.Pop();
                // Example for heights {1,1}: at i=1 bar 0 gives 1*1; at i=2 bar 1, with an empty
                // stack, gives 1*2, so length 2 and xMax 1.
                int area = heights[temp] * ((heightStack.Count == 0) ? i : i - heightStack.Peek() - 1);
                if (area > maxArea)
                {
                    xMax = i - 1;
                    length = (heightStack.Count == 0) ? i : i - heightStack.Peek() - 1;
                    maxArea = area;
                }
            }
        }

        return maxArea;
    }

    public void GetMaxRegion(CRRegion r1)
    {
        // Keeps corner points only: a vertex is dropped when its previous and next neighbours,
        // wrapping round the loop, share an x or a y within 0.01, as for a point partway along a
        // straight horizontal or vertical edge.
        List<Vector2> vv = new List<Vector2>();
        for (int i = 0; i < r1.withPoints.Count; i++)
        {
            CRPoint p1 = r1.withPoints[i];
            CRPoint p2 = (i > 0) ? r1.withPoints[i - 1] : r1.withPoints[r1.withPoints.Count - 1];
            CRPoint p3 = (i < r1.withPoints.Count - 1) ? r1.withPoints[i + 1] : r1.withPoints[0];

            if (CRUtility.LikeEqual(p2.x, p3.x, 0.01f) ||
                CRUtility.LikeEqual(p2.y, p3.y, 0.01f))
            {
                continue;
            }

            vv.Add(p1.point);
        }

        // Builds sorted lists of distinct corner x and y values; a value within off (100 units) of
        // a listed one is dropped, otherwise it goes before the first larger value. The L shape
        // gives tx {0,5000,10000} and ty {0,6000,10000}.
        List<float> tx = new List<float>();
        List<float> ty = new List<float>();
        float off = 100.0f;
        for (int i = 0; i < vv.Count; ++i)
        {
            float x = vv[i].x;
            float y = vv[i].y;

            int idx = tx.Count;
            for (int j = 0; j < tx.Count; j++)
            {
                if (Mathf.Abs(tx[j] - x) < off)
                {
                    idx = -1;
                    break;
                }
                if (x < tx[j])
                {
                    idx = j;
                    break;
                }
            }
            if (idx >= 0)
            {
                tx.Insert(idx, x);
            }

            idx = ty.Count;
            for (int j = 0; j < ty.Count; j++)
            {
                if (Mathf.Abs(ty[j] - y) < off)
                {
                    idx = -1;
                    break;
                }
                if (y < ty[j])
                {
                    idx = j;
                    break;
                }
            }
            if (idx >= 0)
            {
                ty.Insert(idx, y);
            }
        }
        // These coordinates cut the bounding box into lenX by lenY cells stored row by row; a cell
        // is 1 when its centre is inside the region. For the L shape the centre (7500,8000) is
        // outside, giving rows {1,1} and {1,0}.
        int lenX = tx.Count - 1;
        int lenY = ty.Count - 1;
        int[] m = new int[lenX * lenY];
        float[] area = new float[lenX * lenY];
        Vector2 testP = Vector2.zero;
        int index = 0;
        for (int i = 0; i < lenY; i++)
        {
            testP.y = (ty[i] + ty[i + 1]) * 0.5f;
            index = i * lenX;
            for (int j = 0; j < lenX; j++)
            {
                testP.x = (tx[j] + tx[j + 1]) * 0.5f;
                if (r1.IsInRegion(testP))
                {
                    m[index] = 1;
                    area[index] = (ty[i + 1] - ty[i]) * (tx[j + 1] - tx[j]);
                } else
                {
                    m[index] = 0;
                }
                index++;
            }
        }

        int startX;
        int startY = 0;
        int lenx;
        int leny = 0;
        // The result counts grid cells, not layout area; the outputs are cell indices, mapped back
        // to coordinates through tx and ty.
        int maxArea = LargestRectangleInMatrix(m, lenX, out startX, out startY, out lenx, out leny);

        // For the L shape the search picks columns 0 to 1 of row 0, so the box runs from (0,0) to
        // (10000,6000).
        float xMin = tx[startX];
        float yMin = ty[startY];
        float xMax = tx[startX + lenx];
        float yMax = ty[startY + leny];
        Debug.Log("max area: " + xMin + ", " + yMin + ", " + xMax + ", " + yMax);

        boxMin.x = xMin;
        boxMin.y = yMin;
        boxMax.x = xMax;
        boxMax.y = yMax;
    }

    int LargestRectangleInMatrix(int[] matrix, int cols, out int startX, out int startY, out int lengthX, out int lengthY)
    {
        // Outputs default to the first cell with size 1; a column count below 1, or a length not
        // divisible by cols, returns 0.
        startX = startY = 0;
        lengthX = lengthY = 1;
        if (cols < 1)
        {
            return 0;
        }
        int rows = matrix.Length / cols;
        if (rows * cols != matrix.Length)
        {
            return 0;
        }

        int max = 0;

        // Running column heights over the flat row-major array; begin walks through row i and ends
        // at the start of the next row.
        int[] row_maxtrix = new int[cols];

        for (int i = 0; i < rows; i++)
        {
            int begin = cols * i; // 兼容一维数组，保证一个矩阵中的每行不会弄混

            for (int j = 0; j < cols; j++)
            {
                row_maxtrix[j] = matrix[begin] == 0 ? 0 : row_maxtrix[j] + 1;
                begin++;
            }

            int lengthTemp = 1; //改为数组长度表示
            int posTEmp = begin;
            int temp = LargestRectangleInHistogram(row_maxtrix, out posTEmp, out lengthTemp);

            // Height is area over width, and because the histogram ends at row i the top row is i
            // - lengthY + 1; only a strictly larger area replaces the result.
            if (temp > max)
            {
                startX = posTEmp;
                lengthX = lengthTemp;
                lengthY = temp / lengthX;
                startY = i - lengthY + 1;

                max = temp;
            }
        }

        return max;
    }

    int LargestRectangleInHistogram(int[] heights, out int startIdx, out int length)
    {
        // Same stack scan as MaxRectangleArea, but it reports the start: a popped bar's rectangle
        // ends at cur - 1, so it starts at cur - length. Start 0 and length 1 remain when no area
        // is positive.
        startIdx = 0;
        length = 1;
        int max = 0;
        int cur = 0;
        Stack<int> stack = new Stack<int>();

        while (cur <= heights.Length)
        {
            float height = (cur < heights.Length) ? heights[cur] : 0;
            if (stack.Count == 0 || heights[stack.Peek()] < height)
            {
                stack.Push(cur);
                cur++;
            }
            else
            {
                int top = stack.Pop();
                int area = heights[top] * ((stack.Count == 0) ? cur : cur - stack.Peek() - 1);
                if (area > max)
                {
                    length = (stack.Count == 0) ? cur : cur - stack.Peek() - 1;
                    startIdx = cur - length;
                    max = area;
                }
            }
        }

        return max;
    }
}
