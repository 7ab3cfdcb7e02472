using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using FenvoVan;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// Area division of a decorated wall/floor (DivideManage, DivideControll) and the material rows of its panel.
[Collection("engine")]
public class DivideTests : IDisposable
{
    /// <summary>
    /// The current test's canvas, made by Scene; PropertyPanel, Picker and the wheel test hang
    /// their nodes under it, so they have to run after Scene.
    /// </summary>
    static RectTransform root;

    // The editor's mode lives in statics that Host.Reset leaves alone: put back the defaults for other tests.
    public void Dispose()
    {
        FindUIObject.drawLineType = DrawLineUtility.DrawLineType.HouseType;
        FindUIObject.scenenState = ControllFuction.ScenenState.Case3D;
        DivideManage.brushType = DivideManage.BrushType.None;
    }

    /// <summary>
    /// Creates a UI object with a RectTransform, puts it under parent keeping its local layout, and
    /// adds comps in the given order. The cast on return holds because the object is created with a
    /// RectTransform. Graphics of type UIMeshPlane keep their raycast target, so area planes stay
    /// hittable while every other graphic made here is switched off.
    /// </summary>
    internal static RectTransform UI(string name, Transform parent, params Type[] comps)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        // A null parent leaves the object at the root; ScaleLineNode and the prefab children use
        // this and are reparented afterwards.
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (Type t in comps) go.AddComponent(t);
        // Labels, icons and ruler parts don't take clicks (the stand-in's zero-z-scale inverse would make them hit everywhere).
        if (go.GetComponent<Graphic>() && !(go.GetComponent<Graphic>() is UIMeshPlane)) go.GetComponent<Graphic>().raycastTarget = false;
        return (RectTransform)go.transform;
    }

    // The 2D prefab named by path, built as the editor's prefab is: a UI object with the given components and children.
    static GameObject Prefab(string name, Type[] comps, params RectTransform[] children)
    {
        // The components and children go onto the object that Resources.Load returns for the path,
        // not onto a copy of it.
        GameObject go = Resources.Load<GameObject>(DrawClassifManage.prefabeDirectory2DPath + name);
        go.AddComponent<RectTransform>();
        foreach (Type t in comps) go.AddComponent(t);
        foreach (RectTransform c in children) c.SetParent(go.transform, false);
        return go;
    }

    /// <summary>
    /// Builds the parts of a scale line under s: a showText image holding a Text label, and five
    /// UIMeshLine pieces. ScaleLine is added last, after its children exist, since Unity runs a
    /// component's Awake as soon as it is added to an active object.
    /// </summary>
    static void ScaleLineParts(Transform s)
    {
        RectTransform text = UI("showText", s, typeof(Image));
        UI("Text", text, typeof(Text));
        foreach (string n in new[] { "segPoint0", "segLine0", "segLine1", "segPoint1", "segDottedLine" }) UI(n, s, typeof(UIMeshLine));
        s.gameObject.AddComponent<ScaleLine>();
    }

    /// <summary>
    /// An unparented scale line, which Prefab later attaches to the line prefab.
    /// </summary>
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
        // Clears the private singleton field so the next CloseRegionManager.Instance is new;
        // otherwise the previous test's layout and its regions would carry over.
        typeof(CloseRegionManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // The shader property table is filled before anything reads it; the colour test takes its
        // groups and properties from it.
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
        FindUIObject.pointAreaRect = UI("PointArea", FindUIObject.screenNode);
        FindUIObject.lineAreaRect = UI("LineArea", FindUIObject.screenNode);
        FindUIObject.divPlaneLableRect = UI("DivPlaneLable", FindUIObject.screenNode);
        FindUIObject.divScaleRect = UI("DivScale", FindUIObject.screenNode);
        FindUIObject.screenShowLine = UI("ScreenShowLine", root, typeof(UIMeshLine), typeof(ScreenShowLine)).GetComponent<ScreenShowLine>();
        // InitData runs only once the component has its UIMeshLine and is registered in
        // FindUIObject.
        FindUIObject.screenShowLine.InitData();
        RectTransform editor = UI("ThingEditorPanle", root);
        // The four buttons exist before ThingEditorPanle is added, for the same Awake reason as in
        // ScaleLineParts.
        foreach (string n in new[] { "Copy", "Delete", "Match", "Clear" }) UI(n, editor, typeof(Button));
        FindUIObject.thingEditorPanle = editor.gameObject.AddComponent<ThingEditorPanle>();
        FindUIObject.drawLineType = DrawLineUtility.DrawLineType.AreaDivide;
        FindUIObject.modelDataManage = null;
        DivideManage.brushType = DivideManage.BrushType.None;
    }

    // The common "decomat" bundle (as ThingManager.LoadHaloCommon keeps it): a tiled material with metallic open.
    internal static Material DecoMaterial()
    {
        string file = Path.Combine(Application.persistentDataPath, "decomat_" + Guid.NewGuid().ToString("N") + ".bundle");
        using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create)) zip.CreateEntry("assets/decomat.mat");
        AssetBundle ab = AssetBundle.LoadFromFile(file);
        Material m = ab.LoadAsset<Material>("decomat");
        // The file is needed only while loading; the material has already been taken out.
        File.Delete(file);
        m.shader = Shader.Find("Halo/Imat2/Common");
        // These starting values are what the panel tests read back: tilingx 2 and tilingy 1 show
        // as "2.00" and "1.00", and smrao.x 0.2 is where the metallic slider starts.
        m.SetInt("use_tiling", 1);
        m.SetFloat("tilingx", 2f);
        m.SetFloat("tilingy", 1f);
        m.SetColor("_Color", Color.white);
        m.SetVector("smrao", new Vector4(0.2f, 0.5f, 1f, 1f));
        // The metallic range is 0 to 1; the metallic test types 5 and expects 1.
        m.SetInt("Open_Metallic", 1);
        m.SetFloat("Open_Metallic_min", 0f);
        m.SetFloat("Open_Metallic_max", 1f);
        typeof(ThingManager).GetField("m_LoadedBaseDecoMatAssetBundle", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, ab);
        return m;
    }

    // The area-divide editor: the 2D prefabs, DivideManage started, and a floor decorate layout of 8000 x 6000.
    static CRDecorate DivideEditor()
    {
        // Scene comes first because everything below registers into the statics it resets.
        Scene();
        RectTransform pIcon = UI("Icon", null, typeof(Image));
        // The Point prefab carries UIPoint with a Text and an Icon child.
        Prefab("Point", new[] { typeof(UIPoint) }, UI("Text", null, typeof(Text)), pIcon);
        // The line prefab gets a mark line, two full scale lines and a Box child.
        Prefab("line", new[] { typeof(UILineMesh), typeof(UILine) }, UI("MarkLine", null, typeof(UILineMesh)), ScaleLineNode("ScaleLine"), ScaleLineNode("ScaleLine_1"), UI("Box", null));
        RectTransform lable = UI("LableNode", null);
        UI("Name", lable, typeof(Text));
        UI("Area", lable, typeof(Text));
        RectTransform height = UI("Height", null);
        UI("Text", height, typeof(Text));
        UI("InputField", height, typeof(InputField));
        // The plane is the prefab that gets UIRayCastCollider and a UIMeshPlane, the graphic UI
        // leaves clickable; its children are the mask layer, the name/area label and the height
        // row.
        Prefab("Plane", new[] { typeof(UIMeshPlane), typeof(UIPlane), typeof(UIRayCastCollider) }, UI("MaskLayer", null, typeof(UIMeshPlane)), lable, height);
        // The standalone ScaleLine prefab gets nothing but the scale line parts.
        ScaleLineParts(Prefab("ScaleLine", new Type[0]).transform);

        GameObject go = new GameObject("DivideManage");
        // A 32 x 32 texture serves as CursorTexture from the first frame on.
        go.AddComponent<DivideManage>().CursorTexture = new Texture2D(32, 32);
        PropertyPanel();
        // One frame passes so the components added so far get through their first frame before the
        // layout exists.
        Host.Step();

        // The decomat bundle is registered before baseMaterial.InitMaterial, which comes right
        // after.
        DecoMaterial();
        CRDecorate decorate = new CRDecorate();
        decorate.baseMaterial.InitMaterial();
        // Corners in order round the rectangle; with nothing inside it the layout starts with one
        // region, four points and four lines, as the first test checks.
        decorate.borderPoints.AddRange(new[] { new Vector2(0, 0), new Vector2(0, 6000), new Vector2(8000, 6000), new Vector2(8000, 0) });
        // Built as a floor at the origin facing up, with no things on it.
        CloseRegionManager.Instance.decorateLayout.InitWithDecorate(CRDecorateType.Floor, decorate, Vector3.zero, Vector3.up, new List<ThingObject>());
        return decorate;
    }

    // The property panel with its material block: a metal/gloss range row and a tiling row.
    internal static PropertyManage PropertyPanel()
    {
        // Builds the panel tree: TopTip with a button and a name, then Property at
        // BackNode/ShowNode/Viewport/Content, holding MaterialNode with UIDivideManage and its two
        // rows.
        RectTransform panel = UI("PropertyManage", root);
        RectTransform back = UI("BackNode", panel);
        RectTransform tip = UI("TopTip", back);
        UI("Button", tip, typeof(Button));
        UI("Name", tip, typeof(Text));
        // The nested calls run innermost first, so ShowNode is made under BackNode, then Viewport,
        // Content and Property each under the one before.
        RectTransform property = UI("Property", UI("Content", UI("Viewport", UI("ShowNode", back))));
        UI("Node", property);
        RectTransform material = UI("MaterialNode", property, typeof(UIDivideManage));
        RectTransform range = UI("Range", material);
        RectTransform node = UI("Node", range);
        UI("Name", node, typeof(Text));
        UI("Slider", node, typeof(Slider));
        UI("InputField", node, typeof(InputField));
        UI("Mask", range);
        // UIMPropertyRange goes on only after the row's name, slider, input and mask exist;
        // UIMVectorManage on Tiling likewise follows its X and Y fields.
        range.gameObject.AddComponent<UIMPropertyRange>();
        RectTransform tiling = UI("Tiling", material);
        UI("InputField", UI("X", tiling), typeof(InputField));
        UI("InputField", UI("Y", tiling), typeof(InputField));
        UI("Mask", tiling);
        tiling.gameObject.AddComponent<UIMVectorManage>();
        // PropertyManage is added last, once all rows exist, and registered so tests reach
        // ShowPanle through FindUIObject.
        FindUIObject.propertyManage = panel.gameObject.AddComponent<PropertyManage>();
        return FindUIObject.propertyManage;
    }

    /// <summary>
    /// GetComponentsInChildren skips inactive objects by default, so only shown planes are counted,
    /// in hierarchy order.
    /// </summary>
    static List<UIPlane> Planes() { return FindUIObject.DivPlaneRect.GetComponentsInChildren<UIPlane>().ToList(); }

    [Fact]
    public void DividingLine_SplitsTheAreaIntoTwoPlanes_DeletingItMergesThemBack()
    {
        CRDecorate decorate = DivideEditor();
        Assert.Single(Planes());
        Assert.Equal(4, FindUIObject.DivPointRect.childCount);
        Assert.Equal(4, FindUIObject.DivLineRect.childCount);

        // A line from (4000, 0) to (4000, 6000) reaches both long walls, so the 8000 x 6000 area
        // splits into two 4000 x 6000 regions, each with its own plane.
        CRLine divider = CloseRegionManager.Instance.decorateLayout.StartLine(4000, 0, 4000, 6000);
        Assert.NotNull(divider);
        Assert.Equal(2, decorate.regionList.Count);
        Assert.Equal(2, Planes().Count);
        // Each plane has to point at a region of this decorate, not at one from before the split.
        Assert.All(Planes(), p => Assert.Contains(p.cregion, decorate.regionList));

        UILine uiLine;
        Assert.True(DivideManage.IsUILineContainCRLine(divider, out uiLine));
        // The delete acts on DivideManage.colliderObj, so the UI line found for the divider is set
        // there first.
        DivideManage.colliderObj = uiLine.gameObject;
        DivideControll.OnDeleteObj();

        Assert.Single(decorate.regionList);
        Assert.Single(Planes());
        // The remaining plane points at the single region left after the merge.
        Assert.Same(decorate.regionList[0], Planes()[0].cregion);
        Assert.False(DivideManage.IsUILineContainCRLine(divider, out uiLine));
    }

    // The floor painted, then divided: undo takes the dividing line back to the one painted area.
    [Fact]
    public void DividingLineAfterAPaintChange_UndoMergesTheAreaBack()
    {
        MyGlobal.gameMode = MyGlobal.GameMode.Tool;
        CRDecorate decorate = DivideEditor();
        // StartAction and EndAction bracket region 0's material, recording one undo step before
        // the division.
        CRUndoManager.Instance.StartAction(decorate.regionList[0].material, decorate.regionList[0]);
        CRUndoManager.Instance.EndAction();
        // The division comes after that recorded step, so it is what the single Undo has to take
        // back.
        CloseRegionManager.Instance.decorateLayout.StartLine(4000, 0, 4000, 6000);
        Assert.Equal(2, decorate.regionList.Count);

        Assert.True(CRUndoManager.Instance.Undo());
        Assert.Single(decorate.regionList);
    }

    // Zoomed by the wheel, then put back to 100 % as loading an area does: the next wheel step starts
    // from 100 %.
    [Fact]
    public void WheelZoomAfterAReset_StartsFromTheShownScale()
    {
        // Besides the divide editor, the zoom needs a scale parent for the screen node, a grid
        // mesh on the screen node, a UIMeasuring and the hall palette.
        DivideEditor();
        FindUIObject.screenNodeParent = UI("ScaleParentNode", root);
        DrawLineMesh grid = FindUIObject.screenNode.gameObject.AddComponent<DrawLineMesh>();
        grid.segmentSetting = new SegmentSettingBase();
        // The grid takes no clicks, like the other non-plane graphics made by UI.
        grid.raycastTarget = false;
        FindUIObject.uIMeasuring = new GameObject("UIMeasuring").AddComponent<UIMeasuring>();
        FindUIObject.drawClassicManage = HallLayoutTests.Palette();
        DivideControll zoom = new GameObject("DivideControll").AddComponent<DivideControll>();
        // The mouse rests on layout point (4000, 3000), the middle of the area, during both wheel
        // steps.
        Host.SetMousePosition(Screen(4000, 3000));
        try
        {
            Host.SetAxis("Mouse ScrollWheel", 0.5f);
            // The first step zooms away from 100 %; InitGridBack then puts the shown scale back,
            // and the second step has to start from there.
            zoom.OnScrollWheelControll();
            DivideControll.InitGridBack();
            zoom.OnScrollWheelControll();
        }
        finally
        {
            // The wheel axis is a host setting; it is zeroed even on failure so later tests read
            // no wheel movement.
            Host.SetAxis("Mouse ScrollWheel", 0);
        }

        // The expected 1.5 is one step of this wheel value taken from 1.
        Assert.Equal(1.5f, FindUIObject.screenNodeParent.localScale.x, 4);
    }

    /// <summary>
    /// Turns a layout point into a screen point: scaled by DivideManage.narrowConversion into line
    /// space, then mapped by LinePointToPoint.
    /// </summary>
    static Vector2 Screen(float x, float y)
    {
        return DivideManage.LinePointToPoint(new Vector2(x, y) * DivideManage.narrowConversion);
    }

    /// <summary>
    /// Holds the button for one frame and releases it on the next, so the press and the release are
    /// seen in separate frames.
    /// </summary>
    static void Click(int button, Vector2 pos)
    {
        Host.SetMousePosition(pos);
        Host.SetMouseButton(button, true);
        Host.Step();
        Host.SetMouseButton(button, false);
        Host.Step();
    }

    [Fact]
    public void RightClickMidStroke_RemovesTheDanglingPointFromTheDecorateLayout()
    {
        DivideEditor();
        // An EventSystem is present for the frames the clicks run in.
        new GameObject("EventSystem").AddComponent<EventSystem>();
        // In area-divide state with the point-line brush, a left click starts a stroke.
        FindUIObject.scenenState = ControllFuction.ScenenState.AreaDivide;
        DivideManage.brushType = DivideManage.BrushType.PointLine;
        CloseRegionDecorate layout = CloseRegionManager.Instance.decorateLayout;

        // The left click at (2000, 3000), inside the area, adds a fifth point to the four corners
        // and a fifth UI point, and counts one click.
        Click(0, Screen(2000, 3000));
        Assert.Equal(5, layout.pointList.Count);
        Assert.Equal(5, FindUIObject.DivPointRect.childCount);
        Assert.Equal(1, DivideManage.ClickCount);

        // The right click at the same spot drops that dangling point, bringing both counts back to
        // four and the click count to zero, while the brush stays selected.
        Click(1, Screen(2000, 3000));
        Assert.Equal(4, layout.pointList.Count);
        Assert.Equal(4, FindUIObject.DivPointRect.childCount);
        Assert.Equal(0, DivideManage.ClickCount);
        Assert.Equal(DivideManage.BrushType.PointLine, DivideManage.brushType);
    }

    /// <summary>
    /// Focuses the field, sets the text and leaves the field, so the value ends an edit as a typed
    /// one would instead of only changing the text.
    /// </summary>
    static void Type(InputField field, string text)
    {
        field.ActivateInputField();
        field.text = text;
        field.DeactivateInputField();
    }

    [Fact]
    public void TilingRow_EditingX_ScalesTilingXAndYTogether()
    {
        CRDecorate decorate = DivideEditor();
        UIPlane plane = Planes()[0];
        // ShowPanle on the plane's transform fills the panel with the rows for that plane's
        // material.
        FindUIObject.propertyManage.ShowPanle(plane.transform);
        UIMVectorManage row = FindUIObject.propertyManage.GetComponentInChildren<UIMVectorManage>();
        InputField x = row.transform.Find("X/InputField").GetComponent<InputField>();
        InputField y = row.transform.Find("Y/InputField").GetComponent<InputField>();
        // Both fields start from the material's tilingx 2 and tilingy 1, shown with two decimals.
        Assert.Equal("2.00", x.text);
        Assert.Equal("1.00", y.text);

        // Typing 3 in X scales both axes by 3 / 2 = 1.5: X becomes 3, Y goes from 1 to 1.5,
        // tilingScale holds the factor 1.5, and the Y field is rewritten as "1.50".
        Type(x, "3");

        CRMaterial mat = decorate.baseMaterial;
        // The plane's region uses the decorate's base material itself, so the edit can be read
        // from decorate.baseMaterial.
        Assert.Same(mat, plane.cregion.material);
        Assert.Equal(3f, (float)mat.GetPropertyTilingX().Value, 4);
        Assert.Equal(1.5f, (float)mat.GetPropertyTilingY().Value, 4);
        Assert.Equal(1.5f, mat.tilingScale, 4);
        Assert.Equal(3f, mat.material.GetFloat("tilingx"), 4);
        Assert.Equal(1.5f, mat.material.GetFloat("tilingy"), 4);
        Assert.Equal("1.50", y.text);
    }

    [Fact]
    public void MetallicRow_SliderAndTypedValue_ReachTheMaterial_TypedValueClamped()
    {
        CRDecorate decorate = DivideEditor();
        UIPlane plane = Planes()[0];
        FindUIObject.propertyManage.ShowPanle(plane.transform);
        UIMPropertyRange row = FindUIObject.propertyManage.GetComponentInChildren<UIMPropertyRange>();
        Assert.True(row.gameObject.activeSelf);
        Slider slider = row.transform.Find("Node/Slider").GetComponent<Slider>();
        InputField input = row.transform.Find("Node/InputField").GetComponent<InputField>();
        Assert.Equal("金属度", row.transform.Find("Node/Name").GetComponent<Text>().text);
        // The slider starts at smrao.x, 0.2.
        Assert.Equal(0.2f, slider.value, 4);

        // Moving the slider writes property "vx", the first component of smrao, leaving 0.5, 1 and
        // 1 as DecoMaterial set them, and rewrites the input as "0.70".
        slider.value = 0.7f;
        CRMaterial mat = decorate.baseMaterial;
        Assert.Equal(0.7f, (float)mat.GetPropertyItem("vx").Value, 4);
        Assert.Equal(new Vector4(0.7f, 0.5f, 1f, 1f), mat.material.GetVector("smrao"));
        Assert.Equal("0.70", input.text);

        // 5 lies above the 0 to 1 metallic range; slider, field and smrao.x all end at 1.
        Type(input, "5");
        Assert.Equal(1f, slider.value);
        Assert.Equal("1.00", input.text);
        Assert.Equal(1f, mat.material.GetVector("smrao").x);
    }

    // The colour picker (300 x 100, centred on screen) registered as FindUIObject.colorPicker, closed.
    internal static ColorPicker Picker()
    {
        // With the root at (960, 540) and no offset, the 300 x 100 picker spans x 810 to 1110 and
        // y 490 to 590 on screen.
        RectTransform picker = UI("ColorPicker", root, typeof(Image), typeof(ColorPicker));
        picker.sizeDelta = new Vector2(300, 100);
        // The picker starts closed; a click on a swatch opens it.
        picker.gameObject.SetActive(false);
        FindUIObject.colorPicker = picker.GetComponent<ColorPicker>();
        return FindUIObject.colorPicker;
    }

    internal static void Send<T>(GameObject go, ExecuteEvents.EventFunction<T> f, Vector2 pos) where T : IEventSystemHandler
    {
        // The handler runs straight on go with no raycast, so pos matters only to handlers that
        // read the event position.
        ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current) { position = pos, button = PointerEventData.InputButton.Left }, f);
    }

    static void AssertColor(Color expected, Color actual)
    {
        // Each channel, alpha included, has to lie within 1e-4; the failure message shows both
        // colours.
        Assert.True(Mathf.Abs(expected.r - actual.r) < 1e-4f && Mathf.Abs(expected.g - actual.g) < 1e-4f && Mathf.Abs(expected.b - actual.b) < 1e-4f && Mathf.Abs(expected.a - actual.a) < 1e-4f, expected + " vs " + actual);
    }

    [Fact]
    public void ColourPickedInPicker_ReachesTheRowSwatchAndItsMaterial()
    {
        Scene();
        ColorPicker picker = Picker();
        // A Halo/Opaque material with a white tint, wrapped in a HaloMaterial that gets one group:
        // halo group 0's base property set to 1, with a white "color" property as its only child.
        Material mat = new Material(Shader.Find("Halo/Opaque"));
        mat.SetColor("_TintColor", Color.white);
        HaloMaterial halo = new HaloMaterial(mat);
        ShaderPropertyBaseGroup baseGroup = ShaderPropertyTable.GetHaloGroup(0);
        ShaderPropertyGroup group = new ShaderPropertyGroup(new ShaderPropertyItem(baseGroup.BaseProperty, 1));
        group.childs.Add(new ShaderPropertyItem(ShaderPropertyTable.GetShaderProperty("color"), Color.white));
        halo.ShaderGroupList.Add(group);

        // The colour row: Node holds the drag image, ShowColor/Color as the swatch and the name,
        // and Open is a toggle on the row; UIColor is added after all of them.
        RectTransform row = UI("color", root);
        RectTransform node = UI("Node", row);
        UI("dragImage", node, typeof(DragChangeValue));
        RectTransform swatch = UI("Color", UI("ShowColor", node), typeof(Image), typeof(UIColorComponent));
        UI("Name", node, typeof(Text));
        UI("Open", row, typeof(Toggle));
        UIColor uiColor = row.gameObject.AddComponent<UIColor>();
        // The row shows the material's colour under the given name, starting from white at half
        // alpha.
        uiColor.SetShowValue(row.gameObject.AddComponent<ShowMaterialPreview>(), halo, "颜色", new Color(1, 1, 1, 0.5f));

        // A click on the swatch opens the picker and makes the swatch its target.
        Send(swatch.gameObject, ExecuteEvents.pointerClickHandler, Vector2.zero);
        Assert.True(picker.gameObject.activeSelf);
        Assert.Same(swatch.gameObject, picker.objColor);

        // A third of the way across (hue 1/3) at the top edge (full value): green.
        Send(picker.gameObject, ExecuteEvents.pointerDownHandler, new Vector2(960 - 150 + 100, 590));
        // The press at x = 960 - 150 + 100 = 910 is 100 of the picker's 300 pixels in from its
        // left edge at 810, and y 590 is its top edge at 540 + 50; one frame passes before the
        // four checks.
        Host.Step();

        // The pick sets hue and value only; the 0.5 alpha the row started with is kept.
        Color green = new Color(0, 1, 0, 0.5f);
        AssertColor(green, swatch.GetComponent<UIColorComponent>().GetShowColor());
        AssertColor(green, swatch.GetComponent<Image>().color);
        AssertColor(green, (Color)halo.GetPropertyItem("color").Value);
        AssertColor(green, mat.GetColor("_TintColor"));
    }

    [Fact]
    public void PressOutsidePickerAndSwatch_ClosesThePicker_LaterPicksChangeNothing()
    {
        Scene();
        ColorPicker picker = Picker();
        // The swatch sits 200 above the root's centre, so on screen it covers x 950 to 970 and y
        // 730 to 750 around (960, 740).
        RectTransform swatch = UI("Color", root, typeof(Image), typeof(UIColorComponent));
        swatch.localPosition = new Vector3(0, 200, 0);
        swatch.sizeDelta = new Vector2(20, 20);
        UIColorComponent colour = swatch.GetComponent<UIColorComponent>();
        colour.SetShowColor(Color.red);
        // The click opens the picker for this swatch, which already shows red.
        Send(swatch.gameObject, ExecuteEvents.pointerClickHandler, Vector2.zero);

        // A press on the swatch itself keeps it open.
        Host.SetMousePosition(new Vector3(960, 740, 0));
        Host.SetMouseButton(0, true);
        Host.Step();
        Host.SetMouseButton(0, false);
        Host.Step();
        Assert.True(picker.gameObject.activeSelf);

        // A right-button press at (100, 100) misses both the picker and the swatch; the picker
        // closes on that frame and drops its target, with no frame needed after the release.
        Host.SetMousePosition(new Vector3(100, 100, 0));
        Host.SetMouseButton(1, true);
        Host.Step();
        Host.SetMouseButton(1, false);
        Assert.False(picker.gameObject.activeSelf);
        Assert.Null(picker.objColor);

        // With no target left, a press on the closed picker's top centre leaves the swatch red.
        Send(picker.gameObject, ExecuteEvents.pointerDownHandler, new Vector2(960, 590));
        Assert.Equal(Color.red, colour.GetShowColor());
    }
}
