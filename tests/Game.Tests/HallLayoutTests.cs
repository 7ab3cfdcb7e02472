using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using FenvoVan;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class HallLayoutTests
{
    /// <summary>
    /// Read anew on each access, so it follows whichever manager is current after NewHall clears
    /// the cached one.
    /// </summary>
    static CloseRegionHall Hall => CloseRegionManager.Instance.hallLayout;

    // Empty plan and history, as after loading a new hall.
    internal static CloseRegionHall NewHall()
    {
        Host.Reset();
        // Clears the private static _instance by reflection so the next
        // CloseRegionManager.Instance access does not return the manager of an earlier test; if
        // the field were renamed, GetField would return null and SetValue would throw.
        typeof(CloseRegionManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // Decorate mode is switched off and the history emptied, so a test's first Undo can only
        // take back that test's own edits.
        CRUndoManager.Instance.isDecorateMode = false;
        CRUndoManager.Instance.Reset();
        return Hall;
    }

    // Walls drawn as a chain from the first corner, as the plan editor sends them (model units, mm).
    internal static void DrawChain(params Vector2[] corners)
    {
        // The first two corners make the first wall and each later corner continues from the
        // previous end, so at least two corners are needed. With Room, whose last corner repeats
        // the first, this gives four walls and a closed room.
        Hall.StartLine(corners[0].x, corners[0].y, corners[1].x, corners[1].y);
        for (int i = 2; i < corners.Length; i++)
        {
            Hall.ContinueLine(corners[i].x, corners[i].y);
        }
        Hall.EndLine();
    }

    /// <summary>
    /// A 10 m by 8 m rectangle in mm, so its area is 10000 * 8000 = 80,000,000.
    /// </summary>
    internal static readonly Vector2[] Room = { new Vector2(0, 0), new Vector2(10000, 0), new Vector2(10000, 8000), new Vector2(0, 8000), new Vector2(0, 0) };

    [Fact]
    public void DrawnRoomIsFoundAndComesBackFromHallXml()
    {
        CloseRegionHall hall = NewHall();
        DrawChain(Room);

        Assert.Equal(4, hall.pointList.Count);
        Assert.Equal(4, hall.lineList.Count);
        CRRegion room = Assert.Single(hall.regionList);
        Assert.Equal(4, room.withPoints.Count);
        // Abs makes the check hold whichever way the region's corners wind.
        Assert.Equal(80000000f, Mathf.Abs(room.area), 0);
        Assert.True(room.IsInRegion(new Vector2(5000, 4000)));
        Assert.False(room.IsInRegion(new Vector2(12000, 4000)));
        room.hallHeight = 4500;
        // A non-default wall type on the second line, so the save must carry it; it appears as
        // wtype on L_2, because the XML names count from 1 (P_2 is the point (10000, 0)).
        hall.lineList[1].wallType = 1;

        // The hall file as WeddingManager writes it.
        var doc = new XmlDocument();
        XmlElement root = doc.CreateElement("WeddingHall");
        XmlElement version = doc.CreateElement("Version");
        version.InnerText = "3";
        root.AppendChild(version);
        // Saving clears isEdited; the root is appended to the document only after the hall has
        // written into it.
        Assert.True(hall.SaveToXml(doc, root));
        doc.AppendChild(root);
        Assert.False(hall.isEdited);
        Assert.Equal("10000", doc.SelectSingleNode("WeddingHall/HallPlan/PointList/P_2").Attributes["x"].Value);
        Assert.Equal("1", doc.SelectSingleNode("WeddingHall/HallPlan/LineList/L_2").Attributes["wtype"].Value);
        Assert.Equal(4, doc.SelectSingleNode("WeddingHall/HallPlan/RegionList/R_1").Attributes["plist"].Value.Split(',').Length);

        // ClearAll followed by a reload from the document's text means nothing from the first
        // build can carry over. The root's children include Version, which is what gives
        // DataVersion 3.
        hall.ClearAll();
        Assert.Empty(hall.regionList);
        var reread = new XmlDocument();
        reread.LoadXml(doc.OuterXml);
        Assert.True(hall.LoadFromXml(reread.SelectSingleNode("WeddingHall").ChildNodes));

        Assert.Equal(3, hall.DataVersion);
        Assert.Equal(4, hall.pointList.Count);
        Assert.Equal(4, hall.lineList.Count);
        Assert.Equal(new Vector2(10000, 8000), hall.pointList[2].point);
        Assert.Equal(1, hall.lineList[1].wallType);
        room = Assert.Single(hall.regionList);
        Assert.Equal(4500f, room.hallHeight);
        Assert.Equal(80000000f, Mathf.Abs(room.area), 0);
        // The point lookup must return the very region that was rebuilt, not a copy.
        Assert.Same(room, hall.GetRegionIncludePoint(new Vector2(5000, 4000)));
    }

    [Fact]
    public void OpenChainOfWallsMakesNoRoom()
    {
        CloseRegionHall hall = NewHall();
        // Four corners that stop short of the start leave three walls and no closed region.
        DrawChain(Room[0], Room[1], Room[2], Room[3]);

        Assert.Equal(3, hall.lineList.Count);
        Assert.Empty(hall.regionList);
        Assert.Null(hall.GetRegionIncludePoint(new Vector2(5000, 4000)));
    }

    [Fact]
    public void CornerDrawnNearAPointSnapsOntoItAndClosesTheRoom()
    {
        CloseRegionHall hall = NewHall();
        // The last corner is 250 and 300 mm off (0, 0); it snaps onto that point, so no fifth
        // point is made and the room closes.
        DrawChain(Room[0], Room[1], Room[2], Room[3], new Vector2(250, -300));

        Assert.Equal(4, hall.pointList.Count);
        Assert.Single(hall.regionList);
    }

    [Fact]
    public void WallAcrossTheRoomSplitsItAndRemovingItMergesThemBack()
    {
        CloseRegionHall hall = NewHall();
        DrawChain(Room);
        // The divider ends on both long walls, giving rooms of 4000 * 8000 = 32,000,000 and 6000 *
        // 8000 = 48,000,000.
        CRLine divider = hall.StartLine(4000, 0, 4000, 8000);
        hall.EndLine();

        Assert.NotNull(divider);
        Assert.Equal(2, hall.regionList.Count);
        Assert.Equal(32000000f, Mathf.Abs(hall.GetRegionIncludePoint(new Vector2(2000, 4000)).area), 0);
        Assert.Equal(48000000f, Mathf.Abs(hall.GetRegionIncludePoint(new Vector2(7000, 4000)).area), 0);

        // Removing the divider merges the two rooms back into one of 80,000,000.
        Assert.True(hall.RemoveLine(divider));
        CRRegion room = Assert.Single(hall.regionList);
        Assert.Equal(80000000f, Mathf.Abs(room.area), 0);
    }

    [Fact]
    public void RemovingAWallOfTheRoomRemovesTheRoom()
    {
        CloseRegionHall hall = NewHall();
        DrawChain(Room);

        // (10000, 4000) lies on the right wall; three walls remain and no room is closed.
        Assert.True(hall.RemoveLine(hall.GetLineIncludePoint(new Vector2(10000, 4000))));
        Assert.Equal(3, hall.lineList.Count);
        Assert.Empty(hall.regionList);
    }

    [Fact]
    public void WallOnTopOfAnotherIsRefused()
    {
        CloseRegionHall hall = NewHall();
        DrawChain(Room);

        // This wall lies along part of the bottom wall, so StartLine returns null and the plan is
        // unchanged.
        Assert.Null(hall.StartLine(2000, 0, 8000, 0));
        Assert.Equal(4, hall.lineList.Count);
        Assert.Single(hall.regionList);
    }

    [Fact]
    public void UndoTakesBackTheClosingWallAndRedoRestoresIt()
    {
        CloseRegionHall hall = NewHall();
        DrawChain(Room);
        Assert.True(CRUndoManager.Instance.canUndo);

        // The latest undo step is the closing wall alone, so undoing it reopens the chain to three
        // walls.
        Assert.True(CRUndoManager.Instance.Undo());
        Assert.Equal(3, hall.lineList.Count);
        Assert.Empty(hall.regionList);

        Assert.True(CRUndoManager.Instance.Redo());
        Assert.Equal(4, hall.lineList.Count);
        Assert.Single(hall.regionList);
    }

    [Fact]
    public void UndoKeepsTheHallModelAndItsPlacement()
    {
        CloseRegionHall hall = NewHall();
        // The model id, rotation and offset are set before drawing; undoing the walls must leave
        // them untouched.
        hall.usingHallModelId = "7";
        hall.layoutRotateY = 90f;
        hall.layoutOffsetPosition = new Vector3(1000, 0, 2000);
        DrawChain(Room);

        Assert.True(CRUndoManager.Instance.Undo());
        Assert.Equal("7", hall.usingHallModelId);
        Assert.Equal(90f, hall.layoutRotateY);
        Assert.Equal(new Vector3(1000, 0, 2000), hall.layoutOffsetPosition);
    }

    [Fact]
    public void WallOutlineTracesItsDoorsRightToLeft()
    {
        // After the editor setup, the manager and the undo history are cleared as in NewHall.
        ThingsTests.Editor();
        typeof(CloseRegionManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        CRUndoManager.Instance.isDecorateMode = false;
        CRUndoManager.Instance.Reset();
        DrawChain(Room);
        foreach (float x in new[] { 2000f, 5000f, 8000f })
        {
            // Three 1 m openings centred at x 2000, 5000 and 8000, so their edges lie at 1500 to
            // 2500, 4500 to 5500 and 7500 to 8500.
            Hall.AddThingAnchor(CRThingType.DoorOpening, x, 0f, 0f, Vector2.one, 1000f);
        }
        CRLine wall = Hall.GetLineIncludePoint(new Vector2(3000, 0));
        CRPoint left = wall.p1.x < wall.p2.x ? wall.p1 : wall.p2;
        CloseRegionManager.Instance.StartDecorateLayout(wall, left, 3000f);

        // After the wall's four corners, each door from its right edge to its left, rightmost door first.
        Assert.Equal(new[] { 8500f, 8500f, 7500f, 7500f, 5500f, 5500f, 4500f, 4500f, 2500f, 2500f, 1500f, 1500f }, wall.GetDecorate(left).borderPoints.Skip(4).Select(p => p.x));
    }

    /// <summary>
    /// The parent is set with worldPositionStays false, so the child keeps its local layout; the
    /// cast holds because the object is created with a RectTransform.
    /// </summary>
    internal static RectTransform UI(string name, Transform parent, params Type[] comps)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (Type t in comps) go.AddComponent(t);
        return (RectTransform)go.transform;
    }

    // The 2D prefab named by path, built as the editor's prefab is: a UI object with the given components and children.
    static GameObject Prefab(string name, Type[] comps, params RectTransform[] children)
    {
        // Components and children are added to the object that Resources.Load returns under the
        // editor's 2D prefab directory.
        GameObject go = Resources.Load<GameObject>(DrawClassifManage.prefabeDirectory2DPath + name);
        go.AddComponent<RectTransform>();
        foreach (Type t in comps) go.AddComponent(t);
        foreach (RectTransform c in children)
        {
            c.SetParent(go.transform, false);
            foreach (Graphic g in c.GetComponentsInChildren<Graphic>(true)) g.raycastTarget = false;
        }
        return go;
    }

    /// <summary>
    /// The children are created under the names ScaleLine looks up before ScaleLine itself is
    /// added.
    /// </summary>
    static RectTransform ScaleLineParts(RectTransform s)
    {
        RectTransform text = UI("showText", s, typeof(Image));
        UI("Text", text, typeof(Text));
        foreach (string n in new[] { "segPoint0", "segLine0", "segLine1", "segPoint1", "segDottedLine" }) UI(n, s, typeof(UIMeshLine));
        s.gameObject.AddComponent<ScaleLine>();
        foreach (Graphic g in s.GetComponentsInChildren<Graphic>(true)) g.raycastTarget = false;
        return s;
    }

    // The floor-plan screen: a 1920 x 1080 plan area whose centre is model (0, 0), 50 model units a pixel,
    // with the wall brush chosen.
    internal static PointLineManage PlanEditor()
    {
        NewHall();
        Host.SetScreenSize(1920, 1080);
        RectTransform root = UI("UIRoot", null, typeof(Image), typeof(UIRayCastCollider));
        root.position = new Vector3(960, 540, 0);
        root.sizeDelta = new Vector2(1920, 1080);
        FindUIObject.uiRoot = root;
        FindUIObject.screenNode = UI("ScreenNode", root);
        FindUIObject.screenNode.sizeDelta = new Vector2(1920, 1080);
        FindUIObject.planeAreaRect = UI("PlaneArea", FindUIObject.screenNode);
        FindUIObject.lineAreaRect = UI("LineArea", FindUIObject.screenNode);
        FindUIObject.pointAreaRect = UI("PointArea", FindUIObject.screenNode);
        FindUIObject.thingElement = UI("ThingElement", FindUIObject.screenNode);
        FindUIObject.screenShowLine = UI("ShowLine", root, typeof(UIMeshLine), typeof(ScreenShowLine)).GetComponent<ScreenShowLine>();
        FindUIObject.screenShowLine.InitData();
        FindUIObject.scalePointManage = UI("ControllPoint", root, typeof(ScalePointManage)).GetComponent<ScalePointManage>();
        RectTransform panel = UI("ThingEditorPanle", root);
        foreach (string n in new[] { "Copy", "Delete", "Match", "Clear" }) UI(n, panel, typeof(Button));
        FindUIObject.thingEditorPanle = panel.gameObject.AddComponent<ThingEditorPanle>();
        FindUIObject.drawLineType = DrawLineUtility.DrawLineType.HouseType;
        // These are static fields, so they are set here rather than left over from an earlier
        // test.
        PointLineManage.colliderObj = null;
        PointLineManage.brushType = PointLineManage.BrushType.PointLine;

        GameObject point = Prefab("Point", new[] { typeof(Image), typeof(UIRayCastCollider), typeof(UIPoint) }, UI("Text", null, typeof(Text)), UI("Icon", null, typeof(Image)));
        ((RectTransform)point.transform).sizeDelta = new Vector2(16, 16);
        Prefab("line", new[] { typeof(UILineMesh), typeof(UILine) }, UI("MarkLine", null, typeof(UILineMesh)),
            ScaleLineParts(UI("ScaleLine", null)), ScaleLineParts(UI("ScaleLine_1", null)), UI("Box", null));
        RectTransform lable = UI("LableNode", null);
        UI("Name", lable, typeof(Text));
        UI("Area", lable, typeof(Text));
        RectTransform height = UI("Height", null);
        UI("Text", height, typeof(Text));
        UI("InputField", height, typeof(InputField));
        Prefab("Plane", new[] { typeof(UIMeshPlane), typeof(UIPlane) }, UI("MaskLayer", null, typeof(UIMeshPlane)), lable, height);
        ScaleLineParts((RectTransform)Prefab("ScaleLine", new Type[0]).transform);

        // The manager is created last, after every FindUIObject field and prefab is in place, and
        // Host.Step then runs a frame for it.
        var manage = new GameObject("PointLineManage").AddComponent<PointLineManage>();
        manage.CursorTexture = new Texture2D(32, 32);
        Host.Step();
        return manage;
    }

    // The pointer moves to the screen position (the preview follows), then the left button is clicked.
    static void ClickAt(float x, float y)
    {
        // Moving, pressing and releasing happen on separate frames, so the preview follows the
        // pointer before the press, and the press and release are seen apart.
        Host.SetMousePosition(new Vector3(x, y, 0));
        Host.Step();
        Host.SetMouseButton(0, true);
        Host.Step();
        Host.SetMouseButton(0, false);
        Host.Step();
    }

    [Fact]
    public void ClicksWithTheWallBrushDrawARoomOnThePlan()
    {
        PlanEditor();
        // At 50 units a pixel around the screen centre (960, 540), these clicks span 200 by 160
        // pixels: 10000 by 8000 mm, area 80,000,000. The corner (1060, 600) maps to (100 * 50, 60
        // * 50) = (5000, 3000).
        ClickAt(860, 440);
        ClickAt(1060, 440);
        ClickAt(1060, 600);
        ClickAt(860, 600);
        ClickAt(860, 440);

        Assert.Equal(4, Hall.lineList.Count);
        CRRegion room = Assert.Single(Hall.regionList);
        Assert.Equal(80000000f, Mathf.Abs(room.area), 0);
        Assert.Contains(Hall.pointList, p => p.point == new Vector2(5000, 3000));
        Assert.Equal(4, FindUIObject.pointAreaRect.childCount);
        Assert.Equal(4, FindUIObject.lineAreaRect.childCount);
        UIPlane plane = FindUIObject.planeAreaRect.GetComponentInChildren<UIPlane>();
        Assert.Same(room, plane.cregion);
        // The click count is back to 0 once the room has closed.
        Assert.Equal(0, PointLineManage.ClickCount);
    }

    /// <summary>
    /// Each name on the slash path is found or else created, so shared prefixes such as
    /// LeftClassify are built once. The components go only onto a last node that is newly created.
    /// </summary>
    internal static RectTransform Path(Transform root, string path, params Type[] comps)
    {
        Transform t = root;
        string[] names = path.Split('/');
        for (int i = 0; i < names.Length; i++)
        {
            Transform c = t.Find(names[i]);
            t = c != null ? c : UI(names[i], t, i == names.Length - 1 ? comps : new Type[0]);
        }
        return (RectTransform)t;
    }

    // The sub-panel of the palette: its manager, its right area and a classify list with a grid.
    static void ListPanel(Transform showList, string name, Type manage, Type right, Type classify)
    {
        // The manager is added only after its right area and classify list exist.
        RectTransform panel = Path(showList, name);
        Path(panel, "RightArea", right);
        Path(panel, "LeftClassify/OneClassify", classify);
        Path(panel, "LeftClassify/OneClassify/Viewport/Content", typeof(GridLayoutGroup));
        panel.gameObject.AddComponent(manage);
    }

    // The left palette of the plan editor (2DDrawHall/UIRoot/…/DrawClassif) with its item prefabs.
    internal static DrawClassifManage Palette()
    {
        RectTransform root = UI("DrawClassif", null);
        Path(root, "ShowScaleText", typeof(Text));
        RectTransform showList = Path(root, "ShowList");
        // ShowList is left inactive, as the palette expects before a toolbar toggle opens it.
        showList.gameObject.SetActive(false);
        Path(showList, "BaseShow/Viewport/Content").sizeDelta = new Vector2(400, 0);
        Path(showList, "DivideShow/Viewport/Content").sizeDelta = new Vector2(400, 0);
        foreach (string t in new[] { "HallFrameToggle", "ToolTextureToggle", "ToolMaterialToggle", "ThingToggle" })
        {
            Path(root, "ToolTogleGroup/" + t, typeof(Toggle));
            Path(root, "ToolTogleGroup/" + t + "/Label", typeof(Text));
        }
        Path(root, "TipControllNode/Cancel", typeof(Button));
        ListPanel(showList, "TextureListShow", typeof(TexturePanleManage), typeof(ShowTextureManage), typeof(TextureOneClassify));
        ListPanel(showList, "MaterialListShow", typeof(MaterialPanleManage), typeof(ShowMaterialManage), typeof(MaterialOneClassify));
        ListPanel(showList, "ThingListShow", typeof(DivThingPlaneManage), typeof(DivShowThingManage), typeof(DivThingOneClassify));

        RectTransform icon = UI("ImageNode", null);
        UI("Icon", icon, typeof(Image));
        Prefab("Classific/Item", new[] { typeof(DrawUIItem) }, UI("line", null, typeof(Image)), icon, UI("Text", null, typeof(Text)));
        Prefab("Classific/ItemLine", new Type[0]);
        // InitData fills the lists from the item prefabs built above.
        var palette = root.gameObject.AddComponent<DrawClassifManage>();
        palette.InitData();
        return palette;
    }

    [Fact]
    public void PaletteListsTheDrawHallTextItemsAndItsWallItemChoosesTheWallBrush()
    {
        PlanEditor();
        // The brush is cleared so the test can see the wall item choose it.
        PointLineManage.brushType = PointLineManage.BrushType.None;
        // Holds the top panel, its controller and the ratio button, which the wall item disables.
        var ratio = new GameObject("ControllFuction");
        ratio.SetActive(false);
        FindUIObject.topPanelManage = ratio.AddComponent<TopFuctionPanelManage>();
        FindUIObject.topPanelManage.controllFuction = ratio.AddComponent<ControllFuction>();
        FindUIObject.topPanelManage.controllFuction.show2DRatoBut = UI("Ratio", null, typeof(Button)).GetComponent<Button>();
        FindUIObject.drawClassicManage = Palette();

        Transform content = FindUIObject.drawClassicManage.transform.Find("ShowList/BaseShow/Viewport/Content");
        DrawUIItem[] items = content.GetComponentsInChildren<DrawUIItem>(true);
        // Thirteen items among fifteen children, so two children of the content are not
        // DrawUIItem.
        Assert.Equal(13, items.Length);
        Assert.Equal(15, content.childCount);
        Assert.Equal("墙体", items[0].name);
        Assert.Equal(DrawHallType.Line, items[0].drawData.drawHallType);
        DrawUIItem stage = items.Single(i => i.name == "舞台");
        Assert.Equal(UIThingElement.ElementType.Stage, stage.drawData.sceneEelement.elementType);
        Assert.Equal(144f, stage.drawData.sceneEelement.Length);
        Assert.Equal(1000f, Show2DPropertyManage.doorLength);
        Assert.Single(FindUIObject.drawClassicManage.transform.Find("ShowList/DivideShow/Viewport/Content").GetComponentsInChildren<DrawUIItem>(true));

        // Choosing the wall item sets the wall brush, shows the tip node and makes the ratio
        // button non-interactable.
        items[0].OnPointerDown(null);
        Assert.Equal(PointLineManage.BrushType.PointLine, PointLineManage.brushType);
        Assert.True(FindUIObject.drawClassicManage.tipControllNode.activeSelf);
        Assert.False(FindUIObject.topPanelManage.controllFuction.show2DRatoBut.interactable);
    }
}
