/*
 * Draws a filled polygon on a UI canvas from a serialized list of 2D points, and only accepts
 * pointer hits inside that polygon. OnPopulateMesh turns each point into a colored vertex, in list
 * order, and uses PlaneTriangle's indices into that same order. Changing the texture or the points
 * marks the graphic dirty, so Unity rebuilds the mesh. Before the inside test, raycasts convert
 * each point according to the current draw mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;




public class UILineMesh : MaskableGraphic,ICanvasRaycastFilter {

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

            // A null assignment stores the white texture, so once this setter runs, mainTexture no
            // longer falls back to the material's texture.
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
            // The graphic is marked dirty on every read, so callers can edit the returned list in
            // place and still get a redraw, at the cost of a rebuild after any read.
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
        // With no points the cleared mesh stays empty and nothing is drawn.
        if (points == null || points.Count <= 0)
            return;

        for (int i = 0; i < points.Count; i++)
        {
            UIVertex v = new UIVertex();
            v.color = color;
            v.position = points[i];
            vh.AddVert(v);
        }

        // The triangulation gets the points in the order the vertices were added, so each returned
        // index names the matching vertex; the indices are read three at a time.
        PlaneTriangle triangle = new PlaneTriangle(points.ToArray());
        var indics = triangle.Triangulate();
        for(int i =0; i < indics.Length; i+=3)
        {
            //三角形的向顶点也要按照顺时针添加
            vh.AddTriangle(indics[i], indics[i+1], indics[i+2]);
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
            // Points are converted only in these two draw modes; in any other mode they are
            // skipped, which leaves fewer points for the inside test.
            if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.PointLine)
            {
              
                result.Add(PointLineManage.LinePointToPoint(points[i]));
            }
            else if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide)
            {
                result.Add(DivideManage.LinePointToPoint(points[i]));
            }
          
        }
        if (MathUtility.InPolygon(sp, result))
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
