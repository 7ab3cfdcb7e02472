// Stand-in for UnityEngine.AssetBundle (Unity engine): a bundle file is a zip whose entries are asset paths.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        static readonly Dictionary<string, AssetBundle> s_Loaded = new Dictionary<string, AssetBundle>(StringComparer.OrdinalIgnoreCase);
        internal static void Forget() => s_Loaded.Clear();
        readonly string m_Path;
        readonly List<string> m_Assets = new List<string>();
        readonly List<string> m_Scenes = new List<string>();
        readonly Dictionary<string, Object> m_Cache = new Dictionary<string, Object>();

        AssetBundle(string path, ZipArchive zip)
        {
            m_Path = path;
            name = Path.GetFileName(path);
            foreach (var e in zip.Entries)
            {
                if (e.FullName.EndsWith("/")) continue;
                if (e.FullName.EndsWith(".unity", StringComparison.OrdinalIgnoreCase)) m_Scenes.Add(e.FullName);
                else m_Assets.Add(e.FullName);
            }
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
            string key = Path.GetFullPath(path);
            if (s_Loaded.TryGetValue(key, out var loaded) && loaded != null)
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            try
            {
                using (var zip = ZipFile.OpenRead(key))
                {
                    var ab = new AssetBundle(key, zip);
                    s_Loaded[key] = ab;
                    return ab;
                }
            }
            catch (InvalidDataException) { return null; }
        }

        /// <summary>
        /// The bundle is read at once, and the request is already finished when it is returned. In
        /// Unity the load goes on in the background, and isDone starts out false.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest(LoadFromFile(path));

        public string[] GetAllAssetNames() => m_Assets.ConvertAll(a => a.ToLowerInvariant()).ToArray();
        public string[] GetAllScenePaths() => m_Scenes.ToArray();

        string Match(string assetName)
        {
            if (string.IsNullOrEmpty(assetName)) return null;
            foreach (var a in m_Assets) if (string.Equals(a, assetName, StringComparison.OrdinalIgnoreCase)) return a;
            foreach (var a in m_Assets) if (string.Equals(Path.GetFileNameWithoutExtension(a), assetName, StringComparison.OrdinalIgnoreCase)) return a;
            return null;
        }

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;

        public Object LoadAsset(string name, Type type)
        {
            string entry = Match(name);
            if (entry == null) return null;
            if (!m_Cache.TryGetValue(entry, out var obj) || obj == null)
            {
                obj = Build(entry);
                if (obj != null) m_Cache[entry] = obj;
            }
            return obj != null && type.IsInstanceOfType(obj) ? obj : null;
        }

        public Object[] LoadAllAssets()
        {
            var list = new List<Object>();
            foreach (var a in m_Assets) { var o = LoadAsset(a); if (o != null) list.Add(o); }
            return list.ToArray();
        }

        Object Build(string entry)
        {
            byte[] data;
            using (var zip = ZipFile.OpenRead(m_Path))
            using (var s = zip.GetEntry(entry).Open())
            using (var ms = new MemoryStream())
            {
                s.CopyTo(ms);
                data = ms.ToArray();
            }
            string ext = Path.GetExtension(entry).ToLowerInvariant();
            string assetName = Path.GetFileNameWithoutExtension(entry);
            // Only image, .mat, .prefab and the listed text extensions become assets. Any other
            // entry, such as an audio clip or a mesh, loads as null, whereas Unity loads every
            // serialized asset type in a bundle.
            switch (ext)
            {
                case ".png": case ".jpg": case ".jpeg": case ".tga":
                    var tex = new Texture2D(2, 2);
                    tex.LoadImage(data);
                    tex.name = assetName;
                    return tex;
                case ".mat":
                    return MaterialFrom(System.Text.Encoding.UTF8.GetString(data), assetName);
                case ".prefab":
                    return Prefab(assetName);
                case ".txt": case ".xml": case ".json": case ".bytes": case ".csv": case ".html": case ".htm": case ".yaml": case ".fnt":
                    return new TextAsset(data, assetName);
            }
            return null;
        }

        // A .mat entry is text: "shader: <name>", then "<property>: <float>" or "<property>: (r, g, b, a)", one a line.
        static Material MaterialFrom(string text, string assetName)
        {
            var mat = new Material(Shader.Find("Standard")) { name = assetName };
            foreach (var line in text.Split('\n'))
            {
                int colon = line.IndexOf(':');
                if (colon < 0) continue;
                string key = line.Substring(0, colon).Trim(), value = line.Substring(colon + 1).Trim();
                if (key == "shader") { mat.shader = Shader.Find(value); continue; }
                var f = Array.ConvertAll(value.Trim('(', ')').Split(','), x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture));
                if (f.Length == 1) mat.SetFloat(key, f[0]);
                else mat.SetColor(key, new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1f));
            }
            return mat;
        }

        /// <summary>
        /// A prefab entry gives a bare GameObject named after the entry, with no components or
        /// children, and its bytes are not used. Unity rebuilds the saved hierarchy.
        /// </summary>
        static GameObject Prefab(string assetName) => new GameObject(assetName, false, true);

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (var o in m_Cache.Values) if (o != null) Destroy(o);
            m_Cache.Clear();
            if (s_Loaded.TryGetValue(m_Path, out var b) && ReferenceEquals(b, this)) s_Loaded.Remove(m_Path);
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; Finish(); }
        public AssetBundle assetBundle { get; }
    }
}
