// Stand-in for UnityEngine.Material and UnityEngine.Shader (Unity engine).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        internal static readonly List<string> s_IdNames = new List<string>();
        internal readonly HashSet<string> properties = new HashSet<string>();

        Shader(string shaderName) { name = shaderName; }

        public int renderQueue { get; } = 2000;

        public static Shader Find(string name)
        {
            if (name == null) return null;
            // Any non-null name yields a shader, created on first request and then reused, unlike
            // Unity, whose Shader.Find returns null when no shader has that name.
            if (!s_Shaders.TryGetValue(name, out var s) || s == null) s_Shaders[name] = s = new Shader(name);
            return s;
        }

        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id)) { id = s_IdNames.Count; s_IdNames.Add(name); s_Ids[name] = id; }
            return id;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        readonly Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        readonly List<string> m_Keywords = new List<string>();
        int m_RenderQueue = -1;
        internal Renderer owner;

        Material() : this(Shader.Find("Standard")) { }
        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            CopyPropertiesFromMaterial(source);
            shader = source.shader;
            m_RenderQueue = source.m_RenderQueue;
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public int renderQueue { get => m_RenderQueue >= 0 ? m_RenderQueue : (shader != null ? shader.renderQueue : 2000); set => m_RenderQueue = value; }

        void Set(string n, object v)
        {
            m_Values[n] = v;
            if (shader != null) shader.properties.Add(n);
        }

        T Get<T>(string n, T fallback) => m_Values.TryGetValue(n, out var v) && v is T t ? t : fallback;
        static string N(int id) => Shader.s_IdNames[id];

        /// <summary>
        /// True for a name set on this material or on any other material sharing its shader,
        /// because each Set or SetTextureScale adds to the shader's property set. Unity answers
        /// from the properties the shader declares.
        /// </summary>
        public bool HasProperty(string n) => m_Values.ContainsKey(n) || (shader != null && shader.properties.Contains(n));

        public void SetColor(string n, Color v) => Set(n, v);
        public Color GetColor(string n) => Get(n, new Color(0, 0, 0, 0));
        public void SetVector(string n, Vector4 v) => Set(n, new Color(v.x, v.y, v.z, v.w));
        public Vector4 GetVector(string n) { var c = GetColor(n); return new Vector4(c.r, c.g, c.b, c.a); }
        public void SetFloat(string n, float v) => Set(n, v);
        public void SetFloat(int id, float v) => Set(N(id), v);
        public float GetFloat(string n) => Get(n, 0f);
        public void SetInt(string n, int v) => Set(n, (float)v);
        public int GetInt(string n) => (int)GetFloat(n);

        public void SetTexture(string n, Texture v) => Set(n, v);
        public Texture GetTexture(string n) => Get<Texture>(n, null);
        public void SetTextureScale(string n, Vector2 v) { m_Scales[n] = v; if (shader != null) shader.properties.Add(n); }

        public void EnableKeyword(string k) { if (!m_Keywords.Contains(k)) m_Keywords.Add(k); }
        public void DisableKeyword(string k) => m_Keywords.Remove(k);
        public bool IsKeywordEnabled(string k) => m_Keywords.Contains(k);

        /// <summary>
        /// Nothing is activated and true is always returned, whereas Unity sets up that shader pass
        /// for drawing.
        /// </summary>
        public bool SetPass(int pass) => true;

        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_Values.Clear(); m_Scales.Clear(); m_Offsets.Clear(); m_Keywords.Clear();
            foreach (var kv in mat.m_Values) m_Values[kv.Key] = kv.Value;
            foreach (var kv in mat.m_Scales) m_Scales[kv.Key] = kv.Value;
            foreach (var kv in mat.m_Offsets) m_Offsets[kv.Key] = kv.Value;
            m_Keywords.AddRange(mat.m_Keywords);
        }
    }
}
