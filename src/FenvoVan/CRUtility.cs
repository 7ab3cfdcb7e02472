/*
 * Provides the 2D geometry helpers for closed regions, whose coordinates are treated as
 * millimetres: tolerance comparisons, segment and line intersection, point-in-polygon and
 * segment-against-polygon tests, angles, distances, and moving a segment along its normal.
 * IsSegmentIntersect classifies a pair of segments from Cross2D signs after a bounding-box check,
 * and SegmentIntersection adds the crossing point from LineIntersection2. IsInPolygon and
 * IsLineIntersectPolygon repeat those tests over the polygon's edges, joining the last vertex back
 * to the first. All members are static and keep no state; the constants are the shared tolerances.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ==================================================
/// 文件名：CRUtility.cs
/// 命名空间：FenvoVan
/// 功能：关闭区域工具类
/// ==================================================
/// </summary>

namespace FenvoVan
{
    public class CRUtility
    {
        public const float MeterUnit       = 0.001f;    // 米制单位
        /// <summary>
        /// Also used as the cut-off below which a cross product counts as zero; Cross2D multiplies
        /// two lengths, so this limit is in squared units.
        /// </summary>
        public const float MeterUnitInv    = 1000f;     // 毫米制单位
        public const float EPSINON         = 0.01f;     // 尺寸阀值
        /// <summary>
        /// Half-width of the open interval used by point comparisons and bounding-box tests, so
        /// values exactly 1 apart are not equal.
        /// </summary>
        public const float PointEPSINON    = 1f;        // 点位置阀值
        public const float AngleEPSINON    = 1f;        // 角度阀值
        public const float AdsorptionDistance = 600f;   // 吸附距离
        public const float CollisionDistance = 750f;   // 碰撞距离
        public const float MinLineAngle    = 20f;       // 判定直线的最小角度
        /// <summary>
        /// In degrees; GetMaxRectInRegion treats a vertex as straight when its angle lies strictly
        /// between 162 and 198.
        /// </summary>
        public const float ParallelAngleEpsinon = 18f;       // 平行角度阀值
        public const int MinPointNumOfRegion = 3;        // 可接受的最小坐标点数量

        /// <summary>
        /// 判断两数值近似相等
        /// </summary>
        public static bool LikeEqual(float v1, float v2, float epsinon = EPSINON)
        {
            // Open interval: LikeEqual(90.004f, 90f) is true, while values exactly epsinon apart
            // are not equal.
            return v1 > v2 - epsinon && v1 < v2 + epsinon;
        }

        /// <summary>
        /// 判断两点位置近似相等
        /// </summary>
        public static bool PointLikeEqual(float v1, float v2)
        {
            return v1 > v2 - PointEPSINON && v1 < v2 + PointEPSINON;
        }

        /// <summary>
        /// 判断两点位置近似相等
        /// </summary>
        public static bool PointLikeEqual(Vector2 p1, Vector2 p2)
        {
            // Each axis is compared separately, so this is a square window around p2, not a
            // circle.
            return p1.x > p2.x - PointEPSINON
                && p1.x < p2.x + PointEPSINON
                && p1.y > p2.y - PointEPSINON
                && p1.y < p2.y + PointEPSINON;
        }

        public static bool PointLikeEqual(Vector2 p1, Vector2 p2, float epsinon)
        {
            return p1.x > p2.x - epsinon
                && p1.x < p2.x + epsinon
                && p1.y > p2.y - epsinon
                && p1.y < p2.y + epsinon;
        }

        /// <summary>
        /// 判断两角度近视相等
        /// </summary>
        public static bool AngleLikeEqual(float v1, float v2, float epsinon = AngleEPSINON)
        {
            return v1 > v2 - epsinon && v1 < v2 + epsinon;
        }

        /// <summary>
        /// 线段交叉
        /// </summary>
        /// <param name="p1">线1 端点</param>
        /// <param name="p2">线1 端点</param>
        /// <param name="p3">线2 端点</param>
        /// <param name="p4">线2 端点</param>
        /// <param name="interPoint">交叉点</param>
        public static int SegmentIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, out Vector2 interPoint)
        {
            int ret = 0;
            interPoint.x = 0;
            interPoint.y = 0;

            // Only a result of 1 gets a point. If the pair is classified as crossing but
            // LineIntersection2 finds the lines too close to parallel, the result becomes 2. For
            // that case and for any other result, interPoint is (0,0).
            ret = IsSegmentIntersect(p1, p2, p3, p4);
            if (ret == 1 && !LineIntersection2(p1, p2, p3, p4, out interPoint))
            {
                ret = 2;
            }
            return ret;
        }

        /// <summary>
        /// 获取直线的交叉点
        /// </summary>
        /// <param name="p1">线1 端点</param>
        /// <param name="p2">线1 端点</param>
        /// <param name="p3">线2 端点</param>
        /// <param name="p4">线2 端点</param>
        /// <param name="interPoint">交叉点</param>
        public static bool LineIntersection2(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, out Vector2 interPoint)
        {
            bool ret = false;
            interPoint.x = 0;
            interPoint.y = 0;
            float d = Cross2D(p1, p2, p3, p4);
            // Below 1000 in magnitude the lines count as parallel and false is returned; d scales
            // with both segment lengths, so two perpendicular 10-unit segments (|d| = 100) also
            // return false.
            if (Mathf.Abs(d) >= MeterUnitInv)
            {
                // Closed-form solution on the infinite lines, not clamped to the segments.
                // Example: (0,0)-(100,0) and (50,-50)-(50,50) give d = -10000 and the point
                // (50,0).
                interPoint.x = ((p2.x - p1.x) * (p4.x - p3.x) * (p3.y - p1.y) + (p2.y - p1.y) * (p4.x - p3.x) * p1.x - (p2.x - p1.x) * (p4.y - p3.y) * p3.x) / d;
                interPoint.y = -((p2.y - p1.y) * (p4.y - p3.y) * (p3.x - p1.x) + (p2.x - p1.x) * (p4.y - p3.y) * p1.y - (p2.y - p1.y) * (p4.x - p3.x) * p3.y) / d;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// 判断两直线段是否相交
        /// </summary>
        /// <param name="p1">线1 端点</param>
        /// <param name="p2">线1 端点</param>
        /// <param name="p3">线2 端点</param>
        /// <param name="p4">线2 端点</param>
        /// <returns>0 - 不相交，1 - 两线段相交， 2 - 两直线相同</returns>
        public static int IsSegmentIntersect(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, bool ignorePointOnLine = false, float epsinon = MeterUnitInv)
        {
            int ret = 0;

            // Disjoint bounding boxes rule out any contact; this also keeps collinear but separate
            // segments from being reported as 2.
            if (!IsRectangleOverlap(p1, p2, p3, p4))
            {
                return 0;
            }

            // The signs give the side of p3 and p4 relative to line p1p2, and of p1 and p2
            // relative to line p3p4; magnitudes under epsinon are snapped to 0, meaning on the
            // line.
            float cross13 = Cross2D(p1, p2, p1, p3);
            float cross14 = Cross2D(p1, p2, p1, p4);
            float cross31 = Cross2D(p3, p4, p3, p1);
            float cross32 = Cross2D(p3, p4, p3, p2);
            if (Mathf.Abs(cross13) < epsinon)
            {
                cross13 = 0;
            }
            if (Mathf.Abs(cross14) < epsinon)
            {
                cross14 = 0;
            }
            if (Mathf.Abs(cross31) < epsinon)
            {
                cross31 = 0;
            }
            if (Mathf.Abs(cross32) < epsinon)
            {
                cross32 = 0;
            }

            // Both ends of the second segment are on the first line and the boxes overlap, so the
            // segments are collinear and touch or overlap.
            if (cross13 == 0 && cross14 == 0)
            {
                ret = 2;
            }
            else
            {
                if (ignorePointOnLine)
                {
                    // 如果有点在线上，直接返回不相交
                    if (cross13 == 0 || cross14 == 0 || cross31 == 0 || cross32 == 0)
                    {
                        return ret;
                    }
                }

                // Straddle test. Example: (0,0)-(100,0) against (50,-50)-(50,50) gives cross13 =
                // 5000, cross14 = -5000, cross31 = -5000, cross32 = 5000; both products are
                // negative, so the result is 1.
                if (cross13 * cross14 <= EPSINON && cross31 * cross32 <= EPSINON)
                {
                    ret = 1;
                }
            }
            return ret;
        }

        /// <summary>
        /// 是否是斜线
        /// </summary>
        public static bool IsSlashLine(Vector2 p1, Vector2 p2)
        {
            // Ends sharing x or y within 1 unit make the segment horizontal or vertical; a
            // zero-length segment also returns false.
            if ((p1.x > p2.x - PointEPSINON && p1.x < p2.x + PointEPSINON) ||
                (p1.y > p2.y - PointEPSINON && p1.y < p2.y + PointEPSINON))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取垂线
        /// </summary>
        /// <param name="p1">线段起点</param>
        /// <param name="p2">线段终点</param>
        /// <param name="bReverse">是否指向线段</param>
        /// <returns></returns>
        public static Vector2 GetVerticalLine(Vector2 p1, Vector2 p2, bool bReverse = false)
        {
            Vector2 l1 = p2 - p1;
            // With x right and y up, the default turns the direction clockwise, (1,0) giving
            // (0,-1); bReverse gives (0,1) instead.
            Vector2 verticalV = bReverse ? new Vector2(-l1.y, l1.x) : new Vector2(l1.y, -l1.x);
            return verticalV.normalized;
        }

        /// <summary>
        /// 直线叉乘
        /// </summary>
        public static float Cross2D(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
        {
            // With a = p2 - p1 and b = p4 - p3 this is a.y*b.x - a.x*b.y, the negative of the
            // usual 2D cross product: a = (1,0), b = (0,1) gives -1. It is zero for parallel
            // directions.
            float d = (p2.y - p1.y) * (p4.x - p3.x) - (p2.x - p1.x) * (p4.y - p3.y);
            return d;
        }

        /// <summary>
        /// 直线点击
        /// </summary>
        public static float Dot2D(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
        {
            float d = (p2.x - p1.x) * (p4.x - p3.x) + (p2.y - p1.y) * (p4.y - p3.y);
            return d;
        }

        /// <summary>
        /// 判断一点是否在矩形内
        /// </summary>
        /// <param name="p">待判断点</param>
        /// <param name="p1">矩形边线1</param>
        /// <param name="p2">矩形边线2</param>
        /// <returns></returns>
        public static bool IsInRectangle(Vector2 p, Vector2 p1, Vector2 p2, float epsinon = PointEPSINON)
        {
            return p.x > Mathf.Min(p1.x, p2.x) - epsinon
                && p.x < Mathf.Max(p1.x, p2.x) + epsinon
                && p.y > Mathf.Min(p1.y, p2.y) - epsinon
                && p.y < Mathf.Max(p1.y, p2.y) + epsinon;
        }

        /// <summary>
        /// 判断两个矩形是否重叠
        /// </summary>
        public static bool IsRectangleOverlap(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
        {
            return Mathf.Min(p1.x, p2.x) < Mathf.Max(p3.x, p4.x) + PointEPSINON
                && Mathf.Min(p1.y, p2.y) < Mathf.Max(p3.y, p4.y) + PointEPSINON
                && Mathf.Min(p3.x, p4.x) < Mathf.Max(p1.x, p2.x) + PointEPSINON
                && Mathf.Min(p3.y, p4.y) < Mathf.Max(p1.y, p2.y) + PointEPSINON;
        }

        /// <summary>
        /// 点在多边形中，射线算法
        /// </summary>
        /// <param name="polygon">多边形坐标点</param>
        /// <param name="point">测试点</param>
        /// <returns>0 - 不在，1 - 在多边形内，2 - 在多边形线上</returns>
        public static int IsInPolygon(List<Vector2> polygon, Vector2 point)
        {
            int ret = 0;
            int cnt = 0;
            Vector2 lineP2 = point;

            // Casts a ray towards +x and counts crossed edges; an odd count means inside. An empty
            // polygon gives 0.
            for (int i = 0; i < polygon.Count; ++i)
            {
                Vector2 p1 = polygon[i];
                // For non-horizontal edges the rounded point y must be at or above the rounded
                // lower end and below the upper end; this half-open range makes a shared vertex
                // count once.
                Vector2 p2 = (i < polygon.Count - 1) ? polygon[i + 1] : polygon[0];
                // The point lies on the height of a horizontal edge. If the point is within the
                // edge span the result is 2 immediately; otherwise the edge is skipped and counting
                // goes on.
                if (PointLikeEqual(p1.y, p2.y) && PointLikeEqual(point.y, p1.y))
                {
                    // 水平边，如果Y和水平边平行，且在点的横坐标在两个顶点之间，该测试点就是边界上
                    if (point.x + PointEPSINON > Mathf.Min(p1.x, p2.x) && point.x - PointEPSINON < Mathf.Max(p1.x, p2.x))
                    {
                        ret = 2;
                        cnt = 0;
                        break;
                    }
                    continue;
                }
                else if (Mathf.RoundToInt(point.y) >= Mathf.RoundToInt(Mathf.Min(p1.y, p2.y)) && Mathf.RoundToInt(point.y) < Mathf.RoundToInt(Mathf.Max(p1.y, p2.y)))
                {
                    // 如果Y在边的上下端点之间
                    // 交点应该在左边
                    if (point.x + PointEPSINON < Mathf.Min(p1.x, p2.x))
                    {
                        // 只会遇到简单边，因为复杂情况已经在外面处理了
                        cnt++;
                    }
                    else if (point.x - PointEPSINON > Mathf.Max(p1.x, p2.x))
                    {
                        continue;
                    }
                    else
                    {
                        // 检测点在边上
                        float cross12 = Cross2D(p1, p2, p1, point);
                        // The point lies within the edge's x span, so the side test decides; a
                        // cross product under 1000 in magnitude puts it on the edge.
                        if (Mathf.Abs(cross12) < MeterUnitInv)
                        {
                            ret = 2;
                        }
                        else
                        {
                            // The ray is as long as the edge's x extent; since the point is at
                            // most 1 unit left of the edge's left end, the ray reaches to within 1
                            // unit of its right end.
                            lineP2.x = point.x + Mathf.Abs(p1.x - p2.x);
                            if (IsSegmentIntersect(p1, p2, point, lineP2) > 0)
                            {
                                cnt++;
                            }
                        }
                    }
                }
                if (ret > 0)
                {
                    break;
                }
            }

            // Example: square (0,0),(1000,0),(1000,1000),(0,1000) with point (500,500); only the
            // edge at x = 1000 lies wholly to the right, so cnt is 1 and the result is 1.
            if (ret == 0 && cnt % 2 == 1)
            {
                ret = 1;
            }
            return ret;
        }

        /// <summary>
        /// 线在多边形中，射线算法
        /// </summary>
        /// <param name="polygon">多边形坐标点</param>
        /// <param name="point">测试线</param>
        /// <returns>0 - 不相交，1 - 相交，2 - 在多边形内</returns>
        public static int IsLineIntersectPolygon(List<Vector2> polygon, Vector2 p1, Vector2 p2, bool ignoreFirstLine = false)
        {
            int ret = 0;

            int p1Ret = IsInPolygon(polygon, p1);
            int p2Ret = IsInPolygon(polygon, p2);

            if (p1Ret == 2 && p2Ret == 2) // 如果起始点，结束点都在线上
            {
                ret = 1;
            }
            else if (p1Ret == 1 && p2Ret == 1) // 如果起始点，结束点都在多边形内
            {
                // Both endpoints inside gives 2 from the endpoints alone; edges are not tested
                // here.
                ret = 2;
            }
            else if (p1Ret == 1 || p2Ret == 1) // 有一个点在多边形内
            {
                ret = 1;
            }
            else
            {
                // 起始点，结束点都在多边形外
                int begin = ignoreFirstLine ? 1 : 0;
                // Neither endpoint is inside here. ignoreFirstLine skips the edge from vertex 0 to
                // vertex 1, and ignorePointOnLine makes mere touching return 0, so only strict
                // crossings count.
                for (int i = begin; i < polygon.Count; ++i)
                {
                    Vector2 L2P1 = polygon[i];
                    Vector2 L2P2 = (i < polygon.Count - 1) ? polygon[i + 1] : polygon[0];
                    if (IsSegmentIntersect(p1, p2, L2P1, L2P2, true) == 1)
                    {
                        ret = 1;
                        break;
                    }
                }
                // A segment entering and leaving through vertices crosses no edge strictly; then a
                // point halfway between two of its touches that lies inside shows the crossing.
                List<Vector2> touches = new List<Vector2> { p1, p2 };
                foreach (Vector2 v in polygon)
                {
                    if (Mathf.Abs(Cross2D(p1, p2, p1, v)) < MeterUnitInv && IsInRectangle(v, p1, p2))
                    {
                        touches.Add(v);
                    }
                }
                // Example: square 0..1000 and segment (-500,-500)-(1500,1500) meets the square
                // only at vertices (0,0) and (1000,1000), so no edge test gives 1. The midpoint of
                // p1 and p2, (500,500), is inside, so the result is 1.
                for (int i = 0; ret == 0 && i < touches.Count; i++)
                {
                    for (int j = i + 1; ret == 0 && j < touches.Count; j++)
                    {
                        if (IsInPolygon(polygon, (touches[i] + touches[j]) * 0.5f) == 1)
                        {
                            ret = 1;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// 两直线顺时针角度 （ 0 <= angle <= 360 ）
        /// </summary>
        /// <param name="p1">线段P(p1,p2)的起点</param>
        /// <param name="p2">线段P(p1,p2)的终点</param>
        /// <param name="p3">线段Q(p1,p3)的终点</param>
        /// <returns></returns>
        public static float LineAngle(Vector2 p1, Vector2 p2, Vector2 p3, bool bClockwise = true)
        {
            // Points are mapped to the XZ plane so SignedAngle about Vector3.up applies; with x
            // right and y up a clockwise turn is positive. Example: p2 - p1 = (1,0) and p3 - p1 =
            // (0,-1) give 90, or 270 with bClockwise false.
            Vector3 v1 = new Vector3(p2.x - p1.x, 0, p2.y - p1.y);
            Vector3 v2 = new Vector3(p3.x - p1.x, 0, p3.y - p1.y);

            return VectorAngle(v1, v2, bClockwise);
        }

        public static float LineAngle(Vector2 L1P1, Vector2 L1P2, Vector2 L2P1, Vector2 L2P2, bool bClockwise = true)
        {
            Vector3 v1 = new Vector3(L1P2.x - L1P1.x, 0, L1P2.y - L1P1.y);
            Vector3 v2 = new Vector3(L2P2.x - L2P1.x, 0, L2P2.y - L2P1.y);

            return VectorAngle(v1, v2, bClockwise);
        }

        /// <summary>
        /// 顺时针两向量夹角 ( 0 <= angle <= 360 )
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        private static float VectorAngle(Vector3 from, Vector3 to, bool bClockwise)
        {
            // SignedAngle is within ±180; negatives get 360 added, giving 0 up to 360.
            float angle = Vector3.SignedAngle(from, to, Vector3.up);
            if (angle < 0)
            {
                angle = 360f + angle;
            }

            if (bClockwise)
            {
                return angle;
            }

            // Equal directions give 360 here instead of 0.
            return 360 - angle;
        }

        /// <summary>
        /// 求两点距离
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <returns> 距离 </returns>
        public static float SqrDistPoint2Point(Vector2 p1, Vector2 p2)
        {
            // Squared distance with no square root: (0,0) and (3,4) give 25.
            return (p1.x - p2.x) * (p1.x - p2.x) + (p1.y - p2.y) * (p1.y - p2.y);
        }

        /// <summary>
        /// 点到直线的距离
        /// </summary>
        /// <param name="point">待测点</param>
        /// <param name="lineP1">直线起点</param>
        /// <param name="lineP2">直线终点</param>
        /// <param name="projectionPoint">待测点在直线上的投影</param>
        /// <returns></returns>
        public static float DistPoint2Line(Vector2 point, Vector2 lineP1, Vector2 lineP2, out Vector2 projectionPoint)
        {
            Vector2 lineP1P2 = point - lineP1;
            Vector2 lineP1P = lineP2 - lineP1;
            // lineP1P2 holds point - lineP1 and lineP1P the line direction. Projection is onto the
            // infinite line. Example: point (3,4), line (0,0)-(10,0) gives projection (3,0) and
            // distance 4.
            Vector2 proj = Vector3.Project(lineP1P2, lineP1P);
            Vector2 sub = lineP1P2 - proj;

            projectionPoint = proj + lineP1;
            return sub.magnitude;
        }

        /// <summary>
        /// 移动斜线（平行于坐标轴）
        /// </summary>
        /// <param name="p1">起点</param>
        /// <param name="p2">终点</param>
        /// <param name="mx">x方现移动量</param>
        /// <param name="my">y方现移动量</param>
        /// <param name="endP1">移动后的起点</param>
        /// <param name="endP2">移动后的终点</param>
        public static void VerticalMovingLine(Vector2 p1, Vector2 p2, float mx, float my, out Vector2 endP1, out Vector2 endP2)
        {
            float xDist = Mathf.Abs(p2.x - p1.x);
            float yDist = Mathf.Abs(p2.y - p1.y);
            float allDist = xDist * xDist + yDist * yDist;
            // For a rising segment xDist is negated, so (yDist, xDist) is perpendicular to the
            // segment in every case.
            if ((p2.x > p1.x && p2.y > p1.y) ||
                (p2.x < p1.x && p2.y < p1.y))
            {
                xDist = -xDist;
            }

            // Projects (mx, my) onto that normal, dropping the part along the segment. Example:
            // (0,0)-(100,100) with mx = 10, my = 0 gives normal (100,-100), dot 1000, and a move
            // of (5,-5). A zero-length segment makes allDist 0 and the results NaN.
            float mmx = (mx * yDist + my * xDist) * yDist / allDist;
            float mmy = (mx * yDist + my * xDist) * xDist / allDist;
            endP1.x = p1.x + mmx;
            endP1.y = p1.y + mmy;
            endP2.x = p2.x + mmx;
            endP2.y = p2.y + mmy;
        }
    }
}
