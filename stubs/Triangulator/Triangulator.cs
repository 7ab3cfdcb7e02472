// Stand-in for the polygon triangulator (Sebastian.Geometry): ear clipping of a hull with holes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sebastian.Geometry
{
    public class Polygon
    {
        public readonly Vector2[] points;
        internal readonly int[][] rings;

        public Polygon(Vector2[] hull, Vector2[][] holes)
        {
            holes = holes ?? new Vector2[0][];
            int count = hull.Length;
            foreach (var h in holes) count += h.Length;
            points = new Vector2[count];
            rings = new int[holes.Length + 1][];
            int next = 0;
            for (int r = 0; r < rings.Length; r++)
            {
                Vector2[] src = r == 0 ? hull : holes[r - 1];
                rings[r] = new int[src.Length];
                for (int i = 0; i < src.Length; i++)
                {
                    points[next] = src[i];
                    rings[r][i] = next++;
                }
            }
        }
    }

    public class Triangulator
    {
        readonly Polygon polygon;
        readonly Vector2[] pts;

        public Triangulator(Polygon polygon)
        {
            this.polygon = polygon;
            pts = polygon.points;
        }

        // Triangles index polygon.points; clockwise in the XY plane when isFace, else anticlockwise.
        public int[] Triangulate(bool isFace)
        {
            var ring = new List<int>(polygon.rings[0]);
            if (ring.Count < 3) return new int[0];
            if (Area(ring) < 0) ring.Reverse();

            var holes = new List<List<int>>();
            for (int r = 1; r < polygon.rings.Length; r++)
            {
                if (polygon.rings[r].Length < 3) continue;
                var hole = new List<int>(polygon.rings[r]);
                if (Area(hole) > 0) hole.Reverse();
                holes.Add(hole);
            }
            holes.Sort((a, b) => MaxX(b).CompareTo(MaxX(a)));
            foreach (var hole in holes) Bridge(ring, hole);

            var tris = EarClip(ring);
            if (isFace)
                for (int i = 0; i < tris.Count; i += 3) { int t = tris[i + 1]; tris[i + 1] = tris[i + 2]; tris[i + 2] = t; }
            return tris.ToArray();
        }

        double Area(List<int> ring)
        {
            double a = 0;
            for (int i = 0; i < ring.Count; i++)
            {
                Vector2 p = pts[ring[i]], q = pts[ring[(i + 1) % ring.Count]];
                a += (double)p.x * q.y - (double)q.x * p.y;
            }
            return a * 0.5;
        }

        float MaxX(List<int> ring)
        {
            float m = float.MinValue;
            foreach (int i in ring) m = Math.Max(m, pts[i].x);
            return m;
        }

        static double Cross(Vector2 o, Vector2 a, Vector2 b) => ((double)a.x - o.x) * ((double)b.y - o.y) - ((double)a.y - o.y) * ((double)b.x - o.x);

        static bool InTriangle(Vector2 p, Vector2 a, Vector2 b, Vector2 c)
        {
            double d1 = Cross(a, b, p), d2 = Cross(b, c, p), d3 = Cross(c, a, p);
            bool neg = d1 < 0 || d2 < 0 || d3 < 0, pos = d1 > 0 || d2 > 0 || d3 > 0;
            return !(neg && pos);
        }

        Vector2 At(List<int> ring, int pos) => pts[ring[(pos % ring.Count + ring.Count) % ring.Count]];

        // Whether p lies in the interior angle of the anticlockwise ring at position pos.
        bool InCone(List<int> ring, int pos, Vector2 p)
        {
            Vector2 a = At(ring, pos - 1), v = At(ring, pos), b = At(ring, pos + 1);
            bool left1 = Cross(a, v, p) >= 0, left2 = Cross(v, b, p) >= 0;
            return Cross(a, v, b) >= 0 ? left1 && left2 : left1 || left2;
        }

        // Joins a clockwise hole to the anticlockwise ring through its rightmost vertex.
        void Bridge(List<int> ring, List<int> hole)
        {
            int mi = 0;
            for (int i = 1; i < hole.Count; i++) if (pts[hole[i]].x > pts[hole[mi]].x) mi = i;
            Vector2 m = pts[hole[mi]];

            int edge = -1;
            double bestX = double.MaxValue;
            for (int i = 0; i < ring.Count; i++)
            {
                Vector2 a = At(ring, i), b = At(ring, i + 1);
                if (Math.Min(a.y, b.y) > m.y || Math.Max(a.y, b.y) < m.y) continue;
                double x = a.y == b.y ? Math.Min(a.x, b.x) : a.x + ((double)m.y - a.y) * ((double)b.x - a.x) / ((double)b.y - a.y);
                if (x < m.x || x >= bestX) continue;
                bestX = x;
                edge = i;
            }
            if (edge < 0) return;

            Vector2 hit = new Vector2((float)bestX, m.y);
            Vector2 e0 = At(ring, edge), e1 = At(ring, edge + 1);
            int pPos = e0.x > e1.x ? edge : (edge + 1) % ring.Count;
            if (hit == e0) pPos = edge;
            else if (hit == e1) pPos = (edge + 1) % ring.Count;
            else
            {
                Vector2 p = pts[ring[pPos]];
                double bestTan = double.MaxValue, bestDist = double.MaxValue;
                for (int j = 0; j < ring.Count; j++)
                {
                    Vector2 v = pts[ring[j]];
                    if (j == pPos || v == p || Cross(At(ring, j - 1), v, At(ring, j + 1)) >= 0) continue;
                    if (!InTriangle(v, m, hit, p) || !InCone(ring, j, m)) continue;
                    double tan = Math.Abs(v.y - m.y) / Math.Max(1e-12, v.x - m.x), dist = (v - m).sqrMagnitude;
                    if (tan < bestTan || (tan == bestTan && dist < bestDist)) { bestTan = tan; bestDist = dist; pPos = j; }
                }
            }

            var splice = new List<int>(hole.Count + 2);
            for (int k = 0; k <= hole.Count; k++) splice.Add(hole[(mi + k) % hole.Count]);
            splice.Add(ring[pPos]);
            ring.InsertRange(pPos + 1, splice);
        }

        List<int> EarClip(List<int> ring)
        {
            var idx = new List<int>(ring);
            var tris = new List<int>();
            int i = 0;
            while (idx.Count > 3)
            {
                int n = idx.Count;
                bool clipped = false;
                for (int c = 0; c < n && !clipped; c++, i = (i + 1) % n)
                {
                    if (!IsEar(idx, i)) continue;
                    tris.Add(idx[(i + n - 1) % n]); tris.Add(idx[i]); tris.Add(idx[(i + 1) % n]);
                    idx.RemoveAt(i);
                    clipped = true;
                }
                if (clipped) { i = i % idx.Count; continue; }
                int flat = FindFlat(idx);
                if (flat >= 0) { idx.RemoveAt(flat); i = 0; continue; }
                tris.Add(idx[(i + n - 1) % n]); tris.Add(idx[i]); tris.Add(idx[(i + 1) % n]);
                idx.RemoveAt(i);
                i = i % idx.Count;
            }
            if (idx.Count == 3 && Cross(pts[idx[0]], pts[idx[1]], pts[idx[2]]) != 0)
            {
                tris.Add(idx[0]); tris.Add(idx[1]); tris.Add(idx[2]);
            }
            return tris;
        }

        bool IsEar(List<int> idx, int i)
        {
            int n = idx.Count;
            Vector2 a = pts[idx[(i + n - 1) % n]], v = pts[idx[i]], b = pts[idx[(i + 1) % n]];
            if (Cross(a, v, b) <= 0) return false;
            for (int k = 0; k < n; k++)
            {
                Vector2 p = pts[idx[k]];
                if (p == a || p == v || p == b) continue;
                if (InTriangle(p, a, v, b)) return false;
            }
            return true;
        }

        int FindFlat(List<int> idx)
        {
            int n = idx.Count;
            for (int i = 0; i < n; i++)
                if (Math.Abs(Cross(pts[idx[(i + n - 1) % n]], pts[idx[i]], pts[idx[(i + 1) % n]])) < 1e-9) return i;
            return -1;
        }
    }
}
