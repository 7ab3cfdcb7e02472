using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// What several test classes share: the launcher's sign-in at the server stand-in, and running one of
// the project's coroutines to its end on the stand-in's frames.
public static class StandInSession
{
    public class Runner : MonoBehaviour
    {
    }

    // Signs in as the designer and hands the tokens over as the launcher does; returns the reply's data.
    public static JsonNode SignIn(string baseUrl)
    {
        using (var http = new HttpClient())
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "username", "designer" }, { "password", "design-2018" } });
            JsonNode data = JsonNode.Parse(http.PostAsync(baseUrl + StandInServer.Server.ApiV1 + "/authorization", form).Result.Content.ReadAsStringAsync().Result)["data"];
            MySettings.token = (string)data["token"];
            MySettings.uptoken = (string)data["uptoken"];
            return data;
        }
    }

    // Frames are paced a little so that real HTTP replies arrive within them.
    public static void Run(IEnumerator routine)
    {
        bool done = false;
        new GameObject("runner").AddComponent<Runner>().StartCoroutine(Wrap(routine, () => done = true));
        Assert.True(Host.RunUntil(() => { System.Threading.Thread.Sleep(1); return done; }, 1f / 30f, 5000));
    }

    static IEnumerator Wrap(IEnumerator routine, Action done)
    {
        yield return routine;
        done();
    }
}
