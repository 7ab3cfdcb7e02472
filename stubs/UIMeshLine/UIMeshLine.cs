// Stand-in for UIMeshLine (UI line graphic package): a polyline drawn as a strip of quads, solid or dotted.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LinePoint
{
    public Vector2 point;

    public LinePoint(Vector2 point)
    {
        this.point = point;
    }
}

public class UIMeshLine : MaskableGraphic
{
    [SerializeField] List<LinePoint> m_Points = new List<LinePoint>();
    [SerializeField] float m_Width = 1f;
    [SerializeField] bool m_Dotted;
    [SerializeField] Texture m_Texture;
    readonly List<Vector2> m_Built = new List<Vector2>();

    public List<LinePoint> Points { get { return m_Points; } }
    public float Width { get { return m_Width; } set { m_Width = value; SetVerticesDirty(); } }
    public bool BDottedLine { get { return m_Dotted; } set { m_Dotted = value; SetVerticesDirty(); } }
    public Texture texture { get { return m_Texture; } set { m_Texture = value; SetMaterialDirty(); } }
    public override Texture mainTexture { get { return m_Texture != null ? m_Texture : s_WhiteTexture; } }

    public int GetPointCount()
    {
        return m_Points.Count;
    }

    public void SetPointPosition(int index, Vector2 position)
    {
        m_Points[index].point = position;
        SetVerticesDirty();
    }

    void LateUpdate()
    {
        bool changed = m_Built.Count != m_Points.Count;
        for (int i = 0; !changed && i < m_Points.Count; i++) changed = m_Points[i].point != m_Built[i];
        if (changed) SetVerticesDirty();
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
        m_Built.Clear();
        foreach (var p in m_Points) m_Built.Add(p.point);
        if (m_Built.Count < 2) return;
        float total = 0f;
        for (int i = 1; i < m_Built.Count; i++) total += Vector2.Distance(m_Built[i - 1], m_Built[i]);
        if (total <= 0f) return;
        if (m_Dotted) AddDashes(vh, total);
        else AddStrip(vh, total);
    }

    // One strip with mitred joins; u runs along the line, v across it.
    void AddStrip(VertexHelper vh, float total)
    {
        float half = m_Width * 0.5f, along = 0f;
        for (int i = 0; i < m_Built.Count; i++)
        {
            Vector2 n = JoinNormal(i);
            if (i > 0) along += Vector2.Distance(m_Built[i - 1], m_Built[i]);
            float u = along / total;
            vh.AddVert(m_Built[i] - n * half, color, new Vector2(u, 0f));
            vh.AddVert(m_Built[i] + n * half, color, new Vector2(u, 1f));
            if (i > 0)
            {
                int k = vh.currentVertCount - 4;
                vh.AddTriangle(k, k + 1, k + 3);
                vh.AddTriangle(k + 3, k + 2, k);
            }
        }
    }

    Vector2 JoinNormal(int i)
    {
        Vector2 prev = i > 0 ? Normal(m_Built[i - 1], m_Built[i]) : Vector2.zero;
        Vector2 next = i < m_Built.Count - 1 ? Normal(m_Built[i], m_Built[i + 1]) : Vector2.zero;
        if (prev == Vector2.zero) return next;
        if (next == Vector2.zero) return prev;
        Vector2 n = (prev + next).normalized;
        float cos = Vector2.Dot(n, prev);
        return cos > 0.5f ? n / cos : n * 2f;
    }

    static Vector2 Normal(Vector2 a, Vector2 b)
    {
        Vector2 d = (b - a).normalized;
        return new Vector2(-d.y, d.x);
    }

    // Dashes three widths long with gaps of the same length, each its own quad.
    void AddDashes(VertexHelper vh, float total)
    {
        float dash = Mathf.Max(m_Width, 1f) * 3f, half = m_Width * 0.5f, along = 0f;
        for (int i = 1; i < m_Built.Count; i++)
        {
            Vector2 a = m_Built[i - 1], b = m_Built[i];
            float len = Vector2.Distance(a, b);
            if (len <= 0f) continue;
            Vector2 d = (b - a) / len, n = new Vector2(-d.y, d.x) * half;
            float s = 0f;
            while (s < len)
            {
                float phase = (along + s) % (dash * 2f);
                float step = Mathf.Min(len - s, (phase < dash ? dash : dash * 2f) - phase);
                if (phase < dash)
                {
                    Vector2 p0 = a + d * s, p1 = a + d * (s + step);
                    float u0 = (along + s) / total, u1 = (along + s + step) / total;
                    int k = vh.currentVertCount;
                    vh.AddVert(p0 - n, color, new Vector2(u0, 0f));
                    vh.AddVert(p0 + n, color, new Vector2(u0, 1f));
                    vh.AddVert(p1 + n, color, new Vector2(u1, 1f));
                    vh.AddVert(p1 - n, color, new Vector2(u1, 0f));
                    vh.AddTriangle(k, k + 1, k + 2);
                    vh.AddTriangle(k + 2, k + 3, k);
                }
                s += step;
            }
            along += len;
        }
    }
}
