// Stand-in for the project's web server (client API, sign-in, file CDN), run on 127.0.0.1.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace StandInServer
{
    public sealed class Request
    {
        public string Method;
        public string Path;
        public Match Match;
        public NameValueCollection Query;
        public NameValueCollection Form = new NameValueCollection();
        public NameValueCollection Headers;
        public byte[] Body;
        public JsonObject User;
    }

    public sealed class Reply
    {
        public int Status = 200;
        public string ContentType = "application/json; charset=utf-8";
        public byte[] Body = Array.Empty<byte>();
        public long Length = -1;
        public string FilePath;
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
    }

    public sealed partial class Server
    {
        public const string ApiV1 = "/api/material/client/v1";
        public const string ApiV2 = "/api/material/client/v2";

        static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        readonly List<(string method, Regex path, bool auth, Func<Request, Reply> handler)> routes = new();
        readonly ConcurrentDictionary<string, JsonObject> tokens = new();
        HttpListener listener;

        public string BaseUrl { get; private set; }
        public string DataDir { get; private set; }
        public string WorkDir { get; private set; }

        public static string DefaultDataDir => Path.Combine(AppContext.BaseDirectory, "data");

        public Server()
        {
            Route("POST", ApiV1 + "/authorization", false, SignIn);
            Route("GET", "/api/material/client/v[12]/(?<list>.+)", true, ListFromFile);
            Route("GET", "/files/(?<file>.+)", false, FileDownload);
            Route("HEAD", "/files/(?<file>.+)", false, FileDownload);
            RouteUploads();
            RouteCatalogue();
            RouteShare();
        }

        // Later endpoints are added here: the pattern matches the whole URL path.
        public void Route(string method, string pathPattern, bool auth, Func<Request, Reply> handler)
        {
            routes.Insert(0, (method, new Regex("^" + pathPattern + "$"), auth, handler));
        }

        public string Start(string dataDir = null, int port = 0)
        {
            DataDir = Path.GetFullPath(dataDir ?? DefaultDataDir);
            WorkDir = Path.Combine(Path.GetTempPath(), "standin-server-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            CopyDir(DataDir, WorkDir);
            for (int attempt = 0; ; attempt++)
            {
                int p = port > 0 ? port : FreePort();
                listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try
                {
                    listener.Start();
                    BaseUrl = "http://127.0.0.1:" + p;
                    break;
                }
                catch (HttpListenerException) when (port == 0 && attempt < 10)
                {
                    listener.Close();
                }
            }
            Task.Run(AcceptLoop);
            return BaseUrl;
        }

        public void Stop()
        {
            var l = System.Threading.Interlocked.Exchange(ref listener, null);
            if (l == null) return;
            l.Close();
            try { Directory.Delete(WorkDir, true); } catch (IOException) { }
        }

        public string WorkPath(string relative) => Path.Combine(WorkDir, relative.Replace('/', Path.DirectorySeparatorChar));

        public static Reply Json(int iRet, string info, JsonNode data = null, int status = 200)
        {
            var o = new JsonObject { ["iRet"] = iRet, ["info"] = info, ["data"] = data ?? new JsonObject() };
            return new Reply { Status = status, Body = Encoding.UTF8.GetBytes(o.ToJsonString(JsonOut)) };
        }

        public JsonNode ReadJson(string relative)
        {
            string path = WorkPath(relative);
            return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path).Replace("{base}", BaseUrl)) : null;
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        static void CopyDir(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from)) CopyDir(d, Path.Combine(to, Path.GetFileName(d)));
        }

        async Task AcceptLoop()
        {
            HttpListener l = listener;
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await l.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            Reply reply;
            try { reply = Dispatch(ctx.Request); }
            catch (Exception e) { reply = Json(0, "server error: " + e.Message, null, 500); }
            try
            {
                var resp = ctx.Response;
                resp.StatusCode = reply.Status;
                resp.ContentType = reply.ContentType;
                foreach (var kv in reply.Headers) resp.Headers[kv.Key] = kv.Value;
                if (reply.FilePath != null)
                {
                    using var fs = File.OpenRead(reply.FilePath);
                    fs.Position = reply.Length >= 0 ? fs.Length - reply.Length : 0;
                    resp.ContentLength64 = fs.Length - fs.Position;
                    if (ctx.Request.HttpMethod != "HEAD") fs.CopyTo(resp.OutputStream);
                }
                else
                {
                    resp.ContentLength64 = reply.Body.Length;
                    resp.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                }
                resp.Close();
            }
            catch (Exception) { }
        }

        Reply Dispatch(HttpListenerRequest http)
        {
            var req = new Request
            {
                Method = http.HttpMethod,
                Path = Uri.UnescapeDataString(http.Url.AbsolutePath),
                Query = http.QueryString,
                Headers = http.Headers,
            };
            using (var ms = new MemoryStream())
            {
                http.InputStream.CopyTo(ms);
                req.Body = ms.ToArray();
            }
            if ((http.ContentType ?? "").StartsWith("application/x-www-form-urlencoded"))
                req.Form = System.Web.HttpUtility.ParseQueryString(Encoding.UTF8.GetString(req.Body));

            foreach (var r in routes)
            {
                Match m = r.path.Match(req.Path);
                if (!m.Success) continue;
                if (r.method != req.Method) continue;
                if (r.auth && !Authorized(req)) return Json(0, "unauthorized", null, 401);
                req.Match = m;
                Reply reply = r.handler(req);
                if (reply != null) return reply;
            }
            if (req.Path.StartsWith("/api/") && !Authorized(req)) return Json(0, "unauthorized", null, 401);
            return Json(0, "not found: " + req.Method + " " + req.Path, null, 404);
        }

        bool Authorized(Request req)
        {
            string auth = req.Headers["Authorization"] ?? "";
            return auth.StartsWith("Bearer ") && tokens.TryGetValue(auth.Substring(7).Trim(), out req.User);
        }

        // POST username, password (form or query) -> data.token, uptoken, usernick, userpublic.
        Reply SignIn(Request req)
        {
            string name = req.Form["username"] ?? req.Query["username"];
            string password = req.Form["password"] ?? req.Query["password"];
            var users = ReadJson("users.json") as JsonArray;
            var user = users?.OfType<JsonObject>().FirstOrDefault(u =>
                (string)u["username"] == name && (string)u["password"] == password);
            if (user == null) return Json(0, "用户名或密码错误", null, 401);
            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            tokens[token] = user;
            return Json(1, "ok", new JsonObject
            {
                ["token"] = token,
                ["uptoken"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant(),
                ["usernick"] = (string)user["usernick"],
                ["userpublic"] = (int)user["userpublic"],
            });
        }

        // GET <api>/<a>/<b> answers lists/<a>_<b>.json: filtered by category_id (with the items of its
        // sub-categories in lists/<a>_<b>_category.json), parent_category_id (when > 0) and name,
        // paged by page/per_page.
        Reply ListFromFile(Request req)
        {
            string file = "lists/" + req.Match.Groups["list"].Value.Replace('/', '_') + ".json";
            if (!(ReadJson(file) is JsonArray all)) return null;
            IEnumerable<JsonNode> items = all;
            foreach (string key in new[] { "category_id", "parent_category_id" })
            {
                if (!(int.TryParse(req.Query[key], out int id) && id > 0)) continue;
                var ids = new HashSet<string> { id.ToString() };
                if (key == "category_id" && ReadJson(file.Replace(".json", "_category.json")) is JsonArray cats)
                    foreach (var c in cats.OfType<JsonObject>())
                    {
                        if (Text(c, "parent_id") == id.ToString()) ids.Add(Text(c, "id"));
                        if (Text(c, "id") == id.ToString() && c["child"] is JsonArray child) ids.UnionWith(child.OfType<JsonObject>().Select(x => Text(x, "id")));
                    }
                items = items.Where(i => i[key] != null && ids.Contains(i[key].ToString()));
            }
            string name = req.Query["name"];
            if (!string.IsNullOrEmpty(name))
                items = items.Where(i => ((string)i["name"] ?? "").Contains(name));
            var list = items.ToList();
            int total = list.Count;
            if (int.TryParse(req.Query["page"], out int page) && int.TryParse(req.Query["per_page"], out int per) && page > 0 && per > 0)
                list = list.Skip((page - 1) * per).Take(per).ToList();
            var arr = new JsonArray();
            foreach (var i in list) arr.Add(i.DeepClone());
            return Json(1, "ok", new JsonObject { ["list"] = arr, ["total"] = total });
        }

        // GET/HEAD /files/<path> serves files/<path>; "Range: bytes=N-" resumes.
        Reply FileDownload(Request req)
        {
            string rel = req.Match.Groups["file"].Value;
            string path = Path.GetFullPath(WorkPath("files/" + rel));
            if (!path.StartsWith(WorkPath("files") + Path.DirectorySeparatorChar) || !File.Exists(path))
                return new Reply { Status = 404, ContentType = "text/plain" };
            var reply = new Reply { FilePath = path, ContentType = "application/octet-stream" };
            string range = req.Headers["Range"];
            var m = range == null ? Match.Empty : Regex.Match(range, @"^bytes=(\d+)-$");
            long size = new FileInfo(path).Length;
            if (m.Success && long.Parse(m.Groups[1].Value) < size)
            {
                long from = long.Parse(m.Groups[1].Value);
                reply.Status = 206;
                reply.Length = size - from;
                reply.Headers["Content-Range"] = "bytes " + from + "-" + (size - 1) + "/" + size;
            }
            return reply;
        }
    }
}
