/*
 * Exercises the KT board editor through the RegionManage and DUndoManage singletons, then the mesh
 * builder and the geometry helpers under them. Each editor test starts from FreshEditor, which
 * resets both singletons and the shared events list and re-registers the static point, line and
 * region handlers, so tests can assert on event strings such as "point p2 MODIFY". The outline
 * tests draw a rectangle, edit points, tangents or holes, and then check ring positions, undo and
 * redo, and MergeRegion results. The later tests call BaseKTModel, MathUtility and CRUtility
 * directly on point lists built with V.
 */
using System.Collections.Generic;
using System.Linq;
using DorbeLix;
using FenvoVan;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using Xunit;

// KT board outline (RegionManage, DUndoManage), its mesh (BaseKTModel) and the geometry under them.
[Collection("engine")]
public class KTModelTests
{
    /// <summary>
    /// Shared by every test in the class. The handlers append "kind name EventType" strings here,
    /// and FreshEditor clears the list so that assertions only see the current test's events.
    /// </summary>
    static readonly List<string> events = new List<string>();

    /// <summary>
    /// Clears RegionManage and the undo stack before anything is recorded, so the first undo in a
    /// test can reach an empty board. Each handler is removed before it is added again, so the
    /// singleton, which lives across tests, does not end up holding the same handler twice.
    /// </summary>
    internal static RegionManage FreshEditor()
    {
        RegionManage rm = RegionManage.Instance;
        rm.InitData();
        DUndoManage.Instance.Clear();
        events.Clear();
        rm.UnRegisterPointEvent(OnPoint);
        rm.UnRegisterLineEvent(OnLine);
        rm.UnRegisterRegionEvent(OnRegion);
        rm.RegisterPointEvent(OnPoint, "test");
        rm.RegisterLineEvent(OnLine, "test");
        rm.RegisterRegionEvent(OnRegion, "test");
        return rm;
    }

    static void OnPoint(DPoint p, EventType t) { events.Add("point " + p.name + " " + t); }
    static void OnLine(DLine l, EventType t) { events.Add("line " + l.name + " " + t); }
    static void OnRegion(DRegion r, EventType t) { events.Add("region " + r.name + " " + t); }

    /// <summary>
    /// From corners (0,0) and (4000,3000), the outline ring comes out as
    /// (0,3000),(0,0),(4000,0),(4000,3000), as the first test asserts.
    /// </summary>
    static RegionManage DrawRect(Vector2 a, Vector2 b)
    {
        RegionManage rm = FreshEditor();
        rm.SetRectStart(a);
        rm.SetOutRectPoint(a, b);
        return rm;
    }

    /// <summary>
    /// Point positions in the region's ring order.
    /// </summary>
    static List<Vector2> Ring(DRegion r) { return r.points.Select(p => p.position).ToList(); }

    /// <summary>
    /// Pairs a flat list of numbers into points, so V(0,0,4,0) gives (0,0),(4,0). An odd count of
    /// numbers would read past the end of the array.
    /// </summary>
    static List<Vector2> V(params float[] xy)
    {
        var l = new List<Vector2>();
        for (int i = 0; i < xy.Length; i += 2) l.Add(new Vector2(xy[i], xy[i + 1]));
        return l;
    }

    [Fact]
    public void Outline_PointEdits_UndoAndRedo()
    {
        RegionManage rm = DrawRect(new Vector2(0, 0), new Vector2(4000, 3000));
        List<Vector2> rect = V(0, 3000, 0, 0, 4000, 0, 4000, 3000);
        Assert.Equal(rect, Ring(rm.outRegion));
        Assert.Equal(4, rm.allDlines.Count);

        // The line from (0,0) to (4000,0), which is the bottom edge.
        DLine bottom = rm.outRegion.points[1].GetLine(rm.outRegion.points[2]);
        // The requested point (2000,100) lands at (2000,0) in the ring, on the line itself. It is
        // named p4 because the corners already hold p0 to p3.
        rm.AddPoint(bottom, new Vector2(2000, 100));
        DPoint added = rm.outRegion.points[2];
        Assert.Equal("p4", added.name);
        Assert.Equal(V(0, 3000, 0, 0, 2000, 0, 4000, 0, 4000, 3000), Ring(rm.outRegion));

        rm.MovePoint(added, new Vector2(2000, -1500));
        // The move is put on the undo stack explicitly, with its old position (2000,0) and its new
        // one, so that it counts as one of the three undos below.
        DUndoManage.Instance.RecordPointExecute(added, UndoType.MovePoint, new Vector2(2000, 0), added.position);
        // Removes the corner (4000,3000). The line count stays at 4 because the ring drops from
        // five points to four.
        rm.DeletePoint(rm.outRegion.points[4]);
        List<Vector2> edited = V(0, 3000, 0, 0, 2000, -1500, 4000, 0);
        Assert.Equal(edited, Ring(rm.outRegion));
        Assert.Equal(4, rm.allDlines.Count);

        // Three undos reverse the delete, the recorded move and the add. A fourth undo removes the
        // drawn rectangle itself.
        for (int i = 0; i < 3; i++) Assert.True(DUndoManage.Instance.Undo());
        Assert.Equal(rect, Ring(rm.outRegion));
        Assert.True(DUndoManage.Instance.Undo());
        Assert.Null(rm.outRegion);
        Assert.False(DUndoManage.Instance.IsCanUndo());

        while (DUndoManage.Instance.Redo()) { }
        Assert.Equal(edited, Ring(rm.outRegion));
        Assert.Equal(4, rm.allDpoints.Count);
        // Undoing only the last step brings back the deleted corner, giving five points.
        Assert.True(DUndoManage.Instance.Undo());
        Assert.Equal(5, rm.outRegion.points.Count);
    }

    // Two left clicks on empty board space with the rectangle tool draw the board outline.
    [Fact]
    public void RectangleTool_TwoClicksOnEmptySpace_DrawTheOutline()
    {
        Host.Reset();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        FindUIObject.kTLeftPlaneManage = new GameObject("KTLeftPlane").AddComponent<KTLeftPlaneManage>();
        FindUIObject.kTLeftPlaneManage.tipControllNode = new GameObject("TipControllNode");
        FindUIObject.ktScreenRect = new GameObject("KTScreen", typeof(RectTransform)).GetComponent<RectTransform>();
        FindUIObject.ktPointRect = FindUIObject.ktScreenRect;
        ((GameObject)Resources.Load("KTModel/Prefabes/PLP/ScaleRectFrame")).AddComponent<RectScaleFrame>();
        KLinePlaneManage tool = new GameObject("KLinePlaneManage").AddComponent<KLinePlaneManage>();
        // Advances one frame with the tool in place, before the editor is reset.
        Host.Step();
        RegionManage rm = FreshEditor();
        // The tool's own handlers are detached, so only the test handlers listen to this editor.
        rm.UnRegisterPointEvent(tool.OnPointEvent);
        rm.UnRegisterLineEvent(tool.OnLineEvent);
        rm.UnRegisterRegionEvent(tool.OnPlaneEvent);
        KLinePlaneManage.curTexture = new Texture2D(32, 32);
        KLinePlaneManage.InitDrawRect();

        // Each corner gets a press and then a release, with one frame stepped after each.
        foreach (Vector2 corner in new[] { new Vector2(100, 100), new Vector2(180, 160) })
        {
            Host.SetMousePosition(corner);
            Host.SetMouseButton(0, true);
            Host.Step();
            Host.SetMouseButton(0, false);
            Host.Step();
        }

        Assert.NotNull(rm.outRegion);
        // The two screen clicks yield a 4000 by 3000 outline, an area of 12,000,000 within one
        // decimal place.
        Assert.Equal(4000f * 3000f, MathUtility.CalculateArea(Ring(rm.outRegion)), 1);
    }

    [Fact]
    public void MovePoint_TooCloseToAnotherEdge_StaysPut()
    {
        RegionManage rm = DrawRect(new Vector2(0, 0), new Vector2(4000, 3000));
        DPoint corner = rm.outRegion.points[2];
        // The target (4000,2500) lies 500 below the top-right corner, on the right edge. The move
        // is refused, the position is kept and no MODIFY event is raised.
        rm.MovePoint(corner, new Vector2(4000, 2500));
        Assert.Equal(new Vector2(4000, 0), corner.position);
        Assert.DoesNotContain("point p2 MODIFY", events);
    }

    [Fact]
    public void CurvedLine_IsSampledIntoMergedOutline()
    {
        RegionManage rm = DrawRect(new Vector2(0, 0), new Vector2(4000, 3000));
        DPoint p1 = rm.outRegion.points[1];
        // Sets the left tangent of the line from p1 to p2 and reports it as a LeftTangle event on
        // that line.
        rm.ModifyLineTangent(p1, new Vector2(1000, -1000), false);
        DLine bottom = p1.GetLine(rm.outRegion.points[2]);
        Assert.Equal(new Vector2(1000, -1000), bottom.leftTanget);
        Assert.Contains("line p1p2 LeftTangle", events);

        DRegion merged = rm.MergeRegion();
        List<Vector2> outline = Ring(merged);
        // The curved bottom edge adds segmentNum - 1 sampled points between its two corners, while
        // the straight edges add none.
        Assert.Equal(4 + KUIType.segmentNum - 1, outline.Count);
        // A tangent pointing down makes the sampled edge bulge below y = 0, which enlarges the
        // area past 4000 × 3000.
        Assert.True(outline.Min(p => p.y) < -100);
        Assert.True(MathUtility.CalculateArea(outline) > 4000 * 3000);
    }

    // The edge from the last corner back to the first is sampled like any other.
    [Fact]
    public void CurvedClosingLine_IsSampledIntoMergedOutline()
    {
        RegionManage rm = DrawRect(new Vector2(0, 0), new Vector2(4000, 3000));
        DLine closing = rm.outRegion.points[3].GetLine(rm.outRegion.points[0]);
        // The tangents are set on the line directly, so no event fires. MergeRegion still reads
        // them.
        closing.leftTanget = new Vector2(-1000, 2000);
        closing.rightTanget = new Vector2(-1000, 1000);

        List<Vector2> outline = Ring(rm.MergeRegion());
        Assert.Equal(4 + KUIType.segmentNum - 1, outline.Count);
        Assert.True(outline.Min(p => p.x) < -100);
    }

    [Fact]
    public void Hole_InsideOutline_MergesAsHole()
    {
        RegionManage rm = DrawRect(new Vector2(0, 0), new Vector2(4000, 3000));
        // SetRectPoint, unlike SetOutRectPoint, adds an inner area to the existing outline. Its
        // first point is p4, after the four outline corners.
        rm.SetRectStart(new Vector2(1000, 1000));
        rm.SetRectPoint(new Vector2(1000, 1000), new Vector2(2000, 2000));
        Assert.Single(rm.outRegion.InAreas);
        Assert.Equal("p4", rm.outRegion.InAreas[0].points[0].name);

        DRegion merged = rm.MergeRegion();
        // The straight outline keeps its four corners, and the 1000 by 1000 hole comes through
        // unchanged.
        Assert.Equal(4, merged.points.Count);
        Assert.Single(merged.InAreas);
        Assert.Equal(1000f * 1000f, MathUtility.CalculateArea(Ring(merged.InAreas[0])));

        // The hole is one undo step. Undoing it leaves the four outline points.
        Assert.True(DUndoManage.Instance.Undo());
        Assert.Empty(rm.outRegion.InAreas);
        Assert.Equal(4, rm.allDpoints.Count);
    }

    [Fact]
    public void OverlappingHoles_MergeIntoOne()
    {
        RegionManage rm = DrawRect(new Vector2(0, 0), new Vector2(6000, 4000));
        rm.SetRectStart(Vector2.zero);
        // Hole A spans 1000 to 3000 on both axes (2000 × 2000). Hole B spans x 2000 to 4000 and y
        // 2000 to 2500.
        rm.SetRectPoint(new Vector2(1000, 1000), new Vector2(3000, 3000));
        rm.SetRectStart(Vector2.zero);
        rm.SetRectPoint(new Vector2(2000, 2000), new Vector2(4000, 2500));

        DRegion merged = rm.MergeRegion();
        Assert.Single(merged.InAreas);
        // The union is 4,000,000 + 1,000,000 − 500,000 of overlap = 4,500,000, which is 2000×2000
        // + 1000×500.
        Assert.Equal(2000f * 2000f + 1000f * 500f, MathUtility.CalculateArea(Ring(merged.InAreas[0])), 1);
    }

    [Fact]
    public void CreateKTModel_BuildsFacesAndSides()
    {
        List<Vector2> outline = V(0, 0, 4, 0, 4, 3, 0, 3);
        var holes = new List<List<Vector2>> { V(1, 1, 2, 1, 2, 2, 1, 2) };
        // A 4 by 3 outline with a 1 by 1 hole and a thickness of 0.2.
        GameObject board = BaseKTModel.Instance.CreateKTModel(outline, holes, 0.2f, false);

        var parts = board.GetComponentsInChildren<MeshFilter>().ToDictionary(f => f.gameObject.name, f => f.sharedMesh);
        Assert.Equal(new[] { "front", "back", "edgeSide", "holeSide" }, parts.Keys.ToArray());
        // The front and back faces sit at plus and minus half the thickness.
        Assert.Equal(0.1f, board.transform.Find("front").localPosition.z, 4);
        Assert.Equal(-0.1f, board.transform.Find("back").localPosition.z, 4);

        Mesh front = parts["front"];
        // Four outer and four hole vertices give 8 vertices and 8 triangles (24 indices).
        Assert.Equal(8, front.vertexCount);
        Assert.Equal(8 * 3, front.triangles.Length);
        Assert.Equal(new Vector3(4, 3, 0), front.bounds.size);
        // Four edges with four vertices each give 16 vertices.
        Assert.Equal(16, parts["edgeSide"].vertexCount);
        Assert.Equal(0.2f, parts["holeSide"].bounds.size.z, 4);
        Vector3 size = ModelUtility.GetMeshSize(board);
        Assert.Equal(new[] { 4f, 3f, 0.2f }, new[] { size.x, size.y, size.z }.Select(v => (float)System.Math.Round(v, 4)));
        // The caller's hole list is mirrored about the outline's largest x and reversed.
        Assert.Equal(V(3, 2, 2, 2, 2, 1, 3, 1), holes[0]);
    }

    [Fact]
    public void Geometry_IntersectionsInsideAndArea()
    {
        Vector2 hit;
        // The diagonals of a 4 by 4 square cross at (2,2).
        Assert.True(MathUtility.IntersectLineSegment(new Vector2(0, 0), new Vector2(4, 4), new Vector2(0, 4), new Vector2(4, 0), out hit));
        Assert.Equal(new Vector2(2, 2), hit);
        // The segment stops at (1,1), before the crossing at (2,2), so there is no hit.
        Assert.False(MathUtility.IntersectLineSegment(new Vector2(0, 0), new Vector2(1, 1), new Vector2(0, 4), new Vector2(4, 0), out hit));

        // An L shape made of a 4 by 1 foot and a 1 by 2 arm, with area 4 + 2 = 6. The point (2,2)
        // lies in the notch.
        List<Vector2> l = V(0, 0, 4, 0, 4, 1, 1, 1, 1, 3, 0, 3);
        Assert.True(MathUtility.InPolygon(new Vector2(0.5f, 2), l));
        Assert.False(MathUtility.InPolygon(new Vector2(2, 2), l));
        // The point (4,0.5) lies on the right edge of the foot.
        Assert.Equal(1, MathUtility.InPolygonOnLine(new Vector2(4, 0.5f), l));
        Assert.Equal(6f, MathUtility.CalculateArea(l));

        // The same L shape scaled by 1000. IsInPolygon returns 1 inside, 2 on an edge and 0
        // outside.
        var mm = V(0, 0, 4000, 0, 4000, 1000, 1000, 1000, 1000, 3000, 0, 3000);
        Assert.Equal(1, CRUtility.IsInPolygon(mm, new Vector2(500, 2000)));
        Assert.Equal(2, CRUtility.IsInPolygon(mm, new Vector2(2000, 1000)));
        Assert.Equal(0, CRUtility.IsInPolygon(mm, new Vector2(2000, 2000)));
        // Level with the inner corner, left of its flat edge.
        Assert.Equal(1, CRUtility.IsInPolygon(mm, new Vector2(500, 1000)));
        // Through two corners and on past the far one.
        Assert.Equal(1, CRUtility.IsLineIntersectPolygon(mm, new Vector2(-1000, -1000), new Vector2(6000, 6000)));
        // The two diagonals of a 2000 square cross at (1000,1000), and the call reports this with
        // 1.
        Assert.Equal(1, CRUtility.SegmentIntersection(new Vector2(0, 0), new Vector2(2000, 2000), new Vector2(0, 2000), new Vector2(2000, 0), out hit));
        Assert.Equal(new Vector2(1000, 1000), hit);
        Assert.Equal(270f, CRUtility.LineAngle(Vector2.zero, new Vector2(1000, 0), new Vector2(0, 1000)), 3);
    }

    [Fact]
    public void PolygonMesh_ConcaveOutline_TrianglesCoverItFacingUp()
    {
        // The L shape lifted into the XZ plane, so the 2D y becomes z.
        Vector3[] l = V(0, 0, 4, 0, 4, 1, 1, 1, 1, 3, 0, 3).Select(p => new Vector3(p.x, 0, p.y)).ToArray();
        GameObject go = MathUtility.CreatPloygonMesh(l, null, false);
        Mesh mesh = go.GetComponent<MeshFilter>().sharedMesh;
        int[] tris = mesh.triangles;
        // Six vertices give 6 − 2 = 4 triangles.
        Assert.Equal(4 * 3, tris.Length);
        float area = 0;
        for (int i = 0; i < tris.Length; i += 3)
        {
            // The cross product of two edges has a positive y for an upward-facing triangle, and
            // half its length is the triangle's area. A total of 6 matches the polygon, so the
            // triangles tile it.
            Vector3 n = Vector3.Cross(l[tris[i + 1]] - l[tris[i]], l[tris[i + 2]] - l[tris[i]]);
            Assert.True(n.y > 0);
            area += n.magnitude * 0.5f;
        }
        Assert.Equal(6f, area, 4);
    }
}
