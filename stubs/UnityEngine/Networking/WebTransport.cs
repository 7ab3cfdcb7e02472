// Stand-in for the HTTP transport under UnityWebRequest/WWW (Unity engine): HttpClient, URL map, loopback only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    internal sealed class WebResult
    {
        public long code;
        public string error;
        public bool networkError;
        public byte[] data = Array.Empty<byte>();
        public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    internal static class WebTransport
    {
        /// <summary>
        /// Redirects are not followed here, so a 3xx response comes back as it is, with its status
        /// code and no error. UnityWebRequest follows redirects up to its redirectLimit, which is
        /// 32 by default.
        /// </summary>
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false, AllowAutoRedirect = false, UseCookies = false });

        // Longest prefix of StandIn.Host.UrlMap ("prefix=replacement;…") that the URL starts with is replaced.
        public static string Map(string url)
        {
            string best = null, repl = null;
            foreach (string pair in (StandIn.Host.UrlMap ?? "").Split(';'))
            {
                int eq = pair.IndexOf('=');
                if (eq <= 0) continue;
                string prefix = pair.Substring(0, eq).Trim();
                if (url.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && (best == null || prefix.Length > best.Length))
                {
                    best = prefix;
                    repl = pair.Substring(eq + 1).Trim();
                }
            }
            return best == null ? url : repl + url.Substring(best.Length);
        }

        public static async Task<WebResult> Send(string url, string method, byte[] body, List<KeyValuePair<string, string>> headers, CancellationToken cancel)
        {
            var result = new WebResult();
            string mapped = Map(url ?? "");
            try
            {
                string local = LocalPath(mapped);
                if (local != null)
                {
                    if (!File.Exists(local)) return Fail(result, "Cannot connect to destination host");
                    result.data = await File.ReadAllBytesAsync(local, cancel);
                    result.code = 200;
                    return result;
                }
                if (!Uri.TryCreate(mapped, UriKind.Absolute, out Uri uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
                    return Fail(result, "Unsupported URL: " + url);
                // A host that does not resolve to this machine fails as a network error and no
                // request is sent, unlike Unity, which would connect to it. Such URLs reach a
                // server here only when the URL map rewrites them to a loopback host.
                if (!uri.IsLoopback)
                    return Fail(result, "Cannot resolve destination host (not mapped to this machine): " + uri.Host);

                using var msg = new HttpRequestMessage(new HttpMethod(method), uri);
                if (body != null) msg.Content = new ByteArrayContent(body);
                foreach (var h in headers)
                {
                    if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    {
                        if (msg.Content == null) continue;
                        msg.Content.Headers.Remove(h.Key);
                        msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    else
                    {
                        msg.Headers.Remove(h.Key);
                        msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                using var resp = await client.SendAsync(msg, cancel);
                result.data = await resp.Content.ReadAsByteArrayAsync(cancel);
                result.code = (long)resp.StatusCode;
                foreach (var h in resp.Headers) result.headers[h.Key] = string.Join(", ", h.Value);
                foreach (var h in resp.Content.Headers) result.headers[h.Key] = string.Join(", ", h.Value);
                if (result.code >= 400) result.error = "HTTP/1.1 " + result.code + " " + resp.ReasonPhrase;
            }
            catch (OperationCanceledException) { return Fail(result, cancel.IsCancellationRequested ? "Request aborted" : "Request timeout"); }
            catch (HttpRequestException) { return Fail(result, "Cannot connect to destination host"); }
            catch (IOException) { return Fail(result, "Cannot connect to destination host"); }
            return result;
        }

        static WebResult Fail(WebResult r, string error)
        {
            r.networkError = true;
            r.error = error;
            return r;
        }

        // file:// URLs and plain rooted paths are read from disk; anything else is null.
        static string LocalPath(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string p = Uri.UnescapeDataString(url.Substring(7));
                while (p.StartsWith("//")) p = p.Substring(1);
                if (p.Length > 2 && p[0] == '/' && p[2] == ':') p = p.Substring(1);
                return p;
            }
            return url.Contains("://") || !Path.IsPathRooted(url) ? null : url;
        }
    }
}
