/*
 * Turns the merged region held by RegionManage into a board model under a root object and keeps a
 * handle to it for recoloring. GenerateCurveModel is a coroutine: it clears the root through Init,
 * scales the region's outline, holes and thickness by scaleMetrics, and builds the board through
 * BaseKTModel. It then assigns the shared materials by child name, aims the main camera and waits
 * for an optional texture download. The color setters find their renderers by the child names
 * front, back, edgeSide and holeSide, and goModel is set only after the texture step, so the
 * setters do nothing until a generation finishes.
 */
using DorbeLix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KTModelManage : MonoBehaviour
{
    Transform modelRootTran;
    GameObject goModel;
    //存放板面顶点
    List<Vector2> outPoints = new List<Vector2>();
    //存放孔洞顶点
    List<List<Vector2>> inHoles = new List<List<Vector2>>();
    private static Material lineMaterial;
    public Transform RootTrans
    {
        get { return modelRootTran; }
    }
    /// <summary>
    /// 缩放参考标准
    /// </summary>
    float scaleMetrics
    {
        get
        {
            // This factor scales every region coordinate and the thickness: with minUite = 10 it
            // is 2, so a region point (3, 4) becomes (6, 8).
            return RegionManage.Instance.minUite * 0.2f;
        }
    }
    void Awake()
    {
        if (lineMaterial == null)
        {
            lineMaterial = new Material(Shader.Find("Unlit/Lines"));
        }
    }
    void Start()
    {
    }
    void Update()
    {
    }
    public void Init()
    {
        // The root is a new top-level object made once, with a GenteraterGrid added; later calls
        // reuse it.
        if (modelRootTran == null)
        {
            modelRootTran = new GameObject("KTModelRoot").transform;
            GenteraterGrid g = modelRootTran.GetComponent<GenteraterGrid>();
            if (g == null)
            {
                g = modelRootTran.gameObject.AddComponent<GenteraterGrid>();
            }
        }
        // Destroy takes effect at the end of the frame, so old boards remain children until then.
        foreach (Transform child in modelRootTran)
        {
            Destroy(child.gameObject);
        }
    }

    private void OnDestroy()
    {
        modelRootTran = null;
    }

    public IEnumerator GenerateCurveModel()
    {
        Init();
        // With no outer region, a warning is logged and the coroutine waits one frame. The check
        // below then ends it without building anything.
        if (RegionManage.Instance.outRegion == null)
        {
            Debug.LogWarning("region is exist");
            yield return null;
        }
        if (RegionManage.Instance.outRegion != null)
        {
            // Both lists are refilled on every run. After CreateKTModel, inHoles holds mirrored
            // and reversed coordinates because that call rewrites each hole list in place, while
            // outPoints keeps the scaled originals.
            outPoints.Clear();
            inHoles.Clear();
            DRegion r1 = RegionManage.Instance.MergeRegion();
            if (r1 != null)
            {
                //板块顶点数据
                for (int i = 0; i < r1.points.Count; i++)
                {
                    Vector2 b = r1.points[i].position * scaleMetrics;
                    outPoints.Add(b);
                }
                //挖孔区数据
                for (int i = 0; i < r1.InAreas.Count; i++)
                {
                    List<Vector2> ins = new List<Vector2>();
                    for (int j = 0; j < r1.InAreas[i].points.Count; j++)
                    {
                        Vector2 b = r1.InAreas[i].points[j].position * scaleMetrics;
                        //记录孔洞
                        ins.Add(b);
                    }
                    inHoles.Add(ins);
                }
                //厚度
                float thick = RegionManage.Instance.outRegion.regionThick * scaleMetrics;
                GameObject go = BaseKTModel.Instance.CreateKTModel(outPoints, inHoles, thick, false, "KTBoard");
                go.transform.SetParent(modelRootTran);
                go.transform.localRotation = Quaternion.identity;
                go.transform.localScale = Vector3.one;
                Vector3 size = ModelUtility.GetMeshSize(go);
                // Lifts the board by half of the y size from ModelUtility.GetMeshSize, so a board
                // 4 units tall is moved to y = 2.
                go.transform.localPosition = new Vector3(0, size.y * 0.5f, 0);
                MeshRenderer[] renderers = go.transform.GetComponentsInChildren<MeshRenderer>();
                for (int i = 0; i < renderers.Length; i++)
                {
                    // These shared materials replace the Standard material each child was built
                    // with. The color setters later go through renderer.material, which Unity
                    // copies per renderer, so they leave these shared materials unchanged.
                    if (renderers[i].gameObject.name.Equals("front") || renderers[i].gameObject.name.Equals("back"))
                    {
                        renderers[i].material = RegionManage.Instance.ModelMaterial.FrontMat.material;
                    }
                    if (renderers[i].gameObject.name.Equals("edgeSide"))
                    {
                        renderers[i].material = RegionManage.Instance.ModelMaterial.EdgeMat.material;
                    }
                    if (renderers[i].gameObject.name.Equals("holeSide"))
                    {
                        renderers[i].material = RegionManage.Instance.ModelMaterial.HoleMat.material;
                    }
                }
                InitCameraPosition(go);
                // goModel is published only after the texture step completes.
                yield return LoadTexture(r1, go);
                r1 = null;
                goModel = go;
            }
        }
    }

    void InitCameraPosition(GameObject go)
    {
        // Distance is the bounds' half-diagonal divided by 2·tan(fov/2), then tripled: with a
        // half-diagonal of 1 and a 60° field of view, 1 / (2 × 0.577) × 3 ≈ 2.6. The camera goes
        // that far along +z from the center and one bounds height above it, then looks at the
        // center. A NaN result leaves the camera where it is.
        Bounds bd = UtilityAglorithmScript.GetModelBoxColliderPos(go.transform);
        float distance = bd.extents.magnitude;
        float lookDistance = distance / (2 * Mathf.Tan(0.5f * Camera.main.fieldOfView * Mathf.Deg2Rad)) * 3;
        if (!float.IsNaN(lookDistance))
        {
            Camera.main.transform.position = new Vector3(bd.center.x, bd.center.y + bd.size.y, bd.center.z + lookDistance);
            Camera.main.transform.LookAt(bd.center);
        }
    }

    /// <summary>
    /// Builds one hole loop from tempList, scaling each point and wrapping the last point back to
    /// the first. An edge that fails both KUIType.IntersectLineSegment checks adds only its start
    /// point. Otherwise the start point is followed by KUIType.GetPointOnCubicCurve samples at t =
    /// (j+1)/segment (for segment 4: 0.25, 0.5, 0.75, 1). A sample is kept only when the edge is
    /// not the closing one and j is below KUIType.segmentNum - 1.
    /// </summary>
    void SetHoleData(List<List<Vector2>> holeLists, List<Vector2> tempList, int segment)
    {
        List<Vector2> posList = new List<Vector2>();
        for (int i = 0; i < tempList.Count; i++)
        {
            Vector2 c = tempList[i] * scaleMetrics;
            Vector2 d = tempList[(i + 1) % tempList.Count] * scaleMetrics;
            Vector2 distance = d - c;
            if (!KUIType.IntersectLineSegment(c, d, c, c + distance) && !KUIType.IntersectLineSegment(c, d, d, d - distance))
            {
                posList.Add(c);
            }
            else
            {
                posList.Add(c);
                for (int j = 0; j < segment; j++)
                {
                    float t = (float)(j + 1) / segment;
                    Vector2 p01 = KUIType.GetPointOnCubicCurve(t, c, d, c + distance, d - distance);
                    if (i < tempList.Count - 1 && j < KUIType.segmentNum - 1)
                    {
                        posList.Add(p01);
                    }
                }
            }
        }
        holeLists.Add(posList);
    }
    /// <summary>
    /// 加载纹理
    /// </summary>
    IEnumerator LoadTexture(DRegion r1, GameObject go)
    {
        // Runs only when the region names a texture path. WWW is yielded until the download ends;
        // on error the path is logged and the materials are left as they are.
        if (r1 != null && !string.IsNullOrEmpty(r1.texturePath))
        {
            string path = r1.texturePath;
            WWW www = new WWW(path);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                Texture2D t = www.texture;
                MeshRenderer[] renders = go.transform.GetComponentsInChildren<MeshRenderer>();
                for (int j = 0; j < renders.Length; j++)
                {
                    if (renders[j].gameObject.name.Equals("front") || renders[j].gameObject.name.Equals("back"))
                    {
                        // The null check keeps any texture already on FrontMat, including one set
                        // while building an earlier model.
                        if (RegionManage.Instance.ModelMaterial.FrontMat.texture == null)//未加载过纹理
                        {
                            RegionManage.Instance.ModelMaterial.SetFrontTexture(t);
                        }
                    }
                }
            }
            else
            {
                Debug.Log(path + " texture is not exist.");
            }
        }
    }
    /// <summary>
    /// Tints both faces through per-renderer material copies.
    /// </summary>
    public void SetFrontColor(Color color)
    {
        if (goModel != null)
        {
            MeshRenderer[] renders = goModel.transform.GetComponentsInChildren<MeshRenderer>();
            for (int j = 0; j < renders.Length; j++)
            {
                if (renders[j].gameObject.name.Equals("front") || renders[j].gameObject.name.Equals("back"))
                {
                    renders[j].material.color = color;
                }
            }
        }
    }
    public GameObject GetModel()
    {
        return goModel;
    }
    /// <summary>
    /// Colors the outline wall and every hole wall; SetInAreaColor colors only the hole walls.
    /// </summary>
    public void SetEdgeColor(Color color)
    {
        if (goModel != null)
        {
            MeshRenderer[] renders = goModel.transform.GetComponentsInChildren<MeshRenderer>();
            for (int j = 0; j < renders.Length; j++)
            {
                if (renders[j].gameObject.name.Equals("edgeSide"))
                {
                    renders[j].material.color = color;
                }
                if (renders[j].gameObject.name.Equals("holeSide"))
                {
                    renders[j].material.color = color;
                }
            }
        }
    }

    public void SetInAreaColor(Color color)
    {
        if (goModel != null)
        {
            MeshRenderer[] renders = goModel.transform.GetComponentsInChildren<MeshRenderer>();
            for (int j = 0; j < renders.Length; j++)
            {
                if (renders[j].gameObject.name.Equals("holeSide"))
                {
                    renders[j].material.color = color;
                }
            }
        }
    }

    void OnDrawGizmos()
    {
        if (goModel)
        {
        }
    }
    /// <summary>
    /// Debug view of the normals of the child found by name: a red sphere of radius 0.01 at each
    /// vertex and a line along its normal. Gizmos calls draw only from within OnDrawGizmos or
    /// OnDrawGizmosSelected, and a name with no matching child leaves temp null.
    /// </summary>
    void ComputSmoothGroup(GameObject go, string name)
    {
        Transform temp = go.transform.Find(name);
        MeshFilter mf = temp.GetComponent<MeshFilter>();
        List<Vector3> normals = new List<Vector3>();
        mf.mesh.GetNormals(normals);

        List<Vector3> verts = new List<Vector3>();
        mf.mesh.GetVertices(verts);
        Gizmos.color = Color.red;
        for (int i = 0; i < normals.Count; i++)
        {
            Gizmos.DrawSphere(temp.TransformPoint(verts[i]), 0.01f);
            Gizmos.DrawLine(temp.TransformPoint(verts[i]), temp.TransformPoint(verts[i]) + normals[i]);
        }
    }
}
