using System;
using System.IO;
using System.Linq;
using DorbeLix;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Win = Win32.StandIn.Host;

// The PC platform layer: the file and folder dialogs (FileControll) behind the trace image, app
// image, KT board, OBJ and album buttons, and the title bar's window calls (UITitleBar).
[Collection("engine")]
public class PlatformTests : IDisposable
{
    readonly string root = Path.Combine(Path.GetTempPath(), "platform-" + Guid.NewGuid().ToString("N"));

    public PlatformTests()
    {
        Host.Reset();
        Host.SetDataPath(root);
        Directory.CreateDirectory(Application.persistentDataPath + "/Temp");
        Win.Reset();
        KTControllFunction.textruePath = string.Empty;
    }

    public void Dispose()
    {
        Host.Reset();
        Win.Reset();
        try { Directory.Delete(root, true); } catch (IOException) { }
    }

    static RectTransform Node(Transform parent, string path, params Type[] comps)
    {
        return TablesAndKTSaveTests.Node(parent, path, comps);
    }

    // A w x h picture, see-through except for an opaque red block from (x0, y0) to (x1, y1).
    string Png(string name, int w, int h, int x0 = 0, int y0 = 0, int x1 = int.MaxValue, int y1 = int.MaxValue)
    {
        var tex = new Texture2D(w, h);
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
                tex.SetPixel(x, y, x >= x0 && x <= x1 && y >= y0 && y <= y1 ? Color.red : new Color(0, 0, 0, 0));
        string file = Path.Combine(root, name);
        File.WriteAllBytes(file, tex.EncodeToPNG());
        return file;
    }

    // Frames are paced a little so that files read through WWW arrive within them.
    static void Until(Func<bool> done)
    {
        Assert.True(Host.RunUntil(() => { System.Threading.Thread.Sleep(1); return done(); }, 1f / 30f, 2000));
    }

    static Texture2D Read(string file)
    {
        var tex = new Texture2D(2, 2);
        Assert.True(tex.LoadImage(File.ReadAllBytes(file)));
        return tex;
    }

    // The floor-plan screen of HallLayoutTests with what the trace-image buttons reach: the grid,
    // the measuring overlay, the palette, the trace image, its show button and the bubble tip.
    static ControllFuction PlanScreen()
    {
        HallLayoutTests.PlanEditor();
        FindUIObject.screenNode.gameObject.AddComponent<DrawLineMesh>().segmentSetting = new SegmentSettingBase();
        FindUIObject.screenNodeParent = Node(null, "ScreenNodeParent");
        FindUIObject.uIMeasuring = new GameObject("UIMeasuring").AddComponent<UIMeasuring>();
        FindUIObject.drawClassicManage = HallLayoutTests.Palette();
        FindUIObject.showCopyImageRect = Node(FindUIObject.uiRoot, "CopyImage", typeof(Image));
        FindUIObject.showCopyImageRect.gameObject.SetActive(false);
        TablesAndKTSaveTests.TipPanel();
        ControllFuction controll = new GameObject("ControllFuction").AddComponent<ControllFuction>();
        controll.show2DCopyImageBut = Node(null, "ShowCopyImage", typeof(Button)).GetComponent<Button>();
        controll.show2DCopyText = Node(controll.show2DCopyImageBut.transform, "Text", typeof(Text)).GetComponent<Text>();
        controll.show2DCopyImageBut.gameObject.SetActive(false);
        return controll;
    }

    // Import shows the picture at its size, copies it as the hall's painting file and switches the
    // brush to measuring; export writes it where the save dialog points.
    [Fact]
    public void TraceImage_ImportedShownAndExported()
    {
        ControllFuction controll = PlanScreen();
        string png = Png("plan.png", 200, 100);
        Win.DialogAnswer = png;
        controll.OnImportTextureClick();
        Image image = FindUIObject.showCopyImageRect.GetComponent<Image>();
        Until(() => image.sprite != null && File.Exists(AsyncThingUpload.Instance.TempHall2DPaintingFilePath()));
        Host.Step();

        Assert.True(image.gameObject.activeSelf);
        Assert.Equal(new Vector2(200, 100), FindUIObject.showCopyImageRect.sizeDelta);
        Assert.Equal(PointLineManage.BrushType.CopyMeasuring, PointLineManage.brushType);
        Assert.True(controll.show2DCopyImageBut.gameObject.activeSelf);
        Assert.Equal(File.ReadAllBytes(png), File.ReadAllBytes(AsyncThingUpload.Instance.TempHall2DPaintingFilePath()));

        string jpg = Path.Combine(root, "trace.jpg");
        Win.DialogAnswer = jpg;
        controll.OnExportTextureClick();
        Texture2D saved = Read(jpg);
        Assert.Equal(new[] { 200, 100 }, new[] { saved.width, saved.height });
    }

    // Only the listed extensions, as written (case included), pass; any other pick shows the tip,
    // and a cancelled dialog shows none and clears the error.
    [Fact]
    public void FilePick_OtherExtensionShowsErrorTip_CancelShowsNone()
    {
        FindUIObject.thingElement = Node(null, "ThingElement");
        FindUIObject.lineAreaRect = Node(null, "LineArea");
        Text tip = TablesAndKTSaveTests.TipPanel();
        ControllFuction controll = new GameObject("ControllFuction").AddComponent<ControllFuction>();

        foreach (string pick in new[] { "notes.txt", "PLAN.PNG" })
        {
            tip.text = "";
            Win.DialogAnswer = Path.Combine(root, pick);
            controll.OnImportTextureClick();
            Assert.Equal(FileControll.errorTip, tip.text);
            Assert.True(FileControll.isFileError);
        }

        tip.text = "";
        controll.OnImportTextureClick();
        Assert.Equal("", tip.text);
        Assert.False(FileControll.isFileError);
    }

    // The plan editor's FindUIObject: the scene's one is found by the export button; its Awake and
    // Start look up the whole scene, which this test builds itself.
    class SceneUI : FindUIObject
    {
        void Awake() { }
        void Start() { }
    }

    // The 2D plan is captured (the stand-in's screen reads back blank) and written as a PNG to the
    // chosen path; the hidden UI comes back afterwards.
    [Fact]
    public void AppImage_WrittenToChosenPath()
    {
        ControllFuction controll = PlanScreen();
        new GameObject("UICanvas").AddComponent<SceneUI>();
        TopFuctionPanelManage top = FindUIObject.topPanelManage;
        PanelsTests.SetField(top, "SceneShowTextObj", Node(top.transform, "SceneShowText").gameObject);
        PanelsTests.SetField(top, "syncIphonButton", Node(top.transform, "SnycIphone", typeof(Button)).GetComponent<Button>());
        PanelsTests.SetField(top, "renderImageBut", Node(top.transform, "RenderImage", typeof(Button)).GetComponent<Button>());
        top.gameObject.SetActive(true);
        FindUIObject.topShadowObj = new GameObject("TopShadow");
        FindUIObject.ui2DPlaneRoot = new GameObject("UI2DPlane");
        Image back = FindUIObject.uiRoot.GetComponent<Image>();
        back.color = Color.white;

        string file = Path.Combine(root, "app.png");
        Win.DialogAnswer = file;
        controll.OnExportAppImageClick();
        Assert.True(Host.RunUntil(() => File.Exists(file), 1f / 30f, 20));

        Assert.Equal(Screen.width, Read(file).width);
        Assert.True(top.gameObject.activeSelf && FindUIObject.topShadowObj.activeSelf && FindUIObject.ui2DPlaneRoot.activeSelf);
        Assert.Equal(Color.white, back.color);
    }

    // The KT board screen as its import and export buttons reach it: the toolbar with its editor and
    // model nodes, the outline editor, loading panel, palette tip, attribute panel, outline
    // extractor, the editor's WeddingManager and the board's model manager.
    static KTControllFunction KTScreen()
    {
        RenderAndLightTests.Editor();
        TablesAndKTSaveTests.TipPanel();
        TopFuctionPanelManage top = FindUIObject.topPanelManage;
        PanelsTests.SetField(top, "SceneShowTextObj", Node(top.transform, "SceneShowText").gameObject);
        PanelsTests.SetField(top, "sceneText", Node(top.transform, "SceneShowText/Label", typeof(Text)).GetComponent<Text>());
        RectTransform bar = Node(null, "KTControllFuction");
        Node(bar, "KTNode");
        Node(bar, "ModelNode");
        top.kTControllFunction = bar.gameObject.AddComponent<KTControllFunction>();
        top.kTControllFunction.Show();
        RectTransform attribute = Node(null, "KTAttribute");
        Node(attribute, "BackNode/TopTip/Button", typeof(Button));
        FindUIObject.kTAttributeManage = attribute.gameObject.AddComponent<KTAttributeManage>();
        RectTransform wait = Node(null, "LoadingWait");
        Node(wait, "RotateImage");
        Node(wait, "Node/RotateImage_Left");
        FindUIObject.loadingWait = wait.gameObject.AddComponent<LoadingWait>();
        FindUIObject.kTLeftPlaneManage = new GameObject("KTLeftPlane").AddComponent<KTLeftPlaneManage>();
        FindUIObject.kTLeftPlaneManage.tipControllNode = new GameObject("TipControllNode");
        FindUIObject.pNGOutLineExtract = new GameObject("PNGOutLine").AddComponent<PNGOutLineExtract>();
        FindUIObject.ktScreenRect = Node(null, "KTScreen");
        FindUIObject.ktPointRect = Node(FindUIObject.ktScreenRect, "PointArea");
        FindUIObject.ktBackRoot = new GameObject("KTBackRoot");
        FindUIObject.ktLoadModelTrans = new GameObject("KTLoadModel").transform;
        FindUIObject.kTModelManage = new GameObject("KTModelManage").AddComponent<KTModelManage>();
        KTModelTests.FreshEditor();
        return top.kTControllFunction;
    }

    // The opaque part of the picked PNG becomes the board outline carrying the picture, and the
    // board is built from it.
    [Fact]
    public void PngPick_BecomesKTOutlineAndBoard()
    {
        KTControllFunction kt = KTScreen();
        string png = Png("logo.png", 40, 30, 10, 5, 29, 24);
        Win.DialogAnswer = png;
        kt.OnImportTextureClick();
        Until(() => !FindUIObject.ktBackRoot.activeSelf);

        DRegion outline = RegionManage.Instance.outRegion;
        Assert.Equal(png, outline.texturePath);
        Assert.Equal(png, KTControllFunction.textruePath);
        Assert.Equal(new Vector2(10, 5), new Vector2(outline.points.Min(p => p.position.x), outline.points.Min(p => p.position.y)));
        Assert.Equal(new Vector2(29, 24), new Vector2(outline.points.Max(p => p.position.x), outline.points.Max(p => p.position.y)));
        Assert.NotNull(FindUIObject.kTModelManage.GetModel());
        Assert.True(kt.transform.Find("ModelNode").gameObject.activeSelf);
        Assert.False(FindUIObject.loadingWait.gameObject.activeSelf);
    }

    // Export writes the board as OBJ (with its mtl) where the save dialog points; the read button
    // loads that file back under the loaded-model node.
    [Fact]
    public void KTBoard_ExportedAsObjToChosenPath_ReadBack()
    {
        KTControllFunction kt = KTScreen();
        RegionManage.Instance.SetRectStart(Vector2.zero);
        RegionManage.Instance.SetOutRectPoint(Vector2.zero, new Vector2(4000, 3000));
        StandInSession.Run(FindUIObject.kTModelManage.GenerateCurveModel());

        string obj = Path.Combine(root, "export", "board.obj");
        Win.DialogAnswer = obj;
        // After writing, the folder is opened with Process.Start, which Unity's Mono hands to the
        // shell (Explorer); .NET here refuses a folder unless UseShellExecute is set.
        Exception opened = Record.Exception(() => kt.ExportMode());
        Assert.True(opened == null || opened is System.ComponentModel.Win32Exception, opened?.ToString());
        Assert.Contains("g front", File.ReadAllText(obj));
        Assert.True(File.Exists(Path.Combine(root, "export", "board.mtl")));

        LoadObjAndMtl loader = Node(null, "LoadingProgress").gameObject.AddComponent<LoadObjAndMtl>();
        loader.progressSlider = Node(loader.transform, "Slider", typeof(Slider)).GetComponent<Slider>();
        loader.progressText = Node(loader.transform, "Text", typeof(Text)).GetComponent<Text>();
        loader.gameObject.SetActive(false);
        Win.DialogAnswer = obj;
        loader.ShowLoadingProgressPanel();
        Assert.True(Host.RunUntil(() => !loader.gameObject.activeSelf, 1f / 30f, 100));

        Transform loaded = FindUIObject.ktLoadModelTrans.Find("board");
        Assert.Equal(FindUIObject.kTModelManage.GetModel().GetComponentsInChildren<MeshFilter>().Select(f => f.name),
            loaded.GetComponentsInChildren<MeshFilter>().Select(f => f.name));
    }

    // A ticked thumbnail is copied into the folder chosen in the folder dialog.
    [Fact]
    public void Album_CopiesTickedPhotoToChosenFolder()
    {
        RenderAndLightTests.Editor();
        RenderImageManage panel = RenderAndLightTests.RenderPanel();
        RenderPhotoManage album = RenderAndLightTests.PhotoPanel();
        RectTransform loading = Node(null, "LoadingRenderImage");
        foreach (string n in new[] { "ShowText/LoadingRate", "ShowText/Name" }) Node(loading, "GroundBack/ProgressBackGrond/" + n, typeof(Text));
        Node(loading, "GroundBack/ProgressBackGrond/ShowSlider/Slider", typeof(Slider));
        FindUIObject.LoadingRenderImage = loading.gameObject.AddComponent<LoadRenderImage>();
        MessageTipShow message = RenderAndLightTests.MessageTip();
        panel.OnRenderCurrImage();
        Host.RunUntil(() => Time.realtimeSinceStartup > 2);
        album.ShowPhotoPanle();
        for (int i = 0; i < 3; i++) Host.Step();

        PhotoItem item = Assert.Single(album.transform.Find("Back/BottomNode/SmallPreview/Viewport/Content").GetComponentsInChildren<PhotoItem>(true));
        item.transform.Find("Toggle").GetComponent<Toggle>().isOn = true;
        string folder = Path.Combine(root, "download");
        Win.DialogAnswer = folder;
        album.OnLargeImageDownLoad();

        string copy = Path.Combine(folder, Path.GetFileName(item.GetTexturePath()));
        Assert.Equal(File.ReadAllBytes(item.GetTexturePath()), File.ReadAllBytes(copy));
        Assert.Equal("下载图片完成", message.contentText.text);
        Assert.False(loading.Find("GroundBack").gameObject.activeSelf);
    }

    // Start makes the program's window borderless at the bar's size, centred on the screen; the
    // bar drags it, and its buttons minimize, maximize and restore it.
    [Fact]
    public void TitleBar_SetsUpWindow_DragsMinimizesMaximizesAndRestores()
    {
        Host.SetScreenSize(1920, 1080);
        UITitleBar bar = new GameObject("UICanvas").AddComponent<UITitleBar>();
        bar.maxBox1 = new GameObject("Max").transform;
        bar.maxBox2 = new GameObject("Restore").transform;
        Host.Step();
        Assert.Equal(new[] { 160, 90, 1600, 900 }, Window());
        Assert.Equal(0x80800000u, Win.WindowStyle);

        // Pressed on the bar and moved by (50, -20): the window follows, and the pointer is back
        // at the pressed spot of the window.
        Host.SetMousePosition(new Vector3(400, 1070, 0));
        Host.SetMouseButton(0, true);
        Host.Step();
        Assert.True(bar.IsMoving);
        Host.SetMousePosition(new Vector3(450, 1050, 0));
        Host.Step();
        Host.SetMousePosition(new Vector3(400, 1070, 0));
        Host.Step();
        Host.SetMouseButton(0, false);
        Host.Step();
        Assert.False(bar.IsMoving);
        Assert.Equal(new[] { 210, 110, 1600, 900 }, Window());

        // Pressed below the bar: nothing moves.
        Host.SetMousePosition(new Vector3(400, 500, 0));
        Host.SetMouseButton(0, true);
        Host.Step();
        Host.SetMousePosition(new Vector3(600, 300, 0));
        Host.Step();
        Host.SetMouseButton(0, false);
        Host.Step();
        Assert.Equal(new[] { 210, 110, 1600, 900 }, Window());

        bar.btnMaxSize();
        Assert.True(Win.IsMaximized);
        Assert.Equal(new[] { 0, 0, 1920, 1080 }, Window());
        Assert.True(bar.maxBox2.gameObject.activeSelf);
        bar.btnMaxSize();
        Assert.False(Win.IsMaximized);
        Assert.Equal(new[] { 210, 110, 1600, 900 }, Window());
        Assert.True(bar.maxBox1.gameObject.activeSelf);

        bar.btnMinSize();
        Assert.True(Win.IsMinimized);
    }

    static int[] Window()
    {
        return new[] { Win.WindowX, Win.WindowY, Win.WindowWidth, Win.WindowHeight };
    }
}
