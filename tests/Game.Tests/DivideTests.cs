using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FenvoVan;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// Area division of a decorated wall/floor (DivideManage, DivideControll) and the material rows of its panel.
[Collection("engine")]
public class DivideTests
{
    static RectTransform root;

    static RectTransform UI(string name, Transform parent, params Type[] comps)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (Type t in comps) go.AddComponent(t);
        return (RectTransform)go.transform;
    }

    // The 2D prefab named by path, built as the editor's prefab is: a UI object with the given components and children.
    static GameObject Prefab(string name, Type[] comps, params RectTransform[] children)
    {
        GameObject go = Resources.Load<GameObject>(DrawClassifManage.prefabeDirectory2DPath + name);
        go.AddComponent<RectTransform>();
        foreach (Type t in comps) go.AddComponent(t);
        foreach (RectTransform c in children) c.SetParent(go.transform, false);
        return go;
    }

    static void ScaleLineParts(Transform s)
    {
        RectTransform text = UI("showText", s, typeof(Image));
        UI("Text", text, typeof(Text));
        foreach (string n in new[] { "segPoint0", "segLine0", "segLine1", "segPoint1", "segDottedLine" }) UI(n, s, typeof(UIMeshLine));
        s.gameObject.AddComponent<ScaleLine>();
    }

    static RectTransform ScaleLineNode(string name)
    {
        RectTransform s = UI(name, null);
        ScaleLineParts(s);
        return s;
    }

    static void Scene()
    {
        Host.Reset();
        Host.SetScreenSize(1920, 1080);
        typeof(CloseRegionManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        ShaderPropertyTable.InitShaderProperty();
        root = UI("Canvas", null);
        root.position = new Vector3(960, 540, 0);
        FindUIObject.uiRoot = root;
        FindUIObject.screenNode = UI("ScreenNode", root);
        FindUIObject.screenNode.sizeDelta = new Vector2(1920, 1080);
        FindUIObject.DivideNode = FindUIObject.screenNode.gameObject;
        FindUIObject.DivPlaneRect = UI("DivPlane", FindUIObject.screenNode);
        FindUIObject.DivLineRect = UI("DivLine", FindUIObject.screenNode);
        FindUIObject.DivPointRect = UI("DivPoint", FindUIObject.screenNode);
        FindUIObject.divPlaneLableRect = UI("DivPlaneLable", FindUIObject.screenNode);
        FindUIObject.divScaleRect = UI("DivScale", FindUIObject.screenNode);
        FindUIObject.drawLineType = DrawLineUtility.DrawLineType.AreaDivide;
        FindUIObject.modelDataManage = null;
        DivideManage.brushType = DivideManage.BrushType.None;
    }

    // The area-divide editor: the 2D prefabs, DivideManage started, and a floor decorate layout of 8000 x 6000.
    static CRDecorate DivideEditor()
    {
        Scene();
        RectTransform pIcon = UI("Icon", null, typeof(Image));
        Prefab("Point", new[] { typeof(UIPoint) }, UI("Text", null, typeof(Text)), pIcon);
        Prefab("line", new[] { typeof(UILineMesh), typeof(UILine) }, UI("MarkLine", null, typeof(UILineMesh)), ScaleLineNode("ScaleLine"), ScaleLineNode("ScaleLine_1"), UI("Box", null));
        RectTransform lable = UI("LableNode", null);
        UI("Name", lable, typeof(Text));
        UI("Area", lable, typeof(Text));
        RectTransform height = UI("Height", null);
        UI("Text", height, typeof(Text));
        UI("InputField", height, typeof(InputField));
        Prefab("Plane", new[] { typeof(UIMeshPlane), typeof(UIPlane) }, UI("MaskLayer", null, typeof(UIMeshPlane)), lable, height);
        ScaleLineParts(Prefab("ScaleLine", new Type[0]).transform);

        GameObject go = new GameObject("DivideManage");
        go.AddComponent<DivideManage>().CursorTexture = new Texture2D(32, 32);
        Host.Step();

        CRDecorate decorate = new CRDecorate();
        decorate.borderPoints.AddRange(new[] { new Vector2(0, 0), new Vector2(0, 6000), new Vector2(8000, 6000), new Vector2(8000, 0) });
        CloseRegionManager.Instance.decorateLayout.InitWithDecorate(CRDecorateType.Floor, decorate, Vector3.zero, Vector3.up, new List<ThingObject>());
        return decorate;
    }

    static List<UIPlane> Planes() { return FindUIObject.DivPlaneRect.GetComponentsInChildren<UIPlane>().ToList(); }

    [Fact]
    public void DividingLine_SplitsTheAreaIntoTwoPlanes_DeletingItMergesThemBack()
    {
        CRDecorate decorate = DivideEditor();
        Assert.Single(Planes());
        Assert.Equal(4, FindUIObject.DivPointRect.childCount);
        Assert.Equal(4, FindUIObject.DivLineRect.childCount);

        CRLine divider = CloseRegionManager.Instance.decorateLayout.StartLine(4000, 0, 4000, 6000);
        Assert.NotNull(divider);
        Assert.Equal(2, decorate.regionList.Count);
        Assert.Equal(2, Planes().Count);
        Assert.All(Planes(), p => Assert.Contains(p.cregion, decorate.regionList));

        UILine uiLine;
        Assert.True(DivideManage.IsUILineContainCRLine(divider, out uiLine));
        DivideManage.colliderObj = uiLine.gameObject;
        DivideControll.OnDeleteObj();

        Assert.Single(decorate.regionList);
        Assert.Single(Planes());
        Assert.Same(decorate.regionList[0], Planes()[0].cregion);
        Assert.False(DivideManage.IsUILineContainCRLine(divider, out uiLine));
    }
}
