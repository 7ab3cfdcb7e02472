/*
 * Keeps a planar graph of points and lines, plus the list of closed regions (cycles) that the
 * graph encloses, in step with each other while the user draws, deletes, splits and drags lines;
 * the three lists themselves come from CloseRegionData. The public edit methods change the graph
 * through private Add, Delete and Modify helpers, then call FindAllCloseRegions to trace the
 * regions again. That search relies on two scratch values on each line: tempNum counts how many
 * more regions the line may still border, starting at 2, and tempSet labels connected groups of
 * lines. Changes are reported to subscribers as point, line and region events, and a line event
 * with a null line and CREventType.Finish closes most operations. Moving a line is stateful:
 * StartMoveLine must come first, MovingLine may then be called many times and collects passed and
 * merged points, and EndMoveLine repairs the regions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FenvoVan
{
	/// <summary>
	/// 封闭区域管理
	/// </summary>
	public class CloseRegionBase : CloseRegionData
	{
	    /// <summary>
	    /// 事件委托
	    /// </summary>
	    public delegate void CRPointEventHandler(CRPoint point, CREventType type);
	    /// <summary>
	    /// Line handlers also receive a null line with CREventType.Finish each time an edit
	    /// operation in this class completes.
	    /// </summary>
	    public delegate void CRLineEventHandler(CRLine line, CREventType type);
	    /// <summary>
	    /// Region handlers are called after DoRegionEvent has brought the region's area up to date
	    /// for Add, Modify and Moving events.
	    /// </summary>
	    public delegate void CRRegionEventHandler(CRRegion region, CREventType type);

        //与最后一个点连接
        private CRPoint m_tmpLastPoint;
        //移动线
        private bool m_IsMovingLine;
        /// <summary>
        /// The line being dragged between StartMoveLine and EndMoveLine; it only has meaning while
        /// m_IsMovingLine is true.
        /// </summary>
        private CRLine m_MovingLine;
        /// <summary>
        /// Endpoint objects of the dragged line as they were at StartMoveLine. EndMoveLine uses
        /// them to find the regions that still list the original edge, even after MovingLine has
        /// replaced the line's endpoints.
        /// </summary>
        private CRPoint[] m_MovingOldPoints = new CRPoint[2];
	    /// <summary>
	    /// Endpoint coordinates at StartMoveLine. The axis-aligned MovingLine(float) compares
	    /// against entry 0 to tell on which side of the start position the line now is.
	    /// </summary>
	    private Vector2[] m_MovingLineStart = new Vector2[2];
        /// <summary>
        /// Points that the p1 end of the dragged line has reached or passed during MovingLine
        /// calls. EndMoveLine uses them to pick the regions to repair, and if any exist it traces
        /// regions again instead of only reporting them.
        /// </summary>
        private List<CRPoint> m_MovingP1PassPoints = new List<CRPoint>();
        /// <summary>
        /// Same as the list above, for the p2 end of the dragged line.
        /// </summary>
        private List<CRPoint> m_MovingP2PassPoints = new List<CRPoint>();
        /// <summary>
        /// Original endpoints that MovingLine took out of the point list while replacing or merging
        /// them; EndMoveLine removes them from every region outline that still lists them.
        /// </summary>
        private List<CRPoint> m_MovingMergePoints = new List<CRPoint>();

        /// <summary>
        /// Set by SetEdited and cleared by ClearBase; readable through isEdited.
        /// </summary>
        protected bool m_IsEdited;
        /// <summary>
        /// Plan bounds of all regions, filled by CalculateHallBound, in the same units as point
        /// coordinates.
        /// </summary>
        private Vector2 m_layoutCenter = Vector2.zero;
        private Vector2 m_layoutSize = Vector2.zero;
        /// <summary>
        /// 3D bounds: x and z come from the x and y of the region boxes, height comes from
        /// hallHeight, and both values are scaled by 0.001 after the 2D values are taken.
        /// </summary>
        private Vector3 m_layoutCenter3D = Vector3.zero;
        private Vector3 m_layoutSize3D = Vector3.zero;

        /// <summary>
        /// isDecorate goes to CloseRegionData. It changes how RemoveLine and RemoveRegion behave,
        /// and it is passed to the temporary points and regions that FindCloseRegion builds.
        /// </summary>
        public CloseRegionBase(bool isDecorate)
            : base(isDecorate)
        {
        }

        public Vector2 layoutCenter { get { return m_layoutCenter; } }
        public Vector2 layoutSize { get { return m_layoutSize; } }
        public Vector3 layoutCenter3D { get { return m_layoutCenter3D; } }
        public Vector3 layoutSize3D { get { return m_layoutSize3D; } }
        public bool isEdited { get { return m_IsEdited; } }
        /// <summary>
        /// Marks the layout as changed and, by default, asks CRUndoManager to save an action. The
        /// public edit methods call this once at their end when their setEdit argument is true.
        /// </summary>
        public void SetEdited( bool bUsingUndo = true)
        {
            m_IsEdited = true;
            if( bUsingUndo)
            {
                CRUndoManager.Instance.SaveAction(false);
            }
        }

        #region 点事件
        private event CRPointEventHandler m_PointEvent;
        /// <summary>
        /// Adds a subscriber for point Add, Delete and Modify notifications; name is only written
        /// to the log. As with any multicast delegate, adding the same handler twice makes it run
        /// twice.
        /// </summary>
        public void RegisterPointEvent(CRPointEventHandler handler, string name)
        {
            m_PointEvent += handler;
            Debug.Log("[+] Point Event: " + name);
        }
        /// <summary>
        /// Removes one subscription of the handler. Removing a handler that was never added leaves
        /// the event as it was.
        /// </summary>
        public void UnregisterPointEvent(CRPointEventHandler handler, string name)
        {
            m_PointEvent -= handler;
            Debug.Log("[-] Point Event: " + name);
        }

        /// <summary>
        /// Calls every point subscriber in the order they were added, but only when at least one is
        /// registered.
        /// </summary>
        protected void DoPointEvent(CRPoint point, CREventType type, bool showDebug = true)
        {
            if (m_PointEvent != null)
            {
                m_PointEvent(point, type);
            }
        }
        #endregion

        #region 线事件
        private event CRLineEventHandler m_LineEvent;
        /// <summary>
        /// Adds a subscriber for line Add, Delete, Modify, Moving and Finish notifications; name is
        /// only written to the log.
        /// </summary>
        public void RegisterLineEvent(CRLineEventHandler handler, string name)
        {
            m_LineEvent += handler;
            Debug.Log("[+] Line Event: " + name);
        }
        /// <summary>
        /// Removes one subscription of the line handler; a handler that was never added is simply
        /// ignored.
        /// </summary>
        public void UnregisterLineEvent(CRLineEventHandler handler, string name)
        {
            m_LineEvent -= handler;
            Debug.Log("[-] Line Event: " + name);
        }

        /// <summary>
        /// Calls the line subscribers when any exist. Finish events carry a null line, so handlers
        /// must allow for null.
        /// </summary>
        protected void DoLineEvent(CRLine line, CREventType type, bool showDebug = true)
        {
            if (m_LineEvent != null)
            {
                m_LineEvent(line, type);
            }
        }
        #endregion

        #region 区域事件
        private event CRRegionEventHandler m_RegionEvent;
        /// <summary>
        /// Adds a subscriber for region notifications; name is only written to the log.
        /// </summary>
        public void RegisterRegionEvent(CRRegionEventHandler handler, string name)
        {
            m_RegionEvent += handler;
            Debug.Log("[+] Region Event: " + name);
        }
        /// <summary>
        /// Removes one subscription of the region handler.
        /// </summary>
        public void UnregisterRegionEvent(CRRegionEventHandler handler, string name)
        {
            m_RegionEvent -= handler;
            Debug.Log("[-] Region Event: " + name);
        }

        /// <summary>
        /// Keeps region.area current before notifying. On Add the area is computed only when it is
        /// still about zero, so an area set earlier is kept. Modify and Moving always compute it
        /// again. Delete and other event types skip the step, and so does a null region, but
        /// subscribers are still called with the null.
        /// </summary>
        protected void DoRegionEvent(CRRegion region, CREventType type, bool showDebug = true)
        {

            // Every region event is logged unless the caller passes showDebug false.
            if (showDebug)
            {
                Debug.Log("region event: " + type + " - " + (region != null ? region.ToString() : "null"));
            }

            if (region != null)
            {
                if (type == CREventType.Add || type == CREventType.Modify || type == CREventType.Moving)
                {
                    if (type == CREventType.Add)
                    {
                        if (CRUtility.LikeEqual(region.area, 0f))
                        {
                            region.CalculateArea();
                        }
                    }
                    else
                    {
                        region.CalculateArea();
                    }
                }
            }

            if (m_RegionEvent != null)
            {
                m_RegionEvent(region, type);
            }
        }
        #endregion

        #region 其他
        /// <summary>
        /// Resets the edit flag, the graph data (through ClearData) and the cached layout bounds.
        /// Event subscriptions and any drag or line-drawing state kept in this class are left as
        /// they are.
        /// </summary>
        public void ClearBase()
        {
            m_IsEdited = false;
            ClearData();
            m_layoutCenter = Vector2.zero;
            m_layoutSize = Vector2.zero;
            m_layoutCenter3D = Vector3.zero;
            m_layoutSize3D = Vector3.zero;
        }

        /// <summary>
        /// Computes the box that contains the bounding boxes of all regions. A region box's y maps
        /// to world z, and the height is the tallest hallHeight. Example: boxes (0,0)-(4000,3000)
        /// and (2000,-1000)-(6000,2000), with heights 2800 and 3000, give a 2D centre of
        /// (3000,1000) and size of (6000,4000), and a 3D centre of (3,0,1) and size of (6,3,4).
        /// With no regions, every result is zero.
        /// </summary>
        protected void CalculateHallBound()
        {
            Vector3 min = Vector3.zero;
            Vector3 max = Vector3.zero;

            // The first region seeds min and max, so coordinates far from the origin are not
            // pulled toward the zero start values. min.y is never assigned and stays 0, so the
            // height runs from the floor up.
            bool bFirst = true;
            foreach (CRRegion pRegion in regionList)
            {
                if (bFirst)
                {
                    bFirst = false;
                    min.x = pRegion.boxMin.x;
                    min.z = pRegion.boxMin.y;
                    max.x = pRegion.boxMax.x;
                    max.z = pRegion.boxMax.y;
                    max.y = pRegion.hallHeight;
                }
                else
                {
                    if (pRegion.boxMin.x < min.x)
                    {
                        min.x = pRegion.boxMin.x;
                    }
                    if (pRegion.boxMax.x > max.x)
                    {
                        max.x = pRegion.boxMax.x;
                    }
                    if (pRegion.boxMin.y < min.z)
                    {
                        min.z = pRegion.boxMin.y;
                    }
                    if (pRegion.boxMax.y > max.z)
                    {
                        max.z = pRegion.boxMax.y;
                    }
                    if (pRegion.hallHeight > max.y)
                    {
                        max.y = pRegion.hallHeight;
                    }
                }
            }

            // The centre's y is set to 0 so the 3D centre sits on the floor, while the size's y
            // keeps the full height.
            m_layoutCenter3D = (min + max) * 0.5f;
            m_layoutCenter3D.y = 0;
            m_layoutSize3D = max - min;

            // The 2D values are taken before the 0.001 scaling, so layoutCenter and layoutSize
            // stay in point units.
            m_layoutCenter = new Vector2(m_layoutCenter3D.x, m_layoutCenter3D.z);
            m_layoutSize = new Vector2(m_layoutSize3D.x, m_layoutSize3D.z);

            m_layoutCenter3D *= 0.001f;
            m_layoutSize3D *= 0.001f;

            Debug.Log("CRHall Bound, center: " + m_layoutCenter3D + " size: " + m_layoutSize3D);
        }

        /// <summary>
        /// Returns the first region, in list order, that IsInRegion (with false) reports as
        /// containing the point, or null. Where regions overlap or nest, the earlier one in the
        /// list wins.
        /// </summary>
        public CRRegion GetRegionIncludePoint(Vector2 point)
        {
            CRRegion retRegion = null;
            foreach (CRRegion pRegion in regionList)
            {
                if (pRegion.IsInRegion(point, false))
                {
                    retRegion = pRegion;
                    break;
                }
            }
            return retRegion;
        }

        /// <summary>
        /// A coarse hit test: it returns the first line in list order for which
        /// CRUtility.IsInRectangle accepts the point against the line's two endpoints. It does not
        /// measure distance to the line, so it does not return the nearest line.
        /// </summary>
        public CRLine GetLineIncludePoint(Vector2 point)
        {
            CRLine retLine = null;
            foreach (CRLine pLine in lineList)
            {
                if (CRUtility.IsInRectangle(point, pLine.p1.point, pLine.p2.point))
                {
                    retLine = pLine;
                    break;
                }
            }
            return retLine;
        }

        /// <summary>
        /// With isHall true, returns the first region whose hallClass is 1; otherwise the first
        /// region with any other hallClass. Returns null when none matches.
        /// </summary>
        public CRRegion GetRegionWithType(bool isHall)
        {
            CRRegion retRegion = null;
            foreach (CRRegion pRegion in regionList)
            {
                if (isHall && pRegion.hallClass == 1 || (!isHall && pRegion.hallClass != 1))
                {
                    retRegion = pRegion;
                    break;
                }
            }
            return retRegion;
        }

        /// <summary>
        /// Draws each line with Unity's immediate-mode GL calls in the z=0 plane, with coordinates
        /// scaled by 0.001. It sets no material or matrix, so it has to be called where GL drawing
        /// is valid and already set up.
        /// </summary>
        public void DebugGLDrawLines()
        {
            foreach (CRLine line in m_LineList)
            {
                GL.Begin(GL.LINES);
                GL.Vertex3(line.p1.x * 0.001f, line.p1.y * 0.001f, 0);
                GL.Vertex3(line.p2.x * 0.001f, line.p2.y * 0.001f, 0);
                GL.End();
            }
        }
        #endregion


        #region 线相关
        /// <summary>
        /// Snaps both ends with GetPointAdsorption. If IsValidLine accepts the snapped segment, it
        /// reuses or creates points at those positions and hands them to the point overload, which
        /// splits crossings and updates the regions. Returns the last line piece added, or null
        /// when the segment is rejected.
        /// </summary>
        public CRLine StartLine(float startX, float startY, float endX, float endY)
        {
            CRLine pLine = null;

            Vector2 startPoint = GetPointAdsorption(new Vector2(startX, startY));
            Vector2 endPoint = GetPointAdsorption(new Vector2(endX, endY));

            if( IsValidLine(startPoint, endPoint))
            {
                CRPoint p1 = AddPoint(startPoint.x, startPoint.y, false);
                CRPoint p2 = AddPoint(endPoint.x, endPoint.y, false);

                pLine = StartLine(p1, p2, true);
            }
            else
            {
                // On rejection, a point within GetPointFromXY's 600 window of the raw, unsnapped
                // start position is deleted, if DeletePoint allows it.
                CRPoint p = GetPointFromXY(startX, startY);
                if( p != null)
                {
                    DeletePoint(p);
                }
            }

            return pLine;
        }

        /// <summary>
        /// 根据两个点创建一条线
        /// </summary>
        public CRLine StartLine(CRPoint p1, CRPoint p2, bool setEdit = true)
        {
            // p2 becomes the anchor for ContinueLine, so a polyline can be drawn by chaining calls
            // until EndLine clears the anchor.
            m_tmpLastPoint = p2;

            List<CRPoint> interPoints = null;
            List<CRLine> interLines = null;
            // Adds the line, cut at every place it meets an existing line. interPoints and
            // interLines are parallel lists that pair each split point with the old line it lies
            // on. interPoints then also ends with whichever of p1 and p2 survived, and those
            // endpoints have no matching interLines entry.
            CRLine retLine = DealWithLineIntersection(p1, p2, out interPoints, out interLines);

            // The surviving endpoints are counted too, so this branch runs whenever either
            // endpoint is still present, not only when the new line crosses another one.
            if ( interPoints.Count > 0)
            {
                // First each split point is put into every region that had the crossed edge, so
                // region outlines follow the split lines. The inner loop is bounded by
                // interLines.Count because interPoints carries the extra endpoint entries.
                foreach (CRRegion pRegion in m_RegionList)
                {
                    for (int i = 0; i < interLines.Count; i++)
                    {
                        if (pRegion.HasLine(interLines[i].p1, interLines[i].p2) >= 0)
                        {
                            pRegion.InsertPoint(interLines[i].p1, interLines[i].p2, interPoints[i]);
                        }
                    }
                }

                // Collects the regions touched by at least two of the new points, on their outline
                // or inside them; the new line cuts such a region, so it must be traced again.
                // Each one is inserted before the last existing entry whose box area is larger, or
                // else at the end. Example: with areas [10,30], an area of 20 goes to index 1.
                List<CRRegion> regions = new List<CRRegion>();
                List<float> areas = new List<float>();
                foreach (CRRegion pRegion in m_RegionList)
                {
                    int sameCount = 0;
                    for (int j = 0; j < interPoints.Count; j++)
                    {
                        if (pRegion.HasPoint(interPoints[j]) >= 0 ||
                            pRegion.IsInRegion(interPoints[j].point))
                        {
                            if (++sameCount > 1)
                                break;
                        }
                    }

                    if (sameCount > 1)
                    {
                        // Bounding-box area, used only for this ordering. Example: a box from
                        // (0,0) to (3000,2000) gives 6,000,000.
                        Vector2 vt = pRegion.boxMax - pRegion.boxMin;
                        float area = Mathf.Abs(vt.x * vt.y);
                        int idx = regions.Count;
                        for (int m = 0; m < areas.Count; m++)
                        {
                            if (area < areas[m])
                            {
                                idx = m;
                            }
                        }
                        regions.Insert(idx, pRegion);
                        areas.Insert(idx, area);
                    }
                    else if (pRegion.edited)
                    {
                        ModifyRegion(pRegion);
                    }
                }

                // Each cut region is traced again in place through FindAllCloseRegions(r1). A full
                // pass then picks up cycles that no region covers yet.
                foreach (CRRegion pRegion in regions)
                {
                    FindChangeCloseRegions(pRegion);
                }
                FindNewCloseRegions();
            }

            // A Finish event with a null line tells listeners that the whole operation is
            // complete.
            DoLineEvent(null, CREventType.Finish);

            if (setEdit)
            {
                SetEdited();
            }

            return retLine;
        }

        /// <summary>
        /// 继续连线
        /// </summary>
        public CRLine ContinueLine(float endX, float endY)
        {
            CRLine retLine = null;

            // Without an anchor, set by StartLine and kept by chained calls, there is nothing to
            // extend, so null is returned.
            if (m_tmpLastPoint == null)
            {
                return null;
            }

            // Only the new end is snapped and the anchor keeps its position. On success, StartLine
            // moves the anchor to the new end.
            Vector2 endPoint = GetPointAdsorption(new Vector2(endX, endY));

            if( IsValidLine(m_tmpLastPoint.point, endPoint))
            {
                CRPoint p2 = AddPoint(endPoint.x, endPoint.y, false);
                retLine = StartLine(m_tmpLastPoint, p2);
            }
            else
            {
                // On rejection, a point within 600 of the anchor's position (normally the anchor
                // itself) is deleted if DeletePoint allows it, for example when it has no lines or
                // exactly two.
                CRPoint p = GetPointFromXY(m_tmpLastPoint.x, m_tmpLastPoint.y);
                if (p != null)
                {
                    DeletePoint(p);
                }
            }

            return retLine;
        }

        /// <summary>
        /// 继续连线
        /// </summary>
        public CRLine ContinueLine(CRPoint p2)
        {
            if (m_tmpLastPoint == null)
            {
                return null;
            }

            // Chains to an existing point. There is no snapping and no IsValidLine check, so
            // callers must validate the segment themselves.
            return StartLine(m_tmpLastPoint, p2);
        }

        /// <summary>
        /// 结束连线
        /// </summary>
        public void EndLine()
        {
            // Ends the chain; ContinueLine returns null until StartLine sets a new anchor.
            m_tmpLastPoint = null;
        }

        /// <summary>
        /// 移除一条线
        /// </summary>
        public bool RemoveLine(CRLine line, bool setEdit = true)
        {
            // In decorate mode only lines flagged isMoveable may be removed; otherwise any line
            // may be.
            if( isDecorate && !line.isMoveable)
            {
                return false;
            }

            // DeleteLine also removes endpoints that are left with no lines. It returns false when
            // the line is not in the list, and then nothing else happens.
            bool ret = DeleteLine(line);

            if (ret)
            {
                // In decorate mode the endpoints are deleted as well when CanDelete allows it. On
                // a point with two lines, DeletePoint joins those two lines into one, so the point
                // disappears from the lines.
                List<CRPoint> deletedPoints = new List<CRPoint>();
                if (isDecorate)
                {
                    if (line.p1.CanDelete() && DeletePoint(line.p1))
                    {
                        deletedPoints.Add(line.p1);
                    }
                    if (line.p2.CanDelete() && DeletePoint(line.p2))
                    {
                        deletedPoints.Add(line.p2);
                    }
                }

                // Regions that used the removed edge in their outline are collected. Every other
                // region only drops the deleted points from its outline and gets a Modify event.
                List<CRRegion> removedRegions = new List<CRRegion>();
                foreach (CRRegion pRegion in m_RegionList)
                {
                    if (pRegion.HasLine(line.p1, line.p2) >= 0)
                    {
                        removedRegions.Add(pRegion);
                    }
                    else
                    {
                        foreach (CRPoint p in deletedPoints)
                        {
                            if (pRegion.HasPoint(p) >= 0)
                            {
                                pRegion.RemovePoint(p);
                                DoRegionEvent(pRegion, CREventType.Modify);
                                break;
                            }
                        }
                    }
                }

                // With one bordering region, the edge was on the outside, so that region no longer
                // closes and is deleted. With two, they merge: the smaller is deleted and the
                // larger is traced again so that it takes in the freed area.
                if (removedRegions.Count > 0)
                {
                    if (removedRegions.Count == 1)
                    {
                        DeleteRegion(removedRegions[0]);
                    }
                    else if (removedRegions.Count == 2)
                    {
                        CRRegion node1 = removedRegions[0];
                        CRRegion node2 = removedRegions[1];
                        // node1 ends up as the region with the larger area and node2 as the
                        // smaller; when the areas are equal, list order decides.
                        if (removedRegions[0].area < removedRegions[1].area)
                        {
                            node1 = removedRegions[1];
                            node2 = removedRegions[0];
                        }

                        DeleteRegion(node2);

                        // The smaller region's remaining edges are flagged isNewLine, so
                        // FindAllCloseRegions keeps them available and can trace the merged
                        // outline through them.
                        for (int i = 0; i < node2.withPoints.Count; i++)
                        {
                            CRPoint tPoint = node2.withPoints[i];
                            CRLine tLine = (i < node2.withPoints.Count - 1) ? tPoint.GetLine(node2.withPoints[i + 1]) : tPoint.GetLine(node2.withPoints[0]);
                            if (tLine != null && tLine != line)
                            {
                                tLine.isNewLine = true;
                            }
                        }
                        FindChangeCloseRegions(node1);
                        FindNewCloseRegions();
                    }
                }

                DoLineEvent(null, CREventType.Finish);

                if (setEdit)
                {
                    SetEdited();
                }
            }

            return ret;
        }

        /// <summary>
        /// 将一条线切割成2条
        /// </summary>
        public void SplitLine(CRLine line, bool setEdit = true)
        {
            // The new point goes at the midpoint; for example, (0,0)-(4000,0) gives (2000,0).
            // AddPoint returns an existing point instead when one lies within 600 of that position
            // on both axes.
            CRPoint newPoint = AddPoint((line.p1.x + line.p2.x) * 0.5f, (line.p1.y + line.p2.y) * 0.5f, false);

            // The original endpoints are saved here because, after ModifyLine, line.p2 is the
            // midpoint, and HasLine must still find the old p1-p2 edge in the regions.
            CRPoint p1 = line.p1;
            CRPoint p2 = line.p2;

            // The second half copies the isMoveable flag, and the original line is then shortened
            // to run from p1 to the midpoint.
            CRLine newLine = AddLine(newPoint, line.p2);
            newLine.isMoveable = line.isMoveable;
            ModifyLine(line, line.p2, newPoint);

            foreach (CRRegion pRegion in m_RegionList)
            {
                if (pRegion.HasLine(p1, p2) >= 0)
                {
                    // Only regions that actually took the new point get a Modify event.
                    if (pRegion.InsertPoint(p1, p2, newPoint))
                    {
                        ModifyRegion(pRegion);
                    }
                }
            }

            DoLineEvent(null, CREventType.Finish);
            
            if (setEdit)
            {
                SetEdited();
            }
        }
        #endregion


        #region 点相关
        /// <summary>
        /// 移除一个点
        /// </summary>
        public bool RemovePoint(CRPoint p, bool setEdit = true)
        {
            // DeletePoint succeeds only when CanDelete allows it. A point with two lines is
            // replaced by a single line joining its neighbours, and a point with no lines is
            // simply removed.
            bool ret = DeletePoint(p);

            if (ret)
            {
                // The scan stops after the second region that contains the point. ret ends as the
                // RemovePoint result of the last such region, and stays true when no region holds
                // the point.
                int n = 0;
                foreach (CRRegion r in m_RegionList)
                {
                    if (r.HasPoint(p) >= 0)
                    {
                        ret = r.RemovePoint(p);
                        ModifyRegion(r);
                        if (++n > 1)
                        {
                            break;
                        }
                    }
                }

                DoLineEvent(null, CREventType.Finish);

                if (setEdit)
                {
                    SetEdited();
                }
            }

            return ret;
        }
        #endregion


        #region 区域相关
        /// <summary>
        /// 移除一个区域
        /// </summary>
        public bool RemoveRegion(CRRegion r1, bool setEdit = true)
        {
            bool ret = true;
            // Decorate mode: the region is merged into its neighbours by deleting its movable
            // edges. The last remaining region cannot be removed.
            if (isDecorate)
            {
                if(m_RegionList.Count<=1)
                {
                    return false;
                }

                List<CRLine> removedLines = new List<CRLine>();
                List<CRRegion> tmpRegions = new List<CRRegion>();

                // Walks the outline edge by edge, with the last point wrapping to the first. It
                // collects the movable edges for deletion and, for each edge, the first other
                // region that shares it; each neighbour is recorded only once.
                for (int i = 0; i < r1.withPoints.Count; i++)
                {
                    CRPoint tP = r1.withPoints[i];
                    CRPoint tNP = (i < r1.withPoints.Count - 1) ? r1.withPoints[i + 1] : r1.withPoints[0];
                    CRLine tLine = tP.GetLine(tNP);
                    if (tLine != null && tLine.isMoveable)
                    {
                        removedLines.Add(tLine);
                    }

                    foreach (CRRegion pRegion in m_RegionList)
                    {
                        if (r1 != pRegion)
                        {
                            if(!tmpRegions.Contains(pRegion))
                            {
                                if (pRegion.HasLine(tP, tNP) >= 0)
                                {
                                    tmpRegions.Add(pRegion);
                                    break;
                                }
                            }
                        }
                    }
                }

                // Runs backwards so that RemoveAt(i) does not shift entries not yet visited. An
                // edge is kept when both endpoints have more than two lines and one has exactly
                // three, and the neighbouring region continues straight across that edge's end
                // (about 180 degrees, within 1 degree). Such an edge stays, and that neighbour is
                // left out of the merge.
                for (int i = removedLines.Count - 1; i >= 0; i--)
                {
                    CRLine tLine = removedLines[i];
                    bool continueRemove = false;

                    if (tLine.p1.withLines.Count == 3 || tLine.p2.withLines.Count == 3)
                    {
                        continueRemove = true;
                        if (tLine.p1.withLines.Count <= 2 || tLine.p2.withLines.Count <= 2)
                        {
                            continueRemove = false;
                        }
                    }

                    if (continueRemove)
                    {
                        CRRegion foundRegion = null;
                        int lineIdx = 0;
                        foreach (CRRegion pRegion in tmpRegions)
                        {
                            lineIdx = pRegion.HasLine(tLine.p1, tLine.p2);
                            if (lineIdx >= 0)
                            {
                                foundRegion = pRegion;
                                break;
                            }
                        }

                        if (foundRegion != null)
                        {
                            // p1 and p2 follow the found region's outline order. Pass 0 looks at
                            // the point before p1 and pass 1 at the point after p2, wrapping
                            // around. Example: in a 4-point outline with lineIdx 3, the neighbours
                            // are at index 2 and at 5 - 4 = 1.
                            CRPoint p1 = foundRegion.withPoints[lineIdx];
                            CRPoint p2 = (lineIdx < foundRegion.withPoints.Count - 1) ? foundRegion.withPoints[lineIdx + 1] : foundRegion.withPoints[0];

                            for (int idx = 0; idx < 2; idx++)
                            {
                                int nextIdx = (idx == 0) ? lineIdx - 1 : lineIdx + 2;
                                if (nextIdx < 0)
                                {
                                    nextIdx += foundRegion.withPoints.Count;
                                }
                                else if (nextIdx >= foundRegion.withPoints.Count)
                                {
                                    nextIdx -= foundRegion.withPoints.Count;
                                }

                                CRPoint oP = foundRegion.withPoints[nextIdx];

                                float ang = 0;
                                if (idx == 0)
                                {
                                    ang = CRUtility.LineAngle(p1.point, oP.point, p2.point);
                                }
                                else
                                {
                                    ang = CRUtility.LineAngle(p2.point, p1.point, oP.point);
                                }

                                if (CRUtility.AngleLikeEqual(ang, 180f, 1f))
                                {
                                    tmpRegions.Remove(foundRegion);
                                    removedLines.RemoveAt(i);
                                    break;
                                }
                            }
                        }
                    }
                }

                // The neighbour with the largest positive area survives and takes in r1; the other
                // neighbours are deleted. If none is left, or none has a positive area, newR1
                // stays r1.
                CRRegion newR1 = r1;
                if (tmpRegions.Count > 0)
                {
                    float maxArea = 0;
                    foreach (CRRegion pRegion in tmpRegions)
                    {
                        if (pRegion.area > maxArea)
                        {
                            maxArea = pRegion.area;
                            newR1 = pRegion;
                        }
                    }

                    foreach (CRRegion pRegion in tmpRegions)
                    {
                        if (pRegion != newR1)
                        {
                            DeleteRegion(pRegion);
                        }
                    }
                }

                // The order is: remove the collected edges, then r1, then lines left dangling
                // (RemoveLinesWithIsolatedPoint), then points that CanDelete allows. The last step
                // also strips those points from region outlines and only marks those regions as
                // edited, without events.
                foreach (CRLine pLine in removedLines)
                {
                    DeleteLine(pLine);
                }

                DeleteRegion(r1);

                RemoveLinesWithIsolatedPoint();

                List<CRRegion> modifyRegions = RemovePointsWithDeletable(false);

                // The surviving neighbour is traced again so that its outline spreads over the
                // area r1 freed. Regions that lost points get their Modify events afterwards.
                if (newR1 != r1)
                {
                    FindChangeCloseRegions(newR1);
                }
                foreach (CRRegion pRegion in modifyRegions)
                {
                    if (pRegion.edited)
                    {
                        DoRegionEvent(pRegion, CREventType.Modify);
                    }
                }
            }
            else
            {
                // Non-decorate mode: edges shared with another region stay, and only edges used by
                // r1 alone are deleted, along with the region. When every edge is shared, the
                // region and its lines are left in place.
                List<CRLine> removedLines = new List<CRLine>();

                for (int i = 0; i < r1.withPoints.Count; i++)
                {
                    CRPoint tP = r1.withPoints[i];
                    CRPoint tNP = (i < r1.withPoints.Count - 1) ? r1.withPoints[i + 1] : r1.withPoints[0];
                    bool hasLine = false;
                    foreach (CRRegion pRegion in m_RegionList)
                    {
                        if (r1 != pRegion)
                        {
                            if (pRegion.HasLine(tP, tNP) >= 0)
                            {
                                hasLine = true;
                                break;
                            }
                        }
                    }

                    if (!hasLine)
                    {
                        CRLine tLine = tP.GetLine(tNP);
                        if (tLine != null)
                        {
                            removedLines.Add(tLine);
                        }
                    }
                }

                if (removedLines.Count > 0)
                {
                    ret = true;
                    DeleteRegion(r1);

                    foreach (CRLine pLine in removedLines)
                    {
                        DeleteLine(pLine);
                    }
                }
            }

            // The Finish event and SetEdited follow whenever ret is true.
            if (ret)
            {
                DoLineEvent(null, CREventType.Finish);

                if (setEdit)
                {
                    SetEdited();
                }
            }

            return ret;
        }
        #endregion

        #region 添加、删除点和线
        /// <summary>
        /// 添加一点
        /// </summary>
        public CRPoint AddPoint(float x, float y, bool useAdsorption, string name = "")
        {
            // Returns an existing point when one lies within 600 on both axes of the position
            // (snapped or not), so two identical calls yield the same point. Only a newly created
            // point raises an Add event.
            Vector2 newPos = new Vector2(x, y);
            if (useAdsorption)
            {
                newPos = GetPointAdsorption(new Vector2(x, y));
            }

            CRPoint retPoint = GetPointFromXY(newPos.x, newPos.y);
            if (retPoint == null)
            {
                retPoint = AddPointData(newPos.x, newPos.y, name);
                DoPointEvent(retPoint, CREventType.Add);
            }

            return retPoint;
        }

        /// <summary>
        /// Always creates a point through AddPointData, without the proximity lookup used by
        /// AddPoint, so the new point may sit very close to, or on top of, another one. MovingLine
        /// uses it to place points at exact computed positions.
        /// </summary>
        protected CRPoint AddPointNoAdsorption(float x, float y, string name = "", bool doEvent = true)
        {
            CRPoint retPoint = AddPointData(x, y, name);
            if (retPoint != null && doEvent)
            {
                DoPointEvent(retPoint, CREventType.Add);
            }

            return retPoint;
        }

        /// <summary>
        /// 删除一个点
        /// </summary>
        private bool DeletePoint(CRPoint p)
        {
            // Points that CanDelete refuses are kept, and false is returned. A point with no lines
            // is removed from the list. A point with exactly two lines is bridged: the first line
            // is stretched to the far end of the second, and the second is deleted, so A-P and P-B
            // become A-B.
            if (p.CanDelete())
            {
                if (p.withLines.Count == 0)
                {
                    if (m_PointList.Remove(p))
                    {
                        DoPointEvent(p, CREventType.Delete);
                    }
                }
                else if (p.withLines.Count == 2)
                {
                    CRLine l1 = p.withLines[0];
                    CRLine l2 = p.withLines[1];
                    CRPoint np = (l2.p1 == p) ? l2.p2 : l2.p1;
                    ModifyLine(l1, p, np);
                    DeleteLine(l2);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 修改一个点的坐标
        /// </summary>
        private bool ModifyPoint(CRPoint point, float x, float y, bool showDebug = true)
        {
            // SetPoint reports whether the position was accepted, and only then is a Modify event
            // raised.
            if (point.SetPoint(x, y))
            {
                DoPointEvent(point, CREventType.Modify, showDebug);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取点(x,y)附近的点
        /// </summary>
        public CRPoint GetPointFromXY(float x, float y, CRPoint ignorePoint = null)
        {
            // Returns the first point in list order, not the nearest, that lies within 600 on both
            // axes, which is an open 1200 by 1200 square centred on (x, y). ignorePoint lets a
            // caller search around a point without finding that same point.
            CRPoint retPoint = null;
            foreach (CRPoint pPoint in m_PointList)
            {
                if (ignorePoint == pPoint)
                {
                    continue;
                }
                if (Mathf.Abs(pPoint.x - x) < 600 && Mathf.Abs(pPoint.y - y) < 600)
                {
                    retPoint = pPoint;
                    break;
                }
            }
            return retPoint;
        }

        /// <summary>
        /// Checks by reference, not by coordinates.
        /// </summary>
        public bool HasThePoint(CRPoint p1)
        {
            foreach (CRPoint pPoint in m_PointList)
            {
                if (p1 == pPoint)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Convenience form that drops the snap kind and the secondary coordinates.
        /// </summary>
        public Vector2 GetPointAdsorption(Vector2 pos)
        {
            Vector2 retPos = pos;
            Vector2 ads;
            GetPointAdsorption(pos, out retPos, out ads);
            return retPos;
        }

        // 0 : none
        // 1 : adsorb p
        // 2 : adsorb x,y
        // 3 : adsorb y
        // 4 : adsorb x
        // 5 : adsorb line
        public int GetPointAdsorption(Vector2 pos, out Vector2 targetPos, out Vector2 AdsorbedXY)
        {
            // Snaps to existing points one axis at a time. A point within 600 in x offers its x,
            // and a point within 600 in y offers its y; the point's other coordinate is kept in
            // adsY or adsX. A point close on both axes is an exact snap (kind 1) and ends the
            // search. Example: pos (1000,5000) with points (1200,9000) and (7000,5300) gives
            // (1200,5300), kind 2.
            int retAdsIdx = 0;
            bool exactAdsPoint = false;
            bool hasFoundPX = false;
            bool hasFoundPY = false;
            float adsDistX = 0;
            float adsDistY = 0;
            float x = pos.x;
            float y = pos.y;
            float adsX = 0, adsY = 0;

            // Find the one that nearest the point
            foreach (CRPoint p in m_PointList)
            {
                if (exactAdsPoint)
                {
                    break;
                }

                float distX = Mathf.Abs(p.x - pos.x);
                float distY = Mathf.Abs(p.y - pos.y);

                bool bUseP1 = false;
                bool bUseP2 = false;

                // Among points within 600 in x, the one with the smallest y distance supplies x;
                // adsDistX stores that y distance, and a y distance under 600 makes the snap
                // exact.
                if (distX < 600)
                {
                    if (!hasFoundPX)
                    {
                        hasFoundPX = true;
                        bUseP1 = true;
                    }
                    else if (distY < adsDistX)
                    {
                        bUseP1 = true;
                    }

                    if (bUseP1)
                    {
                        adsDistX = distY;
                        x = p.x;
                        adsY = p.y;

                        if (adsDistX < 600)
                        {
                            exactAdsPoint = true;
                        }
                    }
                }

                // The same for y: among points within 600 in y, the one with the smallest x
                // distance supplies y.
                if (distY < 600)
                {
                    if (!hasFoundPY)
                    {
                        hasFoundPY = true;
                        bUseP2 = true;
                    }
                    else if (distX < adsDistY)
                    {
                        bUseP2 = true;
                    }

                    if (bUseP2)
                    {
                        adsDistY = distX;
                        y = p.y;
                        adsX = p.x;

                        if (adsDistY < 600)
                        {
                            exactAdsPoint = true;
                        }
                    }
                }
            }

            targetPos.x = x;
            targetPos.y = y;
            AdsorbedXY.x = adsX;
            AdsorbedXY.y = adsY;

            // Kind 2 means x and y came from two different points, 3 that only x came from a
            // point, and 4 that only y did.
            if (exactAdsPoint)
            {
                retAdsIdx = 1;
            }
            else if (hasFoundPX && hasFoundPY)
            {
                retAdsIdx = 2;
            }
            else if (hasFoundPX)
            {
                retAdsIdx = 3;
            }
            else if (hasFoundPY)
            {
                retAdsIdx = 4;
            }

            // 如果不是精确吸附，那么判断是否可以吸附在线上
            if (!exactAdsPoint)
            {
                foreach (CRLine l in m_LineList)
                {
                    if (!CRUtility.IsInRectangle(pos, l.p1.point, l.p2.point))
                    {
                        continue;
                    }

                    Vector2 tmp;

                    float dist = CRUtility.DistPoint2Line(pos, l.p1.point, l.p2.point, out tmp);
                    if (dist < 600)
                    {
                        if (hasFoundPX || hasFoundPY)
                        {
                            Vector2 p = targetPos;
                            if (hasFoundPX)
                            {
                                p.y = adsY;
                            }
                            else
                            {
                                p.x = adsX;
                            }

                            Vector2 interPoint;
                            if (CRUtility.LineIntersection2(l.p1.point, l.p2.point, targetPos, p, out interPoint))
                            {
                                if (hasFoundPX)
                                {
                                    targetPos.y = interPoint.y;
                                    retAdsIdx = 3;
                                }
                                else
                                {
                                    targetPos.x = interPoint.x;
                                    retAdsIdx = 4;
                                }
                            }
                        }
                        else
                        {
                            targetPos = tmp;
                            retAdsIdx = 5;
                        }
                    }
                }
            }

            return retAdsIdx;
        }

        /// <summary>
        /// Finds the first line within 600 of pos, pre-filtered with CRUtility.IsInRectangle using
        /// the AdsorptionDistance margin, and puts the closest point on that line in targetPos. It
        /// then fits an item of the given length, and returns null with targetPos at the line's
        /// midpoint when the line is no longer than that length.
        /// </summary>
        public CRLine GetPointAdsorbedLine(Vector2 pos, float length, out Vector2 targetPos)
        {
            CRLine adsLine = null;
            targetPos = pos;

            foreach (CRLine l in m_LineList)
            {
                if (!CRUtility.IsInRectangle(pos, l.p1.point, l.p2.point, CRUtility.AdsorptionDistance))
                {
                    continue;
                }

                Vector2 tmp;

                float dist = CRUtility.DistPoint2Line(pos, l.p1.point, l.p2.point, out tmp);
                if (dist < 600)
                {
                    targetPos = tmp;
                    adsLine = l;
                    break;
                }
            }

            if (adsLine != null)
            {
                Vector2 p3 = adsLine.p1.point;
                Vector2 p4 = adsLine.p2.point;
                float sqrD1 = CRUtility.SqrDistPoint2Point(p3, p4);
                float sqrD2 = length * length;
                if (sqrD1 <= sqrD2)
                {
                    adsLine = null;
                    targetPos = (p3 + p4) * 0.5f;
                }
                else
                {
                    // On a long enough line, targetPos is kept at least length/2 from each end.
                    // Example: line (0,0)-(10000,0), length 2000, closest point (300,0); 300 is
                    // less than 1000, so targetPos becomes (1000,0).
                    float tmpF = sqrD2 * 0.25f;
                    if (CRUtility.SqrDistPoint2Point(p3, targetPos) < tmpF)
                    {
                        float D = Vector2.Distance(p3, p4);
                        targetPos = p3 + (p4 - p3) * 0.5f * length / D;
                    }
                    else if (CRUtility.SqrDistPoint2Point(p4, targetPos) < tmpF)
                    {
                        float D = Vector2.Distance(p3, p4);
                        targetPos = p4 + (p3 - p4) * 0.5f * length / D;
                    }
                }
            }

            return adsLine;
        }

        /// <summary>
        /// 根据名称name获取点
        /// </summary>
        public CRPoint GetPointFromName(string name)
        {
            // The first point whose name matches exactly wins; null when none matches.
            CRPoint retPoint = null;
            foreach (CRPoint pPoint in m_PointList)
            {
                if (pPoint.name == name)
                {
                    retPoint = pPoint;
                    break;
                }
            }
            return retPoint;
        }

        /// <summary>
        /// 添加一条线
        /// </summary>
        protected CRLine AddLine(CRPoint p1, CRPoint p2, string name = "", bool doEvent = true)
        {
            // The Add event is raised only for a non-null line, and only when doEvent is true.
            CRLine retLine = AddLineData(p1, p2, name);
            if (retLine != null && doEvent)
            {
                DoLineEvent(retLine, CREventType.Add);
            }

            return retLine;
        }

        /// <summary>
        /// 删除一条线
        /// </summary>
        private bool DeleteLine(CRLine line)
        {
            // Unlinks the line from both endpoints before the Delete event. It then removes any
            // endpoint left with no lines and raises that point's Delete event. Returns false and
            // changes nothing when the line is not in the list.
            if (m_LineList.Remove(line))
            {
                line.p1.RemoveLine(line);
                line.p2.RemoveLine(line);

                DoLineEvent(line, CREventType.Delete);

                if (line.p1.withLines.Count == 0)
                {
                    m_PointList.Remove(line.p1);
                    DoPointEvent(line.p1, CREventType.Delete);
                }

                if (line.p2.withLines.Count == 0)
                {
                    m_PointList.Remove(line.p2);
                    DoPointEvent(line.p2, CREventType.Delete);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// 修改线的点
        /// </summary>
        private bool ModifyLine(CRLine line, CRPoint oldPoint, CRPoint newPoint)
        {
            // Replaces one endpoint; if oldPoint is at both ends, only p1 changes. The line is
            // flagged isNewLine, so the next region search treats it as needing a region again.
            if (line.p1 == oldPoint || line.p2 == oldPoint)
            {
                if (line.p1 == oldPoint)
                {
                    line.ChangeP1(newPoint);
                }
                else
                {
                    line.ChangeP2(newPoint);
                }

                line.isNewLine = true;
                DoLineEvent(line, CREventType.Modify);
                return true;
            }
            return false;
        }
        #endregion


        #region 添加、删除、修改区域
        /// <summary>
        /// 添加区域
        /// </summary>
        protected bool AddRegion(CRRegion region, bool doEvent = true)
        {
            // The Add event, and with it the area calculation in DoRegionEvent, follows only when
            // AddRegionData accepts the region.
            if (AddRegionData(region))
            {
                if (doEvent)
                {
                    DoRegionEvent(region, CREventType.Add);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// 删除区域
        /// </summary>
        protected bool DeleteRegion(CRRegion region, bool doEvent = true)
        {
            // The Delete event is raised only when RemoveRegionData actually removed the region.
            if (RemoveRegionData(region))
            {
                if (doEvent)
                {
                    DoRegionEvent(region, CREventType.Delete);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// 修改区域
        /// </summary>
        protected bool ModifyRegion(CRRegion region, bool doEvent = true)
        {
            // The Modify event, and with it the area recalculation, follows only when
            // ModifyRegionData reports success.
            if (ModifyRegionData(region))
            {
                if (doEvent)
                {
                    DoRegionEvent(region, CREventType.Modify);
                }
                return true;
            }

            return false;
        }
        #endregion


        /// <summary>
        /// 已有相同区域
        /// </summary>
        private CRRegion HasSameRegion(CRRegion region)
        {
            return HasSameRegion(m_RegionList, region);
        }

        /// <summary>
        /// Two regions count as the same when they have the same number of points and one outline
        /// is a rotation of the other in the same direction; a reversed outline does not match.
        /// Example: [A,B,C,D] matches [C,D,A,B] (start index 2 wraps around to 0) but not
        /// [A,D,C,B].
        /// </summary>
        private CRRegion HasSameRegion(List<CRRegion> regionArray, CRRegion region)
        {
            CRRegion retRegion = null;

            //检查同一个area是否已存在
            foreach (CRRegion pRegion in regionArray)
            {
                if (pRegion.withPoints.Count != region.withPoints.Count)
                {
                    continue;
                }

                // HasPoint's result is used as the index where the first point of region sits in
                // pRegion's outline, and the comparison then walks forward from there with
                // wrap-around.
                int startIdx = pRegion.HasPoint(region.withPoints[0]);
                if (startIdx >= 0)
                {
                    retRegion = pRegion;

                    startIdx++;

                    for (int st = 1; st < pRegion.withPoints.Count; st++)
                    {
                        if (startIdx > pRegion.withPoints.Count - 1)
                        {
                            startIdx = 0;
                        }

                        if (pRegion.withPoints[startIdx] != region.withPoints[st])
                        {
                            retRegion = null;
                            break;
                        }

                        startIdx++;
                    }
                }

                if (retRegion != null)
                {
                    break;
                }
            }

            return retRegion;
        }

        /// <summary>
        /// 查找所有区域
        /// </summary>
        /// <param name="r1">被修改或删除的区域</param>
        /// <param name="bResetAll">删除掉以前找到的区域，用于载入继续编辑的</param>
        public void FindAllCloseRegions(CRRegion r1 = null, bool bResetAll = false)
        {
            // A drag still in progress is finished first. EndMoveLine clears m_IsMovingLine before
            // it calls back into this method, so the two do not loop.
            if (m_IsMovingLine)
            {
                EndMoveLine();
            }

            // A reset drops all regions without Delete events and flags every line as new, so the
            // full pass rebuilds the regions from scratch.
            if (bResetAll)
            {
                m_RegionList.Clear();

                foreach (CRLine l in m_LineList)
                {
                    l.isNewLine = true;
                }
            }

            Debug.Log("--- FindAllCloseRegions: " + m_RegionList.Count + "  pc: " + m_PointList.Count + "  lc: " + m_LineList.Count + "  r1: " + ((r1 != null) ? r1.ToString() : string.Empty));

            System.DateTime st = System.DateTime.Now;

            bool isSet = false;

            #region set line tempNum
            // tempNum is how many more regions a line may still border: 2 for a free edge, minus
            // one for each region already using it. A tempSet of 0 means the line is not yet in
            // any connected group.
            foreach (CRLine l in m_LineList)
            {
                l.tempNum = 2;
                l.tempSet = 0;
            }

            // Full pass: each region using an edge takes one away, so an edge shared by two
            // regions reaches 0 and drops out of the search. Example: the outer edge of a single
            // room ends at 1, and a wall between two rooms at 0.
            if (r1 == null)
            {
                foreach (CRRegion r in m_RegionList)
                {
                    for (int i = 0; i < r.withPoints.Count; i++)
                    {
                        CRPoint p = r.withPoints[i];
                        CRLine l = (i < r.withPoints.Count - 1) ? p.GetLine(r.withPoints[i + 1]) : p.GetLine(r.withPoints[0]);
                        if (l != null)
                        {
                            l.tempNum--;
                        }
                    }
                }
            }
            else
            {
                // Re-tracing r1: the other regions use up capacity (never below 0), but new lines
                // keep at least 1. r1's own edges are then given at least 1 so that r1 can be
                // traced again.
                foreach (CRRegion r in m_RegionList)
                {
                    if (r != r1)
                    {
                        for (int i = 0; i < r.withPoints.Count; i++)
                        {
                            CRPoint p = r.withPoints[i];
                            CRLine l = (i < r.withPoints.Count - 1) ? p.GetLine(r.withPoints[i + 1]) : p.GetLine(r.withPoints[0]);
                            if (l != null)
                            {
                                if (l.tempNum > 0)
                                {
                                    l.tempNum--;
                                }

                                if (l.isNewLine && l.tempNum < 1)
                                {
                                    l.tempNum = 1;
                                }
                            }
                        }
                    }
                }

                for (int i = 0; i < r1.withPoints.Count; i++)
                {
                    CRPoint p = r1.withPoints[i];
                    CRLine l = (i < r1.withPoints.Count - 1) ? p.GetLine(r1.withPoints[i + 1]) : p.GetLine(r1.withPoints[0]);
                    if (l != null)
                    {
                        if (l.tempNum < 1)
                        {
                            l.tempNum = 1;
                        }
                    }
                }
            }

            // A line hanging off a point that has only one usable line cannot lie on a cycle, so
            // such lines are repeatedly set to 0.
            SetLinesWithIsolatedPoint();
            #endregion

            int lineSet = 0;

            #region set line tempSet for find closeregion
            // With r1, only the group reached from the first usable line at r1's points is
            // labelled (group 1). A warning is logged when no point of r1 has a usable line, and
            // then no group is searched.
            if (r1 != null)
            {
                for (int i = 0; i < r1.withPoints.Count; i++)
                {
                    foreach (CRLine l in r1.withPoints[i].withLines)
                    {
                        if (l.tempNum > 0)
                        {
                            lineSet++;
                            RecursiveLineSet(l, lineSet);
                            break;
                        }
                    }
                    if (lineSet > 0)
                    {
                        break;
                    }
                }
                if (lineSet == 0)
                {
                    Debug.LogWarning("Warnning: invalid region " + r1.ToString());
                }
            }
            else
            {
                // Full pass: each connected group that contains at least one new line gets its own
                // number. isNewLine is cleared here, so a line counts as new for one search only.
                foreach (CRLine l in m_LineList)
                {
                    if (l.isNewLine)
                    {
                        l.isNewLine = false;
                        if (l.tempSet == 0 && l.tempNum > 0)
                        {
                            lineSet++;
                            RecursiveLineSet(l, lineSet);
                        }
                    }
                }
            }
            #endregion

            // For each group, the outer boundary is traced first from the group's lowest-left
            // point, and one unit of capacity is taken from each of its edges, because the outside
            // of a group is not a region.
            for (int setIdx = 1; setIdx <= lineSet; setIdx++)
            {
                bool newRegionDel = false;
                CRPoint p0 = FindMinPoint(setIdx);
                if (p0 != null)
                {
                    CRRegion minR = FindCloseRegion(p0, false);
                    for (int i = 0; i < minR.withPoints.Count; i++)
                    {
                        CRPoint p = minR.withPoints[i];
                        CRPoint np = (i < minR.withPoints.Count - 1) ? minR.withPoints[i + 1] : minR.withPoints[0];
                        CRLine line = p.GetLine(np);
                        if (line != null)
                        {
                            if (line.tempNum > 0)
                            {
                                line.tempNum--;

                                // New lines keep capacity 1 so they can still form a region. If
                                // any outer edge reaches 0, dangling lines are set to 0 again.
                                if (line.isNewLine && line.tempNum < 1)
                                {
                                    line.tempNum = 1;
                                }

                                if (line.tempNum == 0)
                                {
                                    newRegionDel = true;
                                }
                            }
                        }
                    }
                }

                if (newRegionDel)
                {
                    SetLinesWithIsolatedPoint();
                }

                // Then the smallest cycle is traced over and over from the current lowest-left
                // point of the group. FindCloseRegion with true takes capacity from the traced
                // edges, so each pass moves on until no usable line is left.
                List<CRRegion> newRegions = new List<CRRegion>();
                while (p0 != null)
                {
                    p0 = FindMinPoint(setIdx);
                    if (p0 != null)
                    {
                        bool bBreak = false;
                        CRRegion tmpR = FindCloseRegion(p0, true);
                        // A cycle with fewer than MinPointNumOfRegion points, including an empty
                        // failed trace, ends this group. A cycle equal to an existing region is
                        // skipped, unless it equals r1, which ends the group; duplicates among
                        // this pass's own results are skipped as well.
                        if (tmpR.withPoints.Count >= CRUtility.MinPointNumOfRegion)
                        {
                            CRRegion sameR = HasSameRegion(tmpR);
                            if (sameR == null)
                            {
                                if (HasSameRegion(newRegions, tmpR) == null)
                                {
                                    newRegions.Add(tmpR);
                                    isSet = true;
                                }
                            }
                            else if (sameR == r1)
                            {
                                bBreak = true;
                            }
                        }
                        else
                        {
                            bBreak = true;
                        }

                        if (bBreak)
                        {
                            break;
                        }
                    }
                }

                // With r1, the first new cycle is copied into r1, so r1 stays the same object, and
                // is reported as Modify; the remaining cycles are added as new regions.
                if (newRegions.Count > 0)
                {
                    for (int i = 0; i < newRegions.Count; i++)
                    {
                        CRRegion tR = newRegions[i];
                        if (r1 != null && i == 0)
                        {
                            r1.ClonePoints(tR);
                            ModifyRegion(r1);
                        }
                        else
                        {
                            AddRegion(tR);
                        }
                    }
                }
                else if (r1 != null && r1.edited)
                {
                    ModifyRegion(r1);
                }
            }

            if (isSet || r1 != null)
            {
                System.DateTime ed = System.DateTime.Now;
                // The elapsed time is logged in seconds (milliseconds divided by 1000).
                int ms = (int)((ed - st).TotalMilliseconds);
                Debug.Log("*** close region num: " + m_RegionList.Count + "  pc: " + m_PointList.Count + "  lc: " + m_LineList.Count + "  used time: " + ms / 1000f);
            }
        }

        /// <summary>
        /// Sets every line's tempNum to 2, leaving tempSet untouched, and traces the outer boundary
        /// of group setIdx from its lowest-left point. With the default of 0, only lines whose
        /// tempSet is still 0 are considered. The changed tempNum values are left in place for
        /// later searches to overwrite.
        /// </summary>
        public CRRegion FindOuterBorderRegion( int setIdx = 0)
        {
            foreach (CRLine l in m_LineList)
            {
                l.tempNum = 2;
            }

            CRPoint p0 = FindMinPoint( setIdx);
            CRRegion retRegion = FindCloseRegion(p0, false);
            return retRegion;
        }

        /// <summary>
        /// 删除可删除的点
        /// </summary>
        /// <returns>受影响的区域列表，这些区域会有一个point被删除</returns>
        private List<CRRegion> RemovePointsWithDeletable( bool bRegionEvent)
        {
            // Works in two phases: the points are collected first, because DeletePoint changes
            // m_PointList and it cannot be changed while being enumerated. Each region then drops
            // every deleted point from its outline. With bRegionEvent false, the region is only
            // flagged edited, so the caller can report it later.
            List<CRRegion> retRegions = new List<CRRegion>();
            List<CRPoint> deletedPoints = new List<CRPoint>();
            foreach (CRPoint p in m_PointList)
            {
                if (p.CanDelete())
                {
                    deletedPoints.Add(p);
                }
            }

            foreach (CRPoint delP in deletedPoints)
            {
                DeletePoint(delP);
            }

            foreach (CRRegion r in m_RegionList)
            {
                bool deleted = false;
                foreach (CRPoint delP in deletedPoints)
                {
                    if (r.HasPoint(delP) >= 0)
                    {
                        r.RemovePoint(delP);
                        deleted = true;
                    }
                }

                if (deleted)
                {
                    retRegions.Add(r);

                    if (bRegionEvent)
                    {
                        DoRegionEvent(r, CREventType.Modify);
                    }
                    else
                    {
                        r.edited = true;
                    }
                }
            }

            return retRegions;
        }

        /// <summary>
        /// 根据tempNum，删除孤立的线
        /// </summary>
        private void RemoveLinesWithIsolatedPoint()
        {
            // Gives every line capacity 1, lets SetLinesWithIsolatedPoint set dead-end lines to 0,
            // and deletes those lines, running backwards because DeleteLine removes entries from
            // the list. Lines on a cycle survive, while a branch that leads nowhere is removed
            // completely.
            foreach (CRLine l in m_LineList)
            {
                l.tempNum = 1;
            }

            SetLinesWithIsolatedPoint();

            for (int i = m_LineList.Count - 1; i >= 0; i--)
            {
                if (m_LineList[i].tempNum == 0)
                {
                    DeleteLine(m_LineList[i]);
                }
            }
        }

        /// <summary>
        /// 把有孤立点的线标识为删除
        /// </summary>
        private bool SetLinesWithIsolatedPoint()
        {
            // Peels off dead ends. A point with exactly one line that still has tempNum above 0
            // sets that line to 0, which can expose a further dead end, so the passes repeat until
            // nothing changes, up to 100 passes. Returns true when at least one line was set to 0
            // in the first pass, because only then does a second pass run.
            int pass = 0;
            while (pass++ < 100)
            {
                int clearedCount = 0;
                foreach (CRPoint pPoint in m_PointList)
                {
                    int freeLineCount = 0;
                    foreach (CRLine _line in pPoint.withLines)
                    {
                        if (_line.tempNum > 0)
                        {
                            freeLineCount++;
                        }
                    }

                    if (freeLineCount > 0 && freeLineCount < 2)
                    {
                        foreach (CRLine _line in pPoint.withLines)
                        {
                            if (_line.tempNum > 0)
                            {
                                _line.tempNum = 0;
                                clearedCount++;
                            }
                        }
                    }
                }

                if (clearedCount == 0)
                {
                    break;
                }
            }
            return pass > 1;
        }

        /// <summary>
        /// 用修改或删除的区域r1找环
        /// </summary>
        private void FindChangeCloseRegions(CRRegion r1)
        {
            // Traces r1 again; see FindAllCloseRegions.
            FindAllCloseRegions(r1);
        }

        /// <summary>
        /// 找环
        /// </summary>
        private void FindNewCloseRegions()
        {
            // Full search for cycles that no region covers yet.
            FindAllCloseRegions();
        }

        /// <summary>
        /// 递归标记相连的线集
        /// </summary>
        private bool RecursiveLineSet(CRLine line, int setValue)
        {
            // Flood fill over shared endpoints: every line connected to line gets setValue,
            // whatever its tempNum, so lines set to 0 carry the label too. The recursion depth
            // grows with the size of the group.
            if (line.tempSet == 0)
            {
                line.tempSet = setValue;
                foreach (CRLine l in line.p1.withLines)
                {
                    RecursiveLineSet(l, setValue);
                }
                foreach (CRLine l in line.p2.withLines)
                {
                    RecursiveLineSet(l, setValue);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 寻找离p0最近的环
        /// </summary>
        /// <param name="minRegion">true:找最小的环 false:找最大的环</param>
        private CRRegion FindCloseRegion(CRPoint p0, bool minRegion)
        {
            // For the smallest cycle, the walk uses the counter-clockwise turning sense and aborts
            // on any line with no capacity left. For the outer border, it uses the clockwise sense
            // and FindNextLinePoint skips lines with no capacity.
            bool bClockwise = minRegion ? false : true;
            bool outsideLine = minRegion ? true : false;

            // A helper point just below p0 (y - 1) gives the first step a reference direction.
            CRPoint p1 = new CRPoint(isDecorate, p0.x, p0.y - 1, string.Empty);
            CRPoint p2 = p0;
            CRPoint startP = FindNextLinePoint(p1, p2, true);
            CRRegion retRegion = new CRRegion(isDecorate, minRegion ? "close" : "outside");
            retRegion.AddPoint(p0);

            p2 = p0;
            int rStart = -1;
            int rEnd = -1;

            // Walks until it returns to p0 or gets stuck. When a point repeats, the stretch
            // between its two visits is remembered so that, in smallest-cycle mode, the side loop
            // can be cut out. Example: p0,A,B,C then A again gives rStart 1 and rEnd 4, so A,B,C
            // are removed and the second A follows p0.
            while (startP != p0 && startP != null)
            {
                int idx = retRegion.HasPoint(startP);
                if (idx >= 0)
                {
                    rStart = idx;
                    rEnd = retRegion.withPoints.Count;
                }

                retRegion.AddPoint(startP);
                p1 = p2;
                p2 = startP;
                startP = FindNextLinePoint(p1, p2, bClockwise, !outsideLine);

                // In smallest-cycle mode, a step onto a line with tempNum below 1 aborts the walk.
                if (minRegion && startP != null)
                {
                    CRLine l = p2.GetLine(startP);
                    if (l.tempNum < 1)
                    {
                        startP = null;
                    }
                }
            }

            if (rEnd > rStart && minRegion)
            {
                retRegion.withPoints.RemoveRange(rStart, rEnd - rStart);
            }

            // Only a walk that got back to p0 is a region; in smallest-cycle mode each traced edge
            // then loses one unit of capacity. A failed walk returns a region with no points.
            if ( startP == p0)
            {
                if( outsideLine)
                {
                    for (int i = 0; i < retRegion.withPoints.Count; i++)
                    {
                        CRPoint p = retRegion.withPoints[i];
                        CRPoint np = (i < retRegion.withPoints.Count - 1) ? retRegion.withPoints[i + 1] : retRegion.withPoints[0];
                        CRLine tmpLine = p.GetLine(np);
                        if (tmpLine != null && tmpLine.tempNum > 0)
                        {
                            tmpLine.tempNum--;
                        }
                    }
                }
            }
            else
            {
                retRegion.ClearPoints();
            }

            return retRegion;
        }

        /// <summary>
        /// 寻找最小的点
        /// </summary>
        private CRPoint FindMinPoint(int setValue)
        {
            // Returns the lowest-left point that has a usable line (tempNum above 0) in group
            // setValue: the smallest x, with near-equal x (per PointLikeEqual) decided by the
            // smaller y. Returns null when the group has no usable line left, which ends the
            // tracing loop in FindAllCloseRegions.
            CRPoint retPoint = null;
            for (int i = 0; i < m_PointList.Count; i++)
            {
                CRPoint p = m_PointList[i];
                bool needCheckMin = false;
                foreach (CRLine l in p.withLines)
                {
                    if (l.tempNum > 0 && l.tempSet == setValue)
                    {
                        needCheckMin = true;
                        break;
                    }
                }

                if (needCheckMin)
                {
                    if (retPoint == null)
                    {
                        retPoint = p;
                    }
                    else if (p.x < retPoint.x)
                    {
                        retPoint = p;
                    }
                    else if (CRUtility.PointLikeEqual(p.x, retPoint.x) && p.y < retPoint.y)
                    {
                        retPoint = p;
                    }
                }
            }
            return retPoint;
        }

        /// <summary>
        /// 已知的前2个点的顺序，求下一个点
        /// </summary>
        private CRPoint FindNextLinePoint(CRPoint p1, CRPoint p2, bool bClockwise, bool bCheckLineNum = true)
        {
            // Standing at p2 after arriving from p1, picks the neighbour with the smallest angle
            // above 0.01, as measured by CRUtility.LineAngle in the given turning sense. It skips
            // the way back to p1 and, when bCheckLineNum is set, lines with tempNum below 1.
            // Returns null at a dead end.
            CRPoint retPoint = null;
            List<CRLine> lines = p2.withLines;
            float maxAng = 360;
            foreach (CRLine l in lines)
            {
                if (l.tempNum < 1 && bCheckLineNum)
                {
                    continue;
                }

                CRPoint tmpPoint = l.p1;
                if (tmpPoint == p2)
                {
                    tmpPoint = l.p2;
                }

                if (tmpPoint == p1)
                {
                    continue;
                }

                float ang02 = CRUtility.LineAngle(p2.point, p1.point, tmpPoint.point, bClockwise);

                if (ang02 > 0.01f && ang02 < maxAng)
                {
                    maxAng = ang02;
                    retPoint = tmpPoint;
                }
            }

            return retPoint;
        }

        /// <summary>
        /// Rejects a segment only when it meets an existing line and at least one of the two is
        /// diagonal according to IsSlashLine. When they share an endpoint, it is rejected only if
        /// they lie on top of each other (about 0 or 360 degrees). Otherwise it is rejected when
        /// they are parallel (0, 180 or 360), while a crossing at any other angle is allowed and
        /// gets split.
        /// </summary>
        public bool IsValidLine(Vector2 p1, Vector2 p2)
        {
            bool bRet = true;
            foreach (CRLine l in m_LineList)
            {
                Vector2 p3 = l.p1.point;
                Vector2 p4 = l.p2.point;

                int isect = CRUtility.IsSegmentIntersect(p1, p2, p3, p4);
                if (isect > 0)
                {
                    if (CRUtility.IsSlashLine(p1, p2) || CRUtility.IsSlashLine(p3, p4))
                    {
                        bool _3point = true;
                        float ang = 0;
                        if (CRUtility.PointLikeEqual(p1, p3))
                        {
                            ang = CRUtility.LineAngle(p1, p2, p1, p4);
                        }
                        else if (CRUtility.PointLikeEqual(p1, p4))
                        {
                            ang = CRUtility.LineAngle(p1, p2, p1, p3);
                        }
                        else if (CRUtility.PointLikeEqual(p2, p3))
                        {
                            ang = CRUtility.LineAngle(p2, p1, p2, p4);
                        }
                        else if (CRUtility.PointLikeEqual(p2, p4))
                        {
                            ang = CRUtility.LineAngle(p2, p1, p2, p3);
                        }
                        else
                        {
                            ang = CRUtility.LineAngle(p1, p2, p3, p4);
                            _3point = false;
                        }

                        if (_3point)
                        {
                            if (CRUtility.AngleLikeEqual(ang, 0) || CRUtility.AngleLikeEqual(ang, 360))
                            {
                                bRet = false;
                            }
                        }
                        else
                        {
                            if (CRUtility.AngleLikeEqual(ang, 180) ||
                                CRUtility.AngleLikeEqual(ang, 0) ||
                                CRUtility.AngleLikeEqual(ang, 360))
                            {
                                bRet = false;
                            }
                        }

                        if (!bRet)
                        {
                            break;
                        }
                    }
                }
            }

            return bRet;
        }

        private CRLine DealWithLineIntersection(CRPoint LP1, CRPoint LP2, out List<CRPoint> interPoints, out List<CRLine> interLines)
        {
            Vector2 p1 = LP1.point;
            Vector2 p2 = LP2.point;

            interPoints = new List<CRPoint>();
            interLines = new List<CRLine>();

            CRLine newLine = null;

            bool deleteP1 = false;
            bool deleteP2 = false;

            CRPoint[] retPoints = new CRPoint[4];
            int retIdx;

            // Lines that already join both endpoints are skipped. A SegmentIntersection result of
            // 1 gives one crossing point, reused or created through AddPoint. For result 2, the
            // old line's endpoints that IsInRectangle places within the new segment become split
            // points, and a new endpoint lying within the old line, but not one of its ends, is
            // marked for deletion.
            foreach (CRLine l in m_LineList)
            {
                if (l.HasPoint(LP1) && l.HasPoint(LP2))
                {
                    continue;
                }

                retIdx = 0;

                Vector2 interPoint;
                int isect = CRUtility.SegmentIntersection(p1, p2, l.p1.point, l.p2.point, out interPoint);

                if (isect == 1)
                {
                    CRPoint tmpP = AddPoint(interPoint.x, interPoint.y, false);
                    retPoints[retIdx++] = tmpP;
                }
                else if (isect == 2)
                {
                    if (CRUtility.IsInRectangle(l.p1.point, p1, p2))
                    {
                        retPoints[retIdx++] = l.p1;
                    }

                    if (CRUtility.IsInRectangle(l.p2.point, p1, p2))
                    {
                        retPoints[retIdx++] = l.p2;
                    }

                    if (CRUtility.IsInRectangle(p1, l.p1.point, l.p2.point) && !l.HasPoint(LP1))
                    {
                        deleteP1 = true;
                    }

                    if (CRUtility.IsInRectangle(p2, l.p1.point, l.p2.point) && !l.HasPoint(LP2))
                    {
                        deleteP2 = true;
                    }
                }

                // A point that is both a new endpoint and an end of the old line is not a
                // crossing. Other points are recorded once, paired with the first line they were
                // found on.
                for (int i = 0; i < retIdx; i++)
                {
                    CRPoint tmpP = retPoints[i];
                    if ((tmpP == LP1 || tmpP == LP2) && (tmpP == l.p1 || tmpP == l.p2))
                    {
                        continue;
                    }

                    if (!interPoints.Contains(tmpP))
                    {
                        interPoints.Add(tmpP);
                        interLines.Add(l);
                    }
                }
            }

            // A new endpoint covered by an existing line is deleted, if CanDelete allows it, and
            // the new line then begins or ends at the nearest split point instead.
            if (deleteP1)
            {
                DeletePoint(LP1);
            }
            if (deleteP2)
            {
                DeletePoint(LP2);
            }

            // Each crossed line is cut at a split point that lies inside it: the two halves
            // inherit isMoveable and the old line is deleted. StartLine later uses that deleted
            // line's endpoints to find the old edge in region outlines.
            if (interPoints.Count > 0)
            {
                for (int i = 0; i < interPoints.Count; i++)
                {
                    if (interPoints[i] != interLines[i].p1 && interPoints[i] != interLines[i].p2)
                    {
                        CRPoint tmp = interPoints[i];

                        CRLine l1 = AddLine(interLines[i].p1, tmp);
                        CRLine l2 = AddLine(tmp, interLines[i].p2);
                        l1.isMoveable = interLines[i].isMoveable;
                        l2.isMoveable = interLines[i].isMoveable;
                        DeleteLine(interLines[i]);
                    }
                }

                // Split points are ordered by squared distance from p1, using a bubble sort over
                // an index array. Example: from (0,0), the points (5000,0), (1000,0) and (3000,0)
                // come out as (1000,0), (3000,0), (5000,0).
                Vector2 p0 = new Vector2(p1.x, p1.y);
                float[] sqrDists = new float[interPoints.Count];
                int[] sqrIDs = new int[interPoints.Count];

                for (int id = 0; id < interPoints.Count; id++)
                {
                    sqrIDs[id] = id;
                    sqrDists[id] = CRUtility.SqrDistPoint2Point(p0, new Vector2(interPoints[id].x, interPoints[id].y));
                }

                for (int i = 0; i < sqrDists.Length; i++)
                {
                    for (int j = 0; j < sqrDists.Length - 1 - i; j++)
                    {
                        if (sqrDists[j] > sqrDists[j + 1])
                        {
                            float tF = sqrDists[j + 1];
                            sqrDists[j + 1] = sqrDists[j];
                            sqrDists[j] = tF;

                            int tI = sqrIDs[j + 1];
                            sqrIDs[j + 1] = sqrIDs[j];
                            sqrIDs[j] = tI;
                        }
                    }
                }

                List<CRPoint> sPoints = new List<CRPoint>();
                for (int i = 0; i < sqrIDs.Length; i++)
                {
                    int id = sqrIDs[i];
                    sPoints.Add(interPoints[id]);
                }

                // Points exactly at p1 or p2 are skipped. The new line is built as the pieces p1,
                // s1, s2, and so on to p2, leaving out the first piece when p1 was deleted and the
                // last when p2 was. newLine ends as the last piece added.
                List<CRPoint> realPoints = new List<CRPoint>();
                foreach (CRPoint p in sPoints)
                {
                    if (p.point != p1 && p.point != p2)
                    {
                        realPoints.Add(p);
                    }
                }
                if ( realPoints.Count > 0)
                {
                    CRPoint oldP = LP1;
                    CRPoint lastP = LP2;
                    for (int i = 0; i < realPoints.Count; i++)
                    {
                        if (i > 0 || !deleteP1)
                        {
                            newLine = AddLine(oldP, realPoints[i]);
                        }
                        oldP = realPoints[i];
                    }
                    if (!deleteP2)
                    {
                        newLine = AddLine(oldP, lastP);
                    }
                }

                string str = string.Empty;
                for (int i = 0; i < interPoints.Count; i++)
                {
                    str += interLines[i].name + "|" + interPoints[i].name + "  ";
                }
            }

            // With no pieces and both ends kept, the segment is added whole. The surviving
            // endpoints are then appended to interPoints, so StartLine can test regions against
            // them.
            if (newLine == null && !deleteP1 && !deleteP2)
            {
                newLine = AddLine(LP1, LP2);
            }

            if (!interPoints.Contains(LP1) && !deleteP1)
            {
                interPoints.Add(LP1);
            }

            if (!interPoints.Contains(LP2) && !deleteP2)
            {
                interPoints.Add(LP2);
            }

            return newLine;
        }

        /// <summary>
        /// Begins a drag. It fails while another drag is active or when the line is not movable. It
        /// records the endpoint objects and positions, and clears the lists that MovingLine fills
        /// and EndMoveLine reads.
        /// </summary>
        public bool StartMoveLine(CRLine L1)
        {
            if (m_IsMovingLine || !L1.isMoveable)
            {
                return false;
            }

            m_IsMovingLine = true;
            m_MovingLine = L1;
            m_MovingOldPoints[0] = L1.p1;
            m_MovingOldPoints[1] = L1.p2;
            m_MovingLineStart[0] = L1.p1.point;
            m_MovingLineStart[1] = L1.p2.point;

            m_MovingP1PassPoints.Clear();
            m_MovingP2PassPoints.Clear();
            m_MovingMergePoints.Clear();

            return true;
        }

        public bool MovingLine(Vector2 targetPosition)
        {
            if (!m_IsMovingLine)
            {
                return false;
            }

            bool hasOverlap = false;

            CRLine l1 = m_MovingLine;

            Vector2 nearPoint;
            // nearPoint is the closest point on the line to the target. A target closer than 60 to
            // the line does nothing.
            float curDist = CRUtility.DistPoint2Line(targetPosition, l1.p1.point, l1.p2.point, out nearPoint);
            if(curDist < 60)
            {
                return false;
            }

            // The offset is the target minus that closest point. VerticalMoving turns it into
            // proposed endpoint positions in MLNewPA, while MLOldPA keeps the current ones.
            float addX = targetPosition.x - nearPoint.x;
            float addY = targetPosition.y - nearPoint.y;
            Vector2[] MLOldPA = new Vector2[] { l1.p1.point, l1.p2.point };
            Vector2[] MLNewPA = new Vector2[2];
            l1.VerticalMoving(addX, addY, out MLNewPA[0], out MLNewPA[1]);

            // Per end, index 0 for l1.p1 and 1 for l1.p2: hasLine says whether that end slides
            // along a neighbouring line, extL is that line, P12 the point the end has reached,
            // MLNewPA2 its clipped position, mergeP a point to merge into, and deleteP whether
            // mergeP itself is moved. tempRemoveL collects the lines to delete if the move is
            // accepted.
            bool[] hasLine = new bool[2];
            CRLine[] extL = new CRLine[2];
            CRPoint[] P12 = new CRPoint[2];
            Vector2[] MLNewPA2 = new Vector2[2];
            CRPoint[] mergeP = new CRPoint[2];
            bool[] deleteP = new bool[2];
            List<CRLine> tempRemoveL = new List<CRLine>();

            P12[0] = l1.p1;
            P12[1] = l1.p2;
            MLNewPA2[0] = MLNewPA[0];
            MLNewPA2[1] = MLNewPA[1];

            Vector2 tmpP = l1.p1.point + new Vector2(addX, addY);
            // P2_flag records which side of the line the move goes to, from the sign of the 2D
            // cross product. The p2 end uses the opposite flag so that both ends search on the
            // same side.
            bool P2_flag = CRUtility.Cross2D(l1.p1.point, l1.p2.point, l1.p1.point, tmpP) > 0;

            for (int pi = 0; pi < 2; pi++)
            {
                CRPoint p = (pi == 0) ? l1.p1 : l1.p2;
                CRPoint np = (pi == 0) ? l1.p2 : l1.p1;
                bool bP2_flag = (pi == 0) ? P2_flag : !P2_flag;

                CRPoint curP = p;
                hasLine[pi] = true;

                float ang = 0f;
                // GetLineWithMinAngle gives the neighbouring line on the side of the move. A
                // neighbour at about 0 or 180 degrees runs in line with l1 and is not followed. At
                // a point with three lines, the end follows only if its other two lines are in
                // line with each other; with more than three lines it does not follow.
                CRLine minAngLine = curP.GetLineWithMinAngle(p.point, np.point, bP2_flag, l1, out ang);
                if (minAngLine != null)
                {
                    if (CRUtility.AngleLikeEqual(ang, 0) || CRUtility.AngleLikeEqual(ang, 180))
                    {
                        hasLine[pi] = false;
                        minAngLine = null;
                    }
                    //three lines
                    else if (p.withLines.Count == 3)
                    {
                        CRPoint np1 = null;
                        CRPoint np2 = null;
                        foreach (CRLine l in p.withLines)
                        {
                            CRPoint tmpP2 = (l.p1 == p) ? l.p2 : l.p1;

                            if (tmpP2 == np)
                            {
                                continue;
                            }

                            if (np1 == null)
                            {
                                np1 = tmpP2;
                            }
                            else if (np2 == null)
                            {
                                np2 = tmpP2;
                            }
                        }

                        if (np1 != null && np2 != null)
                        {
                            ang = CRUtility.LineAngle(p.point, np1.point, np2.point);
                            if (!CRUtility.AngleLikeEqual(ang, 0) &&
                                !CRUtility.AngleLikeEqual(ang, 180))
                            {
                                hasLine[pi] = false;
                            }
                        }
                    }
                    //if line count is more than 3, stop
                    else if (p.withLines.Count > 3)
                    {
                        hasLine[pi] = false;
                    }
                }

                extL[pi] = minAngLine;
                P12[pi] = curP;
            }

            // When an end cannot slide along a line, moves shorter than 600 are refused; longer
            // ones go ahead and detach that end from its neighbours.
            if (!hasLine[0] || !hasLine[1])
            {
                if (curDist < 600)
                {
                    return false;
                }
            }

            // Walks each end along its neighbouring lines to find where the moved line meets them.
            // The intersection can be at the current point (stop), at the far point (merge),
            // strictly inside the neighbour (the end stops there), beyond the far point (step onto
            // the next line), or behind the current point.
            for (int pi = 0; pi < 2; pi++)
            {
                CRPoint p = (pi == 0) ? l1.p1 : l1.p2;
                CRPoint np = (pi == 0) ? l1.p2 : l1.p1;
                bool bP2_flag = (pi == 0) ? P2_flag : !P2_flag;

                CRPoint curP = P12[pi];
                CRLine _line = extL[pi];
                int checkMLCount = 10;

                bool _again = true;

                while (_line != null && _again)
                {
                    _again = false;
                    if (checkMLCount < 1)
                    {
                        UnityEngine.Debug.LogError("Error: MovingLine, loop count is exceeded.");
                        break;
                    }

                    Vector2 intersectPoint;
                    if (CRUtility.LineIntersection2(MLNewPA[0], MLNewPA[1], _line.p1.point, _line.p2.point, out intersectPoint))
                    {
                        CRPoint extNP = (_line.p1 == curP) ? _line.p2 : _line.p1;
                        if (curP.LikeEqual(intersectPoint))
                        {
                            continue;
                        }

                        if (extNP.LikeEqual(intersectPoint))
                        {
                            // When it lands on the far point, a two-line end removes the neighbour
                            // and merges into extNP, or stays on curP when extNP is a loose tip;
                            // any other end merges into extNP.
                            if (curP.withLines.Count == 2)
                            {
                                tempRemoveL.Add(_line);
                                if (extNP.withLines.Count > 1)
                                {
                                    mergeP[pi] = extNP;
                                }
                                else
                                {
                                    mergeP[pi] = curP;
                                }
                            }
                            else
                            {
                                mergeP[pi] = extNP;
                            }
                        }
                        else if (CRUtility.Dot2D(intersectPoint, _line.p1.point, intersectPoint, _line.p2.point) < 0)
                        {
                            MLNewPA2[pi] = intersectPoint;
                        }
                        else
                        {
                            MLNewPA2[pi] = intersectPoint;
                            // The intersection lies past extNP. A neighbour ending in a loose tip
                            // at a two-line end is removed; otherwise the walk continues onto the
                            // line at extNP on the side of the move.
                            if (CRUtility.Dot2D(curP.point, extNP.point, curP.point, intersectPoint) > 0)
                            {
                                if (curP.withLines.Count == 2 && extNP.withLines.Count == 1)
                                {
                                    tempRemoveL.Add(_line);
                                }
                                else
                                {
                                    float ang2 = 0f;
                                    CRLine exL2 = extNP.GetLineWithMinAngle(p.point, np.point, bP2_flag, l1, out ang2);
                                    if (exL2 != null)
                                    {
                                        // The next line runs in line with the moved line, so they
                                        // cannot be intersected. The end is placed where the moved
                                        // line meets a guide through extNP shifted by this end's
                                        // offset, and the walk stops.
                                        if (CRUtility.AngleLikeEqual(ang2, 0) || CRUtility.AngleLikeEqual(ang2, 180))
                                        {
                                            Vector2 newPoint = extNP.point + MLNewPA[pi] - MLOldPA[pi];
                                            if (CRUtility.LineIntersection2(MLNewPA[0], MLNewPA[1], extNP.point, newPoint, out intersectPoint))
                                            {
                                                MLNewPA2[pi] = intersectPoint;
                                            }
                                            exL2 = null;
                                        }
                                        else if (curP.withLines.Count == 2)
                                        {
                                            tempRemoveL.Add(_line);

                                            // The passed point has only two lines, so it is merged
                                            // and moved with the line rather than left as a bend.
                                            if (extNP.withLines.Count == 2)
                                            {
                                                mergeP[pi] = extNP;
                                                deleteP[pi] = true;
                                            }
                                        }
                                        else if (extNP.CanDelete())
                                        {
                                            mergeP[pi] = extNP;
                                            deleteP[pi] = true;
                                        }
                                    }

                                    _line = exL2;
                                    curP = extNP;
                                    if (_line != null)
                                    {
                                        _again = true;
                                    }
                                }
                            }
                            else
                            {
                                // The intersection lies behind the current point. A loose tip, or
                                // the line's own two-line end, is moved along with the line;
                                // otherwise the end stops following.
                                if (curP.withLines.Count == 1 ||
                                    (curP.withLines.Count == 2 && curP == p))
                                {
                                    mergeP[pi] = curP;
                                    deleteP[pi] = true;
                                }
                                else
                                {
                                    _line = null;
                                }
                            }
                        }
                    }
                }
                extL[pi] = _line;
                P12[pi] = curP;
            }

            // Snaps to existing neighbours: for an end that is not merging, a point within 600 of
            // its new position that is already joined to the point the end reached becomes its
            // merge target.
            CRPoint[] P12_2 = new CRPoint[2];
            for (int pi = 0; pi < 2; pi++)
            {
                if (mergeP[pi] == null)
                {
                    CRPoint rp1 = GetPointFromXY(MLNewPA2[pi].x, MLNewPA2[pi].y, P12[pi]);
                    if (rp1 != null && P12[pi].GetLine(rp1) != null)
                    {
                        CRLine l2 = P12[pi].GetLine(rp1);
                        if (l2 != null && l2 != l1)
                        {
                            P12_2[pi] = rp1;
                        }
                    }
                }
            }

            // When both ends snapped, both merge. At two-line ends the neighbour is removed, and a
            // target that is only a loose tip is not merged into.
            if (P12_2[0] != null && P12_2[1] != null)
            {
                for (int pi = 0; pi < 2; pi++)
                {
                    mergeP[pi] = P12_2[pi];
                    MLNewPA2[pi] = P12_2[pi].point;

                    if (extL[pi] != null && P12[pi].withLines.Count == 2)
                    {
                        tempRemoveL.Add(extL[pi]);

                        if (mergeP[pi].withLines.Count == 1)
                        {
                            mergeP[pi] = null;
                        }
                    }
                }
            }
            else if ((P12_2[0] != null && P12_2[1] == null) ||
                 (P12_2[1] != null && P12_2[0] == null))
            {
                // When one end snapped, the whole moved line shifts so that end sits exactly on
                // its target, keeping the other end's offset. The other end is then clipped again
                // against its neighbour, or against a guide along its own motion when it has none.
                int pi = (P12_2[0] != null)?0:1;
                int pi2 = (pi == 0) ? 1 : 0;
                if (mergeP[pi2] == null || mergeP[pi2] == P12[pi2])
                {
                    Vector2 MLNewP1P2Dir = MLNewPA[pi2] - MLOldPA[pi2];

                    MLNewPA[pi] = P12_2[pi].point;
                    MLNewPA[pi2] = MLNewPA2[pi2] + MLNewPA[pi] - MLNewPA2[pi];
                    mergeP[pi] = P12_2[pi];
                    MLNewPA2[pi] = MLNewPA[pi];

                    if (extL[pi] != null && P12[pi].withLines.Count == 2)
                    {
                        tempRemoveL.Add(extL[pi]);

                        if (mergeP[pi].withLines.Count == 1)
                        {
                            mergeP[pi] = null;
                        }
                    }

                    CRLine extL2 = extL[pi2];

                    Vector2 intersectP = MLNewPA2[pi2];
                    Vector2 intersectP2 = intersectP + MLNewP1P2Dir;

                    if (extL2 != null)
                    {
                        intersectP = extL2.p1.point;
                        intersectP2 = extL2.p2.point;
                    }

                    Vector2 intersectPoint;
                    if (CRUtility.LineIntersection2(MLNewPA[pi], MLNewPA[pi2], intersectP, intersectP2, out intersectPoint))
                    {
                        MLNewPA2[pi2] = intersectPoint;
                    }
                }
            }

            // Final positions: a merge target that stays put pins the end to that point; otherwise
            // the clipped position is used.
            if (mergeP[0] != null && !deleteP[0])
            {
                MLNewPA[0] = mergeP[0].point;
            }
            else
            {
                MLNewPA[0] = MLNewPA2[0];
            }
            if (mergeP[1] != null && !deleteP[1])
            {
                MLNewPA[1] = mergeP[1].point;
            }
            else
            {
                MLNewPA[1] = MLNewPA2[1];
            }

            // The move is refused when both neighbours meet at one point that would lie within
            // 1500 of the moved line, or when both ends reached the same point with nothing left
            // to follow. These cases return true at once, with no edits and no Finish event.
            if (extL[0] != null && extL[1] != null)
            {
                CRPoint p1 = (extL[0].p1 == P12[0]) ? extL[0].p2 : extL[0].p1;
                if (p1 == extL[1].p1 || p1 == extL[1].p2)
                {
                    float d = CRUtility.DistPoint2Line(p1.point, MLNewPA[0], MLNewPA[1], out nearPoint);
                    if (d < 1500)
                    {
                        hasOverlap = true;
                        return true;
                    }
                }
            }
            else if (extL[0] == null && extL[1] == null && P12[0] == P12[1])
            {
                hasOverlap = true;
                return true;
            }

            // For the collision test, the new line is pushed a further 750 along each axis of the
            // move as a margin; for example addX -200 and addY 0 push it by (-750,0). The swept
            // quad is old p1, old p2, new p2, new p1, ordered by P2_flag.
            float x = (addX < 0) ? -750 : ((addX > 0) ? 750 : 0);
            float y = (addY < 0) ? -750 : ((addY > 0) ? 750 : 0);
            CRUtility.VerticalMovingLine(MLNewPA[0], MLNewPA[1], x, y, out MLNewPA[0], out MLNewPA[1]);

            List<Vector2> polygon = new List<Vector2>();
            int p1Idx = P2_flag ? 0 : 1;
            int p2Idx = P2_flag ? 1 : 0;
            polygon.Add(MLOldPA[p1Idx]);
            polygon.Add(MLOldPA[p2Idx]);
            polygon.Add(MLNewPA[p2Idx]);
            polygon.Add(MLNewPA[p1Idx]);

            // The bounding box of the sweep, seeded with the line's endpoints, lets distant lines
            // be skipped quickly.
            Vector2 maxP = l1.p1.point;
            Vector2 minP = l1.p2.point;
            foreach (Vector2 p in polygon)
            {
                if (p.x > maxP.x)
                {
                    maxP.x = p.x;
                }
                else if (p.x < minP.x)
                {
                    minP.x = p.x;
                }

                if (p.y > maxP.y)
                {
                    maxP.y = p.y;
                }
                else if (p.y < minP.y)
                {
                    minP.y = p.y;
                }
            }

            CRPoint[] EN = new CRPoint[2];
            for (int i = 0; i < 2; i++)
            {
                if (extL[i] != null)
                {
                    EN[i] = (extL[i].p1 == P12[i]) ? extL[i].p2 : extL[i].p1;
                }
                else
                {
                    EN[i] = null;
                }
            }

            // Any other line that crosses the swept polygon blocks the move. Lines touching l1 or
            // its neighbouring lines do not count. Lines leaving a neighbour's far point also do
            // not count when they run against the p-to-np direction of that end, or end more than
            // 750 from the new line.
            foreach (CRLine l2 in m_LineList)
            {
                if (l2 == l1 || l2.HasPoint(l1.p1) || l2.HasPoint(l1.p2) || l2 == extL[0] || l2 == extL[1])
                {
                    continue;
                }

                int pIdx = -1;
                for (int ep = 0; ep < 2; ep++)
                {
                    if (l2.HasPoint(EN[ep]))
                    {
                        pIdx = ep;
                        break;
                    }
                }

                if (pIdx >= 0)
                {
                    CRPoint otherP = (l2.p1 == EN[pIdx]) ? l2.p2 : l2.p1;

                    CRPoint _p1 = (pIdx == 0) ? l1.p1 : l1.p2;
                    CRPoint _p2 = (pIdx == 0) ? l1.p2 : l1.p1;

                    if (CRUtility.Dot2D(_p1.point, _p2.point, EN[pIdx].point, otherP.point) < 0)
                    {
                        continue;
                    }

                    float d = CRUtility.DistPoint2Line(otherP.point, MLNewPA[0], MLNewPA[1], out nearPoint);
                    if (d > 750)
                    {
                        continue;
                    }
                }

                if (CRUtility.IsRectangleOverlap(maxP, minP, l2.p1.point, l2.p2.point) == false)
                {
                    continue;
                }

                if (CRUtility.IsLineIntersectPolygon(polygon, l2.p1.point, l2.p2.point) == 1)
                {
                    hasOverlap = true;
                    break;
                }
            }

            // Applies the move. First the marked lines are deleted. Then, for each end, the
            // existing point is moved, or l1 is pointed at a merge target and the old end is
            // deleted, or a new end point is created and joined to the point reached.
            if (!hasOverlap)
            {
                foreach (CRLine l2 in tempRemoveL)
                {
                    DeleteLine(l2);
                }

                for (int pi = 0; pi < 2; pi++)
                {
                    CRPoint p = (pi == 0) ? l1.p1 : l1.p2;
                    if (mergeP[pi] != null && deleteP[pi])
                    {
                        ModifyPoint(mergeP[pi], MLNewPA2[pi].x, MLNewPA2[pi].y, false);
                    }

                    if (hasLine[pi] && P12[pi] == p)
                    {
                        if (mergeP[pi] != null && mergeP[pi] != p)
                        {
                            ModifyLine(l1, p, mergeP[pi]);
                            DeletePoint(p);
                        }
                        else
                        {
                            ModifyPoint(p, MLNewPA2[pi].x, MLNewPA2[pi].y, false);
                        }
                    }
                    else
                    {
                        if (extL[pi] == null)
                        {
                            if (hasLine[pi] && p.withLines.Count == 2)
                            {
                                ModifyPoint(p, MLNewPA2[pi].x, MLNewPA2[pi].y, false);
                            }
                            else
                            {
                                if (mergeP[pi] != null)
                                {
                                    ModifyLine(l1, p, mergeP[pi]);
                                    DeletePoint(p);
                                }
                                else
                                {
                                    // The end has no neighbour to slide on, so a new point is
                                    // created at the new position, joined to the old position by a
                                    // new line that copies l1's isMoveable, and l1 moves onto it.
                                    CRPoint newP1 = AddPointNoAdsorption(MLNewPA2[pi].x, MLNewPA2[pi].y);
                                    CRLine newL1 = AddLine(P12[pi], newP1);
                                    newL1.isMoveable = l1.isMoveable;
                                    ModifyLine(l1, p, newP1);
                                    DeletePoint(p);
                                }
                            }
                        }
                        else
                        {
                            if (mergeP[pi] != null)
                            {
                                ModifyLine(l1, p, mergeP[pi]);
                                DeletePoint(p);
                            }
                            else
                            {
                                if (deleteP[pi])
                                {
                                    ModifyLine(l1, p, P12[pi]);
                                    ModifyPoint(P12[pi], MLNewPA2[pi].x, MLNewPA2[pi].y);
                                    DeletePoint(p);
                                }
                                else
                                {
                                    // The neighbour is cut at the new point: a new line takes its
                                    // p1 half and the neighbour keeps the rest, and both keep the
                                    // neighbour's isMoveable.
                                    CRPoint newP1 = p;
                                    newP1 = AddPointNoAdsorption(MLNewPA2[pi].x, MLNewPA2[pi].y);
                                    ModifyLine(l1, p, newP1);
                                    CRLine newL1 = AddLine(extL[pi].p1, newP1);
                                    newL1.isMoveable = extL[pi].isMoveable;
                                    ModifyLine(extL[pi], extL[pi].p1, newP1);
                                    DeletePoint(p);
                                }
                            }
                        }
                    }

                    // Ends that left the point list are kept for EndMoveLine. If the end stayed on
                    // its own point, P12 is set to l1's current endpoint, and any point an end
                    // reached is recorded for that end.
                    if (!HasThePoint(p) && !m_MovingMergePoints.Contains(p))
                    {
                        m_MovingMergePoints.Add(p);
                    }

                    if (P12[pi] == p)
                    {
                        CRPoint np = (pi == 0) ? l1.p1 : l1.p2;
                        if (np != p)
                        {
                            P12[pi] = np;
                        }
                    }

                    if (P12[pi] != p)
                    {
                        List<CRPoint> ps = (pi == 0) ? m_MovingP1PassPoints : m_MovingP2PassPoints;
                        if (!ps.Contains(P12[pi]))
                        {
                            ps.Add(P12[pi]);
                        }
                    }
                }
                // The Moving event is raised without the debug log. Every call that gets this far
                // also raises Finish, even when the move was blocked.
                DoLineEvent(l1, CREventType.Moving, false);
            }

            DoLineEvent(null, CREventType.Finish);
            return hasOverlap;
        }

        /// <summary>
        /// 使线横向或竖向移动至指定距离
        /// </summary>
        public bool MovingLine(float dist)
        {
            // Axis-aligned variant: moves l1 by dist across its own direction (y for a horizontal
            // line, x otherwise), and only when nothing is in the way. It never splits lines or
            // merges points.
            if (!m_IsMovingLine)
            {
                return false;
            }

            bool hasOverlap = false;

            CRLine l1 = m_MovingLine;

            CRPoint p1 = l1.p1;
            CRPoint p2 = l1.p2;

            bool isHori = l1.IsHorizontal();

            float addX = isHori ? 0 : dist;
            float addY = isHori ? dist : 0;

            // oDir is +1 when the new position lies on the positive side of the drag's start
            // position, and -1 otherwise.
            int oDir = 0;
            if (isHori)
            {
                oDir = p1.y + addY > m_MovingLineStart[0].y ? 1 : -1;
            }
            else
            {
                oDir = p1.x + addX > m_MovingLineStart[0].x ? 1 : -1;
            }

            // The test rectangle reaches 750 beyond the move, so a dist of 300 gives 1050 and -300
            // gives -1050. Other lines are widened by 750 along the moving line's direction.
            float fixDist = (dist > 0) ? dist + 750 : dist - 750;

            float fDX = (isHori ? 0 : fixDist);
            float fDY = (isHori ? fixDist : 0);
            Vector2 newP1 = p1.point;
            Vector2 newP2 = new Vector2(p1.x + fDX, p1.y + fDY);
            Vector2 newP3 = new Vector2(p2.x + fDX, p2.y + fDY);
            Vector2 newP4 = m_MovingLineStart[0];

            float fDX2 = (isHori ? 750 : 0);
            float fDY2 = (isHori ? 0 : 750);

            foreach (CRLine l2 in m_LineList)
            {
                if (l2 == l1 || l2.HasPoint(p1) || l2.HasPoint(p2))
                {
                    continue;
                }

                Vector2 l2P1 = new Vector2(l2.p1.x - fDX2, l2.p1.y - fDY2);
                Vector2 l2P2 = new Vector2(l2.p2.x + fDX2, l2.p2.y + fDY2);

                CRPoint searchP = null;

                // A line whose rectangle overlaps blocks the move unless it is cleared. A parallel
                // line counts unless it only meets l1 end to end; for a crossing line the end
                // facing the start side is checked, then its other end, and when neither lies in
                // the swept band the line is ignored.
                if (CRUtility.IsRectangleOverlap(newP1, newP3, l2P1, l2P2))
                {
                    hasOverlap = true;

                    if (isHori == l2.IsHorizontal())
                    {
                        if (isHori)
                        {
                            if (CRUtility.PointLikeEqual(Mathf.Min(newP1.x, newP3.x), Mathf.Max(l2.p1.x, l2.p2.x)))
                            {
                                searchP = l2.p1.x > l2.p2.x ? l2.p1 : l2.p2;
                            }
                            else if (CRUtility.PointLikeEqual(Mathf.Max(newP1.x, newP3.x), Mathf.Min(l2.p1.x, l2.p2.x)))
                            {
                                searchP = l2.p1.x > l2.p2.x ? l2.p2 : l2.p1;
                            }
                        }
                        else
                        {
                            if (CRUtility.PointLikeEqual(Mathf.Min(newP1.y, newP3.y), Mathf.Max(l2.p1.y, l2.p2.y)))
                            {
                                searchP = l2.p1.y > l2.p2.y ? l2.p1 : l2.p2;
                            }
                            else if (CRUtility.PointLikeEqual(Mathf.Max(newP1.y, newP3.y), Mathf.Min(l2.p1.y, l2.p2.y)))
                            {
                                searchP = l2.p1.y > l2.p2.y ? l2.p2 : l2.p1;
                            }
                        }
                    }
                    else
                    {
                        if (isHori)
                        {
                            if (oDir > 0)
                            {
                                searchP = l2.p1.y > l2.p2.y ? l2.p2 : l2.p1;
                            }
                            else
                            {
                                searchP = l2.p1.y > l2.p2.y ? l2.p1 : l2.p2;
                            }
                        }
                        else
                        {
                            if (oDir > 0)
                            {
                                searchP = l2.p1.x > l2.p2.x ? l2.p2 : l2.p1;
                            }
                            else
                            {
                                searchP = l2.p1.x > l2.p2.x ? l2.p1 : l2.p2;
                            }
                        }

                        Vector2 tmpP1 = new Vector2(searchP.x - fDX2, searchP.y - fDY2);
                        Vector2 tmpP2 = new Vector2(searchP.x + fDX2, searchP.y + fDY2);

                        if (CRUtility.IsRectangleOverlap(tmpP1, tmpP2, newP4, newP3) == false)
                        {
                            CRPoint otherP = (l2.p1 == searchP) ? l2.p2 : l2.p1;
                            tmpP1 = new Vector2(otherP.x - fDX2, otherP.y - fDY2);
                            tmpP2 = new Vector2(otherP.x + fDX2, otherP.y + fDY2);
                            if (CRUtility.IsRectangleOverlap(tmpP1, tmpP2, newP1, newP3) == true)
                            {
                                searchP = otherP;
                            }
                            else
                            {
                                searchP = null;
                                hasOverlap = false;
                                continue;
                            }
                        }
                    }

                    // A chosen end point clears the overlap when one of its other lines touches
                    // l1, or when a line across from it does not point along the move.
                    if (searchP != null)
                    {
                        foreach (CRLine l3 in searchP.withLines)
                        {
                            if (l3 != l2)
                            {
                                if (l3.HasPoint(p1) || l3.HasPoint(p2))
                                {
                                    hasOverlap = false;
                                    break;
                                }

                                if (l3.IsHorizontal() != isHori)
                                {
                                    CRPoint otherP = (l3.p1 == searchP) ? l3.p2 : l3.p1;
                                    if (CRUtility.Dot2D(searchP.point, otherP.point, newP1, newP2) < 0.01f)
                                    {
                                        hasOverlap = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                if (hasOverlap)
                {
                    Debug.Log("col l: " + l2 + " p: " + ((searchP != null) ? searchP.ToString() : string.Empty));
                    break;
                }
            }

            // Both endpoints move by the same offset, without per-point logs; the connected lines
            // follow because they refer to these points.
            if (!hasOverlap)
            {
                ModifyPoint(p1, p1.x + addX, p1.y + addY, false);
                ModifyPoint(p2, p2.x + addX, p2.y + addY, false);

                DoLineEvent(l1, CREventType.Moving, false);
            }

            DoLineEvent(null, CREventType.Finish);
            return hasOverlap;
        }

        /// <summary>
        /// Finishes a drag and repairs the regions. Regions that listed the original edge are
        /// traced again if any end passed a point, and otherwise only reported as modified. The
        /// other regions drop merged-away points and link the moved ends back in.
        /// </summary>
        public bool EndMoveLine(bool setEdit = true)
        {
            if (!m_IsMovingLine)
            {
                return false;
            }

            // Cleared first so that the FindAllCloseRegions calls below do not call back into
            // EndMoveLine.
            m_IsMovingLine = false;

            CRLine l1 = m_MovingLine;
            bool ret = false;

            CRPoint p1 = m_MovingOldPoints[0];
            CRPoint p2 = m_MovingOldPoints[1];
            List<CRPoint> p1Points = m_MovingP1PassPoints;
            List<CRPoint> p2Points = m_MovingP2PassPoints;
            bool bDownSort = false;
            // A passed point means the shape of the graph changed, so the affected regions are
            // traced again instead of only being reported.
            if (p1Points.Count > 0 || p2Points.Count > 0)
            {
                bDownSort = true;
            }

            List<CRRegion> MinToMaxAreaRegions = new List<CRRegion>();
            List<float> regionAreas = new List<float>();

            foreach (CRRegion r in m_RegionList)
            {
                // HasLine is asked about the original endpoints, which finds regions that still
                // list that edge even though MovingLine replaced l1's points.
                int li = r.HasLine(p1, p2);
                if (li >= 0)
                {
                    if (bDownSort)
                    {
                        Vector2 vt = r.boxMax - r.boxMin;
                        float area = Mathf.Abs(vt.x * vt.y);
                        // Same insertion as in StartLine: before the last entry with a larger box
                        // area, or else at the end.
                        int idx = MinToMaxAreaRegions.Count;
                        for (int m = 0; m < regionAreas.Count; m++)
                        {
                            if (area < regionAreas[m])
                            {
                                idx = m;
                            }
                        }
                        MinToMaxAreaRegions.Insert(idx, r);
                        regionAreas.Insert(idx, area);
                    }
                    else
                    {
                        ModifyRegion(r);
                    }
                    continue;
                }

                bool regionChanged = false;
                foreach (CRPoint p in m_MovingMergePoints)
                {
                    int p_idx = r.HasPoint(p);
                    if (p_idx >= 0)
                    {
                        r.RemovePoint(p);
                        regionChanged = true;
                    }
                }

                // For a region touching an end's old point, or any point that end passed, the
                // end's current point is inserted between the two region points it now joins, not
                // counting the other end. When the end is still its original point and joins no
                // such pair, that point is removed from the outline.
                for (int pi = 0; pi < 2; pi++)
                {
                    CRPoint p = (pi == 0) ? l1.p1 : l1.p2;
                    CRPoint np = (pi == 0) ? l1.p2 : l1.p1;
                    CRPoint op = (pi == 0) ? p1 : p2;
                    List<CRPoint> passPoints = (pi == 0) ? p1Points : p2Points;

                    bool containOldP = false;
                    foreach (CRPoint passP in passPoints)
                    {
                        int p_idx = r.HasPoint(passP);
                        if (p_idx >= 0)
                        {
                            containOldP = true;
                            break;
                        }
                    }

                    if (containOldP == false && r.HasPoint(op) >= 0)
                    {
                        containOldP = true;
                    }

                    if (containOldP)
                    {
                        CRPoint checkP = p;
                        List<CRPoint> connectedPoints = new List<CRPoint>();
                        foreach (CRLine l in checkP.withLines)
                        {
                            CRPoint tmpP = (l.p1 == checkP) ? l.p2 : l.p1;
                            if (tmpP != np && r.HasPoint(tmpP) >= 0)
                            {
                                connectedPoints.Add(tmpP);
                            }
                        }

                        if (connectedPoints.Count > 1)
                        {
                            if (r.HasPoint(checkP) >= 0)
                            {
                                r.RemovePoint(checkP);
                            }
                            r.InsertPoint(connectedPoints[0], connectedPoints[1], checkP);

                            regionChanged = true;
                        }
                        else if (p == op && r.HasPoint(op) >= 0)
                        {
                            r.RemovePoint(op);
                            regionChanged = true;
                        }
                    }
                }

                if (regionChanged)
                {
                    ModifyRegion(r);
                }
            }

            // Each region cut by the moved line is flagged edited and traced again, and a full
            // pass then looks for new cycles.
            if (bDownSort)
            {
                foreach (CRRegion pRegion in MinToMaxAreaRegions)
                {
                    pRegion.edited = true;
                    FindChangeCloseRegions(pRegion);
                }

                FindNewCloseRegions();
            }

            if (setEdit)
            {
                SetEdited();
            }

            return ret;
        }
    }
}
