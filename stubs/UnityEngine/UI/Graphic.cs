// Stand-in for UnityEngine.UI graphics (Graphic, MaskableGraphic, VertexHelper, Image, RawImage, Text, Mask, RectMask2D, GraphicRaycaster) of the Unity engine.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public int currentVertCount { get { return m_Verts.Count; } }

        public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }
        public void Dispose() { Clear(); }

        public void AddVert(UIVertex v) { m_Verts.Add(v); }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            var v = UIVertex.simpleVert;
            v.position = position; v.color = color; v.uv0 = uv0;
            m_Verts.Add(v);
        }

        public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }

        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = m_Verts.Count;
            for (int i = 0; i < 4; i++) m_Verts.Add(verts[i]);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in m_Indices) stream.Add(m_Verts[i]);
        }

        public void FillMesh(Mesh mesh)
        {
            mesh.Clear();
            int n = m_Verts.Count;
            var pos = new Vector3[n]; var col = new Color[n]; var uv = new Vector2[n]; var nor = new Vector3[n];
            for (int i = 0; i < n; i++) { pos[i] = m_Verts[i].position; col[i] = m_Verts[i].color; uv[i] = m_Verts[i].uv0; nor[i] = m_Verts[i].normal; }
            mesh.vertices = pos; mesh.colors = col; mesh.uv = uv; mesh.normals = nor;
            mesh.triangles = m_Indices.ToArray();
            mesh.RecalculateBounds();
        }
    }

    [UnityEngine.RequireComponent(typeof(UnityEngine.RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        internal static readonly HashSet<Graphic> s_All = new HashSet<Graphic>();
        protected static Material s_DefaultUI;
        protected static Texture2D s_WhiteTexture { get { return Texture2D.whiteTexture; } }
        static VertexHelper s_VertexHelper;

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [NonSerialized] bool m_VertsDirty = true, m_MaterialDirty = true;
        [NonSerialized] Rect m_BuiltRect;
        [NonSerialized] Mesh m_Mesh;

        public virtual Color color { get { return m_Color; } set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public virtual Material defaultMaterial { get { return s_DefaultUI ?? (s_DefaultUI = Canvas.GetDefaultCanvasMaterial()); } }
        public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); } }
        public virtual Material materialForRendering { get { return material; } }
        public virtual Texture mainTexture { get { return s_WhiteTexture; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Canvas canvas
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null && c.isActiveAndEnabled) return c;
                }
                return null;
            }
        }
        public CanvasRenderer canvasRenderer
        {
            get
            {
                var cr = GetComponent<CanvasRenderer>();
                return cr != null ? cr : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        public virtual void SetAllDirty() { SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetVerticesDirty() { m_VertsDirty = true; }
        public virtual void SetMaterialDirty() { m_MaterialDirty = true; }

        public Rect GetPixelAdjustedRect() { return rectTransform != null ? rectTransform.rect : new Rect(0, 0, 0, 0); }

        protected override void OnEnable() { s_All.Add(this); SetAllDirty(); }
        protected override void OnDestroy() { s_All.Remove(this); }

        internal static void RebuildAll()
        {
            s_All.RemoveWhere(g => g == null);
            foreach (var g in new List<Graphic>(s_All))
            {
                if (!g.IsActive()) continue;
                if (g.rectTransform != null && g.rectTransform.rect != g.m_BuiltRect) g.m_VertsDirty = true;
                if (g.m_VertsDirty) { g.m_VertsDirty = false; g.UpdateGeometry(); }
                if (g.m_MaterialDirty) { g.m_MaterialDirty = false; g.UpdateMaterial(); }
            }
        }

        protected virtual void UpdateMaterial()
        {
            canvasRenderer.SetMaterial(materialForRendering, mainTexture);
        }

        protected virtual void UpdateGeometry()
        {
            var vh = s_VertexHelper ?? (s_VertexHelper = new VertexHelper());
            vh.Clear();
            m_BuiltRect = GetPixelAdjustedRect();
            if (m_BuiltRect.width >= 0f && m_BuiltRect.height >= 0f) OnPopulateMesh(vh);
            if (m_Mesh == null) m_Mesh = new Mesh { name = "UI Mesh" };
            vh.FillMesh(m_Mesh);
            canvasRenderer.SetMesh(m_Mesh);
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = GetPixelAdjustedRect();
            AddQuad(vh, r.xMin, r.yMin, r.xMax, r.yMax, new Rect(0, 0, 1, 1), color);
        }

        internal static void AddQuad(VertexHelper vh, float x0, float y0, float x1, float y1, Rect uv, Color32 c)
        {
            int i = vh.currentVertCount;
            vh.AddVert(new Vector3(x0, y0), c, new Vector2(uv.xMin, uv.yMin));
            vh.AddVert(new Vector3(x0, y1), c, new Vector2(uv.xMin, uv.yMax));
            vh.AddVert(new Vector3(x1, y1), c, new Vector2(uv.xMax, uv.yMax));
            vh.AddVert(new Vector3(x1, y0), c, new Vector2(uv.xMax, uv.yMin));
            vh.AddTriangle(i, i + 1, i + 2);
            vh.AddTriangle(i + 2, i + 3, i);
        }
    }

    /// <summary>
    /// Empty in this stub, so no stencil masking or RectMask2D clipping is applied to graphics
    /// below it, unlike Unity's MaskableGraphic.
    /// </summary>
    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        Sprite m_Sprite;
        Type m_Type;
        FillMethod m_FillMethod = FillMethod.Radial360;
        float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }
        public bool preserveAspect { get; set; }

        public override Texture mainTexture
        {
            get
            {
                if (m_Sprite != null && m_Sprite.texture != null) return m_Sprite.texture;
                return m_Material != null && m_Material.mainTexture != null ? m_Material.mainTexture : s_WhiteTexture;
            }
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = GetPixelAdjustedRect();
            Rect uv = new Rect(0, 0, 1, 1);
            if (m_Sprite != null && m_Sprite.texture != null && m_Sprite.texture.width > 0 && m_Sprite.texture.height > 0)
            {
                Rect tr = m_Sprite.rect;
                float w = m_Sprite.texture.width, h = m_Sprite.texture.height;
                uv = new Rect(tr.x / w, tr.y / h, tr.width / w, tr.height / h);
            }
            if (preserveAspect && m_Sprite != null && m_Sprite.rect.height > 0f && r.height > 0f)
            {
                float sa = m_Sprite.rect.width / m_Sprite.rect.height;
                if (r.width / r.height > sa) { float nw = r.height * sa; r.x += (r.width - nw) * 0.5f; r.width = nw; }
                else { float nh = r.width / sa; r.y += (r.height - nh) * 0.5f; r.height = nh; }
            }
            // Only Horizontal and Vertical fills, growing from the left or bottom edge, are cut
            // here; Sliced and Tiled types and the radial fills come out as one full quad, where
            // Unity draws nine-slice borders, tiles and radial wedges.
            if (m_Type == Type.Filled && m_FillAmount <= 0f) return;
            if (m_Type == Type.Filled && m_FillMethod == FillMethod.Horizontal)
            {
                r.width *= m_FillAmount;
                uv.width *= m_FillAmount;
            }
            else if (m_Type == Type.Filled && m_FillMethod == FillMethod.Vertical)
            {
                r.height *= m_FillAmount;
                uv.height *= m_FillAmount;
            }
            AddQuad(vh, r.xMin, r.yMin, r.xMax, r.yMax, uv, color);
        }
    }

    public class RawImage : MaskableGraphic
    {
        Texture m_Texture;
        Rect m_UVRect = new Rect(0, 0, 1, 1);

        public Texture texture { get { return m_Texture; } set { if (m_Texture == value) return; m_Texture = value; SetAllDirty(); } }

        public override Texture mainTexture
        {
            get
            {
                if (m_Texture != null) return m_Texture;
                return m_Material != null && m_Material.mainTexture != null ? m_Material.mainTexture : s_WhiteTexture;
            }
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = GetPixelAdjustedRect();
            AddQuad(vh, r.xMin, r.yMin, r.xMax, r.yMax, m_UVRect, color);
        }
    }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        Font m_Font;
        int m_FontSize = 14;
        FontStyle m_FontStyle;
        TextAnchor m_Alignment;

        public virtual string text { get { return m_Text; } set { value = value ?? ""; if (m_Text == value) return; m_Text = value; SetVerticesDirty(); } }
        public Font font { get { return m_Font != null ? m_Font : (m_Font = Font.Default); } set { m_Font = value; SetAllDirty(); } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; SetVerticesDirty(); } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; SetVerticesDirty(); } }
        public bool resizeTextForBestFit { get; set; }

        string[] Lines { get { return m_Text.Split('\n'); } }

        static float LineWidth(string line, int size)
        {
            float w = 0f;
            foreach (char c in line) w += Font.Advance(c, size);
            return w;
        }

        public virtual float preferredWidth
        {
            get
            {
                float w = 0f;
                foreach (var l in Lines) w = Mathf.Max(w, LineWidth(l, fontSize));
                return w;
            }
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = GetPixelAdjustedRect();
            int size = fontSize;
            // Best fit here steps down from fontSize toward 1 until the lines fit; Unity instead
            // picks a size between resizeTextMinSize and resizeTextMaxSize.
            if (resizeTextForBestFit)
                while (size > 1 && (preferredWidthAt(size) > r.width || Lines.Length * size * 1.15f > r.height)) size--;
            var lines = Lines;
            float lh = size * 1.15f;
            int a = (int)m_Alignment;
            float ax = (a % 3) * 0.5f, ay = (a / 3) * 0.5f;
            float top = r.yMax - (r.height - lines.Length * lh) * ay;
            for (int li = 0; li < lines.Length; li++)
            {
                float x = r.xMin + (r.width - LineWidth(lines[li], size)) * ax;
                float y = top - (li + 1) * lh;
                foreach (char c in lines[li])
                {
                    float adv = Font.Advance(c, size);
                    // Each visible character becomes a plain quad over the whole UV rect in the
                    // graphic's color, with a fixed line height of 1.15 times the size; Unity
                    // draws glyph images from the font's texture using the font's metrics.
                    if (!char.IsWhiteSpace(c)) AddQuad(vh, x, y, x + adv, y + size, new Rect(0, 0, 1, 1), color);
                    x += adv;
                }
            }
        }

        float preferredWidthAt(int size)
        {
            float w = 0f;
            foreach (var l in Lines) w = Mathf.Max(w, LineWidth(l, size));
            return w;
        }
    }

    /// <summary>
    /// This stub makes one static pass over every registered graphic under any canvas and orders
    /// hits by canvas sorting order, then hierarchy position; Unity's GraphicRaycaster tests only
    /// its own canvas's graphics and orders them by render depth.
    /// </summary>
    public class GraphicRaycaster : BaseRaycaster
    {
        static bool HasCanvasAbove(Transform t) { return Canvas.FindParentCanvas(t) != null; }

        static bool PassesFilters(Graphic g, Vector2 sp, Camera cam)
        {
            for (Transform t = g.transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var c in t.GetComponents<Component>())
                {
                    var b = c as Behaviour;
                    if (b != null && !b.enabled) continue;
                    var cv = c as Canvas;
                    if (cv != null && cv.overrideSorting) stop = true;
                    var f = c as ICanvasRaycastFilter;
                    if (f != null && !f.IsRaycastLocationValid(sp, cam)) return false;
                }
                if (stop) break;
            }
            return true;
        }

        static List<int> Order(Transform t)
        {
            var path = new List<int>();
            for (; t != null; t = t.parent) path.Insert(0, t.GetSiblingIndex());
            return path;
        }

        static int CompareOrder(List<int> a, List<int> b)
        {
            for (int i = 0; i < a.Count && i < b.Count; i++) if (a[i] != b[i]) return a[i].CompareTo(b[i]);
            return a.Count.CompareTo(b.Count);
        }

        internal static void RaycastGraphics(Vector2 sp, List<RaycastResult> results)
        {
            Canvas.DriveAll();
            Graphic.s_All.RemoveWhere(g => g == null);
            var hits = new List<KeyValuePair<RaycastResult, List<int>>>();
            foreach (var g in new List<Graphic>(Graphic.s_All))
            {
                if (!g.raycastTarget || !g.IsActive() || g.rectTransform == null) continue;
                Canvas cv = g.canvas;
                if (cv == null && HasCanvasAbove(g.transform)) continue;
                Camera cam = cv != null ? cv.EventCamera : null;
                Vector3 world;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, sp, cam)) continue;
                if (!PassesFilters(g, sp, cam)) continue;
                RectTransformUtility.ScreenPointToWorldPointInRectangle(g.rectTransform, sp, cam, out world);
                var rr = new RaycastResult
                {
                    gameObject = g.gameObject,
                    module = cv != null ? cv.GetComponent<GraphicRaycaster>() : null,
                    sortingOrder = cv != null ? cv.EffectiveSortingOrder : 0,
                    screenPosition = sp,
                    worldPosition = world,
                    distance = cam != null ? Vector3.Distance(cam.transform.position, world) : 0f,
                    camera = cam
                };
                hits.Add(new KeyValuePair<RaycastResult, List<int>>(rr, Order(g.transform)));
            }
            hits.Sort((a, b) =>
            {
                int c = b.Key.sortingOrder.CompareTo(a.Key.sortingOrder);
                return c != 0 ? c : CompareOrder(b.Value, a.Value);
            });
            for (int i = 0; i < hits.Count; i++)
            {
                var rr = hits[i].Key;
                rr.depth = hits.Count - i;
                rr.index = i;
                results.Add(rr);
            }
        }
    }
}
