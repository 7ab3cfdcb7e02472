/*
 * Writes every MeshFilter under a model into one OBJ file and a matching MTL beside it, and can
 * copy one texture next to them under the OBJ's name. Each mesh becomes its own group and material
 * named objName_i, with its material colour as Kd. Vertices are moved into the model root's local
 * space, x is negated and triangle winding reversed, the inverse of what LoadObjAndMtl does. OBJ
 * indices are global and 1-based, so a running offset shifts each mesh's indices past the vertices
 * already written.
 */
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// 把模型（KT板）导出为obj文件，贴图复制到obj旁并写入同名mtl
/// </summary>
public class ModeExportOBJ
{
    public static void SaveModeToOBJ(GameObject model, string texPath, string objPath)
    {
        string folder = Path.GetDirectoryName(objPath);
        string objName = Path.GetFileNameWithoutExtension(objPath);
        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }
        string texName = string.Empty;
        if (!string.IsNullOrEmpty(texPath) && File.Exists(texPath))
        {
            // The texture is renamed after the OBJ, e.g. texPath "a/b.png" with objPath
            // "out/m.obj" gives "out/m.png".
            texName = objName + Path.GetExtension(texPath);
            string texTarget = Path.Combine(folder, texName);
            // Copying is skipped when source and target are the same file; otherwise an existing
            // target is overwritten.
            if (Path.GetFullPath(texTarget) != Path.GetFullPath(texPath))
            {
                File.Copy(texPath, texTarget, true);
            }
        }
        StringBuilder mtl = new StringBuilder();
        StringBuilder obj = new StringBuilder();
        // Points to the MTL written at the end of this method.
        obj.Append("mtllib ").Append(objName).Append(".mtl\n");

        Transform root = model.transform;
        // OBJ vertex indices start at 1.
        int offset = 1;
        MeshFilter[] filters = model.GetComponentsInChildren<MeshFilter>();
        for (int i = 0; i < filters.Length; i++)
        {
            Mesh mesh = filters[i].sharedMesh;
            if (mesh == null)
            {
                continue;
            }
            // Uses the filter's position i, so meshes skipped for being null leave gaps in the
            // numbering.
            string matName = objName + "_" + i;
            mtl.Append("newmtl ").Append(matName).Append('\n');
            Renderer renderer = filters[i].GetComponent<Renderer>();
            // Exports white when there is no renderer or material.
            Color color = (renderer != null && renderer.sharedMaterial != null) ? renderer.sharedMaterial.color : Color.white;
            mtl.Append("Kd ").Append(F(color.r)).Append(' ').Append(F(color.g)).Append(' ').Append(F(color.b)).Append('\n');
            // Every mesh whose material has a main texture points to the same single copied file.
            if (!string.IsNullOrEmpty(texName) && renderer != null && renderer.sharedMaterial != null && renderer.sharedMaterial.mainTexture != null)
            {
                mtl.Append("map_Kd ").Append(texName).Append('\n');
            }

            obj.Append("g ").Append(filters[i].name).Append('\n');
            obj.Append("usemtl ").Append(matName).Append('\n');
            Vector3[] vertices = mesh.vertices;
            Vector2[] uv = mesh.uv;
            for (int v = 0; v < vertices.Length; v++)
            {
                // 顶点换算到模型根节点的本地坐标；obj为右手坐标系，x取反
                Vector3 p = root.InverseTransformPoint(filters[i].transform.TransformPoint(vertices[v]));
                // Vertices are written in root space, so the root's own transform is not baked in.
                obj.Append("v ").Append(F(-p.x)).Append(' ').Append(F(p.y)).Append(' ').Append(F(p.z)).Append('\n');
            }
            for (int v = 0; v < vertices.Length; v++)
            {
                // Missing UVs are written as zero so there are always as many vt lines as v lines,
                // which lets each face corner use one index for both.
                Vector2 t = v < uv.Length ? uv[v] : Vector2.zero;
                obj.Append("vt ").Append(F(t.x)).Append(' ').Append(F(t.y)).Append('\n');
            }
            int[] triangles = mesh.triangles;
            // The t + 2 test leaves out a trailing incomplete triangle.
            for (int t = 0; t + 2 < triangles.Length; t += 3)
            {
                // x取反后绕序反转
                int a = triangles[t] + offset, b = triangles[t + 2] + offset, c = triangles[t + 1] + offset;
                // Each corner is written as v/vt with the same number; swapping the second and
                // third index turns the first mesh's triangle (0,1,2) into "f 1/1 3/3 2/2".
                obj.Append("f ").Append(a).Append('/').Append(a).Append(' ')
                    .Append(b).Append('/').Append(b).Append(' ')
                    .Append(c).Append('/').Append(c).Append('\n');
            }
            // The next mesh's indices start after this one's vertices, e.g. a 4-vertex first mesh
            // makes the second start at 5.
            offset += vertices.Length;
        }
        // Both files are overwritten if they exist.
        File.WriteAllText(objPath, obj.ToString());
        File.WriteAllText(Path.Combine(folder, objName + ".mtl"), mtl.ToString());
    }

    static string F(float value)
    {
        // Keeps "." as the decimal point and drops trailing zeros, e.g. 1.5f gives "1.5" and 2f
        // gives "2".
        return value.ToString("0.######", CultureInfo.InvariantCulture);
    }
}
