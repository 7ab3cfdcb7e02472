/*
 * Drives the online catalogue end to end against a local server that is started fresh for each
 * test. Tests build lists with RequestData, download items through ThingDownload, load them with
 * ThingManager or TextureManager, then check the parsed fields and the built objects. Downloads
 * are driven by polling, as a frame loop would do. The constructor isolates each test: it resets
 * Host, gives it a fresh data directory, routes the API host to the local server, drops loaded
 * bundles and textures, signs in and fetches both category trees. Offline and cache flags, the
 * token and the loaders are static, so the class sits in the "engine" collection, which keeps
 * xUnit from running these tests in parallel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static StandInSession;

// The online catalogue: list requests (RequestData), downloads (ThingDownload) and loading the
// downloaded bundles (ThingManager, TextureManager), against the server stand-in's sample data.
[Collection("engine")]
public class CatalogueTests : IDisposable
{

    /// <summary>
    /// xUnit builds a new instance per test, so each test gets its own server, and its WorkPath
    /// folder holds the list and file fixtures that tests overwrite.
    /// </summary>
    readonly StandInServer.Server server = new StandInServer.Server();
    /// <summary>
    /// A unique temp folder per test keeps files downloaded by one test from counting as already
    /// downloaded in another.
    /// </summary>
    readonly string root = Path.Combine(Path.GetTempPath(), "catalogue-" + Guid.NewGuid().ToString("N"));

    public CatalogueTests()
    {
        Host.Reset();
        Host.SetDataPath(root);
        // The map entry has the form "host=url": requests to the API host go to the address that
        // Start returns.
        Host.UrlMap = "https://api.example=" + server.Start();
        // Bundles and textures still loaded by an earlier test are released before any loading is
        // checked.
        ThingManager.UnloadAssetBundles();
        TextureManager.UnloadTextures();
        SignIn(server.BaseUrl);
        // The category trees are fetched only after SignIn, so these requests carry the session
        // token.
        Run(ThingCategoryManager.RequestCategory(ThingCategoryType.ThingRaw, true));
        Run(ThingCategoryManager.RequestCategory(ThingCategoryType.Thing, true));
    }

    public void Dispose()
    {
        // These flags are static, and one test sets them, so they are cleared here to keep that
        // state out of the next test.
        RequestData.isCacheToLocal = false;
        RequestData.isOfflineMode = false;
        server.Stop();
        Host.Reset();
    }

    // As the catalogue item does each frame: poll until the download is over.
    internal static void Wait(RequestDataItem item)
    {
        // UpdateThing returns true while the download is still running. The loop ends when it
        // reports done or after 20 seconds, and the assertion then separates success from a
        // timeout or a failed download.
        var clock = Stopwatch.StartNew();
        while (ThingDownload.UpdateThing(item) && clock.Elapsed.TotalSeconds < 20)
        {
            System.Threading.Thread.Sleep(5);
        }
        Assert.Equal(RDThingState.HasDown, item.downstate);
    }

    /// <summary>
    /// A new RequestData parses a fresh listing each time, so state such as downstate is computed
    /// again from disk. Single throws if the id is missing or appears twice.
    /// </summary>
    RDThingItem ListedThing(int cateId, string id)
    {
        var rd = new RequestData();
        Run(rd.RequestThing(cateId));
        Assert.True(rd.isSuccess);
        return rd.GetThingList().Single(t => t.id == id);
    }

    // A case of the sample hall using the stage group; the server keeps no cases of its own.
    RDCaseItem ListedCase()
    {
        // Replaces program.json so that RequestCase(3) lists exactly one case: id 5, hall 1,
        // material 102, with a minimal case xml at version 143.
        Directory.CreateDirectory(server.WorkPath("files/case"));
        File.WriteAllText(server.WorkPath("files/case/forest.xml"), "<WeddingCase><Version>143</Version></WeddingCase>");
        File.WriteAllText(server.WorkPath("lists/program.json"), "[{\"id\": 5, \"name\": \"森系方案\", \"description\": \"\", \"cover\": \"\", " +
            "\"asset_file\": \"{base}/files/case/forest.xml\", \"category_id\": 3, \"hall_id\": \"1\", \"hall_type\": \"0\", \"house_id\": \"0\", \"material_id\": \"102\"}]");
        var rd = new RequestData();
        Run(rd.RequestCase(3));
        Assert.True(rd.isSuccess);
        return rd.GetCaseList().Single();
    }

    [Fact]
    public void RawListTakesIntAndStringIdsAndFallsBackToTheParentCategory()
    {
        var rd = new RequestData();
        Run(rd.RequestRawThing(1));
        // Asking for category 1 returns items listed under child category 11. Ids sent as ints and
        // as strings come back as the same string form.
        Assert.Equal(new[] { "1", "3" }, rd.GetThingList().Select(t => t.id));
        RDThingItem chair = rd.GetThingList()[0];
        Assert.Equal(RDThingType.ThingRaw, chair.type);
        Assert.Equal("1", chair.raw_id);
        Assert.Equal("餐椅", chair.raw_name);
        Assert.Equal(11, chair.category_id);
        Assert.Equal(RDThingState.NotDown, chair.downstate);

        // Category 21 lists nothing. Lamp 2 has no child category and reports category 2 itself.
        Run(rd.RequestRawThing(21));
        Assert.Empty(rd.GetThingList());
        Run(rd.RequestRawThing(2));
        RDThingItem lamp = rd.GetThingList().Single();
        Assert.Equal("2", lamp.id);
        Assert.Equal(2, lamp.category_id);
    }

    [Fact]
    public void ThingListReadsSimpleRawIdsGroupChildrenAndPageTotals()
    {
        var rd = new RequestData();
        Run(rd.RequestThing(15));
        // Simple things carry a raw_id that points to the shared raw model zip, plus their own xml
        // for placement. Item 103 has no raw_name.
        Assert.Equal(new[] { "101", "103" }, rd.GetThingList().Select(t => t.id));
        RDThingItem chair = rd.GetThingList()[0];
        Assert.Equal(RDThingType.ThingSimple, chair.type);
        Assert.Equal("1", chair.raw_id);
        Assert.EndsWith("/files/thing_raw/chair.zip", chair.asset_file);
        Assert.EndsWith("/files/thing/chair_gold.xml", chair.xml_file);
        Assert.Null(rd.GetThingList()[1].raw_name);
        Assert.Equal(1, rd.GetThingPages());

        Run(rd.RequestThing(82));
        // A group item keys its children by thing id in listed order, and each child is a simple
        // thing with its own raw_id.
        RDThingItem group = rd.GetThingList().Single();
        Assert.Equal(RDThingType.ThingGroup, group.type);
        Assert.True(group.is_favorite);
        Assert.Equal(new[] { "101", "103" }, group.assetList.Keys);
        Assert.Equal("3", group.assetList["103"].raw_id);
        Assert.Equal(RDThingType.ThingSimple, group.assetList["103"].type);

        Run(rd.RequestFavoriteThing());
        Assert.Equal(new[] { "101", "103" }, rd.GetThingList().Single(t => t.id == "102").assetList.Keys);

        // Page 2 of a one-page list is empty; the total still counts the whole list.
        Run(rd.RequestThing(15, 2));
        Assert.True(rd.isSuccess);
        Assert.Empty(rd.GetThingList());
        Assert.Equal(1, rd.GetThingPages());
    }

    [Fact]
    public void ListedThingIsDownloadedAndLoadedWithItsXmlPlacement()
    {
        RDThingItem item = ListedThing(34, "101");

        // The first DownloadThing call starts the download and moves downstate to Downloading.
        // Once the files exist, a second call returns false.
        Assert.True(ThingDownload.DownloadThing(item));
        Assert.Equal(RDThingState.Downloading, item.downstate);
        Wait(item);
        Assert.True(ThingDownload.HasDownload(item));
        Assert.False(ThingDownload.DownloadThing(item));

        ThingObject thing = ThingManager.LoadThing(item, null);
        // The name, version 143, layer 16, yaw of 90 degrees and scale of 1.2 come from the
        // thing's xml, applied on top of the raw chair model.
        Assert.Equal("餐椅 金色", thing.gameObject.name);
        Assert.Equal(ThingObjectType.Thing, thing.ObjectType);
        Assert.Equal("101", thing.ThingId);
        Assert.Equal("1", thing.ThingRawId);
        Assert.Equal(143, thing.DataVersion);
        Assert.Equal(16, thing.gameObject.layer);
        Assert.Equal(90f, thing.transform.localEulerAngles.y, 3);
        Assert.Equal(1.2f, thing.transform.localScale.x, 3);
        // A later listing shows it as downloaded.
        Assert.Equal(RDThingState.HasDown, ListedThing(34, "101").downstate);
    }

    [Fact]
    public void RawThingLoadsTheFirstAssetOfItsBundleAsTheOrigin()
    {
        var rd = new RequestData();
        Run(rd.RequestRawThing(11));
        // A raw item has no xml of its own, so it loads as an Origin object with unit scale.
        RDThingItem item = rd.GetThingList().First(t => t.id == "3");
        Assert.True(ThingDownload.DownloadThing(item));
        Wait(item);

        ThingObject thing = ThingManager.LoadThing(item, null);
        Assert.Equal("桌花", thing.gameObject.name);
        Assert.Equal(ThingObjectType.Origin, thing.ObjectType);
        Assert.Equal("3", thing.ThingRawId);
        Assert.Equal(Vector3.one, thing.transform.localScale);
    }

    [Fact]
    public void GroupDownloadsItsChildrenAndLoadsThemUnderOneGroup()
    {
        RDThingItem item = ListedThing(82, "102");
        // With the second argument true, the check reports false before the download and true
        // after Wait returns.
        Assert.False(ThingDownload.HasDownload(item, true));
        Assert.True(ThingDownload.DownloadThing(item));
        Wait(item);
        Assert.True(ThingDownload.HasDownload(item, true));

        ThingObject group = ThingManager.LoadThing(item, null);
        Assert.Equal("102", group.ThingId);
        Assert.Equal(ThingObjectType.Group, group.ObjectType);
        Assert.Equal(new[] { "101", "103" }, group.ChildThings.Select(c => c.ThingId));
        ThingObject flower = group.ChildThings[1];
        Assert.Same(group.transform, flower.transform.parent);
        // The flower's position is local to the group transform, which is its parent.
        Assert.Equal(new Vector3(1f, 0.75f, 0f), flower.transform.localPosition);
        Assert.Equal("3", flower.ThingRawId);
    }

    [Fact]
    public void TextureAndMaterialAreDownloadedAndLoaded()
    {
        var rd = new RequestData();
        Run(rd.RequestTexture(11));
        RDTextureItem tex = rd.GetTextureList().Single();
        Assert.True(tex.is_tiling);
        Assert.Equal(2f, tex.width);
        Assert.Equal(1.5f, tex.height);
        Assert.Equal(1, rd.GetTexturePages());
        Assert.True(ThingDownload.DownloadTexture(tex));
        Wait(tex);
        Assert.True(ThingDownload.TextureHasDownload(tex));
        var texture = (Texture2D)TextureManager.LoadTexture(tex.id, tex.asset_file);
        // The 4-pixel-wide texture has a red channel of 170/255 at pixel (1,1), checked to 3
        // decimal places.
        Assert.Equal(4, texture.width);
        Assert.Equal(170f / 255f, texture.GetPixel(1, 1).r, 3);

        Run(rd.RequestMaterial(11));
        RDMaterialItem mat = rd.GetMaterialList().Single();
        Assert.True(ThingDownload.DownloadTexture(mat));
        Wait(mat);
        Material material = TextureManager.LoadMaterial(mat.id, mat.asset_file);
        Assert.Equal("velvet", material.name);
        // A second LoadMaterial for the same id returns the same Material instance, not a new one.
        Assert.Same(material, TextureManager.LoadMaterial(mat.id, mat.asset_file));
    }

    [Fact]
    public void CaseInfoThenGameDownloadFetchesHallAndThingsToHasDown()
    {
        RDCaseItem item = ListedCase();
        // A freshly listed case has no things until CaseCheckForUpdate reads its hall and its
        // contents.
        Assert.Empty(item.thingList);

        Run(ThingDownload.CaseCheckForUpdate(item));
        Assert.True(ThingDownload.isSuccess);
        Assert.False(item.hallItem.is_layout);
        Assert.Equal("一号厅", item.hallItem.name);
        Assert.EndsWith("/files/hall/hall1_lmd.zip", item.hallItem.asset_file_lm);
        Assert.Equal(RDThingType.ThingGroup, item.thingList["102"].type);
        Assert.Equal("1", item.thingList["101"].raw_id);
        // Three entries: group 102 and its two children 101 and 103, each listed in its own right.
        Assert.Equal(3, item.thingList.Count);
        Assert.False(ThingDownload.CaseHasDownload(item, true));

        Assert.True(ThingDownload.GameDownloadCase(item));
        var clock = Stopwatch.StartNew();
        // GameUpdateCase moves the case forward one step per call. The loop polls while the case
        // is Downloading and gives up after 20 seconds.
        while (item.downstate == RDThingState.Downloading && clock.Elapsed.TotalSeconds < 20)
        {
            ThingDownload.GameUpdateCase(item);
            System.Threading.Thread.Sleep(5);
        }
        Assert.Equal(RDThingState.HasDown, item.downstate);
        Assert.Equal(1f, item.downprogress);
        Assert.Equal(0, ThingDownload.GameErrorNum());
        // case xml, 3 thing xmls, 2 raw models, hall and its lightmap bundle
        Assert.Equal(8, ThingDownload.GameDownloadedNum());
        Assert.True(ThingDownload.CaseHasDownload(item, true));
    }

    [Fact]
    public void CaseOpenedFromAnAppHouseGetsTheLayoutWithItsMaterialsAndTextures()
    {
        // House 7 points at hall 1 with material 101 and texture 1, which is what the layout
        // checks below expect.
        File.WriteAllText(server.WorkPath("lists/house_type.json"), "[{\"id\": 7, \"hall\": \"一号厅 户型\", \"hotel\": \"花园酒店\", \"description\": \"20桌\", " +
            "\"cover\": \"\", \"asset_file\": \"{base}/files/case/layout.xml\", \"hall_id\": \"1\", \"material_id\": \"101\", \"ball_id\": \"1\", \"texture_id\": \"1\", \"styles\": \"\"}]");
        RDCaseItem item = ListedCase();

        // Passing house 7 with true makes the hall a layout: it keeps id 7 and remembers hall 1 as
        // layout_hall_id.
        Run(ThingDownload.CaseCheckForUpdate(item, 7, true));
        Assert.True(ThingDownload.isSuccess);
        RDHallItem hall = item.hallItem;
        Assert.True(hall.is_layout);
        Assert.Equal("7", hall.id);
        Assert.True(hall.is_layout_hall);
        Assert.Equal("1", hall.layout_hall_id);
        Assert.EndsWith("/files/hall/hall1.zip", hall.asset_file);
        Assert.EndsWith("/files/case/layout.xml", hall.xml_file);
        Assert.Equal("1", hall.thingList["101"].raw_id);
        Assert.EndsWith("/files/material/velvet.zip", hall.GetMaterialItem("1").asset_file);
        Assert.Equal(1.5f, hall.GetTextureItem("1").tex_height);
        Assert.True(hall.GetTextureItem("1").tex_tiling);
    }

    [Fact]
    public void CaseWhoseHouseIsGoneFailsTheCheck()
    {
        RDCaseItem item = ListedCase();

        // House 99 is not in the house list, so the hall stays a layout with a null id and the
        // check reports failure.
        Run(ThingDownload.CaseCheckForUpdate(item, 99, true));
        Assert.True(item.hallItem.is_layout);
        Assert.Null(item.hallItem.id);
        Assert.False(ThingDownload.isSuccess);
    }

    [Fact]
    public void CachedReplyIsReadBackOfflineAndAnUncachedOneFails()
    {
        // With caching on, the hall reply is written locally, and the server is then stopped so
        // that nothing after this point can reach it.
        RequestData.isCacheToLocal = true;
        var rd = new RequestData();
        Run(rd.RequestHall());
        Assert.Equal("一号厅", rd.GetHallList().Single().name);
        server.Stop();

        RequestData.isCacheToLocal = false;
        RequestData.isOfflineMode = true;
        var offline = new RequestData();
        Run(offline.RequestHall());
        Assert.True(offline.isSuccess);
        RDHallItem hall = offline.GetHallList().Single();
        Assert.Equal("一号厅", hall.name);
        Assert.EndsWith("/files/hall/hall1.zip", hall.asset_file);

        var uncached = new RequestData();
        // A request with different arguments has no cached reply, so offline mode fails it and
        // leaves the list empty.
        Run(uncached.RequestHall(0, "二号厅"));
        Assert.False(uncached.isSuccess);
        Assert.Empty(uncached.GetHallList());
    }

    [Fact]
    public void UnknownTokenGetsUnauthorizedAndLeavesTheListEmpty()
    {
        // The server does not know this token, so the thing list request fails and its list stays
        // empty.
        MySettings.token = "unknown";
        var rd = new RequestData();
        Run(rd.RequestThing(34));
        Assert.False(rd.isSuccess);
        Assert.Empty(rd.GetThingList());

        var www = new MyWebRequest(MyGlobal.API_ThingListUrl + "15" + Utility.GetHttpExtraInfo(false));
        // A raw MyWebRequest with the same bad token is polled through Host at 1/30 steps for up
        // to 5000, and it also reports failure.
        Assert.True(Host.RunUntil(() => { System.Threading.Thread.Sleep(1); return !www.keepWaiting; }, 1f / 30f, 5000));
        Assert.False(www.isSuccess);
    }
}
