/*
 * Runs UI and loading jobs against a local HTTP server and the engine host, one frame at a time.
 * Each test instance gets a new server and a unique temp root, handed to DiySceneTests' Begin.
 * Dispose then puts back the static game mode, pick-up type and prefs that the tests change, stops
 * the server and resets the host. The helpers build the exact child paths that each panel
 * component looks up: Panel first installs the loading-wait panel, Pager attaches a paging panel,
 * and Prefab dresses a Resources prefab with named children and its script. Until steps frames
 * until a condition holds, and most assertions wait on it for server replies.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static DiySceneTests;

// Jobs that rest on what the engine and the server stand-ins do for them: the walkthrough HUD, venue
// loading errors, the hall in Game mode, the cookie, share, hall library, texture and brush panels.
[Collection("engine")]
public class StandInJobsTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own server.
    /// </summary>
    readonly StandInServer.Server server = new StandInServer.Server();
    /// <summary>
    /// A fresh GUID in the folder name keeps each test's files apart from every other run.
    /// </summary>
    readonly string root = Path.Combine(Path.GetTempPath(), "jobs-" + Guid.NewGuid().ToString("N"));

    public StandInJobsTests()
    {
        Begin(server, root);
        // The upload singleton is static and outlives test instances, so it is reset for each
        // test.
        AsyncThingUpload.Instance.ForceReset();
    }

    public void Dispose()
    {
        // gameMode and pickUPType are statics that the hall and brush tests change, so they go
        // back to Tool and NoPickUp here.
        MyGlobal.gameMode = MyGlobal.GameMode.Tool;
        SelectThing.pickUPType = PickUPType.NoPickUp;
        PlayerPrefs.DeleteAll();
        server.Stop();
        // Host.Reset comes after server.Stop, so nothing the server sent can land in the next
        // test's host.
        Host.Reset();
    }

    // Frames are paced a little so that real HTTP replies arrive within them.
    static bool Until(Func<bool> done)
    {
        // Each frame sleeps 1 ms and advances 1/30 s, with 5000 as the limit. It returns false
        // when the limit is hit, so callers assert on the result.
        return Host.RunUntil(() => { System.Threading.Thread.Sleep(1); return done(); }, 1f / 30f, 5000);
    }

    static void LoadingPanel()
    {
        // LoadingWait expects RotateImage and Node/RotateImage_Left under it. Tests treat its
        // object going inactive as the end of a load.
        var wait = new GameObject("LoadingWaitPanel", typeof(RectTransform));
        Node(wait.transform, "RotateImage");
        Node(wait.transform, "Node/RotateImage_Left");
        FindUIObject.loadingWait = wait.AddComponent<LoadingWait>();
    }

    static Transform Panel(string name)
    {
        // Every panel gets a new loading-wait panel, because the panels show it while they load.
        LoadingPanel();
        return new GameObject(name, typeof(RectTransform)).transform;
    }

    // The pager (BottomPanel) placed under parent.
    static void Pager(Transform parent, string name = "BottomPanel")
    {
        Transform content;
        PagingManage pager = PanelsTests.Pager(out content);
        // The name defaults to BottomPanel. The texture panel looks for "BottomPanle" instead, so
        // the name is a parameter.
        pager.name = name;
        pager.transform.SetParent(parent, false);
    }

    // The item prefab at path with its script and the named children (Image, Text, Slider or plain nodes).
    static void Prefab(string path, Type script, string images, string texts, string sliders, string nodes)
    {
        // Each list is split on commas with empty entries dropped, so "" adds nothing. A null type
        // in the tuple adds a plain node instead of a component. The script is added last, after
        // all its children exist.
        GameObject item = Resources.Load<GameObject>(path);
        item.AddComponent<RectTransform>();
        foreach (var (list, type) in new[] { (images, typeof(Image)), (texts, typeof(Text)), (sliders, typeof(Slider)), (nodes, null) })
            foreach (string n in list.Split(',', StringSplitOptions.RemoveEmptyEntries))
                if (type == null) Node(item.transform, n); else Node(item.transform, n, type);
        item.AddComponent(script);
    }

    // The walkthrough HUD (IMGUI, drawn in OnGUI) takes a host mouse click on its light button.
    [Fact]
    public void WalkthroughLightButtonClickedWithTheMouseTurnsTheLightsOff()
    {
        StoreCase(server, "<WeddingCase><Version>143</Version></WeddingCase>");
        PlayerPrefs.SetString("diycaseid", "5");
        // The light button is 256 px square at (0.8 w - 64, 0.2 h - 128) from the top left.
        Host.SetMousePosition(new Vector3(Screen.width * 0.8f, Screen.height * 0.8f, 0));
        // The mouse is placed before the scene opens. Mouse y counts up from the bottom, so 0.8 h
        // from the bottom is 0.2 h from the top, the button's middle row, and 0.8 w lies 64 px
        // inside its left edge.
        OpenScene();
        Assert.True(RunUntilMessage("loaded"));
        // One extra frame after "loaded" lets the HUD draw with the lights still on before the
        // click.
        Host.Step();
        Assert.False(ThingObject.isLightOff);

        // Press and release happen on separate frames, so OnGUI sees a mouse-down and then a
        // mouse-up, which together make the click.
        Host.SetMouseButton(0, true);
        Host.Step();
        Host.SetMouseButton(0, false);
        Host.Step();

        Assert.True(ThingObject.isLightOff);
    }

    // Manifest and settings bundles load, the scene bundle is missing: the host hears loaderror, then back.
    [Fact]
    public void VenueWithoutItsLevelBundleIsReportedToTheHostAndGoesBack()
    {
        // Files go under the platform folder of venue test10, in the garden subfolder.
        string dir = server.WorkPath("files/test10/" + Utility.GetPlatformName() + "/garden/");
        // Only the manifest and settings bundles are written; scenes/garden.bytes is never
        // created, so that download fails.
        Bundle(dir + "garden", "AssetBundleManifest.bytes", "");
        Bundle(dir + "resources/variants/garden", "settings.txt", "<wed3d/>");
        LoadScenes load = OpenVenue(server);

        Assert.True(RunUntilMessage("back"));
        // "loaderror" must be the message just before "back", so the error is reported before the
        // scene goes back.
        Assert.Equal("loaderror", SDK.Messages[SDK.Messages.Count - 2]);
        Assert.StartsWith("Error Asset: scenes/garden.bytes: Failed downloading bundle", load.errorText.text);
        // The loader object stays active, so the error text remains on screen.
        Assert.True(load.loader.activeSelf);
    }

    // In Game mode the hall's bounds come from its box colliders (parented, not roof) before the lights are set.
    [Fact]
    public void HallLoadedInGameModeTakesItsBoundsFromTheHallCollidersAndSetsTheLights()
    {
        MyGlobal.gameMode = MyGlobal.GameMode.Game;
        WeddingManager wm = RenderAndLightTests.Editor();
        // The cube is centred at (4, 1.5, 2) with half-sizes (1, 1.5, 0.1), so its box spans x 3
        // to 5, y 0 to 3 and z 1.9 to 2.1. That gives the expected max of (5, 3, 2.1). The
        // expected min of zero means the origin lies inside the bounds too.
        GameObject wall = GameObject.CreatePrimitive(PrimitiveType.Cube);
        wall.transform.SetParent(new GameObject("Hall").transform);
        wall.transform.position = new Vector3(4, 1.5f, 2);
        wall.transform.localScale = new Vector3(2, 3, 0.2f);
        // The lights start off, so the false at the end shows that LoadHall turned them on.
        ThingObject.isLightOff = true;

        StandInSession.Run(wm.LoadHall(new RDHallItem()));

        Assert.True((wm.HallBounds.max - new Vector3(5, 3, 2.1f)).sqrMagnitude < 1e-6f, wm.HallBounds.ToString());
        Assert.Equal(Vector3.zero, wm.HallBounds.min);
        Assert.False(ThingObject.isLightOff);
    }

    // The cookie panel lists the textures shipped under Resources/CookieTex.
    [Fact]
    public void CookiePanelListsTheCookieTexturesAndSelectsTheNamedOne()
    {
        // The cookie item gets a Toggle script, a Label text and a SelectImage node. Its
        // Background needs a RawImage, which Prefab cannot add, so a separate call adds it.
        Prefab("UIPrefabs/CookieItem", typeof(Toggle), "", "Label", "", "mask/SelectImage");
        Node(Resources.Load<GameObject>("UIPrefabs/CookieItem").transform, "mask/Background", typeof(RawImage));
        Transform panel = Panel("CookieShowPanle");
        Node(panel, "BakcGround/ShowArea/TopTip/CloseButton", typeof(Button));
        Transform content = Node(panel, "BakcGround/ShowArea/ShowCookie/Viewport/Content", typeof(GridLayoutGroup), typeof(ToggleGroup));
        CookieShowManage cookies = panel.gameObject.AddComponent<CookieShowManage>();

        // Cookie02 is passed as the current texture; it becomes the second item and the only one
        // switched on.
        cookies.ShowCookiePanle(cookies.GetCookieImage(), "Cookie02", TextureType.CookieTexture);

        Assert.Equal(new[] { "Cookie01", "Cookie02" }, content.Cast<Transform>().Select(c => c.name));
        Assert.True(content.GetChild(1).GetComponent<Toggle>().isOn);
        Assert.Equal("Cookie02", content.GetChild(1).Find("mask/Background").GetComponent<RawImage>().texture.name);
    }

    // The "sync to phone" panel shows the case's share link and sends the case to a typed phone number.
    [Fact]
    public void SyncToPhoneShowsTheShareLinkAndSendsTheCaseToThePhone()
    {
        StoreCase(server, "<WeddingCase/>");
        // The tip panel's text is where both the result of the send and its errors appear.
        Text tip = TablesAndKTSaveTests.TipPanel();
        FindUIObject.mouseControl = new GameObject("MouseControl").AddComponent<MouseControl>();
        // Case id 5 is what produces the /share/program/5 link checked below.
        RenderAndLightTests.Editor().EditCaseItem.id = "5";
        Transform panel = Panel("ShareFuctionPanel");
        // The panel stays inactive while its fields are assigned. Unity delays a component's Awake
        // until its object becomes active, so startup sees every field set.
        panel.gameObject.SetActive(false);
        ShareFuctionManage share = panel.gameObject.AddComponent<ShareFuctionManage>();
        share.urlField = Node(panel, "Url", typeof(InputField)).GetComponent<InputField>();
        share.phoneField = Node(panel, "Phone", typeof(InputField)).GetComponent<InputField>();
        share.sendButton = Node(panel, "Send", typeof(Image), typeof(Button)).GetComponent<Button>();
        share.closeButton = Node(panel, "Close", typeof(Image), typeof(Button)).GetComponent<Button>();
        panel.gameObject.SetActive(true);

        share.ShowSharePanle();
        // The link is filled in from a server reply, so the test waits for it.
        Assert.True(Until(() => share.urlField.text != ""));
        Assert.Equal(server.BaseUrl + "/share/program/5", share.urlField.text);
        share.phoneField.text = "13800138000";
        share.sendButton.onClick.Invoke();

        Assert.True(Until(() => tip.text == "发送成功"), tip.text);
        // The server records each share in shares.json, and the first entry must hold the typed
        // number and the case id.
        JsonNode sent = JsonNode.Parse(File.ReadAllText(server.WorkPath("shares.json")))[0];
        Assert.Equal("13800138000", (string)sent["phone"]);
        Assert.Equal("5", (string)sent["program_id"]);
    }

    // A layout saved without a painting is listed in "my layouts" of the hall library.
    [Fact]
    public void NewHallLayoutIsListedInMyLayouts()
    {
        // Requests to the upload host are redirected to the local server's /upload endpoint.
        Host.UrlMap += ";http://upload.qiniup.com=" + server.BaseUrl + "/upload";
        UploadTests.WriteTempFiles("testhall2d.png", "testuploadxml.xml");
        // The layout is posted with a name and a hotel but no painting. Any upload failure is
        // reported with its error text.
        StandInSession.Run(AsyncThingUpload.Instance.PostData(new PostDataItem(PDThingType.HallLayout) { name = "二号厅", hotel_name = "花园酒店" }));
        Assert.False(AsyncThingUpload.Instance.IsFailed(), AsyncThingUpload.Instance.GetErrorInfo());
        Prefab("UIPrefabs/HallItem", typeof(ShowHallItem), "ShowImage,ShowImage/SourceImage,ShowImage/MaskImage/Image", "ShowImage/MaskImage/Text,ShowText/Name,ShowText/Describe",
            "ShowImage/LoadingBack/Slider", "ShowImage/LoadingBack/Loading");
        Transform panel = Panel("HallLibrary");
        // The panel is kept inactive while it is built, for the same reason as the share panel.
        panel.gameObject.SetActive(false);
        foreach (string b in new[] { "CloseButton", "DrawHall", "SearchAndFilter/Search/SearchButton" }) Node(panel, "BackGround/TopArea/" + b, typeof(Image), typeof(Button));
        foreach (string t in new[] { "MyHall", "ServerHall" }) Node(Node(panel, "BackGround/TopArea/" + t, typeof(Toggle)), "Text", typeof(Text));
        Node(panel, "BackGround/TopArea/SearchAndFilter/Search/InputField", typeof(InputField));
        Node(panel, "BackGround/ShowTextArea/Text", typeof(Text));
        Transform content = Node(panel, "BackGround/ShowImagePanel/Viewport/Content", typeof(GridLayoutGroup));
        Node(panel, "BackGround/ShowImagePanel/Scrollbar Vertical", typeof(Scrollbar));
        Pager(panel.Find("BackGround"));
        panel.gameObject.AddComponent<ShowHallManage>();
        panel.gameObject.SetActive(true);

        // Switching the MyHall toggle on is what starts the load of "my layouts".
        panel.Find("BackGround/TopArea/MyHall").GetComponent<Toggle>().isOn = true;

        // The list counts as done only once an item exists and the loading-wait panel is hidden
        // again.
        Assert.True(Until(() => content.childCount > 0 && !FindUIObject.loadingWait.gameObject.activeSelf));
        ShowHallItem layout = content.GetChild(0).GetComponent<ShowHallItem>();
        Assert.Equal("二号厅", layout.rDHallItem.name);
        Assert.Equal("花园酒店", layout.rDHallItem.hotel_name);
    }

    // A second load of the hall library started while the first is waiting shows the plans once.
    [Fact]
    public void OverlappingHallLibraryLoadsListThePlansOnce()
    {
        Prefab("UIPrefabs/HallItem", typeof(ShowHallItem), "ShowImage,ShowImage/SourceImage,ShowImage/MaskImage/Image", "ShowImage/MaskImage/Text,ShowText/Name,ShowText/Describe",
            "ShowImage/LoadingBack/Slider", "ShowImage/LoadingBack/Loading");
        Transform panel = Panel("HallLibrary");
        foreach (string b in new[] { "CloseButton", "DrawHall", "SearchAndFilter/Search/SearchButton" }) Node(panel, "BackGround/TopArea/" + b, typeof(Image), typeof(Button));
        foreach (string t in new[] { "MyHall", "ServerHall" }) Node(Node(panel, "BackGround/TopArea/" + t, typeof(Toggle)), "Text", typeof(Text));
        Node(panel, "BackGround/TopArea/SearchAndFilter/Search/InputField", typeof(InputField));
        Node(panel, "BackGround/ShowTextArea/Text", typeof(Text));
        Transform content = Node(panel, "BackGround/ShowImagePanel/Viewport/Content", typeof(GridLayoutGroup));
        Node(panel, "BackGround/ShowImagePanel/Scrollbar Vertical", typeof(Scrollbar));
        Pager(panel.Find("BackGround"));
        ShowHallManage library = panel.gameObject.AddComponent<ShowHallManage>();
        // caseLibraryType is static and picks which list OnLoadHallList fetches.
        ShowHallManage.caseLibraryType = CaseLibraryType.ServerCase;
        int done = 0;
        System.Collections.IEnumerator Load()
        {
            yield return library.OnLoadHallList(1);
            done++;
        }

        // Both loads start in the same frame, so the second begins while the first is still
        // waiting for its reply.
        library.StartCoroutine(Load());
        library.StartCoroutine(Load());

        Assert.True(Until(() => done == 2));
        // Single fails if the overlapping loads added the plan twice.
        Assert.Equal("一号厅", content.Cast<Transform>().Single().GetComponent<ShowHallItem>().rDHallItem.name);
    }

    // The texture menu selects its first top category, whose textures sit in its sub-categories.
    [Fact]
    public void TopTextureCategoryListsTheTexturesOfItsSubCategories()
    {
        Prefab("2DHall/UIPrefabe/OneTextureItem", typeof(TextureOneItem), "", "Text", "", "");
        // The one-level category item also needs a Button, which Prefab cannot add, so a separate
        // call adds it.
        Resources.Load<GameObject>("2DHall/UIPrefabe/OneTextureItem").AddComponent<Button>();
        Prefab("2DHall/UIPrefabe/TextureItem", typeof(ShowTextureItem), "ShowImage,Mask/ShowImage/SourceItem,Mask/ShowImage/MaskImage/Image", "Mask/ShowImage/MaskImage/text,TextShow/Name",
            "LoadingBack/Slider", "Mask/LoadingBack/LoadSuccess");
        Transform panel = Panel("TextureListShow");
        Transform right = Node(panel, "RightArea");
        Node(right, "SearchPanle/Back/InputField", typeof(InputField));
        Node(right, "SearchPanle/Back/SearchButton", typeof(Image), typeof(Button));
        Transform content = Node(right, "ShowTextureNode/Scroll View/Viewport/Content", typeof(GridLayoutGroup));
        Node(right, "ShowTextureNode/Scroll View/Scrollbar Vertical", typeof(Scrollbar));
        Pager(right.Find("ShowTextureNode"), "BottomPanle");
        right.gameObject.AddComponent<ShowTextureManage>();
        Node(panel, "LeftClassify/OneClassify/Viewport/Content", typeof(GridLayoutGroup));
        Node(panel, "LeftClassify/OneClassify", typeof(TextureOneClassify));
        TexturePanleManage textures = panel.gameObject.AddComponent<TexturePanleManage>();
        // The cached texture categories are cleared, so the categories come from the server for
        // this test.
        ThingCategoryManager.GetCategoryList(ThingCategoryType.Texture).Clear();
        // InitData runs before LoadTextureClassify, so the panel's references are set up before
        // the load starts.
        textures.InitData();

        textures.LoadTextureClassify();

        Assert.True(Until(() => content.childCount > 0 && !FindUIObject.loadingWait.gameObject.activeSelf));
        // The first top category is selected, and its textures are listed.
        Assert.Equal("地面", TextureOneItem.currSelectItem.thingCategoryItem.Name);
        // The first texture shown comes from one of that category's sub-categories.
        Assert.Equal("红地毯", content.GetChild(0).GetComponent<ShowTextureItem>().textData.name);
    }

    // The prop brush panel lists the catalogue things its brush list (TextFile/BrushThingData) names.
    [Fact]
    public void BrushPanelListsTheThingsOfItsBrushList()
    {
        var brushTool = new GameObject("ToolBrushThing");
        // The brush tool is registered while inactive; the panel only needs it to be reachable
        // through FindUIObject.
        brushTool.SetActive(false);
        FindUIObject.toolBrushThing = brushTool.AddComponent<ToolBrushThing>();
        Prefab("UIPrefabs/ShowImageItem", typeof(ShowImageItem), "Mask/ShowImage,Mask/ShowImage/SourceItem,Mask/ShowImage/MaskImage/Image,Mask/ShowImage/CollectButton",
            "Mask/ShowImage/MaskImage/text,TextShow/Name", "Mask/LoadingBack/Slider", "Mask/LoadingBack/LoadSuccess");
        // CollectButton already has an Image from Prefab. The Button is added afterwards for the
        // favourite test's clicks.
        Node(Resources.Load<GameObject>("UIPrefabs/ShowImageItem").transform, "Mask/ShowImage/CollectButton", typeof(Button));
        Transform panel = Panel("BrushPanel");
        Node(panel, "BrushProperty/OperatTg/Brush", typeof(Toggle));
        Node(panel, "BrushProperty/OperatTg/Clear", typeof(Toggle));
        Transform content = Node(panel, "ThingList/Viewport/Content", typeof(GridLayoutGroup));
        Node(panel, "ThingList/Scrollbar Vertical", typeof(Scrollbar));
        Pager(panel);
        UIBrushPanelManage brush = panel.gameObject.AddComponent<UIBrushPanelManage>();
        brush.InitData();

        brush.ShowPanelData();

        Assert.True(Until(() => content.childCount > 0 && !FindUIObject.loadingWait.gameObject.activeSelf));
        Assert.Equal(new[] { "餐椅 金色", "桌花 粉色" }, content.Cast<Transform>().Select(c => c.GetComponent<ShowImageItem>().thingItem.name));
        // Showing the brush panel switches the global pick-up type to ThingBrush; Dispose sets it
        // back.
        Assert.Equal(PickUPType.ThingBrush, SelectThing.pickUPType);
    }

    // A favourite the server refuses puts the star back, and the button answers the next click.
    [Fact]
    public void RefusedFavouriteLeavesTheButtonAsItWas()
    {
        Text tip = TablesAndKTSaveTests.TipPanel();
        Prefab("UIPrefabs/ShowImageItem", typeof(ShowImageItem), "Mask/ShowImage,Mask/ShowImage/SourceItem,Mask/ShowImage/MaskImage/Image,Mask/ShowImage/CollectButton",
            "Mask/ShowImage/MaskImage/text,TextShow/Name", "Mask/LoadingBack/Slider", "Mask/LoadingBack/LoadSuccess");
        Node(Resources.Load<GameObject>("UIPrefabs/ShowImageItem").transform, "Mask/ShowImage/CollectButton", typeof(Button));
        ShowImageItem item = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UIPrefabs/ShowImageItem")).GetComponent<ShowImageItem>();
        // Two distinct sprites let the test tell the favourite and plain states apart by
        // reference.
        item.collectSprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        item.disCollectSprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        // The catalogue has no thing with id 999, so the server refuses the favourite.
        item.thingItem = new RDThingItem(false, false) { id = "999", name = "餐椅" };
        // The item starts out not favourited.
        item.InitStatData(false);
        Button collect = item.transform.Find("Mask/ShowImage/CollectButton").GetComponent<Button>();

        collect.onClick.Invoke();
        Assert.True(Until(() => tip.text == "素材不存在"), tip.text);
        // After the refusal the plain sprite is back on the button.
        Assert.Same(item.disCollectSprite, collect.GetComponent<Image>().sprite);

        // The tip is cleared, so the second wait only succeeds if the second click sends a new
        // request.
        tip.text = "";
        collect.onClick.Invoke();
        Assert.True(Until(() => tip.text == "素材不存在"), tip.text);
    }
}
