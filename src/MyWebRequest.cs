/*
 * Fetches a URL as a Unity coroutine yield instruction, or loads an earlier response from a local
 * cache file instead. The constructor either sends an authenticated GET or reads the cache
 * synchronously. keepWaiting then polls the request, sets isSuccess and textData, and can write
 * the body to the cache. Cache files are named from the URL without the app version parameter, so
 * online and offline calls share one file.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class MyWebRequest : CustomYieldInstruction {
    private UnityWebRequest www;
    private string m_url;
    private bool m_toCache;

    public MyWebRequest(string url, bool toCache = false, bool useCache = false, bool useAppVersion = true) {
        HBLog.Info("--> GetUrl : " + url + " | cache: " + toCache + " | offline: " + useCache);
        // Stored before the app_version suffix is added, so the cache key stays the same across
        // app versions.
        m_url = url;
        if (!useCache) {
            m_toCache = toCache;
            if (useAppVersion) {
                // The parameter is appended with '&', so the url is expected to already carry a
                // query string.
                url = url + "&app_version=" + MyGlobal.APP_Version;
            }

            www = UnityWebRequest.Get(url);
            www.SetRequestHeader("Halo-App", "client");
            www.SetRequestHeader("Authorization", "Bearer " + MySettings.token);
            www.SendWebRequest();
        } else {
            // In offline mode www stays null, so keepWaiting finishes at once with the cached
            // result.
            GetLocalCacheData();
        }
    }

    public bool isSuccess { get; private set; }

    public string textData { get; private set; }

    public override bool keepWaiting {
        get {
            if (www != null) {
                // A 422 response is not treated as a failure. It falls through to the isDone
                // branch, which sets isSuccess to true and puts the response body in textData.
                if (www.error != null && www.responseCode != 422) {
                    HBLog.Error("error: " + www.error + " >> " + www.downloadHandler.text);
                    isSuccess = false;
                    return false;
                }

                if (www.isDone) {
                    isSuccess = true;
                    textData = www.downloadHandler.text;
                    if (m_toCache) {
                        CacheDataToLocal();
                    }

                    return false;
                }
            } else {
                // Cache-only requests never wait.
                return false;
            }

            return true;
        }
    }

    private string GetLocalCacheFile(string url) {
        if (string.IsNullOrEmpty(url)) {
            HBLog.Warning("request url is null");
            return string.Empty;
        }

        // The file is named from a hash of the unsuffixed url and sits in the UrlCache folder that
        // CacheDataToLocal creates.
        return Utility.GetDLCPakPath() + "UrlCache/url_" + Utility.MD5ForPHP(url);
    }

    /// <summary>
    /// 将请求结果，缓存为本地文件
    /// </summary>
    public bool CacheDataToLocal() {
        // A null or empty body is not cached, and the method returns false.
        if (!string.IsNullOrEmpty(textData)) {
            var path = Utility.GetDLCPakPath() + "UrlCache/";
            if (!Directory.Exists(path)) {
                Directory.CreateDirectory(path);
            }

            var fileName = GetLocalCacheFile(m_url);

            if (!string.IsNullOrEmpty(fileName)) {
                var sw = new StreamWriter(fileName);
                sw.WriteLine(textData);
                sw.Close();
                sw.Dispose();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 从本地缓存中读取请求结果
    /// </summary>
    private bool GetLocalCacheData() {
        var fileName = GetLocalCacheFile(m_url);

        if (!string.IsNullOrEmpty(fileName)) {
            if (File.Exists(fileName)) {
                var sr = File.OpenText(fileName);
                textData = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
                isSuccess = true;
            } else {
                HBLog.Warning("error: has no cache file: " + fileName);
                isSuccess = false;
            }
        } else {
            isSuccess = false;
        }

        return isSuccess;
    }
}
