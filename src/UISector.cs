/*
 * Draws a circular sector, either a pie slice or a ring segment, as a UI graphic, and limits
 * pointer hits to the drawn shape. OnPopulateMesh builds one triangle (filled) or one quad (ring)
 * per segment up to FillAngle. It then copies the triangle-stream vertex positions into m_points,
 * which IsRaycastLocationValid tests with MathUtility.InPolygon. Setting FillAngle or the texture
 * marks the vertices dirty so the mesh is rebuilt. The uv table is filled only in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 扇形UI。
/// </summary>
public class UISector :MaskableGraphic, ICanvasRaycastFilter
{

    [SerializeField] Texture m_Texture;

    [SerializeField]
    [Range(0, 360)]
    private float fillAngle;
    /// <summary>
    /// 控制扇形的角度，范围0-360。
    /// </summary>
    public float FillAngle
    {
        get { return fillAngle; }
        // No clamping is done here; the Range attribute limits only the inspector.
        set { fillAngle = value; SetVerticesDirty(); }
    }

    public override Texture mainTexture
    {
        get
        {
            // Falls back to the white texture so an untextured sector still shows its vertex
            // color.
            return m_Texture == null ? s_WhiteTexture : m_Texture;
        }
    }

    public Texture texture
    {
        get
        {
            return m_Texture;
        }

        set
        {
            // Assigning the same texture skips the mesh and material rebuild.
            if (m_Texture == value)
                return;

            m_Texture = value;
            SetVerticesDirty();
            SetMaterialDirty();
        }
    }

    #region Variables  
    /// <summary>
    /// When true, each segment is a triangle to the centre; when false, it is a quad of the ring
    /// between the outer and inner radius.
    /// </summary>
    public bool fill = true;
    /// <summary>  
    /// 内外边距  
    /// </summary>  
    public int thickness = 5;
    /// <summary>  
    /// 扇形图形平滑度  
    /// </summary>  
    [Range(0, 360)]
    public int segments = 360;
    #endregion

    /// <summary>
    /// 圆形UI射线检测需要的点集
    /// </summary>
    private List<Vector2> m_points = new List<Vector2>();
    /// <summary>
    /// These buffers are reused for every segment instead of being allocated inside the loop.
    /// </summary>
    UIVertex[] uiVertices = new UIVertex[4];
    Vector2[] uvs = new Vector2[12];

    /// <summary>
    /// 四个点，分别对应，内部顶点、外部顶点、内部uv、外部uv
    /// </summary>
    Vector2[] pos = new Vector2[4];

    public bool isRayCast=false;


    protected override void Start()
    {
        // Entries 0-3 are the uvs for middle segments, 4-7 for the first segment and 8-11 for the
        // last.
        uvs[0] = new Vector2(0.2f, 1);
        uvs[1] = new Vector2(0.8f, 1);
        uvs[2] = new Vector2(0.8f, 0);
        uvs[3] = new Vector2(0.2f, 0);

        uvs[4] = new Vector2(0, 1);
        uvs[5] = new Vector2(0.5f, 1);
        uvs[6] = new Vector2(0, 0);
        uvs[7] = new Vector2(0, 0);
        uvs[8] = new Vector2(0.5f, 1);
        uvs[9] = new Vector2(1, 1);
        uvs[10] = new Vector2(1, 0);
        uvs[11] = new Vector2(0.5f, 0);

    }


    /// <summary>  
    /// 绘制  
    /// </summary>  
    protected override void OnPopulateMesh(VertexHelper vertexHelper)
    {
        // With a centred pivot and a width of 100, this is -50. The negative radius puts angle 0
        // at the left of the centre, and growing angles move the points downward.
        float radius = -base.rectTransform.pivot.x * base.rectTransform.rect.width;//外径  
        // The inner ring sits thickness units closer to the centre: -50 + 5 = -45.
        float innerRadius = -base.rectTransform.pivot.x * base.rectTransform.rect.width + thickness;//内径  
        float totalAngle = 360;//总角度  
        float segAngle = totalAngle / segments;//每段角度  
        float f = (float)fillAngle / totalAngle;//比例  
        // Example: 360 segments and a fillAngle of 90 give segAngle 1, f 0.25 and (int)(361 *
        // 0.25) = 90, so the loop below runs 89 times and ends at 89 degrees.
        int drawSegments = (int)((segments + 1) * f);//有效的绘制段数  

        vertexHelper.Clear();//清除  

        float posX = radius * Mathf.Cos(0);//外径起始x坐标  
        float posY = radius * Mathf.Sin(0);//外径起始y坐标  
        Vector2 firstVertex = new Vector2(posX, posY);//外径起始坐标  
        posX = innerRadius * Mathf.Cos(0);//内径起始x坐标  
        posY = innerRadius * Mathf.Sin(0);//内径起始y坐标 
        Vector2 secondVertex = new Vector2(posX, posY);//内径起始坐标  

        //一段只有一个纹理，无需判空  
        for (int i = 0; i < (drawSegments - 1); i++)
        {
            //获取角度，转换为弧度制  
            float angle = Mathf.Deg2Rad * ((i + 1) * segAngle);
            //计算角度的余弦值和正弦值  
            float cosValue = Mathf.Cos(angle);
            float sinValue = Mathf.Sin(angle);

            //计算需要的四个顶点和四个纹理坐标  
            pos[0] = firstVertex;
            pos[1] = new Vector2(radius * cosValue, radius * sinValue);
            if (fill)
            {
                // In fill mode the third corner is the centre, and pos[3] is not added to the
                // mesh.
                pos[2] = Vector2.zero;
                pos[3] = Vector2.zero;
            }
            else
            {
                pos[2] = new Vector2(innerRadius * cosValue, innerRadius * sinValue);
                pos[3] = secondVertex;
            }
            for (int j = 0; j < 4; j++)
            {
                uiVertices[j].color = color;
                uiVertices[j].position = pos[j];
                // The first and last segments take their own uv sets; all others use the middle
                // set.
                if (i == 0)
                    uiVertices[j].uv0 = uvs[4 + j];
                else if (i == (drawSegments - 2))
                    uiVertices[j].uv0 = uvs[8 + j];
                else
                    uiVertices[j].uv0 = uvs[j];
            }

            //添加UI图形顶点数据，创建图形  
            int index = vertexHelper.currentVertCount;
            vertexHelper.AddVert(uiVertices[0]);
            vertexHelper.AddVert(uiVertices[1]);
            vertexHelper.AddVert(uiVertices[2]);
            // The first triangle joins the previous outer point, the third corner and the new
            // outer point; ring mode adds a second triangle to close the quad with the previous
            // inner point.
            vertexHelper.AddTriangle(index, index + 2, index + 1);
            if (!fill)
            {
                vertexHelper.AddVert(uiVertices[3]);
                vertexHelper.AddTriangle(index, index + 3, index + 2);
            }

            //上一个顶点坐标数据  
            firstVertex = pos[1];
            secondVertex = pos[2];
        }
        //清空点集，用于射线检测  
        m_points.Clear();
        //以流的形式存取笔划过程中产生的准备为UI图形的顶点  
        List<UIVertex> first = new List<UIVertex>();
        // GetUIVertexStream expands the indexed triangles into three entries per triangle, so
        // m_points holds every triangle's corners, with shared corners repeated.
        vertexHelper.GetUIVertexStream(first);
        //存取顶点坐标  
        foreach (UIVertex vertex in first)
        {

            m_points.Add(vertex.position);

        }
    }

    /// <summary>  
    /// 重写射线检测  
    /// </summary>  
    bool ICanvasRaycastFilter.IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        List<Vector2> worlds = new List<Vector2>();
        for (int i = 0; i < m_points.Count; i++)
        {
            worlds.Add(m_points[i]);
        }
        isRayCast = false;

        Vector2 localPos=Vector2.zero;
        // The null camera assumes an overlay canvas; the point is converted into the same
        // rect-local space as the vertex positions.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(this.rectTransform, sp,null , out localPos);
        //射线检测，有True，无False  
        if (MathUtility.InPolygon(localPos, worlds))
        {
            // isRayCast keeps the result of the most recent test for other code to read.
            isRayCast = true;
            return true;
        }
        return false;

    }

}
