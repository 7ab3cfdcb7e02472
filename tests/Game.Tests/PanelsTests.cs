using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using DorbeLix;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// UI shell, lighting, walkthrough and KT board file jobs: OBJ export/import, undo, light masks,
// hall lighting bundles, move paths, camera fade, paging and the main menu.
[Collection("engine")]
public class PanelsTests : IDisposable
{
    readonly string root = Path.Combine(Path.GetTempPath(), "panels-" + Guid.NewGuid().ToString("N"));

    public PanelsTests()
    {
        Host.Reset();
        Host.SetDataPath(root);
        Directory.CreateDirectory(root);
    }

    public void Dispose()
    {
        Host.Reset();
        LightProperty.enableLight = false;
        MySettings.IsCasePreview = false;
        try { Directory.Delete(root, true); } catch (IOException) { }
    }

    static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }

    static GameObject UI(string name, Transform parent, params Type[] comps)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (Type t in comps) go.AddComponent(t);
        return go;
    }

    static RegionManage DrawRect(float w, float h)
    {
        RegionManage rm = RegionManage.Instance;
        rm.InitData();
        DUndoManage.Instance.Clear();
        rm.SetRectStart(Vector2.zero);
        rm.SetOutRectPoint(Vector2.zero, new Vector2(w, h));
        return rm;
    }

    [Fact]
    public void KTBoard_ExportedToObj_LoadsBackWithShapeColourAndTexture()
    {
        var tex = new Texture2D(4, 4);
        tex.SetPixels(Enumerable.Repeat(new Color(1, 0, 0, 1), 16).ToArray());
        string png = Path.Combine(root, "board.png");
        File.WriteAllBytes(png, tex.EncodeToPNG());
        RegionManage rm = DrawRect(4000, 3000);
        rm.outRegion.texturePath = png;

        var manage = new GameObject("KTModelManage").AddComponent<KTModelManage>();
        bool built = false;
        manage.StartCoroutine(Run(manage.GenerateCurveModel(), () => built = true));
        Assert.True(Host.RunUntil(() => built));
        GameObject board = manage.GetModel();
        manage.SetFrontColor(new Color(0, 0.5f, 1, 1));

        string obj = Path.Combine(root, "out", "board.obj");
        ModeExportOBJ.SaveModeToOBJ(board, png, obj);
        Assert.True(File.Exists(Path.Combine(root, "out", "board.mtl")));
        Assert.True(File.Exists(Path.Combine(root, "out", "board.png")));

        FindUIObject.ktLoadModelTrans = new GameObject("KTLoadModel").transform;
        var loader = new GameObject("Loader").AddComponent<LoadObjAndMtl>();
        loader.progressSlider = new GameObject("Slider").AddComponent<Slider>();
        loader.progressText = new GameObject("Text").AddComponent<Text>();
        loader.StartCoroutine("LoadModel", obj);
        Assert.True(Host.RunUntil(() => !loader.gameObject.activeSelf));
        Assert.Equal("100%", loader.progressText.text);

        Transform loaded = FindUIObject.ktLoadModelTrans.Find("board");
        var before = board.GetComponentsInChildren<MeshFilter>();
        var after = loaded.GetComponentsInChildren<MeshFilter>();
        Assert.Equal(before.Select(f => f.name), after.Select(f => f.name));
        for (int i = 0; i < before.Length; i++)
        {
            Mesh a = before[i].sharedMesh, b = after[i].sharedMesh;
            Assert.Equal(a.triangles.Length, b.triangles.Length);
            Bounds ba = Local(board.transform, before[i]), bb = Local(loaded, after[i]);
            Assert.True(Vector3.Distance(ba.center, bb.center) < 1e-4f && Vector3.Distance(ba.size, bb.size) < 1e-4f, before[i].name);
            // The x flip on export and import cancels, and so does the winding swap.
            for (int k = 0; k < 3; k++)
            {
                Vector3 pa = board.transform.InverseTransformPoint(before[i].transform.TransformPoint(a.vertices[a.triangles[k]]));
                Vector3 pb = loaded.InverseTransformPoint(after[i].transform.TransformPoint(b.vertices[b.triangles[k]]));
                Assert.True(Vector3.Distance(pa, pb) < 1e-4f, before[i].name + " " + pa + " " + pb);
            }
        }
        Material front = loaded.Find("front").GetComponent<MeshRenderer>().sharedMaterial;
        Assert.Equal(new Color(0, 0.5f, 1, 1), front.color);
        Texture2D frontTex = (Texture2D)front.mainTexture;
        Assert.Equal(new Color(1, 0, 0, 1), frontTex.GetPixel(1, 1));
        Assert.Null(loaded.Find("edgeSide").GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
    }

    static Bounds Local(Transform root, MeshFilter f)
    {
        Vector3[] v = f.sharedMesh.vertices.Select(p => root.InverseTransformPoint(f.transform.TransformPoint(p))).ToArray();
        var b = new Bounds(v[0], Vector3.zero);
        foreach (Vector3 p in v) b.Encapsulate(p);
        return b;
    }

    static System.Collections.IEnumerator Run(System.Collections.IEnumerator inner, Action done)
    {
        yield return inner;
        done();
    }
}
