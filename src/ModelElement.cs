/*
 * A component for one decorated piece of a region model. It holds the region and decoration
 * material it stands for, puts that material on named child meshes, computes texture tiling from
 * mesh size, and can draw a blue outline with GL lines. Every material write goes through
 * IsValidName, so only the listed face meshes receive it. The parent's ModelDataManage sets
 * whether the piece is a Wall or a Floor/SkyBoard, which changes both the tiling axes and the
 * outline shape. ShowOutline and HideOutline only toggle a flag that OnRenderObject reads on each
 * render.
 */
using FenvoVan;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 元素模型
/// </summary>
public class ModelElement : MonoBehaviour {
    private CRMaterial m_decoMaterial;
    private CRRegion _rRegion;
    public CRMaterial decoMaterial {
        get {
            return m_decoMaterial;
        }

        set {
            // Assigning the same reference again does not reapply the material to the renderers.
            if (m_decoMaterial != value) {
                m_decoMaterial = value;
                UpdataMaterial();
            }
        }
    }

    public CRRegion cRRegion {
        get {
            return _rRegion;
        }

        set {
            _rRegion = value;
        }
    }

    /// <summary>
    /// The 2D extents of the piece. Only the wall outline uses them, through the absolute
    /// difference of max and min.
    /// </summary>
    private Vector2 _maxPos = Vector2.zero;
    private Vector2 minPos = Vector2.zero;


    public Vector2 MaxPos
    {
        get
        {
            return _maxPos;
        }

        set
        {
            _maxPos = value;
        }
    }

    public Vector2 MinPos
    {
        get
        {
            return minPos;
        }

        set
        {
            minPos = value;
        }
    }


    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Does nothing without a decoration material. For each named renderer it calls InitMaterial
    /// and keeps the existing material when that call returns null.
    /// </summary>
    public void InitDecorateMaterial() {
        if (m_decoMaterial != null) {
            MeshRenderer[] renderers = transform.GetComponentsInChildren<MeshRenderer>();

            foreach (MeshRenderer r in renderers) {
                if (IsValidName(r.name)) {
                    Material mat = m_decoMaterial.InitMaterial();
                    if (mat != null) {
                        r.material = mat;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every named child renderer gets the decoration material's current material, with no
    /// filtering beyond the name.
    /// </summary>
    public void UpdataMaterial() {

        MeshRenderer[] renderers = transform.GetComponentsInChildren<MeshRenderer>();

        foreach (MeshRenderer r in renderers) {
            if (IsValidName(r.name)) {
                r.material = m_decoMaterial.material;
            }
        }

    }//刷新材质

    /// <summary>
    /// 计算最合适的tilling
    /// </summary>
    public Vector2 GetDefaultTiling() {
        Vector2 tiling = Vector2.one;
        if (decoMaterial.texture.UseTiling) {
            MeshFilter[] filters = transform.GetComponentsInChildren<MeshFilter>();

            foreach (MeshFilter filter in filters) {
                if (IsValidName(filter.name)) {
                    Vector2 size = Vector2.zero;

                    DivideAreaType type = GetParentType();
                    // Walls take the mesh's x and y size, and floors and SkyBoards its x and z
                    // size. Any other type keeps a zero size, which gives (1, 1).
                    if (type == DivideAreaType.Wall) {
                        size = new Vector2(filter.mesh.bounds.size.x, filter.mesh.bounds.size.y);
                    } else if (type == DivideAreaType.Floor || type == DivideAreaType.SkyBoard) {
                        size = new Vector2(filter.mesh.bounds.size.x, filter.mesh.bounds.size.z);
                    }


                    float x = 0f;
                    float y = 0f;

                    if (size.x == 0 || decoMaterial.texture.Width == 0) {
                        x = 1;
                    } else {
                        x = Mathf.Abs(size.x) / decoMaterial.texture.Width;
                    }

                    if (size.y == 0 || decoMaterial.texture.Height == 0) {
                        y = 1;
                    } else {
                        y = Mathf.Abs(size.y) / decoMaterial.texture.Height;
                    }

                    tiling = new Vector2(x,y);


                    return tiling;
                }
            }
        } else {
            tiling = Vector2.one;
            return tiling;
        }

        return tiling;

    }//获取铺贴

    bool IsValidName(string name) {

        // Exact, case-sensitive match against seven face names. Any other child mesh is never
        // given a material.
        if (string.Equals(name, "front") ||
             string.Equals(name, "front_f") ||
             string.Equals(name, "front_l") ||
             string.Equals(name, "front_r") ||
             string.Equals(name, "front_b") ||
             string.Equals(name, "edgeSide") ||
             string.Equals(name, "holeSide")) {
            return true;
        }

        return false;
    }

    public void SetTexture(RDTextureItem texItem)
    {
        if (m_decoMaterial != null)
        {
            // Only updates the decoration material's texture data, and the last argument is null.
            // Renderers are not touched here.
            m_decoMaterial.SetTexture(texItem.id, texItem.asset_file, texItem.is_tiling, texItem.width, texItem.height, null);
        }

    }//材质球是使用贴图

    public void SetMaterial(RDMaterialItem matItem) {

        if (m_decoMaterial != null) {
            // Renderers are reassigned only when SetMaterial returns a material.
            Material mat = m_decoMaterial.SetMaterial(matItem.id, matItem.asset_file);
            if (mat != null) {
                MeshRenderer[] renderers = transform.GetComponentsInChildren<MeshRenderer>();
                foreach (MeshRenderer r in renderers) {
                    if (IsValidName(r.name)) {
                        if (mat != null) {
                            r.material = mat;
                        }
                    }
                }
            }
        }
    }//更换材质

    /// <summary>
    /// 获取父结点的类型
    /// </summary>
    public DivideAreaType GetParentType() {
        // Wall is the default when there is no parent or the parent has no ModelDataManage.
        if (transform.parent == null) { return DivideAreaType.Wall; }

        ModelDataManage parent = transform.parent.GetComponent<ModelDataManage>();

        if (parent == null) {//容器
            return DivideAreaType.Wall;
        }

        return parent.divideType;
    }

    //绘制轮廓
    private static Material lineMaterial;
    private bool isRender = false;

    public void ShowOutline() {
        isRender = true;
    }//显示轮廓

    public void HideOutline() {
        isRender = false;
    }//隐藏轮廓

    void Awake() {
        if (lineMaterial == null) {
            lineMaterial = new Material(Shader.Find("Custom/AxisLine"));
        }
    }

    void OnRenderObject() {

        if (isRender) {
            if (lineMaterial == null) {
                return;
            }
            // The pass must be set before GL.Begin so the lines use this material.
            lineMaterial.SetPass(0);

            GL.Begin(GL.LINES);
                GL.Color(Color.blue);

            List<Vector3> posArray = new List<Vector3>();

                DivideAreaType type = GetParentType();

                // Example: MinPos (0,0) and MaxPos (2,3) give a wall rectangle reaching 1 to each
                // side along right and 1.5 along up from the object's position.
                float xSize = Mathf.Abs(MaxPos.x - minPos.x);
                float ySize = Mathf.Abs(MaxPos.y - minPos.y);

                if (type == DivideAreaType.Wall) {
                    Vector3 v1 = -transform.right * xSize * 0.5f - transform.up * ySize * 0.5f;
                    Vector3 v2 = -transform.right * xSize * 0.5f + transform.up * ySize * 0.5f;
                    Vector3 v3 = transform.right * xSize * 0.5f + transform.up * ySize * 0.5f;
                    Vector3 v4 = transform.right * xSize * 0.5f - transform.up * ySize * 0.5f;

                    Vector3 v11 = transform.position + v1;
                    Vector3 v22 = transform.position + v2;
                    Vector3 v33 = transform.position + v3;
                    Vector3 v44 = transform.position + v4;

                    // Each edge is stored as a pair of endpoints, because GL.LINES draws one
                    // segment per two vertices.
                    posArray.Add(v11);
                    posArray.Add(v22);

                    posArray.Add(v22);
                    posArray.Add(v33);

                    posArray.Add(v33);
                    posArray.Add(v44);

                    posArray.Add(v44);
                    posArray.Add(v11);
                } else if (type == DivideAreaType.Floor || type == DivideAreaType.SkyBoard) {
                    List<Vector2> points = new List<Vector2>();
                    for (int i = 0, count = _rRegion.withPoints.Count; i < count; i++) {
                        // Region points are scaled by 0.001 and centred on the midpoint of the min
                        // and max that ModelUtility returns.
                        points.Add(new Vector2(_rRegion.withPoints[i].x, _rRegion.withPoints[i].y) * 0.001f);
                    }

                    Vector3 min = ModelUtility.GetMinPos(points);
                    Vector3 max = ModelUtility.GetMaxPos(points);

                    Vector3 center = (min + max) * 0.5f;

                    for (int i = 0; i < points.Count; i++) {

                        Vector3 v11 = transform.position + new Vector3 ((points[i].x - center.x),0,(points[i].y - center.y));
                        // The modulo wraps the last point back to the first, closing the outline.
                        // The outline lies in the world x-z plane, so the object's rotation is
                        // ignored.
                        Vector3 v22 = transform.position + new Vector3 ((points[(i + 1) % points.Count].x - center.x), 0, (points[(i + 1) % points.Count].y - center.y));

                        posArray.Add(v11);
                        posArray.Add(v22);
                    }
                }

            // Steps by two to emit each stored segment. The list always holds an even count.
            for (int i = 0; i < posArray.Count; i+=2) {
                GL.Vertex(posArray[i]);
                GL.Vertex(posArray[i + 1]);
            }

            GL.End();
        }
    }

}
