/*
 * Lets the user pick an OBJ file and rebuilds it as GameObjects under ktLoadModelTrans, spread
 * over several frames. ShowLoadingProgressPanel checks the extension, shows the panel and starts
 * the LoadModel coroutine. LoadModel parses the file line by line, reads materials through LoadMtl
 * when it meets mtllib, and hands each finished group or material span to CreatePart. Vertex x is
 * negated and triangle winding reversed, undoing what ModeExportOBJ writes. Progress reaches the
 * slider every 500 lines, and the panel hides itself once the model is built.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 读取物料板：选择本地obj文件（ModeExportOBJ导出的格式），读入网格、颜色和贴图，放在ktLoadModelTrans下
/// </summary>
public class LoadObjAndMtl : MonoBehaviour
{
    public Slider progressSlider;   //加载进度
    public Text progressText;

    public void ShowLoadingProgressPanel()
    {
        string path;
        // When OpenFile returns false, nothing is loaded and the panel stays as it is.
        if (!FileControll.OpenFile(out path))
        {
            return;
        }
        // The comparison is lower-cased, so ".OBJ" is also accepted.
        if (Path.GetExtension(path).ToLower() != ".obj")
        {
            FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("只支持OBJ格式");
            return;
        }
        gameObject.SetActive(true);
        // Moving the panel to the last sibling makes it draw above the other UI.
        transform.SetAsLastSibling();
        StartCoroutine(LoadModel(path));
    }

    void SetProgress(float value)
    {
        progressSlider.value = value;
        progressText.text = (int)(value * 100) + "%";
    }

    IEnumerator LoadModel(string objPath)
    {
        SetProgress(0);
        // Yields once so 0% is on screen before the file is read.
        yield return null;
        string folder = Path.GetDirectoryName(objPath);
        // positions and uvs are shared by the whole file because faces index them 1-based;
        // vertices, vertUv and triangles hold only the current part and are cleared by CreatePart.
        Dictionary<string, Material> materials = new Dictionary<string, Material>();
        List<Vector3> positions = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        GameObject root = new GameObject(Path.GetFileNameWithoutExtension(objPath));
        root.transform.SetParent(FindUIObject.ktLoadModelTrans, false);

        // Geometry that comes before any g or o line is named after the root.
        string groupName = root.name;
        Material currMat = null;
        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> vertUv = new List<Vector2>();
        List<int> triangles = new List<int>();

        // The whole file is read at once; only the parsing is spread across frames.
        string[] lines = File.ReadAllLines(objPath);
        for (int i = 0; i < lines.Length; i++)
        {
            // Tokens are split on spaces only, with empty entries removed.
            string[] parts = lines[i].Trim().Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                continue;
            }
            switch (parts[0])
            {
                case "mtllib":
                    // The MTL path is relative to the OBJ's folder; if the file is missing,
                    // LoadMtl returns and the dictionary stays empty.
                    LoadMtl(Path.Combine(folder, parts[1]), materials);
                    break;
                case "g":
                case "o":
                case "usemtl":
                    // 新的组或材质开始时，先生成前一段网格
                    CreatePart(root.transform, groupName, currMat, vertices, vertUv, triangles);
                    // For usemtl, an unknown name leaves currMat null, and CreatePart then gives
                    // that part a new Standard material.
                    if (parts[0] == "usemtl")
                    {
                        materials.TryGetValue(parts[1], out currMat);
                    }
                    else if (parts.Length > 1)
                    {
                        // A g or o line with no name keeps the previous group name.
                        groupName = parts[1];
                    }
                    break;
                case "v":
                    // Negating x undoes the mirroring the exporter applies.
                    positions.Add(new Vector3(-P(parts[1]), P(parts[2]), P(parts[3])));
                    break;
                case "vt":
                    uvs.Add(new Vector2(P(parts[1]), P(parts[2])));
                    break;
                case "f":
                    // Each face corner becomes its own vertex, with nothing shared, so first is
                    // the index of this face's first corner.
                    int first = vertices.Count;
                    for (int n = 1; n < parts.Length; n++)
                    {
                        string[] idx = parts[n].Split('/');
                        // Indices are 1-based, so "f 3/2 4/5 6/1" reads positions[2], positions[3]
                        // and positions[5].
                        vertices.Add(positions[int.Parse(idx[0]) - 1]);
                        // A corner with no UV index, such as "5" or "5//2", gets a zero UV.
                        vertUv.Add(idx.Length > 1 && idx[1].Length > 0 ? uvs[int.Parse(idx[1]) - 1] : Vector2.zero);
                    }
                    // 多边形按扇形拆成三角形，x取反后绕序反转
                    for (int n = 1; n < parts.Length - 2; n++)
                    {
                        // For a quad, parts.Length is 5, so n runs over 1 and 2 and gives (first,
                        // first+2, first+1) and (first, first+3, first+2).
                        triangles.Add(first);
                        triangles.Add(first + n + 1);
                        triangles.Add(first + n);
                    }
                    break;
            }
            if (i % 500 == 0)
            {
                SetProgress((float)i / lines.Length);
                yield return null;
            }
        }
        // Builds the last open part, which no later g, o or usemtl line closed.
        CreatePart(root.transform, groupName, currMat, vertices, vertUv, triangles);
        SetProgress(1);
        yield return null;
        gameObject.SetActive(false);
    }

    void CreatePart(Transform parent, string name, Material mat, List<Vector3> vertices, List<Vector2> uv, List<int> triangles)
    {
        // An empty span only clears its buffers, so back-to-back g or usemtl lines create no empty
        // objects.
        if (triangles.Count == 0)
        {
            vertices.Clear();
            uv.Clear();
            return;
        }
        GameObject part = new GameObject(name);
        part.transform.SetParent(parent, false);
        Mesh mesh = new Mesh();
        mesh.vertices = vertices.ToArray();
        mesh.uv = uv.ToArray();
        mesh.triangles = triangles.ToArray();
        // Normals are recalculated because vn lines are not read.
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        part.AddComponent<MeshFilter>().sharedMesh = mesh;
        // A part without a material gets its own new Standard material.
        part.AddComponent<MeshRenderer>().sharedMaterial = mat != null ? mat : new Material(Shader.Find("Standard"));
        // The collider uses the same mesh as the renderer.
        part.AddComponent<MeshCollider>().sharedMesh = mesh;
        // Clearing makes the next part's face indices start again at 0, matching its own vertex
        // list.
        vertices.Clear();
        uv.Clear();
        triangles.Clear();
    }

    void LoadMtl(string mtlPath, Dictionary<string, Material> materials)
    {
        if (!File.Exists(mtlPath))
        {
            return;
        }
        Material mat = null;
        foreach (string line in File.ReadAllLines(mtlPath))
        {
            string[] parts = line.Trim().Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            // Lines with fewer than two tokens, including bare keywords, are skipped.
            if (parts.Length < 2)
            {
                continue;
            }
            if (parts[0] == "newmtl")
            {
                mat = new Material(Shader.Find("Standard"));
                mat.name = parts[1];
                // A repeated newmtl name replaces the earlier entry in the dictionary.
                materials[parts[1]] = mat;
            }
            else if (mat != null && parts[0] == "Kd" && parts.Length > 3)
            {
                // Kd is read as RGB with alpha forced to 1; it needs four tokens.
                mat.color = new Color(P(parts[1]), P(parts[2]), P(parts[3]), 1);
            }
            else if (mat != null && parts[0] == "map_Kd")
            {
                // The texture path is relative to the MTL's folder; if the file is missing, the
                // material keeps only its colour.
                string texPath = Path.Combine(Path.GetDirectoryName(mtlPath), parts[1]);
                if (File.Exists(texPath))
                {
                    // LoadImage resizes the 2x2 placeholder to the size of the image.
                    Texture2D tex = new Texture2D(2, 2);
                    tex.LoadImage(File.ReadAllBytes(texPath));
                    mat.mainTexture = tex;
                }
            }
        }
    }

    static float P(string value)
    {
        // Invariant culture makes "0.5" parse the same whatever decimal separator the system uses.
        return float.Parse(value, CultureInfo.InvariantCulture);
    }
}
