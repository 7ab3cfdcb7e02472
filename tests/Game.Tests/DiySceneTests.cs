using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// The mobile/diy scene: LoadDiyScene fetches the case the host app names in PlayerPrefs and builds it; diyScene then runs.
[Collection("engine")]
public class DiySceneTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own server and its own
    /// temporary data directory.
    /// </summary>
    readonly StandInServer.Server server = new StandInServer.Server();
    readonly string root = Path.Combine(Path.GetTempPath(), "diy-" + Guid.NewGuid().ToString("N"));

    public DiySceneTests()
    {
        Begin(server, root);
    }

    // A clean stand-in with the server stand-in started and signed in, as the diy scene needs it.
    internal static void Begin(StandInServer.Server server, string root)
    {
        Host.Reset();
        typeof(FenvoVan.CloseRegionManager).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        Host.SetDataPath(root);
        Host.UrlMap = "https://api.example=" + server.Start();
        // Bundles, textures, lists and thing categories kept in statics are emptied, so nothing
        // loaded by an earlier test is reused.
        ThingManager.UnloadAssetBundles();
        TextureManager.UnloadTextures();
        RequestData.GetCommonList().Clear();
        RequestData.GetHouseThingList().Clear();
        ThingCategoryManager.GetCategoryList(ThingCategoryType.Thing).Clear();
        // SDK.Messages is touched only under its lock throughout this class.
        lock (SDK.Messages) SDK.Messages.Clear();
        // Signing in comes last, against the server just started.
        StandInSession.SignIn(server.BaseUrl);
    }

    public void Dispose()
    {
        // Clears the static request flags and all PlayerPrefs keys, diycaseid and the rest, before
        // the server stops.
        RequestData.isCacheToLocal = false;
        RequestData.isOfflineMode = false;
        PlayerPrefs.DeleteAll();
        server.Stop();
        Host.Reset();
    }

    // Case 5 of the sample hall with the stage group, as the catalogue stores one.
    internal static void StoreCase(StandInServer.Server server, string xml)
    {
        // The program list holds one case, id 5, the id the tests put in diycaseid; its hall_id
        // "1" and material_id "102" match the "hall1" scene and the group 102 the loading test
        // expects. Any other id, such as 99, has no entry.
        Directory.CreateDirectory(server.WorkPath("files/case"));
        File.WriteAllText(server.WorkPath("files/case/forest.xml"), xml);
        File.WriteAllText(server.WorkPath("lists/program.json"), "[{\"id\": 5, \"name\": \"森系方案\", \"description\": \"\", \"cover\": \"\", " +
            "\"asset_file\": \"{base}/files/case/forest.xml\", \"category_id\": 3, \"hall_id\": \"1\", \"hall_type\": \"0\", \"house_id\": \"0\", \"material_id\": \"102\"}]");
    }

    // The diy scene's objects: the loader with its texts and bar, the gameplay root with a not yet enabled diyScene and its minimap nodes.
    internal static LoadDiyScene OpenScene()
    {
        // GamePlay/Canvas gets the hall info texts and buttons through Node, which reuses the
        // nodes already made along a path.
        var gameplay = new GameObject("GamePlay");
        foreach (string text in new[] { "Largemap/HallName", "Largemap/HallInfo/InfoArea", "Largemap/HallInfo/InfoTables", "Largemap/HallInfo/InfoHeight",
            "Largemap/HallInfo/InfoPillars", "SmallMap/BackNode/HallName" })
            Node(gameplay.transform, "Canvas/" + text, typeof(Text));
        foreach (string button in new[] { "Largemap", "SmallMap/InputTables", "SmallMap/SwitchCase", "SmallMap/AutoMove", "SmallMap/BackNode/MipArea" })
            Node(gameplay.transform, "Canvas/" + button, typeof(Button));
        // The minimap's table and pillar prefabs are UI images.
        ((GameObject)Resources.Load("UI/MipTable")).AddComponent<Image>();
        ((GameObject)Resources.Load("UI/MipPillar")).AddComponent<Image>();
        // Both the large and the small map get a MipRoot with MipHallLayout, its mipAreaRect set
        // to the 300 x 200 map area just above it, and a UILineRoot child.
        foreach (string map in new[] { "Largemap/MipArea", "SmallMap/BackNode/MipArea" })
        {
            MipHallLayout mip = Node(gameplay.transform, "Canvas/" + map + "/MipRoot", typeof(MipHallLayout)).GetComponent<MipHallLayout>();
            mip.mipAreaRect = Node(gameplay.transform, "Canvas/" + map);
            mip.mipAreaRect.sizeDelta = new Vector2(300, 200);
            Node(mip.transform, "UILineRoot");
        }
        // The player chain Player/FPSController/FirstPersonCharacter/Main Camera, tagged Player
        // and MainCamera.
        var player = new GameObject("Player");
        player.tag = "Player";
        player.transform.SetParent(gameplay.transform);
        var fps = new GameObject("FPSController");
        fps.transform.SetParent(player.transform);
        fps.AddComponent<UnityStandardAssets.Characters.FirstPerson.FirstPersonController>();
        var eye = new GameObject("FirstPersonCharacter");
        eye.transform.SetParent(fps.transform);
        var cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.SetParent(eye.transform);
        cam.AddComponent<Camera>();
        // diyScene starts disabled; a finished load is checked by it being enabled, a failed one
        // by it staying off.
        gameplay.AddComponent<diyScene>().enabled = false;
        var scene = new GameObject("LoadDiyScene");
        // LoadDiyScene is added to an inactive object so all its fields are set before Unity runs
        // its Awake and OnEnable at SetActive(true).
        scene.SetActive(false);
        var load = scene.AddComponent<LoadDiyScene>();
        load.loader = new GameObject("Loader");
        load.gameplay = gameplay;
        load.loadingTitle = new GameObject("Title").AddComponent<Text>();
        load.loadingText = new GameObject("Text").AddComponent<Text>();
        load.errorText = new GameObject("Error").AddComponent<Text>();
        load.loadingProgress = new GameObject("Progress").AddComponent<Slider>();
        scene.SetActive(true);
        return load;
    }

    // The UI object at path under root, made with its parents as needed.
    internal static RectTransform Node(Transform root, string path, params Type[] comps)
    {
        // Walks path one name at a time, taking the existing child of that name or creating one;
        // adding RectTransform replaces the plain Transform. Only components missing from the last
        // node are added, so the same path can be visited again without duplicates.
        Transform at = root;
        foreach (string name in path.Split('/'))
        {
            Transform next = at.Find(name);
            if (next == null)
            {
                next = new GameObject(name).AddComponent<RectTransform>();
                next.SetParent(at, false);
            }
            at = next;
        }
        foreach (Type c in comps)
            if (at.GetComponent(c) == null) at.gameObject.AddComponent(c);
        return (RectTransform)at;
    }

    /// <summary>
    /// Runs host frames of 1/30 s, with 20000 as RunUntil's limit, until a message equal to message
    /// appears, pausing 1 ms per check, and returns RunUntil's answer.
    /// </summary>
    internal static bool RunUntilMessage(string message)
    {
        return Host.RunUntil(() =>
        {
            System.Threading.Thread.Sleep(1);
            lock (SDK.Messages) return SDK.Messages.Contains(message);
        }, 1f / 30f, 20000);
    }

    [Fact]
    public void CaseNamedInPlayerPrefsIsDownloadedBuiltAndReportedLoaded()
    {
        // The case holds one thing, T_102, at (1, 0, 2) in the hall area.
        StoreCase(server, "<WeddingCase><Version>143</Version><WeddingAreas ThingCount=\"1\"><hall><T_102><Location x=\"1\" y=\"0\" z=\"2\"/></T_102></hall></WeddingAreas></WeddingCase>");
        PlayerPrefs.SetString("diycaseid", "5");
        LoadDiyScene load = OpenScene();
        // The host app hears the progress at most every 2 s; the first report is due at once.
        System.Threading.Thread.Sleep(2100);

        Assert.True(RunUntilMessage("loaded"), string.Join("|", SDK.Messages) + " " + load.errorText.text);
        Assert.Equal("loading:2%", SDK.Messages.First());
        Assert.DoesNotContain("loaderror", SDK.Messages);
        Assert.Equal("正在启动...", load.loadingTitle.text);
        Assert.Equal("loading... 100%", load.loadingText.text);
        Assert.False(load.loader.activeSelf);
        // The hall scene name follows hall_id "1"; group 102 is the only thing in the hall, with
        // 101 and 103 as its children.
        Assert.Equal("hall1", GameObject.Find("WsHall").GetComponent<SceneObject>().SceneName);
        ThingObject group = GameObject.Find("WaCase").GetComponent<WeddingAreaCase>().GetArea(WeddingAreaType.Hall, false).ChildThings.Single();
        Assert.Equal("102", group.ThingId);
        Assert.Equal(new[] { "101", "103" }, group.ChildThings.Select(c => c.ThingId));
        Assert.Equal(new Vector3(1, 0, 2), group.transform.localPosition);
        Assert.True(GameObject.Find("GamePlay").GetComponent<diyScene>().enabled);
    }

    // A 10 m x 8 m hall with a stage and three tables, saved as the plan editor saves it.
    static string LayoutXml()
    {
        // Draws a closed rectangle from 0 to 10000 by 0 to 8000 with four lines, then anchors the
        // stage at (5000, 7000) and three working tables: one at (5000, 5000) with true, two at
        // (3000, 3000) and (7000, 3000) with false.
        FenvoVan.CloseRegionHall hall = FenvoVan.CloseRegionManager.Instance.hallLayout;
        hall.StartLine(0, 0, 10000, 0);
        hall.ContinueLine(10000, 8000);
        hall.ContinueLine(0, 8000);
        hall.ContinueLine(0, 0);
        hall.EndLine();
        hall.AddThingAnchor(FenvoVan.CRThingType.Stage, 5000, 7000, 0, Vector2.one, 6000);
        hall.AddWorkingTableAnchor(5000, 5000, true);
        hall.AddWorkingTableAnchor(3000, 3000, false);
        hall.AddWorkingTableAnchor(7000, 3000, false);
        var doc = new System.Xml.XmlDocument();
        System.Xml.XmlElement root = doc.CreateElement("WeddingHall");
        // SaveToXml writes into root before root joins the document.
        hall.SaveToXml(doc, root);
        doc.AppendChild(root);
        // The drawn layout is cleared and the singleton reset, so the load under test starts from
        // an empty CloseRegionManager and gets the hall only from this XML.
        hall.ClearAll();
        typeof(FenvoVan.CloseRegionManager).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        return doc.OuterXml;
    }

    [Fact]
    public void AppHouseGivesTheLayoutHallWithItsTables()
    {
        // The case itself is empty; the hall comes from house 7, whose asset_file is the layout
        // XML and whose hall_id is "1".
        StoreCase(server, "<WeddingCase><Version>143</Version></WeddingCase>");
        File.WriteAllText(server.WorkPath("files/case/layout.xml"), LayoutXml());
        File.WriteAllText(server.WorkPath("lists/house_type.json"), "[{\"id\": 7, \"hall\": \"一号厅 户型\", \"hotel\": \"花园酒店\", \"description\": \"20桌\", " +
            "\"cover\": \"\", \"asset_file\": \"{base}/files/case/layout.xml\", \"hall_id\": \"1\", \"material_id\": \"\", \"styles\": \"\"}]");
        // diytables asks for 2 of the layout's 3 tables; houseName and houseTables are what the
        // map texts show.
        PlayerPrefs.SetString("diycaseid", "5");
        PlayerPrefs.SetString("diyhouseid", "7");
        PlayerPrefs.SetString("diytables", "2");
        PlayerPrefs.SetString("houseName", "一号厅 户型");
        PlayerPrefs.SetString("houseTables", "20");
        // IsLoadFromApp is static, so the finally block sets it back.
        LoadDiyScene.IsLoadFromApp = true;
        try
        {
            LoadDiyScene load = OpenScene();
                Assert.True(RunUntilMessage("loaded"), string.Join("|", SDK.Messages) + " " + load.errorText.text);

            Assert.DoesNotContain("loaderror", SDK.Messages);
            FenvoVan.CloseRegionHall hall = FenvoVan.CloseRegionManager.Instance.hallLayout;
            // The rectangle gives one region, and usingHallModelId takes hall_id "1".
            Assert.Single(hall.regionList);
            Assert.Equal("1", hall.usingHallModelId);
            Assert.Equal("hall1", GameObject.Find("WsHall").GetComponent<SceneObject>().SceneName);
            Transform canvas = GameObject.Find("GamePlay").transform.Find("Canvas");
            Assert.True(canvas.Find("SmallMap").gameObject.activeSelf);
            Assert.False(canvas.Find("Largemap").gameObject.activeSelf);
            Assert.Equal("一号厅 户型", canvas.Find("SmallMap/BackNode/HallName").GetComponent<Text>().text);
            // The table count text carries the 20 from houseTables.
            Assert.Equal("桌数：20", canvas.Find("Largemap/HallInfo/InfoTables").GetComponent<Text>().text);
            // Two of the three tables were asked for; the table button tells the host app both counts.
            canvas.Find("SmallMap/InputTables").GetComponent<Button>().onClick.Invoke();
            Assert.Equal("tableoption:now=2|max=3", SDK.Messages.Last());
        }
        finally { LoadDiyScene.IsLoadFromApp = false; }
    }

    [Fact]
    public void MissingCaseGivesLoadErrorThenBack()
    {
        StoreCase(server, "<WeddingCase><Version>143</Version></WeddingCase>");
        // 99 has no entry in the program list, so the load fails: exactly "loaderror" then "back"
        // are sent, the loader stays up with its error text and diyScene stays off.
        PlayerPrefs.SetString("diycaseid", "99");
        LoadDiyScene load = OpenScene();

        Assert.True(RunUntilMessage("back"));
        Assert.Equal(new[] { "loaderror", "back" }, SDK.Messages);
        Assert.Equal("错误：更新婚礼方案失败", load.errorText.text);
        Assert.True(load.loader.activeSelf);
        Assert.False(GameObject.Find("GamePlay").GetComponent<diyScene>().enabled);
    }

    // A switch to a missing case fails; the next switch still tries and loads its case.
    [Fact]
    public void SwitchAfterAFailedSwitchLoadsTheCase()
    {
        StoreCase(server, "<WeddingCase><Version>143</Version></WeddingCase>");
        PlayerPrefs.SetString("diycaseid", "5");
        LoadDiyScene load = OpenScene();
        // The loader's own camera, still there while the player is put away for the switch.
        new GameObject("LoaderCamera", typeof(Camera)).tag = "MainCamera";
        Assert.True(RunUntilMessage("loaded"), string.Join("|", SDK.Messages) + " " + load.errorText.text);
        lock (SDK.Messages) SDK.Messages.Clear();
        // Messages are cleared between switches so each RunUntilMessage sees only what that switch
        // sent.
        load.StartSwitchCase("99");
        Assert.True(RunUntilMessage("back"));
        lock (SDK.Messages) SDK.Messages.Clear();

        load.StartSwitchCase("5");
        Assert.True(RunUntilMessage("loaded"), string.Join("|", SDK.Messages) + " " + load.errorText.text);
        Assert.DoesNotContain("loaderror", SDK.Messages);
    }

    // The venue "garden" on the CDN as the bundle manager fetches it: manifest, settings variant and scene bundle.
    void StoreVenue(string settingsXml)
    {
        // The three bundles sit under files/test10/<platform>/garden/: the manifest "garden", the
        // settings variant holding settingsXml as settings.txt, and the scene bundle with
        // assets/scenes/garden.unity.
        string dir = server.WorkPath("files/test10/" + Utility.GetPlatformName() + "/garden/");
        Bundle(dir + "garden", "AssetBundleManifest.bytes", "");
        Bundle(dir + "resources/variants/garden", "settings.txt", settingsXml);
        Bundle(dir + "scenes/garden.bytes", "assets/scenes/garden.unity", "");
    }

    internal static void Bundle(string path, string entry, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (var zip = System.IO.Compression.ZipFile.Open(path, System.IO.Compression.ZipArchiveMode.Create))
        using (var w = new StreamWriter(zip.CreateEntry(entry).Open()))
            w.Write(text);
    }

    LoadScenes OpenVenue() => OpenVenue(server);

    internal static LoadScenes OpenVenue(StandInServer.Server server)
    {
        Host.UrlMap += ";http://cdn.example=" + server.BaseUrl + "/files";
        PlayerPrefs.SetString("scenename", "garden");
        var gameplay = new GameObject("GamePlay");
        // autoscene starts disabled, checked the same way as diyScene.
        gameplay.AddComponent<autoscene>().enabled = false;
        var scene = new GameObject("LoadScenes");
        // The loader's fields are set while its object is inactive, as in OpenScene.
        scene.SetActive(false);
        var load = scene.AddComponent<LoadScenes>();
        load.loader = new GameObject("Loader");
        load.gameplay = gameplay;
        load.loadingText = new GameObject("Text").AddComponent<Text>();
        load.errorText = new GameObject("Error").AddComponent<Text>();
        load.loadingProgress = new GameObject("Progress").AddComponent<Slider>();
        scene.SetActive(true);
        return load;
    }

    [Fact]
    public void VenueSceneIsLoadedFromBundlesAndItsSettingsApplied()
    {
        // A linear red fog ending at 40; fog is turned off first so only the loaded settings can
        // turn it back on.
        StoreVenue("<wed3d><render><fog enable=\"True\" mode=\"Linear\" c_r=\"255\" c_g=\"0\" c_b=\"0\" density=\"0.1\" start=\"2\" end=\"40\"/></render></wed3d>");
        RenderSettings.fog = false;
        LoadScenes load = OpenVenue();

        // Runs frames until the loader hides, with 5000 as the limit, then one more frame before
        // checking.
        Assert.True(Host.RunUntil(() => { System.Threading.Thread.Sleep(1); return !load.loader.activeSelf; }, 1f / 30f, 5000), string.Join("|", SDK.Messages));
        Host.Step();

        Assert.Contains("garden", Enumerable.Range(0, UnityEngine.SceneManagement.SceneManager.sceneCount).Select(i => UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name));
        // The first frame reports the first stage (5 %) at its download progress.
        Assert.Matches("^loading:[0-5]%$", SDK.Messages.First());
        Assert.DoesNotContain("loaderror", SDK.Messages);
        Assert.True(GameObject.Find("GamePlay").GetComponent<autoscene>().enabled);
        Assert.True(RenderSettings.fog);
        Assert.Equal(FogMode.Linear, RenderSettings.fogMode);
        Assert.Equal(40f, RenderSettings.fogEndDistance);
    }

    [Fact]
    public void MissingVenueBundleReportsTheAssetAndGoesBack()
    {
        // No bundles are stored, so the first download fails.
        LoadScenes load = OpenVenue();

        Assert.True(RunUntilMessage("back"));
        // "loaderror" is the second-to-last message, just before the "back" waited for.
        Assert.Equal("loaderror", SDK.Messages[SDK.Messages.Count - 2]);
        Assert.StartsWith("Error Asset: garden: Failed downloading bundle garden", load.errorText.text);
        Assert.True(load.loader.activeSelf);
        Assert.False(GameObject.Find("GamePlay").GetComponent<autoscene>().enabled);
    }

    // The KT editor's left panel and its two tile prefabs, built as the editor's prefabs are.
    [Fact]
    public void KTPaletteListsTheDrawingToolsFromItsTextFile()
    {
        // The Item prefab gets a RectTransform, an ImageNode with an image and an Icon, and a
        // Text; KTLeftItem is added after its children.
        GameObject item = Resources.Load<GameObject>(KTLeftPlaneManage.prefabeDirectory2DPath + "Item");
        item.AddComponent<RectTransform>();
        Node(item.transform, "ImageNode/Icon", typeof(Image));
        item.transform.Find("ImageNode").gameObject.AddComponent<Image>();
        Node(item.transform, "Text", typeof(Text));
        item.AddComponent<KTLeftItem>();
        // ItemLine gets only a RectTransform.
        Resources.Load<GameObject>(KTLeftPlaneManage.prefabeDirectory2DPath + "ItemLine").AddComponent<RectTransform>();
        var panel = new GameObject("KTLeftPlane", typeof(RectTransform));
        // The list content is 300 wide.
        Node(panel.transform, "ShowList/BaseShow/Viewport/Content").sizeDelta = new Vector2(300, 0);
        Node(panel.transform, "ToolTogleGroup/HallFrameToggle", typeof(Toggle));
        Node(panel.transform, "ToolTogleGroup/HallFrameToggle/Label", typeof(Text));
        Node(panel.transform, "ShowScaleText", typeof(Text));
        Node(panel.transform, "TipControllNode/Cancel", typeof(Button));
        KTLeftPlaneManage palette = panel.AddComponent<KTLeftPlaneManage>();

        palette.InitData();

        Transform content = panel.transform.Find("ShowList/BaseShow/Viewport/Content");
        Assert.Equal(2, content.childCount);
        KTLeftItem line = content.GetChild(0).GetComponent<KTLeftItem>();
        Assert.Equal("直线", line.name);
        Assert.Equal(DrawHallType.Line, line.drawData.drawHallType);
        Assert.Equal("直线", line.transform.Find("Text").GetComponent<Text>().text);
        // The line tile sits at (20, -18); the curve divider below it at (20, -175) has no
        // KTLeftItem.
        Assert.Equal(new Vector2(20, -18), ((RectTransform)line.transform).anchoredPosition);
        // The curve entry is a divider: it ends the row and sits one tile row lower.
        RectTransform divider = (RectTransform)content.GetChild(1);
        Assert.Equal("曲线", divider.name);
        Assert.Null(divider.GetComponent<KTLeftItem>());
        Assert.Equal(new Vector2(20, -175), divider.anchoredPosition);
        Assert.Equal("缩放100%", panel.transform.Find("ShowScaleText").GetComponent<Text>().text);

        // Turning the hall frame toggle off hides the base list.
        panel.transform.Find("ToolTogleGroup/HallFrameToggle").GetComponent<Toggle>().isOn = false;
        Assert.False(panel.transform.Find("ShowList/BaseShow").gameObject.activeSelf);
    }
}
