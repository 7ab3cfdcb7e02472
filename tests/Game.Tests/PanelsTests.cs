/*
 * Drives UI panels, lamp lighting, hall bundles, walkthrough paths, camera fades, paging and the
 * main menu through the engine host, one scenario per test. Each test gets its own temporary data
 * folder: the constructor resets Host and points its data path there, and Dispose resets Host
 * again, clears the static light and case-preview flags and deletes the folder. Helpers build the
 * scene pieces the components are given: RectTransform UI objects, a drawn KT outline, lamps,
 * zipped hall and lighting bundles, a walker, a pager and a top bar. Run wraps a coroutine so that
 * a flag is set when it finishes, and Host.RunUntil polls that flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using DorbeLix;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// UI shell, lighting, walkthrough and KT board file jobs: OBJ export/import, undo, light masks,
// hall lighting bundles, move paths, camera fade, paging and the main menu.
[Collection("engine")]
public class PanelsTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, and the GUID makes each folder name unique.
    /// </summary>
    readonly string root = Path.Combine(Path.GetTempPath(), "panels-" + Guid.NewGuid().ToString("N"));

    public PanelsTests()
    {
        Host.Reset();
        Host.SetDataPath(root);
        Directory.CreateDirectory(root);
    }

    /// <summary>
    /// Only an IOException from the delete is ignored. Any other exception still fails the test.
    /// </summary>
    public void Dispose()
    {
        Host.Reset();
        LightProperty.enableLight = false;
        MySettings.IsCasePreview = false;
        try { Directory.Delete(root, true); } catch (IOException) { }
    }

    /// <summary>
    /// Looks up a non-public instance field declared on the target's runtime type. A wrong name
    /// makes GetField return null, and the SetValue call then throws.
    /// </summary>
    internal static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }

    /// <summary>
    /// With worldPositionStays set to false, the child keeps its local layout values under the new
    /// parent. Components are added in the order given.
    /// </summary>
    static GameObject UI(string name, Transform parent, params Type[] comps)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (Type t in comps) go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// Performs the same reset and registration as the KT model tests, with no-op handlers, then
    /// draws an outline from (0,0) to (w,h).
    /// </summary>
    static RegionManage DrawRect(float w, float h)
    {
        RegionManage rm = RegionManage.Instance;
        rm.InitData();
        DUndoManage.Instance.Clear();
        rm.UnRegisterPointEvent(OnPoint);
        rm.UnRegisterLineEvent(OnLine);
        rm.UnRegisterRegionEvent(OnRegion);
        rm.RegisterPointEvent(OnPoint, "panels");
        rm.RegisterLineEvent(OnLine, "panels");
        rm.RegisterRegionEvent(OnRegion, "panels");
        rm.SetRectStart(Vector2.zero);
        rm.SetOutRectPoint(Vector2.zero, new Vector2(w, h));
        return rm;
    }

    static void OnPoint(DPoint p, EventType t) { }
    static void OnLine(DLine l, EventType t) { }
    static void OnRegion(DRegion r, EventType t) { }

    [Fact]
    public void KTBoard_ExportedToObj_LoadsBackWithShapeColourAndTexture()
    {
        // A 4 by 4 solid red PNG, so any sampled pixel of the loaded texture should be red.
        var tex = new Texture2D(4, 4);
        tex.SetPixels(Enumerable.Repeat(new Color(1, 0, 0, 1), 16).ToArray());
        string png = Path.Combine(root, "board.png");
        File.WriteAllBytes(png, tex.EncodeToPNG());
        RegionManage rm = DrawRect(4000, 3000);
        rm.outRegion.texturePath = png;

        // A camera tagged MainCamera is created before the model is generated.
        new GameObject("Camera", typeof(Camera)).tag = "MainCamera";
        var manage = new GameObject("KTModelManage").AddComponent<KTModelManage>();
        bool built = false;
        // Run sets built once the generation coroutine ends, and RunUntil keeps stepping the host
        // until built is true.
        manage.StartCoroutine(Run(manage.GenerateCurveModel(), () => built = true));
        Assert.True(Host.RunUntil(() => built));
        GameObject board = manage.GetModel();
        manage.SetFrontColor(new Color(0, 0.5f, 1, 1));

        string obj = Path.Combine(root, "out", "board.obj");
        // Writes the OBJ under "out" and places board.mtl and a copy of the PNG beside it.
        ModeExportOBJ.SaveModeToOBJ(board, png, obj);
        Assert.True(File.Exists(Path.Combine(root, "out", "board.mtl")));
        Assert.True(File.Exists(Path.Combine(root, "out", "board.png")));

        FindUIObject.ktLoadModelTrans = new GameObject("KTLoadModel").transform;
        var loader = new GameObject("Loader").AddComponent<LoadObjAndMtl>();
        loader.progressSlider = new GameObject("Slider").AddComponent<Slider>();
        loader.progressText = new GameObject("Text").AddComponent<Text>();
        // Passes the OBJ path to the coroutine by name. The loader deactivates its own GameObject
        // when it finishes, which ends the wait below.
        loader.StartCoroutine("LoadModel", obj);
        Assert.True(Host.RunUntil(() => !loader.gameObject.activeSelf));
        Assert.Equal("100%", loader.progressText.text);

        Transform loaded = FindUIObject.ktLoadModelTrans.Find("board");
        var before = board.GetComponentsInChildren<MeshFilter>();
        var after = loaded.GetComponentsInChildren<MeshFilter>();
        // Children come back with the same names in the same order, which lets the loop pair them
        // by index.
        Assert.Equal(before.Select(f => f.name), after.Select(f => f.name));
        for (int i = 0; i < before.Length; i++)
        {
            Mesh a = before[i].sharedMesh, b = after[i].sharedMesh;
            Assert.Equal(a.triangles.Length, b.triangles.Length);
            // The bounds of both meshes are compared in their board root's local space, to within
            // 1e-4.
            Bounds ba = Local(board.transform, before[i]), bb = Local(loaded, after[i]);
            Assert.True(Vector3.Distance(ba.center, bb.center) < 1e-4f && Vector3.Distance(ba.size, bb.size) < 1e-4f, before[i].name);
            // The x flip on export and import cancels, and so does the winding swap.
            for (int k = 0; k < 3; k++)
            {
                Vector3 pa = board.transform.InverseTransformPoint(before[i].transform.TransformPoint(a.vertices[a.triangles[k]]));
                Vector3 pb = loaded.InverseTransformPoint(after[i].transform.TransformPoint(b.vertices[b.triangles[k]]));
                Assert.True(Vector3.Distance(pa, pb) < 1e-4f, before[i].name + " " + pa + " " + pb);
            }
        }
        // The export keeps the front colour set after building and the red board texture. The edge
        // faces carry no texture.
        Material front = loaded.Find("front").GetComponent<MeshRenderer>().sharedMaterial;
        Assert.Equal(new Color(0, 0.5f, 1, 1), front.color);
        Texture2D frontTex = (Texture2D)front.mainTexture;
        Assert.Equal(new Color(1, 0, 0, 1), frontTex.GetPixel(1, 1));
        Assert.Null(loaded.Find("edgeSide").GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
    }

    [Fact]
    public void KTUndoRedo_ReachTheBoardOutline()
    {
        RegionManage rm = DrawRect(4000, 3000);
        // Drawing the rectangle is enough for a plane to exist.
        Assert.True(KTOperationManage.IsExistPlane());

        KTOperationManage.Undo();
        Assert.False(KTOperationManage.IsExistPlane());
        KTOperationManage.Undo();   // nothing left: a no-op
        Assert.Null(rm.outRegion);

        KTOperationManage.Redo();
        Assert.True(KTOperationManage.IsExistPlane());
        // Redo restores the corners in their original ring order.
        Assert.Equal(new[] { new Vector2(0, 3000), Vector2.zero, new Vector2(4000, 0), new Vector2(4000, 3000) }, rm.outRegion.points.Select(p => p.position));
        KTOperationManage.Redo();   // nothing to redo
        Assert.Equal(4, rm.allDpoints.Count);
    }

    /// <summary>
    /// Builds a lamp with a child "bulb" light and, if requested, a child "LightHall" light.
    /// InitLight runs only after both lights are parented under the lamp.
    /// </summary>
    static ThingObject Lamp(bool withHallLight, out Light bulb, out Light hall)
    {
        var go = new GameObject("Lamp");
        var thing = go.AddComponent<ThingObject>();
        bulb = new GameObject("bulb").AddComponent<Light>();
        bulb.transform.SetParent(go.transform);
        hall = null;
        if (withHallLight)
        {
            hall = new GameObject("LightHall").AddComponent<Light>();
            hall.transform.SetParent(go.transform);
        }
        thing.InitLight();
        return thing;
    }

    [Fact]
    public void LightCullingMask_ThingLayersAndHallBit()
    {
        LightProperty.enableLight = true;   // lights-off (night) mode
        Light bulb, hall;
        ThingObject lamp = Lamp(true, out bulb, out hall);
        lamp.SetHallLayer(1, true);
        // Bits 0 and 2 (values 1 and 4) map to Layer_Hall_Thing1 and Layer_Hall_Thing1 + 2 on the
        // bulb. Bit 5 (value 32) is the hall bit, which gives the hall light Layer_Hall.
        lamp.SetLightCullingMask(1 | 4 | 32);
        Assert.Equal((1 << MyGlobal.Layer_Hall_Thing1) | (1 << (MyGlobal.Layer_Hall_Thing1 + 2)), bulb.cullingMask);
        Assert.Equal(1 << MyGlobal.Layer_Hall, hall.cullingMask);
        Assert.True(bulb.enabled && hall.enabled);

        // Moved to the corridor: the stored mask is applied to the corridor layers.
        lamp.SetInHall(false);
        // After SetInHall(false), RestoreLayer reapplies the same mask with corridor layers in
        // place of hall layers.
        lamp.RestoreLayer();
        Assert.Equal((1 << MyGlobal.Layer_Corrider_Thing1) | (1 << (MyGlobal.Layer_Corrider_Thing1 + 2)), bulb.cullingMask);
        Assert.Equal(1 << MyGlobal.Layer_Corrider, hall.cullingMask);

        // Without the hall bit the hall light goes dark; in daytime both are off.
        lamp.SetLightCullingMask(2);
        Assert.True(bulb.enabled);
        Assert.False(hall.enabled);
        Assert.Equal(0, hall.cullingMask);
        LightProperty.enableLight = false;
        // With enableLight false, turning the lamp on still leaves the bulb disabled.
        lamp.LightEnable = true;
        Assert.False(bulb.enabled);

        // A lamp without its own hall light lights the hall itself.
        ThingObject single = Lamp(false, out bulb, out hall);
        single.SetHallLayer(5, true);
        single.SetLightCullingMask(16 | 32);
        // Bit 4 (value 16) gives Layer_Hall_Thing1 + 4. With no hall light of its own, the hall
        // bit's Layer_Hall goes onto the bulb.
        Assert.Equal((1 << (MyGlobal.Layer_Hall_Thing1 + 4)) | (1 << MyGlobal.Layer_Hall), bulb.cullingMask);
    }

    static byte[] Png(Color c)
    {
        var t = new Texture2D(2, 2);
        t.SetPixels(Enumerable.Repeat(c, 4).ToArray());
        return t.EncodeToPNG();
    }

    /// <summary>
    /// ZipArchiveMode.Create opens the path with FileMode.CreateNew, so writing a second zip under
    /// the same name in the same root would throw.
    /// </summary>
    static string Zip(string root, string name, Dictionary<string, byte[]> entries)
    {
        string path = Path.Combine(root, name);
        using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            foreach (var e in entries)
            {
                using (Stream s = zip.CreateEntry(e.Key).Open()) s.Write(e.Value, 0, e.Value.Length);
            }
        }
        return path;
    }

    /// <summary>
    /// Three distinct colours show which lightmap texture ended up in place.
    /// </summary>
    static readonly Color OnMap = new Color(1, 1, 0, 1), OffMap = new Color(0, 0, 1, 1), DirMap = new Color(0, 1, 0, 1);

    /// <summary>
    /// Colours are given as 0 to 255 values: r_off 51 and b_off 102 become (0.2, 0, 0.4), and a
    /// ground value of 102 becomes 0.4.
    /// </summary>
    const string Variants = @"<wed3d>
  <render>
    <AmbientSkyColor r_on=""255"" g_on=""255"" b_on=""255"" r_off=""51"" g_off=""0"" b_off=""102"" />
    <AmbientGroundColor r_on=""102"" g_on=""102"" b_on=""102"" r_off=""0"" g_off=""0"" b_off=""0"" />
    <fog enable=""true"" c_r=""255"" c_g=""0"" c_b=""0"" mode=""Linear"" density=""0.5"" start=""10"" end=""80"" />
  </render>
  <hall><hall outdoor=""true"" /></hall>
</wed3d>";

    // A hall bundle (one scene) and its lighting bundle (lightmaps on/off, settings, a move path).
    internal static SceneObject LoadHall(string root, string variants)
    {
        new GameObject("Camera", typeof(Camera)).tag = "MainCamera";
        // The scene bundle holds a single scene entry, whose file name gives SceneName "hall1".
        string scene = Zip(root, "hall.bundle", new Dictionary<string, byte[]> { { "Assets/Scenes/hall1.unity", new byte[1] } });
        // The lighting bundle holds the on colour and direction maps, an off colour map under
        // LightOff, a move path "a1" and a skybox material.
        var lmd = new Dictionary<string, byte[]>
        {
            { "Assets/LMD/Lightmap-0_comp_light.png", Png(OnMap) },
            { "Assets/LMD/Lightmap-0_comp_dir.png", Png(DirMap) },
            { "Assets/LMD/LightOff/Lightmap-0_comp_light.png", Png(OffMap) },
            { "Assets/LMD/movepath/a1.xml", System.Text.Encoding.UTF8.GetBytes("<movepath/>") },
            { "Assets/LMD/skybox.mat", new byte[1] },
        };
        if (variants != null) lmd["Assets/LMD/variants.txt"] = System.Text.Encoding.UTF8.GetBytes(variants);
        string lmdPath = Zip(root, "hall.lmd", lmd);

        var hall = new GameObject("HallScene").AddComponent<SceneObject>();
        bool done = false;
        // LoadFromFile receives both zip paths.
        hall.StartCoroutine(Run(hall.LoadFromFile(scene, lmdPath), () => done = true));
        Assert.True(Host.RunUntil(() => done));
        return hall;
    }

    /// <summary>
    /// The first pixel of the colour lightmap at index i.
    /// </summary>
    static Color Map(int i) { return LightmapSettings.lightmaps[i].lightmapColor.GetPixel(0, 0); }

    [Fact]
    public void HallLightingBundle_SettingsFogAndLightmapSwap()
    {
        // This exact array instance should be back in place after the hall is unloaded.
        var initial = new[] { new LightmapData() };
        LightmapSettings.lightmaps = initial;
        RenderSettings.fog = false;
        SceneObject hall = LoadHall(root, Variants);

        Assert.Equal(1f, hall.LoadProgresss());
        Assert.Equal("hall1", hall.SceneName);
        Assert.True(hall.IsOutdoorHall());
        Assert.Equal(new[] { "a1" }, hall.GetMovePathNames());
        Assert.Equal("skybox", RenderSettings.skybox.name);
        Assert.True(RenderSettings.fog);
        Assert.Equal(FogMode.Linear, RenderSettings.fogMode);
        Assert.Equal(new Color(1, 0, 0, 1), RenderSettings.fogColor);
        Assert.Equal(new[] { 0.5f, 10f, 80f }, new[] { RenderSettings.fogDensity, RenderSettings.fogStartDistance, RenderSettings.fogEndDistance });

        // Lights off: the off colour map is used, the direction map is dropped, the off ambient
        // colours are applied and the global light-on flag is cleared.
        hall.SwitchLightOff(true);
        Assert.Equal(OffMap, Map(0));
        Assert.Null(LightmapSettings.lightmaps[0].lightmapDir);
        Assert.Equal(new Color(0.2f, 0, 0.4f, 1), RenderSettings.ambientSkyColor);
        Assert.Equal(Color.black, RenderSettings.ambientGroundColor);
        Assert.False(HBLightSwitchItem.g_isLightOn);

        hall.SwitchLightOff(false);
        Assert.Equal(OnMap, Map(0));
        Assert.Equal(DirMap, LightmapSettings.lightmaps[0].lightmapDir.GetPixel(0, 0));
        Assert.Equal(Color.white, RenderSettings.ambientSkyColor);
        Assert.Equal(new Color(0.4f, 0.4f, 0.4f, 1), RenderSettings.ambientGroundColor);

        bool unloaded = false;
        hall.StartCoroutine(Run(hall.UnloadScene(), () => unloaded = true));
        Assert.True(Host.RunUntil(() => unloaded));
        // Unloading puts back the original lightmap array and forgets the hall's move paths.
        Assert.Same(initial, LightmapSettings.lightmaps);
        Assert.Empty(hall.GetMovePathNames());
    }

    [Fact]
    public void HallLightingBundle_WithoutVariants_FogOffAmbientKept()
    {
        RenderSettings.fog = true;
        RenderSettings.ambientSkyColor = Color.gray;
        SceneObject hall = LoadHall(root, null);
        // Without a variants file, fog is turned off and the hall is not outdoor.
        Assert.False(RenderSettings.fog);
        Assert.False(hall.IsOutdoorHall());
        hall.SwitchLightOff(true);
        // Switching the lights off leaves the ambient colour set before loading, while the off
        // lightmap is still applied.
        Assert.Equal(Color.gray, RenderSettings.ambientSkyColor);
        Assert.Equal(OffMap, Map(0));
    }

    // A hand-written settings file may carry comments; they are skipped and the settings still apply.
    [Fact]
    public void HallLightingBundle_CommentedVariantsStillApply()
    {
        RenderSettings.fog = false;
        SceneObject hall = LoadHall(root, "<wed3d><!-- venue --><render><!-- fog -->" +
            "<fog enable=\"true\" c_r=\"255\" c_g=\"0\" c_b=\"0\" mode=\"Linear\" density=\"0.5\" start=\"10\" end=\"80\" /></render></wed3d>");
        Assert.True(hall.IsLoadDone);
        Assert.True(RenderSettings.fog);
    }

    /// <summary>
    /// Three clips. The first jumps to (0,1.8,0), turns to y 90 and walks to (0,1.8,6). The second
    /// follows three points to (6,1.8,6). The third walks to (-4,1.8,2). The embedded comments must
    /// not disturb parsing.
    /// </summary>
    const string TourXml = @"<?xml version=""1.0""?>
<movepath>
  <!-- t stage first -->
  <clip>
    <move x=""0"" y=""1.8"" z=""0"" d=""0.01"" />
    <!-- face the stage -->
    <rotate x=""0"" y=""90"" z=""0"" d=""0.01"" />
    <move x=""0"" y=""1.8"" z=""6"" d=""1"" />
  </clip>
  <clip>
    <path d=""1""><point x=""0"" y=""1.8"" z=""6"" /><!-- bend --><point x=""3"" y=""1.8"" z=""8"" /><point x=""6"" y=""1.8"" z=""6"" /></path>
  </clip>
  <clip>
    <move x=""-4"" y=""1.8"" z=""2"" d=""1"" />
  </clip>
</movepath>";

    /// <summary>
    /// The player starts at (9,9,9), so logged positions show where each event happens. One frame
    /// is stepped before the path is returned.
    /// </summary>
    static MovePath Walker(VRCameraFade fade, List<string> log)
    {
        var player = new GameObject("Player");
        player.transform.localPosition = new Vector3(9, 9, 9);
        MovePath path = player.AddComponent<MovePath>();
        path.m_RandomPlay = false;
        path.m_MovePathName = "";   // a serialized string field is never null in the scene
        path.m_CameraFade = fade;
        path.InitMoveObject(player.transform);
        path.OnPlayBegin += () => log.Add("begin " + player.transform.localPosition);
        path.OnPlayEnd += () => log.Add("end " + player.transform.localPosition);
        Host.Step();
        return path;
    }

    [Fact]
    public void Walkthrough_PlaysXmlPathBehindCameraFades()
    {
        var log = new List<string>();
        var fade = new GameObject("Fade").AddComponent<VRCameraFade>();
        fade.fadeImage = new GameObject("Mask").AddComponent<Image>();
        Transform player = null;
        // Only fades that reach full black are logged, together with the player's position at that
        // moment.
        fade.OnFadeComplete += () => { if (fade.Alpha == 1) log.Add("dark " + player.localPosition); };
        MovePath path = Walker(fade, log);
        player = path.m_MoveObject;
        Assert.True(path.InitMovePath("tour", "tour", new TextAsset(TourXml)));
        // With MainTable ignored, the walk ends at the second clip's last point and the third clip
        // is not reached.
        path.SetIgnoreAreaType(MovePath.PathAreaType.MainTable, true);

        Assert.True(path.PlayMovePath(true));
        Assert.True(Host.RunUntil(() => !path.IsPlaying && log.Count > 1, 0.05f, 400));
        // Each played clip starts behind a full fade to black. The first fade completes before the
        // player moves at all.
        Assert.Equal(new[]
        {
            "dark " + new Vector3(9, 9, 9), "begin " + new Vector3(9, 9, 9),
            "dark " + new Vector3(0, 1.8f, 6),
            "dark " + new Vector3(6, 1.8f, 6), "end " + new Vector3(6, 1.8f, 6),
        }, log);
        // The rotation from the first clip is kept to the end.
        Assert.Equal(90f, player.localEulerAngles.y, 3);
        // After the tour, the fade returns to clear and the mask image is disabled.
        Assert.True(Host.RunUntil(() => fade.Alpha == 0, 0.05f, 40));
        Assert.False(fade.fadeImage.enabled);
    }

    [Fact]
    public void Walkthrough_StopEndsTourAndPreviewNeedsNoTStageClip()
    {
        var log = new List<string>();
        MovePath path = Walker(null, log);
        Assert.True(path.InitMovePath("tour", "tour", new TextAsset(TourXml)));
        path.PlayMovePath(true);
        Host.Step(0.5f);
        // Stopping mid-tour raises the end event at once. No further events arrive afterwards.
        Assert.True(path.PlayMovePath(false));
        Assert.False(path.IsPlaying);
        Assert.Equal(2, log.Count);
        Host.Step(1f);
        Assert.Equal(2, log.Count);

        // Case preview builds its opening from the TStage clip; paths made from anchors may have none.
        MySettings.IsCasePreview = true;
        // With no XML, InitMovePath returns false.
        Assert.False(path.InitMovePath("", "", null));
        // A single MoveLine clip from (1,0,0) to (1,0,5) in the Stage area.
        path.AddPathClip(MovePath.PathClipType.MoveLine, new Vector3(1, 0, 0), new Vector3(1, 0, 5), 0, 1, false, MovePath.PathAreaType.Stage);
        // Playing the tour twice shows that one tour leaves nothing behind that would break the
        // next.
        for (int round = 0; round < 2; round++)
        {
            log.Clear();
            Assert.True(path.PlayMovePath(true));
            Assert.True(Host.RunUntil(() => !path.IsPlaying, 0.05f, 100));
            Assert.Equal(2, log.Count);
            Assert.Equal("end " + new Vector3(1, 0, 5), log[1]);
        }
    }

    // Playing again mid-tour starts the tour over, and it still walks every clip once to the end.
    [Fact]
    public void Walkthrough_ReplayMidTourWalksEveryClipOnce()
    {
        var log = new List<string>();
        MovePath path = Walker(null, log);
        Assert.True(path.InitMovePath("tour", "tour", new TextAsset(TourXml)));
        path.PlayMovePath(true);
        Host.Step(0.5f);

        Assert.True(path.PlayMovePath(true));
        Assert.True(Host.RunUntil(() => !path.IsPlaying, 0.05f, 400));
        Host.Step(1f);
        Assert.Equal(3, log.Count);
        // The last entry is the end event at the third clip's target, and the player stays there.
        Assert.Equal("end " + new Vector3(-4, 1.8f, 2), log[2]);
        Assert.Equal(new Vector3(-4, 1.8f, 2), path.m_MoveObject.localPosition);
    }

    [Fact]
    public void CameraFade_RestartedFadeReportsOnceAtItsOwnEnd()
    {
        var fade = new GameObject("Fade").AddComponent<VRCameraFade>();
        fade.fadeImage = new GameObject("Mask").AddComponent<Image>();
        fade.fadeColor = Color.red;
        var done = new List<float>();
        fade.OnFadeComplete += () => done.Add(fade.Alpha);

        fade.FadeOut(1f, false);
        Host.Step(0.25f);
        Host.Step(0.25f);
        // Two quarter-second steps of a one-second fade out give an alpha of 0.5.
        Assert.Equal(0.5f, fade.Alpha, 3);
        fade.FadeIn(1f, true);   // from black: jumps to 1, then back to clear
        Assert.True(fade.Alpha > 0.5f);
        // The fade colour is applied to the mask image.
        Assert.Equal(Color.red.r, fade.fadeImage.color.r);
        for (int i = 0; i < 8; i++) Host.Step(0.25f);
        // The interrupted fade out never reports. Only the fade in reports, once, when it reaches
        // alpha 0.
        Assert.Equal(new[] { 0f }, done);
        Assert.False(fade.fadeImage.enabled);
    }

    internal static PagingManage Pager(out Transform content)
    {
        // Fills the PagingItem resource with the components and child objects each page button is
        // given.
        GameObject item = Resources.Load<GameObject>("UIPrefabs/PagingItem");
        item.AddComponent<RectTransform>();
        item.AddComponent<Toggle>();
        item.AddComponent<PagingItem>();
        UI("Background", item.transform, typeof(Image));
        UI("Label", item.transform, typeof(Text));

        // Builds the hierarchy under BottomPanel before InitData is called: the left and right
        // buttons and a toggle-grouped grid for the page buttons.
        PagingManage pm = UI("BottomPanel", null, typeof(PagingManage)).GetComponent<PagingManage>();
        Transform node = UI("PagingNode", pm.transform).transform;
        foreach (string side in new[] { "LeftButton", "RightButton" })
        {
            UI("Text", UI(side, node, typeof(Image), typeof(Button)).transform, typeof(Text));
        }
        content = UI("Content", UI("Viewport", UI("PagingGroup", node).transform).transform, typeof(ToggleGroup), typeof(GridLayoutGroup)).transform;
        pm.InitData();
        // A page change reloads that page's cases; the list itself is not built here.
        CaseFuctionManage.caseItemManage = new GameObject("CaseList").AddComponent<CaseItemManage>();
        return pm;
    }

    /// <summary>
    /// Lists the page numbers of all buttons, with the selected one in brackets, for example "1 [2]
    /// 3 4 5".
    /// </summary>
    static string Labels(Transform content)
    {
        var l = new List<string>();
        foreach (Transform c in content)
        {
            PagingItem item = c.GetComponent<PagingItem>();
            l.Add(item.GetToggleState() ? "[" + item.GetPagingInex() + "]" : item.GetPagingInex().ToString());
        }
        return string.Join(" ", l);
    }

    [Fact]
    public void Paging_TurnsPagesAndSlidesTheButtonWindow()
    {
        Transform content;
        PagingManage pm = Pager(out content);
        // 12 pages, page 1 selected, 5 buttons.
        pm.ShowPagingPanle(12, 1, PagingType.Case, 5);
        Assert.Equal("[1] 2 3 4 5", Labels(content));

        pm.OnLeftTurningPanging();   // already on the first page
        Assert.Equal(1, pm.currSelectIndex);
        pm.OnRightTurningPaging();
        Assert.Equal("1 [2] 3 4 5", Labels(content));
        content.GetChild(4).GetComponent<Toggle>().isOn = true;   // click the last button
        // Clicking button 5 centres it in the window, which becomes 3 to 7.
        Assert.Equal("3 4 [5] 6 7", Labels(content));
        content.GetChild(4).GetComponent<Toggle>().isOn = true;
        Assert.Equal("5 6 [7] 8 9", Labels(content));
        // Six steps from page 7 would pass 12. Selection stops at 12, and the window is pinned to
        // the last five pages.
        for (int i = 0; i < 6; i++) pm.OnRightTurningPaging();
        Assert.Equal("8 9 10 11 [12]", Labels(content));
        Assert.Equal(12, pm.currSelectIndex);
        content.GetChild(0).GetComponent<Toggle>().isOn = true;
        // Clicking page 8 centres it, giving the window 6 to 10. A step left then shifts the
        // window to 5 to 9.
        Assert.Equal("6 7 [8] 9 10", Labels(content));
        pm.OnLeftTurningPanging();
        Assert.Equal("5 6 [7] 8 9", Labels(content));

        // Slot positions outside the button row are refused.
        pm.UpdateShowPaging(5, 8);
        pm.UpdateShowPaging(-1, 8);
        Assert.Equal("5 6 [7] 8 9", Labels(content));

        // Fewer pages than buttons: one button per page, no sliding.
        pm.ShowPagingPanle(3, 2, PagingType.Case, 5);
        Assert.Equal("1 [2] 3", Labels(content));
        pm.OnRightTurningPaging();
        Assert.Equal("1 2 [3]", Labels(content));
        pm.ShowPagingPanle(0, 1, PagingType.Case, 5);
        // Zero pages hides the whole paging node.
        Assert.False(pm.transform.Find("PagingNode").gameObject.activeSelf);
    }

    /// <summary>
    /// Resizes a resource to 80 by height. When components are given, it also adds a Text child
    /// whose anchors and zero size make it fill its parent.
    /// </summary>
    static void Prefab(string path, float height, params Type[] comps)
    {
        GameObject p = Resources.Load<GameObject>(path);
        ((RectTransform)p.AddComponent<RectTransform>()).sizeDelta = new Vector2(80, height);
        foreach (Type t in comps) p.AddComponent(t);
        if (comps.Length > 0)
        {
            var text = (RectTransform)UI("Text", p.transform, typeof(Text)).transform;
            text.anchorMin = Vector2.zero;
            text.anchorMax = Vector2.one;
            text.sizeDelta = Vector2.zero;
        }
    }

    static TopFuctionPanelManage TopBar(out Transform menu)
    {
        Prefab("UIPrefabs/MainMenuItem", 30, typeof(MainMenuItem));
        // The drop list and its BackGround layout are placed inside the MainMenuItem resource.
        Transform list = UI("DropItemList", Resources.Load<GameObject>("UIPrefabs/MainMenuItem").transform, typeof(DropItemList)).transform;
        UI("BackGround", list, typeof(VerticalLayoutGroup));
        Prefab("UIPrefabs/DropListItem", 30, typeof(Button), typeof(DropItem));
        Prefab("UIPrefabs/DropListLine", 10);

        TopFuctionPanelManage top = UI("TopPanel", null, typeof(TopFuctionPanelManage)).GetComponent<TopFuctionPanelManage>();
        menu = UI("MainMenuNode", top.transform, typeof(HorizontalLayoutGroup), typeof(ToggleGroup)).transform;
        // The top panel's menu parent and function node are set through private fields.
        SetField(top, "mainMenuTrans", menu);
        SetField(top, "nodeFucRect", UI("Node", top.transform).GetComponent<RectTransform>());
        return top;
    }

    [Fact]
    public void MainMenu_BuiltFromMainMenuXml()
    {
        // The user settings are saved here and restored in the finally block, so other tests see
        // the original user.
        string user = MySettings.UserName;
        bool canEdit = MySettings.CanEditThing;
        try
        {
            MySettings.SetUser("designer", false);
            Transform menu;
            TopFuctionPanelManage top = TopBar(out menu);
            top.LoadMainMenuXml();

            // Without edit rights, five top menus are built, in the XML's order.
            Assert.Equal(new[] { "Start", "Editor", "Manage", "KTBoard", "Help" }, menu.Cast<Transform>().Select(t => t.name));
            Assert.Equal("开始", menu.GetChild(0).Find("Text").GetComponent<Text>().text);
            Assert.Equal(new[] { "OpenCase", "CreateCase", "SaveCase", "SaveNewCase", "Quit" }, TopFuctionPanelManage.dicAllMenuItem["Start"].Select(d => d.name));
            Transform back = menu.GetChild(0).Find("DropItemList/BackGround");
            // Child 4 of the Start drop list is a separator line, placed between SaveNewCase and
            // Quit.
            Assert.Equal("Line", back.GetChild(4).name);
            Assert.Equal("读取物料板", TopFuctionPanelManage.dicAllMenuItem["KTBoard"][3].transform.Find("Text").GetComponent<Text>().text);
            float width = ((RectTransform)menu).sizeDelta.x;
            // Checks that the menu row's width exceeds 5 × 24, and the function node is placed
            // right after the row.
            Assert.True(width > 5 * 24, width.ToString());
            Assert.Equal(width, ((RectTransform)top.transform.Find("Node")).anchoredPosition.x);

            // Users who may edit things also get the Source menu.
            MySettings.SetUser("designer", true);
            top = TopBar(out menu);
            top.LoadMainMenuXml();
            Assert.Equal("Source", menu.GetChild(1).name);
            // Edit rights add Source as the second top menu, for six menus in all.
            Assert.Equal(6, TopFuctionPanelManage.dicAllMenuItem.Count);
        }
        finally
        {
            MySettings.SetUser(user, canEdit);
        }
    }

    /// <summary>
    /// Bounds of the mesh vertices in root's local space. The mesh needs at least one vertex, since
    /// the first one seeds the bounds.
    /// </summary>
    static Bounds Local(Transform root, MeshFilter f)
    {
        Vector3[] v = f.sharedMesh.vertices.Select(p => root.InverseTransformPoint(f.transform.TransformPoint(p))).ToArray();
        var b = new Bounds(v[0], Vector3.zero);
        foreach (Vector3 p in v) b.Encapsulate(p);
        return b;
    }

    /// <summary>
    /// Yields the inner coroutine, then calls done after it, so a test can wait on a flag.
    /// </summary>
    static System.Collections.IEnumerator Run(System.Collections.IEnumerator inner, Action done)
    {
        yield return inner;
        done();
    }
}
