/*
 * Triangulates a simple 2D polygon by ear clipping. The constructor keeps the point array, and
 * Triangulate returns indices into it. Triangulate first orders a ring of indices
 * counter-clockwise using SignedArea. It then cuts convex ears that IsEar accepts, and falls back
 * to a fan once a whole sweep finds no ear. Reversing the output at the end makes every triangle
 * clockwise. SignedArea is static, and PolygnModel.AddSide also calls it to find the direction of
 * a ring.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 平面简单多边形三角化（耳切法），输出的每个三角形均为顺时针
/// </summary>
public class PlaneTriangle
{
    /// <summary>
    /// Holds the caller's array reference itself, not a copy, so changing the array before
    /// Triangulate changes the result.
    /// </summary>
    private Vector2[] m_points;

    public PlaneTriangle(Vector2[] points)
    {
        m_points = points;
    }

    public int[] Triangulate()
    {
        List<int> indices = new List<int>();
        int n = m_points.Length;
        if (n < 3)
        {
            return indices.ToArray();
        }
        // 按逆时针排列顶点索引，剪下的耳朵为逆时针，最后整体反转为顺时针
        List<int> ring = new List<int>();
        // Zero area, as with collinear points, counts as clockwise, so the ring is reversed.
        bool ccw = SignedArea(m_points) > 0;
        for (int i = 0; i < n; i++)
        {
            // A clockwise input of 4 points gives the ring 3, 2, 1, 0.
            ring.Add(ccw ? i : n - 1 - i);
        }
        // Counts the ear tests allowed without a cut. It is reset after every cut, so two full
        // sweeps with no ear trigger the fan fallback.
        int guard = 2 * ring.Count;
        int v = 0;
        while (ring.Count > 2)
        {
            if (guard-- <= 0)
            {
                // 退化或自交的多边形：剩余部分按扇形输出
                for (int i = 1; i < ring.Count - 1; i++)
                {
                    indices.Add(ring[0]);
                    indices.Add(ring[i]);
                    indices.Add(ring[i + 1]);
                }
                break;
            }
            int count = ring.Count;
            // Neighbours wrap around the ring: with count 5 and v 0, u is 4 and w is 1.
            int u = (v + count - 1) % count;
            int w = (v + 1) % count;
            if (IsEar(ring, u, v, w))
            {
                indices.Add(ring[u]);
                indices.Add(ring[v]);
                indices.Add(ring[w]);
                // After the removal the next vertex moves into index v, so v is kept; it wraps to
                // 0 only when v was the last index.
                ring.RemoveAt(v);
                guard = 2 * ring.Count;
                if (v >= ring.Count)
                {
                    v = 0;
                }
            }
            else
            {
                v = (v + 1) % count;
            }
        }
        // Reversing the flat list reverses each aligned triplet, which turns the counter-clockwise
        // ears clockwise.
        indices.Reverse();
        return indices.ToArray();
    }

    /// <summary>
    /// 有向面积，逆时针为正（PolygnModel也用它判断环的方向）
    /// </summary>
    public static float SignedArea(IList<Vector2> points)
    {
        float area = 0;
        for (int i = 0; i < points.Count; i++)
        {
            Vector2 a = points[i];
            Vector2 b = points[(i + 1) % points.Count];
            // Shoelace term. For the square (0,0), (1,0), (1,1), (0,1) the terms sum to 2, giving
            // an area of +1.
            area += a.x * b.y - b.x * a.y;
        }
        return area * 0.5f;
    }

    private static float Cross(Vector2 a, Vector2 b, Vector2 c)
    {
        return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
    }

    /// <summary>
    /// u-v-w是凸角，且环上其余顶点都不在该三角形内（含边上）
    /// </summary>
    private bool IsEar(List<int> ring, int u, int v, int w)
    {
        Vector2 a = m_points[ring[u]];
        Vector2 b = m_points[ring[v]];
        Vector2 c = m_points[ring[w]];
        // In a counter-clockwise ring a convex corner has a positive cross product, so reflex and
        // collinear corners are rejected.
        if (Cross(a, b, c) <= Mathf.Epsilon)
        {
            return false;
        }
        for (int i = 0; i < ring.Count; i++)
        {
            if (i == u || i == v || i == w)
            {
                continue;
            }
            Vector2 p = m_points[ring[i]];
            // Duplicates of the corner points are skipped so repeated vertices don't block an ear.
            if (p == a || p == b || p == c)
            {
                continue;
            }
            // All three cross products non-negative means p is inside the triangle or on its edge.
            if (Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0)
            {
                return false;
            }
        }
        return true;
    }
}
