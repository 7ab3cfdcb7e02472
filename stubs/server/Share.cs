// Stand-in for the project's case sharing endpoints (share link, send to phone) and the tour narration endpoint.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace StandInServer
{
    public sealed partial class Server
    {
        void RouteShare()
        {
            Route("GET", ApiV1 + "/program/(?<id>\\d+)/qrcode", true, CaseShareLink);
            Route("POST", ApiV1 + "/program/(?<id>\\d+)/share", true, CaseSendToPhone);
            Route("GET", "/api/app/v1/unity/review/(?<id>[^/]+)", false, CaseVoices);
        }

        // data.url: the case's share link.
        Reply CaseShareLink(Request req)
        {
            string id = req.Match.Groups["id"].Value;
            if (Find("program", id) == null) return Json(0, "方案不存在");
            return Json(1, "获取成功", new JsonObject { ["url"] = BaseUrl + "/share/program/" + id });
        }

        // POST form phone -> kept in shares.json with the case, the user and the time.
        Reply CaseSendToPhone(Request req)
        {
            string id = req.Match.Groups["id"].Value;
            if (Find("program", id) == null) return Json(0, "方案不存在");
            lock (saveLock)
            {
                string path = WorkPath("shares.json");
                var all = File.Exists(path) ? (JsonArray)JsonNode.Parse(File.ReadAllText(path)) : new JsonArray();
                all.Add(new JsonObject
                {
                    ["user"] = (string)req.User["username"],
                    ["time"] = DateTime.UtcNow.ToString("s"),
                    ["program_id"] = id,
                    ["phone"] = req.Form["phone"],
                });
                File.WriteAllText(path, all.ToJsonString());
            }
            return Json(1, "发送成功");
        }

        // data.list: the case's narration from lists/voice.json, {area, url, duration} each.
        Reply CaseVoices(Request req)
        {
            string id = req.Match.Groups["id"].Value;
            var voices = (ReadJson("lists/voice.json") as JsonArray ?? new JsonArray()).OfType<JsonObject>().Where(v => Text(v, "program_id") == id);
            return Json(1, "ok", new JsonObject { ["list"] = new JsonArray(voices.Select(v => (JsonNode)Pick(v, "area", "url", "duration")).ToArray()) });
        }
    }
}
