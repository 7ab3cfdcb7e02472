// Stand-in for UnityEngine.Time, Application, Debug, PlayerPrefs, Resources, Screen, Cursor, LayerMask and attributes (Unity engine).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum CursorMode { Auto }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        /// <summary>
        /// Advances only by the simulated step given to Advance, not by wall-clock time as in
        /// Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            realtimeSinceStartup += dt;
        }
        internal static void Reset() { deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0f; frameCount = 0; timeScale = 1f; }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        internal static string s_Root = Path.Combine(Path.GetTempPath(), "standin");
        static string Dir(string p) { Directory.CreateDirectory(p); return p; }

        /// <summary>
        /// These paths sit under a temporary root, or the one set by Host.SetDataPath, and the
        /// folder is created when read; Unity's are fixed by the installed player.
        /// </summary>
        public static string dataPath => Dir(s_Root + "/Data");
        public static string persistentDataPath => Dir(s_Root + "/Persistent");
        public static string streamingAssetsPath => Dir(s_Root + "/Data/StreamingAssets");

        /// <summary>
        /// Only player values come back, never an editor value as Unity gives inside the editor.
        /// </summary>
        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer :
            RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// Only sets a flag the host can read and nothing stops, unlike Unity, where the player
        /// exits.
        /// </summary>
        public static void Quit() => Host.s_QuitRequested = true;

        internal static void Raise(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    public static class Debug
    {
        static void Write(LogType type, object message, string stack)
        {
            string text = message == null ? "Null" : message.ToString();
            (type == LogType.Log ? Console.Out : Console.Error).WriteLine(type == LogType.Log ? text : type + ": " + text);
            // Listeners get an empty stack trace except from LogException, and the context
            // overloads ignore their context; Unity passes the caller's stack trace.
            Application.Raise(text, stack ?? "", type);
        }
        public static void Log(object message) => Write(LogType.Log, message, null);
        public static void Log(object message, Object context) => Write(LogType.Log, message, null);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, null);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, null);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string s_File;

        static Dictionary<string, object> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
                if (s_Values != null && s_File == file) return s_Values;
                s_File = file;
                s_Values = new Dictionary<string, object>();
                if (File.Exists(file))
                    foreach (var line in File.ReadAllLines(file, Encoding.UTF8))
                    {
                        var p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string key = Unescape(p[1]), v = Unescape(p[2]);
                        s_Values[key] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                    }
                return s_Values;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Each set rewrites the whole file at once, while Unity keeps changes in memory until Save
        /// or quit.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }
        static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key) => Get(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => Get(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in Values)
            {
                string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(t).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            File.WriteAllText(s_File, sb.ToString(), Encoding.UTF8);
        }

        internal static void Forget() => s_Values = null;
    }

    public static class Resources
    {
        static readonly string[] s_TextExt = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        internal static string s_Path = Path.Combine(AppContext.BaseDirectory, "Resources");
        internal static void Forget() => s_Cache.Clear();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + "|" + path;
            if (s_Cache.TryGetValue(key, out var cached) && cached) return cached;
            Object result = null;
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (var ext in s_TextExt)
                {
                    string file = Path.Combine(s_Path, path + ext);
                    if (File.Exists(file)) { result = new TextAsset(File.ReadAllBytes(file), Path.GetFileName(path)); break; }
                }
            }
            // A missing asset of any type but TextAsset yields a new blank object named after the
            // path's last part, cached like a loaded one; Unity returns null.
            if (result == null && systemTypeInstance != typeof(TextAsset)) result = Blank(systemTypeInstance, Path.GetFileName(path));
            if (result != null) s_Cache[key] = result;
            return result;
        }

        static Object Blank(Type type, string name)
        {
            if (type == typeof(GameObject) || type == typeof(Object)) return new GameObject(name, false, true);
            if (type.IsAbstract)
            {
                Type pick = null;
                foreach (var t in type.Assembly.GetTypes())
                    if (!t.IsAbstract && type.IsAssignableFrom(t) && t.Name.StartsWith(type.Name) && t.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                        && (pick == null || t.Name.Length < pick.Name.Length || t.Name.Length == pick.Name.Length && string.CompareOrdinal(t.Name, pick.Name) < 0)) pick = t;
                if (pick == null) return null;
                type = pick;
            }
            if (typeof(Component).IsAssignableFrom(type)) return new GameObject(name, false, true).AddComponent(type);
            Object o;
            try { o = (Object)Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return null; }
            o.name = name;
            return o;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            string dir = Path.Combine(s_Path, path);
            if (Directory.Exists(dir))
            {
                var files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
                Array.Sort(files, string.CompareOrdinal);
                foreach (var f in files)
                {
                    Type type = AssetType(Path.GetExtension(f).ToLowerInvariant());
                    if (type == null || !typeof(T).IsAssignableFrom(type)) continue;
                    string rel = Path.GetRelativePath(s_Path, f).Replace('\\', '/');
                    list.Add((T)Load(rel.Substring(0, rel.Length - Path.GetExtension(f).Length), type));
                }
            }
            return list.ToArray();
        }

        // Text files are text assets; image files and .playable files are blank textures and timelines named after the file.
        static Type AssetType(string ext)
        {
            if (Array.IndexOf(s_TextExt, ext) >= 0) return typeof(TextAsset);
            if (ext == ".png" || ext == ".jpg" || ext == ".jpeg" || ext == ".tga") return typeof(Texture2D);
            return ext == ".playable" ? typeof(Timeline.TimelineAsset) : null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            // Completes at once without unloading anything, unlike Unity, which frees unreferenced
            // assets over later frames.
            op.Finish();
            return op;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        internal static int s_Width = 1920, s_Height = 1080;
        public static int width => s_Width;
        public static int height => s_Height;
        public static Resolution currentResolution => new Resolution { width = s_Width, height = s_Height, refreshRate = 60 };
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        /// <summary>
        /// Empty body: the cursor image never changes, unlike Unity.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public struct LayerMask
    {
        /// <summary>
        /// No implicit conversion to or from int here, unlike Unity's LayerMask.
        /// </summary>
        public int value { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        /// <summary>
        /// Only a one-type constructor; Unity also takes two or three types.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
