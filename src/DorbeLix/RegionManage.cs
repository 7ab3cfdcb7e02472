/*
 * Keeps one editable floor plan in a lazily created shared instance: an outer DRegion, inner
 * regions stored in its InAreas, and flat lists of every DPoint and DLine. Builders turn Vector2
 * lists into closed rings of points joined by lines and announce each object through the
 * registered point, line and region delegates, in that order. Deletions announce DELETE and edits
 * announce MODIFY. MovePoint, AddPoint and DeletePoint edit a ring in place, and several edits
 * hand undo records to DUndoManage. MergeRegion unites overlapping inner rings, cuts them out of
 * the outline and returns the largest piece without storing it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DorbeLix
{
    /// <summary>
    /// All state lives in instance fields, so every caller that goes through Instance shares the
    /// same plan, lists, counters and handler chains. The constructor is public, so an instance
    /// made with new has its own separate state.
    /// </summary>
    public class RegionManage
    {
        /// <summary>
        /// Handler shapes for the notifications. The EventType argument carries ADD, DELETE or
        /// MODIFY from this class, and ModifyLineTangent also sends LeftTangle and RightTangle
        /// through the line chain.
        /// </summary>
        public delegate void PointEvent(DPoint point, EventType type);
        public delegate void LineEvent(DLine line, EventType type);
        public delegate void ModeUpdateEvent(DRegion region, EventType type);
        public delegate void RegionEvent(DRegion region, EventType type);

        private static RegionManage _instance = null;

        public RegionManage()
        {
        }

        /// <summary>
        /// Created on first access and returned unchanged afterwards. InitData empties it but never
        /// replaces it.
        /// </summary>
        public static RegionManage Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new RegionManage();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Every point of the outer and inner rings. The getter hands out the list itself, so
        /// callers see later additions and removals. GetPointMaxIndex derives new point names from
        /// the last entry, so append order matters.
        /// </summary>
        private List<DPoint> _allDPoints = new List<DPoint>();

        public List<DPoint> allDpoints
        {
            get { return _allDPoints; }
        }

        /// <summary>
        /// Skips a point that List.Contains already finds, so re-adding a point during AddRegion or
        /// an undo replay cannot list it twice.
        /// </summary>
        private void AddToAllPoints(DPoint point)
        {
            if (!_allDPoints.Contains(point))
            {
                _allDPoints.Add(point);
            }
        }

        private void RemoveFromAllPoints(DPoint point)
        {
            if (_allDPoints.Contains(point))
            {
                _allDPoints.Remove(point);
            }
        }
        /// <summary>
        /// Every edge line of every ring. It is kept in step with _allDPoints by the same creation
        /// and deletion paths and is exposed by reference through allDlines.
        /// </summary>
        private List<DLine> _allDLines = new List<DLine>();

        public List<DLine> allDlines
        {
            get { return _allDLines; }
        }

        private void AddToAllLines(DLine line)
        {
            if (!_allDLines.Contains(line))
            {
                _allDLines.Add(line);
            }
        }

        private void RemoveFromAllLines(DLine line)
        {
            if (_allDLines.Contains(line))
            {
                _allDLines.Remove(line);
            }
        }

        /// <summary>
        /// The outer ring; null means no plan exists. GetRegion, IsOutFrameLine and the rectangle
        /// and list builders all test against this reference, and inner rings are reached through
        /// its InAreas.
        /// </summary>
        private DRegion m_outRegion;
        public DRegion outRegion
        {
            get { return m_outRegion; }
            set { m_outRegion = value; }
        }
        /// <summary>
        /// Cleared by InitData, but the inner rings that GetRegion, DeleteRegion and MergeRegion
        /// work with are read from outRegion.InAreas, not from this list.
        /// </summary>
        private List<DRegion> m_inRegion = new List<DRegion>();
        public List<DRegion> inRegion
        {
            get { return m_inRegion; }
        }

        /// <summary>
        /// Made fresh whenever an outer ring is built by CreateMaxRegion or adopted by AddRegion.
        /// It is set to null when DeleteRegion removes the outer ring.
        /// </summary>
        private KTModelMaterial modelMaterial;
        public KTModelMaterial ModelMaterial
        {
            get { return modelMaterial; }
        }

        /// <summary>
        /// Set by SetRectStart and read by SetOutRectPoint and SetRectPoint, which build a
        /// rectangle only when it is set. Both clear it at the end, so each start allows one
        /// rectangle.
        /// </summary>
        private bool isStartPoint = false;
        /// <summary>
        /// Suffix for inner ring names such as in_r0 and in_r1. It is raised after each inner ring
        /// is added and reset to zero by InitData.
        /// </summary>
        private int regionIndex = 0;
        /// <summary>
        /// Distances are compared after scaling by minUite. With 0.001 and 1.0, a vertex whose
        /// perpendicular distance to an edge is 1000 units or less counts as touching. For example,
        /// a distance of 500 scales to 0.5 and blocks the move.
        /// </summary>
        private float collerDis = 1.0f;  // 容差值，当点重叠小于该值 则停止移动
        /// <summary>
        /// Compared with Vector2.Angle, which works in degrees. Two edges leaving a shared vertex
        /// within 5 degrees of each other make MovePoint put the point back.
        /// </summary>
        private float minIncludeAngle = 5f;  // 当两条线夹角小于该值 则停止移动
        /// <summary>
        /// MovePoint also multiplies positions by this before its segment crossing test and its
        /// exact endpoint comparisons, so those comparisons see scaled coordinates.
        /// </summary>
        public float minUite = 0.001f;      // 用于小数重叠计算
        private float judgEsp = 0.1f;

        /// <summary>
        /// Empties the plan and counters without sending DELETE events and without touching
        /// modelMaterial, so listeners keep whatever they drew. DeleteRegion is the path that
        /// announces removals.
        /// </summary>
        public void InitData()
        {
            regionIndex = 0;
            isStartPoint = false;
            m_inRegion.Clear();
            m_outRegion = null;
            this._allDLines.Clear();
            this._allDPoints.Clear();
        }

        /// <summary>
        /// Multicast chain where each Register call appends. A handler registered twice runs twice
        /// per event, and the message string is only written to the log.
        /// </summary>
        private PointEvent onPoint;
        public void RegisterPointEvent(PointEvent @event, string message)
        {
            this.onPoint += @event;
            Debug.Log("+++Regsiter+(Point)Event/message = " + message);
        }

        /// <summary>
        /// Delegate subtraction removes the last matching registration and does nothing if the
        /// handler is not in the chain.
        /// </summary>
        public void UnRegisterPointEvent(PointEvent @event)
        {
            if (this.onPoint != null)
            {
                this.onPoint -= @event;
                Debug.Log("---UnRegister(Point)Event");
            }
        }

        private LineEvent onLine;
        public void RegisterLineEvent(LineEvent @event, string message)
        {
            this.onLine += @event;
            Debug.Log("+++Regsiter(Line)Event/message = " + message);
        }

        public void UnRegisterLineEvent(LineEvent @event)
        {
            if (this.onLine != null)
            {
                this.onLine -= @event;
                Debug.Log("---UnRegister(Line)Event");
            }
        }

        private RegionEvent onRegion;
        public void RegisterRegionEvent(RegionEvent @event, string message)
        {
            this.onRegion += @event;
            Debug.Log("+++Regsiter(Region)Event/message = " + message);
        }

        public void UnRegisterRegionEvent(RegionEvent @event)
        {
            if (this.onRegion != null)
            {
                this.onRegion -= @event;
                Debug.Log("---UnRegsiter(Region)Event");
            }
        }

        /// <summary>
        /// This field is public, so other code may also invoke or replace the chain directly.
        /// Registration uses the RegionEvent signature.
        /// </summary>
        public RegionEvent onModeUpdate;
        public void RegisterModeUpdateEvent(RegionEvent @event, string message)
        {
            this.onModeUpdate += @event;
            Debug.Log("+++RegisterModeUpdateEvent()Event/message = " + message);
        }

        public void UnRegisterModeUpdateEvent(RegionEvent @event)
        {
            if (this.onModeUpdate != null)
            {
                this.onModeUpdate -= @event;
                Debug.Log("---UnRegisterModeUpdateEvent()Event");
            }
        }

        /// <summary>
        /// Builds a new outer ring from at least three positions. With isSendEvent true it invokes
        /// the point, line and region delegates without null checks, so handlers for all three must
        /// be registered first.
        /// </summary>
        public void CreateMaxRegion(List<Vector2> points, float thick = 700f, bool isSendEvent = true)
        {
            if (points.Count < 3)
            {
                Debug.LogWarning(this.GetType() + "/CreateMaxRegion()/points less then 3");
                return;
            }
            // InitData sets m_outRegion to null, so the branch below always runs. Any existing
            // plan is replaced silently, without DELETE events.
            InitData();
            if (m_outRegion == null)
            {
                // The DRegion constructor makes the DPoints. Unlike points of inner rings, these
                // keep the names it gave them and are not renamed through GetPointMaxIndex.
                m_outRegion = new DRegion("out_r", points);
                m_inRegion.Clear();
                for (int i = 0; i < m_outRegion.points.Count; i++)
                {
                    DPoint point = m_outRegion.points[i];
                    AddToAllPoints(point);
                    if (isSendEvent)
                    {
                        onPoint(point, EventType.ADD);
                    }
                }

                // Joins each point to the next and the last back to the first: with four points
                // the edges are 0-1, 1-2, 2-3 and 3-0. Each line is named by concatenating its end
                // names, so p0 and p1 give p0p1.
                int pointCount = m_outRegion.points.Count;
                for (int j = 0; j < pointCount; j++)
                {
                    DPoint startPoint = m_outRegion.points[j % pointCount];
                    DPoint endPoint = m_outRegion.points[(j + 1) % pointCount];

                    string name = startPoint.name + endPoint.name;
                    DLine line = new DLine(name, startPoint, endPoint);

                    AddToAllLines(line);

                    // Both ends record the line, so every ring point ends up with two connected
                    // lines. DeletePoint, MovePoint and ModifyLineTangent rely on these lists.
                    startPoint.AddConnectLine(line);
                    endPoint.AddConnectLine(line);

                    if (isSendEvent)
                    {
                        this.onLine(line, EventType.ADD);
                    }
                }
                modelMaterial = new KTModelMaterial();

                m_outRegion.regionThick = thick;

                // Points go out first, then lines, then the region, so a region handler finds all
                // of its points and lines already reported.
                if (isSendEvent)
                {
                    this.onRegion(m_outRegion, EventType.ADD);
                }
            }
        }

        /// <summary>
        /// 创建可行走区域
        /// </summary>
        /// <param name="pointList">顶点List</param>
        public void CreateListArea(List<List<Vector2>> pointList, string texPath, bool isSendEvent = true)
        {
            // Any current plan is removed first through DeleteRegion, which announces deletions
            // and records an undo entry. This happens before the empty check, so an empty list
            // still clears the plan.
            if (outRegion != null)
            {
                DeleteRegion(outRegion);
            }
            if (pointList.Count <= 0)
            {
                Debug.LogWarning(this.GetType() + "/CreateListArea()/not have area");
                return;
            }
            for (int i = 0; i < pointList.Count; i++)
            {
                List<Vector2> item = pointList[i];
                // The first list is the outline; if it has fewer than three points, nothing is
                // built at all. Later lists that are this short are only skipped with a warning.
                if (item.Count < 3)
                {
                    if (i == 0)
                    {
                        Debug.LogWarning(this.GetType() + "/CreateListArea()/not have outArea");
                        return;
                    }
                    Debug.LogWarning(this.GetType() + "/CreateListArea()/" + i + " Area point less than 3");
                    continue;
                }
                if (i == 0)
                {
                    // Outline thickness is fixed at 700 here. The texture path is assigned after
                    // CreateMaxRegion has sent its region event, so that handler runs before the
                    // path is set.
                    CreateMaxRegion(item, 700f, isSendEvent);
                    outRegion.texturePath = texPath;
                }
                else
                {
                    DRegion r = new DRegion("in_r" + regionIndex, item);
                    for (int j = 0; j < r.points.Count; j++)
                    {
                        DPoint point = r.points[j];
                        // Inner points are renamed from the flat list. If its last name is p7, the
                        // first inner point becomes p8. Each renamed point is appended later in
                        // the same iteration, so the next call reads it and gives p9.
                        point.name = "p" + GetPointMaxIndex();
                        if (isSendEvent)
                        {
                            // Here the point event is sent before the point joins allDpoints, the
                            // reverse of the order in CreateMaxRegion.
                            onPoint(point, EventType.ADD);
                        }

                        AddToAllPoints(point);
                    }
                    int pointCount = r.points.Count;
                    for (int k = 0; k < pointCount; k++)
                    {
                        DPoint startPoint = r.points[k % pointCount];
                        DPoint endPoint = r.points[(k + 1) % pointCount];

                        string name = startPoint.name + endPoint.name;
                        DLine line = new DLine(name, startPoint, endPoint);

                        AddToAllLines(line);

                        startPoint.AddConnectLine(line);
                        endPoint.AddConnectLine(line);

                        if (isSendEvent)
                        {
                            onLine(line, EventType.ADD);
                        }
                    }
                    // Inner rings are attached to the outer ring's InAreas, which is where
                    // GetRegion and DeleteRegion look for them.
                    outRegion.AddInRegion(r);
                    if (isSendEvent)
                    {
                        onRegion(r, EventType.ADD);
                    }
                    // Raised only for rings actually built, so a skipped short list does not use
                    // up a name.
                    regionIndex++;
                }
            }
        }
        /// <summary>
        /// 存在外轮廓吗
        /// </summary>
        /// <returns></returns>
        public bool IsExistOutRegion()
        {
            if (outRegion == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// 添加区域，无外轮廓时作为外轮廓
        /// </summary>
        /// <param name="r1"></param>
        public void AddRegion(DRegion r1)
        {
            // Adopts an existing ring: the first becomes the outline and later ones are attached
            // as inner rings. Events go out without null checks, and no undo entry is recorded
            // here.
            if (r1 == null)
            {
                Debug.Log("r1 is not exist.");
                return;
            }
            if (this.outRegion == null)
            {
                // InitData runs only when no outline exists, so the flat lists are filled fresh
                // from r1.
                this.InitData();
                outRegion = r1;
                for (int i = 0; i < m_outRegion.points.Count; i++)
                {
                    DPoint point = m_outRegion.points[i];
                    this.AddToAllPoints(point);
                    this.onPoint(point, EventType.ADD);
                }
                int pointCount = m_outRegion.points.Count;
                for (int j = 0; j < pointCount; j++)
                {
                    DPoint startPoint = m_outRegion.points[j % pointCount];
                    DPoint endPoint = m_outRegion.points[(j + 1) % pointCount];
                    // No new DLine is made here. Each edge is taken from
                    // startPoint.GetLine(endPoint), so the lines added to allDlines come from r1's
                    // own points.
                    DLine line = startPoint.GetLine(endPoint);
                    this.AddToAllLines(line);

                    startPoint.AddConnectLine(line);
                    endPoint.AddConnectLine(line);

                    this.onLine(line, EventType.ADD);
                }
                modelMaterial = new KTModelMaterial();

                this.onRegion(m_outRegion, EventType.ADD);
            }
            else
            {
                // Same walk as above but without InitData. Point names are left as r1 carries
                // them.
                for (int i = 0; i < r1.points.Count; i++)
                {
                    DPoint point = r1.points[i];
                    this.AddToAllPoints(point);
                    this.onPoint(point, EventType.ADD);
                }
                int pointCount = r1.points.Count;
                for (int j = 0; j < pointCount; j++)
                {
                    DPoint startPoint = r1.points[j % pointCount];
                    DPoint endPoint = r1.points[(j +1) % pointCount];

                    DLine line = startPoint.GetLine(endPoint);
                    this.AddToAllLines(line);

                    startPoint.AddConnectLine(line);
                    endPoint.AddConnectLine(line);

                    this.onLine(line, EventType.ADD);
                }
                // Attached after its points and lines are in the flat lists, and only then
                // announced.
                outRegion.AddInRegion(r1);
                this.onRegion(r1, EventType.ADD);
                regionIndex++;
            }
        }
        /// <summary>
        /// 设置起点 - 矩形模式下
        /// </summary>
        /// <param name="start"></param>
        public Vector2 SetRectStart(Vector2 start, bool isOut = false)
        {
            // Only arms the rectangle tools; the position is returned as given.
            isStartPoint = true;
            Vector2 navStart = start;

            return navStart;
        }

        /// <summary>
        /// 设置外轮廓矩形，直接生成没有动态显示
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        public void SetOutRectPoint(Vector2 start, Vector2 end)
        {
            // Without a prior SetRectStart nothing is built. Equal corners return early before the
            // flag is cleared, so the start stays armed for the next call.
            if (isStartPoint)
            {
                if (KUIType.IsEqual(start, end))
                {
                    //如果四个点重合，不绘制矩形
                    Debug.Log(this.GetType() + "/SetRectPoint()/four point is one position");
                    return;
                }
                // Only x is ordered; y keeps the user's order. For example, start (10,0) and end
                // (0,5) swap to start (0,5) and end (10,0), giving leftUp (0,0), leftDown (0,5),
                // rightDown (10,5) and rightUp (10,0).
                if (start.x > end.x)
                {
                    Vector2 temp = start;
                    start = end;
                    end = temp;
                }
                Vector2 leftUp = new Vector2(start.x, end.y);
                Vector2 leftDown = start;
                Vector2 rightDown = new Vector2(end.x, start.y);
                Vector2 rightUp = end;
                // With start below end, the four corners run counter-clockwise in y-up
                // coordinates, for example (0,1), (0,0), (1,0), (1,1). With start above end they
                // run clockwise.
                List<Vector2> points = new List<Vector2>();
                points.Add(leftUp);
                points.Add(leftDown);
                points.Add(rightDown);
                points.Add(rightUp);
                // Replaces the whole plan and announces the new objects, then records the new
                // outline for undo.
                CreateMaxRegion(points, 700f);
                DUndoManage.Instance.RecordRegionExecute(outRegion, UndoType.ADDRegion);
            }
            isStartPoint = false;
        }

        /// <summary>
        /// 设置非轮廓区域矩形点
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        public void SetRectPoint(Vector2 start, Vector2 end)
        {
            // Builds an inner rectangle the same way. It needs an outline, because the ring is
            // attached to outRegion.InAreas below.
            if (isStartPoint)
            {
                if (KUIType.IsEqual(start, end))
                {
                    //如果四个点重合，不绘制矩形
                    Debug.Log(this.GetType() + "/SetRectPoint()/four point is one position");
                    return;
                }
                if (start.x > end.x)
                {
                    Vector2 temp = start;
                    start = end;
                    end = temp;
                }
                Vector2 leftUp = new Vector2(start.x, end.y);
                Vector2 leftDown = start;
                Vector2 rightDown = new Vector2(end.x, start.y);
                Vector2 rightUp = end;
                List<Vector2> points = new List<Vector2>();
                points.Add(leftUp);
                points.Add(leftDown);
                points.Add(rightDown);
                points.Add(rightUp);
                DRegion r = new DRegion("in_r" + regionIndex, points);
                for (int i = 0; i < r.points.Count; i++)
                {
                    DPoint point = r.points[i];
                    // Named like inner points in CreateListArea: each name is one above the last
                    // entry of allDpoints.
                    point.name = "p" + GetPointMaxIndex();
                    this.onPoint(point, EventType.ADD);
                    this.AddToAllPoints(point);
                }
                int pointCount = r.points.Count;
                for (int j = 0; j < pointCount; j++)
                {
                    DPoint startPoint = r.points[j % pointCount];
                    DPoint endPoint = r.points[(j + 1) % pointCount];

                    string name = startPoint.name + endPoint.name;
                    DLine line = new DLine(name, startPoint, endPoint);

                    this.AddToAllLines(line);

                    startPoint.AddConnectLine(line);
                    endPoint.AddConnectLine(line);

                    this.onLine(line, EventType.ADD);
                }
                outRegion.AddInRegion(r);
                onRegion(r, EventType.ADD);
                // Recorded after the region event; then regionIndex advances for the next name.
                DUndoManage.Instance.RecordRegionExecute(r, UndoType.ADDRegion);
                regionIndex++;
            }
            isStartPoint = false;
        }

        /// <summary>
        /// 是外轮廓的边
        /// </summary>
        /// <param name="dLine"></param>
        /// <returns></returns>
        public bool IsOutFrameLine(DLine dLine)
        {
            // True when both ends resolve to the outline through GetRegion. With no outline,
            // GetRegion and outRegion are all null, and the comparison also gives true.
            DPoint p0 = dLine.p0;
            DPoint p1 = dLine.p1;
            DRegion r0 = GetRegion(p0);
            DRegion r1 = GetRegion(p1);
            if (r0 == r1 && r0 == outRegion)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void ClearAll()
        {
            // Removes the outline and all inner rings with events and one undo entry. It needs an
            // outline, because DeleteRegion reads outRegion in that branch.
            DeleteRegion(m_outRegion);
        }

        /// <summary>
        /// 删除关联区域，并根据isAdd判断是否记录回删
        /// </summary>
        /// <param name="region"></param>
        public void DeleteRegion(DRegion region, bool isAdd = true)
        {
            // The outline branch removes every inner ring, then the outline, and records a single
            // undo entry. The inner branch records first, then detaches and removes just that
            // ring.
            if (region == m_outRegion)
            {
                outRegion.texturePath = string.Empty;
                modelMaterial = null;
                // Inner rings go through DeleteOneRegion directly, so they get events but no undo
                // entries of their own.
                for (int i = 0; i < region.InAreas.Count; i++)
                {
                    this.DeleteOneRegion(region.InAreas[i]);
                }
                m_outRegion.InAreas.Clear();
                this.DeleteOneRegion(region);
                // The undo call comes after InAreas has been cleared, so it receives the outline
                // with an empty inner list.
                if (isAdd)
                {
                    DUndoManage.Instance.RecordRegionExecute(region, UndoType.DeleteRegion);
                }
                m_outRegion = null;
            }
            else
            {
                if (isAdd)
                {
                    DUndoManage.Instance.RecordRegionExecute(region, UndoType.DeleteRegion);
                }
                // An inner ring must be detached here, because DeleteOneRegion only drops
                // flat-list entries and sends events.
                outRegion.InAreas.Remove(region);
                this.DeleteOneRegion(region);
            }
        }

        /// <summary>
        /// 合并区域
        /// </summary>
        /// <returns></returns>
        public DRegion MergeRegion()
        {
            // Needs an outline. Without a texture, the outline and inner rings are taken as the
            // position lists KUIType.GetCurvePoint returns for their points; with a texture, the
            // raw point positions are used.
            string texName = outRegion.texturePath;
            List<Vector2> outEdge = new List<Vector2>();
            if (string.IsNullOrEmpty(texName))
            {
                outEdge.AddRange(KUIType.GetCurvePoint(outRegion.points));
            }
            else
            {
                for (int i = 0; i < outRegion.points.Count; i++)
                {
                    outEdge.Add(outRegion.points[i].position);
                }
            }

            // Starts as the outline but serves only as the merge cursor; the value returned is
            // maxArea.
            DRegion result = outRegion;

            List<DRegion> inEdgeRegion = new List<DRegion>();
            if (outRegion.InAreas.Count > 0)
            {
                if (string.IsNullOrEmpty(texName))
                {
                    for (int i = 0; i < outRegion.InAreas.Count; i++)
                    {
                        // New regions named in_0, in_1 and so on are built from the sampled rings,
                        // so the stored inner rings are not altered in this case.
                        DRegion region = new DRegion("in_" + i, KUIType.GetCurvePoint(outRegion.InAreas[i].points));
                        inEdgeRegion.Add(region);
                    }
                }
                else
                {
                    // With a texture, the stored inner ring objects themselves go into the list.
                    // The merge below removes and inserts in this local list only, not in InAreas.
                    inEdgeRegion.AddRange(outRegion.InAreas);
                }
                // Repeatedly merges the current hole with the hole at nextIndex until no pair crosses or
                // contains another. For example, from [A,B,C] with nextIndex 1, merging A and B gives
                // [AB,C]. AB becomes the current hole and is next tried against C.
                int nextIndex = 1;
                result = inEdgeRegion[0];
                DRegion r = null;
                DRegion t = null;
                // HasInsertRegion stays true while any two rings in the list contain or cross each
                // other. InRegionMerge returns the containing ring for nesting, a new ring for
                // crossings, and null for disjoint pairs, which moves the cursor on.
                while (HasInsertRegion(inEdgeRegion))
                {
                    t = inEdgeRegion[nextIndex];
                    r = InRegionMerge(result, t);
                    if (r != null)
                    {
                        // Both inputs are removed before the merged ring is inserted. When r is
                        // one of them, such as the container, it is therefore re-inserted exactly
                        // once.
                        inEdgeRegion.Remove(result);
                        inEdgeRegion.Remove(t);
                        // The merged region goes where the removed pair was, clamped at the list
                        // start. nextIndex is kept, so the next candidate is the one after it.
                        int index = nextIndex - 1;
                        if (index < 0)
                        {
                            index = 0;
                        }
                        inEdgeRegion.Insert(index, r);
                        result = r;
                    }
                    else
                    {
                        result = t;
                        nextIndex++;
                    }
                    // nextIndex wraps to 0 so the scan cycles until HasInsertRegion reports no overlap.
                    if (nextIndex >= inEdgeRegion.Count)
                    {
                        nextIndex = 0;
                    }
                }
            }
            // Each merged inner ring is cut out of the outline. The result may be several pieces,
            // and rings that touch no piece come back as holes of the pieces that contain them.
            List<DRegion> cutRegion = OutRegionCut(inEdgeRegion, outEdge);
            // Starting at float.MinValue makes the first piece win unless a later one gets a
            // larger value from MathUtility.CalculateArea. maxArea is null only when no pieces
            // come back.
            float area = float.MinValue;
            DRegion maxArea = null;
            for (int k = 0; k < cutRegion.Count; k++)
            {
                List<Vector2> tem = new List<Vector2>();
                for (int j = 0; j < cutRegion[k].points.Count; j++)
                {
                    tem.Add(cutRegion[k].points[j].position);
                }
                float temArea = MathUtility.CalculateArea(tem);
                if (temArea > area)
                {
                    area = temArea;
                    maxArea = cutRegion[k];
                }
            }
            if (maxArea != null)
            {
                // Each hole of the chosen piece has its positions collected and passed to
                // KUIType.UpdateListSamePoint; holes without points are skipped.
                for (int i = 0; i < maxArea.InAreas.Count; i++)
                {
                    List<Vector2> item = new List<Vector2>();
                    for (int j = 0; j < maxArea.InAreas[i].points.Count; j++)
                    {
                        Vector2 point = maxArea.InAreas[i].points[j].position;
                        item.Add(point);
                    }
                    if (item.Count > 0)
                    {
                        KUIType.UpdateListSamePoint(item);
                    }
                }
                // The texture path is copied onto the result. The manager's own outline and rings
                // are not replaced here; the caller decides what to do with the returned region.
                maxArea.texturePath = texName;
            }
            return maxArea;
        }

        /// <summary>
        /// 删除单个区域
        /// </summary>
        /// <param name="region"></param>
        private void DeleteOneRegion(DRegion region)
        {
            // Walks each edge from i to i+1, wrapping at the end, to collect the ring's points and
            // lines once each and drop them from the flat lists. It neither detaches the ring from
            // InAreas nor clears the points' connected lines.
            List<DPoint> ps = new List<DPoint>();
            List<DLine> ls = new List<DLine>();
            int count = region.points.Count;
            if (region != null && count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    DPoint startPoint = region.points[i];
                    DPoint endPoint = region.points[(i + 1) % count];
                    DLine line = startPoint.GetLine(endPoint);
                    if (!ps.Contains(startPoint))
                    {
                        ps.Add(startPoint);
                    }

                    if (!ls.Contains(line))
                    {
                        ls.Add(line);
                    }

                    this.RemoveFromAllPoints(startPoint);
                    this.RemoveFromAllLines(line);
                }

                // Region goes out first, then lines, then points, the reverse of the creation
                // order, so a region handler still finds its lines and points.
                this.onRegion(region, EventType.DELETE);
                for (int i = 0; i < ls.Count; i++)
                {
                    DLine line = ls[i];
                    this.onLine(ls[i], EventType.DELETE);
                }

                for (int i = 0; i < ps.Count; i++)
                {
                    DPoint point = ps[i];
                    this.onPoint(point, EventType.DELETE);
                }
            }
            else
            {
                Debug.Log(this.GetType() + "/DeleteOneRegion()/region isn't exist");
                return;
            }
        }
        /// <summary>
        /// 裁剪处理
        /// </summary>
        /// <param name="inHoleLists"></param>
        /// <param name="outPoints"></param>
        private List<DRegion> OutRegionCut(List<DRegion> inHoleLists, List<Vector2> outPoints)
        {
            // Cuts each inner polygon out of a growing list of pieces that starts as the outline.
            // A polygon meeting a piece at one point is split with a 0.1 nudge; one meeting it at
            // two or more points is split there. Both cases go through CutPloygon. A successful
            // cut replaces the piece with its results at the end of the list, and the next polygon
            // starts again from piece 0. Polygons that meet no piece are returned as holes of
            // every piece that contains them.
            List<DRegion> result = new List<DRegion>();
            List<List<Vector2>> cutPolygons = new List<List<Vector2>>();
            List<List<Vector2>> insertPolygons = new List<List<Vector2>>();
            List<List<Vector2>> noInterset = new List<List<Vector2>>();
            List<Vector2> outPolygon = new List<Vector2>();
            for (int i = 0; i < outPoints.Count; i++)
            {
                outPolygon.Add(outPoints[i]);
            }
            cutPolygons.Add(outPolygon);
            for (int i = 0; i < inHoleLists.Count; i++)
            {
                List<Vector2> polygon = new List<Vector2>();
                for (int j = 0; j < inHoleLists[i].points.Count; j++)
                {
                    polygon.Add(inHoleLists[i].points[j].position);
                }
                insertPolygons.Add(polygon);
            }
            for (int i = 0; i < insertPolygons.Count; i++)
            {
                // Counts the pieces this polygon met. Only a zero matters, marking the polygon as
                // a plain hole.
                int count = 0;
                int j = 0;
                while (j < cutPolygons.Count)
                {
                    // j moves on only when a piece is not cut. After a cut the loop breaks, so
                    // later pieces are not tested against the same polygon.
                    List<Vector2> interPoints = KUIType.GetAllIntersetPoints(insertPolygons[i], cutPolygons[j]);
                    if (interPoints.Count > 0)
                    {
                        count++;
                    }
                    else
                    {
                        j++;
                        continue;
                    }
                    // A single shared point: the polygon is used only if the piece contains all of
                    // its other vertices.
                    if (interPoints.Count == 1)
                    {
                        Vector2 outPoint = interPoints[0];
                        List<Vector2> tempInPoints = new List<Vector2>();
                        for (int k = 0; k < insertPolygons[i].Count; k++)
                        {
                            if (!KUIType.IsEqual(insertPolygons[i][k], outPoint))
                            {
                                tempInPoints.Add(insertPolygons[i][k]);
                            }
                        }
                        if (KUIType.IsPolygonContain(cutPolygons[j], tempInPoints))
                        {
                            List<VertexNode> tempOuts = new List<VertexNode>();
                            List<VertexNode> tempIns = new List<VertexNode>();

                            // Shared by both AddVertexNode calls. The outline call computes it,
                            // and the inner call, with pointCut false, reuses it, so both node
                            // lists hold the same split point and CutPloygon sees a second
                            // crossing. For example, a touch at (5,0) on edge (0,0)-(10,0) gives a
                            // split point of (5.1,0).
                            Vector2 insertP = Vector2.zero;

                            for (int k = 0; k < cutPolygons[j].Count; k++)
                            {
                                Vector2 outP0 = cutPolygons[j][k];
                                Vector2 outP1 = cutPolygons[j][(k + 1) % cutPolygons[j].Count];

                                //线段两端，有一个点与交点重合
                                if (KUIType.IsOnline(outPoint, outP0, outP1))
                                {
                                    AddVertexNode(tempOuts, outP0, outP1, outPoint, ref insertP);
                                }
                                else
                                {
                                    // Edges away from the touch point add their ends as plain
                                    // nodes. IsContainVertex keeps each position once, so corners
                                    // shared between edges appear only once and the ring order is
                                    // kept.
                                    VertexNode node0 = new VertexNode(outP0);
                                    node0.isInterset = false;
                                    node0.usedNum = 1;
                                    VertexNode node1 = new VertexNode(outP1);
                                    node1.isInterset = false;
                                    node1.usedNum = 1;
                                    if (!IsContainVertex(tempOuts, node0))
                                    {
                                        tempOuts.Add(node0);
                                    }
                                    if (!IsContainVertex(tempOuts, node1))
                                    {
                                        tempOuts.Add(node1);
                                    }
                                }
                            }
                            for (int k = 0; k < insertPolygons[i].Count; k++)
                            {
                                Vector2 p0 = insertPolygons[i][k];
                                Vector2 p1 = insertPolygons[i][(k + 1) % insertPolygons[i].Count];
                                if (KUIType.IsOnline(outPoint, p0, p1))
                                {
                                    AddVertexNode(tempIns, p0, p1, outPoint, ref insertP, false);
                                }
                                else
                                {
                                    VertexNode node0 = new VertexNode(p0);
                                    node0.isInterset = false;
                                    node0.usedNum = 1;
                                    VertexNode node1 = new VertexNode(p1);
                                    node1.isInterset = false;
                                    node1.usedNum = 1;
                                    if (!IsContainVertex(tempIns, node0))
                                    {
                                        tempIns.Add(node0);
                                    }
                                    if (!IsContainVertex(tempIns, node1))
                                    {
                                        tempIns.Add(node1);
                                    }
                                }
                            }

                            List<List<Vector2>> result2 = CutPloygon(tempOuts, tempIns);
                            if (result2.Count == 0)
                            {
                                j++;
                            }
                            else
                            {
                                // The piece is replaced by its results, which are appended at the
                                // end of the list.
                                cutPolygons.RemoveAt(j);
                                for (int k = 0; k < result2.Count; k++)
                                {
                                    // In this one-point case, clockwise results are kept and
                                    // others are reversed from the second vertex on, so [a,b,c,d]
                                    // becomes [a,d,c,b]. The multi-point branch below does the
                                    // opposite.
                                    bool isClockWise = KUIType.PointsClockwise(result2[k]);
                                    if (isClockWise)
                                    {
                                        cutPolygons.Add(result2[k]);
                                    }
                                    else
                                    {
                                        List<Vector2> tempList = new List<Vector2>();
                                        tempList.Add(result2[k][0]);
                                        for (int index = result2[k].Count - 1; index >= 1; index--)
                                        {
                                            tempList.Add(result2[k][index]);
                                        }
                                        cutPolygons.Add(tempList);
                                    }
                                }
                                break;
                            }
                        }
                        else
                        {
                            j++;
                        }
                    }
                    else
                    {
                        // Both polygons are rebuilt as node rings with the crossing points
                        // inserted in order along each edge and flagged isInterset.
                        List<VertexNode> outIsets = AddPointToVertexNode(interPoints, cutPolygons[j]);
                        List<VertexNode> inIsets = AddPointToVertexNode(interPoints, insertPolygons[i]);
                        List<List<Vector2>> result2 = CutPloygon(outIsets, inIsets);
                        if (result2.Count == 0)
                        {
                            j++;
                        }
                        else
                        {
                            cutPolygons.RemoveAt(j);
                            for (int k = 0; k < result2.Count; k++)
                            {
                                bool isClockWise = KUIType.PointsClockwise(result2[k]);
                                if (isClockWise)
                                {
                                    List<Vector2> tempList = new List<Vector2>();
                                    tempList.Add(result2[k][0]);
                                    for (int index = result2[k].Count - 1; index >= 1; index--)
                                    {
                                        tempList.Add(result2[k][index]);
                                    }
                                    cutPolygons.Add(tempList);
                                }
                                else
                                {
                                    cutPolygons.Add(result2[k]);
                                }
                            }
                            break;
                        }
                    }
                }
                // A polygon that met no piece is kept whole for the hole pass below.
                if (count == 0)
                {
                    noInterset.Add(insertPolygons[i]);
                }
            }
            // Pieces are named mR0, mR1 and so on. Each untouched polygon becomes an in_R hole of
            // every piece that contains it, as a separate DRegion for each piece.
            for (int i = 0; i < cutPolygons.Count; i++)
            {
                DRegion rs = new DRegion("mR" + i, cutPolygons[i]);
                result.Add(rs);
                for (int j = 0; j < noInterset.Count; j++)
                {
                    if (KUIType.IsPolygonContain(cutPolygons[i], noInterset[j]))
                    {
                        DRegion temR = new DRegion("in_R" + j, noInterset[j]);
                        rs.AddInRegion(temR);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds the nodes of one edge that holds the touch point, plus a split point 0.1 along the
        /// edge. Touch at outP0: [outP0, split after it, outP1]. Touch at outP1: [outP0, outP1,
        /// split before it], with the split appended after outP1. Touch inside: [outP0, touch,
        /// split after it, outP1]. With pointCut false, the split point is left as passed in.
        /// </summary>
        private void AddVertexNode(List<VertexNode> tempOuts, Vector2 outP0, Vector2 outP1, Vector2 oneInterset, ref Vector2 splitPoint, bool pointCut = true)
        {
            //处理交点的方向
            Vector2 dir = (outP1 - outP0).normalized;
            // dir is a unit vector, so 0.1 is a distance. For edge (0,0)-(10,0) with the touch at
            // (10,0), the split point is (9.9,0).
            VertexNode outPointNode = new VertexNode(oneInterset);
            outPointNode.usedNum = 1;
            outPointNode.isInterset = true;
            VertexNode firstNode = new VertexNode(outP0);
            // VertexNode.IsEqual decides whether the touch coincides with a corner.
            if (outPointNode.IsEqual(firstNode))
            {
                if (pointCut)
                {
                    splitPoint = outP0 + dir * 0.1f;
                }
                firstNode.isInterset = true;
                firstNode.usedNum = 1;
                if (!IsContainVertex(tempOuts, firstNode))
                {
                    tempOuts.Add(firstNode);
                }
                VertexNode splits = new VertexNode(splitPoint);
                splits.usedNum = 1;
                splits.isInterset = true;
                if (!IsContainVertex(tempOuts, splits))
                {
                    tempOuts.Add(splits);
                }
                VertexNode second = new VertexNode(outP1);
                second.isInterset = false;
                second.usedNum = 1;
                if (!IsContainVertex(tempOuts, second))
                {
                    tempOuts.Add(second);
                }
            }
            else
            {
                firstNode.isInterset = false;
                firstNode.usedNum = 1;
                if (!IsContainVertex(tempOuts, firstNode))
                {
                    tempOuts.Add(firstNode);
                }
                VertexNode second = new VertexNode(outP1);
                if (outPointNode.IsEqual(second))
                {
                    second.isInterset = true;
                    second.usedNum = 1;
                    if (!IsContainVertex(tempOuts, second))
                    {
                        tempOuts.Add(second);
                    }
                    if (pointCut)
                    {
                        splitPoint = outP1 - dir * 0.1f;
                    }
                    VertexNode splits = new VertexNode(splitPoint);
                    splits.usedNum = 1;
                    splits.isInterset = true;
                    if (!IsContainVertex(tempOuts, splits))
                    {
                        tempOuts.Add(splits);
                    }
                }
                else
                {
                    if (pointCut)
                    {
                        splitPoint = oneInterset + dir * 0.1f;
                    }
                    if (!IsContainVertex(tempOuts, outPointNode))
                    {
                        tempOuts.Add(outPointNode);
                    }

                    VertexNode splits = new VertexNode(splitPoint);
                    splits.usedNum = 1;
                    splits.isInterset = true;
                    if (!IsContainVertex(tempOuts, splits))
                    {
                        tempOuts.Add(splits);
                    }

                    second.isInterset = false;
                    second.usedNum = 1;
                    if (!IsContainVertex(tempOuts, second))
                    {
                        tempOuts.Add(second);
                    }
                }
            }
        }

        /// <summary>
        /// Traces the pieces left after cutting the inner ring out of the outer ring by walking
        /// both node lists. Each node starts with usedNum 1. Adding a node to the current piece
        /// lowers it, and for crossing nodes the same-position node in the other list is lowered
        /// too, so each vertex and each crossing is used once. A traced piece is kept only if none
        /// of its points gets 0 from InPolygonOnLine against the outer list.
        /// </summary>
        private List<List<Vector2>> CutPloygon(List<VertexNode> tempOuts, List<VertexNode> tempIns)
        {
            List<VertexNode> tempOutList = new List<VertexNode>();
            List<VertexNode> tempInList = new List<VertexNode>();
            List<List<Vector2>> result2 = new List<List<Vector2>>();
            for (int k = 0; k < tempOuts.Count; k++)
            {
                tempOuts[k].index = k;
                tempOutList.Add(tempOuts[k]);
            }
            //r1和r2顺逆不同
            int count = tempIns.Count;
            // The first inner node stays at index 0 and the rest are listed backwards. For
            // example, [a,b,c,d] becomes [a,d,c,b] with indices 0 to 3, and index is what the
            // walks below step through.
            tempIns[0].index = 0;
            tempInList.Add(tempIns[0]);
            int m = count - 1;
            int index = 1;
            while (m >= 1)
            {
                tempIns[m].index = index;
                tempInList.Add(tempIns[m]);
                m--;
                index++;
            }
            List<VertexNode> temCutPloygons = new List<VertexNode>();
            for (int k = 0; k < tempOutList.Count; k++)
            {
                VertexNode node = tempOutList[k];
                // Nodes already used are skipped.
                if (node.usedNum == 0)
                {
                    continue;
                }
                // Outer nodes for which InPolygonOnLine returns 2 against the inner list are
                // consumed without joining a piece, together with their twin if they are
                // crossings.
                if (IsInPloygon(tempInList, node) == 2)
                {
                    node.usedNum--;
                    if (node.isInterset)
                    {
                        VertexNode interset1 = GetAreaSamePoint(tempInList, node);
                        interset1.usedNum -= 1;
                    }
                }
                else if (IsInPloygon(tempInList, node) == 1)
                {
                    // For a return of 1, the node starts a piece, closes one when it matches the
                    // first node, or extends the current piece. The walk then switches to the
                    // inner list.
                    if (temCutPloygons.Count == 0)
                    {
                        if (node.usedNum > 0)
                        {
                            node.usedNum--;
                            temCutPloygons.Add(node);
                            if (node.isInterset)
                            {
                                VertexNode interset1 = GetAreaSamePoint(tempInList, node);
                                interset1.usedNum -= 1;
                            }
                            continue;
                        }
                        else
                        {
                            Debug.Log("_111_" + node.position + "___以及被添加过.");
                        }
                    }
                    else
                    {
                        if (node.IsEqual(temCutPloygons[0]))
                        {
                            List<Vector2> pointList = new List<Vector2>();
                            bool isUp = true;
                            for (int n = 0; n < temCutPloygons.Count; n++)
                            {
                                pointList.Add(temCutPloygons[n].position);
                                if (IsInPloygon(tempOutList, pointList[n]) == 0)
                                {
                                    isUp = false;
                                }
                            }
                            if (isUp)
                            {
                                result2.Add(pointList);
                            }
                            temCutPloygons.Clear();
                            continue;
                        }
                        else
                        {
                            if (node.usedNum > 0)
                            {
                                node.usedNum--;
                                temCutPloygons.Add(node);
                                if (node.isInterset)
                                {
                                    VertexNode interset1 = GetAreaSamePoint(tempInList, node);
                                    interset1.usedNum -= 1;
                                }
                            }
                        }
                    }
                    // From the matching inner node, the walk goes forward through the inner list,
                    // adding plain nodes until it reaches the next crossing node.
                    int pointIndex = GetAreaSamePoint(tempInList, node).index;

                    VertexNode nextValue2 = tempInList[(pointIndex + 1) % tempInList.Count];
                    int yInIndex2 = nextValue2.index;
                    while (!nextValue2.isInterset)
                    {
                        if (nextValue2.usedNum > 0)
                        {
                            nextValue2.usedNum--;
                            temCutPloygons.Add(nextValue2);
                        }
                        yInIndex2++;
                        yInIndex2 = yInIndex2 % tempInList.Count;
                        nextValue2 = tempInList[yInIndex2];
                    }

                    // Reaching the start closes the piece. Otherwise the crossing is added and the
                    // walk jumps back to the outer list at its twin.
                    if (nextValue2.IsEqual(temCutPloygons[0]))
                    {
                        List<Vector2> pointList = new List<Vector2>();
                        bool isUp = true;
                        for (int n = 0; n < temCutPloygons.Count; n++)
                        {
                            pointList.Add(temCutPloygons[n].position);
                            if (IsInPloygon(tempOutList, pointList[n]) == 0)
                            {
                                isUp = false;
                            }
                        }
                        if (isUp)
                        {
                            result2.Add(pointList);
                        }
                        temCutPloygons.Clear();
                    }
                    else
                    {
                        if (nextValue2.usedNum > 0)
                        {
                            nextValue2.usedNum--;
                            temCutPloygons.Add(nextValue2);
                            if (nextValue2.isInterset)
                            {
                                VertexNode interset2 = GetAreaSamePoint(tempOutList, nextValue2);
                                interset2.usedNum -= 1;
                            }
                        }
                        pointIndex = GetAreaSamePoint(tempOutList, nextValue2).index;
                        int pIndex = pointIndex;
                        nextValue2 = tempOutList[(pointIndex + 1) % tempOutList.Count];
                        // Direction on the outer list: if the node after the twin gets 1 or 2
                        // against the inner list, the walk goes backwards from the twin, otherwise
                        // forwards. Either way it continues until it comes back to the piece's
                        // first node.
                        if (IsInPloygon(tempInList, nextValue2) == 2 || IsInPloygon(tempInList, nextValue2) == 1)
                        {
                            nextValue2 = tempOutList[(pIndex - 1 + tempOutList.Count) % tempOutList.Count];
                            yInIndex2 = nextValue2.index;

                            while (!nextValue2.IsEqual(temCutPloygons[0]))
                            {
                                if (nextValue2.usedNum > 0)
                                {
                                    nextValue2.usedNum--;
                                    temCutPloygons.Add(nextValue2);
                                }
                                yInIndex2--;
                                yInIndex2 = (yInIndex2 + tempOutList.Count) % tempOutList.Count;
                                nextValue2 = tempOutList[yInIndex2];
                            }
                        }
                        else
                        {
                            yInIndex2 = nextValue2.index;
                            while (!nextValue2.IsEqual(temCutPloygons[0]))
                            {
                                if (nextValue2.usedNum > 0)
                                {
                                    nextValue2.usedNum--;
                                    temCutPloygons.Add(nextValue2);
                                }
                                yInIndex2++;
                                yInIndex2 = yInIndex2 % tempOutList.Count;
                                nextValue2 = tempOutList[yInIndex2];
                            }
                        }

                        // Same closing check as the other branches: the piece is kept only when
                        // every point gets a non-zero result against the outer list. The buffer is
                        // then cleared for the next piece.
                        List<Vector2> pointList = new List<Vector2>();
                        bool isUp = true;
                        for (int n = 0; n < temCutPloygons.Count; n++)
                        {
                            pointList.Add(temCutPloygons[n].position);
                            if (IsInPloygon(tempOutList, pointList[n]) == 0)
                            {
                                isUp = false;
                            }
                        }
                        if (isUp)
                        {
                            result2.Add(pointList);
                        }
                        temCutPloygons.Clear();
                    }
                }
                else if (temCutPloygons.Count == 0)
                {
                    // For any other return value, the node starts a piece if none is open, closes
                    // it when it matches the first node, or is appended.
                    if (node.usedNum > 0)
                    {
                        node.usedNum--;
                        temCutPloygons.Add(node);
                        if (node.isInterset)
                        {
                            VertexNode interset1 = GetAreaSamePoint(tempInList, node);
                            interset1.usedNum -= 1;
                        }
                    }
                    else
                    {
                        Debug.Log("_0001_" + node.position + "___以及被添加过.");
                    }
                }
                else if (node.IsEqual(temCutPloygons[0]))
                {
                    List<Vector2> pointList = new List<Vector2>();
                    bool isUp = true;
                    for (int n = 0; n < temCutPloygons.Count; n++)
                    {
                        pointList.Add(temCutPloygons[n].position);
                        if (IsInPloygon(tempOutList, pointList[n]) == 0)
                        {
                            isUp = false;
                        }
                    }
                    if (isUp)
                    {
                        result2.Add(pointList);
                    }
                    temCutPloygons.Clear();
                }
                else
                {
                    if (node.usedNum > 0)
                    {
                        node.usedNum--;
                        temCutPloygons.Add(node);
                        if (node.isInterset)
                        {
                            VertexNode interset1 = GetAreaSamePoint(tempInList, node);
                            interset1.usedNum -= 1;
                        }
                    }
                    else
                    {
                        Debug.Log("_0002_" + node.position + "___以及被添加过.");
                    }
                }
            }
            return result2;
        }

        /// <summary>
        /// 检查顶点集合里是否存在某顶点
        /// </summary>
        /// <param name="vertices"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool IsContainVertex(List<VertexNode> vertices, VertexNode node)
        {
            // Matches by VertexNode.IsEqual, so two separate node objects at the same position
            // count as one.
            for (int i = 0; i < vertices.Count; i++)
            {
                if (node.IsEqual(vertices[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 顶点集合中与node位置相同的顶点
        /// </summary>
        /// <param name="vertices"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        private VertexNode GetAreaSamePoint(List<VertexNode> vertices, VertexNode node)
        {
            // Returns the first node at the same position, or null. Callers lower usedNum on the
            // result directly, so every crossing node must have a twin in the other list.
            VertexNode temp = null;
            for (int i = 0; i < vertices.Count; i++)
            {
                if (node.IsEqual(vertices[i]))
                {
                    temp = vertices[i];
                    return temp;
                }
            }
            return null;
        }

        /// <summary>
        /// 点是否在多边形内部
        /// </summary>
        /// <param name="vertices"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        private int IsInPloygon(List<VertexNode> vertices, VertexNode node)
        {
            // Copies the node positions into a list for MathUtility.InPolygonOnLine and returns
            // its result unchanged. CutPloygon branches on 0, 1 and 2.
            List<Vector2> pointList = new List<Vector2>();
            for (int i = 0; i < vertices.Count; i++)
            {
                pointList.Add(vertices[i].position);
            }

            Vector2 point = node.position;
            return MathUtility.InPolygonOnLine(point, pointList);
        }

        /// <summary>
        /// 点是否在多边形内部
        /// </summary>
        /// <param name="vertices"></param>
        /// <param name="p0"></param>
        /// <returns></returns>
        private int IsInPloygon(List<VertexNode> vertices, Vector2 p0)
        {
            List<Vector2> pointList = new List<Vector2>();
            for (int i = 0; i < vertices.Count; i++)
            {
                pointList.Add(vertices[i].position);
            }
            return MathUtility.InPolygonOnLine(p0, pointList);
        }

        /// <summary>
        /// 把交点添加到对应的顶点中
        /// </summary>
        /// <param name="intersets"></param>
        /// <param name="points"></param>
        private List<VertexNode> AddPointToVertexNode(List<Vector2> intersets, List<Vector2> points)
        {
            // Turns a polygon into a node ring with the crossing points inserted. For each edge it
            // adds the start, the crossings on that edge sorted by distance from the start, and
            // the end, keeping each position once. For example, edge (0,0)-(10,0) with crossings
            // (7,0) and (2,0) yields (0,0), (2,0), (7,0), (10,0).
            List<VertexNode> result = new List<VertexNode>();
            for (int i = 0; i < points.Count; i++)
            {
                Vector2 startPoint0 = points[i];
                Vector2 endPoint1 = points[(i + 1) % points.Count];
                List<VertexNode> temp = new List<VertexNode>();
                for (int j = 0; j < intersets.Count; j++)
                {
                    if (KUIType.IsOnline(intersets[j], startPoint0, endPoint1))
                    {
                        VertexNode tem = new VertexNode(intersets[j]);
                        tem.isInterset = true;
                        temp.Add(tem);
                    }
                }
                VertexNode v_p0 = new VertexNode(startPoint0);
                VertexNode v_p1 = new VertexNode(endPoint1);
                // A corner that coincides with a crossing is flagged as a crossing itself. The
                // later crossing node at that position is then skipped as a duplicate.
                if (IsContainVertex(temp, v_p0))
                {
                    v_p0.isInterset = true;
                    v_p0.usedNum = 1;
                }
                else
                {
                    v_p0.isInterset = false;
                    v_p0.usedNum = 1;
                }
                if (IsContainVertex(temp, v_p1))
                {
                    v_p1.isInterset = true;
                    v_p1.usedNum = 1;
                }
                else
                {
                    v_p1.isInterset = false;
                    v_p1.usedNum = 1;
                }
                if (!IsContainVertex(result, v_p0))
                {
                    result.Add(v_p0);
                }
                temp.Sort((a, b) =>
                {
                    float aDis = Vector2.Distance(a.position, v_p0.position);
                    float bDis = Vector2.Distance(b.position, v_p0.position);
                    if (aDis > bDis)
                    {
                        return 1;
                    }
                    else if (aDis < bDis)
                    {
                        return -1;
                    }
                    return 0;
                });
                for (int k = 0; k < temp.Count; k++)
                {
                    if (!IsContainVertex(result, temp[k]))
                    {
                        // Crossing nodes get usedNum 1 only when they are actually added to the
                        // ring.
                        temp[k].usedNum = 1;
                        result.Add(temp[k]);
                    }
                }
                if (!IsContainVertex(result, v_p1))
                {
                    result.Add(v_p1);
                }
            }
            return result;
        }

        /// <summary>
        /// 包含但是点数不同
        /// </summary>
        /// <param name="r1"></param>
        /// <param name="r2"></param>
        /// <returns></returns>
        private bool IsInsertNotContain(DRegion r1, DRegion r2)
        {
            // False when either ring is empty; otherwise the result of KUIType.IsPolygonInsert on
            // the two position lists.
            if (r1.points.Count <= 0 || r2.points.Count <= 0)
            {
                return false;
            }
            List<Vector2> points1 = new List<Vector2>();
            List<Vector2> points2 = new List<Vector2>();
            for (int i = 0; i < r1.points.Count; i++)
            {
                points1.Add(r1.points[i].position);
            }
            for (int i = 0; i < r2.points.Count; i++)
            {
                points2.Add(r2.points[i].position);
            }
            if (KUIType.IsPolygonInsert(points1, points2))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 检查区域集合内是否有相互相交或包含
        /// </summary>
        /// <param name="regions"></param>
        /// <returns></returns>
        private bool HasInsertRegion(List<DRegion> regions)
        {
            // Checks every ordered pair, both i,j and j,i, because containment is one-sided. Fewer
            // than two regions gives false.
            for (int i = 0; i < regions.Count; i++)
            {
                for (int j = 0; j < regions.Count; j++)
                {
                    if (i == j)
                    {
                        continue;
                    }
                    if (IsInsertOrContain(regions[i], regions[j]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 是否有相交或包含
        /// </summary>
        /// <param name="r1"></param>
        /// <param name="r2"></param>
        /// <returns></returns>
        private bool IsInsertOrContain(DRegion r1, DRegion r2)
        {
            // True when either ring contains the other or KUIType.IsPolygonInsert reports them
            // crossing. Empty rings give false.
            if (r1.points.Count <= 0 || r2.points.Count <= 0)
            {
                return false;
            }
            List<Vector2> points1 = new List<Vector2>();
            List<Vector2> points2 = new List<Vector2>();
            for (int i = 0; i < r1.points.Count; i++)
            {
                points1.Add(r1.points[i].position);
            }
            for (int i = 0; i < r2.points.Count; i++)
            {
                points2.Add(r2.points[i].position);
            }
            if (KUIType.IsPolygonContain(points1, points2))
            {
                return true;
            }
            else if (KUIType.IsPolygonContain(points2, points1))
            {
                return true;
            }
            else if (KUIType.IsPolygonInsert(points1, points2))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 合并相交内轮廓
        /// </summary>
        /// <param name="r1"></param>
        /// <param name="r2"></param>
        /// <returns></returns>
        private DRegion InRegionMerge(DRegion r1, DRegion r2)
        {
            // An empty input falls back to the other ring, or to null when both are empty.
            if (r1.points.Count <= 0 && r2.points.Count <= 0)
            {
                return null;
            }
            if (r1.points.Count <= 0)
            {
                return r2;
            }
            if (r2.points.Count <= 0)
            {
                return r1;
            }
            DRegion result = null;
            List<Vector2> points1 = new List<Vector2>();
            List<Vector2> points2 = new List<Vector2>();
            List<Vector2> shapePoints = new List<Vector2>();
            for (int i = 0; i < r1.points.Count; i++)
            {
                points1.Add(r1.points[i].position);
            }
            for (int i = 0; i < r2.points.Count; i++)
            {
                points2.Add(r2.points[i].position);
            }

            // For nesting, the container is returned as the same object, not a copy, so
            // MergeRegion can remove and re-insert it.
            if (KUIType.IsPolygonContain(points1, points2))
            {
                return r1;
            }
            else if (KUIType.IsPolygonContain(points2, points1))
            {
                return r2;
            }
            else if (KUIType.IsPolygonInsert(points1, points2))
            {
                // The ring whose ModelUtility.GetMinPos point has the smaller x becomes po1, the
                // ring MergePoint starts tracing from.
                Vector2 rec1p0 = ModelUtility.GetMinPos(points1);
                Vector2 rec2p0 = ModelUtility.GetMinPos(points2);
                List<Vector2> po1 = new List<Vector2>();
                List<Vector2> po2 = new List<Vector2>();
                if (rec2p0.x < rec1p0.x)
                {
                    po1.AddRange(points2);
                    po2.AddRange(points1);
                }
                else
                {
                    po1.AddRange(points1);
                    po2.AddRange(points2);
                }

                // Both rings are brought to non-clockwise order by a full reversal, so [a,b,c]
                // becomes [c,b,a]. MergePoint then walks them in the same direction.
                bool isClockWise = KUIType.PointsClockwise(po1);
                if (isClockWise)
                {
                    List<Vector2> tempList = new List<Vector2>();
                    for (int index = po1.Count - 1; index >= 0; index--)
                    {
                        tempList.Add(po1[index]);
                    }
                    po1.Clear();
                    po1.AddRange(tempList);
                }

                bool isRClockWise = KUIType.PointsClockwise(po2);
                if (isRClockWise)
                {
                    List<Vector2> tempList = new List<Vector2>();
                    for (int index = po2.Count - 1; index >= 0; index--)
                    {
                        tempList.Add(po2[index]);
                    }
                    po2.Clear();
                    po2.AddRange(tempList);
                }

                shapePoints.AddRange(MergePoint(po1, po2));

                // Named from regionIndex, which is not raised here, so several merges in one
                // MergeRegion call produce the same name.
                result = new DRegion("in_r" + regionIndex, shapePoints);
                return result;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Traces the outline of two crossing rings by walking points1 edge by edge. When an edge
        /// has exactly one crossing with points2, it adds the crossing and follows points2 until
        /// one of its edges crosses points1, then adds that crossing and continues on points1. The
        /// walk stops when an edge ends at the first result point. Edges with more than one
        /// crossing are logged and treated as having none.
        /// </summary>
        private List<Vector2> MergePoint(List<Vector2> points1, List<Vector2> points2)
        {
            List<Vector2> result = new List<Vector2>();
            result.Add(points1[0]);
            Vector2 firstPoint = points1[0];
            int i1 = 0;
            int i2 = 0;
            while (!KUIType.IsEqual(firstPoint, points1[(i1 + 1) % points1.Count]))
            {
                Vector2 l1p0 = points1[i1];
                Vector2 l1p1 = points1[(i1 + 1) % points1.Count];

                bool hasinsert = false;

                // GetInsectPoint returns each crossing with the index of the points2 edge it lies
                // on. The single entry's index becomes i2.
                Dictionary<Vector2, int> point1 = KUIType.GetInsectPoint(l1p0, l1p1, points2);
                if (point1.Count == 1)
                {
                    hasinsert = true;
                }
                else if (point1.Count != 0)
                {
                    Debug.Log("InRegionMerge()/interset comput error");
                }
                if (hasinsert)
                {
                    Vector2 insertP0 = Vector2.zero;
                    foreach (KeyValuePair<Vector2, int> kv in point1)
                    {
                        i2 = kv.Value;
                        insertP0 = kv.Key;
                    }
                    result.Add(insertP0);
                    Vector2 l2p0 = points2[i2];
                    Vector2 l2p1 = points2[(i2 + 1) % points2.Count];
                    // A crossing exactly at the end of the points2 edge steps one edge further, so
                    // the next vertex taken is not the crossing again.
                    if (KUIType.IsEqual(insertP0, l2p1))
                    {
                        i2++;
                        l2p1 = points2[(i2 + 1) % points2.Count];
                    }
                    // KUIType.IsContain keeps any vertex from being added twice.
                    if (!KUIType.IsContain(result, l2p1))
                    {
                        result.Add(l2p1);
                    }
                    i2++;
                    while (true)
                    {
                        // Wraps i2 to the start of points2.
                        if (i2 == points2.Count)
                        {
                            i2 = 0;
                        }
                        Vector2 t2p0 = points2[i2];
                        Vector2 t2p1 = points2[(i2 + 1) % points2.Count];
                        hasinsert = false;

                        Dictionary<Vector2, int> point2 = KUIType.GetInsectPoint(t2p0, t2p1, points1);
                        if (point2.Count == 1)
                        {
                            hasinsert = true;
                        }
                        else if (point2.Count != 0)
                        {
                            Debug.Log("InRegionMerge()/interset comput error");
                        }
                        if (hasinsert)
                        {
                            Vector2 insertP1 = Vector2.zero;
                            foreach (KeyValuePair<Vector2, int> kv in point2)
                            {
                                i1 = kv.Value;
                                insertP1 = kv.Key;
                            }
                            result.Add(insertP1);
                            Vector2 tt1p0 = points1[i1];
                            Vector2 tt1p1 = points1[(i1 + 1) % points1.Count];
                            if (KUIType.IsEqual(insertP0, l2p1))
                            {
                                i2++;
                                l2p1 = points2[(i2 + 1) % points2.Count];
                            }
                            if (!KUIType.IsContain(result, tt1p1))
                            {
                                result.Add(tt1p1);
                            }
                            i1++;
                            // i1 is held at the last index instead of wrapping.
                            if (i1 >= points1.Count)
                            {
                                i1 = points1.Count - 1;
                            }
                            break;
                        }
                        else
                        {
                            if (!KUIType.IsContain(result, t2p1))
                            {
                                result.Add(t2p1);
                            }
                            i2++;
                        }
                    }
                }
                else
                {
                    if (!KUIType.IsContain(result, l1p1))
                    {
                        result.Add(l1p1);
                    }
                    i1++;
                }
                // Ends when the edge just walked finishes at the starting point.
                if (KUIType.IsEqual(l1p1, result[0]))
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 获得点名称的索引值
        /// </summary>
        /// <returns></returns>
        private int GetPointMaxIndex()
        {
            // Takes the next number from the last name in allDpoints, not the highest one: a last
            // name of p12 gives 13, and an empty list gives 0. The name must be one character
            // followed by an integer, or int.Parse throws.
            if (allDpoints.Count <= 0)
            {
                return 0;
            }
            else
            {
                string name = allDpoints[allDpoints.Count - 1].name;
                int newIndex = int.Parse(name.Substring(1, name.Length - 1)) + 1;
                return newIndex;
            }
        }

        /// <summary>
        /// 增益切线向量
        /// </summary>
        private void SaveTangleDir(ref Vector2 tangent, Vector2 origionStart, Vector2 nowStart, Vector2 end)
        {
            // Moves a curve handle with its edge when the start point moves. The handle's offset
            // from the old start is split into distance along the edge and distance across it.
            // Both are reapplied from the new start, along the new edge direction, on the same
            // side. For example, with start (0,0), end (10,0) and handle (3,2), moving the start
            // to (-10,0) puts the handle at (-7,2).
            Vector2 v1 = tangent - origionStart;

            Vector2 v2 = end - origionStart;
            // n is the z-only cross product of the edge and handle directions, and its sign
            // records the side. Cross(n, v4) rebuilds a perpendicular on that side of the new
            // edge. A handle lying on the edge gives a zero n, so the handle ends up on the edge.
            Vector3 n = Vector3.Cross(v2.normalized, v1.normalized);

            float dis1 = Mathf.Abs(Vector2.Dot(v1, v2.normalized));
            Vector2 p0 = origionStart + v2.normalized * (dis1);

            Vector2 v3 = tangent - p0;
            float dis2 = Mathf.Abs(Vector2.Dot(v3, v3.normalized));

            Vector2 v4 = end - nowStart;
            Vector2 f = Vector3.Cross(n, v4);

            Vector2 p1 = nowStart + v4.normalized * dis1;
            Vector2 p2 = p1 + f.normalized * dis2;

            tangent = p2;
        }

        private void SaveTangleReverseDir(ref Vector2 tangent, Vector2 origionEnd, Vector2 nowEnd, Vector2 start)
        {
            // Same rebuild for a handle measured from the fixed start toward an end that moved.
            // The along-edge distance from start and the side are kept, and the edge direction
            // becomes start to nowEnd.
            Vector2 v1 = tangent - start;

            Vector2 v2 = origionEnd - start;
            Vector3 n = Vector3.Cross(v2.normalized, v1.normalized);

            float dis1 = Mathf.Abs(Vector2.Dot(v1, v2.normalized));
            Vector2 p0 = start + v2.normalized * (dis1);
            Vector2 v3 = tangent - p0;
            float dis2 = Mathf.Abs(Vector2.Dot(v3, v3.normalized));
            Vector2 v4 = nowEnd - start;
            Vector2 f = Vector3.Cross(n, v4);
            Vector2 p1 = start + v4.normalized * dis1;
            Vector2 p2 = p1 + f.normalized * dis2;

            tangent = p2;
        }
        /// <summary>
        /// 移动点位是否收到了阻碍
        /// </summary>
        /// <param name="line"></param>
        /// <param name="r1"></param>
        /// <param name="nonColliders"></param>
        /// <returns></returns>
        private bool IsLineColliderPoints(DLine line, DRegion r1, List<DPoint> nonColliders, Vector2 origin, ref DPoint movePoint)
        {
            // Drops a perpendicular from each region vertex outside nonColliders onto the line.
            // When the foot lies between the ends on both axes and distance times minUite is at
            // most collerDis, movePoint is put back at origin and true is returned. For example,
            // with line (0,0)-(10,0) and vertex (5,500), the foot is (5,0), the distance 500
            // scales to 0.5, and the move is blocked.
            DPoint p0 = line.p0;
            DPoint p1 = line.p1;
            Vector2 a = p0.position;
            Vector2 b = p1.position;
            for (int i = 0; i < r1.points.Count; i++)
            {
                DPoint p = r1.points[i];
                if (!nonColliders.Contains(p))
                {
                    Vector2 m_Normal = (p1.position - p0.position).normalized;
                    Vector2 cir = p.position - p0.position;
                    float l = Vector2.Dot(cir, m_Normal);
                    Vector2 pedal = p0.position + m_Normal * l;
                    Vector2 v0 = pedal - p0.position;
                    Vector2 v1 = pedal - p1.position;
                    // Both products being non-positive means the foot lies within the segment's x
                    // and y span.
                    if (v0.x * v1.x <= 0 && v0.y * v1.y <= 0)
                    {
                        Vector2 v = p.position - pedal;
                        float distance = Vector2.Dot(v, v.normalized);
                        float uiteTemp = distance * minUite;
                        if (uiteTemp <= collerDis)
                        {
                            movePoint.position = origin;
                            return true;
                        }
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Moves the point first, then runs checks against its own ring only, each restoring the
        /// old position when it fails. It fails if the point comes too close to an edge not
        /// touching it, or one of its lines crosses another ring edge. It also fails if another
        /// vertex comes too close to one of its lines, or the angle between one of its lines and a
        /// neighbouring edge is 5 degrees or less.
        /// </summary>
        public void MovePoint(DPoint dPoint, Vector2 pos)
        {
            DRegion dRegion = GetRegion(dPoint);
            if (dRegion == null)
            {
                return;
            }
            // Saved so every failed check can put the point back.
            Vector2 origion = dPoint.position;
            dPoint.position = pos;
            bool hasCollider = false;
            List<DLine> lines = dPoint.connectLine;
            int count = dRegion.points.Count;
            for (int i = 0; i < count; i++)
            {
                DPoint p0 = dRegion.points[i % count];
                DPoint p1 = dRegion.points[(i + 1) % count];
                // Edges that end at the moved point are skipped, and lines.Contains skips any
                // other line the point is connected to.
                if (dPoint != p0 && dPoint != p1)
                {
                    DLine line = p0.GetLine(p1);
                    if (!lines.Contains(line))
                    {
                        Vector2 m_Normal = (p1.position - p0.position).normalized;
                        Vector2 cir = dPoint.position - p0.position;
                        float l = Vector2.Dot(cir, m_Normal);
                        Vector2 pedal = p0.position + m_Normal * l;
                        Vector2 v0 = pedal - p0.position;
                        Vector2 v1 = pedal - p1.position;
                        if (v0.x * v1.x <= 0 && v0.y * v1.y <= 0)
                        {
                            Vector2 v = dPoint.position - pedal;
                            float distance = Vector2.Dot(v, v.normalized);
                            float uiteTemp = distance * minUite;
                            if (uiteTemp <= collerDis)
                            {
                                dPoint.position = origion;
                                hasCollider = true;
                                break;
                            }
                        }
                    }
                }
            }
            if (!hasCollider)
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    DLine m_Line = lines[i];
                    // Positions are scaled before the crossing test. Edges that share an end with
                    // the moved line are left out by exact comparison of the scaled values.
                    Vector2 m_Start = m_Line.p0.position * minUite;
                    Vector2 m_End = m_Line.p1.position * minUite;
                    for (int j = 0; j < dRegion.points.Count; j++)
                    {
                        DLine r1_Line = dRegion.points[j].GetLine(dRegion.points[(j + 1) % dRegion.points.Count]);
                        Vector2 l0 = r1_Line.p0.position * minUite;
                        Vector2 l1 = r1_Line.p1.position * minUite;
                        if (r1_Line != m_Line && dRegion == GetRegion(r1_Line.p0) && m_Start != l0 && m_Start != l1 && m_End != l0 && m_End != l1)
                        {
                            Vector2 insertPoint = Vector2.zero;
                            if (MathUtility.IntersectLineSegment(m_Start, m_End, l0, l1, out insertPoint))
                            {
                                dPoint.position = origion;
                                hasCollider = true;
                                break;
                            }
                        }
                    }
                }
            }
            if (!hasCollider)
            {
                List<DPoint> norCollider = new List<DPoint>();
                for (int s = 0; s < lines.Count; s++)
                {
                    // Each of the point's lines excludes only its own two ends from the nearness
                    // test.
                    norCollider.Clear();
                    DLine r1_Line = lines[s];
                    DPoint p0 = r1_Line.p0;
                    DPoint p1 = r1_Line.p1;

                    if (!norCollider.Contains(p0))
                    {
                        norCollider.Add(p0);
                    }
                    if (!norCollider.Contains(p1))
                    {
                        norCollider.Add(p1);
                    }
                    hasCollider = IsLineColliderPoints(r1_Line, dRegion, norCollider, origion, ref dPoint);
                    if (hasCollider)
                    {
                        // IsLineColliderPoints has already restored the position.
                        break;
                    }
                    if (!hasCollider)
                    {
                        for (int i = 0; i < dRegion.points.Count; i++)
                        {
                            DLine m_Line = dRegion.points[i].GetLine(dRegion.points[(i + 1) % dRegion.points.Count]);
                            if (m_Line != r1_Line)
                            {
                                DPoint start = m_Line.p0;
                                DPoint end = m_Line.p1;
                                // Measures the angle at the shared vertex between this line and a
                                // ring edge that starts or ends at either of its ends. For
                                // example, two edges leaving a vertex 3 degrees apart block the
                                // move.
                                if (start == p0)
                                {
                                    Vector2 v1 = p1.position - p0.position;
                                    Vector2 v2 = end.position - p0.position;
                                    float angle = Vector2.Angle(v1, v2);
                                    if (angle <= minIncludeAngle)
                                    {
                                        dPoint.position = origion;
                                        hasCollider = true;
                                        break;
                                    }
                                }
                                else if (start == p1)
                                {
                                    Vector2 v1 = p0.position - p1.position;
                                    Vector2 v2 = end.position - p1.position;
                                    float angle = Vector2.Angle(v1, v2);
                                    if (angle <= minIncludeAngle)
                                    {
                                        dPoint.position = origion;
                                        hasCollider = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    if (end == p0)
                                    {
                                        Vector2 v1 = p1.position - p0.position;
                                        Vector2 v2 = start.position - p0.position;
                                        float angle = Vector2.Angle(v1, v2);
                                        if (angle <= minIncludeAngle)
                                        {
                                            dPoint.position = origion;
                                            hasCollider = true;
                                            break;
                                        }
                                    }
                                    else if (end == p1)
                                    {
                                        Vector2 v1 = p0.position - p1.position;
                                        Vector2 v2 = start.position - p1.position;
                                        float angle = Vector2.Angle(v1, v2);
                                        if (angle <= minIncludeAngle)
                                        {
                                            dPoint.position = origion;
                                            hasCollider = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (!hasCollider)
            {
                // Handles are updated and MODIFY is sent only when a point handler is registered;
                // the region event is checked separately.
                if (onPoint != null)
                {
                    for (int k = 0; k < lines.Count; k++)
                    {
                        DLine line = lines[k];
                        if (line.p0 == dPoint)
                        {
                            // When the point is p0, leftTanget is rebuilt with SaveTangleDir from
                            // the moved start and rightTanget with SaveTangleReverseDir toward the
                            // moved end. The p1 case swaps the roles.
                            Vector2 leftTangent = line.leftTanget;
                            SaveTangleDir(ref leftTangent, origion, dPoint.position, line.p1.position);
                            line.leftTanget = leftTangent;

                            Vector2 rightTangent = line.rightTanget;
                            SaveTangleReverseDir(ref rightTangent, origion, dPoint.position, line.p1.position);
                            line.rightTanget = rightTangent;
                        }
                        else if (line.p1 == dPoint)
                        {
                            Vector2 rightTangent = line.rightTanget;
                            SaveTangleDir(ref rightTangent, origion, dPoint.position, line.p0.position);
                            line.rightTanget = rightTangent;

                            Vector2 leftTangent = line.leftTanget;
                            SaveTangleReverseDir(ref leftTangent, origion, dPoint.position, line.p0.position);
                            line.leftTanget = leftTangent;
                        }
                    }
                    onPoint(dPoint, EventType.MODIFY);
                }
                if (onRegion != null)
                {
                    onRegion(dRegion, EventType.MODIFY);
                }
            }
        }

        /// <summary>
        /// Matches by reference, checking the outline first and then each ring in InAreas. Returns
        /// null when there is no outline or the point is in none of them.
        /// </summary>
        public DRegion GetRegion(DPoint point)
        {
            if (outRegion == null)
            {
                return null;
            }
            for (int i = 0; i < outRegion.points.Count; i++)
            {
                DPoint curpoint = outRegion.points[i];
                if (curpoint == point)
                {
                    return outRegion;
                }
            }

            for (int j = 0; j < outRegion.InAreas.Count; j++)
            {
                DRegion region = outRegion.InAreas[j];
                for (int i = 0; i < region.points.Count; i++)
                {
                    DPoint curpoint = region.points[i];
                    if (curpoint == point)
                    {
                        return region;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// With one line, the tangent on the point's side of that line is set. With two, isLeft
        /// picks the line. If connectLine[0] starts at the point, left sets line1.rightTanget and
        /// right sets line0.leftTanget; otherwise left sets line0.rightTanget and right sets
        /// line1.leftTanget.
        /// </summary>
        public void ModifyLineTangent(DPoint dPoint, Vector2 pos, bool isLeft)
        {
            if (dPoint.connectLine.Count == 1)
            {
                DLine dLine = dPoint.connectLine[0];
                if (dLine.p0 == dPoint)
                {
                    dLine.leftTanget = pos;
                    onLine(dLine, EventType.LeftTangle);
                }
                else
                {
                    dLine.rightTanget = pos;
                    onLine(dLine, EventType.RightTangle);
                }
            }
            else if (dPoint.connectLine.Count == 2)
            {
                DLine line0 = dPoint.connectLine[0];
                DLine line1 = dPoint.connectLine[1];
                if (line0.p0 == dPoint)
                {
                    if (isLeft)
                    {
                        line1.rightTanget = pos;
                        onLine(line1, EventType.RightTangle);
                    }
                    else
                    {
                        line0.leftTanget = pos;
                        onLine(line0, EventType.LeftTangle);
                    }
                }
                else
                {
                    if (isLeft)
                    {
                        line0.rightTanget = pos;
                        onLine(line0, EventType.RightTangle);
                    }
                    else
                    {
                        line1.leftTanget = pos;
                        onLine(line1, EventType.LeftTangle);
                    }
                }
            }
            // Always announces the outline as modified, even when the point belongs to an inner
            // ring, or has another number of lines so nothing was set.
            onRegion(outRegion, EventType.MODIFY);
        }
        /// <summary>
        /// 删除场景中的一个顶点，同时删除对应的一条线段,并根据isAdd判断是否加入回删云
        /// </summary>
        /// <param name="point"></param>
        public void DeletePoint(DPoint point, bool isAdd = true, DLine dline = null)
        {
            // Refuses points not in the plan and rings of three or fewer points, so a ring never
            // drops below a triangle.
            DRegion r = GetRegion(point);
            if (r == null)
            {
                return;
            }
            int count = r.points.Count;
            if (count <= 3)
            {
                return;
            }
            DLine line = null;
            for (int i = 0; i < r.points.Count; i++)
            {
                DPoint curPoint = r.points[i % count];
                if (curPoint == point)
                {
                    // The neighbours wrap: deleting index 0 of [A,B,C,D] joins D to B with a line
                    // named DB. When isAdd is false, the caller supplies that line through dline
                    // instead.
                    int frontIndex = i - 1 < 0 ? count - 1 : i - 1;
                    DPoint frontPoint = r.points[frontIndex % count];
                    DPoint endPoint = r.points[(i + 1) % count];
                    if (isAdd)
                    {
                        string name = frontPoint.name + endPoint.name;
                        line = new DLine(name, frontPoint, endPoint);
                    }
                    else
                    {
                        line = dline;
                    }

                    this.AddToAllLines(line);

                    frontPoint.AddConnectLine(line);
                    endPoint.AddConnectLine(line);

                    this.onLine(line, EventType.ADD);
                    break;
                }
            }

            // Each old line is dropped from the other end's connected lines and from the flat
            // list. The point's own list is cleared only after the loop.
            for (var i = 0; i < point.connectLine.Count; i++)
            {
                var curLine = point.connectLine[i];
                DPoint l0 = curLine.p0;
                DPoint l1 = curLine.p1;
                if (point != l0)
                {
                    l0.RemoveConnectLine(curLine);
                    RemoveFromAllLines(curLine);
                    this.onLine(curLine, EventType.DELETE);
                }
                else if (point != l1)
                {
                    l1.RemoveConnectLine(curLine);
                    RemoveFromAllLines(curLine);
                    this.onLine(curLine, EventType.DELETE);
                }

            }
            // The point event comes after the line events, and the region MODIFY comes last.
            this.onPoint(point, EventType.DELETE);
            point.connectLine.Clear();
            this.RemoveFromAllPoints(point);
            r.points.Remove(point);
            this.onRegion(r, EventType.MODIFY);
            if (isAdd)
            {
                // The undo entry receives the bridging line made above along with the deleted
                // point.
                DUndoManage.Instance.RecordPointExecute(point, UndoType.DeletePoint, Vector2.zero, Vector2.zero, line);
            }
        }

        /// <summary>
        /// 在线段上添加一个顶点
        /// </summary>
        /// <param name="dLine"></param>
        public void AddPoint(DLine dLine, Vector2 pos)
        {
            // Projects the click onto the line and splits the line there. For example, with p0
            // (0,0), p1 (10,0) and pos (4,3), vdim is 4, the point is (4,0) and dis is 10, so it
            // is accepted. pos (0.05,2) gives vdim 0.05, within judgEsp of p0, and is rejected.
            Vector2 p0 = dLine.p0.position;
            Vector2 p1 = dLine.p1.position;

            Vector2 v01 = p1 - p0;
            Vector2 direction = v01.normalized;

            Vector2 v = pos - p0;
            //投影到线段方向上的长度
            float vdim = Vector2.Dot(v, direction);

            Vector2 point = p0 + vdim * direction;

            float dis = Vector2.Dot(v01, direction);
            if (Mathf.Abs(vdim) < judgEsp || Mathf.Abs(vdim - dis) < judgEsp)
            {
                Debug.Log(this.GetType() + "/AddPoint()/add point overlap endpoint of line.");
                return;
            }
            Vector2 pos2 = point;

            // The name is taken before the region check, but nothing changes if the line's p0 is
            // not in the plan.
            int infoIndex = GetPointMaxIndex();
            string newName = "p" + infoIndex;
            DPoint point2 = new DPoint(newName, pos2);

            DRegion rr0 = GetRegion(dLine.p0);
            if (rr0 == null)
            {
                return;
            }
            this.onPoint(point2, EventType.ADD);
            this.AddToAllPoints(point2);
            // Recorded with the original line before that line is replaced.
            DUndoManage.Instance.RecordPointExecute(point2, UndoType.ADDPoint, Vector2.zero, Vector2.zero, dLine);

            DPoint p0Point = dLine.p0;
            DPoint p1Point = dLine.p1;
            p0Point.RemoveConnectLine(dLine);
            p1Point.RemoveConnectLine(dLine);
            int pointCount = rr0.points.Count;
            int index = 0;
            // Finds where the new point goes. If the endpoint found first is followed by the
            // other, the point goes right after it; otherwise the line is the wrap-around edge and
            // the point is appended. For example, in [A,B,C,D], line B-C gives index 2. Line D-A
            // meets A first and D does not follow it, so index is 4 and the point goes after D.
            for (int i = 0; i < pointCount; i++)
            {
                DPoint tempPoint = rr0.points[i];
                if (p0Point == tempPoint)
                {
                    if (p1Point == rr0.points[(i + 1) % pointCount])
                    {
                        index = i + 1;
                    }
                    else
                    {
                        index = pointCount;
                    }
                    break;
                }
                else if (p1Point == tempPoint)
                {
                    if (p0Point == rr0.points[(i + 1) % pointCount])
                    {
                        index = i + 1;
                    }
                    else
                    {
                        index = pointCount;
                    }

                    // Swapped so p0Point is the endpoint found first in the ring, and line0 runs
                    // from it to the new point.
                    p0Point = dLine.p1;
                    p1Point = dLine.p0;
                    break;
                }
            }

            // The old line is announced deleted before the two halves are announced added.
            this.onLine(dLine, EventType.DELETE);
            this.RemoveFromAllLines(dLine);


            string name0 = p0Point.name + point2.name;
            DLine line0 = new DLine(name0, p0Point, point2);

            p0Point.AddConnectLine(line0);
            point2.AddConnectLine(line0);

            //给两个线段重新赋值
            this.onLine(line0, EventType.ADD);
            this.AddToAllLines(line0);


            string name1 = point2.name + p1Point.name;
            DLine line1 = new DLine(name1, point2, p1Point);

            p1Point.AddConnectLine(line1);
            point2.AddConnectLine(line1);

            this.onLine(line1, EventType.ADD);
            this.AddToAllLines(line1);

            // Appends when index is at or past the end, and inserts otherwise.
            if (rr0.points.Count <= index)
            {
                rr0.points.Add(point2);
            }
            else
            {
                rr0.points.Insert(index, point2);
            }

            this.onRegion(rr0, EventType.MODIFY);
        }

        /// <summary>
        /// Reinserts a given point on a line without projection, renaming or an undo record. The
        /// insertion index and the split into two lines follow the overload above.
        /// </summary>
        public void AddPoint(DPoint dPoint, DLine dLine)
        {
            DRegion r0 = GetRegion(dLine.p0);
            if (r0 == null)
            {
                return;
            }
            this.onPoint(dPoint, EventType.ADD);
            this.AddToAllPoints(dPoint);

            DPoint p0Point = dLine.p0;
            DPoint p1Point = dLine.p1;
            p0Point.RemoveConnectLine(dLine);
            p1Point.RemoveConnectLine(dLine);
            int pointCount = r0.points.Count;
            int index = 0;
            for (int i = 0; i < pointCount; i++)
            {
                DPoint tempPoint = r0.points[i];
                if (p0Point == tempPoint)
                {
                    if (p1Point == r0.points[(i + 1) % pointCount])
                    {
                        index = i + 1;
                    }
                    else
                    {
                        index = pointCount;
                    }
                    break;
                }
                else if (p1Point == tempPoint)
                {
                    if (p0Point == r0.points[(i + 1) % pointCount])
                    {
                        index = i + 1;
                    }
                    else
                    {
                        index = pointCount;
                    }

                    p0Point = dLine.p1;
                    p1Point = dLine.p0;
                    break;
                }
            }

            this.onLine(dLine, EventType.DELETE);
            this.RemoveFromAllLines(dLine);


            string name0 = p0Point.name + dPoint.name;
            DLine line0 = new DLine(name0, p0Point, dPoint);

            p0Point.AddConnectLine(line0);
            dPoint.AddConnectLine(line0);

            //给两个线段重新赋值
            this.onLine(line0, EventType.ADD);
            this.AddToAllLines(line0);


            string name1 = dPoint.name + p1Point.name;
            DLine line1 = new DLine(name1, dPoint, p1Point);

            p1Point.AddConnectLine(line1);
            dPoint.AddConnectLine(line1);

            this.onLine(line1, EventType.ADD);
            this.AddToAllLines(line1);

            if (r0.points.Count <= index)
            {
                r0.points.Add(dPoint);
            }
            else
            {
                r0.points.Insert(index, dPoint);
            }

            this.onRegion(r0, EventType.MODIFY);
        }
    }
}
