using System.Collections.Generic;
using UnityEngine;
using FenvoVan;
using UnityEngine.StandIn;
using Xunit;

[Collection("engine")]
public class Hall3DTests
{
    static Mesh MeshOf(GameObject go) => go.GetComponent<MeshFilter>().sharedMesh;

    // Whether any triangle facing along +z at depth z covers the point (x, y).
    static bool Covers(Mesh mesh, float z, float x, float y)
    {
        Vector3[] v = mesh.vertices;
        int[] t = mesh.triangles;
        for (int i = 0; i < t.Length; i += 3)
        {
            Vector3 a = v[t[i]], b = v[t[i + 1]], c = v[t[i + 2]];
            if (Mathf.Abs(a.z - z) > 1e-4f || Mathf.Abs(b.z - z) > 1e-4f || Mathf.Abs(c.z - z) > 1e-4f) continue;
            float d1 = (b.x - a.x) * (y - a.y) - (b.y - a.y) * (x - a.x);
            float d2 = (c.x - b.x) * (y - b.y) - (c.y - b.y) * (x - b.x);
            float d3 = (a.x - c.x) * (y - c.y) - (a.y - c.y) * (x - c.x);
            if ((d1 >= 0 && d2 >= 0 && d3 >= 0) || (d1 <= 0 && d2 <= 0 && d3 <= 0)) return true;
        }
        return false;
    }

    [Fact]
    public void WallBodyIsCutByItsDoorAndCentredOnTheWall()
    {
        Host.Reset();
        // A 4 m wall, 3 m high, with a 1 m wide, 2 m high door from 1 m to 2 m along it, as
        // HotelGeneraterManage builds the outline.
        var outline = new List<Vector2> { new Vector2(0, 0), new Vector2(0, 3), new Vector2(4, 3), new Vector2(4, 0),
            new Vector2(2, 0), new Vector2(2, 2), new Vector2(1, 2), new Vector2(1, 0) };
        GameObject wall = PolygnModel.instance.CreateDoorCuble(outline, new List<List<Vector2>>(), new List<float> { 0, 0, 0, 0 }, 0.2f, "wallEdge");

        Mesh mesh = MeshOf(wall);
        Assert.Equal(new Vector3(4, 3, 0.2f), mesh.bounds.size);
        Assert.Equal(Vector3.zero, mesh.bounds.center);
        // Local x runs from the wall end (-2) to its start (+2), so the door (1..2 from the start)
        // lies at local x 0..1.
        Assert.False(Covers(mesh, 0.1f, 0.5f, -0.5f));
        Assert.True(Covers(mesh, 0.1f, -1f, -0.5f));
        Assert.True(Covers(mesh, 0.1f, 0.5f, 1f));
    }

    [Fact]
    public void SquareCornerMitresOneFaceLongerAndTheOtherShorter()
    {
        Host.Reset();
        // Corner angles of one side of a square room: the end meets the next wall at -90°, the
        // start at +90° (list order of HotelGeneraterManage.GetLinesAngle).
        var angles = new List<float> { -90, -90, 90, 90 };
        List<float> change = PolygnModel.instance.GetLengthChangeByAngle(angles, 0.2f);
        Assert.Equal(-0.1f, change[0], 4);
        Assert.Equal(0.1f, change[1], 4);
        Assert.Equal(0.1f, change[2], 4);
        Assert.Equal(-0.1f, change[3], 4);

        var outline = new List<Vector2> { new Vector2(0, 0), new Vector2(0, 3), new Vector2(4, 3), new Vector2(4, 0) };
        GameObject wall = PolygnModel.instance.CreateDoorCuble(outline, new List<List<Vector2>>(), angles, 0.2f, "wallEdge");
        Vector3[] v = MeshOf(wall).vertices;
        float frontMin = float.MaxValue, frontMax = float.MinValue, backMin = float.MaxValue, backMax = float.MinValue;
        foreach (Vector3 p in v)
        {
            if (p.z > 0) { frontMin = Mathf.Min(frontMin, p.x); frontMax = Mathf.Max(frontMax, p.x); }
            else { backMin = Mathf.Min(backMin, p.x); backMax = Mathf.Max(backMax, p.x); }
        }
        Assert.Equal(4.2f, frontMax - frontMin, 4);
        Assert.Equal(3.8f, backMax - backMin, 4);

        // The decorated face on +z gets the same length and sits just outside the wall surface.
        GameObject panel = PolygnModel.instance.CreateAttributePanle(new Vector2(0, 4), outline, new List<List<Vector2>>(), angles, 0.2f, "wall", 0);
        Mesh face = MeshOf(panel.transform.Find("front").gameObject);
        Assert.Equal(4.2f, face.bounds.size.x, 4);
        Assert.True(face.bounds.center.z > 0.1f);
    }

    [Fact]
    public void FloorFacesUpCeilingDownAndRaisedFloorRisesFromZero()
    {
        Host.Reset();
        var region = new List<Vector2> { new Vector2(1, 1), new Vector2(5, 1), new Vector2(5, 4), new Vector2(1, 4) };
        var hole = new List<List<Vector2>> { new List<Vector2> { new Vector2(2, 2), new Vector2(3, 2), new Vector2(3, 3), new Vector2(2, 3) } };

        Mesh floor = MeshOf(PolygnModel.instance.CreateAttributePanle(new Vector2(0, 4), region, hole, null, 0.2f, "floor", 2).transform.Find("front").gameObject);
        Mesh sky = MeshOf(PolygnModel.instance.CreateAttributePanle(new Vector2(0, 4), region, hole, null, 0.2f, "sky", 1).transform.Find("front").gameObject);
        Assert.Equal(new Vector3(4, 0, 3), floor.bounds.size);
        Assert.All(floor.normals, n => Assert.True(n.y > 0.99f));
        Assert.All(sky.normals, n => Assert.True(n.y < -0.99f));
        // The hole (relative to the box centre (3, 2.5)) is left open.
        float area = 0;
        int[] t = floor.triangles;
        Vector3[] v = floor.vertices;
        for (int i = 0; i < t.Length; i += 3)
            area += Mathf.Abs(Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]).y) * 0.5f;
        Assert.Equal(11f, area, 3);

        GameObject raised = PolygnModel.instance.CreateExtrudeHoleCube(new Vector2(0, 4), region, hole, null, 0.2f, 0.5f, null, "styleFloorCube", 2);
        Assert.NotNull(raised.transform.Find("edgeSide"));
        Assert.NotNull(raised.transform.Find("holeSide"));
        Bounds top = MeshOf(raised.transform.Find("front").gameObject).bounds;
        Assert.Equal(0.5f, top.center.y, 4);
    }

    [Fact]
    public void PillarUvRunsOnAroundTheFourSides()
    {
        Host.Reset();
        GameObject pillar = PolygnModel.instance.CreatePillarCuble(0.4f, 3f, 0.8f, null);
        string[] faces = { "front_f", "front_r", "front_b", "front_l" };
        float expectStart = 0;
        float[] widths = { 0.4f, 0.8f, 0.4f, 0.8f };
        for (int i = 0; i < faces.Length; i++)
        {
            Mesh mesh = MeshOf(pillar.transform.Find(faces[i]).gameObject);
            float uMin = float.MaxValue, uMax = float.MinValue;
            foreach (Vector2 uv in mesh.uv) { uMin = Mathf.Min(uMin, uv.x); uMax = Mathf.Max(uMax, uv.x); }
            Assert.Equal(expectStart, uMin, 4);
            Assert.Equal(expectStart + widths[i] / 0.4f, uMax, 4);
            expectStart = uMax;
        }
        // Each side faces outwards from the centre.
        Transform right = pillar.transform.Find("front_r");
        Vector3 n = right.TransformDirection(MeshOf(right.gameObject).normals[0]);
        Assert.True(n.x > 0.99f);
    }

    // An 8 m by 6 m room, 4 m high, with a 1 m wide, 2.5 m high door opening in the bottom wall
    // and a 0.5 m pillar, drawn as the 2D editor draws it.
    static Hall3D DrawRoomAndMakeHall()
    {
        Host.Reset();
        CloseRegionHall layout = CloseRegionManager.Instance.hallLayout;
        layout.ClearAll();
        layout.StartLine(0f, 0f, 8000f, 0f);
        layout.ContinueLine(8000f, 6000f);
        layout.ContinueLine(0f, 6000f);
        layout.ContinueLine(0f, 0f);
        layout.EndLine();
        layout.regionList[0].hallHeight = 4000;
        CRThing door = layout.AddThingAnchor(CRThingType.DoorOpening, 3000f, 0f, 0f, Vector2.one, 1000f);
        door.sizeY = 2500;
        layout.AddThingAnchor(CRThingType.Pillar, 2000f, 2000f, 0f, Vector2.one, 500f);
        layout.isPreviewMode = true;

        FindUIObject.scenenState = ControllFuction.ScenenState.Preview3D;
        Hall3D hall = new GameObject("Hall3D").AddComponent<Hall3D>();
        Host.Step();
        hall.MakeHall3D();
        return hall;
    }

    [Fact]
    public void LayoutRoomBecomesWallsFloorCeilingDoorNotchAndPillar()
    {
        Hall3D hall = DrawRoomAndMakeHall();
        Transform root = Hall3D.hall3DRoot;
        System.Console.WriteLine(Dump(root, ""));
        foreach (MeshFilter mf in root.GetComponentsInChildren<MeshFilter>())
        {
            Vector3 mn = Vector3.one * 1e9f, mx = -mn;
            foreach (Vector3 v in mf.sharedMesh.vertices) { Vector3 w = mf.transform.TransformPoint(v); mn = Vector3.Min(mn, w); mx = Vector3.Max(mx, w); }
            ModelDataManage d = mf.GetComponentInParent<ModelDataManage>();
            System.Console.WriteLine(mf.transform.parent.name + "/" + mf.name + " " + mn + " " + mx + " L=" + (d ? d.Length + "," + d.Width + "," + d.Height + " " + d.divideType : "-"));
        }
    }

    static string Dump(Transform t, string ind)
    {
        string s = ind + t.name + "\n";
        for (int i = 0; i < t.childCount; i++) s += Dump(t.GetChild(i), ind + "  ");
        return s;
    }
}
