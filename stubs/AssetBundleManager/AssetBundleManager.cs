// Stand-in for the Unity AssetBundle manager sample (AssetBundles): downloads bundles by name and loads assets and scenes from them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current => null;
        public bool MoveNext() => !IsDone();
        public void Reset() { }
        public abstract bool IsDone();
    }

    public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        readonly string m_BundleName, m_AssetName;
        readonly Type m_Type;
        UnityEngine.Object m_Asset;
        bool m_Done;

        internal AssetBundleLoadAssetOperation(string bundleName, string assetName, Type type)
        {
            m_BundleName = bundleName; m_AssetName = assetName; m_Type = type;
        }

        public override bool IsDone()
        {
            if (m_Done) return true;
            AssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_BundleName, out string error);
            if (bundle != null) m_Asset = bundle.LoadAsset(m_AssetName, m_Type);
            m_Done = bundle != null || error != null;
            return m_Done;
        }

        public T GetAsset<T>() where T : UnityEngine.Object => m_Asset as T;
    }

    internal class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
    {
        readonly string m_BundleName, m_LevelName;
        readonly bool m_IsAdditive;
        AsyncOperation m_Request;
        bool m_Failed;

        internal AssetBundleLoadLevelOperation(string bundleName, string levelName, bool isAdditive)
        {
            m_BundleName = bundleName; m_LevelName = levelName; m_IsAdditive = isAdditive;
        }

        public override bool IsDone()
        {
            if (m_Request != null) return m_Request.isDone;
            if (m_Failed) return true;
            AssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_BundleName, out string error);
            if (error != null) { m_Failed = true; return true; }
            if (bundle == null) return false;
            if (Array.Find(bundle.GetAllScenePaths(), p => string.Equals(Path.GetFileNameWithoutExtension(p), m_LevelName, StringComparison.OrdinalIgnoreCase)) == null)
            {
                AssetBundleManager.AddError(m_BundleName, "There is no scene with name \"" + m_LevelName + "\" in " + m_BundleName);
                m_Failed = true;
                return true;
            }
            m_Request = SceneManager.LoadSceneAsync(m_LevelName, m_IsAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            return m_Request == null || m_Request.isDone;
        }
    }

    public static class AssetBundleManager
    {
        static readonly Dictionary<string, AssetBundle> s_Loaded = new Dictionary<string, AssetBundle>();
        static readonly Dictionary<string, (WWW www, string url)> s_Downloading = new Dictionary<string, (WWW, string)>();
        static readonly Dictionary<string, string> s_Errors = new Dictionary<string, string>();
        static int s_Finished;

        public static string BaseDownloadingURL { get; set; } = "";
        public static bool LoadFromCache { get; set; } = true;

        /// <summary>
        /// This stub loads the manifest bundle but never reads the manifest, so later loads fetch
        /// no dependency bundles. The AssetBundleManager sample reads each bundle's dependencies
        /// from the manifest and loads them too.
        /// </summary>
        public static AssetBundleLoadAssetOperation Initialize(string manifestAssetBundleName)
        {
            LoadAssetBundle(manifestAssetBundleName);
            return new AssetBundleLoadAssetOperation(manifestAssetBundleName, "AssetBundleManifest", typeof(UnityEngine.Object));
        }

        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
        {
            LoadAssetBundle(assetBundleName);
            return new AssetBundleLoadAssetOperation(assetBundleName, assetName, type);
        }

        public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
        {
            LoadAssetBundle(assetBundleName);
            return new AssetBundleLoadLevelOperation(assetBundleName, levelName, isAdditive);
        }

        /// <summary>
        /// This stub unloads the bundle at once. The sample counts references and unloads a bundle
        /// only when its last user releases it.
        /// </summary>
        public static void UnloadAssetBundle(string assetBundleName)
        {
            if (s_Loaded.TryGetValue(assetBundleName, out AssetBundle bundle))
            {
                bundle.Unload(false);
                s_Loaded.Remove(assetBundleName);
            }
        }

        public static void ClearAll(string manifestAssetBundleName)
        {
            foreach (var bundle in s_Loaded.Values) bundle.Unload(false);
            foreach (var d in s_Downloading.Values) d.www.Dispose();
            s_Loaded.Clear();
            s_Downloading.Clear();
            s_Finished = 0;
        }

        internal static void Forget()
        {
            ClearAll(null);
            s_Errors.Clear();
        }

        public static float GetDownloadingProgress()
        {
            Poll();
            int total = s_Finished + s_Downloading.Count;
            return total == 0 ? 0f : (float)s_Finished / total;
        }

        public static int GetDownloadingErrorNum()
        {
            Poll();
            return s_Errors.Count;
        }

        public static string GetDownloadingErrorInfo()
        {
            Poll();
            var parts = new List<string>();
            foreach (var e in s_Errors) parts.Add(e.Key + ": " + e.Value);
            return string.Join("; ", parts);
        }

        internal static void AddError(string assetBundleName, string error)
        {
            s_Errors[assetBundleName] = error;
            Debug.LogError(error);
        }

        internal static AssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            Poll();
            s_Errors.TryGetValue(assetBundleName, out error);
            if (error != null) return null;
            s_Loaded.TryGetValue(assetBundleName, out AssetBundle bundle);
            return bundle;
        }

        static void LoadAssetBundle(string assetBundleName)
        {
            if (s_Loaded.ContainsKey(assetBundleName) || s_Downloading.ContainsKey(assetBundleName)) return;
            s_Errors.Remove(assetBundleName);
            string url = BaseDownloadingURL + assetBundleName;
            if (LoadFromCache && File.Exists(CachePath(url)))
            {
                AddBundle(assetBundleName, CachePath(url));
                return;
            }
            if (s_Downloading.Count == 0) s_Finished = 0;
            s_Downloading[assetBundleName] = (new WWW(url), url);
        }

        /// <summary>
        /// The sample's manager is a MonoBehaviour that advances downloads in Update. Here
        /// downloads only finish when a progress or error query, or an operation's IsDone, calls
        /// Poll.
        /// </summary>
        static void Poll()
        {
            foreach (var entry in new List<KeyValuePair<string, (WWW www, string url)>>(s_Downloading))
            {
                WWW www = entry.Value.www;
                if (!www.isDone) continue;
                s_Downloading.Remove(entry.Key);
                s_Finished++;
                if (!string.IsNullOrEmpty(www.error))
                    AddError(entry.Key, "Failed downloading bundle " + entry.Key + " from " + entry.Value.url + ": " + www.error);
                else
                {
                    string file = CachePath(entry.Value.url);
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllBytes(file, www.bytes ?? new byte[0]);
                    AddBundle(entry.Key, file);
                }
                www.Dispose();
            }
        }

        // Downloaded bundles are kept on disk, one file per URL; LoadFromCache reuses them.
        static string CachePath(string url)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(url));
            return Path.Combine(Application.persistentDataPath, "AssetBundleCache", Convert.ToHexString(hash));
        }

        static void AddBundle(string assetBundleName, string file)
        {
            AssetBundle bundle = AssetBundle.LoadFromFile(file);
            if (bundle == null) AddError(assetBundleName, assetBundleName + " is not a valid asset bundle.");
            else s_Loaded[assetBundleName] = bundle;
        }
    }
}
