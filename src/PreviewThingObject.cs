/*
 * This renders a selected object through a separate preview camera that culls everything but one
 * layer. On first use it loads the PreviewCamera prefab, and later calls only reactivate it. Each
 * selection moves the object's whole hierarchy onto the preview layer, recording the original
 * layers in parallel arrays. The previous selection's layers are restored first, and they are
 * restored again on destroy. The camera is framed from the combined renderer bounds. A debug flag
 * can add a translucent cube showing those bounds.
 */
using UnityEngine;

public class PreviewThingObject : MonoBehaviour
{
    private GameObject m_RTCameraRoot;
    private Camera m_RTCamera;
    private GameObject m_ThingObject;
    private Vector3 m_ThingCenter;
    private Vector3 m_ThingSize;
    private GameObject m_DebugBoundBox;
    private bool m_ShowDebugBound = false;
    private Transform[] m_ThingTransforms;
    private int[] m_ThingLayers;
    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnDestroy()
    {
        // The camera root is destroyed on destroy, and layer restore runs whether or not it
        // existed.
        if (m_RTCameraRoot != null) { GameObject.Destroy(m_RTCameraRoot); }
        RestoreThingLayers();
    }

    public void ToDisplay(GameObject selectedObject)
    {
        if (m_RTCameraRoot == null)
        {
            m_RTCameraRoot = (GameObject)Instantiate(Resources.Load("Prefabs/PreviewCamera", typeof(GameObject)));
            m_RTCamera = m_RTCameraRoot.transform.Find("Camera").GetComponent<Camera>();
            // Bit shift builds a mask containing only the preview layer, so the camera sees only
            // objects moved there.
            m_RTCamera.cullingMask = (1 << MyGlobal.Layer_RTShowThing);
            m_RTCamera.transform.rotation = Quaternion.Euler(20, 0, 0);
        }
        else
        {
            m_RTCameraRoot.SetActive(true);
        }

        // Unity's object truthiness checks that the selection and the camera objects still exist.
        if (selectedObject && m_RTCameraRoot && m_RTCamera)
        {
            // Putting the previous object back first keeps the arrays describing only one
            // selection.
            RestoreThingLayers();
            m_ThingObject = selectedObject;
            // The selected object and its children move to layer 17; their layers are restored
            // on the next selection or on destroy.
            m_ThingTransforms = m_ThingObject.GetComponentsInChildren<Transform>(true);
            m_ThingLayers = new int[m_ThingTransforms.Length];
            for (int i = 0; i < m_ThingTransforms.Length; i++)
            {
                // The original layer must be saved before it is overwritten; RestoreThingLayers
                // relies on index i matching across both arrays.
                m_ThingLayers[i] = m_ThingTransforms[i].gameObject.layer;
                m_ThingTransforms[i].gameObject.layer = MyGlobal.Layer_RTShowThing;
            }

            // The average of the renderer centers seeds the Bounds. A zero-size box at the origin
            // would stretch the union to include the origin. With no renderers, the bounds stay
            // zero-size at the origin, the radius is 0, and the camera sits at the center.
            Vector3 v3Center = Vector3.zero;
            Renderer[] array_meshRenderer = selectedObject.GetComponentsInChildren<Renderer>();

            if (array_meshRenderer.Length > 0)
            {
                foreach (Renderer re in array_meshRenderer)
                {
                    v3Center += re.bounds.center;
                }
                v3Center /= array_meshRenderer.Length;
            }

            Bounds bounds = new Bounds(v3Center, Vector3.zero);
            foreach (Renderer re in array_meshRenderer)
            {
                bounds.Encapsulate(re.bounds);
            }

            v3Center = bounds.center;
            m_ThingCenter = v3Center;
            m_ThingSize = bounds.size;

            Quaternion q = Quaternion.Euler(20 , 180.0f, 0.0f);
            // Only width and height set the distance; depth is ignored.
            float fRadius = m_ThingSize.x > m_ThingSize.y ? m_ThingSize.x : m_ThingSize.y;
            // For size (2,1,3) the radius is 2 and the distance 4.8. q*forward is about
            // (0,-0.34,-0.94), so the camera goes about 1.64 above and 4.51 toward +z from the
            // center, looking down 20 degrees.
            Vector3 cameraPos = v3Center - (q * (Vector3.forward * fRadius * 2.4f));

            // The root stays at the center's height so LookAt gives it a level yaw; the child
            // camera is then raised to cameraPos.
            m_RTCameraRoot.transform.position = new Vector3(cameraPos.x, v3Center.y, cameraPos.z);
            m_RTCameraRoot.transform.LookAt(m_ThingCenter, Vector3.up);
            m_RTCamera.transform.position = cameraPos;

            // debug
            if (m_ShowDebugBound)
            {
                var dummy = GameObject.Find("RTCamera/rtBoundCube");
                if (dummy) { Destroy(dummy); }

                m_DebugBoundBox = CreateCube("rtBoundCube", bounds.min, bounds.max);
                m_DebugBoundBox.transform.SetParent(m_RTCamera.gameObject.transform);
                m_DebugBoundBox.layer = MyGlobal.Layer_RTShowThing;

                // Standard shader set up as premultiplied transparency; queue 3000 is the
                // transparent queue, so the alpha of 0.1 shows through.
                Material mat = new Material(Shader.Find("Standard"));
                if (mat)
                {
                    mat.color = new Color(0.2f, 0.2f, 0.8f, 0.1f);
                    mat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                    mat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                    mat.SetInt("_ZWrite", 0);
                    mat.DisableKeyword("_ALPHATEST_ON");
                    mat.DisableKeyword("_ALPHABLEND_ON");
                    mat.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                    mat.renderQueue = 3000;
                    m_DebugBoundBox.GetComponent<Renderer>().material = mat;
                }
            }
        }
    }

    private void RestoreThingLayers()
    {
        // Setting this to null at the end makes repeat calls a no-op. Destroyed children compare
        // equal to null and are skipped.
        if (m_ThingTransforms == null) { return; }
        for (int i = 0; i < m_ThingTransforms.Length; i++)
        {
            if (m_ThingTransforms[i] != null) { m_ThingTransforms[i].gameObject.layer = m_ThingLayers[i]; }
        }
        m_ThingTransforms = null;
    }

    private static GameObject CreateCube(string name, Vector3 min, Vector3 max)
    {
        GameObject cube = new GameObject(name);

        MeshFilter mf = cube.AddComponent<MeshFilter>();
        MeshRenderer mr = cube.AddComponent<MeshRenderer>();

        // Four vertices per face, so each of the six faces has its own corners: 24 vertices, and
        // 36 indices for two triangles per face.
        Vector3[] vs = new Vector3[24];

        int[] tris = new int[36];

        //front
        vs[0].Set(max.x, min.y, max.z);
        vs[1].Set(min.x, min.y, max.z);
        vs[2].Set(max.x, max.y, max.z);
        vs[3].Set(min.x, max.y, max.z);

        //Back
        vs[4].Set(vs[2].x, vs[2].y, min.z);
        vs[5].Set(vs[3].x, vs[3].y, min.z);
        vs[6].Set(vs[0].x, vs[0].y, min.z);
        vs[7].Set(vs[1].x, vs[1].y, min.z);

        //Top
        vs[8] = vs[2];
        // Vector3 is a struct, so these assignments copy corner values.
        vs[9] = vs[3];
        vs[10] = vs[4];
        vs[11] = vs[5];

        //Bottom
        vs[12].Set(vs[10].x, min.y, vs[10].z);
        vs[13].Set(vs[11].x, min.y, vs[11].z);
        vs[14].Set(vs[8].x, min.y, vs[8].z);
        vs[15].Set(vs[9].x, min.y, vs[9].z);

        //Right
        vs[16] = vs[6];
        vs[17] = vs[0];
        vs[18] = vs[4];
        vs[19] = vs[2];


        //Left

        vs[20].Set(min.x, vs[18].y, vs[18].z);
        vs[21].Set(min.x, vs[19].y, vs[19].z);
        vs[22].Set(min.x, vs[16].y, vs[16].z);
        vs[23].Set(min.x, vs[17].y, vs[17].z);





        int num = 0;
        for (int i = 0; i < 24; i = i + 4)
        {
            // Each quad uses index pattern (0,3,1),(0,2,3) from its first vertex.
            tris[num++] = i + 0;
            tris[num++] = i + 3;
            tris[num++] = i + 1;

            tris[num++] = i + 0;
            tris[num++] = i + 2;
            tris[num++] = i + 3;
        }

        // Vertices are assigned before triangles, because triangle indices must refer to vertices
        // that already exist.
        mf.mesh.vertices = vs;
        mf.mesh.triangles = tris;

        return cube;
    }
}
