// Stand-in for UnityEngine.Mesh (Unity engine).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector4[] m_Tangents = new Vector4[0];
        Vector2[] m_Uv = new Vector2[0];
        Vector2[] m_Uv2 = new Vector2[0];
        Color[] m_Colors = new Color[0];
        List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

        public Mesh() { }

        public Bounds bounds { get; set; }
        public int vertexCount => m_Vertices.Length;
        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = Copy(value); }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = Copy(value); }
        public Vector2[] uv { get => (Vector2[])m_Uv.Clone(); set => m_Uv = Copy(value); }
        public Color[] colors { get => (Color[])m_Colors.Clone(); set => m_Colors = Copy(value); }

        public int subMeshCount
        {
            get => m_SubMeshes.Count;
            set
            {
                while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]);
                if (value >= 1 && m_SubMeshes.Count > value) m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value);
            }
        }

        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                foreach (var s in m_SubMeshes) all.AddRange(s);
                return all.ToArray();
            }
            set
            {
                m_SubMeshes = new List<int[]> { Copy(value) };
                RecalculateBounds();
            }
        }

        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        public void SetVertices(List<Vector3> v) { m_Vertices = v.ToArray(); }
        public void SetNormals(List<Vector3> v) { m_Normals = v.ToArray(); }

        public void SetUVs(int channel, List<Vector2> v)
        {
            // Only channels 0 and 1 are kept, and any other channel is dropped without error,
            // though Unity keeps up to eight UV channels.
            if (channel == 0) m_Uv = v.ToArray();
            else if (channel == 1) m_Uv2 = v.ToArray();
        }

        public void SetUVs(int channel, List<Vector3> v) => SetUVs(channel, v.ConvertAll(p => (Vector2)p));

        public void GetVertices(List<Vector3> v) { v.Clear(); v.AddRange(m_Vertices); }
        public void GetNormals(List<Vector3> v) { v.Clear(); v.AddRange(m_Normals); }
        /// <summary>
        /// Any channel other than 0 reads the second set, so GetUVs(3, list) returns what SetUVs(1,
        /// …) stored, where Unity would return channel 3's own data.
        /// </summary>
        public void GetUVs(int channel, List<Vector2> v) { v.Clear(); v.AddRange(channel == 0 ? m_Uv : m_Uv2); }
        public void GetUVs(int channel, List<Vector3> v) { v.Clear(); foreach (Vector2 p in channel == 0 ? m_Uv : m_Uv2) v.Add(p); }
        public void GetTriangles(List<int> tris, int submesh) { tris.Clear(); tris.AddRange(m_SubMeshes[submesh]); }

        public void SetTriangles(int[] tris, int submesh) => SetTriangles(tris, submesh, true);
        public void SetTriangles(List<int> tris, int submesh) => SetTriangles(tris.ToArray(), submesh, true);

        public void SetTriangles(int[] tris, int submesh, bool calculateBounds)
        {
            if (submesh >= m_SubMeshes.Count) subMeshCount = submesh + 1;
            m_SubMeshes[submesh] = Copy(tris);
            if (calculateBounds) RecalculateBounds();
        }

        public void Clear() => Clear(true);

        /// <summary>
        /// keepVertexLayout is ignored, and both overloads reset every array, the submeshes and the
        /// bounds alike.
        /// </summary>
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Tangents = new Vector4[0];
            m_Uv = new Vector2[0]; m_Uv2 = new Vector2[0]; m_Colors = new Color[0];
            m_SubMeshes = new List<int[]> { new int[0] };
            bounds = new Bounds();
        }

        internal MeshFilter owner;

        internal Mesh Clone()
        {
            var m = (Mesh)MemberwiseClone();
            m.m_SubMeshes = new List<int[]>(m_SubMeshes);
            m.owner = null;
            return m;
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (var v in m_Vertices)
            {
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            foreach (var s in m_SubMeshes)
                for (int i = 0; i + 2 < s.Length; i += 3)
                {
                    Vector3 a = m_Vertices[s[i]], b = m_Vertices[s[i + 1]], c = m_Vertices[s[i + 2]];
                    Vector3 f = Vector3.Cross(b - a, c - a);
                    n[s[i]] += f; n[s[i + 1]] += f; n[s[i + 2]] += f;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        public void RecalculateTangents()
        {
            var t = new Vector4[m_Vertices.Length];
            if (m_Uv.Length == m_Vertices.Length)
                foreach (var s in m_SubMeshes)
                    for (int i = 0; i + 2 < s.Length; i += 3)
                    {
                        int i0 = s[i], i1 = s[i + 1], i2 = s[i + 2];
                        Vector3 e1 = m_Vertices[i1] - m_Vertices[i0], e2 = m_Vertices[i2] - m_Vertices[i0];
                        Vector2 d1 = m_Uv[i1] - m_Uv[i0], d2 = m_Uv[i2] - m_Uv[i0];
                        float r = d1.x * d2.y - d2.x * d1.y;
                        if (Mathf.Abs(r) < 1e-12f) continue;
                        Vector3 dir = (e1 * d2.y - e2 * d1.y) / r;
                        foreach (int k in new[] { i0, i1, i2 }) t[k] += new Vector4(dir.x, dir.y, dir.z, 0);
                    }
            for (int i = 0; i < t.Length; i++)
            {
                Vector3 n = i < m_Normals.Length ? m_Normals[i] : Vector3.zero;
                Vector3 d = new Vector3(t[i].x, t[i].y, t[i].z);
                d = (d - n * Vector3.Dot(n, d)).normalized;
                // w is always 1 here. Unity stores the UV handedness in w as 1 or -1, so a
                // mirrored UV layout still gets 1 in this stub.
                t[i] = new Vector4(d.x, d.y, d.z, 1f);
            }
            m_Tangents = t;
        }
    }
}
