// The start: the server stand-in, the launcher's sign-in, then the boot scene (Startup) stepped
// frame by frame until the program opens "Management" or quits.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

/// <summary>
/// Main returns 0 when the active scene reaches startup.mainSceneName, 1 when the loop stops for a
/// quit request or the 120 second limit, and 2 when sign-in fails.
/// </summary>
public static class Program
{
    // args[0], optional: the data root (Application.dataPath/persistentDataPath live under it).
    public static int Main(string[] args)
    {
        if (args.Length > 0) Host.SetDataPath(args[0]);
        var server = new StandInServer.Server();
        // Start returns the base URL that every host in UrlMap below is rewritten to.
        string baseUrl = server.Start();
        Console.WriteLine("server stand-in: " + baseUrl);
        // The finally block stops the server on every exit path, including the early return of 2
        // and any exception thrown by sign-in or by the frame loop.
        try
        {
            // 1. Every host the program names reaches the server stand-in.
            Host.UrlMap = string.Join(";",
                "https://api.example=" + baseUrl,
                "http://api.example=" + baseUrl,
                "https://review.example=" + baseUrl,
                "http://upload.qiniup.com=" + baseUrl + "/upload",
                "https://upload.qiniup.com=" + baseUrl + "/upload",
                "http://cdn.example=" + baseUrl + "/files",
                "https://cdn.example=" + baseUrl + "/files");

            // 2. The launcher's part: sign in and hand the session over in PlayerPrefs.
            if (!SignIn(server, baseUrl)) return 2;

            // 3. Unity's part for the boot scene.
            var root = new GameObject("Startup");
            var text = new GameObject("updateText").AddComponent<Text>();
            text.transform.SetParent(root.transform);
            var slider = new GameObject("updateProgress").AddComponent<Slider>();
            slider.transform.SetParent(root.transform);
            var startup = root.AddComponent<Startup>();
            startup.updateText = text;
            startup.updateProgress = slider;

            // shown holds the last status text printed, so a line is written only when the text
            // changes, not on every frame.
            string shown = text.text;
            var clock = Stopwatch.StartNew();
            // Any one of three conditions ends the loop. The 120 second test uses real elapsed
            // time from the Stopwatch, not the stepped 1/30 second frame time.
            Host.RunUntil(() =>
            {
                if (text.text != shown)
                {
                    shown = text.text;
                    Console.WriteLine("status: " + shown);
                }
                return SceneManager.GetActiveScene().name == startup.mainSceneName || Host.QuitRequested
                    || clock.Elapsed.TotalSeconds > 120;
            }, 1f / 30f, int.MaxValue);

            // The scene is read again after the loop because the condition that ended it decides
            // both the printed suffixes and the exit code. Both suffixes can appear together.
            string scene = SceneManager.GetActiveScene().name;
            Console.WriteLine("scene: " + scene + (Host.QuitRequested ? " (Application.Quit called)" : "")
                + (clock.Elapsed.TotalSeconds > 120 ? " (timed out after 120 s)" : ""));
            // A quit or a timeout still gives 1, even though the scene name is printed.
            return scene == startup.mainSceneName ? 0 : 1;
        }
        finally
        {
            server.Stop();
        }
    }

    /// <summary>
    /// SignIn takes the first user in the server's users.json and posts its name and password as a
    /// form to the authorization endpoint. On success it stores the returned session fields in
    /// PlayerPrefs.
    /// </summary>
    static bool SignIn(StandInServer.Server server, string baseUrl)
    {
        // This throws if the file is missing or if its top level is not a non-empty array.
        var user = (JsonObject)((JsonArray)JsonNode.Parse(File.ReadAllText(Path.Combine(server.DataDir, "users.json"))))[0];
        using var http = new HttpClient();
        var form = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["username"] = (string)user["username"],
            ["password"] = (string)user["password"],
        });
        // .Result blocks until the reply arrives. The HTTP status code is not checked, only the
        // iRet field in the body.
        var reply = http.PostAsync(baseUrl + StandInServer.Server.ApiV1 + "/authorization", form).Result;
        var json = JsonNode.Parse(reply.Content.ReadAsStringAsync().Result);
        // Any iRet other than 1 counts as failure, and Main then returns 2.
        if ((int)json["iRet"] != 1)
        {
            Console.WriteLine("sign-in failed: " + (string)json["info"]);
            return false;
        }
        var data = json["data"];
        PlayerPrefs.SetString("token", (string)data["token"]);
        PlayerPrefs.SetString("uptoken", (string)data["uptoken"]);
        PlayerPrefs.SetString("usernick", (string)data["usernick"]);
        PlayerPrefs.SetInt("userpublic", (int)data["userpublic"]);
        // Save writes the four keys before the boot scene is built.
        PlayerPrefs.Save();
        Console.WriteLine("signed in as " + (string)data["usernick"]);
        return true;
    }
}
