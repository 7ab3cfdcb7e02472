using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static StandInSession;

// Jobs of cases, things, the catalogue, animation and the player: hall build-up, clipboard rows,
// new case then a hall, hall layout save, favourites, material search, tour path, VR back and the
// player's grow animation.
[Collection("engine")]
public class CaseAndPlayerJobsTests : IDisposable
{
    readonly StandInServer.Server server = new StandInServer.Server();
    /// <summary>
    /// Static because Parts is static. Dispose empties it after each test.
    /// </summary>
    static readonly List<FieldInfo> filledStatics = new List<FieldInfo>();

    public void Dispose()
    {
        server.Stop();
        PlayerPrefs.DeleteAll();
        MyGlobal.gameMode = MyGlobal.GameMode.Tool;
        // Each static that Parts filled is set back to null, so the next test finds it unset and
        // gets fresh parts.
        foreach (FieldInfo f in filledStatics) f.SetValue(null, null);
        filledStatics.Clear();
        GrowThingManager.Instance.ClearAll();
        GrowThingManager.Instance.EnableGrow = false;
        GrowHallManager.Instance.OnClear();
        GrowHallManager.Instance.EnableGrow = false;
        GrowHallManager.Instance.HasGrowHall = false;
        Host.Reset();
    }

    // The server stand-in signed in, every host the scripts name mapped onto it; the uploader idle,
    // with the temp folder it makes on first use.
    void Serve()
    {
        string baseUrl = server.Start();
        // Three host=target pairs split by ';': the API host goes to the server root, the upload
        // host to its /upload route and the CDN host to its /files folder.
        Host.UrlMap = "https://api.example=" + baseUrl + ";http://upload.qiniup.com=" + baseUrl + "/upload;http://cdn.example=" + baseUrl + "/files";
        AsyncThingUpload.Instance.ForceReset();
        Directory.CreateDirectory(Application.persistentDataPath + "/Temp");
        SignIn(baseUrl);
    }

    // The editor's scene parts a job reaches, as bare objects: every unset GameObject, Transform and
    // component field of the given class (its statics when no owner is given) gets an empty, inactive
    // object, whose own fields are filled the same way, depth levels down.
    static void Parts(Type type, object owner = null, int depth = 2)
    {
        // Static fields when no owner is given, instance fields otherwise. DeclaredOnly is used
        // with the base-type loop below because GetFields does not return private fields declared
        // in base classes.
        BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly | (owner == null ? BindingFlags.Static : BindingFlags.Instance);
        // The walk stops at the first base type from another assembly, so engine base classes are
        // left alone.
        for (Type t = type; t != null && t.Assembly == type.Assembly; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(flags))
            {
                // Constants, readonly fields and fields already holding a Unity object are
                // skipped, so references the test set itself are kept.
                if (f.IsLiteral || f.IsInitOnly || f.GetValue(owner) as UnityEngine.Object != null) continue;
                object part = null;
                // GameObjects get a RectTransform so that UI code finds one.
                if (f.FieldType == typeof(GameObject)) part = new GameObject(f.Name, typeof(RectTransform));
                else if (f.FieldType == typeof(Transform) || f.FieldType == typeof(RectTransform)) part = new GameObject(f.Name, typeof(RectTransform)).transform;
                else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && (depth > 0 || f.FieldType.Assembly != type.Assembly)) part = Part(f.FieldType, f.Name, depth - 1);
                if (part == null) continue;
                f.SetValue(owner, part);
                // Only statics are recorded; filled instance fields go away with their owner
                // objects.
                if (owner == null) filledStatics.Add(f);
            }
    }

    static Component Part(Type type, string name, int depth = 2)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        // The object is made inactive before the component is added, so under Unity's rules its
        // Awake waits until something activates it.
        go.SetActive(false);
        Component part = go.AddComponent(type);
        Parts(type, part, depth);
        return part;
    }

    static void SetStatic(Type type, string field, object value)
    {
        // Looks only at non-public static fields; a wrong name gives null from GetField and the
        // call throws.
        type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
    }

    // The "loading" spinner every list request shows.
    static void LoadingWait()
    {
        GameObject wait = new GameObject("LoadingWait");
        // The spinner gets child objects at RotateImage and Node/RotateImage_Left before its
        // LoadingWait component is added.
        new GameObject("RotateImage").transform.SetParent(wait.transform);
        DiySceneTests.Node(wait.transform, "Node/RotateImage_Left");
        FindUIObject.loadingWait = wait.AddComponent<LoadingWait>();
    }

    // A hall with a wall and a pillar registered for the build-up and hidden as Hall3D leaves them:
    // the grey blocks grow up, the wall and pillar slide into place with their tiles shown and the
    // blocks go; the camera flies back to where it stood and the end is raised.
    [Fact]
    public void HallBuildUpGrowsTheWallAndPillarThenTheCameraComesBackAndTheEndIsRaised()
    {
        Host.Reset();
        // Growth is switched on for things and the hall; Dispose switches it off again.
        GrowThingManager.Instance.EnableGrow = true;
        GrowHallManager.Instance.EnableGrow = true;
        GrowHallManager.Instance.HasGrowHall = true;
        var cam = new GameObject("Main Camera", typeof(Camera));
        cam.tag = "MainCamera";
        // The camera is tagged MainCamera and given a known position, so the test can check that
        // it comes back there.
        cam.transform.position = new Vector3(0, 1.6f, -8);
        var grow = new GameObject("GrowAnimate");
        CaseAniManageTime caseAni = grow.AddComponent<CaseAniManageTime>();
        HallAniManageTime hallAni = grow.AddComponent<HallAniManageTime>();
        grow.AddComponent<CameraMoveAni>();
        Transform aniRoot = new GameObject("aniRoot").transform;
        GrowHallManager.Instance.CreateHallAreaAni(null);
        LayoutDecProperty wall = new GameObject("wall").AddComponent<LayoutDecProperty>();
        wall.Width = 4;
        wall.Height = 3;
        wall.transform.position = new Vector3(0, 0, 3);
        GameObject tile = new GameObject("tile");
        tile.transform.SetParent(wall.transform);
        LayoutDecProperty pillar = new GameObject("pillar").AddComponent<LayoutDecProperty>();
        pillar.Height = 3;
        pillar.transform.localScale = new Vector3(0.5f, 1, 0.5f);
        GrowHallManager.Instance.AddHallTempList(HallAreaType.Wall, aniRoot, wall.gameObject);
        GrowHallManager.Instance.AddHallTempList(HallAreaType.Pillar, aniRoot, pillar.gameObject);
        // The platform box is 8 × 3 × 6 around the origin; it must be hidden by the end.
        GrowHallManager.Instance.CreatePlatemBox(new Bounds(Vector3.zero, new Vector3(8, 3, 6)), aniRoot, Vector3.zero);
        // OnHide hides the registered parts as Hall3D leaves them, and one frame lets that take
        // effect.
        GrowHallManager.Instance.OnHide();
        Host.Step();

        bool ended = false;
        HallCaseAniManage.Instance.PlayCaseHallAni(caseAni, hallAni);
        // Subscribing after the start is enough, because the end only comes over later frames.
        HallCaseAniManage.Instance.OnPlayEnd += () => ended = true;
        Transform block = aniRoot.Find("Wall");
        Assert.True(block.gameObject.activeSelf);
        // The wall's grey block starts flat, at a height scale of 0.1.
        Assert.Equal(0.1f, block.localScale.y, 3);
        Assert.True(wall.gameObject.activeSelf);
        Assert.False(tile.activeSelf);
        // Half a second in, the camera has left its start position.
        Host.Step(0.5f);
        Assert.NotEqual(new Vector3(0, 1.6f, -8), cam.transform.position);

        // Up to 100 frames of 0.1 s for the whole play.
        Assert.True(Host.RunUntil(() => ended, 0.1f, 100));
        // The wall block has grown to the wall's Width 4 × Height 3 × 1, and the pillar block to
        // the pillar's x and z scale of 0.5 with Height 3.
        Assert.Equal(new Vector3(4, 3, 1), block.localScale);
        Assert.Equal(new Vector3(0.5f, 3, 0.5f), aniRoot.Find("Pillar").localScale);
        Assert.False(block.gameObject.activeSelf);
        Assert.True(tile.activeSelf);
        Assert.Equal(new Vector3(0, 0, 3), wall.transform.position);
        Assert.True(pillar.gameObject.activeSelf);
        Assert.False(GrowHallManager.Instance.aniPlatform.activeSelf);
        Assert.Equal(new Vector3(0, 1.6f, -8), cam.transform.position);
    }

    // Ctrl+V and Ctrl+D give the copy a row of its own, so deleting the copies leaves the source's
    // row; a cut thing pasted after a later sibling of its own parent lands right after it.
    [Fact]
    public void PastedAndDuplicatedThingsGetTheirOwnRowsAndACutThingLandsRightAfterTheSelectedSibling()
    {
        WeddingManager wm = ThingsTests.Editor(true);
        // Depth 0, so only the panel's engine and UI component fields get parts.
        FindUIObject.bottomPanelInputSlider = (InputSliderManage)Part(typeof(InputSliderManage), "BottomPanel", 0);
        WeddingArea hall = wm.WorkingArea;
        ThingObject a = wm.LoadThing(ThingsTests.Thing("501", "chair"));
        ThingObject b = wm.LoadThing(ThingsTests.Thing("502", "table"));
        ThingObject c = wm.LoadThing(ThingsTests.Thing("503", "arch"));
        // The source's row is kept to check later that deleting the copies leaves that same row.
        ObjectListItem rowA = ShowObectListManage.GetThingUIItem(a);

        SelectThing.SimpleObjectSelectEffect(a, true);
        SelectThing.CopyThing();
        SelectThing.PasteThing();
        // Paste selects the copy, so the one selected thing is the pasted one; the same holds for
        // the duplicate below.
        ThingObject pasted = ThingsTests.Selected().Single();
        SelectThing.CloneSelectCurrentThingObject();
        ThingObject duplicated = ThingsTests.Selected().Single();
        Assert.Same(pasted, ShowObectListManage.GetThingUIItem(pasted).GetThingObject());
        Assert.Same(duplicated, ShowObectListManage.GetThingUIItem(duplicated).GetThingObject());
        SelectThing.MultipleSelectObject(pasted, false);
        SelectThing.DestroySelectObject();
        // One frame lets the deletion finish before the rows are checked.
        Host.Step();
        Assert.True(rowA != null);
        Assert.Same(rowA, ShowObectListManage.GetThingUIItem(a));

        SelectThing.SimpleObjectSelectEffect(a, true);
        SelectThing.CutThing();
        SelectThing.SimpleObjectSelectEffect(b, true);
        SelectThing.PasteThing();
        // b is a later sibling of a, so pasting the cut a with b selected puts a right after b: b,
        // a, c.
        Assert.Equal(new[] { b, a, c }, hall.ChildThings);
    }

    // After "new case" the hall library opens; clicking a downloaded hall loads it into an empty case
    // behind the progress panel, which closes when the hall is in.
    [Fact]
    public void NewCaseThenAHallTileLoadsTheHall()
    {
        MyGlobal.gameMode = MyGlobal.GameMode.Tool;
        WeddingManager wm = ThingsTests.Editor(true);
        Host.Step();
        // A thing is loaded into the editor first; the case count of 0 at the end shows the new
        // case starts empty.
        wm.LoadThing(ThingsTests.Thing("501", "chair"));
        Serve();
        var rd = new RequestData();
        Run(rd.RequestHall());
        RDHallItem hall = rd.GetHallList().Single();
        // DownloadHall reports that the download started; CatalogueTests.Wait then waits for it to
        // finish.
        Assert.True(ThingDownload.DownloadHall(hall));
        CatalogueTests.Wait(hall);
        LoadingWait();
        LoadingProgress progress = GameObject.Find("LoadingProgress").GetComponent<LoadingProgress>();
        DiySceneTests.Node(progress.transform, "GroundBack/ProgressBackGrond/ShowText/LoadingRate", typeof(Text));
        DiySceneTests.Node(progress.transform, "GroundBack/ProgressBackGrond/ShowText/Name", typeof(Text));
        DiySceneTests.Node(progress.transform, "GroundBack/ProgressBackGrond/ShowSlider/Slider", typeof(Slider));
        FindUIObject.loadingProgress = progress;
        // Parts fills the unset statics of the UI managers the load reaches; the depth argument
        // limits how far their own-assembly parts are built.
        Parts(typeof(FindUIObject));
        Parts(typeof(ShowObectListManage), null, 1);
        Parts(typeof(PointLineManage), null, 1);
        Parts(typeof(LeftPanelFuctionManage), null, 1);
        Parts(typeof(ShowHallManage), null, 0);
        foreach (FieldInfo f in typeof(TopMiddlePanelManage).GetFields())
            if (f.GetValue(FindUIObject.topMiddlePanelManage) is Toggle area) new GameObject("select").transform.SetParent(area.transform);
        ControllFuction bar = FindUIObject.topPanelManage.controllFuction;
        DiySceneTests.Node(bar.selectModeBut.transform, "Text", typeof(Text));
        foreach (string n in new[] { "Day", "Night" })
            DiySceneTests.Node(bar.dayNightNode, n + "/Label", typeof(Text)).parent.gameObject.AddComponent<Toggle>();
        foreach (string n in new[] { "Case", "Plan" })
            DiySceneTests.Node(bar.modle2DAnd3DNode.transform, "CasePreviewBut/" + n + "/Label", typeof(Text));
        bar.InitData();
        // The tool toggle is left unset.
        SetStatic(typeof(LeftPanelFuctionManage), "toolToggle", null);
        FindUIObject.screenNode.gameObject.AddComponent<DrawLineMesh>().segmentSetting = new SegmentSettingBase();
        ((GameObject)typeof(ShowObectListManage).GetField("showLeftContentObj", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).AddComponent<ScrollRect>();
        ShowHallItem tile = new GameObject("HallTile").AddComponent<ShowHallItem>();
        tile.rDHallItem = hall;
        // As the "new case" menu (DropItemList.CreateCase) leaves the hall library.
        ShowHallManage.isConnect = false;
        ShowHallManage.loadHallType = LoadHallType.CreatEmptyHall;

        tile.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null) { button = UnityEngine.EventSystems.PointerEventData.InputButton.Left, clickCount = 1 });
        // Waits up to 300 frames of 1/30 s for the progress panel's GroundBack to close.
        Assert.True(Host.RunUntil(() => { System.Threading.Thread.Sleep(1); return !progress.transform.Find("GroundBack").gameObject.activeSelf; }, 1f / 30f, 300));
        Assert.Equal(hall.id, wm.EditHallId);
        // The loaded hall's scene object carries the hall's scene name.
        Assert.Equal("hall1", GameObject.Find("WsHall").GetComponent<SceneObject>().SceneName);
        Assert.Equal(0, wm.CaseArea.GetThingNums());
    }

    // The floor-plan editor with a room, and the save panel (Save2DHallPanel) as the menu opens it:
    // a save uploads the layout with its app image and says so; the next save, with no hotel name,
    // is not skipped and shows why it failed.
    [Fact]
    public void SavingTheHallLayoutUploadsItsAppImageAndAFailedSaveSaysWhy()
    {
        Host.Reset();
        Host.SetDataPath(Path.Combine(Path.GetTempPath(), "jobs-" + Guid.NewGuid().ToString("N")));
        // Clears the CloseRegionManager singleton so the test gets a fresh one.
        SetStatic(typeof(FenvoVan.CloseRegionManager), "_instance", null);
        Serve();
        MyGlobal.gameMode = MyGlobal.GameMode.Tool;
        WeddingManager wm = RenderAndLightTests.Editor();
        Run(wm.NewHallLayout());
        TableGenerateManage tables;
        TablesAndKTSaveTests.PlanWithRoom(out tables);
        Text tip = TablesAndKTSaveTests.TipPanel();
        Parts(typeof(TopFuctionPanelManage), FindUIObject.topPanelManage, 0);
        FindUIObject.topShadowObj = new GameObject("TopShadow");
        FindUIObject.ui2DPlaneRoot = new GameObject("UI2DPlane");
        FindUIObject.mouseControl = new GameObject("MouseControl").AddComponent<MouseControl>();
        GameObject panel = new GameObject("Save2DHallPanel", typeof(RectTransform));
        // The panel starts hidden, as before the menu opens it; a finished save hides it again,
        // which the waits below use.
        panel.SetActive(false);
        Save2DHall save = panel.AddComponent<Save2DHall>();
        save.topTitleText = DiySceneTests.Node(panel.transform, "Title", typeof(Text)).GetComponent<Text>();
        save.saveButton = DiySceneTests.Node(panel.transform, "Save", typeof(Button)).GetComponent<Button>();
        save.canleButton = DiySceneTests.Node(panel.transform, "Cancel", typeof(Button)).GetComponent<Button>();
        save.nameInputField = DiySceneTests.Node(panel.transform, "Name", typeof(InputField)).GetComponent<InputField>();
        save.hotelInputField = DiySceneTests.Node(panel.transform, "Hotel", typeof(InputField)).GetComponent<InputField>();
        save.describeField = DiySceneTests.Node(panel.transform, "Describe", typeof(InputField)).GetComponent<InputField>();
        save.errorNameTipObj = DiySceneTests.Node(panel.transform, "NameTip").gameObject;

        // A small screen keeps the two screen captures of each save quick.
        Host.SetScreenSize(480, 270);
        save.ShowSaveCasePanel(UpdataDataType.Save2DHall);
        save.nameInputField.text = "一号厅";
        save.hotelInputField.text = "花园酒店";
        save.saveButton.onClick.Invoke();
        // Up to 5000 frames for both screen captures, the upload and the register call.
        Assert.True(Host.RunUntil(() => { System.Threading.Thread.Sleep(1); return !panel.activeSelf; }, 1f / 30f, 5000));
        Assert.Equal("宴会厅保存完成", tip.text);
        // Exactly one layout is stored after the first save.
        var layout = (JsonObject)((JsonArray)server.ReadJson("lists/house_type.json")).Single();
        Assert.Equal("花园酒店", (string)layout["hotel"]);
        // The app image was uploaded: the register call stored the upload key under files/, so its
        // address lies in files/upload/.
        Assert.StartsWith(server.BaseUrl + "/files/upload/", (string)layout["app_house_image"]);

        save.ShowSaveCasePanel(UpdataDataType.SaveAs2DHall);
        save.nameInputField.text = "二号厅";
        save.hotelInputField.text = "";
        // The hotel name is left empty for the second save.
        save.saveButton.onClick.Invoke();
        Assert.True(Host.RunUntil(() => { System.Threading.Thread.Sleep(1); return !panel.activeSelf; }, 1f / 30f, 5000));
        // The failure tip carries the server's message, and the list still holds only the first
        // layout.
        Assert.Equal("宴会厅保存失败：参数错误", tip.text);
        Assert.Single((JsonArray)server.ReadJson("lists/house_type.json"));
    }

    // In the favourites tab, clicking a category lists only the favourites of that category.
    [Fact]
    public void FavouritesTabListsOnlyTheClickedCategory()
    {
        Host.Reset();
        Serve();
        var favourites = (JsonArray)server.ReadJson("lists/material_favorite.json");
        // Thing 101 is added as a favourite, but it belongs to 15/34 (see the own-items test), so
        // clicking category 81 must leave it out; 102 is what the server's data lists there.
        favourites.Add(((JsonArray)server.ReadJson("lists/material.json")).First(i => i["id"].ToString() == "101").DeepClone());
        File.WriteAllText(server.WorkPath("lists/material_favorite.json"), favourites.ToJsonString());
        // The category list is loaded so that GetCategoryItem(81) finds the item for the menu.
        Run(ThingCategoryManager.RequestCategory(ThingCategoryType.Thing, true));
        LoadingWait();
        Transform content;
        Transform pages;
        LeftPanelFuctionManage.collectPagingManage = PanelsTests.Pager(out pages);
        LeftPanelFuctionManage.collectShowImageManage = ImageList(out content);
        LeftPanelFuctionManage.collectSecondMenu = new GameObject("CollectSecondMenu");
        LeftPanelFuctionManage.preSelectItem = null;
        Transform menu = new GameObject("组合", typeof(RectTransform), typeof(Button)).transform;
        DiySceneTests.Node(menu, "Text", typeof(Text));
        DiySceneTests.Node(menu, "SelectImage");
        OneMenuItem item = menu.gameObject.AddComponent<OneMenuItem>();
        item.thingCategoryItem = ThingCategoryManager.GetCategoryItem(81);
        LeftPanelFuctionManage.classifyType = ClassifyType.COLLECTSOURCE;
        try
        {
            item.OnPointerClick(null);
            // The listing is done once the spinner goes inactive.
            Assert.True(Host.RunUntil(() => { System.Threading.Thread.Sleep(1); return !FindUIObject.loadingWait.gameObject.activeSelf; }, 1f / 30f, 5000));
        }
        finally { LeftPanelFuctionManage.classifyType = ClassifyType.ORIGINAL; }
        Assert.Equal(new[] { "102" }, content.GetComponentsInChildren<ShowImageItem>().Select(i => i.thingItem.id));
    }

    // A thumbnail list (ShowImageManage) with its cell prefab; content holds the shown cells.
    static ShowImageManage ImageList(out Transform content)
    {
        GameObject cell = Resources.Load<GameObject>("UIPrefabs/ShowImageItem");
        // The loaded cell prefab is given the child paths and components it needs, ending with
        // ShowImageItem.
        cell.AddComponent<RectTransform>();
        foreach (string part in new[] { "Mask/ShowImage", "Mask/ShowImage/SourceItem", "Mask/ShowImage/MaskImage/Image", "Mask/ShowImage/CollectButton" })
            DiySceneTests.Node(cell.transform, part, typeof(Image));
        foreach (string part in new[] { "Mask/ShowImage/MaskImage/text", "TextShow/Name" })
            DiySceneTests.Node(cell.transform, part, typeof(Text));
        DiySceneTests.Node(cell.transform, "Mask/LoadingBack/LoadSuccess");
        DiySceneTests.Node(cell.transform, "Mask/LoadingBack/Slider", typeof(Slider));
        DiySceneTests.Node(cell.transform, "Mask/ShowImage/CollectButton", typeof(Button));
        cell.AddComponent<ShowImageItem>();
        Transform list = new GameObject("ShowImage", typeof(RectTransform)).transform;
        // The list holds Viewport/Content with a grid layout and a vertical scrollbar; the content
        // object is handed back for counting cells.
        content = DiySceneTests.Node(list, "Viewport/Content", typeof(GridLayoutGroup));
        DiySceneTests.Node(list, "Scrollbar Vertical", typeof(Scrollbar));
        return list.gameObject.AddComponent<ShowImageManage>();
    }

    // With a first- and a second-level category picked, the own-items tab lists the second; a
    // "save as" refresh with only a first-level category picked lists the first.
    [Fact]
    public void OwnItemsTabAndSaveAsRefreshListThePickedCategory()
    {
        Host.Reset();
        Serve();
        // 桌面摆件 (15) gets a second sub-category, 35, holding a thing of its own.
        var categories = (JsonArray)server.ReadJson("lists/material_category.json");
        ((JsonArray)categories[0]["child"]).Add(JsonNode.Parse("{ \"id\": 35, \"name\": \"餐具\", \"parent_id\": 15 }"));
        File.WriteAllText(server.WorkPath("lists/material_category.json"), categories.ToJsonString());
        // Thing 104 is a copy of 101 placed in sub-category 35.
        var things = (JsonArray)server.ReadJson("lists/material.json");
        JsonNode cup = things.First(i => i["id"].ToString() == "101").DeepClone();
        cup["id"] = 104;
        cup["category_id"] = 35;
        things.Add(cup);
        File.WriteAllText(server.WorkPath("lists/material.json"), things.ToJsonString());
        LoadingWait();
        Transform content;
        Transform pages;
        LeftPanelFuctionManage.showImageManage = ImageList(out content);
        LeftPanelFuctionManage.sourcePagingManage = PanelsTests.Pager(out pages);
        var panel = new GameObject("LeftPanel");
        panel.SetActive(false);
        LeftPanelFuctionManage left = panel.AddComponent<LeftPanelFuctionManage>();
        // myToggle is private, so it is set through reflection.
        typeof(LeftPanelFuctionManage).GetField("myToggle", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(left, DiySceneTests.Node(panel.transform, "My", typeof(Toggle)).GetComponent<Toggle>());
        DiySceneTests.Node(left.transform.Find("My"), "Text", typeof(Text));
        // Waits for the spinner, then returns the listed ids sorted, so the cell order does not
        // matter.
        Func<string[]> listed = () =>
        {
            Assert.True(Host.RunUntil(() => { System.Threading.Thread.Sleep(1); return !FindUIObject.loadingWait.gameObject.activeSelf; }, 1f / 30f, 5000));
            return content.GetComponentsInChildren<ShowImageItem>().Select(i => i.thingItem.id).OrderBy(id => id).ToArray();
        };
        LeftPanelFuctionManage.classifyType = ClassifyType.SOURCE;
        try
        {
            LeftPanelFuctionManage.oneMenuId = 15;
            LeftPanelFuctionManage.secondMenuId = 34;
            left.OnMySourceChange(true);
            // Picking 15/34 lists 101 and 103; 104 is left out because it sits in 35.
            Assert.Equal(new[] { "101", "103" }, listed());

            LeftPanelFuctionManage.secondMenuId = -1;
            LeftPanelFuctionManage.oneDropMenuId = LeftPanelFuctionManage.thingOneMenuId = 15;
            LeftPanelFuctionManage.secondDropMenuId = LeftPanelFuctionManage.thingSecondMenuId = 35;
            // With no second-level pick, the save-as refresh lists all of 15, and 104 from 35 now
            // appears.
            LeftPanelFuctionManage.RefeshClassifyMenu(UpdataDataType.SaveAsThing);
            Assert.Equal(new[] { "101", "103", "104" }, listed());
        }
        finally
        {
            LeftPanelFuctionManage.classifyType = ClassifyType.ORIGINAL;
            LeftPanelFuctionManage.oneMenuId = LeftPanelFuctionManage.secondMenuId = -1;
            LeftPanelFuctionManage.oneDropMenuId = LeftPanelFuctionManage.secondDropMenuId = -1;
            LeftPanelFuctionManage.thingOneMenuId = LeftPanelFuctionManage.thingSecondMenuId = -1;
            LeftPanelFuctionManage.showImageManage = null;
            LeftPanelFuctionManage.sourcePagingManage = null;
        }
    }

    // Typing in the material library's search box shows only the materials whose name holds the
    // text; an empty search shows them all again.
    [Fact]
    public void MaterialLibrarySearchShowsOnlyMatchingMaterials()
    {
        Host.Reset();
        Serve();
        // Two materials in category 11 share one asset file; only the first name holds 绒.
        File.WriteAllText(server.WorkPath("lists/material_ball.json"), "[{\"id\": 1, \"name\": \"丝绒 红\", \"cover\": \"\", \"asset_file\": \"{base}/files/material/velvet.zip\", \"category_id\": 11}," +
            "{\"id\": 2, \"name\": \"拉丝金\", \"cover\": \"\", \"asset_file\": \"{base}/files/material/velvet.zip\", \"category_id\": 11}]");
        LoadingWait();
        GameObject cell = Resources.Load<GameObject>("2DHall/UIPrefabe/MaterialItem");
        cell.AddComponent<RectTransform>();
        foreach (string part in new[] { "ShowImage", "ShowImage/SourceItem", "ShowImage/MaskImage/Image" })
            DiySceneTests.Node(cell.transform, part, typeof(Image));
        foreach (string part in new[] { "ShowImage/MaskImage/text", "TextShow/Name" })
            DiySceneTests.Node(cell.transform, part, typeof(Text));
        DiySceneTests.Node(cell.transform, "LoadingBack/LoadSuccess");
        DiySceneTests.Node(cell.transform, "LoadingBack/Slider", typeof(Slider));
        cell.AddComponent<ShowMaterialItem>();
        Transform right = new GameObject("RightArea", typeof(RectTransform)).transform;
        InputField search = DiySceneTests.Node(right, "SearchPanle/Back/InputField", typeof(InputField)).GetComponent<InputField>();
        DiySceneTests.Node(right, "SearchPanle/Back/SearchButton", typeof(Button));
        Transform content = DiySceneTests.Node(right, "ShowTextureNode/Scroll View/Viewport/Content", typeof(GridLayoutGroup));
        DiySceneTests.Node(right, "ShowTextureNode/Scroll View/Scrollbar Vertical", typeof(Scrollbar));
        Transform pages;
        PagingManage pager = PanelsTests.Pager(out pages);
        pager.name = "BottomPanle";
        pager.transform.SetParent(right.Find("ShowTextureNode"), false);
        ShowMaterialManage library = right.gameObject.AddComponent<ShowMaterialManage>();
        // Loads category 11, page 1, into the content grid.
        Run(library.OnLoadMaterialData(11, 1));
        Assert.Equal(2, content.childCount);

        search.text = "绒";
        // Setting the text filters the cells at once; clearing it is followed by a click on the
        // search button.
        Assert.Equal(new[] { true, false }, content.Cast<Transform>().Select(c => c.gameObject.activeSelf));
        search.text = "";
        DiySceneTests.Node(right, "SearchPanle/Back/SearchButton").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(new[] { true, true }, content.Cast<Transform>().Select(c => c.gameObject.activeSelf));
    }

    // The tour path the editor asks Resources for at its start (WeddingManager.InitMovePath) loads
    // and plays its clips in turn.
    [Fact]
    public void ShippedTourPathPlaysItsClipsInTurn()
    {
        Host.Reset();
        var player = new GameObject("Player");
        MovePath path = player.AddComponent<MovePath>();
        // Random play is off, so the clips play in their fixed order.
        path.m_RandomPlay = false;
        path.m_MovePathName = "";
        path.InitMoveObject(player.transform);
        Host.Step();

        // Loads the tour path that the editor asks Resources for at its start.
        Assert.True(path.InitMovePath("diy_hotel_01", "diy_hotel_01"));
        var seen = new List<Vector3>();
        Assert.True(path.PlayMovePath(true));
        // The position is recorded each 0.1 s frame until the path stops, for up to 2000 frames.
        Assert.True(Host.RunUntil(() => { seen.Add(player.transform.localPosition); return !path.IsPlaying; }, 0.1f, 2000));
        Assert.Contains(seen, p => Vector3.Distance(p, new Vector3(0, 1.6f, -4)) < 0.01f);
        Assert.Contains(seen, p => Vector3.Distance(p, new Vector3(3, 1.6f, -6)) < 0.01f);
        // The player ends at the last clip's end point.
        Assert.Equal(new Vector3(4, 1.2f, -10), player.transform.localPosition);
    }

    // The editor's VR button hides the editor and hands over to the headset player; its back
    // button turns the headset off and brings the editor back.
    [Fact]
    public void VRBackButtonReturnsToTheEditorWithTheHeadsetOff()
    {
        ThingsTests.Editor();
        FindUIObject.uI3DRootObj = new GameObject("UI3DRoot");
        FindUIObject.ui2DRootObj = new GameObject("UI2DRoot");
        FindUIObject.preview3DRoot = new GameObject("Preview3DRoot");
        FindUIObject.ktBackRoot = new GameObject("KTBackRoot");
        FindUIObject.topShadowObj = new GameObject("TopShadow");
        FindUIObject.sceneObjParentNode = new GameObject("SceneObjParent").transform;
        FindUIObject.gamePlayer = new GameObject("GamePlayer");
        // The top panel gets parts one own-assembly level deep, which reaches its control bar.
        FindUIObject.topPanelManage = (TopFuctionPanelManage)Part(typeof(TopFuctionPanelManage), "TopPanel", 1);
        GameObject vr = new GameObject("VRGamePlayer");
        vr.SetActive(false);
        FindUIObject.vrGamePlayer = vr.AddComponent<VRModeManage>();
        FindUIObject.vrGamePlayer.m_CameraFade = new GameObject("Fade").AddComponent<VRCameraFade>();
        try
        {
            FindUIObject.topPanelManage.controllFuction.OnVRModeChange();
            Host.Step();
            Assert.True(vr.activeSelf);
            Assert.False(FindUIObject.uI3DRootObj.activeSelf);
            Assert.True(UnityEngine.XR.XRSettings.enabled);

            FindUIObject.vrGamePlayer.GameExit();
            // The editor's 3D root is back within 10 frames of GameExit.
            Assert.True(Host.RunUntil(() => FindUIObject.uI3DRootObj.activeSelf, 1f / 30f, 10));
            Assert.False(vr.activeSelf);
            Assert.True(FindUIObject.gamePlayer.activeSelf);
            Assert.True(FindUIObject.sceneObjParentNode.gameObject.activeSelf);
            Assert.False(UnityEngine.XR.XRSettings.enabled);
        }
        finally { UnityEngine.XR.XRSettings.enabled = false; }
    }

    // With case growth asked for, the player grows the case as it starts: the player is held while
    // the pieces come in, then the view fades out and back in and the player walks again.
    [Fact]
    public void PlayerGrowsTheCaseAtStartThenHandsBackBehindAFade()
    {
        Host.Reset();
        Host.SetDataPath(Path.Combine(Path.GetTempPath(), "jobs-" + Guid.NewGuid().ToString("N")));
        SetStatic(typeof(FenvoVan.CloseRegionManager), "_instance", null);
        // Unloads bundles left by earlier tests, so this load starts fresh.
        ThingManager.UnloadAssetBundles();
        // The message list is cleared under its lock, as the tests read it under that lock.
        lock (SDK.Messages) SDK.Messages.Clear();
        Serve();
        // A stored case whose hall holds one group, ani-base, at (1, 0, 2), containing thing 101.
        DiySceneTests.StoreCase(server, "<WeddingCase><Version>143</Version><WeddingAreas ThingCount=\"1\"><hall><Group name=\"ani-base\"><Location x=\"1\" y=\"0\" z=\"2\"/>" +
            "<ThingList><T_101><Location x=\"0\" y=\"0\" z=\"0\"/></T_101></ThingList></Group></hall></WeddingAreas></WeddingCase>");
        PlayerPrefs.SetString("diycaseid", "5");
        // Prefs ask the player to open case 5 and grow it.
        PlayerPrefs.SetString("diyCaseGrow", "1");
        LoadDiyScene load = DiySceneTests.OpenScene();
        var fade = new GameObject("Fade").AddComponent<VRCameraFade>();
        load.gameplay.GetComponent<diyScene>().m_CameraFade = fade;
        var walk = load.gameplay.GetComponentInChildren<UnityStandardAssets.Characters.FirstPerson.FirstPersonController>();

        // On failure the message shows every SDK message and the scene's error text.
        Assert.True(DiySceneTests.RunUntilMessage("loaded"), string.Join("|", SDK.Messages) + " " + load.errorText.text);
        Transform group = GameObject.Find("WaCase").GetComponent<WeddingAreaCase>().GetArea(WeddingAreaType.Hall, false).ChildThings.Single().transform;
        Assert.False(walk.enabled);
        // Right after loading, the player cannot walk and the group is hidden until it grows in.
        Assert.False(group.gameObject.activeSelf);
        float darkest = 0;
        // Tracks the darkest fade alpha until the player walks again, for up to 200 frames of 0.1
        // s.
        Assert.True(Host.RunUntil(() => { darkest = Mathf.Max(darkest, fade.Alpha); return walk.enabled; }, 0.1f, 200));
        // An alpha of 1 means the view went fully dark before control came back.
        Assert.Equal(1f, darkest);
        Assert.True(group.gameObject.activeSelf);
        // The grown group ends at its stored location.
        Assert.Equal(new Vector3(1, 0, 2), group.localPosition);
        // The view then fades back to clear within 20 frames.
        Assert.True(Host.RunUntil(() => fade.Alpha == 0, 0.1f, 20));
    }

    // Without a camera fade the player walks again as soon as the growth ends.
    [Fact]
    public void PlayerGrowsTheCaseAtStartWithoutAFadeThenWalksAgain()
    {
        Host.Reset();
        Host.SetDataPath(Path.Combine(Path.GetTempPath(), "jobs-" + Guid.NewGuid().ToString("N")));
        SetStatic(typeof(FenvoVan.CloseRegionManager), "_instance", null);
        ThingManager.UnloadAssetBundles();
        lock (SDK.Messages) SDK.Messages.Clear();
        Serve();
        DiySceneTests.StoreCase(server, "<WeddingCase><Version>143</Version><WeddingAreas ThingCount=\"1\"><hall><Group name=\"ani-base\"><Location x=\"1\" y=\"0\" z=\"2\"/>" +
            "<ThingList><T_101><Location x=\"0\" y=\"0\" z=\"0\"/></T_101></ThingList></Group></hall></WeddingAreas></WeddingCase>");
        PlayerPrefs.SetString("diycaseid", "5");
        PlayerPrefs.SetString("diyCaseGrow", "1");
        LoadDiyScene load = DiySceneTests.OpenScene();
        var walk = load.gameplay.GetComponentInChildren<UnityStandardAssets.Characters.FirstPerson.FirstPersonController>();

        Assert.True(DiySceneTests.RunUntilMessage("loaded"), string.Join("|", SDK.Messages) + " " + load.errorText.text);
        Assert.False(walk.enabled);
        // No fade is assigned here, and walking still comes back within 200 frames.
        Assert.True(Host.RunUntil(() => walk.enabled, 0.1f, 200));
    }
}
