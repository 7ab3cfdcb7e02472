using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class BootTests : IDisposable
{
    readonly StandInServer.Server server = new StandInServer.Server();
    readonly string root = Path.Combine(Path.GetTempPath(), "boot-" + Guid.NewGuid().ToString("N"));
    readonly List<string> texts = new List<string>();
    float lastTextTime;

    public BootTests()
    {
        Host.Reset();
        Host.SetDataPath(root);
        Host.UrlMap = "https://api.example=" + server.Start();
        // The program's caches live for the whole process; each boot starts from empty lists.
        foreach (ThingCategoryType type in new[] { ThingCategoryType.ThingRaw, ThingCategoryType.Thing, ThingCategoryType.Case })
        {
            ThingCategoryManager.GetCategoryList(type).Clear();
        }
        RequestData.GetCommonList().Clear();
        RequestData.GetHouseThingList().Clear();
    }

    public void Dispose()
    {
        server.Stop();
        Host.Reset();
    }

    // The launcher's part: sign in and hand the token over.
    void SignIn()
    {
        PlayerPrefs.SetString("token", (string)StandInSession.SignIn(server.BaseUrl)["token"]);
    }

    Startup Boot()
    {
        var go = new GameObject("Startup");
        var startup = go.AddComponent<Startup>();
        startup.updateText = new GameObject("Text").AddComponent<Text>();
        startup.updateProgress = new GameObject("Slider").AddComponent<Slider>();
        // Runs frames of 1/30 s, up to 20000 of them, until the boot ends.
        Host.RunUntil(() =>
        {
            // Guards against the Startup component being gone after the scene change.
            string text = startup == null ? null : startup.updateText.text;
            // Only a text that differs from the last one recorded is appended, so a text held over
            // many frames is counted once.
            if (!string.IsNullOrEmpty(text) && (texts.Count == 0 || texts[texts.Count - 1] != text))
            {
                texts.Add(text);
                lastTextTime = Time.time;
            }
            // Frames are paced a little so that real HTTP replies arrive within the boot's frames.
            System.Threading.Thread.Sleep(1);
            return SceneManager.GetActiveScene().name == "Management" || Host.QuitRequested;
        }, 1f / 30f, 20000);
        return startup;
    }

    [Fact]
    public void BootDownloadsCommonDataAndOpensManagement()
    {
        SignIn();
        Boot();

        Assert.True("Management" == SceneManager.GetActiveScene().name, string.Join("|", texts) + " quit=" + Host.QuitRequested + " t=" + Time.time);
        Assert.Equal(new[] { "正在检测更新...", "正在更新素材分类表...", "正在更新公共数据...", "正在更新户型素材...", "正在启动..." }, texts);
        // The boot writes version.ini with the main version the server reports.
        Assert.Contains("\"mainversion\":\"0.8.4\"", File.ReadAllText(Path.Combine(root, "version.ini")));
        Assert.NotEmpty(Directory.GetFiles(Utility.GetDLCPakPath() + "Common"));
        Assert.NotEmpty(Directory.GetFiles(Utility.GetDLCPakPath() + "HouseThing"));
        // The boot leaves the stored token empty.
        Assert.Equal(string.Empty, PlayerPrefs.GetString("token"));
    }

    [Fact]
    public void EmptyCaseCategoriesShowTheirErrorAndQuitAfterTwoSeconds()
    {
        // An empty case category list makes the boot's case category step fail.
        File.WriteAllText(server.WorkPath("lists/program_category.json"), "[]");
        SignIn();
        Boot();

        Assert.True(Host.QuitRequested);
        Assert.Equal("错误：更新方案分类表失败", texts[texts.Count - 1]);
        // The quit comes about 2 s after the error text appears; the range allows for the 1/30 s
        // frames.
        Assert.InRange(Time.time - lastTextTime, 1.95f, 2.1f);
        Assert.NotEqual("Management", SceneManager.GetActiveScene().name);
        // The failure comes before common data is fetched, so no Common folder is made.
        Assert.False(Directory.Exists(Utility.GetDLCPakPath() + "Common"));
    }

    [Fact]
    public void WithoutTokenBootQuitsAndSendsNothing()
    {
        // No SignIn here, and the token is emptied.
        MySettings.token = string.Empty;
        Boot();

        Assert.True(Host.QuitRequested);
        // Every request of the boot is made by the update coroutine, whose first step sets a text.
        Assert.Empty(texts);
        // No category list was requested, so the cache emptied in the constructor stays empty.
        Assert.Empty(ThingCategoryManager.GetCategoryList(ThingCategoryType.Thing));
    }

    [Fact]
    public void DownloadQueueCountsFailedFilesAndEndsAtFullProgress()
    {
        string dir = Path.Combine(root, "queue");
        var queue = new DownloadFileQueue("test");
        queue.AddFile(Path.Combine(dir, "a.zip"), server.BaseUrl + "/files/common/mat.zip");
        queue.AddFile(Path.Combine(dir, "b.zip"), server.BaseUrl + "/files/common/missing.zip");
        // Nothing is running yet, so the queue reports done; IsDone alone cannot show whether
        // downloads have finished until StartDownloadAsync has run.
        Assert.True(queue.IsDone);

        queue.StartDownloadAsync();
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // Update is polled on this thread, bounded by 20 s of wall time.
        while (!queue.IsDone && clock.Elapsed.TotalSeconds < 20)
        {
            queue.Update();
        }
        queue.Update();

        Assert.Equal(1, queue.GetDownloadedNum());
        Assert.Equal(1, queue.GetErrorNum());
        // Progress reaches 1 even though one of the two files failed.
        Assert.Equal(1f, queue.downloadProgresss);
        Assert.True(File.Exists(Path.Combine(dir, "a.zip")));
        // The failed download leaves no file under its final name.
        Assert.False(File.Exists(Path.Combine(dir, "b.zip")));
    }

    [Fact]
    public void PartialOfAFileGoneFromTheServerEndsFailed()
    {
        string dir = Path.Combine(root, "queue");
        Directory.CreateDirectory(dir);
        // A 10-byte partial with a .temp suffix is left beside the target name, for a file the
        // server does not have.
        File.WriteAllBytes(Path.Combine(dir, "b.zip.temp"), new byte[10]);
        var file = new DownFile(Path.Combine(dir, "b.zip"), server.BaseUrl + "/files/common/missing.zip");

        file.ToDownload();

        // The leftover partial does not make the file count as a success: it is done and failed.
        Assert.True(file.IsDone());
        Assert.True(file.IsFailed());
    }
}
