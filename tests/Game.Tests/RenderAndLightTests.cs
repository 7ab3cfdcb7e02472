/*
 * Tests for the render panel, the photo album, saved camera views, the thing preview, the hall
 * cover capture and the lighting and post-effect panels. Each test starts from a reset Host with
 * its own temporary data directory. The static builders then make the UI tree by path, so each
 * component finds the children it expects. Every test that builds the render panel calls Editor
 * first, and the assertions read back PNG files, database rows, camera state and the text of UI
 * controls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// Rendering and photos (RenderImageManage, RenderPhotoManage, CameraTransItem, RTShowThing) and
// environment lighting (UIPostRange, UIPostColor, CookieShowManage, EnvironmentalLightManage).
[Collection("engine")]
public class RenderAndLightTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new class instance for each test, so each test gets its own directory; the "N"
    /// format leaves the 32 hex digits without hyphens.
    /// </summary>
    readonly string root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "render-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Constructor and Dispose bracket every test, and both reset the static Host state. The engine
    /// collection keeps these tests from running in parallel with others that share that state.
    /// </summary>
    public RenderAndLightTests()
    {
        Host.Reset();
        Host.SetDataPath(root);
    }

    public void Dispose()
    {
        Host.Reset();
        // Only IOException is swallowed, which includes DirectoryNotFoundException, so a test that
        // wrote no files or left one open still passes teardown; other exceptions still propagate.
        try { Directory.Delete(root, true); } catch (IOException) { }
    }

    /// <summary>
    /// The object is created with a RectTransform, so the cast on return always holds. SetParent
    /// with worldPositionStays false keeps the new node at local zero under its parent.
    /// </summary>
    static RectTransform UI(string name, Transform parent, params Type[] comps)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (Type t in comps) go.AddComponent(t);
        return (RectTransform)go.transform;
    }

    // The node at path under root, made where missing, with the given components.
    static RectTransform Path(Transform root, string path, params Type[] comps)
    {
        Transform t = root;
        // Each segment is looked up among the direct children of the node reached so far and
        // created only where missing. So "BackGround/MiddleNode/Back3D/MaskGroup" followed by
        // "BackGround/MiddleNode/Back3D" reuses the first three nodes and only adds a component.
        foreach (string n in path.Split('/'))
        {
            Transform c = t.Find(n);
            t = c != null ? c : UI(n, t);
        }
        // A component is added only when none of that type is present, so calling Path twice on
        // the same node never duplicates a component.
        foreach (Type c in comps) if (t.GetComponent(c) == null) t.gameObject.AddComponent(c);
        return (RectTransform)t;
    }

    // The editor as the diy scene starts it: main camera with its post effects, the WeddingManager
    // singleton with a new case.
    internal static WeddingManager Editor()
    {
        GameObject cam = new GameObject("Main Camera", typeof(Camera));
        cam.tag = "MainCamera";
        // The tag lets Camera.main find this camera, which the effect and lighting tests use to
        // reach the scene profile. The profile is a fresh instance with its default settings.
        cam.AddComponent<PostProcessingBehaviour>().profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
        GameObject canvas = new GameObject("Canvas");
        canvas.transform.SetParent(new GameObject("Root").transform);
        canvas.AddComponent<CaseAniManageTime>();
        WeddingManager wm = WeddingManager.CreateSingleton();
        // Frames are stepped until the singleton has made its case item, and the test fails if
        // that doesn't happen within the given limit; one more step follows before the manager is
        // returned.
        Assert.True(Host.RunUntil(() => wm.EditCaseItem != null, 1f / 30f, 100));
        Host.Step();
        return wm;
    }

    static void PlayerIcon(Transform back)
    {
        Path(back, "Angle/Text", typeof(Text));
        RectTransform p = Path(back, "PlayerIcon");
        Path(p, "sector/Icon", typeof(UISector));
        Path(p, "icon/Image", typeof(Image));
        Path(p, "rotate/Image", typeof(Image));
        // The marker component goes on after the angle text, sector, icon and rotate children
        // exist, as in the other builders here.
        p.gameObject.AddComponent<RenderPlayerIcon>();
    }

    // The render panel (UIPrefabs RenderCameraPlane) with the parts RenderImageManage looks up.
    internal static RenderImageManage RenderPanel(Action<Transform> effects = null)
    {
        RectTransform r = UI("RenderImage", null);
        // MaskGroup is made first, and the next call adds the RawImage to the Back3D node it
        // already passed through.
        Path(r, "BackGround/MiddleNode/Back3D/MaskGroup");
        Path(r, "BackGround/MiddleNode/Back3D", typeof(RawImage));
        PlayerIcon(Path(r, "BackGround/MiddleNode/LargeBackNode/CenterNode/Back2D", typeof(RawImage)));
        Path(r, "BackGround/RightNode/PreviewNode/Back3D/MaskGroup");
        Path(r, "BackGround/RightNode/PreviewNode/Back3D", typeof(RawImage));
        PlayerIcon(Path(r, "BackGround/RightNode/PreviewNode/CenterNode/Back2D", typeof(RawImage)));
        Path(r, "BackGround/RightNode/PreviewNode/Button", typeof(Button));
        foreach (string n in new[] { "2D", "3D" }) Path(r, "BackGround/BottomNode/Bottom/Node/" + n + "/Label", typeof(Text));
        foreach (string n in new[] { "2D", "3D" }) Path(r, "BackGround/BottomNode/Bottom/Node/" + n, typeof(Toggle));
        foreach (string n in new[] { "Normal", "Height" }) Path(r, "BackGround/LeftNode/Scroll View/Viewport/Content/SizeNode/" + n, typeof(Toggle));
        Path(r, "BackGround/TopNode/CloseBut", typeof(Button));
        Path(r, "BackGround/TopNode/PhotoBut/icon/Tip/Text", typeof(Text));
        Path(r, "BackGround/TopNode/PhotoBut", typeof(Button));
        RectTransform content = Path(r, "BackGround/RightNode/Property/Scroll View/Viewport/Content");
        Path(content, "BackGround/CaptureImage/Create", typeof(Button));
        Path(content, "BackGround/CaptureImage", typeof(GridLayoutGroup));
        RectTransform h = Path(content, "BackGround/Camera/PreviewNode");
        foreach (string n in new[] { "Line/top", "Line/bottom" }) Path(h, n);
        foreach (string n in new[] { "Line/MaxText", "Line/MinText" }) Path(h, n, typeof(Text));
        Path(h, "Line/Handle Slide Area/Player/Image", typeof(Image));
        Path(h, "Line", typeof(Slider));
        Path(h, "Node/Sector/Icon", typeof(UISector));
        Path(h, "Node/Rotate/Image", typeof(Image));
        foreach (string n in new[] { "Rotate", "Height" }) Path(h, n, typeof(InputField));
        h.gameObject.AddComponent<RenderHeightRotateControll>();
        Path(content, "BackGround/Title/Recover", typeof(Button));
        Path(content, "BackGround/Camera/Node/Range/InputField", typeof(InputField));
        Path(content, "BackGround/Camera/Node/CameraText/Slider/showPoint");
        Path(content, "BackGround/Camera/Node/CameraText/Slider", typeof(Slider));
        Path(r, "BackGround/LeftNode/Scroll View/Viewport/Content/LightNode/Property");
        // The callback receives the PostEffectNode before RenderEffectManage and RenderImageManage
        // are added, so effect rows a test puts there exist when those components are attached.
        if (effects != null) effects(Path(r, "BackGround/LeftNode/Scroll View/Viewport/Content/LightNode/Property/PostEffectNode"));
        Path(r, "BackGround/LeftNode/Scroll View/Viewport/Content/LightNode", typeof(RenderEffectManage));
        // The component is stored in the static FindUIObject field as well as returned, so the
        // field refers to the panel of the current test.
        FindUIObject.renderImageManage = r.gameObject.AddComponent<RenderImageManage>();
        return FindUIObject.renderImageManage;
    }

    // The confirmation dialog the album's delete and download buttons use.
    internal static MessageTipShow MessageTip()
    {
        RectTransform tip = UI("MessageTipShow", null);
        MessageTipShow message = FindUIObject.messageTipShow = tip.gameObject.AddComponent<MessageTipShow>();
        // The dialog's public fields are filled by hand with a rect, two texts and two buttons,
        // each button having its own Text child; the tests confirm a delete by invoking
        // leftButton.
        message.backRect = tip;
        message.topShowText = UI("Top", tip, typeof(Text)).GetComponent<Text>();
        message.contentText = UI("Content", tip, typeof(Text)).GetComponent<Text>();
        message.leftButton = UI("Left", tip, typeof(Button)).GetComponent<Button>();
        message.rightButton = UI("Right", tip, typeof(Button)).GetComponent<Button>();
        message.leftButText = UI("Text", message.leftButton.transform, typeof(Text)).GetComponent<Text>();
        message.rightButText = UI("Text", message.rightButton.transform, typeof(Text)).GetComponent<Text>();
        return message;
    }

    // The photo album panel (UIPrefabs/PhotoAlbum) and its item prefab (UIPrefabs/PhotoItem).
    internal static RenderPhotoManage PhotoPanel()
    {
        // The item prefab gets its parts and PhotoItem before the album panel is built, and both
        // strips of the album are later checked for PhotoItem children.
        GameObject item = Resources.Load<GameObject>("UIPrefabs/PhotoItem");
        item.AddComponent<RectTransform>();
        Path(item.transform, "showIcon", typeof(RawImage));
        Path(item.transform, "Title/Text", typeof(Text));
        Path(item.transform, "LargeImage", typeof(Button));
        Path(item.transform, "Line");
        Path(item.transform, "Toggle", typeof(Toggle));
        Path(item.transform, "TipCircle");
        item.AddComponent<PhotoItem>();

        // The album panel holds the small and large preview strips, the large picture with its
        // left and right buttons, and the select-all toggle.
        RectTransform r = UI("PhotoAlbum", null);
        Path(r, "Back/TopNode/Text");
        Path(r, "Back/TopNode/BackText", typeof(Button));
        Path(r, "Back/BottomNode/SmallPreview/Viewport/Content", typeof(GridLayoutGroup));
        Path(r, "Back/BottomNode/LargePreview/Scroll View/Viewport/Content", typeof(GridLayoutGroup));
        Path(r, "Back/BottomNode/LargePreview/Scroll View/Scrollbar Vertical", typeof(Scrollbar));
        Path(r, "Back/BottomNode/LargePreview/PreviewBack/RawImage", typeof(RawImage));
        foreach (string n in new[] { "Left", "Right" }) Path(r, "Back/BottomNode/LargePreview/PreviewBack/" + n + "/Image", typeof(Image));
        foreach (string n in new[] { "Left", "Right" }) Path(r, "Back/BottomNode/LargePreview/PreviewBack/" + n, typeof(Button));
        Path(r, "Back/BottomNode/ButtonNode/Text", typeof(Text));
        Path(r, "Back/TopMenu/AllSelect", typeof(Toggle));
        FindUIObject.renderPhotoManage = r.gameObject.AddComponent<RenderPhotoManage>();
        return FindUIObject.renderPhotoManage;
    }

    static Texture2D ReadPng(string file)
    {
        // The 2x2 size is only a start, because LoadImage resizes the texture to the decoded
        // image. The assertion fails the test when the bytes aren't a readable image.
        Texture2D tex = new Texture2D(2, 2);
        Assert.True(tex.LoadImage(File.ReadAllBytes(file)));
        return tex;
    }

    static List<DbModelTool.PictureModel> Rows(bool album)
    {
        DbModelTool db = new DbModelTool();
        db.OpenDB();
        // The flag splits album pictures from saved camera views: a render shows up under true, a
        // view snapshot under false. The database is closed after every read.
        List<DbModelTool.PictureModel> rows = db.GetPictureList(WeddingManager.Instance.EditCaseId, album);
        db.CloseDB();
        return rows;
    }

    // A render of the preview camera is saved as a PNG under RenderImage/, recorded for the case,
    // counted as unread, and the album lists it once in both strips.
    [Fact]
    public void Render_SavedToAlbum_ListedInPhotoPanel()
    {
        Editor();
        RenderImageManage panel = RenderPanel();
        RenderPhotoManage album = PhotoPanel();
        Color sky = new Color(0, 0, 1, 1);
        // The background colour is set so the centre pixel of the saved render can be checked
        // against it.
        RenderImageManage.largeCamera.backgroundColor = sky;

        panel.OnRenderCurrImage();

        // Exactly one file must exist under RenderImage. The default output is 960x540, so pixel
        // (480, 270) is its centre.
        string file = Assert.Single(Directory.GetFiles(Application.persistentDataPath + "/RenderImage"));
        Assert.StartsWith("0-", System.IO.Path.GetFileName(file));
        Texture2D png = ReadPng(file);
        Assert.Equal(new[] { 960, 540 }, new[] { png.width, png.height });
        Assert.Equal(sky, png.GetPixel(480, 270));
        // After the render the camera draws to the screen again, not into a render texture.
        Assert.Null(RenderImageManage.largeCamera.targetTexture);
        DbModelTool.PictureModel row = Assert.Single(Rows(true));
        Assert.Equal(System.IO.Path.GetFileName(file), row.cover);
        Assert.Equal(1, RenderImageManage.unReadNum);
        Assert.Equal("1", panel.transform.Find("BackGround/TopNode/PhotoBut/icon/Tip/Text").GetComponent<Text>().text);

        // Real time is run past two seconds so the album's guard against quick reopening doesn't
        // swallow the click.
        Host.RunUntil(() => Time.realtimeSinceStartup > 2);
        panel.transform.Find("BackGround/TopNode/PhotoBut").GetComponent<Button>().onClick.Invoke();
        for (int i = 0; i < 3; i++) Host.Step();

        Assert.Equal(0, RenderImageManage.unReadNum);
        Assert.False(panel.transform.Find("BackGround/TopNode/PhotoBut/icon/Tip").gameObject.activeSelf);
        foreach (string strip in new[] { "SmallPreview/Viewport/Content", "LargePreview/Scroll View/Viewport/Content" })
        {
            // The same picture must appear once in each strip, with the saved path, the row id and
            // the full 960-wide texture.
            PhotoItem item = Assert.Single(album.transform.Find("Back/BottomNode/" + strip).GetComponentsInChildren<PhotoItem>(true));
            Assert.Equal(file, item.GetTexturePath());
            Assert.Equal(row.rowid, item.GetRawId());
            Assert.Equal(960, item.GetShowImage().texture.width);
        }
    }

    // The saved-view item prefab (UIPrefabs/CamerTransItem): thumbnail, delete button, border.
    static void CameraItemPrefab()
    {
        // The saved-view item has a thumbnail, a delete button and a border line, and a Button on
        // its root that restores the view.
        GameObject item = Resources.Load<GameObject>("UIPrefabs/CamerTransItem");
        item.AddComponent<RectTransform>();
        Path(item.transform, "Mask/RawImage", typeof(RawImage));
        Path(item.transform, "Button", typeof(Button));
        Path(item.transform, "line");
        item.AddComponent<Button>();
        item.AddComponent<CameraTransItem>();
    }

    // A snapshot of the preview camera keeps its view: the item restores field of view, position and
    // rotation; deleting it drops the row, the file and the item.
    [Fact]
    public void CameraView_SnapshotRestoresCamera_DeleteRemovesIt()
    {
        Editor();
        CameraItemPrefab();
        RenderImageManage panel = RenderPanel();
        Camera cam = RenderImageManage.largeCamera;
        // Distinct position, angles and field of view are set so each can be checked after the
        // restore.
        cam.transform.localPosition = new Vector3(1, 1.4f, -2);
        cam.transform.localEulerAngles = new Vector3(10, 90, 0);
        cam.fieldOfView = 45;

        panel.OnCreateCurrViewImageClick();
        Host.Step();

        // The snapshot is written to its own CameraData directory as a 320x180 thumbnail.
        string file = Assert.Single(Directory.GetFiles(Application.persistentDataPath + "/CameraData"));
        Texture2D png = ReadPng(file);
        Assert.Equal(new[] { 320, 180 }, new[] { png.width, png.height });
        DbModelTool.PictureModel row = Assert.Single(Rows(false));
        // The view is stored as a non-album row, so it doesn't show up among the album pictures.
        Assert.Empty(Rows(true));
        Assert.Equal(45, row.camFov);
        Assert.Equal(new Vector3(1, 1.4f, -2), row.camPos);
        Transform capture = panel.transform.Find("BackGround/RightNode/Property/Scroll View/Viewport/Content/BackGround/CaptureImage");
        // The Create button stays first in the capture grid, and the new item follows it at index
        // 1.
        CameraTransItem item = capture.GetChild(1).GetComponent<CameraTransItem>();
        Assert.NotNull(item);
        Assert.Equal("Create", capture.GetChild(0).name);

        cam.transform.localPosition = Vector3.zero;
        cam.transform.localEulerAngles = Vector3.zero;
        cam.fieldOfView = 90;
        // The camera is moved away first, so the click must bring back 45, (1, 1.4, -2) and a yaw
        // of 90.
        item.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(45, cam.fieldOfView);
        Assert.Equal(new Vector3(1, 1.4f, -2), cam.transform.localPosition);
        // Euler angles read back as floats, so the yaw is compared to three decimal places; the
        // field-of-view slider must follow the restore too.
        Assert.Equal(90, cam.transform.localEulerAngles.y, 3);
        Assert.Equal(45, panel.transform.Find("BackGround/RightNode/Property/Scroll View/Viewport/Content/BackGround/Camera/Node/CameraText/Slider").GetComponent<Slider>().value);

        // Deleting removes the row and the file, and leaves only Create in the grid.
        item.OnDeleteClick();
        Host.Step();
        Assert.Empty(Rows(false));
        Assert.False(File.Exists(file));
        Assert.Equal(1, capture.childCount);
    }

    // The output size follows the definition toggles; the field of view typed in is clamped to
    // 30..120 and reaches the camera, text that is no number falls to the minimum.
    [Fact]
    public void RenderSettings_OutputSizeToggle_FovClamped()
    {
        Editor();
        RenderImageManage panel = RenderPanel();
        Transform size = panel.transform.Find("BackGround/LeftNode/Scroll View/Viewport/Content/SizeNode");
        // The Height toggle selects the 1920x1080 output in place of 960x540.
        size.Find("Height").GetComponent<Toggle>().isOn = true;
        panel.OnRenderCurrImage();
        Texture2D png = ReadPng(Assert.Single(Directory.GetFiles(Application.persistentDataPath + "/RenderImage")));
        Assert.Equal(new[] { 1920, 1080 }, new[] { png.width, png.height });

        InputField fov = panel.transform.Find("BackGround/RightNode/Property/Scroll View/Viewport/Content/BackGround/Camera/Node/Range/InputField").GetComponent<InputField>();
        // Each case pairs the typed text with the expected field of view: "200" clamps to 120,
        // "75.4" becomes 75, and "abc" falls to the minimum of 30.
        foreach (var c in new[] { Tuple.Create("200", 120f), Tuple.Create("75.4", 75f), Tuple.Create("abc", 30f) })
        {
            fov.text = c.Item1;
            fov.onEndEdit.Invoke(fov.text);
            Assert.Equal(c.Item2, RenderImageManage.largeCamera.fieldOfView);
            // The field is rewritten with the value the camera got, with no decimals, so "200"
            // reads back as "120".
            Assert.Equal(c.Item2.ToString("f0"), fov.text);
        }
    }

    // Album rows whose file is gone are dropped when the album opens; a second open within two
    // seconds is ignored, so items are not built twice.
    [Fact]
    public void Album_MissingFileRowDropped_QuickReopenIgnored()
    {
        Editor();
        RenderImageManage panel = RenderPanel();
        RenderPhotoManage album = PhotoPanel();
        panel.OnRenderCurrImage();
        DbModelTool db = new DbModelTool();
        db.OpenDB();
        // This row names a file that doesn't exist under RenderImage, so opening the album must
        // drop it.
        db.InsertPicture(new DbModelTool.PictureModel { sn = "", title = "gone", cover = "gone.png", picWidth = 960, picHeight = 540 }, true);
        db.CloseDB();
        Assert.Equal(2, Rows(true).Count);

        // Real time is run past two seconds so the first open isn't taken for a quick reopen.
        Host.RunUntil(() => Time.realtimeSinceStartup > 2);
        album.ShowPhotoPanle();
        for (int i = 0; i < 4; i++) Host.Step();
        // This second open comes within two seconds of the first and must be ignored; otherwise
        // the strip would hold the items twice.
        album.ShowPhotoPanle();
        for (int i = 0; i < 4; i++) Host.Step();

        // Only the render's own row survives, and the small strip holds a single item.
        Assert.Equal(new[] { "" }, Rows(true).Select(r => r.title).ToArray());
        Assert.Single(album.transform.Find("Back/BottomNode/SmallPreview/Viewport/Content").GetComponentsInChildren<PhotoItem>(true));
    }

    // In the large view, deleting the first picture shows the next one and deletes only its own
    // row and file; deleting the last one goes back to the thumbnails.
    [Fact]
    public void Album_LargeViewDelete_ShowsNextPicture()
    {
        Editor();
        RenderImageManage panel = RenderPanel();
        RenderPhotoManage album = PhotoPanel();
        MessageTipShow message = MessageTip();
        panel.OnRenderCurrImage();
        string first = Assert.Single(Directory.GetFiles(Application.persistentDataPath + "/RenderImage"));
        // The second picture is a byte copy of the render, with its own album row for the current
        // case.
        string second = Application.persistentDataPath + "/RenderImage/second.png";
        File.Copy(first, second);
        DbModelTool db = new DbModelTool();
        db.OpenDB();
        db.InsertPicture(new DbModelTool.PictureModel { sn = WeddingManager.Instance.EditCaseId, title = "second", cover = "second.png", picWidth = 960, picHeight = 540 }, true);
        db.CloseDB();
        Host.RunUntil(() => Time.realtimeSinceStartup > 2);
        album.ShowPhotoPanle();
        for (int i = 0; i < 4; i++) Host.Step();
        Transform large = album.transform.Find("Back/BottomNode/LargePreview/Scroll View/Viewport/Content");
        // Child 0 is the picture opened in the large view, and child 1 the one that must survive
        // the first delete.
        PhotoItem shown = large.GetChild(0).GetComponent<PhotoItem>();
        string kept = large.GetChild(1).GetComponent<PhotoItem>().GetTexturePath();
        // The click on LargeImage switches the album to its large view, mode 1.
        shown.transform.Find("LargeImage").GetComponent<Button>().onClick.Invoke();

        album.OnLargeImgeDelete();
        // The left button confirms the delete in the message dialog, and one step lets the album
        // update.
        message.leftButton.onClick.Invoke();
        Host.Step();
        // The album stays in the large view and now shows the remaining picture. Only that
        // picture's file is left on disk, and only its row is left in the database.
        Assert.Equal(1, album.GetMode());
        Assert.NotNull(RenderPhotoManage.currLargeRawSelect);
        Assert.Equal(kept, RenderPhotoManage.currLargeRawSelect.GetTexturePath());
        Assert.Equal(new[] { kept }, Directory.GetFiles(Application.persistentDataPath + "/RenderImage"));
        Assert.Single(Rows(true));

        // Deleting the last picture returns the album to the thumbnail mode, 0, with no rows left.
        album.OnLargeImgeDelete();
        message.leftButton.onClick.Invoke();
        Host.Step();
        Assert.Equal(0, album.GetMode());
        Assert.Empty(Rows(true));
    }

    // A camera tilted up shows a negative angle in the rotate field; confirming the field keeps
    // the tilt.
    [Fact]
    public void RenderCamera_UpwardTiltShownNegativeAndKept()
    {
        Editor();
        RenderImageManage panel = RenderPanel();
        Camera cam = RenderImageManage.largeCamera;
        // Unity stores a pitch of -10 as 350 in localEulerAngles.
        cam.transform.localEulerAngles = new Vector3(-10, 90, 0);
        // SetCameraPosition is called so the panel's fields reflect the camera's current pose.
        RenderImageManage.SetCameraPosition(cam.transform.position);

        InputField rotate = panel.transform.Find("BackGround/RightNode/Property/Scroll View/Viewport/Content/BackGround/Camera/PreviewNode/Rotate").GetComponent<InputField>();
        // The rotate field shows the tilt as -10, that is 350 - 360, and not as 350.
        Assert.Equal("-10", rotate.text);
        rotate.onEndEdit.Invoke(rotate.text);
        // Confirming "-10" gives back the same orientation, which reads as 350 again.
        Assert.Equal(350, cam.transform.localEulerAngles.x, 3);
    }

    // The plan's camera marker dragged by a point off its centre takes the camera to where the
    // marker ends up.
    [Fact]
    public void RenderPlan_DraggedMarkerAndCameraAgree()
    {
        Editor();
        RenderImageManage panel = RenderPanel();
        RectTransform back = (RectTransform)panel.transform.Find("BackGround/MiddleNode/LargeBackNode/CenterNode/Back2D");
        // The plan is 400x300, so a marker offset of (30, 20) is the fraction (0.075, 0.0667) of
        // the plan.
        back.sizeDelta = new Vector2(400, 300);
        RenderPlayerIcon icon = back.Find("PlayerIcon").GetComponent<RenderPlayerIcon>();
        // The rotate child is placed well away from the marker's centre, at (0, 200).
        icon.transform.Find("rotate").localPosition = new Vector3(0, 200, 0);
        Vector2 start = icon.transform.position;
        // The grab is 10 right and 5 below the centre, and the drag ends at (40, 15), so the
        // pointer moved by (30, 20).
        icon.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null) { position = start + new Vector2(10, -5) });
        ((UnityEngine.EventSystems.IDragHandler)icon).OnDrag(new UnityEngine.EventSystems.PointerEventData(null) { position = start + new Vector2(40, 15) });

        Vector3 marker = icon.transform.localPosition;
        // The expected camera position is the marker's position, as a fraction of the plan size,
        // put through the manager's 2D-to-3D mapping.
        Vector3 expected = WeddingManager.Instance.REPosition2dTo3d(new Vector2(marker.x / 400, marker.y / 300));
        Vector3 cam = RenderImageManage.largeCamera.transform.position;
        // The marker moved by the pointer's motion, (30, 20), and didn't jump so that its centre
        // lands on the pointer; the camera's x and z match the mapped point.
        Assert.Equal(new Vector2(30, 20), (Vector2)marker);
        Assert.Equal(expected.x, cam.x, 3);
        Assert.Equal(expected.z, cam.z, 3);
    }

    // A new drag in the 3D view turns the camera on from where it was set since the last drag.
    [Fact]
    public void RenderCamera_SecondDragStartsFromCurrentAngle()
    {
        Editor();
        RenderImageManage panel = RenderPanel();
        // The background is made large enough that every mouse position used here lies over it.
        Path(panel.transform, "BackGround", typeof(Image)).sizeDelta = new Vector2(2000, 2000);
        panel.transform.Find("BackGround/MiddleNode/Back3D").position = new Vector3(-400, -400, 0);
        // The drag input comes from RenderCamerControll, which reads the mouse state set through
        // Host.
        new GameObject("RenderCamerControll").AddComponent<RenderCamerControll>();
        Camera cam = RenderImageManage.largeCamera;
        Vector3 at = new Vector3(-400, -400, 0);
        foreach (float yaw in new[] { 0f, 90f })
        {
            // Before each drag the yaw is set by code, to 0 and then to 90, apart from any drag.
            cam.transform.localEulerAngles = new Vector3(10, yaw, 0);
            Host.SetMousePosition(at);
            Host.SetMouseButton(0, true);
            Host.Step();
            // A one-pixel move turns the camera only a little, so the yaw must stay within 2
            // degrees of where this drag started.
            Host.SetMousePosition(at + new Vector3(1, 0, 0));
            Host.Step();
            Host.SetMouseButton(0, false);
            Host.Step();
            // On the second pass the range is 90..92; a drag that went on from the angle left by
            // the first drag would land near 0.
            Assert.InRange(cam.transform.localEulerAngles.y, yaw, yaw + 2);
        }
    }

    // The plan dragged from the panel's background and released over the 3D view stops following
    // the mouse.
    [Fact]
    public void RenderPlan_DragReleasedOver3DView_PlanStops()
    {
        Editor();
        RenderImageManage panel = RenderPanel();
        Path(panel.transform, "BackGround", typeof(Image)).sizeDelta = new Vector2(2000, 2000);
        panel.transform.Find("BackGround/MiddleNode/Back3D").position = new Vector3(-400, -400, 0);
        new GameObject("RenderCamerControll").AddComponent<RenderCamerControll>();
        // The press at (450, 450) hits the background but not the 3D view, which sits at (-400,
        // -400).
        Vector3 start = panel.GetBackNode().position;
        // The mouse position and button are set through Host, and each step lets the controller
        // read them.
        Host.SetMousePosition(new Vector3(450, 450, 0));
        Host.SetMouseButton(0, true);
        Host.Step();
        // The pointer moves by (-850, -850), from 450 to -400 on each axis, and ends over the 3D
        // view.
        Host.SetMousePosition(new Vector3(-400, -400, 0));
        Host.Step();
        Host.SetMouseButton(0, false);
        Host.Step();
        // The plan node followed the whole move, by the pointer's (-850, -850).
        Assert.Equal(start - new Vector3(850, 850, 0), panel.GetBackNode().position);

        // With the button released, moving the mouse again must leave the plan where it is.
        Host.SetMousePosition(new Vector3(-300, -300, 0));
        Host.Step();
        Assert.Equal(start - new Vector3(850, 850, 0), panel.GetBackNode().position);
    }

    // A thing shown on the preview turntable is cloned onto layer 17 and saved as a 512 PNG whose
    // background is see-through; saving hides the preview and drops the clone.
    [Fact]
    public void ThingPreview_SavedAsCutOutPng()
    {
        GameObject rt = Resources.Load<GameObject>("Prefabs/RTCamera");
        // The RTCamera prefab is given the camera and the Workbench node that the preview uses.
        new GameObject("Camera", typeof(Camera)).transform.SetParent(rt.transform);
        new GameObject("Workbench").transform.SetParent(rt.transform);
        GameObject thing = new GameObject("chair");
        thing.transform.position = new Vector3(3, 0, 4);

        // The clone is made under Workbench as ThingRoot, and its child goes on layer 17.
        RTShowThing.ToDisplay(thing, false, Vector3.zero);
        Assert.True(RTShowThing.IsShow());
        GameObject clone = GameObject.Find("ThingRoot");
        Assert.Equal(17, clone.transform.GetChild(0).gameObject.layer);
        Assert.Equal("Workbench", clone.transform.parent.name);

        string file = Application.persistentDataPath + "/thing.png";
        // Saving writes a 512x512 PNG and also hides the preview and removes the clone.
        RTShowThing.SaveToPng(file);
        Texture2D png = ReadPng(file);
        Assert.Equal(new[] { 512, 512 }, new[] { png.width, png.height });
        // A corner pixel is fully transparent, so the background doesn't show in the cut-out.
        Assert.Equal(0, png.GetPixel(10, 10).a);
        Assert.False(RTShowThing.IsShow());
        Assert.Null(GameObject.Find("ThingRoot"));
        RTShowThing.ToHide();
    }

    // The 2D hall cover is the screen's 16:9 centre above the 52 px top bar, read at end of frame.
    [Fact]
    public void Hall2DCover_CentredSixteenByNine()
    {
        // On a 2560x1080 screen, 1080 - 52 leaves 1028 rows below the top bar.
        Host.SetScreenSize(2560, 1080);
        string file = Application.persistentDataPath + "/hall2d.png";
        bool done = false;
        // Runner hosts the coroutine, and Wrap sets done once the capture coroutine has finished.
        new GameObject("runner").AddComponent<Runner>().StartCoroutine(Wrap(RTShowThing.SaveHall2DToPng(file), () => done = true));
        // The file can't exist yet, because the screen is only read at the end of a frame.
        Assert.False(File.Exists(file));
        Assert.True(Host.RunUntil(() => done, 1f / 30f, 10));
        Texture2D png = ReadPng(file);
        // 1824x1026 is exactly 16:9, as 114 × 16 by 114 × 9, and it fits within the 1028 rows.
        Assert.Equal(new[] { 1824, 1026 }, new[] { png.width, png.height });
    }

    static UIPostRange PostRange(Transform parent, UIPostRange.PostType type, float min, float max)
    {
        RectTransform n = UI(type.ToString(), parent);
        Path(n, "ShowText/InputField", typeof(InputField));
        Path(n, "ShowText/Slider", typeof(Slider));
        // The post type and the range are set on the component after it is added, and they bound
        // what the slider and the text may set.
        UIPostRange range = n.gameObject.AddComponent<UIPostRange>();
        range.type = type;
        range.minValue = min;
        range.maxValue = max;
        return range;
    }

    static UIPostColor PostColor(Transform parent, UIPostColor.ColorType type)
    {
        RectTransform n = UI(type.ToString(), parent);
        Path(n, "ShowColor/Color", typeof(Image), typeof(UIColorComponent));
        Path(n, "dragIamge", typeof(DragChangeValue));
        // The colour row's type is set after the component is added, like the post type in
        // PostRange.
        UIPostColor color = n.gameObject.AddComponent<UIPostColor>();
        color.colorType = type;
        return color;
    }

    // The render camera starts from the scene camera's colour grading and preset bloom; the effect
    // rows show those values, and a slider move or a colour drag writes into the render profile only.
    [Fact]
    public void RenderEffects_RowsShowAndWriteRenderProfile()
    {
        Editor();
        PostProcessingProfile scene = Camera.main.GetComponent<PostProcessingBehaviour>().profile;
        // ColorGradingModel.Settings is a struct, so it is copied, changed and assigned back;
        // changing the copy alone would leave the profile untouched.
        ColorGradingModel.Settings grade = scene.colorGrading.settings;
        grade.basic.saturation = 1.3f;
        grade.colorWheels.log.slope = Color.green;
        // Colour grading is enabled on the scene profile so the render camera's copy of it can be
        // checked.
        scene.colorGrading.settings = grade;
        scene.colorGrading.enabled = true;
        UIPostRange halo = null, sat = null;
        UIPostColor slope = null;
        RenderImageManage panel = RenderPanel(node =>
        {
            halo = PostRange(node, UIPostRange.PostType.RenderCameraHalo, 0, 5);
            sat = PostRange(node, UIPostRange.PostType.RenderColorGradSaturation, 0, 2);
            slope = PostColor(node, UIPostColor.ColorType.RenderSlope);
        });
        // The render camera must have its own profile object, so changes made through the panel
        // can't reach the scene.
        PostProcessingProfile render = RenderImageManage.largeCamera.GetComponent<PostProcessingBehaviour>().profile;
        Assert.NotSame(scene, render);
        Assert.True(render.colorGrading.enabled);
        // Colour grading is taken over from the scene, but bloom starts at 0 on the render camera.
        Assert.Equal(0, render.bloom.settings.bloom.intensity);

        // GetEffectData fills the rows from the render profile: the halo shows 0.00, saturation
        // 1.3 and the slope wheel green.
        panel.transform.Find("BackGround/LeftNode/Scroll View/Viewport/Content/LightNode").GetComponent<RenderEffectManage>().GetEffectData();
        Slider haloSlider = halo.transform.Find("ShowText/Slider").GetComponent<Slider>();
        InputField haloText = halo.transform.Find("ShowText/InputField").GetComponent<InputField>();
        Assert.Equal("0.00", haloText.text);
        Assert.Equal(1.3f, sat.transform.Find("ShowText/Slider").GetComponent<Slider>().value, 4);
        UIColorComponent wheel = slope.transform.Find("ShowColor/Color").GetComponent<UIColorComponent>();
        Assert.Equal(Color.green, wheel.GetShowColor());

        // A slider move writes to the render bloom at once, and the text shows it with two
        // decimals.
        haloSlider.value = 2.5f;
        Assert.Equal(2.5f, render.bloom.settings.bloom.intensity);
        Assert.Equal("2.50", haloText.text);
        // A typed 9 is clamped to the row's maximum of 5 when editing ends.
        haloText.text = "9";
        haloText.onEndEdit.Invoke("9");
        Assert.Equal(5, render.bloom.settings.bloom.intensity);
        // The scene profile keeps its 0.5, so the render rows never write into it.
        Assert.Equal(0.5f, scene.bloom.settings.bloom.intensity);

        // Setting the wheel's colour and stepping alone doesn't change the profile; the colour is
        // only written after the pointer-down on dragIamge.
        wheel.SetShowColor(Color.red);
        Host.Step();
        Assert.Equal(Color.green, render.colorGrading.settings.colorWheels.log.slope);
        // The pointer-down on dragIamge writes the wheel's red into the render profile, and the
        // scene's slope stays green.
        slope.transform.Find("dragIamge").GetComponent<DragChangeValue>().OnPointerDown(null);
        Host.Step();
        Assert.Equal(Color.red, render.colorGrading.settings.colorWheels.log.slope);
        Assert.Equal(Color.green, scene.colorGrading.settings.colorWheels.log.slope);
    }

    static UIDirectionColor ColorRow(Transform parent, string name)
    {
        RectTransform n = UI(name, parent);
        Path(n, "ShowColor/Color", typeof(Image), typeof(UIColorComponent));
        Path(n, "dragIamge", typeof(DragChangeValue));
        return n.gameObject.AddComponent<UIDirectionColor>();
    }

    static void SwitchRow(Transform parent, string name, UIToggle.UIToggleType type)
    {
        RectTransform n = Path(parent, name);
        Path(n, "ShowText/Toggle", typeof(Toggle));
        // The toggle type chooses which switch the row drives: the top animated light or the dark
        // display.
        n.gameObject.AddComponent<UIToggle>().uIToggleType = type;
    }

    static Dropdown Drop(Transform parent, string path)
    {
        Dropdown d = Path(parent, path, typeof(Dropdown)).GetComponent<Dropdown>();
        // The dropdown gets a Label child as its caption text.
        d.captionText = UI("Label", d.transform, typeof(Text)).GetComponent<Text>();
        return d;
    }

    // The lighting panel (EnvironmentalLightManage) as the scene settings open it.
    static EnvironmentalLightManage LightPanel()
    {
        // The panel node is built inside a Content node, with the day and night rows, the two
        // cookie buttons, the cookie colour row, a bloom range of 0..5 and the two path dropdowns.
        RectTransform n = UI("Environmental", UI("Content", null));
        EnvironmentalLightManage m = n.gameObject.AddComponent<EnvironmentalLightManage>();
        m.dayInside = ColorRow(n, "DayIn");
        m.dayOutside = ColorRow(n, "DayOut");
        m.nightInside = ColorRow(n, "NightIn");
        m.nightOutside = ColorRow(n, "NightOut");
        foreach (string c in new[] { "Cookie", "Cookie1" })
        {
            Path(n, "CookieLightNode/" + c + "/Button/Text", typeof(Text));
            Path(n, "CookieLightNode/" + c + "/Button/Mask/Image", typeof(RawImage));
        }
        SwitchRow(n, "CookieLightNode/ShowHide", UIToggle.UIToggleType.TopAnimLight);
        SwitchRow(n, "CookieLightNode/DarkShow", UIToggle.UIToggleType.DarkShow);
        Path(n, "CookieLightNode/ColorNode");
        Path(n, "CookieLightNode/Position");
        RectTransform cc = Path(n, "CookieLightNode/CookieColor");
        Path(cc, "ShowColor/Color", typeof(Image), typeof(UIColorComponent));
        Path(cc, "dragIamge", typeof(DragChangeValue));
        cc.gameObject.AddComponent<UICookieTextureColor>();
        // This bloom row is what shows the scene camera's 0.50 when the panel opens.
        PostRange(Path(n, "EffectNode/PostNode"), UIPostRange.PostType.BloomInstensity, 0, 5);
        Drop(n, "Timeline/PathNode/Dropdown");
        Drop(n, "MovePath/PathNode/Dropdown");
        return m;
    }

    // Opening the lighting panel shows the hall's day/night colours, the cookie light's texture and
    // the scene camera's bloom; post effects run only with the lights off; a picked cookie texture
    // reaches the light and the panel.
    [Fact]
    public void LightPanel_ShowsHallLightingAndAppliesCookie()
    {
        WeddingManager wm = Editor();
        // The light is tagged cooklight and carries a cookie texture named stars, which the panel
        // must show.
        GameObject cookie = new GameObject("cookielight", typeof(Light));
        cookie.tag = "cooklight";
        Texture2D first = new Texture2D(4, 4) { name = "stars" };
        cookie.GetComponent<Light>().cookie = first;
        // The hall's day light, as SceneObject finds it in a loaded hall.
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        // Both fields are private, so reflection is used to put a day light into the manager's
        // hall scene object.
        object hall = typeof(WeddingManager).GetField("m_HallScene", flags).GetValue(wm);
        typeof(SceneObject).GetField("m_LightOnInhall", flags).SetValue(hall, new GameObject("dayLight").AddComponent<Light>());
        // A yellow colour is set with both flags true, and the panel later shows it in its
        // day-inside row.
        wm.SetLightColor(Color.yellow, true, true);
        PostProcessingBehaviour post = Camera.main.GetComponent<PostProcessingBehaviour>();
        // Post effects start enabled so the test can see InitColor turn them off while the lights
        // are on.
        post.enabled = true;

        EnvironmentalLightManage m = LightPanel();
        // InitColor reads the hall's colours, the cookie and the bloom into the panel, and sets
        // whether post effects run.
        m.InitColor();
        Assert.Equal(Color.yellow, m.dayInside.transform.Find("ShowColor/Color").GetComponent<UIColorComponent>().GetShowColor());
        Assert.Equal(wm.GetLightColor(false, false), m.nightOutside.transform.Find("ShowColor/Color").GetComponent<UIColorComponent>().GetShowColor());
        Assert.Equal("stars", m.transform.Find("CookieLightNode/Cookie/Button/Text").GetComponent<Text>().text);
        Assert.Equal("0.50", m.transform.Find("EffectNode/PostNode/BloomInstensity/ShowText/InputField").GetComponent<InputField>().text);
        // The timeline dropdown holds exactly one option, the text given here.
        Assert.Equal(new[] { "无" }, m.transform.Find("Timeline/PathNode/Dropdown").GetComponent<Dropdown>().options.Select(o => o.text).ToArray());
        Assert.False(post.enabled);

        // With the lights switched off, the next InitColor turns post effects on again.
        wm.SwitchLightOff(true);
        m.InitColor();
        Assert.True(post.enabled);

        GameObject item = Resources.Load<GameObject>("UIPrefabs/CookieItem");
        Path(item.transform, "mask/SelectImage");
        Texture2D hearts = new Texture2D(4, 4) { name = "hearts" };
        Path(item.transform, "mask/Background", typeof(RawImage)).GetComponent<RawImage>().texture = hearts;
        GameObject cookies = UI("CookieShowPanle", null).gameObject;
        Path(cookies.transform, "BakcGround/ShowArea/TopTip/CloseButton", typeof(Button));
        Path(cookies.transform, "BakcGround/ShowArea/ShowCookie/Viewport/Content", typeof(GridLayoutGroup), typeof(ToggleGroup));
        CookieShowManage show = cookies.AddComponent<CookieShowManage>();
        // Picking the item applies its Background texture to the cookie light and updates the
        // panel's cookie button text and image.
        show.OnCookieToggleChange(item, true, TextureType.CookieTexture, null);
        Assert.Same(hearts, cookie.GetComponent<Light>().cookie);
        Assert.Equal("hearts", m.transform.Find("CookieLightNode/Cookie/Button/Text").GetComponent<Text>().text);
        Assert.Same(hearts, m.transform.Find("CookieLightNode/Cookie/Button/Mask/Image").GetComponent<RawImage>().texture);
    }

    /// <summary>
    /// An empty component that exists only to host StartCoroutine.
    /// </summary>
    public class Runner : MonoBehaviour
    {
    }

    /// <summary>
    /// Yielding the inner enumerator makes Unity run it as a nested coroutine to its end before
    /// end() is called.
    /// </summary>
    static System.Collections.IEnumerator Wrap(System.Collections.IEnumerator inner, Action end)
    {
        yield return inner;
        end();
    }
}
