/*
 * Drives editor features end to end through the engine Host. Each test builds the scene objects
 * and UI nodes a feature looks up by path, sets mouse, key and axis state on Host, and advances
 * frames with Host.Step or Host.RunUntil. It then asserts on the editor's statics and components.
 * The constructor gives every test a fresh Host and its own temporary data folder; Dispose puts
 * the select mode and view statics back and deletes that folder. Toolbar, ReplacePanel,
 * ReplacePrefabs and PreviewRoom build the shared pieces, while Click, ClickButton, UseListed and
 * TipShows act on them. The replace test also runs a local HTTP server and maps the catalogue host
 * to it, so lists and downloads come from files the test writes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using FenvoVan;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static HallLayoutTests;

// Editor jobs: the hall file, canvas zoom, select mode, surface colour, replace and restore, the
// material editor's texture rows, the texture cache, light-off music and beam lights.
[Collection("engine")]
public class EditorJobsTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own GUID-named folder under
    /// the system temp path. System.IO.Path is written in full throughout because the bare name
    /// Path here means the helper imported from HallLayoutTests.
    /// </summary>
    readonly string root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "editorjobs-" + Guid.NewGuid().ToString("N"));

    public EditorJobsTests()
    {
        // Order matters: a fresh Host first, then the data path pointed at this test's folder,
        // then the folder itself, so whatever the test writes under the data path lands where
        // Dispose deletes it.
        Host.Reset();
        Host.SetDataPath(root);
        Directory.CreateDirectory(root);
    }

    // The select mode and the view live in statics: put back the defaults for other tests.
    public void Dispose()
    {
        SelectModelElement.selectType = SelectType.ModeMange;
        FindUIObject.scenenState = ControllFuction.ScenenState.Case3D;
        Host.Reset();
        // Cleanup is best effort: an IOException, such as from a file still open, is swallowed so
        // it does not fail the test.
        try { Directory.Delete(root, true); } catch (IOException) { }
    }

    // A thing's replaced model, a pillar's material and the decoration of a wall side and a ceiling
    // come back with the hall file.
    [Fact]
    public void HallFileKeepsThingModelsAndSurfaceDecorations()
    {
        CloseRegionHall hall = NewHall();
        // DrawChain(Room) draws the room's closed outline into the new hall, giving the walls in
        // lineList and the region at regionList[0] that the decorations below hang on.
        DrawChain(Room);
        CRThing door = hall.AddThingAnchor(CRThingType.SingleDoor, 5000f, 0f, 0f, Vector2.one, 1000f);
        door.thingId = "201";
        CRThing pillar = hall.AddThingAnchor(CRThingType.Pillar, 2000f, 2000f, 0f, Vector2.one, 500f);
        pillar.GetDecorate().baseMaterial.MaterialId = "31";
        // Only the p2 side of wall 1 is decorated, so the reload can check that the p1 side stays
        // empty and the two sides are kept apart.
        CRLine wall = hall.lineList[1];
        CRDecorate side = wall.GetDecorate(wall.p2);
        side.borderPoints.AddRange(new[] { new Vector2(0, 0), new Vector2(0, 3000), new Vector2(8000, 3000), new Vector2(8000, 0) });
        // InitWithBorder builds the side's region from the four corners; the reload expects
        // exactly one region, carrying the id 32 set on the base material afterwards.
        side.InitWithBorder();
        side.baseMaterial.MaterialId = "32";
        CRDecorate ceiling = hall.regionList[0].GetDecorate(true);
        ceiling.borderPoints.AddRange(new[] { new Vector2(0, 0), new Vector2(0, 8000), new Vector2(10000, 8000), new Vector2(10000, 0) });
        ceiling.InitWithBorder();
        ceiling.regionList[0].material.texture.TextureId = "41";

        var doc = new XmlDocument();
        // This local hides the class's root folder field for the rest of the method.
        XmlElement root = doc.CreateElement("WeddingHall");
        // SaveToXml fills the element before it is attached; AppendChild then makes it the
        // document element that SelectSingleNode("WeddingHall") finds after the reread.
        Assert.True(hall.SaveToXml(doc, root));
        doc.AppendChild(root);
        // ClearAll empties the hall, so every value asserted below must come back from the XML.
        hall.ClearAll();
        var reread = new XmlDocument();
        // Loading from the OuterXml text rather than the same DOM checks that the saved form
        // survives serialization.
        reread.LoadXml(doc.OuterXml);
        Assert.True(hall.LoadFromXml(reread.SelectSingleNode("WeddingHall").ChildNodes));

        Assert.Equal("201", hall.thingList.Single(t => t.type == CRThingType.SingleDoor).thingId);
        Assert.Equal("31", hall.thingList.Single(t => t.type == CRThingType.Pillar).GetDecorate().baseMaterial.MaterialId);
        // The wall is looked up again after the load instead of relying on the reference taken
        // before ClearAll.
        wall = hall.lineList[1];
        Assert.Equal("32", Assert.Single(wall.GetDecorate(wall.p2).regionList).material.MaterialId);
        // The undecorated p1 side and GetDecorate(false) must load with no regions, so no
        // decoration leaks onto the other surface.
        Assert.Empty(wall.GetDecorate(wall.p1).regionList);
        Assert.Equal("41", Assert.Single(hall.regionList[0].GetDecorate(true).regionList).material.texture.TextureId);
        Assert.Empty(hall.regionList[0].GetDecorate(false).regionList);
    }

    // Two wheel steps from 100 %: the plan is drawn at the scale the label shows and the next step
    // starts from.
    [Fact]
    public void WheelZoomDrawsThePlanAtTheShownScale()
    {
        // Besides the plan editor, wheel zoom needs the scaled parent node, the grid mesh on
        // screenNode, the measuring widget, the palette holding ShowScaleText and an
        // OperationControll, so each exists before any frame runs.
        PlanEditor();
        FindUIObject.screenNodeParent = UI("ScaleParentNode", FindUIObject.uiRoot);
        DrawLineMesh grid = FindUIObject.screenNode.gameObject.AddComponent<DrawLineMesh>();
        grid.segmentSetting = new SegmentSettingBase();
        // raycastTarget off keeps the grid mesh out of UI raycasts.
        grid.raycastTarget = false;
        FindUIObject.uIMeasuring = new GameObject("UIMeasuring").AddComponent<UIMeasuring>();
        FindUIObject.drawClassicManage = Palette();
        new GameObject("OperationControll").AddComponent<OperationControll>();
        // scaleVaule is static and may carry a value from an earlier test, so it starts at 1 here.
        OperationControll.scaleVaule = 1;
        Host.SetMousePosition(new Vector3(960, 540, 0));
        try
        {
            // Two frames with the wheel at 0.25, then one at rest: the expected 1.5 equals 1 +
            // 0.25 + 0.25, and the resting frame lets the state settle before it is read.
            Host.SetAxis("Mouse ScrollWheel", 0.25f);
            Host.Step();
            Host.Step();
            Host.SetAxis("Mouse ScrollWheel", 0);
            Host.Step();
        }
        finally
        {
            // The axis goes back to rest even if a Step throws, so the wheel is not left turning
            // for later frames.
            Host.SetAxis("Mouse ScrollWheel", 0);
        }

        // Three places must agree: the static scale, the parent node's localScale that draws the
        // plan, and the label text, which ends in 150%.
        Assert.Equal(1.5f, OperationControll.scaleVaule, 4);
        Assert.Equal(1.5f, FindUIObject.screenNodeParent.localScale.x, 4);
        Assert.Equal("缩放150%", FindUIObject.drawClassicManage.transform.Find("ShowScaleText").GetComponent<Text>().text);
    }

    // After the view is reset to 100 %, the next two wheel steps zoom from 100 % again.
    [Fact]
    public void WheelZoomAfterAViewResetStartsFrom100Percent()
    {
        PlanEditor();
        FindUIObject.screenNodeParent = UI("ScaleParentNode", FindUIObject.uiRoot);
        DrawLineMesh grid = FindUIObject.screenNode.gameObject.AddComponent<DrawLineMesh>();
        grid.segmentSetting = new SegmentSettingBase();
        grid.raycastTarget = false;
        FindUIObject.uIMeasuring = new GameObject("UIMeasuring").AddComponent<UIMeasuring>();
        FindUIObject.drawClassicManage = Palette();
        new GameObject("OperationControll").AddComponent<OperationControll>();
        // One frame first, so the editor components run before the scale is changed by hand.
        Host.SetMousePosition(new Vector3(960, 540, 0));
        Host.Step();
        // ScaleCanvas(2) moves the view off 100 %, then InitGridBack resets it; scaleVaule is not
        // set to 1 here, so the 1.5 below depends on the reset bringing the scale back to 1 before
        // the two 0.25 steps.
        OperationControll.ScaleCanvas(2);
        OperationControll.InitGridBack();
        try
        {
            Host.SetAxis("Mouse ScrollWheel", 0.25f);
            Host.Step();
            Host.Step();
        }
        finally
        {
            Host.SetAxis("Mouse ScrollWheel", 0);
        }

        Assert.Equal(1.5f, OperationControll.scaleVaule, 4);
        Assert.Equal(1.5f, FindUIObject.screenNodeParent.localScale.x, 4);
    }

    /// <summary>
    /// A full left click over two frames: pressed in one Host.Step and released in the next, so
    /// press and release are each seen in their own frame. Coordinates are screen pixels.
    /// </summary>
    static void Click(float x, float y)
    {
        Host.SetMousePosition(new Vector3(x, y, 0));
        Host.SetMouseButton(0, true);
        Host.Step();
        Host.SetMouseButton(0, false);
        Host.Step();
    }

    // The tool bar with its select-mode button wired to OnMultiModeClick, as the scene wires it.
    static ControllFuction Toolbar()
    {
        // Kept inactive while built, so Unity runs none of the component's Awake or OnEnable with
        // its fields unset; InitData is called by hand once every field below is assigned.
        var go = new GameObject("ControllFuction");
        go.SetActive(false);
        ControllFuction tools = go.AddComponent<ControllFuction>();
        tools.to3DHallObj = new GameObject("To3DHall");
        // With a null parent these controls are loose objects, reached by the tool bar only
        // through the fields set here.
        tools.moveToggle = DivideTests.UI("Move", null, typeof(Toggle)).GetComponent<Toggle>();
        tools.selectModeBut = DivideTests.UI("SelectMode", null, typeof(Button)).GetComponent<Button>();
        // The button's Text child is where the mode label is written; the select-mode test reads
        // it back.
        DivideTests.UI("Text", tools.selectModeBut.transform, typeof(Text));
        tools.show2DCopyText = DivideTests.UI("CopyText", null, typeof(Text)).GetComponent<Text>();
        tools.show2DCopyImageBut = DivideTests.UI("CopyImage", null, typeof(Button)).GetComponent<Button>();
        tools.dayNightNode = DivideTests.UI("DayNight", null);
        tools.modle2DAnd3DNode = DivideTests.UI("Modle2DAnd3D", null).gameObject;
        DivideTests.UI("CasePreviewBut", tools.modle2DAnd3DNode.transform);
        tools.vrButObj = new GameObject("VR");
        tools.roamObj = new GameObject("Roam");
        tools.InitData();
        // The tests invoke onClick directly, so without this listener the mode would never switch.
        tools.selectModeBut.onClick.AddListener(tools.OnMultiModeClick);
        return tools;
    }

    // The replace panel (ModeReplace) with its door list, material/texture tabs and paging bar.
    static RecplaceThingManage ReplacePanel()
    {
        // Each Path call creates the named chain of children and adds the listed components to its
        // last node; the names must match what the panel looks up.
        RectTransform panel = DivideTests.UI("RecplaceThingManage", null);
        Path(panel, "ModeReplace/Topical/Button", typeof(Button));
        Path(panel, "ModeReplace/TipTop/Restore", typeof(Button));
        Path(panel, "ModeReplace/Bottom/ShowNode/Viewport/Content", typeof(GridLayoutGroup));
        Path(panel, "ModeReplace/Bottom/ShowNode/Scrollbar Vertical", typeof(Scrollbar));
        Path(panel, "ModeReplace/Bottom/Material/Viewport/Content", typeof(GridLayoutGroup));
        foreach (string tab in new[] { "Material", "Texture" })
            Path(Path(panel, "ModeReplace/Bottom/Material/ToggGroup/" + tab, typeof(Toggle)), "Label", typeof(Text));
        Path(panel, "ModeReplace/Bottom/Material/Scrollbar Vertical", typeof(Scrollbar));
        Path(panel, "ModeReplace/Bottom/Material/OneClassify", typeof(OneReplaceClassify));
        Path(panel, "ModeReplace/Bottom/Material/OneClassify/Viewport/Content", typeof(GridLayoutGroup));
        Path(panel, "ModeReplace/Bottom/BottomPanel", typeof(PagingManage));
        Path(Path(panel, "ModeReplace/Bottom/BottomPanel/PagingNode/LeftButton", typeof(Button)), "Text", typeof(Text));
        Path(panel, "ModeReplace/Bottom/BottomPanel/PagingNode/RightButton", typeof(Button));
        Path(panel, "ModeReplace/Bottom/BottomPanel/PagingNode/PagingGroup/Viewport/Content", typeof(GridLayoutGroup), typeof(ToggleGroup));
        // The component is added after the whole hierarchy exists and InitData runs last, so its
        // lookups find every node above.
        RecplaceThingManage manage = panel.gameObject.AddComponent<RecplaceThingManage>();
        manage.InitData();
        return manage;
    }

    // The 3D preview of the 10 m x 8 m room, 4 m high, with a door in the front wall and a pillar,
    // its tip, property and replace panels, and the camera standing at eye looking along yaw.
    static CRThing PreviewRoom(Vector3 eye, float yaw)
    {
        // With a 1920 x 1080 screen, Click(960, 540) aims through the middle of the view.
        Host.SetScreenSize(1920, 1080);
        ShaderPropertyTable.InitShaderProperty();
        DivideTests.DecoMaterial();
        DrawChain(Room);
        // Plan lengths are millimetres: 4000 gives the 4 m room height, while the camera positions
        // below are in metres.
        CloseRegionManager.Instance.hallLayout.regionList[0].hallHeight = 4000;
        CRThing door = CloseRegionManager.Instance.hallLayout.AddThingAnchor(CRThingType.SingleDoor, 5000f, 0f, 0f, Vector2.one, 1000f);
        door.sizeY = 2500;
        // The door gets a ready 3D object from Hall3DTests; it is the one the replace test selects
        // and swaps.
        door.thing3d = Hall3DTests.MakeDoorThing(0f);
        CloseRegionManager.Instance.hallLayout.AddThingAnchor(CRThingType.Pillar, 2000f, 2000f, 0f, Vector2.one, 500f);

        RectTransform tip = DivideTests.UI("DivideTipShow", null, typeof(HorizontalLayoutGroup));
        DivideTests.UI("Text", DivideTests.UI("DivideArea", tip, typeof(Button)), typeof(Text));
        DivideTests.UI("Replace", tip, typeof(Button));
        DivideTests.UI("Copy", tip, typeof(Button));
        // The tip's buttons exist before DivideTipShow is added, so TipShows can later find
        // DivideArea, Replace and Copy under it.
        FindUIObject.divideTipShow = tip.gameObject.AddComponent<DivideTipShow>();
        var preview = new GameObject("PreviewNode");
        // Inactive before PreviewHotelPlane is added, so its Awake does not run now.
        preview.SetActive(false);
        FindUIObject.previewHotelPlane = preview.AddComponent<PreviewHotelPlane>();
        // The property panel's material block gets its colour row.
        RectTransform colour = DivideTests.UI("Color", DivideTests.PropertyPanel().transform.Find("BackNode/ShowNode/Viewport/Content/Property/MaterialNode"));
        DivideTests.UI("Color", DivideTests.UI("ShowColor", colour), typeof(Image), typeof(UIColorComponent));
        DivideTests.UI("dragIamge", colour, typeof(DragChangeValue));
        DivideTests.UI("Name", colour, typeof(Text));
        DivideTests.UI("Mask", colour);
        colour.gameObject.AddComponent<UIAreaColor>();
        FindUIObject.recplaceThingManage = ReplacePanel();
        // Reuses a main camera already in the scene or makes one; the tag lets Camera.main find it
        // later in the tests.
        Camera eyeCam = Camera.main != null ? Camera.main : new GameObject("Main Camera", typeof(Camera)).GetComponent<Camera>();
        eyeCam.tag = "MainCamera";
        // A 1 cm near plane: a ray from a screen point starts on the near plane, so with a larger
        // one the door test, standing 8 cm inside the front wall, could start its ray beyond the
        // door.
        eyeCam.nearClipPlane = 0.01f;
        // MakeHall builds the 3D hall from the layout, so the room, height, door and pillar are
        // all set first.
        Hall3DTests.MakeHall();
        // The camera stays where it is put, without the editor's orbit control.
        Hall3D.hall3DRoot.GetComponent<ControllModel>().enabled = false;
        eyeCam.transform.position = eye;
        eyeCam.transform.rotation = Quaternion.Euler(0, yaw, 0);
        return door;
    }

    /// <summary>
    /// True when the tip's named button is active by itself; the tip's own activity is not part of
    /// it, so a hidden tip can still report a shown button.
    /// </summary>
    static bool TipShows(string button) { return FindUIObject.divideTipShow.transform.Find(button).gameObject.activeSelf; }

    // The select-mode button switches to element mode and back, clearing the selection; in element
    // mode a click picks one wall element, offers replace and copy, and its colour row edits it.
    [Fact]
    public void SelectModeButtonSwitchesToElementsAndTheWallColourRowEditsThem()
    {
        // The camera stands in the room's middle facing +z (yaw 0), so the screen centre lands on
        // a wall.
        NewHall();
        ControllFuction tools = Toolbar();
        PreviewRoom(new Vector3(0, 1.5f, 0), 0);
        Text label = tools.selectModeBut.transform.Find("Text").GetComponent<Text>();

        // In the default batch mode, which Dispose restores, a click picks the whole wall, carried
        // by ModelDataManage, and offers DivideArea.
        Click(960, 540);
        Assert.Equal(DivideAreaType.Wall, Assert.Single(SelectModelElement.GetCurrSelectList()).GetComponent<ModelDataManage>().divideType);
        Assert.True(TipShows("DivideArea"));

        // Switching modes clears the selection and relabels the button.
        tools.selectModeBut.onClick.Invoke();
        Assert.Equal(SelectType.ModeElement, SelectModelElement.selectType);
        Assert.Equal("预览模式", label.text);
        Assert.Empty(SelectModelElement.GetCurrSelectList());

        // The same click now picks a ModelElement inside the wall: DivideArea is hidden, Replace
        // and Copy are shown.
        Click(960, 540);
        ModelElement element = Assert.Single(SelectModelElement.GetCurrSelectList()).GetComponent<ModelElement>();
        Assert.Equal(DivideAreaType.Wall, element.GetParentType());
        Assert.False(TipShows("DivideArea"));
        Assert.True(TipShows("Replace") && TipShows("Copy"));

        // The colour row shows the wall element's colour; one picked in the picker reaches it.
        Transform row = FindUIObject.propertyManage.transform.Find("BackNode/ShowNode/Viewport/Content/Property/MaterialNode/Color");
        Assert.Equal("颜色", row.Find("Name").GetComponent<Text>().text);
        ColorPicker picker = DivideTests.Picker();
        // The picker sits at the screen centre; the press below lands at (910, 590), 50 px left of
        // and 50 px above it, the spot the test expects to give pure green.
        picker.transform.position = new Vector3(960, 540, 0);
        DivideTests.Send(row.Find("ShowColor/Color").gameObject, UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler, Vector2.zero);
        DivideTests.Send(picker.gameObject, UnityEngine.EventSystems.ExecuteEvents.pointerDownHandler, new Vector2(960 - 150 + 100, 590));
        // One frame, so the picked colour reaches the element before it is read.
        Host.Step();
        // The colour is read from the element's own decoMaterial, showing that the row edited the
        // picked element.
        Color picked = (Color)element.decoMaterial.GetPropertyItem("color").Value;
        // Green within 0.01 on each channel; the colour is printed if it fails.
        Assert.True(picked.g > 0.99f && picked.r < 0.01f && picked.b < 0.01f, picked.ToString());

        // A second press returns to batch mode and clears the selection again.
        tools.selectModeBut.onClick.Invoke();
        Assert.Equal(SelectType.ModeMange, SelectModelElement.selectType);
        Assert.Equal("批量模式", label.text);
        Assert.Empty(SelectModelElement.GetCurrSelectList());
    }

    // In element mode a pick on a pillar shows no tip; the one still open for a wall element
    // replaces for that wall.
    [Fact]
    public void TipLeftOpenByAPillarPickStillActsOnItsWall()
    {
        NewHall();
        ControllFuction tools = Toolbar();
        PreviewRoom(new Vector3(0, 1.5f, 0), 0);
        // Element mode, then a first pick on the back wall, so the tip is open for a wall element.
        tools.selectModeBut.onClick.Invoke();
        Click(960, 540);
        // The direction (-3, 0, -2) from the room's middle matches the pillar's plan spot (2000,
        // 2000) less the room's centre (5000, 4000), read as metres.
        Camera.main.transform.rotation = Quaternion.LookRotation(new Vector3(-3, 0, -2));
        Click(960, 540);
        // The pick is a pillar element: its parent object is named pillar.
        Assert.Equal("pillar", Assert.Single(SelectModelElement.GetCurrSelectList()).parent.name);
        Assert.True(TipShows("Replace"));

        // Replace is pressed although the latest pick is the pillar; the panel's area type must
        // still be Wall.
        ClickButton(FindUIObject.divideTipShow.transform, "Replace");
        Assert.Equal(DivideAreaType.Wall, FindUIObject.recplaceThingManage.divideAreaType);
    }

    // In element mode a Ctrl-click on the only selected element deselects it and closes the tip
    // and the property panel.
    [Fact]
    public void CtrlClickOnTheSelectedElementDeselectsItAndClosesItsPanels()
    {
        NewHall();
        ControllFuction tools = Toolbar();
        PreviewRoom(new Vector3(0, 1.5f, 0), 0);
        tools.selectModeBut.onClick.Invoke();
        // Element mode and one wall element picked before the Ctrl-click.
        Click(960, 540);
        Assert.Single(SelectModelElement.GetCurrSelectList());

        // Control is held only across the second click and released at once, so later frames see
        // no modifier.
        Host.SetKey(KeyCode.LeftControl, true);
        Click(960, 540);
        Host.SetKey(KeyCode.LeftControl, false);
        Assert.Empty(SelectModelElement.GetCurrSelectList());
        Assert.False(FindUIObject.divideTipShow.gameObject.activeSelf);
        Assert.False(FindUIObject.propertyManage.transform.Find("BackNode").gameObject.activeSelf);
    }

    // The prefabs the replace panel fills its lists with: a catalogue row, a paging button and a
    // category entry.
    static void ReplacePrefabs()
    {
        // Resources.Load returns the prefab asset itself; the RectTransform and children added
        // here go on that asset, so copies the panel makes from it have the paths
        // ShowRecplaceItem, PagingItem and OneReplaceItem look up.
        Transform item = Resources.Load<GameObject>("CodeModel/Prefabes/ReplaceThingItem").AddComponent<RectTransform>();
        Path(item, "ShowImage/SourceItem", typeof(Image));
        Path(item, "ShowImage/MaskImage/text", typeof(Text));
        Path(item, "ShowImage/MaskImage/Image", typeof(Image));
        // ShowImage is created by the Path calls above; only afterwards does it get its own Image.
        item.Find("ShowImage").gameObject.AddComponent<Image>();
        Path(item, "LoadingBack/LoadSuccess");
        Path(item, "LoadingBack/Slider", typeof(Slider));
        Path(item, "TextShow/Name", typeof(Text));
        // The row component is added last, after its children exist.
        item.gameObject.AddComponent<ShowRecplaceItem>();
        Transform page = Resources.Load<GameObject>("UIPrefabs/PagingItem").AddComponent<RectTransform>();
        Path(page, "Background", typeof(Image));
        Path(page, "Label", typeof(Text));
        page.gameObject.AddComponent<Toggle>();
        page.gameObject.AddComponent<PagingItem>();
        Transform category = Resources.Load<GameObject>("2DHall/UIPrefabe/OneReplaceItem").AddComponent<RectTransform>();
        Path(category, "Text", typeof(Text));
        category.gameObject.AddComponent<Button>();
        category.gameObject.AddComponent<OneReplaceItem>();
    }

    // The catalogue row of the given id, once the panel has listed it; clicked until its download
    // is done and it is applied.
    static void UseListed(string content, string id)
    {
        // content names the list node under ModeReplace/Bottom: ShowNode for things, Material for
        // materials and textures.
        Transform list = FindUIObject.recplaceThingManage.transform.Find("ModeReplace/Bottom/" + content);
        ShowRecplaceItem row = null;
        // Polls in 1/30 s frames, up to the limit of 3000, until a listed row has this id; the 1
        // ms sleep gives wall-clock time to work that runs outside the stepped frames.
        Assert.True(Host.RunUntil(() =>
        {
            System.Threading.Thread.Sleep(1);
            row = list.GetComponentsInChildren<ShowRecplaceItem>().FirstOrDefault(r => r.requestData.id == id);
            return row != null;
        }, 1f / 30f, 3000));
        // The first click starts the row's download.
        DivideTests.Send(row.gameObject, UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler, Vector2.zero);
        // Waits while the row reports Downloading; any other state ends the wait.
        Assert.True(Host.RunUntil(() => { System.Threading.Thread.Sleep(1); return row.requestData.downstate != RDThingState.Downloading; }, 1f / 30f, 3000));
        // The second click, after the download, applies the row to the selection.
        DivideTests.Send(row.gameObject, UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler, Vector2.zero);
    }

    /// <summary>
    /// Invokes the button's onClick directly, skipping raycasts and the button's interactable
    /// state.
    /// </summary>
    static void ClickButton(Transform panel, string path) { panel.Find(path).GetComponent<Button>().onClick.Invoke(); }

    // In a new hall layout, a door picked in batch mode is replaced from the catalogue and restored;
    // so is a pillar's material.
    [Fact]
    public void DoorAndPillarMaterialReplacedInBatchModeAreRestored()
    {
        NewHall();
        var server = new StandInServer.Server();
        // Maps the API host to the local server's address, so catalogue and file requests go to
        // it.
        Host.UrlMap = "https://api.example=" + server.Start();
        try
        {
            // One catalogue thing, id 201, the row UseListed later picks from ShowNode.
            File.WriteAllText(server.WorkPath("lists/material.json"), "[{ \"id\": 201, \"type\": 1, \"name\": \"双开门\", \"cover\": \"\", \"asset_file\": \"{base}/files/thing/chair_gold.xml\", " +
                "\"category_id\": 80, \"parent_category_id\": 79, \"is_favorite\": 0, \"original_id\": 1, \"original_name\": \"门\", \"original_asset_file\": \"{base}/files/thing_raw/chair.zip\" }]");
            // One material, id 1, the row later picked from the Material list.
            File.WriteAllText(server.WorkPath("lists/material_ball.json"), "[{ \"id\": 1, \"name\": \"丝绒\", \"cover\": \"\", \"asset_file\": \"{base}/files/material/velvet.zip\", \"category_id\": 1 }]");
            WeddingManager wm = ThingsTests.Editor();
            // Signs in against the server and runs NewHallLayout through, so hallItem below
            // belongs to a new hall layout.
            StandInSession.SignIn(server.BaseUrl);
            StandInSession.Run(wm.NewHallLayout());
            RDHallItem hallItem = CloseRegionManager.Instance.hallLayout.hallItem;
            Assert.True(hallItem.is_layout);

            // The persistent data folder exists before any download could write into it.
            Directory.CreateDirectory(Application.persistentDataPath);
            ReplacePrefabs();
            RectTransform wait = DivideTests.UI("LoadingWait", null);
            DivideTests.UI("RotateImage", wait);
            Path(wait, "Node/RotateImage_Left");
            FindUIObject.loadingWait = wait.gameObject.AddComponent<LoadingWait>();
            // Standing in the door's opening of the front wall, facing out.
            CRThing door = PreviewRoom(new Vector3(0, 1.2f, -3.92f), 180);
            // The original 3D door is kept to check it is hidden on replace and shown again on
            // restore.
            ThingObject oldDoor = door.thing3d;
            Transform panel = FindUIObject.recplaceThingManage.transform;

            Click(960, 540);
            Assert.Same(oldDoor.transform, Assert.Single(SelectModelElement.GetCurrSelectList()));
            ClickButton(FindUIObject.divideTipShow.transform, "Replace");
            UseListed("ShowNode", "201");
            // After replace, the CRThing takes id 201 and a new 3D object, the hall item records
            // 201 in its thingList, the old object is hidden and the new one is selected.
            Assert.Equal("201", door.thingId);
            Assert.NotSame(oldDoor, door.thing3d);
            Assert.True(hallItem.thingList.ContainsKey("201"));
            Assert.False(oldDoor.gameObject.activeSelf);
            Assert.Same(door.thing3d.transform, Assert.Single(SelectModelElement.GetCurrSelectList()));
            ThingObject newDoor = door.thing3d;

            // Restore undoes the replace: the old door is shown and selected again, the CRThing's
            // id becomes 9 and the new object is gone.
            ClickButton(panel, "ModeReplace/TipTop/Restore");
            // One frame, because Unity's Destroy takes effect at frame end.
            Host.Step();
            Assert.True(oldDoor.gameObject.activeSelf);
            Assert.Same(oldDoor, door.thing3d);
            Assert.Equal("9", door.thingId);
            // Unity's overloaded == reports a destroyed object as null; Assert.Null would check
            // the plain reference and still see the object.
            Assert.True(newDoor == null);
            Assert.Same(oldDoor.transform, Assert.Single(SelectModelElement.GetCurrSelectList()));
            // The restored door is listed again in the hall root's HallModelManage.
            Assert.Contains(oldDoor.GetComponent<ModelDataManage>(), Hall3D.hall3DRoot.GetComponent<HallModelManage>().GetModeList());

            // From the room's middle, facing the pillar.
            Camera.main.transform.position = new Vector3(0, 1.5f, 0);
            Camera.main.transform.rotation = Quaternion.LookRotation(new Vector3(-3, 0, -2));
            Click(960, 540);
            ModelDataManage pillar = Assert.Single(SelectModelElement.GetCurrSelectList()).GetComponent<ModelDataManage>();
            Assert.Equal(DivideAreaType.Pillar, pillar.divideType);
            // The CRMaterial is held so its MaterialId can be watched across replace and restore.
            CRMaterial pillarMat = pillar.cRThing.GetDecorate().baseMaterial;
            // Whatever id the pillar starts with is what Restore must give back.
            string firstMat = pillarMat.MaterialId;
            ClickButton(FindUIObject.divideTipShow.transform, "Replace");
            // Material id 1 is picked from the Material list and applied to the pillar's base
            // material.
            UseListed("Material", "1");
            Assert.Equal("1", pillarMat.MaterialId);
            ClickButton(panel, "ModeReplace/TipTop/Restore");
            Assert.Equal(firstMat, pillarMat.MaterialId);
        }
        finally
        {
            server.Stop();
        }
    }

    // The material editor lists a thing material's texture with its property's name; the swatch
    // opens the texture panel, and a texture picked there is set on the material.
    [Fact]
    public void MaterialEditorTextureRowShowsOpensThePanelAndSetsThePickedTexture()
    {
        ShaderPropertyTable.InitShaderProperty();
        var wood = new Texture2D(2, 2) { name = "wood" };
        // A shader no other test gives properties, so the material has the texture alone.
        var mat = new Material(Shader.Find("Halo/Opaque_2side"));
        mat.SetTexture("_MainTex", wood);
        var go = new GameObject("vase");
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>().sharedMaterial = mat;
        ThingObject thing = go.AddComponent<ThingObject>();
        // InitThing and then InitMaterialProperty read the renderer's material, so both come after
        // the material is set.
        thing.InitThing("vase", "105", ThingObjectType.Thing);
        thing.InitMaterialProperty();

        // The texture row prefab, the property list (ShowMatProperty/ShowChananel) and the texture panel.
        Transform rowPrefab = Resources.Load<GameObject>("UIPrefabs/UITexture").AddComponent<RectTransform>();
        Path(rowPrefab, "Node/Button", typeof(Button));
        Path(rowPrefab, "Node/Button/Text", typeof(Text));
        Path(rowPrefab, "Node/Button/Image", typeof(RawImage));
        Path(rowPrefab, "Node/Name", typeof(Text));
        Path(rowPrefab, "Open", typeof(Toggle));
        rowPrefab.gameObject.AddComponent<UITexture>();
        // ShowChananel is the list that receives rows copied from the UITexture prefab built
        // above.
        RectTransform list = UI("ShowChananel", null);
        Path(list, "Viewport/Content/PropertyNode/item/textBack/Text", typeof(Text));
        Path(list, "Viewport/Content/PropertyNode/item/propetyBack");
        foreach (string n in new[] { "Single", "Multi", "MultiOpen" }) Path(list, "ShowColorChannel/" + n);
        RectTransform cookie = UI("CookieShowPanle", null);
        Path(cookie, "BakcGround/ShowArea/TopTip/CloseButton", typeof(Button));
        Path(cookie, "BakcGround/ShowArea/ShowCookie/Viewport/Content", typeof(GridLayoutGroup), typeof(ToggleGroup));
        FindUIObject.cookieShowManage = cookie.gameObject.AddComponent<CookieShowManage>();
        // The texture panel starts hidden; the swatch must open it.
        cookie.gameObject.SetActive(false);
        // The preview is given the vase, its Major use and the property list before LoadShowUIData
        // builds the rows.
        ShowMaterialPreview preview = new GameObject("MatPreview").AddComponent<ShowMaterialPreview>();
        preview.currentThing = thing;
        preview.useType = UseType.Major;
        preview.shaderPropertyItem = list.gameObject.AddComponent<LoadShaderPropertyItem>();
        preview.LoadShowUIData();

        // Exactly one row is named main_tex, the one built for _MainTex.
        UITexture row = list.GetComponentsInChildren<UITexture>().Single(r => r.name == "main_tex");
        Assert.Equal("贴图", row.transform.Find("Node/Name").GetComponent<Text>().text);
        // The swatch shows the very texture object set on the material, and the button text is
        // that texture's name.
        Assert.Same(wood, row.transform.Find("Node/Button/Image").GetComponent<RawImage>().texture);
        Assert.Equal("wood", row.transform.Find("Node/Button/Text").GetComponent<Text>().text);

        row.transform.Find("Node/Button").GetComponent<Button>().onClick.Invoke();
        Assert.True(cookie.gameObject.activeSelf);
        // Nothing gives the panel a list of material textures, so it lists none; one is picked as
        // the panel's items pick theirs.
        Assert.Equal(0, cookie.Find("BakcGround/ShowArea/ShowCookie/Viewport/Content").childCount);
        var stone = new Texture2D(2, 2) { name = "stone" };
        // The item carries what the panel reads from an entry: the texture on mask/Background and
        // a mask/SelectImage node.
        RectTransform item = UI("stone", null);
        Path(item, "mask/Background", typeof(RawImage)).GetComponent<RawImage>().texture = stone;
        Path(item, "mask/SelectImage");
        // Toggling it on as a MatTexture for this row sets the texture on material 0, on its
        // main_tex property item and on the row's label.
        FindUIObject.cookieShowManage.OnCookieToggleChange(item.gameObject, true, TextureType.MatTexture, row);
        Assert.Same(stone, thing.GetMaterial(0).material.GetTexture("_MainTex"));
        Assert.Same(stone, thing.GetMaterial(0).GetPropertyItem("main_tex").Value);
        Assert.Equal("stone", row.transform.Find("Node/Button/Text").GetComponent<Text>().text);
    }

    // Two surfaces with the same catalogue texture share one texture, decoded once.
    [Fact]
    public void SurfacesWithTheSameTextureShareOneLoad()
    {
        // The cache is emptied first so a texture loaded by another test cannot satisfy this one,
        // and again at the end so this one's texture does not linger.
        TextureManager.UnloadTextures();
        const string url = "http://cdn.example/texture/carpet_red.png";
        // A 4 x 2 PNG is written at the local file for texture 41 at this URL, so SetTexture finds
        // it on disk.
        string file = ThingDownload.GetThingLocalFile("41", url, RDThingType.Texture);
        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
        File.WriteAllBytes(file, new Texture2D(4, 2).EncodeToPNG());
        var floor = new CRMaterial();
        var ceiling = new CRMaterial();
        floor.SetTexture("41", url, true, 200, 150);
        ceiling.SetTexture("41", url, true, 200, 150);
        // Width 4 shows the file's image was decoded; one shared reference shows the second
        // SetTexture reused the first load.
        Assert.Equal(4, floor.texture.texture.width);
        Assert.Same(floor.texture.texture, ceiling.texture.texture);
        TextureManager.UnloadTextures();
    }

    // The hall's lighting bundle names the light-off music the player plays; a disabled one is
    // not played.
    [Fact]
    public void HallLightingBundleGivesTheLightOffMusic()
    {
        // LoadHall reads the bundle's music element; the lightoff name is taken when disable is
        // false.
        SceneObject hall = PanelsTests.LoadHall(root, "<wed3d><music><lighton name=\"day\" disable=\"false\" /><lightoff name=\"wedding_night\" disable=\"false\" /></music></wed3d>");
        Assert.Equal("wedding_night", hall.lightOffMusicName);
        // The second hall goes in its own subfolder named off, so the first hall's files do not
        // mix in; with disable true the name is the empty string.
        hall = PanelsTests.LoadHall(Directory.CreateDirectory(System.IO.Path.Combine(root, "off")).FullName, "<wed3d><music><lightoff name=\"wedding_night\" disable=\"true\" /></music></wed3d>");
        Assert.Equal("", hall.lightOffMusicName);
    }

    // The tube of a beam light tilted past -90 on its slider reads back the angle set.
    [Fact]
    public void BeamLightTubeTiltReadsBackPastNinetyDegrees()
    {
        ThingsTests.Editor();
        var go = new GameObject("beam");
        ThingObject thing = go.AddComponent<ThingObject>();
        BeamLightManage beam = go.AddComponent<BeamLightManage>();
        var tube = new GameObject("tube");
        tube.transform.SetParent(go.transform);
        // The tube and glow are private fields, set by reflection; the glow starts inactive.
        typeof(BeamLightManage).GetField("_lightTuber", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(beam, tube.transform);
        var glow = new GameObject("glow");
        glow.SetActive(false);
        typeof(BeamLightManage).GetField("showHideObj", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(beam, glow);
        RectTransform rowNode = UI("XAngle", null);
        Path(rowNode, "ShowText/InputField", typeof(InputField));
        Path(rowNode, "ShowText/Slider", typeof(Slider));
        UIBeamLightRangle row = rowNode.gameObject.AddComponent<UIBeamLightRangle>();
        row.beamLightRangType = UIBeamLightRangle.BeamLightRangType.XAngle;
        // The slider range -215 to 45 reaches past -90 and below -180.
        row.minValue = -215;
        row.maxValue = 45;
        row.InitData();
        // One first call loads the row from the thing before the angles are tried.
        row.ShowLightValue(thing);

        Slider slider = rowNode.Find("ShowText/Slider").GetComponent<Slider>();
        // Each angle is put on the slider, read back into the row from the thing, and must return
        // within three decimals. A rotation read as Euler angles comes back in 0 to 360, so -100
        // reads as 260 and -200 as 160, yet the slider must still show -100 and -200; 30 is a
        // plain angle in range.
        foreach (float angle in new[] { -100f, -200f, 30f })
        {
            slider.value = angle;
            row.ShowLightValue(thing);
            Assert.Equal(angle, slider.value, 3);
        }
    }
}
