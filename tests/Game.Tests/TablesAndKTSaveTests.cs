using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DorbeLix;
using FenvoVan;
using LitJson;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// Table generation on the 2D plan and the KT board save panel.
[Collection("engine")]
public class TablesAndKTSaveTests : IDisposable
{
    readonly string root = Path.Combine(Path.GetTempPath(), "ttables-" + Guid.NewGuid().ToString("N"));

    public TablesAndKTSaveTests()
    {
        Host.Reset();
        Host.SetDataPath(root);
        Directory.CreateDirectory(root);
        typeof(CloseRegionManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        CRUndoManager.Instance.isDecorateMode = false;
        CRUndoManager.Instance.Reset();
    }

    public void Dispose()
    {
        Host.Reset();
        ThingCategoryManager.GetCategoryList().Clear();
        try { Directory.Delete(root, true); } catch (IOException) { }
    }

    static CloseRegionHall Hall => CloseRegionManager.Instance.hallLayout;

    // The UI object at path under parent, made with its parents as needed.
    internal static RectTransform Node(Transform parent, string path, params Type[] comps)
    {
        Transform at = parent;
        foreach (string name in path.Split('/'))
        {
            Transform next = at == null ? null : at.Find(name);
            if (next == null)
            {
                next = new GameObject(name, typeof(RectTransform)).transform;
                next.SetParent(at, false);
            }
            at = next;
        }
        foreach (Type c in comps) at.gameObject.AddComponent(c);
        return (RectTransform)at;
    }

    // The 2D prefab at path, built as a UI object with the given components and children.
    static GameObject Prefab(string path, Type[] comps, params string[] children)
    {
        GameObject go = Resources.Load<GameObject>(DrawClassifManage.prefabeDirectory2DPath + path);
        go.AddComponent<RectTransform>();
        foreach (Type t in comps) go.AddComponent(t);
        foreach (string c in children)
        {
            string[] parts = c.Split(':');
            Node(go.transform, parts[0], parts.Skip(1).Select(n => typeof(Text).Assembly.GetType("UnityEngine.UI." + n) ?? typeof(Text).Assembly.GetType(n) ?? typeof(UIPlane).Assembly.GetType(n)).ToArray());
        }
        foreach (Graphic g in go.GetComponentsInChildren<Graphic>(true)) g.raycastTarget = false;
        return go;
    }

    // A 30 x 20 m room centred on model (0, 0); on the plan x 660..1260, y 340..740.
    static readonly Vector2[] Room = { new Vector2(-15000, -10000), new Vector2(15000, -10000), new Vector2(15000, 10000), new Vector2(-15000, 10000) };

    // The floor-plan screen (1920 x 1080, centre = model (0, 0), 50 mm a pixel) with a room drawn
    // through the corners, and the hall panel's table generator showing that room.
    internal static void PlanWithRoom(out TableGenerateManage tables, params Vector2[] corners)
    {
        Host.SetScreenSize(1920, 1080);
        RectTransform ui = Node(null, "UIRoot", typeof(Image), typeof(UIRayCastCollider), typeof(AutoCalculationPos));
        ui.position = new Vector3(960, 540, 0);
        ui.sizeDelta = new Vector2(1920, 1080);
        FindUIObject.uiRoot = ui;
        FindUIObject.screenNode = Node(ui, "ScreenNode");
        FindUIObject.screenNode.sizeDelta = new Vector2(1920, 1080);
        FindUIObject.planeAreaRect = Node(FindUIObject.screenNode, "PlaneArea");
        FindUIObject.lineAreaRect = Node(FindUIObject.screenNode, "LineArea");
        FindUIObject.pointAreaRect = Node(FindUIObject.screenNode, "PointArea");
        FindUIObject.thingElement = Node(FindUIObject.screenNode, "ThingElement");
        FindUIObject.screenShowLine = Node(ui, "ShowLine", typeof(UIMeshLine), typeof(ScreenShowLine)).GetComponent<ScreenShowLine>();
        FindUIObject.screenShowLine.InitData();
        FindUIObject.scalePointManage = Node(ui, "ControllPoint", typeof(ScalePointManage)).GetComponent<ScalePointManage>();
        FindUIObject.drawLineType = DrawLineUtility.DrawLineType.HouseType;
        PointLineManage.colliderObj = null;
        PointLineManage.brushType = PointLineManage.BrushType.None;

        ((RectTransform)Prefab("Point", new[] { typeof(Image), typeof(UIRayCastCollider), typeof(UIPoint) }, "Text:Text", "Icon:Image").transform).sizeDelta = new Vector2(16, 16);
        string[] scale = { "showText:Image", "showText/Text:Text", "segPoint0:UIMeshLine", "segLine0:UIMeshLine", "segLine1:UIMeshLine", "segPoint1:UIMeshLine", "segDottedLine:UIMeshLine" };
        GameObject line = Prefab("line", new[] { typeof(UILineMesh), typeof(UILine) }, new[] { "MarkLine:UILineMesh", "Box" }
            .Concat(scale.Select(s => "ScaleLine/" + s)).Concat(scale.Select(s => "ScaleLine_1/" + s)).ToArray());
        line.transform.Find("ScaleLine").gameObject.AddComponent<ScaleLine>();
        line.transform.Find("ScaleLine_1").gameObject.AddComponent<ScaleLine>();
        Prefab("Plane", new[] { typeof(UIMeshPlane), typeof(UIPlane) }, "MaskLayer:UIMeshPlane", "LableNode/Name:Text", "LableNode/Area:Text", "Height/Text:Text", "Height/InputField:InputField");
        Prefab("ScaleLine", new Type[0], scale).AddComponent<ScaleLine>();
        // Desks as the plan draws them: 3.2 m (64 px) square, with a number label; tagged Desk, as
        // switching layouts clears shown desks by that tag.
        foreach (string desk in new[] { "MainDesk", "GuestDesk" })
        {
            GameObject prefab = Prefab(DrawClassifManage.loading2DThingPath + desk, new[] { typeof(Image), typeof(BoxCollider2D) }, "Text:Text");
            ((RectTransform)prefab.transform).sizeDelta = new Vector2(64, 64);
            prefab.tag = "Desk";
        }
        Prefab(DrawClassifManage.loading2DThingPath + "Stage", new[] { typeof(Image) }, "TStage:Image:UIThingElement")
            .transform.Find("TStage").GetComponent<UIThingElement>().elementType = UIThingElement.ElementType.TStage;

        var manage = new GameObject("PointLineManage").AddComponent<PointLineManage>();
        manage.CursorTexture = new Texture2D(32, 32);
        Host.Step();
        corners = corners.Length > 0 ? corners : Room;
        Hall.StartLine(corners[0].x, corners[0].y, corners[1].x, corners[1].y);
        foreach (Vector2 c in corners.Skip(2).Concat(new[] { corners[0] }))
            Hall.ContinueLine(c.x, c.y);
        Hall.EndLine();
        Host.Step();

        // The hall panel's table section (Show2DPropertyManage's HallNode), inactive until its ranges know their owner.
        var property = new GameObject("Property");
        property.SetActive(false);
        Show2DPropertyManage owner = property.AddComponent<Show2DPropertyManage>();
        RectTransform panel = Node(null, "HallNode");
        panel.gameObject.SetActive(false);
        Node(panel, "Case/Node/Case1", typeof(Toggle));
        Node(panel, "Case/Node/Case2", typeof(Toggle));
        Node(panel, "Num/Node/Num", typeof(Text));
        Node(panel, "Generate/Node/Generate", typeof(Button));
        Node(panel, "Generate/Node/Delete", typeof(Button));
        Node(panel, "TableType/Dropdown/Label", typeof(Text));
        Node(panel, "TableType/Dropdown", typeof(Dropdown)).GetComponent<Dropdown>().captionText = panel.Find("TableType/Dropdown/Label").GetComponent<Text>();
        foreach (var r in new[] { ("TableNum", ShowValueType.TableNum, 100f), ("XLength", ShowValueType.Length, 10000f), ("YWidth", ShowValueType.Width, 10000f) })
        {
            Node(panel, r.Item1 + "/Node/Slider", typeof(Slider));
            Node(panel, r.Item1 + "/Node/InputField", typeof(InputField));
            UI2DRange range = Node(panel, r.Item1, typeof(UI2DRange)).GetComponent<UI2DRange>();
            range.propertyManage = owner;
            range.type = r.Item2;
            range.maxValue = r.Item3;
        }
        tables = panel.gameObject.AddComponent<TableGenerateManage>();
        panel.gameObject.SetActive(true);
        tables.InitData();

        // Choosing the room: the ranges show its spacing and the generator takes it as its area.
        UIPlane plane = FindUIObject.planeAreaRect.GetComponentInChildren<UIPlane>();
        owner.onPropertyChange.Invoke(plane.transform);
        tables.ShowHallTableManage(plane);
    }

    static List<UIThingElement> Desks()
    {
        return FindUIObject.thingElement.GetComponentsInChildren<UIThingElement>()
            .Where(e => e.elementType == UIThingElement.ElementType.MainDesk || e.elementType == UIThingElement.ElementType.GuestDesk).ToList();
    }

    static void Generate(TableGenerateManage tables, int count = 0)
    {
        tables.transform.Find("TableNum/Node/Slider").GetComponent<Slider>().value = count;
        tables.transform.Find("Generate/Node/Generate").GetComponent<Button>().onClick.Invoke();
    }

    static Vector2 At(UIThingElement desk)
    {
        return new Vector2(Mathf.Round(desk.transform.position.x), Mathf.Round(desk.transform.position.y));
    }

    static string Label(UIThingElement desk)
    {
        return desk.transform.Find("Text").GetComponent<Text>().text;
    }

    static Dropdown Variants(TableGenerateManage tables)
    {
        return tables.transform.Find("TableType/Dropdown").GetComponent<Dropdown>();
    }

    static RectTransform PlaceStage()
    {
        Hall.AddThingAnchor(CRThingType.Stage, 0, 10000, 0, Vector2.one, CRThingRule.StageSize.x, true);
        return (RectTransform)FindUIObject.thingElement.Find("舞台");
    }

    // Picking the stage and then the room: editing the room's horizontal table spacing keeps its
    // vertical spacing instead of taking the stage's width.
    [Fact]
    public void RoomSpacingEditAfterPickingTheStageKeepsTheOtherSpacing()
    {
        PlanWithRoom(out TableGenerateManage tables);
        RectTransform stage = PlaceStage();
        UIPlane plane = FindUIObject.planeAreaRect.GetComponentInChildren<UIPlane>();
        float vSpace = plane.TableVSpace;
        Show2DPropertyManage owner = tables.transform.Find("XLength").GetComponent<UI2DRange>().propertyManage;
        // What ShowAttributPlane does on each pick: the picked object becomes current and its values are loaded.
        FieldInfo current = typeof(Show2DPropertyManage).GetField("currentTrans", BindingFlags.NonPublic | BindingFlags.Instance);
        foreach (Transform picked in new Transform[] { stage, plane.transform })
        {
            current.SetValue(owner, picked);
            owner.SetDataProperty();
        }

        tables.transform.Find("XLength/Node/Slider").GetComponent<Slider>().value = 5000;
        Assert.Equal(5000 * PointLineManage.narrowConversion, plane.TableHSpace, 3);
        Assert.Equal(vSpace, plane.TableVSpace);
    }

    // With the plan zoomed in, writing the stage back to the model keeps its place at the top wall.
    [Fact]
    public void ZoomedStageKeepsItsModelPosition()
    {
        PlanWithRoom(out TableGenerateManage tables);
        UIThingElement stage = PlaceStage().GetComponent<UIThingElement>();
        FindUIObject.screenNode.localScale = new Vector3(2, 2, 1);

        stage.SetCrThingData();
        Assert.Equal(0f, stage.CrThing.position.x, 1);
        Assert.Equal(10000f, stage.CrThing.position.y, 1);
    }

    // Placed while the plan is zoomed in, the stage is drawn where writing it back keeps its model position.
    [Fact]
    public void StagePlacedWhileZoomedKeepsItsModelPosition()
    {
        PlanWithRoom(out TableGenerateManage tables);
        FindUIObject.screenNode.localScale = new Vector3(2, 2, 1);
        UIThingElement stage = PlaceStage().GetComponent<UIThingElement>();

        stage.SetCrThingData();
        Assert.Equal(0f, stage.CrThing.position.x, 1);
        Assert.Equal(10000f, stage.CrThing.position.y, 1);
    }

    // A 30 x 20 m hall with the stage at the top wall, at the default 4 m desk pitch: the main desks
    // flank the runway 48 px (fixedTableRadiu) out, the top row hangs 48 px below the stage, and
    // guests are numbered after the main desks alternately left and right.
    [Fact]
    public void GenerateFillsTheHallInFrontOfTheStageWithNumberedDesksAndTheAppTableFileListsThem()
    {
        PlanWithRoom(out TableGenerateManage tables);
        RectTransform stage = PlaceStage();
        RectTransform runway = (RectTransform)stage.Find("TStage");
        Generate(tables);

        List<UIThingElement> desks = Desks();
        Assert.Equal(18, desks.Count);
        Assert.Equal("18", tables.transform.Find("Num/Node/Num").GetComponent<Text>().text);
        float top = stage.position.y - stage.rect.height / 2 - 48;
        Assert.Equal(new[] { new Vector2(runway.position.x - 20 - 48, top), new Vector2(runway.position.x + 20 + 48, top) },
            desks.Where(d => d.elementType == UIThingElement.ElementType.MainDesk).Select(At).OrderBy(p => p.x).ToArray());
        List<UIThingElement> guests = desks.Where(d => d.elementType == UIThingElement.ElementType.GuestDesk).ToList();
        Assert.Equal(Enumerable.Range(3, 16), guests.Select(d => int.Parse(Label(d))).OrderBy(n => n));
        Assert.All(guests, d => Assert.Equal(int.Parse(Label(d)) % 2 == 1, d.transform.position.x < 960));
        // 64 px desks on the 80 px (4 m) pitch, all inside the walls (x 660..1260, y 340..740).
        foreach (UIThingElement a in desks)
        {
            Vector3 p = a.transform.position;
            Assert.True(p.x - 32 > 660 && p.x + 32 < 1260 && p.y - 32 > 340 && p.y + 32 < 740, a.name);
            Assert.All(desks.Where(b => b != a), b => Assert.True(Vector3.Distance(p, b.transform.position) >= 80f));
        }

        // Saving the hall stores the desk positions and writes the app's table file (model mm, truncated).
        OperationControll.CreateTableByStage();
        string file = Path.Combine(root, "tables.txt");
        Assert.Equal(1, Hall.SaveTableToJson(file, "7"));
        JsonData json = JsonMapper.ToObject(File.ReadAllText(file));
        Assert.Equal("7", (string)json["hid"]);
        Assert.Equal(new[] { 50, -15400, 10400, 0, 10000, 1 }, new[] { "unit", "sx", "sy", "stage.x", "stage.y", "total" }
            .Select(k => k.StartsWith("stage") ? (int)json["stage"][k.Substring(6)] : (int)json[k]));
        JsonData list = json["list"][0];
        Assert.Equal(18, (int)list["num"]);
        var rows = Enumerable.Range(0, list["data"].Count).Select(i => list["data"][i]).ToList();
        Assert.Equal(Enumerable.Range(3, 16), rows.Where(r => (int)r["type"] == 0).Select(r => (int)r["no"]));
        foreach (UIThingElement d in desks)
        {
            Vector2 mm = (At(d) - new Vector2(960, 540)) * 50;
            Assert.Single(rows, r => (int)r["type"] == (d.elementType == UIThingElement.ElementType.MainDesk ? 1 : 0)
                && Mathf.Abs((int)r["x"] - mm.x) <= 1 && Mathf.Abs((int)r["y"] - mm.y) <= 1);
        }
    }

    // Without a stage a 20 px aisle (fixedTStageLength) is left at the middle, the top row starts
    // below the top wall, and each row is numbered from the outside in.
    [Fact]
    public void WithoutAStageTheAisleIsTheMiddleOfTheRoom()
    {
        PlanWithRoom(out TableGenerateManage tables);
        Generate(tables);

        List<UIThingElement> desks = Desks();
        Assert.Equal(24, desks.Count);
        Assert.Equal(new[] { new Vector2(902, 644), new Vector2(1018, 644) },
            desks.Where(d => d.elementType == UIThingElement.ElementType.MainDesk).Select(At).OrderBy(p => p.x).ToArray());
        Assert.Equal(new Vector2(742, 644), At(desks.Single(d => d.elementType == UIThingElement.ElementType.GuestDesk && Label(d) == "3")));

        // The app's table file stays valid JSON with an empty stage.
        OperationControll.CreateTableByStage();
        string file = Path.Combine(root, "tables.txt");
        Assert.Equal(1, Hall.SaveTableToJson(file, "7"));
        Assert.Equal(0, JsonMapper.ToObject(File.ReadAllText(file))["stage"].Count);
    }

    [Fact]
    public void GeneratingAgainReplacesTheDesksInTheHallModelToo()
    {
        PlanWithRoom(out TableGenerateManage tables);
        Generate(tables);
        Generate(tables);

        Assert.Equal(24, Desks().Count);
        Assert.Equal(24, Hall.tableWorkingList.Count);
        Assert.Equal("最优桌数 24桌", Variants(tables).options[0].text);

        // A layout that is only shown (not saved to the hall model) leaves the model's desks alone.
        UIPlane plane = FindUIObject.planeAreaRect.GetComponentInChildren<UIPlane>();
        FindUIObject.uiRoot.GetComponent<AutoCalculationPos>().CalculatePos(FindUIObject.thingElement, plane.GetMinPosOfPolgonBox(), plane.GetMaxPosOfPolgonBox(), plane.GetVectorWithUIPlane());
        Assert.Equal(24, Desks().Count);
        Assert.Equal(24, Hall.tableWorkingList.Count);
    }

    // A count splits between the sides, the odd one to the left, main desks included; guests are
    // numbered outward from the aisle.
    [Fact]
    public void GivenACountOnlyThatManyDesksArePlaced()
    {
        PlanWithRoom(out TableGenerateManage tables);
        Generate(tables, 7);

        List<UIThingElement> desks = Desks();
        Assert.Equal(7, desks.Count);
        Assert.Equal(4, desks.Count(d => d.transform.position.x < 960));
        Assert.Equal(2, desks.Count(d => d.elementType == UIThingElement.ElementType.MainDesk));
        Assert.Equal(new Vector2(822, 644), At(desks.Single(d => d.elementType == UIThingElement.ElementType.GuestDesk && Label(d) == "3")));
        Assert.Equal("7", tables.transform.Find("Num/Node/Num").GetComponent<Text>().text);
    }

    // The upper right quarter of the bounding box is not room: its cells, and those touching the
    // walls around it, get no desk, so the right side also loses its main desk.
    [Fact]
    public void CellsOutsideTheOutlineOrOnAWallGetNoDesk()
    {
        PlanWithRoom(out TableGenerateManage tables, Room[0], Room[1], new Vector2(15000, 0), Vector2.zero, new Vector2(0, 10000), Room[3]);
        Generate(tables);

        List<UIThingElement> desks = Desks();
        Assert.Equal(18, desks.Count);
        Assert.DoesNotContain(desks, d => d.transform.position.x > 960 && d.transform.position.y + 32 > 540);
        Assert.Equal(new Vector2(902, 644), At(desks.Single(d => d.elementType == UIThingElement.ElementType.MainDesk)));
    }

    // Best, max and added layouts each keep their own desks: choosing one in the list saves the shown
    // desks and draws the chosen layout's; only an added layout can be deleted.
    [Fact]
    public void EachLayoutVariantKeepsItsOwnDesks()
    {
        PlanWithRoom(out TableGenerateManage tables);
        Text tip = TipPanel();
        Dropdown variants = Variants(tables);
        Generate(tables);
        List<Vector2> best = Desks().Select(At).OrderBy(p => p.x).ThenBy(p => p.y).ToList();

        variants.value = 1;
        Assert.Empty(Desks());
        Generate(tables, 7);
        Assert.Equal(new[] { "最优桌数 24桌", "最大桌数 7桌", "添加" }, variants.options.Select(o => o.text));

        variants.value = 0;
        Assert.Equal(best, Desks().Select(At).OrderBy(p => p.x).ThenBy(p => p.y));
        Assert.Equal(24, Hall.tableWorkingList.Count);

        tables.OnDeleteTableEvent();
        Assert.Equal("最优桌数、最多桌数、添加是不能被删除的", tip.text);
        variants.value = 2;
        Assert.Equal(new[] { "最优桌数 24桌", "最大桌数 7桌", "0桌", "添加" }, variants.options.Select(o => o.text));
        Assert.Equal(2, variants.value);
        Assert.Empty(Desks());
        Assert.Equal(2, Hall.tableWorkingMode);

        tables.OnDeleteTableEvent();
        Assert.Equal("删除成功", tip.text);
        Assert.Equal(3, variants.options.Count);
        Assert.Equal(0, Hall.tableExGroupCount);
        Assert.Equal(24, Desks().Count);
    }

    internal static Text TipPanel()
    {
        var top = new GameObject("TopPanel");
        top.SetActive(false);
        FindUIObject.topPanelManage = top.AddComponent<TopFuctionPanelManage>();
        var tip = Node(top.transform, "BubbleTipShow").gameObject.AddComponent<BubbleTipMessage>();
        tip.backImage = Node(tip.transform, "Back", typeof(Image)).GetComponent<Image>();
        tip.showText = Node(tip.backImage.transform, "Text", typeof(Text)).GetComponent<Text>();
        FindUIObject.topPanelManage.bubbleTipShow = tip;
        return tip.showText;
    }


    static IEnumerator Run(IEnumerator inner, Action done)
    {
        yield return inner;
        done();
    }

    // The KT board screen: a 4 x 3 m board outline with a picture, the board built from it, the
    // editor's WeddingManager, the thing categories loaded, and the save panel (KTSavePanel prefab).
    KTSavePlane KTBoardScreen(bool buildBoard = true)
    {
        Text tip = TipPanel();
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        new GameObject("Root").AddComponent<RectTransform>();
        Node(GameObject.Find("Root").transform, "Canvas", typeof(CaseAniManageTime));
        WeddingManager wm = WeddingManager.CreateSingleton();
        Assert.True(Host.RunUntil(() => wm.EditCaseItem != null, 1f / 30f, 100));
        FindUIObject.mouseControl = new GameObject("MouseControl").AddComponent<MouseControl>();
        var wall = new ThingCategoryItem("背景", 3);
        new ThingCategoryItem("KT板", 31).Parent = wall;
        new ThingCategoryItem("立牌", 32).Parent = wall;
        ThingCategoryManager.GetCategoryList().Add(wall);
        ThingCategoryManager.GetCategoryList().Add(new ThingCategoryItem("空分类", 4));

        var picture = new Texture2D(4, 4);
        string png = Path.Combine(root, "wedding.png");
        File.WriteAllBytes(png, picture.EncodeToPNG());
        RegionManage rm = RegionManage.Instance;
        rm.InitData();
        DUndoManage.Instance.Clear();
        rm.UnRegisterPointEvent(OnPoint);
        rm.UnRegisterLineEvent(OnLine);
        rm.UnRegisterRegionEvent(OnRegion);
        rm.RegisterPointEvent(OnPoint, "ttables");
        rm.RegisterLineEvent(OnLine, "ttables");
        rm.RegisterRegionEvent(OnRegion, "ttables");
        rm.SetRectStart(Vector2.zero);
        rm.SetOutRectPoint(Vector2.zero, new Vector2(4000, 3000));
        rm.outRegion.texturePath = png;
        FindUIObject.kTModelManage = new GameObject("KTModelManage").AddComponent<KTModelManage>();
        if (buildBoard)
        {
            bool built = false;
            FindUIObject.kTModelManage.StartCoroutine(Run(FindUIObject.kTModelManage.GenerateCurveModel(), () => built = true));
            Assert.True(Host.RunUntil(() => built));
        }
        GameObject rt = Resources.Load<GameObject>("Prefabs/RTCamera");
        new GameObject("Camera", typeof(Camera)).transform.SetParent(rt.transform);
        new GameObject("Workbench").transform.SetParent(rt.transform);

        RectTransform panel = Node(null, "KTSavePanel");
        panel.gameObject.SetActive(false);
        KTSavePlane save = panel.gameObject.AddComponent<KTSavePlane>();
        save.TopTitleText = Node(panel, "Title", typeof(Text)).GetComponent<Text>();
        save.leftRotateButton = Node(panel, "Left", typeof(Button)).GetComponent<Button>();
        save.rightRotateButton = Node(panel, "Right", typeof(Button)).GetComponent<Button>();
        save.scalePriviewSlider = Node(panel, "Scale", typeof(Slider)).GetComponent<Slider>();
        save.saveButton = Node(panel, "Save", typeof(Button)).GetComponent<Button>();
        save.canleButton = Node(panel, "Cancel", typeof(Button)).GetComponent<Button>();
        save.nameInputField = Node(panel, "Name", typeof(InputField)).GetComponent<InputField>();
        save.oneMenuDropDown = Node(panel, "OneMenu", typeof(Dropdown)).GetComponent<Dropdown>();
        save.oneMenuDropDown.captionText = Node(panel, "OneMenu/Label", typeof(Text)).GetComponent<Text>();
        save.secondMenuDropDown = Node(panel, "SecondMenu", typeof(Dropdown)).GetComponent<Dropdown>();
        save.secondMenuDropDown.captionText = Node(panel, "SecondMenu/Label", typeof(Text)).GetComponent<Text>();
        save.errorNameTipObj = Node(panel, "NameTip").gameObject;
        save.errorSecondMenuTipObj = Node(panel, "MenuTip").gameObject;
        return save;
    }

    static void OnPoint(DPoint p, global::EventType t) { }
    static void OnLine(DLine l, global::EventType t) { }
    static void OnRegion(DRegion r, global::EventType t) { }

    static string Tip()
    {
        return FindUIObject.topPanelManage.bubbleTipShow.showText.text;
    }

    // Save opens with the board picture's name; saving writes the board as an OBJ in its own folder.
    [Fact]
    public void SavingTheBoardWritesItsObjUnderTheGivenName()
    {
        KTSavePlane save = KTBoardScreen();
        save.ShowSaveCombinePanel(KTSaveType.Save);
        Host.Step();

        Assert.Equal("保存KT模型", save.TopTitleText.text);
        Assert.Equal("wedding", save.nameInputField.text);
        Assert.True(save.saveButton.interactable);
        Assert.False(FindUIObject.mouseControl.enabled);
        Assert.Equal(new[] { "背景 ", "KT板" }, new[] { save.oneMenuDropDown.captionText.text + " ", save.secondMenuDropDown.captionText.text });
        Assert.Equal(31, LeftPanelFuctionManage.thingSecondMenuId);
        save.saveButton.onClick.Invoke();

        string folder = Application.persistentDataPath + "/KTModel/wedding/";
        Assert.True(File.Exists(folder + "wedding.obj"));
        Assert.True(File.Exists(folder + "wedding.mtl"));
        Assert.True(File.Exists(folder + "wedding.png"));
        Assert.Contains("g front", File.ReadAllText(folder + "wedding.obj"));
        Assert.Equal("KT板模型保存成功。", Tip());
        Assert.False(save.gameObject.activeSelf);
        Assert.True(FindUIObject.mouseControl.enabled);
    }

    // Save as starts with an empty name, so saving stays disabled until one is typed.
    [Fact]
    public void SaveAsStartsNamelessAndSavesUnderTheTypedName()
    {
        KTSavePlane save = KTBoardScreen();
        save.ShowSaveCombinePanel(KTSaveType.SaveAs);
        Host.Step();

        Assert.Equal("另存KT模型", save.TopTitleText.text);
        Assert.Equal("", save.nameInputField.text);
        Assert.False(save.saveButton.interactable);
        save.nameInputField.text = "门头";
        Assert.True(save.saveButton.interactable);
        save.saveButton.onClick.Invoke();

        Assert.True(File.Exists(Application.persistentDataPath + "/KTModel/门头/门头.obj"));
        Assert.False(Directory.Exists(Application.persistentDataPath + "/KTModel/wedding"));
    }

    // A save with no name, or with a first-level category that has no second level, shows its tip,
    // writes nothing and keeps the panel open.
    [Fact]
    public void SaveWithoutNameOrSecondCategoryShowsItsTipAndWritesNothing()
    {
        KTSavePlane save = KTBoardScreen();
        save.ShowSaveCombinePanel(KTSaveType.SaveAs);
        Host.Step();
        save.OnSaveCombineObjectClick();
        Assert.True(save.errorNameTipObj.activeSelf);

        save.nameInputField.text = "门头";
        save.oneMenuDropDown.value = 1;
        Assert.Equal("", save.secondMenuDropDown.captionText.text);
        save.saveButton.onClick.Invoke();
        Assert.True(save.errorSecondMenuTipObj.activeSelf);

        Assert.True(save.gameObject.activeSelf);
        Assert.False(Directory.Exists(Application.persistentDataPath + "/KTModel"));
    }

    // A first category without a second level leaves the second menu empty; the categories picked
    // afterwards become the shared ids.
    [Fact]
    public void PickedCategoriesBecomeTheSharedIdsAlsoAfterAnEmptyFirstCategory()
    {
        KTSavePlane save = KTBoardScreen();
        ThingCategoryManager.GetCategoryList().Insert(0, new ThingCategoryItem("灯光", 5));
        save.ShowSaveCombinePanel(KTSaveType.Save);
        Host.Step();
        Assert.Equal("", save.secondMenuDropDown.captionText.text);

        save.oneMenuDropDown.value = 1;
        save.secondMenuDropDown.value = 1;
        Assert.Equal(3, LeftPanelFuctionManage.thingOneMenuId);
        Assert.Equal(32, LeftPanelFuctionManage.thingSecondMenuId);
    }

    [Fact]
    public void WithoutABoardThePanelDoesNotOpen()
    {
        KTSavePlane save = KTBoardScreen(false);
        save.ShowSaveCombinePanel(KTSaveType.Save);
        Host.Step();

        Assert.Equal("请先成KT板模型。", Tip());
        Assert.False(save.gameObject.activeSelf);
    }
}
