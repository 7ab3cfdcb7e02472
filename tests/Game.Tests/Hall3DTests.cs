using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using FenvoVan;
using UnityEngine.StandIn;
using Xunit;
using static StandInSession;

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

    // An 8 m by 6 m room, 4 m high, drawn as the 2D editor draws it.
    static CloseRegionHall DrawRoom()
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
        return layout;
    }

    // The 3D preview of the layout, as the Preview3D state builds it.
    internal static void MakeHall()
    {
        CloseRegionManager.Instance.hallLayout.isPreviewMode = true;
        FindUIObject.scenenState = ControllFuction.ScenenState.Preview3D;
        Hall3D hall = new GameObject("Hall3D").AddComponent<Hall3D>();
        Host.Step();
        hall.MakeHall3D();
    }

    // World-space box around every mesh under t.
    static Bounds WorldBounds(Transform t)
    {
        Vector3 min = Vector3.one * float.MaxValue, max = -min;
        foreach (MeshFilter mf in t.GetComponentsInChildren<MeshFilter>())
            foreach (Vector3 v in mf.sharedMesh.vertices)
            {
                Vector3 w = mf.transform.TransformPoint(v);
                min = Vector3.Min(min, w);
                max = Vector3.Max(max, w);
            }
        var b = new Bounds();
        b.SetMinMax(min, max);
        return b;
    }

    // Whether the mesh of go, in world space, has a triangle in the plane z = const covering (x, y).
    static bool CoversWorld(GameObject go, float z, float x, float y)
    {
        Mesh mesh = MeshOf(go);
        var world = new List<Vector3>();
        foreach (Vector3 v in mesh.vertices) world.Add(go.transform.TransformPoint(v));
        var flat = new Mesh();
        flat.vertices = world.ToArray();
        flat.triangles = mesh.triangles;
        return Covers(flat, z, x, y);
    }

    static void AssertBox(Vector3 center, Vector3 size, Bounds b)
    {
        Assert.True((b.center - center).magnitude < 1e-3f && (b.size - size).magnitude < 1e-3f, "expected " + center.ToString("F3") + " " + size.ToString("F3") + ", got " + b.center.ToString("F3") + " " + b.size.ToString("F3"));
    }

    [Fact]
    public void LayoutRoomBecomesWallsFloorCeilingDoorNotchAndPillar()
    {
        CloseRegionHall layout = DrawRoom();
        // A 1 m wide, 2.5 m high door opening in the front wall and a 0.5 m pillar.
        CRThing door = layout.AddThingAnchor(CRThingType.DoorOpening, 3000f, 0f, 0f, Vector2.one, 1000f);
        door.sizeY = 2500;
        layout.AddThingAnchor(CRThingType.Pillar, 2000f, 2000f, 0f, Vector2.one, 500f);
        MakeHall();

        // The layout is centred on the origin: plan (4000, 3000) is world (0, 0).
        Assert.True((Hall3D.hall3DRoot.localPosition - new Vector3(-4, 0, -3)).magnitude < 1e-3f);
        Transform walls = Hall3D.hall3DRoot.Find("wall");
        Assert.Equal(4, walls.childCount);
        // Walls of 0.2 thickness centred on the plan lines, mitred to meet at the outer corners.
        GameObject front = null;
        for (int i = 0; i < walls.childCount; i++)
        {
            Bounds b = WorldBounds(walls.GetChild(i));
            Assert.Equal(4f, b.size.y, 4);
            if (Mathf.Abs(b.center.z + 3) < 1e-3f) front = walls.GetChild(i).gameObject;
        }
        AssertBox(new Vector3(0, 2, -3), new Vector3(8.2f, 4, 0.2f), WorldBounds(front.transform));
        AssertBox(new Vector3(-4, 2, 0), new Vector3(0.2f, 4, 6.2f), WorldBounds(walls.GetChild(0)));

        // The door, 1 m wide around plan x 3000 and 2.5 m high, is cut out of the front wall's
        // inner face (world x -1.5 .. -0.5); the wall stands beside and above it.
        Assert.False(CoversWorld(front, -2.9f, -1f, 1f));
        Assert.False(CoversWorld(front, -2.9f, -1.45f, 2.45f));
        Assert.True(CoversWorld(front, -2.9f, -1.55f, 1f));
        Assert.True(CoversWorld(front, -2.9f, -1f, 2.55f));

        AssertBox(new Vector3(0, 0, 0), new Vector3(8, 0, 6), WorldBounds(Hall3D.floor3DRoot));
        AssertBox(new Vector3(0, 4, 0), new Vector3(8, 0, 6), WorldBounds(Hall3D.skyFloor3DRoot));
        AssertBox(new Vector3(-2, 2, -1), new Vector3(0.5f, 4, 0.5f), WorldBounds(Hall3D.hall3DRoot.Find("pillar")));
    }

    // Ceiling elements in the built hall hang at their own places under the ceiling.
    [Fact]
    public void CeilingElementsHangWhereTheyWereDrawn()
    {
        CloseRegionHall layout = DrawRoom();
        layout.AddThingAnchor(CRThingType.SkyElement, 2000f, 2000f, 0f, Vector2.one, 0f);
        layout.AddThingAnchor(CRThingType.SkyElement, 6000f, 4000f, 0f, Vector2.one, 0f);
        FindUIObject.scenenState = ControllFuction.ScenenState.Case3D;
        Hall3D hall = new GameObject("Hall3D").AddComponent<Hall3D>();
        Host.Step();
        hall.MakeHall3D();

        Transform ceiling = Hall3D.hall3DRoot.Find("pillar");
        Assert.Equal(2, ceiling.childCount);
        Assert.True((ceiling.GetChild(0).localPosition - new Vector3(2, 4, 2)).magnitude < 1e-3f);
        Assert.True((ceiling.GetChild(1).localPosition - new Vector3(6, 4, 4)).magnitude < 1e-3f);
    }

    // A ceiling area that is built hidden (region type not 0) is on the ceiling's layer, so it is
    // drawn and picked like the rest once it is shown.
    [Fact]
    public void HiddenCeilingAreaIsBuiltOnTheCeilingsLayer()
    {
        CloseRegionHall layout = DrawRoom();
        CRDecorate ceiling = layout.regionList[0].GetDecorate(true);
        ceiling.borderPoints.AddRange(new[] { new Vector2(0, 0), new Vector2(0, 6000), new Vector2(8000, 6000), new Vector2(8000, 0) });
        ceiling.InitWithBorder();
        ceiling.regionList[0].regionType = 1;
        MakeHall();

        ModelElement area = Hall3D.hall3DRoot.GetComponentsInChildren<ModelElement>(true).Single(e => e.cRRegion == ceiling.regionList[0]);
        Assert.False(area.gameObject.activeSelf);
        Assert.Equal(area.transform.parent.gameObject.layer, area.gameObject.layer);
        Assert.NotEqual(0, area.gameObject.layer);
    }

    // A wall between two rooms is built once, decorated on both sides; an invisible edge gets
    // only a collider.
    [Fact]
    public void SharedWallIsBuiltOnceAndInvisibleEdgeOnlyBlocks()
    {
        CloseRegionHall layout = DrawRoom();
        layout.StartLine(4000f, 0f, 4000f, 6000f);
        layout.EndLine();
        Assert.Equal(2, layout.regionList.Count);
        layout.regionList[1].hallHeight = 4000;
        CRLine back = layout.GetLineIncludePoint(new Vector2(6000f, 6000f));
        back.wallType = (int)BaseType.Inviable;
        MakeHall();

        Transform walls = Hall3D.hall3DRoot.Find("wall");
        ModelDataManage shared = null;
        foreach (ModelDataManage wall in walls.GetComponentsInChildren<ModelDataManage>())
            if (Mathf.Abs(WorldBounds(wall.transform).center.x) < 1e-3f) { Assert.Null(shared); shared = wall; }
        Assert.True(shared.isDoubleSide);
        // Six outer walls less the invisible one, and the shared one; a decorated face on each
        // visible side of each room (4 + 3).
        Assert.Equal(6, walls.childCount);
        Assert.Equal(7, Hall3D.attritueRoot.childCount);
        Transform blocker = Hall3D.hall3DRoot.Find("InvisibleWall");
        Assert.NotNull(blocker.GetComponent<BoxCollider>());
        Assert.True((blocker.localPosition - new Vector3(6, 2, 6)).magnitude < 1e-3f);
        Assert.Equal(4f, Mathf.Abs(blocker.localScale.x), 3);
        Assert.Equal(4f, blocker.localScale.y, 3);
    }

    // An invisible diagonal edge gets a collider lying along it, one wall thick, in the 3D preview
    // and in the case view.
    [Fact]
    public void InvisibleDiagonalEdgeIsBlockedAlongIt()
    {
        foreach (var state in new[] { ControllFuction.ScenenState.Preview3D, ControllFuction.ScenenState.Case3D })
        {
            Host.Reset();
            CloseRegionHall layout = CloseRegionManager.Instance.hallLayout;
            layout.ClearAll();
            layout.StartLine(0f, 0f, 8000f, 0f);
            foreach (Vector2 p in new[] { new Vector2(8000f, 3000f), new Vector2(5000f, 6000f), new Vector2(0f, 6000f), Vector2.zero })
                layout.ContinueLine(p.x, p.y);
            layout.EndLine();
            layout.regionList[0].hallHeight = 4000;
            layout.GetLineIncludePoint(new Vector2(6500f, 4500f)).wallType = (int)BaseType.Inviable;
            layout.isPreviewMode = state == ControllFuction.ScenenState.Preview3D;
            FindUIObject.scenenState = state;
            Hall3D hall = new GameObject("Hall3D").AddComponent<Hall3D>();
            Host.Step();
            hall.MakeHall3D();

            Transform blocker = Hall3D.hall3DRoot.Find("InvisibleWall");
            Vector3 half = blocker.localRotation * new Vector3(blocker.localScale.x * 0.5f, 0, 0);
            Vector3 a = blocker.localPosition + half, b = blocker.localPosition - half;
            if (a.x < b.x) { Vector3 t = a; a = b; b = t; }
            Assert.True((a - new Vector3(8, 2, 3)).magnitude < 1e-3f && (b - new Vector3(5, 2, 6)).magnitude < 1e-3f, state + ": " + a + " " + b);
            Assert.True(blocker.localScale.z > 0.1f, state.ToString());
        }
    }

    // A door may rise to 400 below the lowest room whose wall holds it.
    [Fact]
    public void DoorHeightIsCappedByTheLowestRoomOnItsWall()
    {
        CloseRegionHall layout = DrawRoom();
        layout.StartLine(4000f, 0f, 4000f, 6000f);
        layout.EndLine();
        layout.GetRegionIncludePoint(new Vector2(6000f, 3000f)).hallHeight = 3500;
        CRThing shared = layout.AddThingAnchor(CRThingType.SingleDoor, 4000f, 3000f, 90f, Vector2.one, 1000f);
        CRThing outer = layout.AddThingAnchor(CRThingType.SingleDoor, 2000f, 0f, 0f, Vector2.one, 1000f);

        Assert.Equal(3100f, HotelGeneraterManage.instance.GetDoorMaxHeight(shared));
        Assert.Equal(3600f, HotelGeneraterManage.instance.GetDoorMaxHeight(outer));
    }

    // A door's 3D thing: a 1 m by 2 m frame and the given leaves.
    internal static ThingObject MakeDoorThing(params float[] leafX)
    {
        var go = new GameObject("door");
        GameObject frame = GameObject.CreatePrimitive(PrimitiveType.Cube);
        frame.name = "门框";
        frame.transform.SetParent(go.transform);
        frame.transform.localPosition = new Vector3(0, 1, 0);
        frame.transform.localScale = new Vector3(1, 2, 0.1f);
        foreach (float x in leafX)
        {
            GameObject leaf = GameObject.CreatePrimitive(PrimitiveType.Cube);
            leaf.transform.SetParent(go.transform);
            leaf.transform.localPosition = new Vector3(x, 1, 0);
            leaf.transform.localScale = new Vector3(0.45f, 1.9f, 0.05f);
            leaf.transform.localRotation = Quaternion.Euler(0, 30, 0);
        }
        ThingObject thing = go.AddComponent<ThingObject>();
        thing.InitThing("door", "9", ThingObjectType.Thing);
        return thing;
    }

    // A door between two rooms is shown open, one in an outer wall closed; each is stretched to
    // the opening and stands at its place.
    [Fact]
    public void DoorsBetweenRoomsOpenAndOuterDoorsStayClosed()
    {
        CloseRegionHall layout = DrawRoom();
        layout.StartLine(4000f, 0f, 4000f, 6000f);
        layout.EndLine();
        layout.regionList[1].hallHeight = 4000;
        CRThing inner = layout.AddThingAnchor(CRThingType.DoubleDoor, 4000f, 3000f, 90f, Vector2.one, 1500f);
        inner.sizeY = 2500;
        inner.thing3d = MakeDoorThing(0.25f, -0.25f);
        CRThing outer = layout.AddThingAnchor(CRThingType.SingleDoor, 2000f, 0f, 0f, Vector2.one, 1000f);
        outer.sizeY = 3000;
        outer.thing3d = MakeDoorThing(0f);
        MakeHall();

        Transform innerDoor = inner.thing3d.transform;
        Assert.Same(Hall3D.door3DRoot, innerDoor.parent);
        Assert.True((innerDoor.localScale - new Vector3(1.5f, 1.25f, 1)).magnitude < 1e-3f);
        Assert.True((innerDoor.localPosition - new Vector3(4, 0, 3)).magnitude < 1e-3f);
        Assert.Equal(270f, innerDoor.localEulerAngles.y, 3);
        Assert.Equal(90f, innerDoor.GetChild(1).localEulerAngles.y, 3);
        Assert.Equal(270f, innerDoor.GetChild(2).localEulerAngles.y, 3);

        Transform outerDoor = outer.thing3d.transform;
        Assert.True((outerDoor.localScale - new Vector3(1f, 1.5f, 1)).magnitude < 1e-3f);
        Assert.Equal(Quaternion.identity, outerDoor.GetChild(1).localRotation);
        Assert.Equal(DivideAreaType.Door, outerDoor.GetComponent<ModelDataManage>().divideType);
    }

    // The house resources are listed and fetched as the boot does; the style config bundle then
    // gives the hall element styles.
    [Fact]
    public void StyleDataIsReadFromTheDownloadedStyleConfigBundle()
    {
        Host.Reset();
        Host.SetDataPath(Path.Combine(Path.GetTempPath(), "hall3d-" + Guid.NewGuid().ToString("N")));
        var server = new StandInServer.Server();
        Host.UrlMap = "https://api.example=" + server.Start();
        try
        {
            StandInSession.SignIn(server.BaseUrl);
            Run(RequestData.RequestHouseThing(true));
            DownloadFileQueue queue = ThingDownload.DownloadHouseThing(RequestData.GetHouseThingList(), true, null, true);
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!queue.IsDone && clock.Elapsed.TotalSeconds < 20) queue.Update();
            Assert.True(File.Exists(ThingManager.GetHouseStyleConfigFile()));

            Run(UtilityStruct.Instance.LoadStyleData());
        }
        finally
        {
            server.Stop();
        }

        Assert.Equal(4, UtilityStruct.Instance.styleHallTyples.Count);
        StylePrefab ceiling = UtilityStruct.Instance.GetHallTyple(HallElementType.SkyBoard).GetStylePrefab(string.Empty, true);
        Assert.Equal("ceiling01", ceiling.styleName);
        Assert.Equal("平顶", ceiling.byStyleName);
        Assert.Equal(SortTyple.SquareTiling, ceiling.sortTyple);
        Assert.Equal("ceiling01", ceiling.fillTempPath);
        StylePrefab pillar = UtilityStruct.Instance.GetHallTyple(HallElementType.Pillar).GetStylePrefab("pillar01");
        Assert.Equal("pillar01", pillar.pillarTemp1Path);
        Assert.Equal(SortTyple.Only, pillar.sortTyple);
        Assert.Equal("assets/house/", UtilityStruct.Instance.AssetRoot);
        // A kind the config leaves out has no styles.
        Assert.Empty(UtilityStruct.Instance.GetHallTyple(HallElementType.Outside).multiStyles);

        // Every load starts afresh: without the file no style is left.
        File.Delete(ThingManager.GetHouseStyleConfigFile());
        Run(UtilityStruct.Instance.LoadStyleData());
        Assert.Empty(UtilityStruct.Instance.styleHallTyples);
    }
}
