/*
 * Static 2D geometry helpers for polygons stored as closed rings of Vector2, where index i joins
 * i+1 and the last point wraps to the first. GetCurvePoint flattens a ring of DPoint nodes into a
 * polyline by sampling cubic Bézier edges. Most other methods test segments and polygons against
 * each other, gather crossing points, pick the nearest hit along a segment, or report winding
 * order. Point equality uses the shared minUnit tolerance, and cross products below maxUnit in
 * magnitude count as zero. VertexNode wraps a position with that same tolerant equality.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System.Text.RegularExpressions;

public static class KUIType {

    /// <summary>
    /// Samples taken per curved edge in GetCurvePoint. The last sample is dropped, so each curved
    /// edge contributes this many points counting its start.
    /// </summary>
    public static int segmentNum = 50;

    /// <summary>
    /// Per-axis tolerance for IsEqual: points match only when both coordinate differences are
    /// strictly below it.
    /// </summary>
    public static float minUnit = 0.1f;

    /// <summary>
    /// This cutoff is absolute and not scaled to the input. Cross products and IsOnline's products
    /// smaller than this in magnitude are set to zero.
    /// </summary>
    static float maxUnit = 1000f;

    public static bool IntersectLineSegment(Vector2 v0,Vector2 v1,Vector2 v2,Vector2 v3){
        // The parallel test uses the tolerant MulutipyX, so nearly parallel segments report no
        // intersection.
        float cross=MulutipyX(v0,v1,v2,v3);
        if (cross == 0) {
            return false;
        }
        // t and u are the fractional positions of the crossing along each segment. Both must
        // lie in [0,1], endpoints included, for the segments to meet.
        float t=((v2.x - v0.x)*(v3.y-v2.y)-(v3.x-v2.x)*(v2.y-v0.y))/cross;
        float u =((v2.x - v0.x)*(v1.y-v0.y)-(v1.x-v0.x)*(v2.y-v0.y))/cross;
        if (t < 0 || t > 1 || u < 0 || u > 1) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Same test as IntersectLineSegment, except that only an exactly zero cross product counts as
    /// parallel.
    /// </summary>
    public static bool IntersectLineSegment1(Vector2 v0,Vector2 v1,Vector2 v2,Vector2 v3){
        float cross=((v1.x - v0.x)*(v3.y-v2.y)-(v3.x-v2.x)*(v1.y-v0.y));
        if (cross == 0) {
            return false;
        }
        float t = ((v2.x - v0.x) * (v3.y - v2.y) - (v3.x - v2.x) * (v2.y - v0.y)) / cross;
        float u = ((v2.x - v0.x) * (v1.y - v0.y) - (v1.x - v0.x) * (v2.y - v0.y)) / cross;
        if (t < 0 || t > 1 || u < 0 || u > 1) {
            return false;
        }
        return true;
    }
       
    static bool IsParallel(Vector2 v0, Vector2 v1, Vector2 v2, Vector2 v3){
        float cross=MulutipyX(v0, v1,v2,v3);
        if (cross == 0) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Example: (0,0)-(10,0) against (0,0)-(0,10) gives 10*10 - 0*0 = 100. That is below 1000, so 0
    /// is returned and the pair counts as parallel. Scaling every coordinate by 10 gives 10000,
    /// which is kept.
    /// </summary>
    static float MulutipyX(Vector2 v0, Vector2 v1, Vector2 v2, Vector2 v3){
        float cross = (v1.x - v0.x) * (v3.y - v2.y) - (v3.x - v2.x) * (v1.y - v0.y);
        if (Mathf.Abs (cross) < maxUnit) {
            cross = 0;
        }
        return cross;
    }

    #region " 多边形重叠" 
    static float Mulutiply(Vector2 p1, Vector2 p2, Vector2 p0)  
    {  
        // This is the cross product of p1-p0 and p2-p0 with the sign flipped. Its absolute value
        // is twice the area of triangle p0,p1,p2, and it is zero when the three points are
        // collinear.
        return ( (p1.y - p0.y)*(p2.x - p0.x) - (p2.y - p0.y)*(p1.x - p0.x) );  
    }  

    public static bool IsOnline(Vector2 pos,Vector2 p1, Vector2 p2)  
    {  
        // Example: pos (5,0), p1 (0,0), p2 (10,0) gives area 0. xSide is (0-5)*(10-5) = -25, which
        // gets zeroed, and ySide is 0, so the result is true.
        float area=Mathf.Abs( Mulutiply(p1,p2, pos));
        // xSide and ySide are at most zero only when pos lies between p1 and p2 on that axis.
        float xSide=(p1.x - pos.x)*(p2.x - pos.x);  
        float ySide=(p1.y - pos.y)*(p2.y - pos.y);  

        if (Mathf.Abs (area) < maxUnit) {
            area = 0;
        }
        if (Mathf.Abs (xSide) < maxUnit) {
            xSide = 0;
        }
        if (Mathf.Abs (ySide) < maxUnit) {
            ySide = 0;
        }
        // After zeroing, area is either 0 or at least 1000, so the 0.1 check passes only when the
        // area was zeroed.
        return (area < 0.1f && xSide <= 0 && ySide <= 0 );  
    }  
    #endregion




    #region Vertex2

    public static bool IsEqual(this Vector2 p0,Vector2 p1){
        if (Mathf.Abs (p0.x-p1.x)< minUnit && Mathf.Abs(p0.y-p1.y)<minUnit) {
            return true;
        }
        return false;
    }


    /// <summary>
    /// A pair with no DLine between them is skipped and adds nothing, not even its start point.
    /// Empty input returns an empty list.
    /// </summary>
    public static List<Vector2> GetCurvePoint(List<DorbeLix.DPoint> points){
        List<Vector2> tem = new List<Vector2>();
        int segment = KUIType.segmentNum;
        for (int i = 0; i < points.Count; i++) {
            DorbeLix.DPoint p0 = points[i];
            DorbeLix.DPoint p1 = points[(i+1)%points.Count];
            DorbeLix.DLine dline = p0.GetLine(p1);
            if (dline == null) {
                continue;
            }

            Vector2 r0 = p0.position;
            Vector2 r1 = p1.position;

            // The tangents are absolute control points, not directions. leftTanget serves p0's end
            // of the edge and rightTanget serves p1's end, matching startTangent and endTangent
            // below.
            Vector2 l0 = dline.leftTanget;
            Vector2 l1 = dline.rightTanget;

            //直线 怎么求中间点 忽略
            if (IntersectLineSegment1(r0, r1, r0, l0) == false
            && IntersectLineSegment1(r0, r1, r1, l1) == false) {
                tem.Add(r0);
            } else {
                tem.Add(r0);
                // t runs from 1/50 to 50/50. Counting the start point and the dropped last sample,
                // each curved edge adds 50 points.
                for (int j = 0; j < segment; j++) {
                    float t = (float)(j+1)/ (float)segment;
                    // The Vector2 arguments widen to Vector3 with z = 0, and the result narrows
                    // back to Vector2, dropping z.
                    Vector2 lPoint = GetPointOnCubicCurve(t, r0,r1,l0,l1);
                    // The last sample of each segment is skipped because it equals the next
                    // segment's start. For the segment that closes the ring, that start is the
                    // first point.
                    if (j < KUIType.segmentNum-1) {
                        tem.Add(lPoint);
                    }
                }
            }

        }
        return tem;
    }

    //贝塞尔公式 计算制定区间node的点
    public static Vector3 GetPointOnCubicCurve(float time,Vector3 startPosition, Vector3 endPosition, Vector3 startTangent, Vector3 endTangent)
    {
        // The weights (1-t)^3, 3(1-t)^2 t, 3(1-t) t^2 and t^3 apply to start, startTangent,
        // endTangent and end. At t = 0.5 they are 0.125, 0.375, 0.375 and 0.125; t = 0 and t = 1
        // return the endpoints.
        var t = time;
        var firstComplement = (1.0f - t);
        var tCuared = t * t;
        var firstComplementCuared = firstComplement * firstComplement;
        var firstComplementCubed = firstComplementCuared * firstComplement;
        var tCubed = tCuared * t;

        var result =  firstComplementCubed * startPosition + 3 * firstComplementCuared * t * startTangent + 3 * firstComplement * tCuared * endTangent + tCubed*endPosition;
        return result;
    }


    //判断点p是否在points中
    public static bool IsContain(List<Vector2> points,Vector2 p){
        // Linear scan using the minUnit tolerance, so a near match counts as present.
        for (int i = 0; i < points.Count; i++) {
            Vector2 p1 = points [i];
            if (IsEqual (p1, p)) {
                return true;
            }
        }
        return false;
    }
    
    //求交点
    public static List<Vector2> GetAllIntersetPoints(List<Vector2> point1,List<Vector2> points2){
        // Every edge of point1 is tested against every edge of points2, so the cost grows with the
        // product of the counts. A crossing within minUnit of one already found is dropped, and
        // empty input returns an empty list.
        List<Vector2> tem = new List<Vector2>();
        
        for (int i = 0; i < point1.Count; i++) {
            Vector2 pw1 = point1[i];
            Vector2 pw2 = point1[(i + 1)%point1.Count];
            for (int j = 0; j < points2.Count; j++) {
                Vector2 p0 = points2[j];
                Vector2 p1 = points2[(j + 1)%points2.Count];
                Vector2 its;
                if (MathUtility.IntersectLineSegment (pw1, pw2, p0, p1, out its)) {
                    if (IsContain (tem, its) == false) {
                        tem.Add (its);
                    }
                }
            }
        }
        return tem;
    }
   
    /// <summary>
    /// Returns true when any character falls in U+4E00 to U+9FBB. Regex.IsMatch throws on a null
    /// text.
    /// </summary>
    public static bool CheckStringChineseReg(string text) {
        return System.Text.RegularExpressions.Regex.IsMatch(text, @"[\u4e00-\u9fbb]");
    }


	#endregion

    #region " 多边形处理 "

    //求线段与多边形最近的交点
    public static Dictionary<Vector2, int> GetInsectPoint(Vector2 p0, Vector2 p1, List<Vector2> points)
    {
        // The dictionary holds at most one entry: the hit nearest p0, keyed to the index i of the
        // edge from points[i] to points[i+1]. An empty dictionary means no contact. The strict <
        // keeps the earliest edge on ties.
        float minDis = float.MaxValue;
        Dictionary<Vector2, int> dic = new Dictionary<Vector2, int>();
        for (int i = 0; i < points.Count; i++)
        {
            Vector2 w1 = points[i];
            Vector2 w2 = points[(i + 1) % points.Count];
            Vector2 its = Vector2.zero;
            if (MathUtility.IntersectLineSegment(p0, p1, w1, w2, out its))
            {
                float dis = Vector2.Distance(its, p0);
                if (dis < minDis)
                {
                    minDis = dis;
                    dic.Clear();
                    dic.Add(its, i);
                }
            }
            else if (IsParallel(p0, p1, w1, w2))
            {
                // Overlapping parallel edges have no single crossing, so p1 is recorded as the
                // hit, at distance |p1 - p0|.
                if (KUIType.IsOnline(p0, w1, w2) || KUIType.IsOnline(p1, w1, w2) || KUIType.IsOnline(w1, p0, p1) || KUIType.IsOnline(w2, p0, p1))
                {
                    float dis = Vector2.Distance(p1, p0);
                    if (dis < minDis)
                    {
                        minDis = dis;
                        dic.Clear();
                        dic.Add(p1, i);
                    }
                }
            } 

        }
        return dic;
    }

    //求pn0，pn1是否相交
    public static bool IsPolygonInsert(List<Vector2> pn0, List<Vector2> pn1)
    {
        // Returns true as soon as any edge of pn0 touches or crosses pn1. A polygon lying wholly
        // inside the other without edge contact gives false.
        for (int i = 0; i < pn0.Count; i++)
        {
            Vector2 p0 = pn0[i];
            Vector2 p1 = pn0[(i + 1) % pn0.Count];
            if (GetInsectPoint(p0, p1, pn1).Count > 0)
            {
                return true;
            }
        }
        return false;
    }

    public static void UpdateListSamePoint(List<Vector2> pn0)
    {
        // Mutates pn0 in place: each point matching another within minUnit moves 0.1 back along
        // the direction to its successor. For example, p = (0,0) with successor (10,0) becomes
        // (-0.1,0). p keeps its original value, so every j that matched it shifts pn0[i] again. If
        // the successor coincides with p, normalized gives zero and nothing moves.
        for (int i = 0; i < pn0.Count; i++)
        {
            Vector2 p = pn0[i];
            for (int j = 0; j < pn0.Count; j++)
            {
                if (i != j && KUIType.IsEqual(p, pn0[j]))
                {
                    Vector2 p1 = pn0[(i + 1) % pn0.Count];
                    Vector2 dir = (p1 - p).normalized;
                    pn0[i] -= dir * 0.1f;
                }

            }
        }
    }

    //求pn1是否包含在pn0中
    public static bool IsPolygonContain(List<Vector2> pn0, List<Vector2> pn1)
    {
        // Only the vertices of pn1 are tested against pn0, and an empty pn1 returns true.
        for (int i = 0; i < pn1.Count; i++)
        {
            Vector2 p = pn1[i];

            if (MathUtility.InPolygon(p, pn0) == false)
            {
                return false;
            }
        }
        return true;
    }
    #endregion

    // 是否是顺时针
    public static bool PointsClockwise(List<Vector2> points)
    {
        float areaSum = 0;

        for (int i = 0; i < points.Count; i++)
        {
            int idx1 = (i + 1)%points.Count;
            // Signed area sum. For the square (0,0),(1,0),(1,1),(0,1) the terms total -2, so this
            // returns false.
            areaSum += (points[idx1].x - points[i].x) * (points[idx1].y + points[i].y);
        }
        // With y pointing up, a positive sum means clockwise. A zero sum, from an empty or
        // degenerate list, returns false.
        return areaSum > 0;
    }
    
}


// 标签 数据结构定义
namespace DorbeLix
{
    //点
    public class VertexNode {
		public Vector2 position = Vector2.zero;
        public bool isInterset;
        /// <summary>
        /// The default of 1 is overwritten by the constructor's num.
        /// </summary>
        public int usedNum = 1;
        public int index;

        public VertexNode(Vector2 pos,int num = 1){
            position = pos;
            usedNum = num;
            index = 0;
        }
        /// <summary>
        /// Compares positions with KUIType's per-axis minUnit tolerance, not with exact equality.
        /// </summary>
        public bool IsEqual(VertexNode p0){
			if (KUIType.IsEqual (p0.position, this.position)) {
				return true;
			}
			return false;
		}

    }




}
