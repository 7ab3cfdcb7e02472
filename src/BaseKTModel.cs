/*
 * Builds a closed board mesh with holes from a 2D outline and hole loops. The input is mirrored in
 * x, then turned into a front panel, a back panel and side strips for the outline and for each
 * hole, all parented under one new GameObject. CreateKTModel drives the work: GeneraterHolePanle
 * triangulates a flat face with the Sebastian.Geometry triangulator, and CreateEdgeMesh builds a
 * quad strip between the two faces with averaged corner normals. The single instance is created on
 * first access and keeps no state between calls.
 */
using DorbeLix;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseKTModel
{
    static BaseKTModel _instance = null;
    public static BaseKTModel Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new BaseKTModel();
            }
            return _instance;
        }
    }

    /// <summary>
    /// points is copied before it is edited, but each list inside holeLists is rewritten in place,
    /// so the caller's hole lists come back mirrored and reversed. thick is the full board
    /// thickness. Returns the parent named name, with children front, back, edgeSide and one
    /// holeSide per hole.
    /// </summary>
    public GameObject CreateKTModel(List<Vector2> points, List<List<Vector2>> holeLists, float thick, bool isFront, String name = "KTBoard")
    {
        GameObject go = new GameObject(name);
        //转换为mesh局部坐标系
        List<Vector2> outpoints = new List<Vector2>();
        for (int i = 0; i < points.Count; i++)
        {
            outpoints.Add(points[i]);
        }

        //修正数据
        Vector2 maxOut = ModelUtility.GetMaxPos(outpoints);
        // Each x becomes maxOut.x - x, using the outline's ModelUtility.GetMaxPos result; with
        // maxOut.x = 5, a point at x = 3 moves to 2. Holes use the outline's value rather than
        // their own, so they keep their place inside the mirrored outline.
        for (int i = 0; i < holeLists.Count; i++)
        {
            List<Vector2> tempE = new List<Vector2>();
            for (int j = 0; j < holeLists[i].Count; j++)
            {
                Vector2 pos = holeLists[i][j];
                tempE.Add(new Vector2(-(pos.x - maxOut.x), pos.y));
            }
            // Mirroring flips a loop's direction, and the Reverse below gives back the winding it
            // had before mirroring.
            holeLists[i].Clear();
            holeLists[i].AddRange(tempE);
            //逆序数组
            holeLists[i].Reverse();
        }
        // The outline is mirrored with the same maxOut.x and reversed for the same reason.
        List<Vector2> tempOut = new List<Vector2>();
        for (int i = 0; i < outpoints.Count; i++)
        {
            tempOut.Add(new Vector2(-(outpoints[i].x - maxOut.x), outpoints[i].y));
        }
        outpoints.Clear();
        outpoints.AddRange(tempOut);
        //逆序数组
        outpoints.Reverse();
        //正面部分
        GameObject go1 = GeneraterHolePanle(outpoints, holeLists, isFront, "front");
        // Both faces use the same loops but opposite winding flags, so their recalculated normals
        // point away from each other. The z offsets of plus and minus thick/2 put them on the two
        // sides of the local origin.
        go1.transform.SetParent(go.transform);
        go1.transform.localScale = Vector3.one;
        go1.transform.localRotation = Quaternion.identity;
        go1.transform.localPosition = new Vector3(0, 0, thick * 0.5f);
        //背面部分
        GameObject go2 = GeneraterHolePanle(outpoints, holeLists, !isFront, "back");
        go2.transform.SetParent(go.transform);
        go2.transform.localScale = Vector3.one;
        go2.transform.localRotation = Quaternion.identity;
        go2.transform.localPosition = new Vector3(0, 0, -thick * 0.5f);
        //边线部分
        GameObject go3 = CreateEdgeMesh(outpoints, outpoints, thick, true, "edgeSide");
        // Every strip is given the outline as centerPos, so hole strips are shifted by the
        // outline's center rather than their own and stay aligned with the outline strip.
        go3.transform.SetParent(go.transform);
        go3.transform.localPosition = Vector3.zero;
        // false flips each hole strip's winding and normals relative to the outline strip.
        for (int i = 0; i < holeLists.Count; i++)
        {
            GameObject go4 = CreateEdgeMesh(holeLists[i], outpoints, thick, false, "holeSide");
            go4.transform.SetParent(go.transform);
            go4.transform.localPosition = Vector3.zero;
        }
        return go;
    }
    /// <summary>
    /// 生成未经过偏移的面
    /// </summary>
    GameObject GeneraterHolePanle(List<Vector2> points, List<List<Vector2>> holeLists, bool isFace, String name)
    {
        // Triangulates the outline with its holes, and isFace is passed to Triangulate to choose
        // the triangle winding. Vertices are poly.points recentered on the midpoint of
        // ModelUtility.GetMinPos and GetMaxPos and laid at z = 0; the caller sets the z offset.
        // Each call makes its own Standard material.
        GameObject go = new GameObject(name);
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();
        Vector2[][] holeArray = new Vector2[holeLists.Count][];
        for (int i = 0; i < holeLists.Count; i++)
        {
            holeArray[i] = holeLists[i].ToArray();
        }
        Sebastian.Geometry.Polygon poly = new Sebastian.Geometry.Polygon(points.ToArray(), holeArray);
        Sebastian.Geometry.Triangulator tri = new Sebastian.Geometry.Triangulator(poly);
        int[] triangles = tri.Triangulate(isFace);
        List<Vector3> vers = new List<Vector3>();
        List<Vector2> tempListV = new List<Vector2>();
        for (int i = 0; i < poly.points.Length; i++)
        {
            tempListV.Add(poly.points[i]);
        }
        Vector3 minp1 = ModelUtility.GetMinPos(tempListV);
        Vector3 maxp1 = ModelUtility.GetMaxPos(tempListV);
        Vector3 center1 = (minp1 + maxp1) * 0.5f;
        // With min (0,0) and max (4,2), the center is (2,1), so a point (3,2) becomes vertex
        // (1,1,0).
        for (int i = 0; i < poly.points.Length; i++)
        {
            vers.Add(new Vector3(poly.points[i].x - center1.x, poly.points[i].y - center1.y, 0));
        }

        //大扇面，对称后重新计算uv
        List<Vector2> tempverts = new List<Vector2>();
        // UVs come from positions mirrored in x about the center, so with center (2,1) the point
        // (3,2) gives (-1,1) before ModelUtility.AddUV01 maps it. Channels 0 and 1 both receive
        // uv.
        for (int i = 0; i < poly.points.Length; i++)
        {
            tempverts.Add(new Vector2(-poly.points[i].x + center1.x, poly.points[i].y - center1.y));
        }
        //生成立体纹理坐标
        List<Vector2> uv = new List<Vector2>();
        List<Vector2> uv3d = new List<Vector2>();
        ModelUtility.AddUV01(uv, uv3d, tempverts, false);
        Mesh mesh = new Mesh();
        mesh.SetVertices(vers);
        mesh.SetTriangles(triangles, 0);
        mesh.SetUVs(0, uv);
        mesh.SetUVs(1, uv);
        mesh.RecalculateBounds(); // 重新计算顶点位置边界
        // Normals are rebuilt from the triangles, so the winding chosen by isFace decides which
        // side the panel faces.
        mesh.RecalculateNormals(); // 重新渲染法线
        mesh.RecalculateTangents(); // 重新计算切线

        go.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
        go.GetComponent<MeshFilter>().mesh = mesh;
        go.transform.localPosition = Vector3.zero;
        return go;
    }
    /// <summary>
    /// Builds a side wall for a closed loop. Each edge from ModelUtility.GetEdge becomes a separate
    /// quad from z = +width/2 down to -width/2, with four vertices of its own, so UVs and normals
    /// are set per quad. All vertices are shifted by the midpoint of centerPos's min and max.
    /// isFace chooses the winding, and normals are given explicitly instead of being recalculated.
    /// </summary>
    GameObject CreateEdgeMesh(List<Vector2> points, List<Vector2> centerPos, float width, bool isFace = true, String name = "sideEdge")
    {
        GameObject go = new GameObject(name);
        Mesh mesh = go.AddComponent<MeshFilter>().mesh;
        go.AddComponent<MeshRenderer>();
        go.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
        List<Vector3> vecList = new List<Vector3>();
        for (int i = 0; i < points.Count; i++)
        {
            vecList.Add(new Vector3(points[i].x, points[i].y, width * 0.5f));
        }

        Vector3 minp = ModelUtility.GetMinPos(centerPos);
        Vector3 maxp = ModelUtility.GetMaxPos(centerPos);
        Vector3 center = (minp + maxp) * 0.5f;
        // The result is read in pairs: entries i and i+1 are the start and end indices of one edge
        // in vecList, so an odd count would index past the end.
        List<int> listEdgeIndex = ModelUtility.GetEdge(vecList.ToArray());
        List<Vector3> verts = new List<Vector3>();
        List<int> tris = new List<int>();
        List<Vector3> normals = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>();
        List<Vector2> uv2 = new List<Vector2>();
        List<Vector3> tempCollec = new List<Vector3>();
        List<Vector2> tempPosList = new List<Vector2>();
        for (int i = 0; i < listEdgeIndex.Count; i += 2)
        {
            // Quad order, counted from verts.Count - 4: 0 is top start, 1 top end, 2 bottom end
            // and 3 bottom start.
            verts.Add(vecList[listEdgeIndex[i]] - center);
            verts.Add(vecList[listEdgeIndex[i + 1]] - center);
            Vector3 p3 = new Vector3(vecList[listEdgeIndex[i + 1]].x, vecList[listEdgeIndex[i + 1]].y, -width * 0.5f);
            Vector3 p4 = new Vector3(vecList[listEdgeIndex[i]].x, vecList[listEdgeIndex[i]].y, -width * 0.5f);
            verts.Add(p3 - center);
            verts.Add(p4 - center);

            // The four corners are reduced to 2D by ModelUtility.Vec3ToVec2Valid and given UVs, so
            // each quad's texture is laid out on its own.
            tempCollec.Clear();
            tempPosList.Clear();
            tempCollec.Add(verts[verts.Count - 4]);
            tempCollec.Add(verts[verts.Count - 3]);
            tempCollec.Add(verts[verts.Count - 2]);
            tempCollec.Add(verts[verts.Count - 1]);
            ModelUtility.Vec3ToVec2Valid(tempCollec, tempPosList);

            ModelUtility.AddUV01(uv, uv2, tempPosList, true);

            if (isFace)
            {
                // In quad order, triangles (3,0,1) and (3,1,2) cover the quad; the else branch
                // uses the opposite winding.
                tris.Add(verts.Count - 1);
                tris.Add(verts.Count - 4);
                tris.Add(verts.Count - 3);

                tris.Add(verts.Count - 1);
                tris.Add(verts.Count - 3);
                tris.Add(verts.Count - 2);
                //计算法线
                Vector3 v1 = Vector3.Cross(verts[verts.Count - 3] - verts[verts.Count - 1], verts[verts.Count - 2] - verts[verts.Count - 1]);
                //单位化
                v1 = v1.normalized;

                //计算相邻点法线
                Vector3 p11 = vecList[listEdgeIndex[(i - 1 + listEdgeIndex.Count) % listEdgeIndex.Count]] - center;
                // The previous edge is the pair at i-2 and i-1, wrapped with modulo so the first
                // edge looks at the last: with 8 entries, i = 0 reads indices 6 and 7. Its face
                // normal uses the same corner formula as v1.
                Vector3 p12 = new Vector3(vecList[listEdgeIndex[(i - 1 + listEdgeIndex.Count) % listEdgeIndex.Count]].x, vecList[listEdgeIndex[(i - 1 + listEdgeIndex.Count) % listEdgeIndex.Count]].y, -width * 0.5f) - center;
                Vector3 p13 = new Vector3(vecList[listEdgeIndex[(i - 2 + listEdgeIndex.Count) % listEdgeIndex.Count]].x, vecList[listEdgeIndex[(i - 2 + listEdgeIndex.Count) % listEdgeIndex.Count]].y, -width * 0.5f) - center;
                Vector3 v2 = Vector3.Cross(p11 - p13, p12 - p13);
                v2 = v2.normalized;

                // The next edge is the pair at i+2 and i+3; for the last edge (i = 6 of 8) this
                // wraps to 0 and 1.
                Vector3 p21 = vecList[listEdgeIndex[(i + 3) % listEdgeIndex.Count]] - center;
                Vector3 p22 = new Vector3(vecList[listEdgeIndex[(i + 3) % listEdgeIndex.Count]].x, vecList[listEdgeIndex[(i + 3) % listEdgeIndex.Count]].y, -width * 0.5f) - center;
                Vector3 p23 = new Vector3(vecList[listEdgeIndex[(i + 2) % listEdgeIndex.Count]].x, vecList[listEdgeIndex[(i + 2) % listEdgeIndex.Count]].y, -width * 0.5f) - center;
                Vector3 v3 = Vector3.Cross(p21 - p23, p22 - p23);
                v3 = v3.normalized;

                // The start vertices (0 and 3) get the average of this face normal and the
                // previous one, and the end vertices (1 and 2) the average with the next one, so
                // neighbouring quads share a normal at each corner and shade smoothly. Two faces
                // pointing exactly opposite ways sum to zero, which normalizes to zero.
                Vector3 v4 = (v2 + v1).normalized;
                Vector3 v5 = (v1 + v3).normalized;
                normals.Add(v4);
                normals.Add(v5);
                normals.Add(v5);
                normals.Add(v4);

            }
            else
            {
                tris.Add(verts.Count - 1);
                tris.Add(verts.Count - 3);
                tris.Add(verts.Count - 4);

                tris.Add(verts.Count - 1);
                tris.Add(verts.Count - 2);
                tris.Add(verts.Count - 3);
                //计算法线
                Vector3 v1 = Vector3.Cross(verts[verts.Count - 3] - verts[verts.Count - 1], verts[verts.Count - 2] - verts[verts.Count - 1]);
                // Normals are negated here to match this branch's reversed winding.
                v1 = -v1.normalized;

                //计算相邻点法线
                Vector3 p11 = vecList[listEdgeIndex[(i - 1 + listEdgeIndex.Count) % listEdgeIndex.Count]] - center;
                Vector3 p12 = new Vector3(vecList[listEdgeIndex[(i - 1 + listEdgeIndex.Count) % listEdgeIndex.Count]].x, vecList[listEdgeIndex[(i - 1 + listEdgeIndex.Count) % listEdgeIndex.Count]].y, -width * 0.5f) - center;
                Vector3 p13 = new Vector3(vecList[listEdgeIndex[(i - 2 + listEdgeIndex.Count) % listEdgeIndex.Count]].x, vecList[listEdgeIndex[(i - 2 + listEdgeIndex.Count) % listEdgeIndex.Count]].y, -width * 0.5f) - center;
                Vector3 v2 = Vector3.Cross(p11 - p13, p12 - p13);
                v2 = -v2.normalized;

                Vector3 p21 = vecList[listEdgeIndex[(i + 3) % listEdgeIndex.Count]] - center;
                Vector3 p22 = new Vector3(vecList[listEdgeIndex[(i + 3) % listEdgeIndex.Count]].x, vecList[listEdgeIndex[(i + 3) % listEdgeIndex.Count]].y, -width * 0.5f) - center;
                Vector3 p23 = new Vector3(vecList[listEdgeIndex[(i + 2) % listEdgeIndex.Count]].x, vecList[listEdgeIndex[(i + 2) % listEdgeIndex.Count]].y, -width * 0.5f) - center;
                Vector3 v3 = Vector3.Cross(p21 - p23, p22 - p23);
                v3 = -v3.normalized;

                Vector3 v4 = (v2 + v1).normalized;
                Vector3 v5 = (v1 + v3).normalized;
                normals.Add(v4);
                normals.Add(v5);
                normals.Add(v5);
                normals.Add(v4);
            }
        }
        // Normals come from the loop above and are not recalculated; tangents are recalculated
        // from the UVs set just before.
        mesh.SetVertices(verts);
        mesh.SetNormals(normals);
        mesh.SetTriangles(tris, 0);
        mesh.SetUVs(0, uv);
        mesh.SetUVs(1, uv);
        mesh.RecalculateBounds(); // 重新计算顶点位置边界
        mesh.RecalculateTangents(); // 重新计算切线
        go.GetComponent<MeshFilter>().mesh = mesh;
        return go;
    }
}
