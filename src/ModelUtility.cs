/*
 * Static helpers for point sets and meshes: 2D bounding corners, the combined size of all meshes
 * in an object's local space, float comparison with a tolerance, decimal rounding, 0-1 UV
 * generation, edge lists for a closed ring, and flattening coplanar 3D points to 2D. AddUV01
 * builds on GetMinPos and GetMaxPos; the other methods stand alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 模型与点集的工具方法
/// </summary>
public class ModelUtility
{
    /// <summary>
    /// 点集包围盒的最小角
    /// </summary>
    public static Vector2 GetMinPos(List<Vector2> points)
    {
        // An empty list returns (MaxValue, MaxValue) rather than failing.
        Vector2 minPos = new Vector2(float.MaxValue, float.MaxValue);
        for (int i = 0; i < points.Count; i++)
        {
            minPos = Vector2.Min(minPos, points[i]);
        }
        return minPos;
    }

    /// <summary>
    /// 点集包围盒的最大角
    /// </summary>
    public static Vector2 GetMaxPos(List<Vector2> points)
    {
        // An empty list returns (MinValue, MinValue).
        Vector2 maxPos = new Vector2(float.MinValue, float.MinValue);
        for (int i = 0; i < points.Count; i++)
        {
            maxPos = Vector2.Max(maxPos, points[i]);
        }
        return maxPos;
    }

    /// <summary>
    /// 物体所有网格在其自身坐标系下的尺寸（不含自身缩放）
    /// </summary>
    public static Vector3 GetMeshSize(GameObject go)
    {
        MeshFilter[] filters = go.GetComponentsInChildren<MeshFilter>();
        bool hasBounds = false;
        // hasBounds stops the union from starting with the default box at the origin, which would
        // otherwise always be included.
        Bounds total = new Bounds();
        for (int i = 0; i < filters.Length; i++)
        {
            Mesh mesh = filters[i].sharedMesh;
            // Null and empty meshes are skipped; if every mesh is skipped, the size is zero.
            if (mesh == null || mesh.vertexCount == 0)
            {
                continue;
            }
            Bounds b = mesh.bounds;
            // Bits 0, 1 and 2 of c pick min or max on x, y and z, so c = 5 (binary 101) is (max.x,
            // min.y, max.z); transforming all eight corners keeps rotated children fully inside
            // the box.
            for (int c = 0; c < 8; c++)
            {
                Vector3 corner = new Vector3((c & 1) == 0 ? b.min.x : b.max.x, (c & 2) == 0 ? b.min.y : b.max.y, (c & 4) == 0 ? b.min.z : b.max.z);
                // Child transforms are applied, and InverseTransformPoint removes go's own
                // position, rotation and scale.
                Vector3 local = go.transform.InverseTransformPoint(filters[i].transform.TransformPoint(corner));
                if (!hasBounds)
                {
                    total = new Bounds(local, Vector3.zero);
                    hasBounds = true;
                }
                else
                {
                    total.Encapsulate(local);
                }
            }
        }
        return total.size;
    }

    public static bool IsQual(float v1, float v2)
    {
        // The tolerance is absolute, so 1.0004 and 1.0 count as equal at any magnitude.
        return Mathf.Abs(v1 - v2) < 0.001f;
    }

    /// <summary>
    /// 保留num位小数
    /// </summary>
    public static float SaveDecimalNum(float value, int num)
    {
        // Halves round outward, e.g. 2.5 with num 0 gives 3, not the banker's 2.
        return (float)Math.Round(value, num, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// uv为点集在包围盒内的0-1坐标（keepRatio时两轴按较长边等比），uv2为原始坐标
    /// </summary>
    public static void AddUV01(List<Vector2> uv, List<Vector2> uv2, List<Vector2> points, bool keepRatio)
    {
        Vector2 min = GetMinPos(points);
        Vector2 size = GetMaxPos(points) - min;
        if (keepRatio)
        {
            // keepRatio uses the longer side for both axes, so a 4 x 2 set maps u to 0-1 and v to
            // 0-0.5.
            float max = Mathf.Max(size.x, size.y);
            size = new Vector2(max, max);
        }
        for (int i = 0; i < points.Count; i++)
        {
            Vector2 p = points[i] - min;
            // An axis with zero extent maps to 0 instead of dividing by zero.
            uv.Add(new Vector2(size.x > 0 ? p.x / size.x : 0, size.y > 0 ? p.y / size.y : 0));
            // Both lists are appended to, not cleared.
            uv2.Add(points[i]);
        }
    }

    /// <summary>
    /// 闭合顶点环的边：(0,1),(1,2)...(n-1,0)
    /// </summary>
    public static List<int> GetEdge(Vector3[] vertexs)
    {
        List<int> edges = new List<int>();
        for (int i = 0; i < vertexs.Length; i++)
        {
            edges.Add(i);
            // The modulo closes the ring: three vertices give 0,1, 1,2, 2,0; one vertex gives the
            // pair 0,0, and an empty array gives an empty list.
            edges.Add((i + 1) % vertexs.Length);
        }
        return edges;
    }

    /// <summary>
    /// 把一组共面的三维点展开到该平面内的二维坐标（以第一点为原点，第一条有效边为x轴）
    /// </summary>
    public static void Vec3ToVec2Valid(List<Vector3> points, List<Vector2> result)
    {
        if (points.Count == 0)
        {
            return;
        }
        Vector3 origin = points[0];
        Vector3 axisX = Vector3.zero;
        Vector3 axisY = Vector3.zero;
        // The search stops as soon as axisY is found.
        for (int i = 1; i < points.Count && axisY == Vector3.zero; i++)
        {
            Vector3 v = points[i] - origin;
            if (axisX == Vector3.zero)
            {
                // Points on top of the origin are skipped until one gives a direction for axisX.
                if (v.sqrMagnitude > 1e-12f)
                {
                    axisX = v.normalized;
                }
                continue;
            }
            // Points in line with axisX give a near-zero cross product and are skipped;
            // Cross(normal, axisX) is v's part perpendicular to axisX, so axisY points toward that
            // point's side.
            Vector3 normal = Vector3.Cross(axisX, v);
            if (normal.sqrMagnitude > 1e-12f)
            {
                axisY = Vector3.Cross(normal.normalized, axisX);
            }
        }
        // If all points lie in one line or coincide, axisY (or both axes) stays zero and those
        // coordinates come out 0; e.g. (0,0,0), (2,0,0), (0,0,3) give axisX (1,0,0), axisY (0,0,1)
        // and results (0,0), (2,0), (0,3).
        for (int i = 0; i < points.Count; i++)
        {
            Vector3 v = points[i] - origin;
            result.Add(new Vector2(Vector3.Dot(v, axisX), Vector3.Dot(v, axisY)));
        }
    }
}
