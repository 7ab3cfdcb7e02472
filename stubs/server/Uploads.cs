// Stand-in for the project's upload host and its register endpoints (things, cases, hall layouts, favourites, exception notices).
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StandInServer
{
    public sealed partial class Server
    {
        readonly object saveLock = new object();

        static readonly string[] MaterialFields = { "type", "name", "category_id", "cover", "asset_file", "asset_name", "record_id" };
        static readonly string[] CaseFields = { "hall_id", "hall_type", "house_id", "name", "description", "category_id", "cover", "asset_file", "asset_name", "material_id" };
        static readonly string[] HallLayoutFields = { "hall", "hotel", "description", "cover", "asset_file", "asset_name", "hall_id", "painting_file", "material_id", "ball_id", "texture_id", "styles", "app_house_image", "table_num", "app_xml" };
        static readonly string[] FileFields = { "cover", "asset_file", "painting_file", "app_house_image", "app_xml" };

        void RouteUploads()
        {
            Route("POST", "/upload/?", false, Upload);
            foreach (string method in new[] { "POST", "PUT" })
            {
                Route(method, ApiV1 + "/material/(?<id>\\d*)", true, req => Register(req, "material", MaterialFields, "name"));
                Route(method, ApiV2 + "/program/(?<id>\\d*)", true, req => Register(req, "program", CaseFields, "name"));
                Route(method, ApiV2 + "/house/type/(?<id>\\d*)", true, req => Register(req, "house_type", HallLayoutFields, "hall"));
            }
            Route("POST", ApiV1 + "/material/(?<id>\\d+)/favorite", true, Favorite);
            Route("POST", ApiV1 + "/exception/notice", true, ExceptionNotice);
        }

        // POST multipart file + token -> the file is kept under files/upload/, reply {hash, key, path}; path is what register calls send.
        Reply Upload(Request req)
        {
            var (fields, file, fileName) = ParseMultipart(req);
            if (string.IsNullOrEmpty(fields["token"]))
                return new Reply { Status = 401, Body = Encoding.UTF8.GetBytes("{\"error\":\"token not specified\"}") };
            if (file == null || file.Length == 0)
                return new Reply { Status = 400, Body = Encoding.UTF8.GetBytes("{\"error\":\"file is empty\"}") };
            string hash = Convert.ToHexString(MD5.HashData(file)).ToLowerInvariant();
            string key = "upload/" + hash + Path.GetExtension(fileName ?? "");
            Directory.CreateDirectory(WorkPath("files/upload"));
            File.WriteAllBytes(WorkPath("files/" + key), file);
            var o = new JsonObject { ["hash"] = hash, ["key"] = key, ["path"] = key };
            return new Reply { Body = Encoding.UTF8.GetBytes(o.ToJsonString()) };
        }

        // POST <list>/ adds an item (fields not posted are kept empty), PUT <list>/<id> updates it; fields come in the query string,
        // the item is kept in lists/<list>.json.
        Reply Register(Request req, string list, string[] fields, string nameField)
        {
            string id = req.Match.Groups["id"].Value;
            bool isPut = req.Method == "PUT";
            if (isPut == string.IsNullOrEmpty(id)) return null;
            if (string.IsNullOrEmpty(req.Query[nameField])) return Json(0, "参数错误");
            if (list != "house_type" && !(int.TryParse(req.Query["category_id"], out int cat) && cat > 0))
                return Json(0, "参数错误");
            lock (saveLock)
            {
                JsonArray all = ReadList(list);
                JsonObject item;
                if (isPut)
                {
                    item = all.OfType<JsonObject>().FirstOrDefault(i => i["id"]?.ToString() == id);
                    if (item == null) return Json(0, "不存在: " + id);
                }
                else
                {
                    int next = all.OfType<JsonObject>().Select(i => int.TryParse(i["id"]?.ToString(), out int n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
                    item = new JsonObject { ["id"] = next, ["is_favorite"] = 0 };
                    all.Add(item);
                }
                foreach (string f in fields)
                {
                    string v = req.Query[f];
                    if (v == null) { if (!isPut) item[f] = ""; continue; }
                    if (FileFields.Contains(f) && v.Length > 0 && !v.StartsWith("http")) v = "{base}/files/" + v;
                    item[f] = f == "category_id" || f == "type" ? JsonValue.Create(int.Parse(v)) : JsonValue.Create(v);
                }
                if (list == "material")
                {
                    item["parent_category_id"] = ParentCategory((int)item["category_id"]);
                    if ((int)item["type"] == 1 && int.TryParse((string)item["record_id"], out int rawId))
                    {
                        // A simple thing lists its raw model the way the thing list carries it.
                        var raw = ReadList("original_material").OfType<JsonObject>().FirstOrDefault(i => i["id"]?.ToString() == rawId.ToString());
                        item["original_id"] = rawId;
                        item["original_asset_file"] = raw?["asset_file"]?.ToString();
                    }
                }
                WriteList(list, all);
                return Json(1, isPut ? "修改成功" : "添加成功", new JsonObject { ["id"] = (int)item["id"] });
            }
        }

        // POST /material/<id>/favorite marks the thing and adds it to lists/material_favorite.json.
        Reply Favorite(Request req)
        {
            string id = req.Match.Groups["id"].Value;
            lock (saveLock)
            {
                JsonArray things = ReadList("material");
                var item = things.OfType<JsonObject>().FirstOrDefault(i => i["id"]?.ToString() == id);
                if (item == null) return Json(0, "素材不存在");
                item["is_favorite"] = 1;
                WriteList("material", things);
                JsonArray favorites = ReadList("material_favorite");
                if (!favorites.OfType<JsonObject>().Any(i => i["id"]?.ToString() == id)) favorites.Add(item.DeepClone());
                WriteList("material_favorite", favorites);
            }
            return Json(1, "收藏成功");
        }

        // POST form version, log, resource -> kept in exceptions.json with the user and time.
        Reply ExceptionNotice(Request req)
        {
            lock (saveLock)
            {
                string path = WorkPath("exceptions.json");
                var all = File.Exists(path) ? (JsonArray)JsonNode.Parse(File.ReadAllText(path)) : new JsonArray();
                all.Add(new JsonObject
                {
                    ["user"] = (string)req.User["username"],
                    ["time"] = DateTime.UtcNow.ToString("s"),
                    ["version"] = req.Form["version"],
                    ["log"] = req.Form["log"],
                    ["resource"] = req.Form["resource"],
                });
                File.WriteAllText(path, all.ToJsonString());
            }
            return Json(1, "ok");
        }

        int ParentCategory(int categoryId)
        {
            var cats = ReadList("material_category").OfType<JsonObject>();
            var parent = cats.FirstOrDefault(c => c["child"] is JsonArray ch && ch.Any(x => (int)x["id"] == categoryId));
            return parent != null ? (int)parent["id"] : 0;
        }

        // Raw file text ({base} kept) so that rewriting it keeps the placeholder.
        JsonArray ReadList(string list)
        {
            string path = WorkPath("lists/" + list + ".json");
            return File.Exists(path) ? (JsonArray)JsonNode.Parse(File.ReadAllText(path)) : new JsonArray();
        }

        void WriteList(string list, JsonArray all)
        {
            Directory.CreateDirectory(WorkPath("lists"));
            File.WriteAllText(WorkPath("lists/" + list + ".json"), all.ToJsonString(JsonOut));
        }

        // multipart/form-data: text fields, and the first part with a filename as the file.
        static (NameValueCollection fields, byte[] file, string fileName) ParseMultipart(Request req)
        {
            var fields = new NameValueCollection();
            byte[] file = null;
            string fileName = null;
            var m = Regex.Match(req.Headers["Content-Type"] ?? "", "boundary=\"?([^\";]+)\"?");
            if (!m.Success) return (fields, file, fileName);
            var latin1 = Encoding.Latin1;
            string body = latin1.GetString(req.Body);
            foreach (string part in body.Split("--" + m.Groups[1].Value))
            {
                int head = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (head < 0) continue;
                string headers = part.Substring(0, head);
                string content = part.Substring(head + 4);
                if (content.EndsWith("\r\n")) content = content.Substring(0, content.Length - 2);
                var name = Regex.Match(headers, "name=\"([^\"]*)\"");
                var fn = Regex.Match(headers, "filename=\"([^\"]*)\"");
                if (!name.Success) continue;
                if (fn.Success && file == null)
                {
                    file = latin1.GetBytes(content);
                    fileName = fn.Groups[1].Value;
                }
                else
                {
                    fields[name.Groups[1].Value] = Encoding.UTF8.GetString(latin1.GetBytes(content));
                }
            }
            return (fields, file, fileName);
        }
    }
}
