/*
 * Models a room as a closed ring of shared CRPoint objects in which the last point joins the
 * first, and edits that ring in place through insert, replace, split and merge operations that
 * locate edges with HasLine. CalculateArea refreshes the cached area and bounding box and clears
 * the edited flag, and IsInRegion rejects points with that cached box, so CalculateArea has to run
 * after the ring changes and before point tests. The region also holds decoration settings and a
 * list of regions nested inside it. The undo classes are plain field holders that keep int fields
 * in place of point references, and CRThingRule returns a fixed default size for each thing type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace FenvoVan
{
    public class CRRegion
    {
        private bool m_IsDecorate;
        private string m_name;
        private List<CRPoint> m_Points = new List<CRPoint>();

        /// <summary>
        /// Area and box are caches that only CalculateArea writes; every other edit leaves them
        /// stale.
        /// </summary>
        private float m_area;
        private Vector2 m_boxMin;
        private Vector2 m_boxMax;
        /// <summary>
        /// Set by the constructor and InsertPoint, and cleared only when CalculateArea runs.
        /// </summary>
        private bool m_edited = false;

        private List<CRRegion> m_insideRegions = new List<CRRegion>();

        // Decorate options
        private int m_HallClass;
        private float m_HallHeight;
        private string m_DecoStyleTop;
        private string m_FloorStyle;

        public int tempIdx;

        private CRDecorate m_decorate;
        private CRDecorate m_decorate2;

        //바닥재.
        private int m_regionType;
        private float m_raisedHeight;

        /// <summary>
        /// Exists only for decorate regions; the setter ignores assignments on other regions, so
        /// their material stays null.
        /// </summary>
        private CRMaterial m_material = null;

        public CRRegion(bool isDecorate, string Name = "")
        {
            m_IsDecorate = isDecorate;
            if (m_IsDecorate)
                m_material = new CRMaterial();
            m_name = Name;
            m_area = 0;
            // Assigned directly rather than through the setter; the value already lies inside the
            // setter's 3000 to 10000 range.
            m_HallHeight = 5000;
            m_edited = true;
        }

        public bool isDecorate { get { return m_IsDecorate; } }
        public List<CRPoint> withPoints { get { return m_Points; } }

        public string name { get { return m_name; } }
        public float area { get { return m_area; } }
        public Vector2 boxMin { get { return m_boxMin; } }
        public Vector2 boxMax { get { return m_boxMax; } }

        public bool edited { get { return m_edited; } set { m_edited = value; } }
        public List<CRRegion> insideRegions { get { return m_insideRegions; } }

        public int hallClass { get { return m_HallClass; } set { m_HallClass = value; } }
        /// <summary>
        /// Clamps to 3000..10000: 12000 is stored as 10000 and 2000 as 3000.
        /// </summary>
        public float hallHeight { get { return m_HallHeight; } set { m_HallHeight = Mathf.Max(3000f, Mathf.Min(value, 10000f)); } }
        public string decoStyleTop { get { return m_DecoStyleTop; } set { m_DecoStyleTop = value; } }
        public string floorStyle { get { return m_FloorStyle; } set { m_FloorStyle = value; } }

        //material

        public int regionType { get { return m_regionType; } set { m_regionType = value; } }
        /// <summary>
        /// Negative heights are stored as 0.
        /// </summary>
        public float raisedHeight { get { return m_raisedHeight; } set { m_raisedHeight = Mathf.Max(value, 0); } }
        public CRMaterial material { get { return m_material; } set { if (m_IsDecorate) m_material = value; } }
        public void ClearDecorate()
        {
            if (m_material != null)
                m_material.Clear();
        }
        public void ClearPoints()
        {
            m_Points.Clear();
        }
        public void AddPoint(CRPoint P)
        {
            withPoints.Add(P);
        }

        /// <summary>
        /// Copies references only, so both regions then share the same CRPoint objects, and moving
        /// a point moves it in both.
        /// </summary>
        public void ClonePoints(CRRegion R1)
        {
            m_Points.Clear();
            foreach (var p1 in R1.withPoints)
            {
                m_Points.Add(p1);
            }
        }

        /// <summary>
        /// Matches by reference, not by LikeEqual, and returns -1 when the point is absent.
        /// </summary>
        public int HasPoint(CRPoint P)
        {
            int idx = -1;
            for (int i = 0; i < m_Points.Count; i++)
            {
                if (m_Points[i] == P)
                {
                    idx = i;
                    break;
                }
            }
            return idx;
        }

        /// <summary>
        /// Returns the ring index at which the edge p1-p2 starts, or -1. It finds the first index
        /// holding either point and checks the next slot; when that first match is at index 0, it
        /// also checks the wrap-around edge from the last point. For [A,B,C,D], HasLine(B,C) gives
        /// 1 and HasLine(D,A) gives 3.
        /// </summary>
        public int HasLine(CRPoint p1, CRPoint p2)
        {
            int idx = -1;
            int pt1 = -1;
            for (int i = 0; i < m_Points.Count; i++)
            {
                if (m_Points[i] == p1 || m_Points[i] == p2)
                {
                    pt1 = i;
                    break;
                }
            }
            if (pt1 >= 0 && pt1 < m_Points.Count - 1)
            {
                if (m_Points[pt1 + 1] == p1 || m_Points[pt1 + 1] == p2)
                    idx = pt1;
                else if (pt1 == 0)
                {
                    if (m_Points[m_Points.Count - 1] == p1 || m_Points[m_Points.Count - 1] == p2)
                        idx = m_Points.Count - 1;
                }
            }
            return idx;
        }

        public bool RemovePoint(CRPoint P)
        {
            return m_Points.Remove(P);
        }

        /// <summary>
        /// Inserts p2 at p1's index before removing p1, so p2 takes over p1's place in the ring; if
        /// p2 is already in the ring, p1 is only removed and the ring loses a point.
        /// </summary>
        public bool ReplacePoint(CRPoint p1, CRPoint p2)
        {
            int pt1 = HasPoint(p1);
            if (pt1 >= 0)
            {
                if (HasPoint(p2) < 0)
                    m_Points.Insert(pt1, p2);
                m_Points.Remove(p1);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Rejects p3 when it lies within one unit of either endpoint. Otherwise it inserts p3
        /// right after the edge start; for the wrap-around edge this appends p3 between the last
        /// and first points. The edited flag is set even when the edge is not found.
        /// </summary>
        public bool InsertPoint(CRPoint p1, CRPoint p2, CRPoint p3)
        {
            if (p1.LikeEqual(p3) || p2.LikeEqual(p3))
                return false;
            int pt = HasLine(p1, p2);
            if (pt >= 0)
                m_Points.Insert(pt + 1, p3);
            m_edited = true;
            return pt >= 0;
        }

        // p1 => pointList >= p2
        public bool AddPointsWithLine(CRPoint LP1, CRPoint LP2, List<CRPoint> pointList)
        {
            // Returns false only when the edge is missing; from this point on the result is true
            // even if no point gets placed.
            int startIdx = HasLine(LP1, LP2);
            if (startIdx < 0)
                return false;
            CRPoint startP = m_Points[startIdx];
            CRPoint endP = (startIdx < withPoints.Count - 1) ? m_Points[startIdx + 1] : m_Points[0];

            List<CRPoint> points = new List<CRPoint>();
            points.AddRange(pointList);

            // Grows a chain from both ends of the edge. A remaining point joined by a line to
            // startP goes right after it and becomes the new startP; otherwise, a point joined to
            // endP goes right before it and becomes the new endP. Each placement restarts the
            // scan, the loop stops once a scan places nothing, and points joined to neither end
            // are left out. For edge A→B with P joined to A and Q joined to P, the result is
            // A,P,Q,B.
            while (true)
            {
                bool bSuccess = false;
                for (int i = 0; i < points.Count; i++)
                {
                    int idx = HasPoint(startP);
                    if (idx >= 0 && points[i].GetLine(startP) != null)
                    {
                        withPoints.Insert(idx + 1, points[i]);
                        startP = points[i];
                        bSuccess = true;
                    }
                    else
                    {
                        idx = HasPoint(endP);
                        if (idx >= 0 && points[i].GetLine(endP) != null)
                        {
                            withPoints.Insert(idx, points[i]);
                            endP = points[i];
                            bSuccess = true;
                        }
                    }
                    if (bSuccess)
                    {
                        points.RemoveAt(i);
                        break;
                    }
                }
                if (!bSuccess)
                    break;
            }

            return true;
        }

        /// <summary>
        /// pointList에 있는 CRPoint들이 제거될 외곽선에 있다고 가정한다.
        /// </summary>
        public List<CRRegion> SplitRegion(List<CRPoint> pointList)
        {
            List<CRRegion> retList = new List<CRRegion>();
            int[] indices = new int[pointList.Count];
            int cnt = 0;
            List<CRPoint> inPointList = new List<CRPoint>();
            // Records the ring index of each given point that belongs to this region; points not
            // in the ring are skipped, so cnt can be smaller than pointList.Count.
            for (int i = 0; i < pointList.Count; i++)
            {
                int idx = HasPoint(pointList[i]);
                if (idx >= 0)
                {
                    indices[cnt++] = idx;
                    inPointList.Add(pointList[i]);
                }
            }
            // 매치되지 않은것이 있을 수도 있으니..
            int[] sortIdx = new int[inPointList.Count];
            for (int i = 0; i < inPointList.Count; i++)
            {
                sortIdx[i] = i;
            }
            // index 정렬..
            for (int a = 0; a < cnt; a++)
                for (int b = 0; b < cnt - 1 - a; b++)
                    if (indices[b] > indices[b + 1])
                    {
                        int tmp = indices[b + 1];
                        indices[b + 1] = indices[b];
                        indices[b] = tmp;
                        tmp = sortIdx[b + 1];
                        sortIdx[b + 1] = sortIdx[b];
                        sortIdx[b] = tmp;
                    }

            List<CRPoint> sortedPointList = new List<CRPoint>();
            for (int i = 0; i < sortIdx.Length; i++)
            {
                int idx = sortIdx[i];
                sortedPointList.Add(inPointList[idx]);
            }
            if (cnt > 1)
            {
                CRRegion newRegion = new CRRegion(this.m_IsDecorate);
                foreach (var point in m_Points)
                {
                    newRegion.AddPoint(point);
                }
                // 마지막것부터 역순으로 잘라낸다.
                for (int i = cnt - 1; i > 0; i--)
                {
                    int startIdx = indices[i - 1];
                    int endIdx = indices[i];
                    // A pair that is already adjacent on the ring encloses no points, so nothing
                    // is cut for it.
                    if (HasLine(m_Points[startIdx], m_Points[endIdx]) < 0)
                    {
                        // 선이 다른 점을 통과하는게 아니면 자르기 가능..
                        CRRegion subRegion = new CRRegion(this.m_IsDecorate);
                        // The sub-region takes the ring run from startIdx to endIdx inclusive; for
                        // [A,B,C,D,E,F] with indices 1 and 4 it is [B,C,D,E].
                        for (int j = startIdx; j <= endIdx; j++)
                        {
                            subRegion.AddPoint(m_Points[j]);
                        }
                        retList.Add(subRegion);

                        // newRegion drops the run's interior points, [A,B,E,F] in the example, and
                        // its area is recomputed so its cached box is current for IsInRegion.
                        newRegion.withPoints.RemoveRange(startIdx + 1, endIdx - startIdx - 1);
                        newRegion.CalculateArea();
                        // The interior is cut from this region too only when its first interior
                        // point lies outside the shortened polygon.
                        if (!newRegion.IsInRegion(m_Points[startIdx + 1].point))
                            m_Points.RemoveRange(startIdx + 1, endIdx - startIdx - 1);
                    }
                }
            }

            return retList;
        }

        /// <summary>
        /// Source R2안에 있는 내용을 R1이라는 대상(this)에 붙인다.
        /// </summary>
        public bool MergeRegion(CRRegion R2, CRLine removedLine)
        {
            // Merges by replacing the shared edge with R2's remaining boundary. beginRemove is the
            // ring index at which the edge starts in this region.
            CRPoint p1 = removedLine.p1;
            CRPoint p2 = removedLine.p2;
            int beginRemove = HasLine(p1, p2);
            int startIndex = -1;
            List<CRPoint> points2 = R2.withPoints;
            if (beginRemove >= 0)
            {

                CRPoint point1 = m_Points[beginRemove];

                for (int i = 0; i < points2.Count; i++)
                {
                    if (points2[i] == point1)
                    {
                        if (i >= 0)
                        {
                            int previous = (i > 0 ? i - 1 : points2.Count - 1);
                            // Accepts R2 only when R2's point before point1 is an endpoint of the
                            // removed line, so that R2 runs along the shared edge into point1.
                            if (points2[previous] == p1 || points2[previous] == p2)
                                startIndex = i;
                        }
                        break;
                    }
                }
            }
            if (beginRemove >= 0 && startIndex >= 0)
            {
                // 중요, 중복된 Point를 찾자. startIndex가 계속 변경된다.
                int beginCopy = beginRemove;
                int endRemove2 = beginRemove + 1;
                // The copy window runs from just after point1 in R2 to just before its return,
                // wrapping through R2; indices past the end are folded back by subtracting Count.
                int beginCopy2 = startIndex + 1;
                int endCopy2 = startIndex + points2.Count - 1;

                bool bCheckChildPoint = true;
                // R2 points at the start of the window that are already in this ring move the
                // insertion start (beginCopy) so they are not duplicated. After the first point
                // that is not shared, later shared points move the removal end (endRemove2) and
                // cut the copy end back instead.
                for (int i = beginCopy2; i < endCopy2; i++)
                {
                    int nextIdx = i >= points2.Count ? i - points2.Count : i;
                    int idx = this.HasPoint(points2[nextIdx]);
                    if (idx >= 0)
                    {
                        if (bCheckChildPoint)
                        {
                            if (idx < beginCopy)
                            {
                                beginCopy = idx;
                                beginCopy2 = i + 1;
                            }
                            else if (idx > endRemove2)
                            {
                                beginCopy = idx;
                                beginCopy2 = i + 1;
                            }
                        }
                        else
                        {
                            if (idx > endRemove2)
                            {
                                endRemove2 = idx;
                                endCopy2 = i;
                            }
                            else if (idx < beginCopy)
                            {
                                endRemove2 = idx;
                                endCopy2 = i;
                            }
                        }
                    }
                    else
                        bCheckChildPoint = false;
                }

                // Deletes the points strictly between beginCopy and endRemove2; when the range
                // wraps, it trims the tail after beginCopy and then the head before endRemove2.
                if (endRemove2 > beginCopy)
                {
                    if (endRemove2 > beginCopy + 1)
                        m_Points.RemoveRange(beginCopy + 1, endRemove2 - beginCopy - 1);
                }
                else if (endRemove2 < beginCopy)
                {
                    if (this.withPoints.Count > beginCopy + 1)
                        m_Points.RemoveRange(beginCopy + 1, this.withPoints.Count - beginCopy - 1);
                    if (endRemove2 > 0)
                        m_Points.RemoveRange(0, endRemove2);
                }

                // Example: this [A,B,C,D], removed line B-C, R2 [C,B,E,F]: startIndex 1, window
                // E,F, nothing deleted, and E,F are inserted at 2, giving [A,B,E,F,C,D]. Area and
                // box are not refreshed here.
                beginRemove = Mathf.Min(beginCopy + 1, m_Points.Count);
                for (int i = beginCopy2; i < endCopy2; i++)
                {
                    int nextIdx = i >= points2.Count ? i - points2.Count : i;
                    m_Points.Insert(beginRemove++, points2[nextIdx]);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shoelace formula over the closed ring, with the absolute value making the winding order
        /// irrelevant. For (0,0),(1000,0),(1000,1000),(0,1000) the terms are 0, 1e6, 1e6 and 0, so
        /// the area is 1e6. With too few points, area and box stay zero and a warning is logged.
        /// </summary>
        public float CalculateArea()
        {
            m_area = 0;
            m_boxMin = Vector2.zero;
            m_boxMax = Vector2.zero;
            m_edited = false;
            if (m_Points.Count >= CRUtility.MinPointNumOfRegion)
            {
                int k = 0;
                for (int i = 0; i < m_Points.Count; i++)
                {
                    k = (i + 1 >= m_Points.Count) ? 0 : i + 1;
                    m_area += (m_Points[i].x * m_Points[k].y - m_Points[k].x * m_Points[i].y);
                }
                m_area = Mathf.Abs(0.5f * m_area);
                m_boxMin = m_Points[0].point;
                m_boxMax = m_boxMin;
                for (int i = 1; i < m_Points.Count; i++)
                {
                    Vector2 v1 = m_Points[i].point;
                    // The else-if is enough here, because min and max start at the same point, so
                    // no coordinate can be both below the minimum and above the maximum.
                    if (v1.x < m_boxMin.x) m_boxMin.x = v1.x;
                    else if (v1.x > m_boxMax.x) m_boxMax.x = v1.x;
                    if (v1.y < m_boxMin.y) m_boxMin.y = v1.y;
                    else if (v1.y > m_boxMax.y) m_boxMax.y = v1.y;
                }
                // 선이 없는 member라면 잘못된 region이다.
                for (int i = 0; i < withPoints.Count; i++)
                {
                    CRPoint curPoint = withPoints[i];
                    CRPoint nextPoint = (i < withPoints.Count - 1) ? withPoints[i + 1] : withPoints[0];
                    if (curPoint.GetLine(nextPoint) == null)
                    {
                        Debug.LogWarning("Error: invalid region " + this.ToString());
                        break;
                    }
                }
            }
            else
                Debug.LogWarning("Error: invalid region " + this.ToString());
            return m_area;
        }

        // pointAtLine: 선 상에 있을 때 IN으로 보냄.
        public bool IsInRegion(Vector2 point, bool pointAtLine = false)
        {
            // Quick rejection by the cached box, with a margin of 1 unit.
            if (!FenvoVan.CRUtility.IsInRectangle(point, boxMin, boxMax, 1f))
                return false;
            // Casts a ray towards +x and counts edge crossings; an odd count means inside. For the
            // 0..1000 square and (500,500), only the right edge counts, so the point is inside.
            int count = 0;
            Vector2 xE = point;
            bool bAtLine = false;
            for (int i = 0; i < withPoints.Count; i++)
            {
                Vector2 s1 = withPoints[i].point;
                Vector2 e1 = (i < withPoints.Count - 1) ? withPoints[i + 1].point : withPoints[0].point;
                // A horizontal edge at the point's height cannot be crossed by the ray, so it is
                // only checked for the point lying on it (within one unit in x).
                if (FenvoVan.CRUtility.PointLikeEqual(s1.y, e1.y) && FenvoVan.CRUtility.PointLikeEqual(point.y, s1.y))
                {
                    if (point.x + 1 > Mathf.Min(s1.x, e1.x) && point.x - 1 < Mathf.Max(s1.x, e1.x))
                    {
                        bAtLine = true;
                        break;
                    }
                }
                else
                {
                    // The rounded y range is half-open, [min, max), so a vertex shared by two
                    // edges adds one crossing, not two.
                    if (Mathf.RoundToInt(point.y) >= Mathf.RoundToInt(Mathf.Min(s1.y, e1.y)) && Mathf.RoundToInt(point.y) < Mathf.RoundToInt(Mathf.Max(s1.y, e1.y)))
                    {
                        // An edge that lies wholly right of the point is crossed for sure, and one
                        // wholly left of it never is.
                        if (point.x + 1 < Mathf.Min(s1.x, e1.x))
                        {
                            count++;
                            continue;
                        }
                        else if (point.x - 1 > Mathf.Max(s1.x, e1.x))
                        {
                            continue;
                        }
                        float cross = FenvoVan.CRUtility.Cross2D(s1, e1, s1, point);
                        // A cross product below 1000 in magnitude counts as the point lying on the
                        // edge; otherwise a ray as long as the edge's x span is intersected with
                        // it.
                        if (Mathf.Abs(cross) < 1000f)
                        {
                            bAtLine = true;
                        }
                        else
                        {
                            xE.x = point.x + Mathf.Abs(s1.x - e1.x);
                            if (FenvoVan.CRUtility.IsSegmentIntersect(s1, e1, point, xE, false, 1000f) > 0)
                                count++;
                        }
                    }
                }
                if (bAtLine)
                    break;
            }
            if (bAtLine)
                return pointAtLine;
            else
                return count % 2 == 1;
        }

        /// <summary>
        /// True when every vertex of r1 tests strictly inside this region; a vertex on the boundary
        /// counts as outside, since IsInRegion is called without pointAtLine. Only vertices are
        /// tested, not edges.
        /// </summary>
        public bool IsInsideRegion(CRRegion r1)
        {
            if (!FenvoVan.CRUtility.IsRectangleOverlap(this.boxMin, this.boxMax, r1.boxMin, r1.boxMax))
                return false;
            bool bRet = true;
            foreach (var p1 in r1.withPoints)
            {
                if (!this.IsInRegion(p1.point))
                {
                    bRet = false;
                    break;
                }
            }
            return bRet;
        }

        /// <summary>
        /// Ignores null and regions already listed, so each nested region appears at most once.
        /// </summary>
        public void AddInsideRegion(CRRegion r1)
        {
            if (r1 != null && !m_insideRegions.Contains(r1))
            {
                m_insideRegions.Add(r1);
                HBLog.Debug("IR add: " + r1.ToString() + " to " + this.ToString());
            }
        }
        public void RemoveInsideRegion(CRRegion r1)
        {
            if (r1 != null && m_insideRegions.Contains(r1))
            {
                m_insideRegions.Remove(r1);
                HBLog.Debug("IR remove: " + r1.ToString() + " from " + this.ToString());
            }
        }

        public override string ToString()
        {
            string ret = string.Empty;
            foreach (var p1 in withPoints)
            {
                ret += p1.ToString() + ", ";
            }
            return "[" + ret + "] c:" + hallClass + " h:" + hallHeight;
        }

        /// <summary>
        /// Builds the Rect at min x and max y, with the width and height measured from the points'
        /// extremes.
        /// </summary>
        public Rect GetMaxBox()
        {
            Vector2 bMin, bMax;
            bMin = Vector2.zero;
            bMax = Vector2.zero;
            foreach (var p1 in withPoints)
            {
                if (p1.x < bMin.x) bMin.x = p1.x;
                else if (p1.x > bMax.x) bMax.x = p1.x;
                if (p1.y < bMin.y) bMin.y = p1.y;
                else if (p1.y > bMax.y) bMax.y = p1.y;
            }
            Rect rc = new Rect(bMin.x, bMax.y, bMax.x - bMin.x, bMax.y - bMin.y);
            return rc;
        }

        /// <summary>
        /// Picks the top-left vertex: the highest y, with ties within tolerance going to the
        /// smaller x. For [(0,1000),(1000,1000),(1000,0),(0,0)], pR becomes (1000,0) and pD (0,0),
        /// giving a Rect at (0,1000) of size 1000 by 1000.
        /// </summary>
        public Rect GetFirstRect()
        {
            CRPoint pLT = withPoints[0];
            for (int i = 1; i < withPoints.Count; i++)
            {
                CRPoint p1 = withPoints[i];
                if (p1.y > pLT.y)
                    pLT = p1;
                else if (FenvoVan.CRUtility.PointLikeEqual(p1.y, pLT.y) && p1.x < pLT.x)
                    pLT = p1;
            }

            int pLTidx = HasPoint(pLT);
            int nextIdx = (pLTidx < withPoints.Count - 1) ? pLTidx + 1 : 0;
            CRPoint pR = withPoints[nextIdx];
            // Walks forward past points on the same top row; pR is the first point that leaves
            // that row.
            while (FenvoVan.CRUtility.PointLikeEqual(pR.y, pLT.y))
            {
                nextIdx = (nextIdx < withPoints.Count - 1) ? nextIdx + 1 : 0;
                pR = withPoints[nextIdx];
            }

            nextIdx = (pLTidx > 0) ? pLTidx - 1 : withPoints.Count - 1;
            CRPoint pD = withPoints[nextIdx];
            // Walks backward while x matches pLT, then pD is set to the point just after where the
            // walk stopped, the last one in that vertical run.
            while (FenvoVan.CRUtility.PointLikeEqual(pD.x, pLT.x))
            {
                nextIdx = (nextIdx > 0) ? nextIdx - 1 : withPoints.Count - 1;
                pD = withPoints[nextIdx];
            }

            pD = (nextIdx < withPoints.Count - 1) ? withPoints[nextIdx + 1] : withPoints[0];
            Rect rc = new Rect(pLT.point, new Vector2(pR.x - pLT.x, pLT.y - Mathf.Max(pR.y, pD.y)));
            return rc;
        }

        /// <summary>
        /// bTop false selects the first slot and true the second; either is created on first use.
        /// </summary>
        public CRDecorate GetDecorate(bool bTop = false)
        {
            if (bTop == false)
            {
                if (m_decorate == null) m_decorate = new CRDecorate();
                return m_decorate;
            }
            if (m_decorate2 == null) m_decorate2 = new CRDecorate();
            return m_decorate2;
        }

        public void SetDecorate(CRDecorate decorate, bool bTop)
        {
            if (bTop == false)
                m_decorate = decorate;
            else
                m_decorate2 = decorate;
        }
    }

    /// <summary>
    /// Plain field holder for undo data; endpoints are kept as int fields instead of CRPoint
    /// references.
    /// </summary>
    public class CRUndoLine
    {
        public int m_p1;
        public int m_p2;

        public int m_WallType;
        public string m_DecoStyle;
        public string m_DecoStyle2;

        public CRDecorate m_decorate;
        public CRDecorate m_decorate2;

        public bool m_isMoveable = true;
    }

    public class CRUndoRegion
    {
        public int[] m_points;

        public int m_HallClass;
        public float m_HallHeight;
        public string m_DecoStyleTop;
        public string m_FloorStyle;
        public CRDecorate m_decorate;
        public CRDecorate m_decorate2;

        public int m_regionType;
        public float m_raisedHeight;
        public CRMaterial m_material;
    }
    public class CRUndoSlice
    {
        public UnityEngine.Vector2[] m_points;
        public CRUndoLine[] m_lines;
        public CRUndoRegion[] m_regions;

        public CRThing[] m_things;

        public int m_tableMode;
        public int m_tableExIdx;
        public CRThing[] m_tables;
        public CRThing[] m_maxTables;
        public CRThing[][] m_tableExList;

        /// <summary>
        /// A slice counts as valid only when it holds at least one line.
        /// </summary>
        public bool isValid { get { return m_lines.Length > 0; } }
    }

    /// <summary>
    /// Base sizes are given in thousands, e.g. the table at 3200 × 750 × 3200. Welcome, Sign and
    /// Food share the welcome size; MainTable and GuestTable share the table size; Stage has its
    /// own size; any other type gets a 1000 cube. TStageSize is reachable only through its
    /// property, since GetThingRuleSize never returns it.
    /// </summary>
    public class CRThingRule
    {
        private static Vector3 m_StageSize = new Vector3(7.2f, 4.6f, 3.6f) * 1000;
        private static Vector3 m_TStageSize = new Vector3(10.0f, 0.6f, 2.0f) * 1000;
        private static Vector3 m_WelcomeSize = new Vector3(6.0f, 3.2f, 2.0f) * 1000;
        private static Vector3 m_TableSize = new Vector3(3.2f, 0.75f, 3.2f) * 1000;
        private static Vector3 m_DefaultSize = Vector3.one * 1000;

        public static Vector3 StageSize { get { return m_StageSize; } }
        public static Vector3 TStageSize { get { return m_TStageSize; } }
        public static Vector3 WelcomeSize { get { return m_WelcomeSize; } }
        public static Vector3 TableSize { get { return m_TableSize; } }
        public static Vector3 DefaultSize { get { return m_DefaultSize; } }

        public static Vector3 GetThingRuleSize(CRThingType type)
        {
            if (type == CRThingType.Welcome || type == CRThingType.Sign || type == CRThingType.Food)
            {
                return m_WelcomeSize;
            }
            else if (type == CRThingType.MainTable || type == CRThingType.GuestTable)
            {
                return m_TableSize;
            }
            else if (type == CRThingType.Stage)
            {
                return m_StageSize;
            }
            return m_DefaultSize;
        }
    }
}
