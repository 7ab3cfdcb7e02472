/*
 * Draws a textured, filled polygon on a UI canvas from serialized 2D points with optional
 * per-point UVs, and only accepts pointer hits inside that polygon. OnPopulateMesh adds one vertex
 * per point in list order, triangulates the same array with PlaneTriangle, and uses its indices
 * directly. UVs come from the uv list when its count equals the point count. Otherwise each point
 * is mapped to its relative position within the points' bounding box. Setting or reading the
 * points, the uvs or the texture marks the graphic dirty so Unity rebuilds it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMeshPlane : MaskableGraphic,ICanvasRaycastFilter
{
    [SerializeField]
    Texture m_Texture;

    #region properties

    public override Texture mainTexture
    {
        get
        {
            Texture tex;
            if (m_Texture == null)
            {
                if (material != null)
                    tex = material.mainTexture;
                else
                    tex = s_WhiteTexture;
            }
            else
                tex = m_Texture;

            return tex;
        }
    }

    /// <summary>
    /// 图片
    /// </summary>
    public Texture texture
    {
        get
        {
            return m_Texture;
        }
        set
        {
            if (m_Texture == value)
                return;

            // A null value stores the white texture, so after any set, mainTexture stops falling
            // back to the material's texture.
            if (value != null)
                m_Texture = value;
            else
                m_Texture = s_WhiteTexture;
            SetVerticesDirty();
            SetMaterialDirty();
        }
    }
    [SerializeField]
    List<Vector2> points = new List<Vector2>();

    /// <summary>
    /// 点
    /// </summary>
    public List<Vector2> Points
    {
        get
        {
            // The graphic is marked dirty on every read, so in-place edits to the returned list
            // still trigger a rebuild.
            SetVerticesDirty();
            SetMaterialDirty();
            return points;
        }
        set
        {
            if (value == null)
                return;

            points = value;
            SetVerticesDirty();
            SetMaterialDirty();
        }
    }
    [SerializeField]
    List<Vector2> uv0 = new List<Vector2>();
    public List<Vector2> uvs
    {
        get
        {
            SetVerticesDirty();
            SetMaterialDirty();
            return uv0;
        }
        set
        {
            // An empty list is ignored, so the stored UVs stop applying only when their count no
            // longer equals the point count.
            if (value == null || value.Count==0)
                return;

            uv0 = value;
            SetVerticesDirty();
            SetMaterialDirty();
        }
    }
    void Update()
    {

    }


    #endregion

    #region inherited

    protected override void UpdateGeometry()
    {
        base.UpdateGeometry();
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
        if (points == null || points.Count <= 0)
            return;
        //计算最大最小位置
        Vector2 minPos = MinPos(points);
        Vector2 maxPos = MaxPos(points);
        // Width and height of the bounding box, used below to normalize the default UVs.
        float lenX = Mathf.Abs(maxPos.x - minPos.x);
        float lenY = Mathf.Abs(maxPos.y - minPos.y);
        for (int i = 0; i < points.Count; i++)
        {
            UIVertex v = new UIVertex();
            v.color = color;
            v.position = points[i];
            Vector2 ptV = points[i] - minPos;
            if (uv0.Count == points.Count)
            {
                v.uv0 = uv0[i];
            }
            else
            {
                // Example: points (0,0), (100,0), (100,50) give min (0,0) and max (100,50), so
                // (100,0) maps to UV (1,0) and (100,50) to (1,1).
                v.uv0 = new Vector2(Mathf.Clamp01(ptV.x / lenX), Mathf.Clamp01(ptV.y / lenY));
            }
            vh.AddVert(v);
        }

        // The vertices were added in this same order, so the returned indices address them
        // directly, three per triangle.
        PlaneTriangle triangle = new PlaneTriangle(points.ToArray());
        var indics = triangle.Triangulate();
        for (int i = 0; i < indics.Length; i += 3)
        {
            //三角形的顶点要按照顺时针添加
            vh.AddTriangle(indics[i], indics[i + 1], indics[i + 2]);
        }

    }
    #endregion
    /// <summary>
    /// 规定点击有效区域
    /// 射线碰撞检测要启用
    /// </summary>
    bool ICanvasRaycastFilter.IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        List<Vector2> result = new List<Vector2>();
        for (int i = 0; i < points.Count; i++)
        {
            // Unlike UILineMesh, this converts every point with PointLineManage regardless of draw
            // mode before the inside test.
            result.Add(PointLineManage.LinePointToPoint(points[i]));
        }
        if (MathUtility.InPolygon(new Vector2(sp.x,sp.y), result))
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    #region 求最值
    
    /// <summary>
    /// 最小坐标值
    /// </summary>
    private Vector2 MinPos(List<Vector2> points)
    {
        // Seeding from the first point needs at least one point; OnPopulateMesh returns early on
        // an empty list before calling this.
        Vector2 min = points[0];
        for(int i = 1; i < points.Count; i++)
        {
            Vector2 pt = points[i];
            // x ends as the smallest x and y as the smallest y, each over all points.
            if (pt.x < min.x)
            {
                min = new Vector2(pt.x, min.y);
            }
            if (pt.y < min.y)
            {
                min = new Vector2(min.x, pt.y);
            }
        }
        return min;
    }

    /// <summary>
    /// 最大坐标值
    /// </summary>
    private Vector2 MaxPos(List<Vector2> points)
    {
        // Needs at least one point, as MinPos does; the same early return in OnPopulateMesh
        // guarantees it.
        Vector2 max = points[0];
        for (int i = 1; i < points.Count; i++)
        {
            Vector2 pt = points[i];
            // This mirrors MinPos: x is the largest x and y the largest y.
            if (pt.x > max.x)
            {
                max = new Vector2(pt.x, max.y);
            }
            if (pt.y > max.y)
            {
                max = new Vector2(max.x, pt.y);
            }
        }
        return max;
    }
    #endregion
}
