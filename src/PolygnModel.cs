/*
 * Builds Unity meshes for walls with openings, attribute faces, raised decorative bodies and
 * pillars from 2D outlines. FacePoints and WallPoints mirror a wall outline along its length,
 * stretch its ends by the mitre lengths from GetLengthChangeByAngle, and recentre outline and
 * holes on the bounding-box centre. AddFace then fills a MeshData with triangulated caps through
 * the Polygon and Triangulator types, and AddSide adds quad strips between two depths. SetMesh
 * turns each MeshData into a Mesh with filter, renderer and collider. The only shared state is the
 * lazily created singleton and one default Standard material.
 */
using System.Collections.Generic;
using Sebastian.Geometry;
using UnityEngine;

/// <summary>
/// 多边形挤出模型：墙体（门洞、转角斜切）、墙面/天花/地面的属性面、凸起的装饰体和立柱。
/// 墙的二维坐标x是到墙起点的距离（minMaxX.x..minMaxX.y），y向上；墙模型局部-X指向墙的方向，+Z一侧是装饰面。
/// 天花、地面的二维坐标是平面的(x, z)。
/// </summary>
public class PolygnModel
{
    /// <summary>
    /// Created on the first read of instance. The class has no instance fields, so all callers
    /// share stateless behaviour.
    /// </summary>
    private static PolygnModel _instance;

    //墙面属性面离开墙体表面的距离，两个面不重合
    private const float FaceOffset = 0.002f;

    /// <summary>
    /// Shared by every mesh built without a material; DefaultMaterial creates it once.
    /// </summary>
    private static Material s_defaultMaterial;

    /// <summary>
    /// Lazy getter: no instance exists until first access.
    /// </summary>
    public static PolygnModel instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PolygnModel();
            }
            return _instance;
        }
    }

    /// <summary>
    /// 转角处墙面长度的变化（正数为缩短），angleList为GetLinesAngle求出的终点两角、起点两角（反序）。
    /// 返回：[0]终点+Z面，[1]起点+Z面（取反，正数为伸长），[2]终点-Z面，[3]起点-Z面（取反）；
    /// 斜切长度 = 半墙厚 / tan(角/2)，只连一面墙的端点为0
    /// </summary>
    public List<float> GetLengthChangeByAngle(List<float> angleList, float width)
    {
        float half = width * 0.5f;
        List<float> result = new List<float>();
        // Entries 0 and 1 are half the width times the half-angle cotangent of angles 0 and 2;
        // entries 2 and 3 are the negated values for angles 1 and 3. With width 0.24 and angle 90,
        // tan 45° is 1, giving 0.12.
        result.Add(half * HalfCot(angleList, 0));
        result.Add(half * HalfCot(angleList, 2));
        result.Add(-half * HalfCot(angleList, 1));
        result.Add(-half * HalfCot(angleList, 3));
        return result;
    }

    private float HalfCot(List<float> angleList, int index)
    {
        // A null list or a missing angle gives 0, so that end is not mitred.
        if (angleList == null || index >= angleList.Count)
        {
            return 0;
        }
        float angle = angleList[index];
        // 0为自由端；超出±360是没有找到相邻墙时留下的初值
        if (Mathf.Abs(angle) < 0.01f || Mathf.Abs(angle) >= 360f)
        {
            return 0;
        }
        // Angle 120 gives tan 60° ≈ 1.732, so the cotangent is about 0.577. Angle 180 gives a huge
        // tangent, so a straight continuation yields a change of almost 0.
        float tan = Mathf.Tan(angle * 0.5f * Mathf.Deg2Rad);
        return Mathf.Abs(tan) < 0.0001f ? 0 : 1f / tan;
    }

    /// <summary>
    /// 墙体：轮廓（含门洞缺口）挤出墙厚，中心在轮廓包围盒中心，两端按转角斜切
    /// </summary>
    public GameObject CreateDoorCuble(List<Vector2> polygns, List<List<Vector2>> holeLists, List<float> angleList, float wallThick, string name)
    {
        // The centre comes from the unstretched outline, so mitre changes shift the ends
        // asymmetrically around the mesh origin.
        Vector2 min = ModelUtility.GetMinPos(polygns);
        Vector2 max = ModelUtility.GetMaxPos(polygns);
        Vector2 minMaxX = new Vector2(min.x, max.x);
        Vector2 center = (min + max) * 0.5f;
        List<float> change = GetLengthChangeByAngle(angleList, wallThick);

        // Front (+Z) and back (-Z) use different end changes, so at a corner the two faces differ
        // in length. AddSide joins them point by point, which works because WallPoints keeps the
        // point count and order.
        List<Vector2> front = Offset(WallPoints(polygns, minMaxX, change[0], change[1]), center);
        List<Vector2> back = Offset(WallPoints(polygns, minMaxX, change[2], change[3]), center);
        // Holes are only shifted by the same centre; they are neither mirrored nor stretched here.
        List<List<Vector2>> holes = OffsetHoles(holeLists, center);

        MeshData md = new MeshData();
        float half = wallThick * 0.5f;
        AddFace(md, front, holes, half, 0, Vector3.forward, true);
        AddFace(md, back, holes, -half, 0, Vector3.back, false);
        // The outer strip runs from the front outline at +half to the back outline at -half.
        AddSide(md, front, back, half, -half, 0, false);
        foreach (List<Vector2> hole in holes)
        {
            // Each hole ring serves as both rings, so its strip is a straight tube through the
            // wall, facing inward because isHole is set.
            AddSide(md, hole, hole, half, -half, 0, true);
        }
        GameObject go = new GameObject(name);
        // All parts go into a single mesh on the returned object, with no child nodes.
        SetMesh(go, md, DefaultMaterial());
        return go;
    }

    /// <summary>
    /// 属性面：返回名为name的节点，子节点"front"是面。墙(modelType 0)面在墙厚一半外的+Z侧；天花(1)朝下、地面(2)朝上，在y=0。
    /// 墙的轮廓按墙长镜像、两端按转角伸缩，洞已由调用方镜像
    /// </summary>
    public GameObject CreateAttributePanle(Vector2 minMaxX, List<Vector2> polygns, List<List<Vector2>> holeLists, List<float> angleList, float width, string name, int modelType)
    {
        Vector3 childPos;
        List<List<Vector2>> holes;
        // Returns the centred outline plus the centred holes and the child offset that compensates
        // for the asymmetric wall stretch.
        List<Vector2> points = FacePoints(minMaxX, polygns, holeLists, angleList, width, modelType, out holes, out childPos);

        MeshData md = new MeshData();
        if (modelType == 0)
        {
            // With width 0.24 the face sits at z = 0.12 + 0.002 = 0.122, just off the wall
            // surface.
            AddFace(md, points, holes, width * 0.5f + FaceOffset, 0, Vector3.forward, true);
        }
        else
        {
            // Type 1 faces down; every other non-zero type faces up. These faces lie in the XZ
            // plane at y = 0 without mirrored u.
            AddFace(md, points, holes, 0, modelType, modelType == 1 ? Vector3.down : Vector3.up, false);
        }

        GameObject root = new GameObject(name);
        CreateChild(root, "front", md, DefaultMaterial(), childPos);
        return root;
    }

    /// <summary>
    /// 凸起的装饰体：属性面的轮廓挤出raisedHeight。墙沿Z居中（调用方再推到墙面外），地面向上、天花向下。
    /// 子节点：front（外表面）、back、edgeSide（外侧面）、holeSide（洞的侧面）
    /// </summary>
    public GameObject CreateExtrudeHoleCube(Vector2 minMaxX, List<Vector2> polygns, List<List<Vector2>> holeLists, List<float> angleList, float width, float raisedHeight, Material material, string name, int modelType)
    {
        Vector3 childPos;
        List<List<Vector2>> holes;
        List<Vector2> points = FacePoints(minMaxX, polygns, holeLists, angleList, width, modelType, out holes, out childPos);

        // A wall body is centred on z = 0. For a ceiling with raisedHeight 0.1 the front is at y =
        // -0.1 and the back at 0; for a floor the front is at +0.1.
        float frontDepth = raisedHeight * 0.5f;
        float backDepth = -raisedHeight * 0.5f;
        Vector3 axis = Vector3.forward;
        if (modelType != 0)
        {
            frontDepth = modelType == 1 ? -raisedHeight : raisedHeight;
            backDepth = 0;
            axis = Vector3.up;
        }
        // Points from the back cap to the front cap. With raisedHeight 0, Mathf.Sign gives 1, so
        // both caps coincide with opposite normals.
        Vector3 frontNormal = axis * Mathf.Sign(frontDepth - backDepth);
        Material mat = material != null ? material : DefaultMaterial();

        GameObject root = new GameObject(name);
        MeshData frontMd = new MeshData();
        // For walls the front's u is mirrored and the back's is not; for ceilings and floors it is
        // the other way round.
        AddFace(frontMd, points, holes, frontDepth, modelType, frontNormal, modelType == 0);
        CreateChild(root, "front", frontMd, mat, childPos);

        MeshData backMd = new MeshData();
        AddFace(backMd, points, holes, backDepth, modelType, -frontNormal, modelType != 0);
        CreateChild(root, "back", backMd, mat, childPos);

        MeshData edgeMd = new MeshData();
        // The same outline is used for both rings; only the depth differs, so the sides are
        // straight.
        AddSide(edgeMd, points, points, frontDepth, backDepth, modelType, false);
        CreateChild(root, "edgeSide", edgeMd, mat, childPos);

        // holeSide exists only when at least one hole of 3 or more points survived OffsetHoles.
        if (holes.Count > 0)
        {
            MeshData holeMd = new MeshData();
            foreach (List<Vector2> hole in holes)
            {
                AddSide(holeMd, hole, hole, frontDepth, backDepth, modelType, true);
            }
            CreateChild(root, "holeSide", holeMd, mat, childPos);
        }
        return root;
    }

    /// <summary>
    /// 立柱：以中心为原点的长方体，四个侧面是子节点front_f(-Z)、front_r(+X)、front_b(+Z)、front_l(-X)
    /// </summary>
    public GameObject CreatePillarCuble(float xLength, float height, float yWidth, Material material)
    {
        GameObject root = new GameObject("pillar");
        Material mat = material != null ? material : DefaultMaterial();
        // Each face is a quad facing -Z in its child's space. Rotating by 0, -90, 180 and 90
        // degrees about Y turns it to face -Z, +X, +Z and -X. The faces sit half the other
        // dimension away from the centre.
        CreatePillarFace(root, "front_f", xLength, height, new Vector3(0, 0, -yWidth * 0.5f), 0, mat);
        CreatePillarFace(root, "front_r", yWidth, height, new Vector3(xLength * 0.5f, 0, 0), -90, mat);
        CreatePillarFace(root, "front_b", xLength, height, new Vector3(0, 0, yWidth * 0.5f), 180, mat);
        CreatePillarFace(root, "front_l", yWidth, height, new Vector3(-xLength * 0.5f, 0, 0), 90, mat);
        // Runs after all four children exist because SetPillarUV finds the faces by name.
        SetPillarUV(root);
        return root;
    }

    /// <summary>
    /// 立柱四面的uv绕柱连续：u按front_f的宽度归一（与取front_f尺寸的铺贴一致），v为0..1
    /// </summary>
    public void SetPillarUV(GameObject go)
    {
        // The order fixes the running u offset around the pillar.
        string[] faces = { "front_f", "front_r", "front_b", "front_l" };
        float frontWidth = 0;
        float offset = 0;
        for (int i = 0; i < faces.Length; i++)
        {
            Transform face = go.transform.Find(faces[i]);
            MeshFilter filter = face != null ? face.GetComponent<MeshFilter>() : null;
            if (filter == null || filter.sharedMesh == null)
            {
                continue;
            }
            Mesh mesh = filter.sharedMesh;
            Bounds bounds = mesh.bounds;
            if (i == 0)
            {
                // Only the first face sets the width; if front_f is missing, the width stays 0 and
                // the divisor falls back to 1.
                frontWidth = bounds.size.x > 0 ? bounds.size.x : 1;
            }
            Vector3[] vertices = mesh.vertices;
            List<Vector2> uv = new List<Vector2>();
            for (int j = 0; j < vertices.Length; j++)
            {
                // For a pillar 2 wide and 1 deep, u runs 0..1 on front_f, 1..1.5 on front_r,
                // 1.5..2.5 on front_b and 2.5..3 on front_l.
                float u = (offset + vertices[j].x - bounds.min.x) / (frontWidth > 0 ? frontWidth : 1);
                float v = bounds.size.y > 0 ? (vertices[j].y - bounds.min.y) / bounds.size.y : 0;
                uv.Add(new Vector2(u, v));
            }
            mesh.SetUVs(0, uv);
            // Channel 1 gets the same values, as SetMesh also writes.
            mesh.SetUVs(1, uv);
            // A skipped face adds nothing to the offset.
            offset += bounds.size.x;
        }
    }

    private void CreatePillarFace(GameObject root, string name, float width, float height, Vector3 pos, float angleY, Material mat)
    {
        List<Vector2> quad = new List<Vector2>();
        // The quad is centred on the child's origin, so the child position places the face centre.
        quad.Add(new Vector2(-width * 0.5f, -height * 0.5f));
        quad.Add(new Vector2(-width * 0.5f, height * 0.5f));
        quad.Add(new Vector2(width * 0.5f, height * 0.5f));
        quad.Add(new Vector2(width * 0.5f, -height * 0.5f));
        MeshData md = new MeshData();
        // The normal given here only decides the winding; AddFace flips triangles to match it.
        AddFace(md, quad, new List<List<Vector2>>(), 0, 0, Vector3.back, false);
        GameObject child = CreateChild(root, name, md, mat, pos);
        child.transform.localRotation = Quaternion.Euler(0, angleY, 0);
    }

    /// <summary>
    /// 属性面/凸起体的二维轮廓，以（墙为伸缩后的）包围盒中心为原点；childPos为面相对返回节点的位置：
    /// 调用方按伸缩后长度(长+两端变化)的中心摆放，墙的真实中心差两端变化的一半
    /// </summary>
    private List<Vector2> FacePoints(Vector2 minMaxX, List<Vector2> polygns, List<List<Vector2>> holeLists, List<float> angleList, float width, int modelType, out List<List<Vector2>> holes, out Vector3 childPos)
    {
        List<Vector2> points = polygns;
        childPos = Vector3.zero;
        if (modelType == 0)
        {
            // Only walls are mirrored and stretched; other types use the outline as given, with
            // childPos at zero.
            List<float> change = GetLengthChangeByAngle(angleList, width);
            points = WallPoints(polygns, minMaxX, change[0], change[1]);
            // Changes of 0.12 and 0.05 give childPos.x = 0.085.
            childPos = new Vector3((change[0] + change[1]) * 0.5f, 0, 0);
        }
        // Unlike CreateDoorCuble, the centre is taken after stretching.
        Vector2 center = (ModelUtility.GetMinPos(points) + ModelUtility.GetMaxPos(points)) * 0.5f;
        holes = OffsetHoles(holeLists, center);
        return Offset(points, center);
    }

    /// <summary>
    /// 墙面轮廓按墙长镜像（x' = min + max - x），落在两端的点加上该端的长度变化
    /// </summary>
    private List<Vector2> WallPoints(List<Vector2> polygns, Vector2 minMaxX, float endChange, float startChange)
    {
        List<Vector2> result = new List<Vector2>();
        for (int i = 0; i < polygns.Count; i++)
        {
            // Mirror within the wall length: with minMaxX (0,4), x = 1 becomes 3, x = 0 becomes 4
            // and x = 4 becomes 0.
            float x = minMaxX.x + minMaxX.y - polygns[i].x;
            // At the min end a positive change moves the point inward; at the max end it moves it
            // outward. Which end a point lies on is judged by ModelUtility.IsQual.
            if (ModelUtility.IsQual(x, minMaxX.x))
            {
                x += endChange;
            }
            else if (ModelUtility.IsQual(x, minMaxX.y))
            {
                x += startChange;
            }
            result.Add(new Vector2(x, polygns[i].y));
        }
        return result;
    }

    private List<Vector2> Offset(List<Vector2> points, Vector2 center)
    {
        List<Vector2> result = new List<Vector2>();
        for (int i = 0; i < points.Count; i++)
        {
            result.Add(points[i] - center);
        }
        return result;
    }

    private List<List<Vector2>> OffsetHoles(List<List<Vector2>> holeLists, Vector2 center)
    {
        List<List<Vector2>> result = new List<List<Vector2>>();
        if (holeLists != null)
        {
            for (int i = 0; i < holeLists.Count; i++)
            {
                // Holes with fewer than 3 points are dropped, so a null list or only tiny holes
                // yields an empty list.
                if (holeLists[i].Count > 2)
                {
                    result.Add(Offset(holeLists[i], center));
                }
            }
        }
        return result;
    }

    //二维点到三维：墙在XY平面、深度为z；天花地面在XZ平面、深度为y
    private Vector3 To3D(Vector2 p, float depth, int modelType)
    {
        // Every non-zero modelType maps to the XZ plane.
        if (modelType == 0)
        {
            return new Vector3(p.x, p.y, depth);
        }
        return new Vector3(p.x, depth, p.y);
    }

    /// <summary>
    /// 三角化轮廓（可带洞）成一个面，三角形朝向normal；uv为包围盒内0..1（mirrorU时u从右到左）
    /// </summary>
    private void AddFace(MeshData md, List<Vector2> hull, List<List<Vector2>> holes, float depth, int modelType, Vector3 normal, bool mirrorU)
    {
        // Fewer than 3 hull points adds nothing to the MeshData.
        if (hull.Count < 3)
        {
            return;
        }
        Vector2[][] holeArray = new Vector2[holes.Count][];
        for (int i = 0; i < holes.Count; i++)
        {
            holeArray[i] = holes[i].ToArray();
        }
        Polygon polygon = new Polygon(hull.ToArray(), holeArray);
        int[] index = new Triangulator(polygon).Triangulate(true);

        Vector2 min = ModelUtility.GetMinPos(hull);
        Vector2 size = ModelUtility.GetMaxPos(hull) - min;
        // Triangle indices refer to polygon.points, so each is offset by the vertex count already
        // present.
        int start = md.vertices.Count;
        foreach (Vector2 p in polygon.points)
        {
            md.vertices.Add(To3D(p, depth, modelType));
            float u = size.x > 0 ? (p.x - min.x) / size.x : 0;
            // For a hull from x = -2 to 2, a point at x = 1 gets u = 0.75, or 0.25 when mirrored.
            md.uv.Add(new Vector2(mirrorU ? 1 - u : u, size.y > 0 ? (p.y - min.y) / size.y : 0));
        }
        // The first non-degenerate triangle decides the flip, and every triangle of the face is
        // switched together.
        bool flip = false;
        for (int i = 0; i < index.Length; i += 3)
        {
            Vector3 cross = TriangleNormal(md, start + index[i], start + index[i + 1], start + index[i + 2]);
            if (cross.sqrMagnitude > 1e-12f)
            {
                flip = Vector3.Dot(cross, normal) < 0;
                break;
            }
        }
        for (int i = 0; i < index.Length; i += 3)
        {
            md.triangles.Add(start + index[i]);
            // Flipping swaps the second and third index, reversing the winding.
            md.triangles.Add(start + (flip ? index[i + 2] : index[i + 1]));
            md.triangles.Add(start + (flip ? index[i + 1] : index[i + 2]));
        }
    }

    /// <summary>
    /// 两层轮廓之间的侧面，外轮廓朝外，洞的侧面朝洞内；u沿周长、v沿深度
    /// </summary>
    private void AddSide(MeshData md, List<Vector2> ringA, List<Vector2> ringB, float depthA, float depthB, int modelType, bool isHole)
    {
        int count = ringA.Count;
        if (count < 3)
        {
            return;
        }
        // 逆时针环的右法线指向环外；洞的侧面要朝洞内
        bool outwardRight = PlaneTriangle.SignedArea(ringA) > 0;
        if (isHole)
        {
            outwardRight = !outwardRight;
        }
        float perimeter = 0;
        for (int i = 0; i < count; i++)
        {
            perimeter += (ringA[(i + 1) % count] - ringA[i]).magnitude;
        }
        float length = 0;
        for (int i = 0; i < count; i++)
        {
            int next = (i + 1) % count;
            Vector2 edge = ringA[next] - ringA[i];
            // Zero-length edges add no quad, so repeated points leave no degenerate faces.
            if (edge.sqrMagnitude < 1e-12f)
            {
                continue;
            }
            // Edge (1,0) has right normal (0,-1), which is downward and outward on the bottom edge
            // of a counter-clockwise ring.
            Vector2 out2 = outwardRight ? new Vector2(edge.y, -edge.x) : new Vector2(-edge.y, edge.x);
            // Depth 0 lifts the 2D normal into the plane's axes without an offset.
            Vector3 outward = To3D(out2, 0, modelType);

            int start = md.vertices.Count;
            // Each edge gets four vertices of its own, so RecalculateNormals gives flat-shaded
            // sides.
            md.vertices.Add(To3D(ringA[i], depthA, modelType));
            md.vertices.Add(To3D(ringA[next], depthA, modelType));
            md.vertices.Add(To3D(ringB[next], depthB, modelType));
            md.vertices.Add(To3D(ringB[i], depthB, modelType));
            // U follows the accumulated length: on a unit square with perimeter 4, the second edge
            // spans 0.25..0.5. V is 1 at ringA's depth and 0 at ringB's.
            float u0 = perimeter > 0 ? length / perimeter : 0;
            length += edge.magnitude;
            float u1 = perimeter > 0 ? length / perimeter : 0;
            md.uv.Add(new Vector2(u0, 1));
            md.uv.Add(new Vector2(u1, 1));
            md.uv.Add(new Vector2(u1, 0));
            md.uv.Add(new Vector2(u0, 0));

            // Each quad checks its own first triangle against the outward normal.
            bool flip = Vector3.Dot(TriangleNormal(md, start, start + 1, start + 2), outward) < 0;
            md.triangles.Add(start);
            md.triangles.Add(flip ? start + 2 : start + 1);
            md.triangles.Add(flip ? start + 1 : start + 2);
            md.triangles.Add(start);
            md.triangles.Add(flip ? start + 3 : start + 2);
            md.triangles.Add(flip ? start + 2 : start + 3);
        }
    }

    //三角形(a,b,c)的正面法线方向
    private Vector3 TriangleNormal(MeshData md, int a, int b, int c)
    {
        return Vector3.Cross(md.vertices[b] - md.vertices[a], md.vertices[c] - md.vertices[a]);
    }

    private GameObject CreateChild(GameObject root, string name, MeshData md, Material mat, Vector3 localPos)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(root.transform);
        child.transform.localPosition = localPos;
        child.transform.localRotation = Quaternion.identity;
        child.transform.localScale = Vector3.one;
        SetMesh(child, md, mat);
        return child;
    }

    private void SetMesh(GameObject go, MeshData md, Material mat)
    {
        Mesh mesh = new Mesh();
        mesh.name = go.name;
        mesh.vertices = md.vertices.ToArray();
        mesh.triangles = md.triangles.ToArray();
        mesh.SetUVs(0, md.uv);
        mesh.SetUVs(1, md.uv);
        // Normals are recalculated before tangents because Unity's tangent calculation needs
        // normals and UVs.
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
        mesh.RecalculateTangents();
        go.AddComponent<MeshFilter>().sharedMesh = mesh;
        go.AddComponent<MeshRenderer>().sharedMaterial = mat;
        // The collider shares the rendered mesh, so both show the same geometry.
        go.AddComponent<MeshCollider>().sharedMesh = mesh;
    }

    private Material DefaultMaterial()
    {
        if (s_defaultMaterial == null)
        {
            // Created from the built-in Standard shader on first use and then reused.
            s_defaultMaterial = new Material(Shader.Find("Standard"));
        }
        return s_defaultMaterial;
    }

    /// <summary>
    /// The lists run in parallel: AddFace and AddSide add one uv per vertex, and triangles index
    /// into vertices.
    /// </summary>
    private class MeshData
    {
        public List<Vector3> vertices = new List<Vector3>();
        public List<int> triangles = new List<int>();
        public List<Vector2> uv = new List<Vector2>();
    }
}
