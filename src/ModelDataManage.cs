/*
 * Stores the connection data, size and child pieces of one hall element whose kind is a
 * DivideAreaType, and derives its texture tiling, UVs, UI entry and outline from them.
 * SetConnectData fills in the points, region, angles, height and type. AddChildArea registers
 * ModelElement children, and UpdataChildMaterial later refreshes them and recomputes tiling or
 * pillar UVs by type. HallModelManage calls UpdateWithCamera to hide single-sided elements seen
 * from behind, and ShowOutline/HideOutline switch a GL outline drawn with a material shared by all
 * instances.
 */
using FenvoVan;
using System.Collections.Generic;
using UnityEngine;

public class ModelDataManage : MonoBehaviour
{
    /// <summary>
    /// These are the endpoints stored by SetConnectData. p1 exposes m_p0 and p2 exposes m_p1, and
    /// Clear sets both to null.
    /// </summary>
    CRPoint m_p0;
    CRPoint m_p1;

    /// <summary>
    /// Serialized facing direction. UpdateWithCamera keeps the element active only when the camera
    /// is on the side this vector points to.
    /// </summary>
    [SerializeField]
    Vector3 m_orientation;
    [SerializeField]
    bool m_isDoubleSide;

    /// <summary>
    /// The element kind. Every tiling, UV, UI lookup and outline method branches on it, and
    /// SetConnectData overwrites it.
    /// </summary>
    DivideAreaType _divideType;
    CRRegion _rRegion;
    CRLine _cRLine;
    float _height;
    /// <summary>
    /// Set only through Length and Width. The wall outline pairs lenght with Height, and
    /// GetAreaPanle reports lenght with either Height or width.
    /// </summary>
    float lenght;
    float width;
    CRThing _crThing;
    /// <summary>
    /// An owned list that SetConnectData refills. angleList returns this same instance, so callers
    /// see its contents and can change them.
    /// </summary>
    List<float> _angleList = new List<float>();
    /// <summary>
    /// Child pieces added through AddChildArea, with no duplicates. ClearConnectData empties the
    /// list, and the tiling, UV and panel methods walk it in insertion order.
    /// </summary>
    List<ModelElement> models = new List<ModelElement>();

    public CRPoint p1
    {
        get { return m_p0; }
    }
    public CRPoint p2
    {
        get { return m_p1; }
    }

    public Vector3 orientation
    {
        get { return m_orientation; }
        set
        {
            m_orientation = value;
        }
    }

    public bool isDoubleSide
    {
        get { return m_isDoubleSide; }
        set
        {
            m_isDoubleSide = value;
        }
    }

    public DivideAreaType divideType
    {
        get { return _divideType; }
        set
        {
            _divideType = value;
        }
    }

    public CRRegion crRegion
    {
        get { return _rRegion; }
        set
        {
            _rRegion = value;
        }
    }

    public CRLine cRLine
    {
        get { return _cRLine; }
        set
        {
            _cRLine = value;
        }
    }

    public float Height
    {
        get { return _height; }
        set
        {
            _height = value;
        }
    }

    public float Length
    {
        get { return lenght; }
        set
        {
            lenght = value;
        }
    }

    public float Width
    {
        get { return width; }
        set
        {
            width = value;
        }
    }

    public List<float> angleList
    {
        get { return _angleList; }
    }

    public CRThing cRThing
    {
        get { return _crThing; }
        set
        {
            _crThing = value;
        }
    }

    public List<ModelElement> modelList
    {
        get { return models; }
    }

    void Start()
    {

    }

    void Update()
    {
    }

    /// <summary>
    /// Double-sided elements are never changed here. Any other element is active only while the
    /// camera lies on the side its orientation points to. A dot product of exactly 0, such as a
    /// camera in the face's plane or at the element's own position, counts as behind and
    /// deactivates it.
    /// </summary>
    public void UpdateWithCamera(Vector3 cameraPos)
    {
        if (!m_isDoubleSide)
        {
            // Example: an element at the origin with orientation (0,0,1) and a camera at (0,0,-5)
            // gives direction (0,0,-1) and dot -1, so the element is hidden. A camera at (0,0,5)
            // gives dot 1 and shows it.
            Vector3 dirCameraToSelf = (cameraPos - transform.position).normalized;
            float dot = Vector3.Dot(dirCameraToSelf, orientation);
            if (dot > 0)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Drops only the point and region references. Children, angles, sizes, type and the connect
    /// line stay as they were.
    /// </summary>
    public void Clear()
    {
        m_p0 = null;
        m_p1 = null;
        _rRegion = null;
    }

    /// <summary>
    /// Each child refreshes its own material before tiling is applied. Floor, SkyBoard and Wall
    /// then get size-based tiling, Pillar gets its UVs from PolygnModel, and any other kind gets
    /// only the child refresh.
    /// </summary>
    public void UpdataChildMaterial()
    {
        for (int i = 0; i < models.Count; i++)
        {
            models[i].UpdataMaterial();
        }

        if (_divideType == DivideAreaType.Floor || _divideType == DivideAreaType.SkyBoard || _divideType == DivideAreaType.Wall)
        {
            SetMaterialTiling();
        }
        else if (_divideType == DivideAreaType.Pillar)
        {
            PolygnModel.instance.SetPillarUV(this.gameObject);
        }
    }

    public void ClearConnectData()
    {
        models.Clear();
    }

    /// <summary>
    /// Returns true when the given pair equals the stored endpoints in either order, so (a,b) and
    /// (b,a) both match. A null on either side gives false.
    /// </summary>
    public bool IsSameTwoPoint(CRPoint p0, CRPoint p1)
    {
        if (p0 == null || p1 == null || m_p0 == null || m_p1 == null)
        {
            return false;
        }

        if (p0 == m_p0 && p1 == m_p1)
        {
            return true;
        }
        if (p0 == m_p1 && p1 == m_p0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Rebuilds UV channel 0 of each child's named meshes from channel 1. With tiling on, each
    /// coordinate is scaled by the mesh's bounds extent, shifted by the child's MinPos plus
    /// startPos, and passed through SaveDecimalNum with 1. Reading mf.mesh gives each filter its
    /// own mesh instance, so the change stays on that object.
    /// </summary>
    public void SetMeshUV1(Vector2 startPos)
    {
        for (int i = 0; i < models.Count; i++)
        {
            ModelElement mod = models[i];
            if (mod)
            {
                MeshFilter[] meshFilters = mod.transform.GetComponentsInChildren<MeshFilter>();
                foreach (MeshFilter mf in meshFilters)
                {
                    if (IsValidName(mf.name))
                    {
                        List<Vector2> uv = new List<Vector2>();
                        mf.mesh.GetUVs(1, uv);

                        for (int j = 0; j < uv.Count; j++)
                        {
                            Vector2 scale = Vector2.zero;
                            // Walls use the X/Y extents, and Floor and SkyBoard use the X/Z
                            // extents. Any other type leaves scale at zero, so a tiled coordinate
                            // collapses to MinPos + startPos.
                            if (_divideType == DivideAreaType.Wall)
                            {
                                scale = new Vector2(mf.mesh.bounds.size.x, mf.mesh.bounds.size.y);
                            }
                            else if (_divideType == DivideAreaType.Floor || _divideType == DivideAreaType.SkyBoard)
                            {
                                scale = new Vector2(mf.mesh.bounds.size.x, mf.mesh.bounds.size.z);
                            }

                            // Example: uv (0.5, 0.25) on a 4 by 3 wall front, with MinPos (1, 0)
                            // and startPos (0, 0), becomes (3, 0.75) before SaveDecimalNum.
                            // Without tiling the value is left as read, so channel 0 receives an
                            // unchanged copy of channel 1.
                            if (mod.decoMaterial.texture.UseTiling)
                            {
                                Vector2 minPos = mod.MinPos;
                                uv[j] = new Vector2(ModelUtility.SaveDecimalNum(uv[j].x * scale.x + minPos.x + startPos.x, 1), ModelUtility.SaveDecimalNum(uv[j].y * scale.y + minPos.y + startPos.y, 1));
                            }
                        }

                        // Tangents are derived from the UVs, so they are recomputed after the new
                        // channel 0 is written, along with the bounds and normals.
                        mf.mesh.SetUVs(0, uv);
                        mf.mesh.RecalculateBounds();
                        mf.mesh.RecalculateTangents();
                        mf.mesh.RecalculateNormals();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only meshes named exactly front, front_f, edgeSide or holeSide take part in UV, tiling and
    /// panel work. string.Equals compares ordinally, so case must match.
    /// </summary>
    private bool IsValidName(string name)
    {
        if (string.Equals(name, "front") || string.Equals(name, "front_f") || string.Equals(name, "edgeSide") || string.Equals(name, "holeSide"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sets each child's decorate-material tiling. A child with texture tiling on uses the extent
    /// of its first named mesh divided by the texture size, multiplied by tilingScale. A child with
    /// tiling off is reset to tiling (1, 1) and tilingScale 1.
    /// </summary>
    public void SetMaterialTiling()
    {
        for (int i = 0; i < models.Count; i++)
        {
            ModelElement mod = models[i];
            if (mod)
            {
                if (mod.decoMaterial.texture.UseTiling)
                {
                    MeshFilter[] meshFilters = mod.transform.GetComponentsInChildren<MeshFilter>();
                    foreach (MeshFilter mf in meshFilters)
                    {
                        if (IsValidName(mf.name))
                        {
                            Vector2 scale = Vector2.zero;
                            if (_divideType == DivideAreaType.Wall)
                            {
                                scale = new Vector2(mf.mesh.bounds.size.x, mf.mesh.bounds.size.y);
                            }
                            else if (_divideType == DivideAreaType.Floor || _divideType == DivideAreaType.SkyBoard)
                            {
                                scale = new Vector2(mf.mesh.bounds.size.x, mf.mesh.bounds.size.z);
                            }

                            float sx = 0;
                            float sy = 0;
                            // A zero extent or a zero texture size would give zero tiling or a
                            // division by zero, so that axis falls back to 1.
                            if (scale.x == 0 || mod.decoMaterial.texture.Width == 0)
                            {
                                sx = 1;
                            }
                            else
                            {
                                sx = Mathf.Abs(scale.x) / mod.decoMaterial.texture.Width;
                            }

                            if (scale.y == 0 || mod.decoMaterial.texture.Height == 0)
                            {
                                sy = 1;
                            }
                            else
                            {
                                sy = Mathf.Abs(scale.y) / mod.decoMaterial.texture.Height;
                            }

                            // Example: a 4 by 3 wall front with texture Width 2 and Height 1.5
                            // gives tiling (2, 2) at tilingScale 1, and (1, 1) at tilingScale 0.5.
                            float tiling = mod.decoMaterial.tilingScale;
                            mod.decoMaterial.SetTiling(sx * tiling, sy * tiling);
                            // Only the first named mesh of each child sets the tiling; later
                            // matching meshes are skipped.
                            break;
                        }
                    }
                }
                else
                {
                    mod.decoMaterial.SetTiling(1, 1);
                    mod.decoMaterial.tilingScale = 1;
                }
            }
        }
    }

    /// <summary>
    /// Computes the tiling a region's child would get without applying it, and unlike
    /// SetMaterialTiling it leaves out tilingScale. Flat kinds use the first child whose cRRegion
    /// equals r1, while Pillar ignores r1 and scans direct children by name. The result is (1, 1)
    /// for a null r1, no usable match, texture tiling off, or any other type.
    /// </summary>
    public Vector2 GetDefaultTiling(CRRegion r1)
    {
        Vector2 newTiling = Vector2.one;
        if (divideType == DivideAreaType.Wall || divideType == DivideAreaType.SkyBoard || divideType == DivideAreaType.Floor)
        {
            if (r1 == null)
            {
                return newTiling;
            }

            for (int i = 0; i < modelList.Count; i++)
            {
                ModelElement mod = models[i];
                // A matching child with tiling on but no named mesh does not return, so the search
                // moves on to later children in the same region.
                if (r1 == mod.cRRegion)
                {
                    if (mod.decoMaterial.texture.UseTiling)
                    {
                        MeshFilter[] meshFilters = mod.transform.GetComponentsInChildren<MeshFilter>();
                        foreach (MeshFilter mf in meshFilters)
                        {
                            if (IsValidName(mf.name))
                            {
                                Vector2 scale = Vector2.zero;
                                if (_divideType == DivideAreaType.Wall)
                                {
                                    scale = new Vector2(mf.mesh.bounds.size.x, mf.mesh.bounds.size.y);
                                }
                                else if (_divideType == DivideAreaType.Floor || _divideType == DivideAreaType.SkyBoard)
                                {
                                    scale = new Vector2(mf.mesh.bounds.size.x, mf.mesh.bounds.size.z);
                                }

                                float sx = 0;
                                float sy = 0;
                                if (scale.x == 0 || mod.decoMaterial.texture.Width == 0)
                                {
                                    sx = 1;
                                }
                                else
                                {
                                    sx = Mathf.Abs(scale.x) / mod.decoMaterial.texture.Width;
                                }

                                if (scale.y == 0 || mod.decoMaterial.texture.Height == 0)
                                {
                                    sy = 1;
                                }
                                else
                                {
                                    sy = Mathf.Abs(scale.y) / mod.decoMaterial.texture.Height;
                                }

                                newTiling = new Vector2(sx, sy);
                                return newTiling;
                            }
                        }
                    }
                    else
                    {
                        newTiling = Vector2.one;
                        return newTiling;
                    }
                }
            }
        }
        else if (divideType == DivideAreaType.Pillar)
        {
            // Pillar children are read directly, one level deep. The first named child that
            // carries a ModelElement decides the result from its mesh's X/Y extent.
            for (int i = 0; i < transform.childCount; i++)
            {
                GameObject mf = transform.GetChild(i).gameObject;
                if (IsValidName(mf.name))
                {
                    ModelElement mod = mf.GetComponent<ModelElement>();
                    if (mod)
                    {
                        if (mod.decoMaterial.texture.UseTiling)
                        {
                            MeshFilter componentInChildren = mf.GetComponent<MeshFilter>();
                            Vector2 scale = new Vector2(componentInChildren.mesh.bounds.size.x, componentInChildren.mesh.bounds.size.y);

                            float sx = 0;
                            float sy = 0;
                            if (scale.x == 0 || mod.decoMaterial.texture.Width == 0)
                            {
                                sx = 1;
                            }
                            else
                            {
                                sx = Mathf.Abs(scale.x) / mod.decoMaterial.texture.Width;
                            }

                            if (scale.y == 0 || mod.decoMaterial.texture.Height == 0)
                            {
                                sy = 1;
                            }
                            else
                            {
                                sy = Mathf.Abs(scale.y) / mod.decoMaterial.texture.Height;
                            }

                            newTiling = new Vector2(sx, sy);
                            return newTiling;
                        }
                        else
                        {
                            newTiling = Vector2.one;
                            return newTiling;
                        }
                    }
                }
            }
        }
        return newTiling;
    }

	/// <summary>
	/// Replaces the element's connection data in one call. The angles are copied into the owned
	/// list, so later changes to the caller's list have no effect, and null leaves the list empty.
	/// Only walls resolve _cRLine from the points; other types keep whatever line was set before.
	/// </summary>
	public void SetConnectData(CRRegion r1, CRPoint p0, CRPoint p1, List<float> angles, DivideAreaType divideType, float height = 0)
    {
        m_p0 = p0;
        m_p1 = p1;
        _height = height;
        _rRegion = r1;
        _angleList.Clear();
        if (angles != null)
        {
            _angleList.AddRange(angles);
        }

        _divideType = divideType;
        if (_divideType == DivideAreaType.Wall)
        {
            _cRLine = GetConnectLine();
        }

    }

    /// <summary>
    /// A null child is logged and ignored, and a child already present is skipped. As a result,
    /// InitDecorateMaterial runs only when a child is first registered.
    /// </summary>
    public void AddChildArea(ModelElement modelData)
    {
        if (modelData == null)
        {
            Debug.LogError("area is not exist or data is not exist.");
            return;
        }

        if (!models.Contains(modelData))
        {
            models.Add(modelData);
            modelData.InitDecorateMaterial();
        }
    }

    /// <summary>
    /// Asks the second point for its line to the first. If either point is missing, it logs an
    /// error and returns null, which SetConnectData then stores for a wall.
    /// </summary>
    CRLine GetConnectLine()
    {
        if (m_p1 != null && m_p0 != null)
        {
            CRLine temp = m_p1.GetLine(m_p0);
            return temp;
        }
        Debug.LogError("Model is not connect points");
        return null;
    }

    /// <summary>
    /// Returns the panel size once any child has a named mesh: (length, height) for walls and
    /// (length, width) for other types, each passed through SaveDecimalNum with 1. The mesh only
    /// gates the result and is never measured. With no such mesh the result is (0, 0).
    /// </summary>
    public Vector2 GetAreaPanle()
    {
        for (int i = 0; i < models.Count; i++)
        {
            ModelElement mod = models[i];
            if (mod)
            {
                MeshFilter[] meshFilters = mod.transform.GetComponentsInChildren<MeshFilter>();
                foreach (MeshFilter mf in meshFilters)
                {
                    if (IsValidName(mf.name))
                    {
                        if (_divideType == DivideAreaType.Wall)
                        {
                            return new Vector2(ModelUtility.SaveDecimalNum(lenght, 1), ModelUtility.SaveDecimalNum(Height, 1));
                        }
                        return new Vector2(ModelUtility.SaveDecimalNum(lenght, 1), ModelUtility.SaveDecimalNum(width, 1));
                    }
                }
            }
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Finds the UI entry bound to the same CRThing. Door and Pillar search the children of
    /// FindUIObject.thingElement for a UIThingElement, while SkyThing and WallThing search
    /// thingElementRect for a ThingElement. The first match is returned; a null thing, any other
    /// type or no match gives null.
    /// </summary>
    public Transform GetUIObj()
    {
        if (cRThing != null)
        {
            if (divideType == DivideAreaType.Door || divideType == DivideAreaType.Pillar)
            {
                for (int i = 0; i < FindUIObject.thingElement.childCount; i++)
                {
                    UIThingElement ele = FindUIObject.thingElement.GetChild(i).GetComponent<UIThingElement>();

                    if (ele && ele.CrThing == cRThing)
                    {
                        return ele.transform;
                    }
                }
            }
            else if (divideType == DivideAreaType.SkyThing || divideType == DivideAreaType.WallThing)
            {
                for (int i = 0; i < FindUIObject.thingElementRect.childCount; i++)
                {
                    ThingElement ele = FindUIObject.thingElementRect.GetChild(i).GetComponent<ThingElement>();

                    if (ele && ele.CrThing == cRThing)
                    {
                        return ele.transform;
                    }
                }
            }
        }
        return null;
    }

    #region Render
    /// <summary>
    /// Set by ShowOutline and cleared by HideOutline. OnRenderObject draws the outline only while
    /// it is true.
    /// </summary>
    bool isRender = false;
    /// <summary>
    /// Static, so one material is shared by every instance. The first Awake to run creates it, and
    /// later instances reuse it.
    /// </summary>
    static Material lineMaterial;

    public void ShowOutline()
    {
        isRender = true;
    }

    public void HideOutline()
    {
        isRender = false;
    }

    void Awake()
    {
        if (lineMaterial == null)
        {
            lineMaterial = new Material(Shader.Find("Custom/AxisLine"));
        }
    }

    /// <summary>
    /// Collects line endpoints in pairs for the element type and draws them in blue as GL.LINES
    /// with the shared material. Types without a branch open and close an empty line batch.
    /// </summary>
    void OnRenderObject()
    {
        if (isRender)
        {
            if (lineMaterial == null)
            {
                return;
            }
            lineMaterial.SetPass(0);

            GL.Begin(GL.LINES);

            GL.Color(Color.blue);

            List<Vector3> vecList = new List<Vector3>();
            if (divideType == DivideAreaType.Wall)
            {
                // The wall outline is a rectangle in the transform's right/up plane, centred on
                // its position. For example, lenght 4 and Height 3 put the corners 2 units left or
                // right and 1.5 units up or down.
                Vector3 p1 = -transform.right * lenght * 0.5f - transform.up * Height * 0.5f;
                Vector3 p2 = -transform.right * lenght * 0.5f + transform.up * Height * 0.5f;
                Vector3 p3 = transform.right * lenght * 0.5f + transform.up * Height * 0.5f;
                Vector3 p4 = transform.right * lenght * 0.5f - transform.up * Height * 0.5f;
                Vector3 rp1 = transform.position + p1;
                Vector3 rp2 = transform.position + p2;
                Vector3 rp3 = transform.position + p3;
                Vector3 rp4 = transform.position + p4;

                vecList.Add(rp1);
                vecList.Add(rp2);

                vecList.Add(rp2);
                vecList.Add(rp3);

                vecList.Add(rp3);
                vecList.Add(rp4);

                vecList.Add(rp4);
                vecList.Add(rp1);
            }
            else if (divideType == DivideAreaType.Floor || divideType == DivideAreaType.SkyBoard)
            {
                List<Vector2> worldVec = new List<Vector2>();
                // Region points are scaled by 0.001, so (2000, 1000) becomes (2, 1). They are then
                // offset by the midpoint of their min and max and laid flat in the XZ plane around
                // the transform's position.
                for (int i = 0, n = crRegion.withPoints.Count; i < n; ++i)
                {
                    worldVec.Add(new Vector2(crRegion.withPoints[i].x, crRegion.withPoints[i].y) * 0.001f);
                }

                Vector3 min = ModelUtility.GetMinPos(worldVec);
                Vector3 max = ModelUtility.GetMaxPos(worldVec);
                Vector3 center = (min + max) * 0.5f;

                for (int i = 0; i < worldVec.Count; i++)
                {
                    Vector3 p1 = transform.position + new Vector3(worldVec[i].x - center.x, 0, worldVec[i].y - center.y);
                    // The modulo wraps the last point back to the first, which closes the polygon,
                    // so n points give n segments.
                    Vector3 p2 = transform.position + new Vector3(worldVec[(i + 1) % worldVec.Count].x - center.x, 0, worldVec[(i + 1) % worldVec.Count].y - center.y);

                    vecList.Add(p1);
                    vecList.Add(p2);
                }
            }
            else if (divideType == DivideAreaType.Door)
            {
                // Mesh size is multiplied by localScale on each axis. The door box is centred on
                // the position in X and Z but rises from it in Y, from 0 up to the full height.
                Vector3 rsize = ModelUtility.GetMeshSize(this.gameObject);
                rsize = new Vector3(rsize.x * transform.localScale.x, rsize.y * transform.localScale.y, rsize.z * transform.localScale.z);
                Vector3 center = transform.position;
                Vector3 p1 = -transform.right * rsize.x * 0.5f + transform.forward * rsize.z * 0.5f;
                Vector3 p2 = -transform.right * rsize.x * 0.5f + transform.up * rsize.y + transform.forward * rsize.z * 0.5f;
                Vector3 p3 = transform.right * rsize.x * 0.5f + transform.up * rsize.y + transform.forward * rsize.z * 0.5f;
                Vector3 p4 = transform.right * rsize.x * 0.5f + transform.forward * rsize.z * 0.5f;


                vecList.Add(center + p1);
                vecList.Add(center + p2);

                vecList.Add(center + p2);
                vecList.Add(center + p3);

                vecList.Add(center + p3);
                vecList.Add(center + p4);

                vecList.Add(center + p4);
                vecList.Add(center + p1);

                // The back face mirrors the front at -forward. The side, top and bottom groups
                // below add the four edges of each face, so all 12 box edges are emitted twice,
                // for 24 segments in all.
                Vector3 p5 = -transform.right * rsize.x * 0.5f - transform.forward * rsize.z * 0.5f;
                Vector3 p6 = -transform.right * rsize.x * 0.5f + transform.up * rsize.y - transform.forward * rsize.z * 0.5f;
                Vector3 p7 = transform.right * rsize.x * 0.5f + transform.up * rsize.y - transform.forward * rsize.z * 0.5f;
                Vector3 p8 = transform.right * rsize.x * 0.5f - transform.forward * rsize.z * 0.5f;

                vecList.Add(center + p5);
                vecList.Add(center + p6);

                vecList.Add(center + p6);
                vecList.Add(center + p7);

                vecList.Add(center + p7);
                vecList.Add(center + p8);

                vecList.Add(center + p8);
                vecList.Add(center + p5);

                vecList.Add(center + p1);
                vecList.Add(center + p2);

                vecList.Add(center + p2);
                vecList.Add(center + p6);

                vecList.Add(center + p6);
                vecList.Add(center + p5);

                vecList.Add(center + p5);
                vecList.Add(center + p1);

                vecList.Add(center + p8);
                vecList.Add(center + p7);

                vecList.Add(center + p7);
                vecList.Add(center + p3);

                vecList.Add(center + p3);
                vecList.Add(center + p4);

                vecList.Add(center + p4);
                vecList.Add(center + p8);

                vecList.Add(center + p6);
                vecList.Add(center + p2);

                vecList.Add(center + p2);
                vecList.Add(center + p3);

                vecList.Add(center + p3);
                vecList.Add(center + p7);

                vecList.Add(center + p7);
                vecList.Add(center + p6);

                vecList.Add(center + p5);
                vecList.Add(center + p1);

                vecList.Add(center + p1);
                vecList.Add(center + p4);

                vecList.Add(center + p4);
                vecList.Add(center + p8);

                vecList.Add(center + p8);
                vecList.Add(center + p5);
            }
            else if (divideType == DivideAreaType.Pillar || divideType == DivideAreaType.WallThing || divideType == DivideAreaType.SkyThing)
            {
                // This is the same 24-segment box as the door, but centred on the position along
                // all three axes, with half the height above it and half below.
                Vector3 rsize = ModelUtility.GetMeshSize(this.gameObject);
                rsize = new Vector3(rsize.x * transform.localScale.x, rsize.y * transform.localScale.y, rsize.z * transform.localScale.z);
                Vector3 center = transform.position;
                Vector3 p1 = -transform.right * rsize.x * 0.5f - transform.up * rsize.y * 0.5f + transform.forward * rsize.z * 0.5f;
                Vector3 p2 = -transform.right * rsize.x * 0.5f + transform.up * rsize.y * 0.5f + transform.forward * rsize.z * 0.5f;
                Vector3 p3 = transform.right * rsize.x * 0.5f + transform.up * rsize.y * 0.5f + transform.forward * rsize.z * 0.5f;
                Vector3 p4 = transform.right * rsize.x * 0.5f - transform.up * rsize.y * 0.5f + transform.forward * rsize.z * 0.5f;

                vecList.Add(center + p1);
                vecList.Add(center + p2);

                vecList.Add(center + p2);
                vecList.Add(center + p3);

                vecList.Add(center + p3);
                vecList.Add(center + p4);

                vecList.Add(center + p4);
                vecList.Add(center + p1);

                Vector3 p5 = -transform.right * rsize.x * 0.5f - transform.up * rsize.y * 0.5f - transform.forward * rsize.z * 0.5f;
                Vector3 p6 = -transform.right * rsize.x * 0.5f + transform.up * rsize.y * 0.5f - transform.forward * rsize.z * 0.5f;
                Vector3 p7 = transform.right * rsize.x * 0.5f + transform.up * rsize.y * 0.5f - transform.forward * rsize.z * 0.5f;
                Vector3 p8 = transform.right * rsize.x * 0.5f - transform.up * rsize.y * 0.5f - transform.forward * rsize.z * 0.5f;

                vecList.Add(center + p5);
                vecList.Add(center + p6);

                vecList.Add(center + p6);
                vecList.Add(center + p7);

                vecList.Add(center + p7);
                vecList.Add(center + p8);

                vecList.Add(center + p8);
                vecList.Add(center + p5);

                vecList.Add(center + p1);
                vecList.Add(center + p2);

                vecList.Add(center + p2);
                vecList.Add(center + p6);

                vecList.Add(center + p6);
                vecList.Add(center + p5);

                vecList.Add(center + p5);
                vecList.Add(center + p1);

                vecList.Add(center + p8);
                vecList.Add(center + p7);

                vecList.Add(center + p7);
                vecList.Add(center + p3);

                vecList.Add(center + p3);
                vecList.Add(center + p4);

                vecList.Add(center + p4);
                vecList.Add(center + p8);

                vecList.Add(center + p6);
                vecList.Add(center + p2);

                vecList.Add(center + p2);
                vecList.Add(center + p3);

                vecList.Add(center + p3);
                vecList.Add(center + p7);

                vecList.Add(center + p7);
                vecList.Add(center + p6);

                vecList.Add(center + p5);
                vecList.Add(center + p1);

                vecList.Add(center + p1);
                vecList.Add(center + p4);

                vecList.Add(center + p4);
                vecList.Add(center + p8);

                vecList.Add(center + p8);
                vecList.Add(center + p5);
            }

            // Every branch adds points as start/end pairs, so the list length is even and each
            // step draws one segment.
            for (int i = 0; i < vecList.Count; i += 2)
            {
                GL.Vertex(vecList[i]);
                GL.Vertex(vecList[i + 1]);
            }
            GL.End();
        }
    }
    #endregion
}
