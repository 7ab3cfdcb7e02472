/*
 * Runs the upload, picture database, password reset, debug report and image download code against
 * a local HTTP server started for each test, with the data path moved to a fresh temp folder. The
 * constructor resets the host and maps external URLs onto the server, so requests stay local. It
 * also resets the shared upload and image singletons. Each test writes its input files, drives a
 * coroutine with Run or Host.RunUntil, then reads back the JSON the server saved. The xUnit
 * collection keeps these tests from running in parallel, since they share static host state and
 * singletons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static StandInSession;

[Collection("engine")]
public class UploadTests : IDisposable
{

    readonly StandInServer.Server server = new StandInServer.Server();
    /// <summary>
    /// A GUID in the folder name gives each test instance its own data path, so files from one test
    /// never satisfy another.
    /// </summary>
    readonly string root = Path.Combine(Path.GetTempPath(), "upload-" + Guid.NewGuid().ToString("N"));
    readonly string baseUrl;

    public UploadTests()
    {
        Host.Reset();
        Host.SetDataPath(root);
        baseUrl = server.Start();
        // Semicolons separate the entries, and each maps an outside host onto the local server.
        // The upload host lands on /upload and the CDN host on /files, which is why the tests
        // expect uploaded URLs to start with baseUrl + "/files/upload/".
        Host.UrlMap = "https://api.example=" + baseUrl + ";http://upload.qiniup.com=" + baseUrl + "/upload;http://cdn.example=" + baseUrl + "/files";
        AsyncThingUpload.Instance.ForceReset();
        // Clears the downloader's stored instance so a download or cache state from an earlier
        // test is not carried over.
        AsyncImageDownload._instance = null;
    }

    public void Dispose()
    {
        server.Stop();
        Host.Reset();
    }

    /// <summary>
    /// The extension picks the content: names ending in .png get a generated 32×24 PNG and any
    /// other name gets a minimal ThingSimple XML. For example, "testuploadxml.xml" becomes
    /// Temp/testuploadxml.xml holding that XML.
    /// </summary>
    internal static void WriteTempFiles(params string[] names)
    {
        foreach (string name in names)
        {
            string path = Application.persistentDataPath + "/Temp/" + name;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (name.EndsWith(".png")) File.WriteAllBytes(path, Png(32, 24));
            else File.WriteAllText(path, "<ThingSimple><Version>1</Version></ThingSimple>");
        }
    }

    /// <summary>
    /// Red rises with x and green with y, so the image is not a single colour and its width and
    /// height can be checked after decoding.
    /// </summary>
    static byte[] Png(int w, int h)
    {
        var tex = new Texture2D(w, h);
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
                tex.SetPixel(x, y, new Color(x / (float)w, y / (float)h, 0.5f, 1f));
        tex.Apply();
        return tex.EncodeToPNG();
    }

    JsonObject Saved(string list, string id)
    {
        // Single throws on zero or several matches, so this also asserts the id occurs once.
        // Comparing ToString values matches an id whether the JSON stores it as a number or a
        // string.
        return ((JsonArray)server.ReadJson("lists/" + list + ".json")).OfType<JsonObject>().Single(i => i["id"].ToString() == id);
    }

    [Fact]
    public void PictureRecordsInsertListAndDelete()
    {
        var tool = new DbModelTool();
        tool.OpenDB();
        var view = new DbModelTool.PictureModel { sn = "12", title = "主桌", cover = "cam1.png", time = "2018-05-01", picWidth = 320, picHeight = 180, camPos = new Vector3(1, 2, 3), camRot = new Vector3(0, 90, 0), camFov = 60 };
        int first = tool.InsertPicture(view, false);
        int second = tool.InsertPicture(new DbModelTool.PictureModel { sn = "12", cover = "cam2.png" }, false);
        tool.InsertPicture(new DbModelTool.PictureModel { sn = "13", cover = "cam3.png" }, false);
        // The true flag files this record apart from the other three. It is the only one returned
        // by GetPictureList("12", true), and it is left out of the false listing.
        tool.InsertPicture(new DbModelTool.PictureModel { sn = "12", cover = "photo.png" }, true);
        tool.CloseDB();

        Assert.True(File.Exists(Application.persistentDataPath + "/diytool.db"));
        tool.OpenDB();
        var views = tool.GetPictureList("12", false);
        // Only the two sn "12" views come back, in insert order. The sn "13" view and the photo
        // record are both excluded.
        Assert.Equal(new[] { first, second }, views.Select(v => v.rowid));
        Assert.Equal("主桌", views[0].title);
        Assert.Equal(new Vector3(1, 2, 3), views[0].camPos);
        Assert.Equal(90f, views[0].camRot.y);
        Assert.Equal(60f, views[0].camFov);
        Assert.Equal(320, views[0].picWidth);
        Assert.Equal(new[] { "photo.png" }, tool.GetPictureList("12", true).Select(p => p.cover));

        tool.DeletePicture(first, false);
        Assert.Equal(new[] { "cam2.png" }, tool.GetPictureList("12", false).Select(v => v.cover));
        Assert.Empty(tool.GetPictureList("", false));
        tool.CloseDB();
        // Once the database is closed, listing gives an empty result instead of throwing.
        Assert.Empty(tool.GetPictureList("12", false));
    }

    [Fact]
    public void SimpleThingUploadsCoverAndXmlThenRegistersAndReturnsNewId()
    {
        SignIn(baseUrl);
        WriteTempFiles("testupload.png", "testuploadxml.xml");
        var data = new PostDataItem(PDThingType.ThingSimple) { name = "桌花 A", category_id = 34, raw_id = "5" };

        Run(AsyncThingUpload.Instance.PostData(data));

        Assert.True(AsyncThingUpload.Instance.IsDone());
        Assert.False(AsyncThingUpload.Instance.IsFailed(), AsyncThingUpload.Instance.GetErrorInfo());
        string id = AsyncThingUpload.Instance.GetReturnId();
        Assert.False(string.IsNullOrEmpty(id));
        JsonObject thing = Saved("material", id);
        Assert.Equal("桌花 A", (string)thing["name"]);
        Assert.Equal(1, (int)thing["type"]);
        // The record is expected to carry parent category 15 for category 34, and raw_id is saved
        // as record_id.
        Assert.Equal(15, (int)thing["parent_category_id"]);
        Assert.Equal("5", (string)thing["record_id"]);
        Assert.Equal("uploadsimple.xml", (string)thing["asset_name"]);
        // The uploaded files are what the registered record points at.
        string xmlUrl = (string)thing["asset_file"];
        Assert.StartsWith(baseUrl + "/files/upload/", xmlUrl);
        // Strips baseUrl + "/files/" from the URL to get the path under the server's files folder,
        // e.g. baseUrl/files/upload/a.xml becomes files/upload/a.xml. The bytes there must match
        // the local temp XML.
        Assert.Equal(File.ReadAllBytes(AsyncThingUpload.Instance.TempXmlFilePath()), File.ReadAllBytes(server.WorkPath("files/" + xmlUrl.Substring((baseUrl + "/files/").Length))));
        Assert.EndsWith(".png", (string)thing["cover"]);
    }

    [Fact]
    public void HallLayoutSendsChildIdsAndPutKeepsItsId()
    {
        SignIn(baseUrl);
        WriteTempFiles("testhall2d.png", "testuploadxml.xml", "paintinghall2d.png");
        var data = new PostDataItem(PDThingType.HallLayout) { name = "一号厅", hotel_name = "花园酒店", description = "20桌", styles = "1,2", app_hall_table_num = 20 };
        data.childs.AddRange(new[] { "7", "8" });
        data.mat_childs.Add("21");
        data.tex_childs.AddRange(new[] { "31", "32" });
        // The try/finally puts the flag back even if the upload throws, so later tests don't also
        // upload a painting file.
        AsyncThingUpload.Instance.importPaintingFile = true;
        try
        {
            Run(AsyncThingUpload.Instance.PostData(data));
        }
        finally
        {
            AsyncThingUpload.Instance.importPaintingFile = false;
        }
        Assert.True(AsyncThingUpload.Instance.IsDone());
        Assert.False(AsyncThingUpload.Instance.IsFailed(), AsyncThingUpload.Instance.GetErrorInfo());
        string id = AsyncThingUpload.Instance.GetReturnId();
        JsonObject layout = Saved("house_type", id);
        // Each child list is sent joined with commas: "7","8" becomes "7,8".
        Assert.Equal("7,8", (string)layout["material_id"]);
        Assert.Equal("21", (string)layout["ball_id"]);
        Assert.Equal("31,32", (string)layout["texture_id"]);
        Assert.Equal("花园酒店", (string)layout["hotel"]);
        Assert.StartsWith(baseUrl + "/files/upload/", (string)layout["painting_file"]);

        // With an id set, the second post updates the existing record. The returned id stays the
        // same and the list still holds one entry.
        data.id = id;
        data.name = "一号厅 改";
        Run(AsyncThingUpload.Instance.PostData(data));
        Assert.True(AsyncThingUpload.Instance.IsDone());
        Assert.Equal(id, AsyncThingUpload.Instance.GetReturnId());
        Assert.Equal("一号厅 改", (string)Saved("house_type", id)["hall"]);
        Assert.Single((JsonArray)server.ReadJson("lists/house_type.json"));
    }

    [Fact]
    public void MissingAssetFileFailsBeforeRegistering()
    {
        SignIn(baseUrl);
        // Only the cover is written and the XML asset is not, so the upload has to stop with an
        // error before any record is saved.
        WriteTempFiles("testupload.png");
        var data = new PostDataItem(PDThingType.WeddingCase) { name = "森系方案", category_id = 3, hall_id = "4" };
        data.childs.Add("7");

        Run(AsyncThingUpload.Instance.PostData(data));

        // IsDone is true after a failure as well; it marks that the coroutine finished, not that
        // it succeeded.
        Assert.True(AsyncThingUpload.Instance.IsDone());
        Assert.True(AsyncThingUpload.Instance.IsFailed());
        Assert.Equal("资源不存在", AsyncThingUpload.Instance.GetErrorInfo());
        Assert.Null(server.ReadJson("lists/program.json"));
    }

    [Fact]
    public void FavoriteMarksAKnownThingAndRefusesAnUnknownOne()
    {
        SignIn(baseUrl);
        WriteTempFiles("testupload.png", "testuploadxml.xml");
        Run(AsyncThingUpload.Instance.PostData(new PostDataItem(PDThingType.Material) { name = "椅子", category_id = 34, raw_id = "2" }));
        Assert.True(AsyncThingUpload.Instance.IsDone());
        string id = AsyncThingUpload.Instance.GetReturnId();

        Run(AsyncThingUpload.Instance.FavoriteThing(id));
        Assert.True(AsyncThingUpload.Instance.IsDone());
        Assert.False(AsyncThingUpload.Instance.IsFailed());
        // Marking a favorite sets the flag on the material record and also copies the record into
        // the favorite list.
        Assert.Equal(1, (int)Saved("material", id)["is_favorite"]);
        Assert.Equal("椅子", (string)Saved("material_favorite", id)["name"]);

        Run(AsyncThingUpload.Instance.FavoriteThing("999"));
        Assert.True(AsyncThingUpload.Instance.IsDone());
        Assert.True(AsyncThingUpload.Instance.IsFailed());
    }

    // The last step of a forgotten password sends the new password in the body, not in the URL.
    [Fact]
    public void ForgottenPasswordStepSendsThePasswordInTheBody()
    {
        StandInServer.Request sent = null;
        // Captures the request so the test can check where each field was sent.
        server.Route("PUT", ".*/password/forget", false, req => { sent = req; return StandInServer.Server.Json(1, "ok"); });

        Run(AsyncThingUpload.Instance.FogetPsw(3, "13800000000", "1234", "new pass&1", "new pass&1"));

        Assert.True(AsyncThingUpload.Instance.IsDone());
        Assert.False(AsyncThingUpload.Instance.IsFailed(), AsyncThingUpload.Instance.GetErrorInfo());
        Assert.Null(sent.Query["password"]);
        // The space and & in the password would have to be escaped in a query string. This check
        // shows all four values arrive intact as form fields.
        Assert.Equal(new[] { "13800000000", "1234", "new pass&1", "new pass&1" }, new[] { "phone", "code", "password", "password_confirmation" }.Select(k => sent.Form[k]));
    }

    [Fact]
    public void SubmitDebugUploadsTheLogAndReportsItsPath()
    {
        SignIn(baseUrl);
        File.WriteAllText(Application.persistentDataPath + "/output_log.txt", "NullReferenceException at Hall3D");

        Run(AsyncThingUpload.Instance.SubmitDebug());

        // Exactly one notice is expected. Its log field is a path relative to the server's files
        // folder, holding the uploaded log text.
        JsonObject notice = (JsonObject)((JsonArray)server.ReadJson("exceptions.json")).Single();
        Assert.Equal(MyGlobal.APP_Version, (string)notice["version"]);
        Assert.Equal("", (string)notice["resource"]);
        Assert.Equal("NullReferenceException at Hall3D", File.ReadAllText(server.WorkPath("files/" + (string)notice["log"])));
    }

    [Fact]
    public void ImageIsDownloadedCachedAndReusedFromDisk()
    {
        Directory.CreateDirectory(server.WorkPath("files/covers"));
        File.WriteAllBytes(server.WorkPath("files/covers/c1.png"), Png(40, 30));
        string url = "http://cdn.example/covers/c1.png";
        var first = new GameObject("cover1").AddComponent<Image>();

        AsyncImageDownload.Instance.SetAsyncImage(url, first);
        // The element stays disabled until an image has been applied to it.
        Assert.False(first.enabled);
        // Steps frames at 1/30 s until the image is enabled. The one-millisecond sleep gives
        // background download work time to progress between steps.
        Assert.True(Host.RunUntil(() => { System.Threading.Thread.Sleep(1); return first.enabled; }, 1f / 30f, 3000));
        Assert.Equal(40, first.sprite.texture.width);
        string cached = AsyncImageDownload.Instance.GetImageLocalFile(url);
        // The cache file name is "img" followed by the URL's hash code, under ImageCache in the
        // data path.
        Assert.Equal(Application.persistentDataPath + "/ImageCache/img" + url.GetHashCode(), cached);
        Assert.True(File.Exists(cached));

        // The server copy is gone: the second image comes from the cache.
        File.Delete(server.WorkPath("files/covers/c1.png"));
        var second = new GameObject("cover2").AddComponent<RawImage>();
        AsyncImageDownload.Instance.SetAsyncImage(url, second);
        Assert.True(Host.RunUntil(() => { System.Threading.Thread.Sleep(1); return second.enabled; }, 1f / 30f, 3000));
        // A height of 30 matches the 40×30 source, showing the cached copy was used as a RawImage
        // texture.
        Assert.Equal(30, second.texture.height);
    }

    [Fact]
    public void TinyCachedImageIsDroppedAndTheElementStaysHidden()
    {
        string url = "http://cdn.example/covers/tiny.png";
        string cached = AsyncImageDownload.Instance.GetImageLocalFile(url);
        // Places a 4×4 image where the cache for this URL would be, and the server has no file at
        // that path.
        File.WriteAllBytes(cached, Png(4, 4));
        var image = new GameObject("cover").AddComponent<Image>();

        AsyncImageDownload.Instance.SetAsyncImage(url, image);
        Assert.True(Host.RunUntil(() => { System.Threading.Thread.Sleep(1); return !File.Exists(cached); }, 1f / 30f, 3000));
        // One more frame runs after the file is deleted so any pending update reaches the element
        // before it is checked.
        Host.Step();
        Assert.False(image.enabled);
        Assert.Null(image.sprite);
    }
}
